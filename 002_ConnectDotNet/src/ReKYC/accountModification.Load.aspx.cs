/*
 * The parts of the account modification page that no file of it holds, written from what its
 * methods need: the load wiring (login and licence check, instructions and terms, the current data,
 * the pending change from hdnModType, and the save on submit with its hand-off to e-sign), the tables
 * of existing bank and DP accounts (the DP change applied) and of segments (the ticks), the session
 * clean-up after a saved request, the constants read under names that stand nowhere else, and the
 * controls that the code uses without declaring.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using garvaNor;

namespace Connect_DotNet.ReKYC
{
    public partial class accountModification : commonPageClass
    {
        public const string Addition = "Addition";
        public const string statusOptOut = "Opt Out";
        public const string sentOTP = "Sent OTP";
        public const string validateOTP = "Validate OTP";
        public const string typeUpdateBank = "Update Bank";

        protected HtmlInputHidden hdnBtnUpdateMobileClicked;
        protected HtmlInputHidden hdnBtnUpdateEmailClicked;
        protected HtmlInputHidden hdnNomineeMode;
        protected HtmlInputText txtBankIFSC;
        protected HtmlInputText txtDPID;
        protected HtmlInputText txtDPClientID;
        protected HtmlInputText txtMobile;
        protected HtmlInputText txtEmail;
        protected HtmlInputText txtMobileOTP;
        protected HtmlInputText txtEmailOTP;
        protected HtmlSelect selectBankValidationType;
        protected DropDownList cmbDerivativesIncomeProof;
        protected HtmlButton btnSendMobileOTP;
        protected HtmlButton btnSendEmailOTP;
        protected AsyncFileUpload nomDocAsyncFileUpload;
        protected AsyncFileUpload nomMinorGuardianDocAsyncFileUpload;
        protected AsyncFileUpload dpClientMasterAsyncFileUpload;
        protected AsyncFileUpload bankValidationAsyncFileUpload;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(ssApp.oApp.SessionVars.Subcd))
            {
                showErrorMsg("You must Login to modify your account!"); return;
            }
            if (!ssFunctions.IsLicenseAvailable("REKYC") && !Debugger.IsAttached)
            {
                showErrorMsg("You do not have licence for ReKYC! Please contact Contoso Systems for support. !!!"); return;
            }
            loadModificationRequests();
        }

        /// <summary>
        /// What the page runs past the login and licence checks: on the first load the instructions, the
        /// client's data and the segment ticks; on each load the bank, nominee and DP tables take the change
        /// in hdnModType before populateData lists it (and clears the type); a submit saves the list with its
        /// form PDF and hands the form on to e-sign (its KRA part follows the signing, see pdfEsignSuccess).
        /// </summary>
        private void loadModificationRequests()
        {
            if (!IsPostBack)
            {
                setInstruction();
                bindData();
                bindSegments();
            }
            AddtermsandconditionsHTML();
            bindBankAcounts();
            bindNominees();
            bindDPAccounts();
            populateData();
            if (hdnBtnSubmitModificationRequestsClicked.Value == "1")
            {
                saveRequestsAndGeneratePDF();
                string requestId = getSessionToString("requestId", true), Pdfpath = getSessionToString("Pdfpath", true), esignCoordinatesPath = getSessionToString("coordinatesPath", true);
                // encoded: Mono's Redirect makes one slash of two, which the cipher text may hold
                if (!string.IsNullOrEmpty(Pdfpath) && addStamptoPDF(Pdfpath, requestId))
                    Response.Redirect("~/ReKYC/pdfEsign.aspx?qsdata=" + HttpUtility.UrlEncode(Connect_DotNet.eKYC.eKYCfunctions.getQSdata(reqTypeREKYCMOD + "####" + requestId + "####" + Pdfpath + "####" + esignCoordinatesPath, true)));
            }
        }

        /// <summary>
        /// The client's open bank accounts (BKMAST), cAcNo alone when given, with the columns the
        /// bank grid and its changes use.
        /// </summary>
        private DataTable getBanksTable(string cAcNo)
        {
            string cSQL = @"SELECT LTRIM(RTRIM(BKMAST.ACNO)) + LTRIM(RTRIM(BKMAST.SUBCD)) as ID, LTRIM(RTRIM(BKMAST.TYPE)) as TYPE,
                                LTRIM(RTRIM(BKMAST.BANKCD)) as BANKCD, LTRIM(RTRIM(BANKMAST.DESCR)) as BANK, LTRIM(RTRIM(BANKMAST.RTGS)) as RTGS,
                                LTRIM(RTRIM(BANKMAST.MICRNO)) as MICR, LTRIM(RTRIM(BKMAST.ACNO)) as ACNO, LTRIM(RTRIM(BKMAST.CLIENTNAME)) as CLIENTNAME
                            FROM " + ssApp.oApp.SessionVars.cDbName + @"..BKMAST
                            JOIN " + ssApp.oApp.SessionVars.cDbName + @"..BANKMAST on BANKMAST.BANKCD=BKMAST.BANKCD
                            WHERE Closed=0 AND RegPending=0 AND SUBCD=@subcd AND (@acno='' OR BKMAST.ACNO=@acno)";
            DataTable dt = fillTable(cSQL, cAcNo);
            dt.Columns.Add("modStatus", typeof(string)).DefaultValue = "Available";
            dt.Columns.Add("btnDisplay", typeof(string)).DefaultValue = displayBlock;
            dt.Columns.Add("apiValidation", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("apiSuccess", typeof(bool)).DefaultValue = false;
            dt.Columns.Add("apiResponse", typeof(string)).DefaultValue = "";
            foreach (DataRow dr in dt.Rows)
            {
                dr["modStatus"] = "Available"; dr["btnDisplay"] = displayBlock;
                dr["apiValidation"] = false; dr["apiSuccess"] = false; dr["apiResponse"] = "";
            }
            return dt;
        }

        /// <summary>
        /// The client's open DP accounts (CDMAST with DPMAST), cClientId alone when given.
        /// </summary>
        private DataTable getDPTable(string cClientId)
        {
            string cSQL = @"SELECT LTRIM(RTRIM(DPMAST.DPID)) + LTRIM(RTRIM(CDMAST.CLIENTID)) as ID, LTRIM(RTRIM(CDMAST.TYPE)) as TYPE,
                                LTRIM(RTRIM(DPMAST.DPID)) as DPID, LTRIM(RTRIM(DPMAST.DESCR)) as DPName, LTRIM(RTRIM(CDMAST.CLIENTID)) as CLIENTID,
                                'Available' as modStatus
                            FROM " + ssApp.oApp.SessionVars.cDbName + @"..CDMAST
                            JOIN " + ssApp.oApp.SessionVars.cDbName + @"..DPMAST on DPMAST.DPCODE=CDMAST.DPCODE
                            WHERE CDMAST.Closed=0 AND CDMAST.RegPending=0 AND CDMAST.SUBCD=@subcd AND (@acno='' OR CDMAST.CLIENTID=@acno)";
            return fillTable(cSQL, cClientId);
        }

        /// <summary>
        /// The client's DP accounts (Session["dtDP"]) with the DP change in hdnModType applied, as bindBankAcounts
        /// does for banks: Add DP adds the account txtDPID + txtDPClientID (its name from DPMAST; the primary when
        /// it is the first), Set Primary DP / Set Secondary DP mark that account so (a new primary makes the
        /// current one secondary).
        /// </summary>
        private void bindDPAccounts()
        {
            DataTable dt = Session["dtDP"] as DataTable ?? getDPTable("");
            foreach (DataColumn dc in dt.Columns) dc.ReadOnly = false;
            string ID = txtDPID.Value + txtDPClientID.Value;
            DataRow[] drs = dt.Select("ID = '" + ID.Replace("'", "''") + "'");
            if (hdnModType.Value.Contains(typeAddDP) && !string.IsNullOrEmpty(txtDPID.Value) && !string.IsNullOrEmpty(txtDPClientID.Value) && drs.Length == 0)
            {
                string DPName = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DPMAST"), "DESCR", "DPID=@dpid",
                    new System.Collections.Generic.Dictionary<string, object> { { "@dpid", txtDPID.Value } }).Trim();
                dt.Rows.Add(ID, dt.Rows.Count == 0 ? selectPrimary : "Secondary", txtDPID.Value, DPName, txtDPClientID.Value, statusAdd);
            }
            else if (hdnModType.Value.Contains(typeSetPrimaryDP) && drs.Length > 0)
            {
                foreach (DataRow dr in dt.Select("TYPE = '" + selectPrimary + "'"))
                {
                    dr["TYPE"] = "Secondary"; dr["modStatus"] = statusSetSecondary;
                }
                drs[0]["TYPE"] = selectPrimary; drs[0]["modStatus"] = statusSetPrimary;
            }
            else if (hdnModType.Value.Contains(typeSetSecondaryDP) && drs.Length > 0)
            {
                drs[0]["TYPE"] = "Secondary"; drs[0]["modStatus"] = statusSetSecondary;
            }
            Session["dtDP"] = dt;
        }

        /// <summary>
        /// The segment ticks from getAvailableSegments: value system#co#status#segment#exchange, as populateData
        /// and saveSegment read it, ticked where the client is active.
        /// </summary>
        private void bindSegments()
        {
            foreach (DataRow dr in getAvailableSegments().Rows)
                chblSegments.Items.Add(new ListItem(Convert.ToString(dr["RealExchange"]) + " " + Convert.ToString(dr["segment"]),
                    dr["system"] + "#" + dr["co"] + "#" + dr["status"] + "#" + dr["segment"] + "#" + dr["RealExchange"]) { Selected = Convert.ToString(dr["status"]) == Active });
        }

        /// <summary>
        /// The exchange segments (GetRealExchangeCursor) with the client's registration status in each.
        /// </summary>
        private DataTable getAvailableSegments()
        {
            string cSQL = @"SELECT RE.system, RE.co, CLREG.status, RE.segment, RE.RealExchange
                            FROM " + ssApp.oApp.SessionVars.cDbName + @".dbo.GetRealExchangeCursor('') RE
                            OUTER APPLY " + ssApp.oApp.SessionVars.cDbName + @".dbo.itvfGetClientRegStatus(@subcd, RE.co, getDate()) CLREG
                            WHERE @acno=''";
            return fillTable(cSQL, "");
        }

        private DataTable fillTable(string cSQL, string cAcNo)
        {
            var adapter = new System.Data.SqlClient.SqlDataAdapter(cSQL, ssConnApp.oApp.oDbEngine.oConnection);
            adapter.SelectCommand.Parameters.AddWithValue("@subcd", ssApp.oApp.SessionVars.Subcd ?? "");
            adapter.SelectCommand.Parameters.AddWithValue("@acno", cAcNo ?? "");
            DataTable dt = new DataTable();
            adapter.Fill(dt);
            return dt;
        }

        /// <summary>
        /// A new primary bank makes the current primary accounts secondary.
        /// </summary>
        private void setSecondaryBankAuto(DataTable dt)
        {
            foreach (DataRow dr in dt.Select("TYPE = '" + selectPrimary + "'"))
            {
                dr["TYPE"] = "Secondary";
                dr["modStatus"] = statusSetSecondary;
                dr["btnDisplay"] = displayNone;
            }
        }

        /// <summary>
        /// The DDPI wording of the Word route, as the OpenXml replaceDDPIVariables writes it,
        /// through the template's replaceText macro.
        /// </summary>
        private void replaceDDPIVariables(Microsoft.Office.Interop.Word.Application wordApp, string requestId, bool isDDPI, bool isDDPIAddition)
        {
            wordApp.Run("replaceText", "##DDPI##", isDDPI ? (isDDPIAddition ? "DDPI to be Added" : "DDPI to be Revoked") : "NA");
            wordApp.Run("replaceText", "##DDPIClientName##", isDDPI ? ssApp.oApp.SessionVars.UserFullName : "NA");
            wordApp.Run("replaceText", "##DDPIUCC##", isDDPI ? ssApp.oApp.SessionVars.UserName : "NA");
        }

        /// <summary>
        /// Forgets the pending changes, the uploads and the cached data of this request once it is saved.
        /// </summary>
        private void clearSessionsData()
        {
            foreach (string key in new[] { "dtAccountModification", "dtBanks", "dtNominees", "dtDP", "dtMast", "dtNomDocFilesUpload",
                "dtNomGuardianDocFilesUpload", "dtDPClientMasterAsyncFileUpload", "dtBankValidationAsyncFileUpload", "BankVerificationAPIdata",
                "newMobile", "newEmail" })
                Session.Remove(key);
        }
    }
}
