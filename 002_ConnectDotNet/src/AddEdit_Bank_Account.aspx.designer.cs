namespace Connect_DotNet
{
	public partial class AddEdit_Bank_Account
	{
		protected System.Web.UI.HtmlControls.HtmlForm frmBankAddEdit;
		protected System.Web.UI.ScriptManager ScriptManager1;
		protected DevExpress.Web.ASPxLabel ShLabel1;
		protected DevExpress.Web.ASPxComboBox cboType;
		protected DevExpress.Web.ASPxLabel ShLabel40;
		protected AjaxControlToolkit.AutoCompleteExtender AutoCompleteExtenderBank;
		protected System.Web.UI.WebControls.HiddenField hdnBankCode;
		protected System.Web.UI.WebControls.TextBox txtBank;
		protected DevExpress.Web.ASPxLabel ShLabel2;
		protected DevExpress.Web.ASPxTextBox txtRTGSNo;
		protected DevExpress.Web.ASPxLabel ShLabel4;
		protected DevExpress.Web.ASPxTextBox txtMICRNo;
		protected DevExpress.Web.ASPxLabel ShLabel5;
		protected DevExpress.Web.ASPxTextBox txtAccountNo;
		protected DevExpress.Web.ASPxLabel ShLabel6;
		protected DevExpress.Web.ASPxComboBox cboAccountType;
		protected DevExpress.Web.ASPxLabel ShLabel3;
		protected DevExpress.Web.ASPxTextBox txtClientName;
	}
}
