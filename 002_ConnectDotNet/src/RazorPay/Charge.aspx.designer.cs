namespace Connect_DotNet.RazorPay
{
    public partial class Charge
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMainMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSuccessMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divErrorMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTransactionInfo;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanBank;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanOrderId;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanPaymentId;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanAmount;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl footerMsg;
    }
}
