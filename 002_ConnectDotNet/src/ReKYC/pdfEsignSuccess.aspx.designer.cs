namespace Connect_DotNet.ReKYC
{
    public partial class pdfEsignSuccess
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divmsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanName;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMsg;
        protected global::System.Web.UI.WebControls.Button btnDownloadClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnDownloadClicked;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnDownloadApplicationPDF;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnDownloadKRAPDF;
        protected global::System.Web.UI.WebControls.HiddenField HiddenField1;
    }
}
