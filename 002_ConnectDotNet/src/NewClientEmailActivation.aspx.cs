/*
 * Handles the activation link sent to a new client by email. The link is identified by the ID
 * query value, matched against orgcode in onlinefororderconf. When the record exists, the page
 * checks dpaccount for accounts sharing its PAN or its subcd, updates the consent and
 * NEWCLIEMAILACT columns, and shows a success message. When it does not, the page runs an 'N'
 * update for that orgcode and shows an expired-link message.
 */
using garvaNor;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalmeDex;

namespace Connect_DotNet
{
    public class NewClientEmailActivation : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl diverror;
        protected System.Web.UI.HtmlControls.HtmlGenericControl msgError;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divsuccess;
        protected System.Web.UI.HtmlControls.HtmlGenericControl msgsuccess;

        protected void Page_Load(object sender, EventArgs e)
        {
            string strsql;
            // The success panel starts hidden on every request and is shown only when the record
            // is found.
            divsuccess.Visible = false;
            if (!IsPostBack)
            {
                // Doubling single quotes keeps the ID inside the quoted SQL literals used in the
                // filter and in the updates below.
                var ClientCode = Request.QueryString["ID"].ToString().Replace("'", "''");

                shDataFilter dfFilter = new shDataFilter();

                dfFilter.Fields("*");
                dfFilter.Table("onlinefororderconf");
                dfFilter.From("onlinefororderconf");
                dfFilter.Where("orgcode", "=", "'" + ClientCode + "'");

                // This lookup reads through the 'mimer' source, while the dpaccount queries below
                // use the filter's default source.
                DataTable orderSetup = dfFilter.GetDataTable("mimer");

                if (orderSetup.Rows.Count > 0)
                {
                    dfFilter.Fields("*");
                    dfFilter.Table("dpaccount");
                    dfFilter.From("dpaccount");
                    // Accounts are matched by passing refcd through dbo.ssfunpangen and comparing
                    // the result with the order's pan. Accounts whose status is 'D' are skipped.
                    dfFilter.Where("dbo.ssfunpangen(refcd)", "=", "'" + orderSetup.Rows[0]["pan"].ToString() + "'");
                    dfFilter.And("isnull(accstatus,'')", "<>", "'D'");
                    DataTable dtPersonalDet = dfFilter.GetDataTable();
                    // At most one account for this PAN, or for the subcd in the second check, sets
                    // consent=1 and NEWCLIEMAILACT='N'.
                    if (dtPersonalDet.Rows.Count <= 1)
                    {
                        strsql = "update onlinefororderconf set NEWCLIEMAILACT='N',consent=1  where  orgcode='" + ClientCode + "'";
                        ssFunctions.UpdateData(strsql);
                    }
                   

                    dfFilter.Fields("*");
                    dfFilter.Table("dpaccount");
                    dfFilter.From("dpaccount");
                    dfFilter.Where("subcd", "=", "'" + orderSetup.Rows[0]["subcd"].ToString() + "'");
                    DataTable dtPersonalDet1 = dfFilter.GetDataTable();
                    if (dtPersonalDet1.Rows.Count <= 1)
                    {
                        strsql = "update onlinefororderconf set NEWCLIEMAILACT='N',consent=1  where  orgcode='" + ClientCode + "'";
                        ssFunctions.UpdateData(strsql);
                    }
                  

                    // This update runs for every found record after both checks, so NEWCLIEMAILACT
                    // always ends as 'Y' here. The checks above leave consent=1 as their lasting
                    // change.
                    strsql = "update onlinefororderconf set NEWCLIEMAILACT='Y'  where  orgcode='" + ClientCode + "'";
                    ssFunctions.UpdateData(strsql);

                    divsuccess.Visible = true;
                    msgsuccess.InnerText = "Your Email has been activated successfully.";
                }
                else
                {
                    strsql = "update onlinefororderconf set NEWCLIEMAILACT='N',consent=1  where  orgcode='" + ClientCode + "'";
                    ssFunctions.UpdateData(strsql);

                    diverror.Visible = true;
                    msgError.InnerText = " ";
                    msgError.InnerText += "The Link is Expired.";
                }

            }
        }
    }
}
