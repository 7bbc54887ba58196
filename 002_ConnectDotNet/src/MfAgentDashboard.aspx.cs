/*
 * Builds the figures for a mutual-fund agent dashboard: Page_Load fills 29 hyperlink captions, and
 * each caption comes from one scalar SQL query. Four helpers share a pattern: they start from a
 * WHERE clause limited to 'MFA' tree rows of the session's OrgCode, add a filter for the requested
 * slice, join the client and folio tables and run ExecuteScalar on the session's database
 * connection. Counts come back with a lowercase type suffix, holdings are divided by 10,000,000
 * with a "cr" suffix, and transaction sums are divided by 100,000 with an "L" suffix.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using garvaNor;
using garvaNor.Controls.BrowserControls;
using System.Data.SqlClient;

namespace Connect_DotNet
{
    public partial class MfAgentDashboard : System.Web.UI.Page
    {
        /// <summary>
        /// Holds the raw ObDateGl query value; Page_Load sets it before any helper runs, and
        /// CalculateTransactionAmt parses it as the start of the "Y" period.
        /// </summary>
        String obDateGl = "";
        /// <summary>
        /// Holds the raw CbDateGl query value, parsed as the end of the "Y" period.
        /// </summary>
        String cbDateGl = "";

        /// <summary>
        /// Runs every query on every load, including postbacks, so each request makes 29 database
        /// round trips.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // QueryString yields null when a key is absent, and the null is only detected when
            // CalculateTransactionAmt parses it.
            obDateGl = Request.QueryString["ObDateGl"];
            cbDateGl = Request.QueryString["CbDateGl"];


            lnkGroupA.Text = GroupOrClientCount("A", "G");
            lnkGroupB.Text = GroupOrClientCount("B", "G");
            lnkGroupC.Text = GroupOrClientCount("C", "G");
            lnkGroupRem.Text = GroupOrClientCount("REM", "G");
            // An empty category gives the all-category total, which also counts rows whose Cat is
            // NULL even though those rows fall in none of the A, B, C or REM buckets.
            lnkGroupTot.Text = GroupOrClientCount("", "G");

            lnkClientsA.Text = GroupOrClientCount("A", "C");
            lnkClientsB.Text = GroupOrClientCount("B", "C");
            lnkClientsC.Text = GroupOrClientCount("C", "C");
            lnkClientsRem.Text = GroupOrClientCount("REM", "C");
            lnkClientsTot.Text = GroupOrClientCount("", "C");

            lnkAumA.Text = CalculateCategoryAum("A");
            lnkAumB.Text = CalculateCategoryAum("B");
            lnkAumC.Text = CalculateCategoryAum("C");
            lnkAumRem.Text = CalculateCategoryAum("REM");
            lnkAumTot.Text = CalculateCategoryAum("");

            lnkPurchasesYear.Text = CalculateTransactionAmt("P", "Y");
            lnkPurchasesMonth.Text = CalculateTransactionAmt("P", "M");
            lnkSwitchInYear.Text = CalculateTransactionAmt("Q", "Y");
            lnkSwitchInMonth.Text = CalculateTransactionAmt("Q", "M");
            lnkSwitchOutYear.Text = CalculateTransactionAmt("T", "Y");
            lnkSwitchOutMonth.Text = CalculateTransactionAmt("T", "M");
            lnkRedemptionYear.Text = CalculateTransactionAmt("S", "Y");
            lnkRedemptionMonth.Text = CalculateTransactionAmt("S", "M");
            lnkTotalYear.Text = CalculateTransactionAmt("", "Y");
            lnkTotalMonth.Text = CalculateTransactionAmt("", "M");

            lnkLiquidUst.Text = CalculateOthersAmt("LIQUID");
            lnkDebt.Text = CalculateOthersAmt("DEBT");
            lnkGold.Text = CalculateOthersAmt("GOLD");
            lnkEquity.Text = CalculateOthersAmt("EQUITY");
        }

        /// <summary>
        /// Returns the count as text with the lowercased type appended, e.g. 12 distinct groups
        /// with type "G" gives "12g", and 40 joined rows with type "C" gives "40c".
        /// </summary>
        private String GroupOrClientCount(String category, String type)
        {
            String WhereClause = "WHERE O.TreeType = 'MFA' AND O.OrgCode = @orgCode";
            // "REM" keeps every Cat outside A, B and C; under SQL NOT IN semantics a NULL Cat does
            // not match this filter either.
            if (category == "REM")
            {
                WhereClause += " AND M.Cat NOT IN ('A','B','C')";
            }
            else if (category == "")
            {
                // The empty category leaves only the organisation filter, so the count spans all
                // categories.
                WhereClause = WhereClause ?? "";
            }
            else
            {
                WhereClause += " AND M.Cat = @category";
            }

            // "G" counts distinct group codes, and any other type counts joined client rows.
            String selectCount = type == "G" ? "COUNT(DISTINCT M.GroupCd)" : "COUNT(*)";

            String sqlString = @"SELECT " + selectCount + @"
                                 FROM " + garvaNor.ssFunctions.GetDbTableName("OrgCLient") + @" AS O
                                 JOIN " + garvaNor.ssFunctions.GetDbTableName("MfClList") + @"  AS M 
                                        ON O.SubCd = M.MfSubCd " + WhereClause;

            SqlCommand sqlquery = new SqlCommand(sqlString, ssApp.oApp.SessionVars.oDbEngine.oConnection);

            // A null OrgCode becomes DBNull, and "O.OrgCode = NULL" matches no row, so the count
            // is 0.
            sqlquery.Parameters.AddWithValue("@orgCode", (object)ssApp.oApp.SessionVars.OrgCode ?? DBNull.Value);
            sqlquery.Parameters.AddWithValue("@category", category);

            // COUNT always returns a row, so ExecuteScalar has a value to convert here.
            return sqlquery.ExecuteScalar().ToString().Trim() + type.ToLower();
        }

        private String CalculateCategoryAum(String category)
        {
            String WhereClause = "WHERE O.TreeType = 'MFA' AND O.OrgCode = @orgCode";

            if (category == "REM")
            {
                WhereClause += " AND M.Cat NOT IN ('A','B','C')";
            }
            else if (category == "")
            {
                WhereClause = WhereClause ?? "";
            }
            else
            {
                WhereClause = WhereClause + " AND M.Cat = @category";
            }

            // Values each balance as units times the closing NAV from a database function called
            // with its default second argument; the function name goes through GetDbTableName like
            // the tables do.
            String sqlString = @"SELECT	SUM(B.UNITS * " + garvaNor.ssFunctions.GetDbTableName("GetMfNavCloseRate") + @"(P.AmfSchCode,default)) AS AumValue
                             FROM   " + garvaNor.ssFunctions.GetDbTableName("OrgCLient") + @"   AS O
                             JOIN   " + garvaNor.ssFunctions.GetDbTableName("MfClList") + @"    AS M ON M.MfSubCd = O.SubCd
                             JOIN   " + garvaNor.ssFunctions.GetDbTableName("MFFOLIOMAST") + @" AS F ON F.MFSUBCD = O.SubCd
                             JOIN   " + garvaNor.ssFunctions.GetDbTableName("MFFOL_Bal") + @"   AS B ON B.FOLIOCD = F.FOLIOCD 
                             JOIN   " + garvaNor.ssFunctions.GetDbTableName("MFSCHPLANS") + @"  AS P ON P.MFSPLANCD = B.MFSPLANCD  
                             " + WhereClause;

            SqlCommand sqlquery = new SqlCommand(sqlString, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            sqlquery.Parameters.AddWithValue("@orgCode", (object)ssApp.oApp.SessionVars.OrgCode ?? DBNull.Value);
            sqlquery.Parameters.AddWithValue("@category", (object)category ?? DBNull.Value);
            object aumresult = sqlquery.ExecuteScalar();

            double d = 0;
            // SUM over no matching rows yields NULL, which leaves d at 0 and returns "0.00cr";
            // otherwise, e.g., 123,456,789 / 10,000,000 is formatted "12.35".
            if (!garvaNor.ssExtensions.ssIsNull(aumresult)) { d = Convert.ToDouble(aumresult) / 10000000; }

            return d.ToString("0.00").Trim() + "cr";
        }

        private String CalculateTransactionAmt(String tranType, String period)
        {
            // Both query values must be present in dd/MM/yy form, even for "M" periods that never
            // use them; ParseExact throws on null or mismatched input, and that exception fails
            // the whole page load.
            DateTime dtob = DateTime.ParseExact(obDateGl, "dd/MM/yy", null);
            DateTime dtcb = DateTime.ParseExact(cbDateGl, "dd/MM/yy", null);

            String WhereClause = "WHERE O.TreeType = 'MFA' AND O.OrgCode = @orgCode";

            // The total rows pass an empty tranType, so the TrType filter is added only when
            // ssEmpty reports a value and totals span all transaction types.
            if (!garvaNor.ssExtensions.ssEmpty(tranType)) { WhereClause = WhereClause + " AND TrType = @tranType"; }
            if (period == "Y")
            {
                // "Y" covers the query-string range, with both dates written into the SQL text as
                // literals by ssToSqlDate; BETWEEN includes both ends.
                WhereClause = WhereClause + " AND T.TrDt Between " + garvaNor.ssExtensions.ssToSqlDate(dtob) + " AND " + garvaNor.ssExtensions.ssToSqlDate(dtcb);
            }
            else if (period == "M")
            {
                // "M" covers the current calendar month of the server clock; any other period adds
                // no date filter.
                WhereClause = WhereClause + " AND T.TrDt Between " + garvaNor.ssExtensions.ssToSqlDate(garvaNor.ssExtensions.ssFirstDayOfMonth(System.DateTime.Now)) + " AND " + garvaNor.ssExtensions.ssToSqlDate(garvaNor.ssExtensions.ssLastDayOfMonth(System.DateTime.Now));
            }


            String sqlString = @"SELECT	SUM(T.Amount)
                             FROM   " + garvaNor.ssFunctions.GetDbTableName("OrgCLient") + @"   AS O
                             JOIN   " + garvaNor.ssFunctions.GetDbTableName("MfClList") + @"    AS M ON M.MfSubCd = O.SubCd
                             JOIN   " + garvaNor.ssFunctions.GetDbTableName("mffoliomast") + @" AS F ON F.MFSUBCD = O.SubCd
                             JOIN   " + garvaNor.ssFunctions.GetDbTableName("MfTran") + @"      AS T ON T.FolioCd = F.FolioCd
                             " + WhereClause;

            SqlCommand sqlquery = new SqlCommand(sqlString, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            sqlquery.Parameters.AddWithValue("@orgCode", (object)ssApp.oApp.SessionVars.OrgCode ?? DBNull.Value);
            sqlquery.Parameters.AddWithValue("@tranType", (object)tranType ?? DBNull.Value);
            object result = sqlquery.ExecuteScalar();

            double d = 0;
            // Scales the sum to lakhs, e.g. 2,500,000 / 100,000 gives "25.00L"; an empty match
            // gives "0.00L".
            if (!garvaNor.ssExtensions.ssIsNull(result)) { d = Convert.ToDouble(result) / 100000; }

            return d.ToString("0.00").Trim() + "L";
        }

        /// <summary>
        /// Sums holdings for one asset class, which is chosen by a fixed list of AmfCat values; a
        /// key that matches none of the four branches adds no class filter and sums every class.
        /// </summary>
        private String CalculateOthersAmt(String tranType)
        {
            String WhereClause = "WHERE OC.TreeType = 'MFA' AND OC.OrgCode = @orgCode";

            if (tranType == "GOLD")
            {
                WhereClause = WhereClause + " AND SM.AmfCat in ('GOLD ETFs')";
            }
            else if (tranType == "EQUITY")
            {
                WhereClause = WhereClause + " AND SM.AmfCat in ('ELSS0','BALANCED','GROWTH')";
            }
            else if (tranType == "DEBT")
            {
                WhereClause = WhereClause + " AND SM.AmfCat in ('INCOME','GILT','FLOATING RATE','ASSURED RETURN')";
            }
            else if (tranType == "LIQUID")
            {
                WhereClause = WhereClause + " AND SM.AmfCat in ('Money Market','LIQUID')";
            }


            // MfTran joins on both plan and folio, so the sum runs over each transaction row of a
            // held plan: each row's Qty is multiplied by that scheme's closing NAV.
            String sqlString = @"Select SUM(Mt.Qty*[GB_MF].[dbo].getmfnavcloserate(MT.AmfSchCode,default)) AS AumValue
                             FROM " + garvaNor.ssFunctions.GetDbTableName("OrgCLient") + @" OC
                             JOIN " + garvaNor.ssFunctions.GetDbTableName("MfClList") + @"     AS MF  ON MF.MFSUBCD = OC.SubCd
                             JOIN " + garvaNor.ssFunctions.GetDbTableName("mffoliomast") + @"  AS F   ON  F.MFSUBCD = OC.SubCd
                             JOIN " + garvaNor.ssFunctions.GetDbTableName("MFFol_Bal") + @"    AS BAL ON  F.FolioCd = Bal.FolioCd
                             JOIN " + garvaNor.ssFunctions.GetDbTableName("MfSchPlans") + @"   AS SP  ON SP.MfsPlanCd = BAL.MfsPlanCd
                             JOIN " + garvaNor.ssFunctions.GetDbTableName("MfSchemes") + @"    AS SS  ON SS.AmfSchCode = SP.AmfSchCode 
                             JOIN " + garvaNor.ssFunctions.GetDbTableName("MfSchemeMast") + @" AS SM  ON SM.MfSchMstCd = SS.MfSchMstCd
                             JOIN " + garvaNor.ssFunctions.GetDbTableName("MfTran") + @"       AS MT  ON SP.MfsPlanCd  = MT.MfsPlanCd AND MT.FolioCd = BAL.FolioCd 
                             " + WhereClause;

            SqlCommand sqlquery = new SqlCommand(sqlString, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            sqlquery.Parameters.AddWithValue("@orgCode", (object)ssApp.oApp.SessionVars.OrgCode ?? DBNull.Value);
            // Only @orgCode is bound, because the class filter is written into the SQL text as
            // fixed literals.
            object aumresult = sqlquery.ExecuteScalar();

            double d = 0;
            // Uses the same crore scaling and NULL-to-zero handling as CalculateCategoryAum.
            if (!garvaNor.ssExtensions.ssIsNull(aumresult)) { d = Convert.ToDouble(aumresult) / 10000000; }

            return d.ToString("0.00").Trim() + "cr";

        }
    }
}
