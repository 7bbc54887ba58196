/*
 * Pushes a PG limit for one client to a remote SOAP user-creation service and reports the outcome
 * as plain text. Page_Load calls CallWCFService, which accepts only local requests and checks the
 * licence and query parameters. It then tries the update with the stored session id; when the
 * reply is not a success, it logs in (with one log-off and retry), stores the new session id and
 * updates again. Request and reply texts accumulate in page fields so that Page_Load can log them.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Web;

namespace Connect_DotNet.Odin
{
    public partial class UpdatePGLimit : System.Web.UI.Page
    {
        /// <summary>
        /// Set by CallWCFService before any check, so the log always records the requesting URL.
        /// </summary>
        private string currentUrl = "";
        /// <summary>
        /// Service endpoint read from settings; it stays empty in the log when CallWCFService
        /// returns before the SOAP step.
        /// </summary>
        private string URL = "";
        /// <summary>
        /// The transref query value, shared between CallWCFService and updatePgLimit, so it must be
        /// set before a limit message is built.
        /// </summary>
        private string cTransReff = "";

        /// <summary>
        /// Every request message sent during this call, one per line, with the login password
        /// masked.
        /// </summary>
        private string strRequestOdinString = "";
        /// <summary>
        /// Every reply received; most paths through CallWCFService return this text.
        /// </summary>
        private string strOdinResponse = "";

        protected void Page_Load(object sender, EventArgs e)
        {

            // Runs the whole check, login and update sequence. Its return value is both logged and
            // written as the response body.
            string cReturn = CallWCFService();

            string userip = Request.UserHostAddress;
            // The log receives the direction, both URLs, the caller's IP, the accumulated request
            // text, the result and the transaction reference.
            CommonFunctions.SaveApiCallsLog("ODINPGLIMIT", "OUT", currentUrl, URL, userip, strRequestOdinString, "", "", cReturn, "", cTransReff, "", "");


            Response.Write(cReturn);





        }

        /// <summary>
        /// Converts the message to characters and returns GenerateCheckSum computed over all of
        /// them.
        /// </summary>
        private string getCheckSumString(string strRequestString)
        {
            string test = strRequestString;

            char[] charBytes;
            charBytes = test.ToCharArray();
            Int64 nCount = charBytes.Length; //Requested character count

            String checksum = GenerateCheckSum(charBytes, nCount);

            return checksum;

        }
        #region OdinLogin Method
        /// <summary>
        /// Sends a pipe-separated tag=value login with the id, the password and a mix value of id
        /// plus a 'ddMMyyHHmmss' time; for example, id 'U1' gives '391=U1-' followed by twelve
        /// digits.
        /// </summary>
        private string LoginCreateSession(OdinServiceReference.UserCreationClient userCreationClient, string cftodinId, string cftodinPassword)
        {

            string dNow = DateTime.Now.ToString("ddMMyyHHmmss");
            string cMix = cftodinId + "-" + dNow;
            string odinbox1String = "63=FT1.0|64=101|67=" + cftodinId + "|68=" + cftodinPassword + "|51=4" + "|391=" + cMix + "|395=127.0.0.1";

            // The log copy replaces the password with '****', while the string that is sent keeps
            // it.
            strRequestOdinString += "\nLogin Request: " + odinbox1String.Replace("|68=" + cftodinPassword, "|68=****");

            string loginString = userCreationClient.Login(odinbox1String);

            return loginString;
        }
        /// <summary>
        /// Asks the service to end the given session; CallWCFService uses it after a refused login
        /// so that a second login can follow.
        /// </summary>
        private string LoginOffDestroyedSession(OdinServiceReference.UserCreationClient userCreationClient, string cftodinId, string cSessionID)
        {

            string dNow = DateTime.Now.ToString("ddMMyyhhmmss");
            string odinbox1StringLogoff = "63=FT1.0|64=108|67=" + cftodinId + "|4=" + cSessionID;
            strRequestOdinString += "\nLogOff Request: " + odinbox1StringLogoff;

            return userCreationClient.LogOff(odinbox1StringLogoff);
        }
        #endregion OdinLogin Method

        #region UpdateSessionID Method
        /// <summary>
        /// Writes a session id into the admin database's sysdata row for FTODIN_SESSIONID with one
        /// parameterized UPDATE on the shared connection.
        /// </summary>
        private void updateCurrentSessionId(string cSessionID)
        {
            string query = @"Update " + ssConnApp.oApp.cAdminDbName + "..sysdata set cdata=@cdata where  cdatatype='Text' AND cdataid='FTODIN_SESSIONID'";
            SqlCommand command = new SqlCommand(query, ssConnApp.oApp.oDbEngine.oConnection);
            command.Parameters.AddWithValue("@cdata", cSessionID);
            command.ExecuteNonQuery();
        }
        #endregion UpdateSessionID Method

        #region Login Webservice Method
        /// <summary>
        /// Returns an error text, an exception message or the accumulated replies, and the caller
        /// handles all three the same way.
        /// </summary>
        private string CallWCFService()
        {
            currentUrl = System.Web.HttpContext.Current.Request.Url.AbsoluteUri;
            string domain = System.Web.HttpContext.Current.Request.Url.Host;
            // Rejects the request unless the host name is exactly 'localhost' and the client
            // address is loopback; a null client address is treated as 127.0.0.1.
            if (domain != "localhost" || !System.Net.IPAddress.IsLoopback(System.Net.IPAddress.Parse(System.Web.HttpContext.Current.Request.UserHostAddress ?? "127.0.0.1")))
            {
                return "Error: Unauthorized !!!";
            }

            // The licence check is skipped while a debugger is attached.
            if (!ssFunctions.IsLicenseAvailable("ODINLIMIT") && !System.Diagnostics.Debugger.IsAttached)
            {
                return "You do not have licence to access this API! Please contact Fabrikam Systems for support.";
            }

            string cClientCode = Request.QueryString["clientcode"];
            string cAmount = Request.QueryString["amount"];
            cTransReff = Request.QueryString["transref"];

            if (string.IsNullOrEmpty(cClientCode))
            {
                return "Error: Client Code missing !!!";
            }
            if (string.IsNullOrEmpty(cAmount))
            {
                return "Error: Amount missing !!!";
            }
            if (string.IsNullOrEmpty(cTransReff))
            {
                return "Error: Transaction Ref missing !!!";
            }

            // Service credentials and the last session id come from stored key data; an empty
            // session id skips the first update attempt.
            string ftodinId = ssFunctions.GetKeyData("API_FTODINID_USERID", "", 0);
            string ftodinPassword = ssFunctions.GetKeyData("API_FTODINID_PASSWORD", "", 0);
            string cSessionID = ssFunctions.GetKeyData("FTODIN_SESSIONID", "", 0);

            // Looks up the client's foGroupId in DLMAST by NSE_ALIAS; no match or an empty value
            // falls back to 'HO'.
            string cFoGroupId = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "foGroupId", "NSE_ALIAS = @cClientCode ", new Dictionary<string, object>() {
                { "@cClientCode", cClientCode }
            });

            if (string.IsNullOrEmpty(cFoGroupId))
            {
                cFoGroupId = "HO";
            }



            #region Login SOAP

            System.Net.ServicePointManager.Expect100Continue = true;
            // Adds TLS 1.2 to the enabled protocols without removing any, for the whole
            // application domain.
            System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;//Was facing issue - The request was aborted: Could not create SSL/TLS secure channel, so added security protocols

            OdinServiceReference.UserCreationClient userCreationClient = new OdinServiceReference.UserCreationClient();


            try
            {
                URL = ssFunctions.GetKeyData("FTODIN_USERCREATIONURL", "", 0);

                BasicHttpBinding basicHttpBinding;

                // An https URL gets transport security on the binding; any other scheme gets none.
                if (URL.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    basicHttpBinding = new BasicHttpBinding(BasicHttpSecurityMode.Transport) { };
                }
                else
                {
                    basicHttpBinding = new BasicHttpBinding(BasicHttpSecurityMode.None) { };
                }

                EndpointAddress ad1 = new EndpointAddress(URL);

                // The client built here with the chosen binding and address is the one every call
                // below uses, and the using disposes it on return.
                using (userCreationClient = new OdinServiceReference.UserCreationClient(basicHttpBinding, ad1))//this is the instance of the soap proxy class created...thi is done by right click on the WCF method and "add service reference" 
                {

                    string cReply = "";
                    // Trying the stored session first avoids a new login while that session is
                    // still accepted.
                    if (!string.IsNullOrEmpty(cSessionID))
                    {
                        cReply = updatePgLimit(userCreationClient, ftodinId, cSessionID, cClientCode, cFoGroupId, cAmount);
                        strOdinResponse += "PG Limits Response: " + cReply;
                    }


                    // Any of these texts counts as done, including a transaction reference the
                    // service already knows, so a repeated call with the same transref ends here
                    // without another login.
                    if (cReply.Contains("18=1") || 
                        cReply.Contains("PG Limit updated successfully") || 
                        cReply.Contains("Transaction No already exist")) // Transaction No already exist
                    {
                        return strOdinResponse;
                    }

                    string loginString = LoginCreateSession(userCreationClient, ftodinId, ftodinPassword);
                    strOdinResponse += "Login Response: " + loginString;
                    // On refusal, the stored session is logged off and login is tried once more; a
                    // second refusal ends with the replies gathered so far.
                    if (!loginString.Contains("19=Logon Success"))
                    {
                        //Odin 63 Moon is giving session is blocked, so off the session
                        string cLogOffString = LoginOffDestroyedSession(userCreationClient, ftodinId, cSessionID);
                        strOdinResponse += "\nLogOff Old Session Response: " + cLogOffString;

                        loginString = LoginCreateSession(userCreationClient, ftodinId, ftodinPassword);
                        strOdinResponse += "\nLogin 2nd Attempt Response: " + loginString;
                    }
                    if (!loginString.Contains("19=Logon Success"))
                        return strOdinResponse;

                    // Takes the fifth pipe-separated field of the login reply and removes a
                    // leading '4=': 'a|b|c|d|4=XYZ' gives 'XYZ'. A reply with fewer than five
                    // fields throws, and the catch returns the message.
                    cSessionID = Regex.Replace(loginString.Split('|')[4], @"^4=(.+$)", "$1");

                    // Saving the new id lets later calls reuse the session through the first
                    // update attempt.
                    ssFunctions.SetKeyData("FTODIN_SESSIONID", cSessionID);

                    cReply = updatePgLimit(userCreationClient, ftodinId, cSessionID, cClientCode, cFoGroupId, cAmount);
                    strOdinResponse += "\nPG Limits Response: " + cReply;

                    return strOdinResponse;
                }


            }
            catch (Exception ex)
            {

                // Any exception ends the call, and its message becomes the response text.
                return ex.Message;
            }
            #endregion




        }

        /// <summary>
        /// Builds the limit message from the client code, group, amount, transaction reference and
        /// product id. It appends '|999=' plus a checksum of everything before it and sends the
        /// result through UpdatePGLimits.
        /// </summary>
        private string updatePgLimit(OdinServiceReference.UserCreationClient userCreationClient, string cftodinId, string cSessionID, string cClientCode, string cFoGroupId, string cAmount)
        {
            string cFTODINPRODUCTID = ssFunctions.GetKeyData("API_FTODIN_PRODUCTID", "", 0);
            // The product id falls back to '103' when the setting is empty.
            if (string.IsNullOrEmpty(cFTODINPRODUCTID))
                cFTODINPRODUCTID = "103";

            string odinbox1StringPGLimits = "63=FT1.0|64=303|67=" + cftodinId + "|4=" + cSessionID + 
                "|201=" + cClientCode + "|202=" + cFoGroupId + "|251=" + cAmount + "|252=" + cTransReff+ "|253=" + cFTODINPRODUCTID;


            // The checksum covers the message without the 999 field, so it must be computed before
            // that field is appended.
            string checkSumCode = getCheckSumString(odinbox1StringPGLimits);
            odinbox1StringPGLimits += "|999="+ checkSumCode;



            strRequestOdinString += "\nPG Limits Request: " + odinbox1StringPGLimits;


            return userCreationClient.UpdatePGLimits(odinbox1StringPGLimits);
        }
        #endregion Login Webservice Method


        /// <summary>
        /// Adds the UTF-16 value of each character, keeps the remainder modulo 256 and formats it
        /// as three decimal digits: 'AB' gives 65+66=131, so '131', and 'A' gives '065'. Unchecked
        /// uint overflow wraps modulo 2^32, a multiple of 256, so the result still equals the true
        /// sum modulo 256.
        /// </summary>
        public static string GenerateCheckSum(char[] buf, Int64 bufLen)
        {
            char[] cVal;
            long x;
            uint nCheckSumVal;

            try
            {
                cVal = new char[4];

                for (x = 0, nCheckSumVal = 0; x < bufLen; )
                {
                    nCheckSumVal += buf[x++];
                }
                nCheckSumVal %= 256;

                return nCheckSumVal.ToString("d3");
            }
            catch (Exception)
            {
                // An exception, for example bufLen longer than buf, yields the text 'ERROR' in
                // place of the digits.
                return "ERROR";
            }
        }
    }
}
