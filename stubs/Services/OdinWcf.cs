// Stand-in for 63 moons' ODIN FT services that the back end calls: the UserCreation SOAP 1.1 service
// (Odin/UpdatePGLimit through OdinServiceReference.UserCreationClient, key data FTODIN_USERCREATIONURL):
// Login (64=101, user id 67 and password 68 checked against data/odin-users.txt; gives session 4=),
// LogOff (64=108) and UpdatePGLimits (64=303: session, checksum 999= over the rest, transaction 252= once;
// each limit kept as a line in $SERVICES_DIR/odin/pglimits.txt); and the silent-login session check
// (Odin63Moons/SilentLogin, GET <API_FT_SILENT_VALIDATION_URL>?UserId=&SessionId63=&Link=, sessions of
// data/odin63-sessions.txt): <Code>10000</Code> for a known session, 10001 otherwise.
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace ServicesStandIn;

/// <summary>
/// Imitates the ODIN FT SOAP calls and the silent-login check from data files and an in-memory
/// session table. Any GET is the session check and anything else is SOAP, whose operation is the
/// last segment of SOAPAction and whose tag=value string is the first child of that element.
/// Sessions live only in this process, so a restart ends them all. UpdatePGLimits wants 999= as the
/// three-digit character-code sum of the text before it, modulo 256.
/// </summary>
static class OdinWcf
{
    static readonly object gate = new();
    static readonly Dictionary<string, string> sessions = new();   // session id → user id

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        if (req.HttpMethod == "GET")
        {
            var q = req.QueryString;
            bool known = Program.Records("odin63-sessions.txt").Any(r => r[0] == q["UserId"] && r.Length > 1 && r[1] == q["SessionId63"]);
            return (200, "text/xml", known ? "<Response><Code>10000</Code><Message>Valid session</Message></Response>"
                                           : "<Response><Code>10001</Code><Message>Invalid session</Message></Response>");
        }
        string action = (req.Headers["SOAPAction"] ?? "").Trim('"');
        string op = action.Substring(action.LastIndexOf('/') + 1);
        XNamespace t = "http://tempuri.org/";
        string data = XDocument.Load(req.InputStream).Descendants(t + op).Elements().FirstOrDefault()?.Value ?? "";
        var f = data.Split('|').Select(p => p.Split('=', 2)).Where(p => p.Length == 2).GroupBy(p => p[0]).ToDictionary(g => g.Key, g => g.First()[1]);
        string reply = op switch
        {
            "Login" => Login(f),
            "LogOff" => LogOff(f),
            "UpdatePGLimits" => UpdatePGLimits(data, f),
            _ => null
        };
        if (reply == null) return (500, "text/xml", Envelope($"<s:Fault><faultcode>s:Client</faultcode><faultstring>unknown action {SecurityElement.Escape(action)}</faultstring></s:Fault>"));
        return (200, "text/xml", Envelope($"<{op}Response xmlns=\"http://tempuri.org/\"><{op}Result>{SecurityElement.Escape(reply)}</{op}Result></{op}Response>"));
    }

    static string Envelope(string body) => $"<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>{body}</s:Body></s:Envelope>";

    static string Get(Dictionary<string, string> f, string key) => f.TryGetValue(key, out string v) ? v : "";

    static string Login(Dictionary<string, string> f)
    {
        if (!Program.Records("odin-users.txt").Any(r => r[0] == Get(f, "67") && r.Length > 1 && r[1] == Get(f, "68")))
            return "63=FT1.0|64=101|18=0|19=Invalid User Id or Password";
        string session = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpper();
        lock (gate) sessions[session] = Get(f, "67");
        return $"63=FT1.0|64=101|18=1|19=Logon Success|4={session}";
    }

    static string LogOff(Dictionary<string, string> f)
    {
        lock (gate) return sessions.Remove(Get(f, "4")) ? "63=FT1.0|64=108|18=1|19=Logoff Success" : "63=FT1.0|64=108|18=0|19=Session not found";
    }

    static string UpdatePGLimits(string data, Dictionary<string, string> f)
    {
        int at = data.LastIndexOf("|999=");
        string body = at < 0 ? data : data.Substring(0, at);
        if (at < 0 || (body.Sum(c => (int)c) % 256).ToString("d3") != Get(f, "999")) return "63=FT1.0|64=303|18=0|19=Checksum mismatch";
        string folder = Path.Combine(Program.KeepDir, "odin"), file = Path.Combine(folder, "pglimits.txt");
        lock (gate)
        {
            if (!sessions.TryGetValue(Get(f, "4"), out string user) || user != Get(f, "67")) return "63=FT1.0|64=303|18=0|19=Session Expired";
            if (!Regex.IsMatch(Get(f, "251"), @"^\d+(\.\d+)?$")) return "63=FT1.0|64=303|18=0|19=Invalid Amount";
            Directory.CreateDirectory(folder);
            if (File.Exists(file) && File.ReadLines(file).Any(l => l.Split('|')[0] == Get(f, "252"))) return "63=FT1.0|64=303|18=0|19=Transaction No already exist";
            File.AppendAllText(file, $"{Get(f, "252")}|{DateTime.Now:yyyy-MM-dd HH:mm:ss}|{Get(f, "201")}|{Get(f, "202")}|{Get(f, "251")}|{Get(f, "253")}\n");
            return $"63=FT1.0|64=303|18=1|19=PG Limit updated successfully|201={Get(f, "201")}|251={Get(f, "251")}";
        }
    }
}
