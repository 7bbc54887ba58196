/*
 * Handles a silent sign-in page. When its button posts back, the query string's userID and token
 * are checked, the token is confirmed by posting it to a configured verify URL, and the user is
 * then signed in to the back office. RedirectToLogin runs these checks in a fixed order. It
 * returns an empty string on success or an HTML error message, which the click handler shows in
 * the error panel. VerifyTokenSymphony reports only true or false, so every failure inside it
 * becomes one generic message.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.Data;
using garvaNor;
using System.IO;
using System.Web.UI.HtmlControls;

namespace Connect_DotNet.Symphony
{
    public partial class BOSilentLogin : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Runs the whole sign-in attempt and updates the page; hdnBtnRedirectToLoginClick is set
        /// to "1" after every attempt, whether it succeeded or failed.
        /// </summary>
        protected void btnRedirectToLogin_Click(object sender, EventArgs e)
        {
            string stRetVal = RedirectToLogin();
            if (!string.IsNullOrEmpty(stRetVal))
            {
                // A non-empty result is an HTML message, and it is written as InnerHtml so its
                // <br/> tags render.
                this.divError.Style.Value = "display:block";
                this.divErrorMsg.InnerHtml = stRetVal;
            }
            
            // The loading panel is hidden on both the error path and the success path.
            this.divLoading.Style.Value = "display:none";
            this.hdnBtnRedirectToLoginClick.Value = "1";
        }
        /// <summary>
        /// Returns "" only when every check passes and the back-office login also returns ""; the
        /// first check that fails returns its message and skips the rest.
        /// </summary>
        private string RedirectToLogin()
        {
            string retVal = "";

            #region 0] Get URL, cred from request 
            // The full request URL, including its query string, is passed on to the back-office
            // login in step 2.
            string url = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;

            //get UCC for Symphony GET calls, this is also the userID for symphony JSON response
            string userID = Request.QueryString["userID"];
            string token = Request.QueryString["token"];
            #endregion 0] Get URL, cred from request 

            #region 1] check for valid symphony license and complete authentication
            // The licence check is skipped only while a debugger is attached; otherwise a missing
            // licence ends the attempt before any parameter or token check.
            if (!ssFunctions.IsLicenseAvailable("SYMPHONY_SILENTLOGIN"))
            {
                if (!System.Diagnostics.Debugger.IsAttached)//allow to pass without license when testing - ONLY WHEN TESTING
                {
                    retVal = "You do not have licence for Symphony BO Silent Login! Please contact Bluefield Systems for support. !!! <br/>Unable to perform Silent Login!";
                    return retVal;
                }
            }

            // Token is checked before userID, so when both are missing only the token message is
            // shown.
            if (string.IsNullOrEmpty(token))
            {
                retVal = "Symphony token and other URL authentication parameters are missing! <br/>Unable to perform Silent Login!";
                return retVal;
            }

            if (string.IsNullOrEmpty(userID))
            {
                retVal = "userID [UCC] parameter are missing! <br/>Unable to perform Silent Login!";
                return retVal;
            }

          
            //Ensure support for TLS 1.2
            System.Net.ServicePointManager.Expect100Continue = true;
            // ServicePointManager settings are process-wide and must be in place before the verify
            // call makes its HTTPS request; the |= adds TLS 1.2 and keeps the protocols already
            // enabled.
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;

            // A false result here covers a non-200 reply, an unexpected body and any exception,
            // because VerifyTokenSymphony does not tell these apart.
            if (!VerifyTokenSymphony(userID, token))
            {
                retVal = "Symphony did not return the required success status.<br/>Unable to perform silent login! <br/>Please check that the Verify URL is properly set in [SharePro/Environment Options]";
                return retVal;
            }

            #endregion 1] check for valid symphony license and complete authentication

            #region 2] Login to BackOffice, perform redirections
            // Reached only after the licence, parameters and token all pass; the page's Response
            // is passed in with the URL and userID, and any non-empty string returned is shown by
            // the click handler as an error.
            retVal = CommonFunctions.SilentLoginToBackOffice(Response, url, userID);
            return retVal;
            #endregion 2] Login to BackOffice, perform redirections
        }
        /// <summary>
        /// Posts {"UserId": ..., "Token": ...} as UTF-8 JSON to the URL stored under
        /// API_SYMPHONY_SILENT_VERIFY_URL, sends the token as the Authorization header as well, and
        /// blocks on .Result for the reply.
        /// </summary>
        private bool VerifyTokenSymphony(string userID, string token)
        {
            bool retVal = false;

            //the supplied token is verified in the background against Symphony

            //hit symphony verify URL and get response
            string verifyTokenURL = ssFunctions.GetKeyData("API_SYMPHONY_SILENT_VERIFY_URL");
            try
            {
                using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient())
                {
                string jsonReq = "{" +
                    "\"UserId\" : \"" + userID + "\"," +
                    "\"Token\":\"" + token + "\"" +
                "}";

                httpClient.DefaultRequestHeaders.Add("Authorization", token);
                System.Net.Http.StringContent httpContent = new System.Net.Http.StringContent(jsonReq, System.Text.Encoding.UTF8, "application/json");

                using (System.Net.Http.HttpResponseMessage httpResponse = httpClient.PostAsync(verifyTokenURL, httpContent).Result)
                {
                string response = httpResponse.Content.ReadAsStringAsync().Result;

                //for debug purpose only - Save the API response for verification purpose
                if (System.Diagnostics.Debugger.IsAttached && !string.IsNullOrEmpty(Request.QueryString["saveResponse"]))
                {
                    // This runs only with a debugger attached and a saveResponse query value; that
                    // value is Base64-decoded into a file path, and the raw reply body is written
                    // there.
                    string finalSaveResponseLocation = Request.QueryString["saveResponse"];
                    finalSaveResponseLocation = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(finalSaveResponseLocation));
                    System.IO.File.WriteAllText(finalSaveResponseLocation, response);
                }

                // A non-200 status leaves retVal false without parsing the body.
                if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    ///parse response
                    var jsonResponse= JsonConvert.DeserializeObject<dynamic>(response);
                    // Either field is enough: {"type":"success"} gives true, and so does
                    // {"description":"Valid Token Provided"}; any other body gives false.
                    retVal = Convert.ToString(jsonResponse["type"]) == "success" || Convert.ToString(jsonResponse["description"]) == "Valid Token Provided";
                }
                }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an unreachable URL or a body that is not JSON, makes the
                // token count as invalid.
                retVal = false;
            }

            return retVal;
        }
    }
}
