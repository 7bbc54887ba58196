namespace Connect_DotNet
{
    public partial class Test1
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
