namespace Connect_DotNet
{
    public partial class MfAgentDashboard
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmMfAgentDashboard;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkGroupA;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkClientsA;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkAumA;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkGroupB;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkClientsB;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkAumB;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkGroupC;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkClientsC;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkAumC;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkGroupRem;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkClientsRem;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkAumRem;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkGroupTot;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkClientsTot;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkAumTot;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkPurchasesYear;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkPurchasesMonth;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkSwitchInYear;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkSwitchInMonth;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkSwitchOutYear;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkSwitchOutMonth;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkRedemptionYear;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkRedemptionMonth;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkTotalYear;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkTotalMonth;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkLiquidUst;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkDebt;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkGold;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkEquity;

        protected global::garvaNor.Controls.BrowserControls.ASPxHyperLink lnkArbitrage;
    }
}
