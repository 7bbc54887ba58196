/*
 * Returns a client's nominee rows together with the date the client opted out of nomination. The
 * SUBCD comes from the request or is looked up from the UCC in DLMAST. DLAGREE2 then supplies the
 * opt-out date and the single-argument getClientNomineeDT supplies the rows, and both go back in
 * one 200 reply.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using garvaNor;
using System.Net.Http.Formatting;
using System.Security;
using System.Linq.Expressions;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using System.IO.Compression;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage getClientNomineeCM2(dynamic jContent)
        {
            try
            {
                string sSUBCD = JsonToString(jContent["SUBCD"]).Trim();
                string sUCC = JsonToString(jContent["UCC"]).Trim();
                string sNomNo = JsonToString(jContent["NomineeNo"]).Trim();
                string sNomName = JsonToString(jContent["NomineeName"]).Trim();
                // Errors here use a Status and Message pair, which is a different reply shape from
                // the other nominee handlers.
                if (string.IsNullOrEmpty(sSUBCD))
                {
                    if (string.IsNullOrEmpty(sUCC)) return (this.Request.CreateResponse(System.Net.HttpStatusCode.BadRequest, new { Status = 0, Message = "Does not provide UCC or SUBCD! Please pass any one!" }));

                    sSUBCD = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object> { { "@UCC", sUCC } });
                    if (string.IsNullOrEmpty(sSUBCD)) return (this.Request.CreateResponse(System.Net.HttpStatusCode.BadRequest, new { Status = 0, Message = "UCC does not exist!" }));
                }

                // The SQL filter skips rows whose NomOptOutDt is empty, and the date comes back
                // already formatted as yyyy-MM-dd text rather than as a date value.
                string nomineeOptOutDt = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLAGREE2"), "FORMAT(NomOptOutDt, 'yyyy-MM-dd')", "subcd = @SUBCD AND NomOptOutDt<>''", new Dictionary<string, object>() { { "@SUBCD", sSUBCD }, }).Trim();

                // The date and the DataTable are wrapped in one anonymous object, so callers read
                // them as its NomineeOptOutDT and ClientNomineeInfo properties.
                return (this.Request.CreateResponse(System.Net.HttpStatusCode.OK,
                    new { NomineeOptOutDT = nomineeOptOutDt, ClientNomineeInfo = getClientNomineeDT(sSUBCD) }
                    ));

            }
            catch (Exception e1)
            { return Request.CreateResponse(System.Net.HttpStatusCode.ExpectationFailed, e1.Message); }
        }
    }
}
