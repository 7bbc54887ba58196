namespace Connect_DotNet
{
	public partial class AmfiData
	{
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
	}
}
