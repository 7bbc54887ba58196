/*
 * Collects a client's bank account for a reactivation step. Loading the page and clicking either
 * button send the browser to ConfirmDetails.aspx. bindData reads the client's open request from
 * REACT_REQUESTS and the master row held in session. It chooses which earlier-step links to show,
 * then prefills the IFSC, account number and bank dropdown from a saved REACT_Banks row, or else
 * from the client's existing BKMAST accounts. getBanksDt and bindBanks fill the dropdown with
 * branches for an IFSC, and the upload handler keeps the latest verification file in session.
 */
using DocumentFormat.OpenXml.Office.CustomXsn;
using PdfSharp.Pdf.Content.Objects;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml.XPath;
using static Connect_DotNet.eKYC.ReKYCFunctions;


using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Connect_DotNet.eKYC;


namespace Connect_DotNet.ReActivation
{
    public partial class BankDetails : commonPageClass
    {
        private string requestId = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }

        private void bindData()
        {
            // Takes the first request row for the session's client whose status is not 2; with
            // none, the redirect below ends the response before any row is read.
            garvaNor.ssDataTable dtRequests = garvaNor.ssFunctions.getDataTable("REACT_REQUESTS", "subcd='" + ssApp.oApp.SessionVars.Subcd + "' AND status<>2", "");
            if (dtRequests.Rows.Count < 1)
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            string requestId = System.Convert.ToString(dtRequests.Rows[0]["requestId"]);
            string step = System.Convert.ToString(dtRequests.Rows[0]["step"]).Trim();
            string inactiveDuration = System.Convert.ToString(dtRequests.Rows[0]["inactiveDuration"]);
            bool isInfoCorrect = System.Convert.ToBoolean(dtRequests.Rows[0]["isInfoCorrect"]);
            string fetchDataFrom = System.Convert.ToString(dtRequests.Rows[0]["fetchDataFrom"]).Trim();
            string changes = System.Convert.ToString(dtRequests.Rows[0]["changes"]);
            string r_mobile = System.Convert.ToString(dtRequests.Rows[0]["mobile"]).Trim();
            string r_email = System.Convert.ToString(dtRequests.Rows[0]["email"]).Trim();
            // Response.Redirect(url) ends the response, so the code below runs only when a client
            // code is set, the inactive period is "More than 2 years" and the master table sits in
            // session.
            if ((string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd) || inactiveDuration != "More than 2 years") || Session["dtMast"] == null)
            {
                Response.Redirect("ConfirmDetails.aspx");
            }
            if (isInfoCorrect)
            {
                divPreviousSteps.Style.Add("display", "none");
            }
            else
            {
                divPreviousSteps.Style.Add("display", "block");

                // Past the check above, inactiveDuration is "More than 2 years", so the address
                // link shows exactly when data was fetched "Manually", and the income and trading
                // links below always show.
                if (fetchDataFrom == "Manually" && (changes.Contains("Address") || inactiveDuration == "More than 2 years"))
                {
                    hlinkAddress.Style.Add("display", "block"); hlinkDigiLocker.Style.Add("display", "none");
                }
                else { hlinkDigiLocker.Style.Add("display", "block"); hlinkAddress.Style.Add("display", "none"); }

                if (changes.Contains("Income") || inactiveDuration == "More than 2 years")//since income might have been declared long time ago
                    hlinkIncomeProfile.Style.Add("display", "block");
                else hlinkIncomeProfile.Style.Add("display", "none");

                if (inactiveDuration == "More than 2 years") hlinkTradingPreference.Style.Add("display", "block");
                else hlinkTradingPreference.Style.Add("display", "none");
            }

