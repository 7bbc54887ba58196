/*
 * Registers a KYC cross-verification request and sends the user on to the KYC menu site with its
 * reference number. btnVerify_Click first finds earlier requests with the same PAN and email, then
 * narrows them to those that also match the mobile number and name. Only when none match does it
 * insert a new row and redirect; otherwise it shows the existing reference number.
 */
using DevExpress.Web;
using DevExpress.Web.Data;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalmeDex;

namespace Connect_DotNet
{
    public class KycCrossVerification : shPageClass
    {
        protected System.Web.UI.HtmlControls.HtmlForm frmKycCrossVer;
        protected DevExpress.Web.ASPxTextBox txtPan;
        protected DevExpress.Web.ASPxTextBox txtName;
        protected DevExpress.Web.ASPxTextBox txtStd;
        protected DevExpress.Web.ASPxTextBox txtMobile;
        protected DevExpress.Web.ASPxTextBox txtEmail;
        protected DevExpress.Web.ASPxButton btnVerify;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {

            }
        }

        protected void btnVerify_Click(object sender, EventArgs e)
        {
            // A reference number is taken on every click, even when no row ends up inserted.
            string strRefNo = getRefNo();

            SqlDataAdapter adapter = new SqlDataAdapter("select REFNO from KYC_CROSS_VERIFICATION_MAST (NOLOCK) WHERE PAN=@Pan AND EMAIL_ID=@Email", ConfigurationSettings.AppSettings.Get("MINI_TICKER_SQL_CONNECT"));
            adapter.SelectCommand.Parameters.AddWithValue("@Pan", txtPan.Text);
            adapter.SelectCommand.Parameters.AddWithValue("@Email", txtEmail.Text);
            DataTable odataTable = new DataTable();
            adapter.Fill(odataTable);

            // Builds a quoted, comma-separated list for the IN clause. For example, rows R1 and R2
            // give 'R1','R2' once the trailing comma is removed, and with no rows the list becomes
            // '' so the IN clause is still valid SQL.
            string strRefNos = "";
            foreach (DataRow row in odataTable.Rows)
            {
                strRefNos = strRefNos + "'" + row["REFNO"].ToString().Replace("'", "''") + "',";
            }
            if (strRefNos.Length > 0)
                strRefNos = strRefNos.Remove(strRefNos.Length - 1, 1);
            else
                strRefNos = "''";

            SqlDataAdapter adapter1 = new SqlDataAdapter("SELECT REFNO FROM KYC_CROSS_VERIFICATION_MAST (NOLOCK) WHERE REFNO IN (" + strRefNos + ") AND MOB=@Mobile AND NAME=@Name", ConfigurationSettings.AppSettings.Get("MINI_TICKER_SQL_CONNECT"));
            // The mobile value stored and matched is the STD text followed by the mobile text,
            // e.g. 022 and 12345678 give 02212345678.
            adapter1.SelectCommand.Parameters.AddWithValue("@Mobile", txtStd.Text + txtMobile.Text);
            adapter1.SelectCommand.Parameters.AddWithValue("@Name", txtName.Text);
            DataTable odataTable1 = new DataTable();
            adapter1.Fill(odataTable1);

            if (odataTable1.Rows.Count == 0)
            {
                string strInsert = "INSERT INTO KYC_CROSS_VERIFICATION_MAST (REFNO,NAME,MOB,PAN,EMAIL_ID,REFDATE,USERNAME) VALUES ('" + strRefNo.Replace("'", "''") + "','" + txtName.Text.Replace("'", "''") + "','" + (txtStd.Text + txtMobile.Text).Replace("'", "''") + "','" + txtPan.Text.Replace("'", "''") + "','" + txtEmail.Text.Replace("'", "''") + "',GETDATE(),'WEBKYC')";
                CommonFunctions oCommonFunctions = new CommonFunctions();

                oCommonFunctions.ExecuteQuery(strInsert);

                // Passing false keeps the response from ending here, so the rest of the page
                // lifecycle still runs after the redirect is set.
                Response.Redirect("https://kyc.brokerage.example/SharePro/KycMenus?RefNo=" + strRefNo + "", false);
            }
            else if (odataTable1.Rows.Count > 0)
            {
                // Only the first matching reference number is shown.
                uc_Message.Set("Same Details Already Found With Ref No - " + odataTable1.Rows[0]["REFNO"].ToString());
            }
        }
    }
}
