/*
 * Handles an API request that changes a client's primary mobile number and up to two secondary
 * mobile numbers. The client code comes from SUBCD, or from a DLMAST lookup by UCC when SUBCD is
 * blank. Family flags are turned into status labels, and new numbers can optionally be rejected
 * when SearchMobileNumber finds them. When an old number is supplied, it must match the client's
 * MAILMAST row. The method then runs a MAILMAST update built from the supplied fields, and also
 * updates DLMAST when a primary number is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;
using garvaNor;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        /// <summary>
        /// jContent is read by key and converted with JsonToString. The JSON reply carries status 1
        /// on success and status 0 on a validation failure, sent as BadRequest.
        /// </summary>
        private HttpResponseMessage updateMobile(dynamic jContent)
        {
            try
            {
                // SUBCD takes precedence over UCC; UCC is only consulted when SUBCD is blank after
                // trimming.
                string SUBCD = JsonToString(jContent["SUBCD"]).Trim();
                string ucc = JsonToString(jContent["UCC"]).Trim();
                // The check is on only when the converted value is exactly "1"; any other value
                // skips the duplicate search.
                bool CheckMobAlreadyExists = JsonToString(jContent["CheckMobAlreadyExists"], TypeBoolean).Trim() == "1";
                string OldMobile = JsonToString(jContent["OldMobile"]);
                string Mobile = JsonToString(jContent["Mobile"]);

                string MobileStat = JsonToString(jContent["MobileStat"]);
                string MobileSec1Stat = JsonToString(jContent["MobileSec1Stat"]);
                string MobileSec2Stat = JsonToString(jContent["MobileSec2Stat"]);

                string MobileSec1 = JsonToString(jContent["MobileSec1"]);
                string MobileSec2 = JsonToString(jContent["MobileSec2"]);

                string MobileFmlyFlag = JsonToString(jContent["MobileFmlyFlag"]);
                string MobileSec1FmlyFlag = JsonToString(jContent["MobileSec1FmlyFlag"]);
                string MobileSec2FmlyFlag = JsonToString(jContent["MobileSec2FmlyFlag"]);

                if (String.IsNullOrEmpty(SUBCD))
                {
                    if(String.IsNullOrEmpty(ucc))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "Does not provide UCC or SUBCD! Please pass any one!" });
                    }
                    else
                    {
                        // Finds the subcd of the DLMAST row whose nse_alias equals the UCC, using
                        // a bound parameter.
                        SUBCD = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object> { { "@UCC", ucc } });
                        if (String.IsNullOrEmpty(SUBCD)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "UCC does not exist!" });
                    }
                }

                // The numbers are trimmed before the emptiness test below, so a number made only
                // of spaces counts as not supplied and is left out of the update.
                Mobile = Mobile.Trim();
                MobileSec1 = MobileSec1.Trim();
                MobileSec2 = MobileSec2.Trim();
                OldMobile = OldMobile.Trim();

                // A family flag of "1" overrides any status sent in the request. Only the primary
                // status falls back to "Self", so MobileStat is never empty from here on, while
                // the secondary statuses stay empty unless supplied.
                if (MobileFmlyFlag == "1") MobileStat = "Family";
                if (String.IsNullOrEmpty(MobileStat)) MobileStat = "Self";
                if (MobileSec1FmlyFlag == "1") MobileSec1Stat = "Family";
                if (MobileSec2FmlyFlag == "1") MobileSec2Stat = "Family";

                // At least one new number is required, so the SET clause built below always starts
                // with a mobile column assignment.
                if (String.IsNullOrEmpty(Mobile) && String.IsNullOrEmpty(MobileSec1) && String.IsNullOrEmpty(MobileSec2))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "Does not provide New Mobile! Please pass Mobile , MobileSec1 , MobileSec2!" });
                }

                // The numbers are searched in the order secondary 2, secondary 1, then primary.
                // The first one found stops the request and returns the matching rows under data.
                if (CheckMobAlreadyExists)
                {
                    DataTable dTable = new DataTable();
                    if (!String.IsNullOrEmpty(MobileSec2))
                    {
                        dTable = SearchMobileNumber(MobileSec2);
                        if (dTable.Rows.Count > 0)
                        {
                            var dt = new { message = "Secondary mobile number 2 already exists!", data = dTable };
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = dt });
                        }
                    }

                    if (!String.IsNullOrEmpty(MobileSec1))
                    {
                        dTable = SearchMobileNumber(MobileSec1);
                        if (dTable.Rows.Count > 0)
                        {
                            var dt = new { message = "Secondary mobile number 1 already exists!", data = dTable };
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = dt });
                        }
                    }

                    if (!String.IsNullOrEmpty(Mobile))
                    {
                        dTable = SearchMobileNumber(Mobile);
                        if (dTable.Rows.Count > 0)
                        {
                            var dt = new { message = "Primary Mobile number already exists!", data = dTable };
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = dt });
                        }
                    }
                }

                if (!String.IsNullOrEmpty(OldMobile))
                {
                    // Each pattern needs exactly ten digits after its prefix. For example, "0"
                    // followed by ten digits (11 characters) becomes the ten digits, while other
                    // shapes pass through unchanged.
                    if (OldMobile.Length > 10)
                    {
                        OldMobile = Regex.Replace(OldMobile, @"^0(\d{10}$)", "$1");
                        OldMobile = Regex.Replace(OldMobile, @"^\+91(\d{10}$)", "$1");
                        OldMobile = Regex.Replace(OldMobile, @"^91(\d{10}$)", "$1");
                        OldMobile = Regex.Replace(OldMobile, @"^00(\d{10}$)", "$1");
                    }

                    // One parameter list is reused in all three IN clauses, so the old number
                    // matches when it is stored in any of five prefix forms in any of the three
                    // mobile columns.
                    string query = $"(@OldMobileParm1,@OldMobileParm2,@OldMobileParm3,@OldMobileParm4,@OldMobileParm5)";
                    // The MAILMAST id is the letter C followed by SUBCD; the update below builds
                    // the same key with CONCAT.
                    var parameters = new Dictionary<string, object>
                    {
                        { "@ID", "C"+SUBCD },
                        { "@OldMobileParm1", OldMobile },
                        { "@OldMobileParm2", "00"+OldMobile },
                        { "@OldMobileParm3",  "0"+OldMobile},
                        { "@OldMobileParm4", "+91"+OldMobile },
                        { "@OldMobileParm5", "91"+OldMobile}
                    };
                    string wheremailmast = $" where  id = @ID AND (mailmast.mobileno in {query} or mailmast.mobileno1 in {query} or mailmast.mobileno2 in {query})";
                    string OldMob = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select mobileno from "+ssFunctions.GetDbTableName("MAILMAST") + wheremailmast, parameters);
                    // No matching row means the caller does not hold the current number, so
                    // nothing is updated.
                    if (String.IsNullOrEmpty(OldMob)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "Old mobile number does not match!" });
                }

                // The SET list is put together piece by piece, and each assignment after the first
                // needs a leading comma.
                string strUpdateQuery = $"Update {ssConnApp.oApp.cDbName}..MAILMAST set ";

                if (!String.IsNullOrEmpty(Mobile))
                {
                    strUpdateQuery += " Mobileno=@Mobile ";
                }

                if (!String.IsNullOrEmpty(MobileSec1))
                {
                    // A comma is added only when the primary assignment was emitted before this
                    // one.
                    if ( !String.IsNullOrEmpty(Mobile) ) strUpdateQuery += ", Mobileno1=@MobileSec1 "; else strUpdateQuery += " Mobileno1=@MobileSec1 ";
                }

                if (!String.IsNullOrEmpty(MobileSec2))
                {
                    // A comma is needed when either earlier assignment was emitted; otherwise this
                    // is the first item in the list.
                    if (!String.IsNullOrEmpty(Mobile) || !String.IsNullOrEmpty(MobileSec1)) strUpdateQuery += ", Mobileno2=@MobileSec2 "; else strUpdateQuery += " Mobileno2=@MobileSec2 ";
                }
                
                if (!String.IsNullOrEmpty(MobileStat)) strUpdateQuery += ", mobStat=@MobileStat ";
                if (!String.IsNullOrEmpty(MobileSec1Stat)) strUpdateQuery += ", mob1Stat=@MobileSec1Stat ";
                if (!String.IsNullOrEmpty(MobileSec2Stat)) strUpdateQuery += ", mob2Stat=@MobileSec2Stat ";

                strUpdateQuery += " where  id = CONCAT('C', @SUBCD)";

                // The command runs on the shared oConnection held by the DB engine. All seven
                // parameters are added even when the SET list does not use some of them.
                SqlCommand cmd = new SqlCommand(strUpdateQuery, ssConnApp.oApp.oDbEngine.oConnection);
                cmd.Parameters.AddWithValue("@Mobile", Mobile);
                cmd.Parameters.AddWithValue("@MobileSec1", MobileSec1);
                cmd.Parameters.AddWithValue("@MobileSec2", MobileSec2);
                cmd.Parameters.AddWithValue("@MobileStat", MobileStat);
                cmd.Parameters.AddWithValue("@MobileSec1Stat", MobileSec1Stat);
                cmd.Parameters.AddWithValue("@MobileSec2Stat", MobileSec2Stat);
                cmd.Parameters.AddWithValue("@SUBCD", SUBCD);
                cmd.ExecuteNonQuery();

                // DLMAST only stores the primary number, so a request that changes only secondary
                // numbers leaves it untouched.
                if (!String.IsNullOrEmpty(Mobile))
                {
                    strUpdateQuery = $"Update {ssConnApp.oApp.cDbName}..DLMAST set ";

                    strUpdateQuery += " MOBILE=@Mobile ";

                    strUpdateQuery += " where  subcd = @SUBCD ";

                    cmd = new SqlCommand(strUpdateQuery, ssConnApp.oApp.oDbEngine.oConnection);
                    cmd.Parameters.AddWithValue("@Mobile", Mobile);
                    cmd.Parameters.AddWithValue("@SUBCD", SUBCD);
                    cmd.ExecuteNonQuery();
                }

                return Request.CreateResponse(HttpStatusCode.OK, new { status = 1, message = "Mobile number updated Successfully" });
            }
            catch (Exception ex)
            {
                // Any failure, including SQL errors, returns ExpectationFailed with just the
                // exception message instead of the status object.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }
}
