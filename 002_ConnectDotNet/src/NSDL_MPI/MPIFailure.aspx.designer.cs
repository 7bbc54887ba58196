namespace Connect_DotNet.NSDL_MPI
{
    public partial class failure
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
