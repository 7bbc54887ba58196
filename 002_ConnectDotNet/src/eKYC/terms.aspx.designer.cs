namespace Connect_DotNet.eKYC
{
    public partial class terms
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanTopHeader;
    }
}
