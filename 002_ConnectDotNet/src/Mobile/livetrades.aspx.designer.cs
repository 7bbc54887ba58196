namespace Connect_DotNet.Mobile
{
    public partial class livetrades
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hTradeRecordsStatus;
    }
}
