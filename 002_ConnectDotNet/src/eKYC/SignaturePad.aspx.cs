/*
 * Saves a drawn signature for the current eKYC request. The browser sends the drawing as a data
 * URL in a hidden field. The save handler decodes it, rejects an empty or blank image, compresses
 * it and stores it in the request's EKYC_documents row, then moves the request from IPV to Upload
 * documents and redirects. Page_Load has to run first, because it loads ekycId from session.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet.eKYC
{
    public partial class SignaturePad : System.Web.UI.Page
    {
        private string ekycId = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);
            if (String.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");

            if (!IsPostBack)
            {
                garvaNor.ssDataTable dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
                // An id with no matching request row is treated the same as a missing id.
                if (dtEKYC_REQUESTS.Rows.Count < 1)
                    Response.Redirect("OpenAccount.aspx");
            }
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            garvaNor.ssDataTable dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEKYC_REQUESTS.Rows.Count < 1)
                Response.Redirect(Request.RawUrl);

            string signatureData = hfSignatureData.Value;

            // An empty value means the client sent no drawing: the message is shown and nothing is
            // stored.
            if (string.IsNullOrEmpty(signatureData))
            {
                lblMessage.Text = "No signature found. Please draw your signature again.";
                return;
            }

            try
            {
                // Remove the "data:image/png;base64," prefix from signatureData
                string base64Part = signatureData.Substring(signatureData.IndexOf(',') + 1);

                // Convert Base64 string to binary image
                byte[] imageBytes = Convert.FromBase64String(base64Part);

                // Blankness is tested on the decoded PNG bytes, before compression.
                if (CommonFunctions.IsBlankImage(imageBytes))
                {
                    lblMessage.CssClass = "msg error";
                    lblMessage.Text = "Signature is blank. Please draw a signature first.";
                    return;
                }

                // The name comes from the server's local time to the second, so two saves within
                // the same second get the same name.
                string fileName = "drawsignature_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png";
                // The result of CompressToMaxSize with 10240 replaces imageBytes and is what gets
                // stored; the preview below still uses the original base64.
                imageBytes = CommonFunctions.CompressToMaxSize(imageBytes, 10240);

                lblMessage.Text = "Signature saved successfully: " + fileName;

                imgSaved.ImageUrl = "data:image/png;base64," + base64Part;
                pnlSaved.Visible = true;


                // save to eKYC_documents
                garvaNor.ssDataTable dtEKYC_documents = garvaNor.ssFunctions.getDataTable("EKYC_documents", "ekycId=@ekycId",
                            new Dictionary<string, object> { { "@ekycId", ekycId } });
                // There is one documents row per request: the existing row is reused, or a blank
                // one is appended and keyed by ekycId, so a new signature replaces the old one.
                if (dtEKYC_documents.Rows.Count < 1)
                {
                    dtEKYC_documents.ssAppendBlank();
                    dtEKYC_documents.ssReplace("ekycId", ekycId);
                }

                dtEKYC_documents.ssReplace("signatureFileName", fileName);
                // The bytes become a string through the system default encoding before going into
                // the content column.
                dtEKYC_documents.ssReplace("signatureFileContent", System.Text.Encoding.Default.GetString(imageBytes));

                dtEKYC_documents.ssUpdate();

                // Only a request at IPV advances to Upload documents; a later step is kept, but
                // the user is still sent to the upload page.
                if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == "IPV")
                {
                    dtEKYC_REQUESTS.ssReplace("step", "Upload documents");
                    dtEKYC_REQUESTS.ssUpdate();
                }
                Response.Redirect(eKYCfunctions.getRedirectPage("Upload documents"));
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Erro: " + ex.Message;
            }


        }
    }
}
