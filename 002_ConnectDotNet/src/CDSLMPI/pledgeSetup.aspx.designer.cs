namespace Connect_DotNet.CDSLMPI
{
    public partial class pledgeSetup
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lblmsg;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMain;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hNameUCC;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSeting;
        protected global::System.Web.UI.WebControls.DropDownList cboPledgor;
        protected global::System.Web.UI.WebControls.DropDownList cboExchange;
        protected global::System.Web.UI.WebControls.DropDownList cboSegment;
        protected global::System.Web.UI.WebControls.DropDownList cboPledgee;
        protected global::System.Web.UI.WebControls.Button btnPledgeRequest;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdnBtnRequestClicked;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSecurities;
        protected global::System.Web.UI.WebControls.PlaceHolder phSecurities;
    }
}
