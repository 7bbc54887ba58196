/*
 * Serves a reactivation page that sends every load and every Continue click to
 * ConfirmDetails.aspx. Its bindData routine reads the user's open request from REACT_REQUESTS, the
 * master record cached in Session["dtMast"], stored document images and any edited address, and
 * fills the page's labels and images from them. It stores the request ID in a field that the email
 * and SMS helpers put into the REACT_PHOTO_CAPTURE template, so bindData must run before those
 * helpers. Another helper encodes a Bitmap as PNG bytes.
 */
using System;
using garvaNor;
using System.Data;
using System.IO;
using System.Web.UI.HtmlControls;
using Connect_DotNet.eKYC;
using System.Drawing.Imaging;
using System.Drawing;

namespace Connect_DotNet.ReActivation
{
    public partial class capturePhoto : commonPageClass
    {
        /// <summary>
        /// Set by bindData from the request row and read by sendEmail_Link and sendSMS_Link; until
        /// then it is empty, so their messages would carry an empty ID.
        /// </summary>
        string requestId = "";
        /// <summary>
        /// Response.Redirect(string) ends the response, so nothing is bound when this page loads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }
        /// <summary>
        /// Only the first row is read when several requests match, and requests with status 2 are
        /// excluded.
        /// </summary>
        private void bindData()
        {
            //Fetch FROM db
            ssDataTable dt = ssFunctions.getDataTable("REACT_REQUESTS", "subcd='" + (ssApp.oApp.SessionVars.Subcd ?? "").Replace("'", "''") + "' AND status<>2", "");
            // The redirect ends the response, so the Rows[0] reads below run only when a row
            // exists.
            if (dt.Rows.Count < 1) Response.Redirect("ConfirmDetails.aspx");

            requestId = Convert.ToString(dt.Rows[0]["requestId"]).Trim();

            string step = Convert.ToString(dt.Rows[0]["step"]).Trim();
            string inactiveDuration = Convert.ToString(dt.Rows[0]["inactiveDuration"]).Trim();
            // Convert.ToBoolean throws on a DBNull value, so the column must hold a value.
            bool isInfoCorrect = Convert.ToBoolean(dt.Rows[0]["isInfoCorrect"]);
            string changes = Convert.ToString(dt.Rows[0]["changes"]).Trim();
            string fetchDataFrom = Convert.ToString(dt.Rows[0]["fetchDataFrom"]).Trim();

            //added this because session expire after some inactive time
            if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) || (string.IsNullOrEmpty(changes) && inactiveDuration != "More than 2 years") || Session["dtMast"] == null)
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            else
            {
                // The address link is shown only for manually entered data when the address
                // changed or the account was inactive for more than two years; every other case
                // shows the DigiLocker link.
                if (fetchDataFrom == "Manually" && (changes.Contains("Address") || inactiveDuration == "More than 2 years"))
                {
                    hlinkAddress.Style.Add("display", "block");
                    hlinkDigiLocker.Style.Add("display", "none");
                }
                else
                {
                    hlinkDigiLocker.Style.Add("display", "block");
                    hlinkAddress.Style.Add("display", "none");
                }



                // The earlier null check guarantees the entry exists, but the as-cast still yields
                // null if it holds another type.
                DataTable dtMast = Session["dtMast"] as DataTable;

                string PAN = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
                string Aadhaar = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
                // Keeps the last four characters, e.g. "123456789012" becomes "xxxxxxxx9012";
                // values under five characters do not match and stay unchanged.
                string MaskedAadhaar = System.Text.RegularExpressions.Regex.Replace(Aadhaar, @"^.+(....$)", "xxxxxxxx$1");

                string NAME = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
                string BIRTH_DATE = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]).Trim();

                // Labels are filled only on the first load, not on postbacks.
                if (!Page.IsPostBack)
                {
                    spanPAN.InnerHtml = PAN;
                    spanAadhaar.InnerHtml = MaskedAadhaar;
                    hFullName.InnerHtml = NAME;
                    // Parsing uses the current culture and throws on an empty or unparsable date.
                    spanDOB.InnerHtml = Convert.ToDateTime(BIRTH_DATE).ToString("dd-MM-yyyy");

                    spanMobile.InnerHtml = Convert.ToString(dt.Rows[0]["mobile"]).Trim();
                    spanEmail.InnerHtml = Convert.ToString(dt.Rows[0]["email"]).Trim();

                    // The placeholder stays unless a document row supplies content.
                    ImgAadhaar.Src = "../eKYC/images/photo-not-available.png";
                    ImgLivePhotoCaptured.Src = "../eKYC/images/photo-not-available.png";


                    ssDataTable dt2 = ssFunctions.getDataTable("REACT_documents", "requestId='" + requestId.Replace("'", "''") + "'", "");
                    // Declared outside the row check so it stays empty when no document row
                    // exists, and the redirect flag below then treats the photo as not captured.
                    string CapturePhotoFileContent = "";
                    if (dt2.Rows.Count > 0)
                    {
                        CapturePhotoFileContent = Convert.ToString(dt2.Rows[0]["capturePhotoFileContent"]).Trim();

                        // The stored column text is turned into bytes with the default encoding
                        // and then base64-encoded into the image source.
                        if (!string.IsNullOrEmpty(Convert.ToString(dt2.Rows[0]["photoFileContent"]).Trim())) ImgAadhaar.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.ASCIIEncoding.Default.GetBytes(Convert.ToString(dt2.Rows[0]["photoFileContent"])));
                        if (!string.IsNullOrEmpty(CapturePhotoFileContent)) ImgLivePhotoCaptured.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.ASCIIEncoding.Default.GetBytes(Convert.ToString(dt2.Rows[0]["capturePhotoFileContent"])));
                    }


                    // If not able to access the page after submitting the esign part
                    ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl, !isInfoCorrect && (!string.IsNullOrEmpty(CapturePhotoFileContent) || (!changes.Contains("Address") && inactiveDuration != "More than 2 years")));


                    ssDataTable dt3 = ssFunctions.getDataTable("REACT_Address", "requestId='" + requestId.Replace("'", "''") + "'", "");
                    if (dt3.Rows.Count > 0)
                    {
                        // The edited address takes precedence over the master record. Its seven
                        // parts are joined by ", " and HTML-encoded, so empty parts leave runs
                        // such as ", , ".
                        spanAddress.InnerHtml = Server.HtmlEncode(
                            Convert.ToString(dt3.Rows[0]["Add1"]) + ", " +
                            Convert.ToString(dt3.Rows[0]["Add2"]) + ", " +
                            Convert.ToString(dt3.Rows[0]["Add3"]) + ", " +
                            Convert.ToString(dt3.Rows[0]["City"]) + ", " +
                            Convert.ToString(dt3.Rows[0]["Pin"]) + ", " +
                            Convert.ToString(dt3.Rows[0]["State"]) + ", " +
                            Convert.ToString(dt3.Rows[0]["Country"]));

                    }
                    else
                    {
                        // The fallback uses the master record, with the state code in place of a
                        // state name.
                        spanAddress.InnerHtml =
                            Convert.ToString(dtMast.Rows[0]["ADD1"]) + ", " +
                            Convert.ToString(dtMast.Rows[0]["ADD2"]) + ", " +
                            Convert.ToString(dtMast.Rows[0]["ADD3"]) + ", " +
                            Convert.ToString(dtMast.Rows[0]["CITY"]) + ", " +
                            Convert.ToString(dtMast.Rows[0]["PIN"]) + ", " +
                            Convert.ToString(dtMast.Rows[0]["STATECD"]) + ", " +
                            Convert.ToString(dtMast.Rows[0]["COUNTRY"]);
                    }
                }
            }
        }
        /// <summary>
        /// Saves the bitmap as PNG into a memory stream and returns the stream's bytes. The stream
        /// is disposed afterwards and the bitmap is not.
        /// </summary>
        public byte[] ImageToByteArray(System.Drawing.Bitmap image)
        {
            using (var ms = new MemoryStream())
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Continue makes no checks and only redirects.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }

        /// <summary>
        /// Fills the email template with the request ID from the field, the name, the broker name
        /// and the link.
        /// </summary>
        private void sendEmail_Link(string email, string BrokerName, string Name, string Link)
        {
            //send mail
            string StsTxt = eKYC.eKYCfunctions.getMsgTemplate("REACT_PHOTO_CAPTURE", false);

            StsTxt = eKYC.eKYCfunctions.replaceTemplateVar(StsTxt, "requestId", requestId);
            StsTxt = eKYC.eKYCfunctions.replaceTemplateVar(StsTxt, "Name", Name);
            StsTxt = eKYC.eKYCfunctions.replaceTemplateVar(StsTxt, "BrokerName", BrokerName);
            StsTxt = eKYC.eKYCfunctions.replaceTemplateVar(StsTxt, "Link", Link);
            // Also replaces a literal ##Link## marker in case the template uses that form.
            StsTxt = StsTxt.Replace("##Link##", Link);

            string Subject = "Capture photo required for eKYC [#" + requestId + "]";


            // Nothing is sent while a debugger is attached.
            if (!System.Diagnostics.Debugger.IsAttached) CommonFunctions.sendInstantEmail(Subject, StsTxt, email, "");
        }
        /// <summary>
        /// The DLT ID is looked up under REACT_PHOTO, while the message text comes from
        /// REACT_PHOTO_CAPTURE.
        /// </summary>
        private void sendSMS_Link(string mobile, string BrokerName, string Name, string Link)
        {
            string TemplateDLTCID = eKYCfunctions.getSMSTemplateDLTCID("REACT_PHOTO");
            string StsTxt = eKYC.eKYCfunctions.getMsgTemplate("REACT_PHOTO_CAPTURE", true);

            StsTxt = eKYC.eKYCfunctions.replaceTemplateVar(StsTxt, "requestId", requestId);
            StsTxt = eKYC.eKYCfunctions.replaceTemplateVar(StsTxt, "Name", Name);
            StsTxt = eKYC.eKYCfunctions.replaceTemplateVar(StsTxt, "BrokerName", BrokerName);
            StsTxt = eKYC.eKYCfunctions.replaceTemplateVar(StsTxt, "Link", Link);
            StsTxt = StsTxt.Replace("##Link##", Link);


            // As with email, sending is skipped while a debugger is attached.
            if (!System.Diagnostics.Debugger.IsAttached) CommonFunctions.sendInstantSMS(mobile, StsTxt, TemplateDLTCID);
        }
    }
}
