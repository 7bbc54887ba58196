/*
 * Holds three Web Forms pages: an empty error page, a page that merges a downloaded AMFI scheme
 * list into the scheme master, scheme-code and plan tables, and a call report with a drill-down
 * grid. AmfiData does all its work in Page_Load. It loads the four tables into keyed DataTables,
 * then walks each downloaded scheme, finding or adding its master row, its scheme-code row and one
 * plan row per 12-character ISIN, and finally writes Success or Failure to the response.
 * CallStatusReport sends every button click, row expansion, tab click and detail paging through
 * FetchData. FetchData refills the shared dstReport field with a Child table of call rows and a
 * Parent table of per-caller counts. Because dstReport is rebuilt on each request and not kept
 * between postbacks, every handler calls FetchData before binding a grid to it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.UI;
using System.Web;
using garvaNor;
using garvaNor.Controls.BrowserControls;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace Connect_DotNet
{
	class User
	{
		public string UserId;
		public string UserName;
		public string UserType;
		public string ConnectionId;
	}	

	/// <summary>
	///   Class ErrorPage.
	/// </summary>
	public class ErrorPage : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm fromError;

		/// <summary>
		/// Handles the Load event of the Page control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">
		///  The <see cref="EventArgs"/> instance containing the event data.
		/// </param>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}

	public class AmfiData : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;

		protected void Page_Load(object sender, EventArgs e)
		{
			ssAMFI oAmfi = new ssAMFI();
			// The download folder is set before GetAmfiData is called; that call sits outside the
			// try block, so its exceptions are not turned into a Failure response.
			oAmfi.cDownloadFolder = HttpContext.Current.Server.MapPath("~/Downloads/AmfiData/");

			DataSet dstAmfi = oAmfi.GetAmfiData();
			try
			{
				string sVstr = @"SELECT mfschmstcd,amccode,amfcat,amftype,descr,closedflag,launch_date,
										maturity_date,tmp_loaddtl,tmp_mindtl
									FROM " + CommonFunctions.getCurrentDbTableName("MFSCHEMEMAST");
				SqlDataAdapter adptMaster = new SqlDataAdapter(sVstr,ssApp.oApp.SessionVars.oDbEngine.oConnection);
				adptMaster.SqlBuildCommands();
				DataTable tblMaster = new DataTable();
				adptMaster.Fill(tblMaster);
				// The key matches the fields a downloaded scheme is looked up by, so Rows.Find can
				// detect an existing master row; descr must hold the normalised upper-case name
				// for the lookup to hit.
				tblMaster.PrimaryKey = new DataColumn[] { tblMaster.Columns["amfcat"],tblMaster.Columns["amftype"],tblMaster.Columns["descr"] };

				sVstr = @"SELECT amfschcode,descr_nav,mfschmstcd
							FROM " + CommonFunctions.getCurrentDbTableName("MFSCHEMES");
				SqlDataAdapter adptSchemes = new SqlDataAdapter(sVstr,ssApp.oApp.SessionVars.oDbEngine.oConnection);
				adptSchemes.SqlBuildCommands();
				DataTable tblSchemes = new DataTable();
				adptSchemes.Fill(tblSchemes);
				tblSchemes.PrimaryKey = new DataColumn[] { tblSchemes.Columns["amfschcode"] };

				sVstr = @"SELECT mfsplancd,amfschcode,plantype,isincode,rtaschcode
							FROM " + CommonFunctions.getCurrentDbTableName("MFSCHPLANS");
				SqlDataAdapter adptPlans = new SqlDataAdapter(sVstr,ssApp.oApp.SessionVars.oDbEngine.oConnection);
				adptPlans.SqlBuildCommands();
				DataTable tblPlans = new DataTable();
				adptPlans.Fill(tblPlans);
				// Keying plans on scheme code plus ISIN lets the same ISIN appear under different
				// scheme codes, and gives one plan per ISIN within a code.
				tblPlans.PrimaryKey = new DataColumn[] { tblPlans.Columns["amfschcode"],tblPlans.Columns["isincode"] };

				sVstr = @"SELECT DISTINCT amfamccode,amccode
							FROM " + CommonFunctions.getCurrentDbTableName("MFAMCMAST");
				SqlDataAdapter adptAmcMast = new SqlDataAdapter(sVstr,ssApp.oApp.SessionVars.oDbEngine.oConnection);
				DataTable tblAmcMast = new DataTable();
				adptAmcMast.Fill(tblAmcMast);
				// Maps the AMFI fund house code to the local amccode used in new master rows.
				tblAmcMast.PrimaryKey = new DataColumn[] { tblAmcMast.Columns["amfamccode"] };

				DataTable tblAmfi = dstAmfi.Tables["Schemes"];

				foreach(DataRow drAmfi in tblAmfi.Rows)
				{
					// Runs of whitespace are collapsed and the name upper-cased before lookup, so
					// "Abc  Equity\tFund" and "ABC EQUITY FUND" find the same master row.
					string sSchemeName = System.Text.RegularExpressions.Regex.Replace(drAmfi["Scheme_Name"].ToString(), @"\s+", " ").ToUpper();

					DataRow drMaster = tblMaster.Rows.Find(new Object[]{drAmfi["Scheme_Category"],drAmfi["Scheme_Type"],sSchemeName});
					if(drMaster == null)
					{
						drMaster = tblMaster.NewRow();
						drMaster["mfschmstcd"] = ssFunctions.GetNewUniqueKey("MFSCHEMEMAST",null);

						DataRow drAmcMast = tblAmcMast.Rows.Find(drAmfi["AMC"]);
						// A fund house missing from the map gets an empty amccode rather than
						// stopping the import.
						drMaster["amccode"] = drAmcMast == null ? "" : drAmcMast["amccode"];

						drMaster["amfcat"] = drAmfi["Scheme_Category"];
						drMaster["amftype"] = drAmfi["Scheme_Type"];
						drMaster["descr"] = sSchemeName;
						drMaster["closedflag"] = drAmfi["Closed_Flag"];
						drMaster["tmp_mindtl"] = drAmfi["Scheme_Minimum_Amount"];
						drMaster["tmp_loaddtl"] = drAmfi["Scheme_Load"];
						// Blank dates are skipped, so the column keeps the new row's DBNull
						// instead of receiving an empty string.
						if(drAmfi["Launch_Date"].ToString().Trim() != "")	drMaster["launch_date"] = drAmfi["Launch_Date"];
						if(drAmfi["_Closure_Date"].ToString().Trim() != "")	drMaster["maturity_date"] = drAmfi["_Closure_Date"];

						tblMaster.Rows.Add(drMaster);

						// The master row is saved as soon as it is added, before the scheme-code
						// row below refers to its mfschmstcd.
						adptMaster.Update(tblMaster);
					}

					DataRow drSchemes = tblSchemes.Rows.Find(drAmfi["Code"]);
					if(drSchemes == null)
					{
						drSchemes = tblSchemes.NewRow();
						drSchemes["amfschcode"] = drAmfi["Code"];
						tblSchemes.Rows.Add(drSchemes);
					}

					// Runs for new and existing scheme codes alike, so an existing code is
					// re-pointed at the matched master row and its NAV name is refreshed.
					drSchemes["mfschmstcd"] = drMaster["mfschmstcd"];

					string sSchemeNavName = System.Text.RegularExpressions.Regex.Replace(drAmfi["Scheme_NAV_Name"].ToString(), @"\s+", " ").ToUpper();
					drSchemes["descr_nav"] = sSchemeNavName;

					// Scheme-code changes are saved on every iteration, while plan changes are
					// saved once after the loop.
					adptSchemes.Update(tblSchemes);

					// This field holds the ISINs run together, each 12 characters long; the loop
					// below consumes them from the front.
					string sIsins = drAmfi["ISIN_Div_Payout/_ISIN_GrowthISIN_Div_Reinvestment"].ToString();

					int iCount = 0;

					// A do-while always runs once, so a scheme whose ISIN text is shorter than 12
					// characters still gets a single plan with an empty isincode.
					do
					{
						string sIsin = "";
						if(sIsins.Length >= 12)	sIsin = sIsins.Substring(0,12);

						DataRow drPlans = tblPlans.Rows.Find(new Object[]{drAmfi["Code"],sIsin});
						if(drPlans == null)
						{
							drPlans = tblPlans.NewRow();
							drPlans["amfschcode"] = drAmfi["Code"];
							drPlans["isincode"] = sIsin;
							tblPlans.Rows.Add(drPlans);
						}

						// The plan code is "P00", then the scheme code, then the ISIN's position.
						// Scheme code 12345 gives "P00123450" for the first ISIN and "P00123451"
						// for the second.
						drPlans["mfsplancd"] = "P00" + drPlans["amfschcode"]?.ToString() + (iCount <= 9 ? iCount : 65 + iCount).ToString();

						// Only the first ISIN of a multi-ISIN scheme is checked against the NAV
						// name. Every later ISIN is marked "R", and a scheme with a single ISIN
						// leaves plantype untouched.
						if(iCount == 0 && sIsins.Length > 12)
						{
							if(sSchemeNavName.Contains("DIV") && (!(sSchemeNavName.Contains("GWORTH") || sSchemeNavName.Contains("GRWOTH") || sSchemeNavName.Contains("GROWTH") || sSchemeNavName.Contains("GRWORTH") || sSchemeNavName.Contains("CUMULATIVE") || sSchemeNavName.Contains("APPRECIATION") || sSchemeNavName.Contains("GRO")) && !sSchemeNavName.Contains("GRW")))
							{
								drPlans["plantype"] = "P";
							}
						}
						else if(iCount > 0)
						{
							drPlans["plantype"] = "R";
						}

						iCount ++;

						// Replace removes every occurrence of the consumed ISIN. The loop ends
						// once fewer than 12 characters remain, so a trailing fragment shorter
						// than an ISIN is ignored.
						if(sIsins.Length >= 12)	sIsins = sIsins.Replace(sIsin,"");
					}while(sIsins.Length >= 12);
				}

				// A single Update writes all added and changed plan rows collected over the whole
				// file.
				adptPlans.Update(tblPlans);

				Response.Write("Success");
			}
			catch(Exception Ex)
			{
				// Rows already saved by the per-row Update calls stay in the database; only the
				// message reports the failure.
				Response.Write("Failure; " + Ex.Message);
			}
		}
	}

	public class CallStatusReport : TalmeDex.shPageClass
	{
		protected System.Web.UI.HtmlControls.HtmlForm frmCallStatus;
		protected System.Web.UI.WebControls.HiddenField hdnSourceId;
		protected DevExpress.Web.ASPxDateEdit dtFrom;
		protected DevExpress.Web.ASPxDateEdit dtTo;
		protected garvaNor.Controls.BrowserControls.ASPxCheckBox chkSuccess;
		protected garvaNor.Controls.BrowserControls.ASPxButton btnView;
		protected DevExpress.Web.ASPxGridView grdParent;

		/// <summary>
		/// Rebuilt by each FetchData call; the grid handlers read it straight after that call,
		/// within the same request.
		/// </summary>
		private DataSet dstReport = null;

		protected void Page_Load(object sender, EventArgs e)
		{
			// Defaults are set only on the first load, so postbacks keep the dates and grid
			// settings the user has.
			if(Page.IsPostBack) return;

			grdParent.SettingsDetail.ShowDetailRow = true;
			// With one master row open at a time, a detail load has only one caller's calls to
			// fetch.
			grdParent.SettingsDetail.AllowOnlyOneMasterRowExpanded = true;

			dtFrom.Date = DateTime.Today;
			dtTo.Date = DateTime.Today;
		}

		protected void btnView_Click(object sender, EventArgs e)
		{
			// The parent grid covers the user's own code plus every code in the session's org
			// list.
			FetchData(ssApp.oApp.SessionVars.OrgCode + "," + ssApp.oApp.SessionVars.OrgList);

			grdParent.DataSource = dstReport.Tables["Parent"].DefaultView;
			grdParent.DataBind();
		}

		protected void grdParent_DetailRowExpandedChanged(object sender, DevExpress.Web.ASPxGridViewDetailRowEventArgs e)
		{
			DevExpress.Web.ASPxGridView dGrdMaster = (DevExpress.Web.ASPxGridView)sender;
			DevExpress.Web.ASPxPageControl dPgControl = (DevExpress.Web.ASPxPageControl)dGrdMaster.FindDetailRowTemplateControl(e.VisibleIndex, "pageControl");
			DevExpress.Web.ASPxGridView dGrdDetail = (DevExpress.Web.ASPxGridView)dPgControl?.FindControl("grdChildAll");

			if(dGrdDetail == null) return;

			// The detail is loaded for the code held in hdnSourceId, with all call types.
			FetchData(hdnSourceId.Value.ToString());

			dGrdDetail.DataSource = dstReport.Tables["Child"].DefaultView;
			dGrdDetail.DataBind();
		}

		protected void grdChild_PageIndexChanged(object sender, EventArgs e)
		{
			DevExpress.Web.ASPxGridView dGrdDetail = (DevExpress.Web.ASPxGridView)sender;

			// Each child grid ID stands for one call type, so paging reloads only that type's rows
			// before rebinding.
			switch(dGrdDetail.ID)
			{
				case "grdChildAll":
					FetchData(hdnSourceId.Value.ToString(),"ALL");
					break;
				case "grdChildClient":
					FetchData(hdnSourceId.Value.ToString(),"CLIENT");
					break;
				case "grdChildAp":
					FetchData(hdnSourceId.Value.ToString(),"SUBBR");
					break;
				case "grdChildInactive":
					FetchData(hdnSourceId.Value.ToString(),"INACTIVE");
					break;
				case "grdChildLead":
					FetchData(hdnSourceId.Value.ToString(),"LEAD");
					break;
			}

			dGrdDetail.DataSource = dstReport.Tables["Child"].DefaultView;
			dGrdDetail.DataBind();
		}

		protected void pageControl_TabClick(object source, DevExpress.Web.TabControlCancelEventArgs e)
		{
			DevExpress.Web.ASPxGridView dGrdDetail = null;

			// Tabs are matched on their visible text; "AP" maps to SUBBR and "Marketing Lead" to
			// LEAD.
			switch (e.Tab.Text)
			{
				case "All":
					dGrdDetail = (DevExpress.Web.ASPxGridView)e.Tab.FindControl("grdChildAll");
					FetchData(hdnSourceId.Value.ToString(),"ALL");
					break;
				case "Client":
					dGrdDetail = (DevExpress.Web.ASPxGridView)e.Tab.FindControl("grdChildClient");
					FetchData(hdnSourceId.Value.ToString(),"CLIENT");
					break;
				case "AP":
					dGrdDetail = (DevExpress.Web.ASPxGridView)e.Tab.FindControl("grdChildAp");
					FetchData(hdnSourceId.Value.ToString(),"SUBBR");
					break;
				case "Inactive Client":
					dGrdDetail = (DevExpress.Web.ASPxGridView)e.Tab.FindControl("grdChildInactive");
					FetchData(hdnSourceId.Value.ToString(),"INACTIVE");
					break;
				case "Marketing Lead":
					dGrdDetail = (DevExpress.Web.ASPxGridView)e.Tab.FindControl("grdChildLead");
					FetchData(hdnSourceId.Value.ToString(),"LEAD");
					break;
			}

			dGrdDetail.DataSource = dstReport.Tables["Child"].DefaultView;
			dGrdDetail.DataBind();
		}

		private void FetchData(string OrgList, string Type = "ALL")
		{
			// "ALL", and any Type not listed below, keeps every row with a non-empty Type.
			string typeFilter = "CC.Type<>''";
			switch (Type)
			{
				case "CLIENT":
					typeFilter = "CC.Type='CLIENT'";
					break;
				case "INACTIVE":
					typeFilter = "CC.Type='INACTIVE'";
					break;
				case "SUBBR":
					typeFilter = "CC.Type='SUBBR'";
					break;
				case "LEAD":
					typeFilter = "CC.Type='LEAD'";
					break;
			}

			// The permitted set is the session's own code plus its org list, trimmed and compared
			// without regard to case.
			HashSet<string> permittedOrgs = new HashSet<string>(
				(ssApp.oApp.SessionVars.OrgCode + "," + ssApp.oApp.SessionVars.OrgList).Split(',').Select(s => s.Trim()),
				StringComparer.OrdinalIgnoreCase);

			List<string> orgAry = new List<string>();
			// Requested codes outside the permitted set are dropped. With session codes "A01" and
			// "B02,C03", a request of "b02,X9" keeps only "b02".
			foreach (String item in OrgList.Split(','))
			{
				if (permittedOrgs.Contains(item.Trim()))
				{
					orgAry.Add(item.Trim());
				}
			}
			if (orgAry.Count == 0)
			{
				// A single empty-string value keeps the IN list valid SQL; then only rows whose
				// SourceId is empty can match.
				orgAry.Add("");
			}
			// Produces @orgParam0, @orgParam1 and so on. The same names are used in all three
			// UNION branches and bound once below.
			var orgParams = orgAry.Select((c,index) => string.Format("@orgParam{0}", index)).ToList();

			// Each branch joins a different name table chosen by TargetType: client master,
			// sub-broker master or lead master. UNION drops identical rows, and Status and Remarks
			// are blank placeholder columns.
			string sQry = @"WITH Cte_Data AS
							(
								SELECT CC.SourceId,OT.Descr AS CalledBy,
										CC.TargetId,CL.DESCR AS CalledTo,CC.CallTime,
										CC.Type,'' AS Status,'' AS Remarks
								FROM " + CommonFunctions.getCurrentDbTableName("CLICKCALLLOGS") + @" AS CC
								JOIN " + CommonFunctions.getCurrentDbTableName("ORGTREE") + @" AS OT ON CC.SourceId = OT.OrgCode
								JOIN " + CommonFunctions.getCurrentDbTableName("DLMAST") + @" AS CL ON CC.TargetId = CL.SUBCD
								WHERE CC.SourceId IN (" + string.Join(", ", orgParams) + @") AND
										" + typeFilter + @" AND CC.TargetType = 'CLIENT' AND CC.Success = @Success
										AND CC.CallTime >= @dtFrom AND CC.CallTime < @dtTo
								UNION
								SELECT CC.SourceId,OT.Descr AS CalledBy,
										CC.TargetId,SB.Descr AS CalledTo,CC.CallTime,
										CC.Type,'' AS Status,'' AS Remarks
								FROM " + CommonFunctions.getCurrentDbTableName("CLICKCALLLOGS") + @" AS CC
								JOIN " + CommonFunctions.getCurrentDbTableName("ORGTREE") + @" AS OT ON CC.SourceId = OT.OrgCode
								JOIN " + CommonFunctions.getCurrentDbTableName("SBMAST") + @" AS SB ON CC.TargetId = SB.SBCODE
								WHERE CC.SourceId IN (" + string.Join(", ", orgParams) + @") AND
										" + typeFilter + @" AND CC.TargetType = 'SUBBR' AND CC.Success = @Success
										AND CC.CallTime >= @dtFrom AND CC.CallTime < @dtTo
								UNION
								SELECT CC.SourceId,OT.Descr AS CalledBy,
										CC.TargetId,LM.Descr AS CalledTo,CC.CallTime,
										CC.Type,'' AS Status,'' AS Remarks
								FROM " + CommonFunctions.getCurrentDbTableName("CLICKCALLLOGS") + @" AS CC
								JOIN " + CommonFunctions.getCurrentDbTableName("ORGTREE") + @" AS OT ON CC.SourceId = OT.OrgCode
								JOIN " + CommonFunctions.getCurrentDbTableName("STFLEADMAST") + @" AS LM ON CC.TargetId = LM.LeadCd
								WHERE CC.SourceId IN (" + string.Join(", ", orgParams) + @") AND
										" + typeFilter + @" AND CC.TargetType = 'LEAD' AND CC.Success = @Success
										AND CC.CallTime >= @dtFrom AND CC.CallTime < @dtTo
							)
							SELECT * FROM Cte_Data ORDER BY CalledBy,CalledTo,Type,CallTime DESC";

			dstReport = new DataSet();
			dstReport.Tables.Add("Parent");
			dstReport.Tables.Add("Child");

			DataTable dtChild = dstReport.Tables["Child"];

			using (SqlCommand sqlCom = new SqlCommand(sQry, ssApp.oApp.SessionVars.oDbEngine.oConnection))
			{
				for (int i = 0; i < orgAry.Count; i++)
				{
					sqlCom.Parameters.AddWithValue(string.Format("@orgParam{0}", i), orgAry[i]);
				}
				// The range covers the whole of both the from-date and the to-date.
				sqlCom.Parameters.AddWithValue("@dtFrom", dtFrom.Date.ssToSqlDate());
				sqlCom.Parameters.AddWithValue("@dtTo", dtTo.Date.AddDays(1).ssToSqlDate());
				// The checkbox state becomes an integer that is compared with the Success column.
				sqlCom.Parameters.AddWithValue("@Success", Convert.ToInt32(chkSuccess.Value));

				SqlDataAdapter adp = new SqlDataAdapter(sqlCom);
				adp.Fill(dtChild);
			}

			DataTable dtParent = dstReport.Tables["Parent"];

			dtParent.Columns.Add("SourceId", typeof(string));
			dtParent.Columns.Add("CalledBy", typeof(string));
			// A count column stays DBNull when the caller made no calls of that type.
			dtParent.Columns.Add("Client", typeof(int));
			dtParent.Columns.Add("Inactive", typeof(int));
			dtParent.Columns.Add("AP", typeof(int));
			dtParent.Columns.Add("Lead", typeof(int));

			dtParent.PrimaryKey = new DataColumn[] { dtParent.Columns["SourceId"] };

			// Counts calls per caller and type. If caller S1 has three CLIENT rows and one LEAD
			// row, the groups are (S1, CLIENT, 3) and (S1, LEAD, 1).
			var query = from r in dtChild.AsEnumerable() group r by new { SourceId = r.Field<string>("SourceId"), CalledBy = r.Field<string>("CalledBy"), Type = r.Field<string>("Type") } into A select new
						{
							SourceId = A.Key.SourceId,
							CalledBy = A.Key.CalledBy,
							Type = A.Key.Type,
							CallCount = A.Count()
						};

			foreach (var data in query)
			{
				// The trimmed SourceId is the parent key, so every group for a caller fills the
				// same parent row; the S1 example ends as Client 3, Lead 1, with Inactive and AP
				// left null.
				DataRow drParent = dtParent.Rows.Find(data.SourceId.Trim());
				if (drParent == null)
				{
					drParent = dtParent.NewRow();
					drParent["SourceId"] = data.SourceId.Trim();
					drParent["CalledBy"] = data.CalledBy.Trim();

					dtParent.Rows.Add(drParent);
				}
				// SUBBR counts go to the AP column, matching the "AP" tab; any other type is
				// counted in Child but given no parent column.
				switch (data.Type.Trim())
				{
					case "CLIENT":
						drParent["Client"] = data.CallCount;
						break;
					case "INACTIVE":
						drParent["Inactive"] = data.CallCount;
						break;
					case "SUBBR":
						drParent["AP"] = data.CallCount;
						break;
					case "LEAD":
						drParent["Lead"] = data.CallCount;
						break;
				}
			}
		}		
	}
}
