/*
 * Fills a Word template for the session's reactivation request with broker, client, request, bank,
 * representative, demat and nominee values, converts it to PDF, and extends that PDF with uploaded
 * images and files. generatePDF drives the flow. It loads the open request for the session's Subcd
 * and stores its id in the requestId field, which every later helper reads. It then calls
 * DocToPDFUsingLibreOffice (which calls replaceWordVariables), insertFilesintoPDF (which calls
 * insertFileintoPDF for each attachment) and createEsignCoordinatesFile. It hands the PDF path and
 * the coordinates file path on through Session and resets the request row to status 0.
 * addStamptoPDF separately claims a row from StampStock and swaps one page of the PDF for that
 * stamp's page, while both page events redirect to ConfirmDetails.aspx.
 */
using Connect_DotNet.eKYC;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using garvaNor;
using Org.BouncyCastle.Security;
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Hosting;
using System.Data.SqlClient;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;


namespace Connect_DotNet.ReActivation
{
    public partial class eSign : System.Web.UI.Page
    {
        /// <summary>
        /// Id of the request being processed, read from the first REACT_REQUESTS row in
        /// generatePDF. It keys every REACT_* lookup, the stamp claim and the temp file names, so
        /// generatePDF must set it before any other helper runs; otherwise they all work with an
        /// empty id.
        /// </summary>
        String requestId = "";
        /// <summary>
        /// Sends every request, first load or postback, straight to ConfirmDetails.aspx;
        /// Response.Redirect with a single argument ends the response, so nothing later in the page
        /// lifecycle runs for it.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }

        /// <summary>
        /// The continue button also does nothing but redirect to ConfirmDetails.aspx.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {

            Response.Redirect("ConfirmDetails.aspx");
        }


        /// <summary>
        /// Replaces one page of the PDF at Pdfpath with page 1 of a stamp PDF taken from
        /// StampStock. It returns true when stamping is done or not required, and false after
        /// putting an error into hdnMsgModalOpen. It first frees stale claims, then reuses the
        /// stamp this request holds or takes a free one, and claims it with a guarded update. It
        /// calls itself again after a lost claim or a stamp that fails to merge; a failed stamp is
        /// flagged corrupted, and every lookup excludes corrupted rows.
        /// </summary>
        private Boolean addStamptoPDF(String Pdfpath)
        {
            string baseModule = "EKYC";
            string keyName = "EKYC_USE_SSTOCK_DDPI";
            string branch = "";
            string segcd = "";

            // The system property defaults to YES when unset; only a value of NO, in any letter
            // case and with surrounding spaces trimmed, turns stamping off.
            string addDDPIStamp = (ssFunctions.GetSysProp(baseModule, keyName, branch, segcd, null, "YES")).Trim();
            if (addDDPIStamp.Trim().ToUpper() == "NO".ToUpper()) return true;
            // Session addDDPI is written by generatePDF from the request's DDPI flag; when it is
            // false or absent (Convert.ToBoolean of a null object gives false) no stamp is needed
            // and the method reports success.
            if (!Convert.ToBoolean(Session["addDDPI"])) return true;


            // Releases stamps held for reactivation by requests in status 0 or 3 that are either
            // this request or dated more than four hours before now, e.g. a request dated 09:00
            // loses its stamp from 13:00 onward. Because UsedFor and UserDocId are cleared, a
            // request in status 0 or 3 also gives up its own earlier stamp here, so the lookup
            // below falls through to a free stamp, which can be the same serial.
            string sqlUpdateStockQuery = "UPDATE " + ssConnApp.oApp.cDbName + "..StampStock \r\n                                              SET LUsed=0, UsedFor='', UserDocId='' \r\n                                              WHERE LUsed=1 AND UsedFor='REACTIVATION' \r\n                                              AND UserDocId in (select requestId from " + ssConnApp.oApp.cDbName + "..REACT_REQUESTS where (status in (0,3) AND requestId=@requestId) OR (status in (0,3) AND DATEADD(HOUR, -4, GETDATE())>date) )";

            var oSqlCmd = new SqlCommand(sqlUpdateStockQuery, ssConnApp.oApp.oDbEngine.oConnection);
            // The null-coalescing keeps a null field bound as an empty string rather than a null
            // parameter value.
            oSqlCmd.Parameters.AddWithValue("@requestId", requestId ?? "");
            oSqlCmd.ExecuteNonQuery();

            // Prefers the uncorrupted stamp already assigned to this request, so a repeated call
            // does not take a second one; only when none is found does it take a single free,
            // uncorrupted row, with no ordering applied.
            var dtStamp = ssFunctions.getDataTable("stampstock", "UsedFor='REACTIVATION' AND UserDocId='" + requestId + "' AND corrupted=0", "");
            if (dtStamp.Rows.Count < 1)
                dtStamp = ssFunctions.getDataTable("stampstock", "LUsed=0 AND corrupted=0", "Top 1 *");

            //If Stamp not available then
            if (dtStamp.Rows.Count < 1)
            {
                // hdnMsgModalOpen carries the error back to the page as a title and a text
                // separated by ####, the form every error message in this class uses.
                hdnMsgModalOpen.Value = "Error in stamping####Stamp not available in stamps stock! PDF document without stamping not accepted.";
                return false;
            }

            //If Stamp is available then
            string stampPDFContent = Convert.ToString(dtStamp.Rows[0]["PDF"]).Trim();
            // SerialNo identifies the row in the claim update below and also names the temp stamp
            // file.
            string stampSerial = Convert.ToString(dtStamp.Rows[0]["SerialNo"]).Trim();
            // Claims the row only while it is still free or already belongs to this request. If
            // another request took it between the select and this update, no row changes, the
            // count is 0 and the method calls itself to pick again.
            SqlCommand claimCmd = new SqlCommand("UPDATE " + ssConnApp.oApp.cDbName + "..StampStock SET LUsed=1, UsedFor='REACTIVATION', UserDocId=@requestId " +
                "WHERE SerialNo=@serialNo AND corrupted=0 AND (LUsed=0 OR (UsedFor='REACTIVATION' AND UserDocId=@requestId))", ssConnApp.oApp.oDbEngine.oConnection);
            claimCmd.Parameters.AddWithValue("@requestId", requestId);
            claimCmd.Parameters.AddWithValue("@serialNo", stampSerial);
            if (claimCmd.ExecuteNonQuery() < 1)
                return addStamptoPDF(Pdfpath);

            string tempStampFile = CommonFunctions.getWebIniValue("KYC", "BASE_FOLDER") + "\\ReActivation\\temp\\" + stampSerial + ".PDF";
            // The stamp PDF is stored as text in the PDF column, so it is turned back into bytes
            // with the system default code page, the same encoding this class uses for every
            // stored file; the file lands in the ReActivation temp folder under BASE_FOLDER.
            File.WriteAllBytes(tempStampFile, System.Text.Encoding.Default.GetBytes(stampPDFContent)); // for using text we use this

            string STAMP_PAGENO = ssFunctions.GetSysProp("EKYC", "REACT_DDPI_STAMP_PAGENO", "", "", null, "10");
            STAMP_PAGENO = STAMP_PAGENO.Trim();
            // The target page comes from REACT_DDPI_STAMP_PAGENO, default 10, and a blank value
            // also gives 10, e.g. ' 12 ' is trimmed and page 12 is replaced. A value that is not
            // an integer makes Convert.ToInt32 throw before any merge is tried.
            int pageNo = string.IsNullOrEmpty(STAMP_PAGENO.Trim()) ? 10 : Convert.ToInt32(STAMP_PAGENO.Trim());

            // The merge is given the target PDF, the stamp file, the target page number and page 1
            // of the stamp.
            try
            {
                //Add stamp to pdf
                pdfModification.replacePDFPageWithOtherPDFpage(Pdfpath, tempStampFile, pageNo, 1, "");
            }
            catch (Exception ex)
            {
                // Tells a bad target from a bad stamp: the target PDF is opened for import and
                // disposed at once, only to test that it can be read. If even that fails, the
                // error is reported with the merge exception's message and false is returned.
                try { PdfSharp.Pdf.IO.PdfReader.Open(Pdfpath, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).Dispose(); }
                catch { hdnMsgModalOpen.Value = "Error in stamping####PDF document could not be stamped! " + ex.Message; return false; }
                // The target opened, so the stamp is blamed. Its row is flagged corrupted with the
                // full exception text and saved, which keeps it out of every later lookup, and the
                // recursive call then tries another stamp.
                dtStamp.ssReplace("corrupted", true);
                dtStamp.ssReplace("corruptExMsg", CommonFunctions.getErrorWithInnerException(ex));
                dtStamp.ssUpdate();

                return addStamptoPDF(Pdfpath);
            }

            // On success the selected row is also marked as used for this request through dtStamp.
            // This repeats what the claim update already wrote to the same row.
            dtStamp.ssReplace("UsedFor", "REACTIVATION");
            dtStamp.ssReplace("UserDocId", requestId);
            dtStamp.ssReplace("LUsed", true);

            dtStamp.ssUpdate();

            return true;
        }

