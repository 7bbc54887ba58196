namespace Connect_DotNet.eKYC
{
    public partial class IPV
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.UpdatePanel UpdatePanel2;

        protected global::System.Web.UI.WebControls.Button btnContinueClick;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanNumberCode;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnLatitude;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnLongitude;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnTimestamp;
    }
}
