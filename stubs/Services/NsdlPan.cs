// Stand-in for NSDL (Protean) PAN verification API v4 (PANVerificationNSDLv4, URL from key data
// NSDL_PAN_URL): POST {"inputData":[{pan,name,fathername,dob}],"signature":"<base64 CMS>"} with the
// headers User_ID, Records_count, Request_time, Transaction_ID, Version. Checks the headers, the user
// (data/nsdl-users.txt) and that the signature is a valid CMS signature over inputData, then answers
// each record from data/pans.txt (pan|name|fathername|dd/MM/yyyy|status|seeding): pan_status N for
// an unknown PAN, and Y/N for each of name, fathername and dob matching.
using System.Net;
using System.Security.Cryptography.Pkcs;
using System.Text.Json.Nodes;

namespace ServicesStandIn;

static class NsdlPan
{
    static string Reply(string code, JsonArray output = null) =>
        new JsonObject { ["outputData"] = output ?? new JsonArray(), ["response_Code"] = code }.ToJsonString();

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        const string json = "application/json";
        if (req.HttpMethod != "POST") return (200, json, Reply("10"));
        string user = req.Headers["User_ID"] ?? "";
        if (user == "") return (200, json, Reply("21"));
        if (!Program.Records("nsdl-users.txt").Any(r => r[0] == user)) return (200, json, Reply("18"));
        if (req.Headers["Version"] != "4") return (200, json, Reply("12"));
        JsonObject body;
        try { body = JsonNode.Parse(new StreamReader(req.InputStream).ReadToEnd()).AsObject(); }
        catch { return (200, json, Reply("25")); }
        if (body["inputData"] is not JsonArray input || input.Count == 0) return (200, json, Reply("20"));
        if (input.Count > 5) return (200, json, Reply("5"));
        if (req.Headers["Records_count"] != input.Count.ToString()) return (200, json, Reply("26"));
        string signature = (string)body["signature"] ?? "";
        if (signature == "") return (200, json, Reply("19"));
        try
        {
            var cms = new SignedCms();
            cms.Decode(Convert.FromBase64String(signature));
            cms.CheckSignature(true);
            if (!JsonNode.DeepEquals(JsonNode.Parse(cms.ContentInfo.Content), input)) return (200, json, Reply("3"));
        }
        catch { return (200, json, Reply("3")); }

        var known = Program.Records("pans.txt").ToDictionary(r => r[0]);
        var output = new JsonArray();
        foreach (var rec in input)
        {
            string pan = ((string)rec["pan"] ?? "").Trim().ToUpperInvariant(), name = (string)rec["name"] ?? "",
                   father = (string)rec["fathername"] ?? "", dob = (string)rec["dob"] ?? "";
            if (!System.Text.RegularExpressions.Regex.IsMatch(pan, "^[A-Z]{5}[0-9]{4}[A-Z]$")) return (200, json, Reply("22"));
            if (!DateTime.TryParseExact(dob, "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out _)) return (200, json, Reply("29"));
            static string Match(string a, string b) => string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase) ? "Y" : "N";
            output.Add(known.TryGetValue(pan, out var k)
                ? new JsonObject { ["pan"] = pan, ["pan_status"] = k[4], ["name"] = Match(name, k[1]),
                    ["fathername"] = father == "" ? "" : Match(father, k[2]), ["dob"] = Match(dob, k[3]), ["seeding_status"] = k[5] }
                : new JsonObject { ["pan"] = pan, ["pan_status"] = "N", ["name"] = "", ["fathername"] = "", ["dob"] = "", ["seeding_status"] = "" });
        }
        return (200, json, Reply("1", output));
    }
}
