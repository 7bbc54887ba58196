// Stand-in for NSE's NMF II mutual-fund web services (the dalteLio clients of 001, base URL key data NMFII_url;
// broker code, application id and password NMFII_brokercd / NMFII_AppID / NMFII_pwd, checked against
// data/nmfii-brokers.txt):
//   GET  /NMFIIService/NMFService/<master>?BrokerCode=&Appln_id=&Password=[&StateCode=|&City=|&AMCCode=…]
//        the master list's rows from data/nmfii-masters.txt (master|field=value|…), kept when every further
//        query value equals the row's field of that name
//   POST /NMFIITrxnService/NMFTrxnService/<operation> and /NMFII-ExceptionTrxnService/NMFIIExpTrxnService/<operation>
//        the request XML (NMFIIService: service_request, with childtrans / Kyc / Fatca / Ubo rows beside it); the
//        credentials are those of the first service_request. An enquiry or report (GETIIN, IINDETAILS,
//        …REPORT, TRXNREVERSEFEED, FATCAENQUIERY …) answers the kept records whose fields equal every value it
//        gives (and names at least one field of theirs); any other operation is kept: each childtrans row (or the request alone) with the request's
//        fields, a transaction number and, for a new customer, an IIN, in $SERVICES_DIR/nmfii/<operation>.txt.
// Every reply is <NMFIIService><service_status><service_return_code>0|1</service_return_code><service_msg>…
// </service_msg></service_status><service_response>fields…</service_response>…</NMFIIService>, which the
// clients read with DataSet.ReadXml (ssInetProc.GetDataSet).
using System.Net;
using System.Xml.Linq;

namespace ServicesStandIn;

static class NmfII
{
    static readonly object gate = new();
    static readonly string Dir = Path.Combine(Program.KeepDir, "nmfii");
    static readonly string[] Credentials = { "appln_id", "password", "broker_code" };
    const string xml = "application/xml";

    static bool Broker(string broker, string appId, string password) =>
        Program.Records("nmfii-brokers.txt").Any(r => r.Length > 2 && r[0] == broker && r[1] == appId && r[2] == password);

    static string Reply(int code, string message, IEnumerable<IEnumerable<KeyValuePair<string, string>>> rows = null) =>
        new XElement("NMFIIService",
            new XElement("service_status", new XElement("service_return_code", code), new XElement("service_msg", message)),
            (rows ?? []).Select(r => new XElement("service_response", r.Select(f => new XElement(f.Key, f.Value))))).ToString(SaveOptions.DisableFormatting);

    static Dictionary<string, string> Fields(string line) =>
        line.Split('|').Where(f => f.Contains('=')).ToDictionary(f => f[..f.IndexOf('=')], f => f[(f.IndexOf('=') + 1)..], StringComparer.OrdinalIgnoreCase);

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        var path = req.Url.AbsolutePath.Trim('/').Split('/');
        if (path.Length != 3) return (404, xml, Reply(1, "Unknown service " + req.Url.AbsolutePath));
        string service = path[0] + "/" + path[1], operation = path[2].ToUpperInvariant();
        if (service == "NMFIIService/NMFService") return (200, xml, Master(path[2], req.QueryString));
        if (service != "NMFIITrxnService/NMFTrxnService" && service != "NMFII-ExceptionTrxnService/NMFIIExpTrxnService")
            return (404, xml, Reply(1, "Unknown service " + service));

        XElement body;
        try { body = XElement.Parse(new StreamReader(req.InputStream).ReadToEnd()); }
        catch (Exception) { return (200, xml, Reply(1, "Request is not an NMFIIService XML document")); }
        var header = body.Element("service_request");
        string H(XElement e, string name) => e?.Element(name)?.Value.Trim() ?? "";
        if (header == null || !Broker(H(header, "broker_code"), H(header, "appln_id"), H(header, "password")))
            return (200, xml, Reply(1, "Invalid broker code, application id or password"));
        var request = header.Elements().Where(e => !Credentials.Contains(e.Name.LocalName) && !e.HasElements)
            .GroupBy(e => e.Name.LocalName).ToDictionary(g => g.Key, g => g.First().Value.Trim());

        lock (gate)
        {
            Directory.CreateDirectory(Dir);
            if (operation.Contains("REPORT") || operation.Contains("ENQUIERY") || operation.Contains("DETAILS") || operation.Contains("STATUS")
                || operation == "GETIIN" || operation == "TRXNREVERSEFEED")
            {
                var kept = Directory.GetFiles(Dir, "*.txt").SelectMany(File.ReadAllLines).Select(Fields)
                    .Where(r => request.All(q => q.Value == "" || !r.ContainsKey(q.Key) || string.Equals(r[q.Key], q.Value, StringComparison.OrdinalIgnoreCase))
                        && (request.All(q => q.Value == "") || request.Any(q => q.Value != "" && r.ContainsKey(q.Key)))).ToList();
                return (200, xml, Reply(0, kept.Count + " record(s) found", kept));
            }

            // a transaction: each scheme line (childtrans) or the request alone is kept with a number of its own
            string file = Path.Combine(Dir, operation + ".txt");
            int next = Directory.GetFiles(Dir, "*.txt").Sum(f => File.ReadAllLines(f).Length) + 1;
            var lines = body.Elements("childtrans").Select(c => c.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value.Trim())).DefaultIfEmpty(new()).ToList();
            var records = new List<Dictionary<string, string>>();
            foreach (var line in lines)
            {
                var record = new Dictionary<string, string>(request) { ["trxn_type"] = operation, ["trxn_no"] = (next++).ToString(), ["trxn_date"] = DateTime.Now.ToString("dd-MMM-yyyy") };
                foreach (var f in line) record[f.Key] = f.Value;
                if (operation == "CREATECUSTOMER" && (!record.TryGetValue("iin", out string iin) || iin == "")) record["iin"] = "5" + record["trxn_no"].PadLeft(9, '0');
                record["trxn_status"] = "Accepted";
                records.Add(record);
            }
            File.AppendAllLines(file, records.Select(r => string.Join("|", r.Select(f => f.Key + "=" + f.Value.Replace('|', ' ').Replace('\n', ' ')))));
            return (200, xml, Reply(0, records.Count + " record(s) accepted", records));
        }
    }

    static string Master(string name, System.Collections.Specialized.NameValueCollection query)
    {
        if (!Broker(query["BrokerCode"] ?? "", query["Appln_id"] ?? "", query["Password"] ?? ""))
            return Reply(1, "Invalid broker code, application id or password");
        var rows = Program.Records("nmfii-masters.txt").Where(r => r[0].Equals(name, StringComparison.OrdinalIgnoreCase)).ToList();
        if (rows.Count == 0) return Reply(1, "Unknown master " + name);
        var filters = query.AllKeys.Where(k => k != null && k != "BrokerCode" && k != "Appln_id" && k != "Password").ToList();
        var found = rows.Select(r => Fields(string.Join("|", r.Skip(1))))
            .Where(r => filters.All(k => r.TryGetValue(k, out string v) && string.Equals(v, query[k], StringComparison.OrdinalIgnoreCase))).ToList();
        return Reply(0, found.Count + " record(s) found", found);
    }
}
