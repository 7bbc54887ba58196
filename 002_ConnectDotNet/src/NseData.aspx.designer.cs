namespace Connect_DotNet
{
    public partial class NseData
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
