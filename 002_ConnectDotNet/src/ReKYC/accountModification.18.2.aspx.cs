/*
 * Backs the account-modification page. It looks up banks by IFSC code and can verify a bank
 * account through an API, keeping a successful result in session so the same account and IFSC are
 * not verified twice. It runs a two-step OTP flow for mobile and email changes: a hidden field
 * picks either "send" or "validate", and the OTP and its try count live in session between those
 * postbacks. Uploaded nominee, guardian, DP client-master and bank-proof files are added as rows
 * to DataTables held in session under fixed keys, to be read on a later request. Results reach the
 * browser as startup scripts that call client-side functions such as alertModal.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using System.Data.SqlClient;
using System.Data;
using Connect_DotNet.eKYC;
using System.IO;
using RestSharp;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using Microsoft.AspNet.SignalR.Infrastructure;
using garvaNor;
using ssLib;
using static ssCentral.ReKYCClientMasterUpdate.Code;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        public int nomCount = 0;

        string coordinatesPath = "";

        /// <summary>
        /// Fills the bank dropdown from the IFSC code. When the account number is present and the
        /// hidden validation field selects the API, it also verifies the account and narrows the
        /// dropdown to the MICR that the API returned.
        /// </summary>
        protected void btnFindBank_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(txtBankIFSC.Value))
            {
                cmbBanks.Visible = true;

                cmbBanks.DataSource = getBanksDt(txtBankIFSC.Value);
                cmbBanks.DataTextField = "dataText";
                cmbBanks.DataValueField = "BANKCD";
                cmbBanks.DataBind();

                // Verification runs only when the hidden field holds exactly "CashFreeAPI". Any
                // other value means the dropdown is filled and nothing more happens.
                bool TriggerBnkVerification = (hdnBankValidation.Value == "CashFreeAPI");

                if (TriggerBnkVerification && !String.IsNullOrEmpty(txtBankAcNo.Value))
                {
                    bool ResultAPIsuccess = false;
                    string msg = "";

                    string api_response_str = "";
                    string api_Micr = "";
                    string api_bank_name = "";
                    string api_BankCD = "";

                    string api_bnkname_at_bank = "";
                    string msg_descr = "";

                    try
                    {
                        // The session cache is a pipe-separated string built at the success step
                        // below: BANKCD|bank name|IFSC|MICR|account number|name at bank|Base64 of
                        // the raw API response.
                        string BankVerificationAPIdataSession = Convert.ToString(Session["BankVerificationAPIdata"]);
                        CashFreeBankVerificationAPI obj;
                        if (!String.IsNullOrEmpty(BankVerificationAPIdataSession) & TriggerBnkVerification)
                        {
                            string[] session_dt = BankVerificationAPIdataSession.Split('|');

                            // This is a cache hit only if both the account number (index 4) and
                            // the IFSC (index 2) match the current inputs. Any change to either
                            // one triggers a new API call.
                            if (session_dt[4] == txtBankAcNo.Value && session_dt[2] == txtBankIFSC.Value)
                            {
                                // The raw response is stored as Base64 so that pipes inside it
                                // cannot break the Split above. It is decoded here to read its
                                // "message" value again.
                                api_response_str = Encoding.UTF8.GetString(Convert.FromBase64String(session_dt[6]));
                                msg_descr = CashFreeBankVerificationAPI.getBankVerificationValue(api_response_str, "message");
                                if (String.IsNullOrEmpty(msg_descr)) msg_descr = "Bank Account is valid";

                                alertVerificationAddBankSuccessModal(session_dt[1], msg_descr);
                                // Returns early so a cached verification shows the success modal
                                // without calling the API or overwriting the session entry.
                                return;
                            }
                        }



                        obj = new CashFreeBankVerificationAPI();

                        // Sends the account number, IFSC, the modification request type and the
                        // current Subcd. The object's apiSuccess, errorMessage and bank fields are
                        // read only after this call.
                        api_response_str = obj.BankVerificationV2(txtBankAcNo.Value, txtBankIFSC.Value, reqTypeREKYCMOD, ssApp.oApp.SessionVars.Subcd);
                        ResultAPIsuccess = obj.apiSuccess;
                        msg = obj.errorMessage;

                        if (ResultAPIsuccess)
                        {
                            api_Micr = obj.micr;
                            api_bank_name = obj.bank_name;
                            api_bnkname_at_bank = obj.name_at_bank;
                            // Filters the bank master by both the IFSC and the API's MICR. For
                            // example, if an IFSC maps to three bank rows but only one has the
                            // returned MICR, the dropdown keeps just that row.
                            DataTable dt = getBanksDt(txtBankIFSC.Value, api_Micr);


                            // With no matching row, the dropdown keeps the IFSC-only list bound
                            // earlier, and api_BankCD stays empty in the cached string.
                            if (dt.Rows.Count > 0)
                            {
                                api_BankCD = Convert.ToString(dt.Rows[0]["BANKCD"]);

                                cmbBanks.DataSource = dt;
                                cmbBanks.DataTextField = "dataText";
                                cmbBanks.DataValueField = "BANKCD";
                                cmbBanks.DataBind();
                            }
                        }
                        else
                        {
                            msg = "Bank Account verification failed! " + msg;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception during the cache read or the API call becomes this generic
                        // message, shown through the error modal below.
                        msg = "Error in Bank verification!";
                        ResultAPIsuccess = false;
                    }

                    if (ResultAPIsuccess)
                    {
                        // Field order here must match the indexes read on a cache hit above (2 =
                        // IFSC, 4 = account number, 6 = Base64 response).
                        string api_bankDetails = api_BankCD + "|" + api_bank_name + "|" + txtBankIFSC.Value + "|" +
                            api_Micr + "|" + txtBankAcNo.Value + "|" + api_bnkname_at_bank + "|" +
                             Convert.ToBase64String(Encoding.UTF8.GetBytes(api_response_str));
                        Session["BankVerificationAPIdata"] = api_bankDetails;
                        msg = "Bank Account Validation Successful";
                        alertVerificationAddBankSuccessModal(api_bank_name, msg);

                    }
                    else
                    {
                        // The message is JavaScript-string-encoded because it can carry API error
                        // text that is inserted into a quoted script argument.
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error', '" + HttpUtility.JavaScriptStringEncode(msg) + "');", true);
                    }
                }
            }
        }


        /// <summary>
        /// Shows a success modal, then after 2000 ms calls the client's verificationThenAddBank
        /// with a label such as "Add Bank: X- IFSC | AcNo -N". Both values are JavaScript-encoded
        /// before they go into the script.
        /// </summary>
        private void alertVerificationAddBankSuccessModal(string bank, string apiMessage)
        {
            string ifsc = "Add Bank: " + bank + "- " + txtBankIFSC.Value + " | AcNo -" + txtBankAcNo.Value;
            string changeSelectOptionScript = "setTimeout(function() {verificationThenAddBank('" + HttpUtility.JavaScriptStringEncode(ifsc) + "'); }, 2000);";

            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Success', '" + HttpUtility.JavaScriptStringEncode(apiMessage) + "');" + changeSelectOptionScript, true);
        }
        /// <summary>
        /// Returns trimmed BANKMAST rows for an IFSC (RTGS column), optionally narrowed by MICR.
        /// The dataText column joins DESCR, RTGS and MICRNO with pipes for dropdown display, and
        /// BANKCD is the value.
        /// </summary>
        DataTable getBanksDt(string RTGS, string MICR = "")
        {
            // The MICR condition and its parameter are added together, so the SQL never refers to
            // @MICR unless that parameter exists.
            string whereClause = !String.IsNullOrEmpty(MICR) ? " AND MICRNO=@MICR" : "";

            string cQuery = @"SELECT 
                                    LTRIM(RTRIM(DESCR))+'|'+LTRIM(RTRIM(RTGS))+'|'+LTRIM(RTRIM(MICRNO)) as dataText,
                                    LTRIM(RTRIM(BANKCD)) as BANKCD,
                                    LTRIM(RTRIM(DESCR)) as BANK, 
                                    LTRIM(RTRIM(MICRNO)) as MICR, 
                                    LTRIM(RTRIM(RTGS)) as RTGS
                            FROM " + ssApp.oApp.SessionVars.cDbName + @"..BANKMAST
                            WHERE BANKCD<>'' AND RTGS=@RTGS " + whereClause + @"
                            ORDER BY DESCR,RTGS";
            SqlDataAdapter adap = new SqlDataAdapter(cQuery, ssConnApp.oApp.oDbEngine.oConnection);
            // A null IFSC is sent as an empty string, which matches only rows whose RTGS is empty.
            adap.SelectCommand.Parameters.AddWithValue("@RTGS", RTGS ?? "");
            if (!String.IsNullOrEmpty(MICR))
                adap.SelectCommand.Parameters.AddWithValue("@MICR", MICR);
            DataTable dt = new DataTable();
            adap.Fill(dt);
            return dt;
        }
        /// <summary>
        /// Builds a 6-digit numeric OTP. For each digit, four random bytes are read as a UInt32 and
        /// reduced modulo 10; for example, a value of 1234567897 gives index 7 and the digit '7'.
        /// Leading zeros are kept because the result is a string.
        /// </summary>
        private string GenerateOTP()
        {
            const string chars = "0123456789";
            char[] otpChars = new char[6];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < otpChars.Length; i++)
                {
                    rng.GetBytes(buffer);
                    otpChars[i] = chars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length)];
                }
            }
            string otp = new string(otpChars);
            return otp.ToString();
        }
        /// <summary>
        /// Reads a template file from the ReKYC\Modification\Templates folder under the KYC
        /// BASE_FOLDER set in shrdbms_web.ini. File.ReadAllText throws if the file does not exist.
        /// </summary>
        private string getReKYCTemplateContent(string templateFileName)
        {
            INIFile oIni = new INIFile("shrdbms_web.ini");
            string cBaseFolder = oIni.Read("KYC", "BASE_FOLDER");
            string reKYCTemplateModFolder = CommonFunctions.getFolder(cBaseFolder + "\\ReKYC\\Modification\\Templates");
            return File.ReadAllText(reKYCTemplateModFolder + "\\" + templateFileName);
        }

        /// <summary>
        /// The hidden field's value picks the step: sentOTP creates and sends a new code, and
        /// validateOTP checks what the user typed against the code stored in session.
        /// </summary>
        protected void btnUpdateMobile_Click(object sender, EventArgs e)
        {
            if (hdnBtnUpdateMobileClicked.Value == sentOTP)
            {
                btnSendMobileOTP.Style.Add("display", displayNone);
                txtMobileOTP.Style.Add("display", displayBlock);
                string otp = GenerateOTP();
                // Each send replaces any earlier OTP and resets the try counter to zero, so a new
                // code always gets three fresh attempts.
                Session["mobileOTP"] = otp;
                Session["mobileOTPTries"] = 0;

                // The number is saved at send time, and the SMS goes to this saved value rather
                // than to the text box.
                Session["newMobile"] = txtMobile.Value;

                // The broker name is the descr of company '01' in the admin database's colist
                // table. It fills the BrokerName placeholder.
                string BROKER_NAME = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'").Trim();
                string smsMSG = eKYCfunctions.getMsgTemplate("REKYC_OTP");

                smsMSG = eKYCfunctions.replaceTemplateVar(smsMSG, "BrokerName", BROKER_NAME);
                smsMSG = eKYCfunctions.replaceTemplateVar(smsMSG, "OTP", otp);
                smsMSG = eKYCfunctions.replaceTemplateVar(smsMSG, "Name", ssApp.oApp.SessionVars.UserFullName.ToUpper());
                smsMSG = eKYCfunctions.replaceTemplateVar(smsMSG, "SUBCD", ssApp.oApp.SessionVars.Subcd);
                smsMSG = eKYCfunctions.replaceTemplateVar(smsMSG, "UCC", ssApp.oApp.SessionVars.UserName);


                // The same REKYC_OTP key selects the DLT content id that goes with the SMS
                // template.
                string smsDltCID = eKYCfunctions.getSMSTemplateDLTCID("REKYC_OTP");

                CommonFunctions.sendInstantSMS(Convert.ToString(Session["newMobile"]), smsMSG, smsDltCID);
            }
            else if (hdnBtnUpdateMobileClicked.Value == validateOTP)
            {
                // The empty check matters because a cleared or missing session OTP converts to "".
                // Without it, an empty OTP box would match.
                if (txtMobileOTP.Value != Convert.ToString(Session["mobileOTP"]) || String.IsNullOrEmpty(Convert.ToString(Session["mobileOTP"])))
                {
                    Session["mobileOTPTries"] = Convert.ToInt32(Session["mobileOTPTries"]) + 1;
                    // On the third wrong entry the OTP is cleared, so every later attempt fails,
                    // even with the right code, until a new OTP is sent.
                    if (Convert.ToInt32(Session["mobileOTPTries"]) >= 3) Session["mobileOTP"] = null;
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error: Update Mobile', 'Invalid OTP entered!');", true);
                }
                else
                {
                    // The OTP is cleared on success so the same code cannot approve a second
                    // request.
                    Session["mobileOTP"] = null;
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "addUpdateMobileRequest();", true);
                }
            }
        }

        /// <summary>
        /// Stores an uploaded nominee document as a row in the session DataTable
        /// "dtNomDocFilesUpload", tagged with the nominee number and the add/update mode.
        /// </summary>
        protected void nomDocAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            if (!nomDocAsyncFileUpload.HasFile)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alert('Please select File!');", true);
            }
            else
            {
                int nomineeNo = 0;
                // In add mode the new nominee is numbered one past hdnAddNomineeValue (for
                // example, "4" gives 5), or 4 when that field is empty. In update mode the number
                // comes from hdnModTypeValue. Any other mode leaves it at 0.
                if (hdnNomineeMode.Value == statusAdd)
                    nomineeNo = String.IsNullOrEmpty(hdnAddNomineeValue.Value) ? 4 : Convert.ToInt32(hdnAddNomineeValue.Value) + 1;
                else if (hdnNomineeMode.Value == statusUpdate)
                    nomineeNo = Convert.ToInt32(hdnModTypeValue.Value);

                DataTable tempDt = Session["dtNomDocFilesUpload"] as DataTable;
                // The table is created on the first upload of the session. Later uploads append to
                // the same table, so several files can build up per nominee.
                if (tempDt == null)
                {
                    tempDt = new DataTable();
                    tempDt.Clear();
                    tempDt.Columns.Add("nomineeNo");
                    tempDt.Columns.Add("mode");
                    tempDt.Columns.Add("fileContent");
                    tempDt.Columns.Add("fileName");
                }

                DataRow dr;
                dr = tempDt.NewRow();
                dr["nomineeNo"] = nomineeNo;
                dr["mode"] = hdnNomineeMode.Value;
                // File bytes are kept as text decoded with Encoding.Default, not as a byte array,
                // so whatever reads this column gets a string.
                dr["fileContent"] = System.Text.Encoding.Default.GetString(nomDocAsyncFileUpload.FileBytes);
                dr["fileName"] = nomDocAsyncFileUpload.FileName;
                tempDt.Rows.Add(dr);
                // Session.Add with an existing key replaces the stored value. Here it stores the
                // table the first time and stores the same table again afterwards.
                Session.Add("dtNomDocFilesUpload", tempDt);


                // Clears the control's persisted file so a later postback does not deliver this
                // file a second time.
                nomDocAsyncFileUpload.ClearAllFilesFromPersistedStore();
            }
        }

        /// <summary>
        /// Same as the nominee document handler, but for a minor nominee's guardian document,
        /// stored in "dtNomGuardianDocFilesUpload". The nominee number is worked out the same way.
        /// </summary>
        protected void nomMinorGuardianDocAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            if (!nomMinorGuardianDocAsyncFileUpload.HasFile)
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alert('Please select Guardian Doc File!');", true);
            }
            else
            {
                int nomineeNo = 0;
                if (hdnNomineeMode.Value == statusAdd)
                    nomineeNo = String.IsNullOrEmpty(hdnAddNomineeValue.Value) ? 4 : Convert.ToInt32(hdnAddNomineeValue.Value) + 1;
                else if (hdnNomineeMode.Value == statusUpdate)
                    nomineeNo = Convert.ToInt32(hdnModTypeValue.Value);

                DataTable tempDt = Session["dtNomGuardianDocFilesUpload"] as DataTable;
                if (tempDt == null)
                {
                    tempDt = new DataTable();
                    tempDt.Clear();
                    tempDt.Columns.Add("nomineeNo");
                    tempDt.Columns.Add("mode");
                    tempDt.Columns.Add("fileContent");
                    tempDt.Columns.Add("fileName");
                }

                DataRow dr;
                dr = tempDt.NewRow();
                dr["nomineeNo"] = nomineeNo;
                dr["mode"] = hdnNomineeMode.Value;
                dr["fileContent"] = System.Text.Encoding.Default.GetString(nomMinorGuardianDocAsyncFileUpload.FileBytes);
                dr["fileName"] = nomMinorGuardianDocAsyncFileUpload.FileName;
                tempDt.Rows.Add(dr);
                Session.Add("dtNomGuardianDocFilesUpload", tempDt);


                nomMinorGuardianDocAsyncFileUpload.ClearAllFilesFromPersistedStore();
            }
        }

        /// <summary>
        /// Email version of the mobile OTP flow, with its own session keys (emailOTP,
        /// emailOTPTries, newEmail) and the same three-try limit.
        /// </summary>
        protected void btnUpdateEmail_Click(object sender, EventArgs e)
        {
            if (hdnBtnUpdateEmailClicked.Value == sentOTP)
            {
                btnSendEmailOTP.Style.Add("display", displayNone);
                txtEmailOTP.Style.Add("display", displayBlock);
                string otp = GenerateOTP();

                Session["emailOTP"] = otp;
                Session["emailOTPTries"] = 0;

                string BROKER_NAME = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'").Trim();
                // The same REKYC_OTP template key, with false as the second argument, unlike the
                // SMS call above.
                string emailTem = eKYCfunctions.getMsgTemplate("REKYC_OTP", false);

                emailTem = eKYCfunctions.replaceTemplateVar(emailTem, "BrokerName", BROKER_NAME);
                emailTem = eKYCfunctions.replaceTemplateVar(emailTem, "OTP", otp);
                emailTem = eKYCfunctions.replaceTemplateVar(emailTem, "SUBCD", ssApp.oApp.SessionVars.Subcd);
                emailTem = eKYCfunctions.replaceTemplateVar(emailTem, "UCC", ssApp.oApp.SessionVars.UserName);
                emailTem = eKYCfunctions.replaceTemplateVar(emailTem, "Name", ssApp.oApp.SessionVars.UserFullName.ToUpper());

                Session["newEmail"] = txtEmail.Value;
                CommonFunctions.sendInstantEmail("Email ID change request", emailTem, Convert.ToString(Session["newEmail"]));
            }
            else if (hdnBtnUpdateEmailClicked.Value == validateOTP)
            {
                // As in the mobile check, the empty-session test stops an empty entry from
                // matching an OTP that has been cleared.
                if (txtEmailOTP.Value != Convert.ToString(Session["emailOTP"]) || String.IsNullOrEmpty(Convert.ToString(Session["emailOTP"])))
                {
                    Session["emailOTPTries"] = Convert.ToInt32(Session["emailOTPTries"]) + 1;
                    if (Convert.ToInt32(Session["emailOTPTries"]) >= 3) Session["emailOTP"] = null;
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "alertModal('Error: Update Email', 'Invalid OTP entered!');", true);
                }
                else
                {
                    Session["emailOTP"] = null;
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Message", "addUpdatEmailRequest();", true);
                }
            }
        }

        /// <summary>
        /// Sends an HTML email using sender, credentials, host, port and SSL settings read from the
        /// SCH_MAIL_ keys, and returns SendMail's result. A port or SSL value that cannot be parsed
        /// makes Convert throw before anything is sent.
        /// </summary>
        private bool sendInstantEmail(string cSubject, string cBody, string cTo, string cCc = "")
        {
            ssMail oEmail = new ssMail();

            oEmail.nMailSendingMethod = 0;
            oEmail.cSenderName = ssFunctions.GetKeyData("SCH_MAIL_SenderName").Trim();
            oEmail.cSenderEmail = ssFunctions.GetKeyData("SCH_MAIL_SenderEmail").Trim();
            oEmail.cUserName = ssFunctions.GetKeyData("SCH_MAIL_UserName").Trim();
            oEmail.cPassword = ssFunctions.GetKeyData("SCH_MAIL_Password").Trim();
            oEmail.cMailHost = ssFunctions.GetKeyData("SCH_MAIL_MailHost").Trim();
            oEmail.nMailPort = Convert.ToInt32(ssFunctions.GetKeyData("SCH_MAIL_MailPort").Trim());
            oEmail.EnableSsl = Convert.ToBoolean(ssFunctions.GetKeyData("SCH_MAIL_EnableSsl").Trim());
            oEmail.cSubject = cSubject;
            oEmail.cBodyText = cBody;
            oEmail.IsBodyHtml = true;
            oEmail.cTo = cTo;
            oEmail.cCc = cCc;

            string nowDt = ssFunctions.GetServerDateTime();

            return oEmail.SendMail();
        }

        /// <summary>
        /// Sends an SMS through the URL and credentials in the SCH_SMS_ keys, passing the DLT
        /// content id along, and returns SendSMS's result.
        /// </summary>
        private bool sendInstantSMS(string cMobileNumber, string cContents, string cDltContentId = "")
        {
            ssSMS oSms = new ssSMS();
            oSms.cSmsUrl = ssFunctions.GetKeyData("SCH_SMS_SmsUrl").Trim();
            oSms.cUserID = ssFunctions.GetKeyData("SCH_SMS_UserID").Trim();
            oSms.cPassword = ssFunctions.GetKeyData("SCH_SMS_Password").Trim();

            string nowDt = ssFunctions.GetServerDateTime();

            return oSms.SendSMS(cContents, cMobileNumber, cDltContentId);
        }
        /// <summary>
        /// Adds a DP client-master file to "dtDPClientMasterAsyncFileUpload". The handler does
        /// nothing when no file arrived.
        /// </summary>
        protected void dpClientMasterAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            if (!dpClientMasterAsyncFileUpload.HasFile)
            {
                
            }
            else
            {
                // The row ID is simply DPID followed by client ID (for example, "A1" and "B2" give
                // "A1B2"). There is no separator, so different splits of the same characters give
                // the same ID.
                string id = txtDPID.Value + txtDPClientID.Value;

                DataTable tempDt = Session["dtDPClientMasterAsyncFileUpload"] as DataTable;
                if (tempDt == null)
                {
                    tempDt = new DataTable();
                    tempDt.Clear();
                    tempDt.Columns.Add("ID");
                    tempDt.Columns.Add("DPID");
                    tempDt.Columns.Add("CLIENTID");
                    tempDt.Columns.Add("mode");
                    tempDt.Columns.Add("fileContent");
                    tempDt.Columns.Add("fileName");
                }

                DataRow dr;
                dr = tempDt.NewRow();
                dr["ID"] = id;
                // Rows from this handler are always marked as additions.
                dr["mode"] = statusAdd;
                dr["DPID"] = txtDPID.Value;
                dr["CLIENTID"] = txtDPClientID.Value;
                dr["fileContent"] = System.Text.Encoding.Default.GetString(dpClientMasterAsyncFileUpload.FileBytes);
                dr["fileName"] = dpClientMasterAsyncFileUpload.FileName;
                tempDt.Rows.Add(dr);
                Session.Add("dtDPClientMasterAsyncFileUpload", tempDt);
                dpClientMasterAsyncFileUpload.ClearAllFilesFromPersistedStore();
            }
        }

        /// <summary>
        /// Adds a bank-proof file to "dtBankValidationAsyncFileUpload", keyed by account number
        /// plus Subcd. Unlike the other handlers, it does not check HasFile first.
        /// </summary>
        protected void bankValidationAsyncFileUpload_UploadedComplete(object sender, AsyncFileUploadEventArgs e)
        {
            DataTable tempDt = Session["dtBankValidationAsyncFileUpload"] as DataTable;
            if (tempDt == null)
            {
                tempDt = new DataTable();
                tempDt.Clear();
                tempDt.Columns.Add("ID");
                tempDt.Columns.Add("ACNO");
                tempDt.Columns.Add("TYPE");
                tempDt.Columns.Add("BANKCD");
                tempDt.Columns.Add("mode");
                tempDt.Columns.Add("Validation");
                tempDt.Columns.Add("fileContent");
                tempDt.Columns.Add("fileName");
            }

            DataRow dr;
            dr = tempDt.NewRow();
            dr["ID"] = txtBankAcNo.Value + ssApp.oApp.SessionVars.Subcd;
            dr["ACNO"] = txtBankAcNo.Value;
            dr["TYPE"] = selectBankType.Value;
            // The bank code comes from the dropdown's selected item, so the bank list must already
            // be bound (for example, by btnFindBank_Click) when the upload finishes.
            dr["BANKCD"] = cmbBanks.SelectedItem.Value;
            dr["mode"] = statusAdd;
            // Keeps the validation type chosen on the page with the file, so a later step can tell
            // which kind of proof this row holds.
            dr["Validation"] = selectBankValidationType.Value;
            dr["fileContent"] = System.Text.Encoding.Default.GetString(bankValidationAsyncFileUpload.FileBytes);
            dr["fileName"] = bankValidationAsyncFileUpload.FileName;
            tempDt.Rows.Add(dr);
            Session.Add("dtBankValidationAsyncFileUpload", tempDt);
            bankValidationAsyncFileUpload.ClearAllFilesFromPersistedStore();
        }
    }
}
