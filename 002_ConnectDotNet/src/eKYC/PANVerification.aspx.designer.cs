namespace Connect_DotNet.eKYC
{
    public partial class PANVerification
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.UpdatePanel UpdatePanel2;

        protected global::System.Web.UI.WebControls.Button btnPANVerification;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnPANVerificationClicked;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtPAN;

        protected global::System.Web.UI.HtmlControls.HtmlInputGenericControl dtBirthdate;

        protected global::System.Web.UI.HtmlControls.HtmlButton btnVerification;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;

        protected global::System.Web.UI.HtmlControls.HtmlButton btnContinue;
    }
}
