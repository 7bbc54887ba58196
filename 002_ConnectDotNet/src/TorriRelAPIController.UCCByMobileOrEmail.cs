/*
 * Looks up client rows (UCC alias, SUBCD, name, offline flag, registration status) by mobile
 * number or by email address taken from a JSON request body. Each method builds one T-SQL batch
 * that gathers the company codes from the admin database's colist table, then joins MAILMAST to
 * DLMAST and applies the registration-status function per client. A search filter and an optional
 * online-only filter are appended. The rows come back as a DataTable with status 200, or the
 * exception message comes back with 417.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security;
using System.Net.Http.Headers;
using System.Data.SqlTypes;
using System.Linq;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        /// <summary>
        /// Matches the number against the primary and both secondary mobile columns, allowing
        /// stored forms with a 0, 00, 91 or +91 prefix.
        /// </summary>
        private HttpResponseMessage getUCCSUBCDbyMobile(dynamic jContent)
        {
            try
            {
                string cMobile = JsonToString(jContent["cMobile"]);
                cMobile = cMobile.Trim();
                // Codes A and B build the list 'A,B,', which is passed with the current date to
                // itvfGetClientRegStatus. OUTER APPLY keeps clients with no status row, leaving
                // ClientStatus NULL. Mail rows link to clients by 'C' followed by the SUBCD.
                string cSql = @"declare @cCompanyList Varchar(max)
                                set @cCompanyList=''
                                select @cCompanyList+=co+',' 
                                from " + ssConnApp.oApp.cAdminDbName + @".dbo.colist

                                select LTRIM(RTRIM(DlMast.NSE_ALIAS)) as UCC, LTRIM(RTRIM(DlMast.SUBCD)) as SUBCD, LTRIM(RTRIM(DlMast.DESCR)) as ClientName, 
                                    DLMAST.RegPending as OfflineClient,
		                            CLREG.status As ClientStatus,
                                    LTRIM(RTRIM(mailmast.Mobileno)) as Mobile, LTRIM(RTRIM(mailmast.Mobileno1)) as MobileSec1, LTRIM(RTRIM(mailmast.Mobileno2)) as MobileSec2 
                                    from " + ssConnApp.oApp.cDbName + @"..MAILMAST
                                    join " + ssConnApp.oApp.cDbName + @"..dlmast on mailmast.id = 'C'+DlMast.SubCd
                                    OUTER APPLY " + ssConnApp.oApp.cDbName + @".dbo.itvfGetClientRegStatus(dlmast.subcd, @cCompanyList,getdate()) CLREG
                                    where ";

               
                if (!string.IsNullOrEmpty(cMobile))
                {
                    // Input of ten characters or fewer is matched as typed.
                    if (cMobile.Length > 10)
                    {
                        // Each pattern strips its prefix only when exactly ten digits follow, so
                        // at most one applies. For example, "+919876543210" becomes "9876543210",
                        // and "009876543210" passes the first three patterns and is cut by the
                        // last.
                        cMobile = System.Text.RegularExpressions.Regex.Replace(cMobile, @"^0(\d{10}$)", "$1");
                        cMobile = System.Text.RegularExpressions.Regex.Replace(cMobile, @"^\+91(\d{10}$)", "$1");
                        cMobile = System.Text.RegularExpressions.Regex.Replace(cMobile, @"^91(\d{10}$)", "$1");
                        cMobile = System.Text.RegularExpressions.Regex.Replace(cMobile, @"^00(\d{10}$)", "$1");
                    }

                    // Input 9876543210 thereby also finds a stored "+919876543210" or
                    // "09876543210".
                    string cInMobList = @"(
                                                @cMobile, 
                                                CONCAT('00', @cMobile), 
                                                CONCAT('0', @cMobile), 
                                                CONCAT('+91', @cMobile), 
                                                CONCAT('91', @cMobile)
                                            )";
                    cSql += " (mailmast.mobileno in " + cInMobList 
                        + " or mailmast.mobileno1 in " + cInMobList 
                        + " or mailmast.mobileno2 in " + cInMobList + ")";
                   
                }
                else
                {
                    // With no number given, this returns clients whose primary mobile is stored as
                    // an empty string.
                    cSql += " (mailmast.mobileno='')";
                }

                // With OnlineOnly converting to "1", clients whose RegPending is 1 are excluded.
                if (JsonToString(jContent["OnlineOnly"], TypeBoolean) == "1")
                {
                    cSql = cSql + " AND (DLMAST.RegPending<>1)";
                }

                using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    // The prefixed forms are built on the server from this one bound value.
                    cmd.Parameters.AddWithValue("@cMobile", cMobile);
                    System.Data.SqlClient.SqlDataAdapter dataAdapter = new System.Data.SqlClient.SqlDataAdapter(cmd);
                    System.Data.DataTable dataTable = new System.Data.DataTable();
                    dataAdapter.Fill(dataTable);
                    // An empty table still returns 200.
                    return Request.CreateResponse(HttpStatusCode.OK, dataTable);
                }
            }
            catch (Exception ex)
            {
                // Any failure in reading, querying or filling is reported as 417 with only the
                // message.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
        /// <summary>
        /// Uses the same query shape as the mobile lookup but returns email and email status, and
        /// matches the trimmed address without normalisation.
        /// </summary>
        private HttpResponseMessage getUCCSUBCDbyEmail(dynamic jContent)
        {
            try
            {
                string cEmail = JsonToString(jContent["cEmail"]);
                cEmail = cEmail.Trim();
                string cSql = @" declare @cCompanyList Varchar(max)
                                set @cCompanyList=''
                                select @cCompanyList+=co+',' 
                                from " + ssConnApp.oApp.cAdminDbName + @".dbo.colist

                                select LTRIM(RTRIM(DlMast.NSE_ALIAS)) as UCC, LTRIM(RTRIM(DlMast.SUBCD)) as SUBCD, LTRIM(RTRIM(DlMast.DESCR)) as ClientName, 
                                    DLMAST.RegPending as OfflineClient,
                                    CLREG.status As ClientStatus,
                                    LTRIM(RTRIM(mailmast.email)) as Email, LTRIM(RTRIM(mailmast.emailStat)) as EmailStat
                                    from " + ssConnApp.oApp.cDbName + @"..MAILMAST
                                    join " + ssConnApp.oApp.cDbName + @"..dlmast on mailmast.id = 'C'+DlMast.SubCd
                                    OUTER APPLY " + ssConnApp.oApp.cDbName + @".dbo.itvfGetClientRegStatus(dlmast.subcd, @cCompanyList,getdate()) CLREG
                                    where ";

                if (!string.IsNullOrEmpty(cEmail))
                {
                    // The list holds one parameter, so this acts as a plain equality test.
                    cSql += " (mailmast.email in (@cEmail))";
                }
                else
                {
                    // An empty address returns clients whose stored email is an empty string.
                    cSql += " (mailmast.email='')";
                }

                if (JsonToString(jContent["OnlineOnly"], TypeBoolean) == "1")
                {
                    cSql = cSql + " AND (DLMAST.RegPending<>1)";
                }

                using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(cSql, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@cEmail", cEmail);
                    System.Data.SqlClient.SqlDataAdapter dataAdapter = new System.Data.SqlClient.SqlDataAdapter(cmd);
                    System.Data.DataTable dataTable = new System.Data.DataTable();
                    dataAdapter.Fill(dataTable);
                    return Request.CreateResponse(HttpStatusCode.OK, dataTable);
                }
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }
}
