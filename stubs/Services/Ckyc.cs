// Stand-in for CERSAI's CKYC search API (003 TalmeDex shCkycSecuredSearch, URL set by its caller): POST of the
// signed XML REQ_ROOT (HEADER FI_CODE / REQUEST_ID / VERSION, CKYC_INQ PID / SESSION_KEY). Checks the enveloped
// signature with the certificate the request carries, opens SESSION_KEY (RSA) with CERSAI's test key that
// services.sh makes ($SERVICES_DIR/cersai.pfx, its certificate cersai.crt beside it) and PID (AES-256-ECB) with
// it, looks the ID_TYPE / ID_NO up in data/ckyc-people.txt and answers the person in a PID under a new session
// key sealed for the requester's certificate, the whole reply signed with CERSAI's key; else an ERROR.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace ServicesStandIn;

static class Ckyc
{
    static string Esc(string s) => System.Security.SecurityElement.Escape(s);

    static string Aes256(byte[] key, string text = null, string sealedText = null)
    {
        using var aes = Aes.Create();
        aes.Key = key;
        return text != null ? Convert.ToBase64String(aes.EncryptEcb(System.Text.Encoding.UTF8.GetBytes(text), PaddingMode.PKCS7))
            : System.Text.Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(sealedText), PaddingMode.PKCS7));
    }

    public static (int, string, string) Handle(HttpListenerRequest req)
    {
        var request = new XmlDocument { PreserveWhitespace = true };
        try { request.LoadXml(new StreamReader(req.InputStream).ReadToEnd()); }
        catch { return (400, "text/plain", "not XML"); }
        string Tag(XmlDocument doc, string name) => doc.GetElementsByTagName(name) is { Count: > 0 } n ? n[0].InnerText : "";
        string header = $"<HEADER><FI_CODE>{Esc(Tag(request, "FI_CODE"))}</FI_CODE><REQUEST_ID>{Esc(Tag(request, "REQUEST_ID"))}</REQUEST_ID>"
            + $"<REQ_DATE>{DateTime.Now:dd-MM-yyyy HH:mm:ss}</REQ_DATE><VERSION>{Esc(Tag(request, "VERSION"))}</VERSION></HEADER>";
        var cersai = X509CertificateLoader.LoadPkcs12FromFile(Path.Combine(Program.KeepDir, "cersai.pfx"), "cersai-try-pfx");
        string inquiry;
        var signature = new SignedXml(request);
        var signatures = request.GetElementsByTagName("Signature");
        X509Certificate2 requester = null;
        if (signatures.Count == 1) signature.LoadXml((XmlElement)signatures[0]);
        if (signatures.Count != 1 || !signature.CheckSignature()
            || (requester = signature.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<X509Certificate2>()).FirstOrDefault()) == null)
            inquiry = "<ERROR>Signature verification failed</ERROR>";
        else
        {
            var pid = new XmlDocument();
            try { pid.LoadXml(Aes256(cersai.GetRSAPrivateKey().Decrypt(Convert.FromBase64String(Tag(request, "SESSION_KEY")), RSAEncryptionPadding.Pkcs1), sealedText: Tag(request, "PID"))); }
            catch { pid = null; }
            // idtype|idno|ckycno|name|father's name|age|kyc date|updated date
            string[] person = pid == null ? null : Program.Records("ckyc-people.txt").FirstOrDefault(r => r[0] == Tag(pid, "ID_TYPE") && r[1] == Tag(pid, "ID_NO").ToUpper());
            if (pid == null) inquiry = "<ERROR>PID could not be read</ERROR>";
            else if (person == null) inquiry = "<ERROR>No record found</ERROR>";
            else
            {
                byte[] key = RandomNumberGenerator.GetBytes(32);
                string data = $"<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><PID_DATA><CKYC_NO>{Esc(person[2])}</CKYC_NO><NAME>{Esc(person[3])}</NAME>"
                    + $"<FATHERS_NAME>{Esc(person[4])}</FATHERS_NAME><AGE>{Esc(person[5])}</AGE><KYC_DATE>{Esc(person[6])}</KYC_DATE><UPDATED_DATE>{Esc(person[7])}</UPDATED_DATE></PID_DATA>";
                inquiry = $"<PID>{Aes256(key, data)}</PID><SESSION_KEY>{Convert.ToBase64String(requester.GetRSAPublicKey().Encrypt(key, RSAEncryptionPadding.Pkcs1))}</SESSION_KEY>";
            }
        }
        var reply = new XmlDocument();
        reply.LoadXml($"<REQ_ROOT>{header}<CKYC_INQ>{inquiry}</CKYC_INQ></REQ_ROOT>");
        var signed = new SignedXml(reply) { SigningKey = cersai.GetRSAPrivateKey() };
        var reference = new Reference { Uri = "" };
        reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
        signed.AddReference(reference);
        signed.ComputeSignature();
        reply.DocumentElement.AppendChild(reply.ImportNode(signed.GetXml(), true));
        return (200, "application/xml", reply.OuterXml);
    }
}
