/*
 * The lead-status enums and table names that LeadStatus.aspx.cs reads (written from that caller).
 */
namespace Connect_DotNet
{
    /// <summary>
    /// No values are assigned, so the enum members number from 0 in declaration order.
    /// </summary>
    public static class AppEnum
    {
        public enum eeBDStatus { IN_CUSTOMER_ACCOUNT_OPENING_INITIATED, IN_CUSTOMER_ACCT_OPENING_WAIT_FOR_PAYMENT }
        public enum eXMLDropDowns { KYC_FORM_TY }
    }

    public static class vars
    {
        /// <summary>
        /// Each property recomputes its name from ssCon.vars() on every read. For an admin database
        /// X, for example, cBDTable is "X.dbo.BD", ready for direct use in SQL.
        /// </summary>
        public static string cAdminDbName { get { return ssCon.vars().cAdminDbName + ".dbo."; } }
        public static string cBDTable { get { return cAdminDbName + "BD"; } }
        public static string cBDStatusTable { get { return cAdminDbName + "BD_STATUS"; } }
        public static string cBDStatusLWTable { get { return cAdminDbName + "BD_STATUS_LW"; } }
        public static string cDropDownMasterTable { get { return cAdminDbName + "DROPDOWNMASTER"; } }
    }
}
