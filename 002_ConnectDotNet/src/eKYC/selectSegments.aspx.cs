/*
 * Runs the segment-choice step of the account application for the ekyc id held in session. Without
 * that id it sends the user back to OpenAccount.aspx. On first load it shows only the segments the
 * database reports as available, skipping systems named in the ini file, and restores any saved
 * choices. It also lists each segment's exchanges. Continue saves the checkboxes to one
 * EKYC_SEGMENTS row per id and then moves on according to the request's step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using TalmeDex;
using garvaNor;

namespace Connect_DotNet.eKYC
{
    public partial class selectSegments : System.Web.UI.Page
    {
        private string ekycId = "";
        /// <summary>
        /// A comma-separated list of system names from the KYC section of the ini file. It is read
        /// again on each request because fields do not survive postbacks.
        /// </summary>
        private string excludeSystems = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            ekycId = Convert.ToString(Session["ekycId"]);
            if (string.IsNullOrEmpty(ekycId))
                Response.Redirect("OpenAccount.aspx");

            INIFile ini = new INIFile("shrdbms_web.ini");
            excludeSystems = ini.Read("KYC", "excludeSystems");
            
            if (!Page.IsPostBack)
                bindSegments();
        }
        
        /// <summary>
        /// Saves the choices before touching the step, so a revisit still stores edits even when
        /// the step is already past this page.
        /// </summary>
        protected void btnContinueClick_Click(object sender, EventArgs e)
        {
            ssDataTable dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);
            // Without a request row the page simply reloads.
            if (dtEKYC_REQUESTS.Rows.Count < 1)
                Response.Redirect(Request.RawUrl);

            

            ssDataTable dtEKYC_SEGMENTS = ssFunctions.getDataTable("EKYC_SEGMENTS", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            // No saved row yet: one is created for this id, so each id has at most the row this
            // page writes.
            if (dtEKYC_SEGMENTS.Rows.Count < 1)
            {
                dtEKYC_SEGMENTS.ssAppendBlank();
                dtEKYC_SEGMENTS.ssReplace("ekycId", ekycId);
            }
            dtEKYC_SEGMENTS.ssReplace("Equity", checkEquity.Checked);
            dtEKYC_SEGMENTS.ssReplace("Derivative", checkDerivative.Checked);
            dtEKYC_SEGMENTS.ssReplace("Currency", checkCurrency.Checked);
            dtEKYC_SEGMENTS.ssReplace("Commodity", checkCommodity.Checked);
            dtEKYC_SEGMENTS.ssReplace("MF", checkMF.Checked);
            dtEKYC_SEGMENTS.ssReplace("SLB", checkSLB.Checked);
            dtEKYC_SEGMENTS.ssUpdate();


            // The step advances only from "PAN verified". Any other stored step is left unchanged
            // and decides the next page.
            if (Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]) == "PAN verified")
            {
                dtEKYC_REQUESTS.ssReplace("step", "Segments updated");
                dtEKYC_REQUESTS.ssUpdate();
                Response.Redirect(eKYCfunctions.getRedirectPage("Segments updated"));
            }
            else
                Response.Redirect(eKYCfunctions.getRedirectPage(Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"])));
        }

        void bindSegments()
        {
            ssDataTable dtEKYC_REQUESTS = eKYCfunctions.getEkycRequestDt(ekycId);   
            if (dtEKYC_REQUESTS.Rows.Count < 1)
                Response.Redirect("OpenAccount.aspx");

            ssDataTable dtEKYC_SEGMENTS = ssFunctions.getDataTable("EKYC_SEGMENTS", "ekycId=@ekycId", new Dictionary<string, object>() { { "@ekycId", ekycId } }, "");
            // Before anything is shown, the stored step, this page's URL and the segment row count
            // ("" when none, e.g. "1" otherwise) go to redirectToLastPage, which may send the user
            // elsewhere.
            eKYCfunctions.redirectToLastPage(Response, Convert.ToString(dtEKYC_REQUESTS.Rows[0]["step"]), Request.RawUrl, dtEKYC_SEGMENTS.Rows.Count == 0 ? "" : dtEKYC_SEGMENTS.Rows.Count.ToString());

            var availDt = getAvailableSegments();
            // Every segment starts hidden. setSegmentControls reveals only the ones that appear
            // among the available rows.
            divCheckEquity.Style.Add("display", "none");
            divCheckDerivative.Style.Add("display", "none");
            divCheckCurrency.Style.Add("display", "none");
            divCheckCommodity.Style.Add("display", "none");
            divCheckMF.Style.Add("display", "none");
            divCheckSLB.Style.Add("display", "none");

            if (dtEKYC_SEGMENTS.Rows.Count > 0)
            {
                var seg = dtEKYC_SEGMENTS.Rows[0];
                checkEquity.Checked = Convert.ToBoolean(seg["Equity"]);
                checkDerivative.Checked = Convert.ToBoolean(seg["Derivative"]);
                checkCurrency.Checked = Convert.ToBoolean(seg["Currency"]);
                checkCommodity.Checked = Convert.ToBoolean(seg["Commodity"]);
                checkMF.Checked = Convert.ToBoolean(seg["MF"]);
                checkSLB.Checked = Convert.ToBoolean(seg["SLB"]);
            }

            // Each available row is offered to all six checkboxes, but it only affects the one
            // whose Value equals its segment. A segment reported for two exchanges therefore
            // collects both names.
            foreach (DataRow dr in availDt.Rows)
            {
                setSegmentControls(divCheckEquity, checkEquity, spanEquityExchange, dr);
                setSegmentControls(divCheckDerivative, checkDerivative, spanDerivativeExchange, dr);
                setSegmentControls(divCheckCurrency, checkCurrency, spanCurrencyExchange, dr);
                setSegmentControls(divCheckCommodity, checkCommodity, spanCommodityExchange, dr);
                setSegmentControls(divCheckMF, checkMF, spanMFExchange, dr);
                setSegmentControls(divCheckSLB, checkSLB, spanSLBExchange, dr);
            }

            setSegmentPara(spanEquityExchange);
            setSegmentPara(spanDerivativeExchange);
            setSegmentPara(spanCurrencyExchange);
            setSegmentPara(spanCommodityExchange);
            setSegmentPara(spanMFExchange);
            setSegmentPara(spanSLBExchange);
        }


        private void setSegmentControls(System.Web.UI.HtmlControls.HtmlGenericControl divSegment, System.Web.UI.HtmlControls.HtmlInputCheckBox segmentCheck, System.Web.UI.HtmlControls.HtmlGenericControl spanExchange, DataRow dr)
        {
            var system = Convert.ToString(dr["system"]).Trim();
            var segment = Convert.ToString(dr["segment"]).Trim();
            var RealExchange = Convert.ToString(dr["RealExchange"]).Trim();
            if (segmentCheck.Value == segment)
            {
                // Rows of an excluded system are ignored. Entries are compared exactly after
                // splitting on commas, so a list "A, B" has entry " B", which does not match
                // system "B".
                if (!string.IsNullOrEmpty(excludeSystems) && excludeSystems.Split(',').Contains(system)) { return; }

                divSegment.Style.Add("display", "block");
                // Adds ", " plus the exchange, then strips a leading ", ". For example, "" becomes
                // "A" and then "A, B".
                spanExchange.InnerHtml = Regex.Replace(spanExchange.InnerHtml + ", " + RealExchange, @"^, ", @"");
            }
        }

        private void setSegmentPara(System.Web.UI.HtmlControls.HtmlGenericControl spanExchange)
        {
            // Runs once, after all rows are processed, so a non-empty list is wrapped in its
            // indented paragraph only one time.
            if (!string.IsNullOrEmpty(spanExchange.InnerHtml.Trim()))
            {
                spanExchange.InnerHtml = "<p>&nbsp;&nbsp;&nbsp;&nbsp;" + spanExchange.InnerHtml + "</p>";
            }
        }
        private DataTable getAvailableSegments()
        {

            Random rnd = new Random();
            int rndVal = rnd.Next(1000, 9999);
            // A timestamp plus a random number of 1000–9998 makes the temp table name unlikely to
            // clash with another request's.
            string tempTable = "#tmp_realExchanges" + DateTime.Now.ToString("ddMMyyyyHHmmssfff") + rndVal;
            // Doubling ']' keeps the name inside the USE statement's brackets.
            string dbName = Convert.ToString(ssApp.oApp.SessionVars.cDbName).Replace("]", "]]");
            // One batch switches database, copies GetRealExchangeCursor('') into the temp table,
            // selects system, co, segment and RealExchange, and then drops the table.
            var getAvailableSegmentsSQL = @"
                            USE [" + dbName + @"]  
                                
                                SELECT *
                                INTO " + tempTable + @"
                                FROM GetRealExchangeCursor ('')

                                select RE.system,
		                               RE.co,
                                       RE.segment,
                                       RE.RealExchange
	                            from " + tempTable + @" RE 

                                drop table " + tempTable + @" ";
            SqlDataAdapter da = new SqlDataAdapter(getAvailableSegmentsSQL, ssConnApp.oApp.oDbEngine.oConnection);
            DataTable dtAll = new DataTable();
            // Fill receives the batch's only result set, which is the SELECT of the four columns.
            da.Fill(dtAll);

            return dtAll;
        }
    }
}
