/*
 * Database lookups shared by the app. Exchange reads the company list table and returns a label or
 * column value for one company code, and GetMFSubcdLinkedWithSubcd asks a scalar database function
 * for a linked code. Both use the connection from ssApp.oApp.oDbEngine.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

using garvaNor;

namespace TalmeDex
{
	public static class shFunctions
	{
		/// <summary>
		/// Reloads the whole company table on each call and finds the row keyed by column co. With
		/// the default cReturnWhat, only a PWM system yields anything (its descr); other systems
		/// return an empty string. REAL maps the system code to a display label and passes unlisted
		/// codes through unchanged, e.g. "XYZ" returns "XYZ". Any other value names a column whose
		/// trimmed text is returned.
		/// </summary>
		public static string Exchange(string cCo, string cReturnWhat = "TALMEDEX_NAME")
		{
			SqlDataAdapter oda = new SqlDataAdapter($"SELECT *\tFROM {ssFunctions.GetDbTableName("COLIST")}", ssApp.oApp.oDbEngine.oConnection);
			DataTable tbl = new DataTable();
			oda.Fill(tbl);
			tbl.PrimaryKey = new DataColumn[] { tbl.Columns["co"] };
			DataRow dr = tbl.Rows.Find(cCo);

			// If cCo has no row, dr is null and reading system throws.
			string cSystem = dr["system"].ToString().Trim(), cReturned = "";

			if (cReturnWhat == "REAL" && cCo.Length > 2)
				cReturned = cCo;

			if (cSystem == "PWM")
			{
				cReturned = dr["descr"].ToString();
			}
			else if (cReturnWhat != "TALMEDEX_NAME")
			{
				if (cReturnWhat == "REAL")
				{
					switch (cSystem)
					{
						case "BSE":
							cReturned = "BSE - CM";
							break;
						case "NCFO":
							cReturned = "NCDEX";
							break;
						case "NSPT":
							cReturned = "NCDEX - FWD";
							break;
						case "MCFO":
							cReturned = "MCX";
							break;
						case "ACFO":
							cReturned = "NMCE";
							break;
						case "DCFO":
							cReturned = "DGCX";
							break;
						case "UCFO":
							cReturned = "UCX";
							break;
						case "CBFO":
							cReturned = "BSE - CDS";
							break;
						case "CNFO":
							cReturned = "NSE - CDS";
							break;
						case "CMFO":
							cReturned = "MSEI - CDS";
							break;
						case "USFO":
							cReturned = "USE";
							break;
						case "ICFO":
							cReturned = "ICEX";
							break;
						case "KCFO":
							cReturned = "ACE";
							break;
						case "NFO":
							cReturned = "NSE - F & O";
							break;
						case "DNSE":
							cReturned = "NSE - DM";
							break;
						case "NSE":
							cReturned = "NSE - CM";
							break;
						case "NSLB":
							cReturned = "NSE - SLBM";
							break;
						case "BFO":
							cReturned = "BSE - F & O";
							break;
						case "NMFS":
							cReturned = "NSE - MF";
							break;
						case "BMFS":
							cReturned = "BSE - STAR MF";
							break;
						case "NSFO":
							cReturned = "NSEL";
							break;
						case "MXEQ":
							cReturned = "MSEI - EQ";
							break;
						case "MXFO":
							cReturned = "MSEI - EDS";
							break;
						default:
							cReturned = cSystem;
							break;
					}
				}
				else
				{
					cReturned = dr[cReturnWhat].ToString().Trim();
				}
			}
			return cReturned;
		}

		public static string GetMFSubcdLinkedWithSubcd(string Subcd)
		{
			SqlCommand oCmd = new SqlCommand($"SELECT {ssApp.oApp.cDbName}.[dbo].[GetMFSubcdLinkedWithSubcd] (@Subcd)", ssApp.oApp.oDbEngine.oConnection);
			oCmd.Parameters.AddWithValue("@Subcd", Subcd ?? "");
			// A NULL result comes back as an empty string, because DBNull converts to empty text.
			return oCmd.ExecuteScalar().ToString().Trim();
		}
	}
}
