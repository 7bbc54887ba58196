/*
 * Returns, for each client and segment, the first and last trade dates found across SETTSUMMARY
 * and LY_TRADES, joined to DLMAST for UCC, name and branch. The client set comes from, in order of
 * precedence, a UCCList array, a single SUBCD, or a single UCC; when none is given, subcds
 * starting with C are listed. The chosen filter goes into the WHERE clause using only parameter
 * names, and the values are bound on one SqlCommand. Exceptions return 417 with the message.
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
using System.Web.Configuration;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using System.Web.Security;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        [ValidateToken()]
        [HttpPost]
        private HttpResponseMessage GetFirstLastTradedDateSegmentWise(dynamic jContent)
        {
            try
            {
                dynamic uccList = jContent["UCCList"];
                List<string> _subcds = new List<string>();
                string subcds = "";
                if (uccList != null)
                {
                    // Each UCC in the list is resolved separately; unknown or empty ones are
                    // dropped without error, and the rest get @SUBCD_0, @SUBCD_1 and so on in list
                    // order.
                    foreach (var _ucc in uccList)
                    {
                        string _UCC = _ucc;
                        string _subcd = "";
                        if (!string.IsNullOrEmpty(_UCC))
                            _subcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object> { { "@UCC", _UCC } });
                        if (!string.IsNullOrEmpty(_subcd))
                            _subcds.Add(_subcd);
                    }
                    subcds = string.Join(",", _subcds.Select((x, i) => "@SUBCD_" + i));
                }

                string subcd = JsonToString(jContent["SUBCD"]).Trim();
                string ucc = JsonToString(jContent["UCC"]).Trim();
                // A single UCC is looked up only when neither SUBCD nor any list entry gave a
                // client, and an unknown UCC here is rejected with 400, unlike the silent skip for
                // list entries.
                if (string.IsNullOrEmpty(subcd) && _subcds.Count == 0 && !string.IsNullOrEmpty(ucc))
                {
                    subcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object> { { "@UCC", ucc } });
                    if (string.IsNullOrEmpty(subcd))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { Code = 000, Message = "UCC does not exist!" });
                }

                // Later assignments override earlier ones. For example, UCCList ["U1"] with U1
                // unknown and no SUBCD or UCC gives 1=0, so the result is empty instead of listing
                // every client; a resolved list takes precedence over a SUBCD.
                string whereClause = "SETTSUMMARY.subcd LIKE 'C%'";
                if (!string.IsNullOrEmpty(subcd))
                    whereClause = "SETTSUMMARY.subcd=@SUBCD";
                if (_subcds.Count == 0 && string.IsNullOrEmpty(subcd) && uccList != null && uccList.HasValues)
                    whereClause = "1=0";
                if (_subcds.Count > 0)
                    whereClause = $"SETTSUMMARY.subcd in ({subcds})";

                // UNION removes duplicate (segment, subcd, trdt) rows before grouping, which
                // leaves MIN and MAX unchanged.
                string query = $@" SELECT SETTSUMMARY.SUBCD,
                                        DLMAST.Nse_alias as UCC,
                                        RTRIM(DLMAST.descr) as ClientName,
                                        DLMAST.BranchID,
                                        MIN(SETTSUMMARY.Trdt) as FirstTradeDate,
                                        MAX(SETTSUMMARY.Trdt) as LastTradeDate,
                                        SETTSUMMARY.Segment
                                    FROM 
                                    ( 	SELECT SETTSUMMARY.Segment, SETTSUMMARY.Subcd, SETTSUMMARY.Trdt
                                    FROM {ssConnApp.oApp.cDbName}..SETTSUMMARY
                                    UNION 
                                    SELECT LY_TRADES.Segment, LY_TRADES.Subcd, LY_TRADES.Trdt
                                    FROM {ssConnApp.oApp.cDbName}..LY_TRADES
                                    ) SETTSUMMARY 
                                    join {ssConnApp.oApp.cDbName}..DLMAST on DLMAST.subcd=SETTSUMMARY.subcd
                                    WHERE {whereClause}   
                                    GROUP BY SETTSUMMARY.subcd,DLMAST.Nse_alias,DLMAST.BranchID,DLMAST.descr,SETTSUMMARY.Segment
                                    ORDER BY SETTSUMMARY.subcd,DLMAST.Nse_alias";
                using (var command = new SqlCommand(query, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    command.Parameters.AddWithValue("@SUBCD", subcd);
                    command.Parameters.AddWithValue("@UCC", ucc);
                    for (int i = 0; i < _subcds.Count; i++)
                        command.Parameters.AddWithValue("@SUBCD_" + i, _subcds[i]);
                    var da = new SqlDataAdapter(command);
                    var data = new DataTable();
                    da.Fill(data);
                    return Request.CreateResponse(HttpStatusCode.OK, data);
                }
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }
}
