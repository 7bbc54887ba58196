/*
 * Runs the first step of opening an account online: verifying a mobile number with a one-time
 * code. A first load carrying a qsdata query value only restores a session id and redirects. Any
 * other load builds the terms text, checks the eKYC licence and fills the dependency list. The
 * verification button sends a code or checks one, chosen by a hidden field. sendOTP stores the
 * code both in session and in the EKYC_REQUESTS row, and the validate branch accepts a code only
 * when the typed code, the session copy and the stored copy all agree.
 */
using crypto;
using System;
using System.Web;
using garvaNor;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Runtime.Remoting.Messaging;

namespace Connect_DotNet.eKYC
{
    public partial class OpenAccount : System.Web.UI.Page
    {
        /// <summary>
        /// Rebuilt by AddtermsandconditionsHTML on every request, postbacks included, because a
        /// page instance and its fields last for one request only.
        /// </summary>
        public string termsandconditionsHTML;
        string apCode = "";
        string branchCode = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            apCode = Request.QueryString["a"];
            branchCode = Request.QueryString["b"];
            // Only a first load that carries qsdata takes this path; postbacks always go on to the
            // normal setup below.
            if (!Page.IsPostBack && !String.IsNullOrEmpty(Request.QueryString["qsdata"]))
            {
                // If getQSdata gives back an empty string, the page loads normally as if no qsdata
                // had been sent.
                string qsdata = eKYCfunctions.getQSdata(Request.QueryString["qsdata"], false);

                if (!String.IsNullOrEmpty(qsdata))
                {
                    string cRedirectUrl = "OpenAccount.aspx";
                    try
                    {
                        // The token holds three parts joined by "####": [0] the ekyc id, [1] a
                        // date-time and [2] the page to go to. For example, a date-time 31 minutes
                        // old fails the 30-minute check and goes to ConfirmDetails.aspx.
                        var qsArr = qsdata.Split(new string[] { "####" }, StringSplitOptions.None);
                        if (Convert.ToDateTime(qsArr[1]).AddMinutes(30) < DateTime.Now)
                        {
                            Response.Redirect("ConfirmDetails.aspx");
                            return;
                        }
                        Session["ekycId"] = qsArr[0];
                        cRedirectUrl = qsArr[2];

                    }
                    catch (Exception)
                    {
                        // A token with fewer than three parts, or with a date that cannot be
                        // parsed, lands here and reloads this page without qsdata.
                        Response.Redirect("OpenAccount.aspx");
                        return;
                    }


                    // Goes to the page named in the token once the session holds the id. If no
                    // target was read, cRedirectUrl keeps its OpenAccount.aspx default.
                    Response.Redirect(cRedirectUrl);
                    return;
                }
            }


            // Runs before the licence check, so the terms text is filled even when the error panel
            // is shown.
            AddtermsandconditionsHTML();

