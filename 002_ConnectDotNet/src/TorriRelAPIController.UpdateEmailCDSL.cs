/*
 * Updates the email addresses of one beneficiary-owner row in BoMast for a CDSL account from a
 * JSON request. The request's identifiers are turned into a single BoCode in a fixed order, and
 * each later identifier overwrites an earlier one: BoCode, then SUBCD (via its UCC), then UCC with
 * a company id, then BenAcNum. Two optional checks follow: that none of the new addresses already
 * appears in any BoMast email column, and that the supplied old email matches the stored one.
 * Validation failures return 400 with success = 0, and exceptions return 417 with the exception
 * message.
 */
using DevExpress.Web;
using Newtonsoft.Json;
using TalmeDex;
using garvaNor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {



        /// <summary>
        /// Reads identifiers and email fields from the dynamic JSON body, passing each through
        /// JsonToString and trimming it before use. Every outcome, including an exception, comes
        /// back as a response rather than being thrown.
        /// </summary>
        private HttpResponseMessage updateEmailCDSL(dynamic jContent)
        {
            try
            {
                string subCd = JsonToString(jContent["SUBCD"]).Trim();
                string ucc = JsonToString(jContent["UCC"]).Trim();
                string companyId = JsonToString(jContent["CompanyId"]).Trim();
                string boCode = JsonToString(jContent["BoCode"]).Trim();
                string benAcnum = JsonToString(jContent["BenAcNum"]).Trim();
                // Passes when at least one of the four identifiers is non-empty; CompanyId alone
                // is not enough.
                if (string.IsNullOrEmpty(ucc) && string.IsNullOrEmpty(subCd) && string.IsNullOrEmpty(boCode) && string.IsNullOrEmpty(benAcnum))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "Does not provide UCC or SUBCD or BoCode or BenAcNum! Please pass any one!" });

                //select BoMast.BoCode from BoMast where BoMast.BoCode = @BoCode
                if (!string.IsNullOrEmpty(boCode))
                {
                    // Checks that the given BoCode exists. The stored value replaces the request
                    // value, and an empty result means no matching row.
                    boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "BoCode = @BoCode ",
                            new Dictionary<string, object>() { { "@BoCode", boCode } });

                    if (string.IsNullOrEmpty(boCode))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "BoCode does not exist! Wrong BoCode provided!" });

                }

                if (!string.IsNullOrEmpty(subCd))
                {
                    // SUBCD is translated into the client's nse_alias, which then overwrites any
                    // UCC from the request, so SUBCD takes priority over UCC.
                    ucc = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "nse_alias", "subcd = @SUBCD ", 
                            new Dictionary<string, object>() { { "@SUBCD", subCd } });
                    if (string.IsNullOrEmpty(ucc))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "SUBCD does not exist!" });

                }

                //select colist.co from   colist where   system = 'CDSL'
                if (string.IsNullOrEmpty(companyId))
                {
                    // With no CompanyId in the request, the company whose system is CDSL in COLIST
                    // is used; a CompanyId that is supplied is not looked up.
                    companyId = ssConnApp.oApp.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "co", "system = 'CDSL' ");
                    if (string.IsNullOrEmpty(companyId))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "CDSL does not active with this brocker!" });
                }

                if (!string.IsNullOrEmpty(ucc))
                {
                    // Resolves the UCC within the company. The result replaces any BoCode found
                    // above, so UCC or SUBCD wins over a plain BoCode.
                    boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "UCC = @UCC AND Co = @CompanyId ",
                               new Dictionary<string, object>() { { "@UCC", ucc }, { "@CompanyId", companyId } });

                    if (string.IsNullOrEmpty(boCode))
                    {
                        // Fallback when no BoMast row carries the UCC: the client's PAN is read
                        // from dlmast and BoMast is searched by PAN and company instead. No PAN
                        // means the UCC is treated as unknown.
                        string panCard = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("dlmast"), "pan_no", "UCC = @UCC ",
                              new Dictionary<string, object>() { { "@UCC", ucc } });

                        if (string.IsNullOrEmpty(panCard))
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "UCC does not exist!" });


                        boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "PAN = @PanCard AND Co = @CompanyId ",
                              new Dictionary<string, object>() { { "@PanCard", panCard }, { "@CompanyId", companyId } });
                    }

                    if (string.IsNullOrEmpty(boCode))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "BoCode not found using UCC,CompanyId,Pancard!" });



                }
                if (!string.IsNullOrEmpty(benAcnum))
                {
                    // BenAcNum is resolved last and overwrites whatever BoCode came before. For
                    // example, BoCode "A" plus a BenAcNum belonging to BoCode "B" updates "B".
                    boCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BoMast"), "BoCode", "BenAcNum = @BenAcNum ",
                            new Dictionary<string, object>() { { "@BenAcNum", benAcnum } });

                    if (string.IsNullOrEmpty(boCode))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "BenAcNum does not exist! Wrong BenAcNum provided!" });

                }


                // The flag is on only when the converted value is exactly "1".
                bool checkEmailAlreadyExists = (JsonToString(jContent["CheckEmailAlreadyExists"], TypeBoolean).Trim() == "1");

                string oldEmail = JsonToString(jContent["OldEmail"]).Trim();
                string newEmail = JsonToString(jContent["Email"]).Trim();
                string newSecEmail = JsonToString(jContent["secEmail"]).Trim();
                string newpEmail = JsonToString(jContent["pEmail"]).Trim();

                // Email is mandatory even when only secEmail or pEmail should change.
                if (string.IsNullOrEmpty(newEmail))
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "Does not provide New Email! Please pass Email!" });

                if (checkEmailAlreadyExists)
                {
                    if (!string.IsNullOrEmpty(newEmail))
                    {
                        // Builds the parameter list for the IN clauses from non-empty addresses
                        // only, so blank secondary fields are never matched against blank columns.
                        // With Email and pEmail given, the list becomes "@Email,@pEmail".
                        string query = "@Email";
                        if (!string.IsNullOrEmpty(newSecEmail)) query += ",@sEmail";
                        if (!string.IsNullOrEmpty(newpEmail)) query += ",@pEmail";

                        // The same list is tested against email, semail and pemail, so an address
                        // counts as taken whichever of the three columns holds it. The query does
                        // not exclude the target BoCode, so an address already on this record also
                        // counts as existing.
                        query = $@"
                                    select LTRIM(RTRIM(Co)) as CompanyId,
		                            LTRIM(RTRIM(BranchID)) as BranchID,
		                            LTRIM(RTRIM(BoCode)) as BoCode,
		                            LTRIM(RTRIM(UCC)) as UCC,
		                            LTRIM(RTRIM(BENACNUM)) as BenAcNum,
		                            LTRIM(RTRIM(PAN)) as PAN,
		                            LTRIM(RTRIM(BONAME)) as FirstName,
		                            LTRIM(RTRIM(BOMIDNAME)) as MidName,
		                            LTRIM(RTRIM(CUSRCHNM)) as LastName,
                                    LTRIM(RTRIM(email)) as Email, 
                                    LTRIM(RTRIM(semail)) as secEmail,
                                    LTRIM(RTRIM(pemail)) as pEmail 
                                    from {ssConnApp.oApp.cDbName}..BoMast
                                    where 
                                          BoMast.email in ({query}) 
                                      OR BoMast.semail in ({query}) 
                                      OR BoMast.pemail in ({query}) ";

                        System.Data.DataTable ssTable = new System.Data.DataTable();
                        // Runs on the shared application connection. SqlDataAdapter.Fill opens a
                        // closed connection for the call and closes it again.
                        using (SqlCommand command = new SqlCommand(query, ssConnApp.oApp.oDbEngine.oConnection))
                        {
                            command.Parameters.AddWithValue("@OldEmail", newEmail);
                            command.Parameters.AddWithValue("@Email", newEmail);
                            command.Parameters.AddWithValue("@sEmail", newSecEmail);
                            command.Parameters.AddWithValue("@pEmail", newpEmail);
                            SqlDataAdapter da = new SqlDataAdapter(command);
                            da.Fill(ssTable);
                            if (ssTable.Rows.Count > 0)
                            {
                                // The conflicting rows, with company, codes, names and all three
                                // addresses, are returned inside the message object next to the
                                // error text.
                                return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = new { ErrorMessage = "Email already exists!", Data = ssTable } });
                            }
                        }
                    }

                }

                // OldEmail is optional. When it is sent, it must equal the primary email column of
                // the resolved BoCode; otherwise nothing is written.
                if (!string.IsNullOrEmpty(oldEmail))
                {
                    string whereStr = " where  BoCode = @BoCode AND email = @OldEmail ";
                    // This overload takes a full select text, with the WHERE clause appended after
                    // the table name.
                    string email = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select email from " + ssFunctions.GetDbTableName("BoMast") + whereStr, new Dictionary<string, object>() { { "@BoCode", boCode }, { "@OldEmail", oldEmail } });
                    if (string.IsNullOrEmpty(email))
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { success = 0, message = "Old Email does not match!" });
                }

                // Loads the BoMast row for the resolved BoCode so its columns can be replaced in
                // memory and written back.
                ssDataFilter oBoFilter = new ssDataFilter();
                oBoFilter.TableName = "BoMast";
                oBoFilter.AddWhere("BoCode=@BoCode");

                var oBoMast = oBoFilter.getDataTable(new Dictionary<string, object>() { { "@BoCode", boCode } }, true);
                // Each column is replaced only when its key was supplied, so an omitted secEmail
                // or pEmail keeps its stored value.
                if (isJValueGiven(jContent["Email"])) oBoMast.ssReplace("email", newEmail);
                if (isJValueGiven(jContent["secEmail"])) oBoMast.ssReplace("sEmail", newSecEmail);
                if (isJValueGiven(jContent["pEmail"])) oBoMast.ssReplace("pEmail", newpEmail);

                // Changes are written only under this condition; without it, the replacements made
                // above are not saved.
                if (isJValueGiven(jContent["Email"])) oBoMast.ssUpdate();


                return Request.CreateResponse(HttpStatusCode.OK, new { success = 1, message = "Email updated Successfully" });
            }
            catch (Exception ex)
            {
                // Any exception, including a database error, yields 417 with only the exception
                // message as the body, unlike the success/message objects of the other responses.
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }


        }

    }
}
