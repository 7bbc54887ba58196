namespace Connect_DotNet.eKYC
{
    public partial class YourDetails
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnEmailVerification;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnEmailVerificationClicked;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtFirstName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtMiddleName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtLastName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmail;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl smMsg;
        protected global::System.Web.UI.WebControls.DropDownList cmbDependancy;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmailOTP;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnSendEmailOTP;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divResendValidate;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDebugOTP;
    }
}
