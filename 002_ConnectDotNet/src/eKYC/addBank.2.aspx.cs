/*
 * Handles the bank-account step of an eKYC request whose id is kept in session. On first load it
 * refills the form from the saved bank row and shows the applicant's name, birth date, mobile and
 * email; the Find button lists branches for a typed IFSC in a dropdown. On Continue it takes bank
 * code, name, IFSC and MICR from the dropdown or the free-text fields. It then either verifies the
 * account through the verification API, reusing a stored response when account and IFSC are
 * unchanged, or takes a file staged in session by the upload handler. The result is written to the
 * request's EKYC_Banks row, the step moves on from Profile, and the page redirects. With API
 * validation off, the upload must finish before Continue, because Continue reads and clears the
 * session table the upload fills.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using garvaNor;

namespace Connect_DotNet.eKYC
{
    public partial class addBank : System.Web.UI.Page
    {
        /// <summary>
        /// Set from session on every request in Page_Load, so the Continue, Find and upload
        /// handlers that run later in the same request all see the same id.
        /// </summary>
        string ekycId = "";

        protected void Page_Load(object sender, EventArgs e)
        {

            // Convert.ToString turns a missing session entry into an empty string, so the check
            // below catches both an absent id and a blank one.
            ekycId = Convert.ToString(Session["ekycId"]);
            if (string.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");

            // Runs on postbacks too, so the request row is rechecked and the header labels are
            // refilled each time; only the form fields are limited to the first load.
            bindData();
        }

        private void bindData()
        {
            //-------redirect/ get EKYCdetails-------
            ssDataTable oTable = eKYCfunctions.getEkycRequestDt(ekycId);
            // No request row for this id leaves nothing to edit, so the applicant is sent back to
            // start the request again.
            if (oTable.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            //---Banks
            ssDataTable oTableBanks = garvaNor.ssFunctions.getDataTable("EKYC_Banks",
               "ekycId=@ekycId",
                new Dictionary<string, object>() { { "@ekycId", ekycId } },
               "");

            // Limiting this block to the first load keeps the user's edits to the IFSC, account
            // fields and dropdown from being overwritten on postback.
            if (!Page.IsPostBack)
            {
                //-------redirect to last page-------
                eKYCfunctions.redirectToLastPage(Response,
                        Convert.ToString(oTable.Rows[0]["step"]),
                        Request.RawUrl,
                        oTableBanks.Rows.Count < 1 ? "" : Convert.ToString(oTableBanks.Rows.Count)
                    );


                //----validations Page-------
                bool isBankVerificationUsingAPI = CashFreeBankVerificationAPI.isBankVerificationUsingAPI();
                // The hidden field carries the mode to Continue: "API" hides the file-upload
                // section and shows the terms, and an empty value shows the upload section
                // instead.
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

                // Only the first saved bank row is used to refill the form.
                if (oTableBanks.Rows.Count > 0)
                {
                    txtBankIFSC.Value = Convert.ToString(oTableBanks.Rows[0]["RTGS"]).Trim();
                    txtBankAccountNumber.Value = Convert.ToString(oTableBanks.Rows[0]["acNo"]).Trim();
                    selectBankVerificationType.Value = Convert.ToString(oTableBanks.Rows[0]["verification"]).Trim();
                    // The dropdown must be bound for this IFSC before a saved choice can be
                    // selected, since it holds only rows for that IFSC.
                    bindBanks(Convert.ToString(oTableBanks.Rows[0]["RTGS"]).Trim());
                    // Rebuilds the value in the same form as dataValue in getBanksDt, e.g. bankcd
                    // "12", RTGS "ABCD0001234" and MICR "400000001" give
                    // "12#ABCD0001234#400000001".
                    string savedBankValue = Convert.ToString(oTableBanks.Rows[0]["bankcd"]).Trim() + "#"
                        + Convert.ToString(oTableBanks.Rows[0]["RTGS"]).Trim() + "#" + Convert.ToString(oTableBanks.Rows[0]["MICR"]).Trim();
                    // Selecting only when the value is listed avoids the exception SelectedValue
                    // throws for an unknown value, e.g. when the branch master no longer has that
                    // row.
                    if (cmbBanks.Items.FindByValue(savedBankValue) != null)
                        cmbBanks.SelectedValue = savedBankValue;
                    txtBank.Value = Convert.ToString(oTableBanks.Rows[0]["bank"]).Trim();
                    txtBankMICR.Value = Convert.ToString(oTableBanks.Rows[0]["MICR"]).Trim();
                }
            }

            // A space and the middle name are added only when one exists, e.g. "A", "", "C" gives
            // "A C" and "A", "B", "C" gives "A B C"; Continue saves this text as acName.
            hFullName.InnerHtml = Convert.ToString(oTable.Rows[0]["firstName"]) +
                (string.IsNullOrEmpty(Convert.ToString(oTable.Rows[0]["middleName"])) ? "" : " " + Convert.ToString(oTable.Rows[0]["middleName"])) +
                " " + Convert.ToString(oTable.Rows[0]["lastName"]);

            // Shown as day-month-year, e.g. 5 March 1990 becomes 05-03-1990.
            spanDOB.InnerHtml = Convert.ToDateTime(oTable.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy");
            spanMobile.InnerHtml = Convert.ToString(oTable.Rows[0]["mobile"]);
            spanEmail.InnerHtml = Convert.ToString(oTable.Rows[0]["email"]);
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            //-------redirect/ get EKYCdetails-------
            ssDataTable oTable = eKYCfunctions.getEkycRequestDt(ekycId);
            // Reloading the same URL lets bindData route the user when the request row has gone.
            if (oTable.Rows.Count < 1)
                Response.Redirect(Request.RawUrl);

            // These defaults come from the manual-entry fields, used when the IFSC lookup found no
            // branch; bankCd then stays empty.
            string bankCd = "";
            string bankName = txtBank.Value;
            string RTGS = txtBankIFSC.Value;
            string MICR = txtBankMICR.Value;

            if (cmbBanks.SelectedItem != null)
            {
                // An empty value means nothing was chosen. The value splits as code#IFSC#MICR, and
                // the text before the first "|" is the bank description, since dataText is "DESCR
                // | MICR:... | BRANCH".
                if (!string.IsNullOrEmpty(cmbBanks.SelectedItem.Value))
                {
                    string[] bankDetails = cmbBanks.SelectedItem.Value.Split('#');
                    bankCd = bankDetails[0];
                    bankName = cmbBanks.SelectedItem.Text.Split('|')[0].Trim();
                    RTGS = bankDetails[1];
                    MICR = bankDetails[2];
                }
            }

            //---Banks 
            string personName = hFullName.InnerHtml;
            // The mode comes from the hidden field set on first load, not from a fresh check of
            // the API setting.
            bool apiValidation = hdnBankValidation.Value == "API";
            bool apiSuccess = false;
            string apiResponse = "";
            string apiErrorMessage = "";

            // In file mode the verification type is the user's choice from the select; API mode
            // overwrites it below.
            string verification = selectBankVerificationType.Value;
            string verificationFileName = "";
            string verificationFileContent = "";

            ssDataTable oTableBanks = garvaNor.ssFunctions.getDataTable("EKYC_Banks",
               "ekycId=@ekycId",
                new Dictionary<string, object>() { { "@ekycId", ekycId } },
               "");

            if (apiValidation)
            {
                verification = "CashFreeAPI";

                try
                {
                    #region APICall

                    // A stored response is reused only if the last call succeeded, the stored acNo
                    // equals the confirmed account, the stored RTGS equals the current IFSC, and
                    // the response is not blank; otherwise the empty string forces a new API call.
                    if (oTableBanks.Rows.Count > 0)
                    {
                        apiResponse = (Convert.ToBoolean(oTableBanks.Rows[0]["apiSuccess"]) &&
                                    Convert.ToString(oTableBanks.Rows[0]["acNo"]).Trim() == txtConfirmBankAccountNumber.Value &&
                                    Convert.ToString(oTableBanks.Rows[0]["RTGS"]).Trim() == RTGS &&
                                    !string.IsNullOrEmpty(Convert.ToString(oTableBanks.Rows[0]["apiResponse"]).Trim()))
                                ? Convert.ToString(oTableBanks.Rows[0]["apiResponse"]) : "";
                    }

                    CashFreeBankVerificationAPI cashFreeBankVerificationAPI = new CashFreeBankVerificationAPI();
                    // Either calls the API with the confirmed account, IFSC, "EKYC" and ekycId, or
                    // loads the stored response into the object; after either path the object
                    // holds apiSuccess, errorMessage, micr and bank_name.
                    if (string.IsNullOrEmpty(apiResponse))
                        apiResponse = cashFreeBankVerificationAPI.BankVerificationV2(txtConfirmBankAccountNumber.Value, RTGS, "EKYC", ekycId);
                    else
                        cashFreeBankVerificationAPI.SetBankVerificationDataV2(apiResponse);

                    apiSuccess = cashFreeBankVerificationAPI.apiSuccess;
                    apiErrorMessage = cashFreeBankVerificationAPI.errorMessage;

                    if (apiSuccess)
                    {
                        // On success the API's MICR and bank name replace the form values, and the
                        // bank code is looked up again by IFSC and MICR, left empty when no master
                        // row matches.
                        MICR = cashFreeBankVerificationAPI.micr;
                        bankName = cashFreeBankVerificationAPI.bank_name ;
                        //---getBankDetails
                        DataTable bankData = getBanksDt(RTGS, MICR);
                        if (bankData.Rows.Count > 0)
                            bankCd = Convert.ToString(bankData.Rows[0]["BANKCD"]);
                        else
                            bankCd = "";

                        apiErrorMessage = "Bank Account Verification Successful";
                    }
                    else
                    {
                        // The API's own message is prefixed here and shown in the alert after the
                        // save.
                        apiErrorMessage = "Bank Account verification failed! " + apiErrorMessage;
                    }
                    #endregion
                }
                catch (Exception)
                {
                    // Any exception, including one from the bank lookup, counts as a failed
                    // verification; the save below still runs with apiSuccess false.
                    apiErrorMessage = "Error in Bank verification!";
                    apiSuccess = false;
                }
            }
            else
            {
                #region Banlk account verification file
                // The staged file is taken and the session entry cleared at once, so each upload
                // serves one Continue attempt and a retry needs a new upload.
                DataTable dtBankVerificationFile = Session["dtBankVerificationFile"] as DataTable;
                Session["dtBankVerificationFile"] = null;

                // With no staged file, client script runs validateFileExtensionByFileName with an
                // empty name, and the return skips both the save and the redirect.
                if (dtBankVerificationFile == null || dtBankVerificationFile.Rows.Count < 1)
                {
                    ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "Message",
                    "validateFileExtensionByFileName('', 'Bank verification file(Canceled Cheque/Passbook 1st Page)', "
                        + "'JPG,PNG,JPEG');", true);
                    return;
                }

                // Only the first row is read; the upload handler stages exactly one.
                verificationFileName = Convert.ToString(dtBankVerificationFile.Rows[0]["fileName"]);
                verificationFileContent = Convert.ToString(dtBankVerificationFile.Rows[0]["fileContent"]);
                #endregion
            }

            //----Continue
            if (oTableBanks.Rows.Count < 1)
            {
                // The first save appends a new row keyed by ekycId; later saves overwrite the
                // existing row.
                oTableBanks.ssAppendBlank();
                oTableBanks.ssReplace("ekycId", ekycId);
            }

            // All fields are written even when API verification failed, so a failed attempt is
            // stored with apiSuccess false and will not be reused on the next Continue.
            oTableBanks.ssReplace("bankcd", bankCd);
            oTableBanks.ssReplace("bank", bankName);
            oTableBanks.ssReplace("RTGS", RTGS);
            oTableBanks.ssReplace("MICR", MICR);
            oTableBanks.ssReplace("acName", personName);
            oTableBanks.ssReplace("acNo", txtConfirmBankAccountNumber.Value);
            oTableBanks.ssReplace("verification", verification);
            oTableBanks.ssReplace("verificationFileName", verificationFileName);
            oTableBanks.ssReplace("verificationFileContent", verificationFileContent);

            oTableBanks.ssReplace("apiValidation", apiValidation);
            oTableBanks.ssReplace("apiSuccess", apiSuccess);
            oTableBanks.ssReplace("apiResponse", apiResponse);
            oTableBanks.ssUpdate();

            // On API failure the user stays on the page; the message is JavaScript-encoded so
            // quotes in the API text cannot break the alert script.
            if (apiValidation && !apiSuccess)
            {
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "Message",
                    "alertModal('Error', '" + System.Web.HttpUtility.JavaScriptStringEncode(apiErrorMessage) + "');", true);
            }
            else
            {
                // The step moves forward only from Profile: it is saved as "Added Bank" and the
                // target is worked out for that step. Any other step keeps its own target, so a
                // later step is not moved back.
                string redirectPage = eKYCfunctions.getRedirectPage(Convert.ToString(oTable.Rows[0]["step"]));
                if (Convert.ToString(oTable.Rows[0]["step"]) == "Profile")
                {
                    oTable.ssReplace("step", "Added Bank");
                    oTable.ssUpdate();
                    redirectPage = eKYCfunctions.getRedirectPage("Added Bank");
                }

                if (apiValidation && apiSuccess)
                {
                    Response.Redirect(redirectPage);
                }
                else
                    Response.Redirect(redirectPage);
            }
        }

        /// <summary>
        /// Binds branches only when an IFSC was typed, but always hides the loading modal shown on
        /// the client.
        /// </summary>
        protected void btnFindBank_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtBankIFSC.Value))
            {
                bindBanks(txtBankIFSC.Value);
            }

            ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "Message", "$('#modalLoading').modal('hide');", true);
        }

        /// <summary>
        /// Reads BANKMAST in the database named in the session variables, keeping rows with a
        /// non-blank BANKCD and the given RTGS, plus the MICR when one is passed. dataValue joins
        /// trimmed code, IFSC and MICR with '#', the format read back in bindData and Continue.
        /// </summary>
        private DataTable getBanksDt(string IFSC, string MICR = "")
        {
            // The MICR clause and its parameter are added together; with an empty MICR only the
            // IFSC filters, so several branches can match.
            string micrCondition = string.IsNullOrEmpty(MICR) ? "" : "AND MICRNO=@MICR ";
            string sql = @"SELECT 
                                    LTRIM(RTRIM(DESCR))+' | MICR:'+LTRIM(RTRIM(MICRNO))+' | '+LTRIM(RTRIM(BRANCH)) as dataText,
                                    LTRIM(RTRIM(BANKCD))+'#'+LTRIM(RTRIM(RTGS))+'#'+LTRIM(RTRIM(MICRNO)) as dataValue,
                                    LTRIM(RTRIM(BANKCD)) as BANKCD,
                                    LTRIM(RTRIM(DESCR)) as BANK, 
                                    LTRIM(RTRIM(MICRNO)) as MICR, 
                                    LTRIM(RTRIM(RTGS)) as RTGS
                            FROM " + ssApp.oApp.SessionVars.cDbName + @"..BANKMAST
                            WHERE BANKCD<>'' AND RTGS=@IFSC " + micrCondition + @"
                            ORDER BY DESCR,RTGS";

            // Uses the shared application connection; SqlDataAdapter.Fill opens it if closed and
            // closes it again afterwards, and only the command is disposed here.
            using (SqlCommand cmd = new SqlCommand(sql, ssConnApp.oApp.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@IFSC", IFSC);
                if (!string.IsNullOrEmpty(MICR))
                    cmd.Parameters.AddWithValue("@MICR", MICR);

                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                da.Fill(dt);

                return dt;
            }
        }

        /// <summary>
        /// With no match the page switches to manual entry of bank name and MICR instead of the
        /// dropdown.
        /// </summary>
        private void bindBanks(string IFSC, string MICR = "")
        {
            DataTable bankData = getBanksDt(IFSC, MICR);

            if (bankData.Rows.Count > 0)
            {
                divSelectBank.Style.Add("display", "block");
                divEnterBankDetails.Style.Add("display", "none");
                cmbBanks.Visible = true;
                cmbBanks.DataSource = bankData;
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

        protected void bankVerificationAsyncFile_UploadedComplete(object sender, AjaxControlToolkit.AsyncFileUploadEventArgs e)
        {
            // With no file, an alert is shown and the persisted store cleared, so nothing is
            // staged.
            if (!bankVerificationAsyncFile.HasFile)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(),
                   "alert", "alert('Please select Bank verification file (Canceled Cheque/Passbook 1st Page)!');",
                       true);
                bankVerificationAsyncFile.ClearAllFilesFromPersistedStore();
            }
            else
            {
                // Any earlier staged file is dropped here, so a new table is built on every upload
                // and holds exactly one row.
                Session["dtBankVerificationFile"] = null;

                DataTable dtUploadedFilesList = Session["dtBankVerificationFile"] as DataTable;
                if (dtUploadedFilesList == null)
                {
                    dtUploadedFilesList = new DataTable();
                    dtUploadedFilesList.Clear();

                    dtUploadedFilesList.Columns.Add("acNo");
                    dtUploadedFilesList.Columns.Add("fileContent");
                    dtUploadedFilesList.Columns.Add("fileName");
                }

                //-------get Bank verification file details--------
                Byte[] uploadedFileByteArray = bankVerificationAsyncFile.FileBytes;
                string uploadedFileName = bankVerificationAsyncFile.FileName;

                //EKYC FilePath------
                INIFile objREADINIFile = new INIFile("shrdbms_web.ini");
                string sBASE_FOLDER = objREADINIFile.Read("KYC", "BASE_FOLDER");

                // The temp path is the BASE_FOLDER read from the KYC section of the ini file plus
                // \eKYC\temp; a timestamp down to ten-thousandths of a second is prefixed, and the
                // client path is stripped from the file name.
                string filePath = CommonFunctions.getFolder(sBASE_FOLDER + "\\eKYC\\temp") + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + System.IO.Path.GetFileName(uploadedFileName);

                //-------Check PDF file---------
                if (System.IO.Path.GetExtension(filePath).ToLower() == ".pdf".ToLower())
                {
                    // A PDF is written to disk only long enough for the validator to read it and
                    // is then deleted; other extensions skip this check.
                    System.IO.File.WriteAllBytes(filePath, uploadedFileByteArray);
                    bool isPdfValid = pdfModification.IsPdfValid(filePath);
                    System.IO.File.Delete(filePath);
                    // A rejected PDF stages nothing, so a later Continue in file mode reports the
                    // missing file.
                    if (!isPdfValid)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(),
                               "alert", "alert('The uploaded PDF file appears to be either corrupted or encrypted!" +
                               @" Please upload a valid, unencrypted PDF file for bank verification. Encrypted or corrupted files cannot be processed');",
                                   true);
                        bankVerificationAsyncFile.ClearAllFilesFromPersistedStore();
                        return;
                    }
                }

                DataRow drFile = dtUploadedFilesList.NewRow();
                // The account comes from the first account field, not the confirmation field.
                drFile["acNo"] = txtBankAccountNumber.Value;
                // The bytes are turned into text with Encoding.Default, the system's default code
                // page; Continue saves this string as verificationFileContent.
                drFile["fileContent"] = System.Text.Encoding.Default.GetString(uploadedFileByteArray);
                drFile["fileName"] = uploadedFileName;
                dtUploadedFilesList.Rows.Add(drFile);
                // Session.Add replaces any existing entry under this key.
                Session.Add("dtBankVerificationFile", dtUploadedFilesList);
                bankVerificationAsyncFile.ClearAllFilesFromPersistedStore();
            }
        }
    }
}
