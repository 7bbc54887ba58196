/*
 * Answers a brokerage-and-charges query for one client order. It validates the JSON fields, maps
 * exchange and instrument to a segment, and resolves the client's subcd and the segment's company
 * code from lookup tables. It then reads the charge breakdown from a table-valued database
 * function for today's server date. Every outcome, errors included, goes back with HTTP 200
 * through createRupeeseedBrokerageResponse, and the status field tells callers apart.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using System.Xml;
using System.Xml.Serialization;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class IntegratedAPIController : ApiController
    {
        /// <summary>
        /// Reads eight string fields from jContent; only UCC_Code, Exchange and Instrument are
        /// required. Order_Value, Lot_Size, Product, Series and Transaction_Type are passed to the
        /// query as strings, empty if absent, with no checks.
        /// </summary>
        private HttpResponseMessage displayRupeeseedBrokerage(dynamic jContent, string userHostAddress)
        {

            try
            {

                string UCC_Code = CommonFunctions.JsonToString(jContent["UCC_Code"]);
                string Exchange = CommonFunctions.JsonToString(jContent["Exchange"]);
                string Instrument = CommonFunctions.JsonToString(jContent["Instrument"]);
                string Order_Value = CommonFunctions.JsonToString(jContent["Order_Value"]);
                string Lot_Size = CommonFunctions.JsonToString(jContent["Lot_Size"]);
                string Product = CommonFunctions.JsonToString(jContent["Product"]);
                string Series = CommonFunctions.JsonToString(jContent["Series"]);
                string Transaction_Type = CommonFunctions.JsonToString(jContent["Transaction_Type"]);

                // reference and hitTime are set before validation, so rejected requests are also
                // logged under the given UCC. createRupeeseedBrokerageResponse needs both fields
                // for its response log.
                reference = UCC_Code;
                hitTime = CommonFunctions.JsonToString(
              CommonFunctions.SaveApiCallsRequestLog(reference, "RupeeseedBrk", "IN", "",
              Request.RequestUri.AbsoluteUri,
              userHostAddress,
                   Convert.ToString(jContent)
              ));

                if (string.IsNullOrEmpty(UCC_Code)) return createRupeeseedBrokerageResponse("UCC_Code is a mandatory parameter. Please make sure to pass it", "Error", HttpStatusCode.OK);
                if (string.IsNullOrEmpty(Exchange)) return createRupeeseedBrokerageResponse("Exchange is a mandatory parameter. Please make sure to pass it", "Error", HttpStatusCode.OK);
                if (string.IsNullOrEmpty(Instrument)) return createRupeeseedBrokerageResponse("Instrument is a mandatory parameter. Please make sure to pass it", "Error", HttpStatusCode.OK);

                // The UCC is looked up against nse_alias, whatever exchange was asked for; no
                // match means the client is unknown.
                string cSubcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @clientId ", new Dictionary<string, object> { { "@clientId", UCC_Code } });
                if (string.IsNullOrEmpty(cSubcd)) return createRupeeseedBrokerageResponse("This Client Id/UCC [" + UCC_Code + "] not found in SharePro", "Error", HttpStatusCode.OK);


                string cSegment = "";
                // These comparisons are exact and case-sensitive, so "nse" or "Equity" map to
                // nothing. For example, NSE with FUTSTK gives NFO, BSE with OPTCUR gives CBFO, and
                // MCX with EQUITY leaves cSegment empty.
                if (Exchange == "NSE")
                {
                    if (Instrument == "EQUITY") cSegment = "NSE";
                    else if (Instrument == "FUTSTK" || Instrument == "OPTSTK" || Instrument == "FUT" || Instrument == "OPT") cSegment = "NFO";
                    else if (Instrument == "FUTCUR" || Instrument == "OPTCUR") cSegment = "CNFO";
                }
                else if (Exchange == "MCX")
                {
                    if (Instrument == "FUTCOM" || Instrument == "OPTCOM" || Instrument == "OPT" || Instrument == "FUT") cSegment = "MCFO";
                }
                else if (Exchange == "BSE")
                {
                    if (Instrument == "EQUITY") cSegment = "BSE";
                    else if (Instrument == "FUTSTK" || Instrument == "OPTSTK" || Instrument == "OPT" || Instrument == "FUT") cSegment = "BFO";
                    else if (Instrument == "FUTCUR" || Instrument == "OPTCUR") cSegment = "CBFO";
                }
                if (string.IsNullOrEmpty(cSegment)) return createRupeeseedBrokerageResponse(Exchange + " - " + Instrument + " does not available in SharePro", "Error", HttpStatusCode.OK);
                // The segment code must have a company row in COLIST before charges can be
                // computed.
                string cco = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"), "co", "system = @Exchange ", new Dictionary<string, object> { { "@Exchange", cSegment } });
                if (string.IsNullOrEmpty(cco)) return createRupeeseedBrokerageResponse(Exchange + " does not active with this brocker", "Error", HttpStatusCode.OK);


                // The trade date is the server's current date, not a value taken from the request.
                String tradedate = garvaNor.ssFunctions.GetServerDateTime(true);
                // The database name comes from application settings and is joined into the SQL
                // text. All request values go in as parameters.
                string sqlCommand = @"  SELECT UCC_Code,Exchange,Instrument, OrderVal as Order_Value,Lot_Size,Product,Series, Tran_Type as Transaction_Type,Brokerage, GSTonBrkg as Brokerage_GST, ttax as Transaction_Charges,STT, Stamp as Stamp_Duty, Sebi as SebiFees,Tot_Charges as Total_Charges,tot_Value as Total_Value  FROM " + ssConnApp.oApp.cDbName + ".dbo.[GetClientBrkgAndChargesCursor]( @cSubcd, @cCo, @dTrdt, @cInstrument, @nOrderValue, @nLotSize, @cProduct, @cSeries, @cTran_Type )";
                using (SqlCommand cmd = new SqlCommand(sqlCommand, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@cSubcd", cSubcd);
                    cmd.Parameters.AddWithValue("@cCo", cco);
                    cmd.Parameters.AddWithValue("@dTrdt", tradedate);
                    cmd.Parameters.AddWithValue("@cInstrument", Instrument);
                    cmd.Parameters.AddWithValue("@nOrderValue", Order_Value);
                    cmd.Parameters.AddWithValue("@nLotSize", Lot_Size);
                    cmd.Parameters.AddWithValue("@cProduct", Product);
                    cmd.Parameters.AddWithValue("@cSeries", Series);
                    cmd.Parameters.AddWithValue("@cTran_Type", Transaction_Type);

                    SqlDataAdapter sda = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable();
                    // Fill opens the shared connection if it is closed and restores that state
                    // afterwards.
                    sda.Fill(dt);
                    if (dt.Rows.Count<1)
                    {
                        return createRupeeseedBrokerageResponse("No data found with given criteria", "NoDataFound", HttpStatusCode.OK);
                    }
                    var json = "{}";
                    // A single row is returned as one JSON object keyed by column name. Several
                    // rows are serialised from the DataTable, which Json.NET writes as an array of
                    // such objects.
                    if (dt.Rows.Count == 1)
                    {
                        Dictionary<string, object> row = new Dictionary<string, object>();
                        foreach (DataColumn col in dt.Columns)
                        {
                            row[col.ColumnName] = dt.Rows[0][col];
                        }
                       json= Newtonsoft.Json.JsonConvert.SerializeObject(row, Newtonsoft.Json.Formatting.Indented);
                    }else
                    {
                        json = Newtonsoft.Json.JsonConvert.SerializeObject(dt, Newtonsoft.Json.Formatting.Indented);
                    }
                   
                    return createRupeeseedBrokerageResponse(json, "Success", HttpStatusCode.OK);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("RupeeseedBrk: " + ex.ToString());
                // The full exception goes to trace output, while the caller only sees "Exception".
                return createRupeeseedBrokerageResponse("Exception", "Error", HttpStatusCode.OK);
            }
        }
    }
}
