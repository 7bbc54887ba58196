namespace Connect_DotNet.Symphony
{
    public partial class BOSilentLogin
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLoading;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divError;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divErrorMsg;

        protected global::System.Web.UI.WebControls.Button btnRedirectToLogin;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnRedirectToLoginClick;
    }
}
