namespace Connect_DotNet.testing
{
    public partial class QRCodeTest
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox txtQRCode;

        protected global::System.Web.UI.WebControls.Button btnGenerate;

        protected global::System.Web.UI.WebControls.PlaceHolder plBarCode;
    }
}