            // The broker name is the description of company code '01' in the admin database's
            // colist table.
            spanBrokerName.InnerHtml = ssCon.Db().GetSingleField(ssCon.vars().cAdminDbName + "..colist", "descr", "co='01'");
            garvaNor.ssDataTable dtBanks = garvaNor.ssFunctions.getDataTable("REACT_Banks", "requestId='" + requestId + "'", "");
            if (!Page.IsPostBack)
            {
                divChangeNewBank.Style.Add("display", "none");
                // The last argument is true only when the inactive period is over two years and a
                // saved bank row exists for this request.
                redirectToLastPage(Response, step, Request.RawUrl, inactiveDuration == "More than 2 years" && dtBanks.Rows.Count > 0);
                // With API verification no cheque or passbook upload is asked for, and the hidden
                // field tells the client side which mode applies.
                bool isVerifyUsingAPI = CashFreeBankVerificationAPI.isBankVerificationUsingAPI();
                if (isVerifyUsingAPI)
                {
                    // no bank attachment needed
                    hdnBankValidation.Value = "API";
                    divBankValidation.Style.Add("display", "none");
                }
                else
                {
                    hdnBankValidation.Value = "";
                    divBankValidation.Style.Add("display", "block");
                }

                if (dtBanks.Rows.Count > 0)
                {
                    txtBankIFSC.Value = System.Convert.ToString(dtBanks.Rows[0]["RTGS"]).Trim();
                    txtBankAccountNumber.Value = System.Convert.ToString(dtBanks.Rows[0]["acNo"]).Trim();
                    txtConfirmBankAccountNumber.Value = System.Convert.ToString(dtBanks.Rows[0]["acNo"]).Trim();
                    selectBankVerificationType.Value = System.Convert.ToString(dtBanks.Rows[0]["verification"]).Trim();
                    // The dropdown must be filled for this IFSC before a saved value can be
                    // selected in it.
                    bindBanks(System.Convert.ToString(dtBanks.Rows[0]["RTGS"]).Trim());
                    // Builds the same BANKCD#RTGS#MICR key that getBanksDt emits as dataValue,
                    // e.g. "B01#IFSC1#M1"; FindByValue guards against a saved branch that is no
                    // longer listed.
                    string savedBankValue = System.Convert.ToString(dtBanks.Rows[0]["bankcd"]).Trim() + "#" + System.Convert.ToString(dtBanks.Rows[0]["RTGS"]).Trim() + "#" + System.Convert.ToString(dtBanks.Rows[0]["MICR"]).Trim();
                    if (cmbBanks.Items.FindByValue(savedBankValue) != null)
                        cmbBanks.SelectedValue = savedBankValue;
                }
                else
                {
                    // With no saved bank row, lists the client's accounts that are open and not
                    // pending registration, ordered by type; the first one prefills the form and
                    // reveals the option to change bank.
                    string cSql = $@"SELECT  BANKMAST.BANKCD,
                                            BANKMAST.DESCR,
                                            BANKMAST.MICRNO,
                                            BANKMAST.RTGS,
                                            BKMAST.TYPE,
                                            BKMAST.ACNO,
                                            BKMAST.CLIENTNAME,
                                            BKMAST.ACTYPE 
                                    FROM {ssConnApp.oApp.cDbName}..BKMAST 
                                    JOIN  {ssConnApp.oApp.cDbName}..BANKMAST ON BKMAST.BANKCD=BANKMAST.BANKCD 
                                    WHERE Closed=0 AND RegPending=0 AND SUBCD=@SUBCD 
                                    ORDER BY [TYPE]";
                    SqlDataAdapter daBK = new SqlDataAdapter(cSql, ssConnApp.oApp.oDbEngine.oConnection);
                    // A null client code is sent as an empty string so the parameter always has a
                    // value.
                    daBK.SelectCommand.Parameters.AddWithValue("@SUBCD", (object)ssApp.oApp.SessionVars.Subcd ?? "");
                    DataTable dtBK = new DataTable();
                    daBK.Fill(dtBK);
                    if (dtBK.Rows.Count > 0)
                    {
                        divChangeNewBank.Style.Add("display", "block");
                        txtBankIFSC.Value = System.Convert.ToString(dtBK.Rows[0]["RTGS"]).Trim();
                        txtBankAccountNumber.Value = System.Convert.ToString(dtBK.Rows[0]["ACNO"]).Trim();
                        txtConfirmBankAccountNumber.Value = System.Convert.ToString(dtBK.Rows[0]["ACNO"]).Trim();
                        bindBanks(System.Convert.ToString(dtBK.Rows[0]["RTGS"]).Trim());
                        cmbBanks.SelectedValue = System.Convert.ToString(dtBK.Rows[0]["BANKCD"]).Trim() + "#" + System.Convert.ToString(dtBK.Rows[0]["RTGS"]).Trim() + "#" + System.Convert.ToString(dtBK.Rows[0]["MICRNO"]).Trim();
                    }
                }

            }
            // Non-null here because the session check above redirects otherwise.
            DataTable dtMast = Session["dtMast"] as DataTable;
            string pan = System.Convert.ToString(dtMast.Rows[0]["PAN_NO"]);
            string uid = System.Convert.ToString(dtMast.Rows[0]["UID"]).Trim();

