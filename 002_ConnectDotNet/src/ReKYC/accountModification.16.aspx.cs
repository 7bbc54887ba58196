/*
 * Fills Word templates with the signed-in client's master details and saves requested account
 * changes into per-type modification tables keyed by a request id. The bank and depository saves
 * read change rows kept in session, skip rows still marked Available, and skip any change already
 * stored for the same request and account key. Each remaining change gets a new row carrying a
 * one-letter operation code from getOperationType, plus any proof file taken from session upload
 * tables. The DDPI and segment saves append one row per call from the page controls, and segment
 * activations for derivative or commodity systems also attach uploaded income proof.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Specialized;
using garvaNor;
using ssCommonApp;
using System.Security.Cryptography;
using Connect_DotNet.MSoffice;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        #region Method Declaration & Definition
        /// <summary>
        /// Replaces each ##token## with the session name and UCC, then with values from the first
        /// row of getMastData. If getMastData returns no rows, Rows[0] throws before any master
        /// value is written. Convert.ToString turns DBNull into an empty string, so missing columns
        /// blank out their tokens instead of leaving them in the document.
        /// </summary>
        void replaceMastTableVariables(Microsoft.Office.Interop.Word.Document newDocument)
        {
            WordAppServices.FindAndReplace(newDocument, "##Name##", ssApp.oApp.SessionVars.UserFullName);
            WordAppServices.FindAndReplace(newDocument, "##UCC##", ssApp.oApp.SessionVars.UserName);
            DataTable dtMast = getMastData();
            string UID = Convert.ToString(dtMast.Rows[0]["UID"]);
            WordAppServices.FindAndReplace(newDocument, "##UID##", UID);
            // Keeps only the last four characters when the UID is longer than four. For example,
            // "123456789012" becomes "9012", while "12" or an empty UID is used as it is.
            string lastFourUID = UID.Length <= 4 ? UID : UID.Substring(UID.Length - 4);
            WordAppServices.FindAndReplace(newDocument, "##lastFourUID##", lastFourUID);
            WordAppServices.FindAndReplace(newDocument, "##DESCR##", Convert.ToString(dtMast.Rows[0]["DESCR"]));
            WordAppServices.FindAndReplace(newDocument, "##NSE_ALIAS##", Convert.ToString(dtMast.Rows[0]["NSE_ALIAS"]));
            WordAppServices.FindAndReplace(newDocument, "##ADD1##", Convert.ToString(dtMast.Rows[0]["ADD1"]));
            WordAppServices.FindAndReplace(newDocument, "##ADD2##", Convert.ToString(dtMast.Rows[0]["ADD2"]));
            WordAppServices.FindAndReplace(newDocument, "##ADD3##", Convert.ToString(dtMast.Rows[0]["ADD3"]));
            WordAppServices.FindAndReplace(newDocument, "##CITY##", Convert.ToString(dtMast.Rows[0]["CITY"]));
            WordAppServices.FindAndReplace(newDocument, "##PIN##", Convert.ToString(dtMast.Rows[0]["PIN"]));
            WordAppServices.FindAndReplace(newDocument, "##STATE##", Convert.ToString(dtMast.Rows[0]["STATE"]));
            WordAppServices.FindAndReplace(newDocument, "##COUNTRY##", Convert.ToString(dtMast.Rows[0]["COUNTRY"]));
            // A null or empty birth date prints as "NA" and is never parsed. Any other value is
            // formatted, so 7 March 1990 prints as "07-03-1990".
            string dt = "NA";
            if (!String.IsNullOrEmpty(Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"])))
            {
                dt = Convert.ToDateTime(dtMast.Rows[0]["BIRTH_DATE"]).ToString("dd-MM-yyyy");
            }
            WordAppServices.FindAndReplace(newDocument, "##BIRTH_DATE##", dt);
            WordAppServices.FindAndReplace(newDocument, "##PAN_NO##", Convert.ToString(dtMast.Rows[0]["PAN_NO"]));
            WordAppServices.FindAndReplace(newDocument, "##AnnIncome##", Convert.ToString(dtMast.Rows[0]["AnnIncome"]));
            WordAppServices.FindAndReplace(newDocument, "##GENDER##", Convert.ToString(dtMast.Rows[0]["GENDER"]));
            WordAppServices.FindAndReplace(newDocument, "##email##", Convert.ToString(dtMast.Rows[0]["email"]));
            WordAppServices.FindAndReplace(newDocument, "##emailStat##", Convert.ToString(dtMast.Rows[0]["emailStat"]));
            WordAppServices.FindAndReplace(newDocument, "##cc1##", Convert.ToString(dtMast.Rows[0]["cc1"]));
            WordAppServices.FindAndReplace(newDocument, "##cc1Stat##", Convert.ToString(dtMast.Rows[0]["cc1Stat"]));
            WordAppServices.FindAndReplace(newDocument, "##cc2##", Convert.ToString(dtMast.Rows[0]["cc2"]));
            WordAppServices.FindAndReplace(newDocument, "##cc2Stat##", Convert.ToString(dtMast.Rows[0]["cc2Stat"]));
            WordAppServices.FindAndReplace(newDocument, "##mobileno##", Convert.ToString(dtMast.Rows[0]["mobileno"]));
            WordAppServices.FindAndReplace(newDocument, "##mobStat##", Convert.ToString(dtMast.Rows[0]["mobStat"]));
            WordAppServices.FindAndReplace(newDocument, "##mobileno1##", Convert.ToString(dtMast.Rows[0]["mobileno1"]));
            WordAppServices.FindAndReplace(newDocument, "##mob1Stat##", Convert.ToString(dtMast.Rows[0]["mob1Stat"]));
            WordAppServices.FindAndReplace(newDocument, "##mobileno2##", Convert.ToString(dtMast.Rows[0]["mobileno2"]));
            WordAppServices.FindAndReplace(newDocument, "##mob2Stat##", Convert.ToString(dtMast.Rows[0]["mob2Stat"]));
        }
        /// <summary>
        /// A whitespace-only string returns null instead of an empty array, and a null argument
        /// throws on Trim. Otherwise the text is converted with the machine's default ANSI code
        /// page on .NET Framework.
        /// </summary>
        private byte[] getBytesFromEncodingDefault(string encodingDefaultFileContent)
        {
            if (String.IsNullOrEmpty(encodingDefaultFileContent.Trim()))
            {
                return null;
            }
            else
            {
                return System.Text.Encoding.Default.GetBytes(encodingDefaultFileContent);
            }

        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside a single-quoted literal in the where
        /// clauses below, so O'Brien becomes O''Brien. A null value passes through unchanged.
        /// </summary>
        string escapeSqlValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
        /// <summary>
        /// Saves each changed bank row once per request. The session table "dtBanks" must exist,
        /// because a null dt makes Select throw.
        /// </summary>
        void saveBank(string requestId)
        {
            DataTable dt = Session["dtBanks"] as DataTable;
            DataRow[] drsMod = dt.Select("modStatus <> 'Available'");
            foreach (DataRow bankModRow in drsMod)
            {
                string modStatus = Convert.ToString(bankModRow["modStatus"]);

                garvaNor.ssDataFilter dataMod = new garvaNor.ssDataFilter();
                dataMod.TableName = "REKYCMOD_BANK";
                // The key is request plus bank code plus account number, so one account appears at
                // most once per request.
                dataMod.AddWhere("requestId='" + escapeSqlValue(requestId) + "' AND BANKCD='" + escapeSqlValue(Convert.ToString(bankModRow["BANKCD"])) + "' AND ACNO='" + escapeSqlValue(Convert.ToString(bankModRow["ACNO"])) + "'");
                ssDataTable mod1113 = dataMod.getDataTable(true);
                // A row that already exists means this change was saved by an earlier call for the
                // same request, so it is skipped and a repeated submit adds no duplicates.
                if (mod1113.Rows.Count > 0)
                {
                    continue;
                }


                // The fetched table is empty at this point, and it is reused as the target for the
                // new row that ssUpdate writes.
                garvaNor.ssDataTable mod = mod1113;

                mod.ssAppendBlank();
                mod.ssReplace("requestId", requestId);
                mod.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                mod.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                mod.ssReplace("BANKCD", bankModRow["BANKCD"]);
                mod.ssReplace("TYPE", bankModRow["TYPE"]);
                mod.ssReplace("BANK", bankModRow["BANK"]);
                mod.ssReplace("MICR", bankModRow["MICR"]);
                mod.ssReplace("RTGS", bankModRow["RTGS"]);
                // The session column CLIENTNAME is stored as ACNAME.
                mod.ssReplace("ACNAME", bankModRow["CLIENTNAME"]);
                mod.ssReplace("ACNO", bankModRow["ACNO"]);
                mod.ssReplace("Operation", getOperationType(modStatus));

                // Convert.ToBoolean throws if these columns hold DBNull or text other than a
                // boolean, so every changed row needs them filled.
                bool apiValidation = Convert.ToBoolean(bankModRow["apiValidation"]);
                bool apiSuccess = Convert.ToBoolean(bankModRow["apiSuccess"]);
                string apiResponse = Convert.ToString(bankModRow["apiResponse"]);
                mod.ssReplace("apiValidation", apiValidation);
                mod.ssReplace("apiSuccess", apiSuccess);
                mod.ssReplace("apiResponse", apiResponse);

                // Validation details are recorded only for added or updated accounts. Removals and
                // primary or secondary switches carry only the operation code.
                if ((modStatus == statusAdd || modStatus == statusUpdate))
                {
                    if (!apiSuccess)
                    {
                        // When the API check failed, this session upload table must be present,
                        // because there is no null check before Select. Only the first upload that
                        // matches both ID and BANKCD is used, and if none match the three
                        // validation fields stay unset.
                        DataTable dtBankValidationAsyncFileUpload = Session["dtBankValidationAsyncFileUpload"] as DataTable;
                        DataRow[] drsBankValidationAsyncFileUploadRow = dtBankValidationAsyncFileUpload.Select("ID = '" + Convert.ToString(bankModRow["ID"]) + "' AND BANKCD = '" + Convert.ToString(bankModRow["BANKCD"]) + "' ");
                        foreach (DataRow drsBankValidationAsyncFileUpload in drsBankValidationAsyncFileUploadRow)
                        {
                            mod.ssReplace("Validation", drsBankValidationAsyncFileUpload["Validation"]);
                            mod.ssReplace("BankValidationFileContent", drsBankValidationAsyncFileUpload["fileContent"]);
                            mod.ssReplace("BankValidationFileName", drsBankValidationAsyncFileUpload["fileName"]);
                            break;
                        }
                    }
                    else
                    {
                        // A successful API check records "CashFreeAPI" as the validation method in
                        // place of a file.
                        mod.ssReplace("Validation", "CashFreeAPI");
                    }
                }

                mod.ssUpdate();
            }
        }
        /// <summary>
        /// Mirrors saveBank for depository rows kept in session "dtDP", keyed by request, DPID and
        /// CLIENTID.
        /// </summary>
        void saveDP(string requestId)
        {
            DataTable dt = Session["dtDP"] as DataTable;
            DataRow[] drsMod = dt.Select("modStatus <> 'Available'");
            foreach (DataRow dpModrow in drsMod)
            {
                string modStatus = Convert.ToString(dpModrow["modStatus"]);

                garvaNor.ssDataFilter dataMod = new garvaNor.ssDataFilter();
                dataMod.TableName = "REKYCMOD_DP";
                dataMod.AddWhere("requestId='" + escapeSqlValue(requestId) + "' AND DPID='" + escapeSqlValue(Convert.ToString(dpModrow["DPID"])) + "' AND CLIENTID='" + escapeSqlValue(Convert.ToString(dpModrow["CLIENTID"])) + "'");
                ssDataTable mod1113 = dataMod.getDataTable(true);
                if (mod1113.Rows.Count > 0)
                {
                    continue;
                }


                garvaNor.ssDataTable mod = mod1113;

                mod.ssAppendBlank();
                mod.ssReplace("requestId", requestId);
                mod.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
                mod.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
                mod.ssReplace("TYPE", dpModrow["TYPE"]);
                mod.ssReplace("DPID", dpModrow["DPID"]);
                mod.ssReplace("CLIENTID", dpModrow["CLIENTID"]);
                mod.ssReplace("DPName", dpModrow["DPName"]);
                mod.ssReplace("Operation", getOperationType(modStatus));

                // Unlike the bank path, the client master upload is optional: an absent or empty
                // session table saves the row without a file.
                if ((modStatus == statusAdd || modStatus == statusUpdate) && Session["dtDPClientMasterAsyncFileUpload"] != null)
                {
                    DataTable dtDPClientMasterAsyncFileUpload = Session["dtDPClientMasterAsyncFileUpload"] as DataTable;
                    if (dtDPClientMasterAsyncFileUpload.Rows.Count > 0)
                    {
                        // Uploads are matched by ID alone, and only the first match is stored.
                        DataRow[] drsDPClientMasterAsyncFileUpload = dtDPClientMasterAsyncFileUpload.Select("ID = '" + Convert.ToString(dpModrow["ID"]) + "'");
                        foreach (DataRow drDPClientMasterAsyncFileUpload in drsDPClientMasterAsyncFileUpload)
                        {
                            mod.ssReplace("ClientMasterFileContent", drDPClientMasterAsyncFileUpload["fileContent"]);
                            mod.ssReplace("ClientMasterFileName", drDPClientMasterAsyncFileUpload["fileName"]);
                            break;
                        }
                    }

                }

                mod.ssUpdate();
            }
        }
        /// <summary>
        /// Appends one DDPI row for the current request and subcd. It has no duplicate check, so
        /// each call adds another row, and a radio list with no selection makes SelectedItem null
        /// and throws.
        /// </summary>
        void saveDDPI(string requestId)
        {
            garvaNor.ssDataFilter dataMod = new garvaNor.ssDataFilter();
            dataMod.TableName = "REKYCMOD_DDPI";
            dataMod.AddWhere("requestId='" + escapeSqlValue(requestId) + "' AND subcd='" + escapeSqlValue(ssApp.oApp.SessionVars.Subcd) + "'");
            garvaNor.ssDataTable mod = dataMod.getDataTable(true);
            mod.ssAppendBlank();
            mod.ssReplace("requestId", requestId);
            mod.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
            mod.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
            mod.ssReplace("Operation", rblDDPIAdditionRevocation.SelectedItem.Value);
            mod.ssUpdate();
        }
        /// <summary>
        /// Splits ModificationValue on "#" into system, co, current status and new status, trimming
        /// each part. For example, "NFO # 01 # x # y" gives "NFO", "01", "x" and "y". Fewer than
        /// four parts throw IndexOutOfRangeException, and extra parts are ignored. Like saveDDPI,
        /// every call appends a new row.
        /// </summary>
        void saveSegment(string requestId, DataRow modRow)
        {
            string[] separatingStrings = { "#" };
            string[] values = Convert.ToString(modRow["ModificationValue"]).Split(separatingStrings, StringSplitOptions.None);
            string system = values[0].Trim();
            string co = values[1].Trim();
            string currentStatus = values[2].Trim();
            string newStatus = values[3].Trim();
            garvaNor.ssDataFilter dataMod = new garvaNor.ssDataFilter();
            dataMod.TableName = "REKYCMOD_Segment";
            dataMod.AddWhere("requestId='" + escapeSqlValue(requestId) + "' AND subcd='" + escapeSqlValue(ssApp.oApp.SessionVars.Subcd) + "'");
            garvaNor.ssDataTable mod = dataMod.getDataTable(true);
            mod.ssAppendBlank();
            mod.ssReplace("requestId", requestId);
            mod.ssReplace("subcd", ssApp.oApp.SessionVars.Subcd);
            mod.ssReplace("ucc", ssApp.oApp.SessionVars.UserName);
            mod.ssReplace("system", system);
            mod.ssReplace("co", co);
            mod.ssReplace("currentStatus", currentStatus);
            mod.ssReplace("newStatus", newStatus);
            //Active and below are F&O or Commodity codes
            if (newStatus == Activate && (system == "NFO" || system == "BFO" || system == "CNFO" || system == "CBFO" || system == "MCFO" || system == "NFOCOM" || system == "BFOCOM"))
            {
                // The income-proof type comes from the dropdown, so an item must be selected
                // whenever a listed system is being activated.
                mod.ssReplace("documentType", cmbDerivativesIncomeProof.SelectedItem.Value);

                NameValueCollection derivativesIncomeProofFileData = getHttpPostedFileInfo("derivativesIncomeProofFile");
                // The first proof file's content and name are passed through setEmptyDefaultValue
                // with string.Empty as the fallback.
                mod.ssReplace("documentFileContent", setEmptyDefaultValue(derivativesIncomeProofFileData["fileContentEncodingDefault"], string.Empty));
                mod.ssReplace("documentFileName", setEmptyDefaultValue(derivativesIncomeProofFileData["fileName"], string.Empty));


                NameValueCollection derivativesIncomeProofFile2Data = getHttpPostedFileInfo("derivativesIncomeProofFile2");
                // The second proof file is optional, and its columns are written only when the
                // posted-file data has entries.
                if (derivativesIncomeProofFile2Data.Count > 0)
                {
                    mod.ssReplace("documentFile2Content", setEmptyDefaultValue(derivativesIncomeProofFile2Data["fileContentEncodingDefault"], string.Empty));
                    mod.ssReplace("documentFile2Name", setEmptyDefaultValue(derivativesIncomeProofFile2Data["fileName"], string.Empty));
                }
            }

            mod.ssUpdate();
        }
        /// <summary>
        /// Maps a status constant to its stored code: P for primary, S for secondary, A for add, M
        /// for update, D for remove and O for opt-out. Checks run in order and the first match
        /// wins. Any other status, including an unknown one, is returned unchanged and stored as
        /// the Operation value.
        /// </summary>
        string getOperationType(string modStatus)
        {
            if (modStatus == statusSetPrimary) return "P";
            if (modStatus == statusSetSecondary) return "S";
            if (modStatus == statusAdd) return "A";
            if (modStatus == statusUpdate) return "M";
            if (modStatus == statusRemove) return "D";
            if (modStatus == statusOptOut) return "O";
            return modStatus;
        }
        #endregion
    }
}
