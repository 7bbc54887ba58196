/*
 * Runs the in-person verification (IPV) step of an eKYC application. On first load it reads the
 * request row for the session's ekycId and redirects away when there is no id, no row, or a "back"
 * flag. Otherwise it shows a short code that stays valid for one hour, stored in the EKYC_IPV row.
 * The same page also accepts the recorded video as a multipart POST, saving it to that row with
 * its location and time. A Continue button either sends the IPV link to the applicant's email, SMS
 * and messaging channel, or moves on to the page for the current step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using garvaNor;

namespace Connect_DotNet.eKYC
{
    public partial class IPV : System.Web.UI.Page
    {
        /// <summary>
        /// Set from session on every Page_Load; the button handler and saveIPV read it, relying on
        /// Load running before control events.
        /// </summary>
        string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Convert.ToString of a missing session value gives "", which the check below treats
            // as no application.
            ekycId = Convert.ToString(Session["ekycId"]);
            if (!Page.IsPostBack)
            {
                if (string.IsNullOrEmpty(ekycId))
                    Response.Redirect("OpenAccount.aspx");
                
                // Response.Redirect(url) ends the response, so none of the code after a redirect
                // in this method runs.
                var requestDt = eKYCfunctions.getEkycRequestDt(ekycId);
                if (requestDt.Rows.Count < 1)
                    Response.Redirect("OpenAccount.aspx");


                string step = Convert.ToString(requestDt.Rows[0]["step"]).Trim();
                string rejectStep = Convert.ToString(requestDt.Rows[0]["RejectStep"]).Trim();
                bool isVideoUploadedReq = false;

                // back from selfie
                bool isBackReq = (Request.QueryString["res"] == "1");
                // A return from the selfie page with res=1 goes to the IPV page when nothing was
                // rejected, or to document upload in reject mode.
                if (isBackReq)
                {
                    if (string.IsNullOrEmpty(rejectStep))
                        Response.Redirect(eKYCfunctions.getRedirectPage("IPV"));
                    else
                        Response.Redirect(eKYCfunctions.getRedirectPage("Upload documents"));
                }
                // The video upload is handled inside the non-postback branch, so it only arrives
                // here when the request is not recognised as a WebForms postback; the early return
                // skips code generation.
                if (Request.HttpMethod == "POST" && Request.Files.Count > 0)
                {
                    var videoFile = Request.Files["video"];
                    if (videoFile != null && videoFile.ContentLength > 0)
                    {
                        isVideoUploadedReq = true;
                        saveIPV(videoFile);
                        return;
                    }
                }

                if (!isVideoUploadedReq)
                {

                    var dt = ssFunctions.getDataTable("EKYC_IPV", "ekycId=@ekycId", new Dictionary<string, object>()
                    {
                    {"@ekycId",ekycId}
                    }, "");

                    string otpValidated = "";
                    if (dt.Rows.Count > 0)
                    {
                        // Despite its name, otpValidated holds the stored videoFileName, so a
                        // non-empty value means a video was already recorded.
                        otpValidated = Convert.ToString(dt.Rows[0]["videoFileName"]).Trim();
                        // A recorded video sends the user on to their current step's page, unless
                        // IPV itself was rejected or the step is still "Authorized
                        // Representative".
                        if (!string.IsNullOrEmpty(otpValidated))
                            if (rejectStep != "IPV") // reject mode
                                if (step != "Authorized Representative")
                                    Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(requestDt.Rows[0]["step"]).Trim()));
                    }
                    // Without a reject step, or once a video exists, redirectToLastPage decides
                    // from step, URL and row count whether to leave this page.
                    if (!string.IsNullOrEmpty(otpValidated) || string.IsNullOrEmpty(rejectStep))
                        eKYCfunctions.redirectToLastPage(Response, step, Request.RawUrl, dt.Rows.Count);
                    
                    // generate new OTP if more than 1hour has passed or fresh request
                    string serverDate = ssFunctions.GetServerDateTime();
                    // The code is regenerated when there is no row or the stored time plus one
                    // hour is earlier than server time. For example, a row stamped 10:00 gets a
                    // new code at 11:05 but keeps the stored ipvCode at 10:50.
                    bool isGenerateOTP = (dt.Rows.Count > 0 ? Convert.ToDateTime(dt.Rows[0]["date"]).AddHours(1) < Convert.ToDateTime(serverDate) : true);
                    string otpCode = (isGenerateOTP ? CommonFunctions.GenerateOTP(5) : Convert.ToString(dt.Rows[0]["ipvCode"]).Trim());


                    spanNumberCode.InnerHtml = otpCode;
                    // A reused code is only shown; nothing is written back.
                    if (!isGenerateOTP)
                        return;

                    // A first visit adds a blank row keyed by ekycId before the fields are filled.
                    if (dt.Rows.Count < 1)
                    {
                        dt.ssAppendBlank();
                        dt.ssReplace("ekycId", ekycId);
                    }
                    dt.ssReplace("date", serverDate);
                    dt.ssReplace("ipvCode", otpCode);
                    // Issuing a new code also clears any stored video, so the code and the
                    // recording always belong together.
                    dt.ssReplace("videoFileName", "");
                    dt.ssReplace("videoFileContent", "");
                    dt.ssUpdate();

                }
            }
        }
        /// <summary>
        /// Stores an uploaded video against the existing EKYC_IPV row and replies with plain text
        /// instead of the page. It needs both the IPV row and the request row; either missing
        /// yields "Error: Not found".
        /// </summary>
        private void saveIPV(HttpPostedFile videoFile)
        {
            var requestDt = eKYCfunctions.getEkycRequestDt(ekycId);
            var dt = ssFunctions.getDataTable("EKYC_IPV", "ekycId=@ekycId", new Dictionary<string, object>()
            {
                    {"@ekycId",ekycId}
            }, "");
            if (dt.Rows.Count < 1 || requestDt.Rows.Count < 1)
            {
                responseWriteContent("Error: Not found");
                return;
            }
            string serverdate = ssFunctions.GetServerDateTime();

            // Generate File Name
            string videoFileName = ekycId + "_" + Convert.ToString(requestDt.Rows[0]["firstName"]).Trim() + Convert.ToString(requestDt.Rows[0]["lastName"]).Trim() + ".webm";

            // saving file in server
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // A disk copy is written only under an attached debugger; otherwise the video
                // reaches storage only as encoded content in the row.
                var videoPath = Server.MapPath("~/eKYC/RecordedVideos/");
                // Check if the directory exists, if not, create it
                if (!Directory.Exists(videoPath))
                {
                    Directory.CreateDirectory(videoPath);
                }
                videoFile.SaveAs(Path.Combine(videoPath, videoFileName));
            }

            NameValueCollection fileInfo = CommonFunctions.getHttpPostedFileInfo(videoFile);

            dt.ssReplace("date", serverdate);
            dt.ssReplace("videoFileName", videoFileName);
            dt.ssReplace("videoFileContent", CommonFunctions.setEmptyDefaultValue(fileInfo["fileContentEncodingDefault"], string.Empty));
            // The form field is expected as latitude####longitude####timestamp, split in that
            // order below; a missing field leaves all three empty.
            string ipvVerificationData = (string.IsNullOrEmpty(Request.Form["locationandtime"])? "" : Request.Form["locationandtime"]).Trim();
            string lat = "", lon = "", timestamp = "";
            if (!string.IsNullOrEmpty(ipvVerificationData))
            {
                var ipvData = ipvVerificationData.Split(new[] { "####" }, StringSplitOptions.None);
                lat = ipvData[0];
                lon = ipvData[1];
                timestamp = ipvData[2];
            }
            dt.ssReplace("Timestamp", timestamp);
            dt.ssReplace("Latitude", lat);
            dt.ssReplace("Longitude", lon);

            dt.ssUpdate();
            // The step moves to "IPV" only from "Authorized Representative"; any other step is
            // left as it is.
            if (Convert.ToString(requestDt.Rows[0]["step"]) == "Authorized Representative")
            {
                requestDt.ssReplace("step", "IPV");
                requestDt.ssUpdate();
            }
            responseWriteContent("Success");
        }

        /// <summary>
        /// Sends the IPV link when the hidden field says "Send", otherwise redirects to the page
        /// for the stored step.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            var dt = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dt.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            if (hdnBtnContinueClicked.Value == "Send")
            {
                // Cleared at once so a later postback does not send the link again.
                hdnBtnContinueClicked.Value = "";
                // qsdata wraps ekycId, the current time and this page name, joined by "####", for
                // the link's query string.
                string qsdata = eKYCfunctions.getQSdata(ekycId + "####" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+ "####IPV.aspx");

                // Under a debugger a fixed test address is used as the base instead of the live
                // request URL.
                string url = (System.Diagnostics.Debugger.IsAttached == true ? "https://test.example:8080/shrdbms/dotnet/eKYC/IPV.aspx" : HttpContext.Current.Request.Url.AbsoluteUri);
                // Everything from "IPV.aspx" onward is replaced, so ".../eKYC/IPV.aspx?x=1"
                // becomes ".../eKYC/OpenAccount.aspx?qsdata=...".
                url = Regex.Replace(url, @"IPV.aspx.*$", @"OpenAccount.aspx", RegexOptions.IgnoreCase) + "?qsdata=" + qsdata;

                // The broker name is the descr column of company "01" in the admin database's
                // colist table.
                string BrokerName = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr",
                    "co=@co",
                    new Dictionary<string, object>() { { "@co", "01" } });
                // Parts are joined with single spaces, so an empty middle name leaves a double
                // space.
                string Name = Convert.ToString(dt.Rows[0]["firstName"]).Trim() + " " + Convert.ToString(dt.Rows[0]["middleName"]).Trim() + " " + Convert.ToString(dt.Rows[0]["lastName"]).Trim();
                sendEmail_IPVLink(Convert.ToString(dt.Rows[0]["email"]).Trim(), BrokerName, Name, url);
                sendSMS_IPVLink(Convert.ToString(dt.Rows[0]["mobile"]).Trim(), BrokerName, Name, url, qsdata);
                CommonFunctions.sendLinkInWhatsApp("wap_ekyc_ipv", Convert.ToString(dt.Rows[0]["mobile"]).Trim(), url, Name, "");

                // HTML-encoded first because the text is shown as HTML in the modal, then
                // JavaScript-encoded because it sits inside a quoted script string.
                string mobileText = HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["mobile"]).Trim()));
                string emailText = HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(Convert.ToString(dt.Rows[0]["email"]).Trim()));
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModalLinkSendSuccessfully('Link send successfully', 'IPV link send successfully to your mobile <b>" + mobileText + "</b> and email <b>"+emailText+"</b>, Now you can make IPV from your mobile or other device');", true);
            }
            else
                Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dt.Rows[0]["step"]).Trim()));
        }
        /// <summary>
        /// Fills the EKYC_IPV_LINK template with id, name, broker and link, and emails it with the
        /// ekycId in the subject.
        /// </summary>
        void sendEmail_IPVLink(string email, string BrokerName, string Name, string IPVLink)
        {
            string msg = eKYCfunctions.getMsgTemplate("EKYC_IPV_LINK", false);
            msg = eKYCfunctions.replaceTemplateVar(msg, "ekycId", ekycId);
            // Both spellings of the id variable are replaced, and "##Link##" is also replaced
            // literally after the template call.
            msg = eKYCfunctions.replaceTemplateVar(msg, "eKycId", ekycId);
            msg = eKYCfunctions.replaceTemplateVar(msg, "Name", Name);
            msg = eKYCfunctions.replaceTemplateVar(msg, "BrokerName", BrokerName);
            msg = eKYCfunctions.replaceTemplateVar(msg, "Link", IPVLink);
            msg = msg.Replace("##Link##", IPVLink);

            string subject = "In-Person Verification (IPV) required for eKYC [#" + ekycId + "]";
            CommonFunctions.sendInstantEmail(subject, msg, email, "");
        }
        void sendSMS_IPVLink(string mobile, string BrokerName, string Name, string IPVLink, string qsdata)
        {
            // The SMS version of the template is sent with the DLT id of the EKYC_IPV template,
            // and it also carries qsdata.
            string dltcid = eKYCfunctions.getSMSTemplateDLTCID("EKYC_IPV");
            string eKyc_msg = eKYCfunctions.getMsgTemplate("EKYC_IPV_LINK", true);
            eKyc_msg = eKYCfunctions.replaceTemplateVar(eKyc_msg, "ekycId", ekycId);
            eKyc_msg = eKYCfunctions.replaceTemplateVar(eKyc_msg, "eKycId", ekycId);
            eKyc_msg = eKYCfunctions.replaceTemplateVar(eKyc_msg, "Name", Name);
            eKyc_msg = eKYCfunctions.replaceTemplateVar(eKyc_msg, "BrokerName", BrokerName);
            eKyc_msg = eKYCfunctions.replaceTemplateVar(eKyc_msg, "Link", IPVLink);
            eKyc_msg = eKyc_msg.Replace("##Link##", IPVLink);
            eKyc_msg = eKYCfunctions.replaceTemplateVar(eKyc_msg, "qsdata", qsdata);
            eKyc_msg = eKyc_msg.Replace("##qsdata##", qsdata);

            // No SMS is sent while a debugger is attached; email and the messaging link are still
            // sent from the caller.
            if (!System.Diagnostics.Debugger.IsAttached)
                CommonFunctions.sendInstantSMS(mobile, eKyc_msg, dltcid);
        }
        void responseWriteContent(string resultContent)
        {
            // Clearing drops any buffered page output, and ending the response keeps the page
            // markup from being appended to the text result.
            Response.Clear();
            Response.Write(resultContent);
            Response.End();
        }
    }
}
