/*
 * Looks up the CDSL beneficial-owner record of one client and returns its BoMast row with trimmed,
 * renamed columns. The caller may give any of BoCode, SUBCD, UCC or BenAcNum, and they are
 * resolved in that order into a single BoCode. A SUBCD replaces the UCC, and each later step
 * replaces the BoCode an earlier step found, so BenAcNum wins when several are sent. CompanyId
 * defaults to the company listed for the CDSL system and is used only to find a BoCode from a UCC
 * or a PAN. A failed lookup stops with 400 and Response 0; success answers 200 with Response 1 and
 * the rows under Description.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.Linq;
using System.Web.Http;
using static System.Net.WebRequestMethods;
using System.Data;
using System.Net.Http;
using System.Net;
using Microsoft.AspNet.SignalR.Hubs;
using Org.BouncyCastle.Asn1.X500.Style;
using DevExpress.Utils;
using System.Security.Policy;
using System.Net.Http.Headers;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {

        private HttpResponseMessage getClientDetailsCDSL(dynamic jContent)
        {
            try
            {
                // Each field is trimmed, and an empty result counts as not given.
                string SubCd = JsonToString(jContent["SUBCD"]).Trim();
                string UCC = JsonToString(jContent["UCC"]).Trim();
                string CompanyId = JsonToString(jContent["CompanyId"]).Trim();
                string BoCode = JsonToString(jContent["BoCode"]).Trim();
                string BenAcNum = JsonToString(jContent["BenAcNum"]).Trim();

                // At least one identifier is required; CompanyId alone is not enough.
                if (string.IsNullOrEmpty(UCC) && string.IsNullOrEmpty(SubCd) && string.IsNullOrEmpty(BoCode) && string.IsNullOrEmpty(BenAcNum))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { Response = 0, Description = "Does not provide UCC or SUBCD or BoCode or BenAcNum! Please pass any one!" });

                if (!string.IsNullOrEmpty(BoCode))
                {
                    // Confirms that a given BoCode exists; an empty result is taken to mean there
                    // is no such BO.
                    BoCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "BoCode = @BoCode ", new Dictionary<string, object>
                    {
                        { "@BoCode", BoCode }
                    });
                    if (string.IsNullOrEmpty(BoCode))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { Response = 0, Description = "BoCode does not exist! Wrong BoCode provided!" });
                }

                if (!string.IsNullOrEmpty(SubCd))
                {
                    // Turns a SUBCD into the UCC held as nse_alias in DLMAST, replacing any UCC
                    // the body sent.
                    UCC = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "nse_alias", "subcd = @SUBCD ", new Dictionary<string, object>
                    {
                        { "@SUBCD", SubCd }
                    });
                    if (string.IsNullOrEmpty(UCC))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { Response = 0, Description = "SUBCD does not exist!" });
                }

                if (string.IsNullOrEmpty(CompanyId))
                {
                    // When no company is given, takes the co of a COLIST row whose system is CDSL.
                    // The condition is a fixed literal, so no parameter is needed.
                    CompanyId = ssConnApp.oApp.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "co", "system = 'CDSL' ");
                    if(string.IsNullOrEmpty(CompanyId))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { Response = 0, Description = "CDSL does not active with this brocker!" });
                }

                if (!string.IsNullOrEmpty(UCC))
                {
                    // A UCC, whether given or derived from SUBCD, replaces any BoCode found so far
                    // with the BO of that UCC in the chosen company. For example, BoCode A sent
                    // together with a UCC whose BO is B ends as B.
                    BoCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "UCC = @UCC AND Co = @CompanyId ", new Dictionary<string, object>
                    {
                        { "@UCC", UCC },
                        { "@CompanyId", CompanyId },
                    });
                    if (string.IsNullOrEmpty(BoCode))
                    {
                        // When the UCC has no BO of its own, the client's PAN from dlmast is used
                        // to find a BO of the same company instead. If there is no PAN, the UCC is
                        // reported as not existing.
                        string PanCard = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("dlmast"), "pan_no", "UCC = @UCC ", new Dictionary<string, object>
                        {
                            { "@UCC", UCC }
                        });
                        if (string.IsNullOrEmpty(PanCard))
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { Response = 0, Description = "UCC does not exist!" });

                        BoCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "PAN = @PanCard AND Co = @CompanyId ", new Dictionary<string, object>
                        {
                            { "@PanCard", PanCard },
                            { "@CompanyId", CompanyId }
                        });
                    }

                    // This check covers both the UCC lookup and the PAN lookup.
                    if (string.IsNullOrEmpty(BoCode))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { Response = 0, Description = "BoCode not found using UCC,CompanyId,Pancard!" });
                }

                if (!string.IsNullOrEmpty(BenAcNum))
                {
                    // Runs last, so a BenAcNum replaces whatever BoCode the earlier steps
                    // produced, without regard to CompanyId.
                    BoCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "BenAcNum = @BenAcNum ", new Dictionary<string, object>
                    {
                        { "@BenAcNum", BenAcNum }
                    });
                    if (string.IsNullOrEmpty(BoCode))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { Response = 0, Description = "BenAcNum does not exist! Wrong BenAcNum provided!" });
                }

                // Filters on BoCode alone, so the company used above does not limit which row is
                // returned. PAN is selected twice; when filling, the adapter gives the second copy
                // a column name of its own.
                string qry = $@"
                                    select LTRIM(RTRIM(Co)) as CompanyId,
		                            LTRIM(RTRIM(BranchID)) as BranchID,
		                            LTRIM(RTRIM(BoCode)) as BoCode,
		                            LTRIM(RTRIM(UCC)) as UCC,
		                            LTRIM(RTRIM(BENACNUM)) as BenAcNum,
		                            LTRIM(RTRIM(PAN)) as PAN,
		                            LTRIM(RTRIM(BONAME)) as FirstName,
		                            LTRIM(RTRIM(BOMIDNAME)) as MidName,
		                            LTRIM(RTRIM(CUSRCHNM)) as LastName,
		                            LTRIM(RTRIM(BOTITLE)) as Title,
		                            LTRIM(RTRIM(BOSUFFIX)) as Suffix,
                                    LTRIM(RTRIM(PH1)) as Mobile, 
                                    LTRIM(RTRIM(PH2)) as secMobile,
                                    LTRIM(RTRIM(EMAIL)) as Email,
                                    LTRIM(RTRIM(SEMAIL)) as secEmail,
                                    LTRIM(RTRIM(FAX)) as Fax,
                                    LTRIM(RTRIM(PAN)) as PAN,
                                    LTRIM(RTRIM(ADDR1)) as Addr1,
                                    LTRIM(RTRIM(ADDR2)) as Addr2,
                                    LTRIM(RTRIM(ADDR3)) as Addr3,
                                    LTRIM(RTRIM(CITY)) as City,
                                    LTRIM(RTRIM([STATE])) as State,
                                    LTRIM(RTRIM(CNTRY)) as Country,
                                    LTRIM(RTRIM(ZIPCODE)) as Pincode,
                                    LTRIM(RTRIM(ITCIR)) as ITCircle,
                                    LTRIM(RTRIM(PRODUCTNO)) as ProductNo,
                                    LTRIM(RTRIM(DPINTNO)) as DPIntRefNo,
                                    LTRIM(RTRIM(DOB)) as DOB,
                                    LTRIM(RTRIM(SEX)) as Gender,
                                    LTRIM(RTRIM(OCCUPATION)) as Occupation,
                                    LTRIM(RTRIM(GEOCD)) as GeoCode,
                                    LTRIM(RTRIM(EDUCATION)) as Education,
                                    LTRIM(RTRIM(INCOMECD)) as IncomeCode,
                                    LTRIM(RTRIM(NATIONCD)) as NationCode,
                                    LTRIM(RTRIM(LANGCD)) as LanguageCode,
                                    LTRIM(RTRIM(STAFF_REL)) as Staff_Relative,
                                    LTRIM(RTRIM(STAFFCD)) as StaffCode,
                                    LTRIM(RTRIM(BOCAT)) as Category,
                                    LTRIM(RTRIM(BOSETTPL)) as SettPlanFlag,
                                    LTRIM(RTRIM(BENTAXDED)) as TaxDeduction,
                                    LTRIM(RTRIM(GROUPCD)) as GroupCode,
                                    LTRIM(RTRIM(CONFWAIVE)) as ConfWaivedFlag,
                                    LTRIM(RTRIM(BOSTATCYC)) as StmntCycle,
                                    LTRIM(RTRIM(POAID)) as POAId,
                                    LTRIM(RTRIM(POAREGNO)) as POARegNo,
                                    LTRIM(RTRIM(SETUPDT)) as POASetupDate,
                                    LTRIM(RTRIM(OPERATE)) as POAOptr,
                                    LTRIM(RTRIM(GPABPA)) as GPABPA,
                                    LTRIM(RTRIM(FROMDT)) as POAFromDate,
                                    LTRIM(RTRIM(TODT)) as POAToDate,
                                    LTRIM(RTRIM(REMARKS)) as POARemarks,
                                    LTRIM(RTRIM(POAPURPCD)) as POAPurposeCode,
                                    LTRIM(RTRIM(ECS)) as ECSFlag,
                                    LTRIM(RTRIM(PADD1)) as PerAddr1,
                                    LTRIM(RTRIM(PADD2)) as PerAddr2,
                                    LTRIM(RTRIM(PADD3)) as PerAddr3,
                                    LTRIM(RTRIM(PCITY)) as PerCity,
                                    LTRIM(RTRIM(PCNTRY)) as PerCountry,
                                    LTRIM(RTRIM(PPIN)) as PerPin,
                                    LTRIM(RTRIM(PSTATE)) as PerState,
                                    LTRIM(RTRIM(PPH1)) as PerMobile1,
                                    LTRIM(RTRIM(PPH2)) as PerMobile2,
                                    LTRIM(RTRIM(PEMAIL)) as PerEmail,
                                    LTRIM(RTRIM(ANUALRPT)) as AnnualReport,
                                    LTRIM(RTRIM(EMAILRTA)) as EmailRTA,
                                    LTRIM(RTRIM(PLDGIND)) as PledgeInd,
                                    LTRIM(RTRIM(BSDA)) as BSDA,
                                    LTRIM(RTRIM(RGESS)) as RGESSFlag,
                                    LTRIM(RTRIM(CHID)) as ClrngCorpId,
                                    LTRIM(RTRIM(CLMEMID)) as ClrngMemberId,
                                    LTRIM(RTRIM(EXID)) as StkExchngId,
                                    LTRIM(RTRIM(TRADID)) as TradingId,
                                    LTRIM(RTRIM(SEBI)) as SebiRegNo,
                                    LTRIM(RTRIM(EMFLAG)) as EmailStmntFlag,
                                    LTRIM(RTRIM(CASMODE)) as CasMode,
                                    LTRIM(RTRIM(MENTDIS)) as DisabilityFlag,
                                    LTRIM(RTRIM(DEPOFLAG)) as CasDepository,
                                    LTRIM(RTRIM(FHUID)) as Aadhaar,
                                    LTRIM(RTRIM(ALLOW)) as DepAllowFlag,
                                    LTRIM(RTRIM(RELATION)) as DepRelation,
                                    LTRIM(RTRIM(DECLAREC)) as DepDeclFlag,
                                    LTRIM(RTRIM(POATYPE)) as POAType,
                                    LTRIM(RTRIM(FMLYACCFLG)) as FmlyAccFlag,
                                    LTRIM(RTRIM(BOSUBSTAT)) as SubStatus,
                                    LTRIM(RTRIM(RMCODE)) as RMCode,
                                    LTRIM(RTRIM(GSTIN)) as GSTIN,
                                    LTRIM(RTRIM(GSTRegDt)) as GSTRegDate,
                                    LTRIM(RTRIM(StateCd)) as StateCd,
                                    LTRIM(RTRIM(FHMOTHER)) as Mother,
                                    LTRIM(RTRIM(SHMOTHER)) as ShMother,
                                    LTRIM(RTRIM(THMOTHER)) as ThMother,
                                    LTRIM(RTRIM(BASKETCD)) as ChargeCd,
                                    LTRIM(RTRIM(CITYSEQNO)) as CitySeqNo,
                                    LTRIM(RTRIM(FHUIDFLAG)) as FHUIDFLAG,
                                    LTRIM(RTRIM(INSTRA_ID)) as InstraId,
                                    LTRIM(RTRIM(PanFlag)) as PanFlag,
                                    LTRIM(RTRIM(CDSLSTATECD)) as gstINSTATECD,
                                    LTRIM(RTRIM(PCDSLSTATECD)) as PgstINSTATECD,
                                    LTRIM(RTRIM(ADDUSER)) as AddUser
                                    from {ssConnApp.oApp.cDbName}..BoMast
                                    where BoCode = @BoCode";

                using (SqlCommand cmd = new SqlCommand(qry, ssConnApp.oApp.oDbEngine.oConnection)) {

                    cmd.Parameters.AddWithValue("@BoCode",BoCode);

                    DataTable dataTable = new DataTable();
                    SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(cmd);
                    sqlDataAdapter.Fill(dataTable);
                    // If no row matches, the reply is still 200 with Response 1 and an empty
                    // table.
                    return Request.CreateResponse(HttpStatusCode.OK, new { Response = 1, Description = dataTable });
                }
            }
            catch (Exception e)
            {
                // Errors, including database failures, answer 417 with the exception message
                // rather than in the Response/Description shape.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, e.Message);
            }
        }
    }
}
