namespace Connect_DotNet
{
    public partial class NewClientStatus
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmNewClientStatus;

        protected global::garvaNor.Controls.BrowserControls.ASPxRadioButton rbnNotPaidNotTraded;

        protected global::garvaNor.Controls.BrowserControls.ASPxRadioButton rbnPaidNotTraded;

        protected global::garvaNor.Controls.BrowserControls.ASPxButton btnView;

        protected global::DevExpress.Web.ASPxGridView grdStatusReport;
    }
}