        /// <summary>
        /// Builds the complete unsigned PDF for the session's open reactivation request and records
        /// where it and its sign coordinates are. The steps run in a fixed order: request and
        /// document checks, template copy and conversion, attachment insertion, coordinates file,
        /// then the request row update. A failed insertion returns before the Session values and
        /// the row are written, leaving its message in hdnMsgModalOpen.
        /// </summary>
        private void generatePDF()
        {
            // Loads the requests of the session's Subcd that are not in status 2; only the first
            // row returned is used.
            var s = ssFunctions.getDataTable("REACT_REQUESTS", "subcd='" + ssApp.oApp.SessionVars.Subcd + "' AND status<>2", "");
            // With no open request, no dtMast in Session or an empty Subcd, there is nothing to
            // build, so the user goes back to ConfirmDetails.aspx.
            if (s.Rows.Count < 1 || Session["dtMast"] == null || string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            // Sets the shared field that every helper below reads.
            requestId = System.Convert.ToString(s.Rows[0]["requestId"]);

            //Don't send esign NSDL request if status is success
            var successArray = Connect_DotNet.eKYC.eKYCconst.statusSuccessArray;
            // A request whose status is in the success list is only rebuilt while its step is
            // still eSign; at any other step the user is sent away instead of getting a new
            // document.
            if (successArray.Contains(Convert.ToString(s.Rows[0]["status"])) && Convert.ToString(s.Rows[0]["step"]) != "eSign")
            {
                Response.Redirect("ConfirmDetails.aspx");
                return;
            }

            //takeup or adding documents
            DataTable dtMast = Session["dtMast"] as DataTable;
            string panNo = Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
            string aadhaarNo = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
            // Keeps the last four characters and replaces everything before them with eight x
            // characters, e.g. '123456789012' becomes 'xxxxxxxx9012'. A value of four characters
            // or fewer does not match the pattern and stays as it is.
            string lastFourUID = System.Text.RegularExpressions.Regex.Replace(aadhaarNo, @"^.+(....$)", "xxxxxxxx$1");
            // Stores the request's DDPI flag for addStamptoPDF, which skips stamping when it is
            // false.
            Session["addDDPI"] = Convert.ToBoolean(s.Rows[0]["DDPI"]);

            // Uploaded file contents for this request; only the first row is examined.
            DataTable dtREQUEST_documents = ssFunctions.getDataTable("REACT_documents", "requestId='" + requestId + "'", "");
            bool isInfoCorrect = Convert.ToBoolean(s.Rows[0]["isInfoCorrect"]);
            bool uploadFilesROdocAvailable = dtREQUEST_documents.Rows.Count > 0;
            if (uploadFilesROdocAvailable)
            {
                // When the client confirmed the existing information, only the income proof is
                // required; otherwise income proof, signature, PAN, UID copy and captured photo
                // must all be non-blank. No document row at all counts as missing.
                if (isInfoCorrect == true)
                {
                    uploadFilesROdocAvailable = !string.IsNullOrEmpty(Convert.ToString(dtREQUEST_documents.Rows[0]["IncomePrfFileContent"]).Trim());
                }
                else
                {
                    uploadFilesROdocAvailable = !string.IsNullOrEmpty(Convert.ToString(dtREQUEST_documents.Rows[0]["IncomePrfFileContent"]).Trim()) && //("Income proof")
                                                !string.IsNullOrEmpty(Convert.ToString(dtREQUEST_documents.Rows[0]["signatureFileContent"]).Trim()) && //("Signature")
                                                !string.IsNullOrEmpty(Convert.ToString(dtREQUEST_documents.Rows[0]["panFileContent"]).Trim()) && //("PAN")
                                                !string.IsNullOrEmpty(Convert.ToString(dtREQUEST_documents.Rows[0]["AadhaarFileContent"]).Trim()) && //("Aadhaar")
                                                !string.IsNullOrEmpty(Convert.ToString(dtREQUEST_documents.Rows[0]["capturePhotoFileContent"]).Trim()); //("Photo")
                }

            }

            // Missing uploads send the user to uploadDocuments.aspx, and the redirect ends the
            // response, so insertFilesintoPDF below can rely on a document row existing.
            if (!uploadFilesROdocAvailable) Response.Redirect("uploadDocuments.aspx");

            // Paths come from shrdbms_web.ini: BASE_FOLDER is the root for the output PDF and for
            // the ReActivation Templates and temp folders.
            INIFile ini = new INIFile("shrdbms_web.ini");
            string baseEKYCFilesPath = ini.Read("KYC", "BASE_FOLDER");
            string clientName = Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();

            // The output PDF path is built from the base folder, the REACTIVATION module name, the
            // upper-cased client name and requestId.
            string Pdfpath = CommonFunctions.getKYCLogFilepath(baseEKYCFilesPath, "REACTIVATION", ".pdf", clientName, requestId);

            string baseEKYCFolderPath = baseEKYCFilesPath + "\\ReActivation";
            string baseEKYCTemplatesFolderPath = CommonFunctions.getFolder(baseEKYCFolderPath + "\\Templates");

            // Template document configured under REACTIVATION_KIT_TEMPLATE. Placeholders are
            // replaced only in the copy made below, so the template keeps its ## markers for later
            // requests.
            string fileDocPath = eKYCfunctions.getEkycSetupFile("REACTIVATION_KIT_TEMPLATE", true, "");

            string baseEKYCTempFolderPath = CommonFunctions.getFolder(baseEKYCFolderPath + "\\temp");
            // The copy name combines requestId, a timestamp down to ten-thousandths of a second
            // and the template file name, e.g. temp_R1_<timestamp>_kit.docx, so concurrent builds
            // get separate files; the converter writes its PDF beside this copy.
            string folderDocPath = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(fileDocPath);
            string finalFileDocPath = baseEKYCTempFolderPath + "\\" + folderDocPath;

            //copy the document to location
            File.Copy(fileDocPath, finalFileDocPath, true);

            //convert document to PDF
            DocToPDFUsingLibreOffice(ini, s, finalFileDocPath, Pdfpath);
            // The filled copy is deleted once its PDF has been copied to Pdfpath. A conversion
            // exception leaves generatePDF before this line, because the call is outside the try
            // block.
            CommonFunctions.deleteFile(finalFileDocPath);

            //add files into pdf
            try
            {

                // insertFilesintoPDF returns false after setting its own message for missing or
                // oversized uploads; returning here leaves Session and the request row unchanged.
                if (!insertFilesintoPDF(baseEKYCTemplatesFolderPath, baseEKYCTempFolderPath, Pdfpath))
                {
                    return;
                }

            }
            catch (Exception ex)
            {
                // Exceptions from the PDF work are reported through the modal: a message
                // containing 'PDF document is protected' is mapped to a password-protection
                // notice, and any other message is shown as it is.
                if (ex.Message.Contains("PDF document is protected"))
                {
                    hdnMsgModalOpen.Value = "Error in PDF file####PDF document is password protected with an encryption that we not accepted! Please do not upload password protected pdf file.";
                    return;
                }
                hdnMsgModalOpen.Value = "Error in PDF file####" + ex.Message;
                return;
            }

            // The PDF path and the coordinates file path are handed on through Session. The
            // coordinates need the final page count, so that file is created only after all
            // attachments are in.
            Session["Pdfpath"] = Pdfpath;
            Session["coordinatesPath"] = createEsignCoordinatesFile(pdfModification.getPdfDocumentLastPageNo(Pdfpath), baseEKYCTemplatesFolderPath, baseEKYCTempFolderPath, s);

            // Timestamp, latitude and longitude come from hidden fields posted by the page; they
            // are the same values placed into the document by replaceWordVariables.
            s.ssReplace("Timestamp", hdnTimestamp.Value);
            s.ssReplace("Latitude", hdnLatitude.Value);
            s.ssReplace("Longitude", hdnLongitude.Value);

            // Clearing the rejection fields and setting status 0 marks the request as freshly
            // submitted; status 0 is also one of the states in which addStamptoPDF releases a held
            // stamp.
            s.ssReplace("rejectReason", "");
            s.ssReplace("RejectStep", "");
            s.ssReplace("status", 0);

            s.ssUpdate();
        }

        /// <summary>
        /// Fills the Word copy at docFile in place, converts it with the converter found at the ini
        /// key libreOfficePath, then moves the result to Pdfpath. The using block saves and closes
        /// the document before conversion starts, so the converter reads the replaced text. Throws
        /// when no PDF appears, carrying the converter's status text or a timeout message.
        /// </summary>
        private void DocToPDFUsingLibreOffice(INIFile inif, ssDataTable dtREACT_REQUESTS, string docFile, string Pdfpath)
        {
            string libreofficeLocation = inif.Read("KYC", "libreOfficePath");

            //replace word variables in document
            Body body;
            using (WordprocessingDocument wordDoc = WordprocessingDocument.Open(docFile, true))
            {
                body = wordDoc.MainDocumentPart.Document.Body;
                // replaceWordVariables edits the body element tree directly; Save writes it back
                // into the package before the using block closes it.
                replaceWordVariables(body, dtREACT_REQUESTS);
                wordDoc.MainDocumentPart.Document.Save();
            }

            string dirOutPath = Path.GetDirectoryName(docFile);
            // Output goes to the copy's own folder. The returned status text is used only as the
            // exception message when no PDF appears.
            string status = CommonFunctions.ConvertToPdf(libreofficeLocation, docFile, dirOutPath);

            // The expected output has the input's name with a .pdf extension, e.g.
            // temp_R1_<timestamp>_kit.docx gives temp_R1_<timestamp>_kit.pdf in the same folder.
            string pdfFileName = Path.ChangeExtension(docFile, "pdf");
            int loopDelayControl = 0;
            // Polls once a second for at most 30 checks, about 30 seconds, because the PDF may
            // appear after ConvertToPdf returns. On the 30th failed check the status becomes a
            // timeout message and polling stops.
            while (!File.Exists(pdfFileName))
            {
                Thread.Sleep(1000);
                loopDelayControl++;
                if (loopDelayControl == 30)
                {
                    status = "Sonmething is wrong unable to convert or create PDF file";
                    break;
                }
            }

            // A PDF found in time overwrites Pdfpath and the intermediate PDF is deleted;
            // otherwise the exception stops generatePDF.
            if (File.Exists(pdfFileName))
            {
                File.Copy(pdfFileName, Pdfpath, true);
                CommonFunctions.deleteFile(pdfFileName);
            }
            else
            {
                throw new Exception(status);
            }
        }

        /// <summary>
        /// Replaces the ##Name## placeholders in the body with values from the broker company row,
        /// the client master in Session, the request row and the REACT_* tables for requestId. Each
        /// placeholder gets its own replace call, so a marker not listed here is not touched by
        /// this method. Absent values become 'NA' or an empty string, depending on the field.
        /// </summary>
        private void replaceWordVariables(Body body, ssDataTable dtREACT_REQUESTS)
        {

            // Broker details come from the COLIST row with CO='01'; that row must exist, since
            // Rows[0] is read without a count check.
            var brkCOdt = ssFunctions.getDataTable("COLIST", "CO='01'", "");
            string fullNameBRK = Convert.ToString(brkCOdt.Rows[0]["DESCR"]).Trim();

            string address1BRK = Convert.ToString(brkCOdt.Rows[0]["ADD1"]).Trim();
            string address2BRK = Convert.ToString(brkCOdt.Rows[0]["ADD2"]).Trim();
            string address3BRK = Convert.ToString(brkCOdt.Rows[0]["ADD3"]).Trim();
            string cityBRK = Convert.ToString(brkCOdt.Rows[0]["CITY"]).Trim();
            string pinBRK = Convert.ToString(brkCOdt.Rows[0]["PIN"]).Trim();
            string stateBRK = Convert.ToString(brkCOdt.Rows[0]["Statecd"]).Trim();
            string phoneBRK = Convert.ToString(brkCOdt.Rows[0]["PHONES"]).Trim();
            string emailBRK = Convert.ToString(brkCOdt.Rows[0]["EMAIL"]).Trim();
            string faxBRK = Convert.ToString(brkCOdt.Rows[0]["TELEFAX"]).Trim();
            string sebiRegBRK = Convert.ToString(brkCOdt.Rows[0]["SEBI_REG"]).Trim();
            string websiteBRK = Convert.ToString(brkCOdt.Rows[0]["CorpWeb"]).Trim();
            string complAdd1BRK = Convert.ToString(brkCOdt.Rows[0]["ComplAdd1"]).Trim();
            string complAdd2BRK = Convert.ToString(brkCOdt.Rows[0]["ComplAdd2"]).Trim();
            string complAdd3BRK = Convert.ToString(brkCOdt.Rows[0]["ComplAdd3"]).Trim();
            string complcityBRK = Convert.ToString(brkCOdt.Rows[0]["Complcity"]).Trim();
            string complpinBRK = Convert.ToString(brkCOdt.Rows[0]["Complpin"]).Trim();
            string complPhoneBRK = Convert.ToString(brkCOdt.Rows[0]["CCarePhone"]).Trim();
            string complEmailBRK = Convert.ToString(brkCOdt.Rows[0]["CCareEmail"]).Trim();
            string BRK_CIN = Convert.ToString(brkCOdt.Rows[0]["CoCIN"]).Trim();
            string BRK_GSTIN = Convert.ToString(brkCOdt.Rows[0]["GSTIN"]).Trim();


            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerName##", fullNameBRK);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerCity##", cityBRK);
            // Joins the address parts with fixed separators, e.g. 'A', 'B', 'C', 'Pune', '411001',
            // 'MH' gives 'A, B, C, Pune - 411001, MH'; empty parts still leave their commas.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerAddress##", address1BRK + ", " + address2BRK + ", " + address3BRK + ", " + cityBRK + " - " + pinBRK + ", " + stateBRK);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerPhone##", phoneBRK);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerFax##", faxBRK);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerEmail##", emailBRK);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerWebsite##", websiteBRK);

            // dtMast is the client master table kept in Session; generatePDF has already checked
            // that it is present.
            DataTable dtMast = Session["dtMast"] as DataTable;

            // Client name and UCC are upper-cased here and reused later for the DDPI and
            // nomination placeholders.
            string clientName = Convert.ToString(dtMast.Rows[0]["DESCR"]).ToUpper();
            string UCC = Convert.ToString(dtMast.Rows[0]["NSE_ALIAS"]).ToUpper();

            string panNo = Convert.ToString(dtMast.Rows[0]["PAN_NO"]).Trim();
            string aadhaarNo = Convert.ToString(dtMast.Rows[0]["UID"]).Trim();
            // Same masking as in generatePDF: eight x characters followed by the last four
            // characters.
            string lastFourUID = System.Text.RegularExpressions.Regex.Replace(aadhaarNo, @"^.+(....$)", "xxxxxxxx$1");

            string gender = Convert.ToString(dtMast.Rows[0]["GENDER"]).Trim();

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##FullName##", clientName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UCC##", UCC);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PAN##", panNo.ToUpper());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##lastFourUID##", lastFourUID);
            string dob = "NA";
            // An empty BIRTH_DATE prints NA; otherwise the date is printed as day, month and year
            // joined by dashes.
            if (!string.IsNullOrEmpty(Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"])))
            {
                dob = Convert.ToDateTime(dtMast.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy");
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Birthdate##", dob);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gender##", gender);

            // The date from ssFunctions.GetServerDateTime is printed with slashes (dd/MM/yyyy),
            // unlike the dashed birth dates; the same sysDate fills the nomination date
            // placeholders near the end.
            string sysDate = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd/MM/yyyy");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Date##", sysDate);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##requestId##", requestId);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Timestamp##", hdnTimestamp.Value);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Latitude##", hdnLatitude.Value);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Longitude##", hdnLongitude.Value);


            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##email##", Convert.ToString(dtMast.Rows[0]["email"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mobile##", Convert.ToString(dtMast.Rows[0]["mobileno"]));

            // New contact values come from the request row, with NA given as the fallback for a
            // blank value.
            string NewMobile = Convert.ToString(dtREACT_REQUESTS.Rows[0]["mobile"]).Trim();
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewMobile##", CommonFunctions.setEmptyDefaultValue(NewMobile, "NA"));

            string NewEmail = Convert.ToString(dtREACT_REQUESTS.Rows[0]["email"]).Trim();
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewEmail##", CommonFunctions.setEmptyDefaultValue(NewEmail, "NA"));

            // A marital status on the request is translated by eKYCfunctions.getMaritalStatus.
            // Otherwise the master code is mapped here: 01 gives Married, 02 gives Single, any
            // other non-empty code gives Other, and an empty code stays empty.
            string maritalStatus = Convert.ToString(dtREACT_REQUESTS.Rows[0]["maritalStatus"]).Trim();
            if (!string.IsNullOrEmpty(maritalStatus))
            {
                maritalStatus = eKYCfunctions.getMaritalStatus(Convert.ToString(dtREACT_REQUESTS.Rows[0]["maritalStatus"]).Trim());
            }
            else
            {
                maritalStatus = Convert.ToString(dtMast.Rows[0]["MaritalStatus"]).Trim();
                if (!string.IsNullOrEmpty(maritalStatus))
                {
                    if (maritalStatus == "01") maritalStatus = "Married";
                    else if (maritalStatus == "02") maritalStatus = "Single";
                    else maritalStatus = "Other";
                }

            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##maritalStatus##", maritalStatus);


            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AnnIncome##", Convert.ToString(dtMast.Rows[0]["AnnIncome"]));

            // The new income is printed as entered (NA if blank) and also mapped to a range. For
            // the range it is parsed as a double and rounded to a whole number, e.g. '250000.6'
            // becomes 250001 before getAnnualIncomeRange; non-numeric text throws.
            string NewAnnualIncome = Convert.ToString(dtREACT_REQUESTS.Rows[0]["annualIncome"]).Trim();
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewAnnualIncome##", CommonFunctions.setEmptyDefaultValue(NewAnnualIncome, "NA"));

            string NewAnnualIncomeRange = "";
            if (!string.IsNullOrEmpty(NewAnnualIncome))
            {
                NewAnnualIncomeRange = eKYCfunctions.getAnnualIncomeRange(Convert.ToInt64(Convert.ToDouble(NewAnnualIncome)));
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewAnnualIncomeRange##", Convert.ToString(NewAnnualIncomeRange));

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##tradingExperience##", Convert.ToString(dtREACT_REQUESTS.Rows[0]["tradingExperience"]).Trim());

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##occupation##", Convert.ToString(dtREACT_REQUESTS.Rows[0]["occupation"]).Trim());

            // poltExposed and DDPI are Boolean columns printed as Yes or No. The DDPI client name
            // and UCC are filled only when DDPI is set and blanked otherwise.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##poltExposed##", Convert.ToBoolean(dtREACT_REQUESTS.Rows[0]["poltExposed"]) ? "Yes" : "No");

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPI##", Convert.ToBoolean(dtREACT_REQUESTS.Rows[0]["DDPI"]) ? "Yes" : "No");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIClientName##", Convert.ToBoolean(dtREACT_REQUESTS.Rows[0]["DDPI"]) ? clientName : "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DDPIUCC##", Convert.ToBoolean(dtREACT_REQUESTS.Rows[0]["DDPI"]) ? UCC : "");

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ADD1##", Convert.ToString(dtMast.Rows[0]["ADD1"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ADD2##", Convert.ToString(dtMast.Rows[0]["ADD2"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ADD3##", Convert.ToString(dtMast.Rows[0]["ADD3"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CITY##", Convert.ToString(dtMast.Rows[0]["CITY"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PIN##", Convert.ToString(dtMast.Rows[0]["PIN"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##STATE##", Convert.ToString(dtMast.Rows[0]["STATE"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##COUNTRY##", Convert.ToString(dtMast.Rows[0]["COUNTRY"]));

            // New address placeholders default to NA, except the second and third lines, which
            // default to empty so that an optional line does not print NA.
            string NewAdd1 = "";
            string NewAdd2 = "";
            string NewAdd3 = "";
            string NewCity = "";
            string NewPin = "";
            string NewState = "";
            string NewCountry = "";
            ssDataTable dtREACT_Address = ssFunctions.getDataTable("REACT_Address", "requestId='" + requestId + "'", "");
            if (dtREACT_Address.Rows.Count > 0)
            {
                NewAdd1 = Convert.ToString(dtREACT_Address.Rows[0]["Add1"]).Trim();
                NewAdd2 = Convert.ToString(dtREACT_Address.Rows[0]["Add2"]).Trim();
                NewAdd3 = Convert.ToString(dtREACT_Address.Rows[0]["Add3"]).Trim();
                NewCity = Convert.ToString(dtREACT_Address.Rows[0]["City"]).Trim();
                NewPin = Convert.ToString(dtREACT_Address.Rows[0]["Pin"]).Trim();
                NewState = Convert.ToString(dtREACT_Address.Rows[0]["State"]).Trim();
                NewCountry = Convert.ToString(dtREACT_Address.Rows[0]["Country"]).Trim();
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewAdd1##", CommonFunctions.setEmptyDefaultValue(NewAdd1, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewAdd2##", CommonFunctions.setEmptyDefaultValue(NewAdd2, ""));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewAdd3##", CommonFunctions.setEmptyDefaultValue(NewAdd3, ""));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewCity##", CommonFunctions.setEmptyDefaultValue(NewCity, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewPin##", CommonFunctions.setEmptyDefaultValue(NewPin, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewState##", CommonFunctions.setEmptyDefaultValue(NewState, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewCountry##", CommonFunctions.setEmptyDefaultValue(NewCountry, "NA"));

            // Current bank accounts of the client: closed accounts and pending registrations are
            // excluded and the rows are ordered by TYPE. The first row after ordering supplies the
            // existing bank placeholders, and no rows leaves them empty.
            string qry = "SELECT  BANKMAST.BANKCD,\r\n                                            BANKMAST.DESCR,\r\n                                            BANKMAST.MICRNO,\r\n                                            BANKMAST.RTGS,\r\n                                            BKMAST.TYPE,\r\n                                            BKMAST.ACNO,\r\n                                            BKMAST.CLIENTNAME,\r\n                                            BKMAST.ACTYPE \r\n                                    FROM " + ssConnApp.oApp.cDbName + "..BKMAST \r\n                                    JOIN  " + ssConnApp.oApp.cDbName + "..BANKMAST ON BKMAST.BANKCD=BANKMAST.BANKCD \r\n                                    WHERE Closed=0 AND RegPending=0 AND SUBCD=@subcd \r\n                                    ORDER BY [TYPE]";
            System.Data.SqlClient.SqlDataAdapter adp = new System.Data.SqlClient.SqlDataAdapter(qry, ssConnApp.oApp.oDbEngine.oConnection);
            adp.SelectCommand.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd ?? "");

            DataTable dtbank = new DataTable();
            adp.Fill(dtbank);

            string bankName = "";
            string RTGS = "";
            string MICR = "";
            string acname = "";
            string acno = "";
            if (dtbank.Rows.Count > 0)
            {
                bankName = Convert.ToString(dtbank.Rows[0]["DESCR"]).Trim();
                RTGS = Convert.ToString(dtbank.Rows[0]["RTGS"]).Trim();
                MICR = Convert.ToString(dtbank.Rows[0]["MICRNO"]).Trim();
                acname = Convert.ToString(dtbank.Rows[0]["CLIENTNAME"]).Trim();
                acno = Convert.ToString(dtbank.Rows[0]["ACNO"]).Trim();
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BankName##", bankName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BankRTGS##", RTGS);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BankMICRNO##", MICR);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BankACNAME##", acname);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BankACNO##", acno);



            // Requested bank details for this request; a missing row or a blank value prints NA.
            ssDataTable dtREACT_Banks = ssFunctions.getDataTable("REACT_Banks", "requestId='" + requestId + "'", "");
            string NewbankName = "";
            string NewRTGS = "";
            string NewMICR = "";
            string Newacname = "";
            string Newacno = "";
            if (dtREACT_Banks.Rows.Count > 0)
            {
                NewbankName = Convert.ToString(dtREACT_Banks.Rows[0]["bank"]).Trim();
                NewRTGS = Convert.ToString(dtREACT_Banks.Rows[0]["RTGS"]).Trim();
                NewMICR = Convert.ToString(dtREACT_Banks.Rows[0]["MICR"]).Trim();
                Newacname = Convert.ToString(dtREACT_Banks.Rows[0]["acName"]).Trim();
                Newacno = Convert.ToString(dtREACT_Banks.Rows[0]["acNo"]).Trim();
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewBankName##", CommonFunctions.setEmptyDefaultValue(NewbankName, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewBankRTGS##", CommonFunctions.setEmptyDefaultValue(NewRTGS, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewBankMICRNO##", CommonFunctions.setEmptyDefaultValue(NewMICR, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewBankAcName##", CommonFunctions.setEmptyDefaultValue(Newacname, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewBankACNO##", CommonFunctions.setEmptyDefaultValue(Newacno, "NA"));


            string NewAuthRepName = "";
            string NewAuthRepRelation = "";
            string NewAuthRepMobile = "";
            string NewAuthRepEmail = "";
            string NewAuthRepAddress = "";
            string NewAuthRepKYCNO = "";
            string NewAuthRepFatherSpouseName = "";
            string NewAuthRepMotherName = "";
            string NewAuthRepDOB = "";
            string NewAuthRepGender = "";
            string NewAuthRepNationality = "";
            string NewAuthRepPAN = "";
            string NewAuthRepAADHAAR = "";
            string NewAuthRepAADHAARLast4digits = "";
            ssDataTable dtREACT_AUTHREP = ssFunctions.getDataTable("REACT_AUTHREP", "requestId='" + requestId + "'", "");
            if (dtREACT_AUTHREP.Rows.Count > 0)
            {
                // A representative NAME of 'Skip' prints NA, the same as having no representative
                // row.
                NewAuthRepName = Convert.ToString(dtREACT_AUTHREP.Rows[0]["NAME"]).Trim() == "Skip" ? "NA" : Convert.ToString(dtREACT_AUTHREP.Rows[0]["NAME"]).Trim();
                NewAuthRepRelation = Convert.ToString(dtREACT_AUTHREP.Rows[0]["Relation"]).Trim();
                NewAuthRepMobile = Convert.ToString(dtREACT_AUTHREP.Rows[0]["Mobile"]).Trim();
                NewAuthRepEmail = Convert.ToString(dtREACT_AUTHREP.Rows[0]["Email"]).Trim();
                NewAuthRepAddress = Convert.ToString(dtREACT_AUTHREP.Rows[0]["Address"]).Trim();
                NewAuthRepKYCNO = Convert.ToString(dtREACT_AUTHREP.Rows[0]["KYCNO"]).Trim();
                NewAuthRepFatherSpouseName = Convert.ToString(dtREACT_AUTHREP.Rows[0]["FatherSpouseName"]).Trim();
                NewAuthRepMotherName = Convert.ToString(dtREACT_AUTHREP.Rows[0]["MotherName"]).Trim();
                // A DOB of 1900-01-01 counts as not given and prints NA through the default below;
                // any other date is printed day first with dashes.
                NewAuthRepDOB = Convert.ToDateTime(dtREACT_AUTHREP.Rows[0]["DOB"]).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : Convert.ToDateTime(dtREACT_AUTHREP.Rows[0]["DOB"]).ToString("dd-MM-yyyy");
                NewAuthRepGender = eKYCfunctions.getGenderByCode(Convert.ToString(dtREACT_AUTHREP.Rows[0]["Gender"]).Trim());
                NewAuthRepNationality = Convert.ToString(dtREACT_AUTHREP.Rows[0]["Nationality"]).Trim();
                NewAuthRepPAN = Convert.ToString(dtREACT_AUTHREP.Rows[0]["PAN"]).Trim();
                NewAuthRepAADHAAR = Convert.ToString(dtREACT_AUTHREP.Rows[0]["AADHAAR"]).Trim();
                // Keeps the last four characters of the trimmed AADHAAR value, or the whole value
                // when it has four or fewer, e.g. '123456789012' gives '9012' and '987' stays
                // '987'.
                NewAuthRepAADHAARLast4digits = Convert.ToString(dtREACT_AUTHREP.Rows[0]["AADHAAR"]).Trim().Length <= 4 ? Convert.ToString(dtREACT_AUTHREP.Rows[0]["AADHAAR"]).Trim() : Convert.ToString(dtREACT_AUTHREP.Rows[0]["AADHAAR"]).Trim().Substring(Convert.ToString(dtREACT_AUTHREP.Rows[0]["AADHAAR"]).Trim().Length - 4).Trim();
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepName##", CommonFunctions.setEmptyDefaultValue(NewAuthRepName, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepRelation##", CommonFunctions.setEmptyDefaultValue(NewAuthRepRelation, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMobile##", CommonFunctions.setEmptyDefaultValue(NewAuthRepMobile, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepEmail##", CommonFunctions.setEmptyDefaultValue(NewAuthRepEmail, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAddress##", CommonFunctions.setEmptyDefaultValue(NewAuthRepAddress, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepKYCNO##", CommonFunctions.setEmptyDefaultValue(NewAuthRepKYCNO, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepFatherSpouseName##", CommonFunctions.setEmptyDefaultValue(NewAuthRepFatherSpouseName, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepMotherName##", CommonFunctions.setEmptyDefaultValue(NewAuthRepMotherName, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepDOB##", CommonFunctions.setEmptyDefaultValue(NewAuthRepDOB, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepGender##", CommonFunctions.setEmptyDefaultValue(NewAuthRepGender, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepNationality##", CommonFunctions.setEmptyDefaultValue(NewAuthRepNationality, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepPAN##", CommonFunctions.setEmptyDefaultValue(NewAuthRepPAN, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAAR##", CommonFunctions.setEmptyDefaultValue(NewAuthRepAADHAAR, "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AuthRepAADHAARLast4digits##", CommonFunctions.setEmptyDefaultValue(NewAuthRepAADHAARLast4digits, "NA"));

            // Demat rows for the request. A row with dpStatus Active fills the existing-account
            // placeholders, and a Frozen row with unfreezeReq set fills the unfreeze placeholders.
            // With several matches the last one in row order wins, and with none the values stay
            // NA.
            ssDataTable dtNEW_DP = ssFunctions.getDataTable("REACT_DP", "requestId='" + requestId + "'", "");

            string ExistingActiveDPName = "NA";
            string ExistingActiveDPID = "NA";
            string ExistingActiveClientID = "NA";

            string unfreezeDPName = "NA";
            string unfreezeDPID = "NA";
            string unfreezeClientID = "NA";
            string unfreezeDPfreezeCode = "NA";

            foreach (DataRow rw in dtNEW_DP.Rows)
            {
                string type = Convert.ToString(rw["type"]);
                string dpStatus = Convert.ToString(rw["dpStatus"]);
                string freezeCode = Convert.ToString(rw["freezeCode"]);
                bool unfreezeReq = Convert.ToBoolean(rw["unfreezeReq"]);
                string DPName = Convert.ToString(rw["DPName"]);
                string DPID = Convert.ToString(rw["DPID"]);
                string clientId = Convert.ToString(rw["clientId"]);

                if (dpStatus == "Active")
                {
                    ExistingActiveDPName = DPName;
                    ExistingActiveDPID = DPID;
                    ExistingActiveClientID = clientId;
                }
                if (dpStatus == "Frozen" && unfreezeReq)
                {
                    unfreezeDPName = DPName;
                    unfreezeDPID = DPID;
                    unfreezeClientID = clientId;
                    unfreezeDPfreezeCode = freezeCode;
                }


            }

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingActiveDPName##", ExistingActiveDPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingActiveDPID##", ExistingActiveDPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingActiveClientID##", ExistingActiveClientID);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##unfreezeReqDPName##", unfreezeDPName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##unfreezeReqDPID##", unfreezeDPID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##unfreezeReqClientID##", unfreezeClientID);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##unfreezeReqDPfreezeCode##", unfreezeDPfreezeCode);


            //Trading Preferences
            string tradingPreferenceDescr = "";
            ssDataTable dtSegment = ssFunctions.getDataTable("REACT_SEGMENTS", "requestId='" + requestId + "'", "");
            foreach (DataColumn cl in dtSegment.Columns)
            {
                // Each column of the first REACT_SEGMENTS row other than requestId, npk and date
                // (compared case-insensitively) adds its name when true, e.g. NSE true, BSE false,
                // MCX true give 'NSE, MCX, ' before the trailing separator is removed. Every such
                // column must convert to Boolean. With no row nothing is added and the placeholder
                // prints NA.
                tradingPreferenceDescr += (dtSegment.Rows.Count > 0 && cl.ColumnName.ToLower() != "requestId".ToLower() && cl.ColumnName.ToLower() != "npk".ToLower() && cl.ColumnName.ToLower() != "date".ToLower() && (Convert.ToBoolean(dtSegment.Rows[0][cl]))) ? cl.ColumnName + ", " : "";
            }
            tradingPreferenceDescr = Regex.Replace(tradingPreferenceDescr, ", $", "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##TradingPreference##", CommonFunctions.setEmptyDefaultValue(tradingPreferenceDescr, "NA"));


            //Nominee replace in document
            DataTable dtMS_NOMINEE = getPresentNomineesTable();

            // Existing nominees from DLMAST_NOMINEE are placed by NomineeNo 1 to 3; other numbers
            // are ignored and absent nominees leave empty strings.
            string Nominee1Name = "";
            string Nominee1Address = "";
            string Nominee1Relationship = "";
            string Nominee1Percentage = "";
            string Nominee2Name = "";
            string Nominee2Address = "";
            string Nominee2Relationship = "";
            string Nominee2Percentage = "";
            string Nominee3Name = "";
            string Nominee3Address = "";
            string Nominee3Relationship = "";
            string Nominee3Percentage = "";

            if (dtMS_NOMINEE.Rows.Count > 0)
            {
                foreach (DataRow dr in dtMS_NOMINEE.Rows)
                {
                    string Nominee_Id = Convert.ToString(dr["NomineeNo"]).Trim();

                    string Nominee_Prefix = Convert.ToString(dr["Prefix"]).Trim();
                    string Nominee_Descr = Convert.ToString(dr["Descr"]).Trim();
                    string Nominee_Relation = Convert.ToString(dr["Relation"]).Trim();

                    // A blank Percent counts as 100; the value is parsed as a double and printed
                    // in its shortest form, e.g. '50.00' becomes '50' and '33.5' stays '33.5'.
                    string Nominee_Percentage = Convert.ToString(Convert.ToDouble(String.IsNullOrEmpty(Convert.ToString(dr["Percent"]).Trim()) ? "100" : Convert.ToString(dr["Percent"]).Trim()));

                    string Nominee_Add1 = Convert.ToString(dr["Add1"]).Trim();
                    string Nominee_Add2 = Convert.ToString(dr["Add2"]).Trim();
                    string Nominee_Add3 = Convert.ToString(dr["Add3"]).Trim();
                    string Nominee_City = Convert.ToString(dr["City"]).Trim();
                    string Nominee_Pincode = Convert.ToString(dr["Pincode"]).Trim();
                    string Nominee_State = Convert.ToString(dr["State"]).Trim();
                    string Nominee_Country = Convert.ToString(dr["Country"]).Trim();
                    // The existing address joins every part with fixed separators even when parts
                    // are empty, unlike the new nominee address below, which skips empty parts.
                    string Nominee_Address = Nominee_Add1 + ", " + Nominee_Add2 + ", " + Nominee_Add3 + ", " + Nominee_City + " - " + Nominee_Pincode + ", " + Nominee_State + ", " + Nominee_Country;

                    string Nominee_Mobile = Convert.ToString(dr["Mobile"]).Trim();
                    string Nominee_Email = Convert.ToString(dr["Email"]).Trim();

                    string Nominee_IdType = Convert.ToString(dr["IdType"]).Trim();
                    string Nominee_IdNumber = Convert.ToString(dr["IdNumber"]).Trim();

                    string Nominee_DOB = (Convert.ToDateTime(dr["DOB"]).ToString("yyyy-MM-dd") == "1900-01-01" ? "" : Convert.ToDateTime(dr["DOB"]).ToString("yyyy-MM-dd"));
                    bool Nominee_IsMinor = Convert.ToBoolean(dr["IsMinor"]);
                    string Nominee_GdPrefix = Convert.ToString(dr["GdPrefix"]).Trim();
                    string Nominee_GdDescr = Convert.ToString(dr["GdDescr"]).Trim();
                    string Nominee_GdRelation = Convert.ToString(dr["GdRelation"]).Trim();
                    string Nominee_GdAdd1 = Convert.ToString(dr["GdAdd1"]).Trim();
                    string Nominee_GdAdd2 = Convert.ToString(dr["GdAdd2"]).Trim();
                    string Nominee_GdAdd3 = Convert.ToString(dr["GdAdd3"]).Trim();
                    string Nominee_GdCity = Convert.ToString(dr["GdCity"]).Trim();
                    string Nominee_GdPincode = Convert.ToString(dr["GdPincode"]).Trim();
                    string Nominee_GdState = Convert.ToString(dr["GdState"]).Trim();
                    string Nominee_GdCountry = Convert.ToString(dr["GdCountry"]).Trim();
                    string Nominee_GdMobile = Convert.ToString(dr["GdMobile"]).Trim();
                    string Nominee_GdEmail = Convert.ToString(dr["GdEmail"]).Trim();
                    string Nominee_GdIdType = Convert.ToString(dr["GdIdType"]).Trim();
                    string Nominee_GdIdNumber = Convert.ToString(dr["GdIdNumber"]).Trim();

                    if (Nominee_Id == "1")
                    {
                        Nominee1Name = Nominee_Descr;
                        Nominee1Address = Nominee_Address;
                        Nominee1Relationship = Nominee_Relation;
                        Nominee1Percentage = Nominee_Percentage;
                    }
                    else if (Nominee_Id == "2")
                    {
                        Nominee2Name = Nominee_Descr;
                        Nominee2Address = Nominee_Address;
                        Nominee2Relationship = Nominee_Relation;
                        Nominee2Percentage = Nominee_Percentage;
                    }
                    else if (Nominee_Id == "3")
                    {
                        Nominee3Name = Nominee_Descr;
                        Nominee3Address = Nominee_Address;
                        Nominee3Relationship = Nominee_Relation;
                        Nominee3Percentage = Nominee_Percentage;
                    }
                }

            }

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Name##", Nominee1Name);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Address##", Nominee1Address);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Relationship##", Nominee1Relationship);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee1Percentage##", Nominee1Percentage);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Name##", Nominee2Name);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Address##", Nominee2Address);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Relationship##", Nominee2Relationship);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee2Percentage##", Nominee2Percentage);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Name##", Nominee3Name);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Address##", Nominee3Address);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Relationship##", Nominee3Relationship);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ExistingNominee3Percentage##", Nominee3Percentage);

            // Nominee entries made for this request, read separately from the existing ones above.
            ssDataTable dtREACT_Nominees = ssFunctions.getDataTable("REACT_Nominees", "requestId='" + requestId + "'", "");

            //Code to create new records if no records present
            bool optOutFlag = false;
            // When the request has no nominee rows, three blank rows numbered 1 to 3 are appended
            // for requestId and saved one by one.
            if (dtREACT_Nominees.Rows.Count < 1)
            {
                for (int i = 1; i <= 3; i++)
                {
                    dtREACT_Nominees.ssAppendBlank();
                    dtREACT_Nominees.ssReplace("requestId", requestId);
                    dtREACT_Nominees.ssReplace("nomineeNo", i);
                    dtREACT_Nominees.ssUpdate();
                }
            }

            foreach (DataRow dr in dtREACT_Nominees.Rows)
            {
                string nomineeNo = Convert.ToString(dr["nomineeNo"]).Trim();
                bool optOut = Convert.ToBoolean(dr["optOut"]);
                // optOutFlag becomes true if any nominee row is opted out; after the loop it
                // decides which nomination signature placeholders are filled.
                if (optOut == true) optOutFlag = true;
                string optOutYesNo = optOut ? "Yes" : "No";

                string prefix = Convert.ToString(dr["prefix"]).Trim();
                string descr = Convert.ToString(dr["descr"]).Trim();
                // Percentage and address stay empty for a row with no nominee name, so blank rows
                // print nothing there.
                string percentage = String.IsNullOrEmpty(descr) ? "" : Convert.ToString(dr["percent"]).Trim();
                string relation = Convert.ToString(dr["relation"]).Trim();

                string Add1 = Convert.ToString(dr["Add1"]).Trim();
                string Add2 = Convert.ToString(dr["Add2"]).Trim();
                string Add3 = Convert.ToString(dr["Add3"]).Trim();
                string City = Convert.ToString(dr["City"]).Trim();
                string Pin = Convert.ToString(dr["Pin"]).Trim();
                string State = Convert.ToString(dr["State"]).Trim();
                string Country = Convert.ToString(dr["Country"]).Trim();
                // The new address skips empty parts, e.g. Add1 'A', Add2 '', City 'Pune', Pin
                // '411001' gives 'A, Pune, 411001'; here the pin follows a comma rather than a
                // dash.
                string address = String.IsNullOrEmpty(descr) ? "" : Add1 + (string.IsNullOrEmpty(Add2) ? "" : ", " + Add2) + (string.IsNullOrEmpty(Add3) ? "" : ", " + Add3) + (string.IsNullOrEmpty(City) ? "" : ", " + City) + (string.IsNullOrEmpty(Pin) ? "" : ", " + Pin) + (string.IsNullOrEmpty(State) ? "" : ", " + State) + (string.IsNullOrEmpty(Country) ? "" : ", " + Country);

                string mobile = Convert.ToString(dr["mobile"]).Trim();
                string email = Convert.ToString(dr["email"]).Trim();

                string IdProof = Convert.ToString(dr["IdProof"]).Trim();
                // ID proof codes are turned into display text through the getIdType list;
                // FindByValue returns null for a code missing from that list, and reading Text
                // then throws.
                IdProof = string.IsNullOrEmpty(IdProof) ? "" : eKYCfunctions.getIdType().FindByValue(IdProof).Text;
                string IdNumber = Convert.ToString(dr["IdNumber"]).Trim();


                //new Adding Address Minor part
                bool isMinor = Convert.ToBoolean(dr["isMinor"]);
                string minorYesNo = isMinor ? "Yes" : "No";
                // DOB is printed only for a named nominee who is not opted out; it is converted
                // from the stored DOB whether or not isMinor is set.
                string DOB = (String.IsNullOrEmpty(descr) || optOut) ? "" : Convert.ToDateTime(dr["DOB"]).ToString("dd-MM-yyyy");

                string GDPrefix = Convert.ToString(dr["GDprefix"]).Trim();
                string GDdescr = Convert.ToString(dr["GDdescr"]).Trim();
                string GDrelation = Convert.ToString(dr["GDrelation"]).Trim();

                string GDAdd1 = Convert.ToString(dr["GDAdd1"]).Trim();
                string GDAdd2 = Convert.ToString(dr["GDAdd2"]).Trim();
                string GDAdd3 = Convert.ToString(dr["GDAdd3"]).Trim();
                string GDCity = Convert.ToString(dr["GDCity"]).Trim();
                string GDPin = Convert.ToString(dr["GDPin"]).Trim();
                string GDState = Convert.ToString(dr["GDState"]).Trim();
                string GDCountry = Convert.ToString(dr["GDCountry"]).Trim();
                // The guardian address is built only for a minor nominee, with the same empty-part
                // skipping as the nominee address.
                string GDaddress = !isMinor ? "" : GDAdd1 + (string.IsNullOrEmpty(GDAdd2) ? "" : ", " + GDAdd2) + (string.IsNullOrEmpty(GDAdd3) ? "" : ", " + GDAdd3) + (string.IsNullOrEmpty(GDCity) ? "" : ", " + GDCity) + (string.IsNullOrEmpty(GDPin) ? "" : ", " + GDPin) + (string.IsNullOrEmpty(GDState) ? "" : ", " + GDState) + (string.IsNullOrEmpty(GDCountry) ? "" : ", " + GDCountry);

                string GDmobile = Convert.ToString(dr["GDmobile"]).Trim();
                string GDemail = Convert.ToString(dr["GDemail"]).Trim();

                string GDIdProof = Convert.ToString(dr["GDIdProof"]).Trim();
                GDIdProof = string.IsNullOrEmpty(GDIdProof) ? "" : eKYCfunctions.getIdType().FindByValue(GDIdProof).Text;
                string GDIdNumber = Convert.ToString(dr["GDIdNumber"]).Trim();

                // For nominee 1 with no name and optOut set, the name becomes Optout (descr is
                // assigned too). Any other nominee 1 without a name prints NA, while nominees 2
                // and 3 without a name print empty. Address, percentage and DOB were already
                // computed from the empty descr, so they stay empty in the Optout case.
                string nomineeName = (nomineeNo == "1" && String.IsNullOrEmpty(descr) && optOut) == true ? (descr = "Optout") : descr;
                if (nomineeNo == "1" && String.IsNullOrEmpty(nomineeName)) nomineeName = "NA";
                //newly added part
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##optOutYesNoNominee" + nomineeNo + "##", optOutYesNo);
                // Placeholder names are built from the row's nomineeNo, e.g. nomineeNo 2 fills
                // ##NewNominee2Name##; the DOB marker follows the pattern ##NewNomineeMinor2DOB##
                // instead.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Prefix##", prefix);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Name##", nomineeName);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Address##", address);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Percentage##", percentage);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Relationship##", relation);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Add1##", Add1);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Add2##", Add2);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Add3##", Add3);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "City##", City);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Pincode##", Pin);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "State##", State);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Country##", Country);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Mobile##", mobile);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "Email##", email);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "IdProof##", IdProof);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "IdNumber##", IdNumber);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "MinorYesNo##", minorYesNo);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNomineeMinor" + nomineeNo + "DOB##", DOB);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GDprefix##", GDPrefix);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GdDescr##", GDdescr);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GdRelation##", GDrelation);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GdAddress##", GDaddress);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GDAdd1##", GDAdd1);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GDAdd2##", GDAdd2);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GDAdd3##", GDAdd3);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GDCity##", GDCity);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GdPincode##", GDPin);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GDState##", GDState);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GDCountry##", GDCountry);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GdMobile##", GDmobile);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GdEmail##", GDemail);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GdIdProof##", GDIdProof);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewNominee" + nomineeNo + "GDIdNumber##", GDIdNumber);
            }
            //optOutFlagReplacement
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationClientName##", optOutFlag ? "Optout" : clientName);
            // With an opt-out, the regular nomination block shows Optout and no date, and the
            // opt-out block receives the client name, date, UCC and DP client id. Without one, the
            // opt-out block is blank. NominationUCC is filled in both cases.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDate##", optOutFlag ? "" : sysDate);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationUCC##", UCC);
            // The DP client id comes from the session's BenAcNum, empty when unset. The regular
            // nomination id is filled whenever the request has nominee rows, including the three
            // blank rows created above.
            string DPClientId = string.IsNullOrEmpty(ssApp.oApp.SessionVars.BenAcNum) ? "" : ssApp.oApp.SessionVars.BenAcNum;
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NominationDPClientId##", dtREACT_Nominees.Rows.Count > 0 ? DPClientId : string.Empty);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptOutNominationDate##", optOutFlag ? sysDate : "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationName##", optOutFlag ? clientName : "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationUCC##", optOutFlag ? UCC : "");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##OptoutNominationDPClientId##", optOutFlag ? DPClientId : "");
        }

        /// <summary>
        /// Reads the client's existing nominees from DLMAST_NOMINEE for the session's Subcd. Text
        /// columns are trimmed in SQL and MinorDOB is exposed as DOB, so replaceWordVariables reads
        /// them by these aliases.
        /// </summary>
        DataTable getPresentNomineesTable()
        {
            var oDF = new garvaNor.ssDataFilter();
            oDF.TableName = "DLMAST_NOMINEE";
            // Percent is bracketed because it is a T-SQL keyword; the aliases are exactly the
            // column names replaceWordVariables reads.
            oDF.Columns = @"NomineeNo,
                                        Date,
                                        LTRIM(RTRIM(Prefix)) as Prefix,
                                        LTRIM(RTRIM(Descr)) as Descr,
                                        [Percent],
                                        LTRIM(RTRIM(Relation)) as Relation,
                                        LTRIM(RTRIM(Add1)) as Add1,
                                        LTRIM(RTRIM(Add2)) as Add2,
                                        LTRIM(RTRIM(Add3)) as Add3,
                                        LTRIM(RTRIM(City)) as City,
                                        LTRIM(RTRIM(Pincode)) as Pincode,
                                        LTRIM(RTRIM(State)) as State,
                                        LTRIM(RTRIM(Country)) as Country,
                                        LTRIM(RTRIM(Mobile)) as Mobile,
                                        LTRIM(RTRIM(Phone)) as Phone,
                                        LTRIM(RTRIM(Email)) as Email,
                                        LTRIM(RTRIM(IdType)) as IdType,
                                        LTRIM(RTRIM(IdNumber)) as IdNumber,
                                        IsMinor,
                                        MinorDOB as DOB,
                                        LTRIM(RTRIM(GdPrefix)) as GdPrefix,
                                        LTRIM(RTRIM(GdDescr)) as GdDescr,
                                        LTRIM(RTRIM(GdRelation)) as GdRelation,
                                        LTRIM(RTRIM(GdAdd1)) as GdAdd1,
                                        LTRIM(RTRIM(GdAdd2)) as GdAdd2,
                                        LTRIM(RTRIM(GdAdd3)) as GdAdd3,
                                        LTRIM(RTRIM(GdCity)) as GdCity,
                                        LTRIM(RTRIM(GdPincode)) as GdPincode,
                                        LTRIM(RTRIM(GdState)) as GdState,
                                        LTRIM(RTRIM(GdCountry)) as GdCountry,
                                        LTRIM(RTRIM(GdMobile)) as GdMobile,
                                        LTRIM(RTRIM(GdPhone)) as GdPhone,
                                        LTRIM(RTRIM(GdEmail)) as GdEmail,
                                        LTRIM(RTRIM(GdIdType)) as GdIdType,
                                        LTRIM(RTRIM(GdIdNumber)) as GdIdNumber";
            oDF.AddWhere("SUBCD='" + ssApp.oApp.SessionVars.Subcd + "'");
            return oDF.getDataTable(true);
        }

        /// <summary>
        /// Adds the request's uploaded material to the PDF at pdfPath in a fixed order. Photo and
        /// signature are first drawn at configured positions; then PAN, UID copy, signature and
        /// photo go through insertFileintoPDF, followed by bank verification, representative files,
        /// other demat client masters, and nominee and guardian ID proofs. Returns false with a
        /// modal message when required uploads are missing or too large, and lets library
        /// exceptions through to generatePDF.
        /// </summary>
        private bool insertFilesintoPDF(string baseReActivationTemplatesFolderPath, string baseReActivationTempFolderPath, string pdfPath)
        {
            //add captured photo, signature, docs into pdf
            ssDataTable dtREACT_documents = ssFunctions.getDataTable("REACT_documents", "requestId='" + requestId + "'", "");

            // The document row must exist, since Rows[0] is read without a count check;
            // generatePDF ensures this by redirecting when uploads are missing.
            string photoFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_documents.Rows[0]["capturePhotoFileContent"]), string.Empty);
            string photoFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_documents.Rows[0]["capturePhotoFileName"]), string.Empty);
            string signatureFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_documents.Rows[0]["signatureFileContent"]), string.Empty);
            string signatureFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_documents.Rows[0]["signatureFileName"]), string.Empty);
            string panFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_documents.Rows[0]["panFileName"]), string.Empty);
            string panFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_documents.Rows[0]["panFileContent"]), string.Empty);
            string AadhaarFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_documents.Rows[0]["AadhaarFileContent"]), string.Empty);
            string AadhaarFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_documents.Rows[0]["AadhaarFileName"]), string.Empty);

            // Photo, signature, PAN and UID copy are all required here, even when generatePDF
            // accepted only an income proof for a client whose information was correct.
            if (string.IsNullOrEmpty(photoFileContent) || string.IsNullOrEmpty(signatureFileContent) || string.IsNullOrEmpty(panFileContent) || string.IsNullOrEmpty(AadhaarFileContent))
            {
                hdnMsgModalOpen.Value = "Error in upload file####Photo/Signature/PAN/Aadhaar files not available! Please upload.";
                return false;
            }

            // Stored files are text, so each is re-encoded with the default code page to get its
            // byte size. This array holds the photo content and is reused as the Photo attachment
            // below.
            byte[] aadharBytes = System.Text.Encoding.Default.GetBytes(photoFileContent);
            float aadharMB = aadharBytes.Length / 1024f / 1024f;

            byte[] signatureBytes = System.Text.Encoding.Default.GetBytes(signatureFileContent);
            float signatureMB = signatureBytes.Length / 1024f / 1024f;

            byte[] panBytes = System.Text.Encoding.Default.GetBytes(panFileContent);
            float panMB = panBytes.Length / 1024f / 1024f;

            byte[] otherBytes = System.Text.Encoding.Default.GetBytes(AadhaarFileContent);
            float otherMB = otherBytes.Length / 1024f / 1024f;

            // Each limit is 1 MB, i.e. 1,048,576 bytes: a 614,400-byte file gives about 0.59 and
            // passes, while a 1,200,000-byte file gives about 1.14 and is rejected. These checks
            // cover signature, PAN and UID copy.
            if (signatureMB > 1)
            {
                hdnMsgModalOpen.Value = "Error in signature file upload ####You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                return false;
            }

            if (panMB > 1)
            {
                hdnMsgModalOpen.Value = "Error in PAN card copy file####You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                return false;
            }

            if (otherMB > 1)
            {
                hdnMsgModalOpen.Value = "Error in Aadhaar copy file####You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                return false;
            }

            // Photo and signature are written to temp files because insertImageToPDF takes a file
            // path; both are deleted after placement.
            string capturedPhotoFilePath = CommonFunctions.saveTempFile(baseReActivationTempFolderPath, requestId, photoFileName, System.Text.Encoding.Default.GetBytes(photoFileContent));
            string capturedSignatureFilePath = CommonFunctions.saveTempFile(baseReActivationTempFolderPath, requestId, signatureFileName, System.Text.Encoding.Default.GetBytes(signatureFileContent));

            // COORDINATES_REACT_SETUP holds JSON whose PDFphoto and PDFWetSignature strings list
            // placements separated by ';'. Each placement holds five comma-separated integers
            // passed in order to insertImageToPDF, e.g. '1,10,20,30,40;3,10,20,30,40' draws the
            // image twice. A missing key or a non-integer field throws.
            string findJson = ssFunctions.GetKeyData("COORDINATES_REACT_SETUP", "", 0).Trim();
            dynamic csObj = JsonConvert.DeserializeObject(findJson);
            foreach (String parts in ((string)csObj["PDFphoto"]).Split(';'))
            {
                String[] st2 = parts.Split(',');
                pdfModification.insertImageToPDF(pdfPath, Convert.ToInt32(st2[0]), capturedPhotoFilePath, Convert.ToInt32(st2[1]), Convert.ToInt32(st2[2]), Convert.ToInt32(st2[3]), Convert.ToInt32(st2[4]), "");
            }
            foreach (String parts in ((string)csObj["PDFWetSignature"]).Split(';'))
            {
                String[] st2 = parts.Split(',');
                pdfModification.insertImageToPDF(pdfPath, Convert.ToInt32(st2[0]), capturedSignatureFilePath, Convert.ToInt32(st2[1]), Convert.ToInt32(st2[2]), Convert.ToInt32(st2[3]), Convert.ToInt32(st2[4]), "");
            }



            // The positioned copies are no longer needed once both images are drawn.
            CommonFunctions.deleteFile(capturedPhotoFilePath);
            CommonFunctions.deleteFile(capturedSignatureFilePath);

            //insert other files
            insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, panFileName, System.Text.Encoding.Default.GetBytes(panFileContent), "PAN card");
            // These four calls add the full uploads with their labels after the positioned images,
            // in the order PAN, UID copy, signature, photo.
            insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, AadhaarFileName, System.Text.Encoding.Default.GetBytes(AadhaarFileContent), "Aadhaar");
            insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, signatureFileName, System.Text.Encoding.Default.GetBytes(signatureFileContent), "Signature");
            insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, photoFileName, aadharBytes, "Photo");

            //insert Bank verification file
            ssDataTable dtREACT_Banks = ssFunctions.getDataTable("REACT_Banks", "requestId='" + requestId + "'", "");
            // A bank verification file is added only when both its content and its name are
            // present; its label includes the verification value.
            if (dtREACT_Banks.Rows.Count > 0)
            {
                string verification = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_Banks.Rows[0]["verification"]), string.Empty);
                string verificationFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_Banks.Rows[0]["verificationFileContent"]), string.Empty);
                string verificationFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_Banks.Rows[0]["verificationFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(verificationFileContent) && !string.IsNullOrEmpty(verificationFileName))
                {
                    insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, verificationFileName, Encoding.Default.GetBytes(verificationFileContent), "Bank verification: " + verification);
                }
            }

            //insert authorised representative's files
            ssDataTable dtREACT_AuthRep = ssFunctions.getDataTable("REACT_AUTHREP", "requestId='" + requestId + "'", "");
            // Each representative file is optional and is added only when its content is
            // non-empty.
            if (dtREACT_AuthRep.Rows.Count > 0)
            {
                string PhotoFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_AuthRep.Rows[0]["PhotoFileContent"]), string.Empty);
                string PhotoFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_AuthRep.Rows[0]["PhotoFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(PhotoFileContent)) insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, PhotoFileName, Encoding.Default.GetBytes(PhotoFileContent), "Authorized Representative's Photo");

                string SignatureFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_AuthRep.Rows[0]["SignatureFileContent"]), string.Empty);
                string SignatureFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_AuthRep.Rows[0]["SignatureFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(SignatureFileContent)) insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, SignatureFileName, Encoding.Default.GetBytes(SignatureFileContent), "Authorized Representative's Signature");

                string PANFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_AuthRep.Rows[0]["PANFileContent"]), string.Empty);
                string PANFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_AuthRep.Rows[0]["PANFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(PANFileContent)) insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, PANFileName, Encoding.Default.GetBytes(PANFileContent), "Authorized Representative's PAN");

                string AuthRepAadhaarFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_AuthRep.Rows[0]["AadhaarFileContent"]), string.Empty);
                string AuthRepAadhaarFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREACT_AuthRep.Rows[0]["AadhaarFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(AuthRepAadhaarFileContent)) insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, AuthRepAadhaarFileName, Encoding.Default.GetBytes(AuthRepAadhaarFileContent), "Authorized Representative's Aadhaar");

            }

            //insert client master fiiles
            ssDataTable dtNEW_DP = ssFunctions.getDataTable("REACT_DP", "requestId='" + requestId + "'", "");
            // Every demat row with a client master file adds it, labelled with DPID and client id
            // run together, e.g. DPID 'A1' and client id '22' give [A122].
            foreach (DataRow rw in dtNEW_DP.Rows)
            {
                string type = Convert.ToString(rw["type"]);
                string dpStatus = Convert.ToString(rw["dpStatus"]);
                string freezeCode = Convert.ToString(rw["freezeCode"]);
                bool unfreezeReq = Convert.ToBoolean(rw["unfreezeReq"]);
                string DPName = Convert.ToString(rw["DPName"]);
                string DPID = Convert.ToString(rw["DPID"]);
                string clientId = Convert.ToString(rw["clientId"]);
                string clientMasterFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(rw["clientMasterFileContent"]), string.Empty);
                string clientMasterFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(rw["clientMasterFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(clientMasterFileContent)) insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, clientMasterFileName, Encoding.Default.GetBytes(clientMasterFileContent), "Other Demat Account [" + DPID + clientId + "] client master");
            }


            //insert nominees files
            ssDataTable dtNominees = ssFunctions.getDataTable("REACT_Nominees", "requestId='" + requestId + "'", "");
            // Nominee proofs stop at the first opted-out row (break, not continue). Unnamed rows
            // are skipped, and a guardian proof is added only for a minor.
            foreach (DataRow dr in dtNominees.Rows)
            {
                bool optOut = Convert.ToBoolean(dr["optOut"]);
                if (optOut == true) break;

                string nomineeNo = Convert.ToString(dr["nomineeNo"]).Trim();

                string descr = Convert.ToString(dr["descr"]).Trim();
                if (string.IsNullOrEmpty(descr)) continue;

                string IdProof = Convert.ToString(dr["IdProof"]).Trim();
                IdProof = string.IsNullOrEmpty(IdProof) ? "" : eKYCfunctions.getIdType().FindByValue(IdProof).Text;
                string idFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["IdFileContent"]), string.Empty);
                string idFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["IdFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(idFileContent)) insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, idFileName, Encoding.Default.GetBytes(idFileContent), "Nominee" + nomineeNo + " Id Proof: " + IdProof);

                //insert guardian ID proof here
                bool isMinor = Convert.ToBoolean(dr["isMinor"]);
                if (!isMinor) continue;

                string GDIdProof = Convert.ToString(dr["GDIdProof"]).Trim();
                GDIdProof = string.IsNullOrEmpty(GDIdProof) ? "" : eKYCfunctions.getIdType().FindByValue(GDIdProof).Text;
                string GDIdFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GDIdFileContent"]), string.Empty);
                string GDIdFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dr["GDIdFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(GDIdFileContent)) insertFileintoPDF(baseReActivationTempFolderPath, pdfPath, GDIdFileName, Encoding.Default.GetBytes(GDIdFileContent), "Nominee" + nomineeNo + " Guardian's Id Proof: " + GDIdProof);
            }

            return true;
        }

        /// <summary>
        /// Writes one upload to a uniquely named temp file and inserts it into pdfPath under a
        /// title made of the label and the file name, e.g. 'PAN card' and 'pan.jpg' give 'PAN card:
        /// pan.jpg'. A .pdf file goes through insertPDFintoPDF. Other files go through
        /// insertImageToPDF with 310,320 for Photo and 480,320 otherwise, each followed by 50,50.
        /// </summary>
        private void insertFileintoPDF(string baseEKYCTempFolderPath, string pdfPath, string fileName, byte[] fileBytes, string fileFor = "")
        {
            string folderFileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + fileName;
            string finalFilePath = baseEKYCTempFolderPath + "\\" + folderFileName;
            File.WriteAllBytes(finalFilePath, fileBytes);

            string titleText = String.IsNullOrEmpty(fileFor) ? fileName : fileFor + ": " + fileName;
            // The extension test strips the dot and compares in upper case, so 'x.Pdf' and 'x.PDF'
            // both match; a file with no extension takes an image branch.
            if (Path.GetExtension(fileName).Replace(".", "").Trim().ToUpper() == "PDF".ToUpper())
            {
                // pdfPath is passed both as the target and as the old-path argument.
                string oldPdfPath = pdfPath;
                pdfModification.insertPDFintoPDF(pdfPath, finalFilePath, oldPdfPath, titleText);
            }
            else if (fileFor == "Photo")
            {
                pdfModification.insertImageToPDF(pdfPath, finalFilePath, 310, 320, 50, 50, titleText);
            }
            else
            {
                pdfModification.insertImageToPDF(pdfPath, finalFilePath, 480, 320, 50, 50, titleText);
            }

            // If the insertion throws, this line is not reached and the temp file stays in the
            // folder.
            CommonFunctions.deleteFile(finalFilePath);
        }

        /// <summary>
        /// Assembles the signature-placement text for the final PDF from COORDINATES_REACT_SETUP
        /// and writes it to a temp .txt file whose path is returned for Session. Segments are
        /// appended in order: CommonPages, DDPI when the request has it, then either
        /// OptOutNomination or Nomination, and finally the last page number, a dash and LastPage.
        /// The segments are joined as stored, so any separators between them must be inside the
        /// configured strings.
        /// </summary>
        private string createEsignCoordinatesFile(int lastPageNo, string baseEKYCTemplatesFolderPath, string baseEKYCTempFolderPath, ssDataTable dtREACT_REQUESTS)
        {
            String coordinatesText = baseEKYCTemplatesFolderPath + "\\Coordinates_Setup.json";
            string folderCoordinatesFileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_EKYC_Coordinates.txt";
            string finalCoordinatesFilePath = baseEKYCTempFolderPath + "\\" + folderCoordinatesFileName;

            string findJson = ssFunctions.GetKeyData("COORDINATES_REACT_SETUP", "", 0).Trim();
            dynamic csObj = JsonConvert.DeserializeObject(findJson);

            ssDataTable dtREACT_NOMINEEs = ssFunctions.getDataTable("REACT_Nominees", "requestId='" + requestId + "'", "");
            // Only the first nominee row decides: its optOut selects the opt-out block, and
            // otherwise a non-empty descr selects the nomination block; with no rows neither is
            // added. For example, a first row with optOut false and descr 'R' adds Nomination.
            bool optOutFlag = dtREACT_NOMINEEs.Rows.Count > 0 ? Convert.ToBoolean(dtREACT_NOMINEEs.Rows[0]["optOut"]) : false;

            bool isDDPI = Convert.ToBoolean(dtREACT_REQUESTS.Rows[0]["DDPI"]);
            String coordinates = (string)csObj["CommonPages"];

            //Added coordinates for pages having Table
            if (isDDPI)
            {
                coordinates += (string)csObj["DDPI"];
            }

            bool Nomination = false;
            if (dtREACT_NOMINEEs.Rows.Count > 0) Nomination = !String.IsNullOrEmpty(Convert.ToString(dtREACT_NOMINEEs.Rows[0]["descr"]).Trim());

            if (optOutFlag) //add optout nominee page coordinates
            {
                coordinates += (string)csObj["OptOutNomination"];
            }
            else if (Nomination) // add nominee page coordinate
            {
                coordinates += (string)csObj["Nomination"];
            }

            // lastPageNo is the page count read after attachments were inserted; with 14 pages and
            // a LastPage value of 'x', the text ends in '14-x'.
            coordinates += lastPageNo + "-" + csObj["LastPage"];

            System.IO.File.WriteAllText(finalCoordinatesFilePath, coordinates);

            return finalCoordinatesFilePath;
        }
    }
}
