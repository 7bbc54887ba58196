/*
 * Lets an eKYC applicant take a live photo, crops it and stores it with the applicant's documents,
 * or sends a link so the photo can be taken on another device. bindData shows the applicant's
 * details and the stored Aadhaar and live photos, once the request has reached the photo step.
 * btnContinueClick_Click branches on hdnBtnContinueClicked. "Capture" crops the posted image and
 * keeps it in the session, and a later "Save" or "SaveOnly" postback moves that session value into
 * EKYC_documents and advances the step from "Aadhaar KYC" to "Photo Captured". "Send" builds a
 * qsdata link to OpenAccount.aspx and sends it by email, SMS and WhatsApp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Connect_DotNet.eKYC
{
    public partial class capturePhoto : System.Web.UI.Page
    {
        private string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);
            // Response.Redirect ends the request, so bindData only runs when the session holds an
            // ekycId.
            if (String.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");

            bindData();
        }
        private void bindData()
        {
            // The broker name comes from the colist row with co "01" and is set on every request,
            // postbacks included.
            spanBrokerName.InnerHtml = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object>()
                                    { { "@co", "01" }
                                    });

            var dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEKYC_REQUESTS.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            if (!Page.IsPostBack)
            {
                // A request whose step ranks below "Photo Captured" by getStepNo is sent to the
                // page for its current step, so this page opens only after the earlier steps.
                if (eKYCfunctions.getStepNo(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])) < eKYCfunctions.getStepNo("Photo Captured", 1))
                {
                    Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
                    return;
                }

                spanPAN.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["pan"]));
                // The middle name and its leading space are added only when the middle name is
                // non-empty: "A", "", "B" shows "A B".
                hFullName.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]) + (String.IsNullOrEmpty(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"])) ? "" : " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"])) + " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["lastName"]));
                spanDOB.InnerHtml = Convert.ToDateTime(dtEKYC_REQUESTS.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy");
                spanMobile.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["mobile"]).Trim());
                spanEmail.InnerHtml = HttpUtility.HtmlEncode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["email"]).Trim());

                // Both images start as the placeholder and keep it when there is no document row
                // or the stored content is blank.
                ImgAadhaar.Src = "images/photo-not-available.png";
                ImgLivePhotoCaptured.Src = "images/photo-not-available.png";
                var dt_DOCUMENTS = garvaNor.ssFunctions.getDataTable("EKYC_documents", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
                if (dt_DOCUMENTS.Rows.Count > 0)
                {
                    // Photo content is kept as a string. Its bytes under Encoding.Default are
                    // base64-encoded into a data URI, which reverses how the Save branch stores
                    // them.
                    if (!String.IsNullOrEmpty(Convert.ToString(dt_DOCUMENTS.Rows[0]["photoFileContent"]).Trim()))
                        ImgAadhaar.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt_DOCUMENTS.Rows[0]["photoFileContent"])));

                    if (!String.IsNullOrEmpty(Convert.ToString(dt_DOCUMENTS.Rows[0]["capturePhotoFileContent"]).Trim()))
                        ImgLivePhotoCaptured.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dt_DOCUMENTS.Rows[0]["capturePhotoFileContent"])));
                }

                var dt_EKYC_ADDRESS = garvaNor.ssFunctions.getDataTable("EKYC_Address", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            }
        }

        /// <summary>
        /// Encodes the bitmap as PNG into a memory stream and returns the bytes; the caller still
        /// owns and disposes the bitmap.
        /// </summary>
        public byte[] ImageToByteArray(System.Drawing.Bitmap image)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            var dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEKYC_REQUESTS.Rows.Count < 1)
                Response.Redirect(Request.RawUrl);

            // "Send", "Done" and the save paths end in a return or a redirect. "ReCapture",
            // "Capture" and unknown values fall through to the last line, which hides the loading
            // modal.
            if (hdnBtnContinueClicked.Value == "Send")
            {
                // Reset so the field is not rendered back still holding "Send".
                hdnBtnContinueClicked.Value = "";
                // The token packs ekycId, the current time and this page's name, separated by
                // "####".
                string qsdata = eKYCfunctions.getQSdata(ekycId + "####" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "####" + "capturePhoto.aspx", true);
                // When a debugger is attached, a fixed URL is used instead of the current request
                // URL.
                string url = System.Diagnostics.Debugger.IsAttached ? "https://test.portal.example:8080/shrdbms/dotnet/eKYC/capturePhoto.aspx" : HttpContext.Current.Request.Url.AbsoluteUri;
                // The pattern is anchored at the end, so only a URL ending in the page name is
                // rewritten: ".../eKYC/capturePhoto.aspx" becomes
                // ".../eKYC/OpenAccount.aspx?qsdata=<token>".
                url = Regex.Replace(url, @"capturePhoto.aspx*$", "OpenAccount.aspx", RegexOptions.IgnoreCase) + "?qsdata=" + qsdata;
                var BrokerName = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object>()
                                    { { "@co", "01" }
                                    });
                // The parts are joined with single spaces even when the middle name is blank, so
                // "A", "", "B" gives "A  B" with two spaces.
                var Name = Convert.ToString(dtEKYC_REQUESTS.Rows[0]["firstName"]).Trim() + " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["middleName"]).Trim() + " " + Convert.ToString(dtEKYC_REQUESTS.Rows[0]["lastName"]).Trim();
                sendEmail_Link(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["email"]).Trim(), BrokerName, Name, url);
                sendSMS_Link(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["mobile"]).Trim(), BrokerName, Name, url, qsdata);
                CommonFunctions.sendLinkInWhatsApp("wap_ekyc_photocapture", Convert.ToString(dtEKYC_REQUESTS.Rows[0]["mobile"]).Trim(),
                    url, Name);
                // Mobile and email are HTML-encoded for the modal body, then
                // JavaScript-string-encoded because they sit inside a quoted script argument.
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModalLinkSendSuccessfully('Link send successfully', 'Link send successfully to your mobile <b>" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["mobile"]).Trim())) + "</b> and email <b>" + HttpUtility.JavaScriptStringEncode(HttpUtility.HtmlEncode(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["email"]).Trim())) + "</b>, Now you can capture your photo from your mobile or other device');", true);
                return;
            }
            if (hdnBtnContinueClicked.Value == "Done")
            {
                // Sends the user to the page for whatever step the request holds now.
                Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]).Trim()));
                return;
            }
            if (hdnBtnContinueClicked.Value == "ReCapture")
            {
                // Hides the captured preview and shows the capture area again; nothing stored is
                // changed.
                divCapturedPhoto.Style.Add("display", "none");
                divContinueNext.Style.Add("display", "block");
            }
            if (hdnBtnContinueClicked.Value == "Capture")
            {
                var dataFromClient = hdnImage.Value;
                if (!String.IsNullOrEmpty(dataFromClient))
                {
                    // Group 1 is the image type and group 2 is the base64 payload; Replace leaves
                    // a value that doesn't match the pattern unchanged.
                    var stringPattern = @"^data:image/(.+);base64,(.+$)";
                    string base64Png = Regex.Replace(dataFromClient, stringPattern, "$2");
                    string pngType = Regex.Replace(dataFromClient, stringPattern, "$1");

                    var byt = Convert.FromBase64String(base64Png);
                    var SourceStream = new System.IO.MemoryStream(byt);
                    var image = new System.Drawing.Bitmap(SourceStream);

                    // Crops a centred square. Its side is 90% of the frame width, or 80% of the
                    // height when the aspect ratio is above 1, and x and y split the leftover
                    // space evenly. For 1280×720 with ratio 1.78 this gives side 576, x 352, y 72;
                    // for 480×640 with ratio 0.75 it gives side 432, x 24, y 104.
                    var capturePhoto_sideRatio = 0.5;
                    var capturePhoto_width = Convert.ToInt32(Convert.ToDouble(hdnActualWidth.Value) * 0.9);
                    if (Convert.ToDouble(hdnActualAspectRatio.Value) > 1)
                    {
                        capturePhoto_width = Convert.ToInt32(Convert.ToDouble(hdnActualHeight.Value) * 0.8);
                    }
                    var x = ((Convert.ToDouble(hdnActualWidth.Value) - capturePhoto_width) * capturePhoto_sideRatio);
                    var y = ((Convert.ToDouble(hdnActualHeight.Value) - capturePhoto_width) * capturePhoto_sideRatio);
                    var width = capturePhoto_width;
                    var height = capturePhoto_width; ;

                    var XStartPoint = (int)x;
                    var YStartPoint = (int)y;
                    // Clone throws if this rectangle reaches outside the decoded bitmap, so the
                    // hidden width and height must match the posted image's size.
                    var MyRectangle = new System.Drawing.Rectangle(XStartPoint, YStartPoint, width, height);
                    var croppedImage = image.Clone(MyRectangle, image.PixelFormat);

                    divCapturedPhoto.Style.Add("display", "block");
                    capturedImage.Src = "data:image/png;base64;base64," + Convert.ToBase64String(ImageToByteArray(croppedImage));
                    // The Save branch reads only this session copy, so the preview shown on the
                    // page is not what gets stored.
                    Session.Add("capturedPhotoBase64String", Convert.ToBase64String(ImageToByteArray(croppedImage)));
                    croppedImage.Dispose();
                    image.Dispose();
                    SourceStream.Dispose();
                }

                // These two lines run even when no image was posted, leaving the preview box
                // visible.
                divContinueNext.Style.Add("display", "none");
                divCapturedPhoto.Style.Add("display", "block");
            }
            else if (hdnBtnContinueClicked.Value == "Save" || hdnBtnContinueClicked.Value == "SaveOnly")
            {
                var dt_DOCUMENTS = garvaNor.ssFunctions.getDataTable("EKYC_documents", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
                if (dt_DOCUMENTS.Rows.Count < 1)
                {
                    // Creates the documents row for this ekycId when none exists yet.
                    dt_DOCUMENTS.ssAppendBlank();
                    dt_DOCUMENTS.ssReplace("ekycId", ekycId);
                }

                var capturedPhotoBase64String = Convert.ToString(Session["capturedPhotoBase64String"]);
                // The session copy is cleared before the check, so each capture can be saved once;
                // a second save without a new capture shows the error below.
                Session["capturedPhotoBase64String"] = null;
                if (String.IsNullOrEmpty(capturedPhotoBase64String))
                {
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Error', 'Unable to capture photo, please try again!');", true);
                    return;
                }
                dt_DOCUMENTS.ssReplace("capturePhotoFileName", "capturedPhoto_" + ekycId + ".png");
                // The PNG bytes are stored as an Encoding.Default string, which bindData turns
                // back into bytes for display.
                dt_DOCUMENTS.ssReplace("capturePhotoFileContent", System.Text.Encoding.Default.GetString(Convert.FromBase64String(capturedPhotoBase64String)));
                dt_DOCUMENTS.ssUpdate();

                // Only a request at "Aadhaar KYC" is advanced to "Photo Captured"; at any other
                // step the photo is replaced and the step stays as it is.
                if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == "Aadhaar KYC")
                {
                    dtEKYC_REQUESTS.ssReplace("step", "Photo Captured");
                    dtEKYC_REQUESTS.ssUpdate();

                    // When FromRedirectLink is "Y" and the action is "SaveOnly", the user stays on
                    // this page with a message; otherwise the user is redirected to the next page.
                    if (!showDataSavedSuccessfullyMsg())
                        Response.Redirect(eKYCfunctions.getRedirectPage("Photo Captured"));
                    else
                        return;
                }
                else
                {
                    if (!showDataSavedSuccessfullyMsg())
                        Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
                    else
                        return;
                }
            }
            // Runs for ReCapture, Capture and unrecognised values, closing the loading modal on
            // the client.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
        }
        private bool showDataSavedSuccessfullyMsg()
        {
            if (Convert.ToString(Session["FromRedirectLink"]) == "Y" && hdnBtnContinueClicked.Value == "SaveOnly")
            {
                divSaveButtons.Style.Add("display", "none");
                // With the flag cleared, a later SaveOnly in this session redirects as usual
                // instead of showing this message.
                Session["FromRedirectLink"] = null;
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Photo Saved successfully', 'The captured photo has been saved successfully. Please go back to your main system and click the *Continue* button to proceed to the next steps.');", true);
                return true;
            }
            else
                return false;
        }
        private void sendEmail_Link(string email, string BrokerName, string Name, string Link)
        {
            // Fills both "ekycId" and "eKycId", and also replaces "##Link##" literally, so
            // templates that use either form get the values.
            string templateString = eKYCfunctions.getMsgTemplate("EKYC_PHOTO_CAPTURE");
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "ekycId", ekycId);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "eKycId", ekycId);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "Name", Name);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "BrokerName", BrokerName);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "Link", Link);
            templateString = templateString.Replace("##Link##", Link);

            var subject = "Capture photo required for eKYC [#" + ekycId + "]";
            CommonFunctions.sendInstantEmail(subject, templateString, email);
        }

        private void sendSMS_Link(string mobile, string BrokerName, string Name, string Link, string qsdata)
        {
            string dlt_cid = eKYCfunctions.getSMSTemplateDLTCID("EKYC_PHOTO");
            string templateString = eKYCfunctions.getMsgTemplate("EKYC_PHOTO_CAPTURE", true);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "ekycId", ekycId);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "eKycId", ekycId);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "Name", Name);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "BrokerName", BrokerName);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "Link", Link);
            templateString = templateString.Replace("##Link##", Link);
            templateString = eKYCfunctions.replaceTemplateVar(templateString, "qsdata", qsdata);
            templateString = templateString.Replace("##qsdata##", qsdata);
            // The SMS is skipped while a debugger is attached; the email and WhatsApp messages are
            // still sent.
            if (!System.Diagnostics.Debugger.IsAttached)
                CommonFunctions.sendInstantSMS(mobile, templateString, dlt_cid);
        }
    }
}
