/*
 * Builds, signs and posts a single PAN verification request over HTTPS, and wraps the reply or any
 * exception in a response object. The caller sets the endpoint, the certificate file, its password
 * and the user ID, then calls validatePAN. That method stamps the time and transaction ID and
 * sends them as HTTP headers. It serialises the PAN details as a JSON array, signs that exact text
 * with Sign, and posts it with its Base64 signature. After each call, the header text, the body,
 * the combined request text and the raw HTTP result stay readable through read-only properties.
 * WriteTextFileLog is a separate static helper that writes day-based text logs.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.IO;


namespace garvaNor
{
    public class PANVerificationNSDLv4
    {
        private string _URL = "";
        private string _PFXPassword = "";
        private string _certificatePath = "";
        private string _userID = "";
        /// <summary>
        /// Sent as the Records_count header; the default of 1 matches the single-element array that
        /// validatePAN builds.
        /// </summary>
        private string _recordsCount = "1";
        private string _timeStamp = "";
        private string _transactionID = "";
        private string _version = "4";
        private string _requestHeaders = "";
        private string _cData = "";
        private string _requestData = "";

        /// <summary>
        /// Holds the raw HTTP response of the last successful post; it stays null until a post
        /// completes.
        /// </summary>
        private HttpResponseMessage _result;

        public string URL
        {
            get { return _URL; }
            set { _URL = value; }
        }

        public string PFXPassword
        {
            set { _PFXPassword = value; }
        }

        public string certificatePath
        {
            set { _certificatePath = value; }
        }

        public string userID
        {
            get { return _userID; }
            set { _userID = value; }
        }

        public string recordsCount
        {
            get { return _recordsCount; }
            set { _recordsCount = value; }
        }

        public string timeStamp
        {
            get { return _timeStamp; }
        }

        public string transactionID
        {
            get { return _transactionID; }
        }

        public string version
        {
            get { return _version; }
        }

        public string requestHeaders
        {
            get { return _requestHeaders; }
        }

        public string cData
        {
            get { return _cData; }
        }

        public string requestData
        {
            get { return _requestData; }
        }

        public HttpResponseMessage result
        {
            get { return _result; }
        }

        public PANVerificationNSDLv4()
        {
            // The fields start as empty strings, so each check falls through to its fallback
            // value; the setters can override these values after construction.
            _URL = !String.IsNullOrEmpty(URL) ? _URL : "https://121.240.36.237/TIN/PanInquiryAPIBackEnd"; 
            _PFXPassword = !String.IsNullOrEmpty(_PFXPassword) ? _PFXPassword : "YOUR_PFX_PASSWORD";
            _certificatePath = !String.IsNullOrEmpty(_certificatePath) ? _certificatePath : @"D:\SampleUser\New NSDL PAN Verification\signer\Signer.pfx";
            _userID = !String.IsNullOrEmpty(_userID) ? _userID : "YOUR_USER_ID";
        }

        public PANVerificationNSDLv4Response validatePAN(string PAN, string fullName, string dob, string fatherName = "")
        {

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // These ServicePointManager settings are process-wide, so they also apply to
                    // other connections in the same process; TLS 1.2 is ORed onto the protocols
                    // already enabled.
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptAllCertifications);

                    DateTime cd = DateTime.Now;

                    //NSDL Header parameters:
                    _timeStamp = cd.ToString("yyyy-MM-ddTHH:mm:ss");
                    // A user ID of U1 gives U1: followed by 17 digits, from the year down to the
                    // milliseconds.
                    _transactionID = _userID + ":" + cd.ToString("yyyyMMddHHmmssfff");

                    client.DefaultRequestHeaders.Add("User_ID", _userID);
                    client.DefaultRequestHeaders.Add("Records_count", _recordsCount);
                    client.DefaultRequestHeaders.Add("Request_time", _timeStamp);
                    client.DefaultRequestHeaders.Add("Transaction_ID", _transactionID);
                    client.DefaultRequestHeaders.Add("Version", _version);

                    // This is a JSON copy of the headers kept for inspection only; the actual
                    // headers are the DefaultRequestHeaders added above.
                    _requestHeaders = "{\"User_ID\":\"" + _userID + "\", \"Records_count\":\"" + _recordsCount + "\", \"Request_time\":\"" + _timeStamp + "\", \"Transaction_ID\":\"" + _transactionID + "\", \"Version\":\"" + _version + "\"}";

                    //NSDL Request body parameters:
                    var cData = "[{\"pan\":\"" + PAN + "\",\"name\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(fullName) + "\",\"fathername\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(fatherName) + "\",\"dob\":\"" + dob + "\"}]";
                    
                    // The signature covers the UTF-8 bytes of the cData text exactly, so that text
                    // must not change after signing.
                    string signature;
                    // The PFX must contain the private key; the certificate is disposed as soon as
                    // the signature is computed.
                    using (X509Certificate2 cert = new X509Certificate2(_certificatePath, _PFXPassword))
                    {
                        signature = Convert.ToBase64String(Sign(System.Text.Encoding.UTF8.GetBytes(cData), cert));
                    }

                    // The signed array is embedded unchanged as inputData, so the bytes the server
                    // checks match the signed bytes.
                    _cData = "{\"inputData\":" + cData + ",\"signature\":\"" + signature + "\"}";

                    // This combined headers-and-body text is exposed through requestData and is
                    // never sent.
                    _requestData = "{\"headers\": " + _requestHeaders + ", \"body\": " + _cData + "}";
                    
                    var httpContent = new StringContent(_cData, System.Text.Encoding.UTF8, "application/json");

                    // Result blocks the calling thread until the post completes.
                    _result = client.PostAsync(_URL, httpContent).Result;

                    // Non-success HTTP statuses also reach this line, with their body text and the
                    // error flag set to false.
                    return new PANVerificationNSDLv4Response(_result.Content.ReadAsStringAsync().Result, false);

                }
            }
            catch (Exception err)
            {
                // Any failure, such as a bad certificate path, a wrong password or a network
                // error, returns the exception message with the error flag set to true.
                return new PANVerificationNSDLv4Response(err.Message, true);
            }
        }

        /// <summary>
        /// Wraps the data in a PKCS #7 SignedCms, signs it with the certificate's private key and
        /// returns the DER encoding; null arguments throw before any work is done.
        /// </summary>
        public static byte[] Sign(byte[] data, X509Certificate2 certificate)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            // attach a signature, and 
            // return a PKCS #7 signed message in binary form
            ContentInfo content = new ContentInfo(data);
            // Passing false makes the signature attached, so the encoded message carries the data
            // itself.
            SignedCms cms = new SignedCms(content,
            false);

            CmsSigner signer = new CmsSigner(
            SubjectIdentifierType.IssuerAndSerialNumber, certificate);

            cms.ComputeSignature(signer);

            return cms.Encode();
        }

        /// <summary>
        /// Returns true only when SslPolicyErrors is None, so any name mismatch, chain error or
        /// missing certificate rejects the server.
        /// </summary>
        public bool AcceptAllCertifications(object sender, X509Certificate certification, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        public static void WriteTextFileLog(string errorMessage, string type = "")
        {
            try
            {
                // Logs go to one file per day, named dd-MM-yy.txt under /Logs/; MapPath needs a
                // current HTTP request, and outside one the call throws and the catch swallows it.
                string path = System.Web.HttpContext.Current.Server.MapPath("/Logs/") + DateTime.Today.ToString("dd-MM-yy") + ".txt";
                if (!File.Exists(path))
                {
                    File.Create(path).Close();
                }
                using (StreamWriter w = File.AppendText(path))
                {
                    string logText = "Message : " + errorMessage;
                    // An empty type writes a timestamped message, "E" writes only a separator line
                    // and drops the message, and any other type writes nothing.
                    if (string.IsNullOrEmpty(type))
                    {
                        w.WriteLine("Log Entry : " + System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + " | " + logText);
                    }
                    else if (type == "E")
                    {
                        w.WriteLine("______________________________________________________________________________");
                    }
                    w.Flush();
                    w.Close();
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
