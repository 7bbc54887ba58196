/*
 * Adds or edits one product stock record and answers the save request through GetJson. A request
 * carrying "buttonclicked" is saved before anything else runs: with "npk" it updates that stock
 * row, and without it a new row is inserted. On the first load without "npk", the product named by
 * the "ProductCd" query value is looked up, and its code is kept on txtProduct for the insert. On
 * every first load the supplier list is bound, and in edit mode ShowData then fills the fields
 * from the stored row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using garvaNor;

using TalmeDex;

namespace Connect_DotNet
{
    public partial class InventoryStockAddEdit : shPageClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The save runs ahead of the IsPostBack check, so a save request is answered even when
            // it is also a postback.
            if (Request.QueryString["buttonclicked"] != null)
            {
                if (Request.QueryString["npk"] != null)
                {
                    SaveData(int.Parse(Request.QueryString["npk"]));
                }
                else
                {
                    SaveData();
                }
            }

            if (Page.IsPostBack) return;

            string cmdText = "";

            // Add mode only. The product code is stored as an attribute of txtProduct, and
            // SaveData copies it into a new row. If no product matches, Rows[0] throws.
            if (Request.QueryString["npk"] == null)
            {
                cmdText = @"SELECT RTRIM(ProductCd) AS ProductCd,RTRIM(Descr) AS Descr 
							FROM " + CommonFunctions.getCurrentDbTableName("InvProduct") + @"
							WHERE ProductCd=@ProductCd";

                DataTable dt = new DataTable();

                using (SqlCommand cmd = new SqlCommand(cmdText, ssApp.oApp.SessionVars.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@ProductCd", Request.QueryString["ProductCd"]);

                    SqlDataAdapter da = new SqlDataAdapter(cmd);

                    da.Fill(dt);
                }

                txtProduct.Text = dt.Rows[0]["Descr"].ToString();

                txtProduct.Attributes.Add("ProductCd", dt.Rows[0]["ProductCd"].ToString());
            }

            // Suppliers coded 'OP' are left out, and the rest are listed by description.
            cmdText = @"SELECT RTRIM(SupplierCd) AS SupplierCd,RTRIM(Descr) AS Descr 
							FROM " + CommonFunctions.getCurrentDbTableName("InvSupplier") + @" 
							WHERE SupplierCd <> 'OP' ORDER BY Descr ASC";

            SqlDataAdapter da2 = new SqlDataAdapter(cmdText, ssApp.oApp.SessionVars.oDbEngine.oConnection);

            DataTable dt2 = new DataTable();

            da2.Fill(dt2);

            cboSuppliers.TextField = "Descr";

            cboSuppliers.ValueField = "SupplierCd";

            cboSuppliers.DataSource = dt2.DefaultView;

            cboSuppliers.DataBind();

            // Selects the first supplier by default. In edit mode ShowData then replaces this with
            // the stored supplier.
            cboSuppliers.SelectedIndex = 0;

            if (Request.QueryString["npk"] != null)
            {
                ShowData();
            }
        }

        private void ShowData()
        {
            // Joins the stock row to its product so the description can be shown. A missing npk
            // leaves the table empty, and Rows[0] then throws.
            string cmdText = @"SELECT RTRIM(S.ProductCd) AS ProductCd,RTRIM(P.Descr) AS Descr,RTRIM(S.SupplierCd) AS SupplierCd,S.Qty AS Quantity 
								FROM " + CommonFunctions.getCurrentDbTableName("InvProductStock") + @" AS S
								JOIN " + CommonFunctions.getCurrentDbTableName("InvProduct") + @" AS P ON P.ProductCd = S.ProductCd
								WHERE npk=@npk";

            DataTable dt = new DataTable();

            using (SqlCommand cmd = new SqlCommand(cmdText, ssApp.oApp.SessionVars.oDbEngine.oConnection))
            {
                cmd.Parameters.AddWithValue("@npk", Request.QueryString["npk"]);

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                da.Fill(dt);
            }

            DataRow dr = dt.Rows[0];

            txtProduct.Text = dr["Descr"].ToString();

            cboSuppliers.Value = dr["SupplierCd"];

            txtQuantity.Text = dr["Quantity"].ToString();
        }

        /// <summary>
        /// An npk of 0 means a new row. Any other value edits the row with that key.
        /// </summary>
        private void SaveData(int npk = 0)
        {
            CommonFunctions oJSON = new CommonFunctions();

            string strerr = "";

            // Only the exact text "0" is rejected here, so an empty box passes this check.
            if (txtQuantity.Text == "0")
            {
                strerr += "Please enter quantity . . . !<br/>";
            }

            if (strerr != "")
            {
                oJSON.GetJson(Response, strerr, false);
                return;
            }

            string cWhere = "";

            if (npk == 0)
            {
                // "1=2" returns no rows but still loads the table's columns, so a new row with the
                // right schema can be added.
                cWhere = "1=2";
            }
            else
            {
                cWhere = "Npk=@npk";
            }

            string cmdText = "";

            cmdText = @"SELECT * FROM " + CommonFunctions.getCurrentDbTableName("InvProductStock") + @" WHERE " + cWhere;

            SqlCommand cmd = new SqlCommand(cmdText, ssApp.oApp.SessionVars.oDbEngine.oConnection);

            // This parameter is also added in insert mode, where the WHERE clause does not use it.
            cmd.Parameters.AddWithValue("@npk", npk);

            SqlDataAdapter daData = new SqlDataAdapter(cmd);

            daData.SqlBuildCommands();

            DataTable dtData = new DataTable();

            daData.Fill(dtData);

            DataRow drData = null;

            if (npk == 0)
            {
                drData = dtData.NewRow();

                drData["npk"] = 0;

                drData["ProductCd"] = txtProduct.Attributes["ProductCd"];

                dtData.Rows.Add(drData);
            }
            else
            {
                // In edit mode only the supplier, date and quantity below are changed, and the
                // product code is kept.
                drData = dtData.Rows[0];
            }

            drData["SupplierCd"] = cboSuppliers.Value;

            drData["StockDate"] = ssFunctions.GetServerDateTime(false);

            drData["Qty"] = txtQuantity.Text;

            // Counts as success only when exactly one row was written. The form is then cleared
            // for the next entry.
            if (daData.Update(dtData) == 1)
            {
                ClearData();

                oJSON.GetJson(Response, "", true);
            }
            else
            {
                oJSON.GetJson(Response, "Error in saving. Please retry.", false);
            }
        }

        private void ClearData()
        {
            txtProduct.Text = "";

            cboSuppliers.SelectedIndex = -1;

            txtQuantity.Text = "0";
        }
    }
}
