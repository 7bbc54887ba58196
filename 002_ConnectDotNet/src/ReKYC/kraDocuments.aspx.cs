/*
 * Builds a client's KYC-registration PDF for a re-KYC request and hands it on for e-signing. On
 * submit, a Word template is copied to a temp folder and its ##...## placeholders are filled from
 * the request tables and the client master query. It is then converted to PDF either by
 * LibreOffice or by Word automation, depending on an INI setting. The PDF is stamped with the
 * photo and signature at configured coordinates, the PAN, Aadhaar and signature files are
 * appended, total size is checked and the uploads are saved to the request row. A coordinates file
 * is then written and its path kept in coordinatesPath, and both paths travel to the e-sign page
 * in an encoded query string; every lookup on the way is keyed by requestId.
 */
using System;
using System.IO;
using System.Web;
using System.Data;
using System.Linq;
using System.Xml.XPath;
using System.Text;

using Newtonsoft.Json;
using System.Web.UI;
using System.Security.Cryptography;
using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Connect_DotNet.eKYC;
using System.Linq.Expressions;
using DocumentFormat.OpenXml.Packaging;
using System.IO.Compression;

namespace Connect_DotNet.ReKYC
{
    public partial class kraDocuments : System.Web.UI.Page
    {
        /// <summary>
        /// HTML for the terms text, filled by AddtermsandconditionsHTML with the broker name
        /// already substituted; it is public so the page markup can read it.
        /// </summary>
        public string termsandconditionsHTML;
        /// <summary>
        /// Key of the re-KYC request, used in every table lookup, temp-file name and the e-sign
        /// query string. It is empty by default, and the string-built filters double any single
        /// quote in it before embedding it in the where clause.
        /// </summary>
        public string requestId = "";
        /// <summary>
        /// Copied into Session["connectSessionid"] just before the redirect to the e-sign page.
        /// </summary>
        private string cSessionid = "";
        /// <summary>
        /// Request-type tag for the modification flow; this page itself only sends the KRA tag
        /// below onward.
        /// </summary>
        public const string reqTypeREKYCMOD = "REKYCMOD";
        /// <summary>
        /// Request-type tag placed first in the e-sign query string and inside the coordinates file
        /// name, so the next page can tell this KRA PDF apart from other re-KYC PDFs.
        /// </summary>
        public const string reqTypeREKYCMODKRA = "REKYCMODKRA";

        /// <summary>
        /// Path of the main signed PDF. The KRA PDF path is derived from it by swapping its
        /// "_signedFinal.pdf" suffix, so it needs that suffix to yield a separate file.
        /// </summary>
        private string mainPdfFilePath = "";
        /// <summary>
        /// Set by updateCoordinatesFile and read right after by btnSubmitRequest_Click for the
        /// query string, so it is empty until the coordinates file has been written.
        /// </summary>
        private string coordinatesPath = "";

        /// <summary>
        /// Sends every request to ConfirmDetails.aspx; the one-argument Response.Redirect ends the
        /// current response, so nothing after it in the page cycle runs for that request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
            /// Moved to main page ConfirmDetails.aspx 
        }

