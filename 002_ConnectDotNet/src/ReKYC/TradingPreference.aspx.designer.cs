namespace Connect_DotNet.ReKYC
{
    public partial class TradingPreference
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Button btnContinueClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnContinueClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckEquity;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkEquity;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEquityStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanEquityExchange;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckDerivative;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkDerivative;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDerivativeStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanDerivativeExchange;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckCurrency;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkCurrency;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanCurrencyStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanCurrencyExchange;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckCommodity;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkCommodity;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanCommodityStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanCommodityExchange;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckMF;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkMF;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMFStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMFExchange;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divCheckSLB;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox checkSLB;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanSLBStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanSLBExchange;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnContinue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divAlertMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPreviousSteps;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkChooseParameters;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkContact;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDigiLocker;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkManuallyProcessing;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanManuallyProcessing;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkCapturePhoto;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkIncomeProfile;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkBankDetails;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkNomination;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkDematAccount;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkAuthorizedRepresentative;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor hlinkUploadDocuments;
    }
}
