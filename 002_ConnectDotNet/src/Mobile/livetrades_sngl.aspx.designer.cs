namespace Connect_DotNet.Mobile
{
    public partial class livetrades_sngl
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hTradeRecordsStatus;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnSubcd;
    }
}
