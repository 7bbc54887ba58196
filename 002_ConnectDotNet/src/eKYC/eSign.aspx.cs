/*
 * Runs the e-sign step of the account-opening flow. Every request, postbacks included, first
 * re-checks that the earlier steps are complete: the request record, the brokerage scheme, the IPV
 * video and the bank validation. If one is not, it redirects to the first unfinished page;
 * otherwise it renders the terms HTML. The Continue button acts as a three-stage switch driven by
 * a hidden field. Stage 0 builds the PDF from a Word template, stage 1 streams it for preview, and
 * stage 2 merges a stamp PDF into it and redirects to signing. The PDF and coordinates paths are
 * carried between these postbacks in session state, so stage 0 must run first.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Newtonsoft.Json;
using garvaNor;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Threading;
using System.IO;

using System.Text;

namespace Connect_DotNet.eKYC
{
    public partial class eSign : System.Web.UI.Page
    {
        /// <summary>
        /// Page controls referenced by the code-behind; only the hidden fields below carry data
        /// between browser and server.
        /// </summary>
        protected HtmlForm form1;
        protected HtmlGenericControl divPreviewPDF;
        protected System.Web.UI.WebControls.Button btnContinueClick;
        /// <summary>
        /// Holds "0", "1" or "2" and selects which stage btnContinueClick_Click runs.
        /// </summary>
        protected HtmlInputHidden hdnBtnContinueClicked;
        /// <summary>
        /// Receives user-facing errors as a heading and a message joined by "####".
        /// </summary>
        protected HtmlInputHidden hdnMsgModalOpen;
        protected HtmlGenericControl divReloadPage;
        protected HtmlGenericControl divMainModalContent;
        protected HtmlGenericControl divLoading;
        protected HtmlGenericControl divtermsandconditionsHTML;
        /// <summary>
        /// Browser-supplied location and time; stage 0 refuses to build the PDF unless all three
        /// are present.
        /// </summary>
        protected HtmlInputHidden hdnLatitude;
        protected HtmlInputHidden hdnLongitude;
        protected HtmlInputHidden hdnTimestamp;

        /// <summary>
        /// Acts as a gate for every request. Each failed check calls Response.Redirect, which ends
        /// the response, so later checks and the click handler never run for an incomplete
        /// application.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The PDF preview and modal start hidden on every request; stage 0 re-shows them after
            // a successful build.
            divMainModalContent.Style.Add("display", "none");
            divPreviewPDF.Style.Add("display", "none");

            ekycId = Convert.ToString(Session["ekycId"]);
            if (string.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");

            // The same request row is read again in generatePDF, so changes made elsewhere between
            // postbacks are picked up.
            ssDataTable dtEkycRequest = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEkycRequest.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");


            // A scheme is only required when at least one brokerage row with a non-empty BasketCd
            // exists. If the table yields no such rows, the scheme check is skipped entirely.
            string sSQL = "SELECT * FROM " + ssConnApp.oApp.cAdminDbName + ".dbo.EKYCBRKG WHERE BasketCd<>''";
            var cmd1 = new SqlCommand(sSQL, ssConnApp.oApp.oDbEngine.oConnection);
            // A timeout of 0 lets the query wait indefinitely.
            cmd1.CommandTimeout = 0;
            var da = new SqlDataAdapter(cmd1);
            DataTable dt1 = new DataTable();
            da.Fill(dt1);
            if (dt1.Rows.Count > 0 && string.IsNullOrEmpty(Convert.ToString(dtEkycRequest.Rows[0]["brokerageScheme"]).Trim()))
            {
                Response.Redirect("brokerageScheme.aspx");
            }

            // Only the first IPV row is consulted; a missing row and a blank videoFileName both
            // send the user back to IPV.aspx.
            ssDataTable dtIPV = ssFunctions.getDataTable("EKYC_IPV", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } });
            string IPVvideoFileName = "";
            if (dtIPV.Rows.Count > 0)
                IPVvideoFileName = Convert.ToString(dtIPV.Rows[0]["videoFileName"]).Trim();

            if (string.IsNullOrEmpty(IPVvideoFileName))
            {
                Response.Redirect("IPV.aspx");
            }

            ssDataTable dtEKYC_Banks = ssFunctions.getDataTable("EKYC_Banks", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } });


            // Validation passes in one of two ways. A bank validated through the API passes only
            // when apiSuccess is true. A manually verified bank passes only when both the proof
            // file name and its content are non-blank. No bank row at all counts as a failure.
            bool validationSuccess = false;
            if (dtEKYC_Banks.Rows.Count > 0)
            {
                bool apiValidation = Convert.ToBoolean(dtEKYC_Banks.Rows[0]["apiValidation"]);
                bool apiSuccess = Convert.ToBoolean(dtEKYC_Banks.Rows[0]["apiSuccess"]);
                if (apiValidation)
                {
                    validationSuccess = apiSuccess;
                }
                else
                {
                    string verificationFileName = Convert.ToString(dtEKYC_Banks.Rows[0]["verificationFileName"]).Trim();
                    string verificationFileContent = Convert.ToString(dtEKYC_Banks.Rows[0]["verificationFileContent"]).Trim();
                    validationSuccess = !string.IsNullOrEmpty(verificationFileName) && !string.IsNullOrEmpty(verificationFileContent);
                }
            }

            if (!validationSuccess)
            {
                Response.Redirect("addBank.aspx");
            }


            // The upper-cased full name is HTML-encoded before insertion because the finished
            // template is assigned to InnerHtml.
            string fullName = CommonFunctions.getFullName(Convert.ToString(dtEkycRequest.Rows[0]["firstName"]).Trim(), (Convert.ToString(dtEkycRequest.Rows[0]["middleName"]).Trim()), (Convert.ToString(dtEkycRequest.Rows[0]["lastName"]).Trim())).ToUpper();

            // The template's head and body wrapper is replaced first, so the result can sit inside
            // the page's div.
            string termsandcondition = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("EKYC_TERMS", false));
            termsandcondition = eKYCfunctions.replaceTemplateVar(termsandcondition, "eKycId", ekycId);
            termsandcondition = eKYCfunctions.replaceTemplateVar(termsandcondition, "Name", System.Web.HttpUtility.HtmlEncode(fullName));
            // The broker name is the descr column of the colist row whose co equals "01".
            termsandcondition = eKYCfunctions.replaceTemplateVar(termsandcondition, "BrokerName", ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object>() { { "@co", "01" } }));
            divtermsandconditionsHTML.InnerHtml = termsandcondition;
        }



        /// <summary>
        /// Stage 0 runs only when the hidden field is "0". The later "1" and "2" checks then fall
        /// through for that same click, so one postback performs exactly one stage.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            if (hdnBtnContinueClicked.Value == "0")
            {
                // Building stops unless latitude, longitude and timestamp are all non-empty. On
                // failure the reload panel is shown instead of the preview.
                if (!(!string.IsNullOrEmpty(hdnLatitude.Value) && !string.IsNullOrEmpty(hdnLongitude.Value)) || string.IsNullOrEmpty(hdnTimestamp.Value))
                {
                    hdnMsgModalOpen.Value = "Error: Location permission denied####Please allow location permission to access your current location.";
                    divMainModalContent.Style.Add("display", "none");
                    divPreviewPDF.Style.Add("display", "none");
                    divReloadPage.Style.Add("display", "block");
                    return;
                }


                // The preview is displayed even if generatePDF wrote an error into
                // hdnMsgModalOpen.
                generatePDF();
                divMainModalContent.Style.Add("display", "block");
                divPreviewPDF.Style.Add("display", "block");
            }

            if (hdnBtnContinueClicked.Value == "1")
            {
                Response.Clear();
                Response.ContentType = "application/octet-stream";
                Response.AddHeader("Content-Disposition", "attachment; filename=\"preview.pdf\"");
                // The PDF is sent as a download named preview.pdf, using the path saved in session
                // by generatePDF. Response.End stops the rest of the page from rendering into the
                // file.
                Response.WriteFile(CommonFunctions.getSessionToString(Session["Pdfpath"], false));
                Response.End();
            }
            else if (hdnBtnContinueClicked.Value == "2")
            {
                // Both paths come from session, so stage 2 depends on a stage 0 in the same
                // session. The stamp is merged into the same PDF file before redirecting.
                string Pdfpath = CommonFunctions.getSessionToString(Session["Pdfpath"], true);
                string coordinatesPath = CommonFunctions.getSessionToString(Session["coordinatesPath"], true);
                if (!addStamptoPDF(Pdfpath))
                    return;

                // The request id, PDF path and coordinates path are joined with "####", passed
                // through getQSdata, then URL-encoded into one query-string value for the signing
                // page.
                string destinationUrl = "~/ReKYC/pdfEsign.aspx?qsdata=" + System.Web.HttpUtility.UrlEncode(eKYCfunctions.getQSdata("EKYC####" + ekycId + "####" + Pdfpath + "####" + coordinatesPath, true));
                Response.Redirect(destinationUrl);
            }
        }
        /// <summary>
        /// Merges one stamp PDF from StampStock into the generated PDF and returns false only when
        /// stamping fails with a message set. It returns true without stamping when the
        /// EKYC_USE_SSTOCK_DDPI property is "NO" (case-insensitive) or DDPI was not requested. The
        /// method calls itself again after a lost reservation race or a stamp judged corrupt.
        /// </summary>
        private bool addStamptoPDF(string Pdfpath)
        {
            string module = "EKYC";
            string key = "EKYC_USE_SSTOCK_DDPI";
            string subKey = "";
            string defaultValue = "";

            string USE_SSTOCK_DDPI = ssFunctions.GetSysProp(module, key, subKey, defaultValue, (DateTime?)null, "NO").Trim();
            if (USE_SSTOCK_DDPI.Trim().ToUpper() == "NO".ToUpper())
            {
                return true;
            }


            // Session["addDDPI"] is set in generatePDF from the request's DDPI column.
            if (!Convert.ToBoolean(Session["addDDPI"]))
            {
                return true;
            }

            // Releases EKYC stamp reservations held by requests in status 0 or 3 when the request
            // is this one or is older than four hours. generatePDF sets this request's status to 0
            // beforehand, so its own earlier reservation is normally freed here and claimed afresh
            // below.
            string sSQL = "UPDATE " + ssConnApp.oApp.cDbName + @"..StampStock 
                                              SET LUsed=0, UsedFor='', UserDocId='' 
                                              WHERE LUsed=1 AND UsedFor='EKYC' 
                                              AND UserDocId in (select ekycId from " + ssConnApp.oApp.cDbName + @"..EKYC_REQUESTS where (status in (0,3) AND ekycId=@ekycId) OR (status in (0,3) AND DATEADD(HOUR, -4, GETDATE())>date) )";
            var cmd1 = new SqlCommand(sSQL, ssConnApp.oApp.oDbEngine.oConnection);
            cmd1.Parameters.AddWithValue("@ekycId", ekycId);
            cmd1.ExecuteNonQuery();
            // A stamp still held by this request is reused; rows flagged corrupted are never
            // picked.
            ssDataTable dtStampstock = ssFunctions.getDataTable("stampstock", "UsedFor='EKYC' AND UserDocId=@ekycId AND corrupted=0 ", new Dictionary<string, object>() { { "@ekycId", ekycId } });
            if (dtStampstock.Rows.Count < 1)
            {
                // Otherwise the first free, uncorrupted stamp is taken. The UPDATE below claims it
                // only if LUsed is still 0. If another request claimed it first, zero rows change
                // and the method retries with the next free stamp.
                dtStampstock = ssFunctions.getDataTable("stampstock", "LUsed=0 AND corrupted=0", "Top 1 *");
                if (dtStampstock.Rows.Count > 0)
                {
                    var cmd2 = new SqlCommand("UPDATE " + ssConnApp.oApp.cDbName + "..StampStock SET LUsed=1, UsedFor='EKYC', UserDocId=@ekycId WHERE SerialNo=@serialNo AND LUsed=0", ssConnApp.oApp.oDbEngine.oConnection);
                    cmd2.Parameters.AddWithValue("@ekycId", ekycId);
                    cmd2.Parameters.AddWithValue("@serialNo", Convert.ToString(dtStampstock.Rows[0]["SerialNo"]));
                    if (cmd2.ExecuteNonQuery() < 1) return addStamptoPDF(Pdfpath);
                    // The reserved row is re-read by owner so that dtStampstock points at the row
                    // just claimed.
                    dtStampstock = ssFunctions.getDataTable("stampstock", "UsedFor='EKYC' AND UserDocId=@ekycId AND corrupted=0 ", new Dictionary<string, object>() { { "@ekycId", ekycId } });
                }
            }
            // This check is reached with no rows when the stock has no free uncorrupted stamp.
            // Each retry also ends here once the stock is exhausted.
            if (dtStampstock.Rows.Count < 1)
            {
                hdnMsgModalOpen.Value = "Error in stamping####Stamp not available in stamps stock! PDF document without stamping not accepted.";
                return false;
            }
            // The PDF column holds the stamp document as text. It is turned back into bytes with
            // the default encoding and written to the temp folder under the stamp's serial number.
            string pdf = Convert.ToString(dtStampstock.Rows[0]["PDF"]).Trim();
            string serialNo = Convert.ToString(dtStampstock.Rows[0]["SerialNo"]).Trim();
            string stampPdfpath = CommonFunctions.getWebIniValue("KYC", "BASE_FOLDER") + "\\eKYC\\temp\\" + serialNo + ".PDF";
            System.IO.File.WriteAllBytes(stampPdfpath, System.Text.Encoding.Default.GetBytes(pdf));


            string module_ = "EKYC";
            string key_ = "EKYC_DDPI_STAMP_PAGENO";
            string subKey_ = "";
            string defaultValue_ = "";
            // EKYC_DDPI_STAMP_PAGENO picks where the stamp pages go. A blank or 0 value falls back
            // to Session["documentLastPageNo"]. If that is also 0, the stamp is merged by
            // insertPDFintoPDF; any other value is passed as a page number to
            // insertOtherPDFpagesIntoPDF.
            string documentlastpageno_ = ssFunctions.GetSysProp(module_, key_, subKey_, defaultValue_, (DateTime?)null, "0").Trim();
            int documentlastpageno = string.IsNullOrEmpty(documentlastpageno_.Trim()) ? 0 : Convert.ToInt32(documentlastpageno_.Trim());

            try
            {
                if (documentlastpageno == 0)
                    documentlastpageno = Session["documentLastPageNo"] != null ? Convert.ToInt32(Session["documentLastPageNo"]) : 0;
                if (documentlastpageno == 0)
                    pdfModification.insertPDFintoPDF(Pdfpath, stampPdfpath);
                else
                    pdfModification.insertOtherPDFpagesIntoPDF(Pdfpath, stampPdfpath, documentlastpageno);
            }
            catch (Exception stex)
            {
                // Decides which file is at fault. If the generated PDF itself cannot be opened,
                // the user sees the error and false is returned. If it opens, the stamp PDF is
                // blamed instead.
                try { PdfSharp.Pdf.IO.PdfReader.Open(Pdfpath, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).Dispose(); }
                catch { hdnMsgModalOpen.Value = "Error in stamping####PDF document could not be stamped! " + stex.Message; return false; }
                // The stamp row is flagged corrupted with the exception text and saved. The retry
                // then skips it because every lookup requires corrupted=0.
                dtStampstock.ssReplace("corrupted", true);
                dtStampstock.ssReplace("corruptExMsg", CommonFunctions.getErrorWithInnerException(stex));
                dtStampstock.ssUpdate();
                return addStamptoPDF(Pdfpath);
            }


            // The row is marked used by this request only after a successful merge.
            dtStampstock.ssReplace("UsedFor", "EKYC");
            dtStampstock.ssReplace("UserDocId", ekycId);
            dtStampstock.ssReplace("LUsed", true);
            dtStampstock.ssUpdate();
            return true;
        }
        /// <summary>
        /// Builds the PDF that is to be signed. It rechecks the request and its uploaded documents,
        /// converts a fresh copy of the opening-kit Word template, and merges extra files into the
        /// result. It then stores the PDF and coordinates paths in session and records the location
        /// and status on the request. Each early return leaves an error in hdnMsgModalOpen and the
        /// session paths unchanged.
        /// </summary>
        private void generatePDF()
        {
            ssDataTable dtEkycRequest = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEkycRequest.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            // A request already in one of eKYCconst's success statuses cannot be regenerated.
            if (eKYCconst.statusSuccessArray.Contains(Convert.ToString(dtEkycRequest.Rows[0]["status"])))
                Response.Redirect("OpenAccount.aspx");

            // Saved for addStamptoPDF, which runs on a later postback.
            Session["addDDPI"] = Convert.ToBoolean(dtEkycRequest.Rows[0]["DDPI"]);


            ssDataTable dtDocuments = ssFunctions.getDataTable("EKYC_documents", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } });
            bool documentNotFound = dtDocuments.Rows.Count < 1;
            if (!documentNotFound)
            {
                // All five uploads must be present and non-blank: income proof, signature, PAN,
                // Aadhaar and captured photo. Otherwise the user returns to uploadDocuments.aspx.
                documentNotFound = string.IsNullOrEmpty(Convert.ToString(dtDocuments.Rows[0]["IncomePrfFileContent"]).Trim()) ||
                                                string.IsNullOrEmpty(Convert.ToString(dtDocuments.Rows[0]["signatureFileContent"]).Trim()) ||
                                                string.IsNullOrEmpty(Convert.ToString(dtDocuments.Rows[0]["panFileContent"]).Trim()) ||
                                                string.IsNullOrEmpty(Convert.ToString(dtDocuments.Rows[0]["AadhaarFileContent"]).Trim()) ||
                                                string.IsNullOrEmpty(Convert.ToString(dtDocuments.Rows[0]["capturePhotoFileContent"]).Trim());
            }

            if (documentNotFound)
                Response.Redirect("uploadDocuments.aspx");

            INIFile inif = new INIFile("shrdbms_web.ini");
            string ParentPath = inif.Read("KYC", "BASE_FOLDER");
            // Any value other than "no" (case-insensitive), including an empty one, selects
            // LibreOffice over Word interop.
            bool useLibreOfficeForConvertDocToPDF = inif.Read("KYC", "LibreOfficeWordtoPDF").ToLower() != ("No").ToLower();
            string fullName = CommonFunctions.getFullName(Convert.ToString(dtEkycRequest.Rows[0]["firstName"]), Convert.ToString(dtEkycRequest.Rows[0]["middleName"]), Convert.ToString(dtEkycRequest.Rows[0]["lastName"]));
            string Pdfpath;

            Pdfpath = CommonFunctions.getKYCLogFilepath(ParentPath, "EKYC", ".pdf", fullName, ekycId);

            string templatePath = ParentPath + @"\eKYC";
            string templatePathTemplates = CommonFunctions.getFolder(templatePath + "\\Templates");
            string OpeningKitFile = eKYCfunctions.getEkycSetupFile("EKYC_OPENING_KIT_TEMPLATE", useLibreOfficeForConvertDocToPDF);

            string tempGenFolder = CommonFunctions.getFolder(templatePath + "\\temp");
            // The request id plus a timestamp down to ten-thousandths of a second keeps temp
            // copies from different requests and clicks from colliding, e.g.
            // temp_<id>_<stamp>_Kit.docx.
            string tempFileName = "temp_" + ekycId + "_" + System.DateTime.Now.ToString(@"yyyyMMddHHmmssffff") + "_" + System.IO.Path.GetFileName(OpeningKitFile);
            string docFile = tempGenFolder + "\\" + tempFileName;





            // The setup file is removed once copied, so only the uniquely named temp copy is
            // edited and converted.
            System.IO.File.Copy(OpeningKitFile, docFile, true);
            System.IO.File.Delete(OpeningKitFile);


            if (useLibreOfficeForConvertDocToPDF)
                DocToPDFUsingLibreOffice(inif, dtEkycRequest, docFile, Pdfpath);
            else
                DocToPDFUsingMicrosoftOfficeInterop(inif, dtEkycRequest, docFile, Pdfpath);

            // The Word copy is deleted after conversion; on failure the conversion methods throw
            // before reaching this line.
            CommonFunctions.deleteFile(docFile);


            try
            {
                // Extra template and uploaded files are merged into the converted PDF. A false
                // result stops the build before the session paths are set.
                if (!insertFilesintoPDF(templatePathTemplates, tempGenFolder, Pdfpath))
                    return;
            }
            catch (Exception iex)
            {
                // The exception text is matched to show a specific message for encrypted uploads;
                // any other message is shown as is.
                if (iex.Message.Contains("PDF document is protected"))
                {
                    hdnMsgModalOpen.Value = "Error in PDF file####PDF document is password protected with an encryption that we not accepted! Please do not upload password protected pdf file.";
                    return;
                }
                else
                {
                    hdnMsgModalOpen.Value = "Error in PDF file####" + iex.Message;
                    return;
                }
            }

            Session["Pdfpath"] = Pdfpath;
            // The coordinates file is built from the PDF's final page count, so it must be created
            // after every merge is done.
            string coordinatesPath = createEsignCoordinatesFile(pdfModification.getPdfDocumentLastPageNo(Pdfpath), templatePathTemplates, tempGenFolder, dtEkycRequest);
            Session["coordinatesPath"] = coordinatesPath;


            // The browser-supplied location and time are stored with the request. Status is reset
            // to 0 and earlier rejection details are cleared, which also makes this request
            // eligible for the stamp release in addStamptoPDF.
            dtEkycRequest.ssReplace("Timestamp", hdnTimestamp.Value);
            dtEkycRequest.ssReplace("Latitude", hdnLatitude.Value);
            dtEkycRequest.ssReplace("Longitude", hdnLongitude.Value);
            dtEkycRequest.ssReplace("rejectReason", "");
            dtEkycRequest.ssReplace("RejectStep", "");
            dtEkycRequest.ssReplace("status", 0);

            dtEkycRequest.ssUpdate();
        }

        /// <summary>
        /// Fills the template's variables through Open XML, converts it with LibreOffice, then
        /// moves the result to Pdfpath. It throws when no PDF appears, so the caller's later steps
        /// are skipped.
        /// </summary>
        private void DocToPDFUsingLibreOffice(INIFile inif, ssDataTable dtEKYC_REQUESTS, string docFile, string Pdfpath)
        {
            string libreOfficePath = inif.Read("KYC", "libreOfficePath");

            // Variables are replaced in the document body and saved before conversion, because the
            // converter reads the file from disk.
            using (WordprocessingDocument doc = WordprocessingDocument.Open(docFile, true))
            {
                Body body = doc.MainDocumentPart.Document.Body;
                replaceWordVariables(body, dtEKYC_REQUESTS);
                doc.MainDocumentPart.Document.Save();
            }

            // The converter writes next to the source file with the extension changed to .pdf; for
            // example, temp\x.docx yields temp\x.pdf.
            string outputFolder = System.IO.Path.GetDirectoryName(docFile);
            string conversionResult = CommonFunctions.ConvertToPdf(libreOfficePath, docFile, outputFolder);
            string convertedPdf = System.IO.Path.ChangeExtension(docFile, "pdf");
            // The output is polled once a second for at most 30 seconds, since the file may appear
            // after ConvertToPdf returns. A timeout replaces the conversion result with a fixed
            // error.
            int waitSeconds = 0;
            while (!System.IO.File.Exists(convertedPdf))
            {
                Thread.Sleep(1000);
                waitSeconds++;
                if (waitSeconds == 30)
                {
                    conversionResult = "Sonmething is wrong unable to convert or create PDF file";
                    break;
                }
            }

            // Only a PDF that exists is copied over Pdfpath; the temp PDF is then removed.
            if (System.IO.File.Exists(convertedPdf))
            {
                System.IO.File.Copy(convertedPdf, Pdfpath, true);
                CommonFunctions.deleteFile(convertedPdf);
            }
            else
            {
                throw new Exception(conversionResult);
            }
        }

        /// <summary>
        /// Fills the template through Word automation and exports it straight to Pdfpath. The
        /// finally block closes the document without saving, quits Word and releases both COM
        /// objects, so no Word process is left running even when opening or export throws.
        /// </summary>
        private void DocToPDFUsingMicrosoftOfficeInterop(INIFile inif, ssDataTable dtEKYC_REQUESTS, string docFile, string Pdfpath)
        {
            // Word is started from its COM class id rather than a typed constructor.
            Microsoft.Office.Interop.Word.Application application = (Microsoft.Office.Interop.Word.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
            Microsoft.Office.Interop.Word.Document document = null;
            try
            {
            // The "WordAppVisible" INI value of "yes" (case-insensitive) shows the Word window;
            // any other value keeps it hidden.
            application.Visible = inif.Read("KYC", "WordAppVisible").ToLower() == ("Yes").ToLower();
            Microsoft.Office.Interop.Word.Documents documents = application.Documents;
            object fileName = docFile;

            // Documents.Open takes its 16 parameters by reference; fileName is followed by 15
            // placeholder objects that leave every other option at its default.
            object missing = System.Reflection.Missing.Value;
            object missing2 = Type.Missing;
            object missing3 = Type.Missing;
            object missing4 = Type.Missing;
            object missing5 = Type.Missing;
            object missing6 = Type.Missing;
            object missing7 = Type.Missing;
            object missing8 = Type.Missing;
            object missing9 = Type.Missing;
            object missing10 = Type.Missing;
            object missing11 = Type.Missing;
            object missing12 = Type.Missing;
            object missing13 = Type.Missing;
            object missing14 = Type.Missing;
            object missing15 = Type.Missing;
            document = documents.Open(ref fileName, ref missing, ref missing2, ref missing3, ref missing4, ref missing5, ref missing6, ref missing7, ref missing8, ref missing9, ref missing10, ref missing11, ref missing12, ref missing13, ref missing14, ref missing15);
            // This overload works on the Word application rather than an Open XML body.
            replaceWordVariables(application, dtEKYC_REQUESTS);
            object wdExportFormatPDF = Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF;
            // The whole document is exported to Pdfpath as print-optimised PDF content without
            // bookmarks.
            document.ExportAsFixedFormat(Pdfpath, (Microsoft.Office.Interop.Word.WdExportFormat)wdExportFormatPDF, false, Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint, Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument, 1, 1, Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent, false, true, Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks, true, true, false, ref missing15);
            }
            finally
            {
            // Passing false as the save argument discards the variable replacements in the temp
            // copy; Pdfpath already holds the output.
            if (document != null)
            {
                Microsoft.Office.Interop.Word.Document doc = document;
                object wdDoNotSaveChanges = false;
                object wdOriginalDocumentFormatNative = Type.Missing;
                object missing16 = Type.Missing;
                ((Microsoft.Office.Interop.Word._Document)doc).Close(ref wdDoNotSaveChanges, ref wdOriginalDocumentFormatNative, ref missing16);
            }
            Microsoft.Office.Interop.Word.Application application2 = application;
            object saveChanges2 = Type.Missing;
            object wdOriginalDocumentFormatNative2 = Type.Missing;
            object missing17 = Type.Missing;
            ((Microsoft.Office.Interop.Word._Application)application2).Quit(ref saveChanges2, ref wdOriginalDocumentFormatNative2, ref missing17);
            // The COM references are released only after Close and Quit, and GC.Collect then
            // clears any remaining runtime wrappers.
            if (document != null)
            {
                Marshal.ReleaseComObject(document);
            }

            if (application != null)
            {
                Marshal.ReleaseComObject(application);
            }

            GC.Collect();
            }
        }

        /// <summary>
        /// Decodes a hex string as UTF-8 text, two digits per byte. For example, "4142" gives bytes
        /// 0x41 and 0x42, which is "AB".
        /// </summary>
        private static string HexToString(string hex)
        {
            // An odd length cannot form whole bytes, so it is rejected; invalid hex digits make
            // Convert.ToByte throw.
            if (hex.Length % 2 != 0)
                throw new ArgumentException("Invalid length of the hexadecimal string.");

            byte[] temp = new byte[hex.Length / 2];
            for (int i = 0; i < hex.Length; i += 2)
            {
                temp[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            // Byte sequences that are not valid UTF-8 decode to replacement characters rather than
            // throwing.
            return Encoding.UTF8.GetString(temp);
        }
    }
}
