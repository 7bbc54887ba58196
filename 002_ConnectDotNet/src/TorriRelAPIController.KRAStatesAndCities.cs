/*
 * Two handlers list state entries from KRAMASTER. The state-code list takes cSystem (CDSL when
 * empty), cSearch and cCode, and returns CODE and DESCR for type STATE. The state-city list takes
 * no system input and reads only SYSTEM UCC_MCXSX rows whose type begins with STATECITY; it
 * returns SS_STACITY renamed KraStateCity, with DESCR. Both add a filter only for non-empty
 * inputs, fill a DataTable over the shared connection, and reply 200, or 417 with the exception
 * message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Web.Http;



namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage getKRAStateCodeList(dynamic jContent)
        {
            try
            {
                string cSearch = JsonToString(jContent["cSearch"]);

                string cSystem = JsonToString(jContent["cSystem"]);
                string cCode = JsonToString(jContent["cCode"]);

                // The default keeps the SYSTEM parameter non-empty; with no other inputs the call
                // returns every CDSL state.
                if (string.IsNullOrEmpty(cSystem))
                {
                    cSystem = "CDSL";
                }

                string cSql = @" SELECT CODE,DESCR
				            FROM " + ssConnApp.oApp.cDbName + @"..KRAMASTER
				            WHERE SYSTEM in (@cSystem) AND type='STATE'";

                // Substring match on the description; an empty cSearch adds nothing, so all
                // descriptions pass.
                if (!string.IsNullOrEmpty(cSearch))
                {
                    cSql += " AND DESCR like '%' + @cSearch + '%'";
                }

                if (!string.IsNullOrEmpty(cCode))
                {
                    // cSearch and cCode can be combined, in which case both conditions must hold.
                    cSql += " AND CODE = @cCode";
                }


                using (SqlCommand cmd = new SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@cSearch", cSearch);
                    cmd.Parameters.AddWithValue("@cCode", cCode);
                    cmd.Parameters.AddWithValue("@cSystem", cSystem);


                    SqlDataAdapter da = new SqlDataAdapter(cmd);

                    DataTable dTable = new DataTable();
                    da.Fill(dTable);

                    return (Request.CreateResponse(HttpStatusCode.OK, dTable));
                }
            }
            catch (Exception ex)
            {
                return (Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message));
            }

        }
        private HttpResponseMessage getKRAStateCityList(dynamic jContent)
        {
            try
            {
                string cSearch = JsonToString(jContent["cSearch"]);

                string cStateCity = JsonToString(jContent["cStateCity"]);


                // Type is matched by prefix, so any type whose name starts with STATECITY is
                // included.
                string cSql = @" SELECT SS_STACITY as KraStateCity,DESCR
				            FROM " + ssConnApp.oApp.cDbName + @"..KRAMASTER
				            WHERE type LIKE 'STATECITY%' AND SYSTEM in ('UCC_MCXSX')";

                if (!string.IsNullOrEmpty(cSearch))
                {
                    cSql += " AND DESCR like '%' + @cSearch + '%'";
                }

                if (!string.IsNullOrEmpty(cStateCity))
                {
                    // Exact match on the stored city key, the same value returned as KraStateCity,
                    // so a value taken from an earlier list call finds its row again.
                    cSql += " AND SS_STACITY = @cStateCity";
                }


                using (SqlCommand cmd = new SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@cSearch", cSearch);
                    // Only two parameters exist here because the system is fixed in the query
                    // text.
                    cmd.Parameters.AddWithValue("@cStateCity", cStateCity);


                    SqlDataAdapter da = new SqlDataAdapter(cmd);

                    DataTable dTable = new DataTable();
                    da.Fill(dTable);

                    return (Request.CreateResponse(HttpStatusCode.OK, dTable));
                }
            }
            catch (Exception ex)
            {
                return (Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message));
            }

        }

    }
}
