/*
 * Changes the primary and optional secondary mobile numbers (PH1, PH2) on one BoMast depository
 * record, and answers every request with an HTTP response. The request is first resolved to a
 * single BoCode through a chain of lookups in which each later identifier overwrites the earlier
 * result: a direct BoCode, then a UCC (derived from SUBCD if one is given, with a PAN fallback),
 * then BenAcNum. A company is needed for the UCC path and defaults to the COLIST row marked CDSL.
 * After the account is resolved come an optional duplicate-number check and an old-number check,
 * and only then the write. Each failed check returns 400 with status 0, and any thrown exception
 * becomes 417.
 */
using System.Security.Cryptography;
using System;
using System.Web;
using System.Web.Http;
using System.Web.Routing;
using System.Net.Http;
using System.Net;
using System.Net.Http.Headers;
using garvaNor;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Security.Policy;

namespace Connect_DotNet
{
       public partial class TorriRelAPIController : ApiController
        {
        /// <summary>
        /// Takes the parsed JSON body and always returns a response rather than throwing; inputs
        /// are read once and trimmed, so whitespace-only values count as missing in every later
        /// IsNullOrEmpty test.
        /// </summary>
        private HttpResponseMessage updateMobileCDSL(dynamic jContent)
        {
            try
            {
                //// Get Input Values
                string cCOLIST_Company = JsonToString(jContent["CompanyId"]).Trim();
                string cSUBCD = JsonToString(jContent["SUBCD"]).Trim();
                string cUCC = JsonToString(jContent["UCC"]).Trim();
                string cBoCode = JsonToString(jContent["BoCode"]).Trim();
                string cBenAcNum = JsonToString(jContent["BenAcNum"]).Trim();
                // The flag is on only when the converted text is exactly "1"; any other text
                // leaves the duplicate-number check off.
                bool CheckMobileAlreadyExists = JsonToString(jContent["CheckMobileAlreadyExists"], TypeBoolean).Trim() == "1";
                string cOldMobile = JsonToString(jContent["OldMobile"]).Trim();
                string cMobile= JsonToString(jContent["Mobile"]).Trim();
                string csecMobile= JsonToString(jContent["secMobile"]).Trim();

                /// Check For Inputs
                if (string.IsNullOrEmpty(cSUBCD) && string.IsNullOrEmpty(cUCC) && string.IsNullOrEmpty(cBoCode) && string.IsNullOrEmpty(cBenAcNum))
                {
                    // At least one identifier is required, so a body carrying only Mobile stops
                    // here, before any database call.
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "Does not provide UCC or SUBCD or BoCode or BenAcNum! Please pass any one!" });
                }
                //// By BoCode
                if (!string.IsNullOrEmpty(cBoCode))
                {
                    // The lookup replaces the input with the stored BoCode, so an empty result
                    // means no BoMast row has that code.
                    cBoCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "BoCode = @BoCode", 
                        new Dictionary<string, object>{{"@BoCode",cBoCode}});
                    if (string.IsNullOrEmpty(cBoCode))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "BoCode does not exist! Wrong BoCode provided!" });
                    }
                }

                if (!string.IsNullOrEmpty(cSUBCD))
                {
                    // SUBCD is translated into a UCC through DLMAST's nse_alias, overwriting any
                    // UCC sent in the body, so the UCC branch below runs with the derived value.
                    cUCC = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "nse_alias", "subcd = @SUBCD ", 
                        new Dictionary<string, object> { { "@SUBCD", cSUBCD } });
                    if (string.IsNullOrEmpty(cUCC))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "SUBCD does not exist!" });
                    }
                }

                ////// Check Companies
                if (string.IsNullOrEmpty(cCOLIST_Company))
                {
                    // The company is looked up only when none is supplied; it scopes the UCC and
                    // PAN searches below but not the BoCode or BenAcNum ones.
                    cCOLIST_Company = ssConnApp.oApp.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "co", "system = 'CDSL' ");
                    if (string.IsNullOrEmpty(cCOLIST_Company))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "CDSL does not active with this brocker!" });
                    }
                }
                
                //// By UCC
                if (!string.IsNullOrEmpty(cUCC))
                {
                    // This overwrites a BoCode resolved above: with BoCode "A1" and UCC "U9" both
                    // sent, the account found for U9 in this company is the one that gets updated.
                    cBoCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "UCC = @UCC AND Co = @CompanyId ", 
                        new Dictionary<string, object> { { "@UCC", cUCC }, { "@CompanyId", cCOLIST_Company } });
                    if (string.IsNullOrEmpty(cBoCode))
                    {
                        //// Get PanCard
                        string cPanCard= ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("dlmast"), "pan_no", "UCC = @UCC ", 
                            new Dictionary<string, object> { { "@UCC", cUCC } });
                        if (string.IsNullOrEmpty(cPanCard))
                        {
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "UCC does not exist!" });
                        }
                        // Fallback when no BoMast row carries the UCC: the client's PAN from
                        // dlmast is used to find the account within the same company.
                        cBoCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "PAN = @PanCard AND Co = @CompanyId ", 
                            new Dictionary<string, object> { { "@PanCard", cPanCard }, { "@CompanyId", cCOLIST_Company } });
                    }
                    if (string.IsNullOrEmpty(cBoCode))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "BoCode not found using UCC,CompanyId,Pancard!" });
                    }
                }

                //// By BenAc
                if (!string.IsNullOrEmpty(cBenAcNum))
                {
                    // BenAcNum is matched last and without a company filter, so when it is given
                    // it decides the target account over both BoCode and UCC.
                    cBoCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "BenAcNum = @BenAcNum ", 
                        new Dictionary<string, object>{{"@BenAcNum",cBenAcNum}});
                    if (string.IsNullOrEmpty(cBoCode))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "BenAcNum does not exist! Wrong BenAcNum provided!" });
                    }
                }

                //// Check Primary Mobile
                if (string.IsNullOrEmpty(cMobile))
                {
                    // This runs only after the account is resolved, so a bad identifier is
                    // reported before a missing number.
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "Does not provide Primary Mobile! Please pass Mobile!" });
                }

                //// Check Mobile
                if (CheckMobileAlreadyExists==true)
                {
                    if (!string.IsNullOrEmpty(cMobile))
                    {
                        string cMasterMobiles = "@Mobile";
                        // The second placeholder joins the IN list only when a secondary number is
                        // sent; otherwise an empty string would match every record whose PH1 or
                        // PH2 is blank.
                        if (!string.IsNullOrEmpty(csecMobile)) cMasterMobiles += ",@secMobile";

                        // Only parameter names are spliced into the text, and the numbers
                        // themselves travel as parameters. Records for the resolved BoCode are not
                        // excluded, so sending the account's current number also counts as a
                        // duplicate.
                        string Qry_MasterMobiles =
                                    $@"
                                    select LTRIM(RTRIM(Co)) as CompanyId,
		                            LTRIM(RTRIM(BranchID)) as BranchID,
		                            LTRIM(RTRIM(BoCode)) as BoCode,
		                            LTRIM(RTRIM(UCC)) as UCC,
		                            LTRIM(RTRIM(BENACNUM)) as BenAcNum,
		                            LTRIM(RTRIM(PAN)) as PAN,
		                            LTRIM(RTRIM(BONAME)) as FirstName,
		                            LTRIM(RTRIM(BOMIDNAME)) as MidName,
		                            LTRIM(RTRIM(CUSRCHNM)) as LastName,
                                    LTRIM(RTRIM(PH1)) as Mobile, 
                                    LTRIM(RTRIM(PH2)) as secMobile
                                    from {ssConnApp.oApp.cDbName}..BoMast
                                    where 
                                          BoMast.PH1 in ({cMasterMobiles}) 
                                      OR BoMast.PH2 in ({cMasterMobiles}) ";
                        DataTable dtMasterMobiles = new DataTable();
                        using (SqlCommand command = new SqlCommand(Qry_MasterMobiles, ssConnApp.oApp.oDbEngine.oConnection))
                        {
                            command.Parameters.AddWithValue("@Mobile", cMobile);
                            // Bound unconditionally; the query text references it only when a
                            // secondary number was sent.
                            command.Parameters.AddWithValue("@secMobile", csecMobile);
                            SqlDataAdapter sda = new SqlDataAdapter(command);
                            // Fill opens the shared connection if it is closed and restores its
                            // earlier state afterwards; every matching record lands in the table.
                            sda.Fill(dtMasterMobiles);
                        }
                        if (dtMasterMobiles.Rows.Count > 0)
                        {
                            var objMasterMobileAlreadyExists = new { message = "Mobile already exists!", data = dtMasterMobiles };
                            // Here message carries an object holding the text and the matching
                            // rows, not a plain string as in the other error responses.
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = objMasterMobileAlreadyExists });
                        }
                    }
                }

                //// Check OldMobile
                if (!string.IsNullOrEmpty(cOldMobile))
                {
                    // The old number is compared with PH1 only and only for the resolved BoCode,
                    // so a value matching PH2 or another account is rejected.
                    string cWhOldMobile = " where  BoCode = @BoCode AND PH1 = @OldMobile ";
                    string cOldMobileQuery = "select PH1 from " + ssFunctions.GetDbTableName("BoMast") + cWhOldMobile;

                    //// Check Old Mobile
                    string cOldMobileMatch = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(cOldMobileQuery, 
                        new Dictionary<string, object> { { "@BoCode", cBoCode }, { "@OldMobile", cOldMobile } });
                    if (string.IsNullOrEmpty(cOldMobileMatch))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { status = 0, message = "Old Mobile does not match!" });
                    }
                }

                //// Update Mobile
                ssDataFilter oDataFilter = new ssDataFilter();
                oDataFilter.TableName = "BoMast";
                oDataFilter.AddWhere("BoCode=@BoCode");
                // The BoMast rows for the resolved BoCode are loaded here, and the columns below
                // are changed on this table before it is written back.
                ssDataTable dtBoMast_update = oDataFilter.getDataTable(new Dictionary<string, object> { { "@BoCode", cBoCode } }, true);
                // PH1 and PH2 are each replaced only when isJValueGiven accepts the matching key,
                // and the final write depends on the Mobile key alone.
                if (isJValueGiven(jContent["Mobile"]))
                    dtBoMast_update.ssReplace("PH1",cMobile);
                if (isJValueGiven(jContent["secMobile"]))
                    dtBoMast_update.ssReplace("PH2", csecMobile);
                // A PH2 change is saved only through this call, so it is written together with the
                // primary-number update.
                if (isJValueGiven(jContent["Mobile"]))
                    dtBoMast_update.ssUpdate();

                // Reached once every check has passed and ssUpdate has returned without throwing.
                return Request.CreateResponse(HttpStatusCode.OK, new { status = 1, message = "Mobile updated Successfully" });
            }
            catch (Exception ex)
            {
                // Any exception from the steps above is answered with 417 and the bare exception
                // text, instead of the status/message object used elsewhere.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }
 }
