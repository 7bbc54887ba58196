/*
 * Builds a holdings report for the child products of one top-level product chosen in a combo box.
 * Page_Load fills the combo once. btnView_Click loads that product's children, runs four SQL
 * fetches that each net inflows against outflows per product, and sums them into the master grid.
 * Each fetch takes an optional filter; with one, it also groups by holder and feeds the per-holder
 * grids inside a master row's detail template. Those detail grids re-query on expand, tab click
 * and paging, and each reads the product code from hdnProductCd.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using garvaNor;
using System.Data.SqlClient;
using System.Data;
using TalmeDex;
using DevExpress.Web;

namespace Connect_DotNet
{
    public partial class InventoryStockHoldings : shPageClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the user's combo selection across postbacks;
            // rebinding would reset it to index 0.
            if (Page.IsPostBack) return;

            // Products with an empty Parent are the heads offered in the combo, and their codes
            // are matched against Parent in every later query.
            string strSql = $@"SELECT RTRIM(ProductCd) AS ProductCd,RTRIM(Descr) AS Product
								FROM {CommonFunctions.getCurrentDbTableName("InvProduct")}
								WHERE [Parent]=''";

            SqlDataAdapter adapt = new SqlDataAdapter(strSql, ssApp.oApp.SessionVars.oDbEngine.oConnection);
            DataTable dtData = new DataTable();
            adapt.Fill(dtData);

            cboInventoryHeads.TextField = "Product";
            cboInventoryHeads.ValueField = "ProductCd";
            cboInventoryHeads.DataSource = dtData.DefaultView;
            cboInventoryHeads.DataBind();
            // Preselects the first head so View works without a manual choice.
            cboInventoryHeads.SelectedIndex = 0;

            grdHoldings.SettingsDetail.ShowDetailRow = true;
            // Each master row gets an expandable detail panel, and opening one collapses any
            // other.
            grdHoldings.SettingsDetail.AllowOnlyOneMasterRowExpanded = true;
        }

        protected void btnView_Click(object sender, EventArgs e)
        {
            // With no head selected there is nothing to report, so the grid keeps whatever it
            // showed before.
            if (cboInventoryHeads.SelectedIndex == -1) return;

            string inventoryHeadCd = cboInventoryHeads.Value.ToString();

            string strSql = $@"SELECT RTRIM(ProductCd) AS ProductCd,RTRIM(Descr) AS Product
							FROM {CommonFunctions.getCurrentDbTableName("InvProduct")}
							WHERE [Parent]=@InventoryHeadCd";
            DataTable dtData = new DataTable();
            using (SqlCommand cmd = new SqlCommand(strSql,ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                // The head code is passed as a parameter; only the table name is spliced into the
                // SQL text.
                cmd.Parameters.AddWithValue("@InventoryHeadCd", inventoryHeadCd);
                SqlDataAdapter adapt = new SqlDataAdapter(cmd);
                adapt.Fill(dtData);
            }
            // The primary key lets Rows.Find look up each fetched product by its code in the loops
            // below.
            dtData.PrimaryKey = new DataColumn[] { dtData.Columns["ProductCd"] };

            dtData.Columns.Add("HO Holdings", typeof(double));
            dtData.Columns.Add("Branch Holdings", typeof(double));
            dtData.Columns.Add("Staff Holdings", typeof(double));
            dtData.Columns.Add("AP Holdings", typeof(double));
            // Net Holdings starts as DBNull in every row and is treated as 0 the first time a
            // quantity is added to it.
            dtData.Columns.Add("Net Holdings", typeof(double));

            // HO Holdings
            foreach (DataRow dr in FetchHoHoldings(inventoryHeadCd).Rows)
            {
                // Find relies on each fetched ProductCd equalling a code loaded above; every fetch
                // filters on the same Parent as that load.
                DataRow sourceRow = dtData.Rows.Find(dr["ProductCd"]);
                sourceRow["HO Holdings"] = dr["Quantity"];

                double netHolding = sourceRow["Net Holdings"] == DBNull.Value ? 0 : Convert.ToDouble(sourceRow["Net Holdings"].ToString());
                // Net accumulates across the four loops, with nulls counting as 0. For example, HO
                // 10, Branch 4, no staff row and AP -2 give 10 + 4 + 0 - 2 = 12. The order of the
                // loops does not change the total.
                sourceRow["Net Holdings"] = netHolding + (dr["Quantity"] == DBNull.Value ? 0 : Convert.ToDouble(dr["Quantity"].ToString()));
            }

            // Branch Holdings
            foreach (DataRow dr in FetchBranchHoldings(inventoryHeadCd).Rows)
            {
                DataRow sourceRow = dtData.Rows.Find(dr["ProductCd"]);
                // A product missing from a fetch keeps DBNull in that column rather than 0, so the
                // grid shows it as empty.
                sourceRow["Branch Holdings"] = dr["Quantity"];

                double netHolding = sourceRow["Net Holdings"] == DBNull.Value ? 0 : Convert.ToDouble(sourceRow["Net Holdings"].ToString());
                sourceRow["Net Holdings"] = netHolding + (dr["Quantity"] == DBNull.Value ? 0 : Convert.ToDouble(dr["Quantity"].ToString()));
            }

            // Staff Holdings
            foreach (DataRow dr in FetchStaffHoldings(inventoryHeadCd).Rows)
            {
                DataRow sourceRow = dtData.Rows.Find(dr["ProductCd"]);
                sourceRow["Staff Holdings"] = dr["Quantity"];

                double netHolding = sourceRow["Net Holdings"] == DBNull.Value ? 0 : Convert.ToDouble(sourceRow["Net Holdings"].ToString());
                sourceRow["Net Holdings"] = netHolding + (dr["Quantity"] == DBNull.Value ? 0 : Convert.ToDouble(dr["Quantity"].ToString()));
            }

            // AP Holdings
            foreach (DataRow dr in FetchApHoldings(inventoryHeadCd).Rows)
            {
                DataRow sourceRow = dtData.Rows.Find(dr["ProductCd"]);
                sourceRow["AP Holdings"] = dr["Quantity"];

                double netHolding = sourceRow["Net Holdings"] == DBNull.Value ? 0 : Convert.ToDouble(sourceRow["Net Holdings"].ToString());
                sourceRow["Net Holdings"] = netHolding + (dr["Quantity"] == DBNull.Value ? 0 : Convert.ToDouble(dr["Quantity"].ToString()));
            }

            // With auto-generation off, the grid shows only the columns it declares itself, not
            // every column of the DataTable.
            grdHoldings.AutoGenerateColumns = false;
            grdHoldings.DataSource = dtData.DefaultView;
            grdHoldings.DataBind();
        }

        private DataTable FetchHoHoldings(string InventoryHeadCd, string filterClause = "")
        {
            // The filter is raw SQL appended to each WHERE, so it gets an AND prefix; an empty
            // filter leaves the query unchanged.
            if (filterClause != "")
            {
                filterClause = $@"AND {filterClause}";
            }
            // The first half totals recorded stock per product, and the second subtracts every
            // transfer whose FromType is 'HO'. The outer query adds the two, so 100 in stock and
            // 30 transferred out give 70. A product with transfers but no stock row comes out
            // negative.
            string strSql = $@"with NetHolding AS
							(
							SELECT PS.ProductCd,P.Descr,SUM(PS.Qty) AS Quantity
							FROM {CommonFunctions.getCurrentDbTableName("INVPRODUCTSTOCK")} PS
							JOIN {CommonFunctions.getCurrentDbTableName("INVPRODUCT")} AS P ON P.ProductCd=PS.ProductCd
							WHERE P.[Parent]=@InventoryHeadCd {filterClause}
							GROUP BY PS.ProductCd,P.Descr
							UNION
							SELECT TR.ProductCd,P.Descr,-SUM(TR.Qty) AS Quantity
							FROM {CommonFunctions.getCurrentDbTableName("INVTRFILE")} AS TR
							JOIN {CommonFunctions.getCurrentDbTableName("INVPRODUCT")} AS P ON P.ProductCd=TR.ProductCd
							WHERE P.[Parent]=@InventoryHeadCd AND TR.FromType='HO' {filterClause}
							GROUP BY TR.ProductCd,P.Descr
							)
							SELECT ProductCd,Descr AS Product,SUM(Quantity) AS Quantity FROM NetHolding
							GROUP BY ProductCd,Descr";
            using (SqlCommand cmd = new SqlCommand(strSql, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@InventoryHeadCd", InventoryHeadCd);

                SqlDataAdapter adapt = new SqlDataAdapter(cmd);
                DataTable dtData = new DataTable();
                adapt.Fill(dtData);

                return dtData;
            }
        }

        private DataTable FetchBranchHoldings(string InventoryHeadCd, string filterClause = "")
        {
            // The outer SELECT is chosen before the CTE is built. Without a filter it totals per
            // product for the master grid; with one it keeps Holder, so the detail grid lists each
            // branch on its own row.
            string strSql = $@"SELECT ProductCd,Descr AS Product,SUM(Quantity) AS Quantity FROM NetHolding
									GROUP BY ProductCd,Descr";
            if (filterClause != "")
            {
                filterClause = $@"AND {filterClause}";
                strSql = $@"SELECT ProductCd,Descr AS Product,Holder,SUM(Quantity) AS Quantity FROM NetHolding
								GROUP BY ProductCd,Descr,Holder";
            }

            // Transfers into a branch-mapped org node add to that branch. Transfers out of a
            // branch-mapped node, with FromType 'CRM' and a non-branch destination, subtract.
            // UNION can only merge an inflow row with an outflow row when both quantities are
            // zero, so the sum is unaffected.
            strSql = $@"with NetHolding AS
							(
							SELECT TR.ProductCd,P.Descr,B.BranchName AS Holder,SUM(TR.Qty) AS Quantity
							FROM {CommonFunctions.getCurrentDbTableName("INVTRFILE")} AS TR
							JOIN {CommonFunctions.getCurrentDbTableName("INVPRODUCT")} AS P ON P.ProductCd=TR.ProductCd
							JOIN {CommonFunctions.getCurrentDbTableName("ORGTREE")} AS E ON E.OrgCode=TR.[To]
							JOIN {CommonFunctions.getCurrentDbTableName("BRANCHES")} AS B ON B.BranchId=E.MapId
							WHERE P.[Parent]=@InventoryHeadCd AND TR.FromType<>'CRM' AND TR.ToType='BRANCH' AND 
							E.MapType='BRANCH' {filterClause}
							GROUP BY TR.ProductCd,P.Descr,B.BranchName
							UNION
							SELECT TR.ProductCd,P.Descr,B.BranchName AS Holder,-SUM(TR.Qty) AS Quantity
							FROM {CommonFunctions.getCurrentDbTableName("INVTRFILE")} AS TR
							JOIN {CommonFunctions.getCurrentDbTableName("INVPRODUCT")} AS P ON P.ProductCd=TR.ProductCd
							JOIN {CommonFunctions.getCurrentDbTableName("ORGTREE")} AS E ON E.OrgCode=TR.[From]
							JOIN {CommonFunctions.getCurrentDbTableName("BRANCHES")} AS B ON B.BranchId=E.MapId
							WHERE P.[Parent]=@InventoryHeadCd AND TR.FromType='CRM' AND TR.ToType<>'BRANCH' AND 
							E.MapType='BRANCH' {filterClause}
							GROUP BY TR.ProductCd,P.Descr,B.BranchName
							)
							{strSql}";

            using (SqlCommand cmd = new SqlCommand(strSql, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@InventoryHeadCd", InventoryHeadCd);
                // @ProductCd comes from the hidden field and is always sent, but the query uses it
                // only when the filter clause names it.
                cmd.Parameters.AddWithValue("@ProductCd", hdnProductCd.Value);

                SqlDataAdapter adapt = new SqlDataAdapter(cmd);
                DataTable dtData = new DataTable();
                adapt.Fill(dtData);

                return dtData;
            }
        }

        private DataTable FetchStaffHoldings(string InventoryHeadCd, string filterClause = "")
        {
            string strSql = $@"SELECT ProductCd,Descr AS Product,SUM(Quantity) AS Quantity FROM NetHolding
									GROUP BY ProductCd,Descr";
            if (filterClause != "")
            {
                filterClause = $@"AND {filterClause}";
                strSql = $@"SELECT ProductCd,Descr AS Product,Holder,SUM(Quantity) AS Quantity FROM NetHolding
								GROUP BY ProductCd,Descr,Holder";
            }

            // Staff holders are org nodes whose MapType is empty or 'NONE', and Holder is the
            // node's own Descr. Transfers to them with ToType 'CRM' add, and transfers from them
            // with FromType 'CRM' to another type subtract.
            strSql = $@"with NetHolding AS
							(
							SELECT TR.ProductCd,P.Descr,E.Descr AS Holder,SUM(TR.Qty) AS Quantity
							FROM {CommonFunctions.getCurrentDbTableName("INVTRFILE")} AS TR
							JOIN {CommonFunctions.getCurrentDbTableName("INVPRODUCT")} AS P ON P.ProductCd=TR.ProductCd
							JOIN {CommonFunctions.getCurrentDbTableName("ORGTREE")} AS E ON E.OrgCode=TR.[To]
							WHERE P.[Parent]=@InventoryHeadCd AND TR.ToType='CRM' AND 
							(E.MapType='' OR E.MapType='NONE') {filterClause}
							GROUP BY TR.ProductCd,P.Descr,E.Descr
							UNION
							SELECT TR.ProductCd,P.Descr,E.Descr AS Holder,-SUM(TR.Qty) AS Quantity
							FROM {CommonFunctions.getCurrentDbTableName("INVTRFILE")} AS TR
							JOIN {CommonFunctions.getCurrentDbTableName("INVPRODUCT")} AS P ON P.ProductCd=TR.ProductCd
							JOIN {CommonFunctions.getCurrentDbTableName("ORGTREE")} AS E ON E.OrgCode=TR.[From]
							WHERE P.[Parent]=@InventoryHeadCd AND TR.FromType='CRM' AND TR.ToType<>'CRM' AND 
							(E.MapType='' OR E.MapType='NONE') {filterClause}
							GROUP BY TR.ProductCd,P.Descr,E.Descr
							)
							{strSql}";

            using (SqlCommand cmd = new SqlCommand(strSql, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@InventoryHeadCd", InventoryHeadCd);
                cmd.Parameters.AddWithValue("@ProductCd", hdnProductCd.Value);

                SqlDataAdapter adapt = new SqlDataAdapter(cmd);
                DataTable dtData = new DataTable();
                adapt.Fill(dtData);

                return dtData;
            }
        }

        private DataTable FetchApHoldings(string InventoryHeadCd, string filterClause = "")
        {
            string strSql = $@"SELECT ProductCd,Descr AS Product,SUM(Quantity) AS Quantity FROM NetHolding
									GROUP BY ProductCd,Descr";
            if (filterClause != "")
            {
                filterClause = $@"AND {filterClause}";
                strSql = $@"SELECT ProductCd,Descr AS Product,Holder,SUM(Quantity) AS Quantity FROM NetHolding
								GROUP BY ProductCd,Descr,Holder";
            }

            // AP holders are SBMAST entries matched by SbCode. Transfers into a 'SUB-BROKER' from
            // any other type add, and transfers from a 'SUB-BROKER' to another type subtract, so
            // moves between two such holders are not counted.
            strSql = $@"with NetHolding AS
							(
							SELECT TR.ProductCd,P.Descr,AP.Descr AS Holder,SUM(TR.Qty) AS Quantity
							FROM {CommonFunctions.getCurrentDbTableName("INVTRFILE")} AS TR
							JOIN {CommonFunctions.getCurrentDbTableName("INVPRODUCT")} AS P ON P.ProductCd=TR.ProductCd
							JOIN {CommonFunctions.getCurrentDbTableName("SBMAST")} AS AP ON AP.SbCode=TR.[To]
							WHERE P.[Parent]=@InventoryHeadCd AND TR.FromType<>'SUB-BROKER' AND TR.ToType='SUB-BROKER' {filterClause}
							GROUP BY TR.ProductCd,P.Descr,AP.Descr
							UNION
							SELECT TR.ProductCd,P.Descr,AP.Descr AS Holder,-SUM(TR.Qty) AS Quantity
							FROM {CommonFunctions.getCurrentDbTableName("INVTRFILE")} AS TR
							JOIN {CommonFunctions.getCurrentDbTableName("INVPRODUCT")} AS P ON P.ProductCd=TR.ProductCd
							JOIN {CommonFunctions.getCurrentDbTableName("SBMAST")} AS AP ON AP.SbCode=TR.[From]
							WHERE P.[Parent]=@InventoryHeadCd AND TR.FromType='SUB-BROKER' AND TR.ToType<>'SUB-BROKER' {filterClause}
							GROUP BY TR.ProductCd,P.Descr,AP.Descr
							)
							{strSql}";

            using (SqlCommand cmd = new SqlCommand(strSql, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@InventoryHeadCd", InventoryHeadCd);
                cmd.Parameters.AddWithValue("@ProductCd", hdnProductCd.Value);

                SqlDataAdapter adapt = new SqlDataAdapter(cmd);
                DataTable dtData = new DataTable();
                adapt.Fill(dtData);

                return dtData;
            }
        }

        protected void pageControl_TabClick(object source, TabControlCancelEventArgs e)
        {
            ASPxGridView grdChild = null;
            DataTable dtData = null;

            // The tab text picks both the grid inside the tab and the fetch that fills it; only
            // these three texts are handled.
            switch (e.Tab.Text)
            {
                case "Branch Holdings":
                    {
                        grdChild = (ASPxGridView)e.Tab.FindControl("grdBranchHoldings");
                        // The filter limits rows to the product code in hdnProductCd, and because
                        // a filter is present the fetch also groups by holder.
                        dtData = FetchBranchHoldings(cboInventoryHeads.Value.ToString(), "TR.ProductCd=@ProductCd");
                        break;
                    }
                case "Staff Holdings":
                    {
                        grdChild = (ASPxGridView)e.Tab.FindControl("grdStaffHoldings");
                        dtData = FetchStaffHoldings(cboInventoryHeads.Value.ToString(), "TR.ProductCd=@ProductCd");
                        break;
                    }
                case "AP Holdings":
                    {
                        grdChild = (ASPxGridView)e.Tab.FindControl("grdApHoldings");
                        dtData = FetchApHoldings(cboInventoryHeads.Value.ToString(), "TR.ProductCd=@ProductCd");
                        break;
                    }
            }

            grdChild.DataSource = dtData.DefaultView;
            grdChild.DataBind();

        }

        protected void grdChild_PageIndexChanged(object sender, EventArgs e)
        {
            ASPxGridView grdChild = (ASPxGridView)sender;
            DataTable dtData = null;
            // The grid ID maps back to the fetch that filled it. The data is rebuilt on every page
            // change rather than stored between requests.
            switch (grdChild.ID)
            {
                case "grdBranchHoldings":
                    dtData = FetchBranchHoldings(cboInventoryHeads.Value.ToString(), "TR.ProductCd=@ProductCd");
                    break;

                case "grdStaffHoldings":
                    dtData = FetchStaffHoldings(cboInventoryHeads.Value.ToString(), "TR.ProductCd=@ProductCd");
                    break;

                case "grdApHoldings":
                    dtData = FetchApHoldings(cboInventoryHeads.Value.ToString(), "TR.ProductCd=@ProductCd");
                    break;
            }
            grdChild.DataSource = dtData.DefaultView;
            grdChild.DataBind();
        }

        protected void grdHoldings_DetailRowExpandedChanged(object sender, ASPxGridViewDetailRowEventArgs e)
        {
            ASPxGridView grid = (ASPxGridView)sender;
            
            // The page control sits in the expanded row's detail template, so it is found by
            // visible index. When the template has no such control, the method returns without
            // binding anything.
            ASPxPageControl pageControl = (ASPxPageControl)grid.FindDetailRowTemplateControl(e.VisibleIndex,
                    "pageControl");
            ASPxGridView grdChild = (ASPxGridView)pageControl?.FindControl("grdBranchHoldings");
            if (grdChild == null) return;

            // Only the branch grid is bound here; the staff and AP grids load through tab clicks.
            // The product code comes from hdnProductCd rather than the expanded row's key, so that
            // field must already hold the row's code.
            DataTable dtData = FetchBranchHoldings(cboInventoryHeads.Value.ToString(), "TR.ProductCd=@ProductCd");
            grdChild.DataSource = dtData.DefaultView;
            grdChild.DataBind();
        }
    }
}
