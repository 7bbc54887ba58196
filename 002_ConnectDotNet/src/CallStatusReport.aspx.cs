/*
 * Shows click-to-call counts per caller for a date range, with a detail grid per caller that lists
 * single calls filtered by call type. Every handler calls FetchData, which rebuilds the dstReport
 * field: a Child table of call rows and a Parent table of per-caller counts derived from it. The
 * field is not kept between requests, so each postback that binds a grid fetches again first. The
 * master view asks for the session's own org code plus its org list. The detail views ask for the
 * code held in hdnSourceId, and FetchData drops any code the session does not permit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DevExpress.Web;
using garvaNor;
using TalmeDex;
using garvaNor.Controls.BrowserControls;
using System.Data.SqlClient;

namespace Connect_DotNet
{
	public partial class CallStatusReport : shPageClass
	{
		/// <summary>
		/// Null until FetchData runs; each call replaces it rather than merging.
		/// </summary>
		private DataSet dstReport = null;

		protected void Page_Load(object sender, EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				// Set only on first load: one caller's detail open at a time, and the range
				// defaults to today alone.
				grdParent.SettingsDetail.ShowDetailRow = true;
				grdParent.SettingsDetail.AllowOnlyOneMasterRowExpanded = true;
				dtFrom.Date = DateTime.Today;
				dtTo.Date = DateTime.Today;
			}
		}

		protected void btnView_Click(object sender, EventArgs e)
		{
			// The session's own code is prepended so its own calls appear beside those of its org
			// list.
			FetchData(ssApp.oApp.SessionVars.OrgCode + "," + ssApp.oApp.SessionVars.OrgList);

			grdParent.DataSource = dstReport.Tables["Parent"].DefaultView;
			grdParent.DataBind();
		}

		/// <summary>
		/// Opening a detail row fills the All tab grid found inside the template's pageControl; if
		/// either is absent, nothing is fetched.
		/// </summary>
		protected void grdParent_DetailRowExpandedChanged(object sender, DevExpress.Web.ASPxGridViewDetailRowEventArgs e)
		{
			ASPxGridView masterGrid = (ASPxGridView)sender;
			ASPxPageControl itm =
						(ASPxPageControl)
							masterGrid.FindDetailRowTemplateControl(e.VisibleIndex,
								"pageControl");
			ASPxGridView detailGrid = (ASPxGridView)(itm != null ? itm.FindControl("grdChildAll") : null);

			if (detailGrid == null) return;

			FetchData(hdnSourceId.Value.ToString());
			detailGrid.DataSource = dstReport.Tables["Child"].DefaultView;
			detailGrid.DataBind();

		}

		/// <summary>
		/// Shared by the child grids; each grid's ID selects the same type filter as its tab, so
		/// paging keeps the filter.
		/// </summary>
		protected void grdChild_PageIndexChanged(object sender, EventArgs e)
		{
			ASPxGridView detailGrid = (ASPxGridView)sender;
			switch (detailGrid.ID)
			{
				case "grdChildAll":
					FetchData(hdnSourceId.Value.ToString());
					break;
				case "grdChildClient":
					FetchData(hdnSourceId.Value.ToString(), "CLIENT");
					break;
				case "grdChildAp":
					FetchData(hdnSourceId.Value.ToString(), "SUBBR");
					break;
				case "grdChildInactive":
					FetchData(hdnSourceId.Value.ToString(), "INACTIVE");
					break;
				case "grdChildLead":
					FetchData(hdnSourceId.Value.ToString(), "LEAD");
					break;
			}

			detailGrid.DataSource = dstReport.Tables["Child"].DefaultView;
			detailGrid.DataBind();
		}

		/// <summary>
		/// Tab text picks both the grid to bind and the type filter, so these labels must equal the
		/// tab captions exactly.
		/// </summary>
		protected void pageControl_TabClick(object source, DevExpress.Web.TabControlCancelEventArgs e)
		{
			ASPxGridView detailGrid = null;
			switch (e.Tab.Text)
			{
				case "All":
					detailGrid = (ASPxGridView)e.Tab.FindControl("grdChildAll");
					FetchData(hdnSourceId.Value.ToString());
					break;
				case "Client":
					detailGrid = (ASPxGridView)e.Tab.FindControl("grdChildClient");
					FetchData(hdnSourceId.Value.ToString(), "CLIENT");
					break;
				case "AP":
					detailGrid = (ASPxGridView)e.Tab.FindControl("grdChildAp");
					FetchData(hdnSourceId.Value.ToString(), "SUBBR");
					break;
				case "Inactive Client":
					detailGrid = (ASPxGridView)e.Tab.FindControl("grdChildInactive");
					FetchData(hdnSourceId.Value.ToString(), "INACTIVE");
					break;
				case "Marketing Lead":
					detailGrid = (ASPxGridView)e.Tab.FindControl("grdChildLead");
					FetchData(hdnSourceId.Value.ToString(), "LEAD");
					break;
			}

			detailGrid.DataSource = dstReport.Tables["Child"].DefaultView;
			detailGrid.DataBind();
		}

		/// <summary>
		/// ALL, or any value not listed, keeps the default condition, which matches any non-empty
		/// type.
		/// </summary>
		private void FetchData(String OrgList,String Type="ALL")
		{
			string TypeCondition = "CC.Type<>''";
			switch (Type)
			{
				case "CLIENT":
					TypeCondition = "CC.Type='CLIENT'";
					break;
				case "INACTIVE":
					TypeCondition = "CC.Type='INACTIVE'";
					break;
				case "SUBBR":
					TypeCondition = "CC.Type='SUBBR'";
					break;
				case "LEAD":
					TypeCondition = "CC.Type='LEAD'";
					break;
			}
			// Requested codes outside the session's own code and org list are dropped (as in App.cs's newer copy)
			HashSet<string> permittedOrgs = new HashSet<string>((ssApp.oApp.SessionVars.OrgCode + "," + ssApp.oApp.SessionVars.OrgList).Split(',').Select(s => s.Trim()), StringComparer.OrdinalIgnoreCase);
			List<string> orgCodeList = new List<string>();
			// Each code is trimmed and kept only if permitted, ignoring case: " s1 ,X" with S1
			// permitted keeps "s1" only.
			foreach (var orgCode in OrgList.Split(','))
			{
				if (permittedOrgs.Contains(orgCode.Trim())) orgCodeList.Add(orgCode.Trim());
			}
			// A single empty code keeps the IN list non-empty, so the SQL stays valid when nothing
			// is permitted.
			if (orgCodeList.Count == 0) orgCodeList.Add("");

			// Generate parameter placeholders for each element in the list
			List<string> parameterPlaceholders = orgCodeList.Select((c, index) => string.Format("@orgParam{0}", index)).ToList();

			// One branch per TargetType, each joining the table that holds that target's name;
			// UNION also drops duplicate rows across branches. The type condition is one of the
			// fixed strings above; org codes, dates and the success flag are parameters.
			string strqry = @"WITH Cte_Data AS
							(
								SELECT CC.SourceId,OT.Descr AS CalledBy,
										CC.TargetId,CL.DESCR AS CalledTo,CC.CallTime,
										CC.Type,'' AS Status,'' AS Remarks
								FROM " + CommonFunctions.getCurrentDbTableName("CLICKCALLLOGS") + @" AS CC
								JOIN " + CommonFunctions.getCurrentDbTableName("ORGTREE") + @" AS OT ON CC.SourceId = OT.OrgCode
								JOIN " + CommonFunctions.getCurrentDbTableName("DLMAST") + @" AS CL ON CC.TargetId = CL.SUBCD
								WHERE CC.SourceId IN ("+ string.Join(", ", parameterPlaceholders) + @") AND
										"+ TypeCondition + @" AND CC.TargetType = 'CLIENT' AND CC.Success = @Success
										AND CC.CallTime >= @dtFrom AND CC.CallTime < @dtTo
								UNION
								SELECT CC.SourceId,OT.Descr AS CalledBy,
										CC.TargetId,SB.Descr AS CalledTo,CC.CallTime,
										CC.Type,'' AS Status,'' AS Remarks
								FROM " + CommonFunctions.getCurrentDbTableName("CLICKCALLLOGS") + @" AS CC
								JOIN " + CommonFunctions.getCurrentDbTableName("ORGTREE") + @" AS OT ON CC.SourceId = OT.OrgCode
								JOIN " + CommonFunctions.getCurrentDbTableName("SBMAST") + @" AS SB ON CC.TargetId = SB.SBCODE
								WHERE CC.SourceId IN (" + string.Join(", ", parameterPlaceholders) + @") AND
										" + TypeCondition + @" AND CC.TargetType = 'SUBBR' AND CC.Success = @Success
										AND CC.CallTime >= @dtFrom AND CC.CallTime < @dtTo
								UNION
								SELECT CC.SourceId,OT.Descr AS CalledBy,
										CC.TargetId,LM.Descr AS CalledTo,CC.CallTime,
										CC.Type,'' AS Status,'' AS Remarks
								FROM " + CommonFunctions.getCurrentDbTableName("CLICKCALLLOGS") + @" AS CC
								JOIN " + CommonFunctions.getCurrentDbTableName("ORGTREE") + @" AS OT ON CC.SourceId = OT.OrgCode
								JOIN " + CommonFunctions.getCurrentDbTableName("STFLEADMAST") + @" AS LM ON CC.TargetId = LM.LeadCd
								WHERE CC.SourceId IN (" + string.Join(", ", parameterPlaceholders) + @") AND
										" + TypeCondition + @" AND CC.TargetType = 'LEAD' AND CC.Success = @Success
										AND CC.CallTime >= @dtFrom AND CC.CallTime < @dtTo
							)
							SELECT * FROM Cte_Data ORDER BY CalledBy,CalledTo,Type,CallTime DESC";

			dstReport = new DataSet();

			dstReport.Tables.Add("Parent");
			dstReport.Tables.Add("Child");

			DataTable dtChild = dstReport.Tables["Child"];

			using (SqlCommand command = new SqlCommand(strqry, ssApp.oApp.SessionVars.oDbEngine.oConnection))
			{
				// Add parameters for the IN clause
				for (int i = 0; i < orgCodeList.Count; i++)
				{
					// Names match the placeholders built above, by index.
					command.Parameters.AddWithValue(string.Format("@orgParam{0}", i), orgCodeList[i]);
				}

				command.Parameters.AddWithValue("@dtFrom", dtFrom.Date);
				// One day is added so the To date is inclusive: From and To both 5 March select 5
				// March 00:00 up to, but not including, 6 March 00:00.
				command.Parameters.AddWithValue("@dtTo", dtTo.Date.AddDays(1));
				// The checkbox value is converted to an integer to compare with CC.Success.
				command.Parameters.AddWithValue("@Success", Convert.ToInt32(chkSuccess.Value));

				SqlDataAdapter da = new SqlDataAdapter(command);
				da.Fill(dtChild);
			}

			DataTable dtParent = dstReport.Tables["Parent"];
			dtParent.Columns.Add("SourceId", typeof(string));
			dtParent.Columns.Add("CalledBy", typeof(string));
			dtParent.Columns.Add("Client", typeof(int));
			dtParent.Columns.Add("Inactive", typeof(int));
			dtParent.Columns.Add("AP", typeof(int));
			dtParent.Columns.Add("Lead", typeof(int));

			// Keyed by SourceId so the loop below finds a caller's row and fills one count per
			// type.
			dtParent.PrimaryKey = new DataColumn[] { dtParent.Columns["SourceId"] };

			// Counts calls per caller and type: three CLIENT rows and one LEAD row for one caller
			// give two groups, with counts 3 and 1.
			var result = dtChild.AsEnumerable()
				.GroupBy(T => new
				{
					SourceId = T.Field<string>("SourceId"),
					CalledBy = T.Field<string>("CalledBy"),
					Type = T.Field<string>("Type")
				})
				.Select(G => new
				{
					SourceId = G.Key.SourceId,
					CalledBy = G.Key.CalledBy,
					Type = G.Key.Type,
					CallCount = G.Count()
				});

			foreach(var item in result)
			{
				// Trimmed before lookup and insert so padded codes land on the same row.
				DataRow dr = dtParent.Rows.Find(item.SourceId.Trim());
				if (dr == null)
				{
					dr = dtParent.NewRow();
					dr["SourceId"] = item.SourceId.Trim();
					dr["CalledBy"] = item.CalledBy.Trim();
					dtParent.Rows.Add(dr);
				}

				// Counts for types with no calls stay DBNull; types other than these four are
				// grouped but not shown.
				switch(item.Type.Trim())
				{
					case "CLIENT":
						dr["Client"] = item.CallCount;
						break;
					case "INACTIVE":
						dr["Inactive"] = item.CallCount;
						break;
					case "SUBBR":
						dr["AP"] = item.CallCount;
						break;
					case "LEAD":
						dr["Lead"] = item.CallCount;
						break;
				}
			}
		}
	}
}
