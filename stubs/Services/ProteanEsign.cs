// Stand-in for Protean (NSDL) eSign, the Aadhaar e-sign service that ReKYC/pdfEsign.aspx posts the
// request XML to (form field msg; URL from key data NSDL_ESIGN_URL). POST .../esign-doc/ takes the
// <Esign> request written by the eSign vendor library: aspId known (data/esign-asps.txt), responseUrl,
// a SHA-256 InputHash; it answers the Aadhaar number + OTP page. POST .../esign-doc/otp checks the
// number and OTP against data/esign-aadhaar.txt (aadhaar|otp|name|state|pincode) and answers a page
// that posts msg=<EsignResp> back to the responseUrl (as Protean does): status 1 with the signer's
// certificate (made here: CN name, T last four Aadhaar digits, S state, PostalCode) and a CMS
// signature over the input hash, or status 0 with errCode/errMsg.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;

namespace ServicesStandIn;

static class ProteanEsign
{
    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        if (req.HttpMethod != "POST") return (405, "text/plain", "POST the eSign request (form field msg)");
        var form = Form(req);
        XElement esign;
        try { esign = XElement.Parse(form.GetValueOrDefault("msg", "")); }
        catch { return (400, "text/plain", "msg is not an eSign request XML"); }
        string respUrl = (string)esign.Attribute("responseUrl") ?? "", txn = (string)esign.Attribute("txn") ?? "";
        if (esign.Name.LocalName != "Esign" || respUrl == "") return (400, "text/plain", "no Esign element with a responseUrl");
        var hash = esign.Descendants("InputHash").FirstOrDefault();
        string error = !Program.Records("esign-asps.txt").Any(r => r[0] == (string)esign.Attribute("aspId")) ? "ESP-101|Invalid ASP ID"
            : hash == null || !System.Text.RegularExpressions.Regex.IsMatch(hash.Value.Trim(), "^[0-9A-Fa-f]{64}$") ? "ESP-103|Invalid input hash" : null;
        if (error != null) return PostBack(respUrl, Resp(txn, "0", error.Split('|')[0], error.Split('|')[1]));
        if (!req.Url.AbsolutePath.TrimEnd('/').EndsWith("/otp"))
            return (200, "text/html", "<html><body><h3>Aadhaar eSign</h3><form method='POST' action='" + req.Url.AbsolutePath.TrimEnd('/') + "/otp'>" +
                "<input type='hidden' name='msg' value='" + WebUtility.HtmlEncode(form["msg"]) + "'>Aadhaar number <input name='aadhaar'> OTP <input name='otp'>" +
                "<input type='submit' value='Sign'></form></body></html>");
        var who = Program.Records("esign-aadhaar.txt").FirstOrDefault(r => r[0] == form.GetValueOrDefault("aadhaar", "").Trim());
        if (who == null) return PostBack(respUrl, Resp(txn, "0", "ESP-940", "Invalid Aadhaar number"));
        if (who[1] != form.GetValueOrDefault("otp", "").Trim()) return PostBack(respUrl, Resp(txn, "0", "ESP-944", "OTP validation failed"));

        var names = new X500DistinguishedNameBuilder();
        names.AddCommonName(who[2]);
        names.Add("2.5.4.12", who[0][^4..]);
        names.AddStateOrProvinceName(who[3]);
        names.Add("2.5.4.17", who[4]);
        using var rsa = RSA.Create(2048);
        using var cert = new CertificateRequest(names.Build(), rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
            .CreateSelfSigned(DateTimeOffset.Now.AddMinutes(-5), DateTimeOffset.Now.AddMinutes(30));
        var cms = new SignedCms(new ContentInfo(Convert.FromHexString(hash.Value.Trim())), true);
        cms.ComputeSignature(new CmsSigner(cert) { IncludeOption = X509IncludeOption.EndCertOnly });
        var resp = Resp(txn, "1", "NA", "NA");
        resp.Add(new XElement("UserX509Certificate", Convert.ToBase64String(cert.RawData)),
            new XElement("Signatures", new XElement("DocSignature", new XAttribute("id", (string)hash.Attribute("id") ?? "1"),
                new XAttribute("sigHashAlgorithm", "SHA256"), new XAttribute("error", ""), Convert.ToBase64String(cms.Encode()))));
        return PostBack(respUrl, resp);
    }

    static XElement Resp(string txn, string status, string errCode, string errMsg) => new("EsignResp", new XAttribute("ver", "2.1"),
        new XAttribute("status", status), new XAttribute("ts", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss")), new XAttribute("txn", txn),
        new XAttribute("resCode", Guid.NewGuid().ToString("N")), new XAttribute("errCode", errCode), new XAttribute("errMsg", errMsg));

    static (int, string, string) PostBack(string url, XElement resp) => (200, "text/html",
        "<html><body onload='document.forms[0].submit()'><form method='POST' action='" + WebUtility.HtmlEncode(url) + "'>" +
        "<input type='hidden' name='msg' value='" + WebUtility.HtmlEncode(resp.ToString(SaveOptions.DisableFormatting)) + "'></form></body></html>");

    /// <summary>The fields of a urlencoded or multipart/form-data body.</summary>
    static Dictionary<string, string> Form(HttpListenerRequest req)
    {
        string body = new StreamReader(req.InputStream, req.ContentEncoding).ReadToEnd(), type = req.ContentType ?? "";
        var fields = new Dictionary<string, string>();
        if (type.Contains("boundary="))
        {
            string boundary = "--" + type[(type.IndexOf("boundary=") + 9)..].Trim('"');
            foreach (string part in body.Split(boundary).Skip(1))
            {
                int head = part.IndexOf("\r\n\r\n");
                var name = System.Text.RegularExpressions.Regex.Match(head < 0 ? "" : part[..head], "name=\"([^\"]*)\"");
                if (name.Success) fields[name.Groups[1].Value] = part[(head + 4)..].TrimEnd('\n').TrimEnd('\r');
            }
        }
        else
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                fields[WebUtility.UrlDecode(pair.Split('=')[0])] = WebUtility.UrlDecode(pair.Contains('=') ? pair[(pair.IndexOf('=') + 1)..] : "");
        return fields;
    }
}
