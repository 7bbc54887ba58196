/*
 * Answers the API names routed to the table-valued function path. After the access check it can
 * require a registered online client, then runs SELECT * over the function api.[prog] in the
 * application database and returns the rows as a DataTable. Most names call the function with the
 * UCC alone; GetClientDetails also takes a registration start date, and either of its arguments
 * falls back to the SQL default keyword when empty. The registration lookup and the query both use
 * the shared connection of ssConnApp.oApp, and any exception becomes a 417 carrying its message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        HttpResponseMessage GetClientData(string prog, dynamic jContent)
        {
            // Key receives the access check's message, not a key, and that message is returned as
            // the 401 body.
            string Key;
            bool KYC = CheckAccess(prog, out Key);

            if (!KYC)
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, Key);
            }
            else
            {
                try
                {
                    string UCC = "";

                    //For certain data, registration needs to be done
                    if (JsonToString(jContent["isOnline"], TypeBoolean) == "1")
                    {
                        // A client asking online must name a UCC; without one the answer is 400
                        // before any lookup is made.
                        if (string.IsNullOrEmpty(JsonToString(jContent["ucc"])))
                        {
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { Status = 0, Error = "You must provide UCC!" });
                        }

                        garvaNor.DbEngineMssql dbe = ssConnApp.oApp.oDbEngine;
                        string tblMAST = garvaNor.ssFunctions.GetDbTableName("DLMAST");
                        string colRegPending = "RegPending";
                        string stSQLWhere = "nse_alias = @ucc";

                        Dictionary<string, object> dctPrms = new Dictionary<string, object>();
                        dctPrms.Add("@ucc", JsonToString(jContent["ucc"]));
                        // Reads RegPending from the DLMAST row whose nse_alias is the given UCC;
                        // an empty result is taken to mean there is no such row.
                        string RegPending = dbe.getSingleFieldParameterized(tblMAST, colRegPending, stSQLWhere, dctPrms);
                        // An unknown UCC and a pending registration both answer 200 with Status 0,
                        // so callers must read Status rather than the HTTP code. Any other value,
                        // for example "False", lets the query run.
                        if (string.IsNullOrEmpty(RegPending) || RegPending == "True")
                        {
                            return Request.CreateResponse(HttpStatusCode.OK, new { Status = 0, Error = "Registration pending - Client showing offline! Or UCC does not exist!" });
                        }
                    }

                    // UCC stays empty when the body has no usable ucc, so an offline call still
                    // runs the function, with an empty @cUCC.
                    if (isJValueGiven(jContent["ucc"])) { UCC = JsonToString(jContent["ucc"]); }

                    // Wraps the name in brackets and doubles any closing bracket so that it stays
                    // a single identifier; for example "a]b" becomes "[a]]b]".
                    string progName = "[" + (prog ?? "").Replace("]", "]]") + "]";

                    string SQL = "SELECT * FROM " + ssConnApp.oApp.cDbName + ".api." + progName + "(@cUCC)";

                    string dRegDateFrom = JsonToString(jContent["dRegDateFrom"]);

                    // For GetClientDetails each missing argument is written as the keyword default
                    // instead of a parameter. For example, a UCC with no date gives
                    // api.[GetClientDetails](@cUCC,default).
                    if (prog == "GetClientDetails") { SQL = "SELECT * FROM " + ssConnApp.oApp.cDbName + ".api." + progName + "(" + (string.IsNullOrEmpty(UCC) ? sqlDefault : "@cUCC") + "," + (string.IsNullOrEmpty(dRegDateFrom) ? sqlDefault : "@dRegDateFrom") + ")"; }

                    using (SqlCommand dcmd = new SqlCommand(SQL, ssConnApp.oApp.oDbEngine.oConnection))
                    {
                        // Both parameters are bound in every case, so one command serves either
                        // SQL text even when that text leaves one of them unused.
                        dcmd.Parameters.AddWithValue("@cUCC", UCC);
                        dcmd.Parameters.AddWithValue("@dRegDateFrom", dRegDateFrom);

                        SqlDataAdapter dad = new SqlDataAdapter(dcmd);
                        // The table is named after prog, and that name goes with it into the
                        // response.
                        DataTable ldt = new DataTable(prog);
                        dad.Fill(ldt);

                        return Request.CreateResponse(HttpStatusCode.OK, ldt);
                    }
                }
                catch (Exception err)
                {
                    return Request.CreateResponse(HttpStatusCode.ExpectationFailed, err.Message);
                }
            }
        }
    }
}
