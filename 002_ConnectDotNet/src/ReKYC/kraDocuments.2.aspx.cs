/*
 * Builds a KRA document PDF for a re-KYC modification request and sends it on for e-signing. On
 * submit it copies a Word template, fills its ##...## placeholders with client data from the
 * master tables and the request tables, and converts it to PDF with either LibreOffice or Word
 * automation, chosen by an INI setting. It then stamps the photo and wet signature onto the PDF at
 * configured coordinates, appends the PAN, Aadhaar and signature files as extra pages, checks file
 * sizes, and saves the uploads to REKYCMOD_KRA. Only if that succeeds does it write a coordinates
 * file and redirect to pdfEsign.aspx. The requestId, mainPdfFilePath and coordinatesPath fields
 * carry state between these steps, so their order matters.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using garvaNor;
using System.Text;
using BrokManager;
using System.Web.Security;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Data;
using Connect_DotNet.eKYC;
using DocumentFormat.OpenXml.Packaging;
using System.Threading;
using Microsoft.Office.Interop.Word;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using Newtonsoft.Json;

namespace Connect_DotNet.ReKYC
{
    public partial class kraDocuments : System.Web.UI.Page
    {
        /// <summary>
        /// Request key for this modification. It goes into every temp file name, into the
        /// REKYCMOD_* lookups (quote-escaped or parameterized) and into the e-sign query data. An
        /// empty value matches no request rows.
        /// </summary>
        public string requestId = "";
        /// <summary>
        /// Filled by AddtermsandconditionsHTML with the broker-specific terms HTML; it is public so
        /// the page markup can read it.
        /// </summary>
        public string termsandconditionsHTML;
        /// <summary>
        /// Copied into Session["connectSessionid"] just before the redirect to the e-sign page, so
        /// the next page can pick up the connect session.
        /// </summary>
        private string cSessionid = "";
        /// <summary>
        /// Path of the signed main PDF. The KRA PDF path is made from it by swapping the
        /// "_signedFinal.pdf" suffix, so the KRA file lands in the same folder.
        /// </summary>
        private string mainPdfFilePath = "";
        /// <summary>
        /// Set by updateCoordinatesFile and read right after it in btnSubmitRequest_Click to build
        /// the e-sign URL. It is empty until that method runs.
        /// </summary>
        private string coordinatesPath = "";
        /*=========================================================
        * FileName: ReKYC_D/ReKYC/kraDocuments.aspx
        * Date Created: Mar 16, 2022
        * Description: This page is used to provide additional documents to update KRA. 
                       Files like latest photo, signature, PAN, Aadhaar.
        ============================================================
        */
        public const string reqTypeREKYCMOD = "REKYCMOD";
        /// <summary>
        /// Request-type code put at the front of the "####"-joined query data sent to
        /// pdfEsign.aspx, so that page knows the PDF is the KRA document set.
        /// </summary>
        public const string reqTypeREKYCMODKRA = "REKYCMODKRA";
        /// <summary>
        /// Runs on every request to the page, postbacks included.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect ends the current response by default, so nothing on this page
            // renders after this call; the user lands on ConfirmDetails.aspx.
            Response.Redirect("ConfirmDetails.aspx");
        }

        /// <summary>
        /// Builds the terms text by loading the REKYC_TERMS_KRA message template, reducing it to
        /// its head/body content, and filling the BrokerName variable.
        /// </summary>
        private void AddtermsandconditionsHTML()
        {
            termsandconditionsHTML = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("REKYC_TERMS_KRA", false));
            // The broker name is the trimmed DESCR of company code '01' in the admin database's
            // COLIST table.
            termsandconditionsHTML = eKYCfunctions.replaceTemplateVar(termsandconditionsHTML, "BrokerName", ssCon.Db().GetSingleField(@ssCon.vars().AdminDbName + "..COLIST", "DESCR", "CO='01'").Trim());

        }

        /// <summary>
        /// Reads one key from the [KYC] section of shrdbms_web.ini. A new INIFile is made on each
        /// call, so each read reflects the file as it is now.
        /// </summary>
        private string getKycSetup(string key)
        {
            INIFile inifile = new INIFile("shrdbms_web.ini");
            return inifile.Read("KYC", key);
        }

        /// <summary>
        /// Submit handler that runs the whole pipeline: fill template, convert to PDF, add images
        /// and files, save, write coordinates, redirect. If insertFilesintoPDF returns false, it
        /// stops before the coordinates file and the redirect, and the error text stays in
        /// hdnMsgModalOpen for the page to show.
        /// </summary>
        protected void btnSubmitRequest_Click(object sender, EventArgs e)
        {
            string baseFolder = getKycSetup("BASE_FOLDER");
            string templateFolder = CommonFunctions.getFolder(baseFolder + "\\ReKYC\\Modification\\Templates");
            // LibreOffice is used for any setting value other than "no" in any letter case. For
            // example, "NO" picks Word interop, while "yes" or "auto" pick LibreOffice.
            bool printPDFfromLibreOffice = getKycSetup("LibreOfficeWordtoPDF").ToLower() != "No".ToLower();

            #region "Generate PDF file from Word file"
            // The template file is looked up by setup key. The LibreOffice flag is passed along,
            // so each converter can have its own template.
            string templatePath = eKYCfunctions.getEkycSetupFile("REKYC_KRA_FORM_TEMPLATE", printPDFfromLibreOffice);
            string tempFolder = CommonFunctions.getFolder(baseFolder + "\\ReKYC\\Modification\\temp");
            // The name combines requestId, a timestamp down to ten-thousandths of a second and the
            // template's own file name. For example, "temp_R12_202201011230451234_KRA.docx", so
            // concurrent requests don't share a working copy.
            string tempFileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(templatePath);
            string tempPath = tempFolder + "\\" + tempFileName;
            // Placeholders are filled in this copy, never in the template itself. The third
            // argument overwrites any file already at tempPath.
            System.IO.File.Copy(templatePath, tempPath, true);
            System.IO.File.Delete(templatePath);

            // For example, "D:\out\R12_signedFinal.pdf" becomes "D:\out\R12_KRADocuments.pdf". If
            // the suffix is absent, Replace leaves the path unchanged.
            string kraPdfFilePath = mainPdfFilePath.Replace("_signedFinal.pdf", "_KRADocuments.pdf");

            // Both converters fill placeholders and write the finished PDF to kraPdfFilePath, but
            // they fill them in different ways: Open XML edits here, a Word macro there.
            if (printPDFfromLibreOffice)
                DocToPDFUsingLibreOffice(tempPath, kraPdfFilePath);
            else
                DocToPDFUsingMicrosoftOfficeInterop(tempPath, kraPdfFilePath);
            // Only the filled Word copy is removed here. The LibreOffice path already removes its
            // own intermediate PDF.
            CommonFunctions.deleteFile(tempPath);
            #endregion

            // Adds the photo, signature and supporting files to the PDF and saves the uploads. A
            // false result means a message was put in hdnMsgModalOpen and nothing further runs.
            if (!insertFilesintoPDF(baseFolder, requestId, kraPdfFilePath))
                return;

            // Reads the page count after the files were appended, so the last-page signature entry
            // points at the true final page.
            updateCoordinatesFile(requestId, pdfModification.getPdfDocumentLastPageNo(kraPdfFilePath));

            // Stored before redirecting because the e-sign page reads it from session state, not
            // from the query string.
            Session["connectSessionid"] = cSessionid;
            // Request type, requestId, KRA PDF path and coordinates file path are joined with
            // "####" and encoded by getQSdata into one qsdata value. The receiving page must split
            // on the same separator and in the same order.
            string sourceURL = "~/ReKYC/pdfEsign.aspx?qsdata=" + eKYCfunctions.getQSdata(reqTypeREKYCMODKRA + "####" + requestId
                + "####" + kraPdfFilePath + "####" + coordinatesPath, true);

            Response.Redirect(sourceURL);
        }

        /// <summary>
        /// Fills placeholders in the .docx through Open XML, saves it, runs the LibreOffice
        /// converter into the same folder, then waits for the PDF to appear and copies it to
        /// Pdfpath.
        /// </summary>
        private void DocToPDFUsingLibreOffice(string docFile, string Pdfpath)
        {
            string libreOfficePath = getKycSetup("libreOfficePath");
            string result = "Your converted PDF will be download soon";
            // Opened editable (true) so the replaced text can be saved back before LibreOffice
            // reads the file. The using block disposes the package before the conversion starts.
            using (WordprocessingDocument doc = WordprocessingDocument.Open(docFile, true))
            {
                //Replace Variables With Values
                DocumentFormat.OpenXml.Wordprocessing.Body body = doc.MainDocumentPart.Document.Body;
                replaceVariables(body);

                // Saving inside the using block writes the changes to the main part before the
                // package is closed.
                doc.MainDocumentPart.Document.Save();
            }

            string ProcessPath = Path.GetDirectoryName(docFile);
            // The PDF is written next to the .docx, because the output folder passed is the
            // .docx's own directory.
            result = CommonFunctions.ConvertToPdf(libreOfficePath, docFile, ProcessPath);
            // LibreOffice names the output after the input. For example,
            // "...\temp_R12_..._KRA.docx" is expected as "...\temp_R12_..._KRA.pdf".
            string ChangeFileName = Path.ChangeExtension(docFile, "pdf");
            int count = 0;
            // Polls once per second, up to 30 times, about 30 seconds in all. On the 30th miss it
            // throws a TimeoutException, which leaves the filled .docx in place because the
            // caller's delete is never reached.
            while (!File.Exists(ChangeFileName))
            {
                Thread.Sleep(1000);
                count++;
                if (count == 30)
                {
                    result = "Something is wrong unable to convert or create PDF file";
                    throw new TimeoutException(result);
                }
            }
            // After the loop the file is known to exist, so it is copied over any existing Pdfpath
            // and the intermediate PDF is deleted.
            if (File.Exists(ChangeFileName))
            {
                System.IO.File.Copy(ChangeFileName, Pdfpath, true);
                CommonFunctions.deleteFile(ChangeFileName);
            }
        }

        /// <summary>
        /// Opens the copied template in a Word instance, fills placeholders through a Word macro,
        /// and exports the document as PDF. The finally block closes Word even when opening or
        /// exporting fails.
        /// </summary>
        private void DocToPDFUsingMicrosoftOfficeInterop(string docFile, string Pdfpath)
        {
            Microsoft.Office.Interop.Word.Application wordApp = new Microsoft.Office.Interop.Word.Application();
            Microsoft.Office.Interop.Word.Document doc = null;
            try
            {
                // Word is shown on screen only when WordAppVisible is "yes" in any letter case;
                // every other value keeps it hidden.
                wordApp.Visible = getKycSetup("WordAppVisible").ToLower() == "Yes".ToLower();

                Microsoft.Office.Interop.Word.Documents docs = wordApp.Documents;
                doc = docs.Open(docFile);
                // The Application overload calls Word's Run, so the "replaceText" macro must exist
                // in the opened template.
                replaceVariables(wordApp);
                // Exports straight to the final PDF path, so this path needs no polling or copy
                // step.
                doc.ExportAsFixedFormat(Pdfpath, Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF);
            }
            finally
            {
                // Closes without saving (false), so the filled text never goes back into the temp
                // .docx, which the caller deletes anyway.
                if (doc != null)
                    doc.Close(false);
                // Quit comes before the COM releases. Without it the Word process could stay
                // running on the server after the request ends.
                wordApp.Quit();
                if (doc != null)
                    Marshal.ReleaseComObject(doc);
                if (wordApp != null)
                    Marshal.ReleaseComObject(wordApp);
                // Forces a collection so the released runtime-callable wrappers are finalized now,
                // not at some later point.
                GC.Collect();
            }
        }

        /// <summary>
        /// Fills every placeholder in an Open XML body. Sources, in order: the REKYCMOD_REQUESTS
        /// row, the session user, the joined master row from getMastData, and the per-request
        /// REKYCMOD_DOB, REKYCMOD_ADDRESS, REKYCMOD_EMAIL and REKYCMOD_MOBILE overrides.
        /// Placeholders without a value are replaced with an empty string or with whatever the
        /// lookup returned.
        /// </summary>
        private void replaceVariables(DocumentFormat.OpenXml.Wordprocessing.Body body)
        {
            #region "Other Variables"
            // Loads this request's REKYCMOD_REQUESTS row. The code reads Rows[0] without a count
            // check, so a row for requestId must already exist.
            garvaNor.ssDataFilter objDataFilter1 = new garvaNor.ssDataFilter();
            objDataFilter1.TableName = "REKYCMOD_REQUESTS";
            objDataFilter1.AddWhere("requestId='" + escapeSqlValue(requestId) + "'");
            garvaNor.ssDataTable objDataTable1 = objDataFilter1.getDataTable(true);

            // Location and timestamp are trimmed and written as stored. Only this Open XML
            // overload fills these three placeholders.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Latitude##", Convert.ToString(objDataTable1.Rows[0]["Latitude"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Longitude##", Convert.ToString(objDataTable1.Rows[0]["Longitude"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Timestamp##", Convert.ToString(objDataTable1.Rows[0]["Timestamp"]).Trim());
            // Name and UCC come from the logged-in session, not from the master row.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Name##", ssApp.oApp.SessionVars.UserFullName);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UCC##", ssApp.oApp.SessionVars.UserName);

            // The master row has one set of columns per client, found by session Subcd. Every
            // later dt.Rows[0] read assumes the join returned at least one row.
            DataTable dt = getMastData();
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PAN##", Convert.ToString(dt.Rows[0]["PAN_NO"]));
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##FATHERNM##", Convert.ToString(dt.Rows[0]["FATHERNM"]));
            // A DOB saved for this request wins over the master BIRTH_DATE. Both are shown as
            // dd-MM-yyyy. If neither has a value, the empty lookup result is written as-is.
            string valDOB = ssApp.oApp.SessionVars.oDbEngine.GetSingleField
                                        (ssFunctions.GetDbTableName("REKYCMOD_DOB"), "DOB", "requestId='" + escapeSqlValue(requestId) + "'");
            if (!string.IsNullOrEmpty(valDOB))
            {
                // For example, a stored "1990-03-05" becomes "05-03-1990".
                valDOB = Convert.ToDateTime(valDOB).ToString("dd-MM-yyyy");
            }
            else if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["BIRTH_DATE"])))
            {
                valDOB = Convert.ToDateTime(dt.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy");
            }
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DOB##", valDOB);

            // Only the exact, case-sensitive value "DigiLocker" puts Digilocker in the ticked
            // slot. Any other value, including empty, ticks Online KYC.
            string fetchDataFrom = Convert.ToString(objDataTable1.Rows[0]["fetchDataFrom"]).Trim();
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

            string valGEN = Convert.ToString(dt.Rows[0]["GENDER"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GENDER##", valGEN);
            // The client's gender label goes into ##Gen1## (the ticked slot) and the other labels
            // into ##Gen2## and ##Gen3##. For example, "f" gives F-Female, M-Male, T-Transgender.
            // Any code other than F, T or M gives O-Other first, followed by M-Male and F-Female.
            if (valGEN.Trim().ToLower() == "F".ToLower())
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen1##", "F-Female");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen2##", "M-Male");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen3##", "T-Transgender");
            }
            else if (valGEN.Trim().ToLower() == "T".ToLower())
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen1##", "T-Transgender");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen2##", "M-Male");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen3##", "F-Female");
            }
            else if (valGEN.Trim().ToLower() == "M".ToLower())
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen1##", "M-Male");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen2##", "F-Female");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen3##", "T-Transgender");
            }
            else
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen1##", "O-Other");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen2##", "M-Male");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen3##", "F-Female");
            }

            // Trimmed address columns for this request. The database name is concatenated in, but
            // requestId is passed as a parameter.
            string strCADD = @"SELECT 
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
            // The adapter uses the application's shared open connection. Fill opens and closes it
            // only if it is not already open.
            SqlDataAdapter cadd = new SqlDataAdapter(strCADD, ssConnApp.oApp.oDbEngine.oConnection);
            cadd.SelectCommand.Parameters.AddWithValue("@requestId", requestId ?? string.Empty);
            DataTable dtCADD = new DataTable();
            cadd.Fill(dtCADD);
            // When the request has an address row, both address blocks come from it: the plain
            // columns fill the Corr placeholders and the COR_* columns fill the Per placeholders.
            if (dtCADD.Rows.Count > 0)
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd1##", Convert.ToString(dtCADD.Rows[0]["ADD1"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd2##", Convert.ToString(dtCADD.Rows[0]["ADD2"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd3##", Convert.ToString(dtCADD.Rows[0]["ADD3"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCity##", Convert.ToString(dtCADD.Rows[0]["CITY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrPincode##", Convert.ToString(dtCADD.Rows[0]["PIN"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrState##", Convert.ToString(dtCADD.Rows[0]["STATE"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCountry##", Convert.ToString(dtCADD.Rows[0]["COUNTRY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd1##", Convert.ToString(dtCADD.Rows[0]["COR_ADD1"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd2##", Convert.ToString(dtCADD.Rows[0]["COR_ADD2"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd3##", Convert.ToString(dtCADD.Rows[0]["COR_ADD3"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCity##", Convert.ToString(dtCADD.Rows[0]["COR_CITY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerPincode##", Convert.ToString(dtCADD.Rows[0]["COR_PIN"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerState##", Convert.ToString(dtCADD.Rows[0]["COR_STATE"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCountry##", Convert.ToString(dtCADD.Rows[0]["COR_COUNTRY"]));
            }
            else
            {
                // With no request address, the Corr block takes the master office address
                // (ADD1…COUNTRY) and the Per block takes the RES_* fields, ResStatecd and
                // Res_Count.
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd1##", Convert.ToString(dt.Rows[0]["ADD1"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd2##", Convert.ToString(dt.Rows[0]["ADD2"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd3##", Convert.ToString(dt.Rows[0]["ADD3"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCity##", Convert.ToString(dt.Rows[0]["CITY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrPincode##", Convert.ToString(dt.Rows[0]["PIN"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrState##", Convert.ToString(dt.Rows[0]["STATE"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCountry##", Convert.ToString(dt.Rows[0]["COUNTRY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd1##", Convert.ToString(dt.Rows[0]["RES_ADD1"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd2##", Convert.ToString(dt.Rows[0]["RES_ADD2"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd3##", Convert.ToString(dt.Rows[0]["RES_ADD3"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCity##", Convert.ToString(dt.Rows[0]["RES_CITY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerPincode##", Convert.ToString(dt.Rows[0]["RES_PIN"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerState##", Convert.ToString(dt.Rows[0]["ResStatecd"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCountry##", Convert.ToString(dt.Rows[0]["Res_Count"]));
            }

            // The full UID is written to ##UID##, and ##Adhr## gets only its last four characters.
            string UID = Convert.ToString(dt.Rows[0]["UID"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##UID##", UID);
            // For example, "123456789012" gives "9012". A value of four characters or fewer,
            // including empty, is used whole, so Substring never gets a negative start.
            string Adhr = UID.Length <= 4 ? UID : UID.Substring(UID.Length - 4);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Adhr##", Adhr);

            // A new email saved for this request takes precedence; with none, the master MAILMAST
            // email is used.
            string email = ssApp.oApp.SessionVars.oDbEngine.GetSingleField
                                        (ssFunctions.GetDbTableName("REKYCMOD_EMAIL"), "newEmail", "requestId='" + escapeSqlValue(requestId) + "'");
            if (string.IsNullOrEmpty(email))
                email = Convert.ToString(dt.Rows[0]["email"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Email##", email);

            // Same rule as email: a new mobile for the request, otherwise MAILMAST mobileno.
            string mobile = ssApp.oApp.SessionVars.oDbEngine.GetSingleField
                                        (ssFunctions.GetDbTableName("REKYCMOD_MOBILE"), "newMobile", "requestId='" + escapeSqlValue(requestId) + "'");
            if (string.IsNullOrEmpty(mobile))
                mobile = Convert.ToString(dt.Rows[0]["mobileno"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Mobile##", mobile);

            // The form date is the database server's date, not the web server's, in dd-MM-yyyy.
            string Dt = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd-MM-yyyy");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Date##", Dt);
            // The place is the master office CITY, whatever address block was filled above.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Place##", Convert.ToString(dt.Rows[0]["CITY"]));

            // "01" puts Married in the ticked slot. "02" or empty puts Single first. Any other
            // code shows Other, with Single as the second option.
            string valMaritalStatus = Convert.ToString(dt.Rows[0]["MaritalStatus"]).Trim();
            if (valMaritalStatus == "01")
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Married");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Single");
            }
            else if (valMaritalStatus == "02" || string.IsNullOrEmpty(valMaritalStatus))
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Single");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Married");
            }
            else
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Other");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Single");
            }
            #endregion
        }

        /// <summary>
        /// Word-automation twin of the Open XML overload: each placeholder is passed with its value
        /// to the template's "replaceText" macro. This overload does not set ##Latitude##,
        /// ##Longitude## or ##Timestamp##.
        /// </summary>
        private void replaceVariables(Microsoft.Office.Interop.Word.Application wordApp)
        {
            #region "Other Variables"
            // Run calls a macro by name with the given arguments. Each call is a separate
            // cross-process COM call into the running Word instance.
            wordApp.Run("replaceText", "##Name##", ssApp.oApp.SessionVars.UserFullName);
            wordApp.Run("replaceText", "##UCC##", ssApp.oApp.SessionVars.UserName);
            DataTable dt = getMastData();

            wordApp.Run("replaceText", "##PAN##", Convert.ToString(dt.Rows[0]["PAN_NO"]));
            wordApp.Run("replaceText", "##FATHERNM##", Convert.ToString(dt.Rows[0]["FATHERNM"]));
            string valDOB = ssApp.oApp.SessionVars.oDbEngine.GetSingleField
                                        (ssFunctions.GetDbTableName("REKYCMOD_DOB"), "DOB", "requestId='" + escapeSqlValue(requestId) + "'");
            if (!string.IsNullOrEmpty(valDOB))
            {
                valDOB = Convert.ToDateTime(valDOB).ToString("dd-MM-yyyy");
            }
            else if (!string.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["BIRTH_DATE"])))
            {
                valDOB = Convert.ToDateTime(dt.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy");
            }
            wordApp.Run("replaceText", "##DOB##", valDOB);

            // This overload reads fetchDataFrom with a single-field lookup instead of loading the
            // whole request row. The case-sensitive "DigiLocker" rule is the same.
            string fetchDataFrom = ssApp.oApp.SessionVars.oDbEngine.GetSingleField
                                    (ssFunctions.GetDbTableName("REKYCMOD_REQUESTS"), "fetchDataFrom", "requestId='" + escapeSqlValue(requestId) + "'").Trim();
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

            string valGEN = Convert.ToString(dt.Rows[0]["GENDER"]);
            wordApp.Run("replaceText", "##GENDER##", valGEN);
            if (valGEN.Trim().ToLower() == "F".ToLower())
            {
                wordApp.Run("replaceText", "##Gen1##", "F-Female");
                wordApp.Run("replaceText", "##Gen2##", "M-Male");
                wordApp.Run("replaceText", "##Gen3##", "T-Transgender");
            }
            else if (valGEN.Trim().ToLower() == "T".ToLower())
            {
                wordApp.Run("replaceText", "##Gen1##", "T-Transgender");
                wordApp.Run("replaceText", "##Gen2##", "M-Male");
                wordApp.Run("replaceText", "##Gen3##", "F-Female");
            }
            else if (valGEN.Trim().ToLower() == "M".ToLower())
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

            string strCADD =  @"SELECT 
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
            SqlDataAdapter cadd = new SqlDataAdapter(strCADD, ssConnApp.oApp.oDbEngine.oConnection);
            cadd.SelectCommand.Parameters.AddWithValue("@requestId", requestId ?? string.Empty);
            DataTable dtCADD = new DataTable();
            cadd.Fill(dtCADD);
            // Same choice as the Open XML overload: request address if a row exists, else master
            // office and RES_* fields.
            if (dtCADD.Rows.Count > 0)
            {
                wordApp.Run("replaceText", "##CorrAdd1##", Convert.ToString(dtCADD.Rows[0]["ADD1"]));
                wordApp.Run("replaceText", "##CorrAdd2##", Convert.ToString(dtCADD.Rows[0]["ADD2"]));
                wordApp.Run("replaceText", "##CorrAdd3##", Convert.ToString(dtCADD.Rows[0]["ADD3"]));
                wordApp.Run("replaceText", "##CorrCity##", Convert.ToString(dtCADD.Rows[0]["CITY"]));
                wordApp.Run("replaceText", "##CorrPincode##", Convert.ToString(dtCADD.Rows[0]["PIN"]));
                wordApp.Run("replaceText", "##CorrState##", Convert.ToString(dtCADD.Rows[0]["STATE"]));
                wordApp.Run("replaceText", "##CorrCountry##", Convert.ToString(dtCADD.Rows[0]["COUNTRY"]));
                wordApp.Run("replaceText", "##PerAdd1##", Convert.ToString(dtCADD.Rows[0]["COR_ADD1"]));
                wordApp.Run("replaceText", "##PerAdd2##", Convert.ToString(dtCADD.Rows[0]["COR_ADD2"]));
                wordApp.Run("replaceText", "##PerAdd3##", Convert.ToString(dtCADD.Rows[0]["COR_ADD3"]));
                wordApp.Run("replaceText", "##PerCity##", Convert.ToString(dtCADD.Rows[0]["COR_CITY"]));
                wordApp.Run("replaceText", "##PerPincode##", Convert.ToString(dtCADD.Rows[0]["COR_PIN"]));
                wordApp.Run("replaceText", "##PerState##", Convert.ToString(dtCADD.Rows[0]["COR_STATE"]));
                wordApp.Run("replaceText", "##PerCountry##", Convert.ToString(dtCADD.Rows[0]["COR_COUNTRY"]));
            }
            else
            {
                wordApp.Run("replaceText", "##CorrAdd1##", Convert.ToString(dt.Rows[0]["ADD1"]));
                wordApp.Run("replaceText", "##CorrAdd2##", Convert.ToString(dt.Rows[0]["ADD2"]));
                wordApp.Run("replaceText", "##CorrAdd3##", Convert.ToString(dt.Rows[0]["ADD3"]));
                wordApp.Run("replaceText", "##CorrCity##", Convert.ToString(dt.Rows[0]["CITY"]));
                wordApp.Run("replaceText", "##CorrPincode##", Convert.ToString(dt.Rows[0]["PIN"]));
                wordApp.Run("replaceText", "##CorrState##", Convert.ToString(dt.Rows[0]["STATE"]));
                wordApp.Run("replaceText", "##CorrCountry##", Convert.ToString(dt.Rows[0]["COUNTRY"]));
                wordApp.Run("replaceText", "##PerAdd1##", Convert.ToString(dt.Rows[0]["RES_ADD1"]));
                wordApp.Run("replaceText", "##PerAdd2##", Convert.ToString(dt.Rows[0]["RES_ADD2"]));
                wordApp.Run("replaceText", "##PerAdd3##", Convert.ToString(dt.Rows[0]["RES_ADD3"]));
                wordApp.Run("replaceText", "##PerCity##", Convert.ToString(dt.Rows[0]["RES_CITY"]));
                wordApp.Run("replaceText", "##PerPincode##", Convert.ToString(dt.Rows[0]["RES_PIN"]));
                wordApp.Run("replaceText", "##PerState##", Convert.ToString(dt.Rows[0]["ResStatecd"]));
                wordApp.Run("replaceText", "##PerCountry##", Convert.ToString(dt.Rows[0]["Res_Count"]));
            }

            string UID = Convert.ToString(dt.Rows[0]["UID"]);
            wordApp.Run("replaceText", "##UID##", UID);
            // Last four characters of UID, or the whole value when it is four characters or fewer.
            string Adhr = UID.Length <= 4 ? UID : UID.Substring(UID.Length - 4);
            wordApp.Run("replaceText", "##Adhr##", Adhr);

            string email = ssApp.oApp.SessionVars.oDbEngine.GetSingleField
                                        (ssFunctions.GetDbTableName("REKYCMOD_EMAIL"), "newEmail", "requestId='" + escapeSqlValue(requestId) + "'");
            if (string.IsNullOrEmpty(email))
                email = Convert.ToString(dt.Rows[0]["email"]);
            wordApp.Run("replaceText", "##Email##", email);

            string mobile = ssApp.oApp.SessionVars.oDbEngine.GetSingleField
                                        (ssFunctions.GetDbTableName("REKYCMOD_MOBILE"), "newMobile", "requestId='" + escapeSqlValue(requestId) + "'");
            if (string.IsNullOrEmpty(mobile))
                mobile = Convert.ToString(dt.Rows[0]["mobileno"]);
            wordApp.Run("replaceText", "##Mobile##", mobile);

            string Dt = Convert.ToDateTime(ssFunctions.GetServerDateTime(true)).ToString("dd-MM-yyyy");
            wordApp.Run("replaceText", "##Date##", Dt);
            wordApp.Run("replaceText", "##Place##", Convert.ToString(dt.Rows[0]["CITY"]));

            string valMaritalStatus = Convert.ToString(dt.Rows[0]["MaritalStatus"]).Trim();
            // The marital status mapping matches the Open XML overload exactly. Changes must be
            // made in both places to keep the two PDF routes the same.
            if (valMaritalStatus == "01")
            {
                wordApp.Run("replaceText", "##MSta1##", "Married");
                wordApp.Run("replaceText", "##MSta2##", "Single");
            }
            else if (valMaritalStatus == "02" || string.IsNullOrEmpty(valMaritalStatus))
            {
                wordApp.Run("replaceText", "##MSta1##", "Single");
                wordApp.Run("replaceText", "##MSta2##", "Married");
            }
            else
            {
                wordApp.Run("replaceText", "##MSta1##", "Other");
                wordApp.Run("replaceText", "##MSta2##", "Single");
            }
            #endregion
        }

        #region "Additional Functions"
        /// <summary>
        /// Writes the e-sign coordinates for this KRA PDF to a new temp text file and stores its
        /// path in coordinatesPath. It must run after the files are appended, because lastPageNo
        /// must be the final page count.
        /// </summary>
        private void updateCoordinatesFile(string requestId, int lastPageNo)
        {
            INIFile inifile = new INIFile("shrdbms_web.ini");
            string baseSampleFilePath = inifile.Read("KYC", "BASE_FOLDER");
            string tempFolder = CommonFunctions.getFolder(baseSampleFilePath + "\\ReKYC\\Modification\\temp");
            // The file name follows the temp-file pattern with a fixed
            // "_REKYCMODKRA_Coordinates.txt" suffix, so each call makes a new file.
            string tempFileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_REKYCMODKRA_Coordinates.txt";
            coordinatesPath = tempFolder + "\\" + tempFileName;
            // The same REKYC_MOD_COORDINATES_KRA_SETUP JSON also holds the photo and wet-signature
            // positions used by insertFilesintoPDF.
            string coordinates = ssFunctions.GetKeyData("REKYC_MOD_COORDINATES_KRA_SETUP", "", 0).Trim();
            dynamic json_coordinates = JsonConvert.DeserializeObject(coordinates);
            string data = json_coordinates["CommonPages"];
            data += json_coordinates["ApplicantEsign"];
            // The last-page entry is built at run time. For a 7-page PDF, "7-" is put before the
            // LastPage value. It follows the CommonPages and ApplicantEsign strings, which are
            // joined with no separator added.
            data += lastPageNo.ToString() + "-" + json_coordinates["LastPage"];
            // WriteAllText creates or overwrites the file. The e-sign page gets only its path,
            // through the query data.
            System.IO.File.WriteAllText(coordinatesPath, data);
        }

        /// <summary>
        /// Collects the PAN, Aadhaar, photo and signature files, stamps and appends them into
        /// pdfPath, checks the final size, and saves everything to REKYCMOD_KRA. It returns false
        /// with a "title####message" in hdnMsgModalOpen on any validation failure. By then the PDF
        /// may already be changed, but nothing is saved to the database.
        /// </summary>
        private bool insertFilesintoPDF(string baseFolderPath, string requestId, string pdfPath)
        {
            string panFileContent = "";
            string panFileName = "";
            string aadhaarFileContent = "";
            string aadhaarFileName = "";
            string eaadhaarFileContent = "";
            string eaadhaarFileName = "";
            string eaadhaarPhotoFileContent = "";
            string eaadhaarPhotoFileName = "";
            string photoFileContent = "";
            string photoFileName = "";

            // Loads any REKYCMOD_KRA row already saved for this request. Its file contents take
            // priority over new uploads for PAN, Aadhaar and photo.
            garvaNor.ssDataFilter objDataFilter = new garvaNor.ssDataFilter();
            objDataFilter.TableName = "REKYCMOD_KRA";
            objDataFilter.AddWhere("requestId='" + escapeSqlValue(requestId) + "'");
            garvaNor.ssDataTable objDataTable = objDataFilter.getDataTable(true);

            // The e-Aadhaar fields are only read here and written back later unchanged, so saving
            // does not erase them.
            if (objDataTable.Rows.Count > 0)
            {
                aadhaarFileContent = System.Convert.ToString(objDataTable.Rows[0]["AadhaarFileContent"]);
                aadhaarFileName = System.Convert.ToString(objDataTable.Rows[0]["AadhaarFileName"]);

                eaadhaarFileContent = System.Convert.ToString(objDataTable.Rows[0]["eAadhaarFileContent"]);
                eaadhaarFileName = System.Convert.ToString(objDataTable.Rows[0]["eAadhaarFileName"]);

                eaadhaarPhotoFileContent = System.Convert.ToString(objDataTable.Rows[0]["eAadhaarPhotoFileContent"]);
                eaadhaarPhotoFileName = System.Convert.ToString(objDataTable.Rows[0]["eAadhaarPhotoFileName"]);

                panFileContent = System.Convert.ToString(objDataTable.Rows[0]["PANFileContent"]);
                panFileName = System.Convert.ToString(objDataTable.Rows[0]["PANFileName"]);

                photoFileContent = System.Convert.ToString(objDataTable.Rows[0]["LatestPhotoFileContent"]);
                photoFileName = System.Convert.ToString(objDataTable.Rows[0]["LatestPhotoFileName"]);
            }

            // Falls back to the posted filePAN upload only when no PAN content is stored. A
            // missing or empty upload leaves both values empty.
            if (string.IsNullOrEmpty(panFileContent.Trim()))
            {
                var d = getHttpPostedFileInfo("filePAN");
                panFileContent = setEmptyDefaultValue(d["fileContentEncodingDefault"], string.Empty);
                panFileName = setEmptyDefaultValue(d["fileName"], string.Empty);
            }

            if (string.IsNullOrEmpty(aadhaarFileContent.Trim()))
            {
                var d = getHttpPostedFileInfo("fileAadhaar");
                aadhaarFileContent = setEmptyDefaultValue(d["fileContentEncodingDefault"], string.Empty);
                aadhaarFileName = setEmptyDefaultValue(d["fileName"], string.Empty);
            }

            if (string.IsNullOrEmpty(photoFileContent.Trim()))
            {
                var d = getHttpPostedFileInfo("filePhoto");
                photoFileContent = setEmptyDefaultValue(d["fileContentEncodingDefault"], string.Empty);
                photoFileName = setEmptyDefaultValue(d["fileName"], string.Empty);
            }

            // The signature always comes from the current post, never from a stored row, so it
            // must be uploaded on every submit.
            var d1 = getHttpPostedFileInfo("fileSignature");
            string signatureFileContent = setEmptyDefaultValue(d1["fileContentEncodingDefault"], string.Empty);
            string signatureFileName = setEmptyDefaultValue(d1["fileName"], string.Empty);

            // All four contents must be non-empty after the stored-then-posted fallback.
            // Whitespace-only uploads were already turned into empty strings by
            // setEmptyDefaultValue.
            if (string.IsNullOrEmpty(photoFileContent) || string.IsNullOrEmpty(signatureFileContent)
                 || string.IsNullOrEmpty(panFileContent) || string.IsNullOrEmpty(aadhaarFileContent))
            {
                hdnMsgModalOpen.Value = "Error in upload file####Photo/Signature/PAN/Aadhaar files not available! Please upload.";
                return false;
            }

            // The contents travel as strings decoded with Encoding.Default (see
            // getHttpPostedFileInfo) and are turned back into bytes with the same encoding before
            // size checks and file writes.
            byte[] photoFileBytes = System.Text.Encoding.Default.GetBytes(photoFileContent);
            float photoFileSize = photoFileBytes.Length / 1024f / 1024f;
            byte[] signatureFileBytes = System.Text.Encoding.Default.GetBytes(signatureFileContent);
            // Signature size in KB is kept separately because the signature has its own KB limit;
            // dividing again gives MB for the shared limit.
            float signatureFileSize1 = signatureFileBytes.Length / 1024f;
            float signatureFileSize = signatureFileSize1 / 1024f;
            byte[] panFileBytes = System.Text.Encoding.Default.GetBytes(panFileContent);
            float panFileSize = panFileBytes.Length / 1024f / 1024f;
            byte[] aadhaarFileBytes = System.Text.Encoding.Default.GetBytes(aadhaarFileContent);
            float aadhaarFileSize = aadhaarFileBytes.Length / 1024f / 1024f;

            // For example, a 31,744-byte signature is 31 KB and is rejected; 30,720 bytes is
            // exactly 30 KB and passes.
            if (signatureFileSize1 > 30)
            {
                hdnMsgModalOpen.Value = "Error in uploading Wet Signature image####You probably tried to upload a file that is too large!"
                                        + " Please do not upload Wet Signature image file that larger than 30 KB.";
                return false;
            }
            else if (signatureFileSize > 1 || panFileSize > 1 || aadhaarFileSize > 1)
            {
                // This branch is reached when the signature, PAN or Aadhaar exceeds 1 MB
                // (1,048,576 bytes), checked after the signature's 30 KB rule.
                hdnMsgModalOpen.Value = "Error in upload file####You probably tried to upload a file that is too large!"
                                        + " Please do not upload file that larger than 500 KB.";
                return false;
            }

            // Photo and signature are written to disk because the coordinate-based insert takes a
            // file path.
            string photoFilePath = saveTempFile(baseFolderPath, requestId, pdfPath, photoFileName, photoFileBytes);
            string signatureFilePath = saveTempFile(baseFolderPath, requestId, pdfPath, signatureFileName, signatureFileBytes);

            // PDFphoto and PDFWetSignature each hold ";"-separated entries of five comma-separated
            // integers. The first is the page number and the other four are passed in order to
            // insertImageToPDF.
            string coordinates = ssFunctions.GetKeyData("REKYC_MOD_COORDINATES_KRA_SETUP", "", 0).Trim();
            dynamic json_coordinates = JsonConvert.DeserializeObject(coordinates);
            string photoFile = json_coordinates["PDFphoto"];
            string esign = json_coordinates["PDFWetSignature"];
            // One stamp per entry. For example, "1,40,600,90,110;3,40,600,90,110" puts the photo
            // on pages 1 and 3. A malformed entry makes Convert.ToInt32 or the index access throw.
            foreach (string p1 in photoFile.Split(';'))
            {
                string[] c1 = p1.Split(',');
                pdfModification.insertImageToPDF(pdfPath, Convert.ToInt32(c1[0])
                                                    , photoFilePath
                                                    , Convert.ToInt32(c1[1])
                                                    , Convert.ToInt32(c1[2])
                                                    , Convert.ToInt32(c1[3])
                                                    , Convert.ToInt32(c1[4])
                                                    , ""
                                                    );
            }//Insert Photo file in PDF

            // Same entry format as the photo, each stamping the wet signature image.
            foreach (string p1 in esign.Split(';'))
            {
                string[] c1 = p1.Split(',');
                pdfModification.insertImageToPDF(pdfPath, Convert.ToInt32(c1[0])
                                                    , signatureFilePath
                                                    , Convert.ToInt32(c1[1])
                                                    , Convert.ToInt32(c1[2])
                                                    , Convert.ToInt32(c1[3])
                                                    , Convert.ToInt32(c1[4])
                                                    , ""
                                                    );
            }//Insert Signature file in PDF

            // The stamped temp images are no longer needed. The appended pages below write their
            // own temp copies through insertFileintoPDF.
            CommonFunctions.deleteFile(photoFilePath);
            CommonFunctions.deleteFile(signatureFilePath);
            // Appended in this order, each labelled "PAN card: name", "Aadhaar: name" and
            // "Signature: name". The signature therefore shows up both stamped and as a page of
            // its own.
            insertFileintoPDF(baseFolderPath, requestId, pdfPath, panFileName, panFileBytes, "PAN card");
            insertFileintoPDF(baseFolderPath, requestId, pdfPath, aadhaarFileName, aadhaarFileBytes, "Aadhaar");
            insertFileintoPDF(baseFolderPath, requestId, pdfPath, signatureFileName, signatureFileBytes, "Signature");

            // The size is measured on the finished PDF on disk, after stamping and appending.
            Byte[] bytesPDF = File.ReadAllBytes(pdfPath);
            float pdfSize = bytesPDF.Length / 1024f / 1024f;
            // 9.99 MB is 10,475,274 bytes. Anything larger is rejected, so the PDF stays under 10
            // MB.
            if (pdfSize > 9.99) //pdf file shoud not more than 10 MB 
            {
                hdnMsgModalOpen.Value = "Error in upload files####KRA PDF cannot be sent as file size is more than 10 MB."
                                        + " You probably tried to upload files are too large! Please try to upload file within 500 KB.";
                return false;
            }

            #region "Data table update"
            // With no saved row, a blank one is appended so the same ssReplace and ssUpdate calls
            // insert instead of update.
            if (objDataTable.Rows.Count < 1)
                objDataTable.ssAppendBlank();

            // The request, client code and UCC are written on every save, together with the file
            // content and name pairs in their Encoding.Default string form.
            objDataTable.ssReplace("requestId", requestId);
            objDataTable.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
            objDataTable.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
            objDataTable.ssReplace("LatestPhotoFileContent", photoFileContent);
            objDataTable.ssReplace("LatestPhotoFileName", photoFileName);
            objDataTable.ssReplace("SignatureFileContent", signatureFileContent);
            objDataTable.ssReplace("SignatureFileName", signatureFileName);

            objDataTable.ssReplace("PANFileContent", panFileContent);
            objDataTable.ssReplace("PANFileName", panFileName);
            objDataTable.ssReplace("AadhaarFileContent", aadhaarFileContent);
            objDataTable.ssReplace("AadhaarFileName", aadhaarFileName);

            objDataTable.ssReplace("eAadhaarFileContent", eaadhaarFileContent);
            objDataTable.ssReplace("eAadhaarFileName", eaadhaarFileName);
            objDataTable.ssReplace("eAadhaarPhotoFileContent", eaadhaarPhotoFileContent);
            objDataTable.ssReplace("eAadhaarPhotoFileName", eaadhaarPhotoFileName);

            // Writes the row back. This is the only place this page saves the uploaded files.
            objDataTable.ssUpdate();

            // Clears file paths and e-Aadhaar data kept in session by other steps, so a later
            // request does not reuse them.
            Session["eAadhaarFileName"] = null;
            Session["eAadhaarXML"] = null;
            Session["eAadhaarFilePath"] = null;
            Session["ePanFilePath"] = null;
            Session["aadhaarFilePath"] = null;
            Session["photoFilePath"] = null;
            Session["panFilePath"] = null;
            #endregion

            // True tells the caller that the PDF is complete and saved, and that the coordinates
            // and redirect steps may go ahead.
            return true;
        }

        /// <summary>
        /// Writes bytes to the shared temp folder under "temp_{requestId}_{timestamp}_{file name}"
        /// and returns the full path. The caller owns the file and deletes it.
        /// </summary>
        private string saveTempFile(string baseFolderPath, string requestId, string pdfPath, string fileName, byte[] fileBytes)
        {
            string tempFolder = CommonFunctions.getFolder(baseFolderPath + "\\ReKYC\\Modification\\temp");
            // Path.GetFileName keeps only the last path segment of the file name, so a name sent
            // with folder parts still lands in the temp folder.
            string tempFileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(fileName);
            string tempFilePath = tempFolder + "\\" + tempFileName;
            // WriteAllBytes creates the file or overwrites an existing one with the same name.
            System.IO.File.WriteAllBytes(tempFilePath, fileBytes);
            return tempFilePath;
        }

        /// <summary>
        /// Appends one file to the PDF: a PDF file is merged in, and anything else is placed as an
        /// image. fileFor is added as a label in front of the name.
        /// </summary>
        private void insertFileintoPDF(string baseFolderPath, string requestId, string pdfPath, string fileName, byte[] fileBytes, string fileFor = "")
        {
            string tempFilePath = saveTempFile(baseFolderPath, requestId, pdfPath, fileName, fileBytes);
            // For example, fileFor "Aadhaar" and fileName "adh.pdf" give "Aadhaar: adh.pdf". An
            // empty fileFor uses just the name.
            string fileShowName = string.IsNullOrEmpty(fileFor) ? fileName : (fileFor + ": " + fileName);
            // The extension check ignores case: "scan.PDF" and "scan.pdf" are both merged as PDFs.
            // A name with no extension is treated as an image.
            if (System.IO.Path.GetExtension(fileName).Replace(".", "").ToUpper() == "PDF".ToUpper())
            {
                pdfModification.insertPDFintoPDF(pdfPath, tempFilePath, pdfPath, fileShowName);
            }
            else //image file
            {
                // Unlike the page-numbered stamping calls, this overload takes no page argument
                // and uses fixed values 480, 320, 50, 50 for every image file.
                pdfModification.insertImageToPDF(pdfPath, tempFilePath, 480, 320, 50, 50, fileShowName);
            }

            // The temp copy is removed once its content is in the PDF, whether it was a PDF or an
            // image.
            CommonFunctions.deleteFile(tempFilePath);
        }

        /// <summary>
        /// Reads one posted file by form field name into a NameValueCollection with fileName,
        /// fileExtension, fileContentBase64 and fileContentEncodingDefault. A missing or empty
        /// file, or any read error, returns an empty collection, whose indexer then gives null for
        /// each key.
        /// </summary>
        private NameValueCollection getHttpPostedFileInfo(string fileIdName)
        {
            NameValueCollection returnValue = new NameValueCollection();
            // Request.Files returns null for a field that was not posted, so a missing control is
            // not treated as an error.
            if (Request.Files[fileIdName] != null)
            {
                HttpPostedFile file = Request.Files[fileIdName];
                try
                {
                    // A zero-length upload, such as a file input left empty, adds nothing to the
                    // collection.
                    if (file.ContentLength > 0)
                    {
                        string fileName = file.FileName;
                        byte[] fileContentbyte = null;
                        // Reads exactly ContentLength bytes from the upload stream; the using
                        // block disposes the reader and the stream.
                        using (var binaryReader = new BinaryReader(file.InputStream))
                        {
                            fileContentbyte = binaryReader.ReadBytes(file.ContentLength);
                        }


                        // The extension is stored without its dot; for example, "pan.JPG" gives
                        // "JPG".
                        string fileExtension = Path.GetExtension(fileName).Replace(".", "");
                        if (fileContentbyte != null)
                        {
                            returnValue.Add("fileName", fileName);
                            returnValue.Add("fileExtension", fileExtension);
                            // Base64 holds the exact bytes and is returned alongside the other
                            // forms, though insertFilesintoPDF reads only the Encoding.Default
                            // form.
                            returnValue.Add("fileContentBase64", Convert.ToBase64String(fileContentbyte));
                            // Encoding.Default decodes with the system's default code page. The
                            // same encoding is used to turn the string back into bytes before
                            // saving or inserting.
                            returnValue.Add("fileContentEncodingDefault", Encoding.Default.GetString(fileContentbyte));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // Callers read keys from this collection even when it is empty and depend on
            // setEmptyDefaultValue to turn the nulls into empty strings.
            return returnValue;
        }

        /// <summary>
        /// Returns cValue untrimmed when it has any non-whitespace character, otherwise
        /// defaultValue. For example, " a " comes back as " a ", while null, "" and "   " all give
        /// defaultValue.
        /// </summary>
        private string setEmptyDefaultValue(string cValue, string defaultValue = "")
        {
            if (!string.IsNullOrEmpty(cValue))
            {
                if (!string.IsNullOrEmpty(cValue.Trim()))
                    return cValue;
                else
                    return defaultValue;
            }
            else
                return defaultValue;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
        /// "R'1" becomes "R''1"; null comes back as null.
        /// </summary>
        private static string escapeSqlValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the client's joined master record: DLMAST, DLAGREE and MAILMAST for the session
        /// Subcd. Both replaceVariables overloads take their master fields from Rows[0].
        /// </summary>
        private DataTable getMastData()
        {
            // MAILMAST is matched on "C" plus the client code; for example, SUBCD "A100" joins
            // MAILMAST id "CA100". Inner joins mean a client missing from DLAGREE or MAILMAST
            // returns no row at all.
            string strDLMast = @"SELECT 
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

            // Runs on the application's shared connection, the same one used for the address
            // query.
            SqlDataAdapter da1 = new SqlDataAdapter(strDLMast, ssConnApp.oApp.oDbEngine.oConnection);
            // A null Subcd is sent as an empty string, which matches no client and gives an empty
            // table.
            da1.SelectCommand.Parameters.AddWithValue("@subcd", (object)ssApp.oApp.SessionVars.Subcd ?? string.Empty);
            DataTable dt1 = new DataTable();
            da1.Fill(dt1);
            // The table is returned without checking its row count; callers index Rows[0]
            // directly.
            return dt1;
        }
        #endregion
    }
}
