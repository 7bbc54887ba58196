// Stand-in for DigiLocker's OAuth2 API (ssDigiLocker, called by digiLockerConnect.aspx; base URL from key
// data DIGILOCKER_URL in place of digilocker.meripehchaan.gov.in), a sign-in service: GET
// /public/oauth2/1/authorize (client from data/digilocker-clients.txt, PKCE S256) shows a sign-in form,
// its POST checks the user's PIN (data/digilocker-users.txt) and redirects to redirect_uri with code and
// state; POST /public/oauth2/{1,2}/token swaps the code (client secret, code_verifier against the
// challenge, same redirect_uri) for an access token; with the Bearer token: GET /public/oauth2/2/files/issued
// (the user's PAN and Aadhaar records), /public/oauth2/1/xml/<uri> (PAN verification XML),
// /public/oauth2/3/xml/eaadhaar (eAadhaar XML), /public/oauth2/1/file/<uri> (the record as a PDF);
// POST /public/oauth2/1/revoke (client by Basic authentication) ends the token.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

namespace ServicesStandIn;

static class DigiLocker
{
    static readonly Dictionary<string, (string client, string redirect, string challenge, string[] user)> codes = new();
    static readonly Dictionary<string, (string client, string[] user)> tokens = new();
    const string json = "application/json";

