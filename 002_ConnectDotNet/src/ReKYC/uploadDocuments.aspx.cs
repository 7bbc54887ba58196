/*
 * Shows and processes the document-upload step of a client's re-KYC request. On first load,
 * Page_Load reads the client's open request row and its documents row. From the comma-separated
 * change list, the reactivation flag and the data source, it decides which step links and upload
 * sections to show, fills the client summary from the dtMast session table, and redirects when an
 * earlier step is incomplete. On submit, btnContinueClick_Click rereads the same rows and
 * validates the income proof, signature, PAN and Aadhaar uploads (PDF check through IsPdfValid,
 * size limits, optional Aadhaar masking). It then writes those files into the documents row and
 * moves the request to the eSign step. getAvailableSegments lists the exchange segments with their
 * registration status, which decides whether an income proof section is needed.
 */
using System;
using System.IO;
using System.Web;
using System.Data;
using garvaNor;
using System.Web.UI;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Connect_DotNet.eKYC;
using System.Drawing.Imaging;
using System.Linq;

namespace Connect_DotNet.ReKYC
{
    public partial class uploadDocuments : System.Web.UI.Page
    {
        /// <summary>
        /// All display setup happens only on the first GET; a postback skips it and is handled by
        /// the button click handler.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            
            if (!Page.IsPostBack)
            {
                // Takes the client's request whose status is not 2; if several rows match, only
                // the first is used everywhere below.
                ssDataTable dtReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + Convert.ToString(ssApp.oApp.SessionVars.Subcd).Replace("'", "''") + "' AND status<>2", "");
                // Without a request or the dtMast session table the summary cannot be built, so
                // the client is sent back; Response.Redirect(url) ends the response, so the
                // Rows[0] reads below never run on an empty table.
                if (dtReq.Rows.Count < 1 || Session["dtMast"] == null)
                    Response.Redirect("ConfirmDetails.aspx");

                string requestId = Convert.ToString(dtReq.Rows[0]["requestId"]);
                string step = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
                bool reactivationReq = Convert.ToBoolean(dtReq.Rows[0]["reactivationReq"]);
                string changes = Convert.ToString(dtReq.Rows[0]["changes"]).Trim();
                string fetchDataFrom = Convert.ToString(dtReq.Rows[0]["fetchDataFrom"]).Trim();
                string status = Convert.ToString(dtReq.Rows[0]["status"]);
                divPreviousSteps.Style["display"] = "block";
                divSignature.Style["display"] = "block";
                // KRA-related work (PAN/Aadhaar copies, photo capture, DigiLocker and manual
                // links) is needed for every reactivation and otherwise only when
                // ReKYCFunctions.isKRAChanges accepts the change list.
                bool isKRAChanges = reactivationReq || ReKYCFunctions.isKRAChanges(changes);

                // The link back to choosing parameters is offered only while the request status is
                // 0 or 3.
                if (status == "0" || status == "3")
                    hlinkChooseParameters.Style["display"] = "block";
                else
                    hlinkChooseParameters.Style["display"] = "none";

                // Split plus Contains matches whole list items exactly, so "Bank,Mobile" shows the
                // contact link but an item with stray spaces would not match.
                if (changes.Split(',').Contains("Mobile") || changes.Split(',').Contains("Email") || reactivationReq)
                    hlinkContact.Style["display"] = "block";
                else
                    hlinkContact.Style["display"] = "none";

                if (isKRAChanges && fetchDataFrom == "DigiLocker")
                    hlinkDigiLocker.Style["display"] = "block";
                else
                    hlinkDigiLocker.Style["display"] = "none";

