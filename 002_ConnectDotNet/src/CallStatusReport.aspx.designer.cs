namespace Connect_DotNet
{
	public partial class CallStatusReport
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm frmCallStatus;

		protected global::System.Web.UI.WebControls.HiddenField hdnSourceId;

		protected global::DevExpress.Web.ASPxDateEdit dtFrom;

		protected global::DevExpress.Web.ASPxDateEdit dtTo;

		protected global::garvaNor.Controls.BrowserControls.ASPxCheckBox chkSuccess;

		protected global::garvaNor.Controls.BrowserControls.ASPxButton btnView;

		protected global::DevExpress.Web.ASPxGridView grdParent;
	}
}
