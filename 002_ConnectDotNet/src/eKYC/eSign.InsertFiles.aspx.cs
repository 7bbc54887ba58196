/*
 * Builds the attachments of the eKYC PDF for the page's ekycId. It reads the uploaded documents
 * from EKYC_documents. If a required file is missing or too large, it sets hdnMsgModalOpen and
 * returns false. Otherwise it stamps the photo, the signature and any logos at coordinates read
 * from the COORDINATES_KYC_SETUP JSON. It then adds the PAN, Aadhaar, signature, photo, optional
 * income proofs, bank verification, authorised-representative, existing demat and nominee files
 * through insertFileintoPDF, and places NotApplicable.png over sections that do not apply. All
 * steps write, one after another, into the same file at pdfPath.
 */
using Newtonsoft.Json;
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Http.Results;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Connect_DotNet.eKYC
{
    public partial class eSign : System.Web.UI.Page
    {
        /// <summary>
        /// Every false return comes from the validation checks, which run before anything is
        /// written to pdfPath. Once stamping begins, the method runs to the end and returns true,
        /// and there is no try/catch, so any exception from the helpers reaches the caller.
        /// </summary>
        private bool insertFilesintoPDF(string baseEKYCTemplatesFolderPath, string baseEKYCTempFolderPath, string pdfPath)
        {
            // Rows[0] is read directly, so a row must exist in EKYC_documents for this ekycId
            // before any of the checks below can run.
            ssDataTable dtNseFoDoc = ssFunctions.getDataTable("EKYC_documents", "ekycId=@ekycId", new Dictionary<string, object> { { "@ekycId", ekycId } }, "");
            string capturePhotoFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtNseFoDoc.Rows[0]["capturePhotoFileContent"]), string.Empty);
            string capturePhotoFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtNseFoDoc.Rows[0]["capturePhotoFileName"]), string.Empty);
            string signatureFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtNseFoDoc.Rows[0]["signatureFileContent"]), string.Empty);
            string signatureFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtNseFoDoc.Rows[0]["signatureFileName"]), string.Empty);
            string panFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtNseFoDoc.Rows[0]["panFileContent"]), string.Empty);
            string panFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtNseFoDoc.Rows[0]["panFileName"]), string.Empty);
            string aadhaarFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtNseFoDoc.Rows[0]["AadhaarFileContent"]), string.Empty);
            string aadhaarFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtNseFoDoc.Rows[0]["AadhaarFileName"]), string.Empty);

            // Photo, signature, PAN and Aadhaar are mandatory. The message is a title and a body
            // joined by "####", and every error below uses the same format.
            if (string.IsNullOrEmpty(capturePhotoFileContent) || string.IsNullOrEmpty(signatureFileContent) || string.IsNullOrEmpty(panFileContent) || string.IsNullOrEmpty(aadhaarFileContent))
            {
                hdnMsgModalOpen.Value = "Error in upload file" + "####" + "Photo/Signature/PAN/Aadhaar files not available! Please upload.";
                return false;
            }

            // The income-proof columns are optional and are not passed through
            // setEmptyDefaultValue. An empty content string means no file, and it skips both the
            // size check and the attachment for that proof.
            string incomeProofFileName = Convert.ToString(dtNseFoDoc.Rows[0]["IncomePrfFileName"]);
            string incomeProofFileContent = Convert.ToString(dtNseFoDoc.Rows[0]["IncomePrfFileContent"]);
            string incomeProofFile2Name = Convert.ToString(dtNseFoDoc.Rows[0]["IncomePrfFile2Name"]);
            string incomeProofFile2Content = Convert.ToString(dtNseFoDoc.Rows[0]["IncomePrfFile2Content"]);

            // Each size is the length of the stored content string, encoded with Encoding.Default
            // and divided by 1024 twice. 1,048,576 bytes gives exactly 1.0 and passes the > 1
            // test, while 1,048,577 bytes fails it.
            byte[] decodedbytesCapturedPhoto = Encoding.Default.GetBytes(capturePhotoFileContent);
            float capturePhotoFileSizeInMB = decodedbytesCapturedPhoto.Length / 1024f / 1024f;
            byte[] decodedbytesSignature = Encoding.Default.GetBytes(signatureFileContent);
            float signatureFileSizeInMB = decodedbytesSignature.Length / 1024f / 1024f;
            byte[] decodedbytesPAN = Encoding.Default.GetBytes(panFileContent);
            float panFileSizeInMB = decodedbytesPAN.Length / 1024f / 1024f;
            byte[] decodedbytesAadhaar = Encoding.Default.GetBytes(aadhaarFileContent);
            float aadhaarFileSizeInMB = decodedbytesAadhaar.Length / 1024f / 1024f;

            // Only the first oversized file is reported, and the files are tested in the order
            // signature, PAN, Aadhaar.
            if (signatureFileSizeInMB > 1)
            {
                hdnMsgModalOpen.Value = "Error in signature file upload " + "####" + "You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                return false;
            }
            else if (panFileSizeInMB > 1)
            {
                hdnMsgModalOpen.Value = "Error in PAN card copy file" + "####" + "You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                return false;
            }
            else if (aadhaarFileSizeInMB > 1)
            {
                hdnMsgModalOpen.Value = "Error in Aadhaar copy file" + "####" + "You probably tried to upload a file that is too large! Please do not upload file that larger than 500 KB.";
                return false;
            }

            // Income proofs have a higher limit of 4. Empty content gives a size of 0, but the
            // IsNullOrEmpty guards skip the check in that case anyway.
            byte[] decodedbytesIncomeProof = Encoding.Default.GetBytes(incomeProofFileContent);
            float incomeProofFileSizeInMB = decodedbytesIncomeProof.Length / 1024f / 1024f;
            byte[] decodedbytesIncomeProof2 = Encoding.Default.GetBytes(incomeProofFile2Content);
            float incomeProofFile2SizeInMB = decodedbytesIncomeProof2.Length / 1024f / 1024f;

            if (!string.IsNullOrEmpty(incomeProofFileContent))
            {
                if (incomeProofFileSizeInMB > 4)
                {
                    hdnMsgModalOpen.Value = "Error in Income Proof file upload " + "####" + "You probably tried to upload a file that is too large! Please do not upload file that larger than 4 MB.";
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(incomeProofFile2Content))
            {
                if (incomeProofFile2SizeInMB > 4)
                {
                    hdnMsgModalOpen.Value = "Error in Income Proof file 2 upload " + "####" + "You probably tried to upload a file that is too large! Please do not upload file that larger than 4 MB.";
                    return false;
                }
            }

            // This image is stamped over sections that do not apply: the authorised-representative
            // area and the nomination or opt-out areas.
            string NotApplicableFilePath = baseEKYCTemplatesFolderPath + @"\NotApplicable.png";

            // Photo and signature are written to temporary files because insertImageToPDF takes an
            // image path. They are deleted after all the stamping that uses them is done.
            string tempPhotoFilePath = CommonFunctions.saveTempFile(baseEKYCTempFolderPath, ekycId, capturePhotoFileName, Encoding.Default.GetBytes(capturePhotoFileContent));
            string tempPhotoFilePath2 = CommonFunctions.saveTempFile(baseEKYCTempFolderPath, ekycId, signatureFileName, Encoding.Default.GetBytes(signatureFileContent));
            // The setup value is a JSON object, parsed once here and reused for every coordinate
            // property read later: PDFphoto, PDFWetSignature, Logo, LogoPortrait,
            // AuthorizedRepresentativeNA, NominationNA and OptOutNominationNA.
            string photoFileUploadXY = ssFunctions.GetKeyData("COORDINATES_KYC_SETUP", "", 0).Trim();
            dynamic photoFileUploadXYJSONObj = JsonConvert.DeserializeObject(photoFileUploadXY);
            string pdfPhotoUploadXY = Convert.ToString(photoFileUploadXYJSONObj["PDFphoto"]);
            string pdfSignatureUploadXY = Convert.ToString(photoFileUploadXYJSONObj["PDFWetSignature"]);

            // Each ';'-separated entry must hold five comma-separated integers. The first is
            // passed before the image path and the other four after it. For
            // "1,10,20,30,40;2,10,20,30,40" the photo is inserted twice. An empty or short entry
            // makes Convert.ToInt32 or the array indexing throw.
            string[] pdfPhotoUploadXYSplit = pdfPhotoUploadXY.Split(';');
            foreach (string pdfPhotoCoordinates in pdfPhotoUploadXYSplit)
            {
                string[] pdfPhotoCoordinatesSplit = pdfPhotoCoordinates.Split(',');
                pdfModification.insertImageToPDF(
                    pdfPath,
                    Convert.ToInt32(pdfPhotoCoordinatesSplit[0]),
                    tempPhotoFilePath,
                    Convert.ToInt32(pdfPhotoCoordinatesSplit[1]),
                    Convert.ToInt32(pdfPhotoCoordinatesSplit[2]),
                    Convert.ToInt32(pdfPhotoCoordinatesSplit[3]),
                    Convert.ToInt32(pdfPhotoCoordinatesSplit[4]),
                    ""
                );
            }

            // Same entry format as the photo coordinates, but it places the signature image
            // instead.
            string[] pdfSignatureUploadXYSplit = pdfSignatureUploadXY.Split(';');
            foreach (string pdfSignatureCoordinates in pdfSignatureUploadXYSplit)
            {
                string[] pdfSignatureCoordinatesSplit = pdfSignatureCoordinates.Split(',');
                pdfModification.insertImageToPDF(
                    pdfPath,
                    Convert.ToInt32(pdfSignatureCoordinatesSplit[0]),
                    tempPhotoFilePath2,
                    Convert.ToInt32(pdfSignatureCoordinatesSplit[1]),
                    Convert.ToInt32(pdfSignatureCoordinatesSplit[2]),
                    Convert.ToInt32(pdfSignatureCoordinatesSplit[3]),
                    Convert.ToInt32(pdfSignatureCoordinatesSplit[4]),
                    ""
                );
            }

            // Logos are optional. Stamping happens only when the JSON has a non-empty Logo value
            // and logo.png exists in the templates folder. Each entry is passed whole to the
            // page's insertImageToPDF overload that takes a coordinate string.
            string logoUploadXY = Convert.ToString(photoFileUploadXYJSONObj["Logo"]);
            string logoFilePath = baseEKYCTemplatesFolderPath + @"\logo.png";
            if (!string.IsNullOrEmpty(logoUploadXY) && File.Exists(logoFilePath))
            {
                string[] logoUploadXYSplit = logoUploadXY.Split(';');
                foreach (string logoCoordinates in logoUploadXYSplit)
                {
                    insertImageToPDF(pdfPath, logoFilePath, logoCoordinates);
                }
            }

            // Same rule for the portrait logo, using LogoPortrait and logoPortrait.png. Both logos
            // can be stamped on one document.
            string logoUploadXYPortrait = Convert.ToString(photoFileUploadXYJSONObj["LogoPortrait"]);
            string logoFilePathPortrait = baseEKYCTemplatesFolderPath + @"\logoPortrait.png";
            if (!string.IsNullOrEmpty(logoUploadXYPortrait) && File.Exists(logoFilePathPortrait))
            {
                string[] logoUploadXYPortraitSplit = logoUploadXYPortrait.Split(';');
                foreach (string logoCoordinates in logoUploadXYPortraitSplit)
                {
                    insertImageToPDF(pdfPath, logoFilePathPortrait, logoCoordinates);
                }
            }

            CommonFunctions.deleteFile(tempPhotoFilePath);
            CommonFunctions.deleteFile(tempPhotoFilePath2);

            // The page count is read and stored in Session before the insertFileintoPDF calls that
            // follow, so it reflects the PDF after stamping only.
            int documentLastPageNo = pdfModification.getPdfDocumentLastPageNo(pdfPath);
            Session["documentLastPageNo"] = documentLastPageNo;
            // Mandatory documents are added in the fixed order PAN, Aadhaar, signature, photo,
            // each with the text label given as the last argument.
            insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, panFileName, Encoding.Default.GetBytes(panFileContent), "PAN card");
            insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, aadhaarFileName, Encoding.Default.GetBytes(aadhaarFileContent), "Aadhaar");
            insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, signatureFileName, Encoding.Default.GetBytes(signatureFileContent), "Signature");
            // The photo reuses the bytes already encoded for its size check, and the other files
            // re-encode their strings the same way.
            insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, capturePhotoFileName, decodedbytesCapturedPhoto, "Photo");
            if (!string.IsNullOrEmpty(incomeProofFileContent))
            {
                insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, incomeProofFileName, decodedbytesIncomeProof, "Income Proof");
            }
            if (!string.IsNullOrEmpty(incomeProofFile2Content))
            {
                insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, incomeProofFile2Name, decodedbytesIncomeProof2, "Income Proof 2");
            }
            // Bank proof is attached only when apiValidation is false. The label embeds the
            // verification value, so a value V gives "Bank verification: V". An EKYC_Banks row
            // must exist.
            ssDataTable dtEKYCBanks = ssFunctions.getDataTable("EKYC_Banks", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            bool apiValidation = Convert.ToBoolean(dtEKYCBanks.Rows[0]["apiValidation"]);
            if (!apiValidation)
            {
                string bankVerification = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCBanks.Rows[0]["verification"]), string.Empty);
                string bankVerificationFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCBanks.Rows[0]["verificationFileContent"]), string.Empty);
                string bankVerificationFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCBanks.Rows[0]["verificationFileName"]), string.Empty);
                insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, bankVerificationFileName, Encoding.Default.GetBytes(bankVerificationFileContent), "Bank verification: " + bankVerification);
            }

            // Each authorised-representative file is optional and is attached only when its
            // content is non-empty. An EKYC_AUTHREP row must still exist because Rows[0] is read
            // directly.
            ssDataTable dtEKYCAuthRep = ssFunctions.getDataTable("EKYC_AUTHREP", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");

            string AuthRepcapturePhotoFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCAuthRep.Rows[0]["PhotoFileContent"]), string.Empty);
            string AuthRepcapturePhotoFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCAuthRep.Rows[0]["PhotoFileName"]), string.Empty);
            if (!string.IsNullOrEmpty(AuthRepcapturePhotoFileContent))
                insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, AuthRepcapturePhotoFileName, Encoding.Default.GetBytes(AuthRepcapturePhotoFileContent), "Authorized Representative's Photo");

            string AuthRepsignatureFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCAuthRep.Rows[0]["SignatureFileContent"]), string.Empty);
            string AuthRepsignatureFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCAuthRep.Rows[0]["SignatureFileName"]), string.Empty);
            if (!string.IsNullOrEmpty(AuthRepsignatureFileContent))
                insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, AuthRepsignatureFileName, Encoding.Default.GetBytes(AuthRepsignatureFileContent), "Authorized Representative's Signature");

            string AuthReppanFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCAuthRep.Rows[0]["PANFileContent"]), string.Empty);
            string AuthReppanFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCAuthRep.Rows[0]["PANFileName"]), string.Empty);
            if (!string.IsNullOrEmpty(AuthReppanFileContent))
                insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, AuthReppanFileName, Encoding.Default.GetBytes(AuthReppanFileContent), "Authorized Representative's PAN");

            string AuthRepaadhaarFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCAuthRep.Rows[0]["AadhaarFileContent"]), string.Empty);
            string AuthRepaadhaarFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCAuthRep.Rows[0]["AadhaarFileName"]), string.Empty);
            if (!string.IsNullOrEmpty(AuthRepaadhaarFileContent))
                insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, AuthRepaadhaarFileName, Encoding.Default.GetBytes(AuthRepaadhaarFileContent), "Authorized Representative's Aadhaar");

            // Only an 'Existing' depository row can supply a client master file. With no such row
            // both strings stay empty and nothing is attached.
            ssDataTable dtEKYCDP = ssFunctions.getDataTable("EKYC_DP", "ekycId=@ekycId AND type='Existing'", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");

            string clientMasterFileContent = dtEKYCDP.Rows.Count > 0 ? CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCDP.Rows[0]["clientMasterFileContent"]), string.Empty) : string.Empty;
            string clientMasterFileName = dtEKYCDP.Rows.Count > 0 ? CommonFunctions.setEmptyDefaultValue(Convert.ToString(dtEKYCDP.Rows[0]["clientMasterFileName"]), string.Empty) : string.Empty;
            if (!string.IsNullOrEmpty(clientMasterFileContent))
                insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, clientMasterFileName, Encoding.Default.GetBytes(clientMasterFileContent), "Existing Demat Account's client master");

            // This is true when the lookup for a Name other than 'Skip' comes back null or empty.
            // In that case NotApplicable.png is stamped at AuthorizedRepresentativeNA, provided
            // that setting is present.
            bool authorizedRepChkbox = string.IsNullOrEmpty(ssCon.Db().getSingleFieldParameterized(ssCon.vars().cDbName + "..EKYC_AUTHREP", "Name", "ekycId=@ekycId AND Name<>'Skip'", new Dictionary<string, object> { { "@ekycId", ekycId } }));
            string authorizedRepNA = Convert.ToString(photoFileUploadXYJSONObj["AuthorizedRepresentativeNA"]);
            if (authorizedRepChkbox && !string.IsNullOrEmpty(authorizedRepNA))
                insertImageToPDF(pdfPath, NotApplicableFilePath, authorizedRepNA);


            // Nominee rows are handled in table order. The first row with optOut set stamps
            // NominationNA and ends the loop, so later rows are not processed. Each row before it
            // stamps OptOutNominationNA again and may add its ID proofs.
            ssDataTable dtEKYCNominees = ssFunctions.getDataTable("EKYC_Nominees", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            foreach (DataRow row in dtEKYCNominees.Rows)
            {
                bool optout = Convert.ToBoolean(row["optOut"]);
                if (optout)
                {
                    insertImageToPDF(pdfPath, NotApplicableFilePath, Convert.ToString(photoFileUploadXYJSONObj["NominationNA"]));
                    break;
                }

                insertImageToPDF(pdfPath, NotApplicableFilePath, Convert.ToString(photoFileUploadXYJSONObj["OptOutNominationNA"]));

                string optOutNominationNA = Convert.ToString(photoFileUploadXYJSONObj["OptOutNominationNA"]);
                string nomineeNo = Convert.ToString(row["nomineeNo"]).Trim();
                string nomineeName = Convert.ToString(row["descr"]).Trim();
                string nomineeIDProof = Convert.ToString(row["IdProof"]).Trim();
                // A non-empty ID type code is replaced by the Text of the matching getIdType()
                // entry for the label. An empty code leaves the label ending after "Id Proof: ".
                nomineeIDProof = (string.IsNullOrEmpty(nomineeIDProof)) ? "" : eKYCfunctions.getIdType().FindByValue(nomineeIDProof).Text; // proof of id
                string nomineeIDProofFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(row["IdFileContent"]), string.Empty);
                string nomineeIDProofFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(row["IdFileName"]), string.Empty);
                // For example, nomineeNo 2 with type text T gives the label "Nominee2 Id Proof:
                // T".
                if (!string.IsNullOrEmpty(nomineeIDProofFileContent))
                    insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, nomineeIDProofFileName, Encoding.Default.GetBytes(nomineeIDProofFileContent), "Nominee" + nomineeNo + " Id Proof: " + nomineeIDProof);

                bool isMinor = Convert.ToBoolean(row["isMinor"]);
                // Guardian ID proof applies only to minor nominees, so adult nominees move
                // straight on to the next row.
                if (!isMinor) continue;


                string nomineeGIDProof = Convert.ToString(row["GDIdProof"]).Trim();
                nomineeGIDProof = (string.IsNullOrEmpty(nomineeGIDProof)) ? "" : eKYCfunctions.getIdType().FindByValue(nomineeGIDProof).Text; // proof of id
                string nomineeGIDProofFileContent = CommonFunctions.setEmptyDefaultValue(Convert.ToString(row["GDIdFileContent"]), string.Empty);
                string nomineeGIDProofFileName = CommonFunctions.setEmptyDefaultValue(Convert.ToString(row["GDIdFileName"]), string.Empty);
                if (!string.IsNullOrEmpty(nomineeGIDProofFileContent))
                    insertFileintoPDF(baseEKYCTempFolderPath, pdfPath, nomineeGIDProofFileName, Encoding.Default.GetBytes(nomineeGIDProofFileContent), "Nominee" + nomineeNo + " Guardian's Id Proof: " + nomineeGIDProof);

            }
            return true;
        }

    }
}
