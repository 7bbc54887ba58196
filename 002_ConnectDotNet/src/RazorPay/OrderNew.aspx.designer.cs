namespace Connect_DotNet.RazorPay
{
    public partial class OrderNew
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divClientCode;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtClientCode;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPaymentDetails;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtName;
        protected global::System.Web.UI.WebControls.DropDownList cboSegment;
        protected global::System.Web.UI.WebControls.DropDownList cboBank;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAmount;
        protected global::System.Web.UI.HtmlControls.HtmlInputRadioButton flexRadioNetBanking;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPayUPI;
        protected global::System.Web.UI.WebControls.Label lblmsg;
        protected global::System.Web.UI.WebControls.Button btnPay;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divBankTransfer;
        protected global::System.Web.UI.WebControls.HiddenField hdnEmail;
        protected global::System.Web.UI.WebControls.HiddenField hdnMobile;
        protected global::System.Web.UI.WebControls.HiddenField hdnSubcd;
        protected global::System.Web.UI.WebControls.HiddenField hdnName;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnRazorpayPaymentClick;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl companyName;
    }
}
