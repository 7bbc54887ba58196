/*
 * Holds two client helpers. One request handler makes one DP ClientID the client's primary in
 * CDMAST: it resolves the client from SUBCD or UCC and checks the ClientID belongs to that client.
 * It then demotes the current primary and promotes the chosen one, replying with STATUS 1 or 0, or
 * 417 on exceptions. The other helper returns clients whose stored mobile numbers match a given
 * number, with or without common prefixes. Each result carries name, UCC, RegPending as
 * OfflineClient, and a registration status computed across every company listed in the admin
 * database.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System;
using System.Security.Cryptography;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using garvaNor;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {

        private HttpResponseMessage SetPrimaryDP(dynamic jContent)
        {
            try
            {
                string cSubCd = JsonToString(jContent["SUBCD"]).Trim();
                string cUcc = JsonToString(jContent["UCC"]).Trim();                
                string cBenAcNum = JsonToString(jContent["ClientID"]).Trim();

                // SUBCD takes precedence over UCC; UCC is resolved through DLMAST's nse_alias only
                // when SUBCD is empty.
                if (string.IsNullOrEmpty(cSubCd)) 
                {
                    if (string.IsNullOrEmpty(cUcc)) 
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { STATUS = 0, MESSAGE = "Does not provide UCC or SUBCD! Please pass any one!" });
                    }
                    else 
                    {
                        cSubCd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object>{{ "@UCC", cUcc }});
                        if (string.IsNullOrEmpty(cSubCd)) 
                        {
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { STATUS = 0, MESSAGE = "UCC does not exist!" });
                        }
                    }
                }

                if (string.IsNullOrEmpty(cBenAcNum)) 
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { STATUS = 0, MESSAGE = "ClientID (BenAcNum) of DP is compulsory!" });
                }

                // The ClientID must already be on file for this client; the value read is used
                // only as a yes/no test.
                bool cDpExists = !string.IsNullOrEmpty(ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("CDMAST"), "ClientID", "subcd = @SUBCD and ClientID=@ClientID", new Dictionary<string, object>{{ "@SUBCD", cSubCd }, { "@ClientID", cBenAcNum }}).Trim());
                if (!cDpExists) 
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { STATUS = 0, MESSAGE = "DP ClientID does not exist!" });
                }

                // Finds the ClientID of a row marked Primary. When it equals the requested
                // ClientID, that row is demoted and then promoted again, so it ends up Primary.
                string cClientPrimaryId = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("CDMAST"), "ClientID", "subcd = @SUBCD and [TYPE]='Primary'", new Dictionary<string, object>{{ "@SUBCD", cSubCd }}).Trim();

                if (!string.IsNullOrEmpty(cClientPrimaryId)) 
                {                    
                    string cSecondarSql = "Update " + ssConnApp.oApp.cDbName + "..CDMAST set [TYPE]='Secondary' where  subcd = @SUBCD and ClientID=@ClientID";
                    using (SqlCommand cmd = new SqlCommand(cSecondarSql, ssConnApp.oApp.oDbEngine.oConnection)) 
                    {
                        cmd.Parameters.AddWithValue("@SUBCD", cSubCd);
                        cmd.Parameters.AddWithValue("@ClientID", cClientPrimaryId);
                        cmd.ExecuteNonQuery();
                    }                    
                } 

                // Runs after the demotion so that the chosen ClientID is the one left Primary.
                string cPrimarySql = "Update " + ssConnApp.oApp.cDbName + "..CDMAST set [TYPE]='Primary' where  subcd = @SUBCD and ClientID=@ClientID";
                using (SqlCommand cmd = new SqlCommand(cPrimarySql, ssConnApp.oApp.oDbEngine.oConnection)) 
                {
                    cmd.Parameters.AddWithValue("@SUBCD", cSubCd);
                    cmd.Parameters.AddWithValue("@ClientID", cBenAcNum);
                    cmd.ExecuteNonQuery();
                }

                return Request.CreateResponse(HttpStatusCode.OK, new { STATUS = 1, MESSAGE = "Primary DP updated Successfully" });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }

        /// <summary>
        /// Returns an empty DataTable with no columns when the search is null or empty, without
        /// touching the database.
        /// </summary>
        DataTable SearchMobileNumber(string cSearchMobile) 
        {
            DataTable dt = new DataTable();
            if (!string.IsNullOrEmpty(cSearchMobile)) 
            {
                // Builds a comma-terminated list of every company code in colist, such as 'A,B,',
                // and passes it to itvfGetClientRegStatus. OUTER APPLY keeps clients with no
                // status row, and they show as INACTIVE like any status other than ACTIVE.
                // MAILMAST rows are tied to clients through an id of 'C' followed by the SUBCD.
                string cSql = @"declare @cCompanyList Varchar(max)
                                set @cCompanyList=''
                                select @cCompanyList+=co+',' 
                                from " + ssConnApp.oApp.cAdminDbName + @".dbo.colist

                            select LTRIM(RTRIM(DlMast.NSE_ALIAS)) as UCC, LTRIM(RTRIM(DlMast.SUBCD)) as SUBCD, LTRIM(RTRIM(DlMast.DESCR)) as ClientName, 
                                    DLMAST.RegPending as OfflineClient, 
                                    (case when CLREG.status = 'ACTIVE' then 'ACTIVE' else 'INACTIVE' end) As ClientStatus,
                                    LTRIM(RTRIM(mailmast.Mobileno)) as Mobile, LTRIM(RTRIM(mailmast.Mobileno1)) as MobileSec1, LTRIM(RTRIM(mailmast.Mobileno2)) as MobileSec2 
                                    from " + ssConnApp.oApp.cDbName + @"..MAILMAST
                                    join " + ssConnApp.oApp.cDbName + @"..dlmast on mailmast.id = 'C'+DlMast.SubCd
                                    OUTER APPLY " + ssConnApp.oApp.cDbName + @".dbo.itvfGetClientRegStatus(dlmast.subcd, @cCompanyList,getdate()) CLREG
                                    where ";

                //10 Digit mobile number validation
                if (cSearchMobile.Length > 10) 
                {
                    // Each pattern strips its prefix only when exactly ten digits follow it and
                    // end the string, so '+919876543210' and '09876543210' both become
                    // '9876543210'. A ten-digit result fits none of the later patterns, so at most
                    // one prefix is removed. Longer inputs that fit no pattern are searched as
                    // given.
                    cSearchMobile = Regex.Replace(cSearchMobile, @"^0(\d{10}$)", "$1");
                    cSearchMobile = Regex.Replace(cSearchMobile, @"^\+91(\d{10}$)", "$1");
                    cSearchMobile = Regex.Replace(cSearchMobile, @"^91(\d{10}$)", "$1");
                    cSearchMobile = Regex.Replace(cSearchMobile, @"^00(\d{10}$)", "$1");
                }

                // The stored value is matched in five spellings: bare, and prefixed by 00, 0, +91
                // or 91. So '9876543210' finds a row saved as '09876543210'.
                string cQSql = @"(
                                        @cSearchMobile, 
                                        CONCAT('00', @cSearchMobile), 
                                        CONCAT('0', @cSearchMobile), 
                                        CONCAT('+91', @cSearchMobile), 
                                        CONCAT('91', @cSearchMobile)
                                    )";

                // The same five-value list is tested against all three mobile columns, so a client
                // matches through any of them.
                cSql += " (mailmast.mobileno in " + cQSql + " or mailmast.mobileno1 in " + cQSql + " or mailmast.mobileno2 in " + cQSql + ")" ;
                using (SqlCommand cmd = new SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection)) 
                {
                    // One parameter serves all fifteen comparisons.
                    cmd.Parameters.AddWithValue("@cSearchMobile", cSearchMobile);
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dt);
                }
            }
            return dt;
        }
    }
}
