namespace Connect_DotNet.ReActivation
{
    public partial class contact
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnRequest;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnRequestClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMobile;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobile;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMobileNew;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobileNew;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEmail;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmail;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEmailNew;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmailNew;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl smMsg;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSendOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl msgOTPSentSuccessfully;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMobileOTP;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmailOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDebugOTP;
    }
}
