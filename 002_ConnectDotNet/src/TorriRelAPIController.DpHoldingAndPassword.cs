/*
 * Holds two endpoints: one returns DP holding rows from the genDpHoldingData table function, the
 * other changes a client password through the api.ClientUpdatePwd stored procedure. The holdings
 * path turns a comma-separated list of system names into co values through COLIST, and a UCC into
 * a subcd through DLMAST; any filter left empty is replaced by sqlDefault. The password path
 * requires CheckAccess to pass and reports the procedure's @lSuccess flag. Both turn exceptions
 * into a 417 carrying the exception message.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage genDpHoldingData(dynamic jContent)
        {
            try
            {
                // co and date are read as dynamic members without JsonToString, and a missing date
                // defaults to the server's current date.
                string coStr = jContent.co, date = jContent.date;
                string Co, ucc = JsonToString(jContent.ucc);
                var SubCd = "";

                if (string.IsNullOrEmpty(date))
                {
                    date = ssFunctions.GetServerDateTime(true);
                }

                if (!string.IsNullOrEmpty(ucc.Trim()))
                {
                    SubCd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @ucc", new() { { "@ucc", ucc } });
                }

                // Each comma-separated entry becomes its own parameter, so "A,B" yields @coParam0
                // and @coParam1 in the IN list; entries are not trimmed, so "A, B" sends " B" with
                // its leading space.
                if (!string.IsNullOrEmpty(coStr))
                {
                    var splitCo = coStr.Split(',');
                    List<string> cos = new();

                    foreach (var co in splitCo)
                    {
                        cos.Add(co);
                    }

                    if (cos.Count() < 1) { cos.Add(""); }

                    var coParamNames = cos.Select((c, index) => $"@coParam{index}").ToList();
                    var coParams = new Dictionary<string, object>();
                    for (var i = 0; i < cos.Count; i++)
                    {
                        coParams.Add($"@coParam{i}", cos[i]);
                    }

                    // The batch appends each matching co followed by ", ", and SUBSTRING(@tmp, 0,
                    // LEN(@tmp)) drops the trailing separator: rows X and Y give "X, Y, ", LEN
                    // ignores the trailing space and returns 5, and the result is "X, Y". With no
                    // match the result is empty and Co falls back to sqlDefault.
                    coStr = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized($"declare @tmp varchar(250) SET @tmp = '' " +
                        $" select @tmp = @tmp + co + ', ' from {ssFunctions.GetDbTableName("COLIST")} where system in ({string.Join(", ", coParamNames)}) " +
                        $" select SUBSTRING(@tmp, 0, LEN(@tmp))", coParams);

                }

                Co = string.IsNullOrEmpty(coStr) ? sqlDefault : coStr;
                SubCd = string.IsNullOrEmpty(SubCd) ? sqlDefault : SubCd;

                // A filter equal to sqlDefault is written into the SQL text in place of its
                // parameter, while @Co and @SubCd are still added to the command. CommandTimeout 0
                // lets the query run with no time limit.
                string cmText = $@"SELECT * FROM {ssConnApp.oApp.cDbName}.dbo.genDpHoldingData({(Co == sqlDefault ? sqlDefault : "@Co")}, {(SubCd == sqlDefault ? sqlDefault : "@SubCd")}, @Date)";
                SqlCommand cmd = new(cmText, ssConnApp.oApp.oDbEngine.oConnection);
                cmd.Parameters.AddWithValue("@Co", Co);
                cmd.Parameters.AddWithValue("@SubCd", SubCd);
                cmd.Parameters.AddWithValue("@Date", date);
                cmd.CommandTimeout = 0;

                SqlDataAdapter da = new(cmd);
                DataTable dt = new DataTable("genDpHoldingData");
                da.Fill(dt);

                return Request.CreateResponse(HttpStatusCode.OK, dt);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }

        private HttpResponseMessage ClientUpdatePwd(dynamic jContent)
        {
            var errorMsg = "";
            var hasAccess = CheckAccess("ClientUpdatePwd", out errorMsg);
            if (!hasAccess)
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, errorMsg);
            }

            try
            {
                var strSQL = $@"{ssConnApp.oApp.cDbName}.api.ClientUpdatePwd";
                SqlCommand cmd = new (strSQL, ssConnApp.oApp.oDbEngine.oConnection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@cUCC", JsonToString(jContent["cUCC"]));
                cmd.Parameters.AddWithValue("@cOldPwd", JsonToString(jContent["cOldPwd"]));
                cmd.Parameters.AddWithValue("@cNewPwd", JsonToString(jContent["cNewPwd"]));
                SqlParameter opSuccess = new ("@lSuccess", SqlDbType.Bit);
                opSuccess.Direction = ParameterDirection.Output;
                cmd.Parameters.Add(opSuccess);
                cmd.ExecuteNonQuery();
                // A false @lSuccess gives 200 with success 0 and a fixed text; no message from the
                // procedure is read.
                var successFlag = Convert.ToBoolean(opSuccess.Value);
                var message = "";
                var data = new { success = 1, message = "Password updated Successfully" };
                if (!successFlag)
                {
                    message = $"Unable to update password! Please send proper data!";
                    data = new { success = 0, message = message };
                }
                return Request.CreateResponse(HttpStatusCode.OK, data, JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }


    }
}
