/*
 * Handles the server side of an account modification request, driven by hidden fields and AJAX
 * postbacks from the page's client script. Mobile and e-mail changes run in two phases: the first
 * stores a six-digit code and the new value in session and sends the code, and the second compares
 * the typed code with the stored one before the client script adds the request. Bank lookup binds
 * the bank list from the bank master by branch code, and in API mode it verifies the account,
 * caching the result in session so the same account and branch code skip a second call. Each
 * upload handler appends a row to its own session DataTable, so the uploads build up over the
 * session. Every user message is sent back as a startup script that calls the page's modal
 * functions.
 */
using AjaxControlToolkit;
using Connect_DotNet.eKYC;
using System;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Text;
using garvaNor;
using System.Web.Script.Serialization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        public int nomCount = 0;

        /// <summary>
        /// Binds every bank master row for the typed branch code first, so a list is shown even
        /// when API verification is off, skipped or fails. In API mode, with an account number
        /// present, the list may later be narrowed to the rows that also match the MICR the API
        /// returns.
        /// </summary>
        protected void btnFindBank_Click(object sender, EventArgs e)
        {
            // With an empty branch code nothing is bound or verified, and no message is shown.
            if (!string.IsNullOrEmpty(txtBankIFSC.Value))
            {
                cmbBanks.Visible = true;
                cmbBanks.DataSource = getBanksDt(txtBankIFSC.Value);
                cmbBanks.DataTextField = "dataText";
                cmbBanks.DataValueField = "BANKCD";
                cmbBanks.DataBind();

                // API verification runs only when the hidden validation field holds the API mode
                // value and an account number has been typed.
                bool isAPI = (hdnBankValidation.Value == "CashFreeAPI");
                if (isAPI && !string.IsNullOrEmpty(txtBankAcNo.Value))
                {
                    bool apiSuccess = false;
                    string errorMessage = "";
                    string encResultResponse = "";
                    string resultResponse = "";
                    string bankMicr = "";
                    string bankName = "";
                    string bankCode = "";
                    string accountHolderName = "";

                    try
                    {
                        //bypass expensive API call if a bank verify API session is already set
                        string stringBankVerificationAPIdata = Convert.ToString(Session["BankVerificationAPIdata"]);
                        // Session cache layout, split on '|': 0 bank code, 1 bank name, 2 branch
                        // code, 3 MICR, 4 account number, 5 account holder name, 6 Base64 of the
                        // raw API response.
                        CashFreeBankVerificationAPI cashFreeBankVerificationAPI;

                        // The cache is reused only when both the account number (index 4) and the
                        // branch code (index 2) equal the current inputs. Any other pair falls
                        // through to a fresh API call, which overwrites the cache on success.
                        if (!string.IsNullOrEmpty(stringBankVerificationAPIdata) && isAPI)
                        {
                            string[] bankAPIdatas = stringBankVerificationAPIdata.Split('|');
                            if ((bankAPIdatas[4] == txtBankAcNo.Value) && (bankAPIdatas[2] == txtBankIFSC.Value))
                            {
                                //get message from API response saved in Session API data
                                encResultResponse = Encoding.UTF8.GetString(Convert.FromBase64String(bankAPIdatas[6]));
                                // Replays the message stored in the cached raw response, so the
                                // user sees the same text as on the first verification. It falls
                                // back to a fixed text when that message is empty.
                                errorMessage = CashFreeBankVerificationAPI.getBankVerificationValue(encResultResponse, "message");
                                if (string.IsNullOrEmpty(errorMessage))
                                    errorMessage = "Bank Account is valid";

                                // The early return keeps the unfiltered list bound above, because
                                // a cache hit does not re-run the MICR query.
                                alertVerificationAddBankSuccessModal(bankAPIdatas[1], errorMessage);
                                return;
                            }
                        }

                        //API call for Bank verify
                        cashFreeBankVerificationAPI = new CashFreeBankVerificationAPI();
                        // The request type and the session's Subcd are passed along with the
                        // account number and branch code; the result flag, error text and bank
                        // details are then read from the object's properties.
                        resultResponse = cashFreeBankVerificationAPI.BankVerificationV2(txtBankAcNo.Value, txtBankIFSC.Value, reqTypeREKYCMOD, ssApp.oApp.SessionVars.Subcd);
                        apiSuccess = cashFreeBankVerificationAPI.apiSuccess;
                        errorMessage = cashFreeBankVerificationAPI.errorMessage;

                        if (apiSuccess)
                        {
                            bankMicr = cashFreeBankVerificationAPI.micr;
                            bankName = cashFreeBankVerificationAPI.bank_name;
                            accountHolderName = cashFreeBankVerificationAPI.name_at_bank;

                            // Re-queries with the MICR the API returned, so only rows with both
                            // the branch code and that MICR stay in the list. If no row matches,
                            // the earlier unfiltered binding stays and bankCode stays empty, but
                            // the result is still cached as a success.
                            DataTable dt = getBanksDt(txtBankIFSC.Value, bankMicr);
                            if (dt.Rows.Count > 0)
                            {
                                bankCode = Convert.ToString(dt.Rows[0]["BANKCD"]);
                                cmbBanks.DataSource = dt;
                                cmbBanks.DataTextField = "dataText";
                                cmbBanks.DataValueField = "BANKCD";
                                cmbBanks.DataBind();
                            }
                        }
                        else
                        {
                            // The API's own error text is kept after the fixed prefix, for example
                            // "Bank Account verification failed! " followed by the reason.
                            errorMessage = "Bank Account verification failed! " + errorMessage;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception, including one from the bank master query, ends as this
                        // generic message and takes the failure path below.
                        errorMessage = "Error in Bank verification!";
                        apiSuccess = false;
                    }

                    if (apiSuccess)
                    {
                        // Written only on success, in the seven-field order that the cache check
                        // above reads back. The raw response is Base64-encoded so that any '|'
                        // inside it cannot shift the fields after the split.
                        string stringBankVerificationAPIdata = bankCode + "|" + bankName + "|" + txtBankIFSC.Value + "|" + bankMicr + "|" + txtBankAcNo.Value + "|" + accountHolderName +"|"+ Convert.ToBase64String(Encoding.UTF8.GetBytes(resultResponse));
                        Session["BankVerificationAPIdata"] = stringBankVerificationAPIdata;
                        errorMessage = "Bank Account Validation Successful";

                        alertVerificationAddBankSuccessModal(bankName, errorMessage);
                    }
                    else
                    {
                        // JavaScriptStringEncode escapes quotes and line breaks, so an API message
                        // cannot end the single-quoted JavaScript string early.
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Error', '" + HttpUtility.JavaScriptStringEncode(errorMessage) + "');", true);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the success modal and, two seconds later, hands the client a label for the new
        /// bank row. For example, bank "XYZ BANK", branch code "ABCD0123456" and account "123" give
        /// "Add Bank: XYZ BANK- ABCD0123456 | AcNo -123".
        /// </summary>
        private void alertVerificationAddBankSuccessModal(string bank, string apiMessage)
        {
            string bankText = "Add Bank: " + bank + "- " + txtBankIFSC.Value + " | AcNo -" + txtBankAcNo.Value; 
            string verifyThenAddBankScript = "setTimeout(function() {verificationThenAddBank('" + HttpUtility.JavaScriptStringEncode(bankText) + "'); }, 2000);";
            // Every handler registers under the same type and key, "Message". ScriptManager
            // registers a given type and key only once per response, so the first script
            // registered wins.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Success', '" + HttpUtility.JavaScriptStringEncode(apiMessage) + "');" + verifyThenAddBankScript, true);
        }

        /// <summary>
        /// Returns trimmed bank master rows for one branch code, plus a MICR match when one is
        /// given. The display column dataText joins name, branch code and MICR with '|', for
        /// example "XYZ BANK|ABCD0123456|400000000".
        /// </summary>
        private DataTable getBanksDt(string RTGS, string MICR="")
        {
            string micrFilter = "";
            if (!string.IsNullOrEmpty(MICR))
                micrFilter = " AND MICRNO=@MICR";
            // The database name comes from session variables and is joined into the text. The
            // branch code and MICR values are bound as parameters.
            string sql = @"SELECT 
                                    LTRIM(RTRIM(DESCR))+'|'+LTRIM(RTRIM(RTGS))+'|'+LTRIM(RTRIM(MICRNO)) as dataText,
                                    LTRIM(RTRIM(BANKCD)) as BANKCD,
                                    LTRIM(RTRIM(DESCR)) as BANK, 
                                    LTRIM(RTRIM(MICRNO)) as MICR, 
                                    LTRIM(RTRIM(RTGS)) as RTGS
                            FROM " + ssApp.oApp.SessionVars.cDbName + @"..BANKMAST
                            WHERE BANKCD<>'' AND RTGS=@RTGS "+micrFilter+@"
                            ORDER BY DESCR,RTGS";
            SqlDataAdapter da = new SqlDataAdapter(sql, ssConnApp.oApp.oDbEngine.oConnection);
            // A null branch code is sent as an empty string, not DBNull.
            da.SelectCommand.Parameters.AddWithValue("@RTGS", RTGS ?? "");
            if (!string.IsNullOrEmpty(MICR))
                da.SelectCommand.Parameters.AddWithValue("@MICR", MICR);
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt;
        }



        /// <summary>
        /// Reads the base folder from the KYC section of the INI file and resolves the ReKYC
        /// modification templates folder through getFolder. It then returns the named file's whole
        /// text, and File.ReadAllText throws if the file is missing.
        /// </summary>
        private string getReKYCTemplateContent(String templateFileName)
        {
            INIFile ini = new INIFile("shrdbms_web.ini");
            string baseFolderPath = ini.Read("KYC", "BASE_FOLDER");
            string folder = CommonFunctions.getFolder(baseFolderPath + "\\ReKYC\\Modification\\Templates");
            return File.ReadAllText(folder + "\\" + templateFileName);
        }


        /// <summary>
        /// The hidden field picks the phase: sentOTP issues and sends a code, and validateOTP
        /// checks it. Any other value does nothing.
        /// </summary>
        protected void btnUpdateMobile_Click(object sender, EventArgs e)
        {
            // Hides the send button and shows the OTP box so the next postback comes from the
            // validation step.
            if (hdnBtnUpdateMobileClicked.Value == sentOTP)
            {
                btnSendMobileOTP.Style.Add("display", displayNone);
                txtMobileOTP.Style.Add("display", displayBlock);

                // The mobile and e-mail handlers store their codes under session keys of their own.
                string OTP = CommonFunctions.GenerateOTP(6);
                Session["mobileOTP"] = OTP;
                Session["mobileOTPTries"] = 0;
                Session["newMobile"] = txtMobile.Value;

                // The broker name is the trimmed descr of company '01' in the admin database's
                // colist table, and it fills the BrokerName placeholder.
                string BrokerName = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + @"..colist", "descr", "co='01'").Trim();

                // Passes true here and false in the e-mail handler when loading the same REKYC_OTP
                // template.
                string templateContent = eKYCfunctions.getMsgTemplate("REKYC_OTP", true);
                templateContent = eKYCfunctions.replaceTemplateVar(templateContent, "BrokerName", BrokerName);
                templateContent = eKYCfunctions.replaceTemplateVar(templateContent, "OTP", OTP);
                templateContent = eKYCfunctions.replaceTemplateVar(templateContent, "Name", ssApp.oApp.SessionVars.UserFullName.ToUpper());
                templateContent = eKYCfunctions.replaceTemplateVar(templateContent, "SUBCD", ssApp.oApp.SessionVars.Subcd);
                templateContent = eKYCfunctions.replaceTemplateVar(templateContent, "UCC", ssApp.oApp.SessionVars.UserName);

                // The DLT content id for the template is sent along with the SMS text.
                string dltTemplateId = eKYCfunctions.getSMSTemplateDLTCID("REKYC_OTP");

                CommonFunctions.sendInstantSMS(Convert.ToString(Session["newMobile"]), templateContent, dltTemplateId);
            }
            else if (hdnBtnUpdateMobileClicked.Value == validateOTP)
            {
                // Also rejects when no code is stored, so an empty entry cannot match an empty or
                // expired session value.
                if (txtMobileOTP.Value != Convert.ToString(Session["mobileOTP"]) || string.IsNullOrEmpty(Convert.ToString(Session["mobileOTP"])))
                {
                    Session["mobileOTPTries"] = Convert.ToInt32(Session["mobileOTPTries"]) + 1;
                    if (Convert.ToInt32(Session["mobileOTPTries"]) >= 3) Session["mobileOTP"] = null;
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Error: Update Mobile', 'Invalid OTP entered!');", true);
                }
                else
                {
                    // Clears the code after one successful match, so the same code cannot confirm
                    // a second request.
                    Session["mobileOTP"] = null;

                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "addUpdateMobileRequest();", true);
                }
            }
        }

        /// <summary>
        /// Records an uploaded nominee document against a nominee number taken from the hidden mode
        /// fields. In update mode, a hidden value that is not numeric makes Convert.ToInt32 throw.
        /// </summary>
        protected void nomDocAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            // The message is registered from an AsyncFileUpload callback.
            if (!nomDocAsyncFileUpload.HasFile)
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alert('Please select File!');", true);
            }
            else
            {
                int nomineeNo = 0;
                // In add mode the number is one past the hidden add value, for example "2" gives
                // 3, and an empty value gives 4. In update mode it is the hidden modification type
                // value, and any other mode leaves 0.
                if (hdnNomineeMode.Value == statusAdd) nomineeNo = (string.IsNullOrEmpty(hdnAddNomineeValue.Value) ? 4 : (Convert.ToInt32(hdnAddNomineeValue.Value) + 1));
                else if (hdnNomineeMode.Value == statusUpdate) nomineeNo = Convert.ToInt32(hdnModTypeValue.Value);

                // The table lives in session, so each upload adds a row to the rows of earlier
                // uploads. Repeat uploads for the same nominee are not replaced.
                DataTable dt = Session["dtNomDocFilesUpload"] as DataTable;
                if (dt == null)
                {
                    dt = new DataTable();
                    dt.Clear();
                    dt.Columns.Add("nomineeNo");
                    dt.Columns.Add("mode");
                    dt.Columns.Add("fileContent");
                    dt.Columns.Add("fileName");
                }

                // adding data in the DataTable:
                DataRow row = dt.NewRow();
                row["nomineeNo"] = nomineeNo;
                row["mode"] = hdnNomineeMode.Value;
                // The bytes are stored as text decoded with the server's default code page, so
                // whatever reads this column has to encode it back with Encoding.Default.
                row["fileContent"] = System.Text.Encoding.Default.GetString(nomDocAsyncFileUpload.FileBytes);
                row["fileName"] = nomDocAsyncFileUpload.FileName;
                dt.Rows.Add(row);
                // Session.Add stores the table again under the same key, replacing the earlier
                // entry with the same table object.
                Session.Add("dtNomDocFilesUpload", dt);

                //after upload remove asynfileupload files, otherwise it will be exception in next upload from same session
                nomDocAsyncFileUpload.ClearAllFilesFromPersistedStore();
            }
        }


        /// <summary>
        /// Same flow as the nominee document handler, but rows go to the guardian documents table
        /// in session, under the same nominee numbering.
        /// </summary>
        protected void nomMinorGuardianDocAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            if (!nomMinorGuardianDocAsyncFileUpload.HasFile)
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alert('Please select Guardian Doc File!');", true);
            }
            else
            {
                int nomineeNo = 0;
                // Same numbering as the nominee document upload, so a guardian document and its
                // nominee's document get the same nominee number.
                if (hdnNomineeMode.Value == statusAdd) nomineeNo = (string.IsNullOrEmpty(hdnAddNomineeValue.Value) ? 4 : (Convert.ToInt32(hdnAddNomineeValue.Value) + 1));
                else if (hdnNomineeMode.Value == statusUpdate) nomineeNo = Convert.ToInt32(hdnModTypeValue.Value);

                DataTable dt = Session["dtNomGuardianDocFilesUpload"] as DataTable;
                if (dt == null)
                {
                    dt = new DataTable();
                    dt.Clear();
                    dt.Columns.Add("nomineeNo");
                    dt.Columns.Add("mode");
                    dt.Columns.Add("fileContent");
                    dt.Columns.Add("fileName");
                }

                // adding data in the DataTable:
                DataRow row = dt.NewRow();
                row["nomineeNo"] = nomineeNo;
                row["mode"] = hdnNomineeMode.Value;
                row["fileContent"] = System.Text.Encoding.Default.GetString(nomMinorGuardianDocAsyncFileUpload.FileBytes);
                row["fileName"] = nomMinorGuardianDocAsyncFileUpload.FileName;
                dt.Rows.Add(row);
                Session.Add("dtNomGuardianDocFilesUpload", dt);

                //after upload remove asynfileupload files, otherwise it will be exception in next upload from same session
                nomMinorGuardianDocAsyncFileUpload.ClearAllFilesFromPersistedStore();
            }
        }

        /// <summary>
        /// Two phases like the mobile handler: the first stores the code and the new address and
        /// sends the code by e-mail, and the second checks the typed code.
        /// </summary>
        protected void btnUpdateEmail_Click(object sender, EventArgs e)
        {
            if (hdnBtnUpdateEmailClicked.Value == sentOTP)
            {
                btnSendEmailOTP.Style.Add("display", displayNone);
                txtEmailOTP.Style.Add("display", displayBlock);

                string OTP = CommonFunctions.GenerateOTP(6);
                Session["emailOTP"] = OTP;
                Session["emailOTPTries"] = 0;

                string BrokerName = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + @"..colist", "descr", "co='01'").Trim();

                string templateContent = eKYCfunctions.getMsgTemplate("REKYC_OTP", false);
                templateContent = eKYCfunctions.replaceTemplateVar(templateContent, "BrokerName", BrokerName);
                templateContent = eKYCfunctions.replaceTemplateVar(templateContent, "OTP", OTP);
                templateContent = eKYCfunctions.replaceTemplateVar(templateContent, "SUBCD", ssApp.oApp.SessionVars.Subcd);
                templateContent = eKYCfunctions.replaceTemplateVar(templateContent, "UCC", ssApp.oApp.SessionVars.UserName);
                templateContent = eKYCfunctions.replaceTemplateVar(templateContent, "Name", ssApp.oApp.SessionVars.UserFullName.ToUpper());

                // The address is stored before sending, and the mail goes to the stored value.
                Session["newEmail"] = txtEmail.Value;

                CommonFunctions.sendInstantEmail("Email ID change request", templateContent, Convert.ToString(Session["newEmail"]));
            }
            else if (hdnBtnUpdateEmailClicked.Value == validateOTP)
            {
                // Rejects when no code is stored or the typed code differs. On a match the code is
                // cleared and the client adds the e-mail request.
                if (txtEmailOTP.Value != Convert.ToString(Session["emailOTP"]) || string.IsNullOrEmpty(Convert.ToString(Session["emailOTP"])))
                {
                    Session["emailOTPTries"] = Convert.ToInt32(Session["emailOTPTries"]) + 1;
                    if (Convert.ToInt32(Session["emailOTPTries"]) >= 3) Session["emailOTP"] = null;
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "alertModal('Error: Update Email', 'Invalid OTP entered!');", true);
                }
                else
                {
                    Session["emailOTP"] = null;

                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Message", "addUpdatEmailRequest();", true);
                }
            }
        }


        /// <summary>
        /// Stores a depository client master document keyed by DP id plus client id. When no file
        /// is present, nothing is stored and no message is shown.
        /// </summary>
        protected void dpClientMasterAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            if (!dpClientMasterAsyncFileUpload.HasFile)
            {
            }
            else
            {
                // The key is a plain concatenation, for example "AB123" and "4567" give
                // "AB1234567", so different splits of the same characters give the same ID.
                string ID = txtDPID.Value + txtDPClientID.Value;

                // Rows build up in session across uploads, and mode is always statusAdd.
                DataTable dt = Session["dtDPClientMasterAsyncFileUpload"] as DataTable;
                if (dt == null)
                {
                    dt = new DataTable();
                    dt.Clear();
                    dt.Columns.Add("ID");
                    dt.Columns.Add("DPID");
                    dt.Columns.Add("CLIENTID");
                    dt.Columns.Add("mode");
                    dt.Columns.Add("fileContent");
                    dt.Columns.Add("fileName");
                }

                // adding data in the DataTable:
                DataRow row = dt.NewRow();
                row["ID"] = ID;
                row["mode"] = statusAdd;
                row["DPID"] = txtDPID.Value;
                row["CLIENTID"] = txtDPClientID.Value;
                // Decoded with the default code page, as in the nominee uploads.
                row["fileContent"] = System.Text.Encoding.Default.GetString(dpClientMasterAsyncFileUpload.FileBytes);
                row["fileName"] = dpClientMasterAsyncFileUpload.FileName;
                dt.Rows.Add(row);
                Session.Add("dtDPClientMasterAsyncFileUpload", dt);

                //after upload remove asynfileupload files, otherwise it will be exception in next upload from same session
                dpClientMasterAsyncFileUpload.ClearAllFilesFromPersistedStore();
            }
        }

        /// <summary>
        /// Stores a bank proof document with the account details taken from the form at upload
        /// time. There is no HasFile check, so the row is added whatever the upload state.
        /// </summary>
        protected void bankValidationAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            DataTable dt = Session["dtBankValidationAsyncFileUpload"] as DataTable;
            if (dt == null)
            {
                dt = new DataTable();
                dt.Clear();
                dt.Columns.Add("ID");
                dt.Columns.Add("ACNO");
                dt.Columns.Add("TYPE");
                dt.Columns.Add("BANKCD");
                dt.Columns.Add("mode");
                dt.Columns.Add("Validation");
                dt.Columns.Add("fileContent");
                dt.Columns.Add("fileName");
            }

            // adding data in the DataTable:
            DataRow row = dt.NewRow();
            // The row ID is the account number followed by the session's Subcd.
            row["ID"] = txtBankAcNo.Value + ssApp.oApp.SessionVars.Subcd;
            row["ACNO"] = txtBankAcNo.Value;
            row["TYPE"] = selectBankType.Value;
            // Takes the bank code from the list item selected at upload time, which btnFindBank
            // fills. The bank must therefore be looked up before the proof is uploaded.
            row["BANKCD"] = cmbBanks.SelectedItem.Value;
            row["mode"] = statusAdd;
            row["Validation"] = selectBankValidationType.Value;
            row["fileContent"] = System.Text.Encoding.Default.GetString(bankValidationAsyncFileUpload.FileBytes);
            row["fileName"] = bankValidationAsyncFileUpload.FileName;
            dt.Rows.Add(row);
            Session.Add("dtBankValidationAsyncFileUpload", dt);

            //after upload remove asynfileupload files, otherwise it will be exception in next upload from same session
            bankValidationAsyncFileUpload.ClearAllFilesFromPersistedStore();
        }
    }
}
