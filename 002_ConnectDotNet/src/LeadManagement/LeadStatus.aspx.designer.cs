namespace Connect_DotNet.LeadManagement
{
    public partial class LeadStatus
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmLeadStatusUpdate;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl legendLeadName;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.HtmlControls.HtmlTable tblInput;
        protected global::DevExpress.Web.ASPxLabel lblStatus;
        protected global::DevExpress.Web.ASPxComboBox cboStatus;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnStatusAdd;
        protected global::DevExpress.Web.ASPxTrackBar TrackBarRank;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trformType;
        protected global::DevExpress.Web.ASPxLabel lblKycFormType;
        protected global::DevExpress.Web.ASPxComboBox cboKycFormType;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trSegments;
        protected global::DevExpress.Web.ASPxLabel lblSegments;
        protected global::DevExpress.Web.ASPxCheckBoxList chbListSegments;
        protected global::DevExpress.Web.ASPxLabel ShLabel17;
        protected global::DevExpress.Web.ASPxMemo txtRemarks;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trAssignLead;
        protected global::DevExpress.Web.ASPxCheckBox chkbxAssignLead;
        protected global::AjaxControlToolkit.AutoCompleteExtender AutoCompleteExtender1;
        protected global::System.Web.UI.WebControls.HiddenField hdnEntityCd;
        protected global::System.Web.UI.WebControls.TextBox txtEntity;
        protected global::DevExpress.Web.ASPxGridView grdHistoryOfStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hModaltitle;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ifrmInsertStatus; // HtmlIframe: not in Mono's System.Web
    }
}
