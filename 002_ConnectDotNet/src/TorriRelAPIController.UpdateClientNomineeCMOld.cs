/*
 * Older nominee update that holds one nominee per client. The name and relation go to the client's
 * DLMAST row; the address, contact, PAN and NomineeAdhar fields go to the client's dlagree row,
 * and both rows are found by SUBCD. SUBCD comes from the body, or from the UCC through
 * DLMAST.nse_alias. Each table is saved only when at least one of its fields was sent, and
 * responses carry ecode/emsg.
 */
using Microsoft.AspNet.SignalR.Hosting;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using garvaNor;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {

        /// <summary>
        /// A SUBCD sent directly is used without a lookup; only a UCC is resolved and checked.
        /// </summary>
        private HttpResponseMessage updateClientNomineeCM_old(dynamic jContent)
        {
            try
            {
                string subcd = JsonToString(jContent["SUBCD"]).Trim();
                string ucc = JsonToString(jContent["UCC"]).Trim();

                if ((string.IsNullOrEmpty(subcd)))
                {
                    if (string.IsNullOrEmpty(ucc)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { ecode = 0, emsg = "Does not provide UCC or SUBCD! Please pass any one!" });
                    subcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @UCC ", new Dictionary<string, object> { { "@UCC", ucc } });
                    if (string.IsNullOrEmpty(subcd)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { ecode = 0, emsg = "UCC does not exist!" });
                }

                string NomineeNm = JsonToString(jContent["NomineeNm"]).Trim();
                string NomineeRel = JsonToString(jContent["NomineeRel"]).Trim();
                string NomineeAdd1 = JsonToString(jContent["NomineeAdd1"]).Trim();
                string NomineeAdd2 = JsonToString(jContent["NomineeAdd2"]).Trim();
                string NomineeAdhar = JsonToString(jContent["NomineeAdhar"]).Trim();
                string NomineeCity = JsonToString(jContent["NomineeCity"]).Trim();
                string NomineeEmail = JsonToString(jContent["NomineeEmail"]).Trim();
                string NomineePan = JsonToString(jContent["NomineePan"]).Trim();
                string NomineePhone = JsonToString(jContent["NomineePhone"]).Trim();
                string NomineePin = JsonToString(jContent["NomineePin"]).Trim();

                // The name must be non-empty even though every other nominee field is optional.
                if (string.IsNullOrEmpty(NomineeNm)) return Request.CreateResponse(HttpStatusCode.BadRequest, new { ecode = 0, emsg = "Nominee Name is mandatory!" });

                ssDataFilter oDFM = new ssDataFilter();
                oDFM.TableName = "DLMAST";
                oDFM.AddWhere("subcd=@SUBCD");
                // Loads the client's DLMAST row by SUBCD, and the ssReplace calls below edit that
                // row in place.
                ssDataTable oDTM = oDFM.getDataTable(new Dictionary<string, object> { { "@SUBCD", subcd } }, true);

                // Fields are copied only when isJValueGiven accepts them, so omitted fields keep
                // their stored values.
                if (isJValueGiven(jContent["NomineeNm"])) oDTM.ssReplace("NomineeNm", NomineeNm);
                if (isJValueGiven(jContent["NomineeRel"])) oDTM.ssReplace("NomineeRel", NomineeRel);

                // lUpdate repeats the same two checks, so the DLMAST row is saved only when the
                // name or the relation was sent.
                bool lUpdate = false;
                if (isJValueGiven(jContent["NomineeNm"]) || isJValueGiven(jContent["NomineeRel"])) lUpdate = true;
                if (lUpdate) oDTM.ssUpdate();

                ssDataFilter oDFR = new ssDataFilter();
                oDFR.TableName = "dlagree";
                oDFR.AddWhere("subcd=@SUBCD");
                // The dlagree row is loaded the same way. lPresent records whether any of its
                // eight nominee fields was sent.
                ssDataTable oDTR = oDFR.getDataTable(new Dictionary<string, object> { { "@SUBCD", subcd } }, true);
                bool lPresent = false;

                if (isJValueGiven(jContent["NomineeAdd1"])) { oDTR.ssReplace("NomineeAdd1", NomineeAdd1); lPresent = true; }
                if (isJValueGiven(jContent["NomineeAdd2"])) { oDTR.ssReplace("NomineeAdd2", NomineeAdd2); lPresent = true; }
                if (isJValueGiven(jContent["NomineeAdhar"])) { oDTR.ssReplace("NomineeAdhar", NomineeAdhar); lPresent = true; }
                if (isJValueGiven(jContent["NomineeCity"])) { oDTR.ssReplace("NomineeCity", NomineeCity); lPresent = true; }
                if (isJValueGiven(jContent["NomineeEmail"])) { oDTR.ssReplace("NomineeEmail", NomineeEmail); lPresent = true; }
                if (isJValueGiven(jContent["NomineePan"])) { oDTR.ssReplace("NomineePan", NomineePan); lPresent = true; }
                if (isJValueGiven(jContent["NomineePhone"])) { oDTR.ssReplace("NomineePhone", NomineePhone); lPresent = true; }
                if (isJValueGiven(jContent["NomineePin"])) { oDTR.ssReplace("NomineePin", NomineePin); lPresent = true; }
                // If the body carries no dlagree field, the dlagree row is not saved.
                if (lPresent)
                {
                    oDTR.ssUpdate();
                }

                return Request.CreateResponse(HttpStatusCode.OK, new { ecode = 1, emsg = "Client Nomine information updated Successfully" });

            }
            catch (Exception err)
            {
                // Any lookup or save failure returns 417 with the raw exception message.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, err.Message);
            }
        }
    }
}
