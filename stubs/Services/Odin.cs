// Stand-in for the trading platforms' web services (RupeeSeed / Odin) that the back office calls, one handler per
// endpoint in the table below:
//   POST /ws/FtUpdate  RupeeSeed's funds-transfer update (reached through the relay TorriRelAPI/GenericRestAPI.aspx,
//                      its signature made by GenericRestAPI.aspx?getRupeeSeedWSFtUpdateSignature=1): headers apikey and
//                      signature = Base64 HMAC-SHA256 of the body with the key's secret (data/odin-keys.txt); body
//                      {clientId, amount, transRefNo[, type PAYIN|PAYOUT]}. Keeps each transfer in $SERVICES_DIR/odin/ft.txt
//                      (a repeated transRefNo is refused) and answers the client's limit after it.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace ServicesStandIn;

static class Odin
{
    static readonly object gate = new();

    static readonly Dictionary<string, Func<HttpListenerRequest, (int, string, string)>> endpoints = new(StringComparer.OrdinalIgnoreCase)
    {
        ["/ws/FtUpdate"] = FtUpdate,
    };

    public static (int, string, string) Handle(HttpListenerRequest req) =>
        endpoints.TryGetValue(req.Url.AbsolutePath, out var handler) ? handler(req) : (404, "application/json", Reply("failure", "Unknown endpoint " + req.Url.AbsolutePath));

    static string Reply(string status, string message, JsonObject more = null)
    {
        var o = more ?? new JsonObject();
        o["status"] = status;
        o["message"] = message;
        return o.ToJsonString();
    }

    static (int, string, string) FtUpdate(HttpListenerRequest req)
    {
        string body = new StreamReader(req.InputStream).ReadToEnd();
        string[] key = Program.Records("odin-keys.txt").FirstOrDefault(r => r[0] == req.Headers["apikey"]);
        if (key == null) return (401, "application/json", Reply("failure", "Invalid apikey"));
        string signature = Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(key[1]), Encoding.UTF8.GetBytes(body)));
        if (req.Headers["signature"] != signature) return (401, "application/json", Reply("failure", "Signature mismatch"));
        JsonObject ft;
        try { ft = JsonNode.Parse(body).AsObject(); }
        catch (Exception) { return (400, "application/json", Reply("failure", "Invalid JSON")); }
        string client = ft["clientId"]?.ToString() ?? "", refNo = ft["transRefNo"]?.ToString() ?? "", type = (ft["type"]?.ToString() ?? "PAYIN").ToUpperInvariant();
        if (client == "" || refNo == "" || !decimal.TryParse(ft["amount"]?.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal amount) || amount <= 0)
            return (400, "application/json", Reply("failure", "clientId, transRefNo and a positive amount are required"));
        lock (gate)
        {
            string file = Path.Combine(Program.KeepDir, "odin", "ft.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var rows = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('|')).ToList() : new List<string[]>();
            if (rows.Any(r => r[1] == refNo)) return (409, "application/json", Reply("failure", "Duplicate transRefNo " + refNo));
            decimal signed = type == "PAYOUT" ? -amount : amount;
            decimal limit = rows.Where(r => r[0] == client).Sum(r => decimal.Parse(r[2], CultureInfo.InvariantCulture)) + signed;
            File.AppendAllText(file, $"{client}|{refNo}|{signed.ToString(CultureInfo.InvariantCulture)}|{DateTime.Now:yyyy-MM-dd HH:mm:ss}\n");
            return (200, "application/json", Reply("success", "Funds transfer updated", new JsonObject { ["clientId"] = client, ["transRefNo"] = refNo, ["limit"] = limit }));
        }
    }
}
