// Stand-in for the back office's web application: the *.ssnp endpoints that the app calls at [Shrdbms] RootUrl
// (nginx.conf passes *.ssnp on to this port). The back office keeps its books in the same database as the app, so
// this works on the PostgreSQL database behind the SQL Server stand-in (PG_PORT, PG_DB; schema sh2526); F&O
// positions, which the app's schema does not hold, come from data/fo-positions.txt.
//   GET  /GetFTCellPhoneData.ssnp?apikey=&data=CLPORT|CLPLPOS|LEDGER|DPHOLDING|BRKGANAL&ucc=&segment(s)=&date=&accd=&datefrom=&dateto=&type=
//        → {"status":1,"data":…,"rows":[…]} or {"status":0,"message":…}
//   POST /GenerateEntry.ssnp?apikey=&data=CASHBANK[&gateway=] (form JsonData) → a cash/bank voucher in BCFILE and the
//        client's LEDGER; "Success:" or the reason
//   POST /savensdlepresdata.ssnp?apikey= (form epiresponse) → kept in $SERVICES_DIR/backoffice/nsdlepi.txt; "Success:" or the reason
// The API key is checked against data/backoffice-keys.txt. Its web logins (nginx.conf passes them on from /shrdbms/):
//   POST /shrdbms/autoLogin (form userid = the client's UCC or PAN, password, type CLIENT) → the id of a new back-office
//        session (a wwSession row, as the app's hand-off loads it) when the password is the client's web password
//        (LOGININFO), else ""
//   GET  /shrdbms/SilentSessionRegister.ssnp?LoginType=CLIENT&apikey=&loginid= → a token for the client (UCC or code);
//        the API key is key data API_SILENTSESSION_APIKEY; 401 / 404 with the reason otherwise
//   GET  /shrdbms/userlogin.ss?login=silent&token= → takes the token (once) and answers a page naming who is logged in
// Its fund-transfer response page (nginx.conf passes /shrdbms/html/ on), where ResponseHandler sends the CCAvenue reply:
//   GET  /shrdbms/html/WebFundTransferResponse.swcx?<reply fields> → kept in $SERVICES_DIR/backoffice/fundtransfer.txt,
//        answered as a page of the fields received (order_id, order_status, amount …)
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Npgsql;

namespace ServicesStandIn;

