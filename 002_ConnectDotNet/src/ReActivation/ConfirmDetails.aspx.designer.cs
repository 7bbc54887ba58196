namespace Connect_DotNet.ReActivation
{
    public partial class ConfirmDetails
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl paraTitle;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanLastTradeDt;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMain;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtPAN;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtUCC;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobile;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmail;
        protected global::System.Web.UI.HtmlControls.HtmlTextArea txtAddress;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAnualIncome;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divProceedToAll;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanLastTradeDate;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divButtons;
        protected global::System.Web.UI.WebControls.Button btnRequest;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnRequestClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl msgOTPSentSuccessfully;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobileOTP;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmailOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDebugOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divErrorMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLinkReKYCStatus;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor linkReKYCStatus;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionMobile;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionEmail;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionAddress;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox optionIncome;
    }
}
