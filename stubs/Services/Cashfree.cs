// Stand-in for Cashfree bank-account verification (CashFreeBankVerificationAPI, base URL from key data
// CASHFBNKVERIF_URL in place of the cashfree.com hosts): v1 POST /payout/v1/authorize (X-Client-Id,
// X-Client-Secret checked against data/cashfree-clients.txt, gives a token), v1.2 GET
// /payout/v1.2/validation/bankDetails?bankAccount=&ifsc= (Bearer token) and v2 POST
// /verification/bank-account/sync {"bank_account","ifsc"} (client headers). Accounts come from
// data/bank-accounts.txt (account|ifsc|name at bank|bank|city|branch|micr).
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ServicesStandIn;

static class Cashfree
{
    /// <summary>
    /// Tokens that /payout/v1/authorize adds here are never removed, so a token is accepted for the
    /// life of the process even though its reply gives an expiry five minutes ahead; Cashfree stops
    /// accepting a token once it has expired.
    /// </summary>
    static readonly HashSet<string> tokens = new();
    const string json = "application/json";

    static bool Client(HttpListenerRequest req) =>
        Program.Records("cashfree-clients.txt").Any(r => r[0] == req.Headers["X-Client-Id"] && r.Length > 1 && r[1] == req.Headers["X-Client-Secret"]);

    static string[] Account(string account, string ifsc) =>
        Program.Records("bank-accounts.txt").FirstOrDefault(r => r[0] == account && r[1].Equals(ifsc, StringComparison.OrdinalIgnoreCase));

    static string V1(string status, string code, string message, JsonObject data = null) =>
        new JsonObject { ["status"] = status, ["subCode"] = code, ["message"] = message, ["data"] = data }.ToJsonString();

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        switch (req.Url.AbsolutePath)
        {
            case "/payout/v1/authorize":
                if (!Client(req)) return (403, json, V1("ERROR", "403", "Invalid clientId and clientSecret combination"));
                string token = Guid.NewGuid().ToString("N");
                lock (tokens) tokens.Add(token);
                return (200, json, V1("SUCCESS", "200", "Token generated", new JsonObject { ["token"] = token, ["expiry"] = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds() }));
            case "/payout/v1.2/validation/bankDetails":
                string auth = req.Headers["Authorization"] ?? "";
                lock (tokens) if (!auth.StartsWith("Bearer ") || !tokens.Contains(auth[7..])) return (403, json, V1("ERROR", "403", "Token is not valid"));
                string acc = req.QueryString["bankAccount"] ?? "", code = req.QueryString["ifsc"] ?? "";
                if (!Regex.IsMatch(code, "^[A-Za-z]{4}0[A-Za-z0-9]{6}$")) return (200, json, V1("ERROR", "422", "Invalid IFSC code"));
                var a = Account(acc, code);
                return (200, json, a == null
                    ? V1("SUCCESS", "200", "Invalid account number or ifsc provided", new JsonObject { ["nameAtBank"] = "", ["accountExists"] = "NO", ["refId"] = Guid.NewGuid().ToString("N")[..8] })
                    : V1("SUCCESS", "200", "Amount Deposited Successfully", new JsonObject { ["nameAtBank"] = a[2], ["accountExists"] = "YES", ["amountDeposited"] = "1", ["refId"] = Guid.NewGuid().ToString("N")[..8], ["bankName"] = a[3], ["city"] = a[4], ["branch"] = a[5], ["micr"] = a[6] }));
            case "/verification/bank-account/sync":
                if (!Client(req)) return (401, json, new JsonObject { ["type"] = "authentication_error", ["code"] = "authentication_failed", ["message"] = "authentication Failed" }.ToJsonString());
                JsonObject body;
                try { body = JsonNode.Parse(new StreamReader(req.InputStream).ReadToEnd()).AsObject(); }
                catch { return (400, json, new JsonObject { ["type"] = "validation_error", ["code"] = "request_invalid", ["message"] = "invalid JSON body" }.ToJsonString()); }
                string account = (string)body["bank_account"] ?? "", ifsc = (string)body["ifsc"] ?? "";
                if (!Regex.IsMatch(ifsc, "^[A-Za-z]{4}0[A-Za-z0-9]{6}$"))
                    return (400, json, new JsonObject { ["type"] = "validation_error", ["code"] = "ifsc_invalid", ["message"] = "ifsc : invalid value provided" }.ToJsonString());
                var k = Account(account, ifsc);
                string reference = (account + ifsc).GetHashCode().ToString("x8");
                return (200, json, (k == null
                    ? new JsonObject { ["reference_id"] = reference, ["name_at_bank"] = "", ["bank_name"] = "", ["utr"] = "", ["city"] = "", ["branch"] = "", ["micr"] = "",
                        ["name_match_score"] = "", ["name_match_result"] = "", ["account_status"] = "INVALID", ["account_status_code"] = "INVALID_ACCOUNT_FAIL" }
                    : new JsonObject { ["reference_id"] = reference, ["name_at_bank"] = k[2], ["bank_name"] = k[3], ["utr"] = DateTime.Now.ToString("yyMMddHHmmss"), ["city"] = k[4],
                        ["branch"] = k[5], ["micr"] = k[6], ["name_match_score"] = "", ["name_match_result"] = "", ["account_status"] = "VALID", ["account_status_code"] = "ACCOUNT_IS_VALID" }).ToJsonString());
        }
        return (404, json, new JsonObject { ["message"] = "not found" }.ToJsonString());
    }
}
