/*
 * Runs the reKYC sign-in page, where a client gives a UCC or PAN (and a password when the INI
 * setting asks for one) and then confirms a six-digit OTP sent to their registered mobile and
 * email. The button handler picks a step from a hidden field: "Validating" checks the client and
 * sends the OTP, "reSend" sends a new one, and "ValidateOTP" checks the code. These postbacks
 * share state through the session, where sendOTP stores the OTP, its timestamp, the UCC and the
 * password joined by '|'. A correct OTP, or a fresh query-string payload on first load, leads to
 * autoLoginCreateSession, which gets a session id and redirects to ConfirmDetails.aspx.
 */
using crypto;
using garvaNor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet.ReKYC
{
    public partial class Login : System.Web.UI.Page
    {
        public string termsandconditionsHTML;
        /// <summary>
        /// Static, so it is shared by every request in the process, and only one auto-login at a
        /// time changes and restores the sysdata settings.
        /// </summary>
        private static readonly object autoLoginLock = new object();
        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip the licence check, the session reset and the query-string handling;
            // they are handled by the button click.
            if (!Page.IsPostBack)
            {
                // The licence check is skipped while a debugger is attached.
                if (!ssFunctions.IsLicenseAvailable("REKYC") && !Debugger.IsAttached)
                {
                    showErrorMsg("You do not have licence for reKYC! Please contact Contoso Systems for support. !!!");
                    return;
                }
                // Clearing these on a fresh load drops any OTP or contact details left from an
                // earlier attempt.
                Session["log35247762118"] = null;
                Session["rekcmobileemaildetails"] = null;
                string sqsdata = string.IsNullOrEmpty(Request.QueryString["qsdata"]) ? "" : Connect_DotNet.eKYC.eKYCfunctions.getQSdata(Request.QueryString["qsdata"], false);
                if (!string.IsNullOrEmpty(sqsdata))
                {
                    // The decoded payload is expected as "ucc####timestamp", so "U1####T" splits
                    // into ["U1", "T"]; a payload without the separator sends the user back to a
                    // plain login.
                    var spl = sqsdata.Split(new string[] { "####" }, StringSplitOptions.None);
                    if(spl.Count() > 1)
                    {
                        string ucc = spl[0];
                        // if timestamp is older than 10 minutes then redirect to login page
                        var TimeStamp = Convert.ToDateTime(spl[1]);
                        // A payload stamped 12:00 is accepted until 12:10; after that the user is
                        // redirected to Login.aspx without the query string.
                        if (TimeStamp.AddMinutes(10) < DateTime.Now)
                        {
                            Response.Redirect("Login.aspx");
                            return;
                        }
                        // The stored CLIENT password is read here so the auto-login can run
                        // without the user typing it.
                        string password = ssConnApp.oApp
                            .oDbEngine
                            .getSingleFieldParameterized(ssFunctions.GetDbTableName("logininfo"), "Web_Pwd", "USERID = @ucc AND [Type]='CLIENT' ", new Dictionary<string, object>() { { "@ucc", ucc } }).Trim();
                        autoLoginCreateSession(ucc, password);
                    }
                    else
                    {
                        Response.Redirect("Login.aspx");
                        return;
                    }
                }



                INIFile objINI = new INIFile("shrdbms_web.ini");
                // Only the exact strings Y, YES, Yes and yes turn the password field on; lowercase
                // y or any other value hides it.
                bool loginUseUccPassword = "Y,YES,Yes,yes".Split(',').Contains(objINI.Read("KYC", "reKYC_useLoginPassword"));

                if (loginUseUccPassword)
                    divPassword.Style.Add("display", "block");
                else
                {
                    divPassword.Style.Add("display", "none");
                    // With password entry off, the hidden input is given this fixed value.
                    hdnPassword.Value = "PLACEHOLDER_PASSWORD";
                }
            }
        }

        /// <summary>
        /// Hides the main form and shows the message, which is written as HTML without encoding.
        /// </summary>
        private void showErrorMsg(string cErrorMsg)
        {
            divMain.Visible = false;
            divErrorMsg.Style.Add("display", "block");
            spanError.InnerHtml = cErrorMsg;
        }

        protected void btnContinueClicked_Click(object sender, EventArgs e)
        {
            // Client script sets this value before the postback, so each postback runs at most one
            // of the three blocks.
            if (hdnBtnContinueClicked.Value == "Validating")
            {
                // The password arrives CryptoJS AES-encrypted; writing the decrypted text back
                // into the field means the later comparison uses plain text.
                string password = CryptoJsAes.Decrypt(txtPassword.Value, "<CRYPTOJS_AES_KEY>");
                txtPassword.Value = password;
                // The input is matched against either nse_alias or PAN_NO, skipping rows with an
                // empty alias, and the result "alias|subcd" is split on '|'.
                var userdetails = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cDbName + "..dlmast", @"nse_alias+'|'+subcd", "(nse_alias=@userid OR PAN_NO=@userid) AND nse_alias<>''", new Dictionary<string, object>() { { "@userid", txtUserId.Value } }).Split(new char[] { '|' });

                string userid = userdetails[0];
                // An empty first part means no usable client row was found.
                if (string.IsNullOrEmpty(userid))
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alert('Invalid UCC/PAN. Please try again.');", true);
                    return;
                }
                string subcd = userdetails[1];

                string Web_Pwd = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..logininfo", "Web_Pwd", "USERID=@userid AND [Type]='CLIENT'", new Dictionary<string, object>() { { "@userid", userid } }).Trim();

                // A client with no stored Web_Pwd is rejected even when password entry is off,
                // because that password is what the auto-login uses.
                if (string.IsNullOrEmpty( Web_Pwd))
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alert('Invalid credentials. Please try again.');", true);
                    return;
                }

                INIFile objINI = new INIFile("shrdbms_web.ini");
                bool loginUseUccPassword = "Y,YES,Yes,yes".Split(',').Contains(objINI.Read("KYC", "reKYC_useLoginPassword"));
                // The typed password is checked only when the setting is on; otherwise the stored
                // Web_Pwd is carried forward whatever was typed.
                if (loginUseUccPassword && Web_Pwd != txtPassword.Value.Trim())
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alert('Invalid Password. Please try again.');", true);
                    return;
                }

                // The contact row id is "C" plus subcd, so subcd "0042" looks up "C0042", giving
                // "mobile|email".
                var contactdetails = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cDbName + @"..mailmast", @"mobileno+'|'+email", @"id=@id", new Dictionary<string, object>() { { "@id", "C" + subcd } }).Split(new char[] { '|' });
                string mobile = contactdetails[0].Trim();
                // Guards against a result with no email part.
                string email = contactdetails.Count() > 1 ? contactdetails[1].Trim() : "";

                if (string.IsNullOrEmpty(mobile) && string.IsNullOrEmpty(email))
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alert('We could not find mobile or email details for this user. Please try again.');", true);
                    return;
                }
                sendOTP(mobile, email, userid, Web_Pwd);
            }

            // Reuses the contact details and the UCC and password saved by an earlier sendOTP; the
            // new OTP replaces the old one and resets the try counter.
            if (hdnBtnContinueClicked.Value == "reSend")
            {
                string mobile = "";
                string email = "";
                if (!string.IsNullOrEmpty(Convert.ToString(Session["rekcmobileemaildetails"])))
                {
                    var smobileemail = Convert.ToString(Session["rekcmobileemaildetails"]).Split('|');
                    mobile = smobileemail[0];
                    email = smobileemail[1];
                }
                if (string.IsNullOrEmpty(mobile) && string.IsNullOrEmpty(email))
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alert('We could not find mobile or email details for this user. Please try again.');", true);
                    return;
                }

                string otp = "";
                string otp_date = "";
                string ucc = "";
                string password = "";
                // Splitting into at most 4 parts keeps any '|' inside the password, so
                // "123456|T|U1|a|b" gives password "a|b".
                if (!string.IsNullOrEmpty(Convert.ToString(Session["log35247762118"])))
                {
                    var sOTP_Date = Convert.ToString(Session["log35247762118"]).Split(new char[] { '|' }, 4);
                    otp = sOTP_Date[0];
                    otp_date = sOTP_Date[1];
                    ucc = sOTP_Date[2];
                    password = sOTP_Date[3];
                }
                // Missing session state, for example after three failed tries cleared it, sends
                // the user back to start again.
                if (string.IsNullOrEmpty(otp) || string.IsNullOrEmpty(otp_date) || string.IsNullOrEmpty(ucc) || string.IsNullOrEmpty(password))
                {
                    Response.Redirect("Login.aspx");
                    return;
                }

                sendOTP(mobile, email, ucc, password);
            }

            if (hdnBtnContinueClicked.Value == "ValidateOTP")
            {
                string otp = "";
                string otp_date = "";
                string ucc = "";
                string password = "";
                if (!string.IsNullOrEmpty(Convert.ToString(Session["log35247762118"])))
                {
                    var sOTP_Date = Convert.ToString(Session["log35247762118"]).Split(new char[] { '|' }, 4);
                    otp = sOTP_Date[0];
                    otp_date = sOTP_Date[1];
                    ucc = sOTP_Date[2];
                    password = sOTP_Date[3];
                }
                if(string.IsNullOrEmpty(otp) || string.IsNullOrEmpty(otp_date) || string.IsNullOrEmpty(ucc) || string.IsNullOrEmpty(password) || otp != txtOTP.Value)
                {
                    // Every failure counts, including missing session state; on the third the
                    // stored OTP is cleared, so later tries fail and reSend redirects until the
                    // user starts over.
                    Session["rekcotptries"] = Convert.ToInt32(Session["rekcotptries"]) + 1;
                    if (Convert.ToInt32(Session["rekcotptries"]) >= 3)
                        Session["log35247762118"] = null;
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alert('Oops! Problem with OTP, Invalid OTP entered!');", true);
                    return;
                }

                // Expiry is checked only after the code matches, so a correct but stale code gets
                // the expired message; an OTP made at 10:00 is accepted until 10:15.
                if (DateTime.Now > Convert.ToDateTime(otp_date).AddMinutes(15))
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alert('Oops! Problem with OTP, OTP expired!');", true);
                    return;
                }

                // Call login api
                Session["log35247762118"] = null;
                // The OTP was cleared just above, so a successful code works only once.
                autoLoginCreateSession(ucc, password);

            }
        }


        void updateTwoFactorAuthSetting(string data)
        {
            updateSysdata(data, "TWO_FACTOR_AUTHENTICATION");
        }
        void updateRECAPTCHA2Setting(string SECRETKEY, string SITEKEY)
        {
            updateSysdata(SECRETKEY, "RECAPTCHA2_SECRETKEY");
            updateSysdata(SITEKEY, "RECAPTCHA2_SITEKEY");
        }
        /// <summary>
        /// Writes one cdata value in the admin sysdata table, selected by cdataid, on the
        /// application's shared connection.
        /// </summary>
        void updateSysdata(string data, string cdataid)
        {
            string SQL = "Update " + ssConnApp.oApp.cAdminDbName + @"..sysdata set cdata=@cdata where cdataid=@cdataid";
            System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(SQL, ssConnApp.oApp.oDbEngine.oConnection);
            command.Parameters.AddWithValue("@cdata", data);
            command.Parameters.AddWithValue("@cdataid", cdataid);
            command.ExecuteNonQuery();
        }


        /// <summary>
        /// Reads the two-factor and reCAPTCHA settings, switches them off around the login call and
        /// restores the saved values in finally, even if the login call throws. Holding the lock
        /// stops a second request from reading the blanked values and later restoring those
        /// instead.
        /// </summary>
        void autoLoginCreateSession(string ucc, string password)
        {
            string shrdbmsSessionId;
            lock (autoLoginLock)
            {
            string SKeyTwoFactorAuthetication = ssFunctions.GetKeyData("TWO_FACTOR_AUTHENTICATION");
            string SECRETKEY = ssFunctions.GetKeyData("RECAPTCHA2_SECRETKEY");
            string SITEKEY = ssFunctions.GetKeyData("RECAPTCHA2_SITEKEY");
            // Restores the reCAPTCHA keys only when at least one had a value; if both were empty
            // nothing is written.
            bool requireReCAPTCHAUpdate = !string.IsNullOrEmpty(SECRETKEY) || !string.IsNullOrEmpty(SITEKEY);
            try
            {
            // Lowercasing makes "True" and "TRUE" match as well.
            if (SKeyTwoFactorAuthetication.ToLower() == "true".ToLower())
                updateTwoFactorAuthSetting("false");
            if (requireReCAPTCHAUpdate)
            {
                updateRECAPTCHA2Setting("", "");
            }

            shrdbmsSessionId = CommonFunctions.getShrdbmsSessionIdByAutoLogin(ucc, password, true, "http://localhost");
            }
            finally
            {
            if (SKeyTwoFactorAuthetication.ToLower() == "true".ToLower())
                updateTwoFactorAuthSetting("true");
            if (requireReCAPTCHAUpdate)
                updateRECAPTCHA2Setting(SECRETKEY, SITEKEY);
            }
            }

            // An empty id leaves the user on this page with an alert.
            if (string.IsNullOrEmpty(shrdbmsSessionId))
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alert('Unable to create session! Invalid UCC/PAN or Password or Server may be down. Please try again.');", true);
                return;
            }

            // The redirect ends the response, so on the Page_Load path the INI handling below the
            // auto-login is not reached.
            CommonFunctions.NewSessionVars(shrdbmsSessionId);
            Response.Redirect("ConfirmDetails.aspx");

        }

        /// <summary>
        /// Generates and stores a new OTP, sends it by SMS and email unless debugging or testing,
        /// and shows the masked contact details.
        /// </summary>
        void sendOTP(string mobile, string email, string ucc, string password)
        {
            INIFile objINI = new INIFile("shrdbms_web.ini");
            // Only the exact value "Y" enables testing, unlike the password setting's list.
            bool isTesting = objINI.Read("KYC", "testingApp") == "Y";

            spanMobileNumber.InnerHtml = CommonFunctions.MaskMobile(mobile);
            spanEmailId.InnerHtml = CommonFunctions.MaskEmail(email);

            // Stored with seconds; ValidateOTP parses it back to check the 15-minute limit.
            var OTP_Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string OTP = CommonFunctions.GenerateOTP(6);
            // Keeping the UCC and password here lets resend and validation auto-login without the
            // user entering them again.
            Session["log35247762118"] = OTP + "|" + OTP_Date + "|" + ucc + "|" + password;
            Session["rekcotptries"] = 0;
            Session["rekcmobileemaildetails"] = mobile + "|" + email;


            // The broker name comes from company "01" and fills the BrokerName placeholder.
            string BrokerName = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object>() { { "@co", "01" } });

            var smsText = Connect_DotNet.eKYC.eKYCfunctions.getMsgTemplate("TWO_FACTOR_AUT", true);
            smsText = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(smsText, "BrokerName", BrokerName);
            // The SMS template may spell the code placeholder several ways, so each spelling is
            // replaced; the email template only replaces OTP.
            smsText = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(smsText, @"Allt(TRANSFORM(m.cOTP))", OTP);
            smsText = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(smsText, @"cOTP", OTP);
            smsText = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(smsText, @"OTP", OTP);
            smsText = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(smsText, @"m.cOTP", OTP);

            string smsDLTTemplateId = Connect_DotNet.eKYC.eKYCfunctions.getSMSTemplateDLTCID("TWO_FACTOR_AUT");
            // The non-short-circuit | gives the same result as ||. In debug or testing no SMS is
            // sent; email also needs a non-empty template.
            if (!(Debugger.IsAttached | isTesting))
                CommonFunctions.sendInstantSMS(mobile, smsText, smsDLTTemplateId);


            string emailBody = Connect_DotNet.eKYC.eKYCfunctions.getMsgTemplate("TWO_FACTOR_AUT", false);
            emailBody = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(emailBody, "BrokerName", BrokerName);
            emailBody = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(emailBody, "OTP", OTP);
            if (!(Debugger.IsAttached | isTesting) && !string.IsNullOrEmpty(emailBody))
                CommonFunctions.sendInstantEmail(BrokerName + ": One time password(OTP) for ReKYC", emailBody, email);

            // In debug or testing the OTP is shown on the page instead of being sent.
            if (Debugger.IsAttached | isTesting)
            {
                spanDebugOTP.Style.Add("display", "block");
                spanDebugOTP.InnerHtml = OTP;
            }

            // Starts the client-side step after this postback.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "simulateCredentialValidation();", true);
        }
    }
}
