namespace Connect_DotNet.eKYC
{
    public partial class authRepresentative
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
    }
}
