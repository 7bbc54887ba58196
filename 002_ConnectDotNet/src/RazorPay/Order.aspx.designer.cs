namespace Connect_DotNet.RazorPay
{
    public partial class Order
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlImage imgpleasewait;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl companyName;
        protected global::System.Web.UI.WebControls.Label lblmsg;
        protected global::System.Web.UI.HtmlControls.HtmlTable tblInput;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trUserName;
        protected global::DevExpress.Web.ASPxLabel ASPxLabel1;
        protected global::System.Web.UI.WebControls.TextBox txtClientCode;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trName;
        protected global::DevExpress.Web.ASPxLabel ShLabel4;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trSegment;
        protected global::DevExpress.Web.ASPxLabel ShLabel1;
        protected global::DevExpress.Web.ASPxComboBox cboSegment;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trMethod;
        protected global::DevExpress.Web.ASPxLabel ASPxLabel3;
        protected global::DevExpress.Web.ASPxComboBox cboMethod;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trBank;
        protected global::DevExpress.Web.ASPxLabel ShLabel5;
        protected global::DevExpress.Web.ASPxComboBox cboBank;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trAmount;
        protected global::DevExpress.Web.ASPxLabel ShLabel12;
        protected global::System.Web.UI.WebControls.TextBox txtAmount;
        protected global::System.Web.UI.WebControls.HiddenField hdnEmail;
        protected global::System.Web.UI.WebControls.HiddenField hdnMobile;
        protected global::System.Web.UI.WebControls.HiddenField hdnSubcd;
        protected global::System.Web.UI.WebControls.HiddenField hdnName;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnRazorpayPaymentClick;
        protected global::System.Web.UI.WebControls.Button btnPayment;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor btnNEFTRTGS;
    }
}
