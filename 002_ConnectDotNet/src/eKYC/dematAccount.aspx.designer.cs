namespace Connect_DotNet.eKYC
{
    public partial class dematAccount
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDematAccountSelect;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectOpenDematAccount;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDepository;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectDepository;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectExistingDematAccount;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divExistingDematAccount;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtDPName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtDPID;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtDPClientID;
        protected global::AjaxControlToolkit.AsyncFileUpload dpClientMasterAsyncFileUpload;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDPClientMasterAsyncFileUpload;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOtherDetails;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectDDPI;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectAutomaticCredit;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectInstructPledgeInstructions;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectShareEmailRTA;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectElectronicHoldingStatement;
        protected global::System.Web.UI.HtmlControls.HtmlSelect selectDividendInterestDirectly;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnDPTariffRadioValue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDPTariffCharges;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnContinue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertInfoMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDDPItermsandconditionsHTML;
    }
}
