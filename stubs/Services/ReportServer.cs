// Stand-in for the back office's report server that the WhatsApp chatbot asks for a client's data and report
// PDFs (TorriRelAPI.ShareProReportAPI; base URL: the back office's root URL cRootUrl, INI [Shrdbms] RootUrl,
// whose *.api requests nginx hands on to this port). Checks the Bearer key (TORRIREL_REPORTSERVER_KEY)
// against data/reportserver-keys.txt; knows the clients of data/reportserver-clients.txt:
//   GET getClientRegStatus.api, getAvailableSegments.api, getLedgerBalance.api, getDPAccountsWithusList.api,
//       getTradesLastnDates.api, getContractLastnDates.api, getMarginStatementLastnDates.api,
//       getLastnPaymentsReceipts.api ?ucc=[&segment=]
//   POST getReport.api {report, ucc, segment, date, datefrom, dateto, dpid, clientid, outputto}: a PDF of the
//       report for the client and period (the client's records that fall in it), base64 in filedata, kept
//       in $SERVICES_DIR/reports.
// Answers {"success":"1",…} or {"success":"0","message"}; 401 without the key.
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace ServicesStandIn;

/// <summary>
/// Requests are checked in a fixed order: a Bearer key matching a line of reportserver-keys.txt
/// (else 401), then a non-empty ucc from the query string or the POST JSON body, then a
/// case-insensitive client lookup. The client's ledger, MTF and trade-date fields are parsed before
/// the API switch. Trade dates are sorted newest first, so the last-n APIs answer the five most
/// recent. getReport.api only matches a POST; a GET to it, or any unknown API name, gets 404. A
/// report with no date covers every trade date. A report whose name has no "ledger" fails when no
/// trade date falls in the period.
/// </summary>
static class ReportServer
{
    static (int, string, string) Json(JsonObject o) => (200, "application/json", o.ToJsonString());

