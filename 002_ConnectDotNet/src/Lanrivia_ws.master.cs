/*
 * The page fetches identity documents from DigiLocker in one of two modes, chosen by the
 * DIGLOCKER_MODE key on a request that is not a postback. In TorriRelCloud mode, the first visit
 * gets a token from the cloud service and redirect-posts the browser there. The return visit
 * brings an encrypted dataContent form field, which is stored in Session before the browser is
 * sent to the ReKYC or eKYC page named by the encrypted encrudata query value. In direct mode, the
 * first visit redirects to an authorization URL and keeps its code verifier in Session. The return
 * visit, which carries state and code, exchanges them for an access token, copies the eAadhaar,
 * PAN and file data into Session, revokes the token and redirects to digiLockerCallbackUrl. Both
 * modes fill the same Session keys and read digiLockerReqType and digiLockerReqId, which this page
 * never sets.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using garvaNor;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace Connect_DotNet
{
    /// <summary>
    /// Both modes run from Page_Load, and the outcome of each request is a redirect or a written
    /// response rather than rendered markup.
    /// </summary>
    public class digiLockerConnect : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divLoading;

        /// <summary>
        /// These start empty and are filled by setAPI_IdSecret just before each ssDigiLocker
        /// instance is configured.
        /// </summary>
        string clientId = "";
        string apiSecret = "";

        protected void Page_Load(object sender, EventArgs e)
        {

            // Only the exact trimmed value "1" selects cloud mode; any other value, including an
            // empty one, uses the direct API.
            bool useTorriRelCloud = garvaNor.ssFunctions.GetKeyData("DIGLOCKER_MODE", "", 0).Trim() == "1" ? true : false;

            if (IsPostBack == false)
            {
                if (useTorriRelCloud)
                {
                    processWithTorriRelCloud();
                }
                else
                {
                    processWithDigiLockerAPI();
                }
            }
        }

        private void processWithTorriRelCloud()
        {
            var uatSetting = garvaNor.ssFunctions.GetKeyData("DIGILOCKER_UAT", "", 0).Trim();
            // The comparison ignores case, so "Y" or "Yes" turn UAT on, while "1" or "true" leave
            // it off.
            var IsUAT = (uatSetting.ToUpper() == "yes".ToUpper() || uatSetting.ToUpper() == "y".ToUpper()) ? true : false;
            var licName = garvaNor.ssFunctions.GetKeyData("LICENSEE_LICNAME", "", 0).Trim();
            var licGUID = garvaNor.ssFunctions.GetKeyData("LICENSEE_GUID", "", 0).Trim();
            var licKey = "YOUR_LICENSE_KEY";

            // A non-empty dataContent field marks the return from the cloud service; a missing
            // field becomes "" and takes the first-visit branch below.
            var dataContent = Request.Form.GetValues("dataContent") == null ? "" : Request.Form.GetValues("dataContent").FirstOrDefault();
            if (!string.IsNullOrEmpty(dataContent))
            {
                dataContent = CommonFunctions.aesDecryptString(dataContent, licKey, false);
                dynamic jsonObj = JsonConvert.DeserializeObject<object>(dataContent);

                string status = Convert.ToString(jsonObj["success"]).ToUpper();
                string statusMsg = Convert.ToString(jsonObj["errorCode"]);
                string reason = Convert.ToString(jsonObj["msg"]);
                string issuedDocuments = Convert.ToString(jsonObj["issuedDocuments"]);
                string eAadhaar = Convert.ToString(jsonObj["eAadhaarXML"]);
                string panXML = Convert.ToString(jsonObj["panXML"]);
                string panBase64 = Convert.ToString(jsonObj["panBase64"]);
                string aadhaarBase64 = Convert.ToString(jsonObj["aadhaarBase64"]);
                string uriPAN = Convert.ToString(jsonObj["uriPAN"]);
                string uriADHAR = Convert.ToString(jsonObj["uriADHAR"]);
                Session["issuedDocuments"] = issuedDocuments;
                // The two XML values arrive as Base64 and are stored as decoded UTF-8 text, while
                // the other values are stored as they arrive; an empty value is stored as "".
                Session["eAadhaarXML"] = string.IsNullOrEmpty(eAadhaar) ? "" : Encoding.UTF8.GetString(Convert.FromBase64String(eAadhaar));
                Session["panXML"] = string.IsNullOrEmpty(panXML) ? "" : Encoding.UTF8.GetString(Convert.FromBase64String(panXML));
                Session["panBase64"] = panBase64;
                Session["aadhaarBase64"] = aadhaarBase64;
                Session["uriPAN"] = uriPAN;
                Session["uriADHAR"] = uriADHAR;

                //login scenario calls with encrudata 
                string[] inputParts = CommonFunctions.aesDecryptString(Request.QueryString["encrudata"].Replace(" ", "+"), licKey, false).Split('|');
                // encrudata holds "callbackUrl|returnData" as built by the first-visit branch;
                // spaces are turned back into "+" because a "+" in the encrypted text can arrive
                // as a space. Index 0 is the page URL and index 1 is the id.
                string pageURL = inputParts[0];
                string digiLockerSessionId = inputParts[1];
                // If "/rekyc/" appears anywhere in the URL, ignoring case, the id opens a new app
                // session and the URL is kept for the confirm page; otherwise the id becomes
                // ekycId.
                if (pageURL.IndexOf("/rekyc/", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    CommonFunctions.NewSessionVars(digiLockerSessionId);

                    Session["digiLockerCallbackUrl"] = pageURL;
                    Response.Redirect("ReKYC/ConfirmDetails.aspx");
                }
                else
                {
                    Session["ekycId"] = digiLockerSessionId;
                    Response.Redirect("eKYC/aadhaarKYC.aspx");
                }
            }
            else
            {
                // The callback URL is read before the keys are cleared, so that no document values
                // from an earlier run remain for the return visit.
                var callbackUrl = Convert.ToString(Session["digiLockerCallbackUrl"]);

                Session["digiLockerCallbackUrl"] = null;
                Session["issuedDocuments"] = null;
                Session["eAadhaarXML"] = null;
                Session["panXML"] = null;
                Session["panBase64"] = null;
                Session["aadhaarBase64"] = null;
                Session["uriPAN"] = null;
                Session["uriADHAR"] = null;

                string licGUIDEnc = CommonFunctions.aesEncryptString(licGUID, licKey, false);
                // This is the value that comes back as digiLockerSessionId: the current app
                // session id for a ReKYC URL, otherwise ekycId.
                string returnData = callbackUrl.IndexOf("/rekyc/", StringComparison.OrdinalIgnoreCase) >= 0 ? ssApp.oApp.SessionVars.cSessionId : Convert.ToString(Session["ekycId"]);
                string infoToEnc = callbackUrl + "|" + returnData;
                infoToEnc = CommonFunctions.aesEncryptString(infoToEnc, licKey, false);
                // The URL is this page's own address with encrudata appended; the whole string is
                // URL-encoded, and that encoded form is what gets signed and sent.
                string redirectURL = HttpContext.Current.Request.Url.AbsoluteUri + "?encrudata=" + infoToEnc;
                redirectURL = HttpUtility.UrlEncode(redirectURL);
                // The first signature covers "licName:licGUIDEnc:redirectURL".
                string signedData = CommonFunctions.SHA256Encode(licName + ":" + licGUIDEnc + ":" + redirectURL);


                string parUsrID = Convert.ToString(Session["digiLockerReqType"]);
                string parUsrPwd = Convert.ToString(Session["digiLockerReqId"]);
                string jsonResult = generateTokenTorriRelCloud(licName, parUsrID, parUsrPwd, IsUAT, licGUIDEnc, signedData, redirectURL);
                dynamic jsonObj = JsonConvert.DeserializeObject<object>(jsonResult);

                try
                {

                    // When a token comes back, the signature is recomputed over
                    // "token:redirectURL", the whole token response is posted on as Base64, and
                    // the method returns. A missing token or any exception falls through to the
                    // raw JSON response below.
                    string token = Convert.ToString(CommonFunctions.JsonToString(jsonObj["token"]));
                    if (!string.IsNullOrEmpty(token))
                    {
                        signedData = CommonFunctions.SHA256Encode(token + ":" + redirectURL);

                        NameValueCollection frm = new NameValueCollection();
                        frm.Add("dataType", "Json");
                        frm.Add("signedData", signedData);
                        frm.Add("dataContent", Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToString(jsonObj))));

                        CommonFunctions.RedirectAndPOST(this.Page, CommonFunctions.getTorriRelCloudBaseURL() + "ekyc/digiLocker.aspx", frm);
                        return;
                    }
                }
                catch (Exception)
                {
                }

                // The service's reply is written unchanged as JSON so the browser shows the error
                // details.
                Response.Clear();
                Response.ContentType = "application/json; charset=utf-8";
                Response.Write(jsonResult);
                Response.End();
            }
        }

        /// <summary>
        /// The method posts a JSON body with a signedData header to the generateToken endpoint and
        /// returns the body text whatever the HTTP status. On an exception it returns
        /// {success:false,msg}. clientId receives the licensee name from the caller, and an empty
        /// callbackUrl defaults to the encoded current URL.
        /// </summary>
        public string generateTokenTorriRelCloud(string clientId, string reqFor, string reqId, bool IsUAT, string encPassword, string signedData, string callbackUrl = "")
        {
            var results = "";
            try
            {

                if (string.IsNullOrEmpty(callbackUrl)) callbackUrl = HttpUtility.UrlEncode(HttpContext.Current.Request.Url.AbsoluteUri);

                using (var client = new HttpClient())
                {
                    ServicePointManager.Expect100Continue = true;
                    // The |= adds TLS 1.2 to the protocols already enabled rather than replacing
                    // them.
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

                    // UAT is sent as the string "1" or "0".
                    var postContent = "{\"clientId\":\"" + clientId + "\", \"reqFor\":\"" + reqFor + "\", \"reqId\":\"" + reqId + "\",\"UAT\":\"" + (IsUAT ? 1 : 0).ToString() + "\", \"encPassword\":\"" + encPassword + "\", \"callbackURL\":\"" + callbackUrl + "\"}";
                    var content = new StringContent(postContent, Encoding.UTF8, "application/json");
                    content.Headers.Add("signedData", signedData);
                    // .Result blocks the request thread until the response arrives.
                    var clientResult = client.PostAsync(CommonFunctions.getTorriRelCloudBaseURL() + "ekyc/api/DigiLocker/generateToken", content).Result;
                    results = clientResult.Content.ReadAsStringAsync().Result;
                    if (clientResult.IsSuccessStatusCode)
                    {
                        var resultObj = JsonConvert.DeserializeObject<object>(results);
                    }
                }
            }
            catch (Exception ex)
            {
                results = JsonConvert.SerializeObject(new { success = false, msg = ex.Message });
            }

            return results;
        }

        private void processWithDigiLockerAPI()
        {
            bool isCallback = false;
            // A request is treated as a callback only when both state and code are present and a
            // code verifier was saved; anything else starts a new authorization.
            if (!string.IsNullOrEmpty(Request.QueryString["state"]) && !string.IsNullOrEmpty(Request.QueryString["code"]))
            {
                if (Session["digiLockerCodeVerifier"] != null)
                {
                    isCallback = true;
                }
            }
            if (!isCallback)
            {
                ssDigiLocker dl = new ssDigiLocker();

                setAPI_IdSecret();

                dl.clientId = clientId;
                dl.apiSecret = apiSecret;
                // Only the exact value "EKYC" gives the account-opening purpose; every other
                // value, including empty, gives the ReKYC purpose.
                dl.purpose = Convert.ToString(Session["digiLockerReqType"]) == "EKYC" ? "eKYC for Account Opening" : "ReKYC Verification";
                // The service name is the description of company "01" with punctuation stripped
                // and one pass of double-space collapsing. For example, "ABC (India) Ltd." becomes
                // "ABC India Ltd".
                string sName = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object>() { { "@co", "01" } }).Trim().Replace(".", "").Replace("@", "").Replace("(", "").Replace(")", "").Replace("-", "").Replace("&", "").Replace("/", "").Replace("[", "").Replace("]", "").Replace("  ", " ").Trim();
                // An empty result falls back to a fixed name, and anything longer than 50
                // characters is cut to its first 50.
                sName = string.IsNullOrEmpty(sName) ? "SharePro" : (sName.Length > 50 ? sName.Substring(0, 50) : sName);
                dl.serviceName = sName;

                var authorizeURL = dl.generateAuthorizationUrl("", "oidc_flow");
                // The verifier must be saved before the redirect ends the request, because the
                // callback needs it to exchange the code.
                Session["digiLockerCodeVerifier"] = dl.codeVerifier;
                Response.Redirect(authorizeURL);
            }
            else
            {
                processDigiLockerData();
                // This URL is read from Session but not set in direct mode.
                Response.Redirect(Convert.ToString(Session["digiLockerCallbackUrl"]));
            }
        }

        private void processDigiLockerData()
        {
            ssDigiLocker dl = new ssDigiLocker();

            setAPI_IdSecret();

            dl.clientId = clientId;
            dl.apiSecret = apiSecret;
            dl.code = Request.QueryString["code"];
            // The current URL without its query string is sent as the callback URL during the
            // token exchange.
            dl.callbackUrl = ssDigiLocker.getURLWithoutQuerystring();
            dl.codeVerifier = Convert.ToString(Session["digiLockerCodeVerifier"]);

            dl.generateAccessToken(false);

            // The verifier is cleared first, so a reload with the same code starts over instead of
            // being treated as a callback again. The document keys are cleared so that a failed
            // exchange leaves them null.
            Session["digiLockerCodeVerifier"] = null;
            Session["issuedDocuments"] = null;
            Session["eAadhaarXML"] = null;
            Session["panXML"] = null;
            Session["panBase64"] = null;
            Session["aadhaarBase64"] = null;
            Session["uriPAN"] = null;
            Session["uriADHAR"] = null;

            if (string.IsNullOrEmpty(dl.access_token))
            {
                // The page is reloaded without state or code, and with the verifier gone this
                // starts a new authorization.
                Response.Redirect(dl.callbackUrl);
            }
            else
            {
                string issuedDocuments = "";
                string eAadhaar = "";
                string panXML = "";
                string panBase64 = "";
                string aadhaarBase64 = "";

                // eAadhaar is fetched first, and the other documents are fetched only if it is
                // non-empty. The token is revoked in both cases.
                eAadhaar = dl.get_eAadhaar();
                if (!string.IsNullOrEmpty(eAadhaar))
                {
                    issuedDocuments = dl.getIssuedDocuments();
                    panXML = dl.getDataXML(ssDigiLocker.getDocument_uri(issuedDocuments, "PANCR"));

                    // The URIs are looked up by document type, PANCR for PAN and ADHAR for
                    // Aadhaar, and each file is downloaded only when its URI was found.
                    var uriPAN = ssDigiLocker.getDocument_uri(issuedDocuments, "PANCR");
                    var uriADHAR = ssDigiLocker.getDocument_uri(issuedDocuments, "ADHAR");

                    if (!string.IsNullOrEmpty(uriPAN))
                    {
                        panBase64 = dl.getFileBase64(uriPAN);
                    }
                    if (!string.IsNullOrEmpty(uriADHAR))
                    {
                        aadhaarBase64 = dl.getFileBase64(uriADHAR);
                    }

                    dl.revocationToken();

                    Session["issuedDocuments"] = issuedDocuments;
                    Session["eAadhaarXML"] = eAadhaar;
                    Session["panXML"] = panXML;
                    Session["panBase64"] = panBase64;
                    Session["aadhaarBase64"] = aadhaarBase64;
                    Session["uriPAN"] = uriPAN;
                    Session["uriADHAR"] = uriADHAR;
                }
                else
                {
                    dl.revocationToken();
                }

            }


        }

        private void setAPI_IdSecret()
        {
            string cid = garvaNor.ssFunctions.GetKeyData("DIGLOCKER_CLIENT_ID", "", 0).Trim();
            string secret = garvaNor.ssFunctions.GetKeyData("DIGLOCKER_SECRET_KEY", "", 0).Trim();
            // Only when a debugger is attached does an empty setting fall back to the fixed
            // literal values.
            if (Debugger.IsAttached)
            {
                cid = string.IsNullOrEmpty(cid) ? "YOUR_CLIENT_ID" : cid;
                secret = string.IsNullOrEmpty(secret) ? "YOUR_CLIENT_SECRET" : secret;
            }
            this.clientId = cid;
            this.apiSecret = secret;
        }
    }
}
