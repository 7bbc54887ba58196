namespace Connect_DotNet
{
	public partial class Client_MtfReg
	{
		protected System.Web.UI.HtmlControls.HtmlForm frmClMtfReg;
		protected System.Web.UI.WebControls.HiddenField hdnIsAgreementPresent;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divAgreement;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divSubmit;
		protected DevExpress.Web.ASPxCheckBox chkAgree;
		protected DevExpress.Web.ASPxButton btnSubmit;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divSuccessful;
	}
}
