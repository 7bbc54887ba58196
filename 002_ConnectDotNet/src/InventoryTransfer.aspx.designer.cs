namespace Connect_DotNet
{
    public partial class InventoryTransfer
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmTransfer;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::garvaNor.Controls.BrowserControls.ASPxTextBox txtProduct;

        protected global::DevExpress.Web.ASPxLabel lblStockInHand;

        protected global::DevExpress.Web.ASPxComboBox cboEntities;

        protected global::DevExpress.Web.ASPxLabel lblBranch;

        protected global::DevExpress.Web.ASPxComboBox cboBranches;

        protected global::AjaxControlToolkit.AutoCompleteExtender AutoCompleteExtender1;

        protected global::System.Web.UI.WebControls.HiddenField hdnEntity;

        protected global::System.Web.UI.WebControls.TextBox txtEntity;

        protected global::garvaNor.Controls.BrowserControls.ASPxTextBox txtQuantity;
    }
}
