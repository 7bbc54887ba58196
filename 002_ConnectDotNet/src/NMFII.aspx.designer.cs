namespace Connect_DotNet
{
    public partial class NMFII
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
