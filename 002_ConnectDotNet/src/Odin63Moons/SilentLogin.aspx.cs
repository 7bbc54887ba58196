/*
 * Handles a sign-on hand-off arriving from a back-office link. On the button click it checks the
 * licence and the SessionId63 query value, asks a configured validation URL to confirm the
 * session, and only then calls CommonFunctions.SilentLoginToBackOffice. Each step returns a
 * message where empty means success, and any non-empty message is shown in the error panel.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using garvaNor;

namespace Connect_DotNet.Odin63Moons
{
    public partial class SilentLogin : System.Web.UI.Page
    {
        /// <summary>
        /// The loading panel is hidden and the hidden field set to '1' whether or not an error was
        /// shown.
        /// </summary>
        protected void btnRedirectToLogin_Click(object sender, EventArgs e)
        {
            string cMessage = RedirectToLogin();
            if (!string.IsNullOrEmpty(cMessage))
            {
                divError.Style.Value = "display:block";
                divErrorMsg.InnerHtml = cMessage;
            }

            divLoading.Style.Value = "display:none";
            hdnBtnRedirectToLoginClick.Value = "1";
        }

        /// <summary>
        /// Sends a GET to the configured validation URL with UrlEncoded UserId, SessionId63 and
        /// Link. It returns empty only for HTTP 200 with '&lt;Code&gt;10000&lt;/Code&gt;' in the
        /// body; otherwise it returns the body, the status line or the exception text.
        /// </summary>
        private string ValidateBackOffice63URL(string cUserId63, string cSessionId63, string cLink63)
        {
            string cMessage = "";
            string cValidationURL = ssFunctions.GetKeyData("API_FT_SILENT_VALIDATION_URL", "", 0);
            string cValidationURLwithParam = cValidationURL +
                "?UserId=" + HttpUtility.UrlEncode(cUserId63) +
                "&SessionId63=" + HttpUtility.UrlEncode(cSessionId63) +
                "&Link=" + HttpUtility.UrlEncode(cLink63);

            string cReturn = "";
            try
            {
                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                using (var result = client.GetAsync(cValidationURLwithParam).Result)
                {
                var statusCode = result.StatusCode;
                // Reading the body through Result blocks the page's thread until the content
                // arrives.
                var responseContent = result.Content.ReadAsStringAsync();

                string cResponseContent = responseContent.Result;

                if (statusCode == System.Net.HttpStatusCode.OK)
                {
                    cReturn = cResponseContent.Trim();
                    if (!cReturn.Contains("<Code>10000</Code>"))
                    {
                        // Backoffice did't return success code
                        cMessage = cReturn;
                    }
                }
                else
                {
                    // Any other status (an error or a refusal) is no confirmed session either
                    cMessage = (int)statusCode + " " + result.ReasonPhrase + "<br/>";
                }
                }
            }
            catch (Exception ex)
            {
                // Network, DNS or TLS failures come back as the exception text together with its
                // inner exceptions.
                cMessage = CommonFunctions.getErrorWithInnerException(ex);
            }
            return cMessage;
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, so validation is never called
        /// without a licence and a session id.
        /// </summary>
        private string RedirectToLogin()
        {
            string cMessage = "";

            string currentUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;

            string cSessionId63 = Request.QueryString["SessionId63"];
            // UserId and Link may be absent; only SessionId63 is required before validation.
            string cLoginId = Request.QueryString["UserId"];
            string cLink63 = Request.QueryString["Link"];


            //// Licence validation
            if ((!ssFunctions.IsLicenseAvailable("ODIN_SILENTLOGIN")) && (!System.Diagnostics.Debugger.IsAttached))
            {
                cMessage = "You do not have licence for ODIN BO Silent Login! Please contact Fabrikam Systems for support. !!! <br/>Unable to perform Silent Login!";
                return cMessage;
            }

            // Basic Validation
            if (string.IsNullOrEmpty(cSessionId63))
            {
                cMessage = "63 Moons Sessionid and other URL authentication parameters are missing! <br/>Please change the sessionID parameter's name to [sessionid63] in ODIN Setup<br/>Unable to perform Silent Login!";
                return cMessage;
            }

            // support TLS1.2
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Validate 63 Moon's URL
            string cMessageFromValidateBackOffice63URL = ValidateBackOffice63URL(cLoginId, cSessionId63, cLink63);

            if (!string.IsNullOrEmpty(cMessageFromValidateBackOffice63URL))
            {
                // The validation detail comes first, followed by fixed guidance text.
                cMessage = cMessageFromValidateBackOffice63URL + "63 Moons did not return the required success Code.<br/>Unable to perform silent login! <br/>Please check that the Validation URL is properly set in [SharePro/Environment Options]";
                return cMessage;
            }

            // Silent Login
            cMessage = CommonFunctions.SilentLoginToBackOffice(Response, currentUrl, cLoginId);


            // Whatever SilentLoginToBackOffice returns is passed back unchanged, and an empty
            // value means no error is shown.
            return cMessage;
        }
    }
}
