/*
 * Adds a bank account row to BKMAST for one client, found by SUBCD or, when that is blank, by
 * matching the UCC against DLMAST.nse_alias. The request fields are checked one after another, and
 * the first failing check returns 400 with StatusID 0. Only after every check passes does the
 * method optionally delete an old account, insert the new row through an ssDataFilter/ssDataTable
 * pair, and possibly demote other rows to Secondary. All queries share
 * ssConnApp.oApp.oDbEngine.oConnection, and any exception becomes a 417 carrying the exception
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web;
using garvaNor;
using System.Data.SqlClient;
using Microsoft.Owin;
using static garvaNor.ssFunctions;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Net.Http.Formatting;
using TalmeDex;
using Microsoft.CSharp;
using System.Xml.Serialization;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        [HttpPost]
        [ActionName("SAddbankaccount")]
        private HttpResponseMessage AddBankAccount(dynamic jContent)
        {
            try
            {
                // Text fields are trimmed so that whitespace-only values count as empty in the
                // IsNullOrEmpty checks below; the bIsPrimary and bIsDeleteOldAc flags are read as
                // booleans and later compared with "1".
                string sBankcd = (JsonToString(jContent["SUBCD"])).Trim();
                string nseUcc = (JsonToString(jContent["UCC"])).Trim();

                string IFSC = (JsonToString(jContent["IFSC"])).Trim();
                string MICR = (JsonToString(jContent["MICR"])).Trim();
                string sAcType = (JsonToString(jContent["AcType"])).Trim();
                string sAcno = (JsonToString(jContent["Acno"])).Trim();
                string sClientName = (JsonToString(jContent["ClientName"])).Trim();
                string sPrimary = JsonToString(jContent["bIsPrimary"], TypeBoolean);
                string sDelete = JsonToString(jContent["bIsDeleteOldAc"], TypeBoolean);
                string OldAC = (JsonToString(jContent["OldAcno"])).Trim();
                // A blank SUBCD is replaced by the subcd found for the UCC; if both are blank, or
                // the UCC has no DLMAST row, the request ends here.
                if (String.IsNullOrEmpty(sBankcd))
                {
                    if (String.IsNullOrEmpty(nseUcc))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusID = 0, Status = "Does not provide UCC or SUBCD! Please pass any one!" });
                    }
                    else
                    {
                        sBankcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @ucc", new Dictionary<string, object> { { "@ucc", nseUcc } });
                        if (String.IsNullOrEmpty(sBankcd))
                        {
                            return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusID = 0, Status = "UCC does not exist!" });
                        }

                    }


                }
                // The DLMAST description serves both as the existence check for the subcd and as
                // the ClientName used further down when the request gives none.
                string bankName = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "DESCR", "subcd = @subcd ", new Dictionary<string, object> { { "@subcd", sBankcd } }).Trim();

                if (String.IsNullOrEmpty(bankName))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusID = 0, Status = "SUBCD does not exist!" });
                }
                if (String.IsNullOrEmpty(IFSC))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusID = 0, Status = "IFSC of Bank Account is compulsory!" });
                }

                // Without a MICR the bank is matched on IFSC (the RTGS column) alone, otherwise on
                // IFSC and MICRNO together; @MICR is always supplied but is only referenced in the
                // second form.
                string Bankcd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BANKMAST"), "BANKCD", String.IsNullOrEmpty(MICR) ? "RTGS = @IFSC " : "RTGS = @IFSC AND MICRNO = @MICR ", new Dictionary<string, object> { { "@IFSC", IFSC }, { "@MICR", MICR } }).Trim();

                if (String.IsNullOrEmpty(Bankcd))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusID = 0, Status = "Bank with IFSC - " + IFSC + " AND MICR - " + MICR + " does not exists in SharePro!" });
                }
                // The comparison is exact and case-sensitive, so after trimming "Savings " passes
                // but "savings" is rejected.
                if (sAcType != "Savings" && sAcType != "Current" && sAcType != "PIS A/c" && sAcType != "NRO A/c" && sAcType != "Others")
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusID = 0, Status = "Bank Acc Type must be in Savings, Current, PIS A/c, Others !" });
                }

                if (String.IsNullOrEmpty(sAcno))
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusID = 0, Status = "Acno of Bank Account is compulsory!" });

                }
                // When deleting by an explicit OldAcno, that account must already exist for this
                // subcd, so a mistyped old number fails before anything is changed.
                if (sDelete == "1" && !String.IsNullOrEmpty(OldAC))
                {
                    string OldCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BKMAST"), "BANKCD", "subcd = @SUBCD AND ACNO=@OldAcno", new Dictionary<string, object> { { "@SUBCD", sBankcd }, { "@OldAcno", OldAC } }).Trim();
                    if (String.IsNullOrEmpty(OldCode))
                    {
                        return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusID = 0, Status = "OldAcno - " + OldAC + " does not exists in SharePro!" });
                    }

                }
                // Checked before the delete, so that a refused request keeps the old account; the account
                // that the delete removes is no duplicate.
                bool bAcNoAvailable = !String.IsNullOrEmpty(ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BKMAST"), "BANKCD", "subcd = @SUBCD and ACNO=@Acno and BANKCD=@BANKCD" + (sDelete != "1" ? "" : !String.IsNullOrEmpty(OldAC) ? " and ACNO<>@OldAcno" : " and isnull([TYPE],'')<>'Primary'"), new Dictionary<string, object> { { "@SUBCD", sBankcd }, { "@Acno", sAcno },{ "@BANKCD", Bankcd }, { "@OldAcno", OldAC } }).Trim());
                // The duplicate test matches subcd, account number and bank code together; e.g.
                // with bIsDeleteOldAc=1 and no OldAcno, an existing Primary row with the same
                // number is ignored because the delete below removes every Primary row.
                if (bAcNoAvailable)
                {
                    return Request.CreateResponse(HttpStatusCode.BadRequest, new { StatusID = 0, Status = "Bank Account already exist!" });
                }
                if (sDelete == "1")
                {
                    // With an OldAcno only that account is deleted; without one, all Primary rows
                    // of the client go, so no Primary remains before the insert. @OldAcno is added
                    // even when the SQL does not use it.
                    string cDeleteSql = "delete " + ssConnApp.oApp.cDbName + "..BKMAST where  subcd = @SUBCD AND " + (!String.IsNullOrEmpty(OldAC) ? "ACNO=@OldAcno" : "[TYPE]='Primary'");
                    SqlCommand deleteCommand = new SqlCommand(cDeleteSql, ssConnApp.oApp.oDbEngine.oConnection);
                    deleteCommand.Parameters.AddWithValue("@SUBCD", sBankcd);
                    deleteCommand.Parameters.AddWithValue("@OldAcno", OldAC);
                    deleteCommand.ExecuteNonQuery();
                }
                
                if (String.IsNullOrEmpty(sClientName))
                {
                    sClientName = bankName;
                }
                // The type requested by bIsPrimary is overridden when the client has no Primary
                // row after the delete; e.g. a client with no accounts gets the new one as Primary
                // even if bIsPrimary is false.
                string sBkType = (sPrimary == "1") ? "Primary" :  "Secondary";
                string sPrimaryBank = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("BKMAST"), "BANKCD", "subcd = @SUBCD and [TYPE]='Primary'", new Dictionary<string, object> { { "@SUBCD", sBankcd } }).Trim();
                if (String.IsNullOrEmpty(sPrimaryBank))
                {
                    sBkType = "Primary";
                }
              
                // The 1=2 filter matches no rows, so the table carries only BKMAST's columns; one
                // blank row is appended, filled by column name and written by ssUpdate.
                ssDataFilter dtFilter = new ssDataFilter();
                dtFilter.TableName = "BKMAST";
                dtFilter.AddWhere("1=2");
                ssDataTable dtBkMast = dtFilter.getDataTable(true);

                dtBkMast.ssAppendBlank();

                dtBkMast.ssReplace("TYPE", sBkType);
                dtBkMast.ssReplace("SUBCD", sBankcd);
                dtBkMast.ssReplace("BANKCD", Bankcd);
                dtBkMast.ssReplace("ACNO", sAcno);
                dtBkMast.ssReplace("CLIENTNAME", sClientName);
                dtBkMast.ssReplace("ACTYPE", sAcType);
                dtBkMast.ssUpdate();
                // If a Primary already existed and the new row is Primary, rows of this client
                // that have the old primary's bank code and a different account number are set to
                // Secondary; rows under other bank codes are not touched.
                if (!String.IsNullOrEmpty(sPrimaryBank) && sBkType == "Primary")
                {
                    string sQueryToUpadteToSecondary = "Update " + ssConnApp.oApp.cDbName + "..BKMAST set [TYPE]=@TYPE where  subcd = @SUBCD and BANKCD=@BANKCD and ACNO<>@ACNO";

                    SqlCommand SC_UpdateToSecondary = new SqlCommand(sQueryToUpadteToSecondary, ssConnApp.oApp.oDbEngine.oConnection);
                    SC_UpdateToSecondary.Parameters.AddWithValue("@TYPE", "Secondary");
                    SC_UpdateToSecondary.Parameters.AddWithValue("@SUBCD", sBankcd);
                    SC_UpdateToSecondary.Parameters.AddWithValue("@BANKCD", sPrimaryBank);
                    SC_UpdateToSecondary.Parameters.AddWithValue("@ACNO", sAcno);
                    SC_UpdateToSecondary.ExecuteNonQuery();
                }
                return Request.CreateResponse(HttpStatusCode.OK, new { StatusID = 1, Status = sBkType + " Bank Account inserted Successfully" });
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }

    }
}
