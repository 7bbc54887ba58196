namespace Connect_DotNet.testing
{
    public partial class testing
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox TextBox1;
    }
}
