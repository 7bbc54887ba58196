/*
 * CommonFunctions members called by the pages of Mobile, Odin, Odin63Moons,
 * Symphony, RazorPay, NSDL_MPI, CDSLMPI and LeadManagement.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using garvaNor;

namespace Connect_DotNet
{
    public partial class CommonFunctions
    {
        // key of the page tokens (Mobile pages → LiveTradesService); a token lives 60 s, so a key
        // of this process is enough
        /// <summary>The lead (BD_NUM) the LeadStatus page is opened for.</summary>
        public string getBDNum { get { return HttpContext.Current.Request.QueryString["BD_NUM"]; } }

        public ssDataFilter getBDNumFilter { get { return new ssDataFilter().ssAdd("BD_NUM", getBDNum); } }

        private static readonly byte[] bCommonKey = ssFunctions.GenerateSessionKey();

        /// <summary>
        /// Encrypts (bEncrypt) or decrypts the data with the application's key (AES, base64).
        /// </summary>
        public static string getCommonEncryptData(string cData, bool bEncrypt)
        {
            return bEncrypt ? cData.ssEncryptString(bCommonKey) : cData.ssDecryptString(bCommonKey);
        }

        /// <summary>
        /// Registers a silent session of the login id at the back office (the .../shrdbms/ part of
        /// the current URL) and redirects the user into it; gives the error message otherwise.
        /// </summary>
        public static string SilentLoginToBackOffice(HttpResponse Response, string currentUrl, string cLoginId)
        {
            string cMessage = "";

            // Get backoffice Url
            string cBackOfficeUrl = Regex.Replace(currentUrl, @"^(.+/shrdbms/).+$", "$1") + "SilentSessionRegister.ssnp";

            // APIKEY to use silent login
            string cApikey = ssFunctions.GetKeyData("API_SILENTSESSION_APIKEY", "", 0);

            // to form Silent session Url
            string cSilentSessionUrl = cBackOfficeUrl + "?LoginType=CLIENT&apikey=" + cApikey + "&loginid=" + HttpUtility.UrlEncode(cLoginId);

            string cReturn = "";
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                var result = client.GetAsync(cSilentSessionUrl).Result;
                var statusCode = result.StatusCode;
                var responseContent = result.Content.ReadAsStringAsync();

                string cResponseContent = responseContent.Result;

                if (statusCode == System.Net.HttpStatusCode.OK)
                {
                    cReturn = cResponseContent.Trim();
                }

                if (string.IsNullOrEmpty(cReturn))
                {
                    cMessage = "Unable to perform Silent Login to BackOffice : Token Not Available! ";
                }
                else
                {
                    // Call the SilentSession api to Register the Session and redirects the user into the application.
                    string cSilentLoginUrl = Regex.Replace(cBackOfficeUrl, @"^(.+/shrdbms/).+$", "$1") + "userlogin.ss?login=silent&token=" + cReturn;

                    // No cResponse from SilentSessionRegister.ssnp..directly redirect to userlogin.ss and silent login
                    Response.Redirect(cSilentLoginUrl);
                }
            }
            catch (Exception ex)
            {
                cMessage = "Something went wrong, unable to perform BackOffice Silent Login!" +
                    "<br/>Sharepro Backoffice Silent Login authentication failed!" +
                    "<br/>You do not have licence to Sharepro Backoffice Silent Login! License expired!" +
                    "<br/>Looks like Backoffice url not working and unable to fetch token!" +
                    "<br/>Please check that the Silent Login APIkey is properly set in [SharePro/Environment Options]<br/>";
            }
            return cMessage;
        }

        /// <summary>
        /// Sends the browser to the URL with the values as a POSTed form (an auto-submitting page).
        /// </summary>
        public static void RedirectAndPOST(System.Web.UI.Page page, string url, System.Collections.Specialized.NameValueCollection data)
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder("<html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">");
            foreach (string name in data.Keys)
                html.Append("<input type=\"hidden\" name=\"" + HttpUtility.HtmlAttributeEncode(name) + "\" value=\"" + HttpUtility.HtmlAttributeEncode(data[name]) + "\" />");
            html.Append("</form></body></html>");
            page.Response.Clear();
            page.Response.Write(html.ToString());
            page.Response.End();
        }

    }
}
