/*
 * Synchronises the scheme list from ssAMFI.GetAmfiData into three tables: scheme masters, AMFI
 * schemes and scheme plans. An AMC mapping table is read only for lookup. Each table is loaded
 * whole into a keyed DataTable so every row of the Schemes table can be matched with Rows.Find.
 * Missing masters are created and written at once, and schemes are upserted and written per source
 * row. Plans built from each row's ISIN string are written in one batch at the end. The response
 * body is "Success", or "Failure; " with the exception message.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using garvaNor;
using System.Net.Mail;
using System.Data.SqlClient;
using DevExpress.Web;
using garvaNor.Controls.BrowserControls;
using System.Text.RegularExpressions;
using System.Web.Hosting;

namespace Connect_DotNet
{
	public partial class AmfiData : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			ssAMFI objAMFI = new ssAMFI();

			objAMFI.cDownloadFolder = HostingEnvironment.MapPath("~/Downloads/AmfiData/");

			DataSet dst = objAMFI.GetAmfiData();

			try
			{
				String strq = "SELECT mfschmstcd,amccode,amfcat,amftype,descr,closedflag,launch_date," +
										"maturity_date,tmp_loaddtl,tmp_mindtl " +
									"FROM " + CommonFunctions.getCurrentDbTableName("MFSCHEMEMAST");

				SqlDataAdapter odaMast = new SqlDataAdapter(strq, ssApp.oApp.SessionVars.oDbEngine.oConnection);
				odaMast.SqlBuildCommands();
				DataTable dtMastSch = new DataTable();
				odaMast.Fill(dtMastSch);

				// Key is category, type and normalised description, the same triple built per row
				// below; Find needs the values in this column order.
				dtMastSch.PrimaryKey = new DataColumn[]
				{
					dtMastSch.Columns["amfcat"],dtMastSch.Columns["amftype"],dtMastSch.Columns["descr"]
				};

				strq = "SELECT amfschcode,descr_nav,mfschmstcd " +
							"FROM " + CommonFunctions.getCurrentDbTableName("MFSCHEMES");
					
				SqlDataAdapter odaSch = new SqlDataAdapter(strq, ssApp.oApp.SessionVars.oDbEngine.oConnection);
				odaSch.SqlBuildCommands();
				DataTable dtMfSch = new DataTable();
				odaSch.Fill(dtMfSch);

				dtMfSch.PrimaryKey = new DataColumn[]
				{
					dtMfSch.Columns["amfschcode"]
				};

				strq = "SELECT mfsplancd,amfschcode,plantype,isincode,rtaschcode " +
							"FROM " + CommonFunctions.getCurrentDbTableName("MFSCHPLANS");

				SqlDataAdapter odaPlan = new SqlDataAdapter(strq,ssApp.oApp.SessionVars.oDbEngine.oConnection);
				odaPlan.SqlBuildCommands();
				DataTable dtMfPlan = new DataTable();
				odaPlan.Fill(dtMfPlan);

				// Plans are keyed by AMFI code plus ISIN, so one scheme can hold several plans,
				// one per ISIN.
				dtMfPlan.PrimaryKey = new DataColumn[]
				{
					dtMfPlan.Columns["amfschcode"],dtMfPlan.Columns["isincode"]
				};

				strq = "SELECT DISTINCT amfamccode,amccode " +
							"FROM " + CommonFunctions.getCurrentDbTableName("MFAMCMAST");

				SqlDataAdapter odaAmc = new SqlDataAdapter(strq, ssApp.oApp.SessionVars.oDbEngine.oConnection);
				DataTable dtAmc = new DataTable();
				odaAmc.Fill(dtAmc);

				// Maps the AMFI AMC code in each source row to the internal amccode; this table is
				// only read, never updated.
				dtAmc.PrimaryKey = new DataColumn[]
				{
					dtAmc.Columns["amfamccode"]
				};

				DataTable dt = dst.Tables["Schemes"];
				foreach (DataRow dr in dt.Rows)
				{
					// Collapses whitespace runs to one space and upper-cases, so "Abc
					// Fund\tGrowth" becomes "ABC FUND GROWTH" and still matches an existing
					// master.
					string strNav = Regex.Replace(dr["Scheme_Name"].ToString(), @"\s+", " ").ToUpper();
					DataRow drFind = dtMastSch.Rows.Find(new object[] { dr["Scheme_Category"], dr["Scheme_Type"], strNav });
					
					if (drFind == null)
					{
						drFind = dtMastSch.NewRow();
						// A new master gets a fresh key; an AMC missing from the mapping leaves
						// amccode blank instead of failing.
						drFind["mfschmstcd"] = ssFunctions.GetNewUniqueKey("MFSCHEMEMAST");
						DataRow drAmc = dtAmc.Rows.Find(dr["AMC"]);
						drFind["amccode"] = drAmc == null ? "" : drAmc["amccode"];
						drFind["amfcat"] = dr["Scheme_Category"];
						drFind["amftype"] = dr["Scheme_Type"];
						drFind["descr"] = strNav;
						drFind["closedflag"] = dr["Closed_Flag"];
						drFind["tmp_mindtl"] = dr["Scheme_Minimum_Amount"];
						drFind["tmp_loaddtl"] = dr["Scheme_Load"];
						// Blank dates are skipped, leaving the column DBNull rather than an empty
						// string.
						if (dr["Launch_Date"].ToString().Trim() != "")
						{
							drFind["launch_date"] = dr["Launch_Date"];
						}
						if (dr["_Closure_Date"].ToString().Trim() != "")
						{
							drFind["maturity_date"] = dr["_Closure_Date"];
						}
						dtMastSch.Rows.Add(drFind);
						// Written at once, so the new master is stored before this row's scheme
						// refers to its key.
						odaMast.Update(dtMastSch);
					}

					DataRow drFindSch = dtMfSch.Rows.Find(dr["Code"]);
					if (drFindSch == null)
					{
						drFindSch = dtMfSch.NewRow();
						drFindSch["amfschcode"] = dr["Code"];
						dtMfSch.Rows.Add(drFindSch);
					}
					// Runs for existing schemes too, re-pointing each one to the master its
					// current category, type and name resolve to.
					drFindSch["mfschmstcd"] = drFind["mfschmstcd"];
					string strSchName = Regex.Replace(dr["Scheme_NAV_Name"].ToString(), @"\s+", " ").ToUpper();
					drFindSch["descr_nav"] = strSchName;
					odaSch.Update(dtMfSch);

					// This field holds the row's ISINs run together; each 12-character block is
					// one ISIN.
					string strIsin = dr["ISIN_Div_Payout/_ISIN_GrowthISIN_Div_Reinvestment"].ToString();
					int nIsin = 0;

					// A do-while, so a field under 12 characters still yields one plan, keyed by
					// an empty ISIN.
					do
					{
						string strIsinCode = "";
						if (strIsin.Length >= 12)
						{
							strIsinCode = strIsin.Substring(0, 12);
						}

						DataRow drFindPlan = dtMfPlan.Rows.Find(new object[] { dr["Code"], strIsinCode });
						if (drFindPlan == null)
						{
							drFindPlan = dtMfPlan.NewRow();
							drFindPlan["amfschcode"] = dr["Code"];
							drFindPlan["isincode"] = strIsinCode;
							dtMfPlan.Rows.Add(drFindPlan);
						}

						// P00, the AMFI code, then the ISIN index: code 119551 gives P001195510
						// for the first ISIN and P001195511 for the second; from index 10 the
						// suffix is the number 65 plus the index, e.g. 75.
						drFindPlan["mfsplancd"] = "P00" + drFindPlan["amfschcode"]?.ToString() + (nIsin <= 9 ? nIsin : 65 + nIsin).ToString();

						// Only the first ISIN of a multi-ISIN row can become P, when the NAV name
						// has DIV and none of the listed growth words; later ISINs become R, and a
						// lone ISIN keeps its existing plantype.
						if (nIsin == 0 && strIsin.Length > 12)
						{
							if (strSchName.Contains("DIV") &&
									(
										!(strSchName.Contains("GWORTH") || strSchName.Contains("GRWOTH") || 
										strSchName.Contains("GROWTH") || strSchName.Contains("GRWORTH") || 
										strSchName.Contains("CUMULATIVE") || strSchName.Contains("APPRECIATION") || 
										strSchName.Contains("GRO")) &&
										!strSchName.Contains("GRW")
									)
								)
							{
								drFindPlan["plantype"] = "P";
							}
						}
						else if (nIsin > 0)
						{
							drFindPlan["plantype"] = "R";
						}

						nIsin++;
						if (strIsin.Length >= 12)
						{
							// Replace drops every occurrence of this ISIN, so a repeated one is
							// handled once; the loop ends when fewer than 12 characters remain.
							strIsin = strIsin.Replace(strIsinCode, "");
						}
					}
					while (strIsin.Length >= 12);
				}
				// Plans are saved once after all rows, unlike masters and schemes.
				odaPlan.Update(dtMfPlan);

				Response.Write("Success");
			}
			catch (Exception ex)
			{
				Response.Write("Failure; " + ex.Message);
			}
		}
	}
}
