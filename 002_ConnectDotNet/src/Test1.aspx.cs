/*
 * Builds, encrypts, signs and posts a JSON request, then decrypts the signed reply and checks its
 * signature, next to AES and RSA helpers for the same wire format. SubmitEPI serializes a compact
 * body and encrypts it with a shared Base64 key. It signs a wrapper string from
 * CreateSignatureString that joins the header values with the plain JSON, then posts the
 * ciphertext and signature while sending those same values as HTTP headers. EncryptNSDL and
 * DecryptNSDL share a Base64(IV):Base64(cipher) layout, CreateSignature and VerifySignature share
 * unpadded Base64, and SignData and VerifySignData form a detached CMS pair. Page_Load reads an
 * XML response file and pulls certificate subject attributes from it.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web.UI.WebControls;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json.Linq;
namespace Connect_DotNet
{
    public partial class Test1 : System.Web.UI.Page
    {
        public void SubmitEPI() {
            string cm_bp_id = "POA";
            string depositorypartNumber = "IN890449";
            // Ticks count 100-nanosecond intervals since year 1. The value is reused verbatim in a
            // header and in the signed string, so both must come from this one variable.
            string req_ref_num = DateTime.Now.Ticks.ToString();
            // Day-first, with milliseconds. Like req_ref_num, the header and the signed text must
            // carry this exact string.
            string req_time = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff");
            // Anonymous type property names become the JSON keys on serialization, so renaming a
            // property here renames the wire field.
            var epidata =
           new {
               client_dtls = new[]{
                    new {
                        trn_typ = "IN302324",
                        trn_dt = DateTime.Now.ToString("yyyy-MM-dd"),
                        ref_num = "12146094",
                        cm_bp_id = cm_bp_id,
                        pool_ac_num = "49",
                        benf_acct_num = "BENF123",
                        optfld1 = "",
                        optfld2 = "",
                        optfld3 = "",
                        pool_ac_num_typ = "1",
						optfld4="",
						charge_collected_from="RELGPOAUCC",
						charge_payble_by="RELGPOATM",
						transcharge_payble_by="01",
						transcharge_collected_from="01",
						isin_dtls = new[]
                        {
                            new {
                                isin = "INE0XXM013J4",
                                quantity="000000000001000",
                                intrnl_ref_num ="REF13042026"
                            }
                        }
                    }
                }
           };
            // Formatting.None yields JSON with no whitespace. This exact text is both encrypted
            // and embedded in the signed string, so the two must stay byte-identical.
            string epidataJson = JsonConvert.SerializeObject(epidata,Formatting.None);
            string pv_key_base64 = "<NSDL_EPI_KEY_BASE64>";
            string encrypted = NsdlEpiCrypto.Encrypt(epidataJson, pv_key_base64);

            // The signature covers the plain JSON, not the ciphertext, wrapped with
            // depositorypartNumber as cm_bp_id. The header below carries that same value, while
            // the body's own cm_bp_id field holds "POA".
            string dataToSign= CreateSignatureString(depositorypartNumber, req_ref_num, req_time, epidataJson);

            string signature = NsdlEpiCrypto.CreateSignature(dataToSign, @"D:\certs\epi\client_signing.pfx", "<PFX_PASSWORD>");

            // The posted body holds only the ciphertext and the signature; the identifying values
            // travel in the headers.
            var payload = new
            {
                epidata = encrypted,
                signature = signature
            };

            // ServicePointManager is process-wide, so this also applies to every connection the
            // application opens afterward.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Add("cm_bp_id", depositorypartNumber);
            client.DefaultRequestHeaders.Add("req_ref_num", req_ref_num);
            client.DefaultRequestHeaders.Add("req_time", req_time);

            var payloadJson = JsonConvert.SerializeObject(payload);

            var content = new StringContent(
                payloadJson,
                Encoding.UTF8,
                "application/json"
            );

            // .Result blocks the calling thread until the POST completes, and a failed request
            // surfaces as an AggregateException.
            var response = client.PostAsync(
                "https://eservices-test.nsdl.com/epi-service/v2/public/submitEPIRequest",
                content
            ).Result;

            string responseStr = response.Content.ReadAsStringAsync().Result;
            // The response is disposed only after its body has been read into responseStr.
            response.Dispose();
            client.Dispose();
            // The result is dynamic, so data and signature are looked up by name at run time, and
            // a field absent from the JSON yields null.
            var result = JsonConvert.DeserializeObject<dynamic>(responseStr);

            string encryptedData = result.data;
            string respSignature = result.signature;
            // The reply is decrypted with the same shared key used for the request.
            string decrypted = NsdlEpiCrypto.Decrypt(encryptedData, pv_key_base64);
            string testLocalEncry= NsdlEpiCrypto.Encrypt("Sample User", pv_key_base64);
            string testLocalDecrypt = NsdlEpiCrypto.Decrypt(testLocalEncry, pv_key_base64);

            // The reply's signature is checked over the decrypted plaintext, using the
            // counterparty's public certificate rather than the client's own.
            bool isValid = NsdlEpiCrypto.VerifySignature(
                decrypted,
                respSignature,
                @"D:\certs\epi\nsdl_public_key.cer"
            );
            string exm = "{\"trn_typ\":\"EDIS\",\"cm_bp_id\":\"IN040120\",\"req_ref_num\":\"537786984678\",\"req_time\":\"20-11-2023 16:19:08\",\"epidata\":{\"client_dtls\":[{\"src_dp_id\":\"IN302871\",\"src_clnt_id\":\"41385561\",\"market_typ\":\"13\",\"setlmnt_num\":\"2018900\",\"poa_ddpi_id\":\"\",\"edis_ddpi_flag\":\"E\",\"edis_ref_num\":\"1234567890123456\",\"blck_indctor\":\"\",\"ddt_erly_payin_flag\":\"Y\",\"clnt_ucc\":\"\",\"trdng_mem_id\":\"\",\"exchng_id\":\"\",\"seg_id\":\"\",\"exctn_date\":\"2023-09-05\",\"isin_dtls\":[{\"isin\":\"IN0020050012\",\"quantity\":\"000000000001000\",\"intrnl_ref_num\":\"Internal ReferenceNO\"},{\"isin\":\"IN0020050012\",\"quantity\":\"000000000001000\",\"intrnl_ref_num\":\"Internal ReferenceNO\"},{\"isin\":\"IN0020050021\",\"quantity\":\"000000000001000\",\"intrnl_ref_num\":\"Internal ReferenceNO\"}]}]}}";
            // Signs with the client PFX and verifies with the client public certificate, so a true
            // isValid1 shows the two belong to one key pair.
            string signature1 = NsdlEpiCrypto.CreateSignature(epidataJson , @"D:\certs\epi\client_signing.pfx", "<PFX_PASSWORD>");
            bool isValid1 = NsdlEpiCrypto.VerifySignature(epidataJson,signature1, @"D:\certs\epi\client_public.cer");


            Console.WriteLine(responseStr);
        }

        /// <summary>
        /// Values are inserted raw, so the result is valid JSON only when they contain no quote or
        /// backslash. For example, ("A","1","t","{}") gives
        /// {"cm_bp_id":"A","req_ref_num":"1","req_time":"t","epidata":{}}, with epidata embedded as
        /// an object, not a string.
        /// </summary>
        public static string CreateSignatureString(string cm_bp_id, string req_ref_num, string req_time, string epidataJson)
        {
            // Exact string format NSDL expects (no spaces, no pretty print)
            string signData =
                "{" +
                "\"cm_bp_id\":\"" + cm_bp_id + "\"," +
                "\"req_ref_num\":\"" + req_ref_num + "\"," +
                "\"req_time\":\"" + req_time + "\"," +
                "\"epidata\":" + epidataJson +
                "}";

            return signData;
        }

  

        /// <summary>
        /// Reverses EncryptNSDL. Any failure, such as bad Base64, a wrong key length or a padding
        /// mismatch, is caught and returned as text beginning "Decryption Error: ", so callers must
        /// test for that prefix because nothing is thrown.
        /// </summary>
        public static string DecryptNSDL(string encryptedText, string base64Key)
        {
            try
            {
                byte[] keyBytes = Convert.FromBase64String(base64Key);

                // NSDL format is usually: IV + CipherText
                // Some implementations send with ":" separator
                var parts = encryptedText.Split(':');

                // Base64 never contains ':', so a well-formed value splits into exactly two parts.
                if (parts.Length != 2)
                    throw new Exception("Invalid encrypted format. Expected IV|CipherText");

                byte[] ivBytes = Convert.FromBase64String(parts[0]);
                byte[] cipherBytes = Convert.FromBase64String(parts[1]);

                using (Aes aes = Aes.Create())
                {
                    // The key must be 16, 24 or 32 bytes; any other length throws and lands in the
                    // catch.
                    aes.Key = keyBytes;
                    // AES uses a 16-byte IV, which is the first part produced by EncryptNSDL.
                    aes.IV = ivBytes;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        // PKCS7 padding is stripped here; a wrong key or IV usually fails the
                        // padding check and throws.
                        byte[] decryptedBytes =
                            decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);

                        return Encoding.UTF8.GetString(decryptedBytes);
                    }
                }
            }
            catch (Exception ex)
            {
                return "Decryption Error: " + ex.Message;
            }
        }

        /// <summary>
        /// A 5-byte plaintext pads to one 16-byte block and a 16-byte plaintext to two. For the
        /// 5-byte case the output is a 24-character IV, a colon and a 24-character ciphertext.
        /// </summary>
        public static string EncryptNSDL(string plainText, string base64Key)
        {
            // Convert pv_key (Base64) → Key bytes
            byte[] keyBytes = Convert.FromBase64String(base64Key);

            using (Aes aes = Aes.Create())
            {
                aes.Key = keyBytes;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                // IMPORTANT: generate random IV
                aes.GenerateIV();
                // The IV is read after GenerateIV so it can be sent with the ciphertext, since
                // decryption cannot work without it.
                byte[] ivBytes = aes.IV;

                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                    byte[] cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);

                    // NSDL format = Base64(IV) + ":" + Base64(CipherText)
                    string ivBase64 = Convert.ToBase64String(ivBytes);
                    string cipherBase64 = Convert.ToBase64String(cipherBytes);

                    return ivBase64 + ":" + cipherBase64;
                }
            }
        }

        // SIGN (.p12)
        public static string CreateSignature(string data, string pfxPath, string pfxPassword)
        {
            // Signs the UTF-8 bytes with SHA-256 and PKCS#1 v1.5 padding. GetRSAPrivateKey returns
            // null for a certificate without an RSA private key, which then throws at SignData.
            using (var certificate = new X509Certificate2(pfxPath,
                pfxPassword,
                X509KeyStorageFlags.Exportable))

            using (RSA rsa = certificate.GetRSAPrivateKey())
            {
                byte[] dataBytes = Encoding.UTF8.GetBytes(data);

                byte[] signatureBytes = rsa.SignData(
                    dataBytes,
                    HashAlgorithmName.SHA256,
                    RSASignaturePadding.Pkcs1);

                // A 2048-bit key gives a 256-byte signature: 344 Base64 characters ending in "==",
                // trimmed to 342. VerifySignature re-pads before decoding.
                string signature = Convert.ToBase64String(signatureBytes).TrimEnd('=');
               
                return signature;
            }
        }
        /// <summary>
        /// Returns false with a message in error instead of throwing. Any exception, including a
        /// null signature, a missing file or a non-RSA certificate, becomes error text.
        /// </summary>
        public static bool VerifySignature(string data, string signatureBase64, string cerPath,out string error)
        {
            error = string.Empty;
            try {

                // Restores the padding that CreateSignature trims. For 342 characters, 342 % 4 =
                // 2, so mod4 = 2 and "==" is appended; for 344, mod4 = 4 and nothing is added.
                int mod4 = 4 - signatureBase64.Length % 4;
                if (mod4 < 4)
                {
                    signatureBase64 += new string('=', mod4);
                }

                byte[] signatureBytes = Convert.FromBase64String(signatureBase64);

                byte[] dataBytes = Encoding.UTF8.GetBytes(data);

                // Load the public certificate
                X509Certificate2 certificate = new X509Certificate2(cerPath);

                // GetRSAPublicKey returns null for a non-RSA certificate; the resulting
                // NullReferenceException is caught below.
                using (RSA rsa = certificate.GetRSAPublicKey())
                {
                    bool isValid = rsa.VerifyData(
                        dataBytes,
                        signatureBytes,
                        HashAlgorithmName.SHA256,
                        RSASignaturePadding.Pkcs1);
                    // Signature verification failure is reported through error, separately from
                    // exceptions, so a caller can tell the two apart.
                    error = isValid ? "" : "Signature verification failed";
                    return isValid;   // returns true if signature is valid
                }
            }
            catch (Exception ex) {
                error = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Produces a detached CMS signature, because the second SignedCms argument is true: the
        /// data is not embedded, so a verifier must supply the same UTF-8 bytes. MachineKeySet
        /// imports the private key into the machine key store instead of the user profile.
        /// </summary>
        public string SignData(string data, string pfxPath, string password)
        {
            // Load the .p12 / .pfx certificate with private key
            using (X509Certificate2 cert = new X509Certificate2(pfxPath, password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable))
            {

            // Convert your data string to bytes
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);

            // Create a ContentInfo object
            var contentInfo = new System.Security.Cryptography.Pkcs.ContentInfo(dataBytes);

            // Create a SignedCms object using the content
            var signedCms = new System.Security.Cryptography.Pkcs.SignedCms(contentInfo, true);

            // Create a CmsSigner using the certificate
            var signer = new System.Security.Cryptography.Pkcs.CmsSigner(System.Security.Cryptography.Pkcs.SubjectIdentifierType.IssuerAndSerialNumber, cert);
            // Only the signer's certificate is embedded, not its issuing chain, which matters for
            // the trust check in VerifySignData.
            signer.IncludeOption = X509IncludeOption.EndCertOnly;
            // Set the digest algorithm to SHA-256
            signer.DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1"); // SHA-256 OID

            // Compute the signature
            signedCms.ComputeSignature(signer);

            // Encode the PKCS#7 signature as Base64
            byte[] encodedSignedCms = signedCms.Encode();
            // Unlike CreateSignature, this keeps the Base64 padding, which VerifySignData expects.
            return Convert.ToBase64String(encodedSignedCms);
            }
        }

        /// <summary>
        /// Checks a detached signature from SignData against data. The signer certificate is taken
        /// from inside the CMS blob, not from a file.
        /// </summary>
        public bool VerifySignData(string data, string signatureBase64)
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            // This decode sits outside the try, so invalid Base64 throws instead of returning
            // false.
            byte[] signatureBytes = Convert.FromBase64String(signatureBase64);
            
            // Create ContentInfo for the original data
            var contentInfo = new System.Security.Cryptography.Pkcs.ContentInfo(dataBytes);

            // Create SignedCms and decode the signature
            var signedCms = new System.Security.Cryptography.Pkcs.SignedCms(contentInfo, detached: true);
            // Decode is also outside the try, so malformed CMS bytes throw rather than returning
            // false.
            signedCms.Decode(signatureBytes);

            try
            {
                // Check the signature and that the signer's certificate is trusted
                signedCms.CheckSignature(verifySignatureOnly: false);
                // Reaching this line means both the signature and the signer's certificate chain
                // were accepted.
                return true;
            }
            catch
            {
                // Any failure, whether a bad signature or an untrusted chain (verifySignatureOnly
                // is false), returns false with no detail.
                return false;
            }
        }

        /// <summary>
        /// Runs on every page load. It reads a fixed local file, so a missing path throws from
        /// xmlDoc.Load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string path = @"D:\samples\esignResponse\ResponseXml.txt";
            path = @"D:\samples\esignResponse\SAMPLE USER__2026-08-07 174150_ResponseXml.txt";
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.Load(path);
            // The subject string extracted here is the input to each attribute lookup that
            // follows.
            var subject = CommonFunctions.getProteanEsignSubject(xmlDoc);
            
            var CN = CommonFunctions.getProteanEsignCertificateAttribute(subject, "CN");
            var S = CommonFunctions.getProteanEsignCertificateAttribute(subject, "S");
            var PostalCode = CommonFunctions.getProteanEsignCertificateAttribute(subject, "PostalCode");
            var T = CommonFunctions.getProteanEsignCertificateAttribute(subject, "T");

            string k = "<CVLKRA_KEY>";
            string t = "<CVLKRA_SECRET>";
            var eT = CVLKRACrypto.EncryptString(k, t);
            // Item2 of the tuple from EncryptString is passed back to DecryptString with the same
            // k, a round trip through CVLKRACrypto.
            var dT = CVLKRACrypto.DecryptString(k, eT.Item2);
 
        }
    }
}
