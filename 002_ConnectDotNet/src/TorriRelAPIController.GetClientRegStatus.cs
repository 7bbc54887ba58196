/*
 * Looks up client registration records by one identifier from the JSON request body. It reads
 * SUBCD, UCC and PAN, rejects the call when all three are blank, then runs one SQL batch that
 * gathers a company list and queries DLMAST with a status function. The rows return as a 200
 * response, and any exception becomes a 417 carrying its message.
 */
using System;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Data.SqlClient;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage getClientRegStatus(dynamic jContent)
        {
            try
            {
                string sSubcd = JsonToString(jContent["SUBCD"]).Trim();
                string sUcc = JsonToString(jContent["UCC"]).Trim();
                string sPan = JsonToString(jContent["PAN"]).Trim();

                //One of UCC or SUBCD or PAN must be provided
                if (string.IsNullOrEmpty(sUcc) && string.IsNullOrEmpty(sSubcd) && string.IsNullOrEmpty(sPan))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new {ErrorNum=0,ErrorMsg="Does not provide UCC or SUBCD or PAN ! Please pass any one!"});
                }

                // The batch joins every colist code with a trailing comma, so codes A and B give
                // "A,B,", and passes that with the current date to the status function; OUTER
                // APPLY keeps clients without a status row, leaving RegStatus null.
                string sSql = @" declare @cCompanyList Varchar(max)
                                set @cCompanyList=''
                                select @cCompanyList+=co+',' 
                                from " + ssConnApp.oApp.cAdminDbName + @".dbo.colist

                                select LTRIM(RTRIM(DlMast.NSE_ALIAS)) as UCC, 
                                       LTRIM(RTRIM(DlMast.SUBCD)) as SUBCD, 
                                       LTRIM(RTRIM(DlMast.PAN_NO)) as PAN, 
                                       LTRIM(RTRIM(DlMast.DESCR)) as Name, 
                                       DLMAST.RegPending as OfflineClient,
		                               CLREG.status As RegStatus
                                    from " + ssConnApp.oApp.cDbName + @"..DLMAST
                                    OUTER APPLY " + ssConnApp.oApp.cDbName + @".dbo.itvfGetClientRegStatus(DLMAST.subcd, @cCompanyList,getdate()) CLREG
                                    where ";

                // Only one filter applies, in priority SUBCD, then UCC, then PAN, so a request
                // with both SUBCD and PAN matches on SUBCD alone.
                if (!string.IsNullOrEmpty(sSubcd))
                {
                    sSql += " DlMast.SUBCD = @SUBCD";
                }
                else if (!string.IsNullOrEmpty(sUcc))
                {
                    sSql += " DlMast.NSE_ALIAS = @UCC";
                }
                else if (!string.IsNullOrEmpty(sPan))
                {
                    sSql += " DlMast.PAN_NO = @PAN";
                }

                // When this flag converts to "1", clients with RegPending = 1 are excluded.
                if (JsonToString(jContent["OnlineOnly"], TypeBoolean) == "1")
                {
                    sSql += " AND (DLMAST.RegPending<>1)";
                }

                using (SqlCommand oCmd = new SqlCommand(sSql, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    oCmd.Parameters.AddWithValue("@SUBCD", sSubcd);
                    oCmd.Parameters.AddWithValue("@UCC", sUcc);
                    oCmd.Parameters.AddWithValue("@PAN", sPan);

                    SqlDataAdapter da = new SqlDataAdapter(oCmd);
                    DataTable dtStatus = new DataTable();
                    da.Fill(dtStatus);

                    // Every matching row is returned, and an empty table is still a 200.
                    return Request.CreateResponse(HttpStatusCode.OK, dtStatus);
                }
            }
            catch (Exception e)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, e.Message);
            }
        }
    }
}
