/*
 * Serves two read-only lookups: arbitrage rows from a database function for one company and date
 * range, and a list of states with their tax codes and numbers, optionally filtered. Both lookups
 * read named values from a dynamic JSON body through JsonToString, run a parameterized query and
 * return the filled DataTable with HTTP 200. Any exception becomes an ExpectationFailed response
 * that carries only the exception message. GetQueryString is a separate helper that finds a
 * query-string value by key, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http;
using garvaNor;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private System.Net.Http.HttpResponseMessage getArbitrageData(dynamic jContent)
        {
            try
            {
                string cCo = JsonToString(jContent["cCo"]);
                string dDateFrom = JsonToString(jContent["dDateFrom"]);
                string dDateTo = JsonToString(jContent["dDateTo"]);
                // Missing inputs are reported with HTTP 200 and nStatus 0, not an error status, so
                // callers must check nStatus. The checks run in order, so only the first missing
                // value is named.
                if (string.IsNullOrEmpty(cCo)) return this.Request.CreateResponse(HttpStatusCode.OK, new { nStatus = 0, cMessage = "cCo parameter missing!" }, JsonMediaTypeFormatter.DefaultMediaType);
                if (string.IsNullOrEmpty(dDateFrom)) return this.Request.CreateResponse(HttpStatusCode.OK, new { nStatus = 0, cMessage = "dDateFrom parameter missing!" }, JsonMediaTypeFormatter.DefaultMediaType);
                if (string.IsNullOrEmpty(dDateTo)) return this.Request.CreateResponse(HttpStatusCode.OK, new { nStatus = 0, cMessage = "dDateTo parameter missing!" }, JsonMediaTypeFormatter.DefaultMediaType);
                // Only the database name is joined into the SQL text. The three user values are
                // bound as parameters below.
                string cSQL = "SELECT * FROM " + ssConnApp.oApp.cDbName + ".api.getArbitrageData(@cCo,@dDateFrom,@dDateTo)";
                using (SqlCommand cmd = new SqlCommand(cSQL, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@cCo", cCo);
                    // Both dates are bound as strings, so the database converts them when the
                    // function is called.
                    cmd.Parameters.AddWithValue("@dDateFrom", dDateFrom);
                    cmd.Parameters.AddWithValue("@dDateTo", dDateTo);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable("getArbitrageData");
                    // Fill opens the shared connection if it is closed and leaves it as it found
                    // it.
                    da.Fill(dt);
                    return this.Request.CreateResponse(HttpStatusCode.OK, dt);
                }
            }
            catch (Exception ex)
            {
                // The status code is what signals failure here. The body holds ex.Message rather
                // than the nStatus shape used above.
                return this.Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
        private String GetQueryString(HttpRequestMessage request, string key) // added to get query string
        {
            var queryStrings = request.GetQueryNameValuePairs();
            if (queryStrings == null) return null;

            // On no match, FirstOrDefault yields a default pair whose Value is null, so the next
            // check returns null. For example, a key "ID" matches "id=7" and returns "7".
            var match = queryStrings.FirstOrDefault(kv => string.Compare(kv.Key, key, true) == 0);
            // An empty value is treated the same as a missing key.
            if (string.IsNullOrEmpty(match.Value)) return null;

            return match.Value;
        }

        private System.Net.Http.HttpResponseMessage getStateCodeList(dynamic jContent)
        {
            try
            {
                string cSearch = JsonToString(jContent["cSearch"]);
                string cStateCd = JsonToString(jContent["cStateCd"]);
                string cGSTStateCd = JsonToString(jContent["cGSTStateCd"]);
                string cGSTStateNo = JsonToString(jContent["cGSTStateNo"]);

                // Create filter
                garvaNor.ssDataFilter oFilter = new garvaNor.ssDataFilter();
                oFilter.TableName = "STATES";
                oFilter.Columns = "STATECD,DESCR,GSTSTATECD,GSTSTATENO";
                if (!string.IsNullOrEmpty(cSearch))
                {
                    // The leading and trailing wildcards make this a substring match. For example,
                    // "har" matches any DESCR that contains it.
                    oFilter.AddWhere("DESCR like '%' + @cSearch + '%'");
                }

                if (!string.IsNullOrEmpty(cStateCd))
                {
                    oFilter.AddWhere("STATECD = @cStateCd");
                }

                if (!string.IsNullOrEmpty(cGSTStateCd))
                {
                    oFilter.AddWhere("GSTSTATECD = @cGSTStateCd");
                }

                if (!string.IsNullOrEmpty(cGSTStateNo))
                {
                    oFilter.AddWhere("GSTSTATENO = @cGSTStateNo");
                }

                // All four parameters are always supplied, even when their clause was not added,
                // so the parameter set is the same for every filter combination. The sizes 200, 4,
                // 2 and 2 are passed to getVarcharParam.
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@cSearch", ssFunctions.getVarcharParam(cSearch, 200));
                parameters.Add("@cStateCd", ssFunctions.getVarcharParam(cStateCd, 4));
                parameters.Add("@cGSTStateCd", ssFunctions.getVarcharParam(cGSTStateCd, 2));
                parameters.Add("@cGSTStateNo", ssFunctions.getVarcharParam(cGSTStateNo, 2));
                System.Data.DataTable dtbl = oFilter.getDataTable(parameters, false);

                return this.Request.CreateResponse(System.Net.HttpStatusCode.OK, dtbl);
            }
            catch (Exception ex)
            {
                return this.Request.CreateResponse(System.Net.HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }
}
