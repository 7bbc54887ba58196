// The controls of selectSegments.aspx (the page came without a designer file).
namespace Connect_DotNet.eKYC
{
    public partial class selectSegments
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkEquity;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkDerivative;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkCurrency;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkCommodity;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkMF;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkSLB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckEquity;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckDerivative;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckCurrency;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckCommodity;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckMF;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckSLB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEquityExchange;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDerivativeExchange;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanCurrencyExchange;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanCommodityExchange;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMFExchange;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanSLBExchange;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
    }
}
