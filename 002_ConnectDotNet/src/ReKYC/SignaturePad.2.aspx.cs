/*
 * Lets a re-KYC applicant draw a signature, stores it as the request's signature document and
 * moves the request to the eSign step. On first load it finds the session subscriber's open
 * request, sends users without one to ConfirmDetails.aspx and lets redirectToLastPage route by the
 * stored step. DigiLocker-sourced requests that lack fetched Aadhaar and photo content are sent
 * back to the DigiLocker KYC page. The save click re-reads the same rows itself rather than
 * reusing anything from the load, then checks, compresses and writes the image.
 */
using garvaNor;
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet.ReKYC
{
    public partial class SignaturePad : System.Web.UI.Page
    {
 

        private string ekycId = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // The routing checks run only on the first GET, so the save postback is not redirected
            // by them.
            if (!Page.IsPostBack)
            {
                // Quotes in subcd are doubled so the value stays inside the SQL literal; rows with
                // status 2 are skipped, and the first remaining row is the one used.
                ssDataTable dtRequest = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + Convert.ToString(ssApp.oApp.SessionVars.Subcd).Replace("'", "''") + "' AND status<>2", "");
                if (dtRequest.Rows.Count < 1)
                    Response.Redirect("ConfirmDetails.aspx");

                var requestId = Convert.ToString(dtRequest.Rows[0]["requestId"]);

                string step = Convert.ToString(dtRequest.Rows[0]["step"]).Trim();
                var reactivationReq = Convert.ToBoolean(dtRequest.Rows[0]["reactivationReq"]);
                var changes = Convert.ToString(dtRequest.Rows[0]["changes"]).Trim();
                var fetchDataFrom = Convert.ToString(dtRequest.Rows[0]["fetchDataFrom"]).Trim();
                string status = Convert.ToString(dtRequest.Rows[0]["status"]);
                // The changes count as KYC-affecting when reactivation is requested or when
                // isKRAChanges flags the changes string.
                bool isKYCChanges = reactivationReq || Connect_DotNet.eKYC.ReKYCFunctions.isKRAChanges(changes);

                var aadhaarNo = Convert.ToString(dtRequest.Rows[0]["aadhaarNo"]).Trim();

                var isFetchDataFromDigiLocker = "DigiLocker" == Convert.ToString(dtRequest.Rows[0]["fetchDataFrom"]).Trim();

                ssDataTable dtDocument = ssFunctions.getDataTable("REKYC_documents", "requestId='" + requestId.Replace("'", "''") + "'", "");
                // True only when a document row exists and its signature content is non-blank.
                var uploadDocumentPaths = dtDocument.Rows.Count >= 1 && !string.IsNullOrEmpty(Convert.ToString(dtDocument.Rows[0]["signatureFileContent"]).Trim());

                // Passes the stored step, this URL rewritten to uploadDocuments.aspx and the
                // signature flag, so the user may be redirected away from this page.
                Connect_DotNet.eKYC.ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl.Replace("SignaturePad.aspx", "uploadDocuments.aspx"), uploadDocumentPaths);

                bool aadharInDB = dtDocument.Rows.Count > 0;



                if (aadharInDB)
                {
                    // Both the Aadhaar and the photo content must be non-blank. For example,
                    // Aadhaar present but photo empty gives false, and a DigiLocker request is
                    // redirected.
                    var fetchedAadhaarAlready = !string.IsNullOrEmpty(Convert.ToString(dtDocument.Rows[0]["AadhaarFileContent"]).Trim()) && !string.IsNullOrEmpty(Convert.ToString(dtDocument.Rows[0]["photoFileContent"]).Trim());
                    if (isFetchDataFromDigiLocker && !fetchedAadhaarAlready)
                    {
                        Response.Redirect(Connect_DotNet.eKYC.ReKYCFunctions.getRedirectPage("DigiLockerKYC"));
                        return;
                    }
                }

                // This also covers requests with no document row, when a KYC-affecting change has
                // no Aadhaar number on the request.
                if ((isKYCChanges && string.IsNullOrEmpty(aadhaarNo)) && isFetchDataFromDigiLocker)
                {
                    Response.Redirect(Connect_DotNet.eKYC.ReKYCFunctions.getRedirectPage("DigiLockerKYC"));
                }
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            ssDataTable dtRequest = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + Convert.ToString(ssApp.oApp.SessionVars.Subcd).Replace("'", "''") + "' AND status<>2", "");
            if (dtRequest.Rows.Count < 1)
                Response.Redirect("ConfirmDetails.aspx");

            var requestId = Convert.ToString(dtRequest.Rows[0]["requestId"]);

            string step = Convert.ToString(dtRequest.Rows[0]["step"]).Trim();
            var reactivationReq = Convert.ToBoolean(dtRequest.Rows[0]["reactivationReq"]);
            var changes = Convert.ToString(dtRequest.Rows[0]["changes"]).Trim();
            var inactiveDuration = Convert.ToString(dtRequest.Rows[0]["inactiveDuration"]).Trim();
            bool isKYCChanges = reactivationReq || Connect_DotNet.eKYC.ReKYCFunctions.isKRAChanges(changes);

            ssDataTable dtDocument = ssFunctions.getDataTable("REKYC_documents", "requestId='" + requestId.Replace("'", "''") + "'", "");

            // The hidden field holds the drawn image as a data URL, and only the text after the
            // first comma is decoded.
            string signatureData = hfSignatureData.Value;
            if (string.IsNullOrEmpty(signatureData))
            {
                lblMessage.Text = "No signature found. Please draw your signature again.";
                return;
            }

            try
            {
                // Remove data:image/png;base64,
                string base64 = signatureData.Substring(signatureData.IndexOf(',') + 1);
                // Invalid base64 throws FormatException, which the catch below shows in the label.
                byte[] imageBytes = Convert.FromBase64String(base64);

                // Check if signature is blank
                if (CommonFunctions.IsBlankImage(imageBytes))
                {
                    lblMessage.CssClass = "msg error";
                    lblMessage.Text = "Signature is blank. Please draw a signature first.";
                    return;
                }
                // The timestamp goes down to seconds, so two saves within one second produce the
                // same name.
                string fileName = "drawsignature_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png";
                // Only the stored copy is compressed; the preview below still shows the
                // uncompressed base64.
                imageBytes = CommonFunctions.CompressToMaxSize(imageBytes, 30 * 1024); // 30 KB

                lblMessage.Text = "Signature saved successfully: " + fileName;

                // Display saved image
                imgSaved.ImageUrl = "data:image/png;base64," + base64;
                pnlSaved.Visible = true;

                // With no document row, a new one keyed by requestId is appended; otherwise the
                // first existing row is overwritten.
                if (dtDocument.Rows.Count < 1)
                {
                    dtDocument.ssAppendBlank();
                    dtDocument.ssReplace("requestId", requestId);
                }

                dtDocument.ssReplace("signatureFileName", fileName);
                // The bytes are stored as text decoded with Encoding.Default, so readers must
                // encode them back with that same encoding.
                dtDocument.ssReplace("signatureFileContent", System.Text.Encoding.Default.GetString(imageBytes));
                dtDocument.ssUpdate();

                // The request moves to eSign and RejectStep is cleared before the redirect to the
                // eSign page.
                dtRequest.ssReplace("step", "eSign");
                dtRequest.ssReplace("RejectStep", "");
                dtRequest.ssUpdate();

                Response.Redirect(Connect_DotNet.eKYC.ReKYCFunctions.getRedirectPage("eSign"));

            }
            catch (Exception ex)
            {
                // Any other exception from decoding, compression or the updates is shown as its
                // message text.
                lblMessage.Text = "Erro: " + ex.Message;
            }
        }

    
    }
}
