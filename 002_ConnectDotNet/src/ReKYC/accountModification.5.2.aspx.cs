/*
 * Builds and finishes the signed PDF for a client's account modification request. A Word template
 * is filled from broker, client master and request data, through the OpenXml body with LibreOffice
 * conversion or through Word interop export. The result is stamped from a shared stamp stock when
 * a DDPI addition needs it, and uploaded proofs are appended. Placeholder filling reads the
 * request rows, session values and hidden fields. Stamping reserves and releases rows in the
 * StampStock table, so concurrent requests compete for the same free stamps.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using garvaNor;
using System.Text;
using System.IO;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Connect_DotNet;
using System.Runtime.InteropServices;
using System.Data.SqlClient; // Ensure this is here for SqlCommand
using System.Threading;      // Added for Thread.Sleep

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        // Use this function OR below function. Because this function use LibreOffice.
        private string DocToPDFUsingLibreOffice(INIFile inif, string requestId, DataTable dtAccountModification, string docFile)
        {
            // Fills the placeholders in docFile in place and saves it, so the file at docFile
            // loses its markers. LibreOffice writes a PDF beside it, and that PDF is then copied
            // to a fresh REKYCMOD log path. It returns that log path and throws if no PDF appears.
            string convertedPDFPath = string.Empty;
            string cBaseFolder = inif.Read("KYC", "BASE_FOLDER");
            string libreOfficePath = inif.Read("KYC", "libreOfficePath");
            using (var doc = WordprocessingDocument.Open(docFile, true))
            {
                var body = doc.MainDocumentPart.Document.Body;
                //##BrokerName##, ##BrokerCity##, ##BrokerAddress##, ##BrokerPhone##, ##BrokerFax##, ##BrokerEmail##, ##BrokerWebsite##
                ssDataTable dt = ssFunctions.getDataTable("COLIST", "CO='01'", "");
                // Broker details come from the first COLIST row for company 01, so an empty result
                // throws here before any replacement happens.
                string BrokerName = Convert.ToString(dt.Rows[0]["DESCR"]).Trim();
                string BrokerAdd1 = Convert.ToString(dt.Rows[0]["ADD1"]).Trim();
                string BrokerAdd2 = Convert.ToString(dt.Rows[0]["ADD2"]).Trim();
                string BrokerAdd3 = Convert.ToString(dt.Rows[0]["ADD3"]).Trim();
                string BrokerCity = Convert.ToString(dt.Rows[0]["CITY"]).Trim();
                string BrokerPin = Convert.ToString(dt.Rows[0]["PIN"]).Trim();
                string BrokerState = Convert.ToString(dt.Rows[0]["Statecd"]).Trim();
                string BrokerPhone = Convert.ToString(dt.Rows[0]["PHONES"]).Trim();
                string BrokerEmail = Convert.ToString(dt.Rows[0]["EMAIL"]).Trim();
                string BrokerFax = Convert.ToString(dt.Rows[0]["TELEFAX"]).Trim();
                string BrokerSEBIReg = Convert.ToString(dt.Rows[0]["SEBI_REG"]).Trim();
                string BrokerWebsite = Convert.ToString(dt.Rows[0]["CorpWeb"]).Trim();
                string BrokerComplAdd1 = Convert.ToString(dt.Rows[0]["ComplAdd1"]).Trim();
                string BrokerComplAdd2 = Convert.ToString(dt.Rows[0]["ComplAdd2"]).Trim();
                string BrokerComplAdd3 = Convert.ToString(dt.Rows[0]["ComplAdd3"]).Trim();
                string BrokerCompltCity = Convert.ToString(dt.Rows[0]["Complcity"]).Trim();
                string BrokerCompltPin = Convert.ToString(dt.Rows[0]["Complpin"]).Trim();
                string BrokerCCarePhone = Convert.ToString(dt.Rows[0]["CCarePhone"]).Trim();
                string BrokerCCareEmail = Convert.ToString(dt.Rows[0]["CCareEmail"]).Trim();
                string BrokerCoCIN = Convert.ToString(dt.Rows[0]["CoCIN"]).Trim();
                string BrokerGSTIN = Convert.ToString(dt.Rows[0]["GSTIN"]).Trim();
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerName##", BrokerName);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerCity##", BrokerCity);
                // The address joins parts with fixed separators. For example ADD1 "A", ADD2 "B",
                // ADD3 "C", city "X", pin "100" and state "S" give "A, B, C, X - 100, S". Empty
                // parts still leave their commas in place.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerAddress##", BrokerAdd1 + ", " + BrokerAdd2 + ", " + BrokerAdd3 + ", " + BrokerCity + " - " + BrokerPin + ", " + BrokerState);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerPhone##", BrokerPhone);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerFax##", BrokerFax);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerEmail##", BrokerEmail);
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerWebsite##", BrokerWebsite);
                // Broker fields are replaced first, then client master fields, then request
                // fields. All of it happens while the document is open, before the single Save.
                replaceMastTableVariables(body);
                replaceAccountModificationVariables(body, requestId, dtAccountModification);
                doc.MainDocumentPart.Document.Save();
            }

            // The converter is told to export into the template's own folder, which is why the
            // expected PDF path is docFile with a .pdf extension.
            string exportDir = Path.GetDirectoryName(docFile);
            string result = CommonFunctions.ConvertToPdf(libreOfficePath, docFile, exportDir);
            string generatedPdfPath = Path.ChangeExtension(docFile, "pdf");
            convertedPDFPath = CommonFunctions.getKYCLogFilepath(cBaseFolder, reqTypeREKYCMOD, ".pdf", "", "");

            // Conversion may finish after ConvertToPdf returns, so the file is polled once a
            // second. After 30 failed checks, about 30 seconds, the loop gives up with an error
            // message.
            int retryCount = 0;
            while (!File.Exists(generatedPdfPath))
            {
                System.Threading.Thread.Sleep(1000);
                retryCount++;
                if (retryCount == 30)
                {
                    result = "Sonmething is wrong unable to convert or create PDF file";
                    break;
                }
            }
            if (File.Exists(generatedPdfPath))
            {
                // The copy overwrites any file already at the log path. The intermediate PDF next
                // to the template is then removed.
                File.Copy(generatedPdfPath, convertedPDFPath, true);
                CommonFunctions.deleteFile(generatedPdfPath);
            }
            else
            {
                throw new Exception(result);
            }

            return convertedPDFPath;
        }

        // Use this function OR above function. Because this function use in-build microsoft office word interop.
        private string DocToPDFUsingMicrosoftOfficeInterop(INIFile inif, string requestId, DataTable dtAccountModification, string docFile)
        {
            // Word opens the template, the interop overloads fill placeholders through the
            // application object, and the document is exported straight to a REKYCMOD log PDF
            // path.
            string convertedPDFPath = string.Empty;
            string cBaseFolder = inif.Read("KYC", "BASE_FOLDER");
            Microsoft.Office.Interop.Word.Application appWord = new Microsoft.Office.Interop.Word.Application();
            // The Word window is shown only when the KYC WordAppVisible setting equals "yes" in
            // any letter case.
            appWord.Visible = inif.Read("KYC", "WordAppVisible").ToLower() == "Yes".ToLower();
            Microsoft.Office.Interop.Word.Documents wordDocs = appWord.Documents;
            object fileName = docFile;
            Microsoft.Office.Interop.Word.Document aDoc = null;
            try
            {
                aDoc = wordDocs.Open(ref fileName);
                replaceMastTableVariables(appWord);
                replaceAccountModificationVariables(appWord, requestId, dtAccountModification);
                convertedPDFPath = CommonFunctions.getKYCLogFilepath(cBaseFolder, reqTypeREKYCMOD, ".pdf", "", "");
                aDoc.ExportAsFixedFormat(convertedPDFPath, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF);
            }
            finally
            {
                // Closing with false discards the placeholder edits, so the template on disk keeps
                // its markers. The document is closed before Quit, and both COM objects are
                // released in the finally block so Word is shut down even when opening or export
                // throws.
                if (aDoc != null) aDoc.Close(false);
                appWord.Quit();

                if (aDoc != null) Marshal.ReleaseComObject(aDoc);
                if (appWord != null) Marshal.ReleaseComObject(appWord);
                // Forces collection so COM wrappers that the code did not release explicitly, such
                // as the Documents collection, are finalized.
                GC.Collect();
            }

            return convertedPDFPath;
        }

        /// <summary>
        /// Scans the request rows to decide which modification types are present. It ticks the
        /// matching checkbox markers, fills shared fields, then hands each section's flag to its
        /// own replacer. At the end it records the same flags with updateCoordinatesFile.
        /// </summary>
        private void replaceAccountModificationVariables(Body body, string requestId, DataTable dtAccountModification)
        {
            #region init checkboxItem
            bool isUpdateMobile = false;
            bool isUpdateEmail = false;
            bool isUpdateAddress = false;
            bool isUpdateDOB = false;
            bool isUpdateIncomeRange = false;
            bool isUpdateBank = false;
            bool isUpdateNominee = false;
            bool isUpdateOptoutNomination = false;
            bool isUpdateARRepresentative = false;
            bool isUpdateDP = false;
            bool isUpdateDDPI = false;
            bool isDDPIAddition = false;
            bool isUpdateSegment = false;
            #endregion
            string DDPIoverrideOPT = string.Empty;
            // Each row sets at most one flag, because the checks form an else-if chain and the
            // first match wins. Several rows of the same type just set the same flag again.
            foreach (DataRow row in dtAccountModification.Rows)
            {
                // The current row's ModificationValue is read before its type is tested, so the
                // DDPI check below compares the value of the DDPI row itself.
                DDPIoverrideOPT = Convert.ToString(row["ModificationValue"]);
                if (Convert.ToString(row["modType"]) == typeUpdateMobile) {
                    isUpdateMobile = true;
                } else if (Convert.ToString(row["modType"]) == typeUpdateEmail) {
                    isUpdateEmail = true;
                } else if (Convert.ToString(row["modType"]) == typeUpdateAddress) {
                    isUpdateAddress = true;
                } else if (Convert.ToString(row["modType"]) == typeUpdateDOB) {
                    isUpdateDOB = true;
                } else if (Convert.ToString(row["modType"]) == typeUpdateIncomeRange) {
                    isUpdateIncomeRange = true;
                } else if (Convert.ToString(row["modType"]).Contains("Bank")) {
                    isUpdateBank = true;
                } else if (Convert.ToString(row["modType"]) == typeOptoutNomination) {
                    isUpdateOptoutNomination = true;
                } else if (Convert.ToString(row["modType"]).Contains("Nominee") && Convert.ToString(row["modType"]) != typeOptoutNomination) {
                    isUpdateNominee = true;
                } else if (Convert.ToString(row["modType"]) == typeAddAuthorizedRepresentative) {
                    isUpdateARRepresentative = true;
                } else if (Convert.ToString(row["modType"]).Contains(" DP")) {
                    isUpdateDP = true;
                } else if (Convert.ToString(row["modType"]).Contains(typeDDPI)) {
                    isUpdateDDPI = true;
                    // If several DDPI rows exist, the last one decides whether this is an
                    // addition.
                    isDDPIAddition = DDPIoverrideOPT == Addition;
                } else if (Convert.ToString(row["modType"]).Contains(Segment)) {
                    isUpdateSegment = true;
                }
            }
            replaceRequestSubmittedTick(body, isUpdateMobile,               @"##Mchk##");
            replaceRequestSubmittedTick(body, isUpdateEmail,                @"##Emchk##");
            replaceRequestSubmittedTick(body, isUpdateAddress,              @"##Adchk##");
            replaceRequestSubmittedTick(body, isUpdateDOB,                  @"##DOBchk##");
            replaceRequestSubmittedTick(body, isUpdateBank,                 @"##Bnkchk##");
            replaceRequestSubmittedTick(body, isUpdateIncomeRange,          @"##Incchk##");
            // The nominee checkbox is ticked for either a nominee change or an opt-out, so both
            // share one marker.
            replaceRequestSubmittedTick(body, (isUpdateNominee || isUpdateOptoutNomination), @"##Nomchk##");
            replaceRequestSubmittedTick(body, isUpdateSegment,              @"##Segchk##");
            replaceRequestSubmittedTick(body, isUpdateARRepresentative,     @"##ARchk##");
            replaceRequestSubmittedTick(body, isUpdateDP,                   @"##DPchk##");
            replaceRequestSubmittedTick(body, isUpdateDDPI,                 @"##DDchk##");

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##requestId##", requestId);
            // The server clock supplies the date, formatted dd/MM/yyyy, for example 05/03/2024 for
            // 5 March. The same string is reused as the date for both nomination sections.
            string date = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd/MM/yyyy");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Date##", date);
            // Latitude, longitude and timestamp come from hidden form fields posted by the page,
            // so they are empty if the client never filled them.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Latitude##", hdnLatitude.Value);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Longitude##", hdnLongitude.Value);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Timestamp##", hdnTimestamp.Value);
            // New mobile and email are read from session only when their change is requested;
            // otherwise the form shows "NA".
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##NewMobile##", (isUpdateMobile ? Convert.ToString(Session["newMobile"]) : "NA"));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##newEmail##", (isUpdateEmail ? Convert.ToString(Session["newEmail"]) : "NA"));

            replaceUpdateAddressVariables(body, requestId, isUpdateAddress);

            replaceUpdateDOBVariables(body, requestId, isUpdateDOB);

            replaceIncomeRangeVariables(body, requestId, isUpdateIncomeRange);

            replaceBankVariables(body, isUpdateBank);

            // Opt-out and nominee replacers both receive the opt-out flag state, so the nominee
            // section can react to an opt-out as well.
            replaceOptoutNominationVariables(body, date, isUpdateOptoutNomination);

            replaceNomineeVariables(body, date, isUpdateNominee, isUpdateOptoutNomination);

            replaceAddAuthorizedRepresentativeVariables(body, requestId, isUpdateARRepresentative);

            replaceDPVariables(body, isUpdateDP);

            replaceDDPIVariables(body, requestId, isUpdateDDPI, isDDPIAddition);

            replaceSegmentVariables(body, isUpdateSegment, dtAccountModification);

            // DDPI is split into two flags for the coordinates file: addition when a DDPI row was
            // an addition, and the other DDPI case when it was not.
            updateCoordinatesFile(requestId, isUpdateMobile, isUpdateEmail, isUpdateAddress, isUpdateDOB, isUpdateIncomeRange, 
                isUpdateBank, isUpdateARRepresentative, isUpdateOptoutNomination, isUpdateNominee, isUpdateDP, isUpdateSegment, 
                isUpdateDDPI && isDDPIAddition, isUpdateDDPI && !isDDPIAddition);
        }

        /// <summary>
        /// Fills client identity and contact placeholders. Name and UCC come from session
        /// variables, and everything else comes from the first row of getMastData, which must
        /// return at least one row.
        /// </summary>
        private void replaceMastTableVariables(Body body)
        {
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Name##", ssApp.oApp.SessionVars.UserFullName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UCC##", ssApp.oApp.SessionVars.UserName);
            DataTable dt = getMastData();
            string UID =  Convert.ToString(dt.Rows[0]["UID"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UID##", UID);
            // Keeps only the last four characters of the UID. For example "123456789012" gives
            // "9012", while a UID of four characters or fewer, such as "123", is used whole.
            string lastFourUID = (4 >= UID.Length ? UID : UID.Substring(UID.Length - 4));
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
            // A NULL or empty BIRTH_DATE converts to an empty string, so the form shows "NA".
            // Otherwise the date is printed as dd-MM-yyyy, with dashes unlike the slashes used for
            // ##Date##.
            string bDate =  "NA";
            if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["BIRTH_DATE"]))) {
                bDate = Convert.ToDateTime(dt.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy");
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BIRTH_DATE##", bDate);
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
        /// Returns the session value as text, or "" when the key is missing. When destroyIt is
        /// true, the key is cleared after reading, so a second call returns "".
        /// </summary>
        private string getSessionToString( string cSessionVar, bool destroyIt = false ) {
            string cReturn = "";
            if ( Session[cSessionVar] != null )
                cReturn = Convert.ToString( Session[cSessionVar] );

            if ( destroyIt ) Session[cSessionVar] = null;
            return cReturn;
        }
        protected void btnSubmitModificationRequests_Click(object sender, EventArgs e)
        {
            // The single-argument Redirect ends the current response, so nothing after this call
            // in the request runs.
            Response.Redirect("ConfirmDetails.aspx");
        }
        /// <summary>
        /// Puts a stamp page into the PDF only when the request has a DDPI addition and stock
        /// stamping is enabled. It returns true when done or not needed. It returns false after
        /// setting the error modal text when no stamp is available or the PDF itself cannot be
        /// read.
        /// </summary>
        private bool addStamptoPDF(string Pdfpath, string requestId)
        {
            string cSysComp = "EKYC", cSysSection = "EKYC_USE_SSTOCK_DDPI", cSysVarname = "", cSysVarValue = "";

            // The setting defaults to "YES". Only an explicit "NO", in any case, skips stamping,
            // and returns success.
            if (ssFunctions.GetSysProp(cSysComp, cSysSection, cSysVarname, cSysVarValue, null, "YES").Trim().ToUpper() == "NO".ToUpper()) return true; 
            
            ssDataFilter df = new ssDataFilter();
            df.TableName = "REKYCMOD_DDPI";
            df.AddWhere("requestId='" + sqlText(requestId) + "' AND subcd='" + sqlText(ssApp.oApp.SessionVars.Subcd) + "' AND Operation='Addition'");
            ssDataTable dt = df.getDataTable(true);

            // Without an Addition row in REKYCMOD_DDPI for this request and client, no stamp is
            // needed.
            if (dt.Rows.Count < 1) return true;

            // First returns stamps held by REKYCMOD requests still in status 0 or 3. These are
            // requests of this client, or of anyone when the request date is more than four hours
            // old. The stamps become free for reuse.
            string queryUpdate = @"UPDATE " + ssConnApp.oApp.cDbName + @"..StampStock 
                                              SET LUsed=0, UsedFor='', UserDocId='' 
                                              WHERE LUsed=1 AND UsedFor='REKYCMOD' 
                                              AND UserDocId in (select requestId from " + ssConnApp.oApp.cDbName + @"..REKYCMOD_REQUESTS where (status in (0,3) AND subcd='" + sqlText(ssApp.oApp.SessionVars.Subcd) + "') OR (status in (0,3) AND DATEADD(HOUR, -4, GETDATE())>date) )";
            SqlCommand cmd = new SqlCommand(queryUpdate, ssConnApp.oApp.oDbEngine.oConnection);
            cmd.ExecuteNonQuery();

            // A stamp already reserved for this request and not marked corrupted is reused, so
            // repeated submissions do not consume extra stamps.
            ssDataTable dtStamp = ssFunctions.getDataTable("stampstock", @"UsedFor='REKYCMOD' AND UserDocId='" + sqlText(requestId) + "' AND corrupted=0");
            if (dtStamp.Rows.Count < 1)
            {
                // Otherwise the first free, non-corrupted stamp is picked as a candidate.
                dtStamp = ssFunctions.getDataTable("stampstock", "LUsed=0 AND corrupted=0", "Top 1 *");
                if (dtStamp.Rows.Count > 0)
                {
                    // The WHERE LUsed=0 guard makes the reservation conditional. If another
                    // request took the same serial first, zero rows change and the method starts
                    // over to find another stamp.
                    cmd = new SqlCommand("UPDATE " + ssConnApp.oApp.cDbName + "..StampStock SET LUsed=1, UsedFor=@usedFor, UserDocId=@requestId WHERE SerialNo=@serialNo AND LUsed=0", ssConnApp.oApp.oDbEngine.oConnection);
                    cmd.Parameters.AddWithValue("@usedFor", reqTypeREKYCMOD);
                    cmd.Parameters.AddWithValue("@requestId", requestId ?? "");
                    cmd.Parameters.AddWithValue("@serialNo", Convert.ToString(dtStamp.Rows[0]["SerialNo"]));
                    if (cmd.ExecuteNonQuery() < 1) return addStamptoPDF(Pdfpath, requestId);
                    // Reloads by request id so dtStamp now holds the row just reserved.
                    dtStamp = ssFunctions.getDataTable("stampstock", @"UsedFor='REKYCMOD' AND UserDocId='" + sqlText(requestId) + "' AND corrupted=0");
                }
            }

            if (dtStamp.Rows.Count < 1)
            {
                hdnErrorMsgModalOpen.Value = "Error in stamping####Stamp not available in stamps stock! PDF document without stamping not accepted.";
                return false;
            }
            // The stamp PDF is stored as text in the PDF column and is written back to bytes with
            // the system default encoding into a temp file named after its serial number.
            string cTmpPDF = Convert.ToString(dtStamp.Rows[0]["PDF"]).Trim();
            string cSerialNo = Convert.ToString(dtStamp.Rows[0]["SerialNo"]).Trim();
            string cTmpPDFFILE = CommonFunctions.getWebIniValue("KYC", "BASE_FOLDER") + @"\reKYC\temp\" + cSerialNo + ".PDF";
            File.WriteAllBytes(cTmpPDFFILE, Encoding.Default.GetBytes(cTmpPDF));

            string cSysCompEKYC = "EKYC", cSysSectionEKYC = "REKYC_DDPI_STAMP_PAGENO", cSysVarnameEKYC = "", cSysVarValueEKYC = "";

            // The page to replace comes from a system property with default "13". A blank value
            // also gives 13, and a non-numeric value makes Convert.ToInt32 throw.
            string cStampPgNo = ssFunctions.GetSysProp(cSysCompEKYC, cSysSectionEKYC, cSysVarnameEKYC, cSysVarValueEKYC, null, "13").Trim(); // Default Value 13

            int iStampPgNo = string.IsNullOrEmpty(cStampPgNo.Trim()) ? 13 : Convert.ToInt32(cStampPgNo.Trim());

            try
            {
                // The call receives the target PDF, the stamp file, the target page number and
                // page 1 of the stamp file.
                pdfModification.replacePDFPageWithOtherPDFpage(Pdfpath, cTmpPDFFILE, iStampPgNo, 1);
            }
            catch (Exception ex)
            {
                // When stamping fails, the target PDF is test-opened. If it cannot be opened, the
                // fault is in the document, so the error is shown and false returned. If it opens,
                // the stamp file is blamed.
                try { PdfSharp.Pdf.IO.PdfReader.Open(Pdfpath, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).Dispose(); }
                catch { hdnErrorMsgModalOpen.Value = "Error in stamping####PDF document could not be stamped! " + ex.Message; return false; }
                // The bad stamp is flagged corrupted with the exception text. Both stamp lookups
                // filter on corrupted=0, so the recursive call cannot pick it again.
                dtStamp.ssReplace("corrupted", true);
                dtStamp.ssReplace("corruptExMsg", CommonFunctions.getErrorWithInnerException(ex));
                dtStamp.ssUpdate();

                // after above updation do recursion to get new available stamp!
                return addStamptoPDF(Pdfpath, requestId);
            }

            // Marks the stamp as used for this request. This confirms the reservation even when
            // the row was found already reserved.
            dtStamp.ssReplace("UsedFor", reqTypeREKYCMOD);
            dtStamp.ssReplace("UserDocId", requestId);
            dtStamp.ssReplace("LUsed", true);
            dtStamp.ssUpdate();

            return true;
        }

        /// <summary>
        /// Writes the uploaded bytes to a temp file in ReKYC\Modification\temp and appends it to
        /// pdfPath under a caption. The caption is "fileFor: fileName" when fileFor is given, else
        /// just fileName. The temp file is deleted afterward.
        /// </summary>
        private void insertFileintoPDF(string baseFolderPath, string requestId, string pdfPath, string fileName, byte[] fileBytes, string fileFor = "")
        {
            string supportFolder = CommonFunctions.getFolder(baseFolderPath + @"\ReKYC\Modification\temp\");
            // The name includes the request id and a timestamp down to ten-thousandths of a
            // second, so two uploads with the same file name do not overwrite each other.
            string insertDocName = "temp_" + requestId + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(fileName);
            string docPath = supportFolder + "\\" + insertDocName;
            File.WriteAllBytes(docPath, fileBytes);
            string fileForToDisplay = fileName;
            if (!string.IsNullOrEmpty(fileFor))
                fileForToDisplay = fileFor + ": " + fileName;
            // The extension decides the path: ".pdf" in any case is merged as pages. Any other
            // extension is inserted as an image with fixed size and position arguments.
            if (Path.GetExtension(fileName).Replace(".", "").Trim().ToUpper() == "PDF".ToUpper())
            {
                // The merged output is written back to the same pdfPath, so each insertion builds
                // on the previous one.
                string supportPdfPath = pdfPath;
                pdfModification.insertPDFintoPDF(pdfPath, docPath, supportPdfPath, fileForToDisplay);
            }
            else
            {
                pdfModification.insertImageToPDF(pdfPath, docPath, 480, 320, 50.0, 50.0, fileForToDisplay);
            }

            CommonFunctions.deleteFile(docPath);
        }

        /// <summary>
        /// Appends every supporting document to the request PDF. Session uploads come first in a
        /// fixed order, then stored files from the bank, nominee, DP and segment tables for this
        /// client and request. The order here is the page order in the final PDF.
        /// </summary>
        private void insertFilesintoPDF(string baseFolderPath, string requestId, string pdfPath)
        {
            if (Session["AddPrfFileContent"] != null)
            {
                // The session holds the raw upload bytes, and the matching ...FileName key
                // supplies the caption's file name.
                byte[] bytes = Session["AddPrfFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["AddPrfFileName"]), bytes, "Address proof");
            }

            if (Session["COR_AddPrfFileContent"] != null)
            {
                byte[] bytes = Session["COR_AddPrfFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["COR_AddPrfFileName"]), bytes, "Correspondence address proof");
            }

            if (Session["DOBPrfFileContent"] != null)
            {
                byte[] bytes = Session["DOBPrfFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["DOBPrfFileName"]), bytes, "DOB proof");
            }

            if (Session["IncomePrfFileContent"] != null)
            {
                byte[] bytes = Session["IncomePrfFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["IncomePrfFileName"]), bytes, "Income proof");
            }

            if (Session["IncomePrfFile2Content"] != null)
            {
                byte[] bytes = Session["IncomePrfFile2Content"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["IncomePrfFile2Name"]), bytes, "Income proof 2");
            }

            if (Session["AuthRepPhotoFileContent"] != null)
            {
                byte[] bytes = Session["AuthRepPhotoFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["AuthRepPhotoFileName"]), bytes, "Auth. Rep. Photo");
            }

            if (Session["AuthRepSignatureFileContent"] != null)
            {
                byte[] bytes = Session["AuthRepSignatureFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["AuthRepSignatureFileName"]), bytes, "Auth. Rep. Signature");
            }

            if (Session["AuthRepPANFileContent"] != null)
            {
                byte[] bytes = Session["AuthRepPANFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["AuthRepPANFileName"]), bytes, "Auth. Rep. PAN card");
            }

            if (Session["AuthRepAadhaarFileContent"] != null)
            {
                byte[] bytes = Session["AuthRepAadhaarFileContent"] as byte[];
                insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(Session["AuthRepAadhaarFileName"]), bytes, "Auth. Rep. Aadhaar");
            }

            // Stored files live as text columns and are turned back into bytes by
            // getBytesFromEncodingDefault before insertion. Rows with a blank file name are
            // skipped.
            ssDataFilter df = new ssDataFilter();
            df.TableName = "REKYCMOD_BANK";
            df.AddWhere("subcd='" + sqlText(ssApp.oApp.SessionVars.Subcd) + "' AND requestId='" + sqlText(requestId) + "' ");
            ssDataTable dt = df.getDataTable(true);
            foreach (DataRow row in dt.Rows)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(row["BankValidationFileName"]).Trim()))
                {
                    insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(row["BankValidationFileName"]).Trim()
                        , getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(row["BankValidationFileContent"])))
                        , "Bank ACNO " + Convert.ToString(row["ACNO"]).Trim() + " Validation");
                }
            }

            df = new garvaNor.ssDataFilter();
            df.TableName = "REKYCMOD_NOMINEE";
            df.AddWhere("subcd='" + sqlText(ssApp.oApp.SessionVars.Subcd) + "' AND requestId='" + sqlText(requestId) + "' ");
            dt = df.getDataTable(true);
            // Each nominee can add up to two documents, an ID proof and a guardian ID proof, each
            // captioned with the nominee's DESCR.
            foreach (DataRow row in dt.Rows)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(row["IDFileName"]).Trim()))
                {
                    insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(row["IDFileName"]).Trim()
                        , getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(row["IDFileContent"])))
                        , "Nominee [" + Convert.ToString(row["DESCR"]).Trim() + "] ID Proof");
                }
                if (!string.IsNullOrEmpty(Convert.ToString(row["GdIdFileName"]).Trim()))
                {
                    insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(row["GdIdFileName"]).Trim()
                        , getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(row["GdIdFileContent"])))
                        , "Nominee [" + Convert.ToString(row["DESCR"]).Trim() + "] Guardian ID Proof");
                }
            }

            df = new garvaNor.ssDataFilter();
            df.TableName = "REKYCMOD_DP";
            df.AddWhere("subcd='" + sqlText(ssApp.oApp.SessionVars.Subcd) + "' AND requestId='" + sqlText(requestId) + "' ");
            dt = df.getDataTable(true);
            foreach (DataRow row in dt.Rows)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(row["ClientMasterFileName"]).Trim()))
                {
                    insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(row["ClientMasterFileName"]).Trim()
                        , getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(row["ClientMasterFileContent"])))
                        , "DP [" + Convert.ToString(row["DPID"]).Trim() + "-" + Convert.ToString(row["CLIENTID"]).Trim()
                          + "] Client Master file");
                }
            }

            df = new ssDataFilter();
            df.TableName = "REKYCMOD_Segment";
            df.AddWhere("requestId='" + sqlText(requestId) + "' AND subcd='" + sqlText(ssApp.oApp.SessionVars.Subcd) + "'");
            dt = df.getDataTable(true);
            foreach (DataRow row in dt.Rows)
            {
                if (!string.IsNullOrEmpty(Convert.ToString(row["documentFileName"]).Trim()))
                {
                    // The stored documentType is selected in the dropdown only to get its display
                    // text for the caption. This changes the control's selection as a side effect.
                    cmbDerivativesIncomeProof.SelectedValue = Convert.ToString(row["documentType"]).Trim();
                    insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(row["documentFileName"]).Trim()
                        , getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(row["documentFileContent"])))
                        , "Document 1 for Derivatives - " + cmbDerivativesIncomeProof.SelectedItem.Text);
                    if (!string.IsNullOrEmpty(Convert.ToString(row["documentFile2Name"]).Trim()))
                    {
                        insertFileintoPDF(baseFolderPath, requestId, pdfPath, Convert.ToString(row["documentFile2Name"]).Trim()
                        , getBytesFromEncodingDefault(Convert.ToString(Convert.ToString(row["documentFile2Content"])))
                        , "Document 2 for Derivatives - " + cmbDerivativesIncomeProof.SelectedItem.Text);
                    }
                    // Only the first segment row that has a document is used. Its optional second
                    // file is added, then the loop stops.
                    break;
                }
            }
        }

        /// <summary>
        /// Cuts text to at most nMaxChars characters. For example, 300 characters become the first
        /// 255. A negative limit yields an empty string, because Math.Max turns the length into 0.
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
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example
        /// O'Neil becomes O''Neil. A null value becomes an empty string.
        /// </summary>
        private static string sqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
