/*
 * Handles a nominee lookup request. It trims the UCC, SUBCD, NomineeNo and NomineeName fields and,
 * when SUBCD is missing, finds it from the UCC in DLMAST. It then replies 200 with what
 * getClientNomineeDT gives for the SUBCD and both nominee values. Missing identifiers or an
 * unknown UCC give 400, and any exception gives 417 with its message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Data;
using System.Collections.Generic;
using System.Security.Cryptography;
using TalmeDex;
using System.Data.OleDb;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DevExpress.Web;
using System.Drawing.Imaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using garvaNor;
namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        #region Get
        private HttpResponseMessage getClientNomineeCM(dynamic jContent)
        {
            try
            {
                // Each field falls back to an empty string when it is absent or null, so the
                // checks below only need to test for emptiness.
                String sUCC = (jContent["UCC"]?.ToString() ?? "").Trim(), SUBCD = (jContent["SUBCD"]?.ToString() ?? "").Trim(), sNomineeNo = (jContent["NomineeNo"]?.ToString() ?? "").Trim(), sNomineeName = (jContent["NomineeName"]?.ToString() ?? "").Trim();

                // A given SUBCD is used as is, without checking that it exists; the UCC is
                // consulted only when SUBCD is empty.
                if (string.IsNullOrEmpty(SUBCD))
                {
                    if (string.IsNullOrEmpty(sUCC)) return Request.CreateResponse(HttpStatusCode.BadRequest,  new ab<int, string>(0, "Does not provide UCC or SUBCD! Please pass any one!"));

                    SUBCD = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, Object> { { "@UCC", sUCC } });
                    if (string.IsNullOrEmpty(SUBCD)) return Request.CreateResponse(HttpStatusCode.BadRequest, new ab<int, string>(0, "UCC does not exist!"));
                }

                return Request.CreateResponse(HttpStatusCode.OK, getClientNomineeDT(SUBCD, sNomineeNo, sNomineeName));
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
        #endregion
    }
}
