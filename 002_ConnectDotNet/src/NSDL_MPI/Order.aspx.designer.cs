namespace Connect_DotNet.NSDL_MPI
{
    public partial class Order
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlImage imgpleasewait;
        protected global::System.Web.UI.WebControls.Label lblmsg;
        protected global::System.Web.UI.HtmlControls.HtmlTable tblInput;
        protected global::DevExpress.Web.ASPxLabel ShLabel4;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::DevExpress.Web.ASPxLabel ASPxLabel1;
        protected global::DevExpress.Web.ASPxComboBox cboPledgor;
        protected global::DevExpress.Web.ASPxLabel ASPxLabel2;
        protected global::DevExpress.Web.ASPxComboBox cboExchange;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trSegment;
        protected global::DevExpress.Web.ASPxLabel ShLabel1;
        protected global::DevExpress.Web.ASPxComboBox cboSegment;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trMethod;
        protected global::DevExpress.Web.ASPxLabel ASPxLabel3;
        protected global::DevExpress.Web.ASPxComboBox cboMethod;
        protected global::DevExpress.Web.ASPxLabel ASPxLabel11;
        protected global::DevExpress.Web.ASPxComboBox cboPledgee;
        protected global::System.Web.UI.WebControls.Button btnMPIOrder;
        protected global::System.Web.UI.WebControls.HiddenField hdnRequestor;
        protected global::System.Web.UI.WebControls.HiddenField hdnUCC;
        protected global::System.Web.UI.WebControls.HiddenField hdnSubcd;
        protected global::System.Web.UI.WebControls.HiddenField hdnPledgorDpId;
        protected global::System.Web.UI.WebControls.HiddenField hdnPledgorDpCode;
        protected global::System.Web.UI.WebControls.HiddenField hdnPledgorClientId;
        protected global::System.Web.UI.WebControls.HiddenField hdnPledgeeClientId;
        protected global::System.Web.UI.WebControls.HiddenField hdnPledgeeDpId;
        protected global::System.Web.UI.WebControls.HiddenField hdnPledgeeDpCode;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnOrderClick;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnSecuritiesModalOpen;
        protected global::System.Web.UI.WebControls.CheckBoxList CheckBoxListSecurities;
        protected global::System.Web.UI.WebControls.Button btn99CustomOrderRequest;
    }
}
