/*
 * Sends a signed inquiry for one tax identity number and turns the caret-separated reply into a
 * typed result. validatePAN joins the user ID and the number with '^' and signs those UTF-8 bytes
 * as a CMS message, using a certificate loaded from a PFX file. It then posts the data, the base64
 * signature and a version as a form to URL. Every outcome, reply or exception, comes back as an
 * NSDLpanVerificationResponse, with failures flagged by isError rather than thrown. Progress and
 * errors go to a daily text log under the web application's Logs folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Net.Security;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;

namespace garvaNor
{
    public class NSDLpanVerification
    {
        #region Properties
        private string _URL = "";
        public string URL { get { return _URL; } set { _URL = value; } }

        /// <summary>
        /// Write-only, so the password cannot be read back from the object once set.
        /// </summary>
        private string _PFXPassword = "";
        public string PFXPassword { set { _PFXPassword = value; } }

        private string _certificatePath = "";
        public string certificatePath { set { _certificatePath = value; } }

        private string _userID = "";
        public string userID { get { return _userID; } set { _userID = value; } }
        #endregion

        /// <summary>
        /// Runs before any property setter, so every field is still at its empty initializer and
        /// the default on the right is always taken; callers override a value by setting the
        /// property after construction.
        /// </summary>
        public NSDLpanVerification()
        {
            _URL = (!string.IsNullOrEmpty(URL) ? _URL : "https://14.140.81.154/TIN/PanInquiryBackEnd");
            _PFXPassword = (!string.IsNullOrEmpty(_PFXPassword) ? _PFXPassword : "<PFX_PASSWORD>");
            _certificatePath = (!string.IsNullOrEmpty(_certificatePath) ? _certificatePath : @"D:\Jalledex Norvimex\ReKYC\NSDL PAN Verification\signer\e-Mudhra Sub CA for Class 3 Document Signer 2022.pfx");
            _userID= (!string.IsNullOrEmpty(_userID) ? _userID : "<NSDL_USER_ID>");
        }
        /// <summary>
        /// Builds the payload as userID + "^" + PAN, so user ABC and number XYZ gives "ABC^XYZ". It
        /// signs the payload, posts it, and hands the raw reply to the response constructor for
        /// parsing.
        /// </summary>
        public NSDLpanVerificationResponse validatePAN(string PAN)
        {

            string strData = _userID + "^" + PAN;

            UTF8Encoding objUTF8 = new UTF8Encoding();
            WriteTextFileLog("Application Started");
            // The outer try covers loading the certificate and signing, and the inner one covers
            // the network exchange; both log the message and return it as an error response.
            try
            {
                // Needs the PFX file and its password; a missing file or wrong password throws
                // here and ends in the outer catch.
                X509Certificate2 signerCert = new X509Certificate2(_certificatePath, _PFXPassword);
                int Version = 2;

                // The CMS message is encoded with the content attached, so the signed bytes travel
                // inside the signature as well as in the data field.
                byte[] bytearray = Sign(objUTF8.GetBytes(strData), signerCert);
                signerCert.Dispose();
                string signatureData = Convert.ToBase64String(bytearray);

                try
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("data=" + strData);
                    // Only the signature is URL-encoded, because base64 can contain '+', '/' and
                    // '=' which would otherwise be read as form syntax; the data part is appended
                    // as it is.
                    sb.Append("&signature=" + HttpUtility.UrlEncode(signatureData));
                    sb.Append("&version=" + Version.ToString());

                    byte[] sbuffer = objUTF8.GetBytes(sb.ToString());
                    // SecurityProtocol is process-wide, so this choice also applies to every later
                    // request made in the same application domain.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    HttpWebRequest objHWRequest = (HttpWebRequest)WebRequest.Create(URL);
                    objHWRequest.Method = "POST";
                    objHWRequest.ContentType = "application/x-www-form-urlencoded";
                    // ContentLength must equal the number of bytes written below, or the request
                    // stream throws.
                    objHWRequest.ContentLength = sbuffer.Length;
                    // This per-request callback decides server certificate acceptance for this
                    // request only.
                    objHWRequest.ServerCertificateValidationCallback = AcceptAllCertifications;
                    ServicePointManager.Expect100Continue = true;
                    string respMsg;
                    using (Stream objStream = objHWRequest.GetRequestStream())
                    {
                        objStream.Write(sbuffer, 0, sbuffer.Length);
                        Console.WriteLine("Send");
                        using (HttpWebResponse objHWResponse = (HttpWebResponse)objHWRequest.GetResponse())
                        using (Stream strm = objHWResponse.GetResponseStream())
                        using (StreamReader objreader = new StreamReader(strm))
                        {
                            Console.WriteLine("Received");
                            respMsg = objreader.ReadToEnd();
                            objStream.Close();
                        }
                    }
                    WriteTextFileLog("Application Ended");

                    // If the reply has between two and ten '^' fields, the constructor's indexing
                    // throws, and the inner catch turns that into an error response.
                    return new NSDLpanVerificationResponse(respMsg,false);
                }
                catch (Exception ex1)
                {
                    WriteTextFileLog(ex1.Message);
                    return new NSDLpanVerificationResponse(ex1.Message, true);
                }
            }
            catch (Exception ex)
            {
                WriteTextFileLog(ex.Message);
                return new NSDLpanVerificationResponse(ex.Message, true);
            }
        }
        /// <summary>
        /// Wraps the bytes in a CMS ContentInfo and signs them with the certificate, which is
        /// identified by issuer and serial number. The certificate must carry its private key, as
        /// one loaded from a PFX does. Null arguments throw ArgumentNullException before any
        /// signing work.
        /// </summary>
        public static byte[] Sign(byte[] data, X509Certificate2 certificate)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            if (certificate == null)
                throw new ArgumentNullException("certificate");

            SignedCms signedCms = new SignedCms(new ContentInfo(data), false);
            var signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate);
            signedCms.ComputeSignature(signer);

            return signedCms.Encode();
        }

        /// <summary>
        /// Returns true only when the platform reported no SSL policy errors, so the server
        /// certificate is accepted exactly as default validation would accept it.
        /// </summary>
        public bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
        /// <summary>
        /// Appends to a file named from today's date in dd-MM-yy form under the site's /Logs/
        /// folder. With an empty type it writes a timestamped entry, with "E" a separator line, and
        /// with any other type nothing. Every exception is swallowed, so logging never fails the
        /// caller.
        /// </summary>
        public static void WriteTextFileLog(string errorMessage, string type = "")
        {
            try
            {
                // HttpContext.Current is null outside an ASP.NET request, so calls from elsewhere
                // throw here and fall silently into the empty catch.
                String logFilePath = HttpContext.Current.Server.MapPath("/Logs/") + DateTime.Today.ToString("dd-MM-yy") + ".txt";

                //Check if file exists with its full path   
                if (File.Exists(logFilePath) == false)
                {
                    //If file not found, create new one.
                    File.Create(logFilePath).Close();
                }
                //Write message to file
                using (StreamWriter writer = File.AppendText(logFilePath))
                {
                    //Write to file
                    String message = "Message : " + errorMessage;
                  
                    if (String.IsNullOrEmpty(type))
                    {
                        // The timestamp uses invariant culture, so entries read the same whatever
                        // the server's locale.
                        writer.WriteLine("Log Entry : " + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture) + " | " + message);
                        if (errorMessage.Contains("Requested item not found."))
                        {
                        }
                    }
                    else if (type == "E")
                    {
                        writer.WriteLine("______________________________________________________________________________");
                    }
                    //Close writer
                    writer.Flush();
                    writer.Close();
                }

            }
            catch (Exception)
            {
            }
        }
    }
    /// <summary>
    /// Read-only result of one inquiry. Every field starts as an empty string, so any part the
    /// reply did not supply reads as "".
    /// </summary>
    public class NSDLpanVerificationResponse
    {
        private string _returnCode = "";
        public string returnCode { get { return _returnCode; } }

        private string _returnCodeDescr = "";
        public string returnCodeDescr { get { return _returnCodeDescr; } }

        private string _PAN = "";
        public string PAN { get { return _PAN; } }

        private string _PANstatus = "";
        public string PANstatus { get { return _PANstatus; } }

        private string _PANstatusDescr = "";
        public string PANstatusDescr { get { return _PANstatusDescr; } }

        private string _lastName = "";
        public string lastName { get { return _lastName; } }

        private string _firstName = "";
        public string firstName { get { return _firstName; } }

        private string _middleName = "";
        public string middleName { get { return _middleName; } }

        private string _title = "";
        public string title { get { return _title; } }

        private string _lastUpdateDate = "";
        public string lastUpdateDate { get { return _lastUpdateDate; } }

        private string _nameOnCard = "";
        public string nameOnCard { get { return _nameOnCard; } }

        private string _aadhaarSeedingStatus = "";
        public string aadhaarSeedingStatus { get { return _aadhaarSeedingStatus; } }

        private string _reservedValue = "";
        public string reservedValue { get { return _reservedValue; } }

        private bool _isError = false;
        public bool isError { get { return _isError; } }

        private string _cErrorMsg = "";
        public string cErrorMsg { get { return _cErrorMsg; } }

        private string _responseData = "";
        public string responseData{get { return _responseData; } }
        /// <summary>
        /// Constants for callers to compare against returnCode ("1") and PANstatus ("E").
        /// </summary>
        public const string statusSuccess = "1";
        public const string existingAndValid = "E";

        /// <summary>
        /// In error mode only the message is kept. Otherwise the reply is split on '^' into fixed
        /// positions: "1^P^E^..." gives returnCode "1", PAN "P" and PANstatus "E". A one-field
        /// reply such as "3" sets only returnCode, and returnCodeDescr stays empty because the
        /// descriptions are filled inside the branch.
        /// </summary>
        public NSDLpanVerificationResponse(string data, bool bError = false )
        {
            if (bError)
            {
                _isError = true;
                _cErrorMsg = data;
            }
            else
            {
                _responseData = data;
                string[] arrData = data.Split('^');

                _returnCode = arrData[0];
                // More than one field means a record is present, and indices 1 to 10 must then all
                // exist; a shorter reply throws IndexOutOfRangeException.
                if (arrData.Count() > 1)
                {
                    _PAN = arrData[1];
                    _PANstatus = arrData[2];
                    _lastName = arrData[3];
                    _firstName = arrData[4];
                    _middleName = arrData[5];
                    _title = arrData[6];
                    _lastUpdateDate = arrData[7];
                    _nameOnCard = arrData[8];
                    _aadhaarSeedingStatus = arrData[9];
                    _reservedValue = arrData[10];

                    _PANstatusDescr = getPANstatusDescription(_PANstatus);
                    _returnCodeDescr = getReturnCodeDescription(_returnCode);
                }
            }
        }
        /// <summary>
        /// Each code is tested separately and must match exactly, case included. A null or unknown
        /// code returns "".
        /// </summary>
        public static string getPANstatusDescription(string cPANstatus)
        {

            string returnstatus = "";
            if (cPANstatus == "E")
            {
                returnstatus = "EXISTING AND VALID";
            }
            if (cPANstatus == "F")
            {
                returnstatus = "Marked as Fake";
            }
            if (cPANstatus == "X")
            {
                returnstatus = "Marked as Deactivated";
            }
            if (cPANstatus == "D")
            {
                returnstatus = "Deleted";
            }
            if (cPANstatus == "N")
            {
                returnstatus = "Record Not Found in ITD Database/Invalid PAN";
            }
            if (cPANstatus == "EA")
            {
                returnstatus = "Existing and Valid but event marked as 'Amalgamation' in ITD database";
            }
            if (cPANstatus == "EC")
            {
                returnstatus = "Existing and Valid but event marked as 'Acquisition' in ITD database";
            }
            if (cPANstatus == "ED")
            {
                returnstatus = "Existing and Valid but event marked as 'Death' in ITD database";
            }
            if (cPANstatus == "EI")
            {
                returnstatus = "Existing and Valid but event marked as 'Dissolution' in ITD database";
            }
            if (cPANstatus == "EL")
            {
                returnstatus = "Existing and Valid but event marked as 'Liquidated' in ITD database";
            }
            if (cPANstatus == "EM")
            {
                returnstatus = "Existing and Valid but event marked as 'Merger' in ITD database";
            }
            if (cPANstatus == "EP")
            {
                returnstatus = "Existing and Valid but event marked as 'Partition' in ITD database";
            }
            if (cPANstatus == "ES")
            {
                returnstatus = "Existing and Valid but event marked as 'Split' in ITD database";
            }
            if (cPANstatus == "EU")
            {
                returnstatus = "Existing and Valid but event marked as 'Under Liquidation' in ITD database";
            }
            return returnstatus;
        }
        /// <summary>
        /// Matches the code exactly, so "7" gives "7 - Number of PANs exceeds the limit (5)", while
        /// " 7" or any unknown code gives "".
        /// </summary>
        public static string getReturnCodeDescription(string cReturnCode)
        {
            string returnCode = "";
            if (cReturnCode == "1")
            {
                returnCode = "1 - Success";
            }
            if (cReturnCode == "2")
            {
                returnCode = "2 - System Error";
            }
            if (cReturnCode == "3")
            {
                returnCode = "3 - Authentication Failure";
            }
            if (cReturnCode == "4")
            {
                returnCode = "4 - User not authorized";
            }
            if (cReturnCode == "5")
            {
                returnCode = "5 - No PANs Entered";
            }
            if (cReturnCode == "6")
            {
                returnCode = "6 - User validity has expired";
            }
            if (cReturnCode == "7")
            {
                returnCode = "7 - Number of PANs exceeds the limit (5)";
            }
            if (cReturnCode == "8")
            {
                returnCode = "8 - Not enough balance";
            }
            if (cReturnCode == "9")
            {
                returnCode = "9 - Not an HTTPs request";
            }
            if (cReturnCode == "10")
            {
                returnCode = "10 - POST method not used";
            }
            if (cReturnCode == "11")
            {
                returnCode = "11 - SLAB_CHANGE_RUNNING";
            }
            if (cReturnCode == "12")
            {
                returnCode = "12 - Invalid version number entered";
            }
            if (cReturnCode == "13")
            {
                returnCode = "13 - User Not allowed for Version 3";
            }
            if (cReturnCode == "14")
            {
                returnCode = "14 - Input format is wrong for Version 3";
            }
            if (cReturnCode == "15")
            {
                returnCode = "15 - User ID not sent in Input request and only PAN sent";
            }
            if (cReturnCode == "16")
            {
                returnCode = "16 - Certificate Revocation List issued by the Certifying Authorities is expired";
            }
            if (cReturnCode == "17")
            {
                returnCode = "17 - User id Deactivated";
            }
            if (cReturnCode == "18")
            {
                returnCode = "18 - User ID not present in database or Wrong certificate used";
            }
            if (cReturnCode == "19")
            {
                returnCode = "19 - Signature sent in input request is blank";
            }
            if (cReturnCode == "20")
            {
                returnCode = "20 - User ID and PAN not sent in Input request";
            }
            if (cReturnCode == "21")
            {
                returnCode = "21 - Only ^ sent in Input request";
            }

            return returnCode;
        }
    }
}
