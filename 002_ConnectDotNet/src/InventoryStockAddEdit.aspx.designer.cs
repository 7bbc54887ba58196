namespace Connect_DotNet
{
    public partial class InventoryStockAddEdit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmStockAddEdit;

        protected global::garvaNor.Controls.BrowserControls.ASPxTextBox txtProduct;

        protected global::DevExpress.Web.ASPxComboBox cboSuppliers;

        protected global::garvaNor.Controls.BrowserControls.ASPxTextBox txtQuantity;
    }
}
