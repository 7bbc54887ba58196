/*
 * Serves a logged-in subscriber's trades for the current day as JSON for mobile pages. Each of the
 * three web methods first turns a short-lived token into a subscriber code. It then queries the
 * trade tables for that code, maps each row into one of the record classes in this file and writes
 * the serialized list straight to the response. The mobile pages build the token by encoding
 * 'subcd|yyyyMMddHHmmss', and getSubcd accepts it for only 60 seconds after that stamp, so a
 * client must call soon after its page loads. A missing or stale token produces a plain text
 * refusal instead of JSON.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Data;


namespace Connect_DotNet.Mobile
{

    #region  LiveTradesRecord Class

    /// <summary>
    /// One executed trade line as returned by GetLiveTrades. TrdDate carries the trade date as
    /// 'yyyy-MM-dd HH:mm:ss' text, and TrdTime carries the raw trdtime column text.
    /// </summary>
    public class LiveTradesRecord
    {
        public string TrdTime { get; set; }
        public string TrdDate { get; set; }
        public string TrdProduct { get; set; }
        public string TrdStatus { get; set; }
        /// <summary>
        /// Signed quantity: a negative value marks a sell, which also sets TrdStatus to 'Sold'.
        /// </summary>
        public int TrdUnit { get; set; }
        public double TrdRate { get; set; }
        /// <summary>
        /// Style class name chosen per row: 'danger' for negative quantities and 'warning'
        /// otherwise, including zero.
        /// </summary>
        public string RowClass { get; set; }
    } 
    #endregion LiveTradesRecord Class

    #region LiveTradesNetPositionRecord Class
    /// <summary>
    /// Net quantity and weighted average rate of one order for the day, as returned by
    /// GetLiveTradesNetPosition. It carries no status text, only the row class.
    /// </summary>
    public class LiveTradesNetPositionRecord
    {
        public string TrdOrdno { get; set; }
        public string TrdProduct { get; set; }
        public int TrdUnit { get; set; }
        /// <summary>
        /// Total of qty*rate divided by total qty, rounded by SQL to four decimals.
        /// </summary>
        public double TrdAvgRate { get; set; }
        public string RowClass { get; set; }
    } 
    #endregion LiveTradesNetPositionRecord Class

    #region LiveAvgTradesRecord Class
    /// <summary>
    /// One order aggregated over its executions, as returned by GetLiveAvgTradesRecord's producer
    /// GetLiveTradesAvgRate. TrdTime is the latest execution time of that order.
    /// </summary>
    public class LiveAvgTradesRecord
    {
        public string TrdTime { get; set; }
        public string TrdOrdno { get; set; }
        public string TrdProduct { get; set; }
        public int TrdUnit { get; set; }
        public double TrdRate { get; set; }
        public string RowClass { get; set; }
        /// <summary>
        /// 'Bought' for a zero or positive net quantity, 'Sale' for a negative one.
        /// </summary>
        public string TrdStatus { get; set; }
    } 
    #endregion LiveAvgTradesRecord Class


    /// <summary>
    /// Its web methods return void and write their output directly to Context.Response instead of
    /// returning a value.
    /// </summary>
    public class LiveTradesService : System.Web.Services.WebService
    {

        /// <summary>
        /// Turns a token into a subscriber code, or returns empty when the token is missing,
        /// malformed or older than 60 seconds. Every caller treats empty as not logged in.
        /// </summary>
        private string getSubcd(string token)
        {
            string cSubcd = "";
            try
            {
                if (string.IsNullOrEmpty(token))
                    return "";

                // The flag-false call is the counterpart of the flag-true call that the mobile
                // pages use to build the token. Its result is expected in the form
                // 'subcd|yyyyMMddHHmmss'.
                string cDecrytData = CommonFunctions.getCommonEncryptData(token, false);

                string[] arrData = cDecrytData.Split('|');

                cSubcd = arrData[0];
                // A missing second part, or a stamp not matching the exact format, throws; the
                // catch below turns that into an empty result.
                DateTime dTime = DateTime.ParseExact(arrData[1], "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                // Example: a token stamped 10:00:00 is accepted up to 10:01:00 and rejected after
                // it, judged by the server's local clock.
                if (dTime.AddSeconds(60) < DateTime.Now)
                    cSubcd = "";

                return cSubcd;
            }
            catch (Exception ex)
            {

                // Any decode or parse failure counts as no login rather than surfacing an error.
                return "";
            }

        }

        /// <summary>
        /// Per-order summary of today's executions with an average rate, limited to orders whose
        /// latest trade time is after lasttrtime, so a client can poll for newer rows only.
        /// </summary>
        [WebMethod]
        public void GetLiveTradesAvgRate(string token, string lasttrtime)
        {
            string cSubcd = getSubcd(token);

            if (string.IsNullOrEmpty(cSubcd))
            {
                Context.Response.Write("You dont have permission to access API without login !!!");
                return;
            }

            // The IF picks the description table: liveitc is joined when it holds any rows,
            // otherwise ITC; the two branches differ only in that join. The CTE groups rows from
            // midnight of the server date by co, ordno and itemcd, and the trdtime filter applies
            // to each order's max time. AvgRate is sum(qty*act_rate)/sum(qty): buys of 10 at 100
            // and 5 at 106 give qty 15, amount 1530 and AvgRate 102.0000.
            string cQuery = @"DECLARE @nRecCount  Numeric(10)
                                select @nRecCount = count(*)
                                from " + garvaNor.ssFunctions.GetDbTableName("liveitc") + @"


                                if @nRecCount <> 0
	                                begin
	                                ;with cte_executed As (
		                                select co,ordno,itemcd,max(trdtime) as Trdtime,sum(qty) As Qty,sum(qty*act_rate) As Amount
		                                from " + garvaNor.ssFunctions.GetDbTableName("livetrades") + @" 
		                                where trdt>= DATEADD(dd, 0, DATEDIFF(dd, 0, GETDATE())) and subcd=@subcd
		                                group by co,ordno,itemcd
	                                )

	                                select ordno,trdtime,itc.descr,qty,CAST((amount/qty) aS nUMERIC(14,4)) As AvgRate
	                                from cte_executed t
	                                join " + garvaNor.ssFunctions.GetDbTableName("liveitc") + @" itc on t.itemcd=itc.itemcd 
	                                where trdtime > @lasttrtime order by trdtime desc
	                                end
                                else
	                                begin

	                                ;with cte_executed As (
		                                select co,ordno,itemcd,max(trdtime) as Trdtime,sum(qty) As Qty,sum(qty*act_rate) As Amount
		                                from " + garvaNor.ssFunctions.GetDbTableName("livetrades") + @" 
		                                where trdt>= DATEADD(dd, 0, DATEDIFF(dd, 0, GETDATE())) and subcd=@subcd
		                                group by co,ordno,itemcd
	                                )

	                                select ordno,trdtime,itc.descr,qty,CAST((amount/qty) aS nUMERIC(14,4)) As AvgRate
	                                from cte_executed t
	                                join " + garvaNor.ssFunctions.GetDbTableName("ITC") + @" itc on t.itemcd=itc.itemcd 
	                                where trdtime > @lasttrtime order by trdtime desc
	                                end
                            ";

            DataTable dt = new DataTable();
            try
            {
                // The command runs on the application's shared connection object; the using
                // disposes only the command.
                using (SqlCommand command = new SqlCommand(cQuery, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    command.Parameters.AddWithValue("@subcd", cSubcd);
                    command.Parameters.AddWithValue("@lasttrtime", lasttrtime);


                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(dt);

                }

                List<LiveAvgTradesRecord> list = new List<LiveAvgTradesRecord>();
                foreach (DataRow dr in dt.Rows)
                {
                    // qty is the order's net quantity, so an order with both buys and sells shows
                    // its remainder and sign.
                    int nTrdUnit = Convert.ToInt32(dr["qty"]);
                    string cRowClass = "warning";
                    string cTrdStatus = "Bought";
                    // A negative net quantity marks a sell; zero and positive count as a buy.
                    if (nTrdUnit < 0)
                    {
                        cRowClass = "danger";
                        cTrdStatus = "Sale";
                    }

                    LiveAvgTradesRecord record = new LiveAvgTradesRecord();
                    record.TrdProduct = dr["descr"].ToString();
                    record.TrdRate = Convert.ToDouble(dr["AvgRate"]);
                    record.TrdOrdno = dr["ordno"].ToString();
                    record.TrdUnit = nTrdUnit;
                    record.TrdTime = dr["trdtime"].ToString();
                    record.RowClass = cRowClass;
                    record.TrdStatus = cTrdStatus;

                    list.Add(record);

                }

                System.Web.Script.Serialization.JavaScriptSerializer s = new System.Web.Script.Serialization.JavaScriptSerializer();
                // The JSON array is the whole response body; no matching rows gives '[]'.
                Context.Response.Write(s.Serialize(list));
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Today's individual trades for the subscriber, newest first, each with a product label
        /// built from the item master.
        /// </summary>
        [WebMethod]
        public void GetLiveTrades(string token, string lasttrdt, string lasttrtime)
        {
            string cSubcd = getSubcd(token);

            if (string.IsNullOrEmpty(cSubcd))
            {
                Context.Response.Write("You dont have permission to access API without login !!!");
                return;
            }

            // ssDataFilter is given the table, alias, column list, join, where clauses and
            // ordering below, and getDataTable runs the query with the parameters passed to it.
            ssDataFilter ssfilter = new ssDataFilter();
            ssfilter.TableName = "livetrades";
            ssfilter.TableAlias = "livetrades";
            ssfilter.OrderByClause = "livetrades.TRDT desc, livetrades.TRDTIME desc";
            // NSEProd joins the trimmed item code and the series with one space: code ' ABC ' and
            // series 'EQ' give 'ABC EQ'.
            ssfilter.Columns = "livetrades.*,NSEITC.DESCR as ITCDescr,NSEITC.nse_itemcd,  TRIM(NSEITC.NSE_ITEMCD) +' '+ NSEITC.NSE_SERIES AS NSEProd";

            // This is an inner join, so trades whose ITEMCD has no row in ITC are left out of the
            // result.
            ssJoinClause ssJoinITC = new ssJoinClause()
            {
                JoinTable = "ITC",
                JoinColumn = "ITEMCD",
                JoinTableAlias = "NSEITC",
                FromColumn = "ITEMCD",
                JoinType = JoinType.InnerJoin
            };

            ssfilter.AddJoin(ssJoinITC);


            // Keeps rows from midnight of the database server's current date onward.
            ssfilter.AddWhere("livetrades.TRDT>= DATEADD(dd, 0, DATEDIFF(dd, 0, GETDATE()))");
            ssfilter.AddWhere("livetrades.subcd = @subcd");

            System.Data.DataTable dt = ssfilter.getDataTable(new Dictionary<string, object>() {
                { "@subcd", cSubcd },
                { "@lasttrdt", lasttrdt },
                { "@lasttrtime", lasttrtime }
            }, false);


            List<LiveTradesRecord> list = new List<LiveTradesRecord>();
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                // QTY is read through its text form and is negative for sells.
                int nTrdUnit = Convert.ToInt32(dr["QTY"].ToString());
                string cRowClass = "warning";
                string cTrdStatus = "Bought";
                double nTrdRate = Convert.ToDouble(dr["act_rate"]);

                if (nTrdUnit < 0)
                {
                    cRowClass = "danger";
                    // This method labels sells 'Sold', while GetLiveTradesAvgRate uses 'Sale', so
                    // clients matching on the text see both words.
                    cTrdStatus = "Sold";
                }

                LiveTradesRecord record = new LiveTradesRecord();
                // TRDT is converted to DateTime and reformatted with a 24-hour clock.
                record.TrdDate = Convert.ToDateTime(dr["TRDT"]).ToString("yyyy-MM-dd HH:mm:ss");
                record.TrdTime = dr["trdtime"].ToString();
                record.TrdProduct = dr["NSEProd"].ToString();
                record.TrdRate = nTrdRate;
                record.TrdStatus = cTrdStatus;
                record.TrdUnit = nTrdUnit;
                record.RowClass = cRowClass;


                list.Add(record);


            }


            System.Web.Script.Serialization.JavaScriptSerializer s = new System.Web.Script.Serialization.JavaScriptSerializer();
            Context.Response.Write(s.Serialize(list));
        }

        /// <summary>
        /// Today's net quantity and average rate per order for the subscriber. It reads trfile
        /// rather than the live trade table and has no time filter, so each call returns the full
        /// day.
        /// </summary>
        [WebMethod]
        public void GetLiveTradesNetPosition(string token, string lasttrdt, string lasttrtime)
        {
            string cSubcd = getSubcd(token);

            if (string.IsNullOrEmpty(cSubcd))
            {
                Context.Response.Write("You dont have permission to access API without login !!!");
                return;
            }


            // Same grouping as in GetLiveTradesAvgRate, but over trfile and using rate instead of
            // act_rate. For example, a buy of 20 at 50 and a sell of -5 at 52 give qty 15, amount
            // 740 and AvgRate 49.3333. With no ORDER BY, rows come back in no defined order.
            string cQuery = @";with cte_executed As (
	                            select co,ordno,itemcd,sum(qty) As Qty,sum(qty*rate) As Amount
	                            from " + garvaNor.ssFunctions.GetDbTableName("trfile") + @" 
	                            where trdt>= DATEADD(dd, 0, DATEDIFF(dd, 0, GETDATE())) and subcd=@subcd
	                            group by co,ordno,itemcd
                            )
                            select ordno,itc.descr,qty,CAST((amount/qty) aS nUMERIC(14,4)) As AvgRate
                            from cte_executed t
                            join " + garvaNor.ssFunctions.GetDbTableName("itc") + @" on t.itemcd=itc.itemcd 

                           ";

            DataTable dt = new DataTable();
            try
            {
                using (SqlCommand command = new SqlCommand(cQuery, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    command.Parameters.AddWithValue("@subcd", cSubcd);
                    command.Parameters.AddWithValue("@lasttrdt", lasttrdt);
                    command.Parameters.AddWithValue("@lasttrtime", lasttrtime);


                    SqlDataAdapter adapter = new SqlDataAdapter(command);
                    adapter.Fill(dt);

                }

                List<LiveTradesNetPositionRecord> list = new List<LiveTradesNetPositionRecord>();
                foreach (DataRow dr in dt.Rows)
                {
                    // Only the row class depends on the sign; net positions carry no status text.
                    int nTrdUnit = Convert.ToInt32(dr["qty"]);
                    string cRowClass = "warning";
                    if (nTrdUnit < 0)
                    {
                        cRowClass = "danger";
                    }

                    LiveTradesNetPositionRecord record = new LiveTradesNetPositionRecord();
                    record.TrdProduct = dr["descr"].ToString();
                    record.TrdAvgRate = Convert.ToDouble(dr["AvgRate"]);
                    record.TrdOrdno = dr["ordno"].ToString();
                    record.TrdUnit = nTrdUnit;
                    record.RowClass = cRowClass;

                    list.Add(record);

                }

                System.Web.Script.Serialization.JavaScriptSerializer s = new System.Web.Script.Serialization.JavaScriptSerializer();
                Context.Response.Write(s.Serialize(list));
            }
            catch (Exception e)
            {

            }

        }

    }
}
