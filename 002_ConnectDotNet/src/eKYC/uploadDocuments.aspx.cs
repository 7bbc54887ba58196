/*
 * Collects the document uploads for an eKYC request: income proof, an optional second income
 * proof, a wet signature image, and copies of the PAN and Aadhaar cards. Page_Load checks the
 * session id and stored documents. It sends visitors without a signature to SignaturePad.aspx and
 * requests at another step to redirectToLastPage. It also decides which upload sections to show,
 * depending on whether the data came from DigiLocker. btnContinueClick_Click repeats those rules
 * on the server and validates each file with IsPdfValid and size limits. It writes everything into
 * the EKYC_documents row, then moves the step from "IPV" to "Upload documents".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.IO;

using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using garvaNor;
using PdfSharp.Pdf;
using System.Drawing;
using System.IO.Compression;

namespace Connect_DotNet.eKYC
{
    public partial class uploadDocuments : System.Web.UI.Page
    {
        /// <summary>
        /// Read from session at the start of each request; both the request row and the documents
        /// row are looked up by it.
        /// </summary>
        string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);
            // Response.Redirect with only a URL ends the response, so later code runs only with a
            // non-empty id.
            if (string.IsNullOrEmpty(ekycId)) Response.Redirect("OpenAccount.aspx");
            if (Page.IsPostBack==false)
            {
                ssDataTable dtEkycReq = eKYCfunctions.getEkycRequestDt(ekycId);
                if (dtEkycReq.Rows.Count < 1) Response.Redirect("OpenAccount.aspx");
                // Income proof is marked required on each first load. The Continue handler skips
                // the income proof checks only when this hidden field comes back as "No".
                hdnIncomeProofFile.Value = "Yes";
                divIncomeProof.Style.Add("display", "block");
                ssDataTable dtEkycDocs = garvaNor.ssFunctions.getDataTable("EKYC_documents", "ekycId=@ekycId",
                    new Dictionary<string, object> { { "@ekycId",ekycId} }, "");
                var recordExists = dtEkycDocs.Rows.Count > 0;
                // A signature counts as done only when the documents row exists and both its file
                // name and content are non-blank after trimming.
                bool signatureDone = recordExists && !string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["signatureFileName"]).Trim())
                    && !string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["signatureFileContent"]).Trim());
                // Without a saved signature the visitor goes to the signature pad, unless the
                // query string carries uploadSignature=1 to upload an image here instead.
                if (signatureDone == false && Request.QueryString["uploadSignature"] != "1")
                {
                    Response.Redirect("SignaturePad.aspx");
                }
                else
                {
                    // Here either uploadSignature=1 or a signature is stored, so the row index is
                    // only reached when a row exists. The upload section stays visible unless the
                    // stored signature was drawn. For example, a file name "drawsignature_1.png"
                    // without the query flag gives false and hides the section.
                    bool showSigPad = (Request.QueryString["uploadSignature"] == "1" || signatureDone != true) || !Convert.ToString(dtEkycDocs.Rows[0]["signatureFileName"]).Trim().Contains("drawsignature_");
                    if (!showSigPad) divSignature.Style.Add("display", "none");
                    
                    // A request at any other step is passed to redirectToLastPage with its step,
                    // this URL and the stored signature content, which is empty when no row
                    // exists.
                    if (Convert.ToString(dtEkycReq.Rows[0]["step"]) != "Upload documents")
                    {
                        eKYCfunctions.redirectToLastPage(Response, Convert.ToString(dtEkycReq.Rows[0]["step"]), Request.RawUrl, dtEkycDocs.Rows.Count < 1 ? "" : Convert.ToString(dtEkycDocs.Rows[0]["signatureFileContent"]));
                    }
                    ImgAadhaar.Src = "images/photo-not-available.png";
                    ImgLivePhotoCaptured.Src = "images/photo-not-available.png";
                    if (recordExists)
                    {
                        // The stored content string is turned into bytes with Encoding.Default and
                        // base64-encoded into an image source. Without content, the placeholder
                        // image set above stays.
                        if (!string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["photoFileContent"]).Trim())) ImgAadhaar.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtEkycDocs.Rows[0]["photoFileContent"])));
                        if (!string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["capturePhotoFileContent"]).Trim())) ImgLivePhotoCaptured.Src = "data:image/png;base64;base64," + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(Convert.ToString(dtEkycDocs.Rows[0]["capturePhotoFileContent"])));
                    }
                    // The middle name and its leading space are left out when empty, so first
                    // "FIRST" and last "LAST" give "FIRST LAST".
                    hFullName.InnerHtml = Convert.ToString(dtEkycReq.Rows[0]["firstName"]) + (string.IsNullOrEmpty(Convert.ToString(dtEkycReq.Rows[0]["middleName"])) ? "" : " " + Convert.ToString(dtEkycReq.Rows[0]["middleName"])) + " " + Convert.ToString(dtEkycReq.Rows[0]["lastName"]);
                    spanDOB.InnerHtml = Convert.ToDateTime(dtEkycReq.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy");
                    spanMobile.InnerHtml = Convert.ToString(dtEkycReq.Rows[0]["mobile"]).Trim();
                    spanEmail.InnerHtml = Convert.ToString(dtEkycReq.Rows[0]["email"]).Trim();
                    bool isDigilokerEKYC = "DigiLocker" == Convert.ToString(dtEkycReq.Rows[0]["fetchDataFrom"]).Trim();
                    // A request with no recorded data source goes back to the Aadhaar KYC page.
                    if (string.IsNullOrEmpty(Convert.ToString(dtEkycReq.Rows[0]["fetchDataFrom"]).Trim())) Response.Redirect("aadhaarKYC.aspx");
                    if (recordExists)
                    {
                        bool isAadhaarFilesUploadDone = !string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["AadhaarFileContent"]).Trim()) && !string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["photoFileContent"]).Trim());
                        // For DigiLocker requests the Aadhaar file and photo must already be
                        // stored; otherwise the visitor returns to the Aadhaar KYC page.
                        if (isDigilokerEKYC && !isAadhaarFilesUploadDone) Response.Redirect("aadhaarKYC.aspx");
                    }

                    //pan- digilocker
                    if (!isDigilokerEKYC || !recordExists || "".Equals(Convert.ToString(dtEkycDocs.Rows[0]["panFileContent"]).Trim())) divPANfile.Style.Add("display", "block"); else divPANfile.Style.Add("display", "none");
                    //aadhaar - digilocker
                    if (!isDigilokerEKYC || !recordExists || "".Equals(Convert.ToString(dtEkycDocs.Rows[0]["AadhaarFileContent"]).Trim()))
                    {
                        // The Aadhaar section is shown for non-DigiLocker requests, when no
                        // documents row exists, or when no Aadhaar file is stored. The PAN section
                        // above follows the same rule using the PAN file.
                        divAadhaarFile.Style.Add("display", "block");
                    }
                    else
                    {
                        divAadhaarFile.Style.Add("display", "none");
                    }
                    // The notes are injected as HTML, which is why lines are separated with <br/>.
                    spanAadhaarUploadNotes.InnerHtml = ("If you’re uploading your Aadhaar card, please ensure:<br/>"
                                +"Combine both sides of the Aadhaar card into a single PDF or image file.<br/>"
                                + "Before uploading, mask (block/blacken) the first 8 digits of your Aadhaar number.<br/>"
                                + "Uploading an unmasked Aadhaar card will result in the rejection of your eKYC request.")
                                .Replace("reKYC","eKYC");
                }
            }
        }
        /// <summary>
        /// Only names whose extension is .pdf, in any case, are checked; other names, including an
        /// empty one, return true. The bytes are written to BASE_FOLDER\eKYC\temp under a name
        /// prefixed with the current time down to ten-thousandths of a second. They are checked by
        /// pdfModification.IsPdfValid, and the temp file is deleted.
        /// </summary>
        private bool IsPdfValid(string fileName, byte[] fileBytes)
        {
            INIFile objIni = new INIFile("shrdbms_web.ini");
            string kycBasePath = objIni.Read("KYC", "BASE_FOLDER");
            string tempFilePathForPdfValidation = CommonFunctions.getFolder(kycBasePath + @"\eKYC\temp");
            string filePath = tempFilePathForPdfValidation + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(fileName);
            if (Path.GetExtension(filePath).ToLower() == ".pdf".ToLower())
            {
                System.IO.File.WriteAllBytes(filePath, fileBytes);
                bool isValidPdf = pdfModification.IsPdfValid(filePath);
                System.IO.File.Delete(filePath);
                return isValidPdf;
            }
            else return true;
        }
        /// <summary>
        /// Each failed check sets hdnMsgModalOpen to an alert and returns before ssUpdate, so a
        /// post either saves all sections or nothing.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            ssDataTable dtEkycReq = eKYCfunctions.getEkycRequestDt(ekycId);
            // If the request row is gone the page reloads itself.
            if (dtEkycReq.Rows.Count < 1) Response.Redirect(Request.RawUrl);

            //Income Proof
            NameValueCollection objIncomeProofFile = CommonFunctions.getHttpPostedFileInfo(Request.Files["IncomeProofFile"]);
            string fileIncomeProofStr = CommonFunctions.setEmptyDefaultValue(objIncomeProofFile["fileContentEncodingDefault"], string.Empty);
            string fileIncomeProofName = CommonFunctions.setEmptyDefaultValue(objIncomeProofFile["fileName"], string.Empty);
            // Income proof is required unless the hidden field says "No". Its string content is
            // turned back into bytes with Encoding.Default for the PDF check.
            if (string.IsNullOrEmpty(fileIncomeProofStr) && hdnIncomeProofFile.Value != "No")
            {
                hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Oops! Problem with Income Proof file upload", "Please upload Income proof");
                return;
            }
            else if (!IsPdfValid(fileIncomeProofName, System.Text.Encoding.Default.GetBytes(fileIncomeProofStr)) && hdnIncomeProofFile.Value != "No")
            {
                hdnMsgModalOpen.Value
                  = eKYCconst.setAlertMsg("Oops! Problem with Income Proof file upload", "The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file. Encrypted or corrupted files cannot be processed");
                return;
            }

            //Income Proof 2
            NameValueCollection objIncomeProof2File = CommonFunctions.getHttpPostedFileInfo(Request.Files["IncomeProofFile2"]);
            string fileIncomeProof2Str = CommonFunctions.setEmptyDefaultValue(objIncomeProof2File["fileContentEncodingDefault"], string.Empty);
            string fileIncomeProof2Name = CommonFunctions.setEmptyDefaultValue(objIncomeProof2File["fileName"], string.Empty);
            // The second income proof is optional and is validated only when something was
            // uploaded. An empty upload still writes empty name and content over the stored second
            // file below.
            if (!string.IsNullOrEmpty(fileIncomeProof2Str))
            {
                if (!IsPdfValid(fileIncomeProof2Name, System.Text.Encoding.Default.GetBytes(fileIncomeProof2Str)))
                {
                    hdnMsgModalOpen.Value
                      = eKYCconst.setAlertMsg("Oops! Problem with Income Proof file 2 upload", "The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file. Encrypted or corrupted files cannot be processed");
                    return;
                }
            }

            //Wet signature
            ssDataTable dtEkycDocs = garvaNor.ssFunctions.getDataTable("EKYC_documents", "ekycId=@ekycId",
                new Dictionary<string, object> { { "@ekycId", ekycId } }, "");
            bool signatureDone = dtEkycDocs.Rows.Count > 0 && !string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["signatureFileName"]).Trim())
                    && !string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["signatureFileContent"]).Trim());
            // Mirrors showSigPad in Page_Load, so the signature is demanded when its upload
            // section applies. Without the flag and without a stored signature, the check
            // short-circuits before indexing the row.
            bool updateSignatureChecked = Request.QueryString["uploadSignature"] == "1" || signatureDone != true || !Convert.ToString(dtEkycDocs.Rows[0]["signatureFileName"]).Trim().Contains("drawsignature_");
            NameValueCollection objSignatureFile = CommonFunctions.getHttpPostedFileInfo(Request.Files["fileSignature"]);
            string fileSignatureStr = CommonFunctions.setEmptyDefaultValue(objSignatureFile["fileContentEncodingDefault"], string.Empty);
            string fileSignatureName = CommonFunctions.setEmptyDefaultValue(objSignatureFile["fileName"], string.Empty);
            if (updateSignatureChecked)
            {
                if (string.IsNullOrEmpty(fileSignatureStr))
                {
                    hdnMsgModalOpen.Value
                      = eKYCconst.setAlertMsg("Oops! Problem with Wet Signature Image upload", "Please upload your Wet Signature image");
                    return;
                }
                byte[] fileSignatureBytes = System.Text.Encoding.Default.GetBytes(fileSignatureStr);
                float panKb = fileSignatureBytes.Length / 1024f;
                float panMb = panKb / 1024;
                // The limit is bytes/1024 above 10. For example, 12,288 bytes gives 12 and is
                // rejected, while 10,240 bytes gives exactly 10 and passes.
                if (panKb > 10)
                {
                    hdnMsgModalOpen.Value
                      = eKYCconst.setAlertMsg("Oops! Problem with uploading Wet Signature image", "You probably tried to upload a file that is too large! Please do not upload Wet Signature image file that larger than 10 KB.");
                    return;
                }
            }

            // With no documents row, a blank one is appended and keyed by ekycId so the ssReplace
            // calls below have a row to fill.
            if (dtEkycDocs.Rows.Count < 1){ dtEkycDocs.ssAppendBlank(); dtEkycDocs.ssReplace("ekycId", ekycId); }
            dtEkycDocs.ssReplace("IncomePrf", cmbIncomeProof.SelectedItem.Value);
            dtEkycDocs.ssReplace("IncomePrfFileName", fileIncomeProofName);
            dtEkycDocs.ssReplace("IncomePrfFileContent", fileIncomeProofStr);
            dtEkycDocs.ssReplace("IncomePrfFile2Name", fileIncomeProof2Name);
            dtEkycDocs.ssReplace("IncomePrfFile2Content",fileIncomeProof2Str);
            // When the upload section does not apply, the stored signature is left as it is.
            if (updateSignatureChecked)
            {
                dtEkycDocs.ssReplace("signatureFileName", fileSignatureName);
                dtEkycDocs.ssReplace("signatureFileContent", fileSignatureStr);
            }

            //PAN file
            bool isPanCopDone = dtEkycDocs.Rows.Count >= 1 && !string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["panFileContent"]).Trim());
            // These flags are computed after any blank row is appended, so a new row counts as
            // having no files.
            bool isAadhaarCopDone = dtEkycDocs.Rows.Count >= 1 && !string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["AadhaarFileContent"]).Trim());
            bool isAadhaarPhotoDone = dtEkycDocs.Rows.Count >= 1 && !string.IsNullOrEmpty(Convert.ToString(dtEkycDocs.Rows[0]["photoFileContent"]).Trim());
            bool isDigilokerEKYC = "DigiLocker" == Convert.ToString(dtEkycReq.Rows[0]["fetchDataFrom"]).Trim();
            // A PAN upload is required unless the request came from DigiLocker and a PAN file is
            // already stored. The Aadhaar block below uses the same rule.
            if (!isPanCopDone || !isDigilokerEKYC)
            {
                NameValueCollection objPANfile = CommonFunctions.getHttpPostedFileInfo(Request.Files["filePAN"]);
                string filePANstr = CommonFunctions.setEmptyDefaultValue(objPANfile["fileContentEncodingDefault"], string.Empty);
                string filePANname = CommonFunctions.setEmptyDefaultValue(objPANfile["fileName"], string.Empty);
                if (string.IsNullOrEmpty(filePANstr))
                {
                    hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Oops! Problem with uploading PAN card", "Please upload Copy of PAN card");
                    return;
                }
                else if (!IsPdfValid(filePANname, System.Text.Encoding.Default.GetBytes(filePANstr)))
                {
                    hdnMsgModalOpen.Value
                      = eKYCconst.setAlertMsg("Oops! Problem with uploading PAN card", "The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file. Encrypted or corrupted files cannot be processed");
                    return;
                }
                byte[] filePANbytes = System.Text.Encoding.Default.GetBytes(filePANstr);
                float panMb = filePANbytes.Length / 1024f / 1024f;
                // The limit is bytes/1024/1024 above 1. For example, 1,572,864 bytes gives 1.5 and
                // is rejected.
                if (panMb > 1)
                {
                    hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Oops! Problem with uploading copy of PAN Card", "You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.");
                    return;
                }
                dtEkycDocs.ssReplace("panFileName", filePANname);
                dtEkycDocs.ssReplace("panFileContent", filePANstr);
            }

            //Aadhaar file
            if (!isAadhaarCopDone || !isDigilokerEKYC)
            {
                NameValueCollection objAadhaarFile = CommonFunctions.getHttpPostedFileInfo(Request.Files["fileAadhaar"]);
                string fileAadhaarStr = CommonFunctions.setEmptyDefaultValue(objAadhaarFile["fileContentEncodingDefault"], string.Empty);
                string fileAadhaarName = CommonFunctions.setEmptyDefaultValue(objAadhaarFile["fileName"], string.Empty);
                if (string.IsNullOrEmpty(fileAadhaarStr))
                {
                    hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Oops! Problem with uploading copy of Aadhaar Card", "Please upload Copy of Aadhaar card");
                    return;
                }
                else if (!IsPdfValid(fileAadhaarName, System.Text.Encoding.Default.GetBytes(fileAadhaarStr)))
                {
                    hdnMsgModalOpen.Value
                      = eKYCconst.setAlertMsg("Oops! Problem with uploading copy of Aadhaar Card", "The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file. Encrypted or corrupted files cannot be processed");
                    return;
                }
                byte[] fileAadhaarBytes = System.Text.Encoding.Default.GetBytes(fileAadhaarStr);
                float aadhaarpdfMb = fileAadhaarBytes.Length / 1024f / 1024f;
                if (aadhaarpdfMb > 1)
                {
                    hdnMsgModalOpen.Value
                      = eKYCconst.setAlertMsg("Oops! Problem with uploading copy of Aadhaar Card", "You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.");
                    return;
                }
                // Masking runs only when the AADHAARMASK_MODE key reads "1" after trimming. The
                // file name and content were already confirmed non-empty above.
                string maskAadhaar = ssFunctions.GetKeyData("AADHAARMASK_MODE","",0).Trim();
                if (!string.IsNullOrEmpty(fileAadhaarName) && !string.IsNullOrEmpty(fileAadhaarStr) && (maskAadhaar=="1"))
                {
                   // The result is read by position: index 1 is the masked file name and index 2
                   // its base64 content.
                   var maskingResult = CommonFunctions.maskingAadhaarNumberWithTorriRelCloud("EKYC",ekycId,fileAadhaarName,fileAadhaarBytes);
                    string success = maskingResult[0];
                    string maskedFileName = maskingResult[1];
                    string maskedmFile = maskingResult[2];
                    if (!string.IsNullOrEmpty(maskedmFile))
                    {
                        fileAadhaarName = maskedFileName;
                        // The base64 result is decoded and kept as a string through
                        // Encoding.Default, the same form the other uploaded files are stored in.
                        fileAadhaarStr = Encoding.Default.GetString(Convert.FromBase64String(maskedmFile));
                    }
                    else
                    {
                        // An empty masked result stops the save. This message is written directly
                        // with an "Error####" prefix rather than through setAlertMsg.
                        hdnMsgModalOpen.Value = "Error####" + "Error in masking of Aadhaar card. This may be due to the Aadhaar file not being uploaded or an unclear file being provided.";
                        return;
                    }
                }
                dtEkycDocs.ssReplace("AadhaarFileName", fileAadhaarName);
                dtEkycDocs.ssReplace("AadhaarFileContent", fileAadhaarStr);
            }
            // One update saves the income proofs, signature, PAN and Aadhaar changes together.
            dtEkycDocs.ssUpdate();
            // Only a request at "IPV" is moved to "Upload documents". Any other step is kept, and
            // the visitor goes to that step's page.
            if(Convert.ToString(dtEkycReq.Rows[0]["step"]) == "IPV")
            {
                dtEkycReq.ssReplace("step", "Upload documents");
                dtEkycReq.ssUpdate();
                Response.Redirect(eKYCfunctions.getRedirectPage("Upload documents"));
            }
            else Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEkycReq.Rows[0]["step"])));
        }
    }
}