    static JsonObject Fail(string message) => new() { ["success"] = "0", ["message"] = message };

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        string auth = req.Headers["Authorization"] ?? "";
        if (!Program.Records("reportserver-keys.txt").Any(r => auth == "Bearer " + r[0]))
            return (401, "application/json", Fail("Unauthorized: invalid report server key").ToJsonString());
        string api = Path.GetFileName(req.Url.AbsolutePath);
        JsonObject body = new();
        if (req.HttpMethod == "POST")
        {
            try { body = JsonNode.Parse(new StreamReader(req.InputStream).ReadToEnd()).AsObject(); }
            catch { return (400, "application/json", Fail("Invalid JSON body").ToJsonString()); }
        }
        string ucc = (req.QueryString["ucc"] ?? (string)body["ucc"] ?? "").Trim();
        if (ucc == "") return Json(Fail("ucc can't be empty!"));
        // ucc|name|trading status|MTF status|PMS status|last trade date|segment:co,…|ledger balance|MTF balance|dpid:clientid,…|trade dates,…|
        // payments and receipts (date:P|R:amount:client bank:account:reference),…
        string[] c = Program.Records("reportserver-clients.txt").FirstOrDefault(r => r[0].Equals(ucc, StringComparison.OrdinalIgnoreCase));
        if (c == null) return Json(Fail("No client found with UCC " + ucc));
        decimal ledger = decimal.Parse(c[7], CultureInfo.InvariantCulture), mtf = decimal.Parse(c[8], CultureInfo.InvariantCulture);
        var dates = c[10].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(d => DateTime.ParseExact(d, "yyyy-MM-dd", CultureInfo.InvariantCulture)).OrderByDescending(d => d);
        JsonArray List(IEnumerable<JsonObject> items) => new(items.ToArray<JsonNode>());
        switch (api)
        {
            case "getClientRegStatus.api":
                return Json(new() { ["success"] = "1", ["tradingregstatus"] = c[2], ["mtfregstatus"] = c[3], ["pmsregstatus"] = c[4], ["lasttradedate"] = c[5] });
            case "getAvailableSegments.api":
                return Json(new() { ["success"] = "1", ["data"] = List(c[6].Split(',').Select(s => s.Split(':')).Select(s => new JsonObject { ["segment"] = s[0], ["segmentco"] = s[1] })) });
            case "getLedgerBalance.api":
                return Json(new() { ["success"] = "1", ["balancexmtf"] = ledger, ["clearbalancexmtf"] = ledger, ["mtfbalance"] = mtf, ["mtfclearbalance"] = mtf,
                    ["totalbalance"] = ledger + mtf, ["totalclearbalance"] = ledger + mtf });
            case "getDPAccountsWithusList.api":
                var dps = c[9].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(':')).ToList();
                return Json(new() { ["success"] = "1", ["noofaccounts"] = dps.Count, ["data"] = List(dps.Select(d => new JsonObject { ["dpid"] = d[0], ["clientid"] = d[1] })) });
            case "getTradesLastnDates.api": case "getContractLastnDates.api": case "getMarginStatementLastnDates.api":
                return Json(new() { ["success"] = "1", ["data"] = List(dates.Take(5).Select(d => new JsonObject { ["trdt"] = d.ToString("yyyy-MM-dd") })) });
            case "getLastnPaymentsReceipts.api":
                var pr = c.Length > 11 ? c[11].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(':')).OrderByDescending(p => p[0]).Take(5) : [];
                return Json(new() { ["success"] = "1", ["data"] = List(pr.Select(p => new JsonObject { ["p_r"] = p[1], ["vrdt"] = p[0], ["payment"] = p[1] == "P" ? p[2] : "0",
                    ["receipt"] = p[1] == "R" ? p[2] : "0", ["clientbank"] = p[3], ["acno"] = p[4], ["bankref"] = p[5], ["cheqno"] = "", ["bankcd"] = "", ["brokerbank"] = "" })) });
            case "getReport.api" when req.HttpMethod == "POST":
                return Report(body, c, ledger, mtf, dates);
        }
        return (404, "application/json", Fail("Unknown report API " + api).ToJsonString());
    }

    static DateTime? Date(JsonObject body, string name) =>
        DateTime.TryParseExact((string)body[name] ?? "", "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : null;

    static (int, string, string) Report(JsonObject body, string[] c, decimal ledger, decimal mtf, IEnumerable<DateTime> dates)
    {
        string report = ((string)body["report"] ?? "").Trim().ToLowerInvariant();
        if (report == "") return Json(Fail("report can't be empty!"));
        DateTime? from = Date(body, "datefrom") ?? Date(body, "date"), to = Date(body, "dateto") ?? Date(body, "date");
        if (from == null && (string)body["date"] + (string)body["datefrom"] != "") return Json(Fail("Invalid date, expected dd/MM/yyyy"));
        var lines = new List<string>
        {
            "Report: " + report, "Client: " + c[0] + " - " + c[1],
            "Period: " + (from == null ? "as on today" : from.Value.ToString("dd/MM/yyyy") + (to == from ? "" : " to " + to.Value.ToString("dd/MM/yyyy"))),
        };
        if ((string)body["segment"] is { Length: > 0 } seg) lines.Add("Segment: " + seg.ToUpperInvariant());
        if ((string)body["dpid"] is { Length: > 0 } dpid) lines.Add("DP account: " + dpid + (string)body["clientid"]);
        if (report.Contains("ledger")) lines.Add("Ledger balance: " + ledger.ToString("0.00", CultureInfo.InvariantCulture) + ", MTF balance: " + mtf.ToString("0.00", CultureInfo.InvariantCulture));
        var inPeriod = dates.Where(d => from == null || (d >= from && d <= to)).ToList();
        if (!report.Contains("ledger") && inPeriod.Count == 0) return Json(Fail("No " + report + " report has been issued to you for the given period"));
        lines.AddRange(inPeriod.Select(d => "Trade date: " + d.ToString("dd/MM/yyyy")));
        lines.Add("Generated " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));

        var builder = new PdfDocumentBuilder();
        var font = builder.AddStandard14Font(Standard14Font.Helvetica);
        var page = builder.AddPage(PageSize.A4);
        for (int i = 0; i < lines.Count; i++) page.AddText(lines[i], i == 0 ? 14 : 11, new PdfPoint(50, 780 - 20 * i), font);
        byte[] pdf = builder.Build();
        string filename = c[0] + "_" + report + "_" + (from ?? DateTime.Today).ToString("ddMMyyyy") + ".pdf";
        string folder = Path.Combine(Program.KeepDir, "reports");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, filename), pdf);
        return Json(new() { ["success"] = "1", ["filename"] = filename, ["filedata"] = Convert.ToBase64String(pdf), ["message"] = "", ["weblink"] = "" });
    }
}
