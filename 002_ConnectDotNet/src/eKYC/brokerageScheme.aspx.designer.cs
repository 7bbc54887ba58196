namespace Connect_DotNet.eKYC
{
    public partial class brokerageScheme
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm schemeForm;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl schemesGrid;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl selectedSchemeName;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnSelectedScheme;

        protected global::System.Web.UI.WebControls.Button btnContinueClick;
    }
}
