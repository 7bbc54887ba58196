/*
 * Defines report menu labels as public string constants, so other code can show or compare report
 * names without retyping the text. The labels fall into two groups: brokerage, DP and MTF reports
 * first, then PMS reports. Since they are const, their values are copied into any calling assembly
 * at compile time, so a changed label takes effect there only after that code is rebuilt.
 */
using System.Web;

namespace Connect_DotNet.TorriRelAPI
{
    /// <summary>
    /// Holds only constants and no instance members, so members are read through the class name.
    /// </summary>
    public class MenuConstWhatsApp
    {
        public const string DPHoldings = "DP Holdings";
        public const string DPTransactions = "DP Transactions";
        public const string DPLedger = "DP Ledger";
        public const string DPBilling = "DP Billing";
        public const string DPDPClientMaster = "DP Client Master";
        public const string TradeRegister = "Trade Register";
        public const string NetPositions = "Net Positions";
        public const string ContractNote = "Contract Note";
        public const string MarginStatement = "Margin Statement";
        public const string SummaryStatement = "Summary Statement";
        public const string Ledger = "Ledger";
        public const string LedgerBalance = "Ledger Balance";
        public const string LedgerStatement = "Ledger Statement";
        /// <summary>
        /// Matching against these labels must use the exact text, including the ampersand here and
        /// the slashes in Capital Gain/Loss and MTF Collateral/Funded.
        /// </summary>
        public const string Last5RecPayments = "Last 5 Rec & Payments";
        public const string PortfolioReport = "Portfolio Report";
        public const string CapitalGainLoss = "Capital Gain/Loss";
        public const string MTFTradeRegister = "MTF Trade Register";
        public const string MTFTradeConfirmation = "MTF Trade Confirmation";
        public const string MTFLedger = "MTF Ledger";
        public const string MTFCollateralFunded = "MTF Collateral/Funded";
        public const string ReKYC = "ReKYC";
        public const string AccountDetails = "Account Details";
        public const string ReqContractsinZIP = "Req Contracts in ZIP";

        /// <summary>
        /// Each PMS label begins with the prefix PMS followed by a space.
        /// </summary>
        public const string PMSHoldingStatement = "PMS Holding Statement";
        public const string PMSTransStatement = "PMS Trans Statement";
        public const string PMSPortfolioSummary = "PMS Portfolio Summary";
        public const string PMSPortfolioBill = "PMS Portfolio Bill";
        public const string PMSSEBIClientReport = "PMS SEBI Client Report";
        public const string PMSLedgers = "PMS Ledgers";
        public const string PMSFinalAccounts = "PMS Final Accounts";

    }
}
