/*
 * Drives the PAN step of an eKYC request whose id is kept in session. On first load it fills the
 * PAN and birth date from the stored request; on postback a hidden field chooses between a
 * verification pass and a confirmation pass. The verification pass rejects PANs that are badly
 * formed, already registered or banned. It then either calls the external PAN service through
 * panVerificationUsingNSDL or, when configuration switches that service off, saves the data
 * unverified and moves on. After a successful service check the PAN and birth date are saved and a
 * continue button appears. The confirmation postback then re-reads the request by that saved PAN,
 * marks it verified and redirects by the stored step and data source.
 */
using System;
using System.Collections.Generic;
using garvaNor;
using static Connect_DotNet.eKYC.eKYCconst;
using static garvaNor.ssFunctions;
using static Connect_DotNet.eKYC.eKYCfunctions;
using static ssCloudFunctions.CommonFunctions;

namespace Connect_DotNet.eKYC
{
    public partial class PANVerification : System.Web.UI.Page
    {
        /// <summary>
        /// Request key for the current visitor. It is reloaded from session at the start of every
        /// request because page fields do not survive between requests.
        /// </summary>
        string ekycId = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);
            // Response.Redirect with only a URL ends the response, so nothing below runs when the
            // session holds no id.
            if (string.IsNullOrEmpty(ekycId)) Response.Redirect(startPage);

