/*
 * Returns an AP's commission figures for a date range as a table, either one row per trade date or
 * one row per client code per date. The request's apcode, shortcode, datefrom, dateto and type are
 * read as trimmed text. A non-empty shortcode is resolved through getApCodeFromShortCode and
 * replaces any apcode passed, and an empty code ends the request with 400. The chosen SQL then
 * runs with the four values as parameters, and the resulting DataTable is returned with 200.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Web.Hosting;
using System.Web.Http;
namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        HttpResponseMessage getAPcommission(dynamic jContent)
        {
            string apcode= this.JsonToString(jContent.apcode).Trim();
            string shortcode = this.JsonToString(jContent.shortcode).Trim();
            string datefrom= this.JsonToString(jContent.datefrom).Trim();
            string dateto= this.JsonToString(jContent.dateto).Trim();
            string responseType = this.JsonToString(jContent.type).Trim();
            // Shortcode takes priority: if its lookup gives null or empty, the request fails with
            // 400 even when a valid apcode was sent.
            if (!string.IsNullOrEmpty(shortcode))
            {
                apcode = getApCodeFromShortCode(shortcode);
            }
            if (string.IsNullOrEmpty(apcode))
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, new  { id=0,text= "Either APcode and Shortcode is not passed, or invalid data passed!" });
            }
            string sql;
            // Only "summary", in any letter case, picks the per-date totals; any other type,
            // including none, gives the per-client detail grouped by nse_alias.
            if (responseType.ToLower() == "summary")
            {
            // Brokerage adds one extra brkg_to per row: qty -10 with brkg_to 2 gives 10*2 + 2 =
            // 22. Commission is abs(qty)*commission, and BETWEEN keeps both end dates.
            sql = $"select @apcode as apcode,@shortcode as shortcode, \r\n\t                    trdt as date,\r\n\t                    sum(abs(qty)*brkg_to + brkg_to) as brokerage_generated, \r\n\t                    sum(abs(qty)*commission) as commission_accrued\r\n                    from {garvaNor.ssFunctions.GetDbTableName("trcommission")}\r\n                    where trdt between @datefrom and @dateto\r\n                          and commcode=@apcode\r\n                    group by commcode,trdt\r\n                    order by trdt";
            }
            else
            {
                 sql = $"select @apcode as apcode,@shortcode as shortcode, \r\n\t                    trdt as date,dlmast.nse_alias as ucc,\r\n\t                    sum(abs(qty)*brkg_to + brkg_to) as brokerage_generated, \r\n\t                    sum(abs(qty)*commission) as commission_accrued\r\n                    from {garvaNor.ssFunctions.GetDbTableName("trcommission")}\r\n                    join {garvaNor.ssFunctions.GetDbTableName("dlmast")} on trcommission.subcd=dlmast.subcd\r\n                    where trdt between @datefrom and @dateto\r\n                          and commcode=@apcode\r\n                    group by commcode,dlmast.nse_alias,trdt\r\n                    order by trdt";
            }

            var ps = new Dictionary<string, object>();
            ps.Add("@apcode", garvaNor.ssFunctions.getVarcharParam(apcode, -1));
            ps.Add("@shortcode", garvaNor.ssFunctions.getVarcharParam(shortcode, -1));
            ps.Add("@datefrom", garvaNor.ssFunctions.getVarcharParam(datefrom, -1));
            ps.Add("@dateto", garvaNor.ssFunctions.getVarcharParam(dateto, -1));

            return Request.CreateResponse(HttpStatusCode.OK, garvaNor.ssFunctions.getDataTable(sql, ps));
        }

    }

}
