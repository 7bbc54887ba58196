/*
 * Runs the contact-details step of a re-KYC request. On first load it reads the subscriber's open
 * request row and the master record held in Session["dtMast"], shows either the stored or the
 * newly requested mobile and email, and shows links to earlier steps the request has reached. The
 * button handler branches on a hidden field: "Sent OTP" calls sendOTP, which creates separate
 * mobile and email codes and keeps each in session with a timestamp; "Validate OTP" checks the
 * entered codes, counts failures and enforces a ten-minute lifetime. On success the contact data
 * and next step are written back to the request row and the user is sent to that step's page. A
 * code must be sent before it can be validated, because validation reads only what sendOTP left in
 * session.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet.ReKYC
{
    public partial class contact : commonPageClass
    {
        /// <summary>
        /// Fills the page only on the first GET. On postbacks the controls keep their posted
        /// values, which btnRequest_Click then reads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                string subcd = ssApp.oApp.SessionVars.Subcd;
                // Takes the subscriber's requests whose status is not 2, with single quotes in the
                // code doubled for the filter text. Only row 0 is used below as the active
                // request.
                garvaNor.ssDataTable dt = garvaNor.ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + (subcd ?? "").Replace("'", "''") + "' AND status<>2", "");
                // With no such request there is nothing to show, so the user goes back to
                // ConfirmDetails.aspx. Response.Redirect ends the response, so nothing below runs.
                if (dt.Rows.Count < 1)
                {
                    //Redirect
                    Response.Redirect("ConfirmDetails.aspx");
                }
                else
                {
                    string requestId = Convert.ToString(dt.Rows[0]["requestId"]);
                    string step = Convert.ToString(dt.Rows[0]["step"]).Trim();
                    bool reactivationReq = Convert.ToBoolean(dt.Rows[0]["reactivationReq"]);
                    string changes = Convert.ToString(dt.Rows[0]["changes"]).Trim();
                    string status = Convert.ToString(dt.Rows[0]["status"]);
                    string mobile = Convert.ToString(dt.Rows[0]["mobile"]).Trim();
                    string email = Convert.ToString(dt.Rows[0]["email"]).Trim();
                    string mobileStat = Convert.ToString(dt.Rows[0]["mobileStat"]).Trim();
                    string emailStat = Convert.ToString(dt.Rows[0]["emailStat"]).Trim();

                    // Needs a subscriber code, a non-empty change list and the session master
                    // table. If any is missing, the user is redirected the same way as with no
                    // request.
                    if (!string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) && !string.IsNullOrEmpty(changes) && Session["dtMast"] != null)
                    {
                        // Gets the stored step, the current URL and whether a new mobile is
                        // already saved on the request, before any control is filled here.
                        Connect_DotNet.eKYC.ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl, !string.IsNullOrEmpty(mobile));
                        System.Data.DataTable dtMast = Session["dtMast"] as System.Data.DataTable;

                        // A plain substring test, so any change list containing the text "Mobile"
                        // shows the editable new-number block with its dependency list. Otherwise
                        // the master record's number is shown read-only.
                        if (changes.Contains("Mobile"))
                        {
                            divMobileNew.Style.Add("display", "block");

                            txtMobileNew.Value = mobile;
                            divMobile.Style.Add("display", "none");

                            //Bind dependancyDDL
                            eKYC.eKYCfunctions.bindDependancyDDL(cmbMobileDependancy, true);
                            // The stored mobileStat is mapped to a list value before selection, so
                            // the list must be bound on the line above first.
                            cmbMobileDependancy.SelectedValue = eKYC.eKYCfunctions.getDependancyActualValue(mobileStat);
                        }
                        else
                        {
                            divMobileNew.Style.Add("display", "none");
                            divMobile.Style.Add("display", "block");

                            // txtMobile is filled only in this branch. btnRequest_Click relies on
                            // this, since an empty txtMobile there means the new-number field
                            // applies.
                            txtMobile.Value = Convert.ToString(dtMast.Rows[0]["mobileno"]);
                        }

                        if (changes.Contains("Email"))
                        {
                            divEmailNew.Style.Add("display", "block");

                            txtEmailNew.Value = email;
                            divEmail.Style.Add("display", "none");

                            //Bind dependancyDDL
                            eKYC.eKYCfunctions.bindDependancyDDL(cmbEmailDependancy, true);
                            cmbEmailDependancy.SelectedValue = eKYC.eKYCfunctions.getDependancyActualValue(emailStat);
                        }
                        else
                        {
                            divEmailNew.Style.Add("display", "none");
                            divEmail.Style.Add("display", "block");

                            txtEmail.Value = Convert.ToString(dtMast.Rows[0]["email"]);
                        }

                        #region Links
                        // Status "0" or "3" alone makes the previous-steps panel visible. Every
                        // link shown below also sets this flag.
                        bool processingDone = (status == "0" || status == "3");
                        bool krachanges = reactivationReq || eKYC.ReKYCFunctions.isKRAChanges(changes);
                        string fetchDataFrom = Convert.ToString(dt.Rows[0]["fetchDataFrom"]).Trim();
                        if (status == "0" || status == "3") hlinkChooseParameters.Style.Add("display", "block");
                        else hlinkChooseParameters.Style.Add("display", "none");

                        // Each link below appears only when the stored step has reached that
                        // link's step, compared by getStepNo order. For example, a request at
                        // "takePhoto" shows the DigiLocker link only if getStepNo ranks
                        // "takePhoto" at or after "DigiLockerKYC".
                        if (krachanges && fetchDataFrom == "DigiLocker" && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("DigiLockerKYC"))
                        {
                            hlinkDigiLocker.Style.Add("display", "block"); processingDone = true;
                        }
                        else hlinkDigiLocker.Style.Add("display", "none");

                        // The Split(',') tests compare whole tokens exactly, so "Address" matches
                        // only as a separate comma-delimited entry with no surrounding spaces.
                        if (krachanges && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") || changes.Split(',').Contains("DOB")) && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("manuallyProcessing"))
                        {
                            hlinkManuallyProcessing.Style.Add("display", "block"); processingDone = true;
                        }
                        else hlinkManuallyProcessing.Style.Add("display", "none");

                        // The label reads "Address|DOB" when both are listed, "Address" when only
                        // Address is, and "DOB" in every other case, including when the link
                        // itself is hidden.
                        if (krachanges && fetchDataFrom == "Manually" && changes.Split(',').Contains("Address") && changes.Split(',').Contains("DOB") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("manuallyProcessing"))
                            spanManuallyProcessing.InnerHtml = "Address|DOB";
                        else if (krachanges && fetchDataFrom == "Manually" && changes.Split(',').Contains("Address") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("manuallyProcessing"))
                            spanManuallyProcessing.InnerHtml = "Address";
                        else spanManuallyProcessing.InnerHtml = "DOB";

                        // The photo link depends only on KRA-type changes (a reactivation request
                        // or a change list that isKRAChanges accepts) and on the step. It does not
                        // depend on where the data is fetched from.
                        if (krachanges && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("takePhoto"))
                        {
                            hlinkCapturePhoto.Style.Add("display", "block"); processingDone = true;
                        }
                        else hlinkCapturePhoto.Style.Add("display", "none");

                        // Income, Segments, Bank, Nomination, DP/DDPI and Authorized
                        // Representative links follow one rule: the token is present in the change
                        // list and the step has reached the matching page.
                        if (changes.Split(',').Contains("Income") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("IncomeProfile")) { hlinkIncomeProfile.Style.Add("display", "block"); processingDone = true; }
                        else hlinkIncomeProfile.Style.Add("display", "none");

                        if (changes.Split(',').Contains("Segments") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("TradingPreference")) { hlinkTradingPreference.Style.Add("display", "block"); processingDone = true; }
                        else hlinkTradingPreference.Style.Add("display", "none");

                        if (changes.Split(',').Contains("Bank") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("BankDetails")) { hlinkBankDetails.Style.Add("display", "block"); processingDone = true; }
                        else hlinkBankDetails.Style.Add("display", "none");

                        if (changes.Split(',').Contains("Nomination") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("Nomination")) { hlinkNomination.Style.Add("display", "block"); processingDone = true; }
                        else hlinkNomination.Style.Add("display", "none");

                        if ((changes.Split(',').Contains("DP") || changes.Split(',').Contains("DDPI")) && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("DematAccount")) { hlinkDematAccount.Style.Add("display", "block"); processingDone = true; }
                        else hlinkDematAccount.Style.Add("display", "none");

                        if (changes.Split(',').Contains("Authorized Representative") && eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("AuthorizedRepresentative")) { hlinkAuthorizedRepresentative.Style.Add("display", "block"); processingDone = true; }
                        else hlinkAuthorizedRepresentative.Style.Add("display", "none");

                        // The upload-documents link depends on the step alone, whatever the change
                        // list holds.
                        if (eKYC.ReKYCFunctions.getStepNo(step) >= eKYC.ReKYCFunctions.getStepNo("uploadDocuments"))
                        {
                            hlinkUploadDocuments.Style.Add("display", "block"); processingDone = true;
                        }
                        else hlinkUploadDocuments.Style.Add("display", "none");

                        // The panel is hidden only if the status is neither "0" nor "3" and no
                        // link above was shown.
                        divPreviousSteps.Style.Add("display", processingDone ? "block" : "none");

                        #endregion

                        //Default Mobile and Email
                        string dtMastMobile = Convert.ToString(dtMast.Rows[0]["mobileno"]).Trim();
                        string dtMastEmail = Convert.ToString(dtMast.Rows[0]["email"]).Trim();
                        // The summary shows the request's values and falls back to the master
                        // record when the request has none. For example, an empty request mobile
                        // with master "9000000000" displays "9000000000".
                        mobile = string.IsNullOrEmpty(mobile) ? dtMastMobile : mobile;
                        email = string.IsNullOrEmpty(email) ? dtMastEmail : email;

                        //Get Masked Aadhaar
                        string PAN_NO = Convert.ToString(dtMast.Rows[0]["PAN_NO"]).Trim();
                        string UID = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();

                        // Keeps the last four characters and puts eight x's before them. For
                        // example, "123456789012" becomes "xxxxxxxx9012". Input of four characters
                        // or fewer does not match, because .+ needs at least one character, and it
                        // is shown unchanged.
                        string _MaskedAadhaar = System.Text.RegularExpressions.Regex.Replace(UID, @"^.+(....$)", "xxxxxxxx$1");
                        string BIRTH_DATE = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]);
                        BIRTH_DATE = CommonFunctions.isDateTimeEmpty(BIRTH_DATE) ? "NA" : Convert.ToDateTime(BIRTH_DATE).ToString("dd-MM-yyyy");
                        string DOB = Convert.ToString(dt.Rows[0]["DOB"]);
                        spanUCC.InnerHtml = ssApp.oApp.SessionVars.UserName;
                        // The request's DOB takes priority. If it is empty, the master BIRTH_DATE
                        // is shown, already formatted dd-MM-yyyy or set to "NA".
                        spanDOB.InnerHtml = CommonFunctions.isDateTimeEmpty(DOB) ? BIRTH_DATE : Convert.ToDateTime(DOB).ToString("dd-MM-yyyy");
                        hFullName.InnerHtml = Convert.ToString(dtMast.Rows[0]["DESCR"]);
                        spanAadhaar.InnerHtml = _MaskedAadhaar;
                        spanPan.InnerHtml = PAN_NO;
                        spanMobile.InnerHtml = HttpUtility.HtmlEncode(mobile);
                        spanEmail.InnerHtml = HttpUtility.HtmlEncode(email);
                    }
                    else
                    {
                        Response.Redirect("ConfirmDetails.aspx");
                    }
                }
            }
        }
        /// <summary>
        /// Re-reads the request row and session master table on each click and takes row 0 of both.
        /// The hidden field hdnBtnRequestClicked selects the send or validate path.
        /// </summary>
        protected void btnRequest_Click(object sender, EventArgs e)
        {
            string subcd = ssApp.oApp.SessionVars.Subcd;
            garvaNor.ssDataTable dt = garvaNor.ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + (subcd ?? "").Replace("'", "''") + "' AND status<>2", "");
            System.Data.DataTable dtMast = Session["dtMast"] as System.Data.DataTable;
            bool reactivationReq = Convert.ToBoolean(dt.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(dt.Rows[0]["changes"]).Trim();
            // When txtMobile is empty (only the new-number block was filled on load), the posted
            // new mobile is used. Otherwise the master record's number is used, not the posted
            // text. Email follows the same rule.
            string mobile = string.IsNullOrEmpty(txtMobile.Value) ? txtMobileNew.Value : Convert.ToString(dtMast.Rows[0]["mobileno"]);
            string email = string.IsNullOrEmpty(txtEmail.Value) ? txtEmailNew.Value : Convert.ToString(dtMast.Rows[0]["email"]);

            // The OTP panel is switched on before the mobile and email checks, so it is visible
            // even when an alert follows.
            if (hdnBtnRequestClicked.Value == "Sent OTP")
            {
                divButton.Style.Add("display", "none");
                divOTP.Style.Add("display", "block");

                if (string.IsNullOrEmpty(mobile))
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Opps! Problem with the Mobile Number', 'Please enter your mobile number');", true);
                }
                else if (string.IsNullOrEmpty(email))
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Opps! Problem with the Email Id', 'Please enter your Email Id');", true);
                }
                else
                {
                    //Send OTP
                    sendOTP(Convert.ToString(dtMast.Rows[0]["DESCR"]), mobile, email, reactivationReq, Convert.ToString(dt.Rows[0]["requestId"]));
                    msgOTPSentSuccessfully.InnerHtml = "OTP has been sent successfully to your Mobile number [" + HttpUtility.HtmlEncode(mobile) + "] and Email id [" + HttpUtility.HtmlEncode(email) + "].";
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "startCountdown();", true);
                }
            }
            else if (hdnBtnRequestClicked.Value == "Validate OTP")
            {
                // Each session entry has the form "code#yyyy-MM-dd HH:mm:ss" as written by
                // sendOTP. Index 0 is the code and index 1 the send time.
                string[] arrSessionValOTP = CommonFunctions.getSessionToString(Session["mo2558544425"], false).Split('#');
                string[] arrInputValOTP = CommonFunctions.getSessionToString(Session["eo7008512281"], false).Split('#');

                string sessionMobOTP = arrSessionValOTP[0];
                string sessionEmailOTP = arrInputValOTP[0];

                // A mobile or email that differs from the one the codes were sent to is rejected
                // first. This rejection does not add to the failure count.
                if (mobile != Convert.ToString(Session["otpMobileNo"]) || email != Convert.ToString(Session["otpEmailId"]))
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Oops! Problem with the OTP', 'Mobile number or Email Id changed after the OTP was sent. Please request a new OTP');", true);
                }
                else if (txtMobileOTP.Value != sessionMobOTP || string.IsNullOrEmpty(sessionMobOTP))
                {
                    // Every wrong code adds one try. The checks also reject an empty stored code,
                    // so an empty entry cannot match a cleared session value.
                    Session["contactOTPTries"] = Convert.ToInt32(Session["contactOTPTries"]) + 1;
                    // On the third failure (count 0→1→2→3) both stored codes are cleared, so any
                    // further attempt fails until sendOTP issues new codes and resets the count.
                    if (Convert.ToInt32(Session["contactOTPTries"]) >= 3) { Session["mo2558544425"] = null; Session["eo7008512281"] = null; }
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Oops! Problem with the OTP', 'Invalid Mobile OTP entered');", true);
                }
                else if (txtEmailOTP.Value != sessionEmailOTP || string.IsNullOrEmpty(sessionEmailOTP))
                {
                    Session["contactOTPTries"] = Convert.ToInt32(Session["contactOTPTries"]) + 1;
                    if (Convert.ToInt32(Session["contactOTPTries"]) >= 3) { Session["mo2558544425"] = null; Session["eo7008512281"] = null; }
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Oops! Problem with the OTP', 'Invalid Email OTP entered');", true);
                }
                else
                {
                    // Expiry is checked only after both codes match, so a wrong code entered after
                    // expiry is reported as invalid and counts as a try.
                    DateTime sessionValOTPTime = Convert.ToDateTime(arrSessionValOTP[1]);
                    DateTime sessionValEmailOTPTime = Convert.ToDateTime(arrInputValOTP[1]);
                    // A code is accepted up to ten minutes after sending. For example, one sent at
                    // 12:00:00 is still accepted at 12:10:00 and rejected at 12:10:01.
                    if (sessionValOTPTime.AddMinutes(10) < DateTime.Now)
                    {
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Oops! Problem with the OTP', 'The entered Mobile OTP has expired! OTPs are valid only for 10 minutes');", true);
                    }
                    else if (sessionValEmailOTPTime.AddMinutes(10) < DateTime.Now)
                    {
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Oops! Problem with the OTP', 'The entered Email OTP has expired! OTPs are valid only for 10 minutes');", true);
                    }
                    else
                    {
                        #region Approve Request
                        //Mobile Email OTPs are matching

                        //Save data to request
                        dt.ssReplace(nameof(mobile), mobile);
                        // The dependency choices are saved only for fields in the change list.
                        // Mobile and email are saved in every case, into the "mobile" and "email"
                        // columns named by nameof.
                        if (changes.Contains("Mobile")) dt.ssReplace("mobileStat", cmbMobileDependancy.SelectedItem.Value);
                        dt.ssReplace(nameof(email), email);
                        if (changes.Contains("Email")) dt.ssReplace("emailStat", cmbEmailDependancy.SelectedItem.Value);

                        // Clearing both codes stops the same pair from being validated again.
                        Session["mo2558544425"] = null; Session["eo7008512281"] = null;

                        string nextStep = "";
                        // A request still at "contact" moves on to "DigiLockerKYC". A request
                        // already past it keeps its stored step.
                        if (Convert.ToString(dt.Rows[0]["step"]) == "contact")
                        {
                            nextStep = "DigiLockerKYC";
                        }
                        else
                        {
                            nextStep = Convert.ToString(dt.Rows[0]["step"]);
                        }
                        dt.ssReplace("step", nextStep);
                        // The replaced values are written back only here, before the redirect ends
                        // the response.
                        dt.ssUpdate();

                        Response.Redirect(Connect_DotNet.eKYC.ReKYCFunctions.getRedirectPage(nextStep));
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Produces two independent six-digit codes, fills the SMS and mail templates, sends or
        /// shows them, and records the state that the "Validate OTP" branch depends on.
        /// </summary>
        void sendOTP(string name, string mobile, string email, bool reactivationReq, string requestId)
        {
            name = name.Trim().ToUpper();

            string strNow = garvaNor.ssFunctions.GetServerDateTime(false);
            string valOTP = CommonFunctions.GenerateOTP(6);
            System.Threading.Thread.Sleep(500);
            string valEmailOTP = CommonFunctions.GenerateOTP(6);

            // The broker name is read from the admin database's company list for company "01" and
            // is inserted into both templates.
            string BrokerName = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + ("..colist"), "descr", "co='01'").Trim();

            #region SMS Template
            string smsOTP = "";
            string templateID_SMS = "";
            // Reactivation requests use the REACT_OTP templates with the request id filled in
            // first. All other requests use REKYC_OTP. The SMS also needs the matching DLT
            // template id.
            if (reactivationReq)
            {
                smsOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(Connect_DotNet.eKYC.eKYCfunctions.getMsgTemplate("REACT_OTP", true), "requestId", requestId);
                templateID_SMS = Connect_DotNet.eKYC.eKYCfunctions.getSMSTemplateDLTCID("REACT_OTP");
            }
            else
            {
                smsOTP = Connect_DotNet.eKYC.eKYCfunctions.getMsgTemplate("REKYC_OTP", true);
                templateID_SMS = Connect_DotNet.eKYC.eKYCfunctions.getSMSTemplateDLTCID("REKYC_OTP");
            }
            // Placeholders are filled one at a time. The SMS carries the mobile code and the mail
            // carries the email code.
            smsOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(smsOTP, "BrokerName", BrokerName);
            smsOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(smsOTP, "OTP", valOTP);
            smsOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(smsOTP, "Name", name);
            smsOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(smsOTP, "SUBCD", ssApp.oApp.SessionVars.Subcd);
            smsOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(smsOTP, "UCC", ssApp.oApp.SessionVars.UserName);

            INIFile oIni = new INIFile("shrdbms_web.ini");
            // Testing mode is on only when the KYC section's testingApp key reads exactly "Y".
            bool testingApp = oIni.Read("KYC", "testingApp") == "Y" ? true : false;

            //Insta Email /SMS
            if (!(Debugger.IsAttached | testingApp))
                CommonFunctions.sendInstantSMS(mobile, smsOTP, templateID_SMS);

            #endregion

            #region Email template
            string mailOTP = ""; string mailSubject = "";
            if (reactivationReq)
            {
                mailOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(Connect_DotNet.eKYC.eKYCfunctions.getMsgTemplate("REACT_OTP", false), "requestId", requestId);
                mailSubject = "One time password(OTP) for Reactivation your account";
            }
            else
            {
                mailOTP = Connect_DotNet.eKYC.eKYCfunctions.getMsgTemplate("REKYC_OTP", false);
                mailSubject = "One time password(OTP) for ReKYC";
            }
            mailOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(mailOTP, "BrokerName", BrokerName);
            mailOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(mailOTP, "OTP", valEmailOTP);
            mailOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(mailOTP, "SUBCD", ssApp.oApp.SessionVars.Subcd);
            mailOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(mailOTP, "UCC", ssApp.oApp.SessionVars.UserName);
            mailOTP = Connect_DotNet.eKYC.eKYCfunctions.replaceTemplateVar(mailOTP, "Name", name);

            //Insta Email /SMS
            if (!(Debugger.IsAttached | testingApp))
                CommonFunctions.sendInstantEmail(mailSubject, mailOTP, email, "");
            #endregion

            // In testing mode, or with a debugger attached, nothing is sent. Both codes are shown
            // on the page instead.
            if (Debugger.IsAttached | testingApp)
            {
                spanDebugOTP.Style.Add("display", "block");
                spanDebugOTP.InnerHtml = "Mobile OTP: " + valOTP + " Email OTP: " + valEmailOTP;
            }

            string strDT = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Both entries share one timestamp, so the two codes expire together ten minutes
            // later.
            Session["mo2558544425"] = valOTP + "#" + strDT; Session["eo7008512281"] = valEmailOTP + "#" + strDT;
            // A new send starts the failure count from zero.
            Session["contactOTPTries"] = 0;
            // These values are what validation compares against, to detect a contact changed after
            // sending.
            Session["otpMobileNo"] = mobile; Session["otpEmailId"] = email;

            // Clears any previously typed codes, so the user must enter the new pair.
            txtMobileOTP.Value = ""; txtEmailOTP.Value = "";
        }
    }
}
