// API Folder
using garvaNor;
using System;
using System.Web.Http;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        /// <summary>
        /// Lists country codes and descriptions from KRAMASTER for one system, with cSystem
        /// defaulting to CDSL. The list can be narrowed by a description substring and by an exact
        /// code. It replies with the rows, or with 417 and the error message.
        /// </summary>
        private HttpResponseMessage getKRACountryCodeList(dynamic jContent)
        {
            try
            {
                string cSearch = JsonToString(jContent["cSearch"]);
                string cCode = JsonToString(jContent["cCode"]);
                string cSystem = JsonToString(jContent["cSystem"]);
                if (string.IsNullOrEmpty(cSystem)) { cSystem = "CDSL"; }
                
                // With a single parameter inside, the IN list matches exactly one system value.
                string cQry = $@" SELECT CODE,DESCR
				            FROM {ssConnApp.oApp.cDbName}..KRAMASTER
				            WHERE SYSTEM in (@cSystem) AND type='COUNTRY'";
				// Each filter is appended only when its input is given. The LIKE pattern is built
				// in SQL from the parameter, so the search text is never spliced into the query,
				// but a % or _ inside it still acts as a wildcard.
				if (!string.IsNullOrEmpty(cSearch))
				{
					cQry += " AND DESCR like '%' + @cSearch + '%'";
				}
                // Apply filter
                if (!string.IsNullOrEmpty(cCode))
                {
                    cQry += " AND CODE = @cCode";
                }

                using (var cmd = new System.Data.SqlClient.SqlCommand(cQry, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    // All three parameters are added even when their clause was left out; SQL
                    // Server ignores parameters that the query text does not use.
                    cmd.Parameters.AddWithValue("@cSearch", cSearch);
                    cmd.Parameters.AddWithValue("@cCode", cCode);
                    cmd.Parameters.AddWithValue("@cSystem", cSystem);

                    var da = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable();
                    da.Fill(dt);

                    return Request.CreateResponse(HttpStatusCode.OK, dt);
                }
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
        /// <summary>
        /// Lists branches from BRANCHES through ssDataFilter with the listed columns, adding a
        /// condition for each non-empty input.
        /// </summary>
        private HttpResponseMessage getBranchesList(dynamic jContent)
        {
            try
            {
                string cSearch = JsonToString(jContent["cSearch"]);
                string cBranchId = JsonToString(jContent["cBranchId"]);
                string cPin = JsonToString(jContent["cPin"]);
                string cCity = JsonToString(jContent["cCity"]);
				ssDataFilter oFilter = new ssDataFilter();
                oFilter.TableName = "BRANCHES";
                oFilter.Columns = "BranchId,BranchName,Status,Address1,Address2,Address3,CITY,Pin";
				// The search is wrapped in parentheses so that its OR between BranchName and CITY
				// stays one condition beside the other filters.
				if (!string.IsNullOrEmpty(cSearch)) { oFilter.AddWhere("(BranchName like '%' + @cSearch + '%' OR CITY like '%' + @cSearch + '%')"); }
				if (!string.IsNullOrEmpty(cCity)) { oFilter.AddWhere("CITY = @cCity"); }
				if (!string.IsNullOrEmpty(cBranchId)) { oFilter.AddWhere("BranchId = @cBranchId"); }
				if (!string.IsNullOrEmpty(cPin)) { oFilter.AddWhere("Pin = @cPin"); }
				// Every parameter is passed whether or not its condition was added, each built by
				// getVarcharParam with -1 as its length argument.
				Dictionary<string, object> dictParams = new Dictionary<string, object>() {
					{ "@cSearch", ssFunctions.getVarcharParam(cSearch,-1) },
					{ "@cCity", ssFunctions.getVarcharParam(cCity,-1) },
					{ "@cBranchId", ssFunctions.getVarcharParam(cBranchId,-1) },
					{ "@cPin", ssFunctions.getVarcharParam(cPin,-1) }
				};
				DataTable dt = oFilter.getDataTable(dictParams, false);
                return Request.CreateResponse(HttpStatusCode.OK, dt);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }
}
