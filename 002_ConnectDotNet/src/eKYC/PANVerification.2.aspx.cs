/*
 * Handles the PAN step of an account-opening request, which is identified by the ekycId kept in
 * session. Page_Load sets the ekycId field on every request, and on first display bindData fills
 * the PAN and birth date boxes from the saved request. The single postback handler branches on a
 * hidden field. The check branch rejects a badly formatted PAN, one already in DLMAST, one held by
 * another request or one on the ban list, then calls panVerificationUsingNSDL or, when NSDL is
 * switched off, saves and redirects at once. After a full NSDL match the PAN is kept in ViewState,
 * and the Next branch continues only for that same PAN.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Connect_DotNet.eKYC;
using garvaNor;

namespace Connect_DotNet.eKYC
{
    public class PANVerification : Page
    {
        protected HtmlForm form1;
        protected UpdatePanel UpdatePanel2;
        protected Button btnPANVerification;
        /// <summary>
        /// The value of this field, not which button was pressed, decides what
        /// btnPANVerification_Click does.
        /// </summary>
        protected HtmlInputHidden hdnBtnPANVerificationClicked;
        protected HtmlInputText txtPAN;
        protected HtmlInputText dtBirthdate;
        protected HtmlButton btnVerification;
        protected HtmlGenericControl divAlertMsg;
        protected HtmlButton btnContinue;

        /// <summary>
        /// Page_Load runs before the click event and fills this field first. An empty value never
        /// reaches the handlers, because Response.Redirect ends the request.
        /// </summary>
        private string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);
            if (string.IsNullOrEmpty(ekycId)) Response.Redirect("OpenAccount.aspx");
            // Binding only on the first GET keeps what the user typed on postbacks. Rebinding
            // there would overwrite the PAN before the click handler reads it.
            if (!Page.IsPostBack)
            {
                bindData();
            }
        }

        private void bindData()
        {
            var dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            // Response.Redirect ends the request here, so the Rows[0] reads below run only when
            // the request row exists.
            if (dtEKYC_REQUESTS.Rows.Count < 1) Response.Redirect("OpenAccount.aspx");
            txtPAN.Value = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["pan"]).Trim().ToUpper();
            // A stored 1900-01-01 matches eKYCconst.defaultEmtyDate and shows an empty box. A
            // stored 1990-05-17 shows "1990-05-17".
            dtBirthdate.Value = Convert.ToDateTime(dtEKYC_REQUESTS.Rows[0]["Birthdate"]).ToString("yyyy-MM-dd") == eKYCconst.defaultEmtyDate ? "" : Convert.ToDateTime(dtEKYC_REQUESTS.Rows[0]["Birthdate"]).ToString("yyyy-MM-dd");
            eKYCfunctions.redirectToLastPage(Response, Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]), Request.RawUrl, this.txtPAN.Value);
        }

        private string getEkycTemplateContent(string templateFileName)
        {
            // Reads the named file from the Templates folder under the KYC base folder and returns
            // its whole text. File.ReadAllText throws if the file is missing.
            string pdfPath = CommonFunctions.getFolder(CommonFunctions.getKYCbaseFolderPath()
                             + "\\eKYC\\" + "Templates");
            return File.ReadAllText(pdfPath + "\\" + templateFileName);
        }

        protected void btnPANVerification_Click(object sender, EventArgs e)
        {
            // The PAN is normalized once so that the format check, both duplicate lookups, the
            // saved pan column and the ViewState comparison all see the same form. For example, "
            // abcde1234f " becomes "ABCDE1234F".
            txtPAN.Value = txtPAN.Value.Trim().ToUpper();
            if (hdnBtnPANVerificationClicked.Value == eKYCconst.panVerification)
            {
                // The row is loaded before any check so that both the NSDL path and the
                // direct-save path work on the same row.
                var dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(this.ekycId);
                // The alert div is shown for every outcome of this branch, and each check below
                // only sets its text.
                divAlertMsg.Style.Add("display", eKYCconst.displayBlock);
                txtPAN.Value = txtPAN.Value.ToUpper();

                if (!CommonFunctions.IsValidPAN(txtPAN.Value))
                {
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "Invalid PAN Card Number.", "danger");
                    // This ScriptManager overload takes the Page, so the script is sent back even
                    // on an UpdatePanel partial postback and closes the loading modal. Every call
                    // reuses the key "Message", so registering it twice in one request still emits
                    // it only once.
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                    return;
                }

                // A non-empty PAN_NO from DLMAST means the PAN already belongs to an existing
                // client.
                var panExist = !string.IsNullOrEmpty(ssCon.Db().getSingleFieldParameterized(ssCon.vars().cDbName + "..DLMAST", "PAN_NO", "PAN_NO=@PANNO", new Dictionary<string, object> { { "@PANNO", txtPAN.Value } }));
                // This local ekycId shadows the field. The query excludes the current request
                // through this.ekycId, and the result is non-empty when another request holds the
                // same PAN.
                var ekycId = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cDbName + "..EKYC_REQUESTS", "ekycId", "ekycId<>@ekycId AND pan=@pan", new Dictionary<string, object> { { "@pan", txtPAN.Value }, { "@ekycId", this.ekycId } }).ToUpper();
                // Rejections come in a fixed order: existing client, then another request, then
                // the ban list. A PAN failing several checks shows only the first message.
                if (panExist)
                {
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", @"This PAN [" + txtPAN.Value + "] has already been registered by another client", "danger");
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                    return;
                }

                if (!string.IsNullOrEmpty(ekycId))
                {
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", @"This PAN [" + txtPAN.Value + "] has already been registered by another EKYC Request [#" + ekycId + "]", "danger");
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                    return;
                }

                (bool isPanBanned, string banStatus, string strBanDate, string banPeriod, string banRemark) = CommonFunctions.isPanBanned(txtPAN.Value);

                // Of the tuple isPanBanned returns, the date, status, period and remark are used
                // only to build the rejection text.
                if (isPanBanned)
                {
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", @"This PAN [" + txtPAN.Value + @"] has been debarred by SEBI from accessing the securities market.<br/>Order Date: [" + strBanDate + @"]<br/>Ban Status: [" + banStatus + "]<br/>" + "Period: [" + banPeriod + "]<br/><br/>" + "SEBI Remarks: " + banRemark, "danger");
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                    return;
                }
                // For example, " No " switches NSDL checking off, while an empty or any other
                // setting leaves it on.
                var isPANVerificationEnabled = ssFunctions.GetKeyData("NSDL_PAN_VERIFICATION", "", 0).Trim().ToLower() != eKYCconst.No.ToLower();
                if (isPANVerificationEnabled)
                {
                    panVerificationUsingNSDL(dtEKYC_REQUESTS);
                }
                else
                {
                    // Without NSDL, the typed birth date and PAN are saved as given, and
                    // panVerified is stored as false, just as in the Next branch without NSDL.
                    dtEKYC_REQUESTS.ssReplace("Birthdate", dtBirthdate.Value);
                    dtEKYC_REQUESTS.ssReplace("pan", txtPAN.Value.ToUpper());
                    dtEKYC_REQUESTS.ssReplace("panVerified", false);
                    // A request already past stepEmailOTPValidated keeps its recorded step and is
                    // routed from that step below.
                    if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == eKYCconst.stepEmailOTPValidated)
                    {
                        dtEKYC_REQUESTS.ssReplace("step", eKYCconst.stepPANVerified);
                        // ssUpdate must come before Response.Redirect, because the redirect ends
                        // the request and would skip anything after it.
                        dtEKYC_REQUESTS.ssUpdate();
                        Response.Redirect(eKYCfunctions.getRedirectPage(eKYCconst.stepPANVerified));
                    }
                    else
                    {
                        dtEKYC_REQUESTS.ssUpdate();
                        if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]) == eKYCconst.processDigiLocker)
                        {
                            Response.Redirect(eKYCconst.pageAadhaarKYC);
                        }
                        else if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]) == eKYCconst.processManually)
                        {
                            Response.Redirect(eKYCconst.pageManuallyProcessing);
                        }
                        else Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
                    }
                }
            }
            else if (hdnBtnPANVerificationClicked.Value == eKYCconst.panVerificationNext)
            {
                var isPANVerificationEnabled = ssFunctions.GetKeyData("NSDL_PAN_VERIFICATION", "", 0).Trim().ToLower() != eKYCconst.No.ToLower();
                // With NSDL on, Next is honoured only when the box still holds exactly the PAN
                // recorded in ViewState after a full match, compared case-sensitively. Verifying
                // ABCDE1234F and then editing the box reloads the page. With NSDL off, this check
                // is skipped.
                if (isPANVerificationEnabled && !string.Equals(Convert.ToString(ViewState["verifiedPan"]), txtPAN.Value, StringComparison.Ordinal)) Response.Redirect(Request.RawUrl);
                // Filtering by both ekycId and PAN means the row is found only if this PAN was
                // already saved to the request; otherwise the page reloads.
                var dtEKYC_REQUESTS = ssFunctions.getDataTable("EKYC_REQUESTS", "ekycId=@ekycId AND pan=@pan", new Dictionary<string, object> { { "@ekycId", this.ekycId }, { "@pan", txtPAN.Value } }, "");
                if (dtEKYC_REQUESTS.Rows.Count < 1) Response.Redirect(Request.RawUrl);
                dtEKYC_REQUESTS.ssReplace("panVerified", isPANVerificationEnabled);
                if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == eKYCconst.stepEmailOTPValidated)
                {
                    dtEKYC_REQUESTS.ssReplace("step", eKYCconst.stepPANVerified);
                    dtEKYC_REQUESTS.ssUpdate();
                    Response.Redirect(eKYCfunctions.getRedirectPage(eKYCconst.stepPANVerified));
                }
                else
                {
                    dtEKYC_REQUESTS.ssUpdate();
                    if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]) == eKYCconst.processDigiLocker)
                    {
                        Response.Redirect(eKYCconst.pageAadhaarKYC);
                    }
                    else if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]) == eKYCconst.processManually)
                    {
                        Response.Redirect(eKYCconst.pageManuallyProcessing);
                    }
                    else Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
                }
            }
            else
            {
                Response.Redirect(eKYCconst.startPage);
            }
        }

        /// <summary>
        /// Checks the PAN, full name and typed birth date with NSDL and writes the outcome into
        /// divAlertMsg. Only a full name-and-date match saves the PAN and birth date, reveals
        /// Continue and records the PAN in ViewState. Every other outcome leaves the request row
        /// unchanged.
        /// </summary>
        private void panVerificationUsingNSDL(ssDataTable dtEKYC_REQUESTS)
        {
            string firstName = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]).Trim().ToUpper();
            string lastName = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["lastName"]).Trim().ToUpper();
            string middleName = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"]).Trim().ToUpper();

            string basePath = CommonFunctions.getWebIniValue("KYC", "BASE_FOLDER");
            // The certificate is written to an eSignRequiredFiles folder under the KYC BASE_FOLDER
            // read from the web ini file, and the client is then given its path.
            string pdfFilePath = CommonFunctions.getFolder(basePath + "\\" + "eSignRequiredFiles");

            PANVerificationNSDLv4 objPANNSDL = new PANVerificationNSDLv4();
            string ESIGN_URL = ssFunctions.GetKeyData("NSDL_PAN_URL", "", 0).Trim();
            objPANNSDL.URL = ESIGN_URL;
            string NSDLcertPFXfileName = "nsdlPANCert.pfx";
            string NSDLcertPFXfile = pdfFilePath + "\\" + NSDLcertPFXfileName;
            bool saved = eKYCfunctions.saveFromExternalFiles(eKYCconst.nsdlPanVerificationPFXfile, NSDLcertPFXfile);

            objPANNSDL.certificatePath = NSDLcertPFXfile;
            objPANNSDL.PFXPassword = ssFunctions.GetKeyData("NSDL_CERT_PWD", "", 0).Trim();
            objPANNSDL.userID = ssFunctions.GetKeyData("NSDL_PAN_USERID", "", 0).Trim();
            // A missing middle name leaves two spaces, which a single Replace pass collapses, so
            // "A", "" and "B" give "A B". Trim drops the spaces left at either end when the first
            // or last name is empty.
            string name = (firstName + " " + middleName + " " + lastName).Replace("  ", " ").Trim();
            // In a .NET custom format, "/" stands for the culture's date separator. Under a
            // culture that uses "-", the Replace turns 17-05-1990 into 17/05/1990.
            DateTime birthDate;
            if (!DateTime.TryParse(dtBirthdate.Value, out birthDate))
            {
                divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "Please enter a valid date of birth.", "danger");
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                return;
            }
            PANVerificationNSDLv4Response response = objPANNSDL.validatePAN(txtPAN.Value, name,
                birthDate.ToString("dd/MM/yyyy").Replace("-", "/"), "");
            // The call is logged against the PAN and ekycId before the outcome is judged, so
            // rejected and failed calls are logged too.
            CommonFunctions.SaveApiCallsLog("NSDLPAN", "OUT", HttpContext.Current.Request.Url.AbsoluteUri, objPANNSDL.URL, "", objPANNSDL.requestData, "", "", response.responseData, "", txtPAN.Value, "EKYC", ekycId);
            // Only an error-free reply with panStatus "E" goes on to the name and date checks. An
            // error-free responseCode "1" shows NSDL's status text, and anything else shows the
            // error details.
            if (!response.isError && response.panStatus == "E")
            {
                if (response.nameMatched && response.dobMatched)
                {
                    btnVerification.Style.Add("display", eKYCconst.displayNone);
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification successful", @"Dear " + name + @" this PAN [" + txtPAN.Value + "] successfully verified by NSDL.", "success");
                }
                else
                {
                    // Name is checked before birth date, so when both fail only a name message
                    // appears. Once the saved step is at or after stepAadhaarKYC in getStepNo
                    // order, the message blames the PAN-versus-Aadhaar mismatch instead of asking
                    // the user to retype.
                    if (!response.nameMatched && eKYCfunctions.getStepNo(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])) >= eKYCfunctions.getStepNo(eKYCconst.stepAadhaarKYC))
                    {
                        divAlertMsg.InnerHtml = getAlertBoxMsg("Name mismatch between PAN and Aadhaar", "Your name [" + name + @"] mismatch between pan card [" + txtPAN.Value.Trim().ToUpper() + "] and aadhar card [" + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["aadhaar"]).Trim() + @"].<br><br>The Aadhaar and the PAN should belong to you. Your name must match in both documents Aadhaar and PAN , if it does not, then you can resolve the name mismatch issue by changing your name on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.", "danger");
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                        return;
                    }
                    else if (!response.nameMatched)
                    {
                        // The hint on how to resolve the mismatch is itself an alert box, nested
                        // inside the danger alert.
                        divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", @"Your name [<b>" + name + "</b>] mismatch with pan card [" + txtPAN.Value.Trim().ToUpper() + "]</br>" + getAlertBoxMsg("To resolve this issue", @"Please <b>reenter</b> correct PAN card and <b>verify</b> again if you entered wrong PAN card details by mistake or change your name as per PAN card from <u><b><a href='YourDetails.aspx'>Previous step</a></b></u>.", "warning"), "danger");
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                        return;
                    }
                    // The Aadhaar-specific date message also needs the saved birth date to differ
                    // from the typed one. When they are equal, the general date message below is
                    // used.
                    if (!response.dobMatched &&
                        eKYCfunctions.getStepNo(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])) >= eKYCfunctions.getStepNo(eKYCconst.stepAadhaarKYC) &&
                        Convert.ToDateTime(dtEKYC_REQUESTS.Rows[0]["Birthdate"]) !=
                        Convert.ToDateTime(dtBirthdate.Value))
                    {
                        divAlertMsg.InnerHtml = getAlertBoxMsg("Date of birth mismatch between PAN and Aadhaar", "Dear " + name + @" your date of birth - <b>" + Convert.ToDateTime(dtBirthdate.Value).ToString("dd-MM-yyyy") + "</b> mismatch with aadhar card [" + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["aadhaar"]).Trim() + @"] - <b>" + Convert.ToDateTime(dtEKYC_REQUESTS.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy") + @"</b>.<br><br>The Aadhaar and the PAN should belong to you. Your date of birth must match in both documents Aadhaar and PAN , if it does not, then you can resolve the date of birth mismatch issue by changing your date of birth on the PAN Card from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.", "danger");
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                        return;
                    }
                    if (!response.dobMatched)
                    {
                        divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "Dear " + name + @" your date of birth -  <b>" + Convert.ToDateTime(dtBirthdate.Value).ToString("dd-MM-yyyy") + "</b> mismatch with pan card [" + txtPAN.Value.Trim().ToUpper() + "]</br>" + getAlertBoxMsg("To resolve this issue", "Please <b>reenter</b> correct PAN card or DOB as per PAN and <b>verify</b> again if you entered <b style='color:red'>wrong</b> PAN card details by mistake.", "warning"), "danger");
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                        return;
                    }
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", @"Your Name [" + name + "] and date of birth [" + Convert.ToDateTime(dtBirthdate.Value).ToString("dd-MM-yyyy") + @"] <b>mismatch</b> with pan card [" + txtPAN.Value.Trim().ToUpper() + "]</br>" + getAlertBoxMsg("To resolve this issue", "Please <b>reenter</b> correct PAN card details and <b>verify</b> again if you entered <b style='color:red'>wrong</b> PAN card details by mistake.", "warning"), "danger");
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                    return;
                }
                // This is reached only after a full match. ViewState keeps the PAN so the Next
                // postback can confirm the box was not changed after verification.
                btnContinue.Style.Add("display", eKYCconst.displayBlock);
                dtEKYC_REQUESTS.ssReplace("Birthdate", dtBirthdate.Value);
                dtEKYC_REQUESTS.ssReplace("pan", txtPAN.Value.ToUpper());
                dtEKYC_REQUESTS.ssUpdate();
                ViewState["verifiedPan"] = txtPAN.Value.ToUpper();

                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
            }
            else if (!response.isError && response.responseCode == "1")
            {
                divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", @"PAN [" + txtPAN.Value + "] " + response.panStatusDescr, "danger");
            }
            else
            {
                divAlertMsg.InnerHtml = getAlertBoxMsg("Error on Pan verification", "Error : " + response.cErrorMsg + @" response: " + response.responseCodeDescr + " panStatus: " + response.panStatusDescr, "danger");
            }
            // This closes the loading modal for every outcome that reaches the end. On the success
            // path it repeats the earlier call with the same key, so the script is emitted once.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
        }

        /// <param name="alertTitle">alertTitle</param>
        /// <param name="alertMsg">alertMsg</param>
        /// <param name="alertClass">default: success</param>
        private string getAlertBoxMsg(string alertTitle, string alertMsg, string alertClass = "success")
        {
            // Builds the same alert markup as eKYCconst.getAlertBoxMsg. Text is inserted as
            // written, which lets callers embed tags, links and nested alerts.
            return @"<div class='alert alert-" + alertClass + @"'>
                            <strong>" + alertTitle + ":</strong> " + alertMsg + @"
                       </div>";
        }
    }
}
