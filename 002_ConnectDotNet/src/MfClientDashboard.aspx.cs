/*
 * Builds a mutual fund dashboard for the subscriber code held in the session. It shows net worth
 * and its day change, the top gaining and losing scheme, counts of schemes by rate movement, two
 * pie charts and a per-folio net position grid. Page_Load drives everything on every request,
 * postback or not, and calls the private helpers in turn. Each helper composes its own SQL, binds
 * the session's MfSubCd as @MfSubCd (an empty string when null) and runs it on the session's
 * database connection. Current and previous rates come from the database functions
 * GetMfNavCloseRate and GetPrevMfNavCloseRate, so every change figure compares the two. The
 * helpers share no state beyond the session values and the page controls they fill.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.XtraCharts;

using System.Data;
using System.Data.SqlClient;

namespace Connect_DotNet
{
    public partial class MfClientDashboard : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            double dNetWorth, dNetWorthChange;
            // These are two queries over the same rows: the empty type sums units times current
            // rate, while "NWC" sums units times the difference between current and previous rate.
            dNetWorth = CalculateNetWorth(""); dNetWorthChange = CalculateNetWorth("NWC");
            // Only the sign of the change picks the colour and arrow; zero gets black text and an
            // empty arrow.
            if (dNetWorthChange > 0)
            {
                lnkNetWorthChange.ForeColor = System.Drawing.Color.ForestGreen;
                lnkNetWorthChangePercentage.ForeColor = System.Drawing.Color.ForestGreen;
                lblArrow.InnerHtml = "<i class=\"glyphicon glyphicon-arrow-up\" style=\"color:ForestGreen\"></i>";
            }
            else if (dNetWorthChange < 0)
            {
                lnkNetWorthChange.ForeColor = System.Drawing.Color.Red;
                lnkNetWorthChangePercentage.ForeColor = System.Drawing.Color.Red;
                lblArrow.InnerHtml = "<i class=\"glyphicon glyphicon-arrow-down\" style=\"color:Red\"></i>";
            }
            else
            {
                lnkNetWorthChange.ForeColor = System.Drawing.Color.Black;
                lnkNetWorthChangePercentage.ForeColor = System.Drawing.Color.Black;
                lblArrow.InnerHtml = "";
            }
            lnkNetWorth.Text = dNetWorth.ToString("#.00");
            // The three format sections cover positive, negative and zero, so 12.5 shows as
            // "+12.50", -3 as "-3.00" and 0 as "0.00"; the # digit drops a leading zero, so 0.25
            // shows as "+.25".
            lnkNetWorthChange.Text = dNetWorthChange.ToString("+#.00;-#.00;0.00");
            // The percentage is the change over the current net worth, guarded against zero: a net
            // worth of 10000 and a change of 250 give 2.5, shown as "(+2.50%)".
            lnkNetWorthChangePercentage.Text = "(" + (dNetWorth == 0 ? 0 : dNetWorthChange / dNetWorth * 100).ToString("+#.00;-#.00;0.00") + "%)";

            //Get Gaining and Losing MF & Values - Rate & Rate Change
            DataRow dRow;
            // The gainer row is the scheme with the largest rate change, with ties broken by name;
            // its CurrentRate column holds the current rate because no calc type is passed.
            dRow = CalculateGainerLoser("G", "");
            if (dRow != null)
            {
                double dCurrRate = Double.Parse(dRow["CurrentRate"].ToString());
                // Gainer figures are filled only when the current rate is positive, which also
                // keeps the percentage division below away from zero.
                if (dCurrRate > 0)
                {
                    lnkMaxGainer.Text = dRow["Descr"].ToString();
                    // The "GLC" call orders by the same RateChange expression, so it returns the
                    // same scheme, and its CurrentRate column then holds the rate change.
                    double dGLChange = Double.Parse(CalculateGainerLoser("G", "GLC")["CurrentRate"].ToString());
                    lnkMaxGainerRate.Text = dCurrRate.ToString("#.00");
                    lnkMaxGainerRateChange.Text = dGLChange.ToString("+#.00;-#.00;0.00");
                    // The change is measured against the current rate, not the previous one: a
                    // current rate of 50 and a change of 2 give 4, shown as "(+4.00%)".
                    lnkMaxGainerRatePercentage.Text = "(" + (dGLChange / dCurrRate * 100).ToString("+#.00;-#.00;0.00") + "%)";
                }
            }
            // The loser query sorts RateChange ascending, so the scheme with the most negative
            // change comes first.
            dRow = CalculateGainerLoser("L", "");
            if (dRow != null)
            {
                double dCurrRate = Double.Parse(dRow["CurrentRate"].ToString());
                double dGLChange = Double.Parse(CalculateGainerLoser("L", "GLC")["CurrentRate"].ToString());
                // Loser figures are shown only when the change is actually negative; when every
                // scheme rose or stayed flat, the loser links keep their existing text.
                if (dGLChange < 0)
                {
                    lnkMaxLoser.Text = dRow["Descr"].ToString();
                    lnkMaxLoserRate.Text = dCurrRate.ToString("#.00");
                    lnkMaxLoserRateChange.Text = dGLChange.ToString("+#.00;-#.00;0.00");
                    lnkMaxLoserRatePercentage.Text = "(" + (dGLChange / dCurrRate * 100).ToString("+#.00;-#.00;0.00") + "%)";
                }
            }
            //Get Count of MFs Gaining, Losing and no Change
            lnkMfGaining.Text = CompareMfRates("G");
            // The gaining, losing and no-change counts each run a separate query over the same
            // per-scheme current and previous rates.
            lnkMfLosing.Text = CompareMfRates("L");
            lnkMfNoChange.Text = CompareMfRates("N");

            //Generate Charts
            GenerateGraph("MF");
            // Each call builds its own pie series and adds it to a different chart: "MF" goes to
            // wccMFs and "C" to wccCategories.
            GenerateGraph("C");


            //Display Net Position
            DataTable oTable = new DataTable();
            oTable = CalculateNetPosition();
            // Auto column generation is off, so only columns already declared on the grid are
            // shown from the returned table.
            grdNetPosition.AutoGenerateColumns = false;
            grdNetPosition.DataSource = oTable.DefaultView;
            grdNetPosition.DataBind();
        }

        /// <summary>
        /// Counts the client's schemes whose current rate is above, below or equal to the previous
        /// one, for CompareType "G", "L" or "N". It returns the count followed by " MFs " and a
        /// label, for example "3 MFs Gaining".
        /// </summary>
        private string CompareMfRates(string CompareType)
        {
            string cSql;
            // The CTE groups by scheme code, so a scheme held through many transactions or folios
            // counts once. A scheme with a NULL rate matches none of the three comparisons and is
            // left out of every count.
            cSql = @";WITH
							CTE_CompareRates AS
							(
								SELECT GB_MF.[dbo].[GetMfNavCloseRate] (SP.AMFSCHCODE,default) AS CurrentRate, 
								GB_MF.[dbo].[GetPrevMfNavCloseRate] (SP.AMFSCHCODE,default) AS PreviousRate
								FROM " + garvaNor.ssFunctions.GetDbTableName("MFTRAN") + @" AS TR
								JOIN " + garvaNor.ssFunctions.GetDbTableName("MFFOLIOMAST") + @" AS FM ON TR.FOLIOCD = FM.FOLIOCD
								JOIN " + garvaNor.ssFunctions.GetDbTableName("MFSCHPLANS") + @" AS SP  ON SP.MFSPLANCD = TR.MFSPLANCD
								WHERE FM.MFSUBCD = @MfSubCd GROUP BY SP.AMFSCHCODE
							)";

            string cDesc = "";
            switch (CompareType)
            {
                case "G": cSql += "SELECT COUNT(*) AS Count FROM CTE_CompareRates WHERE CurrentRate > PreviousRate"; cDesc = "Gaining"; break;
                case "L": cSql += "SELECT COUNT(*) AS Count FROM CTE_CompareRates WHERE CurrentRate < PreviousRate"; cDesc = "Losing"; break;
                case "N": cSql += "SELECT COUNT(*) AS Count FROM CTE_CompareRates WHERE CurrentRate = PreviousRate"; cDesc = "No Change"; break;
            }

            SqlCommand oCmd = new SqlCommand(cSql, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            oCmd.Parameters.AddWithValue("@MfSubCd", (object)ssApp.oApp.SessionVars.MfSubCd ?? "");

            // ExecuteScalar returns the single COUNT value, which is zero rather than NULL when no
            // scheme matches.
            return oCmd.ExecuteScalar().ToString() + " MFs " + cDesc;
        }

        /// <summary>
        /// Queries the client's holding value, units times current rate, grouped per scheme ("MF")
        /// or per custom category ("C"), and binds it as a pie series to the matching chart. Any
        /// other GraphType returns before querying.
        /// </summary>
        private void GenerateGraph(string GraphType)
        {
            string cDescrOrCategory = "SUM(TR.QTY * GB_MF.[dbo].[GetMfNavCloseRate] (SP.AMFSCHCODE,default)) AS NetWorth";
            string cGrpByDescrOrCategory = "";
            if (GraphType == "MF")
            {
                cDescrOrCategory = "SM.DESCR AS Descr, " + cDescrOrCategory;
                // Grouping by the scheme master code as well as its description keeps two schemes
                // with the same name as separate slices.
                cGrpByDescrOrCategory = "GROUP BY SM.MFSCHMSTCD, SM.DESCR";
            }
            else if (GraphType == "C")
            {
                cDescrOrCategory = "SM.CUSTOMCAT AS Descr, " + cDescrOrCategory;
                cGrpByDescrOrCategory = "GROUP BY SM.CUSTOMCAT";
            }
            else { return; }

            string cQuery = @"SELECT " + cDescrOrCategory + @" 
							FROM " + garvaNor.ssFunctions.GetDbTableName("MFTRAN") + @" AS TR
							JOIN " + garvaNor.ssFunctions.GetDbTableName("MFFOLIOMAST") + @" AS FM ON TR.FOLIOCD = FM.FOLIOCD
							JOIN " + garvaNor.ssFunctions.GetDbTableName("MFSCHPLANS") + @" AS SP  ON SP.MFSPLANCD = TR.MFSPLANCD
							JOIN " + garvaNor.ssFunctions.GetDbTableName("MFSCHEMES") + @" AS SC ON SC.AMFSCHCODE = sp.AMFSCHCODE
							JOIN " + garvaNor.ssFunctions.GetDbTableName("MFSCHEMEMAST") + @" AS SM ON SM.MFSCHMSTCD = SC.MFSCHMSTCD
						WHERE FM.MFSUBCD = @MfSubCd " + cGrpByDescrOrCategory;

            SqlDataAdapter oAdapter = new SqlDataAdapter(cQuery, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            oAdapter.SelectCommand.Parameters.AddWithValue("@MfSubCd", (object)ssApp.oApp.SessionVars.MfSubCd ?? "");
            DataTable oTable = new DataTable();
            oAdapter.Fill(oTable);

            // Slices take their label from the Descr column and their size from NetWorth, the
            // aliases given in the query above, so renaming either alias breaks the binding.
            Series oSeries = new Series("oSeries", ViewType.Pie);
            oSeries.DataSource = oTable;
            oSeries.ArgumentScaleType = ScaleType.Qualitative;
            oSeries.ArgumentDataMember = "Descr";
            oSeries.ValueScaleType = ScaleType.Numerical;
            oSeries.ValueDataMembers.AddRange(new string[] { "NetWorth" });
            // Each legend entry shows the slice's argument followed by its share of the whole pie
            // as a percentage with no decimals.
            oSeries.LegendTextPattern = "{A} ({VP:P0})";
            oSeries.Label.ResolveOverlappingMode = ResolveOverlappingMode.Default;

            if (GraphType == "MF")
            {
                wccMFs.Series.Add(oSeries);
                wccMFs.BorderOptions.Visibility = DevExpress.Utils.DefaultBoolean.False;
                wccMFs.Legend.AlignmentVertical = LegendAlignmentVertical.BottomOutside;
                wccMFs.Legend.AlignmentHorizontal = LegendAlignmentHorizontal.Center;

            }
            else if (GraphType == "C")
            {
                wccCategories.Series.Add(oSeries);
                wccCategories.BorderOptions.Visibility = DevExpress.Utils.DefaultBoolean.False;
                wccCategories.Legend.AlignmentVertical = LegendAlignmentVertical.BottomOutside;
                wccCategories.Legend.AlignmentHorizontal = LegendAlignmentHorizontal.Center;

            }
        }

        /// <summary>
        /// Returns the sum, over the client's transactions, of units times current rate; with
        /// CalcType "NWC" it uses units times current minus previous rate instead. Any other
        /// CalcType acts like the empty one.
        /// </summary>
        private double CalculateNetWorth(string CalcType)
        {
            string cSql = "SUM(TR.QTY * (GB_MF.[dbo].[GetMfNavCloseRate] (SP.AMFSCHCODE,default)";
            // The subtraction goes inside the parenthesis opened above, so the closing "))" ends
            // both the rate expression and SUM.
            if (CalcType == "NWC") { cSql += " - GB_MF.[dbo].[GetPrevMfNavCloseRate] (SP.AMFSCHCODE,default)"; }
            cSql += "))";

            string cSql1 = "SELECT " + cSql + @" AS NetWorth
								FROM " + garvaNor.ssFunctions.GetDbTableName("MFTRAN") + @" AS TR
								JOIN " + garvaNor.ssFunctions.GetDbTableName("MFFOLIOMAST") + @" AS FM ON TR.FOLIOCD = FM.FOLIOCD
								JOIN " + garvaNor.ssFunctions.GetDbTableName("MFSCHPLANS") + @" AS SP  ON SP.MFSPLANCD = TR.MFSPLANCD
							WHERE FM.MFSUBCD = @MfSubCd";

            SqlCommand oCmd = new SqlCommand(cSql1, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            oCmd.Parameters.AddWithValue("@MfSubCd", (object)ssApp.oApp.SessionVars.MfSubCd ?? "");
            object netWorth = oCmd.ExecuteScalar();
            // SUM yields NULL when the client has no matching rows, and that case is returned as
            // 0.
            return ((netWorth == DBNull.Value) ? 0 : Double.Parse(netWorth.ToString()));
        }

        /// <summary>
        /// Returns the one scheme row with the highest ("G") or lowest ("L") day rate change, or
        /// null when the query finds no rows. Its CurrentRate column carries the current rate, or
        /// the rate change when CalcType is "GLC".
        /// </summary>
        private DataRow CalculateGainerLoser(string RateType, string CalcType)
        {
            string cSql = "(GB_MF.[dbo].[GetMfNavCloseRate] (SP.AMFSCHCODE,default)";
            if (CalcType == "GLC") { cSql += " - GB_MF.[dbo].[GetPrevMfNavCloseRate] (SP.AMFSCHCODE,default)"; }
            cSql += ")";
            // Any RateType other than "L" keeps the descending sort and so picks the gainer.
            string cSql1 = "ORDER BY RateChange DESC, Descr";
            if (RateType == "L") { cSql1 = "ORDER BY RateChange ASC, Descr"; }

            // RateChange is computed separately from CurrentRate, so the ordering, and with it the
            // chosen scheme, does not depend on CalcType.
            cSql = @";WITH
							CTE_CurrentRate AS
							(
								SELECT SM.DESCR AS Descr, " + cSql + @" AS CurrentRate,
									(GB_MF.[dbo].[GetMfNavCloseRate] (SP.AMFSCHCODE,default) - GB_MF.[dbo].[GetPrevMfNavCloseRate] (SP.AMFSCHCODE,default)) AS RateChange
									FROM " + garvaNor.ssFunctions.GetDbTableName("MFTRAN") + @" AS TR
									JOIN " + garvaNor.ssFunctions.GetDbTableName("MFFOLIOMAST") + @" AS FM ON TR.FOLIOCD = FM.FOLIOCD
									JOIN " + garvaNor.ssFunctions.GetDbTableName("MFSCHPLANS") + @" AS SP  ON SP.MFSPLANCD = TR.MFSPLANCD
									JOIN " + garvaNor.ssFunctions.GetDbTableName("MFSCHEMES") + @" AS SC ON SC.AMFSCHCODE = SP.AMFSCHCODE
									JOIN " + garvaNor.ssFunctions.GetDbTableName("MFSCHEMEMAST") + @" AS SM ON SM.MFSCHMSTCD = SC.MFSCHMSTCD
								WHERE FM.MFSUBCD = @MfSubCd GROUP BY SP.AMFSCHCODE, SM.DESCR
							)
							SELECT TOP 1 CurrentRate, Descr FROM CTE_CurrentRate " + cSql1;

            SqlDataAdapter oAdapter = new SqlDataAdapter(cSql, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            oAdapter.SelectCommand.Parameters.AddWithValue("@MfSubCd", (object)ssApp.oApp.SessionVars.MfSubCd ?? "");
            DataTable oTable = new DataTable();
            oAdapter.Fill(oTable);
            return (oTable.Rows.Count >= 1) ? oTable.Rows[0] : null;
        }

        /// <summary>
        /// Returns one row per folio of the client with the client name, folio codes, hold nature,
        /// total units and the day gain. The day gain is the sum of units times the rate change,
        /// turned into a string by SQL FORMAT 'N'. The purchase, total gain and current value
        /// columns are fixed literal strings.
        /// </summary>
        private DataTable CalculateNetPosition()
        {
            string cSql;
            // The LEFT JOIN keeps transactions without a matching scheme plan, so their units
            // still count toward Units.
            cSql = @"SELECT FM.FOLIOCD,CL.DESCR AS Descr,'' AS Category,FM.MFSUBCD,FM.MFSUBCD1,FM.MFSUBCD2,FM.HOLDNATURE,
							SUM(TR.QTY) AS Units,
							'0.00' AS PurchaseValue,
							FORMAT(SUM(TR.QTY * (
								GB_MF.[dbo].[GetMfNavCloseRate] (SP.AMFSCHCODE,default) - GB_MF.[dbo].[GetPrevMfNavCloseRate] (SP.AMFSCHCODE,default)
							)),'N') AS DayGainValue,
							'0.00%' AS DayGainPercent,
							'0.00' AS TotalGainValue,
							'0.00%' AS TotalGainPercent,
							'0.00' AS CurrentValue
						FROM " + garvaNor.ssFunctions.GetDbTableName("MFFOLIOMAST") + @" AS FM 
							JOIN " + garvaNor.ssFunctions.GetDbTableName("MFCLLIST") + @" AS CL ON FM.MFSUBCD = CL.MFSUBCD
							JOIN " + garvaNor.ssFunctions.GetDbTableName("MFTRAN") + @" AS TR ON FM.FOLIOCD = TR.FOLIOCD
							LEFT JOIN " + garvaNor.ssFunctions.GetDbTableName("MFSCHPLANS") + @" AS SP  ON SP.MFSPLANCD = TR.MFSPLANCD
						WHERE FM.MFSUBCD = @MfSubCd 
						GROUP BY FM.FOLIOCD,CL.DESCR,FM.MFSUBCD,FM.MFSUBCD1,FM.MFSUBCD2,FM.HOLDNATURE";

            SqlDataAdapter oAdapter = new SqlDataAdapter(cSql, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            oAdapter.SelectCommand.Parameters.AddWithValue("@MfSubCd", (object)ssApp.oApp.SessionVars.MfSubCd ?? "");
            DataTable oTable = new DataTable();
            oAdapter.Fill(oTable);
            return oTable;
        }

    }
}
