/*
 * Writes a re-KYC request's pending changes into the REKYCMOD_BANK, REKYCMOD_DP, REKYCMOD_DDPI and
 * REKYCMOD_Segment tables. It reads the edits from DataTables kept in Session, or from the posted
 * form, then appends and saves one row per change through ssDataFilter/ssDataTable. Each save
 * method opens the table filtered on the request's key columns, appends a blank row, fills it with
 * ssReplace and commits it with ssUpdate. The bank and DP savers skip a change whose key row
 * already exists for the request. The DDPI and segment savers always append.
 */
using Microsoft.Office.Interop.Word;
using garvaNor;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using System.Web.UI.WebControls;
using static System.Net.Mime.MediaTypeNames;
using static Org.BouncyCastle.Crypto.Engines.SM2Engine;
using DocumentFormat.OpenXml.Vml.Office;
using System.Drawing.Printing;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        #region Word Application

        /// <summary>
        /// Tests for emptiness on the trimmed text but encodes the untrimmed text with
        /// System.Text.Encoding.Default, so surrounding whitespace stays in the bytes. Empty or
        /// whitespace-only input gives null instead of an empty array. The argument must not be
        /// null, because Trim is called on it.
        /// </summary>
        private byte[] getBytesFromEncodingDefault(string encodingDefaultFileContent)
        {
            return string.IsNullOrEmpty(encodingDefaultFileContent.Trim()) ? null : System.Text.Encoding.Default.GetBytes(encodingDefaultFileContent);
        }

        /// <summary>
        /// Doubles each single quote, so O'Neil becomes O''Neil, before the value goes into a
        /// quoted filter literal. Null comes back as null, which the concatenation then treats as
        /// empty text.
        /// </summary>
        private static string escapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Requires Session["dtBanks"] to hold a DataTable with modStatus, key, detail and
        /// API-check columns. Each edited bank row becomes one REKYCMOD_BANK row for the request.
        /// </summary>
        private void saveBank(string requestId)
        {
            System.Data.DataTable dtBanks = Session["dtBanks"] as System.Data.DataTable;
            // Rows still marked 'Available' are unchanged and are not saved.
            DataRow[] dtModifiedBanks = dtBanks.Select("modStatus <> 'Available'");
            foreach (DataRow modRow in dtModifiedBanks)
            {
                string modStatus = Convert.ToString(modRow["modStatus"]);
                ssDataFilter ssDF = new ssDataFilter();
                ssDF.TableName = "REKYCMOD_BANK";
                // requestId, BANKCD and ACNO together identify a bank change, so a repeated save
                // of the same account for the same request finds the earlier row.
                ssDF.AddWhere("requestId='" + escapeSqlValue(requestId) + "' AND BANKCD='" + escapeSqlValue(Convert.ToString(modRow["BANKCD"])) + "' AND ACNO='" + escapeSqlValue(Convert.ToString(modRow["ACNO"])) + "'");
                ssDataTable ssDT = ssDF.getDataTable(true);
             
                // If record exisits then don't save
                if (ssDT.Rows.Count > 0)
                {
                    // Skipping instead of updating means the first saved values for a bank account
                    // win over any later resubmission under the same request.
                    continue;
                }

                // The new row only reaches the database at ssUpdate below, after every column has
                // been set.
                ssDT.ssAppendBlank();
                ssDT.ssReplace("requestId", requestId);
                ssDT.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                ssDT.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                ssDT.ssReplace("BANKCD", modRow["BANKCD"]);
                ssDT.ssReplace("TYPE", modRow["TYPE"]);
                ssDT.ssReplace("BANK", modRow["BANK"]);
                ssDT.ssReplace("MICR", modRow["MICR"]);
                ssDT.ssReplace("RTGS", modRow["RTGS"]);
                // The account holder name is taken from the session table's CLIENTNAME column.
                ssDT.ssReplace("ACNAME", modRow["CLIENTNAME"]);
                ssDT.ssReplace("ACNO", modRow["ACNO"]);
                ssDT.ssReplace("Operation", getOperationType(modStatus));

                bool apiValidation = Convert.ToBoolean(modRow["apiValidation"]);
                bool apiSuccess = Convert.ToBoolean(modRow["apiSuccess"]);
                string apiResponse = Convert.ToString(modRow["apiResponse"]);
                ssDT.ssReplace("apiValidation", apiValidation);
                ssDT.ssReplace("apiSuccess", apiSuccess);
                ssDT.ssReplace("apiResponse", apiResponse);

                // Validation data is attached only to added or updated accounts; removals and
                // primary/secondary switches carry just the API flags.
                if (modStatus == accountModification.statusAdd || modStatus == accountModification.statusUpdate)
                {
                    if (apiSuccess == false)
                    {
                        System.Data.DataTable dtBankValidationAsyncFileUpload = (Session["dtBankValidationAsyncFileUpload"]) as System.Data.DataTable;
                        // Session["dtBankValidationAsyncFileUpload"] must be present here; the
                        // uploaded proof is matched on both the session row ID and BANKCD.
                        DataRow[] drsBankValidationAsyncFileUpload = dtBankValidationAsyncFileUpload.Select(@"ID = '" + escapeSqlValue(Convert.ToString(modRow["ID"])) + @"' AND BANKCD = '" + escapeSqlValue(Convert.ToString(modRow["BANKCD"])) + @"' ");

                        foreach (DataRow drBankValidationAsyncFileUpload in drsBankValidationAsyncFileUpload)
                        {
                            ssDT.ssReplace("Validation", drBankValidationAsyncFileUpload["Validation"]);
                            ssDT.ssReplace("BankValidationFileContent", drBankValidationAsyncFileUpload["fileContent"]);
                            ssDT.ssReplace("BankValidationFileName", drBankValidationAsyncFileUpload["fileName"]);
                            // Only the first matching upload is used. With no match, the
                            // Validation and file columns are left unset.
                            break;
                        }
                    }
                    else
                    {
                        // A successful API check stores a fixed label in place of an uploaded
                        // file.
                        ssDT.ssReplace("Validation", "CashFreeAPI");
                    }
                }
                ssDT.ssUpdate();

            }
        }

        /// <summary>
        /// Saves demat account changes the same way as saveBank, keyed on requestId, DPID and
        /// CLIENTID. Unlike the bank uploads, the upload table here may be absent or empty.
        /// </summary>
        private void saveDP(string requestId)
        {
            System.Data.DataTable dtDP = Session["dtDP"] as System.Data.DataTable;
            DataRow[] dtModifiedDPs = dtDP.Select("modStatus <> 'Available'");
            foreach (DataRow modRow in dtModifiedDPs)
            {
                string modStatus = Convert.ToString(modRow["modStatus"]);

                ssDataFilter ssDF = new ssDataFilter();
                ssDF.TableName = "REKYCMOD_DP";
                ssDF.AddWhere("requestId='" + escapeSqlValue(requestId) + "' AND DPID='" + escapeSqlValue(Convert.ToString(modRow["DPID"])) + "' AND CLIENTID='" + escapeSqlValue(Convert.ToString(modRow["CLIENTID"])) + "'");
                ssDataTable ssDT = ssDF.getDataTable(true);

                // If record exisits then don't save
                if (ssDT.Rows.Count > 0)
                {
                    continue;
                }

                ssDT.ssAppendBlank();

                ssDT.ssReplace("requestId", requestId);
                ssDT.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                ssDT.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                ssDT.ssReplace("TYPE", modRow["TYPE"]);
                ssDT.ssReplace("DPID", modRow["DPID"]);
                ssDT.ssReplace("CLIENTID", modRow["CLIENTID"]);
                ssDT.ssReplace("DPName", modRow["DPName"]);
                ssDT.ssReplace("Operation", getOperationType(modStatus));

                // Session["dtDPClientMasterAsyncFileUpload"] is null-checked and row-counted, so
                // an add or update with no uploaded client master is saved without file columns.
                // The first row whose ID matches is used.
                if ((modStatus == accountModification.statusAdd || modStatus == accountModification.statusUpdate) &&  Session["dtDPClientMasterAsyncFileUpload"] != null)
                {
                    System.Data.DataTable dtDPClientMasterAsyncFileUpload = Session["dtDPClientMasterAsyncFileUpload"] as System.Data.DataTable;
                    if (dtDPClientMasterAsyncFileUpload.Rows.Count > 0)
                    {
                        DataRow[] drDPClientMasterAsyncFileUpload = dtDPClientMasterAsyncFileUpload.Select(@"ID = '" + escapeSqlValue(Convert.ToString(modRow["ID"])) + @"'");
                        foreach (DataRow drDPClientMasterAsyncFileUploadrow in drDPClientMasterAsyncFileUpload)
                        {
                            ssDT.ssReplace("ClientMasterFileContent", drDPClientMasterAsyncFileUploadrow["fileContent"]);
                            ssDT.ssReplace("ClientMasterFileName", drDPClientMasterAsyncFileUploadrow["fileName"]);
                            break;
                        }
                    }
                }

                ssDT.ssUpdate();

            }
        }

        /// <summary>
        /// Has no existence check, so each call appends a further DDPI row for the request and
        /// subcd. The Operation value is the selected item of rblDDPIAdditionRevocation, which must
        /// have a selection, since SelectedItem is dereferenced.
        /// </summary>
        private void saveDDPI(string requestId)
        {
            ssDataFilter ssDF = new ssDataFilter();
            ssDF.TableName = "REKYCMOD_DDPI";
            ssDF.AddWhere("requestId='" + escapeSqlValue(requestId) + "' AND subcd='" + escapeSqlValue(ssApp.oApp.SessionVars.Subcd) + "'");
            ssDataTable ssDT = ssDF.getDataTable(true);
            ssDT.ssAppendBlank();
            ssDT.ssReplace("requestId", requestId);
            ssDT.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
            ssDT.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
            ssDT.ssReplace("Operation", rblDDPIAdditionRevocation.SelectedItem.Value);
            ssDT.ssUpdate();
        }

        /// <summary>
        /// modRow's ModificationValue must hold at least four '#'-separated fields, or the array
        /// indexing throws. Like saveDDPI, it appends a new row on every call.
        /// </summary>
        private void saveSegment(string requestId, DataRow modRow)
        {
            // Example: "NFO#01#I#A" yields system "NFO", co "01", currentStatus "I" and newStatus
            // "A", each trimmed of surrounding spaces.
            string[] arrModValue = Convert.ToString(modRow["ModificationValue"]).Split('#');

            string system = arrModValue[0].Trim();
            string co = arrModValue[1].Trim();
            string currentStatus = arrModValue[2].Trim();
            string newStatus = arrModValue[3].Trim();

            ssDataFilter ssDF = new ssDataFilter();
            ssDF.TableName = "REKYCMOD_Segment";
            ssDF.AddWhere("requestId='" + escapeSqlValue(requestId) + "' AND subcd='" + escapeSqlValue(ssApp.oApp.SessionVars.Subcd) + "'");
            ssDataTable ssDT = ssDF.getDataTable(true);
            ssDT.ssAppendBlank();
            ssDT.ssReplace("requestId", requestId);
            ssDT.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
            ssDT.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
            ssDT.ssReplace("system", system);
            ssDT.ssReplace("co", co);
            ssDT.ssReplace("currentStatus", currentStatus);
            ssDT.ssReplace("newStatus", newStatus);

            // Activating one of the seven listed systems also records the document type from
            // cmbDerivativesIncomeProof and the posted derivativesIncomeProofFile. Other segments
            // and deactivations store only the status fields.
            if (newStatus == Activate && (system == "NFO" || system == "BFO" || system == "CNFO" || system == "CBFO" ||  system == "MCFO" || system == "NFOCOM" || system == "BFOCOM"))
            {
                ssDT.ssReplace("documentType", cmbDerivativesIncomeProof.SelectedItem.Value);

                NameValueCollection derivativesIncomeProofFileInfoFile1 = CommonFunctions.getHttpPostedFileInfo(Request.Files["derivativesIncomeProofFile"]);
                ssDT.ssReplace("documentFileContent", CommonFunctions.setEmptyDefaultValue(derivativesIncomeProofFileInfoFile1["fileContentEncodingDefault"], string.Empty));
                ssDT.ssReplace("documentFileName", CommonFunctions.setEmptyDefaultValue(derivativesIncomeProofFileInfoFile1["fileName"], string.Empty));

                NameValueCollection derivativesIncomeProofFileInfoFile2 = CommonFunctions.getHttpPostedFileInfo(Request.Files["derivativesIncomeProofFile2"]);
                // The second proof file is optional; its columns are written only when the
                // file-info collection has entries.
                if (derivativesIncomeProofFileInfoFile2.Count > 0)
                {
                    ssDT.ssReplace("documentFile2Content", CommonFunctions.setEmptyDefaultValue(derivativesIncomeProofFileInfoFile2["fileContentEncodingDefault"], string.Empty));
                    ssDT.ssReplace("documentFile2Name", CommonFunctions.setEmptyDefaultValue(derivativesIncomeProofFileInfoFile2["fileName"], string.Empty));
                }
            }
            ssDT.ssUpdate();
        }

        /// <summary>
        /// Turns a modStatus constant into the one-letter Operation code stored with bank and DP
        /// rows, for example statusUpdate to "M". Any status that matches none of the six constants
        /// is returned unchanged.
        /// </summary>
        private string getOperationType(string modStatus)
        {
            if (modStatus == accountModification.statusSetPrimary)
                return "P";
            else if (modStatus == accountModification.statusSetSecondary)
                return "S";
            else if (modStatus == accountModification.statusAdd)
                return "A";
            else if (modStatus == accountModification.statusUpdate)
                return "M";
            else if (modStatus == accountModification.statusRemove)
                return "D";
            else if (modStatus == accountModification.statusOptOut)
                return "O";
            else return modStatus;
        }

        #endregion
    }

}