                // The manual-processing link appears only for manually sourced KRA changes that
                // touch Address or DOB.
                if (isKRAChanges && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") || changes.Split(',').Contains("DOB")))
                    hlinkManuallyProcessing.Style["display"] = "block";
                else
                    hlinkManuallyProcessing.Style["display"] = "none";

                // Label text: "Address,DOB" gives "Address|DOB", "Address" alone gives "Address",
                // and every other case, including ones where the link is hidden, falls back to
                // "DOB".
                if (isKRAChanges && fetchDataFrom == "Manually" && (changes.Split(',').Contains("Address") && changes.Split(',').Contains("DOB")))
                    spanManuallyProcessing.InnerHtml = "Address|DOB";
                else if (isKRAChanges && fetchDataFrom == "Manually" && changes.Split(',').Contains("Address"))
                    spanManuallyProcessing.InnerHtml = "Address";
                else
                    spanManuallyProcessing.InnerHtml = "DOB";

                // The photo section is always visible; only the capture-photo link depends on KRA
                // changes.
                if (isKRAChanges)
                {
                    divPhoto.Style["display"] = "block";
                    hlinkCapturePhoto.Style["display"] = "block";
                    
                }
                else
                {
                    divPhoto.Style["display"] = "block";
                    hlinkCapturePhoto.Style["display"] = "none";
                }

                // These three are comma-joined segment lists: active segments, segments selected
                // in the request, and selected segments that are not yet active.
                string availableSegments = "";
                string modifySegments = "";
                string includingNonSegments = "";
                bool includingNonSegmentNew = false;
                if (changes.Split(',').Contains("Segments"))
                {
                    DataTable dtRealExchanges = getAvailableSegments();
                    foreach (DataRow dtRealExchange in dtRealExchanges.Rows)
                    {
                        // One row comes back per exchange, so the same segment can repeat; it is
                        // added once, using a substring test on the joined list.
                        if (Convert.ToString(dtRealExchange["status"]) == "Active" && !availableSegments.Contains(Convert.ToString(dtRealExchange["segment"])))
                            availableSegments += (string.IsNullOrEmpty(availableSegments) ? "" : ",") + Convert.ToString(dtRealExchange["segment"]);
                    }

                    //Equity,Derivative,Currency,Commodity,MF,SLB
                    ssDataTable dtRekycSegments = ssFunctions.getDataTable("REKYC_SEGMENTS", "requestId='" + requestId.Replace("'", "''") + "'", "");
                    // The first REKYC_SEGMENTS row holds one boolean per segment, and the selected
                    // ones are joined in a fixed order; e.g. Equity and MF set gives "Equity,MF".
                    if (dtRekycSegments.Rows.Count > 0)
                    {
                        DataRow drRekySegments = dtRekycSegments.Rows[0];
                        bool Equity = Convert.ToBoolean(drRekySegments["Equity"]);
                        bool Derivative = Convert.ToBoolean(drRekySegments["Derivative"]);
                        bool Currency = Convert.ToBoolean(drRekySegments["Currency"]);
                        bool Commodity = Convert.ToBoolean(drRekySegments["Commodity"]);
                        bool MF = Convert.ToBoolean(drRekySegments["MF"]);
                        bool SLB = Convert.ToBoolean(drRekySegments["SLB"]);

                        if (Equity) 
                            modifySegments += (string.IsNullOrEmpty(modifySegments) ? "" : ",") + "Equity";
                        if (Derivative) 
                            modifySegments += (string.IsNullOrEmpty(modifySegments) ? "" : ",") + "Derivative";
                        if (Currency) 
                            modifySegments += (string.IsNullOrEmpty(modifySegments) ? "" : ",") + "Currency";
                        if (Commodity) 
                            modifySegments += (string.IsNullOrEmpty(modifySegments) ? "" : ",") + "Commodity";
                        if (MF)
                            modifySegments += (string.IsNullOrEmpty(modifySegments) ? "" : ",") + "MF";
                        if (SLB)
                            modifySegments += (string.IsNullOrEmpty(modifySegments) ? "" : ",") + "SLB";
                    }

                    // An empty modifySegments splits into one empty string, which the
                    // IsNullOrEmpty check skips; e.g. available "Equity,Derivative" and selected
                    // "Equity,Commodity" leave includingNonSegments as "Commodity".
                    string[] modifySegs = modifySegments.Split(',');
                    foreach (string modifySeg in modifySegs)
                    {
                        if (!string.IsNullOrEmpty(modifySeg))
                            if (!availableSegments.Contains(modifySeg) && !includingNonSegments.Contains(modifySeg))
                                includingNonSegments += (string.IsNullOrEmpty(includingNonSegments) ? "" : ",") + modifySeg;
                    }
                }

                // Income proof is offered both for an Income change and when any newly selected
                // segment is not already active.
                if (changes.Split(',').Contains("Income") || !string.IsNullOrEmpty(includingNonSegments.Trim()))
                {
                    divIncomeProof.Style["display"] = "block";
                    hlinkIncomeProfile.Style["display"] = "block";
                }
                else
                {
                    divIncomeProof.Style["display"] = "none";
                    hlinkIncomeProfile.Style["display"] = "none";
                }

                if (changes.Split(',').Contains("Segments"))
                    hlinkTradingPreference.Style["display"] = "block";
                else
                    hlinkTradingPreference.Style["display"] = "none";

                if (changes.Split(',').Contains("Bank"))
                    hlinkBankDetails.Style["display"] = "block";
                else
                    hlinkBankDetails.Style["display"] = "none";

                if (changes.Split(',').Contains("Nomination"))
                    hlinkNomination.Style["display"] = "block";
                else
                    hlinkNomination.Style["display"] = "none";

                if (changes.Split(',').Contains("DP") || changes.Split(',').Contains("DDPI"))
                    hlinkDematAccount.Style["display"] = "block";
                else
                    hlinkDematAccount.Style["display"] = "none";

                if (changes.Split(',').Contains("Authorized Representative"))
                    hlinkAuthorizedRepresentative.Style["display"] = "block";
                else
                    hlinkAuthorizedRepresentative.Style["display"] = "none";

                // Both copy-upload sections start hidden and are re-shown below only when KRA
                // changes need them.
                divPANfile.Style["display"] = "none";
                divAadhaarFile.Style["display"] = "none";
                
                //Show Current User Photo & Aadhaar Photo
                ssDataTable dtDoc = ssFunctions.getDataTable("REKYC_documents", "requestId='" + requestId.Replace("'", "''") + "'", "");
                // isESigned only means the documents row holds non-empty signature content,
                // whether drawn or uploaded.
                bool isESigned = dtDoc.Rows.Count >= 1 && !string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["signatureFileContent"]).Trim());
                bool uploadSign = Request.QueryString["uploadSignature"] == "1" || isESigned == false;
                // Rows[0] is read only when uploadSign is false, which needs isESigned true and
                // therefore a documents row; the section is hidden only for a stored signature
                // whose file name contains "drawsignature_" and no uploadSignature=1 request.
                bool uploadSignNew = uploadSign || !Convert.ToString(dtDoc.Rows[0]["signatureFileName"]).Trim().Contains("drawsignature_");
                if (!uploadSignNew)
                    divSignature.Style["display"] = "none";
                // May redirect according to the stored step; here its result is ignored and
                // loading continues if it returns.
                ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl, isESigned);

                // Placeholder images stay unless the documents row has photo content.
                ImgAadhaar.Src = "../ekyc/images/photo-not-available.png";
                ImgLivePhotoCaptured.Src = "../ekyc/images/photo-not-available.png";
                if (dtDoc.Rows.Count > 0)
                {
                    // File content is held as a string; Encoding.Default.GetBytes turns it back
                    // into bytes before Base64 encoding for an inline image source.
                    if (!string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["photoFileContent"]).Trim()))
                        ImgAadhaar.Src = "data:image/png;base64;base64," + Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dtDoc.Rows[0]["photoFileContent"])));

                    if (!string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["capturePhotoFileContent"]).Trim()))
                        ImgLivePhotoCaptured.Src = "data:image/png;base64;base64," + Convert.ToBase64String(Encoding.Default.GetBytes(Convert.ToString(dtDoc.Rows[0]["capturePhotoFileContent"])));

                    // These indicators show which documents are already stored, so the client
                    // knows a new upload is optional.
                    if (!string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["signatureFileContent"]).Trim()))
                        spanFileSignature.Style["display"] = "block";
                    else
                        spanFileSignature.Style["display"] = "none";

                    if (!string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["IncomePrfFileContent"]).Trim()))
                        spanFileIncomeProof.Style["display"] = "block";
                    else
                        spanFileIncomeProof.Style["display"] = "none";

                    if (!string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["panFileContent"]).Trim()))
                        spanFilePAN.Style["display"] = "block";
                    else
                        spanFilePAN.Style["display"] = "none";

                    if (!string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["AadhaarFileContent"]).Trim()))
                        spanFileAadhaar.Style["display"] = "block";
                    else
                        spanFileAadhaar.Style["display"] = "none";
                }

                // The documents row and the DigiLocker flag are also reused for the PAN and
                // Aadhaar sections below.
                bool fetchFromDL = fetchDataFrom == "DigiLocker" ? true : false;
                bool isDocsExist = dtDoc.Rows.Count > 0;
                if (isDocsExist)
                {
                    bool isUploaded = (!string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["AadhaarFileContent"]).Trim()) && !string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["photoFileContent"]).Trim())) ? true : false;
                    // With DigiLocker as the source, a documents row missing either the Aadhaar
                    // file or the photo sends the client back to the DigiLocker step.
                    if (fetchFromDL && !isUploaded)
                    {
                        Response.Redirect(ReKYCFunctions.getRedirectPage("DigiLockerKYC"));
                    }
                }

                #region "PAN File Upload"
                // The PAN upload is shown for KRA changes unless DigiLocker already supplied a PAN
                // file; the earlier || terms short-circuit, so Rows[0] is not read when no
                // documents row exists.
                if ((!fetchFromDL || !isDocsExist || string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["panFileContent"]).Trim())) && isKRAChanges)
                    divPANfile.Style["display"] = "block";
                else
                    divPANfile.Style["display"] = "none";
                #endregion

                #region "Aadhaar File Upload"
                DataTable dtMast = this.Session["dtMast"] as DataTable;
                // Master data for the summary comes from the first dtMast row, which was checked
                // for existence in session above.
                string panNo = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
                string UID = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
                // Keeps the last four characters behind eight x's, e.g. "123456789012" becomes
                // "xxxxxxxx9012"; a value of four characters or fewer does not match and is
                // returned unchanged.
                string maskedAadhaarNo = System.Text.RegularExpressions.Regex.Replace(UID, @"^.+(....$)", @"xxxxxxxx$1");

                // For DigiLocker-sourced KRA changes, an empty aadhaarNo on the request means the
                // DigiLocker step has not finished, so the client is redirected there.
                string aadhaarNumber = Convert.ToString(dtReq.Rows[0]["aadhaarNo"]).Trim();
                if (isKRAChanges && string.IsNullOrEmpty(aadhaarNumber) && fetchFromDL)
                {
                    Response.Redirect(ReKYCFunctions.getRedirectPage("DigiLockerKYC"));
                    return;
                }
                else if ((!fetchFromDL || !isDocsExist || string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["AadhaarFileContent"]).Trim())) && isKRAChanges)
                {
                    divAadhaarFile.Style["display"] = "block";
                    // The textbox is prefilled with only the last four characters, taken from the
                    // stored number or else the masked UID; e.g. "xxxxxxxx9012" gives "9012".
                    aadhaarNumber = (!string.IsNullOrEmpty(aadhaarNumber)) ? aadhaarNumber : maskedAadhaarNo;
                    txtAadhaarNo.Value = System.Text.RegularExpressions.Regex.Replace(aadhaarNumber.Trim(), @"^.+(....$)", @"$1");

                }
                else
                    divAadhaarFile.Style["display"] = "none";

                spanAadhaarUploadNotes.InnerHtml = "If you’re uploading your Aadhaar card, please ensure:<br/>" +
                    "Combine both sides of the Aadhaar card into a single PDF or image file.<br/>" +
                    "Before uploading, mask (block/blacken) the first 8 digits of your Aadhaar number.<br/>" +
                    "Uploading an unmasked Aadhaar card will result in the rejection of your eKYC request.";
                #endregion

                string applName = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
                // The request's DOB wins unless CommonFunctions.isDateTimeEmpty treats it as
                // empty, in which case the master BIRTH_DATE is shown.
                string appDOB = Convert.ToString(dtReq.Rows[0]["DOB"]).Trim();
                string DOB = Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]).Trim();
                appDOB = CommonFunctions.isDateTimeEmpty(appDOB) ? DOB : appDOB;

                spanUCC.InnerHtml = Convert.ToString(dtReq.Rows[0]["ucc"]).Trim();
                spanPAN.InnerHtml = panNo;
                hFullName.InnerHtml = applName;
                spanAadhaar.InnerHtml = maskedAadhaarNo;
                // Convert.ToDateTime parses with the current culture and throws FormatException on
                // an unparsable value.
                spanDOB.InnerHtml = Convert.ToDateTime(appDOB).ToString("dd-MM-yyyy");

                // Without a stored signature, and without uploadSignature=1 in the query string,
                // the client must first sign on the signature pad page.
                if (!isESigned && Request.QueryString["uploadSignature"] != "1")
                {
                    Response.Redirect("SignaturePad.aspx");
                }
            }
        }

        /// <summary>
        /// Copies GetRealExchangeCursor('') into a temp table, then pairs each exchange row with
        /// the client's registration status as of now. Status becomes "Active" only for an 'ACTIVE'
        /// registration; no match from OUTER APPLY yields "Not Active". The temp table is dropped
        /// in the same batch.
        /// </summary>
        private DataTable getAvailableSegments()
        {
            System.Random random = new System.Random();
            int rnd = random.Next(1000, 9999);
            // The name joins a millisecond timestamp with a random number from 1000 to 9998, since
            // Next excludes its upper bound, so parallel calls do not collide.
            string tmpUserExch = "#tmp_realExchanges" + System.DateTime.Now.ToString("ddMMyyyyHHmmssfff") + rnd.ToString();
            // USE switches to the session's database; a "]" in the name is doubled so it stays
            // inside the brackets.
            string strSQL = @"
                            USE [" + Convert.ToString(ssApp.oApp.SessionVars.cDbName).Replace("]", "]]") + @"]  
                                
                                SELECT *
                                INTO " + tmpUserExch + @"
                                FROM GetRealExchangeCursor ('')

                                select RE.system,
		                               RE.co,
                                    CASE
                                        WHEN CLREG.status='ACTIVE' THEN 'Active'
                                        ELSE 'Not Active'
                                    END AS status,
                                       RE.segment,
                                       RE.RealExchange
	                            from " + tmpUserExch + @" RE 
                                OUTER APPLY dbo.itvfGetClientRegStatus(@subcd,RE.co,getDate()) CLREG

                                drop table " + tmpUserExch + @" ";

            // Runs on the shared application connection; SqlDataAdapter.Fill opens a closed
            // connection and closes it again afterwards.
            SqlDataAdapter da = new SqlDataAdapter(strSQL, ssConnApp.oApp.oDbEngine.oConnection);
            // The client code goes in as the @subcd parameter, which the registration-status
            // function uses for every exchange row.
            da.SelectCommand.Parameters.AddWithValue("@subcd", Convert.ToString(ssApp.oApp.SessionVars.Subcd));
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Only files with a .pdf extension (any case) are checked; any other extension returns
        /// true without inspection. The bytes are written to a timestamped temp file under
        /// BASE_FOLDER\ReKYC\temp from shrdbms_web.ini, checked by pdfModification.IsPdfValid, and
        /// the file is deleted.
        /// </summary>
        private bool IsPdfValid(string fileName, byte[] fileBytes)
        {
            string tempFilePath;

            INIFile iniFile = new INIFile("shrdbms_web.ini");
            string _RekycBaseDirPath = iniFile.Read("KYC", "BASE_FOLDER");
            string _RekycTempFolder = CommonFunctions.getFolder(_RekycBaseDirPath + "\\ReKYC\\temp");

            // Path.GetFileName drops any directory part that came with the posted name, so the
            // temp file stays inside the temp folder.
            tempFilePath = _RekycTempFolder + "\\" + System.DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(fileName);

            if (Path.GetExtension(tempFilePath).ToLower() == ".pdf".ToLower())
            {
                System.IO.File.WriteAllBytes(tempFilePath, fileBytes);
                bool isPdfValid = pdfModification.IsPdfValid(tempFilePath);
                System.IO.File.Delete(tempFilePath);
                return isPdfValid;
            }
            else
                return true;

        }

        /// <summary>
        /// Validates in order: income proof, signature, PAN copy, then Aadhaar copy. Any failure
        /// puts a message in hdnMsgModalOpen and returns before ssUpdate is called, so the request
        /// step does not advance.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            ssDataTable dtReq = ssFunctions.getDataTable("REKYC_REQUESTS", "subcd='" + Convert.ToString(ssApp.oApp.SessionVars.Subcd).Replace("'", "''") + "' AND status<>2", "");
            if (dtReq.Rows.Count < 1)
                Response.Redirect("ConfirmDetails.aspx");

            string requestId = Convert.ToString(dtReq.Rows[0]["requestId"]);
            string step = Convert.ToString(dtReq.Rows[0]["step"]).Trim();
            bool reactivationReq = Convert.ToBoolean(dtReq.Rows[0]["reactivationReq"]);
            string changes = Convert.ToString(dtReq.Rows[0]["changes"]).Trim();
            string inactiveDuration = Convert.ToString(dtReq.Rows[0]["inactiveDuration"]).Trim();
            string fetchDataFrom = Convert.ToString(dtReq.Rows[0]["fetchDataFrom"]).Trim();
            bool isKRAChanges = reactivationReq || ReKYCFunctions.isKRAChanges(changes);

            ssDataTable dtDoc = ssFunctions.getDataTable("REKYC_documents", "requestId='" + requestId.Replace("'", "''") + "'", "");
            // Unlike Page_Load, a true result here stops the handler, because a redirect has been
            // issued.
            if (ReKYCFunctions.redirectToLastPage(Response, step, Request.RawUrl, (dtDoc.Rows.Count > 0)))
                return;

            // Each upload is read as a file name plus content encoded with Encoding.Default, and
            // missing values become empty strings.
            var docIncomeProof = CommonFunctions.getHttpPostedFileInfo(Request.Files["IncomeProofFile"]);
            string fileIncomeProofContent = CommonFunctions.setEmptyDefaultValue(docIncomeProof["fileContentEncodingDefault"], string.Empty);
            string fileIncomeProofName = CommonFunctions.setEmptyDefaultValue(docIncomeProof["fileName"], string.Empty);

            // isExist records whether any new file reached dtDoc. The other flags describe what
            // the stored row already holds, so a missing upload is accepted when a stored copy
            // exists.
            bool IsUploaded = false;
            bool isExist = false;
            bool isIncomePrfExist = false;
            bool isESigned = false;
            bool isPancopyExist = false;
            bool isAadharcopyExist = false;

            if (dtDoc.Rows.Count > 0)
            {
                isESigned = !string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["signatureFileContent"]).Trim());
                isIncomePrfExist = !string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["IncomePrfFileContent"]).Trim());
                isPancopyExist = !string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["panFileContent"]).Trim());
                isAadharcopyExist = !string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["AadhaarFileContent"]).Trim());
            }

            // Income proof is mandatory only for an Income change with none stored; segment-driven
            // display in Page_Load does not make it required here.
            if (string.IsNullOrEmpty(fileIncomeProofContent) && changes.Split(',').Contains("Income")  && !isIncomePrfExist)
            {
                hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Error", "Please upload Income proof");
                return;
            }

            string fileIncomeProofContent2 = "";
            string fileIncomeProofName2 = "";
            if (!string.IsNullOrEmpty(fileIncomeProofContent))
            {
                isExist = true;
                // An invalid income PDF is rejected only for an Income change; otherwise the file
                // continues to be saved.
                if (!IsPdfValid(fileIncomeProofName, Encoding.Default.GetBytes(fileIncomeProofContent)) && changes.Split(',').Contains("Income"))
                {
                    hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Oops! Problem with Income Proof file upload", "The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file. Encrypted or corrupted files cannot be processed");
                    return;
                }
                #region Income Proof 2

                // The second income file is read only when a first one was posted; it is optional
                // and checked only for an Income change.
                var docIncomeProofFile2 = CommonFunctions.getHttpPostedFileInfo(Request.Files["IncomeProofFile2"]);
                fileIncomeProofContent2 = CommonFunctions.setEmptyDefaultValue(docIncomeProofFile2["fileContentEncodingDefault"], string.Empty);
                fileIncomeProofName2 = CommonFunctions.setEmptyDefaultValue(docIncomeProofFile2["fileName"], string.Empty);

                if (!string.IsNullOrEmpty(fileIncomeProofContent2) && changes.Split(',').Contains("Income"))
                {
                    if (!IsPdfValid(fileIncomeProofName2, Encoding.Default.GetBytes(fileIncomeProofContent2)))
                    {
                        hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Oops! Problem with Income Proof file 2 upload", "The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file. Encrypted or corrupted files cannot be processed");
                        return;
                    }
                }
                #endregion
            }

            #region Signature
            var docSignature = CommonFunctions.getHttpPostedFileInfo(Request.Files["fileSignature"]);
            string fileSignatureContent = CommonFunctions.setEmptyDefaultValue(docSignature["fileContentEncodingDefault"], string.Empty);
            string fileSignatureName = CommonFunctions.setEmptyDefaultValue(docSignature["fileName"], string.Empty);

            // A signature upload is required unless the documents row already has one.
            if (string.IsNullOrEmpty(fileSignatureContent) && !isESigned)
            {
                hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Error", "Please upload your Wet Signature image");
                return;
            }
            #endregion

            if (!string.IsNullOrEmpty(fileSignatureContent))
            {
                isExist = true;
                byte[] bytes = Encoding.Default.GetBytes(fileSignatureContent);
                // The limit is on raw bytes: 30,720 bytes is exactly 30 KB and passes, while
                // 30,721 bytes is rejected.
                float fileSizeInKB = bytes.Length / 1024f;
                float fileSizeInMB = fileSizeInKB / 1024f;

                if (fileSizeInKB > 30)
                {
                    hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Error", "Error in uploading Wet Signature image. You probably tried to upload a file that is too large! Please do not upload Wet Signature image file that larger than 30 KB.");
                    return;
                }
            }

            // A request without a documents row gets a new blank row keyed by requestId before any
            // file is written.
            if (dtDoc.Rows.Count < 1)
            {
                dtDoc.ssAppendBlank();
                dtDoc.ssReplace("requestId", requestId);
            }

            if (!string.IsNullOrEmpty(fileIncomeProofContent))
            {
                isExist = true;
                // The second file's name and content are written even when empty, so a new first
                // income proof also replaces any stored second file.
                dtDoc.ssReplace("IncomePrf", cmbIncomeProof.SelectedItem.Value);
                dtDoc.ssReplace("IncomePrfFileName", fileIncomeProofName);
                dtDoc.ssReplace("IncomePrfFileContent", fileIncomeProofContent);
                dtDoc.ssReplace("IncomePrfFile2Name", fileIncomeProofName2);
                dtDoc.ssReplace("IncomePrfFile2Content", fileIncomeProofContent2);

            }

            if (!string.IsNullOrEmpty(fileSignatureContent))
            {
                isExist = true;
                dtDoc.ssReplace("signatureFileName", fileSignatureName);
                dtDoc.ssReplace("signatureFileContent", fileSignatureContent);
            }



            // These are read after the income and signature writes and reflect the stored row, or
            // the blank new row; for PAN and Aadhaar this is the same state as at page load.
            bool isPanFileExist = dtDoc.Rows.Count >= 1 && !string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["panFileContent"]).Trim());
            bool isAadhaarFileExist = dtDoc.Rows.Count >= 1 && !string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["AadhaarFileContent"]).Trim());

            bool isLivePhotoExist = dtDoc.Rows.Count >= 1 && !string.IsNullOrEmpty(Convert.ToString(dtDoc.Rows[0]["photoFileContent"]).Trim());

            bool fetchFromDL = fetchDataFrom == "DigiLocker" ? true : false;
            
            // Mirrors Page_Load: the PAN copy is processed for KRA changes unless DigiLocker
            // already supplied a PAN file.
            if ((!isPanFileExist || !fetchFromDL) && isKRAChanges)
            {
                #region "PAN File Upload"
                var docPAN = CommonFunctions.getHttpPostedFileInfo(Request.Files["filePAN"]);
                var filePANContent = CommonFunctions.setEmptyDefaultValue(docPAN["fileContentEncodingDefault"], string.Empty);
                var filePANName = CommonFunctions.setEmptyDefaultValue(docPAN["fileName"], string.Empty);

                if (string.IsNullOrEmpty(filePANContent) && !isPancopyExist)
                {
                    hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Error", "Please upload Copy of PAN card");
                    return;
                }

                if (!string.IsNullOrEmpty(filePANContent))
                {
                    isExist = true;
                    if (!IsPdfValid(filePANName, Encoding.Default.GetBytes(filePANContent)))
                    {
                        hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Oops! Problem with uploading PAN card", "The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file. Encrypted or corrupted files cannot be processed");
                        return;
                    }

                    byte[] bytesPAN = Encoding.Default.GetBytes(filePANContent);
                    float fileSizeInKB = bytesPAN.Length / 1024f;
                    float fileSizeInMB = fileSizeInKB / 1024f;

                    // Files over 1 MB are rejected, e.g. 1,048,577 bytes gives slightly more than
                    // 1.0 MB; 1,048,576 bytes passes.
                    if (fileSizeInMB > 1)
                    {
                        hdnMsgModalOpen.Value = "Error" + "####" + "Error in uploading copy of PAN card. You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                        return;
                    }

                    dtDoc.ssReplace("panFileName", filePANName);
                    dtDoc.ssReplace("panFileContent", filePANContent);
                }

                #endregion
            }

            if ((!isAadhaarFileExist || !fetchFromDL) && isKRAChanges)
            {
                #region "Aadhaar File Upload"
                var docAadhaar = CommonFunctions.getHttpPostedFileInfo(Request.Files["fileAadhaar"]);
                var fileAadhaarContent = CommonFunctions.setEmptyDefaultValue(docAadhaar["fileContentEncodingDefault"], string.Empty);
                var fileAadhaarName = CommonFunctions.setEmptyDefaultValue(docAadhaar["fileName"], string.Empty);

                if (string.IsNullOrEmpty(fileAadhaarContent) && !isAadharcopyExist)
                {
                    hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Error", "Please upload Copy of Aadhaar card");
                    return;
                }

                // The last four digits are required whenever this section runs, even if an Aadhaar
                // copy is already stored.
                if (string.IsNullOrEmpty(txtAadhaarNo.Value))
                {
                    hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Oops! Problem with aadhaar number", "Please enter last 4 digits of Aadhaar number.");
                    return;
                }

                if (!string.IsNullOrEmpty(fileAadhaarContent))
                {
                    isExist = true;
                    if (!IsPdfValid(fileAadhaarName, Encoding.Default.GetBytes(fileAadhaarContent)))
                    {
                        hdnMsgModalOpen.Value = eKYCconst.setAlertMsg("Oops! Problem with uploading copy of Aadhaar Card", "The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file. Encrypted or corrupted files cannot be processed");
                        return;
                    }

                    byte[] bytesAadhaar = Encoding.Default.GetBytes(fileAadhaarContent);
                    float fileSizeInKB = bytesAadhaar.Length / 1024f;
                    float fileSizeInMB = fileSizeInKB / 1024f;

                    if (fileSizeInMB > 1)
                    {
                        hdnMsgModalOpen.Value = "Error" + "####" + "Error in uploading copy of Aadhaar card. You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                        return;
                    }

                    #region Masking
                    // Masking runs only when the AADHAARMASK_MODE key reads "1"; otherwise the
                    // upload is stored as posted.
                    string maskingMode = ssFunctions.GetKeyData("AADHAARMASK_MODE", "", 0).Trim();
                    if (!string.IsNullOrEmpty(fileAadhaarName) && !string.IsNullOrEmpty(fileAadhaarContent) && maskingMode == "1")
                    {
                        // The result holds three strings: a uid, a file name and Base64 content.
                        // Empty content aborts the save; otherwise the decoded bytes are mapped
                        // back through Encoding.Default to the same string form as other uploads.
                        var aadhar = CommonFunctions.maskingAadhaarNumberWithTorriRelCloud("REKYC", requestId, fileAadhaarName, bytesAadhaar);
                        string uid = aadhar[0];
                        string fileName = aadhar[1];
                        string bytes = aadhar[2];

                        if (!string.IsNullOrEmpty(bytes))
                        {
                            fileAadhaarName = fileName;
                            fileAadhaarContent = System.Text.Encoding.Default.GetString(Convert.FromBase64String(bytes));
                        }
                        else
                        {
                            hdnMsgModalOpen.Value = "Error" + "####" + "Error in masking of Aadhaar card. This may be due to the Aadhaar file not being uploaded or an unclear file being provided.";
                            return;
                        }
                    }
                    #endregion

                    dtDoc.ssReplace("AadhaarFileName", fileAadhaarName);
                    dtDoc.ssReplace("AadhaarFileContent", fileAadhaarContent);
                }
                #endregion
            }

            // The documents row is written only when a new file was placed into it.
            if (isExist) dtDoc.ssUpdate();
            // For non-DigiLocker KRA changes the number is stored as eight x's plus the typed
            // digits, e.g. "9012" gives "xxxxxxxx9012", the same shape Page_Load reads back into
            // the textbox.
            if (!fetchFromDL && isKRAChanges) dtReq.ssReplace("aadhaarNo", "xxxxxxxx" + txtAadhaarNo.Value.Trim());
            // Moving the request to eSign and clearing RejectStep makes later step checks route
            // the client forward; the redirect follows the save.
            dtReq.ssReplace("step", "eSign");
            dtReq.ssReplace("RejectStep", "");
            dtReq.ssUpdate();
            Response.Redirect(ReKYCFunctions.getRedirectPage("eSign"));
        }

        /// <summary>
        /// Page controls from the markup, bound by matching ID; the handlers above only toggle
        /// their display style, set their content or read their values.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnMsgModalOpen;
        protected System.Web.UI.WebControls.DropDownList cmbIncomeProof;
        protected System.Web.UI.HtmlControls.HtmlImage ImgAadhaar;
        protected System.Web.UI.HtmlControls.HtmlImage ImgLivePhotoCaptured;
        protected System.Web.UI.HtmlControls.HtmlInputText txtAadhaarNo;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkAuthorizedRepresentative;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkBankDetails;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkCapturePhoto;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkChooseParameters;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkContact;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkDematAccount;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkDigiLocker;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkIncomeProfile;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkManuallyProcessing;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkNomination;
        protected System.Web.UI.HtmlControls.HtmlAnchor hlinkTradingPreference;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divAadhaarFile;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divIncomeProof;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divPANfile;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divPhoto;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divPreviousSteps;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divSignature;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaarUploadNotes;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanFileAadhaar;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanFileIncomeProof;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanFilePAN;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanFileSignature;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanManuallyProcessing;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
        protected System.Web.UI.HtmlControls.HtmlGenericControl spanUCC;
        protected System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
    }
}
