namespace Connect_DotNet.ReKYC
{
    public partial class eSignKRA
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Button btnContinueClick;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnMsgModalOpen;
    }
}
