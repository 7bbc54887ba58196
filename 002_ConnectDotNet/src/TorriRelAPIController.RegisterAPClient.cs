/*
 * Links a client, found by UCC, to an AP code or removes that link, then records new links in
 * DLGROUP. AP codes may be given directly or as shortcodes, which are resolved first. A non-empty
 * new code means register and an empty one means unregister. The client's DLMAST rows are fetched
 * by SUBCD and by a current SBCODE equal to the old code, then SBCODE is rewritten and saved. A
 * registration also adds a dated SB row to DLGROUP unless one exists. Replies are a JsonResult of
 * 1, or 0 with a message; exceptions give a 417.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using garvaNor;
using System.Web.Http;
namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        //----------------------------------------------register APcode-----------------------------------//
        HttpResponseMessage registerAPclient(dynamic jContent)
        {
            try
            {
                // Each field is trimmed, so whitespace-only values count as empty in every check
                // below.
                string newAPcode = JsonToString(jContent["newAPcode"]).Trim();
                string newShortcode = JsonToString(jContent["newShortcode"]).Trim();
                string effDate = JsonToString(jContent["date"]).Trim();
                string ucc = JsonToString(jContent["ucc"]).Trim();
                string oldAPcode = JsonToString(jContent["oldAPcode"]).Trim();
                string oldShortcode = JsonToString(jContent["oldShortcode"]).Trim();
                // A shortcode stands for the AP code that SBMAST gives it
                newAPcode = string.IsNullOrEmpty(newAPcode) && !string.IsNullOrEmpty(newShortcode) ? getApCodeFromShortCode(newShortcode) : newAPcode;
                // An explicit code wins over a shortcode. An old shortcode that resolves to
                // nothing leaves oldAPcode empty, and no error is raised for it.
                oldAPcode = string.IsNullOrEmpty(oldAPcode) && !string.IsNullOrEmpty(oldShortcode) ? getApCodeFromShortCode(oldShortcode) : oldAPcode;
                // The new shortcode is checked because an empty newAPcode would otherwise turn the
                // request into an unregister.
                if (string.IsNullOrEmpty(newAPcode) && !string.IsNullOrEmpty(newShortcode))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new JsonResult<int, string>(0, "newShortcode does not exist!"));
                // At least one side is required. A new code alone registers, an old code alone
                // unregisters, and both together replace the old link with the new one.
                if (string.IsNullOrEmpty(newAPcode) && string.IsNullOrEmpty(oldAPcode))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new JsonResult<int, string>(0, "Please pass newAPcode/newShortcode for Register or oldAPcode/oldShortcode for Unregister!"));
                }

                if (string.IsNullOrEmpty(ucc))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new JsonResult<int, string>(0, "Please pass ucc of client!"));

                // UCC is matched against DLMAST's NSE_ALIAS to get the SUBCD that keys every later
                // read and write.
                string sub = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("SELECT SUBCD FROM " + ssFunctions.GetDbTableName("DLMAST") + " where NSE_ALIAS=@UCC", new Dictionary<string, object>() { { "@UCC", ucc } });
                if (string.IsNullOrEmpty(sub))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new JsonResult<int, string>(0, "ucc does not exist!"));

                // True means register; false can only mean unregister with an old code, since the
                // both-empty case already returned.
                bool regOrUnreg = !string.IsNullOrEmpty(newAPcode);
                ssDataFilter sFilter = new ssDataFilter();
                sFilter.TableName = "DLMAST";
                sFilter.AddWhere("SUBCD=@subcd");
                sFilter.AddWhere("SBCODE=@oldAPcode");
                // With no old code the SBCODE filter is bound to an empty string, so a
                // registration without oldAPcode only finds rows whose SBCODE is blank.
                ssDataTable sTable = sFilter.getDataTable(new Dictionary<string, object>() { { "@subcd", sub }, { "@oldAPcode", oldAPcode } }, true);
                // No blank-SBCODE row means the client already carries some AP code, which the
                // caller must name to switch it.
                if (sTable.Rows.Count == 0 && string.IsNullOrEmpty(oldAPcode))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new JsonResult<int, string>(0, "Client already registered, please pass oldAPcode!!")); ;
                // With an old code, no row means the client is not linked to that code.
                if (sTable.Rows.Count == 0 && !string.IsNullOrEmpty(oldAPcode))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new JsonResult<int, string>(0, "Client not registered with this apcode [" + oldAPcode + "]!!")); ;
                if (regOrUnreg)
                {
                    // Only the first fetched row is compared. For example, old 'A1' with new 'A1'
                    // stops here without writing anything.
                    if (Convert.ToString(sTable.Rows[0]["SBCODE"]).Trim() == newAPcode.Trim())
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new JsonResult<int, string>(0, "Client already registered with this apcode [" + newAPcode + "]!!"));
                    sTable.ssReplace("SBCODE", newAPcode);
                }
                else
                    sTable.ssReplace("SBCODE", "");
                // Saves the SBCODE change to DLMAST before any DLGROUP work, so an unregister is
                // complete at this point.
                sTable.ssUpdate();

                if (regOrUnreg)
                {
                    // Without a date the server date-time is used as the effective date.
                    effDate = string.IsNullOrEmpty(effDate) ? ssFunctions.GetServerDateTime(true) : effDate;
                    ssDataFilter tFilter = new ssDataFilter();
                    tFilter.TableName = "DLGROUP";
                    tFilter.AddWhere("Subcd=@subcd AND Type='SB' AND code=@newAPcode AND EffectDate=@effDate");
                    Dictionary<string, object> pr = new Dictionary<string, object>();
                    pr.Add("@subcd", sub);
                    pr.Add("@newAPcode", newAPcode);
                    pr.Add("@effDate", effDate);
                    ssDataTable tTable = tFilter.getDataTable(pr, true);
                    // The insert happens only when no SB row with the same SUBCD, code and
                    // effective date exists, so repeating a registration adds no duplicate. The
                    // success reply is sent either way.
                    if (tTable.Rows.Count == 0)
                    {
                        tTable.ssAppendBlank();
                        tTable.ssReplace("EffectDate", effDate);
                        tTable.ssReplace("Type", "SB");
                        tTable.ssReplace("Code", newAPcode);
                        tTable.ssReplace("Subcd", sub);
                        tTable.ssUpdate();
                    }
                    return Request.CreateResponse(HttpStatusCode.OK, new JsonResult<int, string>(1, "Client register successfully with this apcode [" + newAPcode + "]"));
                }
                // Unregistering writes nothing to DLGROUP.
                return Request.CreateResponse(HttpStatusCode.OK, new JsonResult<int, string>(1, "Client unregister successfully apcode [" + oldAPcode + "]"));
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
        //----------------------------------register APcode------------------------------------------//

    }
}
