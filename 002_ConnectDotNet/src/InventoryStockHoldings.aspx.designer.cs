namespace Connect_DotNet
{
    public partial class InventoryStockHoldings
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmHoldings;

        protected global::System.Web.UI.WebControls.HiddenField hdnProductCd;

        protected global::DevExpress.Web.ASPxComboBox cboInventoryHeads;

        protected global::garvaNor.Controls.BrowserControls.ASPxButton btnView;

        protected global::DevExpress.Web.ASPxGridView grdHoldings;
    }
}
