namespace Connect_DotNet
{
	public partial class Client_MtfRequest
	{
		protected System.Web.UI.HtmlControls.HtmlForm frmClMtfReq;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divTop;
		protected DevExpress.Web.ASPxLabel lblDate;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divGrid;
		protected DevExpress.Web.ASPxGridView grdTrades;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divSummary;
		protected DevExpress.Web.ASPxLabel lblCurrent;
		protected DevExpress.Web.ASPxLabel lblFreshSum;
		protected DevExpress.Web.ASPxLabel lblReleaseSum;
		protected DevExpress.Web.ASPxLabel lblFinal;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divSubmit;
		protected DevExpress.Web.ASPxCheckBox chkAgree;
		protected DevExpress.Web.ASPxButton btnSubmit;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divSuccessful;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divAlreadyRequested;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divMtfReg;
	}
}
