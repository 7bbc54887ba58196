// Stand-ins for the two mobile-number services of ssMobileAPIs (001_garvaNor): the DND scrub
// (DNDVerification, GET <DND_URL>?command=singleScrubApi|multiScrubApi&data={"number","categories",
// "apiKey"}; the key is checked against data/dnd-keys.txt, each number is answered from
// data/dnd.txt (number|blocked categories, comma-separated; unlisted numbers block none)) and the
// mobile circle look-up (MobileCircle, GET <CIRCLE_URL with <<sid>> filled><number> with basic
// authentication SID:token from data/circle-accounts.txt; the circle comes from the number's first
// four digits in data/circles.txt (series|circle|circle name|operator|operator name)).
using System.Net;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ServicesStandIn;

/// <summary>
/// Answers DND scrubs and circle look-ups from local data files, not from the real services. Ten
/// strips a leading +91, 91 or 0 only when exactly ten digits follow it. Both handlers accept only
/// ten-digit numbers starting 6 to 9. A number listed in dnd.txt counts as DND in both. An unknown
/// series gives circle and operator name Unknown. DND errors still come back with HTTP 200 and
/// statusCode NOT_OK.
/// </summary>
static class MobileApis
{
    static string Ten(string number) => Regex.Replace(number ?? "", "^(\\+?91|0)(?=[0-9]{10}$)", "");

    public static (int, string, string) Dnd(HttpListenerRequest req)
    {
        const string json = "application/json";
        static string Reply(string status, JsonNode data) => new JsonObject { ["statusCode"] = status, ["data"] = data }.ToJsonString();
        string command = req.QueryString["command"] ?? "";
        if (command != "singleScrubApi" && command != "multiScrubApi") return (200, json, Reply("NOT_OK", "unknown command " + command));
        JsonObject data;
        try { data = JsonNode.Parse(req.QueryString["data"] ?? "").AsObject(); }
        catch { return (200, json, Reply("NOT_OK", "data is not JSON")); }
        if (!Program.Records("dnd-keys.txt").Any(r => r[0] == (string)data["apiKey"])) return (200, json, Reply("NOT_OK", "invalid apiKey"));
        var numbers = command == "singleScrubApi" ? new[] { (string)data["number"] } : (data["number"] as JsonArray ?? new JsonArray()).Select(n => (string)n).ToArray();
        var asked = (data["categories"] as JsonArray ?? new JsonArray()).Select(c => (string)c).ToList();
        var blocked = Program.Records("dnd.txt").ToDictionary(r => r[0], r => r.Length > 1 ? r[1].Split(',') : []);
        var result = new JsonObject();
        foreach (string n in numbers)
        {
            string ten = Ten(n);
            if (!Regex.IsMatch(ten, "^[6-9][0-9]{9}$")) { result[n ?? ""] = "invalid number"; continue; }
            var cats = new JsonObject();
            foreach (string c in asked) cats[c] = blocked.TryGetValue(ten, out var b) && (b.Contains(c) || b.Contains("all"));
            result[n] = new JsonObject { ["dnd"] = blocked.ContainsKey(ten), ["categories"] = cats };
        }
        return (200, json, Reply("OK", result));
    }

    public static (int, string, string) Circle(HttpListenerRequest req)
    {
        string auth = req.Headers["Authorization"] ?? "", user = "";
        if (auth.StartsWith("Basic ")) try { user = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(auth[6..])); } catch { }
        var account = Program.Records("circle-accounts.txt").FirstOrDefault(r => user == r[0] + ":" + r[1]);
        if (account == null) return (401, "text/xml", "<TwilioResponse><RestException><Status>401</Status><Message>Authentication required</Message></RestException></TwilioResponse>");
        var m = Regex.Match(req.Url.AbsolutePath, "^/v1/Accounts/([^/]+)/Numbers/([^/]+)$");
        if (!m.Success || m.Groups[1].Value != account[0]) return (404, "text/xml", "<TwilioResponse><RestException><Status>404</Status><Message>Not found</Message></RestException></TwilioResponse>");
        string number = Ten(m.Groups[2].Value);
        if (!Regex.IsMatch(number, "^[6-9][0-9]{9}$")) return (400, "text/xml", "<TwilioResponse><RestException><Status>400</Status><Message>Invalid phone number</Message></RestException></TwilioResponse>");
        var c = Program.Records("circles.txt").FirstOrDefault(r => number.StartsWith(r[0])) ?? ["", "", "Unknown", "", "Unknown"];
        string dnd = Program.Records("dnd.txt").Any(r => r[0] == number) ? "Yes" : "No";
        return (200, "text/xml", $"<TwilioResponse><Numbers><PhoneNumber>0{number}</PhoneNumber><Circle>{c[1]}</Circle><CircleName>{WebUtility.HtmlEncode(c[2])}</CircleName>" +
            $"<Type>Mobile</Type><Operator>{c[3]}</Operator><OperatorName>{WebUtility.HtmlEncode(c[4])}</OperatorName><DND>{dnd}</DND></Numbers></TwilioResponse>");
    }
}
