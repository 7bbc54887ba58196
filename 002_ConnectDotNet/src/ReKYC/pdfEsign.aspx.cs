/*
 * Starts an electronic signature for a generated PDF. It handles account opening, re-KYC,
 * modification, reactivation and closure requests. Page_Load decodes the query string, checks the
 * licence and calls eSign. eSign refuses requests already in a success status, picks the signing
 * reason, writes a per-page coordinates file, logs the outgoing call and hands off to one of two
 * gateway paths. TorriRelCloudeSign gets a token and POSTs the PDF to a cloud service. The
 * NSDLeSign methods build the request through local signing libraries, then postNSDLeSignRequest
 * auto-submits it to the Protean eSign endpoint. The instance fields carry the coordinates path
 * and log keys between these steps, so eSign must run before either gateway method.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Collections.Specialized;
using garvaNor;
using System.IO;
using Connect_DotNet.eKYC;
using System.Linq;
using System.Text;
using PKCS7PDF_Signature;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System.Security.Cryptography;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Crypto;
using System.Threading;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Advanced;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Net.Http.Headers;
using System.Net;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using MultiEsignDLL;
using System.Data;

namespace Connect_DotNet.ReKYC
{
    /// <summary>
    /// ASP.NET page with no markup logic of its own. Every request, postbacks included, runs the
    /// whole signing hand-off from Page_Load and ends by replacing the response.
    /// </summary>
    public class pdfEsign : commonPageClass
    {
        /// <summary>
        /// The default Protean eSign endpoints. postNSDLeSignRequest uses one of them when
        /// NSDL_ESIGN_URL is empty, and eSign records the chosen one in the outgoing request log.
        /// </summary>
        public const string proteanUrlUAT = "https://pregw.esign.egov.proteantech.in/nsdl-esp/authenticate/esign-doc/";
        public const string proteanUrlLive = "https://esign.egov.proteantech.in/nsdl-esp/authenticate/esign-doc/";

        protected HtmlForm form1;

        /// <summary>
        /// Set from the optional fourth query-string field, or derived in eSign. The coordinates
        /// file it names is read later by both gateway paths.
        /// </summary>
        string coordinatesPath = "";
        /// <summary>
        /// Returned by SaveApiCallsRequestLog in eSign and passed back to every
        /// SaveApiCallsResponseLog call, so each response log entry is paired with its request
        /// entry.
        /// </summary>
        string serverDateTime = "";
        /// <summary>
        /// Holds the gateway name ("TorriRel" or "Protean") once eSign has run, and is used as the
        /// key for every log entry written afterwards.
        /// </summary>
        string reference = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only on the first GET, and only if the session has no id yet, the app-level session
            // id is copied in. eSign later forwards it to the success page.
            if (!this.Page.IsPostBack) if (string.IsNullOrEmpty(Convert.ToString(Session["connectSessionid"]))) Session["connectSessionid"] = ssApp.oApp.SessionVars.cSessionId;

            // Decoded qsdata is "type####requestId####pdfPath" with an optional fourth
            // "####coordinatesPath" field. Fewer than three fields makes the index lookups below
            // throw.
            string qsdata = eKYCfunctions.getQSdata(Request.QueryString["qsdata"], false);
            string[] tmp = qsdata.Split(new string[] { "####" }, StringSplitOptions.None);
            string resourceType = tmp[0];
            string reqId = tmp[1];
            string pdfPath = tmp[2];
            // Signing needs at least one of the REKYC, EKYC or REACTIVATION licences. Without one,
            // an alert is sent and nothing is signed, unless a debugger is attached.
            if (!garvaNor.ssFunctions.IsLicenseAvailable("REKYC") && !garvaNor.ssFunctions.IsLicenseAvailable("EKYC") && !garvaNor.ssFunctions.IsLicenseAvailable("REACTIVATION"))
            {
                if (!Debugger.IsAttached)
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('You do not have licence for EKYC/ReKYC! Please contact Contoso Solutions for support. !!!')", true);
                    return;
                }
            }
            try
            {
                // The fourth field is optional. When it is absent, the index throws, the catch
                // leaves coordinatesPath empty, and eSign derives a default path.
                coordinatesPath = tmp[3];
            }
            catch (Exception ex)
            {
            }
            eKYCfunctions.backupsEkycSetup();
            eSign(pdfPath, resourceType, reqId);
        }

        /// <summary>
        /// Returns false when the request was already processed. Otherwise it returns whatever the
        /// chosen gateway method returns, though both usually end the response before returning.
        /// </summary>
        private bool eSign(string pdfPath, string reqType, string reqId)
        {
            string cName = "";
            string location = "";
            // For these types, the signer name and city shown on the stamp come from the DLMAST
            // row for the session's Subcd, not from the request itself.
            if (reqType == "REKYCMOD" || reqType == "REKYCMODKRA" || reqType == "CLOSURE" || reqType == "REACTIVATION" || reqType == "REACTIVATIONKRA" || reqType == "REKYC" || reqType == "REKYCKRA")
            {
                cName = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "DESCR", "SUBCD = @subcd ", new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } });
                location = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "CITY", "SUBCD = @subcd ", new Dictionary<string, object> { { "@subcd", ssApp.oApp.SessionVars.Subcd } });
            }
            if (reqType == "CLOSURE")
            {
                string status = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("REKYC_CLOSURE"), "status", "closureId = @reqId ", new Dictionary<string, object> { { "@reqId", reqId } }).Trim();
                // A status found in statusSuccessArray means the request was already taken. The
                // alert is shown and signing stops, so the same request is never sent to a gateway
                // twice. The branches below apply the same rule to their own tables.
                if (eKYCconst.statusSuccessArray.Contains(status))
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Error: Account closure request [#" + reqId + "] already taken by us!!!')", true);
                    return false;
                }
            }
            else if (reqType == "REKYC" || reqType == "REKYCKRA")
            {
                string status = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("REKYC_REQUESTS"), "status", "requestId = @reqId ", new Dictionary<string, object> { { "@reqId", reqId } }).Trim();
                if (eKYCconst.statusSuccessArray.Contains(status))
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Error: REKYC application [#" + reqId + "] already taken by us!!!')", true);
                    return false;
                }
            }
            else if (reqType == "REKYCMOD" || reqType == "REKYCMODKRA")
            {
                string status = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("REKYCMOD_REQUESTS"), "status", "requestId = @reqId ", new Dictionary<string, object> { { "@reqId", reqId } }).Trim();
                if (eKYCconst.statusSuccessArray.Contains(status))
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Error: REKYC Modification application [#" + reqId + "] already taken by us!!!')", true);
                    return false;
                }
            }
            else if (reqType == "REACTIVATION" || reqType == "REACTIVATIONKRA")
            {
                string status = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("REACT_REQUESTS"), "status", "requestId = @reqId ", new Dictionary<string, object> { { "@reqId", reqId } }).Trim();
                if (eKYCconst.statusSuccessArray.Contains(status))
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Error: Acount ReActivation application [#" + reqId + "] already taken by us!!!')", true);
                    return false;
                }
            }

            else if (reqType == "EKYC" || reqType == "EKYCKRA")
            {
                // EKYC requests must have a row. An empty table makes Rows[0] throw.
                DataTable eDt = eKYCfunctions.getEkycRequestDt(reqId);
                // Empty middle names leave a double space, which Replace removes. For example "X",
                // "", "Y" gives "X  Y" and then "X Y".
                cName = (Convert.ToString(eDt.Rows[0]["firstName"]).Trim() + " " + Convert.ToString(eDt.Rows[0]["middleName"]).Trim() + " " + Convert.ToString(eDt.Rows[0]["lastName"])).Replace("  ", " ").Trim();
                location = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("EKYC_Address"), "City", "ekycId= @reqId ", new Dictionary<string, object> { { "@reqId", reqId } });

                string status = Convert.ToString(eDt.Rows[0]["status"]).Trim();
                if (eKYCconst.statusSuccessArray.Contains(status))
                {
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Error: EKYC application [#" + Convert.ToString(eDt.Rows[0]["ekycId"]) + "] already taken by us!!!')", true);
                    return false;
                }
            }

            // NSDL_ESIGN_MODE "1" selects the cloud token gateway. Any other value selects the
            // local Protean path.
            bool useTorriRelDLL = garvaNor.ssFunctions.GetKeyData("NSDL_ESIGN_MODE", "", 0).Trim() == "1";


            string reasonForSign = string.Empty;
            string strNSDL_ESIGN_TYPE = garvaNor.ssFunctions.GetKeyData(reqType + "_ESIGN_TYPE", "", 0).Trim(); ;
            // For every type except CLOSURE, signing is multi-page unless the key is exactly
            // "Single", ignoring case, so an empty key means multi. CLOSURE reverses this below
            // and is multi only when the key is "Multi".
            bool isMultiSign = "Single".ToLower() != strNSDL_ESIGN_TYPE.ToLower();
            ssDataTable dt = null;
            if (reqType == "REKYC" || reqType == "REKYCKRA")
            {
                dt = ssFunctions.getDataTable("REKYC_REQUESTS", "requestId=@reqId", new Dictionary<string, object> { { "@reqId", reqId } }, "");
                // reactivationReq decides the wording. A REKYC row with reactivationReq true gives
                // "ReKyc Account Activation", and REKYCKRA adds " KRA".
                string checkType = Convert.ToBoolean(dt.Rows[0]["reactivationReq"]) ? "Account Activation" : "Modification";
                reasonForSign = "ReKyc " + checkType ;
                if(reqType == "REKYCKRA") reasonForSign += " KRA";
            }
            else if (reqType == "REKYCMOD")
            {
                reasonForSign = "ReKyc Modification";
            }
            else if (reqType == "REKYCMODKRA")
            {
                reasonForSign = "ReKyc Modification KRA";
            }
            else if (reqType == "CLOSURE")
            {
                isMultiSign = "Multi".ToLower() == strNSDL_ESIGN_TYPE.ToLower();
                // The closure reason includes the DESCR of COLIST entry "01".
                reasonForSign = "Account closure in " + ssApp.oApp.SessionVars.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "DESCR", "01");
            }
            else if (reqType == "EKYC")
            {
                reasonForSign = "eKYC Account Opening";
            }
            else if (reqType == "EKYCKRA")
            {
                reasonForSign = "eKYC Account Opening KRA";
            }
            else if (reqType == "REACTIVATION")
            {
                reasonForSign = "Re activation account";
            }
            else if (reqType == "REACTIVATIONKRA")
            {
                reasonForSign = "Re activation account KRA";
            }

            string nsdlEsignUAT = garvaNor.ssFunctions.GetKeyData("NSDL_ESIGN_UAT", "", 0).Trim();
            // Only "yes" or "y", in any case, select the UAT endpoint. Anything else, including an
            // empty key, selects live.
            bool IsUAT = nsdlEsignUAT.ToUpper() == "yes".ToUpper() || nsdlEsignUAT.ToUpper() == "y".ToUpper();
            int totPdfPages = pdfModification.getPdfDocumentLastPageNo(pdfPath);

            // Default coordinates file sits beside the PDF. For example "D:\k\r12.pdf" with type
            // REKYC gives "D:\k\r12_REKYC_Coordinates.txt".
            if (string.IsNullOrEmpty(coordinatesPath)) coordinatesPath = pdfPath.Replace(Path.GetExtension(pdfPath), "").Trim() + "_" + reqType + "_Coordinates.txt";

            // Multi-sign closure rewrites the coordinates file from scratch, with one entry per
            // page built from the CLOSURE_* keys. Single-sign closure writes no file here.
            if (reqType == "CLOSURE" && isMultiSign)
            {
                string strX_Coordinates = garvaNor.ssFunctions.GetKeyData(reqType + "_X_COORDINATE", "", 0).Trim();
                string strY_Coordinates = garvaNor.ssFunctions.GetKeyData(reqType + "_Y_COORDINATE", "", 0).Trim();
                int.TryParse(garvaNor.ssFunctions.GetKeyData(reqType + "_SIGN_WIDTH", "", 0).Trim(), out int SignatureWidth);
                int.TryParse(garvaNor.ssFunctions.GetKeyData(reqType + "_SIGN_HIGHT", "", 0).Trim(), out int SignatureHight);
                string coordData = "";

                // When no X coordinate is configured, all four values fall back to 20, 30, 103 and
                // 60. The Y, width and height keys are ignored in that case.
                if (string.IsNullOrEmpty(strX_Coordinates))
                {
                    strX_Coordinates = "20";
                    strY_Coordinates = "30";
                    SignatureWidth = 103;
                    SignatureHight = 60;
                }

                for (int p = 1; p <= totPdfPages; p++)
                {
                    // Each entry is "page-x,y,height,width;", with height before width. A 2-page
                    // PDF with the defaults gives "1-20,30,60,103;2-20,30,60,103;".
                    coordData += p + "-" + strX_Coordinates + "," + strY_Coordinates + "," + SignatureHight + "," + SignatureWidth + ";";
                }
                if (!string.IsNullOrEmpty(coordData))
                {
                    File.WriteAllText(coordinatesPath, coordData);
                }
            }

            // For all other types, existing entries in the file are kept, and any page that lacks
            // one gets a default entry appended. Every page ends up with a signature box.
            if (reqType != "CLOSURE")
            {
                string strX_Coordinates = "20";
                string strY_Coordinates = "30";
                int SignatureWidth = 103;
                int SignatureHight = 60;
                string coordData = "";

                if (File.Exists(coordinatesPath)) coordData = File.ReadAllText(coordinatesPath).Trim();

                string[] pageDts = coordData.Split(new char[] { ';' });
                List<int> pagesSigned = new List<int>();
                foreach (string dt1 in pageDts)
                {
                    // The greedy capture keeps everything before the last hyphen. "2-20,30,60,103"
                    // yields "2". The empty piece after a trailing ';' does not match, stays
                    // empty, fails TryParse, and is skipped.
                    string pagenos = Regex.Replace(dt1, @"(^.*)-.+$", "$1");
                    if (Int32.TryParse(pagenos, out int x))
                    {
                        pagesSigned.Add(Convert.ToInt32(pagenos));
                    }
                }

                // Example: a 3-page PDF whose file already holds "1-50,40,60,103;" gets
                // "2-20,30,60,103;3-20,30,60,103;" appended.
                for (int p = 1; p <= totPdfPages; p++)
                {
                    if (!pagesSigned.Contains(p))
                    {
                        coordData += p + "-" + strX_Coordinates + "," + strY_Coordinates + "," + SignatureHight + "," + SignatureWidth + ";";
                    }
                }

                if (!string.IsNullOrEmpty(coordData))
                {
                    File.WriteAllText(coordinatesPath, coordData);
                }
            }

            // The session id saved in Page_Load is preferred, so the success page can restore the
            // same session after the gateway redirects back.
            string sessionid = string.IsNullOrEmpty(Convert.ToString(Session["connectSessionid"])) ? ssApp.oApp.SessionVars.cSessionId : Convert.ToString(Session["connectSessionid"]);

            // Callback URL is this page's URL with "pdfEsign.aspx" and everything after it
            // replaced by pdfEsignSuccess.aspx. Its qsdata carries six "####" fields, pdfPath,
            // type, id, session, Multi/Single and coordinatesPath, which is a different order from
            // the qsdata this page receives.
            string resp_url = Regex.Replace(HttpContext.Current.Request.Url.AbsoluteUri, @"pdfEsign.aspx.*$", "pdfEsignSuccess.aspx", RegexOptions.IgnoreCase) + "?qsdata=" + eKYCfunctions.getQSdata(pdfPath + "####" + reqType + "####" + reqId + "####" + sessionid + "####" + (isMultiSign ? "Multi" : "Single") + "####" + coordinatesPath, true);

            string pdfPassword = "";
            string locationToShowOnSignatureStamp = location;
            string proteanUrl = (IsUAT ? proteanUrlUAT : proteanUrlLive);
            string gateway = useTorriRelDLL ? "TorriRel" : "Protean";
            // The request log is built by hand. Backslashes in pdfPath are doubled so the path is
            // a valid JSON string escape.
            string requestLog = "{\"gateway\":\"" + gateway + "\",\"reqFor\":\"" + reqType + "\",\"reqId\":\"" + reqId + "\",\"name\":\"" + cName + "\",\"respUrl\":\"" + resp_url + "\",\"locationToShow\":\"" + location + "\",\"reasonForSign\":\"" + reasonForSign + "\"," +
                "\"UAT\":\"" + (IsUAT ? "1" : "0") + "\",\"signType\":\"" + (isMultiSign ? "Multi" : "Single") + "\",\"pdfPath\":\"" + pdfPath.Replace("\\", "\\\\") + "\",\"pdfPassword\":\"" + pdfPassword + "\"}";
            reference = gateway;
            // Must run before either gateway call, because it sets reference and serverDateTime,
            // which every later response log depends on.
            serverDateTime = CommonFunctions.SaveApiCallsRequestLog(reference, "eSign", "OUT", HttpContext.Current.Request.Url.AbsoluteUri, proteanUrl, Request.UserHostAddress, requestLog, "", reqType, reqId);

            if (useTorriRelDLL)
            {
                return TorriRelCloudeSign(pdfPath, reqType, reqId, cName, resp_url, locationToShowOnSignatureStamp, reasonForSign, IsUAT, isMultiSign, pdfPassword);
            }
            else
            {
                return NSDLeSign(pdfPath, reqType, reqId, cName, resp_url, locationToShowOnSignatureStamp, reasonForSign, IsUAT, isMultiSign, pdfPassword);
            }
        }

        #region TorriRelCloudeSign
        /// <summary>
        /// Two SHA-256 digests are built, one over "userId:encPassword:callbackUrl" for the token
        /// call and one over "token:callbackUrl" for the form post. On success the browser is sent
        /// to the gateway's eSignNSDL.aspx. With no token or any exception, the raw token response,
        /// plus any error text, is logged with status 3 and written as the JSON response body.
        /// </summary>
        private bool TorriRelCloudeSign(string pdfPath, string reqType, string reqId, string cName, string resp_url, string locationToShowOnSignatureStamp, string reasonForSign, bool IsUAT, bool isMultiSign, string pdfPassword = "", string ekycId = "")
        {
            bool isResep = false;
            string Auth_SP_User_ID = garvaNor.ssFunctions.GetKeyData("LICENSEE_LICNAME", "", 0).Trim();
            string Auth_SP_User_Credential = garvaNor.ssFunctions.GetKeyData("LICENSEE_GUID", "", 0).Trim();
            string TorriRelCloudMZK = "YOUR-16CHAR-KEY!";
            // The licensee GUID is AES-encrypted with the fixed key before being sent. The same
            // encrypted value is also part of the first signed digest, so both must use identical
            // text.
            string encPassword = CommonFunctions.aesEncryptString(Auth_SP_User_Credential, TorriRelCloudMZK, false);
            // The URL-encoded form is used both in the digests and in the token request, so the
            // gateway can recompute the same hash.
            string callbackUrl = HttpUtility.UrlEncode(resp_url);
            string signedData = CommonFunctions.SHA256Encode(Auth_SP_User_ID + ":" + encPassword + ":" + callbackUrl);

            string response = generateToken(Auth_SP_User_ID, reqType, reqId, IsUAT, encPassword, signedData, callbackUrl);
            try
            {
                // A response that is not JSON, such as the error text generateToken appends, makes
                // deserialisation throw. That falls into the catch below.
                dynamic tokenResponse = JsonConvert.DeserializeObject(response);
                string tokenResponseToken = CommonFunctions.JsonToString(tokenResponse["token"]);
                if (!string.IsNullOrEmpty(tokenResponseToken))
                {
                    signedData = CommonFunctions.SHA256Encode(tokenResponseToken + ":" + callbackUrl);

                    NameValueCollection postData = new NameValueCollection();

                    postData.Add("dataType", "Json");
                    postData.Add("signedData", signedData);

                    byte[] pdfBytes = System.IO.File.ReadAllBytes(pdfPath);
                    string pdfData = Convert.ToBase64String(pdfBytes);

                    string coordinates = "";
                    if (!string.IsNullOrEmpty(coordinatesPath))
                    {
                        if (File.Exists(coordinatesPath)) coordinates = File.ReadAllText(coordinatesPath);
                    }

                    // Single-sign with no coordinates file builds one entry from configuration.
                    // PAGE_LOC empty or "0" means the last page, so a 5-page PDF with PAGE_LOC "0"
                    // gets "5-x,y,height,width;". Empty width or height keys make Convert.ToInt32
                    // throw, and the catch handles it.
                    if (!isMultiSign && string.IsNullOrEmpty(coordinates))
                    {
                        string strX_Coordinates = garvaNor.ssFunctions.GetKeyData(reqType + "_X_COORDINATE", "", 0).Trim();
                        string strY_Coordinates = garvaNor.ssFunctions.GetKeyData(reqType + "_Y_COORDINATE", "", 0).Trim();
                        int SignatureWidth = Convert.ToInt32(garvaNor.ssFunctions.GetKeyData(reqType + "_SIGN_WIDTH", "", 0).Trim());
                        int SignatureHight = Convert.ToInt32(garvaNor.ssFunctions.GetKeyData(reqType + "_SIGN_HIGHT", "", 0).Trim());
                        string SIGNATURE_PAGELOC = garvaNor.ssFunctions.GetKeyData(reqType + "_PAGE_LOC", "", 0).Trim();
                        if (string.IsNullOrEmpty(SIGNATURE_PAGELOC) || SIGNATURE_PAGELOC == "0")
                        {
                            SIGNATURE_PAGELOC = Convert.ToString(pdfModification.getPdfDocumentLastPageNo(pdfPath));
                        }
                        coordinates = SIGNATURE_PAGELOC + "-" + strX_Coordinates + "," + strY_Coordinates + "," + SignatureHight + "," + SignatureWidth + ";";
                    }

                    INIFile ini = new INIFile("shrdbms_web.ini");
                    string BaseFolder = ini.Read("KYC", "BASE_FOLDER");
                    string base_esignFolder = CommonFunctions.getFolder(BaseFolder + "\\eSignRequiredFiles");
                    string tickFileName = "tick.jpg";
                    string tickImagePath1 = base_esignFolder + "\\" + tickFileName;
                    string tickImg = Convert.ToBase64String(System.IO.File.ReadAllBytes(tickImagePath1));
                    // The whole PDF and the tick image travel as base64 inside this JSON. The JSON
                    // is base64-encoded again as the dataContent form field.
                    string dataContent = "{\"token\": \"" + tokenResponseToken + "\",\"reqType\": \"" + reqType + "\",\"ekycId\": \"" + ekycId + "\",\"pdfData\": \"" + pdfData + "\",\"pdfPassword\": \"" + pdfPassword + "\",\"coordinates\": \"" + coordinates + "\",\"tickImage\": \"" + tickImg + "\",\"name\": \"" + cName + "\",\"location\": \"" + locationToShowOnSignatureStamp + "\",\"reasonForSign\": \"" + reasonForSign + "\"}";
                    postData.Add("dataContent", Convert.ToBase64String(Encoding.UTF8.GetBytes(dataContent)));

                    string logResponse = "{\"status\":\"0\",\"msg\":\"Redirect to protean esign via TorriRel Gateway\"}";
                    CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", logResponse, serverDateTime);
                    CommonFunctions.RedirectAndPOST(Page, CommonFunctions.getTorriRelCloudBaseURL() + "ekyc/eSignNSDL.aspx", postData);
                    isResep = true;
                    return isResep;
                }
            }
            catch (Exception ex)
            {
                response = response + " #### Error: " + CommonFunctions.getErrorWithInnerException(ex);
            }

            CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", "{\"status\":\"3\",\"msg\":\"" + response + "\"}", serverDateTime);
            // Response.End stops the request by throwing ThreadAbortException in ASP.NET, so the
            // return below is normally not reached.
            Response.Clear();
            Response.ContentType = "application/json; charset=utf-8";
            Response.Write(response);
            Response.End();
            return isResep;
        }

        /// <summary>
        /// Posts the credentials as JSON to the gateway's generateToken API, with the digest in a
        /// signedData header. It blocks on .Result and returns the raw body whatever the status
        /// code. On an exception, "#### Error:" text is appended, which callers then fail to parse
        /// as JSON.
        /// </summary>
        public string generateToken(string clientId, string reqFor, string reqId, bool IsUAT, string encPassword, string signedData, string callbackUrl = "")
        {
            string resp = "";
            try
            {
                // When no callback is given, the current request URL, encoded, is used instead.
                if (string.IsNullOrEmpty(callbackUrl)) callbackUrl = HttpUtility.UrlEncode(HttpContext.Current.Request.Url.AbsoluteUri);
                using (var httpClient = new HttpClient())
                {
                    ServicePointManager.Expect100Continue = true;
                    // ServicePointManager settings are process-wide. OR-ing Tls12 adds it to the
                    // protocols already enabled, and those are kept.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

                    var json = "{\"clientId\":\"" + clientId + "\", \"reqFor\":\"" + reqFor + "\", \"reqId\":\"" + reqId + "\",\"UAT\":\"" + (IsUAT ? 1 : 0) + "\", \"encPassword\":\"" + encPassword + "\", \"callbackURL\":\"" + callbackUrl + "\"}";
                    var stringContent = new StringContent(json, Encoding.UTF8, "application/json");
                    stringContent.Headers.Add("signedData", signedData);
                    var httpResponse = httpClient.PostAsync(CommonFunctions.getTorriRelCloudBaseURL() + "ekyc/api/eSignNSDL/generateToken", stringContent).Result;
                    resp = httpResponse.Content.ReadAsStringAsync().Result;
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        dynamic tokenResponse = JsonConvert.DeserializeObject(resp);
                    }
                }
            }
            catch (Exception ex)
            {
                resp = resp + " #### Error: " + CommonFunctions.getErrorWithInnerException(ex);
            }

            return resp;
        }
        #endregion

        #region NSDLeSign
        /// <summary>
        /// Reads the base folder from shrdbms_web.ini and stores the signing certificate there as
        /// nsdlEsignCert.pfx. It then gathers the ASP id, certificate password, alias and tick
        /// image path, and sends multi-sign requests to NSDLeSign_MultiSign and single-sign ones to
        /// NSDLeSign_Single.
        /// </summary>
        private bool NSDLeSign(string pdfPath, string reqType, string reqId, string cName, string resp_url, string locationToShowOnSignatureStamp, string reasonForSign, bool IsUAT, bool isMultiSign, string pdfPassword = "", string ekycId = "")
        {
            INIFile ini = new INIFile("shrdbms_web.ini");
            string BaseFolder = ini.Read("KYC", "BASE_FOLDER");
            string base_esignFolder = CommonFunctions.getFolder(BaseFolder + "\\eSignRequiredFiles");

            string aspId = garvaNor.ssFunctions.GetKeyData("NSDL_ESIGN_ASPID", "", 0).Trim();
            var auth_mode = "1";
            string certFileName = "nsdlEsignCert.pfx";
            string certificatePath = base_esignFolder + "\\" + certFileName;
            bool isCertFileCreated = eKYCfunctions.saveFromExternalFiles("ESIGNED_CERTIFICATE_FILE", certificatePath);

            string certificatePassward = garvaNor.ssFunctions.GetKeyData("NSDL_ESIGN_CERTPWD", "", 0).Trim();
            string tickFileName = tickFileName = "tick.jpg";
            string tickImagePath = base_esignFolder + "\\" + tickFileName;
            int serverTime = 15;
            string alias = garvaNor.ssFunctions.GetKeyData("NSDL_ESIGN_CERTALIAS", "", 0).Trim();
            string nameToShowOnSignatureStamp = cName;

            if (isMultiSign)
            {
                return NSDLeSign_MultiSign(IsUAT, reqType, reqId, BaseFolder, ekycId, pdfPath, aspId, auth_mode, resp_url, certificatePath, certificatePassward, tickImagePath, serverTime, alias, nameToShowOnSignatureStamp, locationToShowOnSignatureStamp, reasonForSign, pdfPassword);
            }
            else
            {
                // Jrebinfolderpath from the ini file is passed through to the signing request
                // builder.
                string strJrebinfolderpath = ini.Read("KYC", "Jrebinfolderpath");

                string strX_Coordinates = garvaNor.ssFunctions.GetKeyData(reqType + "_X_COORDINATE", "", 0).Trim();
                string strY_Coordinates = garvaNor.ssFunctions.GetKeyData(reqType + "_Y_COORDINATE", "", 0).Trim();
                // Width and height keys must hold integers. Convert.ToInt32 throws on empty or
                // non-numeric text, and no try block surrounds this call.
                int SignatureWidth = Convert.ToInt32(garvaNor.ssFunctions.GetKeyData(reqType + "_SIGN_WIDTH", "", 0).Trim());
                int SignatureHight = Convert.ToInt32(garvaNor.ssFunctions.GetKeyData(reqType + "_SIGN_HIGHT", "", 0).Trim());
                string SIGNATURE_PAGELOC = garvaNor.ssFunctions.GetKeyData(reqType + "_PAGE_LOC", "", 0).Trim();
                return NSDLeSign_Single(IsUAT, base_esignFolder, ekycId, pdfPath, aspId, auth_mode, resp_url, certificatePath, certificatePassward, tickImagePath, serverTime, alias, nameToShowOnSignatureStamp, locationToShowOnSignatureStamp, reasonForSign, pdfPassword, strJrebinfolderpath, strX_Coordinates, strY_Coordinates, SignatureWidth, SignatureHight, SIGNATURE_PAGELOC);
            }
        }

        private bool NSDLeSign_Single(bool IsUAT, string base_esignFolder, string ekycId, string pdfPath, string aspId, string authMode, string resp_url, string certificatePath, string certificatePassward, string tickImagePath, int serverTime, string alias, string nameToShowOnSignatureStamp, string locationToShowOnSignatureStamp, string reasonForSign, string pdfPassword, string Jrebinfolderpath, string xCo_ordinates, string yCo_ordinates, int signatureWidth, int signatureHeight, string SIGNATURE_PAGELOC)
        {
            string targetJarPath = base_esignFolder + "\\Runnable2_eSign2.1_Single.jar";
            // The page argument passed on is the total page count, unless PAGE_LOC is a positive
            // number. A 4-page PDF with PAGE_LOC "1" signs page 1. With PAGE_LOC "0" or empty it
            // signs page 4. Non-numeric PAGE_LOC throws here, outside the try.
            int numPdfPages = CommonFunctions.getNumberOfPdfPages(pdfPath);
            if (!string.IsNullOrEmpty(SIGNATURE_PAGELOC))
            {
                if (Convert.ToInt32(SIGNATURE_PAGELOC) > 0)
                    numPdfPages = Convert.ToInt32(SIGNATURE_PAGELOC);
            }

            string locationcoordinates = "";
            int isTest = 1;
            string function_Call = "pkcs7pdf";

            // [6] Call Java CommandLine Call 
            try
            {
                Pkcs7pdfEsign RequestXml_Details = new Pkcs7pdfEsign();

                string windows_command = RequestXml_Details.CreateRequestXml
                    (
                      pdfPath,
                      targetJarPath,
                      ekycId,
                      aspId,
                      authMode,
                      resp_url,
                      certificatePath,
                      certificatePassward,
                      tickImagePath,
                      xCo_ordinates,
                      yCo_ordinates,
                      serverTime,
                      alias,
                      numPdfPages,
                      nameToShowOnSignatureStamp,
                      locationToShowOnSignatureStamp,
                      reasonForSign,
                      signatureWidth,
                      signatureHeight,
                      pdfPassword,
                      locationcoordinates,
                      function_Call,
                      Jrebinfolderpath,
                      isTest
                      );

                // Waits for the request file named after the PDF and posts it to Protean.
                // postNSDLeSignRequest ends the response, so control leaves through
                // ThreadAbortException rather than reaching the return.
                postNSDLeSignRequest(IsUAT, pdfPath);
                return true;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with status 3 and the method returns false, and the
                // page renders no redirect.
                string exception = ex.Message.ToString();
                CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", "{\"status\":\"3\",\"msg\":\"" + ex.Message.ToString() + "\"}", serverDateTime);
                return false;
            }
        }

        /// <summary>
        /// Multi-page signing uses the v1.4 jar and passes the coordinates file path so every
        /// listed page is signed. The file must exist. A missing file throws inside the try and is
        /// logged as a status 3 failure.
        /// </summary>
        private bool NSDLeSign_MultiSign(bool IsUAT, string reqType, string reqId, string baseFolderPath, string ekycId, string pdfFullPath, string aspId, string authMode, string resp_url, string certificatePath, string certificatePassward, string tickImagePath, int serverTime, string alias, string nameToShowOnSignatureStamp, string locationToShowOnSignatureStamp, string reasonForSign, string pdfPassword)
        {
            try
            {
                string baseFolder = CommonFunctions.getFolder(baseFolderPath + "\\eSignRequiredFiles");
                string jarFilesPath = baseFolder + "\\v1.4_RunnableMultiO.jar";

                string locationcoordinates = "";
                int isTest = 1;
                string coordinates = "";

                using (System.IO.StreamReader sr = new System.IO.StreamReader(coordinatesPath))
                {
                    coordinates = sr.ReadToEnd();
                }

                Esign RequestXml_Details = new Esign();
                string windows_command = RequestXml_Details.CreateRequestXml
                    (
                      jarFilesPath,
                      ekycId,
                      pdfFullPath,
                      aspId,
                      authMode,
                      resp_url,
                      certificatePath,
                      certificatePassward,
                      tickImagePath,
                      serverTime,
                      alias,
                      nameToShowOnSignatureStamp,
                      locationToShowOnSignatureStamp,
                      reasonForSign,
                      pdfPassword,
                      locationcoordinates,
                      coordinatesPath,
                      isTest
                      );

                // As in the single path, this ends the response. The ThreadAbortException it
                // raises is rethrown by the catch that follows.
                postNSDLeSignRequest(IsUAT, pdfFullPath);
                return true;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                string exception = ex.Message.ToString();
                CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", "{\"status\":\"3\",\"msg\":\"" + ex.Message.ToString() + "\"}", serverDateTime);
                return false;
            }
        }

        // [7] Post request will be sent to proteant in method
        private void postNSDLeSignRequest(bool IsUAT, string pdfPath)
        {
            string folderPath = Path.GetDirectoryName(pdfPath);
            string fileNameRequest = Path.GetFileNameWithoutExtension(pdfPath) + "_eSignRequestXml.txt";

            int initialSeconds = 0;
            while (!File.Exists(folderPath + "\\" + fileNameRequest))
            {
                Thread.Sleep(1000);
                initialSeconds++;
                if (initialSeconds == 30)
                {
                    string msg1 = "Something is wrong unable to create eSignRequestXml file";
                    CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", "{\"status\":\"3\",\"msg\":\"" + msg1 + "\"}", serverDateTime);
                    Response.Write(msg1);
                    Response.End();
                    return;
                }
            }

            string msg2 = null;
            using (StreamReader streamReader = System.IO.File.OpenText(folderPath + "\\" + fileNameRequest))
            {
                msg2 = streamReader.ReadToEnd();
            }

            string logResponse = "{\"status\":\"0\",\"msg\":\"Redirect to protean esign\"}";
            CommonFunctions.SaveApiCallsResponseLog(reference, "eSign", "OUT", logResponse, serverDateTime);

            NameValueCollection postData = new NameValueCollection();
            postData.Add("msg", msg2);

            string post_url = garvaNor.ssFunctions.GetKeyData("NSDL_ESIGN_URL", "", 0).Trim();
            // NSDL_ESIGN_URL overrides the built-in endpoint. The UAT flag is used only when that
            // key is empty.
            if (post_url == "") post_url = IsUAT ? proteanUrlUAT : proteanUrlLive;
            string sb = "<html><head>";
            // The onload submit makes the browser POST the form straight to the eSign endpoint
            // without user action.
            sb += "</head><body onload='document.forms[0].submit()'>";
            sb += String.Format("<form name='PostForm' method='POST' action='{0}' enctype='multipart/form-data'>", post_url);
            foreach (string key in postData.Keys)
            {
                sb += String.Format("<input name='{0}' type='text' value='{1}'>", key, postData[key]);
            }
            sb += "</form></body></html>";

            Response.Clear();
            // The whole response, including headers, is sent as ISO-8859-1. Response.End then
            // stops the page, so nothing written after this reaches the browser.
            Response.ContentEncoding = Encoding.GetEncoding("ISO-8859-1");
            Response.HeaderEncoding = Encoding.GetEncoding("ISO-8859-1");
            Response.Charset = "ISO-8859-1";
            Response.Write(sb);
            Response.End();
        }
        #endregion
    }
}
