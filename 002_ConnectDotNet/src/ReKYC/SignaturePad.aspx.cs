/*
 * Runs the signature step of a re-verification request. On first load, it finds the user's open
 * request (any status other than 2) and that request's first document row. It sends the user
 * elsewhere when an earlier step or the DigiLocker data is missing. On save, it reads the drawn
 * image from a hidden field, refuses blank drawings and compresses the image toward 30 KB. It then
 * stores the image in the document row, creating that row if needed, and moves the request to
 * eSign. Both handlers look the request up again, so only the session's subcd and the hidden field
 * link them.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing.Drawing2D;
using garvaNor;
using Connect_DotNet.eKYC;
using Newtonsoft.Json;
using System.Net.Http;
using System.Security.Cryptography;
namespace Connect_DotNet.ReKYC
{
    public partial class SignaturePad : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Button btnSave;
        protected System.Web.UI.WebControls.HiddenField hfSignatureData;
        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.WebControls.Panel pnlSaved;
        protected System.Web.UI.WebControls.Image imgSaved;
        private string ekycId = "";

        /// <summary>
        /// Doubles every single quote so the value can sit inside the quoted literals of the filter
        /// strings built below; a null value converts to an empty string.
        /// </summary>
        private static string sqlEscape(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // These checks run only on the first request; a postback from the Save button skips
            // them, and btnSave_Click reads the request again itself.
            if (!Page.IsPostBack) {
                ssDataTable odtREKYC_requests = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + sqlEscape(ssApp.oApp.SessionVars.Subcd) + "' AND status<>2");
                // Response.Redirect with one argument ends the response, so Rows[0] below is never
                // read when the user has no open request.
                if (odtREKYC_requests.Rows.Count < 1) Response.Redirect("ConfirmDetails.aspx");
                string requestId = Convert.ToString(odtREKYC_requests.Rows[0]["requestId"]);
                string step = Convert.ToString(odtREKYC_requests.Rows[0]["step"]).Trim();
                bool reactivationReq = Convert.ToBoolean(odtREKYC_requests.Rows[0]["reactivationReq"]);
                string changes = Convert.ToString(odtREKYC_requests.Rows[0]["changes"]).Trim();
                string fetchDataFrom = Convert.ToString(odtREKYC_requests.Rows[0]["fetchDataFrom"]).Trim();

                string rstatus = Convert.ToString(odtREKYC_requests.Rows[0]["status"]);

                // KRA data counts as needed when the request is a reactivation, or when
                // isKRAChanges reports so for the recorded changes text.
                bool isKRAExists = (reactivationReq || ReKYCFunctions.isKRAChanges(changes));
                // Despite its name, this holds the request's trimmed aadhaarNo column, not the
                // session's subcd.
                string Subcd = Convert.ToString(odtREKYC_requests.Rows[0]["aadhaarNo"]).Trim();
                bool isDigiLocker = ("DigiLocker" == Convert.ToString(odtREKYC_requests.Rows[0]["fetchDataFrom"]).Trim());
                ssDataTable odtREKYC_documents = ssFunctions.getDataTable("REKYC_documents", "requestId='" + sqlEscape(requestId) + "'");
                // Only the first document row is checked; a signature counts as present when its
                // stored content is not blank after trimming.
                bool hasDiDSigDoc = odtREKYC_documents.Rows.Count >= 1
                    && (!string.IsNullOrEmpty(Convert.ToString(odtREKYC_documents.Rows[0]["signatureFileContent"]).Trim()));
                // Passes the stored step, this page's URL pointed at uploadDocuments.aspx with the
                // same query string, and whether a signature already exists, so the shared helper
                // can decide whether to leave this page.
                ReKYCFunctions.redirectToLastPage(Response, step,
                    Request.RawUrl.Replace("SignaturePad.aspx", "uploadDocuments.aspx"),
                    (hasDiDSigDoc));

                bool hasDigiDocs = odtREKYC_documents.Rows.Count > 0;
                if (hasDigiDocs)
                {
                    bool hasDigiDocDeatils =
                        (!string.IsNullOrEmpty(
                            Convert.ToString(odtREKYC_documents.Rows[0]["AadhaarFileContent"]).Trim())
                        && (!string.IsNullOrEmpty(
                            Convert.ToString(odtREKYC_documents.Rows[0]["photoFileContent"]).Trim())));
                    // A DigiLocker request that lacks either Aadhaar or photo content goes back to
                    // the DigiLocker step; when no document row exists, this check is skipped.
                    if (isDigiLocker && !hasDigiDocDeatils)
                    {
                        Response.Redirect(ReKYCFunctions.getRedirectPage("DigiLockerKYC"));
                        return;
                    }
                }
                // For example, a reactivation request fetched from DigiLocker with an empty
                // aadhaarNo goes back to DigiLocker, even when its documents are complete.
                if ((isKRAExists && string.IsNullOrEmpty(Subcd)) && isDigiLocker)
                {
                    Response.Redirect(ReKYCFunctions.getRedirectPage("DigiLockerKYC"));
                }
            }
        }
        protected void btnSave_Click(object sender, EventArgs e)
        {
            ssDataTable odtREKYC_requests = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + sqlEscape(ssApp.oApp.SessionVars.Subcd) + "' AND status<>2");
            if (odtREKYC_requests.Rows.Count < 1) Response.Redirect("ConfirmDetails.aspx");
            string requestId = Convert.ToString(odtREKYC_requests.Rows[0]["requestId"]);
            string step = Convert.ToString(odtREKYC_requests.Rows[0]["step"]).Trim();
            bool reactivationReq = Convert.ToBoolean(odtREKYC_requests.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(odtREKYC_requests.Rows[0]["changes"]).Trim();
            string inactiveDuration = Convert.ToString(odtREKYC_requests.Rows[0]["inactiveDuration"]).Trim();
            bool isKRAExists = reactivationReq || ReKYCFunctions.isKRAChanges(changes);
            ssDataTable odtREKYC_documents = ssFunctions.getDataTable("REKYC_documents", "requestId='" + sqlEscape(requestId) + "'");
            // The page later treats this value as a data URL such as data:image/png;base64,...; an
            // empty value means nothing was posted.
            string signatureData = hfSignatureData.Value;

            if (string.IsNullOrEmpty(signatureData))
            {
                lblMessage.Text = "No signature found. Please draw your signature again.";
                return;
            }

            try
            {
                // Extract Base64 string after ','
                string base64 = signatureData.Substring(signatureData.IndexOf(',') + 1);
                byte[] imageBytes = Convert.FromBase64String(base64);
                // ✅ Check if signature is blank
                if (CommonFunctions.IsBlankImage(imageBytes))
                {
                    lblMessage.CssClass = "msg error";
                    lblMessage.Text = "Signature is blank. Please draw a signature first.";
                    return;
                }
                // Create unique filename
                string fileName = "drawsignature_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png";
                // Compression runs after the blank check, so that check sees the original image;
                // the limit passed is 30 * 1024 = 30,720 bytes.
                imageBytes = CommonFunctions.CompressToMaxSize(imageBytes, 30 * 1024);

                lblMessage.Text = "Signature saved successfully: " + fileName;
                imgSaved.ImageUrl = "data:image/png;base64," + base64;
                pnlSaved.Visible = true;
                // When the request has no document row yet, a blank row is appended and tied to
                // the request before the signature columns are set on it.
                if (odtREKYC_documents.Rows.Count < 1)
                {
                    odtREKYC_documents.ssAppendBlank();
                    odtREKYC_documents.ssReplace("requestId", requestId);
                }
                odtREKYC_documents.ssReplace("signatureFileName", fileName);
                // The compressed bytes are stored as a string decoded with the system default
                // encoding.
                odtREKYC_documents.ssReplace("signatureFileContent", Encoding.Default.GetString(imageBytes));
                odtREKYC_documents.ssUpdate();

                // The request's step changes only after the document row has been written above,
                // and RejectStep is cleared at the same time.
                odtREKYC_requests.ssReplace("step", "eSign");
                odtREKYC_requests.ssReplace("RejectStep", "");
                odtREKYC_requests.ssUpdate();
                Response.Redirect(ReKYCFunctions.getRedirectPage("eSign"));
            }
            catch (Exception ex)
            {
                // Any failure while decoding, compressing or saving shows the exception message
                // and keeps the user on this page.
                lblMessage.Text = "Erro: " + ex.Message;
            }
        }
    }
}
