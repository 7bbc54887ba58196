// Stand-in for the AMFI site (ssAMFI: the members page /amfi-members-details and the scheme download
// /DownloadSchemeData_Po.aspx?mf=0, base URLs from key data AMFI_URL and
// AMFI_PORTAL_URL) and the NSE site (shNSE: /products/dynaContent/equities/mutual_funds/mf_schemes.htm
// and the per-fund-house scheme CSVs it links, base URL from key data NSE_URL), served from the
// files in data/amfi and data/nse.
using System.Net;

namespace ServicesStandIn;

static class Downloads
{
    static (int, string, string) File(string path, string type) =>
        System.IO.File.Exists(path) ? (200, type, System.IO.File.ReadAllText(path)) : (404, "text/plain", "not found");

    public static (int, string, string) Amfi(HttpListenerRequest req)
    {
        string dir = Path.Combine(Program.DataDir, "amfi");
        switch (req.Url.AbsolutePath)
        {
            case "/amfi-members-details": return File(Path.Combine(dir, "members.html"), "text/html");
            case "/DownloadSchemeData_Po.aspx": return File(Path.Combine(dir, "schemes.csv"), "text/csv");
        }
        return (404, "text/plain", "not found");
    }

    public static (int, string, string) Nse(HttpListenerRequest req)
    {
        string path = req.Url.AbsolutePath, dir = Path.Combine(Program.DataDir, "nse");
        if (path == "/products/dynaContent/equities/mutual_funds/mf_schemes.htm") return File(Path.Combine(dir, "mf_schemes.htm"), "text/html");
        if (path.StartsWith("/content/equities/mf/") && path.EndsWith(".csv")) return File(Path.Combine(dir, Path.GetFileName(path)), "text/csv");
        return (404, "text/plain", "not found");
    }
}
