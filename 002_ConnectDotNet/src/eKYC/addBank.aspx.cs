/*
 * Collects the bank account for the eKYC request whose id is held in session and saves it to
 * EKYC_Banks, verifying it either through CashFreeBankVerificationAPI or through an uploaded
 * cheque or passbook file. Page_Load reads the id and calls bindData on every request; on first
 * load bindData chooses the verification mode and prefills any saved bank row. btnFindBank_Click
 * fills the branch dropdown by IFSC through bindBanks and getBanksDt. The async upload handler
 * puts the file in Session["dtBankVerificationFile"], which btnContinueClick_Click reads and
 * clears in file mode. Continue then writes the bank row and, unless API verification failed,
 * advances the step and redirects.
 */
using AjaxControlToolkit;
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web.UI;

namespace Connect_DotNet.eKYC
{
    public partial class addBank : Page
    {
        /// <summary>
        /// Set from session at the start of every request, because each request gets a new page
        /// instance; all handlers below query by it.
        /// </summary>
        string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect(string) ends the response, so when the session has no id nothing
            // after this check runs.
            ekycId = Convert.ToString(Session["ekycId"]);
            if (String.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");

            // Called on postbacks too, so the header fields are filled before any click handler
            // runs; only the prefill inside bindData is limited to the first load.
            bindData();
        }
        private void bindData()
        {
            ssDataTable dt = eKYCfunctions.getEkycRequestDt(ekycId);
            // The request row is required: every later step reads its step, name and birth date.
            if (dt.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            ssDataTable dtBank = ssFunctions.getDataTable(table: "EKYC_Banks", sqlCondition: "ekycId=@ekycId",
                paramList: new Dictionary<string, object>() { { "@ekycId", ekycId } });

            if (!Page.IsPostBack)
            {
                // The bank-row count is passed as "" rather than "0" when no bank row exists yet.
                eKYCfunctions.redirectToLastPage(Response, Convert.ToString(dt.Rows[0]["step"]), Request.RawUrl, dtBank.Rows.Count < 1 ? "" : Convert.ToString(dtBank.Rows.Count));

                // The chosen mode is stored in hdnBankValidation so that btnContinueClick_Click
                // can read it on postback: "API" hides the file-upload block and shows the terms
                // block, and "" does the reverse.
                bool isBankVerificationUsingAPI = CashFreeBankVerificationAPI.isBankVerificationUsingAPI();
                if (isBankVerificationUsingAPI)
                {
                    hdnBankValidation.Value = "API";
                    divBankValidation.Style.Add("display", "none");
                    divTerms.Style.Add("display", "block");
                }
                else
                {
                    hdnBankValidation.Value = "";
                    divBankValidation.Style.Add("display", "block");
                    divTerms.Style.Add("display", "none");
                }

                if (dtBank.Rows.Count > 0)
                {
                    // The saved account number goes into the first account field only; the confirm
                    // field is left empty.
                    txtBankIFSC.Value = Convert.ToString(dtBank.Rows[0]["RTGS"]).Trim();
                    txtBankAccountNumber.Value = Convert.ToString(dtBank.Rows[0]["acNo"]).Trim();
                    selectBankVerificationType.Value = Convert.ToString(dtBank.Rows[0]["verification"]).Trim();

                    // The dropdown value is rebuilt in the same "BANKCD#RTGS#MICR" form that
                    // getBanksDt builds as dataValue. It is selected only if the fresh list still
                    // has that exact item, which avoids an exception from SelectedValue.
                    bindBanks(Convert.ToString(dtBank.Rows[0]["RTGS"]).Trim());
                    string selectedBankValue = Convert.ToString(dtBank.Rows[0]["bankcd"]).Trim() + "#"
                        + Convert.ToString(dtBank.Rows[0]["RTGS"]).Trim() + "#"
                        + Convert.ToString(dtBank.Rows[0]["MICR"]).Trim();
                    if (cmbBanks.Items.FindByValue(selectedBankValue) != null)
                        cmbBanks.SelectedValue = selectedBankValue;
                    // The manual-entry fields are filled as well, for when bindBanks finds no
                    // branch and shows manual entry instead.
                    txtBank.Value = Convert.ToString(dtBank.Rows[0]["bank"]).Trim();
                    txtBankMICR.Value = Convert.ToString(dtBank.Rows[0]["MICR"]).Trim();
                }
            }
            // The middle name and its leading space are added only when it is non-empty, so "A",
            // "", "C" gives "A C". This text is later saved as the account name.
            hFullName.InnerHtml = Convert.ToString(dt.Rows[0]["firstName"]) + (String.IsNullOrEmpty(Convert.ToString(dt.Rows[0]["middleName"])) ? null : " " + Convert.ToString(dt.Rows[0]["middleName"])) + " " + Convert.ToString(dt.Rows[0]["lastName"]);
            // Birthdate must convert to DateTime, otherwise this line throws.
            spanDOB.InnerHtml = Convert.ToDateTime(dt.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy");
            spanMobile.InnerHtml = Convert.ToString(dt.Rows[0]["mobile"]);
            spanEmail.InnerHtml = Convert.ToString(dt.Rows[0]["email"]);
        }
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            ssDataTable dt = eKYCfunctions.getEkycRequestDt(ekycId);
            // With no request row the user is sent back to the same URL, where bindData handles
            // the missing row.
            if (dt.Rows.Count < 1)
                Response.Redirect(Request.RawUrl);


            // These defaults come from the manual-entry fields and are used when no dropdown item
            // is selected.
            string BANKCD = "";
            string bankName = txtBank.Value;
            string RTGS = txtBankIFSC.Value;
            string MICR = txtBankMICR.Value;

            if (cmbBanks.SelectedItem != null)
                if (!string.IsNullOrEmpty(cmbBanks.SelectedItem.Value))
                {
                    // The value "BANKCD#RTGS#MICR" is split by position. The text "DESCR | MICR:x
                    // | BRANCH" keeps only the part before the first '|', which is the bank name.
                    string[] arr = cmbBanks.SelectedItem.Value.Split('#');
                    BANKCD = arr[0];
                    bankName = cmbBanks.SelectedItem.Text.Split('|')[0].Trim();
                    RTGS = arr[1];
                    MICR = arr[2];
                }

            // This relies on bindData having filled hFullName during Page_Load, which runs before
            // postback event handlers.
            string bankAccountName = hFullName.InnerHtml;
            bool apiValidationDone = hdnBankValidation.Value == "API";
            bool apiValidationSuccess = false;
            string apiErrorMsg = "";
            string apiResponse = "";

            string verification = "";
            string verificationFileName = "";
            string verificationFileContent = "";


            // In API mode this value is replaced with "CashFreeAPI".
            verification = selectBankVerificationType.Value;

            ssDataTable dtBank = ssFunctions.getDataTable(table: "EKYC_Banks", sqlCondition: "ekycId=@ekycId",
                paramList: new Dictionary<string, object>() { { "@ekycId", ekycId } });


            if (apiValidationDone)
            {
                verification = "CashFreeAPI";

                try
                {
                    // A stored API response is reused only when the earlier call succeeded, the
                    // response is non-empty, and the account number and IFSC match the current
                    // input. Otherwise apiResponse stays "" and the API is called again.
                    if (dtBank.Rows.Count > 0)
                        apiResponse = Convert.ToBoolean(dtBank.Rows[0]["apiSuccess"]) && Convert.ToString(dtBank.Rows[0]["acNo"]).Trim() == txtConfirmBankAccountNumber.Value
                            && Convert.ToString(dtBank.Rows[0]["RTGS"]).Trim() == RTGS && !string.IsNullOrEmpty(Convert.ToString(dtBank.Rows[0]["apiResponse"]).Trim())
                            ? Convert.ToString(dtBank.Rows[0]["apiResponse"]) : "";


                    CashFreeBankVerificationAPI bankCashFreeAPI = new CashFreeBankVerificationAPI();
                    // Either a new call is made or the saved response is reloaded into the object;
                    // in both cases apiSuccess and errorMessage are then read from it.
                    if (String.IsNullOrEmpty(apiResponse))
                        apiResponse = bankCashFreeAPI.BankVerificationV2(txtConfirmBankAccountNumber.Value, RTGS, "EKYC", ekycId);
                    else
                        bankCashFreeAPI.SetBankVerificationDataV2(apiResponse);
                    apiValidationSuccess = bankCashFreeAPI.apiSuccess;
                    apiErrorMsg = bankCashFreeAPI.errorMessage;
                    if (apiValidationSuccess)
                    {
                        // On success the MICR and bank name from the API replace the form values,
                        // and BANKCD is looked up in BANKMAST by IFSC plus MICR. It becomes ""
                        // when no branch matches.
                        MICR = bankCashFreeAPI.micr;
                        bankName = bankCashFreeAPI.bank_name;

                        DataTable dt2 = getBanksDt(RTGS, MICR);
                        if (dt2.Rows.Count > 0)
                            BANKCD = Convert.ToString(dt2.Rows[0]["BANKCD"]);
                        else
                            BANKCD = "";
                        apiErrorMsg = "Bank Account Verification Successful";
                    }
                    else
                    {
                        apiErrorMsg = "Bank Account verification failed! " + apiErrorMsg;
                    }
                }
                catch (Exception)
                {
                    // Any exception from the API path counts as a failed verification, and the row
                    // is still saved below with apiSuccess false.
                    apiErrorMsg = "Error in Bank verification!";
                    apiValidationSuccess = false;
                }
            }
            else
            {
                DataTable dtBankVerificationFile = Session["dtBankVerificationFile"] as DataTable;
                // The uploaded file is taken out of session and removed at once, so each upload
                // serves a single Continue; another Continue needs a new upload.
                Session["dtBankVerificationFile"] = null;
                if (dtBankVerificationFile == null || dtBankVerificationFile.Rows.Count < 1)
                {
                    // The client validator is called with an empty file name so that it shows its
                    // missing-file message; nothing is saved.
                    ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "Message", "validateFileExtensionByFileName('', 'Bank verification file(Canceled Cheque/Passbook 1st Page)', 'JPG,PNG,JPEG');", true);
                    return;
                }
                verificationFileName = Convert.ToString(dtBankVerificationFile.Rows[0]["fileName"]);
                verificationFileContent = Convert.ToString(dtBankVerificationFile.Rows[0]["fileContent"]);
            }


            if (dtBank.Rows.Count < 1)
            {
                // A new row is created with ekycId only when the request has no bank row yet.
                dtBank.ssAppendBlank();
                dtBank.ssReplace("ekycId", ekycId);
            }

            // All fields are written in both modes. The account number comes from the confirm
            // field, and unused fields are stored as "".
            dtBank.ssReplace("bankcd", BANKCD);
            dtBank.ssReplace("bank", bankName);
            dtBank.ssReplace("RTGS", RTGS);
            dtBank.ssReplace("MICR", MICR);
            dtBank.ssReplace("acName", bankAccountName);
            dtBank.ssReplace("acNo", txtConfirmBankAccountNumber.Value);
            dtBank.ssReplace("verification", verification);
            dtBank.ssReplace("verificationFileName", verificationFileName);
            dtBank.ssReplace("verificationFileContent", verificationFileContent);
            dtBank.ssReplace("apiValidation", apiValidationDone);
            dtBank.ssReplace("apiSuccess", apiValidationSuccess);
            dtBank.ssReplace("apiResponse", apiResponse);
            dtBank.ssUpdate();

            // After a failed API verification the row is already saved, and the page stays open
            // with the error shown in a modal.
            if (apiValidationDone && !apiValidationSuccess)
            {
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "Message", "alertModal('Error', '" + apiErrorMsg + "');", true);
            }
            else
            {
                string redirectPage = eKYCfunctions.getRedirectPage(Convert.ToString(dt.Rows[0]["step"]));
                // The step moves forward only from "Profile" to "Added Bank"; from any other step
                // the target page comes from the current step.
                if (Convert.ToString(dt.Rows[0]["step"]) == "Profile")
                {
                    dt.ssReplace("step", "Added Bank");
                    dt.ssUpdate();

                    redirectPage = eKYCfunctions.getRedirectPage("Added Bank");
                }

                if (apiValidationDone & apiValidationSuccess)
                {
                    Response.Redirect(redirectPage);
                }
                else Response.Redirect(redirectPage);
            }
        }
        protected void btnFindBank_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtBankIFSC.Value))
            {
                bindBanks(txtBankIFSC.Value);
            }
            // The loading modal is hidden even when the IFSC is empty and no lookup runs.
            ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
        }

        /// <summary>
        /// Returns the BANKMAST branches for an IFSC, optionally narrowed by MICR. dataText and
        /// dataValue are built in SQL for the dropdown, and rows with an empty BANKCD are excluded.
        /// </summary>
        DataTable getBanksDt(string IFSC, string MICR = "")
        {
            // The MICR condition and its parameter are added only when MICR is non-empty, so the
            // SQL and the parameter list stay in step.
            string qryMICR = String.IsNullOrEmpty(MICR) ? "" : "AND MICRNO=@MICR ";
            string sQuery = @"SELECT 
                                    LTRIM(RTRIM(DESCR))+' | MICR:'+LTRIM(RTRIM(MICRNO))+' | '+LTRIM(RTRIM(BRANCH)) as dataText,
                                    LTRIM(RTRIM(BANKCD))+'#'+LTRIM(RTRIM(RTGS))+'#'+LTRIM(RTRIM(MICRNO)) as dataValue,
                                    LTRIM(RTRIM(BANKCD)) as BANKCD,
                                    LTRIM(RTRIM(DESCR)) as BANK, 
                                    LTRIM(RTRIM(MICRNO)) as MICR, 
                                    LTRIM(RTRIM(RTGS)) as RTGS
                            FROM " + ssApp.oApp.SessionVars.cDbName + @"..BANKMAST
                            WHERE BANKCD<>'' AND RTGS=@IFSC " + qryMICR + @"
                            ORDER BY DESCR,RTGS";

            using (SqlCommand cmd = new SqlCommand(sQuery, ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@IFSC", IFSC);
                if (!String.IsNullOrEmpty(MICR))
                    cmd.Parameters.AddWithValue("@MICR", MICR);
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                // SqlDataAdapter.Fill opens the shared connection if it is closed and closes it
                // again afterwards.
                da.Fill(dt);
                return dt;
            }
        }
        /// <summary>
        /// Shows the dropdown when the IFSC has branches, and otherwise shows the manual bank and
        /// MICR entry fields.
        /// </summary>
        void bindBanks(string IFSC, string MICR = "")
        {
            DataTable dt = getBanksDt(IFSC, MICR);
            if (dt.Rows.Count > 0)
            {
                divSelectBank.Style.Add("display", "block");
                divEnterBankDetails.Style.Add("display", "none");

                cmbBanks.Visible = true;
                cmbBanks.DataSource = dt;
                cmbBanks.DataTextField = "dataText";
                cmbBanks.DataValueField = "dataValue";
                cmbBanks.DataBind();
            }
            else
            {
                divSelectBank.Style.Add("display", "none");
                divEnterBankDetails.Style.Add("display", "block");
            }
        }

        protected void bankVerificationAsyncFile_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            // Without a file an alert is shown and the persisted store is cleared, so no file is
            // kept.
            if (!bankVerificationAsyncFile.HasFile)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "alert('Please select Bank verification file (Canceled Cheque/Passbook 1st Page)!');", true);
                bankVerificationAsyncFile.ClearAllFilesFromPersistedStore();
                return;
            }

            // The session entry is cleared before it is read, so a new one-row table is always
            // built and only the latest upload is kept.
            Session["dtBankVerificationFile"] = null;

            DataTable dt = Session["dtBankVerificationFile"] as DataTable;
            if (dt == null)
            {
                dt = new DataTable();
                dt.Clear();
                dt.Columns.Add("acNo");
                dt.Columns.Add("fileContent");
                dt.Columns.Add("fileName");
            }


            Byte[] byteRead = bankVerificationAsyncFile.FileBytes;
            string fileName = bankVerificationAsyncFile.FileName;

            string cWebIniFile = "shrdbms_web.ini";
            INIFile objIni = new INIFile(cWebIniFile);
            // The temporary folder is BASE_FOLDER from the [KYC] section of shrdbms_web.ini plus
            // "\eKYC\temp". The yyyyMMddHHmmssffff prefix makes names differ down to
            // ten-thousandths of a second.
            string sBaseFolder = objIni.Read("KYC", "BASE_FOLDER");
            string sPath = CommonFunctions.getFolder(sBaseFolder + "\\eKYC\\temp");
            string sFullPath = sPath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(fileName);
            // PDFs are written to disk only long enough for pdfModification.IsPdfValid to check
            // them, and the file is deleted before the result is used. Files with other extensions
            // skip this check.
            if (Path.GetExtension(sFullPath).ToLower() == ".pdf".ToLower())
            {
                File.WriteAllBytes(sFullPath, byteRead);
                bool isValidatedPdf = pdfModification.IsPdfValid(sFullPath);
                File.Delete(sFullPath);
                if (!isValidatedPdf)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "alert('The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file for bank verification. Encrypted or corrupted files cannot be processed');", true);
                    bankVerificationAsyncFile.ClearAllFilesFromPersistedStore();
                    return;
                }
            }

            DataRow dr = dt.NewRow();
            // The first account-number field is recorded here, and the bytes are stored as text
            // using Encoding.Default. btnContinueClick_Click reads fileName and fileContent from
            // this row.
            dr["acNo"] = txtBankAccountNumber.Value;
            dr["fileContent"] = System.Text.Encoding.Default.GetString(byteRead);
            dr["fileName"] = fileName;
            dt.Rows.Add(dr);
            Session.Add("dtBankVerificationFile", dt);
            bankVerificationAsyncFile.ClearAllFilesFromPersistedStore();
        }
    }
}
