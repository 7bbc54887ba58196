namespace Connect_DotNet.eKYC
{
    public partial class addBank
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hFullName;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDOB;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobile;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmail;

        protected global::System.Web.UI.UpdatePanel UpdatePanel2;

        protected global::System.Web.UI.WebControls.Button btnContinueClick;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtBankIFSC;

        protected global::System.Web.UI.WebControls.Button btnFindBank;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSelectBank;

        protected global::System.Web.UI.WebControls.DropDownList cmbBanks;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEnterBankDetails;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtBank;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtBankMICR;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtBankAccountNumber;

        protected global::System.Web.UI.HtmlControls.HtmlInputPassword txtConfirmBankAccountNumber;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divBankValidation;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBankValidation;

        protected global::System.Web.UI.HtmlControls.HtmlSelect selectBankVerificationType;

        protected global::AjaxControlToolkit.AsyncFileUpload bankVerificationAsyncFile;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanBankVerificationFileUpload;

        protected global::System.Web.UI.HtmlControls.HtmlButton btnContinue;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTerms;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
    }
}
