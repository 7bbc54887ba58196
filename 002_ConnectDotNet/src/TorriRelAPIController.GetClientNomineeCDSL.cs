/*
 * Returns the CDSL nominees of one beneficial owner together with that owner's identifying
 * details. A BoCode is resolved from BoCode, SUBCD, UCC or BenAcNum in the same order, and with
 * the same overriding, as in getClientDetailsCDSL. Three queries then run on the shared
 * connection: the BoMast summary, the nominee rows of BoOthAc and the guardian rows of BoOthAc,
 * each filtered by company and BoCode. The tables come back as two tuples, one for the BO details
 * and one for the nominee and guardian details. A failed lookup answers 400 with iResult 0 and
 * sMessage, keys that differ from the Response/Description of getClientDetailsCDSL; exceptions
 * answer 417.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using TalmeDex;
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        #region CDSL
        #region Client Nominee CDSL
        private HttpResponseMessage getClientNomineeCDSL(dynamic jContent)
        {
            try
            {
                string subcd = JsonToString(jContent["SUBCD"]).Trim();
                string ucc = JsonToString(jContent["UCC"]).Trim();
                string companyId = JsonToString(jContent["CompanyId"]).Trim();
                string benAcNum = JsonToString(jContent["BenAcNum"]).Trim();
                string boCode = JsonToString(jContent["BoCode"]).Trim();
                // Any one identifier is enough; CompanyId alone is refused.
                if (string.IsNullOrEmpty(ucc) && string.IsNullOrEmpty(subcd) && string.IsNullOrEmpty(boCode) && string.IsNullOrEmpty(benAcNum))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { iResult = 0, sMessage = "Does not provide UCC or SUBCD or BoCode or BenAcNum! Please pass any one!" });
                }
                if (!string.IsNullOrEmpty(boCode))
                {
                    // Confirms that a given BoCode exists before it is used, though a later step
                    // can still replace it.
                    boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "BoCode = @BoCode ", new Dictionary<string, object>()
                    {
                        {"@BoCode",boCode }
                    });
                    if (string.IsNullOrEmpty(boCode))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { iResult = 0, sMessage = "BoCode does not exist! Wrong BoCode provided!" });
                    }

                }
                if (!string.IsNullOrEmpty(subcd))
                {
                    // A SUBCD overrides the body's UCC with the nse_alias that DLMAST holds for
                    // it.
                    ucc = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "nse_alias", "subcd = @SUBCD ", new Dictionary<string, object>()
                    {
                        {"@SUBCD",subcd }
                    });
                    if (string.IsNullOrEmpty(ucc))
                    {

                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { iResult = 0, sMessage = "SUBCD does not exist!" });
                    }

                }
                if (string.IsNullOrEmpty(companyId))
                {
                    // Every query below needs the company, so it is resolved even when the BO is
                    // already known.
                    companyId = ssConnApp.oApp.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "co", "system = 'CDSL' ");

                    if (string.IsNullOrEmpty(companyId))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { iResult = 0, sMessage = "CDSL does not active with this brocker!" });
                    }
                }

                if (!string.IsNullOrEmpty(ucc))
                {
                    // Overrides a given BoCode with the BO of this UCC in the company, falling
                    // back to a BO with the same PAN taken from dlmast.
                    boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "UCC = @UCC AND Co = @CompanyId ", new Dictionary<string, object>()
                    {
                        {"@UCC",ucc },
                        {"@CompanyId",companyId }

                    });
                    if (string.IsNullOrEmpty(boCode))
                    {
                        string panCard = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("dlmast"), "pan_no", "UCC = @UCC ", new Dictionary<string, object>
                         {
                                {"@UCC",ucc }
                          });
                        if (string.IsNullOrEmpty(panCard))
                        {

                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { iResult = 0, sMessage = "UCC does not exist!" });
                        }
                        boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "PAN = @PanCard AND Co = @CompanyId ", new Dictionary<string, object>
                         {
                             {"@PanCard",panCard },
                              {"@CompanyId",companyId }
                         });
                    }
                    if (string.IsNullOrEmpty(boCode))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { iResult = 0, sMessage = "BoCode not found using UCC,CompanyId,Pancard!" });

                    }
                }
                // This is the last step, so a BenAcNum decides the BO whatever was found before.
                if (!string.IsNullOrEmpty(benAcNum))
                {
                    boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "BenAcNum = @BenAcNum ", new Dictionary<string, object>()
                    {
                        {"@BenAcNum",benAcNum }
                    });
                    if (string.IsNullOrEmpty(boCode))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { iResult = 0, sMessage = "BenAcNum does not exist! Wrong BenAcNum provided!" });
                    }

                }

                // Unlike getClientDetailsCDSL, this summary also filters on Co. An explicit BoCode
                // sent with the CompanyId of a different company therefore returns 200 with an
                // empty Details table rather than an error.
                string sBoMast = @" select 
		                            LTRIM(RTRIM(Co)) as CompanyId,
		                            LTRIM(RTRIM(BranchID)) as BranchID,
		                            LTRIM(RTRIM(BoCode)) as BoCode,
		                            LTRIM(RTRIM(BONAME)) as FirstName,
		                            LTRIM(RTRIM(BOMIDNAME)) as MidName,
		                            LTRIM(RTRIM(CUSRCHNM)) as LastName,
		                            LTRIM(RTRIM(UCC)) as UCC,
		                            LTRIM(RTRIM(BENACNUM)) as BenAcNum,
		                            LTRIM(RTRIM(PAN)) as PAN 
                                    from " + ssConnApp.oApp.cDbName + @"..BoMast 
                                    where Co = @CompanyId AND BoCode = @BoCode ";
                DataTable dtBoMast = new DataTable();
                using (SqlCommand cmd = new SqlCommand(sBoMast, ssConnApp.oApp.oDbEngine.oConnection))
                {

                    cmd.Parameters.AddWithValue("@CompanyId", companyId);
                    cmd.Parameters.AddWithValue("@BoCode", boCode);
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtBoMast);
                }
                // Nominee rows are those with a PpCode of 6, 62 or 63, an SlNo of 0, and a
                // non-empty nominee number and name.
                string sBoNominee = @" select 
		                            LTRIM(RTRIM(NOMSLNO)) as NomineeNo,
		                            LTRIM(RTRIM([NAME])) as FirstName,
		                            LTRIM(RTRIM(MidName)) as MidName,
		                            LTRIM(RTRIM(SRCHNAME)) as LastName,
		                            LTRIM(RTRIM(Title)) as Title,
		                            LTRIM(RTRIM(Suffix)) as Suffix,
		                            LTRIM(RTRIM(FatherNm)) as FatherNm,
		                            LTRIM(RTRIM(Addrs1)) as Addr1,
		                            LTRIM(RTRIM(Addrs2)) as Addr2,
		                            LTRIM(RTRIM(Addrs3)) as Addr3,
		                            LTRIM(RTRIM(CITYS)) as City,
		                            LTRIM(RTRIM(STATES)) as State,
		                            LTRIM(RTRIM(CNTRYS)) as Country,
		                            LTRIM(RTRIM(pCntrycd)) as pCntrycd,
		                            LTRIM(RTRIM(pstatecd)) as pStatecd,
		                            LTRIM(RTRIM(ZIPCODES)) as PinCode,
		                            LTRIM(RTRIM(PH1S)) as Mobile,
		                            LTRIM(RTRIM(FAXS)) as Fax,
		                            LTRIM(RTRIM(PANS)) as Pan,
		                            LTRIM(RTRIM(ITCIRS)) as ITCircle,
		                            LTRIM(RTRIM(EMAILS)) as Email,
		                            LTRIM(RTRIM(MINOR_FLAG)) as MinorFlag,
		                            LTRIM(RTRIM(MINOR_DOB)) as MinorDOB,
		                            LTRIM(RTRIM(RelShip)) as Relation,
		                            LTRIM(RTRIM(SharePr)) as SharePer,
		                            LTRIM(RTRIM(SecResiFlag)) as ResSecFlag
                                    from " + ssConnApp.oApp.cDbName + @"..BoOthAc 
                                    where NOMSLNO<>''  AND Co = @CompanyId AND BoCode = @BoCode AND  PpCode in (6,62,63) AND SlNo = 0 AND [NAME]<>''";
                DataTable dtNominee = new DataTable();
                using (SqlCommand cmd = new SqlCommand(sBoNominee, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@CompanyId", companyId);
                    cmd.Parameters.AddWithValue("@BoCode", boCode);
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtNominee);
                }
                // Guardian rows use a PpCode of 8, 82 or 83 with the same SlNo and name tests.
                // They need not carry a nominee number, and no share or residual columns are
                // selected for them.
                string sBoGuardianNominee = @" select 
		                            LTRIM(RTRIM(NOMSLNO)) as NomineeNo,
		                            LTRIM(RTRIM([NAME])) as FirstName,
		                            LTRIM(RTRIM(MidName)) as MidName,
		                            LTRIM(RTRIM(SRCHNAME)) as LastName,
		                            LTRIM(RTRIM(Title)) as Title,
		                            LTRIM(RTRIM(Suffix)) as Suffix,
		                            LTRIM(RTRIM(FatherNm)) as FatherNm,
		                            LTRIM(RTRIM(Addrs1)) as Addr1,
		                            LTRIM(RTRIM(Addrs2)) as Addr2,
		                            LTRIM(RTRIM(Addrs3)) as Addr3,
		                            LTRIM(RTRIM(CITYS)) as City,
		                            LTRIM(RTRIM(STATES)) as State,
		                            LTRIM(RTRIM(pCntrycd)) as pCntrycd,
		                            LTRIM(RTRIM(pstatecd)) as pStatecd,
		                            LTRIM(RTRIM(CNTRYS)) as Country,
		                            LTRIM(RTRIM(ZIPCODES)) as PinCode,
		                            LTRIM(RTRIM(PH1S)) as Mobile,
		                            LTRIM(RTRIM(FAXS)) as Fax,
		                            LTRIM(RTRIM(PANS)) as Pan,
		                            LTRIM(RTRIM(ITCIRS)) as ITCircle,
		                            LTRIM(RTRIM(EMAILS)) as Email,
		                            LTRIM(RTRIM(MINOR_FLAG)) as MinorFlag,
		                            LTRIM(RTRIM(MINOR_DOB)) as MinorDOB,
		                            LTRIM(RTRIM(RelShip)) as Relation
                                    from " + ssConnApp.oApp.cDbName + @"..BoOthAc 
                                    where Co = @CompanyId AND BoCode = @BoCode AND  PpCode in (8,82,83) AND SlNo = 0 AND [NAME]<>''";
                DataTable dtGuardianNominee = new DataTable();
                using (SqlCommand cmd = new SqlCommand(sBoGuardianNominee, ssConnApp.oApp.oDbEngine.oConnection))
                {
                    cmd.Parameters.AddWithValue("@CompanyId", companyId);
                    cmd.Parameters.AddWithValue("@BoCode", boCode);
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dtGuardianNominee);
                }
                // Newtonsoft writes each Tuple as an object with Item1, Item2 and so on, so the
                // reply is {Details:{Item1: label, Item2: BO rows}, Nominee:{Item1: label, Item2:
                // nominees, Item3: guardians}}.
                var Details = new Tuple<string, DataTable>("BO Details", dtBoMast);
                var Nominee = new Tuple<string, DataTable, DataTable>("Nominee Details and Minor Nominee Guardian Details", dtNominee, dtGuardianNominee);

                // A client with no nominees gets empty tables, still with status 200.
                return Request.CreateResponse(HttpStatusCode.OK, new { Details, Nominee });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
        #endregion
        #endregion

    }
}
