/*
 * Returns a client's documents of one type after checking that the client exists. The SUBCD comes
 * from the request or, failing that, from the UCC through DLMAST, and is then confirmed against
 * DLMAST. documentType must be CONTRACT or KYC. The dates, segment and category pass unchanged to
 * getDocumentDataTable, whose table becomes the 200 reply.
 */
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Data.SqlClient;
using garvaNor;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using static garvaNor.ssFunctions;
using System.Drawing.Imaging;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        #region Document
        private HttpResponseMessage getDocument(dynamic jContent)
        {
            try
            {
                // strSub_OR_UCC carries the SUBCD from here on, while strSubject carries the UCC
                // field.
                string strSub_OR_UCC = JsonToString(jContent["SUBCD"]).Trim();
                string strSubject = JsonToString(jContent["UCC"]).Trim();
                string strDocType = JsonToString(jContent["documentType"]).Trim();
                string strDatefrom = JsonToString(jContent["DateFrom"]).Trim();
                string strDateTo = JsonToString(jContent["DateTo"]).Trim();
                string strSegment = JsonToString(jContent["Segment"]).Trim();
                string strCategory = JsonToString(jContent["Category"]).Trim();
                if (string.IsNullOrEmpty(strSub_OR_UCC))
                {
                    if (string.IsNullOrEmpty(strSubject)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { code = 0, message = "Does not provide UCC or SUBCD! Please pass any one!" });
                    strSub_OR_UCC = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object> { { "@UCC", strSubject } });
                    if (string.IsNullOrEmpty(strSub_OR_UCC)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { code = 0, message = "UCC does not exist!" });
                }
                // This check runs for every request, including one whose SUBCD was just found from
                // the UCC, so a SUBCD supplied directly is also confirmed. The value DLMAST
                // returns replaces the input.
                if (!string.IsNullOrEmpty(strSub_OR_UCC))
                {
                    strSub_OR_UCC = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(GetDbTableName("DLMAST"), "subcd", "subcd = @SUBCD ", new Dictionary<string, object> { { "@SUBCD", strSub_OR_UCC } });
                    if (string.IsNullOrEmpty(strSub_OR_UCC)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { code = 0, message = "SUBCD does not exist!" });
                }
                string[] validDocTypes = { "CONTRACT", "KYC" };
                // The match is exact and case-sensitive, so kyc or Kyc is refused with 400.
                if (!validDocTypes.Contains(strDocType)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { code = 0, message = "Invalid documentType, accept only CONTRACT, KYC" });

                DataTable DT = new DataTable();
                DT = getDocumentDataTable(strDocType, strSub_OR_UCC, strDatefrom, strDateTo, strSegment, strCategory);

                // Return the DataTable as JSON response
                return Request.CreateResponse(HttpStatusCode.OK, DT);
            }
            catch (Exception ex)
            {
                // Any exception from the lookups or from getDocumentDataTable ends here as a 417
                // reply with only its message.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
        #endregion Document
    }
}
