// Stand-in for the TorriRel cloud, the vendor's gateway to Aadhaar eSign, DigiLocker and Aadhaar masking
// (base URL from key data TORRIREL_CLOUD_URL, CommonFunctions.getTorriRelCloudBaseURL; masking URL key AADHAARMASK_URL):
//   POST ekyc/api/eSignNSDL/generateToken, ekyc/api/DigiLocker/generateToken (ReKYC/pdfEsign, digiLockerConnect):
//        JSON {clientId, reqFor, reqId, UAT, encPassword, callbackURL} with header signedData =
//        sha256(clientId:encPassword:callbackURL); encPassword must decrypt to the client's GUID (data/torrirel-cloud.txt)
//        -> {"token":…} or {"token":"","msg":…};
//   POST ekyc/eSignNSDL.aspx (browser, form dataType/signedData/dataContent = base64 JSON with token and pdfData):
//        "signs" the PDF (a rubber-stamp annotation "eSigned by <name>" at each coordinate, the file kept under
//        $SERVICES_DIR/torrirel) and posts it back to the callback URL as dataContent (encrypted with the return key);
//   POST ekyc/digiLocker.aspx: a sign-in form asking the Aadhaar number; posted with one known in
//        data/digilocker-people.txt it posts the e-Aadhaar and e-PAN (XML and a one-page PDF) back to the callback URL (encrypted);
//   POST ekyc/api/maskAadhaar (Bearer key): JSON {fileName, fileBase64} -> the file with every 12-digit Aadhaar
//        number in its text masked to XXXX XXXX nnnn: {fileName, fileBase64, masked}.
// Nothing is signed for real and no OTP is asked: a plain stand-in that lets the code run.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.IO;

namespace ServicesStandIn;

static class TorriRelCloud
{
    record Token(string Kind, string ClientId, string ReqFor, string ReqId, string CallbackUrl);
    static readonly ConcurrentDictionary<string, Token> tokens = new();

    static string Key(string name) => Program.Records("torrirel-cloud.txt").First(r => r[0] == "key" && r[1] == name)[2];
    static string Sha256(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).ToLower();

