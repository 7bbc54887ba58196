namespace Connect_DotNet
{
    public partial class PageResponseAnalysis
    {
        protected global::System.Web.UI.WebControls.Panel pnlAccessMessage;

        protected global::System.Web.UI.WebControls.Panel pnlData;

        protected global::System.Web.UI.HtmlControls.HtmlForm frmAnalysis;

        protected global::DevExpress.Web.ASPxDateEdit dtFrom;

        protected global::DevExpress.Web.ASPxDateEdit dtTo;

        protected global::garvaNor.Controls.BrowserControls.ASPxButton btnView;

        protected global::DevExpress.Web.ASPxGridView grdAnlytics;
    }
}
