// Stand-in for the CVL KRA web services (KYC registration agency) that the back office reaches through the
// relay of TorriRelAPI/GenericRestAPI.aspx (CommonRestAPI: the endpoint comes in the caller's body). A call
// carries plain JSON, or is encrypted as CommonRestAPI does it: the whole body "base64(IV):base64(data)"
// (AES-CBC, key data CVL_KRA_AESKEY; as a JSON string or bare), or {"PAYLOAD":"b64url(IV):b64url(data)"}
// (key data CVL_KRA_NEW_AESKEY; /getToken goes plain); the reply comes back in the same form (the first bare).
//   POST .../getToken   {"username","password"} of data/cvlkra-users.txt (user|password|AES key|new AES key) -> {"token"}
//   POST .../panStatus  {"pan"} -> the KYC status of the PAN (data/cvlkra-kyc.txt: pan|name|dd/MM/yyyy|status, then the uploads)
//   POST .../downloadKYC {"pan","dob"} -> the KYC record when the birth date matches
//   POST .../uploadKYC  {"pan","name","dob"} -> kept in $SERVICES_DIR/cvlkra/uploads.txt (status Under Process), an ack number
// Every call but getToken needs the header "token" (or Bearer) that getToken gave.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ServicesStandIn;

static class CvlKra
{
    static readonly Dictionary<string, string> tokens = new();
    static string Uploads => Path.Combine(Program.KeepDir, "cvlkra", "uploads.txt");

    static byte[] B64(string s, bool url) => Convert.FromBase64String(url ? s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '=') : s);
    static string ToB64(byte[] b, bool url) => url ? Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_') : Convert.ToBase64String(b);

    static string Decrypt(string text, string key, bool url)
    {
        var p = text.Split(':');
        using var aes = Aes.Create(); aes.Key = B64(key.Trim(), url);
        return Encoding.UTF8.GetString(aes.DecryptCbc(B64(p[1], url), B64(p[0], url)));
    }

    static string Encrypt(string text, string key, bool url)
    {
        using var aes = Aes.Create(); aes.Key = B64(key.Trim(), url); aes.GenerateIV();
        return ToB64(aes.IV, url) + ":" + ToB64(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV), url);
    }

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        const string json = "application/json";
        string raw = new StreamReader(req.InputStream).ReadToEnd().Trim(), op = req.Url.AbsolutePath.Split('/').Last().ToLowerInvariant();
        string[] keyOf = null; int form = 0; // 0 plain, 1 CVL_KRA_AESKEY string, 2 PAYLOAD
        JsonObject body = null;
        try
        {
            var node = raw == "" ? new JsonObject() : Regex.IsMatch(raw, "^[A-Za-z0-9+/=]+:[A-Za-z0-9+/=]+$") ? JsonValue.Create(raw) : JsonNode.Parse(raw);
            if (node is JsonValue v) { form = 1; raw = (string)v; }
            else if (node?["PAYLOAD"] is JsonNode pl) { form = 2; raw = (string)pl; }
            else body = node.AsObject();
            if (form > 0)
                foreach (var u in Program.Records("cvlkra-users.txt"))
                    try { body = JsonNode.Parse(Decrypt(raw, u[form + 1], form == 2)).AsObject(); keyOf = u; break; } catch { }
        }
        catch { }
        (int, string, string) Reply(int status, JsonObject o) =>
            (status, json, form == 0 ? o.ToJsonString() : form == 1 ? Encrypt(o.ToJsonString(), keyOf[2], false)
                : new JsonObject { ["PAYLOAD"] = Encrypt(o.ToJsonString(), keyOf[3], true) }.ToJsonString());
        JsonObject Error(string message) => new() { ["status"] = "Failed", ["message"] = message };
        if (req.HttpMethod != "POST") return (405, json, Error("POST only").ToJsonString());
        if (body == null) { form = 0; return Reply(400, Error("The request could not be read (JSON, or encrypted with a known key)")); }

        if (op == "gettoken")
        {
            var user = Program.Records("cvlkra-users.txt").FirstOrDefault(u => u[0] == (string)body["username"] && u[1] == (string)body["password"]);
            if (user == null) return Reply(401, Error("Invalid username or password"));
            string token = Guid.NewGuid().ToString("N");
            lock (tokens) tokens[token] = user[0];
            return Reply(200, new JsonObject { ["status"] = "Success", ["token"] = token, ["expiresIn"] = 3600 });
        }
        string auth = req.Headers["token"] ?? (req.Headers["Authorization"] ?? "").Replace("Bearer ", "");
        lock (tokens) if (!tokens.ContainsKey(auth)) return Reply(401, Error("Invalid or missing token"));

        string pan = ((string)body["pan"] ?? "").Trim().ToUpperInvariant();
        if (!Regex.IsMatch(pan, "^[A-Z]{5}[0-9]{4}[A-Z]$")) return Reply(400, Error("Invalid PAN"));
        var known = Program.Records("cvlkra-kyc.txt").Concat(File.Exists(Uploads) ? File.ReadAllLines(Uploads).Select(l => l.Split('|')) : [])
            .LastOrDefault(r => r[0] == pan);
        JsonObject Record(string[] r) => new() { ["status"] = "Success", ["pan"] = r[0], ["name"] = r[1], ["dob"] = r[2], ["kycStatus"] = r[3], ["kra"] = "CVL" };
        switch (op)
        {
            case "panstatus":
                return Reply(200, known == null ? new JsonObject { ["status"] = "Success", ["pan"] = pan, ["kycStatus"] = "Not Available", ["kra"] = "" } : Record(known));
            case "downloadkyc":
                if (known == null) return Reply(404, Error("No KYC record for the PAN"));
                return known[2] == ((string)body["dob"] ?? "").Trim() ? Reply(200, Record(known)) : Reply(400, Error("The date of birth does not match the KYC record"));
            case "uploadkyc":
                string name = ((string)body["name"] ?? "").Trim().ToUpperInvariant(), dob = ((string)body["dob"] ?? "").Trim();
                if (name == "" || !DateTime.TryParseExact(dob, "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out _)) return Reply(400, Error("name and dob (dd/MM/yyyy) are required"));
                if (known != null) return Reply(409, Error("A KYC record exists for the PAN (" + known[3] + ")"));
                Directory.CreateDirectory(Path.GetDirectoryName(Uploads));
                lock (tokens) File.AppendAllText(Uploads, $"{pan}|{name}|{dob}|Under Process\n");
                return Reply(200, new JsonObject { ["status"] = "Success", ["pan"] = pan, ["ackNo"] = "CVL" + DateTime.Now.ToString("yyyyMMddHHmmssfff"), ["kycStatus"] = "Under Process" });
        }
        return Reply(404, Error("Unknown operation " + op));
    }
}