        /// <summary>
        /// Loads the shared terms template, strips its head and body wrapper, then fills the
        /// BrokerName variable; the same touchpoint serves both the DigiLocker and the online eKYC
        /// paths.
        /// </summary>
        private void AddtermsandconditionsHTML()
        {
            //Comman touchpoint for DigiLocker or Online eKYC 
            termsandconditionsHTML = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("REKYC_TERMS_KRA"));
            // Broker name is the trimmed DESCR column of the admin database's COLIST row whose CO
            // is '01'.
            termsandconditionsHTML = eKYCfunctions.replaceTemplateVar(termsandconditionsHTML, "BrokerName", ssCon.Db().GetSingleField(ssCon.vars().AdminDbName + "..COLIST", "DESCR", "CO='01'").Trim());
        }

        /// <summary>
        /// Returns a value from the KYC section of shrdbms_web.ini. A new INIFile is built per
        /// call, and callers lower-case the result, so each key read this way is expected to be
        /// present.
        /// </summary>
        private string getKycSetup(string key)
        {
            INIFile iniFile = new INIFile("shrdbms_web.ini");
            return iniFile.Read("KYC", key);
        }

        /// <summary>
        /// Runs the whole submit in a fixed order: fill template, convert to PDF, stamp and append
        /// uploads, count pages, write coordinates, redirect. Page counting has to follow the
        /// appends, because the coordinates file marks the last page of the finished PDF.
        /// </summary>
        protected void btnSubmitRequest_Click(object sender, EventArgs e)
        {
            // Root folder under which the ReKYC\Modification temp and template folders are
            // created.
            string baseFolderPath = getKycSetup("BASE_FOLDER");
            string reqFolderPath = CommonFunctions.getFolder(baseFolderPath + @"\ReKYC\Modification\Templates");

            // LibreOffice is chosen for any setting other than "no" in any letter case, so "NO"
            // picks Word automation while "Yes", "true" or an empty value all pick LibreOffice.
            bool isLibreOfficeUsed = getKycSetup("LibreOfficeWordtoPDF").ToLower() != "No".ToLower();
            // The template is picked to match the chosen converter, because the OpenXml path and
            // the Word-macro path fill placeholders in different ways.
            string tmplFilePath = eKYCfunctions.getEkycSetupFile("REKYC_KRA_FORM_TEMPLATE", isLibreOfficeUsed, "");
            string tmpFolderPath = CommonFunctions.getFolder(baseFolderPath + @"\ReKYC\Modification\temp");
            // Working copy name is "temp_" + requestId + "_" + a timestamp down to ten-thousandths
            // of a second + "_" + the template's file name, so repeated submits for one request
            // don't overwrite each other's copies.
            string docFileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(tmplFilePath);
            string docFile = tmpFolderPath + @"\" + docFileName;
            // Only the temp copy is edited; overwrite is allowed in case a name repeats. The
            // template path itself is deleted right after, so later runs rely on getEkycSetupFile
            // supplying a file at that path again.
            File.Copy(tmplFilePath, docFile, true);
            File.Delete(tmplFilePath);

            // Example: "...\R1_signedFinal.pdf" becomes "...\R1_KRADocuments.pdf". If the suffix
            // isn't present, Replace returns the path unchanged.
            string Pdfpath = mainPdfFilePath.Replace("_signedFinal.pdf", "_KRADocuments.pdf");

            // Both converters fill the placeholders and then write the finished PDF to Pdfpath;
            // they differ only in the tool they drive.
            if (isLibreOfficeUsed)
                DocToPDFUsingLibreOffice(docFile, Pdfpath);
            else
                DocToPDFUsingMicrosoftOfficeInterop(docFile, Pdfpath);

            // The filled working document is no longer needed once the PDF exists at Pdfpath.
            CommonFunctions.deleteFile(docFile);

            // On a false result insertFilesintoPDF has already put the error text in
            // hdnMsgModalOpen, so the handler just stops and the page shows the message instead of
            // redirecting.
            if (!insertFilesintoPDF(baseFolderPath, requestId, Pdfpath))
                return;

            // The page count is taken after the PAN, Aadhaar and signature pages are appended, so
            // the last-page e-sign coordinates point at the true final page.
            updateCoordinatesFile(requestId, pdfModification.getPdfDocumentLastPageNo(Pdfpath));

            //Proceed for Final eSign and Submit PDF...
            Session["connectSessionid"] = this.cSessionid;

            // qsdata carries four fields joined by "####": request type, request id, KRA PDF path
            // and coordinates file path, encoded by getQSdata.
            string nextPageUrl = "~/ReKYC/pdfEsign.aspx?qsdata=" + HttpUtility.UrlEncode(eKYCfunctions.getQSdata(reqTypeREKYCMODKRA + "####" + requestId + "####" + Pdfpath + "####" + coordinatesPath));
            // Control passes to pdfEsign.aspx, which needs the session id stored just above.
            Response.Redirect(nextPageUrl);
        }

        /// <summary>
        /// Fills the placeholders directly in the .docx package with OpenXml, then runs LibreOffice
        /// to convert that file into a PDF in the same folder. It waits for the output file and
        /// moves it to Pdfpath.
        /// </summary>
        private void DocToPDFUsingLibreOffice(string docFile, string Pdfpath)
        {
            // Location of the LibreOffice program, taken from the KYC INI section and handed to
            // ConvertToPdf.
            string libreOfficePath = getKycSetup("libreOfficePath");

            // The using block disposes the package and so closes the .docx before LibreOffice
            // opens it, with the saved placeholder changes written out.
            using (WordprocessingDocument doc = WordprocessingDocument.Open(docFile, true))
            {
                DocumentFormat.OpenXml.Wordprocessing.Body body = doc.MainDocumentPart.Document.Body;
                replaceVariables(body);
                // Saving the main part is what persists the replacements into the file on disk
                // that LibreOffice reads.
                doc.MainDocumentPart.Document.Save();
            }

            // Specify the folder paths for input and output files
            string folderPath = Path.GetDirectoryName(docFile);

            // Output goes into the .docx's own folder, which is why the PDF name can be derived
            // from docFile below.
            string returnMsg = CommonFunctions.ConvertToPdf(libreOfficePath, docFile, folderPath);

            // Example: "...\temp\temp_R1_...._form.docx" is expected to produce
            // "...\temp\temp_R1_...._form.pdf".
            string pdfFileName = Path.ChangeExtension(docFile, "pdf");
            // Polls once a second for up to 30 tries, about 30 seconds, rather than trusting the
            // conversion to have finished when the call returns.
            int i = 0;
            while (!File.Exists(pdfFileName))
            {
                System.Threading.Thread.Sleep(1000);
                i++;
                // On the 30th miss the conversion fails with a timeout carrying the message.
                if (i == 30)
                {
                    returnMsg = "Something is wrong unable to convert or create PDF file";
                    throw new TimeoutException(returnMsg);
                }
            }

            if (File.Exists(pdfFileName))
            {
                // Overwrite is allowed so a repeated submit replaces an older KRA PDF; the
                // intermediate PDF is deleted afterwards.
                File.Copy(pdfFileName, Pdfpath, true);
                CommonFunctions.deleteFile(pdfFileName);
            }
        }

        /// <summary>
        /// Drives Word through COM: opens the working copy, runs the template's replaceText macro
        /// for each placeholder, exports to PDF, then closes Word and releases the COM objects so
        /// the Word process can end.
        /// </summary>
        private void DocToPDFUsingMicrosoftOfficeInterop(string docFile, string Pdfpath)
        {
            // Creates a COM object from a fixed class id and casts it to Word's Application
            // interface; every Word call below goes through this instance.
            Microsoft.Office.Interop.Word.Application wordApp =  System.Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID
                                                                      (new Guid("000209FF-0000-0000-C000-000000000046"))) as Microsoft.Office.Interop.Word.Application; 
            Microsoft.Office.Interop.Word.Document wordDocument = null;
            try
            {
            // Word is shown only when WordAppVisible is "yes" in any letter case; any other value
            // keeps it hidden.
            wordApp.Visible = getKycSetup("WordAppVisible").ToLower() == "Yes".ToLower();
            // Held in its own variable so the document is opened through a known Documents
            // reference.
            Microsoft.Office.Interop.Word.Documents wordDocuments = wordApp.Documents;
            // The placeholders are replaced in this open document, and those changes reach the PDF
            // only through the export below.
            wordDocument = wordDocuments.Open(docFile);

            //Include hard coded varibales if any!
            replaceVariables(wordApp);

            // Exports the whole document as PDF, optimized for print, with document content only
            // and no bookmarks, and does not open the PDF afterwards.
            wordDocument.ExportAsFixedFormat(Pdfpath, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF,
                false, Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint,
                Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument, 1, 1,
                Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent,
                false, true, Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks,
                true, true, false);

            //Close the Word document without saving changes.
            object SaveChanges = false;
            // Closes without saving, so the .docx on disk keeps its placeholders; it is deleted by
            // the caller anyway.
            wordDocument.Close(ref SaveChanges);
            }
            finally
            {
            // Exit Word using Quit, without saving any document still open.
            object QuitSaveChanges = false, missing = Type.Missing;
            ((Microsoft.Office.Interop.Word._Application)wordApp).Quit(ref QuitSaveChanges, ref missing, ref missing);
            // The document and application COM references are released after Quit so that no
            // runtime wrapper keeps Word alive.
            if (wordDocument != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(wordDocument);

            if (wordApp != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApp);

            // Forces a collection so any remaining COM wrappers are finalized now, not at some
            // later collection.
            GC.Collect();
            }
        }

        /// <summary>
        /// Fills every ##...## placeholder in the OpenXml body from the request row, the request's
        /// change tables and the client master row. Master data, request data and the address row
        /// are each read once and reused for all the replacements.
        /// </summary>
        private void replaceVariables(DocumentFormat.OpenXml.Wordprocessing.Body body)
        {
            //Include hard coded varibales if any!            

            garvaNor.ssDataFilter ssReKYCRequestFilter = new garvaNor.ssDataFilter();
            // Reads the REKYCMOD_REQUESTS row for this request, which supplies the location,
            // timestamp and data-source fields; the code reads Rows[0] with no count check, so
            // that row has to exist.
            ssReKYCRequestFilter.TableName = "REKYCMOD_REQUESTS";
            ssReKYCRequestFilter.AddWhere("requestId='" + (this.requestId ?? "").Replace("'", "''") + "'");
            // Latitude, Longitude and Timestamp come trimmed from this request row and are filled
            // only in this OpenXml overload; the Word-macro overload does not fill them.
            garvaNor.ssDataTable ssReKYCRequestDataTable = ssReKYCRequestFilter.getDataTable();

            //Ver1.5 Start
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Latitude##", Convert.ToString(ssReKYCRequestDataTable.Rows[0]["Latitude"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Longitude##", Convert.ToString(ssReKYCRequestDataTable.Rows[0]["Longitude"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Timestamp##", Convert.ToString(ssReKYCRequestDataTable.Rows[0]["Timestamp"]).Trim());

            // Name and UCC come from the logged-in session, not from the master tables.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Name##", ssApp.oApp.SessionVars.UserFullName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UCC##", ssApp.oApp.SessionVars.UserName);
            //Ver1.5 End

            DataTable mastDataTable = getMastData();

            // PAN number and father's name are taken straight from the master row, already trimmed
            // by the query.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PAN##", Convert.ToString(mastDataTable.Rows[0]["PAN_NO"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##FATHERNM##", Convert.ToString(mastDataTable.Rows[0]["FATHERNM"]));

            // A date of birth recorded for this request overrides the master BIRTH_DATE; whichever
            // is used is reformatted to dd-MM-yyyy, and if both are empty the placeholder gets
            // what the lookup returned.
            string DOB = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("REKYCMOD_DOB"), "DOB", "requestId='" + (this.requestId ?? "").Replace("'", "''") + "'");
            if (!string.IsNullOrEmpty(DOB))
                DOB = Convert.ToDateTime(DOB).ToString("dd-MM-yyyy");
            else if (!string.IsNullOrEmpty(Convert.ToString(mastDataTable.Rows[0]["BIRTH_DATE"])))
                DOB = Convert.ToDateTime(mastDataTable.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DOB##", DOB);

            // The comparison is exact and case-sensitive after trimming, so only "DigiLocker"
            // ticks Digilocker; any other value, including empty, ticks Online KYC.
            string fetchDataFrom = Convert.ToString(ssReKYCRequestDataTable.Rows[0]["fetchDataFrom"]).Trim();
            // ##ModeTick## receives the chosen mode and ##ModeUnTick## the other one, so the
            // template can style the two slots differently.
            if (fetchDataFrom == "DigiLocker")
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ModeTick##", "Digilocker");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ModeUnTick##", "Online KYC");
            }
            else
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ModeTick##", "Online KYC");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##ModeUnTick##", "Digilocker");
            }

            // ##GENDER## gets the raw master value, while the option slots below compare a
            // trimmed, lower-cased copy.
            string GENDER = Convert.ToString(mastDataTable.Rows[0]["GENDER"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GENDER##", GENDER);

            // The client's own option always goes into ##Gen1## and the others fill ##Gen2## and
            // ##Gen3##; for example " f" trims and lower-cases to "f", giving F-Female, M-Male,
            // T-Transgender.
            if (GENDER.Trim().ToLower() == "F".ToLower())
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen1##", "F-Female");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen2##", "M-Male");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen3##", "T-Transgender");
            }
            else if (GENDER.Trim().ToLower() == "T".ToLower())
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen1##", "T-Transgender");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen2##", "M-Male");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen3##", "F-Female");
            }
            else if (GENDER.Trim().ToLower() == "M".ToLower())
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen1##", "M-Male");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen2##", "F-Female");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen3##", "T-Transgender");
            }
            else
            {
                // Any value other than F, T or M, including empty, shows O-Other first, followed
                // by Male and Female; Transgender is not listed in this case.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen1##", "O-Other");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen2##", "M-Male");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen3##", "F-Female");
            }

            // Reads the trimmed address recorded for this request. Its plain columns feed the
            // ##Corr...## placeholders and its COR_ columns feed the ##Per...## placeholders
            // below.
            var addressSQL = @"SELECT 
                                            LTRIM(RTRIM([ADD1])) as ADD1,
                                            LTRIM(RTRIM([ADD2])) as ADD2,
                                            LTRIM(RTRIM([ADD3])) as ADD3,
                                            LTRIM(RTRIM([CITY])) as CITY,
                                            LTRIM(RTRIM([PIN])) as PIN,
                                            LTRIM(RTRIM([STATE])) as STATE,
                                            LTRIM(RTRIM([COUNTRY])) as COUNTRY,
                                            LTRIM(RTRIM([COR_ADD1])) as COR_ADD1,
                                            LTRIM(RTRIM([COR_ADD2])) as COR_ADD2,
                                            LTRIM(RTRIM([COR_ADD3])) as COR_ADD3,
                                            LTRIM(RTRIM([COR_CITY])) as COR_CITY,
                                            LTRIM(RTRIM([COR_PIN])) as COR_PIN,
                                            LTRIM(RTRIM([COR_STATE])) as COR_STATE,
                                            LTRIM(RTRIM([COR_COUNTRY])) as COR_COUNTRY
                                         FROM " + ssConnApp.oApp.cDbName + @"..REKYCMOD_ADDRESS 
				                         WHERE REKYCMOD_ADDRESS.requestId=@requestId";

            // Unlike the string-built filters above, this query passes requestId as a parameter,
            // with null turned into an empty string.
            System.Data.SqlClient.SqlDataAdapter addressAdapt = new System.Data.SqlClient.SqlDataAdapter(addressSQL, ssConnApp.oApp.oDbEngine.oConnection);
            addressAdapt.SelectCommand.Parameters.AddWithValue("@requestId", this.requestId ?? "");
            DataTable addressData = new DataTable();
            addressAdapt.Fill(addressData);

            // A request with no address row falls back to the master row, so the form always shows
            // some address.
            if (addressData.Rows.Count > 0)
            {
                // With a request address row, ##Corr...## takes ADD1..COUNTRY and ##Per...## takes
                // the COR_ columns of the same row.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd1##", Convert.ToString(addressData.Rows[0]["ADD1"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd2##", Convert.ToString(addressData.Rows[0]["ADD2"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd3##", Convert.ToString(addressData.Rows[0]["ADD3"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCity##", Convert.ToString(addressData.Rows[0]["CITY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrPincode##", Convert.ToString(addressData.Rows[0]["PIN"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrState##", Convert.ToString(addressData.Rows[0]["STATE"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCountry##", Convert.ToString(addressData.Rows[0]["COUNTRY"]));

                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd1##", Convert.ToString(addressData.Rows[0]["COR_ADD1"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd2##", Convert.ToString(addressData.Rows[0]["COR_ADD2"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd3##", Convert.ToString(addressData.Rows[0]["COR_ADD3"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCity##", Convert.ToString(addressData.Rows[0]["COR_CITY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerPincode##", Convert.ToString(addressData.Rows[0]["COR_PIN"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerState##", Convert.ToString(addressData.Rows[0]["COR_STATE"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCountry##", Convert.ToString(addressData.Rows[0]["COR_COUNTRY"]));
            }
            else
            {
                // Fallback mapping: ##Corr...## takes the master ADD1..COUNTRY columns and
                // ##Per...## takes the RES_ columns.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd1##", Convert.ToString(mastDataTable.Rows[0]["ADD1"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd2##", Convert.ToString(mastDataTable.Rows[0]["ADD2"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd3##", Convert.ToString(mastDataTable.Rows[0]["ADD3"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCity##", Convert.ToString(mastDataTable.Rows[0]["CITY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrPincode##", Convert.ToString(mastDataTable.Rows[0]["PIN"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrState##", Convert.ToString(mastDataTable.Rows[0]["STATE"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCountry##", Convert.ToString(mastDataTable.Rows[0]["COUNTRY"]));

                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd1##", Convert.ToString(mastDataTable.Rows[0]["RES_ADD1"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd2##", Convert.ToString(mastDataTable.Rows[0]["RES_ADD2"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd3##", Convert.ToString(mastDataTable.Rows[0]["RES_ADD3"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCity##", Convert.ToString(mastDataTable.Rows[0]["RES_CITY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerPincode##", Convert.ToString(mastDataTable.Rows[0]["RES_PIN"]));
                // The fallback state and country come from the DLAGREE columns ResStatecd and
                // Res_Count, which the master query joins in.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerState##", Convert.ToString(mastDataTable.Rows[0]["ResStatecd"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCountry##", Convert.ToString(mastDataTable.Rows[0]["Res_Count"]));
            }

            // ##UID## shows the full stored value, and ##Adhr## only its tail.
            string UID = Convert.ToString(mastDataTable.Rows[0]["UID"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UID##", UID);
            // Keeps the last four characters, e.g. "123456789012" gives "9012". Values of four
            // characters or fewer, including empty, are used whole, which avoids a negative
            // Substring start.
            string Adhr = UID.Length <= 4 ? UID : UID.Substring(UID.Length - 4);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Adhr##", Adhr);

            // A new e-mail recorded for this request takes precedence; otherwise the MAILMAST
            // email from the master row is used.
            string Email = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("REKYCMOD_EMAIL"), "newEmail", "requestId='" + (this.requestId ?? "").Replace("'", "''") + "'");
            if (string.IsNullOrEmpty(Email))
                Email = Convert.ToString(mastDataTable.Rows[0]["email"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Email##", Email);

            // The mobile number follows the same rule: the new number for this request first,
            // otherwise MAILMAST mobileno.
            string Mobile = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("REKYCMOD_MOBILE"), "newMobile", "requestId='" + (this.requestId ?? "").Replace("'", "''") + "'");
            if (string.IsNullOrEmpty(Mobile))
                Mobile = Convert.ToString(mastDataTable.Rows[0]["mobileno"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Mobile##", Mobile);

            // The form date is the database server's current date in dd-MM-yyyy, not the web
            // server's clock.
            string serverDateTime = Convert.ToDateTime(garvaNor.ssFunctions.GetServerDateTime()).ToString("dd-MM-yyyy");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Date##", serverDateTime);
            // Place is the master CITY column, the same one used for the fallback correspondence
            // city.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Place##", Convert.ToString(mastDataTable.Rows[0]["CITY"]));

            // The chosen status goes into ##MSta1## and an alternative into ##MSta2##; "01" gives
            // Married/Single, "02" or empty gives Single/Married.
            string MaritalStatus = Convert.ToString(mastDataTable.Rows[0]["MaritalStatus"]).Trim();
            if (MaritalStatus == "01")
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Married");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Single");
            }
            else if (MaritalStatus == "02" || string.IsNullOrEmpty(MaritalStatus)) //Ver1.5
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Single");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Married");
            }
            else
            {
                // Any other code shows Other first, with Single as the second option.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Other");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Single");
            }
        }

        /// <summary>
        /// Same placeholder filling as the OpenXml overload, but done through the template's
        /// replaceText macro via Application.Run, which the Word template has to provide. It does
        /// not fill Latitude, Longitude or Timestamp, and it reads fetchDataFrom with a
        /// single-field lookup instead of a full request row.
        /// </summary>
        private void replaceVariables(Microsoft.Office.Interop.Word.Application wordApp)
        {
            //Include hard coded varibales if any!
            wordApp.Run("replaceText", "##Name##", ssApp.oApp.SessionVars.UserFullName);
            wordApp.Run("replaceText", "##UCC##", ssApp.oApp.SessionVars.UserName);
            // Master row for the session's client; every fallback below reads its Rows[0].
            DataTable mastDataTable = getMastData();
            wordApp.Run("replaceText", "##PAN##", Convert.ToString(mastDataTable.Rows[0]["PAN_NO"]));
            wordApp.Run("replaceText", "##FATHERNM##", Convert.ToString(mastDataTable.Rows[0]["FATHERNM"]));

            // DOB from this request's change table first, master BIRTH_DATE otherwise, both
            // formatted dd-MM-yyyy.
            string DOB = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("REKYCMOD_DOB"), "DOB", "requestId='" + (this.requestId ?? "").Replace("'", "''") + "'");
            if (!string.IsNullOrEmpty(DOB))
                DOB = Convert.ToDateTime(DOB).ToString("dd-MM-yyyy");
            else if (!string.IsNullOrEmpty(Convert.ToString(mastDataTable.Rows[0]["BIRTH_DATE"])))
                DOB = Convert.ToDateTime(mastDataTable.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy");
            wordApp.Run("replaceText", "##DOB##", DOB);

            // Trimmed data-source value for this request; only the exact text "DigiLocker" ticks
            // the Digilocker option.
            string fetchDataFrom = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("REKYCMOD_REQUESTS"), "fetchDataFrom", "requestId='" + (this.requestId ?? "").Replace("'", "''") + "'").Trim();
            if (fetchDataFrom == "DigiLocker")
            {
                wordApp.Run("replaceText", "##ModeTick##", "Digilocker");
                wordApp.Run("replaceText", "##ModeUnTick##", "Online KYC");
            }
            else
            {
                wordApp.Run("replaceText", "##ModeTick##", "Online KYC");
                wordApp.Run("replaceText", "##ModeUnTick##", "Digilocker");
            }

            // Raw gender for ##GENDER##; the option order below uses the trimmed, lower-cased
            // value, with the client's option placed first.
            string GENDER = Convert.ToString(mastDataTable.Rows[0]["GENDER"]);
            wordApp.Run("replaceText", "##GENDER##", GENDER);
            if (GENDER.Trim().ToLower() == "F".ToLower())
            {
                wordApp.Run("replaceText", "##Gen1##", "F-Female");
                wordApp.Run("replaceText", "##Gen2##", "M-Male");
                wordApp.Run("replaceText", "##Gen3##", "T-Transgender");
            }
            else if (GENDER.Trim().ToLower() == "T".ToLower())
            {
                wordApp.Run("replaceText", "##Gen1##", "T-Transgender");
                wordApp.Run("replaceText", "##Gen2##", "M-Male");
                wordApp.Run("replaceText", "##Gen3##", "F-Female");
            }
            else if (GENDER.Trim().ToLower() == "M".ToLower())
            {
                wordApp.Run("replaceText", "##Gen1##", "M-Male");
                wordApp.Run("replaceText", "##Gen2##", "F-Female");
                wordApp.Run("replaceText", "##Gen3##", "T-Transgender");
            }
            else
            {
                wordApp.Run("replaceText", "##Gen1##", "O-Other");
                wordApp.Run("replaceText", "##Gen2##", "M-Male");
                wordApp.Run("replaceText", "##Gen3##", "F-Female");
            }

            // Same request address query as the OpenXml overload, with requestId passed as a
            // parameter.
            var addressSQL = @"SELECT 
                                            LTRIM(RTRIM([ADD1])) as ADD1,
                                            LTRIM(RTRIM([ADD2])) as ADD2,
                                            LTRIM(RTRIM([ADD3])) as ADD3,
                                            LTRIM(RTRIM([CITY])) as CITY,
                                            LTRIM(RTRIM([PIN])) as PIN,
                                            LTRIM(RTRIM([STATE])) as STATE,
                                            LTRIM(RTRIM([COUNTRY])) as COUNTRY,
                                            LTRIM(RTRIM([COR_ADD1])) as COR_ADD1,
                                            LTRIM(RTRIM([COR_ADD2])) as COR_ADD2,
                                            LTRIM(RTRIM([COR_ADD3])) as COR_ADD3,
                                            LTRIM(RTRIM([COR_CITY])) as COR_CITY,
                                            LTRIM(RTRIM([COR_PIN])) as COR_PIN,
                                            LTRIM(RTRIM([COR_STATE])) as COR_STATE,
                                            LTRIM(RTRIM([COR_COUNTRY])) as COR_COUNTRY
                                         FROM " + ssConnApp.oApp.cDbName + @"..REKYCMOD_ADDRESS 
				                         WHERE REKYCMOD_ADDRESS.requestId=@requestId";

            System.Data.SqlClient.SqlDataAdapter addressAdapt = new System.Data.SqlClient.SqlDataAdapter(addressSQL, ssConnApp.oApp.oDbEngine.oConnection);
            addressAdapt.SelectCommand.Parameters.AddWithValue("@requestId", this.requestId ?? "");
            DataTable addressData = new DataTable();
            addressAdapt.Fill(addressData);
            // Request address row when present (plain columns to Corr, COR_ columns to Per); the
            // master ADD and RES_ columns otherwise.
            if (addressData.Rows.Count > 0)
            {
                wordApp.Run("replaceText", "##CorrAdd1##", Convert.ToString(addressData.Rows[0]["ADD1"]));
                wordApp.Run("replaceText", "##CorrAdd2##", Convert.ToString(addressData.Rows[0]["ADD2"]));
                wordApp.Run("replaceText", "##CorrAdd3##", Convert.ToString(addressData.Rows[0]["ADD3"]));
                wordApp.Run("replaceText", "##CorrCity##", Convert.ToString(addressData.Rows[0]["CITY"]));
                wordApp.Run("replaceText", "##CorrPincode##", Convert.ToString(addressData.Rows[0]["PIN"]));
                wordApp.Run("replaceText", "##CorrState##", Convert.ToString(addressData.Rows[0]["STATE"]));
                wordApp.Run("replaceText", "##CorrCountry##", Convert.ToString(addressData.Rows[0]["COUNTRY"]));
                wordApp.Run("replaceText", "##PerAdd1##", Convert.ToString(addressData.Rows[0]["COR_ADD1"]));
                wordApp.Run("replaceText", "##PerAdd2##", Convert.ToString(addressData.Rows[0]["COR_ADD2"]));
                wordApp.Run("replaceText", "##PerAdd3##", Convert.ToString(addressData.Rows[0]["COR_ADD3"]));
                wordApp.Run("replaceText", "##PerCity##", Convert.ToString(addressData.Rows[0]["COR_CITY"]));
                wordApp.Run("replaceText", "##PerPincode##", Convert.ToString(addressData.Rows[0]["COR_PIN"]));
                wordApp.Run("replaceText", "##PerState##", Convert.ToString(addressData.Rows[0]["COR_STATE"]));
                wordApp.Run("replaceText", "##PerCountry##", Convert.ToString(addressData.Rows[0]["COR_COUNTRY"]));
            }
            else
            {
                wordApp.Run("replaceText", "##CorrAdd1##", Convert.ToString(mastDataTable.Rows[0]["ADD1"]));
                wordApp.Run("replaceText", "##CorrAdd2##", Convert.ToString(mastDataTable.Rows[0]["ADD2"]));
                wordApp.Run("replaceText", "##CorrAdd3##", Convert.ToString(mastDataTable.Rows[0]["ADD3"]));
                wordApp.Run("replaceText", "##CorrCity##", Convert.ToString(mastDataTable.Rows[0]["CITY"]));
                wordApp.Run("replaceText", "##CorrPincode##", Convert.ToString(mastDataTable.Rows[0]["PIN"]));
                wordApp.Run("replaceText", "##CorrState##", Convert.ToString(mastDataTable.Rows[0]["STATE"]));
                wordApp.Run("replaceText", "##CorrCountry##", Convert.ToString(mastDataTable.Rows[0]["COUNTRY"]));

                wordApp.Run("replaceText", "##PerAdd1##", Convert.ToString(mastDataTable.Rows[0]["RES_ADD1"]));
                wordApp.Run("replaceText", "##PerAdd2##", Convert.ToString(mastDataTable.Rows[0]["RES_ADD2"]));
                wordApp.Run("replaceText", "##PerAdd3##", Convert.ToString(mastDataTable.Rows[0]["RES_ADD3"]));
                wordApp.Run("replaceText", "##PerCity##", Convert.ToString(mastDataTable.Rows[0]["RES_CITY"]));
                wordApp.Run("replaceText", "##PerPincode##", Convert.ToString(mastDataTable.Rows[0]["RES_PIN"]));
                wordApp.Run("replaceText", "##PerState##", Convert.ToString(mastDataTable.Rows[0]["ResStatecd"]));
                wordApp.Run("replaceText", "##PerCountry##", Convert.ToString(mastDataTable.Rows[0]["Res_Count"]));
            }

            // Full UID plus its last four characters, or the whole value when it has four
            // characters or fewer.
            string UID = Convert.ToString(mastDataTable.Rows[0]["UID"]);
            wordApp.Run("replaceText", "##UID##", UID);
            string Adhr = UID.Length <= 4 ? UID : UID.Substring(UID.Length - 4);
            wordApp.Run("replaceText", "##Adhr##", Adhr);

            // New e-mail and mobile for this request take precedence over the MAILMAST values in
            // the master row.
            string Email = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("REKYCMOD_EMAIL"), "newEmail", "requestId='" + (this.requestId ?? "").Replace("'", "''") + "'");
            if (string.IsNullOrEmpty(Email))
                Email = Convert.ToString(mastDataTable.Rows[0]["email"]);
            wordApp.Run("replaceText", "##Email##", Email);

            string Mobile = ssApp.oApp.SessionVars.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("REKYCMOD_MOBILE"), "newMobile", "requestId='" + (this.requestId ?? "").Replace("'", "''") + "'");
            if (string.IsNullOrEmpty(Mobile))
                Mobile = Convert.ToString(mastDataTable.Rows[0]["mobileno"]);
            wordApp.Run("replaceText", "##Mobile##", Mobile);

            // Date from the database server clock in dd-MM-yyyy; place from the master CITY.
            string serverDateTime = Convert.ToDateTime(garvaNor.ssFunctions.GetServerDateTime()).ToString("dd-MM-yyyy");
            wordApp.Run("replaceText", "##Date##", serverDateTime);
            wordApp.Run("replaceText", "##Place##", Convert.ToString(mastDataTable.Rows[0]["CITY"]));

            // "01" puts Married first, "02" or empty puts Single first, and any other code puts
            // Other first.
            string MaritalStatus = Convert.ToString(mastDataTable.Rows[0]["MaritalStatus"]).Trim();
            if (MaritalStatus == "01")
            {
                wordApp.Run("replaceText", "##MSta1##", "Married");
                wordApp.Run("replaceText", "##MSta2##", "Single");
            }
            else if (MaritalStatus == "02" || string.IsNullOrEmpty(MaritalStatus)) //Ver1.5
            {
                wordApp.Run("replaceText", "##MSta1##", "Single");
                wordApp.Run("replaceText", "##MSta2##", "Married");
            }
            else
            {
                wordApp.Run("replaceText", "##MSta1##", "Other");
                wordApp.Run("replaceText", "##MSta2##", "Single");
            }
        }      

        /// <summary>
        /// Writes the e-sign coordinates text for this PDF into a new temp file and stores its path
        /// in coordinatesPath for the redirect. lastPageNo has to be the page count of the finished
        /// PDF.
        /// </summary>
        private void updateCoordinatesFile(string requestId, int lastPageNo)
        {
            // Reads BASE_FOLDER directly from the INI, the same value getKycSetup returns for that
            // key.
            INIFile iniFile = new INIFile("shrdbms_web.ini");
            string folderPath = iniFile.Read("KYC", "BASE_FOLDER");
            string tmpFolderPath = CommonFunctions.getFolder(folderPath + @"\ReKYC\Modification\temp");
            // The name embeds requestId, a timestamp and the KRA request type, so separate submits
            // write separate files.
            string coordinatesFileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + reqTypeREKYCMODKRA + "_Coordinates.txt";
            coordinatesPath = tmpFolderPath + @"\" + coordinatesFileName;
            // Setup JSON stored under REKYC_MOD_COORDINATES_KRA_SETUP; this method reads its
            // CommonPages, ApplicantEsign and LastPage members.
            string setupCoordinatesJson = garvaNor.ssFunctions.GetKeyData("REKYC_MOD_COORDINATES_KRA_SETUP", "", 0).Trim();
            dynamic setupCoordinatesClassDynamic = JsonConvert.DeserializeObject(setupCoordinatesJson);
            // The three parts are joined with no separator added, so the setup strings carry their
            // own delimiters. Example: CommonPages "A", ApplicantEsign "B", page 7 and LastPage
            // "C" give "AB7-C".
            string text2 = setupCoordinatesClassDynamic["CommonPages"];
            text2 += setupCoordinatesClassDynamic["ApplicantEsign"];
            text2 += lastPageNo + "-" + setupCoordinatesClassDynamic["LastPage"];
            // The whole text replaces any file content; the next page reads the file through the
            // path in the query string.
            File.WriteAllText(coordinatesPath, text2);
        }

        /// <summary>
        /// Gathers the photo, signature, PAN and Aadhaar contents (stored row first, uploads
        /// second), validates presence and size, and stamps photo and signature onto configured
        /// pages. It then appends PAN, Aadhaar and signature, checks the final size and saves
        /// everything to REKYCMOD_KRA. Returns false with a message in hdnMsgModalOpen on any check
        /// failure; by the last size check the PDF on disk has already been modified.
        /// </summary>
        private bool insertFilesintoPDF(string baseFolderPath, string requestId, string pdfPath)
        {
            // File contents are held as strings decoded with Encoding.Default, the same form
            // getHttpPostedFileInfo returns and the table stores.
            string PANFileContent = "";
            string PANFileName = "";
            string AadhaarFileContent = "";
            string AadhaarFileName = "";
            string eAadhaarFileContent = "";
            string eAadhaarFileName = "";
            string eAadhaarPhotoContent = "";
            string eAadhaarPhotoName = "";
            string PhotoFileContent = "";
            string PhotoFileName = "";

            // Existing REKYCMOD_KRA row for this request, which may already hold files uploaded
            // earlier in the flow.
            garvaNor.ssDataFilter ssReKYCFilter = new garvaNor.ssDataFilter();
            ssReKYCFilter.TableName = "REKYCMOD_KRA";
            ssReKYCFilter.AddWhere("requestId='" + (requestId ?? "").Replace("'", "''") + "'");
            garvaNor.ssDataTable ssReKYCDataTable = ssReKYCFilter.getDataTable();

            // With no row, all ten values stay empty and every document must come from this post.
            if (ssReKYCDataTable.Rows.Count > 0)
            {
                AadhaarFileContent = Convert.ToString(ssReKYCDataTable.Rows[0]["AadhaarFileContent"]);
                AadhaarFileName = Convert.ToString(ssReKYCDataTable.Rows[0]["AadhaarFileName"]);
                eAadhaarFileContent = Convert.ToString(ssReKYCDataTable.Rows[0]["eAadhaarFileContent"]);
                eAadhaarFileName = Convert.ToString(ssReKYCDataTable.Rows[0]["eAadhaarFileName"]);
                eAadhaarPhotoContent = Convert.ToString(ssReKYCDataTable.Rows[0]["eAadhaarPhotoFileContent"]);
                eAadhaarPhotoName = Convert.ToString(ssReKYCDataTable.Rows[0]["eAadhaarPhotoFileName"]);
                PANFileContent = Convert.ToString(ssReKYCDataTable.Rows[0]["PANFileContent"]);
                PANFileName = Convert.ToString(ssReKYCDataTable.Rows[0]["PANFileName"]);
                PhotoFileContent = Convert.ToString(ssReKYCDataTable.Rows[0]["LatestPhotoFileContent"]);
                PhotoFileName = Convert.ToString(ssReKYCDataTable.Rows[0]["LatestPhotoFileName"]);
            }

            // A stored PAN file wins; only a blank or whitespace stored value makes the code read
            // the filePAN upload.
            if (string.IsNullOrEmpty(PANFileContent.Trim()))
            {
                NameValueCollection filePAN_info = CommonFunctions.getHttpPostedFileInfo(Request.Files["filePAN"]);
                PANFileContent = setEmptyDefaultValue(filePAN_info["fileContentEncodingDefault"]);
                PANFileName = setEmptyDefaultValue(filePAN_info["fileName"]);
            }

            // Aadhaar follows the same rule with the fileAadhaar upload.
            if (string.IsNullOrEmpty(AadhaarFileContent.Trim()))
            {
                NameValueCollection fileAadhaar_info = CommonFunctions.getHttpPostedFileInfo(Request.Files["fileAadhaar"]);
                AadhaarFileContent = setEmptyDefaultValue(fileAadhaar_info["fileContentEncodingDefault"]);
                AadhaarFileName = setEmptyDefaultValue(fileAadhaar_info["fileName"]);
            }

            // The photo follows the same rule with the filePhoto upload.
            if (string.IsNullOrEmpty(PhotoFileContent.Trim()))
            {
                NameValueCollection filePhoto_info = CommonFunctions.getHttpPostedFileInfo(Request.Files["filePhoto"]);
                PhotoFileContent = setEmptyDefaultValue(filePhoto_info["fileContentEncodingDefault"]);
                PhotoFileName = setEmptyDefaultValue(filePhoto_info["fileName"]);
            }

            // The signature is always taken from this post, never from the stored row.
            NameValueCollection fileSignature_info = CommonFunctions.getHttpPostedFileInfo(Request.Files["fileSignature"]);
            string fileSignatureContent = setEmptyDefaultValue(fileSignature_info["fileContentEncodingDefault"]);
            string fileSignatureName = setEmptyDefaultValue(fileSignature_info["fileName"]);

            // All four contents must be non-empty at this point, or the submit stops before
            // anything is stamped or saved.
            if (string.IsNullOrEmpty(PhotoFileContent) ||
                string.IsNullOrEmpty(fileSignatureContent) ||
                string.IsNullOrEmpty(PANFileContent) ||
                string.IsNullOrEmpty(AadhaarFileContent))
            {
                // Messages are split by "####" into a title and a body for the page's modal.
                hdnMsgModalOpen.Value = "Error in upload file####Photo/Signature/PAN/Aadhaar files not available! Please upload.";
                return false;
            }

            // The strings are turned back into bytes with the same Encoding.Default used when they
            // were read, and these bytes are what get stamped, appended and measured.
            byte[] bytes = Encoding.Default.GetBytes(PhotoFileContent);
            byte[] bytes2 = Encoding.Default.GetBytes(fileSignatureContent);
            // s2 is the signature size in KB and mb2 the same size in MB; e.g. 40,960 bytes gives
            // s2 = 40 and mb2 ≈ 0.039.
            float s2 = bytes2.Length / 1024f;
            float mb2 = s2 / 1024;
            byte[] bytes3 = Encoding.Default.GetBytes(PANFileContent);
            // PAN and Aadhaar sizes in MB; 1,048,576 bytes is exactly 1.
            float mb3 = bytes3.Length / 1024f / 1024f;
            byte[] bytes4 = Encoding.Default.GetBytes(AadhaarFileContent);
            float mb4 = bytes4.Length / 1024f / 1024f;

            // The signature may be at most 30 KB, i.e. 30,720 bytes; 30,721 bytes gives s2 ≈
            // 30.001 and is rejected.
            if (s2 > 30)
            {
                hdnMsgModalOpen.Value = "Error in uploading Wet Signature image####You probably tried to upload a file that is too large! Please do not upload Wet Signature image file that larger than 30 KB.";
                return false;
            }

            // Each of signature, PAN and Aadhaar must be at most 1 MB; the signature part can't
            // trigger here once the 30 KB check has passed.
            if (mb2 > 1 || mb3 > 1 || mb4 > 1)
            {
                hdnMsgModalOpen.Value = "Error in upload file####You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                return false;
            }

            // Photo and signature are written to temp files because insertImageToPDF takes an
            // image path.
            string tmpPhoto_path = CommonFunctions.saveTempFile(baseFolderPath + @"\ReKYC\Modification\temp", requestId, PhotoFileName, bytes);
            string tmpSignature_path = CommonFunctions.saveTempFile(baseFolderPath + @"\ReKYC\Modification\temp", requestId, fileSignatureName, bytes2);
            // Both stamp lists come from the same setup JSON as the e-sign coordinates, under
            // PDFphoto and PDFWetSignature.
            string setupCoordinatesJson = garvaNor.ssFunctions.GetKeyData("REKYC_MOD_COORDINATES_KRA_SETUP", "", 0).Trim();
            dynamic setupCoordinatesClassDynamic = JsonConvert.DeserializeObject(setupCoordinatesJson);
            string PDFphoto_coordinates = setupCoordinatesClassDynamic["PDFphoto"];
            string PDFWetSignature_coordinates = setupCoordinatesClassDynamic["PDFWetSignature"];

            // Each ';'-separated entry is "page,a,b,c,d" with five integers: the page number
            // first, then four values passed straight to insertImageToPDF. For example,
            // "1,10,20,30,40;3,10,20,30,40" stamps the photo on pages 1 and 3.
            foreach (string PDFphoto_coordinates_item in PDFphoto_coordinates.Split(';'))
            {
                string[] PDFphoto_coordinates_item_spllited = PDFphoto_coordinates_item.Split(',');
                // Convert.ToInt32 throws on a non-numeric part, and an entry with fewer than five
                // parts throws on indexing; nothing here catches either.
                int pdfPageNo = Convert.ToInt32(PDFphoto_coordinates_item_spllited[0]);
                pdfModification.insertImageToPDF(pdfPath, pdfPageNo, tmpPhoto_path,
                    Convert.ToInt32(PDFphoto_coordinates_item_spllited[1]),
                    Convert.ToInt32(PDFphoto_coordinates_item_spllited[2]),
                    Convert.ToInt32(PDFphoto_coordinates_item_spllited[3]),
                    Convert.ToInt32(PDFphoto_coordinates_item_spllited[4]));
            }

            // The signature is stamped the same way, once per entry of PDFWetSignature.
            foreach (string PDFWetSignature_coordinates_item in PDFWetSignature_coordinates.Split(';'))
            {
                string[] PDFWetSignature_coordinates_item_spllited = PDFWetSignature_coordinates_item.Split(',');
                int pdfPageNo = Convert.ToInt32(PDFWetSignature_coordinates_item_spllited[0]);
                pdfModification.insertImageToPDF(pdfPath, pdfPageNo, tmpSignature_path,
                    Convert.ToInt32(PDFWetSignature_coordinates_item_spllited[1]),
                    Convert.ToInt32(PDFWetSignature_coordinates_item_spllited[2]),
                    Convert.ToInt32(PDFWetSignature_coordinates_item_spllited[3]),
                    Convert.ToInt32(PDFWetSignature_coordinates_item_spllited[4]));
            }

            // The temp images are removed once every stamp is done; the stamps are already in the
            // PDF.
            CommonFunctions.deleteFile(tmpPhoto_path);
            CommonFunctions.deleteFile(tmpSignature_path);

            // Appended in this order: PAN, Aadhaar, then signature. Each is labelled with its
            // purpose and file name.
            insertFileintoPDF(baseFolderPath, requestId, pdfPath, PANFileName, bytes3, "PAN card");
            insertFileintoPDF(baseFolderPath, requestId, pdfPath, AadhaarFileName, bytes4, "Aadhaar");
            insertFileintoPDF(baseFolderPath, requestId, pdfPath, fileSignatureName, bytes2, "Signature");

            // The size is measured after stamping and appending, because this finished file is
            // what goes to e-signing.
            byte[] bytesKRA = File.ReadAllBytes(pdfPath);
            float mbKRA = bytesKRA.Length / 1024f / 1024f;

            // The limit is 9.99 MB, about 10,475,274 bytes; anything larger stops the submit with
            // the uploads left unsaved.
            if (mbKRA > 9.99)
            {
                hdnMsgModalOpen.Value = "Error in upload files####KRA PDF cannot be sent as file size is more than 10 MB. You probably tried to upload files are too large! Please try to upload file within 500 KB.";
                return false;
            }

            // Insert-or-update: a blank row is appended when the request has none, then the same
            // field writes fill either case.
            if (ssReKYCDataTable.Rows.Count < 1)
                ssReKYCDataTable.ssAppendBlank();

            ssReKYCDataTable.ssReplace("requestId", requestId);
            ssReKYCDataTable.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
            ssReKYCDataTable.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
            // Photo, PAN and Aadhaar hold either the stored values or the new uploads chosen
            // above; the signature is always the new upload.
            ssReKYCDataTable.ssReplace("LatestPhotoFileContent", PhotoFileContent);
            ssReKYCDataTable.ssReplace("LatestPhotoFileName", PhotoFileName);
            ssReKYCDataTable.ssReplace("SignatureFileContent", fileSignatureContent);
            ssReKYCDataTable.ssReplace("SignatureFileName", fileSignatureName);
            ssReKYCDataTable.ssReplace("PANFileContent", PANFileContent);
            ssReKYCDataTable.ssReplace("PANFileName", PANFileName);
            ssReKYCDataTable.ssReplace("AadhaarFileContent", AadhaarFileContent);
            ssReKYCDataTable.ssReplace("AadhaarFileName", AadhaarFileName);
            // The eAadhaar fields are only written back with the values read from the row, so an
            // existing row keeps them and a new row gets empty values.
            ssReKYCDataTable.ssReplace("eAadhaarFileContent", eAadhaarFileContent);
            ssReKYCDataTable.ssReplace("eAadhaarFileName", eAadhaarFileName);
            ssReKYCDataTable.ssReplace("eAadhaarPhotoFileContent", eAadhaarPhotoContent);
            ssReKYCDataTable.ssReplace("eAadhaarPhotoFileName", eAadhaarPhotoName);
            // The row is saved only after every check has passed, so a rejected submit leaves the
            // stored files unchanged.
            ssReKYCDataTable.ssUpdate();

            // The document paths cached in session by earlier steps are cleared once their
            // contents are stored in the row.
            Session["eAadhaarFileName"] = null;
            Session["eAadhaarXML"] = null;
            Session["eAadhaarFilePath"] = null;
            Session["ePanFilePath"] = null;
            Session["aadhaarFilePath"] = null;
            Session["photoFilePath"] = null;
            Session["panFilePath"] = null;

            return true;
        }

        /// <summary>
        /// Appends one uploaded document to the PDF, as pages when its name ends in .pdf and as an
        /// image otherwise, labelled with fileFor when one is given.
        /// </summary>
        private void insertFileintoPDF(string baseFolderPath, string requestId, string pdfPath, string fileName, byte[] fileBytes, string fileFor = "")
        {
            // The document is written to a temp file first because both insert helpers take a file
            // path.
            string tmp_path = CommonFunctions.saveTempFile(baseFolderPath + @"\ReKYC\Modification\temp", requestId, fileName, fileBytes);
            // Label example: fileFor "PAN card" and fileName "pan.jpg" give "PAN card: pan.jpg";
            // with no fileFor the bare file name is used.
            string pdfFileName = string.IsNullOrEmpty(fileFor) ? fileName : (fileFor + ": " + fileName);
            // The type is judged only by the extension, case-insensitively: "x.PDF" and "x.pdf"
            // both give "PDF", so a PDF named .jpg would be treated as an image.
            if (Path.GetExtension(fileName).Replace(".", "").ToUpper() == "PDF".ToUpper())
            {
                // Input and output are the same path, so the KRA PDF is rewritten in place with
                // the appended pages.
                string out_path = pdfPath;
                pdfModification.insertPDFintoPDF(pdfPath, tmp_path, out_path, pdfFileName);
            }
            else
            {
                // Images are placed with the fixed values 480, 320, 50 and 50, unlike the stamped
                // photo and signature, whose coordinates come from setup.
                pdfModification.insertImageToPDF(pdfPath, tmp_path, 480, 320, 50, 50, pdfFileName);
            }

            // The temp copy is removed after the insert.
            CommonFunctions.deleteFile(tmp_path);
        }

        /// <summary>
        /// Returns defaultValue when cValue is null, empty or only whitespace, and otherwise
        /// returns cValue untrimmed; e.g. "  " gives "" and " a " stays " a ".
        /// </summary>
        private string setEmptyDefaultValue(string cValue, string defaultValue = "")
        {
            if (string.IsNullOrEmpty(cValue))
                return defaultValue;

            if (string.IsNullOrEmpty(cValue.Trim()))
                return defaultValue;

            return cValue;
        }

        /// <summary>
        /// Loads the session client's master data as one row by joining DLMAST, DLAGREE and
        /// MAILMAST, with most text columns trimmed. Callers read Rows[0] without checking the
        /// count, so a client missing from any of the three tables causes an exception there.
        /// </summary>
        private DataTable getMastData()
        {
            // Inner joins: DLAGREE matches on SUBCD, and MAILMAST on id equal to 'C' plus SUBCD,
            // e.g. SUBCD "A100" matches MAILMAST id "CA100".
            string mastSql = @"SELECT 
                                LTRIM(RTRIM(DLMAST.[BranchID])) as BranchID,
                                LTRIM(RTRIM(DLMAST.[SubBranchID])) as SubBranchID,
                                LTRIM(RTRIM(DLMAST.[NSE_ALIAS])) as NSE_ALIAS,
                                LTRIM(RTRIM(DLMAST.[SUBCD])) as SUBCD,
                                LTRIM(RTRIM(DLMAST.[EXCHANGE])) as EXCHANGE,
                                DLMAST.[MEMBERCODE],
                                LTRIM(RTRIM(DLMAST.[CLIENTTYPE])) as CLIENTTYPE,
                                LTRIM(RTRIM(DLMAST.[DESCR])) as DESCR,
                                LTRIM(RTRIM(DLMAST.[ADD1])) as ADD1,
                                LTRIM(RTRIM(DLMAST.[ADD2])) as ADD2,
                                LTRIM(RTRIM(DLMAST.[ADD3])) as ADD3,
                                LTRIM(RTRIM(DLMAST.[CITY])) as CITY,
                                LTRIM(RTRIM(DLMAST.[PIN])) as PIN,
                                LTRIM(RTRIM(DLMAST.[PHONES])) as PHONES,
                                LTRIM(RTRIM(DLMAST.[RES_ADD1])) as RES_ADD1,
                                LTRIM(RTRIM(DLMAST.[RES_ADD2])) as RES_ADD2,
                                LTRIM(RTRIM(DLMAST.[RES_ADD3])) as RES_ADD3,
                                LTRIM(RTRIM(DLMAST.[RES_CITY])) as RES_CITY,
                                LTRIM(RTRIM(DLMAST.[RES_PIN])) as RES_PIN,
                                LTRIM(RTRIM(DLMAST.[RES_PHONES])) as RES_PHONES,
                                LTRIM(RTRIM(DLMAST.[RES_FAX])) as RES_FAX,
                                LTRIM(RTRIM(DLMAST.[RES_EMAIL])) as RES_EMAIL,
                                LTRIM(RTRIM(DLMAST.[CONTACT2])) as CONTACT2,
                                LTRIM(RTRIM(DLMAST.[C_DESIG2])) as C_DESIG2,
                                LTRIM(RTRIM(DLMAST.[CONTACT3])) as CONTACT3,
                                LTRIM(RTRIM(DLMAST.[C_DESIG3])) as C_DESIG3,
                                LTRIM(RTRIM(DLMAST.[C_PAN1])) as C_PAN1,
                                LTRIM(RTRIM(DLMAST.[C_PAN2])) as C_PAN2,
                                LTRIM(RTRIM(DLMAST.[C_PAN3])) as C_PAN3,
                                LTRIM(RTRIM(DLMAST.[C_ADD1])) as C_ADD1,
                                LTRIM(RTRIM(DLMAST.[C_ADD2])) as C_ADD2,
                                LTRIM(RTRIM(DLMAST.[C_ADD3])) as C_ADD3,
                                LTRIM(RTRIM(DLMAST.[C_PHONE1])) as C_PHONE1,
                                LTRIM(RTRIM(DLMAST.[C_PHONE2])) as C_PHONE2,
                                LTRIM(RTRIM(DLMAST.[C_PHONE3])) as C_PHONE3,
                                LTRIM(RTRIM(DLMAST.[C_EMAIL1])) as C_EMAIL1,
                                LTRIM(RTRIM(DLMAST.[C_EMAIL2])) as C_EMAIL2,
                                LTRIM(RTRIM(DLMAST.[C_EMAIL3])) as C_EMAIL3,
                                LTRIM(RTRIM(DLMAST.[FAX])) as FAX,
                                LTRIM(RTRIM(DLMAST.[EMAIL1])) as EMAIL1,
                                LTRIM(RTRIM(DLMAST.[EMAIL2])) as EMAIL2,
                                LTRIM(RTRIM(DLMAST.[EMAIL3])) as EMAIL3,
                                LTRIM(RTRIM(DLMAST.[MOBILE])) as MOBILE,
                                LTRIM(RTRIM(DLMAST.[WEBSITE])) as WEBSITE,
                                LTRIM(RTRIM(DLMAST.[BIRTH_DATE])) as BIRTH_DATE,
                                LTRIM(RTRIM(DLMAST.[MARRIAGE_ANNIV])) as MARRIAGE_ANNIV,
                                LTRIM(RTRIM(DLMAST.[OTHER_OCCATION])) as OTHER_OCCATION,
                                LTRIM(RTRIM(DLMAST.[OTHER_OCCATION_TYPE])) as OTHER_OCCATION_TYPE,
                                LTRIM(RTRIM(DLMAST.[OTHER_OCCATION_DATE])) as OTHER_OCCATION_DATE,
                                LTRIM(RTRIM(DLMAST.[INTRO_BY])) as INTRO_BY,
                                LTRIM(RTRIM(DLMAST.[ITFILENO])) as ITFILENO,
                                LTRIM(RTRIM(DLMAST.[GROUPCD])) as GROUPCD,
                                LTRIM(RTRIM(DLMAST.[SBCODE])) as SBCODE,
                                DLMAST.[SBROK_PER],
                                LTRIM(RTRIM(DLMAST.[DRISKGRP])) as DRISKGRP,
                                LTRIM(RTRIM(DLMAST.[FRISKGRP])) as FRISKGRP,
                                LTRIM(RTRIM(DLMAST.[MRISKGRP])) as MRISKGRP,
                                LTRIM(RTRIM(DLMAST.[MARGIN])) as MARGIN,
                                LTRIM(RTRIM(DLMAST.[OperationMode])) as OperationMode,
                                DLMAST.[MINDEPOSIT],
                                DLMAST.[MAXDEPOSIT],
                                LTRIM(RTRIM(DLMAST.[CF_CHARGED])) as CF_CHARGED,
                                LTRIM(RTRIM(DLMAST.[SLABCD])) as SLABCD,
                                DLMAST.[EXTRA_CF],
                                DLMAST.[DEL_PREF],
                                DLMAST.[BD_MARGIN],
                                DLMAST.[OBL_LIMIT],
                                LTRIM(RTRIM(DLMAST.[MARK])) as MARK,
                                LTRIM(RTRIM(DLMAST.[SEBI_REG])) as SEBI_REG,
                                DLMAST.[NOTES],
                                LTRIM(RTRIM(DLMAST.[MAPIN_ID])) as MAPIN_ID,
                                LTRIM(RTRIM(DLMAST.[PhotoPrf])) as PhotoPrf,
                                LTRIM(RTRIM(DLMAST.[AddPrf])) as AddPrf,
                                LTRIM(RTRIM(DLMAST.[PAN_NO])) as PAN_NO,
                                DLMAST.[PAN_VERIFY],
                                LTRIM(RTRIM(DLMAST.[GIR_NO])) as GIR_NO,
                                DLMAST.[TRANCHARGE],
                                DLMAST.[DEMCHARGE],
                                DLMAST.[BDLCHARGE],
                                DLMAST.[BNCHARGE],
                                DLMAST.[STAXCHARGE],
                                LTRIM(RTRIM(DLMAST.[ACC_ACCD])) as ACC_ACCD,
                                LTRIM(RTRIM(DLMAST.[ACC_SUBCOD])) as ACC_SUBCOD,
                                DLMAST.[HOLDFUNDPO],
                                DLMAST.[HOLDDELV],
                                DLMAST.[HOLDALWAYS],
                                DLMAST.[ExcludeHoldBackRelease],
                                DLMAST.[DEL2BRANCH],
                                DLMAST.[DELMARGIN],
                                LTRIM(RTRIM(DLMAST.[WHICHMRGN])) as WHICHMRGN,
                                DLMAST.[DELALWAYS],
                                DLMAST.[cb_Del],
                                DLMAST.[cb_HoldR],
                                DLMAST.[cb_FundP],
                                DLMAST.[cb_Exp],
                                DLMAST.[NDCF],
                                DLMAST.[GE_MARGIN],
                                LTRIM(RTRIM(DLMAST.[CONT_GROUP])) as CONT_GROUP,
                                LTRIM(RTRIM(DLMAST.[FORM_AB])) as FORM_AB,
                                DLMAST.[REG_RECVD],
                                LTRIM(RTRIM(DLMAST.[PRINT_DF])) as PRINT_DF,
                                LTRIM(RTRIM(DLMAST.[PRINT_DELV])) as PRINT_DELV,
                                LTRIM(RTRIM(DLMAST.[DLRCODE])) as DLRCODE,
                                LTRIM(RTRIM(DLMAST.[CLIENTCAT])) as CLIENTCAT,
                                LTRIM(RTRIM(DLMAST.[PREFLANGUAGE])) as PREFLANGUAGE,
                                DLMAST.[DIFF_BRKG],
                                LTRIM(RTRIM(DLMAST.[INTRO_REL])) as INTRO_REL,
                                LTRIM(RTRIM(DLMAST.[INTRO_ID])) as INTRO_ID,
                                LTRIM(RTRIM(DLMAST.[WARDCIRCLE])) as WARDCIRCLE,
                                LTRIM(RTRIM(DLMAST.[PASSPORT])) as PASSPORT,
                                LTRIM(RTRIM(DLMAST.[PP_PLACE])) as PP_PLACE,
                                LTRIM(RTRIM(DLMAST.[PP_DATE])) as PP_DATE,
                                LTRIM(RTRIM(DLMAST.[PP_EDATE])) as PP_EDATE,
                                LTRIM(RTRIM(DLMAST.[DRVLICENSE])) as DRVLICENSE,
                                LTRIM(RTRIM(DLMAST.[DL_PLACE])) as DL_PLACE,
                                LTRIM(RTRIM(DLMAST.[DL_DATE])) as DL_DATE,
                                LTRIM(RTRIM(DLMAST.[DL_EDATE])) as DL_EDATE,
                                LTRIM(RTRIM(DLMAST.[VOTER_ID])) as VOTER_ID,
                                LTRIM(RTRIM(DLMAST.[VID_PLACE])) as VID_PLACE,
                                LTRIM(RTRIM(DLMAST.[VID_DATE])) as VID_DATE,
                                LTRIM(RTRIM(DLMAST.[RATIONID])) as RATIONID,
                                LTRIM(RTRIM(DLMAST.[RC_PLACE])) as RC_PLACE,
                                LTRIM(RTRIM(DLMAST.[RC_DATE])) as RC_DATE,
                                LTRIM(RTRIM(DLMAST.[REG_NO])) as REG_NO,
                                LTRIM(RTRIM(DLMAST.[REG_AUTH])) as REG_AUTH,
                                LTRIM(RTRIM(DLMAST.[REG_PLACE])) as REG_PLACE,
                                LTRIM(RTRIM(DLMAST.[REG_DATE])) as REG_DATE,
                                LTRIM(RTRIM(DLMAST.[BANK])) as BANK,
                                LTRIM(RTRIM(DLMAST.[BANKBRANCH])) as BANKBRANCH,
                                LTRIM(RTRIM(DLMAST.[BANKACTYPE])) as BANKACTYPE,
                                LTRIM(RTRIM(DLMAST.[BANKACNUM])) as BANKACNUM,
                                LTRIM(RTRIM(DLMAST.[MICRNO])) as MICRNO,
                                LTRIM(RTRIM(DLMAST.[MORE_ACCNT])) as MORE_ACCNT,
                                LTRIM(RTRIM(DLMAST.[SETT_MODE])) as SETT_MODE,
                                LTRIM(RTRIM(DLMAST.[CLIENT_OTH])) as CLIENT_OTH,
                                LTRIM(RTRIM(DLMAST.[CONTACT])) as CONTACT,
                                LTRIM(RTRIM(DLMAST.[CLIENTCATD])) as CLIENTCATD,
                                LTRIM(RTRIM(DLMAST.[ORDERVALUE])) as ORDERVALUE,
                                LTRIM(RTRIM(DLMAST.[INTRODESCR])) as INTRODESCR,
                                DLMAST.[REG_NSE],
                                DLMAST.[REG_NFO],
                                DLMAST.[REG_BSE],
                                DLMAST.[REG_BFO],
                                DLMAST.[REG_CSE],
                                DLMAST.[REG_DSE],
                                DLMAST.[REG_NCDEX],
                                DLMAST.[REG_MCX],
                                DLMAST.[REG_MF],
                                DLMAST.[REG_NBFC],
                                DLMAST.[REG_DGCX],
                                DLMAST.[REG_NMCEIL],
                                DLMAST.[REG_CNFO],
                                DLMAST.[REG_CMFO],
                                DLMAST.[REG_CBFO],
                                DLMAST.[REG_PMS],
                                DLMAST.[REG_ICFO],
                                DLMAST.[REG_NMFS],
                                DLMAST.[REG_NSFO],
                                DLMAST.[REG_KCFO],
                                DLMAST.[REG_USFO],
                                DLMAST.[REG_MTF],
                                LTRIM(RTRIM(DLMAST.[SBCODE_MF])) as SBCODE_MF,
                                LTRIM(RTRIM(DLMAST.[FATHERNM])) as FATHERNM,
                                LTRIM(RTRIM(DLMAST.[EMPNAME])) as EMPNAME,
                                LTRIM(RTRIM(DLMAST.[GUARDIAN])) as GUARDIAN,
                                LTRIM(RTRIM(DLMAST.[CNTFATHER])) as CNTFATHER,
                                LTRIM(RTRIM(DLMAST.[DESIGNATN])) as DESIGNATN,
                                LTRIM(RTRIM(DLMAST.[STATE])) as STATE,
                                LTRIM(RTRIM(DLMAST.[STATECD])) as STATECD,
                                LTRIM(RTRIM(DLMAST.[COUNTRY])) as COUNTRY,
                                LTRIM(RTRIM(DLMAST.[COMMNCEDT])) as COMMNCEDT,
                                LTRIM(RTRIM(DLMAST.[INTRO_CAT])) as INTRO_CAT,
                                LTRIM(RTRIM(DLMAST.[INTRO_FATH])) as INTRO_FATH,
                                LTRIM(RTRIM(DLMAST.[TM_RELATN])) as TM_RELATN,
                                LTRIM(RTRIM(DLMAST.[TM_RELASTA])) as TM_RELASTA,
                                LTRIM(RTRIM(DLMAST.[TM_DIRCTNM])) as TM_DIRCTNM,
                                LTRIM(RTRIM(DLMAST.[DIRECTCL])) as DIRECTCL,
                                LTRIM(RTRIM(DLMAST.[DEALMODE])) as DEALMODE,
                                LTRIM(RTRIM(DLMAST.[FAMILYCD])) as FAMILYCD,
                                LTRIM(RTRIM(DLMAST.[SCHEMECD])) as SCHEMECD,
                                LTRIM(RTRIM(DLMAST.[CUST_NSECD])) as CUST_NSECD,
                                DLMAST.[CUST_NSECD97A],
                                LTRIM(RTRIM(DLMAST.[CUST_BSECD])) as CUST_BSECD,
                                LTRIM(RTRIM(DLMAST.[CBANKCD_BSE])) as CBANKCD_BSE,
                                LTRIM(RTRIM(DLMAST.[CUST_NFOCD])) as CUST_NFOCD,
                                LTRIM(RTRIM(DLMAST.[CUST_BFOCD])) as CUST_BFOCD,
                                LTRIM(RTRIM(DLMAST.[CUST_MCFOCD])) as CUST_MCFOCD,
                                LTRIM(RTRIM(DLMAST.[CUST_UCC])) as CUST_UCC,
                                LTRIM(RTRIM(DLMAST.[SHORTUCC])) as SHORTUCC,
                                DLMAST.[ShowStt],
                                LTRIM(RTRIM(DLMAST.[RMCODE])) as RMCODE,
                                LTRIM(RTRIM(DLMAST.[SREPCODE])) as SREPCODE,
                                DLMAST.[CollectInstStt],
                                DLMAST.[SwapUccMapin],
                                DLMAST.[Web_login],
                                LTRIM(RTRIM(DLMAST.[Web_Pwd])) as Web_Pwd,
                                DLMAST.[FPwdChange],
                                DLMAST.[PwdSetOn],
                                DLMAST.[Locked],
                                LTRIM(RTRIM(DLMAST.[MANAGERCD])) as MANAGERCD,
                                LTRIM(RTRIM(DLMAST.[STPTYPE])) as STPTYPE,
                                DLMAST.[RegPending],
                                LTRIM(RTRIM(DLMAST.[Funding])) as Funding,
                                DLMAST.[FundInt],
                                DLMAST.[NoInterest],
                                DLMAST.[eContract],
                                LTRIM(RTRIM(DLMAST.[RBIpermissionno])) as RBIpermissionno,
                                LTRIM(RTRIM(DLMAST.[Printcode])) as Printcode,
                                DLMAST.[nbfc_mrgn],
                                DLMAST.[nbfc_max],
                                LTRIM(RTRIM(DLMAST.[nbfc_tt])) as nbfc_tt,
                                LTRIM(RTRIM(DLMAST.[cm_tt])) as cm_tt,
                                LTRIM(RTRIM(DLMAST.[NbfcActiveDt])) as NbfcActiveDt,
                                LTRIM(RTRIM(DLMAST.[NbfcSuspDt])) as NbfcSuspDt,
                                LTRIM(RTRIM(DLMAST.[FoBranchId])) as FoBranchId,
                                LTRIM(RTRIM(DLMAST.[FoGroupId])) as FoGroupId,
                                LTRIM(RTRIM(DLMAST.[AnnIncome])) as AnnIncome,
                                DLMAST.[VerifyDone],
                                DLMAST.[CloseOutDt],
                                DLMAST.[IsPms],
                                DLMAST.[DoNotPrint],
                                DLMAST.[DailyExp],
                                LTRIM(RTRIM(DLMAST.[PmsScheme])) as PmsScheme,
                                LTRIM(RTRIM(DLMAST.[FeesCode])) as FeesCode,
                                LTRIM(RTRIM(DLMAST.[PmsStartDt])) as PmsStartDt,
                                LTRIM(RTRIM(DLMAST.[ClRiskProfile])) as ClRiskProfile,
                                DLMAST.[ignorezero],
                                LTRIM(RTRIM(DLMAST.[lShortCntrno])) as lShortCntrno,
                                LTRIM(RTRIM(DLMAST.[OCCUPATION])) as OCCUPATION,
                                LTRIM(RTRIM(DLMAST.[GENDER])) as GENDER,
                                DLMAST.[ProvStt],
                                DLMAST.[RetCheqFlag],
                                LTRIM(RTRIM(DLMAST.[RunningDt])) as RunningDt,
                                LTRIM(RTRIM(DLMAST.[code_Occupation])) as code_Occupation,
                                LTRIM(RTRIM(DLMAST.[TaxStatus])) as TaxStatus,
                                LTRIM(RTRIM(DLMAST.[KYCStatus])) as KYCStatus,
                                LTRIM(RTRIM(DLMAST.[PaymentMode])) as PaymentMode,
                                LTRIM(RTRIM(DLMAST.[GuardianNm])) as GuardianNm,
                                LTRIM(RTRIM(DLMAST.[GuardianPan])) as GuardianPan,
                                LTRIM(RTRIM(DLMAST.[NomineeNm])) as NomineeNm,
                                LTRIM(RTRIM(DLMAST.[NomineeRel])) as NomineeRel,
                                LTRIM(RTRIM(DLMAST.[nmfs_state])) as nmfs_state,
                                LTRIM(RTRIM(DLMAST.[CSC_DTL])) as CSC_DTL,
                                DLMAST.[FIGstTax],
                                DLMAST.[ShowBnt],
                                LTRIM(RTRIM(DLAGREE.[IntAdd1])) as IntAdd1,
                                LTRIM(RTRIM(DLAGREE.[IntAdd2])) as IntAdd2,
                                LTRIM(RTRIM(DLAGREE.[IntAdd3])) as IntAdd3,
                                LTRIM(RTRIM(DLAGREE.[IntCity])) as IntCity,
                                LTRIM(RTRIM(DLAGREE.[IntPin])) as IntPin,
                                LTRIM(RTRIM(DLAGREE.[IntPh])) as IntPh,
                                LTRIM(RTRIM(DLAGREE.[IntCountry])) as IntCountry,
                                LTRIM(RTRIM(DLAGREE.[IntIdProof])) as IntIdProof,
                                LTRIM(RTRIM(DLAGREE.[IntNo])) as IntNo,
                                DLAGREE.[IntExpDt],
                                DLAGREE.[OthAction],
                                DLAGREE.[RegPending],
                                DLAGREE.[OthNotes],
                                DLAGREE.[nbfc_ROCE],
                                LTRIM(RTRIM(DLAGREE.[OrgCode])) as OrgCode,
                                DLAGREE.[PayMode],
                                LTRIM(RTRIM(DLAGREE.[ResStatecd])) as ResStatecd,
                                DLAGREE.[IsUccTrade],
                                DLAGREE.[DisallowBk],
                                LTRIM(RTRIM(DLAGREE.[PmsModalCd])) as PmsModalCd,
                                DLAGREE.[PmsSegType],
                                LTRIM(RTRIM(DLAGREE.[PmsCustUcc])) as PmsCustUcc,
                                LTRIM(RTRIM(DLAGREE.[Res_Count])) as Res_Count,
                                DLAGREE.[IsEmail],
                                DLAGREE.[IsSms],
                                LTRIM(RTRIM(DLAGREE.[UID])) as UID,
                                DLAGREE.[RBIpermissiondt],
                                LTRIM(RTRIM(DLAGREE.[nri_nro])) as nri_nro,
                                LTRIM(RTRIM(DLAGREE.[Relationship])) as Relationship,
                                LTRIM(RTRIM(DLAGREE.[MasterPan])) as MasterPan,
                                LTRIM(RTRIM(DLAGREE.[Applno])) as Applno,
                                DLAGREE.[ApplDt],
                                LTRIM(RTRIM(DLAGREE.[Panflg])) as Panflg,
                                LTRIM(RTRIM(DLAGREE.[Exempt])) as Exempt,
                                LTRIM(RTRIM(DLAGREE.[ExemptCat])) as ExemptCat,
                                LTRIM(RTRIM(DLAGREE.[PanExemptProf])) as PanExemptProf,
                                DLAGREE.[IpvDt],
                                LTRIM(RTRIM(DLAGREE.[Nation])) as Nation,
                                LTRIM(RTRIM(DLAGREE.[NationOth])) as NationOth,
                                LTRIM(RTRIM(DLAGREE.[CompStatus])) as CompStatus,
                                LTRIM(RTRIM(DLAGREE.[CompStatusOth])) as CompStatusOth,
                                LTRIM(RTRIM(DLAGREE.[ResIndStatus])) as ResIndStatus,
                                LTRIM(RTRIM(DLAGREE.[ResNIndStatus])) as ResNIndStatus,
                                LTRIM(RTRIM(DLAGREE.[CorState])) as CorState,
                                LTRIM(RTRIM(DLAGREE.[CorCountry])) as CorCountry,
                                LTRIM(RTRIM(DLAGREE.[CorAddrProf])) as CorAddrProf,
                                LTRIM(RTRIM(DLAGREE.[CorAddrProfId])) as CorAddrProfId,
                                DLAGREE.[CorAddrProfDt],
                                LTRIM(RTRIM(DLAGREE.[IsPermAddr])) as IsPermAddr,
                                LTRIM(RTRIM(DLAGREE.[PermState])) as PermState,
                                LTRIM(RTRIM(DLAGREE.[PermCountry])) as PermCountry,
                                LTRIM(RTRIM(DLAGREE.[PermAddrProf])) as PermAddrProf,
                                LTRIM(RTRIM(DLAGREE.[PermAddrProfId])) as PermAddrProfId,
                                DLAGREE.[PermAddrProfDt],
                                LTRIM(RTRIM(DLAGREE.[GrossIncome])) as GrossIncome,
                                LTRIM(RTRIM(DLAGREE.[OccupDtl])) as OccupDtl,
                                LTRIM(RTRIM(DLAGREE.[OccupDtlOth])) as OccupDtlOth,
                                LTRIM(RTRIM(DLAGREE.[PepConn])) as PepConn,
                                LTRIM(RTRIM(DLAGREE.[DocSubmDtl])) as DocSubmDtl,
                                LTRIM(RTRIM(DLAGREE.[InterRefNo])) as InterRefNo,
                                LTRIM(RTRIM(DLAGREE.[MaritalStatus])) as MaritalStatus,
                                LTRIM(RTRIM(DLAGREE.[Networth])) as Networth,
                                DLAGREE.[NetworthDt],
                                LTRIM(RTRIM(DLAGREE.[IncorPlace])) as IncorPlace,
                                LTRIM(RTRIM(DLAGREE.[OthInfo])) as OthInfo,
                                LTRIM(RTRIM(DLAGREE.[KraRelation])) as KraRelation,
                                DLAGREE.[KraExpDt],
                                DLAGREE.[KraVerifDt],
                                LTRIM(RTRIM(DLAGREE.[KraDescr])) as KraDescr,
                                DLAGREE.[nbfcfo],
                                DLAGREE.[nbfcfocash],
                                LTRIM(RTRIM(DLAGREE.[IpvName])) as IpvName,
                                LTRIM(RTRIM(DLAGREE.[IpvDesig])) as IpvDesig,
                                LTRIM(RTRIM(DLAGREE.[IpvOrg])) as IpvOrg,
                                LTRIM(RTRIM(DLAGREE.[C_City1])) as C_City1,
                                LTRIM(RTRIM(DLAGREE.[C_City2])) as C_City2,
                                LTRIM(RTRIM(DLAGREE.[C_City3])) as C_City3,
                                LTRIM(RTRIM(DLAGREE.[C_Pin1])) as C_Pin1,
                                LTRIM(RTRIM(DLAGREE.[C_Pin2])) as C_Pin2,
                                LTRIM(RTRIM(DLAGREE.[C_Pin3])) as C_Pin3,
                                LTRIM(RTRIM(DLAGREE.[C_State1])) as C_State1,
                                LTRIM(RTRIM(DLAGREE.[C_State2])) as C_State2,
                                LTRIM(RTRIM(DLAGREE.[C_State3])) as C_State3,
                                LTRIM(RTRIM(DLAGREE.[C_Country1])) as C_Country1,
                                LTRIM(RTRIM(DLAGREE.[C_Country2])) as C_Country2,
                                LTRIM(RTRIM(DLAGREE.[C_Country3])) as C_Country3,
                                LTRIM(RTRIM(DLAGREE.[IdProof])) as IdProof,
                                LTRIM(RTRIM(DLAGREE.[IdProofOth])) as IdProofOth,
                                LTRIM(RTRIM(DLAGREE.[PartnerNos])) as PartnerNos,
                                DLAGREE.[REG_CSENSE],
                                DLAGREE.[REG_CSENFO],
                                DLAGREE.[REG_MXEQ],
                                DLAGREE.[REG_MXFO],
                                DLAGREE.[REG_UCX],
                                DLAGREE.[REG_NSEDS],
                                DLAGREE.[REG_BMFS],
                                DLAGREE.[REG_NSLB],
                                DLAGREE.[REG_NSPT],
                                DLAGREE.[REG_NFOCOM],
                                DLAGREE.[REG_BFOCOM],
                                DLAGREE.[REG_BFOINX],
                                DLAGREE.[REG_NFOINX],
                                DLAGREE.[IncomeDt],
                                LTRIM(RTRIM(DLAGREE.[DinCont1])) as DinCont1,
                                LTRIM(RTRIM(DLAGREE.[DinCont2])) as DinCont2,
                                LTRIM(RTRIM(DLAGREE.[DinCont3])) as DinCont3,
                                LTRIM(RTRIM(DLAGREE.[StateCity])) as StateCity,
                                DLAGREE.[NbfcNotes],
                                DLAGREE.[MTFNotes],
                                DLAGREE.[SpiceExpDt],
                                LTRIM(RTRIM(DLAGREE.[AgreementFormNo])) as AgreementFormNo,
                                DLAGREE.[PLSharePer],
                                LTRIM(RTRIM(DLAGREE.[F_Add1])) as F_Add1,
                                LTRIM(RTRIM(DLAGREE.[F_Add2])) as F_Add2,
                                LTRIM(RTRIM(DLAGREE.[F_Add3])) as F_Add3,
                                LTRIM(RTRIM(DLAGREE.[F_City])) as F_City,
                                LTRIM(RTRIM(DLAGREE.[F_PIN])) as F_PIN,
                                LTRIM(RTRIM(DLAGREE.[F_State])) as F_State,
                                DLAGREE.[F_Country],
                                LTRIM(RTRIM(DLAGREE.[F_ResPhone])) as F_ResPhone,
                                LTRIM(RTRIM(DLAGREE.[F_ResFax])) as F_ResFax,
                                LTRIM(RTRIM(DLAGREE.[F_OffPhone])) as F_OffPhone,
                                LTRIM(RTRIM(DLAGREE.[F_OffFax])) as F_OffFax,
                                LTRIM(RTRIM(DLAGREE.[F_Mobile])) as F_Mobile,
                                DLAGREE.[ModeOfAc],
                                LTRIM(RTRIM(DLAGREE.[JHoldName2])) as JHoldName2,
                                LTRIM(RTRIM(DLAGREE.[JHoldName3])) as JHoldName3,
                                LTRIM(RTRIM(DLAGREE.[JHoldPan2])) as JHoldPan2,
                                LTRIM(RTRIM(DLAGREE.[JHoldPan3])) as JHoldPan3,
                                DLAGREE.[EmailAct],
                                DLAGREE.[EmailActDt],
                                LTRIM(RTRIM(DLAGREE.[NomineeAdd1])) as NomineeAdd1,
                                LTRIM(RTRIM(DLAGREE.[NomineeAdd2])) as NomineeAdd2,
                                LTRIM(RTRIM(DLAGREE.[NomineeCity])) as NomineeCity,
                                LTRIM(RTRIM(DLAGREE.[NomineePin])) as NomineePin,
                                LTRIM(RTRIM(DLAGREE.[NomineePhone])) as NomineePhone,
                                LTRIM(RTRIM(DLAGREE.[NomineePan])) as NomineePan,
                                LTRIM(RTRIM(DLAGREE.[NomineeAdhar])) as NomineeAdhar,
                                LTRIM(RTRIM(DLAGREE.[NomineeEmail])) as NomineeEmail,
                                LTRIM(RTRIM(DLAGREE.[OrderFileFormat])) as OrderFileFormat,
                                DLAGREE.[IsChrgSms],
                                LTRIM(RTRIM(DLAGREE.[KycCd])) as KycCd,
                                LTRIM(RTRIM(DLAGREE.[GuardKycCd])) as GuardKycCd,
                                LTRIM(RTRIM(DLAGREE.[JHld2KycCd])) as JHld2KycCd,
                                LTRIM(RTRIM(DLAGREE.[JHld3KycCd])) as JHld3KycCd,
                                LTRIM(RTRIM(DLAGREE.[Cont1KycCd])) as Cont1KycCd,
                                LTRIM(RTRIM(DLAGREE.[Cont2KycCd])) as Cont2KycCd,
                                LTRIM(RTRIM(DLAGREE.[Cont3KycCd])) as Cont3KycCd,
                                DLAGREE.[MailVerification],
                                DLAGREE.[PhysicalVerification],
                                DLAGREE.[ExcludeP5],
                                LTRIM(RTRIM(DLAGREE.[LeadCd])) as LeadCd,
                                DLAGREE.[FatkaLetDt],
                                LTRIM(RTRIM(DLAGREE.[GSTIN])) as GSTIN,
                                DLAGREE.[GSTRegDt],
                                DLAGREE.[LDoNotBackCalTaxableval],
                                DLAGREE.[PmsDivTarget],
                                LTRIM(RTRIM(DLAGREE.[CUST_CDSCD])) as CUST_CDSCD,
                                DLAGREE.[MINDEPOSIT_DEBIT],
                                LTRIM(RTRIM(DLAGREE.[NetBrkgRndType])) as NetBrkgRndType,
                                LTRIM(RTRIM(DLAGREE.[NameOnPAN])) as NameOnPAN,
                                LTRIM(RTRIM(MAILMAST.[iddescr])) as iddescr,
                                LTRIM(RTRIM(MAILMAST.[email])) as email,
                                LTRIM(RTRIM(MAILMAST.[emailStat])) as emailStat,
                                LTRIM(RTRIM(MAILMAST.[cc1])) as cc1,
                                LTRIM(RTRIM(MAILMAST.[cc1Stat])) as cc1Stat,
                                LTRIM(RTRIM(MAILMAST.[cc2])) as cc2,
                                LTRIM(RTRIM(MAILMAST.[cc2Stat])) as cc2Stat,
                                LTRIM(RTRIM(MAILMAST.[mobileno])) as mobileno,
                                LTRIM(RTRIM(MAILMAST.[mobStat])) as mobStat,
                                LTRIM(RTRIM(MAILMAST.[mobileno1])) as mobileno1,
                                LTRIM(RTRIM(MAILMAST.[mob1Stat])) as mob1Stat,
                                LTRIM(RTRIM(MAILMAST.[mobileno2])) as mobileno2,
                                LTRIM(RTRIM(MAILMAST.[mob2Stat])) as mob2Stat,
                                MAILMAST.[automatic],
                                MAILMAST.[RegPending] 
                             FROM " + ssConnApp.oApp.cDbName + @"..DLMAST 
                             JOIN " + ssConnApp.oApp.cDbName + @"..DLAGREE ON DLMAST.SUBCD = DLAGREE.SUBCD
                             JOIN " + ssConnApp.oApp.cDbName + @"..MAILMAST ON MAILMAST.id = 'C'+DLMAST.SUBCD
				             WHERE  DLMAST.SUBCD=@subcd";

            // The query runs on the application's shared database connection.
            System.Data.SqlClient.SqlDataAdapter mastAdapt = new System.Data.SqlClient.SqlDataAdapter(mastSql, ssConnApp.oApp.oDbEngine.oConnection);
            // The client code comes from the session and is passed as a parameter, converted to a
            // string first.
            mastAdapt.SelectCommand.Parameters.AddWithValue("@subcd", Convert.ToString((object)ssApp.oApp.SessionVars.Subcd));
            DataTable mastData = new DataTable();
            mastAdapt.Fill(mastData);
            // The table can be empty; there is no check here.
            return mastData;
        }
    }
}
