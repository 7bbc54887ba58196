/*
 * Runs the demat-account step of an eKYC request, keyed by the ekycId held in session. On first
 * load it fills the form from the request row and its EKYC_DP rows, and shows only the
 * depositories that colist has configured. The async upload handler checks a client-master file,
 * then leaves it under a session key. btnContinueClick_Click reads that file and clears the key.
 * It then saves one "Open" and one "Existing" EKYC_DP row, writes the DP choices back to the
 * request row and redirects to the page for the request's step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using garvaNor;

namespace Connect_DotNet.eKYC
{
    public partial class dematAccount : System.Web.UI.Page
    {
        /// <summary>
        /// Set at the start of every request by Page_Load, which runs before the click and upload
        /// handlers, so they all see the current session's id.
        /// </summary>
        private string ekycId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // Convert.ToString turns a missing session value into "", so a lost session also
            // redirects. Response.Redirect ends the response here, so bindData is not reached.
            ekycId = Convert.ToString(Session["ekycId"]);
            if (String.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");
            bindData();
        }

        /// <summary>
        /// Fills the depository dropdown with NSDL and/or CDSL, in that order. It returns false
        /// when neither is configured, and bindData then hides the whole new-account section.
        /// </summary>
        private bool bindDepository()
        {
            selectDepository.Items.Clear();

            // A depository counts as configured only when the trimmed SYSTEM value read back
            // equals its own name.
            var isNSDLActive = ssCon.Db().GetSingleField($"{ssCon.vars().cAdminDbName}..colist", "SYSTEM", "[SYSTEM]='NSDL'").Trim() == "NSDL";
            var isCDSLActive = ssCon.Db().GetSingleField($"{ssCon.vars().cAdminDbName}..colist", "SYSTEM", "[SYSTEM]='CDSL'").Trim() == "CDSL";
            if (isNSDLActive)
                selectDepository.Items.Add("NSDL");
            if (isCDSLActive)
                selectDepository.Items.Add("CDSL");

            return (isNSDLActive || isCDSLActive);
        }

        private void bindData()
        {            
            // The descr of company "01" is filled in later as the BrokerName variable of the DDPI
            // consent template.
            string co = ssCon.Db().getSingleFieldParameterized(ssCon.vars().cAdminDbName + "..colist", "descr", "co=@co", new Dictionary<string, object> { { "@co", "01" } });


            // With no request row, every later Rows[0] access would fail, so the user is sent back
            // to the start.
            ssDataTable dtEKYC_Request = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEKYC_Request.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");
            // Control values are set only on first load, so values the user posted are not
            // overwritten. The header fields below are rebuilt on every request because their
            // markup is not restored from the form.
            if (!Page.IsPostBack)
            {
                divAlertInfoMsg.InnerHtml = "1. Please ensure that the PDF document(s) to be submitted by you are <b>not password protected</b>. <br>Uploading of password protected PDF file(s) will lead to <b>rejection</b> of your reKYC request.<br><br> 2. Please <b>don't upload corrupted files</b>. This will cause <b>rejection</b> of your reKYC request.";

                ssDataTable dtEKYC_DP = ssFunctions.getDataTable("EKYC_DP", "ekycId=@ekycId", new Dictionary<string, object> { { "@ekycId", ekycId } });
                // Receives the stored step, the current URL, and the DP row count as text ("" when
                // there are no rows, "2" for two rows).
                eKYCfunctions.redirectToLastPage(Response, Convert.ToString(dtEKYC_Request.Rows[0]["step"]), Request.RawUrl, dtEKYC_DP.Rows.Count < 1 ? "" : Convert.ToString(dtEKYC_DP.Rows.Count));

                var isDepositoryConfigurePresent = bindDepository();

                // DDPI is loaded from the request only when DP rows exist. Otherwise the dropdown
                // keeps its markup default.
                if(dtEKYC_DP.Rows.Count > 0)
                    selectDDPI.Value = Convert.ToBoolean(dtEKYC_Request.Rows[0]["DDPI"]) ? "Yes" : "No";
                // Anything other than an exact "No" after trimming shows "Yes", so an empty or
                // null column defaults to "Yes".
                selectAutomaticCredit.Value = Convert.ToString(dtEKYC_Request.Rows[0]["DPAutomaticCredit"]).Trim() == "No" ? "No" : "Yes";
                selectInstructPledgeInstructions.Value = Convert.ToString(dtEKYC_Request.Rows[0]["DPInstructPledge"]).Trim() == "No" ? "No" : "Yes";
                selectShareEmailRTA.Value = Convert.ToString(dtEKYC_Request.Rows[0]["DPShareEmailRTA"]).Trim() == "No" ? "No" : "Yes";
                selectElectronicHoldingStatement.Value = Convert.ToString(dtEKYC_Request.Rows[0]["DPElectHoldStmnt"]).Trim() == "No" ? "No" : "Yes";
                selectDividendInterestDirectly.Value = Convert.ToString(dtEKYC_Request.Rows[0]["DPDividendIntrstDirect"]).Trim() == "No" ? "No" : "Yes";
                var boolDisableDPAdditionalInfo = new INIFile("shrdbms_web.ini");
                // The fields are disabled unless the setting reads exactly N, n, No, no or NO.
                // "Y", an empty value or a missing key all disable them.
                bool disableDPAdditionalInfo = !("N,n,No,no,NO".Split(',')).Contains(boolDisableDPAdditionalInfo.Read("KYC", "disableDpAdditionalInfo"));
                if (disableDPAdditionalInfo)
                {
                    selectAutomaticCredit.Disabled = true;
                    selectInstructPledgeInstructions.Disabled = true;
                    selectElectronicHoldingStatement.Disabled = true;
                    selectDividendInterestDirectly.Disabled = true;
                }
                populateData(dtEKYC_DP);

                // This runs after populateData, so with no depository configured it overrides
                // populateData's choices. The user is forced to an existing account and every DP
                // option is set to "No".
                if (!isDepositoryConfigurePresent)
                {
                    divDPTariffCharges.Style.Add("display", "none");
                    divDepository.Style.Add("display", "none");
                    divExistingDematAccount.Style.Add("display", "block");
                    selectExistingDematAccount.Value = "Yes";
                    divDematAccountSelect.Style.Add("display", "none");
                    selectOpenDematAccount.Value = "No";
                    divOtherDetails.Style.Add("display", "none");
                    selectDDPI.Value = "No";
                    selectAutomaticCredit.Value = "No";
                    selectInstructPledgeInstructions.Value = "No";
                    selectShareEmailRTA.Value = "No";
                    selectElectronicHoldingStatement.Value = "No";
                    selectDividendInterestDirectly.Value = "No";
                }

            }

            // The middle name and its space appear only when it is non-empty. For example, "A", ""
            // and "C" give "A C".
            hFullName.InnerHtml = Convert.ToString(dtEKYC_Request.Rows[0]["firstName"]) + (String.IsNullOrEmpty(Convert.ToString(dtEKYC_Request.Rows[0]["middleName"])) ? "" : " " + Convert.ToString(dtEKYC_Request.Rows[0]["middleName"])) + " " + Convert.ToString(dtEKYC_Request.Rows[0]["lastName"]);
            spanDOB.InnerHtml = Convert.ToDateTime(dtEKYC_Request.Rows[0]["Birthdate"]).ToString("dd-MM-yyyy");
            spanMobile.InnerHtml = Convert.ToString(dtEKYC_Request.Rows[0]["mobile"]).Trim();
            spanEmail.InnerHtml = Convert.ToString(dtEKYC_Request.Rows[0]["email"]).Trim();
            var msgConsentForDDPI  = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("EKYC_DDPI", false));
            msgConsentForDDPI = eKYCfunctions.replaceTemplateVar(msgConsentForDDPI, "BrokerName", co);
            divDDPItermsandconditionsHTML.InnerHtml = msgConsentForDDPI;

        }

        /// <summary>
        /// Sets the Yes/No selections and section visibility from the saved DP rows. "Open" starts
        /// as true and "Existing" as false, so a request with no rows shows a new account and no
        /// existing account. A saved Open row with an empty depository flips it to "No".
        /// </summary>
        private void populateData(ssDataTable dtEKYC_DP)
        {
            bool isOpenDPSpecified = true, isExistingDPSpecified = false;
            foreach (System.Data.DataRow row in dtEKYC_DP.Rows)
            {
                if (Convert.ToString(row["type"]).Trim() == "Open")
                {
                    // btnContinueClick_Click stores an empty depository when the user chose not to
                    // open an account, so an empty value here restores that "No" choice.
                    isOpenDPSpecified = !string.IsNullOrEmpty(Convert.ToString(row["depository"]).Trim());
                    if (isOpenDPSpecified)
                        selectDepository.Value = Convert.ToString(row["depository"]).Trim();
                }
                else if (Convert.ToString(row["type"]).Trim() == "Existing")
                {
                    isExistingDPSpecified = !string.IsNullOrEmpty(Convert.ToString(row["DPID"]).Trim());
                    if (isExistingDPSpecified)
                    {
                        txtDPName.Value = Convert.ToString(row["DPName"]).Trim();
                        txtDPID.Value = Convert.ToString(row["DPID"]).Trim();
                        txtDPClientID.Value = Convert.ToString(row["clientId"]).Trim();
                    }
                }
            }

            if (isOpenDPSpecified)
            {
                selectOpenDematAccount.Value = "Yes";

                divDepository.Style.Add("display", "block");
                var dpTariffCharges = eKYCfunctions.replaceHTMLTemplateHEADBODY(eKYCfunctions.getMsgTemplate("EKYC_DPTARIFF", false));
                // The tariff block is shown only when the template yields non-empty HTML.
                // Otherwise it keeps its markup visibility.
                if (!string.IsNullOrEmpty(dpTariffCharges))
                {
                    divDPTariffCharges.Style.Add("display", "block");
                    divDPTariffCharges.InnerHtml = " <hr />" + dpTariffCharges;
                }

            }
            else
            {
                selectOpenDematAccount.Value = "No";
                divDepository.Style.Add("display", "none");
                divDPTariffCharges.Style.Add("display", "none");
            }

            if (isExistingDPSpecified)
            {
                selectExistingDematAccount.Value = "Yes";
                divExistingDematAccount.Style.Add("display", "block");
            }
            else
            {
                selectExistingDematAccount.Value = "No";
                divExistingDematAccount.Style.Add("display", "none");
            }
        }

        /// <summary>
        /// Upserts the Open and Existing EKYC_DP rows, then the request row. The Open row is saved
        /// before the file check, so a failed check leaves that row updated while the Existing row
        /// and the request are unchanged.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            ssDataTable dtEKYC_Request = eKYCfunctions.getEkycRequestDt(ekycId);
            if (dtEKYC_Request.Rows.Count < 1)
                Response.Redirect(Request.RawUrl);

            // Each type has at most one row per request here. A blank row is appended when none
            // exists, so ssUpdate either inserts or updates.
            ssDataTable dtEKYC_DP = ssFunctions.getDataTable("EKYC_DP", "ekycId=@ekycId AND type='Open' ", new Dictionary<string, object> { { "@ekycId", ekycId } });
            if (dtEKYC_DP.Rows.Count < 1)
            {
                dtEKYC_DP.ssAppendBlank();
                dtEKYC_DP.ssReplace("ekycId", ekycId);
            }
            dtEKYC_DP.ssReplace("type", "Open");
            // Saving an empty depository when the user says "No" is what lets populateData later
            // restore that answer.
            dtEKYC_DP.ssReplace("depository", selectOpenDematAccount.Value == "Yes" ? selectDepository.Value : string.Empty);
            dtEKYC_DP.ssReplace("dpTariffScheme", !string.IsNullOrWhiteSpace(hdnDPTariffRadioValue.Value) ? hdnDPTariffRadioValue.Value : string.Empty);
            dtEKYC_DP.ssUpdate();

            ssDataTable dtEKYC_DP2 = ssFunctions.getDataTable("EKYC_DP", "ekycId=@ekycId AND type='Existing' ", new Dictionary<string, object> { { "@ekycId", ekycId } });
            if (dtEKYC_DP2.Rows.Count < 1)
            {
                dtEKYC_DP2.ssAppendBlank();
                dtEKYC_DP2.ssReplace("ekycId", ekycId);
            }
            dtEKYC_DP2.ssReplace("type", "Existing");
            dtEKYC_DP2.ssReplace("DPName", selectExistingDematAccount.Value == "Yes" ? txtDPName.Value.Trim().ToUpper() : string.Empty);
            dtEKYC_DP2.ssReplace("DPID", selectExistingDematAccount.Value == "Yes" ? txtDPID.Value.Trim().ToUpper() : string.Empty);
            dtEKYC_DP2.ssReplace("clientId", selectExistingDematAccount.Value == "Yes" ? txtDPClientID.Value.Trim().ToUpper() : string.Empty);

            // The uploaded file is taken and the session key cleared before validation. If the
            // check below fails, the user must upload again.
            var dtClientMaster=  Session["dtDPClientMasterAsyncFileUpload"] as System.Data.DataTable;
            Session["dtDPClientMasterAsyncFileUpload"] = null;
            if (selectExistingDematAccount.Value == "Yes")
            {                
                // Only an existing-account answer requires a file. Otherwise the dtClientMaster
                // rows are never read, because both ternaries below test the same condition first.
                if (!(dtClientMaster != null && dtClientMaster.Rows.Count > 0))
                {
                    ScriptManager.RegisterStartupScript((Page)this, this.GetType(), "alert", "validateFileExtensionByFileName('ddd', '', 'JPG,PNG,JPEG,PDF');", true);
                    return;
                }                
            }
            dtEKYC_DP2.ssReplace("clientMasterFileName", selectExistingDematAccount.Value == "Yes" ? Convert.ToString(dtClientMaster.Rows[0]["fileName"]) : string.Empty);
            dtEKYC_DP2.ssReplace("clientMasterFileContent", selectExistingDematAccount.Value == "Yes" ? Convert.ToString(dtClientMaster.Rows[0]["fileContent"]) : string.Empty);
            dtEKYC_DP2.ssUpdate();

            dtEKYC_Request.ssReplace("DDPI", selectDDPI.Value == "Yes");
            dtEKYC_Request.ssReplace("DPAutomaticCredit", selectAutomaticCredit.Value);
            dtEKYC_Request.ssReplace("DPInstructPledge", selectInstructPledgeInstructions.Value);
            dtEKYC_Request.ssReplace("DPShareEmailRTA", selectShareEmailRTA.Value);
            dtEKYC_Request.ssReplace("DPElectHoldStmnt", selectElectronicHoldingStatement.Value);
            dtEKYC_Request.ssReplace("DPDividendIntrstDirect", selectDividendInterestDirectly.Value);
            // Only a request at "Nomination" moves on to "Demat Account". A request already
            // further along keeps its step, for example "Bank", and is sent to that step's page,
            // so revisiting this page does not move it backwards.
            if (Convert.ToString(dtEKYC_Request.Rows[0]["step"]) == "Nomination")
            {
                dtEKYC_Request.ssReplace("step", "Demat Account");
                dtEKYC_Request.ssUpdate();
                Response.Redirect(eKYCfunctions.getRedirectPage("Demat Account"));
            }
            else
            {
                dtEKYC_Request.ssUpdate();
                Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_Request.Rows[0]["step"])));
            }


        }

        /// <summary>
        /// Checks the uploaded client-master file and stores it in session for
        /// btnContinueClick_Click. Every exit clears the control's persisted files, so a later
        /// upload starts empty.
        /// </summary>
        protected void dpClientMasterAsyncFileUpload_UploadedComplete(object sender, AjaxControlToolkit.AsyncFileUploadEventArgs e)
        {

            if (!dpClientMasterAsyncFileUpload.HasFile)
            {
                // Empty arguments make the client-side validator report that no usable file was
                // received.
                ScriptManager.RegisterStartupScript((Page)this, this.GetType(), "alert", "validateFileExtensionByFileName('', '', 'JPG,PNG,JPEG,PDF');", true);
                dpClientMasterAsyncFileUpload.ClearAllFilesFromPersistedStore();
                return;
            }
            // The table is rebuilt on each upload, so the session ends up holding one row for the
            // latest file, which btnContinueClick_Click reads as row 0.
            Session["dtDPClientMasterAsyncFileUpload"] = null;
            DataTable dtDPClientMasterAsyncFileUpload = Session["dtDPClientMasterAsyncFileUpload"] as DataTable;

            if (dtDPClientMasterAsyncFileUpload == null) // if session is empty -> fresh upload  
            {
                dtDPClientMasterAsyncFileUpload = new DataTable();
                dtDPClientMasterAsyncFileUpload.Clear();
                dtDPClientMasterAsyncFileUpload.Columns.Add("DPID");
                dtDPClientMasterAsyncFileUpload.Columns.Add("clientID");
                dtDPClientMasterAsyncFileUpload.Columns.Add("fileContent");
                dtDPClientMasterAsyncFileUpload.Columns.Add("fileName");

            }
            byte[] fileBytes = dpClientMasterAsyncFileUpload.FileBytes;
            string fileName = dpClientMasterAsyncFileUpload.FileName;

            #region check and convert 

            var boolBaseFolder = new INIFile("shrdbms_web.ini");
            string BASE_FOLDER = boolBaseFolder.Read("KYC", "BASE_FOLDER");
            string tempPath = CommonFunctions.getFolder($@"{BASE_FOLDER}\eKYC\temp");
            // The timestamp prefix keeps concurrent uploads with the same name apart. GetFileName
            // drops any client-side path from the uploaded name.
            string localFile = $@"{tempPath}\{DateTime.Now.ToString("yyyyMMddHHmmssffff")}_{System.IO.Path.GetFileName(fileName)}";

            // Only PDFs are checked. IsPdfValid works on a file path, so the bytes are written to
            // a temp file and deleted right after the check.
            if (System.IO.Path.GetExtension(localFile).ToLower() == $".pdf".ToLower())
            {
                System.IO.File.WriteAllBytes(localFile, fileBytes);
                bool isValid = pdfModification.IsPdfValid(localFile);
                System.IO.File.Delete(localFile);
                if (!isValid)
                {
                    ScriptManager.RegisterStartupScript((Page)this, this.GetType(), "alert", "alert('The uploaded PDF file appears to be either corrupted or encrypted! Please upload a valid, unencrypted PDF file. Encrypted or corrupted files cannot be processed');", true);
                    dpClientMasterAsyncFileUpload.ClearAllFilesFromPersistedStore();
                    return;
                }

            }

            #endregion

            DataRow toInsert = dtDPClientMasterAsyncFileUpload.NewRow();

            // DPID and clientID come from the text fields as they stand when the upload completes,
            // not when Continue is clicked.
            toInsert["DPID"] = txtDPID.Value;
            toInsert["clientID"] = txtDPClientID.Value;
            // The bytes are stored as a string decoded with Encoding.Default. That string is what
            // btnContinueClick_Click saves as clientMasterFileContent.
            toInsert["fileContent"] = System.Text.Encoding.Default.GetString(dpClientMasterAsyncFileUpload.FileBytes);
            toInsert["fileName"] = dpClientMasterAsyncFileUpload.FileName;
            dtDPClientMasterAsyncFileUpload.Rows.Add(toInsert);


            Session.Add("dtDPClientMasterAsyncFileUpload", dtDPClientMasterAsyncFileUpload);
            dpClientMasterAsyncFileUpload.ClearAllFilesFromPersistedStore();
        }
    }
}
