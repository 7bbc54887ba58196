/*
 * Builds the signed request document for an account-modification request and prepares it as a PDF.
 * A Word template is filled with broker details, the client's master record and tick marks for
 * each requested change. It is then turned into a PDF either through LibreOffice (editing the
 * .docx with OpenXml first) or through Word automation, and both paths leave the result at a KYC
 * log path under the configured base folder. addStamptoPDF then swaps one page of that PDF for a
 * stamp-paper page taken from the StampStock table, reserving it against the request id.
 * insertFilesintoPDF adds every uploaded proof to the same PDF, reading uploads from Session and
 * from the request's bank, nominee, DP and segment rows.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Runtime.InteropServices;

using System.Data;
using System.Data.SqlClient;

using garvaNor;

using System.IO;

using Microsoft.Office.Interop.Word;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Wordprocessing = DocumentFormat.OpenXml.Wordprocessing;


using System.Text;
using System.Security.Cryptography;

using System.Drawing.Imaging;

using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        /// <summary>
        /// Fills placeholders by editing the .docx directly with OpenXml, converts it with
        /// LibreOffice and moves the output to a fresh KYC log path, which it returns; a conversion
        /// that leaves no PDF raises an error.
        /// </summary>
        private string DocToPDFUsingLibreOffice(INIFile inif, string requestId, DataTable dtAccountModification, string docFile)
        {
            string pdfFile = string.Empty; 

            // Both the output folder and the LibreOffice executable location come from the KYC
            // section of the INI file.
            string basePath = inif.Read("KYC", "BASE_FOLDER");
            string libreOfficePath = inif.Read("KYC", "libreOfficePath");

            // The document is opened for editing, so the saved placeholder values overwrite
            // docFile itself and are what LibreOffice converts afterwards.
            using (var document = WordprocessingDocument.Open(docFile, true))
            {
                var body = document.MainDocumentPart.Document.Body;

                // Broker details come from the COLIST row for CO='01', and every field is read
                // from its first row.
                var dtco = ssFunctions.getDataTable("COLIST", "CO='01'", "");
                var BrokerName = Convert.ToString(dtco.Rows[0]["DESCR"]).Trim();
                var BrokerAdd1 = Convert.ToString(dtco.Rows[0]["ADD1"]).Trim();
                var BrokerAdd2 = Convert.ToString(dtco.Rows[0]["ADD2"]).Trim();
                var BrokerAdd3 = Convert.ToString(dtco.Rows[0]["ADD3"]).Trim();
                var BrokerCity = Convert.ToString(dtco.Rows[0]["CITY"]).Trim();
                var BrokerPin = Convert.ToString(dtco.Rows[0]["PIN"]).Trim();
                var BrokerStatecd = Convert.ToString(dtco.Rows[0]["Statecd"]).Trim();
                var BrokerPhone = Convert.ToString(dtco.Rows[0]["PHONES"]).Trim();
                var BrokerEmail = Convert.ToString(dtco.Rows[0]["EMAIL"]).Trim();
                var BrokerFax = Convert.ToString(dtco.Rows[0]["TELEFAX"]).Trim();
                var BrokerSebiRegNo = Convert.ToString(dtco.Rows[0]["SEBI_REG"]).Trim();
                var BrokerWeb = Convert.ToString(dtco.Rows[0]["CorpWeb"]).Trim();

                var BrokerCompAdd1 = Convert.ToString(dtco.Rows[0]["ComplAdd1"]).Trim();
                var BrokerCompAdd2 = Convert.ToString(dtco.Rows[0]["ComplAdd2"]).Trim();
                var BrokerCompAdd3 = Convert.ToString(dtco.Rows[0]["ComplAdd3"]).Trim();
                var BrokerCompCity = Convert.ToString(dtco.Rows[0]["Complcity"]).Trim();
                var BrokerCompPin = Convert.ToString(dtco.Rows[0]["Complpin"]).Trim();

                var BrokerCustCarePhone = Convert.ToString(dtco.Rows[0]["CCarePhone"]).Trim();
                var BrokerCustCareEmail = Convert.ToString(dtco.Rows[0]["CCareEmail"]).Trim();
                var BrokerCIN = Convert.ToString(dtco.Rows[0]["CoCIN"]).Trim();
                var BrokerGST = Convert.ToString(dtco.Rows[0]["GSTIN"]).Trim();

                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerName##", BrokerName);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerCity##", BrokerCity);
                // The address is joined with fixed separators, so an empty part still leaves its
                // ", " behind, giving for example "L1, L2, , CityX - 123456, ST" when ADD3 is
                // blank.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerAddress##", BrokerAdd1 + ", " + BrokerAdd2 + ", " + BrokerAdd3 + ", " + BrokerCity + " - " + BrokerPin + ", " + BrokerStatecd);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerPhone##", BrokerPhone);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerFax##", BrokerFax);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerEmail##", BrokerEmail);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerWebsite##", BrokerWeb);

                // Client master fields are filled first, then the tick marks and values for the
                // requested changes; each call replaces its own set of ## tokens in the same body.
                replaceMastTableVariables(body);
                replaceAccountModificationVariables(body, requestId, dtAccountModification);

                ((OpenXmlPartRootElement)document.MainDocumentPart.Document).Save();
            }

            string workingDirectory;
            string exePath;
            string returnvalue = string.Empty;

            // LibreOffice writes its output beside the source document, which is why the expected
            // PDF path below is docFile with its extension changed.
            workingDirectory = Path.GetDirectoryName(docFile);
            // The loop below waits for the output file, so the code does not rely on the PDF
            // existing when this call returns.
            exePath = CommonFunctions.ConvertToPdf(libreOfficePath, docFile, workingDirectory);

            string pdfpath = Path.ChangeExtension(docFile, "pdf");

            // The final name is a new log path under the base folder for the REKYCMOD request
            // type, separate from the intermediate PDF next to the template.
            pdfFile = CommonFunctions.getKYCLogFilepath(basePath, reqTypeREKYCMOD, ".pdf");

            int pdfPathCount = 0;
            // Polls once a second for the converted file and gives up after 30 checks, about 30
            // seconds; a PDF that is still missing then raises the error.
            while (!File.Exists(pdfpath))
            {
                System.Threading.Thread.Sleep(1000);
                pdfPathCount++;
                if (pdfPathCount == 30)
                {
                    returnvalue = "Sonmething is wrong unable to convert or create PDF file";
                    break;
                }
            }

            // Copies over any existing file at the log path, then deletes the intermediate PDF so
            // that a later conversion of the same document cannot find a stale file and stop
            // waiting early.
            if (File.Exists(pdfpath))
            {
                File.Copy(pdfpath, pdfFile, true);
                CommonFunctions.deleteFile(pdfpath);
            }
            else
            {
                throw new Exception(returnvalue);
            }

            return pdfFile;
        }

        /// <summary>
        /// Alternative conversion path that drives a Word application over COM, fills placeholders
        /// through the Application overloads of the replace methods and exports straight to the log
        /// path. Only master-data and modification placeholders are filled here; the broker fields
        /// set in the LibreOffice path are not touched.
        /// </summary>
        private string DocToPDFUsingMicrosoftOfficeInterop(INIFile inif, string requestId, DataTable dtAccountModification, string docFile)
        {
            string pdfFile = string.Empty; 

            string basePath = inif.Read("KYC", "BASE_FOLDER");
            var wordApp = new Microsoft.Office.Interop.Word.Application();
            Microsoft.Office.Interop.Word.Document wordDoc = null;
            try
            {
            // Word is shown only when the WordAppVisible INI value equals "yes" in any letter
            // case; any other value keeps it hidden.
            wordApp.Visible = (inif.Read("KYC", "WordAppVisible").ToLower() == "Yes".ToLower()) ? true : false;
            var wordDocs = wordApp.Documents;
            // Open file 
            wordDoc = wordDocs.Open(docFile);

            replaceMastTableVariables(wordApp);
            replaceAccountModificationVariables(wordApp, requestId, dtAccountModification);

            pdfFile = CommonFunctions.getKYCLogFilepath(basePath, reqTypeREKYCMOD, ".pdf");
            // The range is the whole document, so the From and To values do not limit which pages
            // are exported.
            wordDoc.ExportAsFixedFormat(pdfFile,
                                        WdExportFormat.wdExportFormatPDF,
                                        OpenAfterExport: false,
                                        OptimizeFor: WdExportOptimizeFor.wdExportOptimizeForPrint,
                                        Range: WdExportRange.wdExportAllDocument,
                                        From: 1,
                                        To: 1,
                                        Item: WdExportItem.wdExportDocumentContent,
                                        IncludeDocProps: false,
                                        KeepIRM: true,
                                        CreateBookmarks: WdExportCreateBookmarks.wdExportCreateNoBookmarks,
                                        DocStructureTags: true,
                                        BitmapMissingFonts: true,
                                        UseISO19005_1: false);
            }
            finally
            {
            // The document is closed without saving, so the template on disk keeps its
            // placeholders. Word is then quit and the COM references are released, followed by a
            // forced collection to let the Word process end.
            if (wordDoc != null) wordDoc.Close(false);
            wordApp.Quit();
            if (wordDoc != null) Marshal.ReleaseComObject(wordDoc);
            if (wordApp != null) Marshal.ReleaseComObject(wordApp);
            GC.Collect();
            }

            return pdfFile;
        }

        /// <summary>
        /// Turns the request's rows into one flag per kind of change, ticks the matching boxes on
        /// the form, and fills the request id, date, location and new contact values. It then hands
        /// each flag to its section helper and finally records the same flags with the captured
        /// coordinates.
        /// </summary>
        private void replaceAccountModificationVariables(Wordprocessing.Body body, string requestId, DataTable dtAccountModification)
        {
            bool updateMobile = false;
            bool updateEmail = false;
            bool updateAddress = false;
            bool updateDOB = false;
            bool updateIncomeRange = false;
            bool updateBank = false;
            bool updateAR = false; // Authorized Representative
            bool optoutNomination = false;
            bool updateNominee = false;
            bool updateDP = false;
            bool updateSegment = false;

            /// ddpi variables
            bool ddpiRequestDDPI = false;
            bool ddpiStatusAddition = false;
            /// ddpi variables

            string status = string.Empty; // Addition or Deletion

            // The else-if chain is order-sensitive: each row sets only the first flag whose test
            // matches, so a modType containing both "Bank" and "Nominee" counts only as a bank
            // change. status is overwritten on every row, which is why the DDPI branch reads it at
            // that row.
            foreach (DataRow dr in dtAccountModification.Rows)
            {
                status = Convert.ToString(dr["ModificationValue"]);
                if (Convert.ToString(dr["modType"]) == typeUpdateMobile)
                {
                    updateMobile = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateEmail)
                {
                    updateEmail = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateAddress)
                {
                    updateAddress = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateDOB)
                {
                    updateDOB = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeUpdateIncomeRange)
                {
                    updateIncomeRange = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains("Bank"))
                {
                    updateBank = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeOptoutNomination)
                {
                    optoutNomination = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains("Nominee") && Convert.ToString(dr["modType"]) != typeOptoutNomination)
                {
                    updateNominee = true;
                }
                else if (Convert.ToString(dr["modType"]) == typeAddAuthorizedRepresentative)
                {
                    updateAR = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(" DP"))
                {
                    updateDP = true;
                }
                else if (Convert.ToString(dr["modType"]).Contains(typeDDPI))
                {
                    ddpiRequestDDPI = true;
                    // With several DDPI rows, the last one decides whether the request is treated
                    // as an addition.
                    ddpiStatusAddition = (status == Addition);
                }
                else if (Convert.ToString(dr["modType"]).Contains(Segment))
                {
                    updateSegment = true;
                }
            }

            replaceRequestSubmittedTick(body, updateMobile, "##Mchk##");
            replaceRequestSubmittedTick(body, updateEmail, "##Emchk##");
            replaceRequestSubmittedTick(body, updateAddress, "##Adchk##");
            replaceRequestSubmittedTick(body, updateDOB, "##DOBchk##");
            replaceRequestSubmittedTick(body, updateBank, "##Bnkchk##");
            replaceRequestSubmittedTick(body, updateIncomeRange, "##Incchk##");
            // One nomination box covers both a nominee change and an opt-out, so either one ticks
            // it.
            replaceRequestSubmittedTick(body, (updateNominee || optoutNomination), "##Nomchk##");
            replaceRequestSubmittedTick(body, updateSegment, "##Segchk##");
            replaceRequestSubmittedTick(body, updateAR, "##ARchk##");
            replaceRequestSubmittedTick(body, updateDP, "##DPchk##");
            replaceRequestSubmittedTick(body, ddpiRequestDDPI, "##DDchk##");

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##requestId##", requestId);
            // Server time is used rather than the web server's clock, formatted dd/MM/yyyy. The
            // same string is also passed to both nomination helpers so every date on the form
            // agrees.
            string currentDate = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd/MM/yyyy");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Date##", currentDate);

            // Latitude, longitude and timestamp come from hidden fields posted back with the page
            // and are inserted as posted.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Latitude##", hdnLatitude.Value);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Longitude##", hdnLongitude.Value);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Timestamp##", hdnTimestamp.Value);

            // New mobile and email are read from Session only when that change was requested;
            // otherwise the form shows "NA".
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewMobile##", updateMobile ? Convert.ToString(Session["newMobile"]) : "NA");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newEmail##", updateEmail ? Convert.ToString(Session["newEmail"]) : "NA");

            // Each section helper gets its own flag. The nominee helper also receives the opt-out
            // flag, because the two share one part of the form.
            replaceUpdateAddressVariables(body, requestId, updateAddress);
            replaceUpdateDOBVariables(body, requestId, updateDOB);
            replaceIncomeRangeVariables(body, requestId, updateIncomeRange);
            replaceBankVariables(body, updateBank);
            replaceOptoutNominationVariables(body, currentDate, optoutNomination);
            replaceNomineeVariables(body, currentDate, updateNominee, optoutNomination);
            replaceAddAuthorizedRepresentativeVariables(body, requestId, updateAR);
            replaceDPVariables(body, updateDP);
            // The DDPI helper gets the raw request and status flags, while the coordinates record
            // afterwards receives them already split into an addition flag and a deletion flag.
            replaceDDPIVariables(body, requestId, ddpiRequestDDPI, ddpiStatusAddition);
            replaceSegmentVariables(body, updateSegment, dtAccountModification);

            // update locationapp file
            updateCoordinatesFile(requestId, updateMobile, updateEmail, updateAddress, updateDOB, updateIncomeRange, 
                updateBank, updateAR, optoutNomination, updateNominee, updateDP, updateSegment, 
                ddpiRequestDDPI && ddpiStatusAddition, ddpiRequestDDPI && !ddpiStatusAddition);
        }

        /// <summary>
        /// Fills the client's identity, address, contact and status placeholders. The name and UCC
        /// come from the session user; everything else comes from the first row returned by
        /// getMastData.
        /// </summary>
        private void replaceMastTableVariables(Wordprocessing.Body body)
        {
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Name##", ssApp.oApp.SessionVars.UserFullName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UCC##", ssApp.oApp.SessionVars.UserName);

            DataTable dt = getMastData();

            var id = Convert.ToString(dt.Rows[0]["UID"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UID##", id);
            // Keeps the last four characters of the UID, e.g. "123456789012" gives "9012"; a value
            // of four characters or fewer is used whole.
            string lastFourUID = (id.Length <= 4) ? id : id.Substring(id.Length - 4);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##lastFourUID##", lastFourUID);

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DESCR##", Convert.ToString(dt.Rows[0]["DESCR"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NSE_ALIAS##", Convert.ToString(dt.Rows[0]["NSE_ALIAS"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ADD1##", Convert.ToString(dt.Rows[0]["ADD1"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ADD2##", Convert.ToString(dt.Rows[0]["ADD2"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ADD3##", Convert.ToString(dt.Rows[0]["ADD3"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CITY##", Convert.ToString(dt.Rows[0]["CITY"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PIN##", Convert.ToString(dt.Rows[0]["PIN"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##STATE##", Convert.ToString(dt.Rows[0]["STATE"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##COUNTRY##", Convert.ToString(dt.Rows[0]["COUNTRY"]));

            var dob = "NA";
            // A null or empty birth date shows "NA". Otherwise it is formatted dd-MM-yyyy, with
            // dashes, unlike the dd/MM/yyyy request date.
            if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["BIRTH_DATE"])))
            {
                dob = Convert.ToDateTime(dt.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy");
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BIRTH_DATE##", dob);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PAN_NO##", Convert.ToString(dt.Rows[0]["PAN_NO"]));

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AnnIncome##", Convert.ToString(dt.Rows[0]["AnnIncome"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GENDER##", Convert.ToString(dt.Rows[0]["GENDER"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##email##", Convert.ToString(dt.Rows[0]["email"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##emailStat##", Convert.ToString(dt.Rows[0]["emailStat"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cc1##", Convert.ToString(dt.Rows[0]["cc1"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cc1Stat##", Convert.ToString(dt.Rows[0]["cc1Stat"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cc2##", Convert.ToString(dt.Rows[0]["cc2"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##cc2Stat##", Convert.ToString(dt.Rows[0]["cc2Stat"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mobileno##", Convert.ToString(dt.Rows[0]["mobileno"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mobStat##", Convert.ToString(dt.Rows[0]["mobStat"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mobileno1##", Convert.ToString(dt.Rows[0]["mobileno1"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mob1Stat##", Convert.ToString(dt.Rows[0]["mob1Stat"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mobileno2##", Convert.ToString(dt.Rows[0]["mobileno2"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##mob2Stat##", Convert.ToString(dt.Rows[0]["mob2Stat"]));
        }

        /// <summary>
        /// Returns the session value as a string, or "" when the key is absent. With destroyIt set,
        /// the key is cleared after reading, so a second call returns "".
        /// </summary>
        private string getSessionToString(string cSessionVar, bool destroyIt=false)
        {
            string cResult = ""; 
            if (Session[cSessionVar] != null)
                cResult = Convert.ToString(Session[cSessionVar]);

            if (destroyIt)
                Session[cSessionVar] = null; 

            return cResult;
        }

        /// <summary>
        /// Submitting only moves to the confirmation page; nothing is generated or saved in this
        /// handler.
        /// </summary>
        protected void btnSubmitModificationRequests_Click(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }

        /// <summary>
        /// if ddpi Status addition then insert into stampstock Pdf for ddpi
        /// </summary>
        private bool addStamptoPDF(string Pdfpath, string requestId)
        {
            // Returns false only when no usable stamp is left, after setting the error text shown
            // to the user. Every other outcome, including stamping being switched off or not
            // needed, returns true.
            var cVar = "EKYC";
            var cOption = "EKYC_USE_SSTOCK_DDPI";

            // The property defaults to "YES", and only a value of "NO" (trimmed, any case) turns
            // stamping off, which counts as success.
            if (ssFunctions.GetSysProp(cVar, cOption, "", "", null, "YES").Trim().ToUpper() == "NO".ToUpper()) return true;
            var dt = new ssDataFilter();
            dt.TableName = "REKYCMOD_DDPI";
            // A stamp is needed only when this client's request has a DDPI row with Operation
            // 'Addition'.
            dt.AddWhere("requestId='" + sqlValue(requestId) + "' AND subcd='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "' AND Operation='Addition'");
            var dttemp = dt.getDataTable(true);

            if (dttemp.Rows.Count < 1) return true;

            // Before choosing a stamp, frees every stamp held for REKYCMOD requests whose status
            // is 0 or 3 and that either belong to this client or are more than four hours old.
            // Stamps held by unfinished requests thus return to the pool; this runs again on every
            // retry.
            string q = "UPDATE " + ssConnApp.oApp.cDbName + "..StampStock " +
                            "SET LUsed=0, UsedFor='', UserDocId='' " +
                            "WHERE LUsed=1 AND UsedFor='REKYCMOD' " +
                            "AND UserDocId in (select requestId from " + ssConnApp.oApp.cDbName + "..REKYCMOD_REQUESTS where (status in (0,3) AND subcd='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "') OR (status in (0,3) AND DATEADD(HOUR, -4, GETDATE())>date) )";
            SqlCommand comm = new SqlCommand(q, ssConnApp.oApp.oDbEngine.oConnection);
            comm.ExecuteNonQuery();

            // A stamp already reserved for this request is reused first, so repeating the call for
            // the same request does not use up a second stamp. Otherwise the first unused,
            // uncorrupted stamp is claimed for this request, only while still unused, and read back;
            // a stamp that another request claimed first makes the method pick again.
            var dcStampstock = garvaNor.ssFunctions.getDataTable("stampstock", "UsedFor='REKYCMOD' AND UserDocId='" + sqlValue(requestId) + "' AND corrupted=0");

            if (dcStampstock.Rows.Count < 1)
            {
                dcStampstock = ssFunctions.getDataTable("stampstock", "LUsed=0 AND corrupted=0", "Top 1 *");
                if (dcStampstock.Rows.Count > 0)
                {
                    comm = new SqlCommand("UPDATE " + ssConnApp.oApp.cDbName + "..StampStock SET LUsed=1, UsedFor=@usedFor, UserDocId=@requestId WHERE SerialNo=@serialNo AND LUsed=0", ssConnApp.oApp.oDbEngine.oConnection);
                    comm.Parameters.AddWithValue("@usedFor", reqTypeREKYCMOD);
                    comm.Parameters.AddWithValue("@requestId", requestId ?? "");
                    comm.Parameters.AddWithValue("@serialNo", Convert.ToString(dcStampstock.Rows[0]["SerialNo"]));
                    if (comm.ExecuteNonQuery() < 1) return addStamptoPDF(Pdfpath, requestId);
                    dcStampstock = garvaNor.ssFunctions.getDataTable("stampstock", "UsedFor='REKYCMOD' AND UserDocId='" + sqlValue(requestId) + "' AND corrupted=0");
                }
            }

            // The message goes into a hidden field for the page's error dialog, and the PDF is
            // left unstamped.
            if (dcStampstock.Rows.Count < 1)
            {
                hdnErrorMsgModalOpen.Value = "Error in stamping####Stamp not available in stamps stock! PDF document without stamping not accepted.";
                return false;
            }

            // The stamp's PDF is stored as text and turned back into bytes with Encoding.Default,
            // then written to a temp file named after its serial number.
            string pdfTempData = Convert.ToString(dcStampstock.Rows[0]["PDF"]).Trim();
            var serialNo = Convert.ToString(dcStampstock.Rows[0]["SerialNo"]).Trim();
            string sourceDocumentPath = CommonFunctions.getFolder(CommonFunctions.getWebIniValue("KYC", "BASE_FOLDER") + @"\reKYC\temp") + @"\" + serialNo + ".PDF";
            File.WriteAllBytes(sourceDocumentPath, Encoding.Default.GetBytes(pdfTempData));

            var cvar = "EKYC";
            var coption = "REKYC_DDPI_STAMP_PAGENO";

            // The page to replace comes from a system property; an empty value falls back to page
            // 13, and a non-numeric value makes Convert.ToInt32 throw.
            var page = ssFunctions.GetSysProp(cvar, coption, "", "", null, "13").Trim();
            int cpage = string.IsNullOrEmpty(page.Trim()) ? 13 : Convert.ToInt32(page.Trim());
            try
            {
                // Page cpage of the request PDF is replaced by page 1 of the stamp PDF.
                pdfModification.replacePDFPageWithOtherPDFpage(Pdfpath, sourceDocumentPath, cpage, 1, "");
            }
            catch (Exception e)
            {
                if (!requestPdfHasPage(Pdfpath, cpage))
                {
                    hdnErrorMsgModalOpen.Value = "Error in stamping####PDF document could not be stamped! " + e.Message;
                    return false;
                }
                // A stamp that fails is marked corrupted along with its error text, and the method
                // calls itself again. The corrupted=0 filter keeps that stamp from being chosen
                // again, so the retries end either with a working stamp or with no stamps left.
                dcStampstock.ssReplace("corrupted", true);
                dcStampstock.ssReplace("corruptExMsg", CommonFunctions.getErrorWithInnerException(e));
                dcStampstock.ssUpdate();
                return addStamptoPDF(Pdfpath, requestId);
            }

            // Reserves the stamp for this request id, which is what the reuse lookup above matches
            // on later calls.
            dcStampstock.ssReplace("UsedFor", reqTypeREKYCMOD);
            dcStampstock.ssReplace("UserDocId", requestId);

            dcStampstock.ssReplace("LUsed", true);
            dcStampstock.ssUpdate();


            return true;
        }

        /// <summary>
        /// Writes the given bytes to a temp file and adds it to pdfPath under a caption, which is
        /// fileFor and the file name when fileFor is given, e.g. "Address proof: bill.pdf". Files
        /// whose extension is PDF are merged as PDF; anything else is passed to the image insert.
        /// The temp file is deleted afterwards.
        /// </summary>
        private void insertFileintoPDF(string baseFolderPath, string requestId, string pdfPath, string fileName, byte[] fileBytes, string fileFor="")
        {
            var tempModDir = CommonFunctions.getFolder(baseFolderPath + @"\ReKYC\Modification\temp\");
            // The temp name joins the request id, a timestamp down to ten-thousandths of a second
            // and the upload's bare file name, so repeated uploads of the same name get distinct
            // temp files.
            var tempfilename = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(fileName);
             
            var file = tempModDir + "\\" + tempfilename;
            File.WriteAllBytes(file, fileBytes);
            var filenameFileFor = string.IsNullOrEmpty(fileFor) ? fileName : fileFor + ": " + fileName; 

            // The extension test ignores case and the dot, so ".Pdf" and ".PDF" both take the PDF
            // branch.
            if (Path.GetExtension(fileName).Replace(".", "").Trim().ToUpper() == "PDF".ToUpper())
            {
                // The source and output paths are the same, so the merge writes its result back
                // over pdfPath.
                var tempPdfFile = pdfPath; 
            
                pdfModification.insertPDFintoPDF(pdfPath, file, tempPdfFile, filenameFileFor);
            }
            else
            {
                pdfModification.insertImageToPDF(pdfPath, file, 480, 320, 50, 50, filenameFileFor);
            }

            CommonFunctions.deleteFile(file); 
        }

        /// <summary>
        /// Adds every proof for the request to pdfPath, in the order the calls run. Session-held
        /// uploads come first, in a fixed order and only for keys that are set. Then come files
        /// stored on the request's bank, nominee, DP and segment rows, each filtered by client
        /// subcd and request id.
        /// </summary>
        private void insertFilesintoPDF(string baseFolderPath, string requestId, string pdfPath)
        {
            #region Common Files

            if (Session["AddPrfFileContent"] != null)
            {
                // The content and file name are kept under paired session keys, and the label
                // argument tells the proofs apart in the PDF.
                byte[] fileBytes = Session["AddPrfFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["AddPrfFileName"]), fileBytes, "Address proof");
            }

            if (Session["COR_AddPrfFileContent"] != null)
            {
                byte[] fileBytes = Session["COR_AddPrfFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["COR_AddPrfFileName"]), fileBytes, "Correspondence address proof");
            }

            if (Session["DOBPrfFileContent"] != null)
            {
                byte[] fileBytes = Session["DOBPrfFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["DOBPrfFileName"]), fileBytes, "DOB proof");
            }

            if (Session["IncomePrfFileContent"] != null)
            {
                byte[] fileBytes = Session["IncomePrfFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["IncomePrfFileName"]), fileBytes, "Income proof");
            }

            if (Session["IncomePrfFile2Content"] != null)
            {
                byte[] fileBytes = Session["IncomePrfFile2Content"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["IncomePrfFile2Name"]), fileBytes, "Income proof 2");
            }

            if (Session["AuthRepPhotoFileContent"] != null)
            {
                byte[] fileBytes = Session["AuthRepPhotoFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["AuthRepPhotoFileName"]), fileBytes, "Auth. Rep. Photo");
            }

            if (Session["AuthRepSignatureFileContent"] != null)
            {
                byte[] fileBytes = Session["AuthRepSignatureFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["AuthRepSignatureFileName"]), fileBytes, "Auth. Rep. Signature");
            }

            if (Session["AuthRepPANFileContent"] != null)
            {
                byte[] fileBytes = Session["AuthRepPANFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["AuthRepPANFileName"]), fileBytes, "Auth. Rep. PAN card");
            }

            if (Session["AuthRepAadhaarFileContent"] != null)
            {
                byte[] fileBytes = Session["AuthRepAadhaarFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["AuthRepAadhaarFileName"]), fileBytes, "Auth. Rep. Aadhaar");
            }
            #endregion

            #region Bank
            var dcBank = new ssDataFilter();
            dcBank.TableName = "REKYCMOD_BANK";
            dcBank.AddWhere("subcd='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "' AND requestId='" + sqlValue(requestId) + "' ");
            var dtBank = dcBank.getDataTable(true);
            // Only bank rows with a validation file name contribute a file; the stored text
            // content is turned back into bytes before it is inserted.
            foreach (DataRow dr in dtBank.Rows)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(dr["BankValidationFileName"]).Trim()))
                {
                    insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(dr["BankValidationFileName"]).Trim(), getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(dr["BankValidationFileContent"]))), "Bank ACNO " + Convert.ToString(dr["ACNO"]).Trim() + " Validation");
                }
            }
            #endregion

            #region Nominee
            var dcNominee = new ssDataFilter();
            dcNominee.TableName = "REKYCMOD_NOMINEE";
            dcNominee.AddWhere("subcd='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "' AND requestId='" + sqlValue(requestId) + "' ");
            var dtNominee = dcNominee.getDataTable(true);
            // Each nominee can add two files, an ID proof and a guardian ID proof, and both
            // captions carry the nominee's DESCR.
            foreach (DataRow dr in dtNominee.Rows)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(dr["IDFileName"]).Trim()))
                {
                    insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(dr["IDFileName"]).Trim(), getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(dr["IDFileContent"]))), "Nominee [" + Convert.ToString(dr["DESCR"]).Trim() + "] ID Proof");
                }

                if (!string.IsNullOrEmpty(Convert.ToString(dr["GdIdFileName"]).Trim()))
                {
                    insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(dr["GdIdFileName"]).Trim(), getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(dr["GdIdFileContent"]))), "Nominee [" + Convert.ToString(dr["DESCR"]).Trim() + "] Guardian ID Proof");
                }
            }
            #endregion Nominee

            #region DP
            var dcDP = new ssDataFilter();
            dcDP.TableName = "REKYCMOD_DP";
            dcDP.AddWhere("subcd='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "' AND requestId='" + sqlValue(requestId) + "' ");
            var dtDP = dcDP.getDataTable(true);
            // DP client master files are captioned with DPID-CLIENTID so several DP rows stay
            // apart in the PDF.
            foreach (DataRow dr in dtDP.Rows)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(dr["ClientMasterFileName"]).Trim()))
                {
                    insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(dr["ClientMasterFileName"]).Trim(), getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(dr["ClientMasterFileContent"]))), "DP [" + Convert.ToString(dr["DPID"]).Trim() + "-" + Convert.ToString(dr["CLIENTID"]).Trim() + "] Client Master file");
                }
            }
            #endregion

            #region Segment
            var dcSegment = new ssDataFilter();
            dcSegment.TableName = "REKYCMOD_Segment";
            dcSegment.AddWhere("requestId='" + sqlValue(requestId) + "' AND subcd='" + sqlValue(ssApp.oApp.SessionVars.Subcd) + "'");
            var dtSegment = dcSegment.getDataTable(true);
            // Only the first segment row that has a document is used. Setting the dropdown's
            // SelectedValue turns the stored documentType into its display text for the captions,
            // which needs that value to be one of the list's items and leaves the control set to
            // it.
            foreach (DataRow dr in dtSegment.Rows)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(dr["documentFileName"]).Trim()))
                {
                    cmbDerivativesIncomeProof.SelectedValue = Convert.ToString(dr["documentType"]).Trim();
                    insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(dr["documentFileName"]).Trim(), getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(dr["documentFileContent"]))), "Document 1 for Derivatives - " + cmbDerivativesIncomeProof.SelectedItem.Text);
                    if (!string.IsNullOrEmpty(Convert.ToString(dr["documentFile2Name"]).Trim()))
                    {
                        insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(dr["documentFile2Name"]).Trim(), getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(dr["documentFile2Content"]))), "Document 2 for Derivatives - " + cmbDerivativesIncomeProof.SelectedItem.Text);

                    }
                    // Stops after the first row that had a document, so any later segment rows add
                    // nothing.
                    break;
                }
            }
            #endregion
        }

        /// <summary>
        /// Cuts text to at most nMaxChars characters, e.g. a 300-character string becomes its first
        /// 255. A negative limit yields an empty string, since Math.Max makes the length 0.
        /// </summary>
        private string removingExtraCharacters(string text, int nMaxChars = 255)
        {
            if (text.Length > nMaxChars)
            {
                text = text.Substring(0, Math.Max(nMaxChars, 0));
            }
            return text;
        }

        /// <summary>
        /// Doubles each apostrophe for use inside quoted SQL literals, e.g. O'Neil becomes O''Neil;
        /// a null value becomes an empty string.
        /// </summary>
        private static string sqlValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        private static bool requestPdfHasPage(string pdfPath, int pageNo)
        {
            try
            {
                using (var doc = PdfReader.Open(pdfPath, PdfDocumentOpenMode.Import))
                    return doc.PageCount >= pageNo;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
