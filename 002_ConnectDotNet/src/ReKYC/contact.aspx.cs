/*
 * Runs the contact step of a re-KYC request. On first load it reads the caller's open
 * REKYC_REQUESTS row and the master record cached in Session["dtMast"], shows either the existing
 * or the newly requested mobile and email, and reveals links to earlier steps the request has
 * already reached. The request button works in two modes, chosen by the hidden field
 * hdnBtnRequestClicked. "Sent OTP" calls sendOTP, which sends separate mobile and email OTPs and
 * stores each in session as OTP#timestamp#address with a try counter reset to zero. "Validate OTP"
 * checks the entered codes against those records, saves the contact details into the request row
 * and redirects to the next step, so it only succeeds after a send.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using garvaNor;
using static Connect_DotNet.ssApp;

namespace Connect_DotNet.ReKYC
{
    public partial class contact : commonPageClass
    {
        /// <summary>
        /// Builds the page only on the first request; the button postback is handled by
        /// btnRequest_Click.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Loads the caller's requests whose status is not 2, matched on the session Subcd.
                // A null Subcd is treated as empty, and single quotes are doubled so the value
                // stays inside the SQL string literal.
                ssDataTable dtReKYCRequests = ssFunctions.getDataTable("REKYC_REQUESTS",
                    "subcd='" + (ssApp.oApp.SessionVars.Subcd ?? "").Replace("'", "''") + "' AND status<>2", "");

                // Response.Redirect ends the response here, so the Rows[0] reads below run only
                // when at least one row came back.
                if (dtReKYCRequests.Rows.Count < 1)
                    Response.Redirect("ConfirmDetails.aspx");

                string stRequestId = Convert.ToString(dtReKYCRequests.Rows[0]["requestId"]);
                string stStep = Convert.ToString(dtReKYCRequests.Rows[0]["step"]).Trim();
                Boolean mbReactivationReq = Convert.ToBoolean(dtReKYCRequests.Rows[0]["reactivationReq"]);
                string stChanges = Convert.ToString(dtReKYCRequests.Rows[0]["changes"]).Trim();
                string stStatus = Convert.ToString(dtReKYCRequests.Rows[0]["status"]);
                string stMobile = Convert.ToString(dtReKYCRequests.Rows[0]["mobile"]).Trim();
                string stEmail = Convert.ToString(dtReKYCRequests.Rows[0]["email"]).Trim();
                string stMobileStat = Convert.ToString(dtReKYCRequests.Rows[0]["mobileStat"]).Trim();
                string stEmailStat = Convert.ToString(dtReKYCRequests.Rows[0]["emailStat"]).Trim();

                // Continues only when there is a Subcd, a non-empty changes list and a cached
                // master table; dtMast is read without further checks below.
                if (!(!string.IsNullOrEmpty(oApp.SessionVars.Subcd) && !string.IsNullOrEmpty(stChanges) && Session["dtMast"] != null))
                    Response.Redirect("ConfirmDetails.aspx");

                // Passes the saved step, the current URL and whether the request already holds a
                // mobile number to the shared step-redirect routine.
                Connect_DotNet.eKYC.ReKYCFunctions.redirectToLastPage(Response, stStep, Request.RawUrl, !string.IsNullOrEmpty(stMobile));

                System.Data.DataTable dtMast = Session["dtMast"] as System.Data.DataTable;

                // This is a substring test on the raw changes text, unlike the later checks, which
                // match whole comma-separated items.
                if (stChanges.Contains("Mobile"))
                {
                    divMobileNew.Style.Add("display", "block");
                    txtMobileNew.Value = stMobile;

                    divMobile.Style.Add("display", "none");
                    // Fills the dependency dropdown and preselects the saved mobile status after
                    // mapping it through getDependancyActualValue.
                    Connect_DotNet.eKYC.eKYCfunctions.bindDependancyDDL(cmbMobileDependancy, true);
                    cmbMobileDependancy.SelectedValue = Connect_DotNet.eKYC.eKYCfunctions.getDependancyActualValue(stMobileStat);
                }
                else
                {
                    divMobileNew.Style.Add("display", "none");
                    divMobile.Style.Add("display", "block");
                    // When the mobile is not being changed, the master record's number is shown in
                    // the existing-number field instead.
                    txtMobile.Value = Convert.ToString(dtMast.Rows[0]["mobileno"]);
                }

                // Mirrors the mobile block for email: new address and dependency dropdown if
                // "Email" appears in changes, otherwise the master address.
                if (stChanges.Contains("Email"))
                {
                    divEmailNew.Style.Add("display", "block");
                    txtEmailNew.Value = stEmail;

                    divEmail.Style.Add("display", "none");
                    Connect_DotNet.eKYC.eKYCfunctions.bindDependancyDDL(cmbEmailDependancy, true);
                    cmbEmailDependancy.SelectedValue = Connect_DotNet.eKYC.eKYCfunctions.getDependancyActualValue(stEmailStat);
                }
                else
                {
                    divEmailNew.Style.Add("display", "none");
                    divEmail.Style.Add("display", "block");
                    txtEmail.Value = Convert.ToString(dtMast.Rows[0]["email"]);
                }

                // Starts as true for status 0 or 3. Each step link made visible below also sets
                // it, and it finally decides whether the previous-steps section is shown.
                Boolean mbVisibility = (stStatus == "0" || stStatus == "3");

                // A reactivation request counts as KRA changes even when isKRAChanges finds none
                // in the list.
                Boolean mbKRAChanges = mbReactivationReq || eKYC.ReKYCFunctions.isKRAChanges(stChanges);

                string stFetchDataFrom = Convert.ToString(dtReKYCRequests.Rows[0]["fetchDataFrom"]).Trim();
                // The choose-parameters link uses the same status 0 or 3 condition as the initial
                // visibility flag.
                if (stStatus == "0" || stStatus == "3")
                {
                    hlinkChooseParameters.Style.Add("display", "block");
                }
                else
                    hlinkChooseParameters.Style.Add("display", "none");

                // Step links appear only once the saved step's number from getStepNo is at or past
                // that link's own step, so unreached steps stay hidden.
                if (mbKRAChanges && stFetchDataFrom == "DigiLocker"
                        && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("DigiLockerKYC"))
                {
                    hlinkDigiLocker.Style.Add("display", "block");
                    mbVisibility = true;
                }
                else
                    hlinkDigiLocker.Style.Add("display", "none");

                // Split(',') does exact, untrimmed item matching. For example "Mobile,Address"
                // gives ["Mobile","Address"] and shows this link, while "Mobile, Address" yields "
                // Address" and does not.
                if (mbKRAChanges && stFetchDataFrom == "Manually" && (stChanges.Split(',').Contains("Address") || stChanges.Split(',').Contains("DOB"))
                        && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("manuallyProcessing"))
                {
                    hlinkManuallyProcessing.Style.Add("display", "block");
                    mbVisibility = true;
                }
                else
                    hlinkManuallyProcessing.Style.Add("display", "none");

                // Label trace: Address and DOB both present gives "Address|DOB", Address alone
                // gives "Address", and every other case, including no manual processing at all,
                // falls through to "DOB".
                if (mbKRAChanges && stFetchDataFrom == "Manually" && (stChanges.Split(',').Contains("Address") && (stChanges.Split(',').Contains("DOB")))
                        && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("manuallyProcessing"))
                    spanManuallyProcessing.InnerHtml = "Address|DOB";
                else if (mbKRAChanges && stFetchDataFrom == "Manually" && (stChanges.Split(',').Contains("Address"))
                        && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("manuallyProcessing"))
                    spanManuallyProcessing.InnerHtml = "Address";
                else
                    spanManuallyProcessing.InnerHtml = "DOB";

                // The photo link depends only on KRA changes and the step, not on any item in the
                // changes list.
                if (mbKRAChanges && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("takePhoto"))
                {
                    hlinkCapturePhoto.Style.Add("display", "block");
                    mbVisibility = true;
                }
                else
                    hlinkCapturePhoto.Style.Add("display", "none");
                // The following links each pair one item in the changes list with the step page
                // that handles it.
                if (stChanges.Split(',').Contains("Income") && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("IncomeProfile"))
                {
                    hlinkIncomeProfile.Style.Add("display", "block");
                    mbVisibility = true;
                }
                else
                    hlinkIncomeProfile.Style.Add("display", "none");

                if (stChanges.Split(',').Contains("Segments") && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("TradingPreference"))
                {
                    hlinkTradingPreference.Style.Add("display", "block");
                    mbVisibility = true;
                }
                else
                    hlinkTradingPreference.Style.Add("display", "none");

                if (stChanges.Split(',').Contains("Bank") && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("BankDetails"))
                {
                    hlinkBankDetails.Style.Add("display", "block");
                    mbVisibility = true;
                }
                else
                    hlinkBankDetails.Style.Add("display", "none");

                if (stChanges.Split(',').Contains("Nomination") && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("Nomination"))
                {
                    hlinkNomination.Style.Add("display", "block");
                    mbVisibility = true;
                }
                else
                    hlinkNomination.Style.Add("display", "none");

                // Either a DP or a DDPI change leads to the same demat link.
                if ((stChanges.Split(',').Contains("DP") || stChanges.Split(',').Contains("DDPI")) && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("DematAccount"))
                {
                    hlinkDematAccount.Style.Add("display", "block");
                    mbVisibility = true;
                }
                else
                    hlinkDematAccount.Style.Add("display", "none");

                if (stChanges.Split(',').Contains("Authorized Representative") && eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("AuthorizedRepresentative"))
                {
                    hlinkAuthorizedRepresentative.Style.Add("display", "block");
                    mbVisibility = true;
                }
                else
                    hlinkAuthorizedRepresentative.Style.Add("display", "none");

                // The upload-documents link depends only on the step, so every request past that
                // step shows it.
                if (eKYC.ReKYCFunctions.getStepNo(stStep) >= eKYC.ReKYCFunctions.getStepNo("uploadDocuments"))
                {
                    hlinkUploadDocuments.Style.Add("display", "block");
                    mbVisibility = true;
                }
                else
                    hlinkUploadDocuments.Style.Add("display", "none");

                // The whole previous-steps section is hidden when the status is not 0 or 3 and no
                // step link was made visible.
                divPreviousSteps.Style.Add("display", (mbVisibility ? "block" : "none"));

                string stUCDMobileNo = Convert.ToString(dtMast.Rows[0]["mobileno"]).Trim();
                string stUCDEmail = Convert.ToString(dtMast.Rows[0]["email"]).Trim();
                // Uses the request's mobile and email when present, otherwise the master record's.
                stMobile = (string.IsNullOrEmpty(stMobile) ? stUCDMobileNo : stMobile);
                stEmail = (string.IsNullOrEmpty(stEmail) ? stUCDEmail : stEmail);
                string stPAN = Convert.ToString(dtMast.Rows[0]["PAN_NO"]).Trim();
                string stAadhaar = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
                // Keeps the last four characters and replaces the rest with eight x's, e.g.
                // "123412341234" becomes "xxxxxxxx1234"; a value of four or fewer characters does
                // not match and is shown unchanged.
                string stMaskedAadhaar = System.Text.RegularExpressions.Regex.Replace(stAadhaar, "^.+(....$)", "xxxxxxxx$1");

                string stUCDDOB = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]);
                // An empty master birth date shows as "NA"; otherwise it is reformatted as
                // dd-MM-yyyy.
                stUCDDOB = CommonFunctions.isDateTimeEmpty(stUCDDOB) ? "NA" : Convert.ToDateTime(stUCDDOB).ToString("dd-MM-yyyy");
                string stDOB = Convert.ToString(dtReKYCRequests.Rows[0]["DOB"]);

                // Text from session and data is HTML-encoded before going into InnerHtml.
                spanUCC.InnerHtml = HttpUtility.HtmlEncode(ssApp.oApp.SessionVars.UserName);
                // A birth date saved on the request takes precedence over the master one.
                spanDOB.InnerHtml = CommonFunctions.isDateTimeEmpty(stDOB) ? stUCDDOB : Convert.ToDateTime(stDOB).ToString("dd-MM-yyyy");
                hFullName.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtMast.Rows[0]["DESCR"]));
                spanAadhaar.InnerHtml = HttpUtility.HtmlEncode(stMaskedAadhaar);
                spanPan.InnerHtml = HttpUtility.HtmlEncode(stPAN);
                spanMobile.InnerHtml = HttpUtility.HtmlEncode(stMobile);
                spanEmail.InnerHtml = HttpUtility.HtmlEncode(stEmail);
            }
        }

        /// <summary>
        /// Handles both button modes, sending OTPs or validating them, based on the hidden field
        /// value set on the client.
        /// </summary>
        protected void btnRequest_Click(object sender, EventArgs e)
        {
            // Reads the open request row again on each postback instead of reusing values from
            // Page_Load.
            ssDataTable dtReKYC = ssFunctions.getDataTable("REKYC_REQUESTS",
                    "subcd='" + (oApp.SessionVars.Subcd ?? "").Replace("'", "''") + "' AND status<>2", "");

            System.Data.DataTable dtMast = Session["dtMast"] as System.Data.DataTable;
            Boolean mbReactivationReq = Convert.ToBoolean(dtReKYC.Rows[0]["reactivationReq"]);
            string stChanges = Convert.ToString(dtReKYC.Rows[0]["changes"]).Trim();

            // An empty existing-mobile field means the mobile is being changed, so the new-number
            // input is used. For example, if txtMobile is blank and txtMobileNew holds a number,
            // that number is used; otherwise the master number is used. Email follows the same
            // rule.
            string stMobile = (string.IsNullOrEmpty(txtMobile.Value) ? txtMobileNew.Value : Convert.ToString(dtMast.Rows[0]["mobileno"]));
            string stEmail = (string.IsNullOrEmpty(txtEmail.Value) ? txtEmailNew.Value : Convert.ToString(dtMast.Rows[0]["email"]));

            if (hdnBtnRequestClicked.Value == "Sent OTP")
            {
                // The OTP panel is switched on before the address checks, so it stays visible even
                // when an alert is raised.
                divButton.Style.Add("display", "none");
                divOTP.Style.Add("display", "block");

                if (string.IsNullOrEmpty(stMobile))
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "Message", "alertModal('Opps! Problem with the Mobile Number', 'Please enter your mobile number');", true);
                    return;
                }
                else if (string.IsNullOrEmpty(stEmail))
                {
                    ScriptManager.RegisterStartupScript(Page, GetType(), "Message", "alertModal('Opps! Problem with the Email Id', 'Please enter your Email Id');", true);
                    return;
                }

                // Sends to the addresses chosen above; sendOTP stores them so validation can tell
                // if they change later.
                sendOTP(Convert.ToString(dtMast.Rows[0]["DESCR"]), stMobile, stEmail, mbReactivationReq, Convert.ToString(dtReKYC.Rows[0]["requestId"]));

                msgOTPSentSuccessfully.InnerHtml = "OTP has been sent successfully to your Mobile number [" + HttpUtility.HtmlEncode(stMobile) + "] and Email id ["+ HttpUtility.HtmlEncode(stEmail) +
                    "].";

                // Starts the client-side countdown only after a successful send.
                ScriptManager.RegisterStartupScript(Page, GetType(), "Message", "startCountdown();", true);
            }
            else if (hdnBtnRequestClicked.Value == "Validate OTP")
            {
                // A limit of three parts keeps any extra '#' inside the stored address. A record
                // "code#time#address" splits into the code, its send time and the address it was
                // sent to.
                string[] SMSData = CommonFunctions.getSessionToString(Session["mo2558544425"], false).Split(new[] { '#' }, 3);
                string[] EmailData = CommonFunctions.getSessionToString(Session["eo7008512281"], false).Split(new[] { '#' }, 3);
                string stMobileOTP = SMSData[0];
                string stEmailOTP = EmailData[0];
                // Rejects on a wrong code, an empty stored code, a malformed record, or a mobile
                // that differs from the one the OTP went to, so editing the number after sending
                // fails here.
                if (txtMobileOTP.Value != stMobileOTP || string.IsNullOrEmpty(stMobileOTP) || SMSData.Length < 3 || SMSData[2] != stMobile)
                {
                    // Each wrong attempt adds one. From the third, both stored OTP records are
                    // cleared and a new send is needed; sendOTP resets the counter.
                    Session["contactOTPTries"] = Convert.ToInt32(Session["contactOTPTries"]) + 1;
                    if (Convert.ToInt32(Session["contactOTPTries"]) >= 3) { Session["mo2558544425"] = null; Session["eo7008512281"] = null; }
                    ScriptManager.RegisterStartupScript(Page, GetType(), "Message", "alertModal('Oops! Problem with the OTP', 'Invalid Mobile OTP entered');", true);
                    return;
                }
                else if (txtEmailOTP.Value != stEmailOTP || string.IsNullOrEmpty(stEmailOTP) || EmailData.Length < 3 || EmailData[2] != stEmail)
                {
                    Session["contactOTPTries"] = Convert.ToInt32(Session["contactOTPTries"]) + 1;
                    if (Convert.ToInt32(Session["contactOTPTries"]) >= 3) { Session["mo2558544425"] = null; Session["eo7008512281"] = null; }
                    ScriptManager.RegisterStartupScript(Page, GetType(), "Message", "alertModal('Oops! Problem with the OTP', 'Invalid Email OTP entered');", true);
                    return;
                }
                else
                {
                    // These parse the "yyyy-MM-dd HH:mm:ss" timestamps written by sendOTP.
                    DateTime otpSentTimeMob = Convert.ToDateTime(SMSData[1]);
                    DateTime otpSentTimeEmail = Convert.ToDateTime(EmailData[1]);
                    // Each OTP is valid for 10 minutes from its send time; an OTP sent at 10:00:00
                    // passes until 10:10:00 and fails after.
                    if (otpSentTimeMob.AddMinutes(10) < DateTime.Now)
                    {
                        ScriptManager.RegisterStartupScript(Page, GetType(), "Message", "alertModal('Oops! Problem with the OTP', 'The entered Mobile OTP has expired! OTPs are valid only for 10 minutes');", true);
                        return;
                    }
                    else if (otpSentTimeEmail.AddMinutes(10) < DateTime.Now)
                    {
                        ScriptManager.RegisterStartupScript(Page, GetType(), "Message", "alertModal('Oops! Problem with the OTP', 'The entered Email OTP has expired! OTPs are valid only for 10 minutes');", true);
                        return;
                    }
                    // Mobile and email are always written. A dependency status is written only for
                    // a value listed as changed, since only then was its dropdown bound.
                    dtReKYC.ssReplace("mobile", stMobile);
                    if (stChanges.Contains("Mobile"))
                        dtReKYC.ssReplace("mobileStat", cmbMobileDependancy.SelectedItem.Value);
                    dtReKYC.ssReplace("email", stEmail);
                    if (stChanges.Contains("Email"))
                        dtReKYC.ssReplace("emailStat", cmbEmailDependancy.SelectedItem.Value);
                    // Clearing both records stops the same OTPs from being accepted again.
                    Session["mo2558544425"] = null;
                    Session["eo7008512281"] = null;
                    string stNextStep = "";
                    // Completing the contact step moves the request on to DigiLockerKYC. A request
                    // already past it keeps its current step, so the user returns to where they
                    // were.
                    if (Convert.ToString(dtReKYC.Rows[0]["step"]) == "contact")
                    {
                        stNextStep = "DigiLockerKYC";
                    }
                    else
                    {
                        stNextStep = Convert.ToString(dtReKYC.Rows[0]["step"]);
                    }
                    dtReKYC.ssReplace("step", stNextStep);
                    dtReKYC.ssUpdate();
                    // The saved step picks the next page through getRedirectPage.
                    Response.Redirect(eKYC.ReKYCFunctions.getRedirectPage(stNextStep));
                }
            }
        }

        /// <summary>
        /// Generates one OTP for SMS and another for email, fills the message templates, sends or
        /// displays them, and records both in session for btnRequest_Click.
        /// </summary>
        private void sendOTP(string name, string mobile, string email, Boolean reactivationReq, string stRequestId)
        {
            // The name is trimmed and uppercased before it is put into both templates.
            name = name.Trim().ToUpper();
            string curDate = ssFunctions.GetServerDateTime(false);

            string mobileOTP = CommonFunctions.GenerateOTP(6);
            System.Threading.Thread.Sleep(500);
            string emailOTP = CommonFunctions.GenerateOTP(6);

            // Reads the broker name from the admin database's colist entry for co='01' and puts it
            // in both messages.
            string broker = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'").Trim();

            string message = "";
            string dltEntityID = "";
            // A reactivation request uses the REACT_OTP templates, filled with the request id; all
            // others use REKYC_OTP. The chosen template also sets the SMS DLT entity id.
            if (reactivationReq)
            {
                message = eKYC.eKYCfunctions.replaceTemplateVar(eKYC.eKYCfunctions.getMsgTemplate("REACT_OTP", true), "requestId", stRequestId);
                dltEntityID = eKYC.eKYCfunctions.getSMSTemplateDLTCID("REACT_OTP");
            }
            else
            {
                message = eKYC.eKYCfunctions.getMsgTemplate("REKYC_OTP", true);
                dltEntityID = eKYC.eKYCfunctions.getSMSTemplateDLTCID("REKYC_OTP");
            }

            // The SMS carries only the mobile OTP; the email below carries only the email OTP.
            message = eKYC.eKYCfunctions.replaceTemplateVar(message, "BrokerName", broker);
            message = eKYC.eKYCfunctions.replaceTemplateVar(message, "OTP", mobileOTP);
            message = eKYC.eKYCfunctions.replaceTemplateVar(message, "Name", name);
            message = eKYC.eKYCfunctions.replaceTemplateVar(message, "SUBCD", oApp.SessionVars.Subcd);
            message = eKYC.eKYCfunctions.replaceTemplateVar(message, "UCC", oApp.SessionVars.UserName);

            // The testing flag is true only when the KYC/testingApp entry in shrdbms_web.ini is
            // exactly "Y".
            INIFile objini = new INIFile("shrdbms_web.ini");
            Boolean testingFlow = objini.Read("KYC", "testingApp") == "Y";

            // When a debugger is attached or testing is on, no SMS or email is sent; both codes
            // are shown on the page instead.
            if (!(System.Diagnostics.Debugger.IsAttached || testingFlow))
                CommonFunctions.sendInstantSMS(mobile, message, dltEntityID);

            string subject = "";
            string body = "";
            if (reactivationReq)
            {
                body = eKYC.eKYCfunctions.replaceTemplateVar(eKYC.eKYCfunctions.getMsgTemplate("REACT_OTP", false), "requestId", stRequestId);
                subject = "One time password(OTP) for Reactivation your account";
            }
            else
            {
                body = eKYC.eKYCfunctions.getMsgTemplate("REKYC_OTP", false);
                subject = "One time password(OTP) for ReKYC";
            }

            body = eKYC.eKYCfunctions.replaceTemplateVar(body, "BrokerName", broker);
            body = eKYC.eKYCfunctions.replaceTemplateVar(body, "OTP", emailOTP);
            body = eKYC.eKYCfunctions.replaceTemplateVar(body, "SUBCD", oApp.SessionVars.Subcd);
            body = eKYC.eKYCfunctions.replaceTemplateVar(body, "UCC", oApp.SessionVars.UserName);
            body = eKYC.eKYCfunctions.replaceTemplateVar(body, "Name", name);

            if (!(System.Diagnostics.Debugger.IsAttached || testingFlow))
                CommonFunctions.sendInstantEmail(subject, body, email, "");

            if (System.Diagnostics.Debugger.IsAttached || testingFlow)
            {
                spanDebugOTP.Style.Add("display", "block");
                spanDebugOTP.InnerHtml = "Mobile OTP: " + mobileOTP + " Email OTP: " + emailOTP;
            }
            // Both records share one timestamp, written in the format that btnRequest_Click parses
            // for the 10-minute check.
            string ot_Timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Session["mo2558544425"] = mobileOTP + "#" + ot_Timestamp + "#" + mobile;
            Session["eo7008512281"] = emailOTP + "#" + ot_Timestamp + "#" + email;
            // A fresh send resets the failed-attempt counter and empties both OTP inputs.
            Session["contactOTPTries"] = 0;
            txtMobileOTP.Value = "";
            txtEmailOTP.Value = "";
        }
    }
}
