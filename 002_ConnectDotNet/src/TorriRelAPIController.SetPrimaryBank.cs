/*
 * Makes one bank account the client's primary account in BKMAST. The client is taken from SUBCD,
 * or from UCC via DLMAST's nse_alias when SUBCD is empty. The account must already exist for that
 * client, matched by ACNO. The current primary, if any, is first set to Secondary by its BANKCD,
 * and then the chosen account is set to Primary by ACNO, each with its own UPDATE on the shared
 * connection. Replies carry code 1 on success or code 0 with a message, and any exception gives a
 * 417 with its text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;


using System.Web;
using System.Data.SqlClient;


using garvaNor;
using Newtonsoft.Json;
using System.Net.NetworkInformation;

using Newtonsoft.Json.Converters;
using static Newtonsoft.Json.JsonConvert;
using System.Web.Configuration;
using DevExpress.Web;
using System.Drawing.Printing;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage SetPrimaryBank(dynamic jContent)
        {
            try
            {
                string subcd = JsonToString(jContent["SUBCD"]).Trim();

                string ucc = JsonToString(jContent["UCC"]).Trim();

                string acno = JsonToString(jContent["Acno"]).Trim();


                // SUBCD takes precedence; when it is given, UCC is not read.
                if (string.IsNullOrEmpty(subcd))
                {
                    if (string.IsNullOrEmpty(ucc))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new 
                        {
                            code = 0,
                            msg = "Does not provide UCC or SUBCD! Please pass any one!"
                        });
                    }
                    else
                    {
                        subcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ",
                                                                new Dictionary<string, object> { { "@UCC", ucc } });
                        if (string.IsNullOrEmpty(subcd))
                        {
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new 
                            {
                                code = 0,
                                msg = "UCC does not exist!"
                            });
                        }
                    }
                }
                // Checked after the client is resolved, so a request missing both the client and
                // Acno reports the client first.
                if(string.IsNullOrEmpty(acno))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new 
                            {
                                code = 0,
                                msg = "Acno of Bank Account is compulsory!"
                            });
                }

                // Existence check only; the BANKCD value read here is not used.
                bool bank_present = !string.IsNullOrEmpty(ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BKMAST"), "BANKCD", "subcd = @SUBCD and ACNO=@Acno",
                                                                                                                   new Dictionary<string, object> { { "@SUBCD", subcd }, { "@Acno", acno } }).Trim());

                if(!bank_present)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new 
                    {
                        code = 0,
                        msg = "Bank Account does not exist!"
                    });
                }

                // Reads one BANKCD from a row marked Primary. If several rows are Primary, only
                // those sharing this returned BANKCD are demoted below.
                string bankcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BKMAST"), "BANKCD", "subcd = @SUBCD and [TYPE]='Primary'",
                                                                                                                   new Dictionary<string, object> { { "@SUBCD", subcd } }).Trim();

                // Without this step the old primary would stay Primary alongside the new one.
                if(!string.IsNullOrEmpty(bankcd))
                {
                    // The demotion runs before the promotion. If the chosen account is already
                    // primary, it is set to Secondary here and back to Primary in the next step,
                    // so it still ends up primary.
                    string updateQuery = "Update " + ssConnApp.oApp.cDbName + "..BKMAST set [TYPE]='Secondary' where  subcd = @SUBCD and BANKCD=@BANKCD";

                    using (SqlCommand TestCmd = new SqlCommand(updateQuery, ssConnApp.oApp.oDbEngine.oConnection))
                    {

                    TestCmd.Parameters.AddWithValue("@SUBCD", subcd);

                    TestCmd.Parameters.AddWithValue("@BANKCD", bankcd);

                    TestCmd.ExecuteNonQuery();
                    }
                }

                // Promotion matches by ACNO, so every row of this client with that account number
                // becomes Primary.
                string updateprimaryquery =  "Update " + ssConnApp.oApp.cDbName + "..BKMAST set [TYPE]='Primary' where  subcd = @SUBCD and ACNO=@Acno";

                using (SqlCommand newTestCmd = new SqlCommand(updateprimaryquery, ssConnApp.oApp.oDbEngine.oConnection))
                {

                newTestCmd.Parameters.AddWithValue("@SUBCD", subcd);

                newTestCmd.Parameters.AddWithValue("@Acno", acno);

                newTestCmd.ExecuteNonQuery();
                }

                return Request.CreateResponse(HttpStatusCode.OK, new 
                {
                    code = 1,
                    msg = "Primary Bank Account updated Successfully"
                });
            }
            catch(Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }
}
