namespace Connect_DotNet
{
    public partial class ErrorPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm fromError;
    }
}