    // AES-CBC as CommonFunctions.aesEncryptString: the key's own bytes (hashed with SHA-256 when hash), IV its first 16 bytes.
    static Aes Aes(string key, bool hash)
    {
        byte[] k = Encoding.UTF8.GetBytes(key);
        if (hash) k = SHA256.HashData(k);
        var aes = System.Security.Cryptography.Aes.Create(); aes.Key = k; aes.IV = k.Take(16).ToArray();
        return aes;
    }
    static string Encrypt(string text, string key, bool hash)
    {
        using var aes = Aes(key, hash); byte[] b = Encoding.UTF8.GetBytes(text);
        return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(b, 0, b.Length));
    }
    static string Decrypt(string text, string key, bool hash)
    {
        try { using var aes = Aes(key, hash); byte[] b = Convert.FromBase64String(text); return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(b, 0, b.Length)); }
        catch (Exception) { return null; }
    }

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        string path = req.Url.AbsolutePath.TrimEnd('/');
        string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
        if (req.HttpMethod != "POST") return (405, "text/plain", "POST only");
        if (path.EndsWith("/api/eSignNSDL/generateToken")) return GenerateToken("eSign", "esign-password", req, body);
        if (path.EndsWith("/api/DigiLocker/generateToken")) return GenerateToken("DigiLocker", "digilocker", req, body);
        if (path.EndsWith("/ekyc/eSignNSDL.aspx")) return ESign(Form(body));
        if (path.EndsWith("/ekyc/digiLocker.aspx")) return DigiLocker(Form(body));
        if (path.EndsWith("/api/maskAadhaar")) return MaskAadhaar(req, body);
        return (404, "text/plain", "no such operation: " + path);
    }

    static Dictionary<string, string> Form(string body) =>
        body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
            .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");

    static (int, string, string) Json(int status, object o) => (status, "application/json", JsonSerializer.Serialize(o));

    static (int, string, string) GenerateToken(string kind, string keyName, HttpListenerRequest req, string body)
    {
        JsonElement j;
        try { j = JsonDocument.Parse(body).RootElement; } catch (Exception) { return Json(400, new { token = "", msg = "body is no JSON" }); }
        string S(string n) => j.TryGetProperty(n, out var v) ? v.ToString() : "";
        string clientId = S("clientId"), encPassword = S("encPassword"), callback = S("callbackURL");
        if (req.Headers["signedData"] != Sha256(clientId + ":" + encPassword + ":" + callback))
            return Json(401, new { token = "", msg = "signedData does not match the request" });
        var client = Program.Records("torrirel-cloud.txt").FirstOrDefault(r => r[0] == "client" && r[1] == clientId);
        if (client == null || Decrypt(encPassword, Key(keyName), false) != client[2])
            return Json(401, new { token = "", msg = "unknown client or wrong password" });
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLower();
        tokens[token] = new Token(kind, clientId, S("reqFor"), S("reqId"), callback);
        return Json(200, new { token, reqFor = S("reqFor"), reqId = S("reqId"), UAT = S("UAT") });
    }

    // The browser form that posts dataContent to the caller's callback URL (as the gateway returns to it).
    static (int, string, string) PostBack(string callbackUrl, string dataContent) =>
        (200, "text/html", "<html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\""
            + WebUtility.HtmlEncode(WebUtility.UrlDecode(callbackUrl)) + "\"><input type=\"hidden\" name=\"dataContent\" value=\""
            + WebUtility.HtmlEncode(dataContent) + "\" /><noscript><input type=\"submit\" value=\"Continue\" /></noscript></form></body></html>");

    static Token Check(Dictionary<string, string> form, string kind, out JsonElement content, out string token)
    {
        content = default; token = "";
        try { content = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(form.GetValueOrDefault("dataContent", "")))).RootElement; }
        catch (Exception) { return null; }
        token = content.TryGetProperty("token", out var t) ? t.ToString() : "";
        return tokens.TryGetValue(token, out var tk) && tk.Kind == kind && form.GetValueOrDefault("signedData") == Sha256(token + ":" + tk.CallbackUrl) ? tk : null;
    }

    static (int, string, string) ESign(Dictionary<string, string> form)
    {
        var tk = Check(form, "eSign", out var c, out string token);
        if (tk == null) return (400, "text/plain", "unknown token or signedData does not match");
        string S(string n) => c.TryGetProperty(n, out var v) ? v.ToString() : "";
        object result;
        try
        {
            using var doc = PdfReader.Open(new MemoryStream(Convert.FromBase64String(S("pdfData"))), PdfDocumentOpenMode.Modify);
            string coords = S("coordinates");
            if (coords == "") coords = doc.PageCount + "-50,50,50,150;";
            foreach (Match m in Regex.Matches(coords, @"(\d+)-(\d+),(\d+),(\d+),(\d+)"))
            {
                int page = Math.Clamp(int.Parse(m.Groups[1].Value), 1, doc.PageCount);
                double x = double.Parse(m.Groups[2].Value), y = double.Parse(m.Groups[3].Value), h = double.Parse(m.Groups[4].Value), w = double.Parse(m.Groups[5].Value);
                // A rubber-stamp annotation holds only a visible note with no certificate or
                // signature value, so PDF readers list no signature on this file, unlike the PDF
                // that Aadhaar eSign returns, which carries a digital signature.
                var stamp = new PdfRubberStampAnnotation(doc)
                {
                    Icon = PdfRubberStampAnnotationIcon.Approved, Title = S("name"),
                    Contents = $"eSigned by {S("name")}, {S("location")}, {S("reasonForSign")}, {DateTime.Now:yyyy-MM-dd HH:mm:ss} (stand-in)",
                    Rectangle = new PdfRectangle(new PdfSharp.Drawing.XRect(x, y, w, h)),
                };
                doc.Pages[page - 1].Annotations.Add(stamp);
            }
            var ms = new MemoryStream(); doc.Save(ms);
            string dir = Path.Combine(Program.KeepDir, "torrirel"); Directory.CreateDirectory(dir);
            string fileName = $"{tk.ReqFor}_{tk.ReqId}_signedFinal.pdf";
            File.WriteAllBytes(Path.Combine(dir, fileName), ms.ToArray());
            result = new { success = true, errorCode = "", msg = "", encryptTempPDF = "", signedFinalPDF = Convert.ToBase64String(ms.ToArray()), fileName,
                esignCerSubject = "CN=" + S("name"), esignUserName = S("name"), esignAadhaar = "" };
        }
        catch (Exception e)
        {
            result = new { success = false, errorCode = "ESP-PDF", msg = Convert.ToBase64String(Encoding.UTF8.GetBytes("the PDF could not be read: " + e.Message)) };
        }
        tokens.TryRemove(token, out _);
        return PostBack(tk.CallbackUrl, Encrypt(JsonSerializer.Serialize(result), Key("esign-return"), true));
    }

    static (int, string, string) DigiLocker(Dictionary<string, string> form)
    {
        var tk = Check(form, "DigiLocker", out _, out string token);
        if (tk == null) return (400, "text/plain", "unknown token or signedData does not match");
        string aadhaar = form.GetValueOrDefault("aadhaar", "").Replace(" ", "");
        var p = Program.Records("digilocker-people.txt").FirstOrDefault(r => r[0] == aadhaar);
        if (p == null)
            return (200, "text/html", "<html><body><form method=\"post\">DigiLocker sign-in (stand-in): Aadhaar number <input name=\"aadhaar\" />"
                + (aadhaar == "" ? "" : " <b>unknown Aadhaar number</b>")
                + $"<input type=\"hidden\" name=\"signedData\" value=\"{WebUtility.HtmlEncode(form["signedData"])}\" />"
                + $"<input type=\"hidden\" name=\"dataContent\" value=\"{WebUtility.HtmlEncode(form["dataContent"])}\" /><input type=\"submit\" value=\"Allow\" /></form></body></html>");
        // aadhaar|name|dob (dd-MM-yyyy)|gender|care of|house|street|locality|district|state|pincode|pan
        string A(string s) => WebUtility.HtmlEncode(s);
        // This XML has no Signature element, unlike the e-Aadhaar XML issued by UIDAI, which UIDAI
        // signs digitally.
        string xml = $"<Certificate><CertificateData><KycRes code=\"{Guid.NewGuid():N}\" ret=\"Y\" ts=\"{DateTime.Now:s}\" ttl=\"{DateTime.Now.AddDays(1):s}\" txn=\"{tk.ReqId}\">"
            + $"<UidData tkn=\"\" uid=\"xxxxxxxx{p[0][^4..]}\"><Poi dob=\"{A(p[2])}\" gender=\"{A(p[3])}\" name=\"{A(p[1])}\" />"
            + $"<Poa co=\"{A(p[4])}\" house=\"{A(p[5])}\" street=\"{A(p[6])}\" lm=\"\" loc=\"{A(p[7])}\" vtc=\"{A(p[7])}\" po=\"\" subdist=\"\" dist=\"{A(p[8])}\" state=\"{A(p[9])}\" pc=\"{A(p[10])}\" country=\"India\" />"
            + $"<LData co=\"\" lang=\"\" loc=\"\" name=\"\" house=\"\" street=\"\" lm=\"\" dist=\"\" vtc=\"\" pc=\"\" state=\"\" country=\"\" /><Pht>{Convert.ToBase64String(Photo(p[0]))}</Pht></UidData></KycRes></CertificateData></Certificate>";
        string pan = $"<Certificate language=\"99\" number=\"{A(p[11])}\" issuedAt=\"Income Tax Department\" issueDate=\"\" validFromDate=\"\" status=\"A\"><IssuedTo>"
            + $"<Person uid=\"xxxxxxxx{p[0][^4..]}\" name=\"{A(p[1])}\" dob=\"{A(p[2])}\" gender=\"{A(p[3])}\" swd=\"{A(p[4])}\" swdIndicator=\"\" maritalStatus=\"\" religion=\"\" phone=\"\" email=\"\"><Photo format=\"jpeg\" /></Person>"
            + $"</IssuedTo><CertificateData><PAN verifiedOn=\"{DateTime.Now:dd-MM-yyyy}\" /></CertificateData></Certificate>";
        var result = new { success = true, errorCode = "", msg = "", issuedDocuments = "[{\"doctype\":\"ADHAR\"},{\"doctype\":\"PANCR\"}]",
            eAadhaarXML = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)), panXML = Convert.ToBase64String(Encoding.UTF8.GetBytes(pan)),
            panBase64 = Convert.ToBase64String(Pdf($"e-PAN {p[11]} {p[1]} {p[2]}")), aadhaarBase64 = Convert.ToBase64String(Pdf($"e-Aadhaar xxxxxxxx{p[0][^4..]} {p[1]} {p[2]} {p[5]} {p[6]} {p[7]} {p[8]} {p[9]} {p[10]}")), uriPAN = "in.gov.pan-PANCR-" + p[11], uriADHAR = "in.gov.uidai-ADHAR-xxxxxxxx" + p[0][^4..] };
        tokens.TryRemove(token, out _);
        return PostBack(tk.CallbackUrl, Encrypt(JsonSerializer.Serialize(result), Key("digilocker"), false));
    }

    // The Aadhaar photo: a 40x50 grey PNG whose shade comes from the number.
    static byte[] Photo(string aadhaar)
    {
        byte shade = (byte)(64 + Math.Abs(aadhaar.GetHashCode() % 128));
        var raw = new MemoryStream();
        for (int y = 0; y < 50; y++) { raw.WriteByte(0); for (int x = 0; x < 40; x++) raw.WriteByte(shade); }
        var z = new MemoryStream();
        using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) raw.WriteTo(zs);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        void Chunk(string type, byte[] data)
        {
            byte[] t = Encoding.ASCII.GetBytes(type);
            png.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(data.Length)));
            png.Write(t); png.Write(data);
            png.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(Crc32(t.Concat(data)))));
        }
        Chunk("IHDR", new byte[] { 0, 0, 0, 40, 0, 0, 0, 50, 8, 0, 0, 0, 0 });
        Chunk("IDAT", z.ToArray());
        Chunk("IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static uint Crc32(IEnumerable<byte> bytes)
    {
        uint c = 0xFFFFFFFF;
        foreach (byte b in bytes) { c ^= b; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
        return ~c;
    }

    // A one-page PDF showing the line (the issued document as DigiLocker gives it).
    static byte[] Pdf(string line)
    {
        string text = "BT /F1 10 Tf 20 50 Td (" + line.Replace("\\", "").Replace("(", "").Replace(")", "") + ") Tj ET";
        var objs = new[] { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 600 100] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {text.Length} >>\nstream\n{text}\nendstream", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>" };
        var pdf = new StringBuilder("%PDF-1.4\n"); var offsets = new List<int>();
        for (int i = 0; i < objs.Length; i++) { offsets.Add(pdf.Length); pdf.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n"); }
        int xref = pdf.Length;
        pdf.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
        foreach (int o in offsets) pdf.Append($"{o:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }

    static (int, string, string) MaskAadhaar(HttpListenerRequest req, string body)
    {
        if (req.Headers["Authorization"] != "Bearer " + Key("aadhaar-mask")) return Json(401, new { fileName = "", fileBase64 = "", msg = "wrong key" });
        JsonElement j;
        try { j = JsonDocument.Parse(body).RootElement; } catch (Exception) { return Json(400, new { fileName = "", fileBase64 = "", msg = "body is no JSON" }); }
        byte[] file;
        try { file = Convert.FromBase64String(j.GetProperty("fileBase64").GetString()); } catch (Exception) { return Json(400, new { fileName = "", fileBase64 = "", msg = "fileBase64 missing" }); }
        // the file's text taken byte for byte (Latin-1), so binary parts stay as they are
        string text = Encoding.Latin1.GetString(file);
        int masked = 0;
        text = Regex.Replace(text, @"(?<!\d)\d{4}([ -]?)\d{4}\1(\d{4})(?!\d)", m => { masked++; return "XXXX" + m.Groups[1].Value + "XXXX" + m.Groups[1].Value + m.Groups[2].Value; });
        return Json(200, new { fileName = "masked_" + j.GetProperty("fileName").GetString(), fileBase64 = Convert.ToBase64String(Encoding.Latin1.GetBytes(text)), masked });
    }
}
