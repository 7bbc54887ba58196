// Stand-in for the exchanges' UCC (unique client code) registration APIs that the back office reaches through
// the relay TorriRelAPI/GenericRestAPI.aspx (CommonRestAPI; the endpoint comes in the relay's body):
//   POST /MCX/…  body Base64 AES-256-GCM (12-byte nonce, cipher text, tag; key data MCX_UCI_CLIENTUPLOAD_AESGSM,
//                the key in data/ucc-keys.txt); the reply is encrypted the same way
//   POST /BSE/…  headers UserId, Password (MD5 hex) from data/ucc-users.txt and Checksum: SHA-256 of the Base64
//                of the compact JSON body, RSA-encrypted with the public key of key data BSE_UCI_CLIENTUPLOAD_PUBLICKEY
//                (its private key data/ucc-bse-private.pem)
//   POST /NSE/…  Basic authentication (data/ucc-users.txt), plain JSON
// The body is a client or a list of them (object, array, or an object holding the array); each needs a client
// code (a field named clientCode/ucc…) and a valid PAN (a field named pan…). Registrations are kept in
// $SERVICES_DIR/ucc/<exchange>.txt: a known code is modified, a new one registered. Answers
// {"status":"success"|"failure","data":[{"clientCode","status":"Registered|Modified|Rejected","reason"}]}.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ServicesStandIn;

static class Ucc
{
    static readonly object gate = new();

    static string Key(string exchange) => Program.Records("ucc-keys.txt").First(r => r[0] == exchange)[1];

    static bool User(string exchange, string user, Func<string, bool> passwordMatches) =>
        Program.Records("ucc-users.txt").Any(r => r[0] == exchange && r[1] == user && passwordMatches(r[2]));

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        string exchange = req.Url.Segments.Length > 1 ? req.Url.Segments[1].TrimEnd('/').ToUpperInvariant() : "";
        string text = new StreamReader(req.InputStream).ReadToEnd();
        if (req.HttpMethod != "POST" || !new[] { "MCX", "BSE", "NSE" }.Contains(exchange)) return (404, "text/plain", "Unknown UCC API " + req.Url.AbsolutePath);
        if (exchange == "MCX")
        {
            try { text = AesGcmText(false, text.Trim().Trim('"'), Key("MCX")); }
            catch (Exception) { return (400, "application/json", Fail("Request could not be decrypted")); }
        }
        if (exchange == "NSE")
        {
            string[] basic = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Match(req.Headers["Authorization"] ?? "", "^Basic (.+)$").Groups[1].Value)).Split(':', 2);
            if (basic.Length < 2 || !User("NSE", basic[0], p => p == basic[1])) return (401, "application/json", Fail("Invalid user or password"));
        }
        JsonNode body;
        try { body = JsonNode.Parse(text); }
        catch (Exception) { return (400, "application/json", Fail("Invalid JSON")); }
        if (exchange == "BSE")
        {
            string user = req.Headers["UserId"] ?? "", password = req.Headers["Password"] ?? "";
            if (!User("BSE", user, p => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(p))) == password)) return (401, "application/json", Fail("Invalid user or password"));
            string compact = body.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            byte[] expected = SHA256.HashData(Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(compact))));
            using var rsa = RSA.Create();
            rsa.ImportFromPem(File.ReadAllText(Path.Combine(Program.DataDir, "ucc-bse-private.pem")));
            bool valid;
            try { valid = rsa.Decrypt(Convert.FromBase64String(req.Headers["Checksum"] ?? ""), RSAEncryptionPadding.Pkcs1).SequenceEqual(expected); }
            catch (Exception) { valid = false; }
            if (!valid) return (400, "application/json", Fail("Checksum mismatch"));
        }
        var clients = body is JsonArray a ? a : body is JsonObject o && o.Select(p => p.Value).OfType<JsonArray>().FirstOrDefault() is JsonArray inner ? inner : new JsonArray(body.DeepClone());
        var results = new JsonArray();
        lock (gate)
        {
            string file = Path.Combine(Program.KeepDir, "ucc", exchange + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var known = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('|')[0]).ToHashSet() : new HashSet<string>();
            foreach (JsonObject client in clients.OfType<JsonObject>())
            {
                string Field(string pattern) => client.Where(p => Regex.IsMatch(p.Key, pattern, RegexOptions.IgnoreCase)).Select(p => p.Value?.ToString() ?? "").FirstOrDefault() ?? "";
                string code = Field("^(client_?code|client_?id|ucc)"), pan = Field("^pan");
                string reason = code == "" ? "client code missing" : !Regex.IsMatch(pan, "^[A-Z]{5}[0-9]{4}[A-Z]$") ? "invalid PAN " + pan : "";
                string status = reason != "" ? "Rejected" : known.Contains(code) ? "Modified" : "Registered";
                if (reason == "") { File.AppendAllText(file, $"{code}|{pan}|{DateTime.Now:yyyy-MM-dd HH:mm:ss}\n"); known.Add(code); }
                results.Add(new JsonObject { ["clientCode"] = code, ["status"] = status, ["reason"] = reason });
            }
        }
        string reply = new JsonObject { ["status"] = results.Count > 0 && results.All(r => (string)r["status"] != "Rejected") ? "success" : "failure", ["data"] = results }.ToJsonString();
        return (200, "application/json", exchange == "MCX" ? AesGcmText(true, reply, Key("MCX")) : reply);
    }

    static string Fail(string message) => new JsonObject { ["status"] = "failure", ["message"] = message }.ToJsonString();

    /// <summary>AES-256-GCM as the MCX API uses it: Base64 of nonce (12) + cipher text + tag (16), the key its UTF-8 text.</summary>
    static string AesGcmText(bool encrypt, string text, string key)
    {
        using var gcm = new AesGcm(Encoding.UTF8.GetBytes(key), 16);
        if (encrypt)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text), nonce = RandomNumberGenerator.GetBytes(12), cipher = new byte[plain.Length], tag = new byte[16];
            gcm.Encrypt(nonce, plain, cipher, tag);
            return Convert.ToBase64String(nonce.Concat(cipher).Concat(tag).ToArray());
        }
        byte[] all = Convert.FromBase64String(text), output = new byte[all.Length - 28];
        gcm.Decrypt(all[..12], all[12..^16], all[^16..], output);
        return Encoding.UTF8.GetString(output);
    }
}
