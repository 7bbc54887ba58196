/*
 * updateClientNomineeCDSL, listed in RESTAPI_Additional_APIs but written nowhere; written from
 * its siblings getClientNomineeCDSL (the BoOthAc nominee rows it reads, PpCode 6/62/63, SlNo 0, under the
 * same field names) and updateEmailCDSL (BoCode found from BoCode, BenAcNum or UCC + CompanyId; ssDataFilter).
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using garvaNor;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        /// <summary>
        /// Upserts one CDSL nominee record. It resolves the account's BoCode and company, picks the
        /// BoOthAc row for the nominee slot, creates that row if it is absent, and copies only the
        /// body fields that were sent onto it. Responses use success/message, and any exception
        /// becomes 417 with the exception text.
        /// </summary>
        private HttpResponseMessage updateClientNomineeCDSL(dynamic jContent)
        {
            try
            {
                string ucc = JsonToString(jContent["UCC"]).Trim();
                string companyId = JsonToString(jContent["CompanyId"]).Trim();
                string boCode = JsonToString(jContent["BoCode"]).Trim();
                string benAcnum = JsonToString(jContent["BenAcNum"]).Trim();
                string nomineeNo = JsonToString(jContent["NomineeNo"]).Trim();
                // At least one identifier is needed. When several are sent, BenAcNum wins, then
                // BoCode, then UCC, as the lookup chain below shows.
                if (string.IsNullOrEmpty(ucc) && string.IsNullOrEmpty(boCode) && string.IsNullOrEmpty(benAcnum))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "Does not provide UCC or BoCode or BenAcNum! Please pass any one!" });
                // NomineeNo is compared as trimmed text, so values such as "01" fail here. It
                // selects the PpCode slot further down.
                if (nomineeNo != "1" && nomineeNo != "2" && nomineeNo != "3")
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "NomineeNo must be 1, 2 or 3!" });

                // The CDSL company from COLIST serves only the UCC lookup. The company used for
                // the save is read back from BoMast after the BoCode is known.
                if (string.IsNullOrEmpty(companyId))
                    companyId = ssConnApp.oApp.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "co", "system = 'CDSL' ");
                // Even a caller-supplied BoCode is re-read from BoMast, so a code with no BoMast
                // row ends up empty and is rejected below.
                if (!string.IsNullOrEmpty(benAcnum))
                    boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "BenAcNum = @BenAcNum ",
                            new Dictionary<string, object>() { { "@BenAcNum", benAcnum } });
                else if (!string.IsNullOrEmpty(boCode))
                    boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "BoCode = @BoCode ",
                            new Dictionary<string, object>() { { "@BoCode", boCode } });
                else
                    boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "UCC = @UCC AND Co = @CompanyId ",
                            new Dictionary<string, object>() { { "@UCC", ucc }, { "@CompanyId", companyId } });
                // Empty here means no BoMast row matched the identifier that was chosen.
                if (string.IsNullOrEmpty(boCode))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "BoCode not found using UCC,CompanyId,BoCode,BenAcNum!" });
                // Replaces any CompanyId the caller sent with the account's own Co, so the BoOthAc
                // key matches BoMast.
                companyId = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "Co", "BoCode = @BoCode ",
                        new Dictionary<string, object>() { { "@BoCode", boCode } });

                // Maps nominee 1, 2 and 3 to PpCode 6, 62 and 63. For example, NomineeNo "2" reads
                // and writes the row with PpCode 62 and SlNo 0.
                string ppCode = nomineeNo == "1" ? "6" : nomineeNo == "2" ? "62" : "63";
                ssDataFilter oNomFilter = new ssDataFilter();
                oNomFilter.TableName = "BoOthAc";
                oNomFilter.AddWhere("Co=@CompanyId AND BoCode=@BoCode AND PpCode=@PpCode AND SlNo=0");
                var oNominee = oNomFilter.getDataTable(new Dictionary<string, object>() { { "@CompanyId", companyId }, { "@BoCode", boCode }, { "@PpCode", ppCode } }, true);
                // With no row for this slot the nominee is new, so FirstName is demanded only
                // here. An update of an existing nominee may send any subset of fields.
                if (oNominee.Rows.Count == 0)
                {
                    if (string.IsNullOrEmpty(JsonToString(jContent["FirstName"]).Trim()))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "Does not provide Nominee FirstName! Please pass FirstName!" });
                    // A new row gets Co, BoCode, PpCode and SlNo 0 equal to the lookup filter, so
                    // a later call for the same slot finds it.
                    oNominee.ssAppendBlank();
                    oNominee.ssReplace("Co", companyId);
                    oNominee.ssReplace("BoCode", boCode);
                    oNominee.ssReplace("PpCode", ppCode);
                    oNominee.ssReplace("SlNo", 0);
                }
                // NomSlNo is written on every call, whether the row is new or old.
                oNominee.ssReplace("NomSlNo", nomineeNo);
                // body field (as getClientNomineeCDSL names it) → BoOthAc column
                string[,] fields = { { "FirstName", "Name" }, { "MidName", "MidName" }, { "LastName", "SrchName" }, { "Title", "Title" }, { "Suffix", "Suffix" },
                    { "FatherNm", "FatherNm" }, { "Addr1", "Addrs1" }, { "Addr2", "Addrs2" }, { "Addr3", "Addrs3" }, { "City", "Citys" }, { "State", "States" },
                    { "Country", "Cntrys" }, { "pCntrycd", "pCntrycd" }, { "pStatecd", "pStatecd" }, { "PinCode", "ZipCodes" }, { "Mobile", "Ph1s" },
                    { "Fax", "Faxs" }, { "Pan", "Pans" }, { "ITCircle", "ItCirs" }, { "Email", "Emails" }, { "MinorFlag", "Minor_Flag" },
                    { "MinorDOB", "Minor_DOB" }, { "Relation", "RelShip" }, { "SharePer", "SharePr" }, { "ResSecFlag", "SecResiFlag" } };
                // Each pair maps a request field to its BoOthAc column, e.g. LastName to SrchName.
                // A column is written only when isJValueGiven accepts the field, so omitted fields
                // keep their stored values, and a sent value is trimmed first. For example, a body
                // with only Mobile changes Ph1s alone.
                for (int i = 0; i < fields.GetLength(0); i++)
                    if (isJValueGiven(jContent[fields[i, 0]])) oNominee.ssReplace(fields[i, 1], JsonToString(jContent[fields[i, 0]]).Trim());
                // A single ssUpdate saves the new or changed row.
                oNominee.ssUpdate();

                return Request.CreateResponse(HttpStatusCode.OK, new { success = 1, message = "Nominee updated Successfully" });
            }
            catch (Exception ex)
            {
                // Failures from the lookups or the save return 417 with the raw exception message
                // instead of the success/message shape.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }
}
