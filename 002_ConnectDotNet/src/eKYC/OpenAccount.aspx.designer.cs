// The controls of OpenAccount.aspx (the page came without a designer file).
namespace Connect_DotNet.eKYC
{
    public partial class OpenAccount
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMain;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divErrorMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanError;
        protected global::System.Web.UI.WebControls.DropDownList cmbDependancy;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobile;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnMobileVerificationClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl btnSendMobileOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divChkbxIagree;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobileOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divResendValidate;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl smMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDebugOTP;
        protected global::System.Web.UI.WebControls.Button btnMobileVerification;
    }
}
