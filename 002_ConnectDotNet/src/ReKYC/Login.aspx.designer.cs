namespace Connect_DotNet.ReKYC
{
    public partial class Login
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.UpdatePanel UpdatePanel2;

        protected global::System.Web.UI.WebControls.Button btnContinueClicked;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnPassword;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMain;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtUserId;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPassword;

        protected global::System.Web.UI.HtmlControls.HtmlInputPassword txtPassword;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMobileNumber;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEmailId;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtOTP;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDebugOTP;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divErrorMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanError;
    }
}
