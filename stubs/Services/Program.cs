// Stand-in for the outside services that the jobs call, all on 127.0.0.1: one handler per service, each
// file saying at its top what it stands in for (a 302 reply's body is its Location); what they keep
// (mails, SMS …) goes under $SERVICES_DIR (default /tmp/backend-services), what they know (users, PANs,
// downloads …) comes from data/ beside the program.
using System.Net;

namespace ServicesStandIn;

static class Program
{
    public static string DataDir = Path.Combine(AppContext.BaseDirectory, "data");
    public static string KeepDir = Environment.GetEnvironmentVariable("SERVICES_DIR") is { Length: > 0 } d ? d : "/tmp/backend-services";

    static int Port(string name, int def) => int.TryParse(Environment.GetEnvironmentVariable(name), out int p) ? p : def;

    static void Main()
    {
        Directory.CreateDirectory(KeepDir);
        var smtp = new Smtp(Port("SMTP_PORT", 2525), Path.Combine(KeepDir, "mail"));
        new Thread(smtp.Run) { IsBackground = true }.Start();
        var http = new Dictionary<int, Func<HttpListenerRequest, (int, string, string)>>
        {
            [Port("SMS_PORT", 8090)] = Sms.Handle,
            [Port("NSDL_PORT", 8091)] = NsdlPan.Handle,
            [Port("AMFI_PORT", 8092)] = Downloads.Amfi,
            [Port("NSE_PORT", 8093)] = Downloads.Nse,
            [Port("CASHFREE_PORT", 8094)] = Cashfree.Handle,
            [Port("DND_PORT", 8095)] = MobileApis.Dnd,
            [Port("CIRCLE_PORT", 8096)] = MobileApis.Circle,
            [Port("WHATSAPP_PORT", 8097)] = WhatsApp.Handle,
            [Port("CVLKRA_PORT", 8100)] = CvlKra.Handle,
            [Port("CKYC_PORT", 8101)] = Ckyc.Handle,
            [Port("DIGILOCKER_PORT", 8104)] = DigiLocker.Handle,
            [Port("UCC_PORT", 8102)] = Ucc.Handle,
            [Port("ODIN_PORT", 8103)] = Odin.Handle,
            [Port("REPORTSERVER_PORT", 8112)] = ReportServer.Handle,
            [Port("TORRIRELCLOUD_PORT", 8111)] = TorriRelCloud.Handle,
            [Port("BACKOFFICE_PORT", 8098)] = BackOffice.Handle,
            [Port("CAZAAYAN_PORT", 8109)] = Cazaayan.Handle,
            [Port("ODINWCF_PORT", 8113)] = OdinWcf.Handle,
            [Port("SYMPHONY_PORT", 8114)] = Symphony.Handle,
            [Port("ESIGN_PORT", 8105)] = ProteanEsign.Handle,
            [Port("NMFII_PORT", 8106)] = NmfII.Handle,
        };
        var listener = new HttpListener();
        foreach (int port in http.Keys) listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"services stand-in: SMTP 127.0.0.1:{smtp.Port}, HTTP 127.0.0.1:{string.Join(",", http.Keys)}; keeping in {KeepDir}");
        while (true)
        {
            var ctx = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                int status; string type, body;
                try { (status, type, body) = http[ctx.Request.Url.Port](ctx.Request); }
                catch (Exception e) { (status, type, body) = (500, "text/plain", e.Message); }
                Console.WriteLine($"{ctx.Request.HttpMethod} {ctx.Request.Url} -> {status}");
                var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                try
                {
                    ctx.Response.StatusCode = status;
                    if (status == 401) ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"stand-in\"");
                    if (status == 302) ctx.Response.RedirectLocation = body;
                    ctx.Response.ContentType = type + "; charset=utf-8";
                    ctx.Response.ContentLength64 = bytes.Length;
                    ctx.Response.OutputStream.Write(bytes);
                    ctx.Response.Close();
                }
                catch (Exception e) { Console.WriteLine($"{ctx.Request.HttpMethod} {ctx.Request.Url}: answer dropped, the caller is gone ({e.GetType().Name})"); }
            });
        }
    }

    /// <summary>Lines "a|b|c" of a file in data/, without blank and # lines.</summary>
    public static IEnumerable<string[]> Records(string file) =>
        File.ReadAllLines(Path.Combine(DataDir, file)).Where(l => l.Trim() != "" && !l.StartsWith("#")).Select(l => l.Split('|'));
}
