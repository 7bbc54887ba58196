namespace Connect_DotNet.ReKYC
{
    public partial class accountClosure
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm msform;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMainErrorMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanError;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMain;
        protected global::System.Web.UI.WebControls.CheckBoxList chblAccountType;
        protected global::System.Web.UI.WebControls.CheckBoxList chblDepositories;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTradingMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divtradingcard;
        protected global::System.Web.UI.HtmlControls.HtmlInputText tradingucc;
        protected global::System.Web.UI.HtmlControls.HtmlInputText tradingname;
        protected global::System.Web.UI.HtmlControls.HtmlInputText tradingLedgerbalance;
        protected global::System.Web.UI.HtmlControls.HtmlTextArea tradingClosureReason;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divdepositoryMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divdepositorycard;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnLatitude;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnLongitude;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnTimestamp;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnContinue;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLoading;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnSubmiClicked;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOTP;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOTPValidate;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanMsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanOTP;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtOTP;
        protected global::System.Web.UI.WebControls.Button btnOTP;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnOTPClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanOTPErrorMsg;
    }
}