            // Keeps the last four characters behind eight x's, e.g. "123456789012" becomes
            // "xxxxxxxx9012"; a value shorter than five characters does not match and stays
            // unchanged.
            string masked_uid = System.Text.RegularExpressions.Regex.Replace(uid, "^.+(....$)", "xxxxxxxx$1");
            string clientName = System.Convert.ToString(dtMast.Rows[0]["DESCR"]).Trim().ToUpper();
            string dob = System.Convert.ToString(dtMast.Rows[0]["BIRTH_DATE"]).Trim();//dd-MM-yyyy
            spanPAN.InnerHtml = pan;
            hFullName.InnerHtml = clientName;
            spanAadhaar.InnerHtml = masked_uid;
            // Convert.ToDateTime parses with the current culture, and the result is reformatted as
            // dd-MM-yyyy.
            spanDOB.InnerHtml = System.Convert.ToDateTime(dob).ToString("dd-MM-yyyy");
        }

        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }

        protected void btnFindBank_Click(object sender, EventArgs e)
        {
            Response.Redirect("ConfirmDetails.aspx");
        }

        /// <summary>
        /// Returns BANKMAST branches whose RTGS code equals the IFSC, narrowed to one MICR when
        /// given, with trimmed columns ready for binding.
        /// </summary>
        private DataTable getBanksDt(string IFSC, string MICR = "")
        {
            string cSql;
            // The MICR filter and its parameter are added together, so the query text and
            // parameter list always agree.
            string cWhere = string.IsNullOrEmpty(MICR) ? "" : "AND MICRNO=@MICR ";
            // dataText reads like "BANK NAME | MICR:123", and dataValue joins code, IFSC and MICR
            // with '#'; rows with a blank bank code are left out.
            cSql = $@"SELECT 
                                    LTRIM(RTRIM(DESCR))+' | MICR:'+LTRIM(RTRIM(MICRNO)) as dataText,
                                    LTRIM(RTRIM(BANKCD))+'#'+LTRIM(RTRIM(RTGS))+'#'+LTRIM(RTRIM(MICRNO)) as dataValue,
                                    LTRIM(RTRIM(BANKCD)) as BANKCD,
                                    LTRIM(RTRIM(DESCR)) as BANK, 
                                    LTRIM(RTRIM(MICRNO)) as MICR, 
                                    LTRIM(RTRIM(RTGS)) as RTGS
                            FROM {ssApp.oApp.SessionVars.cDbName}..BANKMAST
                            WHERE BANKCD<>'' AND RTGS=@IFSC " + cWhere + @"
                            ORDER BY DESCR,RTGS";
            SqlDataAdapter daBank = new SqlDataAdapter(cSql, ssConnApp.oApp.oDbEngine.oConnection);
            daBank.SelectCommand.Parameters.AddWithValue("@IFSC", (object)IFSC ?? "");
            if (!string.IsNullOrEmpty(MICR))
                daBank.SelectCommand.Parameters.AddWithValue("@MICR", MICR);
            DataTable dtBook = new DataTable();
            daBank.Fill(dtBook);
            return dtBook;
        }
        /// <summary>
        /// Makes the dropdown visible and rebinds it from getBanksDt, replacing any earlier items;
        /// the caller sets the selection afterwards.
        /// </summary>
        private void bindBanks(string IFSC, string MICR = "")
        {
            cmbBanks.Visible = true;
            DataTable dtBook = getBanksDt(IFSC, MICR);
            cmbBanks.DataSource = dtBook;
            cmbBanks.DataTextField = "dataText";
            cmbBanks.DataValueField = "dataValue";
            cmbBanks.DataBind();
        }

        /// <summary>
        /// Stores the uploaded verification file in session with the account number typed at upload
        /// time.
        /// </summary>
        protected void bankVerificationAsyncFile_UploadedComplete(object sender, AjaxControlToolkit.AsyncFileUploadEventArgs e)
        {
            if (!bankVerificationAsyncFile.HasFile)
            {
                // With no file, a client-side alert is shown and the session is left untouched.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(),"Message", "alertModal('Error', 'Please select Bank verification file (Canceled Cheque/Passbook 1st Page)!');", true);
                return;
            }
            // Clearing the entry first makes the lookup below return null, so a new three-column
            // table is built and the session holds only this upload.
            Session["dtBankVerificationFile"] = null;
            DataTable dtBankVerif = Session["dtBankVerificationFile"] as DataTable;
            if (dtBankVerif == null)
            {
                dtBankVerif = new DataTable();
                dtBankVerif.Clear();
                dtBankVerif.Columns.Add("acNo");
                dtBankVerif.Columns.Add("fileContent");
                dtBankVerif.Columns.Add("fileName");
            }
            DataRow dr = dtBankVerif.NewRow();
            dr["acNo"] = txtBankAccountNumber.Value;
            // The bytes are kept as a string decoded with the platform default encoding.
            dr["fileContent"] = System.Text.Encoding.Default.GetString(bankVerificationAsyncFile.FileBytes);
            dr["fileName"] = bankVerificationAsyncFile.FileName;
            dtBankVerif.Rows.Add(dr);
            Session.Add("dtBankVerificationFile", dtBankVerif);
            // The persisted upload is cleared once the session copy is saved.
            bankVerificationAsyncFile.ClearAllFilesFromPersistedStore();
        }
    }
}
