/*
 * Updates a client's current address, residential address, or both in DLMAST, with the residential
 * state and country going to DlAgree. The client comes from SUBCD, or from UCC through DLMAST's
 * nse_alias when SUBCD is empty. Which block is written depends only on whether cAdd1 or cResAdd1
 * is non-empty, and each written block needs a state code present in STATES. The UPDATE text is
 * assembled from the chosen blocks with every value bound as a parameter. Replies carry result 1,
 * or 0 with a message, or 417 with the exception text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Web.Http;
using static garvaNor.ssFunctions;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : System.Web.Http.ApiController
    {
        private HttpResponseMessage updateClientAddress(dynamic jContent)
        {

            try
            {
                // Current-address fields, written only when cAdd1 is non-empty. The other fields
                // are stored as received, empty ones included, so they overwrite what is there.
                string cAdd1 = JsonToString(jContent["cAdd1"]);
                string cAdd2 = JsonToString(jContent["cAdd2"]);
                string cAdd3 = JsonToString(jContent["cAdd3"]);
                string cCity = JsonToString(jContent["cCity"]);
                string cPin = JsonToString(jContent["cPin"]);
                string cStateCd = JsonToString(jContent["cStateCd"]);
                string cCountry = JsonToString(jContent["cCountry"]);
                string cPhone = JsonToString(jContent["cPhone"]);
                string cFax = JsonToString(jContent["cFax"]);


                // Residential fields. cResStateCd and cResCountry do not go to DLMAST; they are
                // written to DlAgree.
                string cResAdd1 = JsonToString(jContent["cResAdd1"]);
                string cResAdd2 = JsonToString(jContent["cResAdd2"]);
                string cResAdd3 = JsonToString(jContent["cResAdd3"]);
                string cResCity = JsonToString(jContent["cResCity"]);
                string cResPin = JsonToString(jContent["cResPin"]);
                string cResStateCd = JsonToString(jContent["cResStateCd"]);
                string cResCountry = JsonToString(jContent["cResCountry"]);
                string cResPhone = JsonToString(jContent["cResPhone"]);
                string cResFax = JsonToString(jContent["cResFax"]);


                // Only the keys are trimmed; the address text keeps its spacing.
                string cSUBCD = JsonToString(jContent["SUBCD"]).Trim();
                string cUCC = JsonToString(jContent["UCC"]).Trim();
                if (String.IsNullOrEmpty(cSUBCD))
                {
                    if (String.IsNullOrEmpty(cUCC))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { result = 0, msg = "Does not provide UCC or SUBCD! Please pass any one!" });
                    cSUBCD = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object>{ {"@UCC",cUCC } });
                    if (String.IsNullOrEmpty(cSUBCD))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { result = 0, msg = "UCC does not exist!" });
                }

                // Add1 alone decides whether a block is sent, so a request with city and pin but
                // no cAdd1 changes nothing in the current address.
                bool bIsCurrAdd = !string.IsNullOrEmpty(cAdd1);
                bool bIsResAdd = !string.IsNullOrEmpty(cResAdd1);

                // At least one block must be sent, which also guarantees the SET list built below
                // is never empty.
                if (!bIsCurrAdd && !bIsResAdd)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { result = 0, msg = "Please provide Address or Residential Address or Both!" });
                }

                if (bIsCurrAdd)
                {
                    if (String.IsNullOrEmpty(cStateCd))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { result = 0, msg = "Does not provide cStateCd - Current Address State Code!" });
                    // The code is only checked to exist in STATES; the value read is not used
                    // further.
                    string cStateName = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(GetDbTableName("STATES"), "statecd", "STATECD = @cStateCd ", new Dictionary<string, object> { { "@cStateCd", cStateCd } });
                    if (string.IsNullOrEmpty(cStateName))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { result = 0, msg = "Current Address State Code does not exists in SharePro!" });
                }

                if (bIsResAdd)
                {
                    if (string.IsNullOrEmpty(cResStateCd))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { result = 0, msg = "Does not provide cResStateCd - Residential Address State Code !" });
                    // The residential code is bound under the same @cStateCd name, but with
                    // cResStateCd's value.
                    string cResState = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(GetDbTableName("STATES"), "statecd", "STATECD = @cStateCd ", new Dictionary<string, object> { { "@cStateCd", cResStateCd } });
                    if (string.IsNullOrEmpty(cResState))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { result = 0, msg = "Residential Address State Code does not exists in SharePro!" });
                }


                // The SET list is built from the chosen blocks. Current only gives 'SET Add1 =
                // @cAdd1 ... Fax = @cFax WHERE subcd = @SUBCD'; both gives the two lists joined by
                // one comma.
                string UpdateCommadStr = $" UPDATE {GetDbTableName("DLMAST")}  SET  ";
                if (bIsCurrAdd)
                    UpdateCommadStr += " Add1 = @cAdd1,\r\n                                             Add2 = @cAdd2,\r\n                                             Add3 = @cAdd3, \r\n                                             City = @cCity, \r\n                                             Pin = @cPin, \r\n                                             StateCd = @cStateCd,\r\n                                             Country = @cCountry, \r\n                                             Phones = @cPhone, \r\n                                             Fax = @cFax";

                // The comma goes in only when both blocks are present, since either block alone
                // must end without one before WHERE.
                if (bIsCurrAdd & bIsResAdd)
                    UpdateCommadStr += ", ";

                // Residential state and country are absent from this list; they are written to
                // DlAgree below.
                if (bIsResAdd)
                    UpdateCommadStr += " Res_Add1 = @cResAdd1, \r\n                                         Res_Add2 = @cResAdd2, \r\n                                         Res_Add3 = @cResAdd3, \r\n                                         Res_City = @cResCity,\r\n                                         Res_Pin = @cResPin, \r\n                                         Res_Phones = @cResPhone, \r\n                                         Res_Fax = @cResFax ";

                UpdateCommadStr += " WHERE subcd = @SUBCD";
                SqlCommand oCommandUpdate = new SqlCommand(UpdateCommadStr, ssConnApp.oApp.oDbEngine.oConnection);

                // Every parameter is bound whichever blocks are in the text; those not referenced
                // have no effect.
                oCommandUpdate.Parameters.AddWithValue("@cAdd1", cAdd1);
                oCommandUpdate.Parameters.AddWithValue("@cAdd2", cAdd2);
                oCommandUpdate.Parameters.AddWithValue("@cAdd3", cAdd3);
                oCommandUpdate.Parameters.AddWithValue("@cCity", cCity);
                oCommandUpdate.Parameters.AddWithValue("@cPin", cPin);
                oCommandUpdate.Parameters.AddWithValue("@cStateCd", cStateCd);
                oCommandUpdate.Parameters.AddWithValue("@cCountry", cCountry);
                oCommandUpdate.Parameters.AddWithValue("@cPhone", cPhone);
                oCommandUpdate.Parameters.AddWithValue("@cFax", cFax);

                oCommandUpdate.Parameters.AddWithValue("@cResAdd1", cResAdd1);
                oCommandUpdate.Parameters.AddWithValue("@cResAdd2", cResAdd2);
                oCommandUpdate.Parameters.AddWithValue("@cResAdd3", cResAdd3);
                oCommandUpdate.Parameters.AddWithValue("@cResCity", cResCity);
                oCommandUpdate.Parameters.AddWithValue("@cResPin", cResPin);
                oCommandUpdate.Parameters.AddWithValue("@cResPhone", cResPhone);
                oCommandUpdate.Parameters.AddWithValue("@cResFax", cResFax);

                oCommandUpdate.Parameters.AddWithValue("@SUBCD", cSUBCD);
                // A SUBCD passed directly is not looked up first. When no DLMAST row has it,
                // nothing changes and the success reply is still sent.
                oCommandUpdate.ExecuteNonQuery();


                // Runs after the DLMAST update as a separate command, so only requests with a
                // residential block touch DlAgree.
                if (bIsResAdd)
                {
                    // ResStatecd and Res_Count take the residential state code and country. The
                    // current-address state and country are stored only in DLMAST.
                    string ClientAddUpdateStr = $" UPDATE {GetDbTableName("DlAgree")}  SET  \r\n                                        ResStatecd = @cResStateCd,\r\n                                        Res_Count = @cResCountry\r\n                                        WHERE subcd = @SUBCD";
                    SqlCommand ResUpdateCommand = new SqlCommand(ClientAddUpdateStr, ssConnApp.oApp.oDbEngine.oConnection);
                    ResUpdateCommand.Parameters.AddWithValue("@cResStateCd", cResStateCd);
                    ResUpdateCommand.Parameters.AddWithValue("@cResCountry", cResCountry);
                    ResUpdateCommand.Parameters.AddWithValue("@SUBCD", cSUBCD);
                    ResUpdateCommand.ExecuteNonQuery();
                }
                return Request.CreateResponse(HttpStatusCode.OK, new { result = 1, msg = "Client Address updated Successfully" }); ;


            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }

}
