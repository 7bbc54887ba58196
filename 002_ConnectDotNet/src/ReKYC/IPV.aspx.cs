/*
 * Runs the in-person verification (IPV) step of a re-KYC request for the session's subscriber. On
 * first load it finds the open request and shows or hides a sidebar link for each kind of change
 * in its comma-separated changes field. It then advances the request, redirects, or shows a short
 * code that the client must record on video. A non-empty file posted as "video" is saved by
 * saveIPV to the request's REKYC_IPV row, and the reply is plain text instead of the page.
 * Page_Load creates that row when it issues a code, because saveIPV only updates an existing row.
 * The Continue button either sends the IPV link by email, SMS and WhatsApp or redirects to the
 * page for the current step.
 */
#pragma warning disable 1591
namespace Connect_DotNet.ReKYC
{

    using System;
    using System.Net.Mail; using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using garvaNor;
    using Connect_DotNet.eKYC;
    using System.IO;
    using System.Linq;
    using System.Collections.Specialized;

    public partial class IPV : System.Web.UI.Page
    {
        /// <summary>
        /// Id of the open request. Page_Load, saveIPV and btnContinueClick_Click each fill it
        /// before use. The email and SMS helpers read it for template placeholders and the subject,
        /// so they must run after it is set.
        /// </summary>
        private string requestId = "";

