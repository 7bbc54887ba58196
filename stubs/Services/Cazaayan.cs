// Stand-in for the Cazaayan eKYC vendor API that CazaayanEKycController calls at the URLs of key data CAZAAYAN_EKYC_DATA_URL,
// CAZAAYAN_EKYC_DOC_URL, CAZAAYAN_EKYC_DOWNLOAD_URL and CAZAAYAN_EKYC_STSTUS_URL. The registrations it knows are the lines
// "RegId|data token|documents token|status token" of data/cazaayan/registrations.txt, each with its client-data XML
// data/cazaayan/<RegId>.xml and documents XML data/cazaayan/<RegId>-documents.xml.
//   GET  /ekyc/GetClientData?RegId=&TokenId=       → the client-data XML (the data token must match)
//   POST /ekyc/GetClientData {RegId}                → {"ErrorCode":"00000","ErrorMessage":"","FileName":"<RegId>.xml"} (then GET /ekyc/files/<name>)
//   GET  /ekyc/GetClientDocuments?RegId=&TokenId=  → the documents XML (the documents token must match)
//   POST /ekyc/UpdateStatus {RegistrationID, TokenId, TerminalCode, Status, Message, Panno} → the import status, kept as a line in
//        $SERVICES_DIR/cazaayan/status.txt (the status token must match when given)
using System.Net;
using System.Text.Json.Nodes;

namespace ServicesStandIn;

static class Cazaayan
{
    static readonly object gate = new();
    static string Folder => Path.Combine(Program.DataDir, "cazaayan");

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        string path = req.Url.AbsolutePath;
        JsonNode body = null;
        if (req.HttpMethod == "POST")
        {
            try { body = JsonNode.Parse(new StreamReader(req.InputStream).ReadToEnd()); } catch (System.Text.Json.JsonException) { }
            if (body == null) return (400, "text/plain", "invalid JSON body");
        }
        string regId = new[] { body?["RegId"]?.ToString(), body?["RegistrationID"]?.ToString(), req.QueryString["RegId"] }.FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "";
        string[] reg = Program.Records("cazaayan/registrations.txt").FirstOrDefault(r => r[0] == regId);

        if (path.StartsWith("/ekyc/files/"))
        {
            string name = Path.GetFileName(path);
            return Program.Records("cazaayan/registrations.txt").Any(r => r[0] + ".xml" == name)
                ? (200, "application/xml", File.ReadAllText(Path.Combine(Folder, name))) : (404, "text/plain", "no such file");
        }
        if (reg == null)
            return path == "/ekyc/GetClientData" && req.HttpMethod == "POST"
                ? (200, "application/json", new JsonObject { ["ErrorCode"] = "10001", ["ErrorMessage"] = "Registration " + regId + " not found", ["FileName"] = "" }.ToJsonString())
                : (404, "text/plain", "Registration " + regId + " not found");
        string token = body?["TokenId"]?.ToString() ?? req.QueryString["TokenId"] ?? "";
        switch (path)
        {
            case "/ekyc/GetClientData" when req.HttpMethod == "POST":
                return (200, "application/json", new JsonObject { ["ErrorCode"] = "00000", ["ErrorMessage"] = "", ["FileName"] = regId + ".xml" }.ToJsonString());
            case "/ekyc/GetClientData":
                return token == reg[1] ? (200, "application/xml", File.ReadAllText(Path.Combine(Folder, regId + ".xml"))) : (401, "text/plain", "invalid token");
            case "/ekyc/GetClientDocuments":
                return token == reg[2] ? (200, "application/xml", File.ReadAllText(Path.Combine(Folder, regId + "-documents.xml"))) : (401, "text/plain", "invalid token");
            case "/ekyc/UpdateStatus" when body != null:
                if (token != "" && token != reg[3]) return (401, "text/plain", "invalid token");
                string folder = Path.Combine(Program.KeepDir, "cazaayan");
                lock (gate)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "status.txt"),
                        $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}|{regId}|{body["Status"]}|{body["Panno"]}|{body["TerminalCode"]}|{body["Message"]}\n");
                }
                return (200, "application/json", new JsonObject { ["ErrorCode"] = "00000", ["ErrorMessage"] = "" }.ToJsonString());
            default: return (404, "text/plain", "not found");
        }
    }
}
