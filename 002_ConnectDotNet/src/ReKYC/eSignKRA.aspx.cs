/*
 * Builds a member's re-KYC KRA form as a PDF and sends the member on to e-signing. The button
 * handler decodes the query data into a request id and a signed-PDF path, then checks that the
 * request row exists and is not already in a success status. It fills a temporary copy of a Word
 * template from the company, member-master and request tables and converts it to PDF. It stamps
 * the captured photo and signature at configured coordinates and appends the PAN, Aadhaar and
 * signature files. It then checks the size and writes a coordinates file for the signer. The
 * handler sets the fields requestId, mainPdfFilePath and coordinatesPath, and every helper reads
 * them, so the helpers only give correct results when called from the handler in its order.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Text.RegularExpressions;
using Connect_DotNet.eKYC;
using Newtonsoft.Json;
using System.Threading;

namespace Connect_DotNet.ReKYC
{
    public partial class eSignKRA : System.Web.UI.Page
    {
        /// <summary>
        /// Set from the first "####" segment of the decoded query data in btnContinueClick_Click.
        /// Every helper that queries REKYC tables or names a temp file reads it, so it stays empty
        /// for any call made before the handler fills it.
        /// </summary>
        private string requestId = "";
        /// <summary>
        /// Second "####" segment of the decoded query data. Its only use is to derive the KRA PDF
        /// path by replacing its "_signedFinal.pdf" ending.
        /// </summary>
        private string mainPdfFilePath = "";
        /// <summary>
        /// Written by updateCoordinatesFile and read right after it when the handler builds the
        /// redirect URL. That call must therefore come first, or an empty path is passed to the
        /// e-sign page.
        /// </summary>
        private string coordinatesPath = "";
        /// <summary>
        /// Does nothing; every step of the page runs in btnContinueClick_Click after the button
        /// posts back.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        
        /// <summary>
        /// Builds the e-sign coordinates text from the JSON stored under config key
        /// COORDINATES_REACT_KRA. It joins the CommonPages and ApplicantEsign values, then the last
        /// page number, a dash and the LastPage value. No separators are added between the pieces,
        /// so the configured values must carry their own delimiters. For example, lastPageNo 7 and
        /// a LastPage value "x" end the text with "7-x". The result is written to a new temp file
        /// whose path is kept in coordinatesPath.
        /// </summary>
        private void updateCoordinatesFile(int lastPageNo, string baseFolderPath)
        {
            // getFolder is given the same ReActivation\temp path used by the other methods, so all
            // temporary files for this flow share one folder.
            string baseReactivationTempFolderPath = CommonFunctions.getFolder(baseFolderPath + "\\ReActivation" + "\\temp");
            // The name joins the request id with a timestamp down to ten-thousandths of a second.
            // Repeated runs for the same request therefore write separate files rather than
            // reusing one.
            string fileName = "temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + "EKYCKRA" + "_Coordinates.txt";
            coordinatesPath = baseReactivationTempFolderPath + "\\" + fileName;


            // ......Create the coordinates file
            string strPathCoordinates = garvaNor.ssFunctions.GetKeyData("COORDINATES_REACT_KRA", "", 0).Trim();
            // The same config key is also read by insertFilesintoPDF for its PDFphoto and
            // PDFWetSignature entries, so one JSON object holds both the stamping and the e-sign
            // coordinates.
            dynamic myCoordinatesJsondata = JsonConvert.DeserializeObject(strPathCoordinates);


            string strCoordinates = myCoordinatesJsondata["CommonPages"];
            strCoordinates += myCoordinatesJsondata["ApplicantEsign"];
            // The last page number is computed by the caller after all documents are appended.
            // This way the LastPage entry points at the real final page, whatever its count.
            strCoordinates += lastPageNo.ToString() + "-" + myCoordinatesJsondata["LastPage"];

            // WriteAllText creates or overwrites the file. Its path is later passed to
            // pdfEsign.aspx inside the encoded query data.
            File.WriteAllText(coordinatesPath, strCoordinates);
        }

        /// <summary>
        /// Loads the stored photo, signature, PAN and Aadhaar contents for the request from
        /// REKYC_documents. It writes the photo and signature to temp files and stamps each at
        /// every coordinate set in the config JSON. It then deletes those temp images and appends
        /// the PAN, Aadhaar and signature files to the KRA PDF at pdfPath, changing that file in
        /// place.
        /// </summary>
        private void insertFilesintoPDF(string baseFolderPath, string pdfPath)
        {
            // The request id has each single quote doubled so it stays inside the quoted literal
            // of the filter string. Only the first returned row is read below.
            garvaNor.ssDataTable dtREKYC_documents = garvaNor.ssFunctions.getDataTable("REKYC_documents", "requestId='" + requestId.Replace("'", "''") + "'", "");
            // Convert.ToString turns a database null into an empty string, so a missing column
            // value reaches the check below as empty rather than null.
            string base64photo = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["capturePhotoFileContent"]), string.Empty);
            string photoFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["capturePhotoFileName"]), string.Empty);
            string base64Signature = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["signatureFileContent"]), string.Empty);
            string signatureFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["signatureFileName"]), string.Empty).Trim();

            string base64PANPhoto = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["panFileContent"]), string.Empty);
            string panFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["panFileName"]), string.Empty).Trim();
            string base64AadhaarPhoto = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["AadhaarFileContent"]), string.Empty);
            string aadhaarFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtREKYC_documents.Rows[0]["AadhaarFileName"]), string.Empty).Trim();

            // All four contents are required. If any one is empty, the method returns without
            // stamping or appending anything, and the caller carries on with the unchanged PDF
            // through the size check and the e-sign redirect.
            if (string.IsNullOrEmpty(base64photo) || string.IsNullOrEmpty(base64Signature) || string.IsNullOrEmpty(base64PANPhoto) || string.IsNullOrEmpty(base64AadhaarPhoto))
            {
                return;
            }

            // These bytes are the ones written to the temp files below. The size value is the byte
            // count in megabytes: 524288 bytes gives 524288 / 1024 / 1024 = 0.5.
            var bytesPhoto = System.Text.Encoding.Default.GetBytes(base64photo);
            var fileSizePhoto = (bytesPhoto.Length / 1024f) / 1024f;

            var bytesSign = System.Text.Encoding.Default.GetBytes(base64Signature);
            var fileSizeSign = (bytesSign.Length / 1024f) / 1024f;

            var bytesPanImage = System.Text.Encoding.Default.GetBytes(base64PANPhoto);
            var fileSizePanImage = (bytesPanImage.Length / 1024f) / 1024f;

            var bytesAadhaarImage = System.Text.Encoding.Default.GetBytes(base64AadhaarPhoto);
            var fileSizeAadhaarImage = (bytesAadhaarImage.Length / 1024f) / 1024f;


            string baseReactivationFolderPath = baseFolderPath + "\\ReActivation";
            string baseReactivationTemplatesFolderPath = CommonFunctions.getFolder(baseReactivationFolderPath + "\\Templates");
            string baseReactivationTempFolderPath = CommonFunctions.getFolder(baseReactivationFolderPath + "\\temp");

            // saveTempFile returns the path it wrote, named with the request id and the stored
            // file name. The stamping loops read this path, and it is deleted only after both
            // loops finish.
            string pathImg = CommonFunctions.saveTempFile(baseReactivationTempFolderPath, requestId, photoFileName, bytesPhoto);
            string pathSign = CommonFunctions.saveTempFile(baseReactivationTempFolderPath, requestId, signatureFileName, bytesSign);

            // ...........Enter customer photo
            string strCoordinatesPhoto = garvaNor.ssFunctions.GetKeyData("COORDINATES_REACT_KRA", "", 0).Trim();
            dynamic myCustomerPhotoJsondata = JsonConvert.DeserializeObject(strCoordinatesPhoto);
            string strCustomerPhotoCoordinates = myCustomerPhotoJsondata["PDFphoto"];
            // PDFphoto holds entries separated by ';', each with five comma-separated integers:
            // page, Y, X, height, width. For example "1,100,200,50,40;3,90,210,50,40" stamps the
            // photo on pages 1 and 3. An entry with fewer than five fields, or a trailing ';' that
            // leaves an empty entry, makes the parsing below throw.
            string[] arrCustomerPhotoCoordinates = strCustomerPhotoCoordinates.Split(';');
            foreach (string strCustomerPhotoCoordinate in arrCustomerPhotoCoordinates)
            {
                string[] prms2 = strCustomerPhotoCoordinate.Split(',');
                // Convert.ToInt32 throws on non-numeric text, so the whole method fails if any
                // configured entry is malformed. Pages stamped before that point keep their
                // changes.
                int photoPageNo = Convert.ToInt32(prms2[0]);
                int photoLocationY = Convert.ToInt32(prms2[1]);
                int photoLocationX = Convert.ToInt32(prms2[2]);
                // Height and width are parsed as integers and only then widened to double, so
                // decimal values in the config cannot be used here.
                double photoHeight = Convert.ToInt32(prms2[3]);
                double photoWidht = Convert.ToInt32(prms2[4]);
                // This overload takes an explicit page number. The appended files below use an
                // overload without one.
                pdfModification.insertImageToPDF(pdfPath, photoPageNo, pathImg, photoLocationY, photoLocationX, photoHeight, photoWidht, "");
            }

            // ...........Enter customer signature
            string strCoordinatesSignature = garvaNor.ssFunctions.GetKeyData("COORDINATES_REACT_KRA", "", 0).Trim();
            dynamic myCustomerSignatureJsondata = JsonConvert.DeserializeObject(strCoordinatesSignature);
            // Uses the same five-field, ';'-separated format as PDFphoto. The signature is stamped
            // once per entry, so the config sets how many pages carry it.
            string strCustomerSignatureCoordinates = myCustomerSignatureJsondata["PDFWetSignature"];
            string[] arrCustomerSignatureCoordinates = strCustomerSignatureCoordinates.Split(';');
            foreach (string strCustomerSignatureCoordinate in arrCustomerSignatureCoordinates)
            {
                string[] prms2 = strCustomerSignatureCoordinate.Split(',');
                int signaturePageNo = Convert.ToInt32(prms2[0]);
                int signatureLocationY = Convert.ToInt32(prms2[1]);
                int signatureLocationX = Convert.ToInt32(prms2[2]);
                double signatureHeight = Convert.ToInt32(prms2[3]);
                double signatureWidht = Convert.ToInt32(prms2[4]);
                pdfModification.insertImageToPDF(pdfPath, signaturePageNo, pathSign, signatureLocationY, signatureLocationX, signatureHeight, signatureWidht, "");
            }

            // Both temp images are removed only after every stamp is placed, because each insert
            // call reads the file from disk.
            CommonFunctions.deleteFile(pathImg);
            CommonFunctions.deleteFile(pathSign);

            // ........Append PDF in a single PDF
            insertFileintoPDF(baseFolderPath, pdfPath, panFileName, bytesPanImage, "PAN card");
            insertFileintoPDF(baseFolderPath, pdfPath, aadhaarFileName, bytesAadhaarImage, "Aadhaar");
            insertFileintoPDF(baseFolderPath, pdfPath, signatureFileName, bytesSign, "Signature");
        }

        /// <summary>
        /// Writes one stored document to a temp file and adds it to the KRA PDF. A file whose
        /// extension is PDF is merged in as pages. Any other file is inserted as an image using
        /// fixed position and size literals. The temp file is deleted afterwards in both cases.
        /// </summary>
        private void insertFileintoPDF(string baseFolderPath, string pdfPath, string fileName, byte[] fileBytes, string fileFor = "")
        {
            // Trimming first means trailing spaces cannot change the extension check or the temp
            // file name.
            fileName = fileName.Trim();

            string baseReactivationFolderPath = baseFolderPath + "\\ReActivation";
            string baseReactivationTempFolderPath = CommonFunctions.getFolder(baseReactivationFolderPath + "\\temp");
            string filePath = CommonFunctions.saveTempFile(baseReactivationTempFolderPath, requestId, fileName, fileBytes);
            string strAdditionalData = "";
            // The label is "fileFor: fileName" when a purpose is given, for example "PAN card:
            // pan.jpg", and just the file name otherwise.
            strAdditionalData += string.IsNullOrEmpty(fileFor) ? fileName : fileFor + ": " + fileName;
            // Both sides are upper-cased, so ".pdf", ".Pdf" and ".PDF" all match. A name with no
            // extension gives an empty string and takes the image branch.
            if (Path.GetExtension(fileName).Replace(".", "").ToUpper() == "PDF".ToUpper())
            {
                string pdfSource2 = filePath;
                string pdfArrPath2 = pdfPath;
                // The same KRA PDF path is passed as both the first and the third argument. The
                // two locals only rename the inserted file path and the target path.
                pdfModification.insertPDFintoPDF(pdfPath, pdfSource2, pdfArrPath2, strAdditionalData);
            }
            else
            {
                // .....Coordinates will change of each file (as aspect ratio of each file is different)
                if (fileName.Contains("in.gov.uidai-ADHAR"))
                    pdfModification.insertImageToPDF(pdfPath, filePath, 320, 380, 50, 50, strAdditionalData);
                else
                    pdfModification.insertImageToPDF(pdfPath, filePath, 480, 320, 50, 50, strAdditionalData);
            }
            // Removed after either branch, so each call leaves no file of its own in the temp
            // folder.
            CommonFunctions.deleteFile(filePath);
        }








        #region Convert Word file in Pdf
        /// <summary>
        /// Replaces the ##Name## style placeholders in the Word body. Its sources are the company
        /// row COLIST with CO '01', the member master from getMastData, the REKYC_REQUESTS row
        /// passed in, the REKYC_Address row for the request and the session user name. Where the
        /// request and the master both hold a value, the request value is used when it is non-empty
        /// and the master value otherwise. Each source is read through Rows[0], so each table must
        /// return a row.
        /// </summary>
        private void replaceVariables(Body body, garvaNor.ssDataTable dtREKYC_REQUESTS)
        {
            #region Broker Info

            // The master row is chosen by the session Subcd, not by the request id, so the form
            // reflects the logged-in member's master data.
            DataTable dtDLMAST = getMastData();

            // Only the first company row matching CO '01' is used for the broker details.
            garvaNor.ssDataTable dtCOLIST = garvaNor.ssFunctions.getDataTable("COLIST", "CO='01'", "");

            string BrokerName = Convert.ToString(dtCOLIST.Rows[0]["DESCR"]).Trim();
            string BrokerAdd1 = Convert.ToString(dtCOLIST.Rows[0]["ADD1"]).Trim();
            string BrokerAdd2 = Convert.ToString(dtCOLIST.Rows[0]["ADD2"]).Trim();
            string BrokerAdd3 = Convert.ToString(dtCOLIST.Rows[0]["ADD3"]).Trim();
            string BrokerCity = Convert.ToString(dtCOLIST.Rows[0]["CITY"]).Trim();
            string BrokerPin = Convert.ToString(dtCOLIST.Rows[0]["PIN"]).Trim();
            string BrokerState = Convert.ToString(dtCOLIST.Rows[0]["Statecd"]).Trim();
            string BrokerPhones = Convert.ToString(dtCOLIST.Rows[0]["PHONES"]).Trim();
            string BrokerEmail = Convert.ToString(dtCOLIST.Rows[0]["EMAIL"]).Trim();
            string BrokerFax = Convert.ToString(dtCOLIST.Rows[0]["TELEFAX"]).Trim();
            string BrokerSEBI = Convert.ToString(dtCOLIST.Rows[0]["SEBI_REG"]).Trim();
            string BrokerWebsiteUrl = Convert.ToString(dtCOLIST.Rows[0]["CorpWeb"]).Trim();
            string BrokerComplAdd1 = Convert.ToString(dtCOLIST.Rows[0]["ComplAdd1"]).Trim();
            string BrokerComplAdd2 = Convert.ToString(dtCOLIST.Rows[0]["ComplAdd2"]).Trim();
            string BrokerComplAdd3 = Convert.ToString(dtCOLIST.Rows[0]["ComplAdd3"]).Trim();
            string BrokerComplAddCity = Convert.ToString(dtCOLIST.Rows[0]["Complcity"]).Trim();
            string BrokerComplAddPin = Convert.ToString(dtCOLIST.Rows[0]["Complpin"]).Trim();
            string BrokerComplainNo = Convert.ToString(dtCOLIST.Rows[0]["CCarePhone"]).Trim();
            string BrokerComplainEmail = Convert.ToString(dtCOLIST.Rows[0]["CCareEmail"]).Trim();
            string BrokerCIN = Convert.ToString(dtCOLIST.Rows[0]["CoCIN"]).Trim();
            string BrokerGST = Convert.ToString(dtCOLIST.Rows[0]["GSTIN"]).Trim();

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerName##", BrokerName);
            // Parts are joined with ", " and " - " even when some are empty. For example, ADD1
            // "A", empty ADD2 and ADD3, city "Pune", pin "411001" and state "MH" give "A, , , Pune
            // - 411001, MH".
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##BrokerAddress##", BrokerAdd1 + ", " + BrokerAdd2 + ", " + BrokerAdd3 + ", " + BrokerCity + " - " + BrokerPin + ", " + BrokerState);

            #endregion

            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Latitude##", Convert.ToString(dtREKYC_REQUESTS.Rows[0]["Latitude"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Longitude##", Convert.ToString(dtREKYC_REQUESTS.Rows[0]["Longitude"]).Trim());
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Timestamp##", Convert.ToString(dtREKYC_REQUESTS.Rows[0]["Timestamp"]).Trim());
            // The name comes from the session, upper-cased, rather than from any table read here.
            string strName = ssApp.oApp.SessionVars.UserFullName.Trim().ToUpper();
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Name##", strName);

            // No Trim is applied here because getMastData already trims PAN_NO in its SQL.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PAN##", Convert.ToString(dtDLMAST.Rows[0]["PAN_NO"]));
            string strFATHERNM = Convert.ToString(dtDLMAST.Rows[0]["FATHERNM"]).Trim().ToUpper();
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##FATHERNM##", strFATHERNM);

            string changes = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["changes"]);
            bool reactivationReq = Convert.ToBoolean(dtREKYC_REQUESTS.Rows[0]["reactivationReq"]);
            string reqDOB = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["DOB"]).Trim();

            string prevDOB = Convert.ToString(dtDLMAST.Rows[0]["BIRTH_DATE"]);
            // A master birth date that isDateTimeEmpty treats as empty prints as "NA"; otherwise
            // it is shown as dd-MM-yyyy.
            prevDOB = !CommonFunctions.isDateTimeEmpty(prevDOB) ? Convert.ToDateTime(prevDOB).ToString("dd-MM-yyyy") : "NA";
            
            // An empty request date, or one equal to the date literal compared here, becomes an
            // empty string. Any other value is reformatted to dd-MM-yyyy.
            reqDOB = !string.IsNullOrEmpty(reqDOB) && Convert.ToDateTime(reqDOB).ToString("dd-MM-yyyy") != "01-01-1900" ? Convert.ToDateTime(reqDOB).ToString("dd-MM-yyyy") : "";
            // changes is split on ',' and matched against whole items, case and spaces included.
            // "ADDRESS,DOB" selects the request DOB, but "ADDRESS, DOB" yields " DOB" and falls
            // back to the master date. When DOB is listed, an empty request date prints empty even
            // if the master has one.
            string dob = changes.Split(',').Contains("DOB") ? reqDOB : prevDOB;
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##DOB##", dob);

            string fetchDataFrom = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["fetchDataFrom"]).Trim();
            // The match is exact and case-sensitive. Any other value, including empty, ticks
            // Online KYC and leaves Digilocker unticked.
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

            
            string gender = Convert.ToString(dtDLMAST.Rows[0]["GENDER"]);
            // The raw master value fills ##GENDER##. The Gen slots below put the member's own
            // option first and the remaining options after it.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##GENDER##", gender);
            // The value is trimmed and compared case-insensitively, so "f" and " F " both count as
            // female. Anything that is not F, T or M, empty included, puts "O-Other" first.
            if (gender.Trim().ToLower() == "F".ToLower())
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen1##", "F-Female");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen2##", "M-Male");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen3##", "T-Transgender");
            }
            else if (gender.Trim().ToLower() == "T".ToLower())
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen1##", "T-Transgender");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen2##", "M-Male");
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Gen3##", "F-Female");
            }
            else if (gender.Trim().ToLower() == "M".ToLower())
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

            

            // .........Check area code table
            garvaNor.ssDataTable dtREKYC_Address = garvaNor.ssFunctions.getDataTable("REKYC_Address", "requestId='" + requestId.Replace("'", "''") + "'", "");
            // When the request has an address row, both the permanent and the correspondence
            // placeholders come from it, trimmed. Otherwise the correspondence fields come from
            // the master ADD1 to COUNTRY columns, and the permanent fields from the RES_ columns
            // plus ResStatecd and Res_Count.
            if (dtREKYC_Address.Rows.Count > 0)
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd1##", Convert.ToString(dtREKYC_Address.Rows[0]["Add1"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd2##", Convert.ToString(dtREKYC_Address.Rows[0]["Add2"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd3##", Convert.ToString(dtREKYC_Address.Rows[0]["Add3"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCity##", Convert.ToString(dtREKYC_Address.Rows[0]["City"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerPincode##", Convert.ToString(dtREKYC_Address.Rows[0]["Pin"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerState##", Convert.ToString(dtREKYC_Address.Rows[0]["State"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCountry##", Convert.ToString(dtREKYC_Address.Rows[0]["Country"]).Trim());

                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd1##", Convert.ToString(dtREKYC_Address.Rows[0]["cor_Add1"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd2##", Convert.ToString(dtREKYC_Address.Rows[0]["cor_Add2"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd3##", Convert.ToString(dtREKYC_Address.Rows[0]["cor_Add3"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCity##", Convert.ToString(dtREKYC_Address.Rows[0]["cor_City"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrPincode##", Convert.ToString(dtREKYC_Address.Rows[0]["cor_Pin"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrState##", Convert.ToString(dtREKYC_Address.Rows[0]["cor_State"]).Trim());
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCountry##", Convert.ToString(dtREKYC_Address.Rows[0]["cor_Country"]).Trim());
            }
            else
            {
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd1##", Convert.ToString(dtDLMAST.Rows[0]["ADD1"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd2##", Convert.ToString(dtDLMAST.Rows[0]["ADD2"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrAdd3##", Convert.ToString(dtDLMAST.Rows[0]["ADD3"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCity##", Convert.ToString(dtDLMAST.Rows[0]["CITY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrPincode##", Convert.ToString(dtDLMAST.Rows[0]["PIN"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrState##", Convert.ToString(dtDLMAST.Rows[0]["STATE"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##CorrCountry##", Convert.ToString(dtDLMAST.Rows[0]["COUNTRY"]));

                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd1##", Convert.ToString(dtDLMAST.Rows[0]["RES_ADD1"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd2##", Convert.ToString(dtDLMAST.Rows[0]["RES_ADD2"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerAdd3##", Convert.ToString(dtDLMAST.Rows[0]["RES_ADD3"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCity##", Convert.ToString(dtDLMAST.Rows[0]["RES_CITY"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerPincode##", Convert.ToString(dtDLMAST.Rows[0]["RES_PIN"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerState##", Convert.ToString(dtDLMAST.Rows[0]["ResStatecd"]));
                CommonFunctions.ReplaceTextInWordDocumentBody(body, "##PerCountry##", Convert.ToString(dtDLMAST.Rows[0]["Res_Count"]));
            }

            string Aadhaar = Convert.ToString(dtDLMAST.Rows[0]["UID"]).Trim();
            // Request Aadhaar details only count when reactivation is requested or
            // ReKYCFunctions.isKRAChanges reports KRA-relevant changes in the list. In every other
            // case the master UID is used, even if the request carries a number.
            bool chkReActivationFields = reactivationReq || ReKYCFunctions.isKRAChanges(changes);
            string reqAadhaar = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["aadhaarNo"]).Trim(); 
            reqAadhaar = chkReActivationFields ? (string.IsNullOrEmpty(reqAadhaar) ? Aadhaar : reqAadhaar) : Aadhaar;
            // The pattern keeps the last four characters and replaces everything before them with
            // eight x characters, whatever the length. "123456789012" becomes "xxxxxxxx9012", and
            // "12345" becomes "xxxxxxxx2345". A value of four or fewer characters does not match,
            // because ".+" needs at least one character before the last four, so it is printed
            // unmasked.
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##AdhrMask##", Regex.Replace(reqAadhaar, @"^.+(....$)", "xxxxxxxx$1"));
            // Takes the last four characters, or the whole value when it has four or fewer, so
            // Substring never gets a negative start.
            string Aadhaar2 = reqAadhaar.Length <= 4 ? reqAadhaar : reqAadhaar.Substring(reqAadhaar.Length - 4);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Adhr##", Aadhaar2);

            string email = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["email"]).Trim();
            // An empty request email falls back to the MAILMAST email joined into the master
            // query. The mobile number below follows the same rule with mobileno.
            if (string.IsNullOrEmpty(email))
                email = Convert.ToString(dtDLMAST.Rows[0]["email"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Email##", email);

            string mobile = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["mobile"]).Trim();
            if (string.IsNullOrEmpty(mobile))
                mobile = Convert.ToString(dtDLMAST.Rows[0]["mobileno"]);
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Mobile##", mobile);

            // The form date comes from the server clock via GetServerDateTime, not from the web
            // host's clock, and is formatted dd-MM-yyyy.
            string today = Convert.ToDateTime(garvaNor.ssFunctions.GetServerDateTime(true)).ToString("dd-MM-yyyy");
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Date##", today);

            // The place is the request address city in upper case. It falls back to the master
            // CITY when there is no address row or when that city is empty.
            string Place = dtREKYC_Address.Rows.Count > 0 ? Convert.ToString(dtREKYC_Address.Rows[0]["City"]).Trim().ToUpper() : "";
            CommonFunctions.ReplaceTextInWordDocumentBody(body, "##Place##", !string.IsNullOrEmpty(Place) ? Place : Convert.ToString(dtDLMAST.Rows[0]["CITY"]).Trim().ToUpper());

            string maritalStatus = Convert.ToString(dtREKYC_REQUESTS.Rows[0]["maritalStatus"]).Trim();
            // A non-empty request status uses the one-letter codes, M or S, with anything else
            // printed as Other. An empty request status falls back to the master codes, where "01"
            // is married and "02" or empty is single. In both cases MSta1 holds the chosen status
            // and MSta2 an alternative, and Other is paired with Single.
            if (!string.IsNullOrEmpty(maritalStatus))
            {
                if (maritalStatus == "M")
                {
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Married");
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Single");
                }
                else if (maritalStatus == "S" || string.IsNullOrEmpty(maritalStatus))
                {
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Single");
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Married");
                }
                else
                {
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Other");
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Single");
                }
            }
            else
            {
                string MaritalStatus = Convert.ToString(dtDLMAST.Rows[0]["MaritalStatus"]).Trim();
                if (MaritalStatus == "01")
                {
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Married");
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Single");
                }
                else if (MaritalStatus == "02" || string.IsNullOrEmpty(MaritalStatus))
                {
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Single");
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Married");
                }
                else
                {
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta1##", "Other");
                    CommonFunctions.ReplaceTextInWordDocumentBody(body, "##MSta2##", "Single");
                }
            }

        }

        /// <summary>
        /// Opens shrdbms_web.ini and reads the given key from its KYC section on every call, so
        /// changes to the file take effect on the next request.
        /// </summary>
        private string getKycSetup(string key)
        {
            INIFile ini = new INIFile("shrdbms_web.ini");
            return ini.Read("KYC", key);
        }

        /// <summary>
        /// Runs the whole generation. It decodes the query data, checks the request, fills and
        /// converts the template, adds the documents, checks the size and writes the coordinates.
        /// Every failure after conversion starts is shown through hdnMsgModalOpen and the page
        /// stays put; success redirects to pdfEsign.aspx. The decoded data must contain at least
        /// two "####" segments, otherwise reading arr[1] throws.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            string qsData = Request.QueryString["qsdata"];
            string kycBaseFolder = getKycSetup("BASE_FOLDER");
            // getQSdata is called with false here and with true when the redirect query is built
            // below, so the same helper handles both directions of the encoded data.
            qsData = eKYCfunctions.getQSdata(qsData, false);
            var arr = qsData.Split(new string[] { "####" }, StringSplitOptions.None);
            requestId = arr[0];
            mainPdfFilePath = arr[1];

            // Response.Redirect with one argument ends the response by aborting the thread, so
            // none of the later steps run for an empty id.
            if (string.IsNullOrEmpty(requestId))
                Response.Redirect("OpenAccount.aspx");

            garvaNor.ssDataTable dtREKYC_REQUESTS = garvaNor.ssFunctions.getDataTable("REKYC_REQUESTS", "requestId='" + requestId.Replace("'", "''") + "'", "");
            // No request row means there is nothing to build, so the member is sent back to
            // OpenAccount.aspx.
            if (dtREKYC_REQUESTS.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            
            // A request whose status is in eKYCconst.statusSuccessArray is not regenerated. The
            // member is redirected instead of producing a second KRA form.
            if (eKYCconst.statusSuccessArray.Contains(Convert.ToString(dtREKYC_REQUESTS.Rows[0]["status"])))
                Response.Redirect("OpenAccount.aspx");


            // getFolder is given the Templates and temp folders under the configured BASE_FOLDER
            // before any file is written there.
            string baseReactivationTemplatesFolderPath = CommonFunctions.getFolder(kycBaseFolder + "\\ReActivation" + "\\Templates");
            string baseReactivationTempFolderPath = CommonFunctions.getFolder(kycBaseFolder + "\\ReActivation" + "\\temp");

            string templateFilePath = eKYCfunctions.getEkycSetupFile("REACT_KRA_FORM_TEMPLATE", true, "");

            // The copy's name includes the request id and a timestamp. DocToPDFUsingLibreOffice
            // edits the document in place, so filling happens on this per-request copy.
            string newTemplateFilePath = baseReactivationTempFolderPath + "\\temp_" + requestId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(templateFilePath);
            File.Copy(templateFilePath, newTemplateFilePath, true);
            File.Delete(templateFilePath);

            // ............. Convert Word file in Pdf

                string pdfEKYCKRA = mainPdfFilePath.Replace("_signedFinal.pdf", "_KRADocuments.pdf");
                // The output path reuses the signed PDF's name. For example "X_signedFinal.pdf"
                // becomes "X_KRADocuments.pdf" in the same folder.
                DocToPDFUsingLibreOffice(dtREKYC_REQUESTS, newTemplateFilePath, pdfEKYCKRA);
            
            // The filled copy is deleted whether or not a PDF was produced, because only the PDF
            // is used from here on.
            CommonFunctions.deleteFile(newTemplateFilePath);
            // A missing file means the conversion timed out or failed inside
            // DocToPDFUsingLibreOffice. The hidden field carries a title and a message separated
            // by "####".
            if (!File.Exists(pdfEKYCKRA))
            {
                hdnMsgModalOpen.Value = "Error in PDF generation####Unable to create the KRA PDF file. Please try again.";
                return;
            }


            // ........Append PDF files in a single PDF
            insertFilesintoPDF(kycBaseFolder, pdfEKYCKRA);



            byte[] filesByte = File.ReadAllBytes(pdfEKYCKRA);
            float fileSize = (filesByte.Length / 1024f) / 1024f;
            // The size is in megabytes against a 9.99 limit. 10,480,000 bytes is about 9.9945 MB
            // and is rejected, while 10,470,000 bytes is about 9.985 MB and passes.
            if (fileSize > 9.99)
            {
                hdnMsgModalOpen.Value = "Error in uploaded files####KRA PDF cannot be sent as file size is more than 10 MB. You probably tried to upload files are too large! Please try to upload file within 500 KB.";
                return;
            }

            // Read only after every append, so the page number given to the coordinates file is
            // the true final page.
            int lastPageNo = pdfModification.getPdfDocumentLastPageNo(pdfEKYCKRA);

            updateCoordinatesFile(lastPageNo, kycBaseFolder);

            // The payload is "REKYCKRA####requestId####pdfPath####coordinatesPath", encoded by
            // getQSdata with true and then URL-encoded so the separators survive in the query
            // string.
            string url = "~/ReKYC/pdfEsign.aspx?qsdata=" + HttpUtility.UrlEncode(eKYCfunctions.getQSdata("REKYCKRA" + "####" + requestId + "####" + pdfEKYCKRA + "####" + coordinatesPath, true));

            Response.Redirect(url);
        }


        /// <summary>
        /// Opens the .docx for editing, fills the placeholders, saves, then asks
        /// CommonFunctions.ConvertToPdf to write a PDF into the same folder. It expects the output
        /// at the document's path with a .pdf extension and polls for it. When the output appears,
        /// it is copied to Pdfpath, overwriting any existing file, and the intermediate file is
        /// deleted. If it never appears, nothing is written to Pdfpath and the caller detects the
        /// missing file.
        /// </summary>
        private void DocToPDFUsingLibreOffice(garvaNor.ssDataTable dtREKYC_REQUESTS, string docFile, string Pdfpath)
        {
            string libreOfficePath = getKycSetup("libreOfficePath");
            // The using block disposes the package before conversion starts, so the saved edits
            // are on disk when the converter reads the file.
            using (WordprocessingDocument doc = WordprocessingDocument.Open(docFile, true))
            {
                Body body = doc.MainDocumentPart.Document.Body;
                replaceVariables(body, dtREKYC_REQUESTS);

                doc.MainDocumentPart.Document.Save();
            }

            string directoryPath = Path.GetDirectoryName(docFile);
            string result = CommonFunctions.ConvertToPdf(libreOfficePath, docFile, directoryPath);
            // For example "temp_5_..._form.docx" in the temp folder is expected to produce
            // "temp_5_..._form.pdf" in the same folder.
            string resultantPDf = Path.ChangeExtension(docFile, "pdf");

            int counter = 0;
            // Each pass sleeps one second before rechecking and stops after the thirtieth, so the
            // wait lasts about 30 seconds at most. A file that already exists skips the wait
            // entirely.
            while (!File.Exists(resultantPDf))
            {
                Thread.Sleep(1000);
                counter++;
                if (counter == 30)
                {
                    result = "Sonmething is wrong unable to convert or create PDF file";
                    break;
                }
            }
            // Checked again because the loop may have stopped on its counter without the file ever
            // appearing.
            if (File.Exists(resultantPDf))
            {
                File.Copy(resultantPDf, Pdfpath, true);
                CommonFunctions.deleteFile(resultantPDf);
            }
        }


        #endregion


        /// <summary>
        /// Loads the logged-in member's master record into a DataTable. DLMAST is joined to DLAGREE
        /// on SUBCD and to MAILMAST on an id of 'C' followed by SUBCD. These are inner joins, so a
        /// member missing either related row yields no rows, and the Rows[0] reads in
        /// replaceVariables then fail. Text columns are trimmed in SQL, so callers can compare them
        /// directly.
        /// </summary>
        private DataTable getMastData()
        {

            // The database name comes from ssConnApp.oApp.cDbName and is placed before each table
            // as a prefix. The member code is bound through the @Subcd parameter.
            string strSQL = @"SELECT 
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
				             WHERE  DLMAST.SUBCD=@Subcd";


            // Uses the application's shared connection object. Fill opens the connection if it is
            // closed and closes it again afterwards.
            System.Data.SqlClient.SqlDataAdapter adp = new System.Data.SqlClient.SqlDataAdapter(strSQL, ssConnApp.oApp.oDbEngine.oConnection);
            // The parameter is the session's Subcd, so the query returns only the current member's
            // record.
            adp.SelectCommand.Parameters.AddWithValue("@Subcd", Convert.ToString(ssApp.oApp.SessionVars.Subcd) ?? "");
            DataTable dtHome = new DataTable();
            // Fill adds one row per join match. Every reader here uses only the first row.
            adp.Fill(dtHome);
            return dtHome;
        }
    }
}