            // Binds only on the initial GET; on postback the controls keep the user's edited
            // values, which re-binding would overwrite.
            if (!Page.IsPostBack)
            {
                bindData();
            }
        }

        void bindData()
        {
            ssDataTable dt = getEkycRequestDt(ekycId);
            // An id with no stored request row is handled like a missing session.
            if (dt.Rows.Count < 1) Response.Redirect(startPage);

            txtPAN.Value = Convert.ToString(dt.Rows[0]["pan"]).Trim().ToUpper();
            // The database keeps a placeholder date meaning no birth date. A stored date that
            // formats to the defaultEmtyDate text leaves the date box empty instead of showing
            // that date.
            dtBirthdate.Value = Convert.ToDateTime(dt.Rows[0]["Birthdate"]).ToString("yyyy-MM-dd") == defaultEmtyDate ? "" : Convert.ToDateTime(dt.Rows[0]["Birthdate"]).ToString("yyyy-MM-dd");

            // Runs after the controls are filled, so it receives the normalised PAN along with the
            // Response object, the stored step and this page's raw URL.
            redirectToLastPage(Response, Convert.ToString(dt.Rows[0]["step"]), Request.RawUrl, txtPAN.Value);
        }

        string getEkycTemplateContent(string templateFileName)
        {
            // The template folder sits under the KYC base folder, and the file name is joined with
            // a backslash, so it must be a bare name inside that folder.
            string TEMPLATE_ROOT = getFolder(getKYCbaseFolderPath() + @"\eKYC\Templates");
            return System.IO.File.ReadAllText(TEMPLATE_ROOT + "\\" + templateFileName);
        }

        protected void btnPANVerification_Click(object sender, EventArgs e)
        {
            // The PAN is trimmed and upper-cased before any check or lookup, so stored and
            // searched values agree whatever case the user typed.
            txtPAN.Value = txtPAN.Value.Trim().ToUpper();

            // The hidden field picks the action: panVerification runs the checks, and
            // panVerificationNext confirms a PAN already saved after verification. Any other value
            // falls through to the start page.
            if (hdnBtnPANVerificationClicked.Value == panVerification)
            {
                ssDataTable dtEKYC_REQUESTS = getEkycRequestDt(ekycId);

                // The alert box is made visible up front because each early return below only
                // fills in its text.
                divAlertMsg.Style.Add("display", displayBlock);
                txtPAN.Value = txtPAN.Value.ToUpper();

                // The format is checked before any database work, so a malformed PAN never reaches
                // the lookups.
                if (!IsValidPAN(txtPAN.Value))
                {
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "Invalid PAN Card Number.", "danger");
                    // Each failure path registers this script to close the client-side loading
                    // dialog, because the postback returns without a redirect.
                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                    return;
                }

                // A non-empty PAN_NO from DLMAST means an existing client already holds this PAN.
                bool PAN_ALREADY_REGISTERED_TO_ANOTHER_CLIENT = !string.IsNullOrEmpty(ssCon.Db().getSingleFieldParameterized(ssCon.vars().cDbName + "..DLMAST", "PAN_NO", @"PAN_NO=@PANNO",
                    new Dictionary<string, object>() { { "@PANNO", txtPAN.Value } }));

                // Looks for a different eKYC request with the same PAN. The current ekycId is
                // excluded, so re-verifying a request's own PAN does not count as a duplicate.
                string dupEkycId = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cDbName + "..EKYC_REQUESTS", "ekycId", "ekycId<>@ekycId AND pan=@pan",
                    new Dictionary<string, object>() { { "@pan", txtPAN.Value }, { "@ekycId", ekycId } }).ToUpper();

                // Both lookups run before either is tested; when both match, the existing-client
                // message wins over the duplicate-request one.
                if (PAN_ALREADY_REGISTERED_TO_ANOTHER_CLIENT)
                {
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "This PAN [" + txtPAN.Value + "] has already been registered by another client", "danger");
                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);                    
                    return;
                }
                else if (!string.IsNullOrEmpty(dupEkycId))
                {
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "This PAN [" + txtPAN.Value + "] has already been registered by another EKYC Request [#" + dupEkycId + "]", "danger");
                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);                    
                    return;
                }


                (bool panBanned, string BanStatus, string BanOrderDate, string BanPeriod, string SebiRemarks) = isPanBanned(txtPAN.Value); 
                
                // The ban details returned by isPanBanned are placed into the message as they
                // come.
                if (panBanned)
                {
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "This PAN [" + txtPAN.Value + "] has been debarred by SEBI from accessing the securities market." +
                        "<br/>Order Date: [" + BanOrderDate + "]" + "<br/>Ban Status: [" + BanStatus + "]" + "<br/>Period: [" + BanPeriod + "]" + "<br/><br/>SEBI Remarks: " + SebiRemarks, "danger");
                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                    return;
                }


                // The service check runs unless the NSDL_PAN_VERIFICATION key reads No in any
                // case. For example, ' NO ' trims and lowers to 'no' and turns it off, while an
                // empty or any other value leaves it on.
                bool isNSDLpanVerificationActive = (GetKeyData("NSDL_PAN_VERIFICATION").Trim().ToLower() != No.ToLower());
                if (isNSDLpanVerificationActive)
                {
                    // The service path ends here; saving the verified flag and redirecting wait
                    // for the later confirmation postback.
                    panVerificationUsingNSDL(dtEKYC_REQUESTS);
                    return;
                }

                // Without the service check, the entered birth date and PAN are saved but
                // panVerified stays false.
                dtEKYC_REQUESTS.ssReplace("Birthdate", dtBirthdate.Value);
                dtEKYC_REQUESTS.ssReplace("pan", txtPAN.Value.ToUpper());
                dtEKYC_REQUESTS.ssReplace("panVerified", false);
                
                // Only a request sitting exactly at the email-OTP step is advanced to the
                // PAN-verified step; requests already further along keep their step.
                if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == stepEmailOTPValidated)
                {
                    dtEKYC_REQUESTS.ssReplace("step", stepPANVerified);
                    dtEKYC_REQUESTS.ssUpdate();

                    Response.Redirect(getRedirectPage(stepPANVerified));

                    return;
                }

                // Saved before the data-source checks, so the page redirected to sees the new PAN
                // and birth date.
                dtEKYC_REQUESTS.ssUpdate();

                // DigiLocker requests go to pageOpenAccount, which names the same file as
                // pageAadhaarKYC. Manual ones go to the manual processing page, and all others are
                // routed by their stored step.
                if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]) == processDigiLocker)
                {
                    Response.Redirect(pageOpenAccount);
                    
                    return;
                }
                if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]) == processManually)
                {
                    Response.Redirect(pageManuallyProcessing);

                    return;
                }


                Response.Redirect(getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
                return;
            }
            else if (hdnBtnPANVerificationClicked.Value == panVerificationNext)
            {
                // Matching on both ekycId and the current PAN means confirmation finds a row only
                // for the PAN saved by the successful service check; a PAN edited after
                // verification finds none.
                ssDataTable dtEKYC_REQUESTS = getDataTable("EKYC_REQUESTS", "ekycId=@ekycId AND pan=@pan",
                    new Dictionary<string, object>() { { "@ekycId", ekycId }, { "@pan", txtPAN.Value } }, "");
                // No match reloads this page, and the redirect ends the response before the empty
                // table is touched.
                if (dtEKYC_REQUESTS.Rows.Count < 1) Response.Redirect(Request.RawUrl);
                
                // The one place in this page that sets panVerified to true. The step advance and
                // routing below mirror the unverified path.
                dtEKYC_REQUESTS.ssReplace("panVerified", true);
                
                if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == stepEmailOTPValidated)
                {
                    dtEKYC_REQUESTS.ssReplace("step", stepPANVerified);
                    dtEKYC_REQUESTS.ssUpdate();

                    Response.Redirect(getRedirectPage(stepPANVerified));

                    return;
                }

                dtEKYC_REQUESTS.ssUpdate();

                if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]) == processDigiLocker)
                {
                    Response.Redirect(pageOpenAccount);

                    return;
                }
                if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["fetchDataFrom"]) == processManually)
                {
                    Response.Redirect(pageManuallyProcessing);

                    return;
                }


                Response.Redirect(getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
                return;
            }

            // Reached only when the hidden field holds neither action value.
            Response.Redirect(startPage);
            return;
        }
        
        /// <summary>
        /// Checks the PAN, the name and the entered birth date against the external PAN service,
        /// using the first row of the given request table, and reports the outcome in divAlertMsg.
        /// On a full match it saves the PAN and birth date and shows the continue button without
        /// redirecting. A mismatch or an error leaves the stored row unchanged.
        /// </summary>
        void panVerificationUsingNSDL(ssDataTable dtEKYC_REQUESTS)
        {
            string firstName = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]).Trim().ToUpper();
            string lastName = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["lastName"]).Trim().ToUpper();
            string middleName = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"]).Trim().ToUpper();

            // The certificate location comes from BASE_FOLDER in the web ini, not from the KYC
            // base folder helper that the template reader uses.
            string BASE_FOLDER = getWebIniValue("KYC", "BASE_FOLDER");
            string eSignRequiredFiles_folderPath = getFolder(BASE_FOLDER + @"\eSignRequiredFiles");

            PANVerificationNSDLv4 nsdl = new PANVerificationNSDLv4();

            string url = GetKeyData("NSDL_PAN_URL").Trim();
            nsdl.URL = url;

            string nsdlCertPFXfileName = "nsdlPANCert.pfx";
            string certifcateFile = (eSignRequiredFiles_folderPath + @"\" + nsdlCertPFXfileName);
            // The PFX is copied from external storage, looked up by the nsdlPanVerificationPFXfile
            // key, to a fixed local file name before its path is given to the service client.
            bool copyExternalFile = saveFromExternalFiles(nsdlPanVerificationPFXfile, certifcateFile);

            nsdl.certificatePath = certifcateFile;
            nsdl.PFXPassword = GetKeyData("NSDL_CERT_PWD").Trim();
            nsdl.userID = GetKeyData("NSDL_PAN_USERID").Trim();


            // Collapses the double space left by an empty middle name. For example, first 'A',
            // middle '' and last 'B' give 'A  B', which becomes 'A B'.
            string custName = (firstName + " " + middleName + " " + lastName).Replace("  ", " ").Trim();

            DateTime birthDate;
            // The birth date is parsed before the service is called; a box value that cannot be
            // parsed stops here with a message.
            if (!DateTime.TryParse(dtBirthdate.Value, out birthDate))
            {
                divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "Please enter a valid date of birth.", "danger");
                System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                return;
            }

            // In a .NET custom format, '/' is the culture's date separator, so the Replace turns a
            // '-' separator back into slashes. For example, 5 March 1990 becomes 05/03/1990 in a
            // culture that uses '-'.
            PANVerificationNSDLv4Response res = nsdl.validatePAN(txtPAN.Value, custName, birthDate.ToString("dd/MM/yyyy").Replace("-", "/"));
            // The request and response are logged under the PAN and ekycId before the result is
            // examined, so failed calls are recorded too.
            SaveApiCallsLog("NSDLPAN", "OUT", System.Web.HttpContext.Current.Request.Url.AbsoluteUri, nsdl.URL, "", nsdl.requestData, "", "", res.responseData, "", txtPAN.Value, "EKYC", ekycId);

            // Success needs an error-free call and panStatus 'E'; the name and birth date flags
            // are examined only in that case.
            if (!res.isError && res.panStatus == "E")//OK
            {
                bool nameMatched = res.nameMatched;

                bool dobMatched = res.dobMatched;


                if (nameMatched && dobMatched)
                {
                    btnVerification.Style.Add("display", displayNone);
                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification successful", "Dear " + custName + " this PAN [" + txtPAN.Value + "] successfully verified by NSDL.",
                        "success");
                    
                }
                else
                {
                    // Requests at or past the Aadhaar KYC step, as ordered by getStepNo, get the
                    // PAN-versus-Aadhaar name message. Earlier requests get the re-enter message
                    // below.
                    if (!nameMatched && getStepNo(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])) >= getStepNo(stepAadhaarKYC))
                    {
                        divAlertMsg.InnerHtml = getAlertBoxMsg("Name mismatch between PAN and Aadhaar", "Your name [" + custName + "] mismatch between pan card [" + txtPAN.Value.Trim().ToUpper() + "] and aadhar card [" +
                                            Convert.ToString(dtEKYC_REQUESTS.Rows[0]["aadhaar"]).Trim() + "].<br><br>" +
                                            "The Aadhaar and the PAN should belong to you. Your name must match in both documents Aadhaar and PAN , if it " +
                                            "does not, then you can resolve the name mismatch issue by changing your name on the PAN Card " +
                                            "from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.",
                                        "danger");
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                        return;
                    }

                    if (!nameMatched)
                    {
                        divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "Your name [<b>" + custName + "</b>] mismatch with pan card [" + txtPAN.Value.Trim().ToUpper() + @"]</br>" + getAlertBoxMsg("To resolve this issue", @"Please <b>reenter</b> correct PAN card and <b>verify</b> again if you entered wrong PAN card details by mistake or change your name as per PAN card from <u><b><a href='YourDetails.aspx'>Previous step</a></b></u>.", "warning"),
                                        "danger");
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                        return;
                    }


                    // The Aadhaar-specific birth date message also requires the stored birth date
                    // to differ from the entered one; otherwise the generic birth date message
                    // below is shown.
                    if (!dobMatched && getStepNo(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])) >= getStepNo(stepAadhaarKYC) && Convert.ToDateTime(dtEKYC_REQUESTS.Rows[0]["Birthdate"]) != Convert.ToDateTime(dtBirthdate.Value))
                    {
                        divAlertMsg.InnerHtml = getAlertBoxMsg("Date of birth mismatch between PAN and Aadhaar", "Dear " + custName + " your date of birth - <b>" + Convert.ToDateTime(dtBirthdate.Value).ToString("dd-MM-yyyy") + "</b> mismatch with aadhar card [" +
                                            Convert.ToString(dtEKYC_REQUESTS.Rows[0]["aadhaar"]).Trim() + @"] - <b>" + Convert.ToDateTime(dtEKYC_REQUESTS.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy") + "</b>.<br><br>" +
                                            "The Aadhaar and the PAN should belong to you. Your date of birth must match in both documents Aadhaar and PAN , if it " +
                                            "does not, then you can resolve the date of birth mismatch issue by changing your date of birth on the PAN Card " +
                                            "from <a href='https://www.onlineservices.nsdl.com/paam/endUserRegisterContact.html'>NSDL</a>  or on the Aadhaar Card from <a href='https://www.uidai.gov.in'>UIDAI</a>.", "danger");
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                        return;
                    }
                    if (!dobMatched)
                    {
                        divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "Dear " + custName + " your date of birth -  <b>" + Convert.ToDateTime(dtBirthdate.Value).ToString("dd-MM-yyyy") + "</b> mismatch with pan card [" + txtPAN.Value.Trim().ToUpper() + @"]</br>" +
                                              getAlertBoxMsg("To resolve this issue", "Please <b>reenter</b> correct PAN card or DOB as per PAN and <b>verify</b> again if you entered <b style='color:red'>wrong</b> PAN card " +
                                                            "details by mistake.", "warning"),
                                        "danger");
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                        return;
                    }


                    divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", @"Your Name [" + custName + "] and date of birth [" + Convert.ToDateTime(dtBirthdate.Value).ToString("dd-MM-yyyy") +
                                            "] <b>mismatch</b> with pan card [" + txtPAN.Value.Trim().ToUpper() + @"]</br>" + getAlertBoxMsg("To resolve this issue", "Please <b>reenter</b> correct PAN card details and <b>verify</b> again if you entered <b style='color:red'>wrong</b> PAN card " +
                                                            "details by mistake.", "warning"),
                                        "danger");
                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                    return;
                }
                
                // The PAN saved just below is what the panVerificationNext branch looks up, so
                // confirmation succeeds only for this exact PAN.
                btnContinue.Style.Add("display", displayBlock);

                dtEKYC_REQUESTS.ssReplace("Birthdate", dtBirthdate.Value);
                dtEKYC_REQUESTS.ssReplace("pan", txtPAN.Value.ToUpper());
                // panVerified is left unchanged here; the confirmation postback sets it.
                dtEKYC_REQUESTS.ssUpdate();

                System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
                return;
            }
            else if (!res.isError && res.responseCode == "1")// PAN details entered are Invalid
            {
                // Response code '1' is reported using the service's own status description.
                divAlertMsg.InnerHtml = getAlertBoxMsg("Pan verification not successful", "PAN [" + txtPAN.Value + "] " + res.panStatusDescr, "danger");
            }
            else
            {
                // Any other outcome shows the error text together with both response descriptions.
                divAlertMsg.InnerHtml = getAlertBoxMsg("Error on Pan verification", "Error : " + res.cErrorMsg + " response: " + res.responseCodeDescr + " panStatus: " + res.panStatusDescr, "danger");
            }
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
        }
        /// <summary>
        /// Calls in this page bind to this method rather than the identical one in eKYCconst,
        /// because a class's own members take precedence over using static imports. alertClass
        /// completes the CSS class, so 'danger' gives 'alert alert-danger'. The title and message
        /// go in unencoded, which lets callers nest markup such as a second alert box.
        /// </summary>
        string getAlertBoxMsg(string alertTitle, string alertMsg, string alertClass = "success")
        {
            return @"<div class='alert alert-" + alertClass + @"'>
                            <strong>" + alertTitle + @":</strong> " + alertMsg + @"
                       </div>";
        }
        
    

    }
}