        /// <summary>
        /// Every load re-reads the request row so requestId is current. The first-load branch does
        /// the sidebar, redirect, upload and code work; postbacks go only to the button handler.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Only requests whose status is not 2 count, and the first matching row is taken as
            // the current request. The session subscriber code is quote-escaped before it goes
            // into the filter text.
            garvaNor.ssDataTable loReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + sqlEscape(Connect_DotNet.ssApp.oApp.SessionVars.Subcd) + "' AND status<>2");
            // Empty when no open request exists, which sends the client to ConfirmDetails.aspx
            // below.
            requestId = loReq.Rows.Count < 1 ? "" : Convert.ToString(loReq.Rows[0]["requestId"]);
            if (!Page.IsPostBack)
            {
                string qsdata = !string.IsNullOrEmpty(Request.QueryString["qsdata"]) ? eKYCfunctions.getQSdata(Request.QueryString["qsdata"], false) : "";

                if (string.IsNullOrEmpty(requestId)) Response.Redirect("ConfirmDetails.aspx");
                if (loReq.Rows.Count < 1)
                {
                    Response.Redirect("ConfirmDetails.aspx");
                    return;
                }

                // Step, rejection step, change list and data source from the request row drive
                // both the link visibility below and the redirect decisions.
                string step = Convert.ToString(loReq.Rows[0]["step"]).Trim();
                string RejectStep = Convert.ToString(loReq.Rows[0]["RejectStep"]).Trim();
                bool reactivationReq = Convert.ToBoolean(loReq.Rows[0]["reactivationReq"]);
                string changes = Convert.ToString(loReq.Rows[0]["changes"]).Trim();
                string fetchDataFrom = Convert.ToString(loReq.Rows[0]["fetchDataFrom"]).Trim();
                string status = Convert.ToString(loReq.Rows[0]["status"]);
                // A reactivation always counts as a KRA change. Otherwise
                // ReKYCFunctions.isKRAChanges decides from the change list.
                bool isKRAChanges = reactivationReq || eKYC.ReKYCFunctions.isKRAChanges(changes);

                // The choose-parameters link shows only while the request status is 0 or 3.
                if (status == "0" || status == "3") hlinkChooseParameters.Style.Add("display", "block"); else hlinkChooseParameters.Style.Add("display", "none");
                // Contains on the split array matches whole items exactly. "Mobile,Bank" matches
                // "Mobile", but items are not trimmed, so "Mobile, Bank" yields " Bank", which
                // matches nothing.
                if (changes.Split(',').Contains("Mobile") || changes.Split(',').Contains("Email") || reactivationReq) hlinkContact.Style.Add("display", "block"); else hlinkContact.Style.Add("display", "none");
                if (isKRAChanges && fetchDataFrom == "DigiLocker") hlinkDigiLocker.Style.Add("display", "block"); else hlinkDigiLocker.Style.Add("display", "none");
                if (isKRAChanges && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") || changes.Split(',').Contains("DOB")))
                {
                    hlinkManuallyProcessing.Style.Add("display", "block");
                }
                else hlinkManuallyProcessing.Style.Add("display", "none");

                // Span text for the manual link: "Address,DOB" gives "Address|DOB" and "Address"
                // alone gives "Address". Every other case, including ones where the link is
                // hidden, falls through to "DOB".
                if (isKRAChanges && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") && changes.Split(',').Contains("DOB"))) spanManuallyProcessing.InnerHtml = "Address|DOB";
                else if (isKRAChanges && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address"))) spanManuallyProcessing.InnerHtml = "Address";
                else spanManuallyProcessing.InnerHtml = "DOB";
                
                if (isKRAChanges) hlinkCapturePhoto.Style.Add("display", "block"); else hlinkCapturePhoto.Style.Add("display", "none");
                if (changes.Split(',').Contains("Income")) hlinkIncomeProfile.Style.Add("display", "block"); else hlinkIncomeProfile.Style.Add("display", "none");
                if (changes.Split(',').Contains("Segments")) hlinkTradingPreference.Style.Add("display", "block"); else hlinkTradingPreference.Style.Add("display", "none");
                if (changes.Split(',').Contains("Bank")) hlinkBankDetails.Style.Add("display", "block"); else hlinkBankDetails.Style.Add("display", "none");
                if (changes.Split(',').Contains("Nomination")) hlinkNomination.Style.Add("display", "block"); else hlinkNomination.Style.Add("display", "none");
                if (changes.Split(',').Contains("DP") || changes.Split(',').Contains("DDPI")) hlinkDematAccount.Style.Add("display", "block"); else hlinkDematAccount.Style.Add("display", "none");
                if (changes.Split(',').Contains("Authorized Representative")) hlinkAuthorizedRepresentative.Style.Add("display", "block"); else hlinkAuthorizedRepresentative.Style.Add("display", "none");
                // The upload-documents link appears once the stored step's number has reached the
                // number of the uploadDocuments step.
                if (ReKYCFunctions.getStepNo(step) >= ReKYCFunctions.getStepNo("uploadDocuments")) hlinkUploadDocuments.Style.Add("display", "block"); else hlinkUploadDocuments.Style.Add("display", "none");

                // When the step is IPV and the request is not a reactivation, IPV is skipped. The
                // step is saved as uploadDocuments before the redirect, so the next load does not
                // land here again.
                if (step == "IPV" && !reactivationReq)
                {
                    loReq.ssReplace("step", "uploadDocuments");
                    loReq.ssUpdate();
                    Response.Redirect(eKYC.ReKYCFunctions.getRedirectPage("uploadDocuments"));
                }
                else
                {
                    bool isOnlyUploadVideo = false;

                    // res=1 in the query string marks an arrival through the link sent by the
                    // Continue button.
                    bool isLinkVerification = Request.QueryString["res"]=="1";

                    if (isLinkVerification)
                    {
                        // If the link flow has just finished, a message is shown and the page
                        // stays. Otherwise the client goes to uploadDocuments when there is no
                        // rejection step and the signature name or content is blank, and to eSign
                        // in every other case.
                        bool isShowedDataSavedSuccessfullyMsg = showDataSavedSuccessfullyMsg();
                        if (!isShowedDataSavedSuccessfullyMsg)
                        {
                            string signatureFileContent = "";
                            string signatureFileName = "";

                            ssDataTable loReqDocs = ssFunctions.getDataTable("REKYC_documents", "requestId='" + sqlEscape(requestId) + "'");
                            if (loReqDocs.Rows.Count > 0)
                            {
                                signatureFileContent = Convert.ToString(loReqDocs.Rows[0]["signatureFileContent"]);
                                signatureFileName = Convert.ToString(loReqDocs.Rows[0]["signatureFileName"]).Trim();
                            }

                            if (string.IsNullOrEmpty(RejectStep) && (string.IsNullOrEmpty(signatureFileContent) || string.IsNullOrEmpty(signatureFileName)))
                                Response.Redirect(eKYC.ReKYCFunctions.getRedirectPage("uploadDocuments"));
                            else
                                Response.Redirect(eKYC.ReKYCFunctions.getRedirectPage("eSign"));
                        }
                    }

                    // The recorded video arrives as a multipart POST. Only a non-empty file under
                    // the key "video" counts as an upload.
                    if (Request.HttpMethod == "POST" && Request.Files.Count > 0)
                    {
                        HttpPostedFile httpPostedFile = Request.Files["video"];

                        if (httpPostedFile != null && httpPostedFile.ContentLength > 0)
                        {
                            isOnlyUploadVideo = true;
                            // Returning right after the save keeps the code below from running and
                            // overwriting the row that was just stored.
                            saveIPV(httpPostedFile);
                            return;
                        }
                    }

                    if (!isOnlyUploadVideo)
                    {
                        ssDataTable loReqIPV = ssFunctions.getDataTable("REKYC_IPV", "requestId='" + sqlEscape(requestId) + "'");
                        string ipvFileName = "";
                        string ipvMediaContent = "";
                        bool ipvFileNameRowExists = false;

                        if (loReqIPV.Rows.Count > 0)
                        {
                            ipvFileName = Convert.ToString(loReqIPV.Rows[0]["videoFileName"]).Trim();
                            ipvMediaContent = Convert.ToString(loReqIPV.Rows[0]["videoFileContent"]);
                            // A recording counts as present only when both the file name and the
                            // stored content are non-empty.
                            ipvFileNameRowExists = !string.IsNullOrEmpty(ipvFileName) && !string.IsNullOrEmpty(ipvMediaContent);

                            // With a recording already stored and neither the rejection step nor
                            // the current step equal to IPV, the client is sent to the page for
                            // the current step.
                            if (ipvFileNameRowExists && RejectStep != "IPV" && step != "IPV") Response.Redirect(eKYC.ReKYCFunctions.getRedirectPage(step));
                        }

                        // This hand-off is skipped only for a reactivation at eSign with no video
                        // name. Otherwise it runs when a video name exists or no rejection step is
                        // set, and ReKYCFunctions.redirectToLastPage gets the step, the raw URL
                        // and whether an IPV row exists.
                        if (!(reactivationReq && string.IsNullOrEmpty(ipvFileName) && (step == "eSign")))
                            if (!string.IsNullOrEmpty(ipvFileName) || string.IsNullOrEmpty(RejectStep)) //Here, Reject Step mean which page client did changes.
                                eKYC.ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl, loReqIPV.Rows.Count > 0);

                        string theDate = garvaNor.ssFunctions.GetServerDateTime(false);
                        // The code expires when there is no IPV row, or when the row's date plus
                        // one hour is earlier than server time. Example: issued 10:00, now 11:05,
                        // and 11:00 < 11:05, so it has expired. At 10:45 the stored code is
                        // reused.
                        bool isCodeExpireDate = loReqIPV.Rows.Count > 0 ? Convert.ToDateTime(loReqIPV.Rows[0]["date"]).AddHours(1) < Convert.ToDateTime(theDate) : true;
                        string ipvnumberCode = isCodeExpireDate ? CommonFunctions.GenerateOTP(5) : Convert.ToString(loReqIPV.Rows[0]["ipvCode"]).Trim();

                        spanNumberCode.InnerHtml = ipvnumberCode;
                        // A code that is still valid is only displayed. Nothing is written, so
                        // reloads within the hour keep the same code and timestamp.
                        if (!isCodeExpireDate)
                            return;

                        // For a new code, the row is appended if missing and then stamped with the
                        // date and code. The video name and content are cleared, which discards
                        // any earlier recording made against the old code.
                        if (loReqIPV.Rows.Count < 1)
                        {
                            loReqIPV.ssAppendBlank();
                            loReqIPV.ssReplace("requestId", requestId);
                        }
                        loReqIPV.ssReplace("date", theDate);
                        loReqIPV.ssReplace("ipvCode", ipvnumberCode);
                        loReqIPV.ssReplace("videoFileName", "");
                        loReqIPV.ssReplace("videoFileContent", "");
                        loReqIPV.ssUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Stores an uploaded recording on the existing REKYC_IPV row. It writes a plain-text reply
        /// with responseWriteContent rather than rendering the page.
        /// </summary>
        private void saveIPV(HttpPostedFile videoFile)
        {
            ssDataTable loReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + sqlEscape(Connect_DotNet.ssApp.oApp.SessionVars.Subcd) + "' AND status<>2");
            if (loReq.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            requestId = Convert.ToString(loReq.Rows[0]["requestId"]);
            ssDataTable loReqIPV = ssFunctions.getDataTable("REKYC_IPV", "requestId='" + sqlEscape(requestId) + "'");

            // No IPV row means no code has been issued through Page_Load, so the upload is refused
            // with a plain error text.
            if (loReqIPV.Rows.Count < 1 || loReq.Rows.Count < 1)
            {
                responseWriteContent("Error: Not found");
                return;
            }

            // The first row of the session's dtMast table supplies the client name used in the
            // stored file name.
            System.Data.DataTable dt = Session["dtMast"] as System.Data.DataTable;
            string kycName = Convert.ToString(dt.Rows[0]["DESCR"]).Trim().ToUpper();
            string mobile = Convert.ToString(dt.Rows[0]["mobileno"]);
            string email = Convert.ToString(dt.Rows[0]["email"]);
            string mobileNew = Convert.ToString(loReq.Rows[0]["mobile"]).Trim();
            string emailNew = Convert.ToString(loReq.Rows[0]["email"]).Trim();
            mobileNew = string.IsNullOrEmpty(mobileNew) ? mobile : mobileNew;
            emailNew = string.IsNullOrEmpty(emailNew) ? email : emailNew;
            string DOB = Convert.ToString(loReq.Rows[0]["DOB"]).Trim();
            string DOB2 = Convert.ToString(dt.Rows[0]["BIRTH_DATE"]).Trim();
            DOB = CommonFunctions.isDateTimeEmpty(DOB) ? DOB2 : DOB;

            string theDate = garvaNor.ssFunctions.GetServerDateTime(false);
            // File name is the request id, an underscore, the upper-cased name with spaces
            // removed, and ".webm". Example: request 42 with name "ab cd" gives "42_ABCD.webm".
            string IPVFileName = requestId + "_" + kycName.Replace(" ", "") + ".webm";
            // A copy is written under ~/eKYC/RecordedVideos/ only while a debugger is attached.
            // The database columns below are filled in either case.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                string filePath = Server.MapPath("~/eKYC/RecordedVideos/");
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                videoFile.SaveAs(Path.Combine(filePath, IPVFileName));
            }

            // The value under fileContentEncodingDefault from
            // CommonFunctions.getHttpPostedFileInfo becomes the stored video content, with
            // string.Empty passed as the fallback.
            NameValueCollection httpPostedFileInfo = CommonFunctions.getHttpPostedFileInfo(videoFile);
            loReqIPV.ssReplace("date", theDate);
            loReqIPV.ssReplace("videoFileName", IPVFileName);
            loReqIPV.ssReplace("videoFileContent", CommonFunctions.setEmptyDefaultValue(httpPostedFileInfo["fileContentEncodingDefault"], string.Empty));
            // The form field locationandtime holds latitude, longitude and timestamp joined by
            // "####". For example, "12.9####77.6####T" gives 12.9, 77.6 and T.
            string IPVLocation = (string.IsNullOrEmpty(Request.Form["locationandtime"]) ? "" : Request.Form["locationandtime"]).Trim();

            string hdnLatitude = "";
            string hdnLongitude = "";
            string hdnTimestamp = "";

            if (!string.IsNullOrEmpty(IPVLocation))
            {
                string[] locationParts = IPVLocation.Split(new string[] { "####" }, StringSplitOptions.None);
                hdnLatitude = locationParts[0];
                hdnLongitude = locationParts[1];
                hdnTimestamp = locationParts[2];
            }
            // When the form field is absent, all three columns are written as empty strings.
            loReqIPV.ssReplace("Timestamp", hdnTimestamp);
            loReqIPV.ssReplace("Latitude", hdnLatitude);
            loReqIPV.ssReplace("Longitude", hdnLongitude);

            loReqIPV.ssUpdate();

            string step = Convert.ToString(loReq.Rows[0]["step"]).Trim();

            // The step moves to uploadDocuments only if it still reads IPV, so a request at a
            // later step keeps its place.
            if (step == "IPV")
            {
                loReq.ssReplace("step", "uploadDocuments");
                loReq.ssUpdate();
            }
            responseWriteContent("Success");

        }

        /// <summary>
        /// Shows a one-time message when the session flag FromRedirectLink is "Y". The flag is
        /// cleared so a reload does not show it again, and the continue anchor is hidden. Returns
        /// whether the message was shown.
        /// </summary>
        private bool showDataSavedSuccessfullyMsg()
        {
            if (Convert.ToString(Session["FromRedirectLink"]) == "Y")
            {
                btnContinueNext.Style.Add("display", "none");
                Session["FromRedirectLink"] = null;
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('IPV recorded successfully', 'The IPV has been recorded successfully. Please go back to your main system and click the *Continue* button to proceed to the next steps.');", true);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Continue button handler. The hidden field decides between sending the IPV link and
        /// moving on to the current step's page.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            ssDataTable loReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + sqlEscape(Connect_DotNet.ssApp.oApp.SessionVars.Subcd) + "' AND status<>2");
            if (loReq.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }
            requestId = Convert.ToString(loReq.Rows[0]["requestId"]);

            // The value "Send" chooses link sending. The field is reset so a later click without
            // it set takes the redirect branch.
            if (hdnBtnContinueClicked.Value == "Send")
            {
                hdnBtnContinueClicked.Value = "";
                // Name and the original contact details come from dtMast. Mobile and email from
                // the request row override them when they are not blank.
                System.Data.DataTable dt = Session["dtMast"] as System.Data.DataTable;
                string kycName = Convert.ToString(dt.Rows[0]["DESCR"]).Trim().ToUpper();
                string mobile = Convert.ToString(dt.Rows[0]["mobileno"]);
                string email = Convert.ToString(dt.Rows[0]["email"]);
                string mobileNew = Convert.ToString(loReq.Rows[0]["mobile"]).Trim();
                string emailNew = Convert.ToString(loReq.Rows[0]["email"]).Trim();
                mobileNew = string.IsNullOrEmpty(mobileNew) ? mobile : mobileNew;
                emailNew = string.IsNullOrEmpty(emailNew) ? email : emailNew;
                string DOB = Convert.ToString(loReq.Rows[0]["DOB"]).Trim();
                string DOB2 = Convert.ToString(dt.Rows[0]["BIRTH_DATE"]).Trim();
                DOB = CommonFunctions.isDateTimeEmpty(DOB) ? DOB2 : DOB;

                // The link payload joins the request id, session id, local time and the literal
                // IPV with "####". It is passed to getQSdata with true, while Page_Load reads
                // incoming qsdata with false.
                string qsdata = eKYCfunctions.getQSdata(requestId + "####" + Connect_DotNet.ssApp.oApp.SessionVars.cSessionId + "####" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "####IPV", true);
                // Under a debugger a fixed base address is used. Otherwise the base is the current
                // URL up to and including "shrdbms/dotnet/ReKYC/", matched case-insensitively, and
                // ConfirmDetails.aspx with the qsdata value is appended.
                string IPVLink = (System.Diagnostics.Debugger.IsAttached ? "https://test.dallalio.com:8080/shrdbms/dotnet/ReKYC/" : System.Text.RegularExpressions.Regex.Match(HttpContext.Current.Request.Url.AbsoluteUri, "^.+shrdbms/dotnet/ReKYC/", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value) +
                    "ConfirmDetails.aspx?qsdata=" + qsdata;
                // Broker name is the descr column of the colist row whose co is "01" in the admin
                // database.
                string BrokerName = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='" + "01" + "'");
                string Name = kycName;

                sendEmail_IPVLink(emailNew, BrokerName, Name, IPVLink);
                sendSMS_IPVLink(mobileNew, BrokerName, Name, IPVLink, qsdata);
                // The WhatsApp template text is chosen by whether the request is a reactivation or
                // a modification.
                string apptype = Convert.ToBoolean(loReq.Rows[0]["reactivationReq"]) ? "Account Reactivation" : "Account Modification";
                CommonFunctions.sendLinkInWhatsApp("wap_rekyc_ipv", mobileNew, IPVLink, Name, apptype);

                // Mobile and email are HTML-encoded for the modal body, then
                // JavaScript-string-encoded because they sit inside a single-quoted script
                // argument.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModalLinkSend('Link send successfully', 'IPV link send successfully to your mobile <b>" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(mobileNew)) + "</b> and email <b>" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(emailNew)) + "</b>, Now you can make IPV from your mobile or other device');", true);
            }
            else
                Response.Redirect(eKYC.ReKYCFunctions.getRedirectPage(Convert.ToString(loReq.Rows[0]["step"]).Trim()));
        }

        /// <summary>
        /// Fills the non-SMS REKYC_IPV_LINK template and sends it at once. Both the requestId and
        /// eKycId placeholders get the request id, and the link is substituted through
        /// replaceTemplateVar and also as literal ##Link## text.
        /// </summary>
        private void sendEmail_IPVLink(string email, string BrokerName, string Name, string IPVLink)
        {
            string messageContent = eKYC.eKYCfunctions.getMsgTemplate("REKYC_IPV_LINK", false);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "requestId", requestId);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "eKycId", requestId);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "Name", Name);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "BrokerName", BrokerName);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "Link", IPVLink);
            messageContent = messageContent.Replace("##Link##", IPVLink);

            string subject = "In-Person Verification (IPV) required for ReKYC [#" + requestId + "]";
            CommonFunctions.sendInstantEmail(subject, messageContent, email, "");
        }
       
        /// <summary>
        /// Fills the SMS variant of REKYC_IPV_LINK, including the qsdata placeholders, and sends it
        /// with the DLT template id for REKYC_IPV. Nothing is sent while a debugger is attached.
        /// </summary>
        private void sendSMS_IPVLink(string mobile, string BrokerName, string Name, string IPVLink, string qsdata)
        {
            string DLTTemplate = eKYC.eKYCfunctions.getSMSTemplateDLTCID("REKYC_IPV");
            string messageContent = eKYC.eKYCfunctions.getMsgTemplate("REKYC_IPV_LINK", true);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "requestId", requestId);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "eKycId", requestId);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "Name", Name);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "BrokerName", BrokerName);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "Link", IPVLink);
            messageContent = messageContent.Replace("##Link##", IPVLink);
            messageContent = eKYC.eKYCfunctions.replaceTemplateVar(messageContent, "qsdata", qsdata);
            messageContent = messageContent.Replace("##qsdata##", qsdata);

            if (!System.Diagnostics.Debugger.IsAttached)
                CommonFunctions.sendInstantSMS(mobile, messageContent, DLTTemplate);
        }

        /// <summary>
        /// Clears any buffered page output so the reply holds only the given text. Response.End
        /// then stops further page processing.
        /// </summary>
        private void responseWriteContent(string resultContent)
        {
            Response.Clear();
            Response.Write(resultContent);
            Response.End();
        }

        /// <summary>
        /// Doubles each single quote for use inside quoted SQL literals, so O'Neil becomes O''Neil.
        /// A null value becomes an empty string through Convert.ToString.
        /// </summary>
        private static string sqlEscape(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Server controls declared in the markup. Page_Load toggles the hlink anchors through
        /// inline display styles and fills spanNumberCode and spanManuallyProcessing.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.UpdatePanel UpdatePanel2;
        protected System.Web.UI.WebControls.Button btnContinueClick;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanNumberCode;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnLatitude;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnLongitude;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnTimestamp;
        protected System.Web.UI.HtmlControls.HtmlAnchor btnContinueNext;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkChooseParameters;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkContact;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkDigiLocker;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkManuallyProcessing;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanManuallyProcessing;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkCapturePhoto;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkIncomeProfile;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkTradingPreference;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkBankDetails;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkNomination;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkDematAccount;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkAuthorizedRepresentative;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkUploadDocuments;

    }

}
