namespace Connect_DotNet.eKYC
{
    public partial class SignaturePad
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.HiddenField hfSignatureData;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Panel pnlSaved;
        protected global::System.Web.UI.WebControls.Image imgSaved;
    }
}
