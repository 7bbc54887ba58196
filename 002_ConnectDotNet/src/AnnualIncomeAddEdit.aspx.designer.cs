namespace Connect_DotNet
{
    public partial class AnnualIncomeAddEdit
    {
        protected System.Web.UI.HtmlControls.HtmlForm frmAnnualIncome;
        protected DevExpress.Web.ASPxComboBox cboAccYear;
        protected DevExpress.Web.ASPxComboBox cboAnnualIncome;
        protected garvaNor.Controls.BrowserControls.ASPxTextBox txtNetWorth;
        protected DevExpress.Web.ASPxDateEdit dtNetWorth;
        protected DevExpress.Web.ASPxTimeEdit tmNetWorth;
        protected garvaNor.Controls.BrowserControls.ASPxCheckBox chkCompleted;
    }
}