static class BackOffice
{
    static readonly object gate = new();
    static string ConnString => $"Host=127.0.0.1;Port={Environment.GetEnvironmentVariable("PG_PORT") ?? "54329"};Username=postgres;" +
                                $"Database={Environment.GetEnvironmentVariable("PG_DB") ?? "shrdbms"}";

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        var q = req.QueryString;
        NameValueCollection form = req.HttpMethod == "POST"
            ? System.Web.HttpUtility.ParseQueryString(new StreamReader(req.InputStream).ReadToEnd()) : new NameValueCollection();
        string page = Path.GetFileName(req.Url.AbsolutePath).ToLowerInvariant();
        switch (page)
        {
            case "autologin": return (200, "text/plain", req.HttpMethod == "POST" ? AutoLogin(form["userid"], form["password"], form["type"]) : "");
            case "silentsessionregister.ssnp": return SilentSessionRegister(q["LoginType"], q["apikey"], q["loginid"]);
            case "userlogin.ss": return UserLogin(q["login"], q["token"]);
            case "webfundtransferresponse.swcx": return FundTransferResponse(q, req.Url.Query);
        }
        if (!Program.Records("backoffice-keys.txt").Any(r => r[0] == q["apikey"]))
            return page == "getftcellphonedata.ssnp" ? Json(Fail("Invalid API key")) : (200, "text/plain", "Invalid API key");
        switch (page)
        {
            case "getftcellphonedata.ssnp": return Json(CellPhoneData(q));
            case "generateentry.ssnp": return (200, "text/plain", q["data"] == "CASHBANK" ? CashBank(form["JsonData"], q["gateway"]) : "Invalid data " + q["data"]);
            case "savensdlepresdata.ssnp": return (200, "text/plain", SaveEpiResponse(form["epiresponse"]));
            default: return (404, "text/plain", "not found");
        }
    }

    static (int, string, string) Json(JsonObject o) => (200, "application/json", o.ToJsonString());
    static JsonObject Fail(string message) => new() { ["status"] = 0, ["message"] = message };

    static JsonObject CellPhoneData(NameValueCollection q)
    {
        string data = q["data"] ?? "", ucc = q["ucc"] ?? "";
        string segments = q["segments"] ?? q["segment"] ?? "All";
        if (data != "BRKGANAL" && data != "LEDGER" && ucc == "") return Fail("ucc is not provided");
        if (data == "LEDGER" && ucc == "" && (q["accd"] ?? "") == "") return Fail("ucc or accd is not provided");
        DateTime? from = Date(q["datefrom"]), to = Date(q["dateto"]), on = Date(q["date"]) ?? DateTime.Today;
        if ((data == "LEDGER" || data == "BRKGANAL") && (from == null || to == null)) return Fail("datefrom and dateto must be dates (yyyy-MM-dd)");
        using var db = new NpgsqlConnection(ConnString);
        db.Open();
        string subcd = ucc == "" ? q["accd"] : Scalar(db, "SELECT subcd FROM sh2526.dlmast WHERE upper(trim(nse_alias)) = upper(@ucc)", ("ucc", ucc))?.ToString();
        if (subcd == null && data != "BRKGANAL") return Fail("UCC " + ucc + " does not exist");
        // the companies of the segments asked for (All: every one)
        bool all = segments.Equals("All", StringComparison.OrdinalIgnoreCase);
        string[] cos = all ? Array.Empty<string>()
            : Rows(db, "SELECT co FROM admin.colist WHERE upper(system) = ANY (@s) OR co = ANY (@s)", ("s", segments.ToUpperInvariant().Split(','))).Select(r => r["co"].ToString()).ToArray();
        if (!all && cos.Length == 0) return Fail("Segment " + segments + " does not exist");
        JsonArray rows;
        switch (data)
        {
            case "CLPORT":      // the client's securities today, over its DP accounts
            case "DPHOLDING":   // per DP account, as of the date
                rows = Rows(db, "SELECT " + (data == "DPHOLDING" ? "t.co, t.benacnum, " : "") + "t.isin, max(t.descr) AS descr, " +
                    "sum(CASE WHEN t.txntype = 'DEBIT' THEN -t.qty ELSE t.qty END) AS qty FROM sh2526.dptxn t JOIN sh2526.cdmast c ON c.clientid = t.benacnum " +
                    "WHERE c.subcd = @subcd AND t.date <= @on AND (cardinality(@cos) = 0 OR t.co = ANY (@cos)) GROUP BY " + (data == "DPHOLDING" ? "t.co, t.benacnum, " : "") +
                    "t.isin HAVING sum(CASE WHEN t.txntype = 'DEBIT' THEN -t.qty ELSE t.qty END) <> 0 ORDER BY 1, 2", ("subcd", subcd), ("on", on.Value), ("cos", cos));
                break;
            case "LEDGER":      // opening balance, the entries of the period with the running balance
                rows = Rows(db, "SELECT NULL::date AS date, '' AS vtype, '' AS vno, 'Opening Balance' AS narration, 0::numeric AS debit, 0::numeric AS credit, " +
                    "coalesce(sum(debit - credit), 0) AS balance FROM sh2526.ledger WHERE subcd = @subcd AND date < @from AND (cardinality(@cos) = 0 OR co = ANY (@cos)) " +
                    "UNION ALL SELECT * FROM (SELECT date, vtype, vno, narration, debit, credit, (SELECT coalesce(sum(debit - credit), 0) FROM sh2526.ledger o " +
                    "WHERE o.subcd = @subcd AND o.date < @from AND (cardinality(@cos) = 0 OR o.co = ANY (@cos))) + sum(debit - credit) OVER (ORDER BY date, id) " +
                    "FROM sh2526.ledger WHERE subcd = @subcd AND date BETWEEN @from AND @to AND (cardinality(@cos) = 0 OR co = ANY (@cos)) ORDER BY date, id) p",
                    ("subcd", subcd), ("from", from.Value), ("to", to.Value), ("cos", cos));
                break;
            case "BRKGANAL":    // brokerage earned in the period by date, client or AP
                string by = (q["type"] ?? "").ToUpperInvariant() switch { "DATE" => "trdt::date", "CLIENT" => "subcd", "AP" => "commcode", _ => null };
                if (by == null) return Fail("type must be DATE, CLIENT or AP");
                rows = Rows(db, $"SELECT {by} AS key, count(*) AS trades, sum(abs(qty) * brkg_to) AS brokerage FROM sh2526.trcommission " +
                    "WHERE trdt::date BETWEEN @from AND @to AND (@subcd::text IS NULL OR subcd = @subcd) GROUP BY 1 ORDER BY 1",
                    ("from", from.Value), ("to", to.Value), ("subcd", subcd));
                break;
            case "CLPLPOS":     // F&O: booked profit on the closed quantity and mark-to-market on the open one, per contract
                rows = new JsonArray();
                foreach (var p in Program.Records("fo-positions.txt").Where(r => r[0].Equals(ucc, StringComparison.OrdinalIgnoreCase)))
                {
                    decimal N(int i) => decimal.Parse(p[i], System.Globalization.CultureInfo.InvariantCulture);
                    decimal bq = N(2), br = N(3), sq = N(4), sr = N(5), ltp = N(6);
                    decimal closed = Math.Min(bq, sq), open = bq - sq;
                    rows.Add(new JsonObject { ["contract"] = p[1], ["buyqty"] = bq, ["sellqty"] = sq, ["netqty"] = open,
                        ["bookedpl"] = closed * (sr - br), ["mtm"] = open * (ltp - (open > 0 ? br : sr)) });
                }
                break;
            default: return Fail("Invalid data " + data);
        }
        return new JsonObject { ["status"] = 1, ["data"] = data, ["ucc"] = ucc, ["rows"] = rows };
    }

    /// <summary>A cash/bank voucher: R (receipt, credits the client) or P (payment, debits it).</summary>
    static string CashBank(string jsonData, string gateway)
    {
        JsonNode j;
        try { j = JsonNode.Parse(jsonData ?? ""); } catch (JsonException) { return "Invalid JsonData"; }
        if (j == null) return "Invalid JsonData";
        string S(string k) => j[k]?.ToString().Trim() ?? "";
        string pr = S("PR").ToUpperInvariant(), bankRef = S("bankRef");
        if (pr != "R" && pr != "P") return "PR must be R or P";
        if (!decimal.TryParse(S("Amount"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out decimal amount) || amount <= 0)
            return "Amount must be more than zero";
        DateTime vrdt = Date(S("Vrdt")) ?? DateTime.Today;
        lock (gate)
        {
            using var db = new NpgsqlConnection(ConnString);
            db.Open();
            object subcd = Scalar(db, "SELECT subcd FROM sh2526.dlmast WHERE upper(trim(nse_alias)) = upper(@ucc)", ("ucc", S("UCC")));
            if (subcd == null) return "UCC " + S("UCC") + " does not exist";
            object co = Scalar(db, "SELECT co FROM admin.colist WHERE upper(system) = upper(@s) OR co = @s", ("s", S("Segment")));
            if (co == null) return "Segment " + S("Segment") + " does not exist";
            if (bankRef != "" && Scalar(db, "SELECT vrno FROM sh2526.bcfile WHERE bankref = @r AND p_r = @pr", ("r", bankRef), ("pr", pr)) != null)
                return "Duplicate entry - BankRef " + bankRef;
            string vrno = Scalar(db, "SELECT (coalesce(max(vrno::int), 0) + 1)::text FROM sh2526.bcfile WHERE vrno ~ '^[0-9]+$'").ToString();
            string narr = (S("Narr") + " " + S("LineNarr")).Trim();
            Exec(db, "INSERT INTO sh2526.bcfile (vrno, vrdt, co, subcd, p_r, amount, acno, cheqno, cheqdt, bankref, narr, gateway) " +
                "VALUES (@vrno, @vrdt, @co, @subcd, @pr, @amt, @acno, @cheqno, @cheqdt, @ref, @narr, @gw)", ("vrno", vrno), ("vrdt", vrdt), ("co", co), ("subcd", subcd),
                ("pr", pr), ("amt", amount), ("acno", S("AcNo")), ("cheqno", S("CheqNo")), ("cheqdt", S("CheqDt")), ("ref", bankRef), ("narr", narr),
                ("gw", S("gateway") != "" ? S("gateway") : gateway ?? ""));
            Exec(db, "INSERT INTO sh2526.ledger (co, subcd, date, vtype, vno, narration, debit, credit, cheqno) VALUES (@co, @subcd, @vrdt, @vt, @vrno, @narr, @dr, @cr, @cheqno)",
                ("co", co), ("subcd", subcd), ("vrdt", vrdt), ("vt", "B" + pr), ("vrno", vrno), ("narr", narr), ("dr", pr == "P" ? amount : 0m),
                ("cr", pr == "R" ? amount : 0m), ("cheqno", S("CheqNo")));
            return "Success:";
        }
    }

    static string SaveEpiResponse(string epiResponse)
    {
        try { if (JsonNode.Parse(epiResponse ?? "") is not JsonObject) return "Invalid epiresponse"; }
        catch (JsonException) { return "Invalid epiresponse"; }
        string folder = Path.Combine(Program.KeepDir, "backoffice");
        lock (gate)
        {
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "nsdlepi.txt"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}|{epiResponse.ReplaceLineEndings(" ")}\n");
        }
        return "Success:";
    }

    /// <summary>The client's web login: a new wwSession row of the client's variables, its id; "" when refused.</summary>
    static string AutoLogin(string userId, string password, string type)
    {
        if ((type ?? "").ToUpperInvariant() != "CLIENT" || string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(password)) return "";
        using var db = new NpgsqlConnection(ConnString);
        db.Open();
        var client = Rows(db, "SELECT d.subcd, d.nse_alias, d.descr, d.branchid, admin.getlastdbname() AS dbname FROM sh2526.dlmast d " +
            "JOIN admin.logininfo l ON upper(l.userid) = upper(d.nse_alias) AND upper(l.type) = 'CLIENT' " +
            "WHERE (upper(d.nse_alias) = upper(@u) OR upper(d.pan_no) = upper(@u)) AND d.nse_alias <> '' AND l.web_pwd = @p", ("u", userId.Trim()), ("p", password));
        if (client.Count != 1) return "";
        string S(string k) => System.Security.SecurityElement.Escape(client[0][k]?.ToString().Trim() ?? "");
        string dbName = S("dbname"), sessionId = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(10));
        string vars = $"<co>{dbName.TrimEnd("0123456789".ToCharArray()).ToUpperInvariant()}</co><accyear>{dbName[^4..]}</accyear><branchid>{S("branchid")}</branchid>" +
            $"<userfullname>{S("descr")}</userfullname><username>{S("nse_alias")}</username><clogintype>CLIENT</clogintype><admindbname>admin</admindbname>" +
            $"<dbname>{dbName}</dbname><subcd>{S("subcd")}</subcd><user_id>0</user_id>";
        Exec(db, "INSERT INTO admin.wwsession (sessionid, userid, vars) VALUES (@id, @u, @v)", ("id", sessionId), ("u", S("nse_alias")), ("v", vars));
        return sessionId;
    }

    static readonly ConcurrentDictionary<string, string> silentTokens = new();

    static (int, string, string) SilentSessionRegister(string loginType, string apiKey, string loginId)
    {
        using var db = new NpgsqlConnection(ConnString);
        db.Open();
        string key = Scalar(db, "SELECT admin.getkeydata('API_SILENTSESSION_APIKEY')")?.ToString().Trim() ?? "";
        if (key == "" || apiKey != key) return (401, "text/plain", "Invalid API key");
        if ((loginType ?? "").ToUpperInvariant() != "CLIENT") return (404, "text/plain", "Unknown login type " + loginType);
        object ucc = Scalar(db, "SELECT nse_alias FROM sh2526.dlmast WHERE (upper(nse_alias) = upper(@l) OR upper(subcd) = upper(@l)) AND @l <> ''", ("l", (loginId ?? "").Trim()));
        if (ucc == null) return (404, "text/plain", "Unknown login id " + loginId);
        string token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16));
        silentTokens[token] = ucc.ToString().Trim();
        return (200, "text/plain", token);
    }

    static (int, string, string) UserLogin(string login, string token)
    {
        if (login != "silent" || !silentTokens.TryRemove(token ?? "", out string ucc)) return (401, "text/html", "<html><body><p>Invalid or used login token</p></body></html>");
        return (200, "text/html", "<html><body><p>Logged in to the back office as client " + System.Net.WebUtility.HtmlEncode(ucc) + "</p></body></html>");
    }

    static (int, string, string) FundTransferResponse(NameValueCollection q, string query)
    {
        string folder = Path.Combine(Program.KeepDir, "backoffice");
        lock (gate)
        {
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "fundtransfer.txt"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}|{query.TrimStart('?')}\n");
        }
        string rows = string.Concat(q.AllKeys.Where(k => k != null).Select(k => $"<tr><th>{WebUtility.HtmlEncode(k)}</th><td>{WebUtility.HtmlEncode(q[k])}</td></tr>"));
        return (200, "text/html", $"<html><body><h1>Fund transfer response</h1><table>{rows}</table></body></html>");
    }

    static DateTime? Date(string s) => DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d.Date : null;

    static NpgsqlCommand Command(NpgsqlConnection db, string sql, (string, object)[] ps)
    {
        var cmd = new NpgsqlCommand(sql, db);
        foreach (var (name, value) in ps)
            cmd.Parameters.Add(value is string[] ? new NpgsqlParameter(name, NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Text) { Value = value }
                : value == null ? new NpgsqlParameter(name, NpgsqlTypes.NpgsqlDbType.Text) { Value = DBNull.Value } : new NpgsqlParameter(name, value));
        return cmd;
    }

    static object Scalar(NpgsqlConnection db, string sql, params (string, object)[] ps) => Command(db, sql, ps).ExecuteScalar() is var v && v != DBNull.Value ? v : null;
    static void Exec(NpgsqlConnection db, string sql, params (string, object)[] ps) => Command(db, sql, ps).ExecuteNonQuery();

    static JsonArray Rows(NpgsqlConnection db, string sql, params (string, object)[] ps)
    {
        var rows = new JsonArray();
        using var r = Command(db, sql, ps).ExecuteReader();
        while (r.Read())
        {
            var o = new JsonObject();
            for (int i = 0; i < r.FieldCount; i++)
                o[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i) switch
                {
                    DateTime d => d.ToString("yyyy-MM-dd"), decimal m => m, long l => l, int n => n, short h => h, bool b => b, var v => v.ToString()
                };
            rows.Add(o);
        }
        return rows;
    }
}
