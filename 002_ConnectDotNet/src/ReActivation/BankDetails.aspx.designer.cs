namespace Connect_DotNet.ReActivation
{
    public partial class BankDetails
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divChangeNewBank;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtBankIFSC;
        protected global::System.Web.UI.WebControls.Button btnFindBank;
        protected global::System.Web.UI.WebControls.DropDownList cmbBanks;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtBankAccountNumber;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtConfirmBankAccountNumber;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divBankValidation;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBankValidation;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectBankVerificationType;
        protected global::AjaxControlToolkit.AsyncFileUpload bankVerificationAsyncFile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanBankVerificationFileUpload;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPAN;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAadhaar;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanBrokerName;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnContinue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPreviousSteps;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDigiLocker;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkAddress;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkCapturePhoto;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkIncomeProfile;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkTradingPreference;
    }
}
