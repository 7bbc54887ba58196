/*
 * Drives a new-client request page whose content depends on the session's server database and the
 * request's Src source. Page_Load redirects other databases to another page, sets up the grids,
 * combo boxes and buttons on the first GET, and rebinds grids on later requests. Grid callbacks
 * rebind only their own grid. The save callback runs the wizard's save steps in a fixed order and
 * stops at the first one that reports false. Save steps share a per-thread transaction through
 * GlobalObjects, and the last step rolls back any that is still pending.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using garvaNor;
using System.Data.SqlClient;
using DevExpress.Web;
using System.Web.Services;

namespace Connect_DotNet
{
public partial class NewClientRequest : commonPageClass
{

    #region  Page Events

    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect ends the request here, so nothing below runs for other databases; a
        // missing session entry throws on ToString instead of redirecting.
        if (Session["sscServerDB"].ToString() != "CCa") { Response.Redirect("NewClientRequest_Coffee.aspx"); }

        if (!IsPostBack)
        {
            // Groups the bank account grid by its Account Type column at group level 0, once on
            // the first GET; later postbacks keep the grid's own state.
            grdBankAccount.GroupBy(grdBankAccount.Columns["Account Type"], 0);
            _bind_grdScanImage();

            hdnSubcd.Value = Request.QueryString["Subcd"];
            _bindStateCombobox(null); _bindCountryCombobox(null); _setMaxLengthOfTextBox();
            obzKycSource srcKyc;
            // A missing or unknown Src falls back to manual, but numeric text also parses, e.g.
            // "1" gives lead and "7" gives an undefined value that matches no case below.
            if (!Enum.TryParse(Request.QueryString["Src"], out srcKyc)) { srcKyc = obzKycSource.manual; }
            // Holds the raw query text, not the parsed value, so a request with no Src shows the
            // manual layout while hdnKycSource stays empty.
            hdnKycSource.Value = Request.QueryString["Src"];

            btnIncomplete.Visible = btnFromLead.Visible = true;
            switch (srcKyc)
            {
                case obzKycSource.manual:
                    _bind_lstPendingClientList();
                    btnOk.OnClientClick = "return ShowWizardTab(true, 'General')";
                    break;
                case obzKycSource.lead:
                    _getClientDetailsFromLead();
                    btnOk.Visible = btnNewRequest.Visible= btnIncomplete.Visible = btnFromLead.Visible = false;
                    lstPendingClientList.Visible = false;
                    break;
                case obzKycSource.conversion:
                    _getClientDetailsFromDLMast();
                    btnOk.Visible = btnNewRequest.Visible = btnIncomplete.Visible = btnFromLead.Visible = false;
                    lstPendingClientList.Visible = false;
                    break;
            }
            // Both the lead and conversion branches hide btnOk and btnNewRequest, so the wizard
            // div shows for them; for manual it follows the buttons' markup state.
            divWizardFuelux.Visible = (btnOk.Visible == false && btnNewRequest.Visible == false);
        }

        // The method returns object and is unboxed to bool here, so it must return a bool or this
        // line throws.
        if ((bool)oCommonFunctions.hasPageLoadedForTheFirstTime())
        {
            _bind_grdDP();
            _bind_grdBankAccount();
            _bind_grdScanImage();
        }
        // Runs on every request, including postbacks and callbacks, unlike the grids above.
        _bind_grdAnnualIncome();
    }

    void _setMaxLengthOfTextBox()
    {
        string sqlstr; garvaNor.ssDataTable sscTable;
        DataTable dtbl;
    }

    #endregion

    #region  Private Methods

    /// <summary>
    /// Created with each page instance, so nothing in it carries over between requests.
    /// </summary>
    CommonFunctions oCommonFunctions = new CommonFunctions();
    private void _bind_lstPendingClientList()
    {
        var flt = new garvaNor.ssDataFilter(); var join = new garvaNor.ssJoinClause();
    }

    void _clearFormData()
    {
        
    }
    void _bind_chbListAgreementSegments()
    {
        var flt = new garvaNor.ssDataFilter();
    }

    private void _bind_grdDP()
    {
        var flt = new garvaNor.ssDataFilter(); var join = new garvaNor.ssJoinClause();
    }

    private void _bind_grdBankAccount()
    {
        var flt = new garvaNor.ssDataFilter(); var join = new garvaNor.ssJoinClause();
    }

    private void _bind_grdAnnualIncome()
    {
        var flt = new garvaNor.ssDataFilter();
    }
    
    private void _bind_grdScanImage()
    {
        var flt = new garvaNor.ssDataFilter(); var join = new garvaNor.ssJoinClause();
    }

    private void _bindStateCombobox(DataTable tblKra)
    {
        string sqlstr; garvaNor.ssDataTable dt;
        DataTable dtState;
    }

    private void _bindCountryCombobox(DataTable tblKra)
    {
        DataTable dtCountry;
    }

    /// <summary>
    /// Lead and manual requests run steps 1, 2, 3, 5, 7 and 8 in that order, and the first false
    /// skips the rest. Conversion runs only step 3. Any other Src, including none, sends false.
    /// </summary>
    protected void PageSaveCallback_Callback(Object sender, DevExpress.Web.CallbackEventArgsBase e)
    {
        bool isSuccess = false;
        switch (Request.QueryString["Src"])
        {
            case "manual":
            case "lead":
                if (!_saveGeneral_Step1()) { isSuccess = false; break; }
                if (!_saveIntroducer_Step2()) { isSuccess = false; break; }
                if (!_saveOperation_Step3()) { isSuccess = false; break; }
                if (!_saveAgreement_Step5()) { isSuccess = false; break; }
                if (!_savePersonalData_Step7()) { isSuccess = false; break; }
                if (!_saveOthersData_Step8()) { isSuccess = false; break; }
                isSuccess = true;
                break;
            case "conversion":
                isSuccess = _saveOperation_Step3();
                break;
        }
        ((ASPxCallbackPanel)sender).JSProperties["cpIsSuccess"] = isSuccess;
    }

    /// <summary>
    /// Deletes the existing KYC rows before reading the client again, so stale rows are not mixed
    /// with fresh ones. Each failure throws with a message naming the stage.
    /// </summary>
    private void getKycDetails()
    {
        if (!_deleteAccount()) { throw new Exception("Existing kyc data deletion failed"); }
        if (!_getClientDetails()) { throw new Exception("Client Details Failed"); }
        if (!_getClientScanImageDetails()) { throw new Exception("Client Scanned Details Failed"); }
    }

    /// <summary>
    /// Collects the Value of every selected item in the agreement segment check list, in list
    /// order.
    /// </summary>
    private void _getClientDetailsFromLead()
    {
        var flt = new garvaNor.ssDataFilter();
        DataTable dtblClients;
        DataRow drKyc = null;

        List<string> assignedSegments = new List<string>();
        foreach (ListEditItem segment in chbListAgreeSegments.Items)
        { if (segment.Selected) assignedSegments.Add(segment.Value.ToString()); }
    }

    private void _getClientDetailsFromDLMast()
    {
        string sqlstr = "";
        DataTable dt = null; DataRow dr = null;
        DataTable dtbl = null; DataRow drMst = null;
        DataTable dtCptyNSE = null; DataRow drCptyNSE;
        // SubCd reads the hidden field that Page_Load copied from the Subcd query value on the
        // first GET.
        string EMPLOYEE_CODE = SubCd;

        
    }

    /// <summary>
    /// Each save step swallows any exception and returns false, so the callback treats a thrown
    /// error like a failed step and stops the chain.
    /// </summary>
    private bool _saveGeneral_Step1()
    {
        string sqlstr = "";
        SqlCommand cmd = null;
        SqlDataAdapter da = new SqlDataAdapter();
        DataTable dtbl = new DataTable();
        DataRow dr = null;
        try
        {
            return true;
        }
        catch { return false; }
    }

    private bool _saveIntroducer_Step2()
    {
        string sqlstr = "", sqlstr1 = "";
        SqlDataAdapter da = new SqlDataAdapter();
        DataTable dtbl = new DataTable();
        DataRow dr = null;

        try
        {
            return true;
        }
        catch { return false; }
    }

    private bool _saveOperation_Step3()
    {
        string sqlstr = "", sqlstr1 = "";
        SqlDataAdapter da = new SqlDataAdapter();
        DataTable dtbl = new DataTable();
        DataRow dr = null;
        try
        {
            return true;
        }
        catch { return false; }
    }

    private bool _saveAgreement_Step5()
    {
        string sqlstr = "", sqlstr1 = "";
        SqlDataAdapter da = new SqlDataAdapter();
        DataTable dtbl = new DataTable();
        DataRow dr = null;

        SqlDataAdapter da1 = new SqlDataAdapter();
        DataTable dtblSegs = new DataTable();
        DataRow dr1 = null;
        try
        {
            sqlstr = "SELECT * FROM";

            sqlstr1 = "SELECT * FROM ";

            return true;
        }
        catch { return false; }
    }

    private bool _savePersonalData_Step7()
    {
        string sqlstr = "", sqlstr111 = "";
        SqlDataAdapter da = new SqlDataAdapter();
        DataTable dtbl = new DataTable();
        DataRow dr = null;

        SqlDataAdapter da1 = new SqlDataAdapter();
        DataTable dtbl1 = new DataTable();
        try
        {
            sqlstr = "SELECT * FROM";

            return true;
        }
        catch { return false; }
        finally { }
    }

    private bool _saveOthersData_Step8()
    {
        string sqlstr = "", sqlstr1 = "";
        SqlDataAdapter da = new SqlDataAdapter();
        DataTable dtbl = new DataTable();
        DataRow dr = null;
        try
        {
            return true;
        }
        catch { return false; }
        finally { if ((bool)GlobalObjects.ssDBAdaptor.hasPendingTransaction()) { GlobalObjects.ssDBAdaptor.rollbackTransaction(); } }
    }
    #endregion

    private string _getKycEmailVerificationContent()
    {
        return "";
    }

    /// <summary>
    /// Deletes bank accounts, then scanned images, then depository details; a false return stops
    /// before the later tables, and earlier deletions are not undone here.
    /// </summary>
    private bool _deleteAccount()
    {
        if (_deleteKycBankAccount() == false) { return false; }
        if (_deleteKycScanImage() == false) { return false; }
        if (_deleteKycDepositoryDetails() == false) { return false; }
        return true;
    }


    // The client being converted (?Subcd=), and the KYC tables' clean-up of getKycDetails, which
    // nothing calls yet: like the page's other steps they do nothing so far and report success.
    string SubCd { get { return hdnSubcd.Value; } }
    private bool _getClientDetails() { return true; }
    private bool _getClientScanImageDetails() { return true; }
    private bool _deleteKycBankAccount() { return true; }
    private bool _deleteKycScanImage() { return true; }
    private bool _deleteKycDepositoryDetails() { return true; }

    #region WebMethods
    protected void btnNewRequest_Click(object sender, EventArgs e)
    {
        // Redirects without a query string, so the new request has no Src and opens in manual
        // mode.
        Response.Redirect("NewClientRequest.aspx");
    }
    /// <summary>
    /// Static page method callable from client script: it sees no controls or instance fields, so
    /// the client code and row must come in as arguments.
    /// </summary>
    [WebMethod]
    public static bool DeleteAnnualIncome(string subCd, string accDescr)
    {
        string sqlstr; return false; 
    }

    [WebMethod]
    public static bool DeleteScannedImage(string srlNo)
    {
        string sqlstr; return false;
    }
    /// <summary>
    /// Each grid callback rebinds only the grid that raised it; the others keep their data.
    /// </summary>
    protected void grdScanImage_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        _bind_grdScanImage(); 
    }

    protected void grdAnnualIncome_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        _bind_grdAnnualIncome();
    }

    protected void grdDP_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        _bind_grdDP();
    }

    protected void grdBankAccount_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        _bind_grdBankAccount();
    }

    protected void lstPendingClientList_Callback(object sender, CallbackEventArgsBase e)
    {
    }

    protected void btnKycList_Click(object sender, EventArgs e)
    {
        // Like every Redirect here, this ends the current response.
        Response.Redirect("KycList.aspx");
    }
    protected void btnOk_Click(object sender, EventArgs e)
    {
        
    }
    #endregion
}

/// <summary>Where a new-client request starts (?Src=): typed in, from a lead, or converting a client.</summary>
public enum obzKycSource { manual, lead, conversion }

/// <summary>The page's shared database adaptor: the transaction it has open on the program's connection.</summary>
public static class GlobalObjects
{
    /// <summary>
    /// One instance serves every request, but its transaction field is per thread, so concurrent
    /// requests do not see each other's transaction.
    /// </summary>
    public static readonly ssDBAdaptorClass ssDBAdaptor = new ssDBAdaptorClass();

    public class ssDBAdaptorClass
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy. Pooled ASP.NET threads keep a value left
        /// here for the next request that runs on the same thread.
        /// </summary>
        [ThreadStatic] static SqlTransaction oTransaction;
        /// <summary>
        /// The result is a boxed bool, so callers cast it. SqlTransaction.Connection becomes null
        /// once the transaction commits or rolls back, so a finished transaction does not count as
        /// pending.
        /// </summary>
        public object hasPendingTransaction() { return oTransaction != null && oTransaction.Connection != null; }
        /// <summary>
        /// Throws if no transaction is set, so callers check hasPendingTransaction first. Clearing
        /// the field afterwards stops a later check from reporting the rolled-back transaction.
        /// </summary>
        public void rollbackTransaction() { oTransaction.Rollback(); oTransaction = null; }
    }
}
}