            // When a debugger is attached, the licence check is skipped.
            if (!ssFunctions.IsLicenseAvailable("EKYC") && !Debugger.IsAttached)
            {
                showErrorMsg("You do not have licence for eKYC! Please contact Northwind Solutions for support. !!!");
            }
            else
            {
                // Binds the list on the first load only, so a postback does not rebuild the list
                // and lose the user's choice.
                if (!Page.IsPostBack)
                    eKYCfunctions.bindDependancyDDL(cmbDependancy,false);
            }
        }
        void AddtermsandconditionsHTML()
        {
            // Fills the BrokerName placeholder with the descr of company "01" in the admin
            // database's colist table.
            termsandconditionsHTML = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("EKYC_TERMS_FRONTPAGE",false));
            termsandconditionsHTML = eKYCfunctions.replaceTemplateVar(termsandconditionsHTML, "BrokerName", ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object>() { { "@co", "01" } }));
        }

        private void showErrorMsg(string cErrorMsg)
        {
            // Hides the whole form so the user can only read the error message.
            divMain.Visible = false;
            divErrorMsg.Style.Add("display", "block");
            spanError.InnerHtml = cErrorMsg;
        }

        /// <summary>
        /// Validates the mobile number and dependency first, then loads any existing request row.
        /// The hidden field then chooses whether to send a code or check one.
        /// </summary>
        protected void btnMobileVerification_Click(object sender, EventArgs e)
        {
            if (!CommonFunctions.IsValidMobileNumber(txtMobile.Value))
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Oops! Problem with the Mobile Number', 'Invalid mobile number');", true);
                return;
            }

            // The selected item's text and value must both match an entry from getDependancy(), so
            // a posted value outside that list is refused.
            if (!eKYCfunctions.getDependancy().Contains(new System.Web.UI.WebControls.ListItem(cmbDependancy.SelectedItem.Text, cmbDependancy.SelectedItem.Value)))
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Oops! Problem with Mobile Dependancy', 'Invalid Dependancy selected');", true);
                return;
            }

            // The CASE treats a blank mobileStat as 'Self'. For example, an older row with mobile
            // X and mobileStat '' is found when the user picks Self for X.
            string cWhere = @"mobile = @mobile AND 
                             CASE 
                                WHEN mobileStat = 'Self' OR mobileStat ='' THEN 'Self'
                                ELSE mobileStat 
                             END = @mobileStat";
            ssDataTable dtEKYC_REQUESTS = ssFunctions.getDataTable("EKYC_REQUESTS", cWhere, new Dictionary<string, object>() { { "@mobile", txtMobile.Value }, { "@mobileStat", cmbDependancy.SelectedItem.Value } }, "");
            if (dtEKYC_REQUESTS.Rows.Count > 0)
            {
                // Only the first matching row is looked at. If its status is one of the success
                // values, the number cannot start a new application.
                if (eKYCconst.statusSuccessArray.Contains(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["status"])))
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Oops! Your EKYC application [#" + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["ekycId"]) + "] has already been taken by us', 'This mobile number [" + txtMobile.Value + "] has  already been registered by another EKYC application [#" + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["ekycId"]) + "]');", true);
                    return;
                }
            }
     

            if (hdnBtnMobileVerificationClicked.Value == "Sent OTP")
            {
                btnSendMobileOTP.Style.Add("display", "none");
                divChkbxIagree.Style.Add("display", "none");
                txtMobileOTP.Style.Add("display", "block");
                divResendValidate.Style.Add("display", "block");

                // Creates the request row when none exists yet, so the validate branch can rely on
                // it.
                sendOTP(dtEKYC_REQUESTS);
                txtMobile.Disabled = true;
                smMsg.InnerHtml = "OTP has been sent successfully to your mobile number";

                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "startCountdown();", true);

            }
            else if (hdnBtnMobileVerificationClicked.Value == "Validate OTP")
            {
                // No row means no code was ever sent for this number and dependency, so the page
                // reloads.
                if (dtEKYC_REQUESTS.Rows.Count < 1)
                    Response.Redirect(Request.RawUrl);

                // The code arrives encrypted from the browser. The plain value is written back so
                // the comparison below uses it.
                string decryptedOTP = CryptoJsAes.Decrypt(txtMobileOTP.Value, "YOUR_OTP_AES_KEY");
                txtMobileOTP.Value = decryptedOTP;
                string mOTP = CommonFunctions.getSessionToString(Session["mo2558544425"]);
                string recordOTP = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["mobileOTP"]).Trim();
                // All three must agree. For example, with session "482913", row "482913" and input
                // "482913" the code passes. After a resend, both copies are replaced, so the older
                // code fails.
                if (txtMobileOTP.Value != mOTP || String.IsNullOrEmpty(mOTP) || recordOTP != mOTP)
                {
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Oops! Problem with OTP', 'Invalid OTP entered!');", true);
                    return;
                }

                // Clearing the session copy makes each code usable once only.
                Session["mo2558544425"] = null;
                Session["ekycId"] = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["ekycId"]).Trim();

                

                var RejectStep = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["RejectStep"]).Trim();
                // A rejected application with a recorded reject step resumes at that step's page
                // instead of the normal step flow.
                if (!String.IsNullOrEmpty(RejectStep.Trim()) && Convert.ToString(dtEKYC_REQUESTS.Rows[0]["status"]) == eKYCconst.statusRejected)
                {
                    var rejectStepPage = RejectStep + ".aspx";

                    // Rows whose data were entered manually go to manuallyProcessing.aspx instead
                    // of the Aadhaar step.
                    if (rejectStepPage == "aadhaarKYC.aspx" && Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]).Trim() == "Manually")
                        Response.Redirect("manuallyProcessing.aspx");
                    else
                        Response.Redirect(rejectStepPage);
                    
                }
                else if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == "OTP Send to Mobile")
                {
                    // Only the first successful check moves the step forward. Later checks resume
                    // at whatever step is already stored.
                    dtEKYC_REQUESTS.ssReplace("step", "Validated Mobile OTP");
                    dtEKYC_REQUESTS.ssUpdate();
                    Response.Redirect(eKYCfunctions.getRedirectPage("Validated Mobile OTP"));
                }
                else

                    Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
            }
        }

        private void sendOTP(ssDataTable dtEKYC_REQUESTS)
        {
            // Stays empty, so the template's eKycId placeholder is replaced with nothing.
            string cekycId = string.Empty;
            string cServerDateTime = ssFunctions.GetServerDateTime();
            var cOTP = CommonFunctions.GenerateOTP(6);
            string cBrokerName = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object>() { { "@co", "01" } });

            string cBody = eKYCfunctions.replaceTemplateVar(eKYCfunctions.getMsgTemplate("EKYC_OTP",true), "eKycId", cekycId);
            cBody = eKYCfunctions.replaceTemplateVar(cBody, "BrokerName", cBrokerName);
            cBody = eKYCfunctions.replaceTemplateVar(cBody, "OTP", cOTP);

            // The Name placeholder is filled only for an existing row with a non-blank first name.
            // It gets the upper-cased full name.
            if (dtEKYC_REQUESTS.Rows.Count > 0)
                cBody = eKYCfunctions.replaceTemplateVar(cBody, "Name", String.IsNullOrEmpty(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]).Trim()) ? "" : CommonFunctions.getFullName(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]).Trim(), Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"]).Trim(), Convert.ToString(dtEKYC_REQUESTS.Rows[0]["lastName"]).Trim()).ToUpper());

            string cDLTCID = eKYCfunctions.getSMSTemplateDLTCID("EKYC_OTP");


            INIFile ini = new INIFile("shrdbms_web.ini");
            // The KYC/testingApp ini key set to "Y" marks a test install.
            bool isTestingApp = ini.Read("KYC", "testingApp") == "Y";

            // In debug or test runs no SMS is sent; the code is shown on the page further down
            // instead.
            if (!Debugger.IsAttached && !isTestingApp)
                CommonFunctions.sendInstantSMS(txtMobile.Value, cBody,cDLTCID);

            var dmobileStat = "";
            if (dtEKYC_REQUESTS.Rows.Count > 0)
                dmobileStat = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["mobileStat"]).Trim();

            // A new row starts at step "OTP Send to Mobile" with status 0, which the validate
            // branch later advances.
            if (dtEKYC_REQUESTS.Rows.Count == 0)
            {
                dtEKYC_REQUESTS.ssAppendBlank();
                dtEKYC_REQUESTS.ssReplace("step", "OTP Send to Mobile");
                dtEKYC_REQUESTS.ssReplace("status", 0);
                dtEKYC_REQUESTS.ssReplace("mobile", txtMobile.Value);
                dtEKYC_REQUESTS.ssReplace("date", cServerDateTime);
            }
            // The dependency is written only for a new row or a blank one, so an existing value is
            // kept.
            if (String.IsNullOrEmpty(dmobileStat))
                dtEKYC_REQUESTS.ssReplace("mobileStat", cmbDependancy.SelectedItem.Value);

            dtEKYC_REQUESTS.ssReplace("mobileOTP", cOTP);

            if (Debugger.IsAttached || isTestingApp)
            {
                spanDebugOTP.Style.Add("display", "block");
                spanDebugOTP.InnerHtml = cOTP;
            }
            // This session copy must match the stored mobileOTP for the validate branch to accept
            // the code.
            Session["mo2558544425"] = cOTP;

            // Saves the new row, or the new code on an existing row.
            dtEKYC_REQUESTS.ssUpdate();
        }
    }
}
