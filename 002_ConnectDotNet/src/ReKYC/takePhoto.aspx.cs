/*
 * Runs the photo-capture step of a re-KYC request. On every load it finds the subscriber's request
 * whose status isn't 2 and shows or hides the navigation links based on the listed changes and the
 * step reached. On first load it also fills in identity details, any stored Aadhaar and captured
 * photos, and the address. Client script sets a hidden field that picks the action for the one
 * continue handler: send a capture link, go on, recapture, crop a frame into a square PNG kept in
 * session, or save that PNG and advance the step. Capture has to come before Save, because Save
 * reads and clears the session image.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using garvaNor;
using Connect_DotNet.eKYC;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Connect_DotNet.ReKYC
{
    public partial class takePhoto : commonPageClass
    {
        /// <summary>
        /// bindData also runs on postbacks, before btnContinueClick_Click, so link visibility and
        /// the missing-request redirect are worked out again each time; only the display fields are
        /// guarded to first load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            bindData();
        }
        /// <summary>
        /// Holds the request key for this page instance. bindData sets it and the click handler
        /// sets it again; sendEmail_Link and sendSMS_Link use it for the subject and the requestId
        /// template variable.
        /// </summary>
        private String requestId = "";

        /// <summary>
        /// Doubles each single quote so the value can sit inside the quoted filter literals built
        /// below, e.g. O'Neil becomes O''Neil; null gives an empty string.
        /// </summary>
        private static String escapeSql(String value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        private void bindData()
        {
            // Only the first matching row is read. Response.Redirect(string) ends the response, so
            // an empty result never reaches the Rows[0] reads that follow.
            ssDataTable dtReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + escapeSql(ssApp.oApp.SessionVars.Subcd) + "' AND status<>2", "");
            if (dtReq.Rows.Count < 1)
                Response.Redirect("ConfirmDetails.aspx");

            requestId = Convert.ToString(dtReq.Rows[0]["requestId"]).Trim();
            String step = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
            String changes = Convert.ToString(dtReq.Rows[0]["changes"]).Trim();
            String inactiveDuration = Convert.ToString(dtReq.Rows[0]["inactiveDuration"]).Trim();
            bool incomeChanged = changes == "Income";
            bool reactivationReq = Convert.ToBoolean(dtReq.Rows[0]["reactivationReq"]);
            String fetchDataFrom = Convert.ToString(dtReq.Rows[0]["fetchDataFrom"]).Trim();
            String status = Convert.ToString(dtReq.Rows[0]["status"]);


            // The dtMast master table in session supplies identity, contact and address data
            // further down, so its absence sends the user back, as does an empty changes list or
            // subscriber code.
            if (String.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) || String.IsNullOrEmpty(changes) || Session["dtMast"] == null)
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            else
            {
                // Reactivation, or any change that ReKYCFunctions.isKRAChanges accepts, counts as
                // an edit request, which gates the DigiLocker and manual-processing links.
                bool isEditRequest = reactivationReq || ReKYCFunctions.isKRAChanges(changes);
                if (status == "0" || status == "3") hlinkChooseParameters.Style.Add("display", "block");
                else hlinkChooseParameters.Style.Add("display", "none");
                // changes is a comma-separated list matched by exact item, so "Mobile,Email"
                // matches both, while "Mobile, Email" yields " Email", which does not match
                // "Email".
                if (changes.Split(',').Contains("Mobile") || changes.Split(',').Contains("Email") || reactivationReq) hlinkContact.Style.Add("display", "block");
                else hlinkContact.Style.Add("display", "none");
                if (isEditRequest && fetchDataFrom == "DigiLocker") hlinkDigiLocker.Style.Add("display", "block");
                else hlinkDigiLocker.Style.Add("display", "none");
                if (isEditRequest && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") || changes.Split(',').Contains("DOB"))) hlinkManuallyProcessing.Style.Add("display", "block");
                else hlinkManuallyProcessing.Style.Add("display", "none");
                // The label becomes "Address|DOB" when both are listed and "Address" when only
                // Address is. Every other case falls to "DOB", even when the link itself is
                // hidden.
                if (isEditRequest && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") && changes.Split(',').Contains("DOB"))) spanManuallyProcessing.InnerHtml = "Address|DOB";
                else if (isEditRequest && fetchDataFrom == "Manually" && changes.Split(',').Contains("Address")) spanManuallyProcessing.InnerHtml = "Address";
                else spanManuallyProcessing.InnerHtml = "DOB";
                // Each section link appears only when its change is listed and the request's step
                // number has reached that section's step number, so sections not yet visited stay
                // hidden.
                if (changes.Split(',').Contains("Income") && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("IncomeProfile")) hlinkIncomeProfile.Style.Add("display", "block");
                else hlinkIncomeProfile.Style.Add("display", "none");
                if (changes.Split(',').Contains("Segments") && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("TradingPreference")) hlinkTradingPreference.Style.Add("display", "block");
                else hlinkTradingPreference.Style.Add("display", "none");
                if (changes.Split(',').Contains("Bank") && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("BankDetails")) hlinkBankDetails.Style.Add("display", "block");
                else hlinkBankDetails.Style.Add("display", "none");
                if (changes.Split(',').Contains("Nomination") && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("Nomination")) hlinkNomination.Style.Add("display", "block");
                else hlinkNomination.Style.Add("display", "none");
                if ((changes.Split(',').Contains("DP") || changes.Split(',').Contains("DDPI")) && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("DematAccount")) hlinkDematAccount.Style.Add("display", "block");
                else hlinkDematAccount.Style.Add("display", "none");
                if (changes.Split(',').Contains("Authorized Representative") && ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("AuthorizedRepresentative")) hlinkAuthorizedRepresentative.Style.Add("display", "block");
                else hlinkAuthorizedRepresentative.Style.Add("display", "none");
                if (ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("uploadDocuments")) hlinkUploadDocuments.Style.Add("display", "block");
                else hlinkUploadDocuments.Style.Add("display", "none");

                DataTable dtSession = Session["dtMast"] as DataTable;
                String sPan = Convert.ToString(dtSession.Rows[0]["PAN_NO"]);

                String sAadhaarFull = Convert.ToString(dtSession.Rows[0]["UID"]).Trim();
                // Keeps the last four characters and prefixes eight x's, e.g. "123456789012"
                // becomes "xxxxxxxx9012". A value of four characters or fewer does not match and
                // is shown unchanged.
                String sAadhaar = System.Text.RegularExpressions.Regex.Replace(sAadhaarFull, "^.+(....$)", "xxxxxxxx$1");

                String sDescr = Convert.ToString(dtSession.Rows[0]["DESCR"]).Trim().ToUpper();

                String sDOB = Convert.ToString(dtReq.Rows[0]["DOB"]).Trim();
                String sDOBServer = Convert.ToString(dtSession.Rows[0]["BIRTH_DATE"]).Trim();
                // The date from the request row wins unless CommonFunctions.isDateTimeEmpty
                // rejects it; in that case the master birth date is used.
                sDOB = CommonFunctions.isDateTimeEmpty(sDOB) ? sDOBServer : sDOB;

                String sMobileServer = Convert.ToString(dtSession.Rows[0]["mobileno"]);
                String sEmailServer = Convert.ToString(dtSession.Rows[0]["email"]);

                String sMobile = Convert.ToString(dtReq.Rows[0]["mobile"]).Trim();
                String sEmail = Convert.ToString(dtReq.Rows[0]["email"]).Trim();

                // Mobile and email from the request override the master values only when they are
                // non-empty.
                sMobile = String.IsNullOrEmpty(sMobile) ? sMobileServer : sMobile;
                sEmail = String.IsNullOrEmpty(sEmail) ? sEmailServer : sEmail;
                if (!Page.IsPostBack)
                {
                    spanPAN.InnerHtml = HttpUtility.HtmlEncode(sPan);
                    spanAadhaar.InnerHtml = HttpUtility.HtmlEncode(sAadhaar);
                    hFullName.InnerHtml = HttpUtility.HtmlEncode(sDescr);
                    spanUCC.InnerHtml = HttpUtility.HtmlEncode(ssApp.oApp.SessionVars.UserName);
                    // sDOB must parse with Convert.ToDateTime under the current culture. Its
                    // dd-MM-yyyy output holds only digits and dashes.
                    spanDOB.InnerHtml = Convert.ToDateTime(sDOB).ToString("dd-MM-yyyy");
                    spanMobile.InnerHtml = HttpUtility.HtmlEncode(sMobile);
                    spanEmail.InnerHtml = HttpUtility.HtmlEncode(sEmail);

                    // Placeholders stay unless the documents row below holds stored image content.
                    ImgAadhaar.Src = "../ekyc/images/photo-not-available.png";
                    ImgLivePhotoCaptured.Src = "../ekyc/images/photo-not-available.png";

                    ssDataTable dtCapturePhoto = ssFunctions.getDataTable("REKYC_documents", "requestId='" + escapeSql(requestId) + "'", "");
                    String capturePhotoFileContent = "";
                    if (dtCapturePhoto.Rows.Count > 0)
                    {
                        capturePhotoFileContent = Convert.ToString(dtCapturePhoto.Rows[0]["capturePhotoFileContent"]).Trim();
                        // Image content is stored as text made from raw bytes with the system
                        // default encoding. GetBytes with the same encoding turns it back into
                        // bytes for the base64 data URI, mirroring the GetString call in the Save
                        // branch.
                        if (!String.IsNullOrEmpty(Convert.ToString(dtCapturePhoto.Rows[0]["photoFileContent"]).Trim()))
                            ImgAadhaar.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtCapturePhoto.Rows[0]["photoFileContent"])));
                        if (!String.IsNullOrEmpty(capturePhotoFileContent))
                            ImgLivePhotoCaptured.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtCapturePhoto.Rows[0]["capturePhotoFileContent"])));
                    }
                    // Receives the current step, the raw URL and whether a captured photo already
                    // exists.
                    ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl, !String.IsNullOrEmpty(capturePhotoFileContent));



                    // An address saved for this request takes priority; otherwise the master
                    // address fields are joined with commas.
                    ssDataTable dtAddress = ssFunctions.getDataTable("REKYC_Address", "requestId='" + escapeSql(requestId) + "'", "");
                    if (dtAddress.Rows.Count > 0)
                    {
                        spanAddress.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtAddress.Rows[0]["Add1"]) + ", " + Convert.ToString(dtAddress.Rows[0]["Add2"]) + ", " + Convert.ToString(dtAddress.Rows[0]["Add3"]) + ", " + Convert.ToString(dtAddress.Rows[0]["City"]) + ", " + Convert.ToString(dtAddress.Rows[0]["Pin"]) + ", " + Convert.ToString(dtAddress.Rows[0]["State"]) + ", " + Convert.ToString(dtAddress.Rows[0]["Country"]));
                    }
                    else
                    {
                        spanAddress.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtSession.Rows[0]["ADD1"]) + ", " + Convert.ToString(dtSession.Rows[0]["ADD2"]) + ", " + Convert.ToString(dtSession.Rows[0]["ADD3"]) + ", " + Convert.ToString(dtSession.Rows[0]["CITY"]) + ", " + Convert.ToString(dtSession.Rows[0]["PIN"]) + ", " + Convert.ToString(dtSession.Rows[0]["STATECD"]) + ", " + Convert.ToString(dtSession.Rows[0]["COUNTRY"]));
                    }

                }

                // The SaveOnly button depends on the same FromRedirectLink session flag that
                // showDataSavedSuccessfullyMsg checks and then clears.
                if (Convert.ToString(Session["FromRedirectLink"]) == "Y") btnSaveOnly.Style.Add("display", "inline-block");
                else btnSaveOnly.Style.Add("display", "none");
            }
        }
        /// <summary>
        /// Encodes the bitmap as PNG into a memory stream and returns its bytes; the stream is
        /// disposed when the using block ends.
        /// </summary>
        public Byte[] ImageToByteArray(Bitmap image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// One handler serves every button; the hidden field hdnBtnContinueClicked, filled by
        /// client script, chooses the branch below.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) || Session["dtMast"] == null)
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            else
            {
                DataTable dtSession = Session["dtMast"] as DataTable;
                String sPan = Convert.ToString(dtSession.Rows[0]["PAN_NO"]);

                String sAadhaarFull = Convert.ToString(dtSession.Rows[0]["UID"]).Trim();
                String sAadhaar = System.Text.RegularExpressions.Regex.Replace(sAadhaarFull, "^.+(....$)", "xxxxxxxx$1");

                String sDescr = Convert.ToString(dtSession.Rows[0]["DESCR"]).Trim().ToUpper();

                String sDOBServer = Convert.ToString(dtSession.Rows[0]["BIRTH_DATE"]).Trim();

                // Reads the open request again here, because the Save branch updates this table's
                // step.
                ssDataTable dtReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + escapeSql(ssApp.oApp.SessionVars.Subcd) + "' AND status<>2", "");
                if (dtReq.Rows.Count < 1)
                    Response.Redirect("ConfirmDetails.aspx");

                String sMobileServer = Convert.ToString(dtSession.Rows[0]["mobileno"]);
                String sEmailServer = Convert.ToString(dtSession.Rows[0]["email"]);

                String sMobile = Convert.ToString(dtReq.Rows[0]["mobile"]).Trim();
                String sEmail = Convert.ToString(dtReq.Rows[0]["email"]).Trim();

                sMobile = String.IsNullOrEmpty(sMobile) ? sMobileServer : sMobile;
                sEmail = String.IsNullOrEmpty(sEmail) ? sEmailServer : sEmail;

                requestId = Convert.ToString(dtReq.Rows[0]["requestId"]).Trim();
                String step = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
                String changes = Convert.ToString(dtReq.Rows[0]["changes"]).Trim();
                String inactiveDuration = Convert.ToString(dtReq.Rows[0]["inactiveDuration"]).Trim();
                bool incomeChanged = changes == "Income";
                bool reactivationReq = Convert.ToBoolean(dtReq.Rows[0]["reactivationReq"]);
                String fetchDataFrom = Convert.ToString(dtReq.Rows[0]["fetchDataFrom"]).Trim();



                // The field is cleared first so that a later postback does not resend the link.
                if (hdnBtnContinueClicked.Value == "Send")
                {
                    hdnBtnContinueClicked.Value = "";

                    // The query token carries requestId, the session id, the current time and
                    // "takePhoto", joined with "####".
                    String qsdata = eKYCfunctions.getQSdata(requestId + "####" + ssApp.oApp.SessionVars.cSessionId + "####" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "####takePhoto", true);
                    // The base is the current absolute URL up to and including
                    // "shrdbms/dotnet/ReKYC/", matched case-insensitively; with a debugger
                    // attached, a fixed base is used instead. ConfirmDetails.aspx with the token
                    // is appended.
                    String Link = (Debugger.IsAttached ? "https://test.example:8080/shrdbms/dotnet/ReKYC/" : System.Text.RegularExpressions.Regex.Match(HttpContext.Current.Request.Url.AbsoluteUri, "^.+shrdbms/dotnet/ReKYC/", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value) + "ConfirmDetails.aspx?qsdata=" + qsdata;

                    // The broker name is the descr of company '01' in the colist table of the
                    // admin database. It fills the BrokerName placeholder in both messages.
                    String BrokerName = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'");
                    sendEmail_Link(sEmail, BrokerName, sDescr, Link, reactivationReq);
                    sendSMS_Link(sMobile, BrokerName, sDescr, Link, reactivationReq, qsdata);
                    CommonFunctions.sendLinkInWhatsApp(reactivationReq ? "wap_react_photocapture" : "wap_rekyc_photocapture", sMobile, Link, sDescr, "");
                    // Mobile and email are HTML-encoded for the modal's markup, then escaped so
                    // they can sit inside the JavaScript string literal.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModalLinkSend('Link send successfully', 'Link send successfully to your mobile <b>" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(sMobile)) + "</b> and email <b>" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(sEmail)) + "</b>, Now you can capture your photo from your mobile or other device');", true);
                }
                else if (hdnBtnContinueClicked.Value == "Done")
                {
                    // Navigates to the page for the request's current step, without saving
                    // anything.
                    Response.Redirect(ReKYCFunctions.getRedirectPage(Convert.ToString(dtReq.Rows[0]["step"]).Trim()));
                }
                else if (hdnBtnContinueClicked.Value == "ReCapture")
                {
                    // Hides the captured preview and shows the capture controls again; the session
                    // image is kept until the next Capture or Save.
                    divCapturedPhoto.Style.Add("display", "none");
                    divContinueNext.Style.Add("display", "block");
                }
                else if (hdnBtnContinueClicked.Value == "Capture")
                {
                    // hdnImage is expected to hold a data URI such as data:image/png;base64,...
                    // When it is empty, only the panels are toggled.
                    String data = hdnImage.Value;
                    if (!String.IsNullOrEmpty(data))
                    {
                        String pattern = @"^data:image/(.+);base64,(.+$)";
                        // Group 2 is the base64 payload and group 1 the image subtype. If the
                        // pattern does not match, Replace returns the whole input, and
                        // FromBase64String then fails on it.
                        String base64Data = System.Text.RegularExpressions.Regex.Replace(data, pattern, "$2");
                        String dataPart2 = System.Text.RegularExpressions.Regex.Replace(data, pattern, "$1");
                        MemoryStream mStream = new MemoryStream(Convert.FromBase64String(base64Data));
                        Bitmap sourceBitmap = new Bitmap(mStream);

                        const double cropXRatio = 0.5;
                        const double cropYRatio = 0.5;

                        // Crops a centred square: 90% of the width, or 80% of the height when the
                        // ratio is above 1. For example, 1280x720 at 1.78 gives side 576, x 352, y
                        // 72; 720x1280 at 0.5625 gives side 648, x 36, y 316.
                        int cropWidth = Convert.ToInt32(Convert.ToDouble(hdnActualWidth.Value) * 0.90);
                        if (Convert.ToDouble(hdnActualAspectRatio.Value) > 1)
                        {
                            cropWidth = Convert.ToInt32(Convert.ToDouble(hdnActualHeight.Value) * 0.80);
                        }
                        int cropX = (int)((Convert.ToDouble(hdnActualWidth.Value) - cropWidth) * cropXRatio);
                        int cropY = (int)((Convert.ToDouble(hdnActualHeight.Value) - cropWidth) * cropYRatio);
                        int cropHeight = cropWidth;
                        int cropHeight2 = cropWidth;
                        // The rectangle comes from the hidden width and height values, so they
                        // must match the decoded bitmap for Clone to stay inside its bounds.
                        Rectangle cropRectangle = new Rectangle(cropX, cropY, cropHeight, cropHeight2);
                        Bitmap cropedBitmap = sourceBitmap.Clone(cropRectangle, sourceBitmap.PixelFormat);

                        divCapturedPhoto.Style.Add("display", "block");
                        capturedImage.Src = "data:image/png;base64;base64," + Convert.ToBase64String(ImageToByteArray(cropedBitmap));
                        // The PNG is held in session for the later Save postback; Session.Add
                        // replaces any earlier capture.
                        Session.Add("capturedPhotoBase64String", Convert.ToBase64String(ImageToByteArray(cropedBitmap)));
                        cropedBitmap.Dispose();
                        sourceBitmap.Dispose();
                        mStream.Dispose();

                    }
                    // Shows the preview panel even when no image data arrived.
                    divContinueNext.Style.Add("display", "none");
                    divCapturedPhoto.Style.Add("display", "block");
                }
                else if (hdnBtnContinueClicked.Value == "Save" || hdnBtnContinueClicked.Value == "SaveOnly")
                {
                    // The documents row for this request is created if absent, keyed by requestId.
                    ssDataTable dtDocuments = ssFunctions.getDataTable("REKYC_documents", "requestId='" + escapeSql(requestId) + "'", "");
                    if (dtDocuments.Rows.Count < 1)
                    {
                        dtDocuments.ssAppendBlank();
                        dtDocuments.ssReplace("requestId", requestId);
                    }
                    String sCapturedPhoto = Convert.ToString(Session["capturedPhotoBase64String"]);
                    // The session image is cleared before it is checked, so a second Save without
                    // a fresh Capture hits the error branch.
                    Session["capturedPhotoBase64String"] = null;

                    if (String.IsNullOrEmpty(sCapturedPhoto))
                    {
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', 'Unable to capture photo, please try again!');", true);
                    }
                    else
                    {
                        dtDocuments.ssReplace("capturePhotoFileName", "capturedPhoto_" + requestId + ".png");
                        // The PNG bytes are stored as text through the default encoding, which the
                        // first-load preview reverses.
                        dtDocuments.ssReplace("capturePhotoFileContent", System.Text.Encoding.Default.GetString(Convert.FromBase64String(sCapturedPhoto)));
                        dtDocuments.ssUpdate();

                        // The step moves forward only when the request is still at takePhoto.
                        // Saving from a later step keeps the step and returns to that step's page.
                        if (step == "takePhoto")
                        {
                            String nextStep = ReKYCFunctions.getNextStepFromChanges(changes, "takePhoto");
                            dtReq.ssReplace("step", nextStep);
                            // An empty fetchDataFrom is set to "Manually" as the step advances.
                            if (String.IsNullOrEmpty(Convert.ToString(dtReq.Rows[0]["fetchDataFrom"]).Trim()))
                                dtReq.ssReplace("fetchDataFrom", "Manually");
                            dtReq.ssUpdate();
                            // When the saved message is shown, the redirect is skipped so the user
                            // stays on this page.
                            if (!showDataSavedSuccessfullyMsg())
                                Response.Redirect(ReKYCFunctions.getRedirectPage(nextStep));
                        }
                        else
                        {
                            // Nothing in the request row changed here, so this update writes back
                            // the row as read.
                            dtReq.ssUpdate();
                            if (!showDataSavedSuccessfullyMsg())
                                Response.Redirect(ReKYCFunctions.getRedirectPage(step));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only for a SaveOnly save when the FromRedirectLink flag is "Y". It then
        /// hides the save buttons, clears the flag so the SaveOnly button is hidden on later loads,
        /// and queues a confirmation modal.
        /// </summary>
        private bool showDataSavedSuccessfullyMsg()
        {
            if (Convert.ToString(Session["FromRedirectLink"]) == "Y" && hdnBtnContinueClicked.Value == "SaveOnly")
            {
                divSaveButtons.Style.Add("display", "none");
                Session["FromRedirectLink"] = null;
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Photo Saved successfully', 'The captured photo has been saved successfully. Please go back to your main system and click the *Continue* button to proceed to the next steps.');", true);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// The reactivation flag picks between the two template codes. The template is loaded with
        /// false, where the SMS path passes true.
        /// </summary>
        private void sendEmail_Link(String email, String BrokerName, String Name, String Link, bool reactivationReq)
        {
            String sTemplateCode = reactivationReq ? "REACT_PHOTO_CAPTURE" : "REKYC_PHOTO_CAPTURE";

            String body = eKYCfunctions.getMsgTemplate(sTemplateCode, false);
            body = eKYCfunctions.replaceTemplateVar(body, "requestId", requestId);
            body = eKYCfunctions.replaceTemplateVar(body, "Name", Name);
            body = eKYCfunctions.replaceTemplateVar(body, "BrokerName", BrokerName);
            body = eKYCfunctions.replaceTemplateVar(body, "Link", Link);
            // After the helper fills Link, any literal ##Link## placeholder left in the body is
            // replaced directly as well.
            body = body.Replace("##Link##", Link);

            String subject = "Capture photo required for eKYC [#" + requestId + "]";
            // Sending is skipped while a debugger is attached; the body is still built.
            if (!Debugger.IsAttached)
                CommonFunctions.sendInstantEmail(subject, body, email, "");
        }

        /// <summary>
        /// Uses the same template codes as the email, plus a DLT template id looked up from
        /// REACT_PHOTO or REKYC_PHOTO.
        /// </summary>
        private void sendSMS_Link(String mobile, String BrokerName, String Name, String Link, bool reactivationReq, String qsdata)
        {
            String sTemplateCode = reactivationReq ? "REACT_PHOTO_CAPTURE" : "REKYC_PHOTO_CAPTURE";

            String DLT_TemplateCode = eKYCfunctions.getSMSTemplateDLTCID(reactivationReq ? "REACT_PHOTO" : "REKYC_PHOTO");
            String body = eKYCfunctions.getMsgTemplate(sTemplateCode, true);
            body = eKYCfunctions.replaceTemplateVar(body, "requestId", requestId);
            body = eKYCfunctions.replaceTemplateVar(body, "Name", Name);
            body = eKYCfunctions.replaceTemplateVar(body, "BrokerName", BrokerName);
            body = eKYCfunctions.replaceTemplateVar(body, "Link", Link);
            body = body.Replace("##Link##", Link);
            // The raw query token can also be placed in the SMS body, through the helper and by
            // the literal ##qsdata## replacement.
            body = eKYCfunctions.replaceTemplateVar(body, "qsdata", qsdata);
            body = body.Replace("##qsdata##", qsdata);

            if (!Debugger.IsAttached)
                CommonFunctions.sendInstantSMS(mobile, body, DLT_TemplateCode);
        }
    }
}
