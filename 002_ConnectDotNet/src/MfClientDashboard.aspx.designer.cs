namespace Connect_DotNet
{
    public partial class MfClientDashboard
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmMfClientDashboard;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblArrow;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkNetWorth;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkNetWorthChange;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkNetWorthChangePercentage;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMaxGainer;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMaxGainerRate;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMaxGainerRateChange;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMaxGainerRatePercentage;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMaxLoser;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMaxLoserRate;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMaxLoserRateChange;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMaxLoserRatePercentage;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMfGaining;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMfLosing;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkMfNoChange;

        protected global::DevExpress.XtraCharts.Web.WebChartControl wccMFs;

        protected global::DevExpress.XtraCharts.Web.WebChartControl wccCategories;

        protected global::DevExpress.Web.ASPxGridView grdNetPosition;
    }
}