    static string[] Client(string id) => Program.Records("digilocker-clients.txt").FirstOrDefault(r => r[0] == id);
    static string Error(string code, string text) => new JsonObject { ["error"] = code, ["error_description"] = text }.ToJsonString();
    static string Esc(string s) => System.Security.SecurityElement.Escape(s);

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        var form = req.HttpMethod == "POST" ? HttpUtility.ParseQueryString(new StreamReader(req.InputStream).ReadToEnd()) : req.QueryString;
        string path = req.Url.AbsolutePath;
        if (path == "/public/oauth2/1/authorize") return Authorize(req.HttpMethod, form);
        if (path is "/public/oauth2/1/token" or "/public/oauth2/2/token") return Token(form);
        if (path == "/public/oauth2/1/revoke")
        {
            string[] basic = Encoding.UTF8.GetString(Convert.FromBase64String((req.Headers["Authorization"] ?? "Basic ").Substring(6))).Split(':', 2);
            if (Client(basic[0]) is not { } c || basic.Length < 2 || c[1] != basic[1]) return (401, json, Error("invalid_client", "Client authentication failed"));
            lock (tokens) return tokens.Remove(form["token"] ?? "") ? (200, json, "{\"success\":true}") : (400, json, Error("invalid_token", "Token not found"));
        }
        string auth = req.Headers["Authorization"] ?? "";
        string[] u;
        // Access tokens here stay valid until revoked or until the process ends, even though the
        // token reply states expires_in 3600; DigiLocker itself stops accepting an access token
        // once it has expired.
        lock (tokens) u = auth.StartsWith("Bearer ") && tokens.TryGetValue(auth[7..], out var t) ? t.user : null;
        if (u == null) return (401, json, Error("invalid_token", "The access token is not valid"));
        string panUri = "in.gov.pan-PANCR-" + u[6], aadhaarUri = "in.gov.uidai-ADHAR-" + u[5][^4..];
        string today = DateTime.Today.ToString("dd-MM-yyyy");
        // Every signed-in user gets both a PAN record and an Aadhaar record here, each dated
        // today, whereas DigiLocker lists only the documents actually issued to the account, each
        // with its own date.
        if (path == "/public/oauth2/2/files/issued")
            return (200, json, new JsonObject { ["items"] = new JsonArray(
                Item("PAN Verification Record", panUri, "PANCR", "in.gov.pan", "Income Tax Department", today),
                Item("Aadhaar Card", aadhaarUri, "ADHAR", "in.gov.uidai", "Unique Identification Authority of India (UIDAI)", today)), ["resource"] = "issued" }.ToJsonString());
        if (path == "/public/oauth2/1/xml/" + panUri)
            return (200, "application/xml", $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><Certificate language=\"99\" name=\"PAN Verification Record\" type=\"PANCR\" number=\"{Esc(u[6])}\" " +
                $"issuedAt=\"Income Tax Department\" issueDate=\"{today}\" validFromDate=\"{today}\" status=\"A\"><IssuedTo><Person uid=\"xxxxxxxx{u[5][^4..]}\" name=\"{Esc(u[2])}\" " +
                $"dob=\"{u[3]}\" swd=\"{Esc(u[7])}\" swdIndicator=\"S\" gender=\"{u[4]}\" maritalStatus=\"\" religion=\"\" phone=\"\" email=\"\"><Photo format=\"jpeg\"></Photo></Person></IssuedTo>" +
                $"<CertificateData><PAN verifiedOn=\"{today}\"/></CertificateData></Certificate>");
        if (path == "/public/oauth2/3/xml/eaadhaar")
        {
            string poa = $"co=\"{Esc(u[7])}\" house=\"{Esc(u[8])}\" street=\"{Esc(u[9])}\" lm=\"{Esc(u[10])}\" loc=\"{Esc(u[11])}\" vtc=\"{Esc(u[12])}\" subdist=\"{Esc(u[13])}\" " +
                         $"dist=\"{Esc(u[14])}\" state=\"{Esc(u[15])}\" pc=\"{u[16]}\" po=\"{Esc(u[17])}\" country=\"India\"";
            // This eAadhaar XML has an empty Pht and no digital signature, unlike the UIDAI
            // eAadhaar that DigiLocker serves, which is signed and carries the holder's
            // photograph.
            return (200, "application/xml", $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><Certificate><CertificateData><KycRes code=\"{Guid.NewGuid():N}\" ret=\"Y\" " +
                $"ts=\"{DateTime.Now:yyyy-MM-ddTHH:mm:ss}\" ttl=\"{DateTime.Now.AddYears(1):yyyy-MM-ddTHH:mm:ss}\" txn=\"UKC:{Guid.NewGuid():N}\"><UidData tkn=\"\" uid=\"xxxxxxxx{u[5][^4..]}\">" +
                $"<Poi dob=\"{u[3]}\" gender=\"{u[4]}\" name=\"{Esc(u[2])}\"/><Poa {poa}/><LData lang=\"\" name=\"\" {poa}/><Pht></Pht></UidData></KycRes></CertificateData></Certificate>");
        }
        if (path == "/public/oauth2/1/file/" + panUri) return (200, "application/pdf", Pdf($"PAN {u[6]} - {u[2]} - born {u[3]}"));
        if (path == "/public/oauth2/1/file/" + aadhaarUri) return (200, "application/pdf", Pdf($"Aadhaar xxxxxxxx{u[5][^4..]} - {u[2]} - {u[16]}"));
        return (404, json, Error("not_found", "No such document"));
    }

    static JsonObject Item(string name, string uri, string doctype, string issuerId, string issuer, string date) => new()
    {
        ["name"] = name, ["type"] = "file", ["size"] = "", ["date"] = date, ["parent"] = "", ["mime"] = new JsonArray("application/pdf", "application/xml"),
        ["uri"] = uri, ["doctype"] = doctype, ["description"] = name, ["issuerid"] = issuerId, ["issuer"] = issuer
    };

    static (int, string, string) Authorize(string method, System.Collections.Specialized.NameValueCollection q)
    {
        if (Client(q["client_id"] ?? "") == null) return (400, json, Error("invalid_client", "Unknown client_id"));
        if (q["response_type"] != "code" || q["code_challenge_method"] != "S256" || string.IsNullOrEmpty(q["code_challenge"]) || !Uri.IsWellFormedUriString(q["redirect_uri"], UriKind.Absolute))
            return (400, json, Error("invalid_request", "response_type=code, redirect_uri and an S256 code_challenge are required"));
        string message = "";
        if (method == "POST")
        {
            var user = Program.Records("digilocker-users.txt").FirstOrDefault(r => r[0] == q["username"] && r[1] == q["pin"]);
            if (user != null)
            {
                string code = Guid.NewGuid().ToString("N");
                lock (codes) codes[code] = (q["client_id"], q["redirect_uri"], q["code_challenge"], user);
                return (302, "text/plain", q["redirect_uri"] + (q["redirect_uri"].Contains('?') ? "&" : "?") + "code=" + code + "&state=" + HttpUtility.UrlEncode(q["state"] ?? ""));
            }
            message = "<p>Wrong user name or PIN.</p>";
        }
        var hidden = new StringBuilder();
        foreach (string k in new[] { "response_type", "client_id", "redirect_uri", "state", "code_challenge", "code_challenge_method", "purpose", "service_name", "dl_flow" })
            hidden.Append($"<input type=\"hidden\" name=\"{k}\" value=\"{HttpUtility.HtmlAttributeEncode(q[k] ?? "")}\">");
        return (200, "text/html", $"<html><body><h1>DigiLocker sign-in</h1><p>{HttpUtility.HtmlEncode(q["service_name"])}: {HttpUtility.HtmlEncode(q["purpose"])}</p>{message}" +
            $"<form method=\"post\">{hidden}User <input name=\"username\"> PIN <input name=\"pin\" type=\"password\"> <input type=\"submit\" value=\"Allow\"></form></body></html>");
    }

    static (int, string, string) Token(System.Collections.Specialized.NameValueCollection f)
    {
        if (Client(f["client_id"] ?? "") is not { } client || client[1] != f["client_secret"]) return (401, json, Error("invalid_client", "Client authentication failed"));
        if (f["grant_type"] != "authorization_code") return (400, json, Error("unsupported_grant_type", "grant_type must be authorization_code"));
        (string client, string redirect, string challenge, string[] user) c;
        // A code is used up on its first exchange, including a failed one, as OAuth 2.0 requires,
        // but here it has no time limit, whereas OAuth 2.0 requires authorization codes to expire
        // shortly after they are issued.
        lock (codes) { if (!codes.Remove(f["code"] ?? "", out c)) return (400, json, Error("invalid_grant", "The authorization code is not valid")); }
        string challenge = Convert.ToBase64String(SHA256.HashData(Encoding.ASCII.GetBytes(f["code_verifier"] ?? ""))).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        if (c.client != client[0] || c.redirect != f["redirect_uri"] || c.challenge != challenge)
            return (400, json, Error("invalid_grant", "code_verifier or redirect_uri does not match the authorization request"));
        string token = Guid.NewGuid().ToString("N");
        lock (tokens) tokens[token] = (client[0], c.user);
        return (200, json, new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600, ["scope"] = "files.issueddocs",
            ["digilockerid"] = "dl-" + c.user[0], ["name"] = c.user[2], ["dob"] = c.user[3].Replace("-", ""), ["gender"] = c.user[4], ["eaadhaar"] = "Y" }.ToJsonString());
    }

    /// <summary>A one-page PDF (ASCII, so it goes through the text reply unchanged) showing the text.</summary>
    static string Pdf(string text)
    {
        string content = "BT /F1 14 Tf 50 780 Td (" + text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj ET";
        string[] objects = { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {content.Length} >>\nstream\n{content}\nendstream", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Length; i++) { offsets.Add(pdf.Length); pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n"); }
        int xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (int o in offsets) pdf.Append($"{o:D10} 00000 n \n");
        return pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n").ToString();
    }
}
