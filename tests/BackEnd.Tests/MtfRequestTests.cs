/*
 * Checks the client MTF request page against the database. It checks which of today's seeded
 * trades the page lists, what a grid edit followed by submit saves, and that a second opening by
 * the same client is refused.
 */
using System;
using System.Web;
using Connect_DotNet;
using Xunit;

namespace BackEnd.Tests
{
    public partial class RootPagesTests
    {
        [Fact]
        public void ClientMtfRequestListsTodaysGroup1DeliveryTradesSavesTheFundingAndRefusesASecondRequest()
        {
            // Every seeded trade carries today's date in a form SQL Server parses from the
            // literal, so the trades count as today's.
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // the page finds one company per segment (NSE SH, BSE BS, MTF MT of the try rows); another test makes co '01' an NSE one too
            Exec("UPDATE admin..colist SET system = '' WHERE system IN ('NSE', 'BSE', 'MTF') AND co NOT IN ('SH', 'BS', 'MT')");
            // Seeds client TESTMQ2 with reg_mtf 1 and two items, of which only TESTMQI is group 1
            // on NSE. It also seeds three trades: a delivery of 10 TESTMQI, an intraday of 4
            // TESTMQI and a delivery of 7 TESTMQJ.
            Exec("DELETE FROM sh2526..mtfrequest WHERE subcd = 'TESTMQ2'; DELETE FROM sh2526..settsh WHERE subcd = 'TESTMQ2'; DELETE FROM sh2526..dlagree WHERE subcd = 'TESTMQ2';" +
                "DELETE FROM sh2526..group1sec WHERE itemcd = 'TESTMQI'; DELETE FROM sh2526..itc WHERE itemcd IN ('TESTMQI', 'TESTMQJ');" +
                "INSERT INTO sh2526..dlagree (subcd, reg_mtf) VALUES ('TESTMQ2', 1); INSERT INTO sh2526..itc (itemcd, descr) VALUES ('TESTMQI', 'MTF ITEM'), ('TESTMQJ', 'NOT GROUP 1');" +
                "INSERT INTO sh2526..group1sec (dt, system, itemcd) VALUES ('2025-04-01', 'NSE', 'TESTMQI');" +
                "INSERT INTO sh2526..settsh (co, trdt, subcd, itemcd, type, buyqty, buyrate, buycost) VALUES ('SH', '" + today + "', 'TESTMQ2', 'TESTMQI', 'Delivery', 10, 100, 101)," +
                " ('SH', '" + today + "', 'TESTMQ2', 'TESTMQI', 'Intraday', 4, 100, 101), ('SH', '" + today + "', 'TESTMQ2', 'TESTMQJ', 'Delivery', 7, 10, 10)");
            const string client = "<clogintype>CLIENT</clogintype><subcd>TESTMQ2</subcd><username>TESTMQ2</username>";
            var page = Open<Client_MtfRequest>(client);
            Run(page, "Page_Load");
            // Only the TESTMQI delivery of 10 is listed. The intraday row and the TESTMQJ
            // delivery, which has no group1sec row, are left out.
            Assert.Equal(new[] { "TESTMQI|Purchase|10|Delivery" }, Rows(HttpContext.Current.Session["tblTrades"], "ItemCd,BuySale,Qty,Type"));

            var update = new DevExpress.Web.Data.ASPxDataUpdatingEventArgs();
            // Marks row 1 selected with all 10 units funded at 1010, which is 10 times the buy
            // cost of 101.
            update.Keys["Npk"] = 1; update.NewValues["IsSelected"] = 1; update.NewValues["FundedQty"] = 10; update.NewValues["FundedVal"] = 1010m;
            Run(page, "grdTrades_RowUpdating", Get<DevExpress.Web.ASPxGridView>(page, "grdTrades"), update);
            Run(page, "btnSubmit_Click");
            // The saved request carries the quantity and amount negated: 10 becomes -10 and 1010
            // becomes -1010.00, under company SH and login type CLIENT.
            Assert.Equal(new[] { "SH|TESTMQI|-10|-1010.00|CLIENT" }, Rows(Table("SELECT co, itemcd, qty, amount, loginby FROM sh2526..mtfrequest WHERE subcd = 'TESTMQ2'"), "co,itemcd,qty,amount,loginby"));

            // A fresh page for the same client must show the already-requested panel and hide the
            // grid.
            page = Open<Client_MtfRequest>(client);
            Run(page, "Page_Load");
            Assert.True(Get<System.Web.UI.HtmlControls.HtmlGenericControl>(page, "divAlreadyRequested").Visible && !Get<System.Web.UI.HtmlControls.HtmlGenericControl>(page, "divGrid").Visible);
            // the intimation mails the request queued are taken out again (the mailer would send them)
            string mails = garvaNor.ssFunctions.GetDbTableName("ssMail2");
            Exec("DELETE FROM " + garvaNor.ssFunctions.GetDbTableName("ssMail2_Attachment") + " WHERE slno IN (SELECT slno FROM " + mails + " WHERE subject = 'MTF Request Intimation'); DELETE FROM " + mails + " WHERE subject = 'MTF Request Intimation'");
        }
    }
}
