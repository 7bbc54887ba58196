/*
 * Creates or updates a client's pending payment request in CHQREQUEST. Each validation problem is
 * appended to one message string instead of returning at the first, so one reply can list several
 * problems; any non-empty message yields status 0 with 200 OK. The UCC is resolved to a subcd
 * through DLMAST, and the bank account to a BANKCD through BKMAST, using the Primary account when
 * bankacno is blank. With no errors, an unpaid request for the same subcd and segment is
 * overwritten or a new row is appended, unless pendingUpdateNotAllow forbids changing an existing
 * one.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using System.Web.Security;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage AddPaymentRequest(dynamic jContent)
        {
            ssApiReturnData obj = new ssApiReturnData(1, "Payment Request Added Successfully in SharePro");
            String msg = "";
            try
            {
                // Segment must be SEC or COM, compared without regard to case, so "sec" passes and
                // is stored exactly as sent.
                String[] arrSeg = { "SEC", "COM" };

                String strSeg = JsonToString(jContent["segment"]);
                String strUcc = JsonToString(jContent["ucc"]);
                String userSubCd = "";
                // The request date and the entry dates come from the server clock through
                // GetServerDateTimeFox, not from the request, so the requestdate check below fails
                // only if that call returns empty.
                String strToday = ssFunctions.GetServerDateTimeFox(false);
                String strTmpReqDt = ssFunctions.GetServerDateTimeFox(true);
                String strAmt = JsonToString(jContent["amount"], TypeInt);
                String strIFSC = JsonToString(jContent["ifsc"]);
                String strBankAc = JsonToString(jContent["bankacno"]);
                String userBankCd = "";
                String strPendingUpdateNotAllow = JsonToString(jContent["pendingUpdateNotAllow"]);

                // The amount must be digits with an optional fractional part: "100.50" passes,
                // while "-5", "1e3" and "" fail. "0.00" matches the pattern but is below 0.01, so
                // it adds the minimum-amount message.
                if (Regex.Match(strAmt, "^([0-9]+)(\\.[0-9]+)?$").Success)
                {
                    if (Convert.ToDouble(strAmt) < 0.01)
                    {
                        msg += " Amount should be minimum Rs 0.01 !";
                    }
                }
                else
                {
                    msg += " Please provide valid amount !";
                }

                if (!arrSeg.Contains(strSeg, StringComparer.CurrentCultureIgnoreCase))
                {
                    msg += " Please provide valid segment! ( Security - SEC | Commodity - COM) !";
                }
                if (String.IsNullOrEmpty(strUcc.Trim()))
                {
                    msg += " Please provide valid ucc!";
                }
                else
                {
                    userSubCd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @ucc", new Dictionary<String, Object>()
                    {
                        {"@ucc" , strUcc }
                    });
                }
                if (String.IsNullOrEmpty(strTmpReqDt))
                {
                    msg += " Please provide requestdate (yyyy-MM-dd)!";
                }
                // userSubCd also stays empty when the UCC was blank, so a blank UCC adds both UCC
                // messages.
                if (String.IsNullOrEmpty(userSubCd))
                {
                    msg += " Please provide valid ucc! Client not exist!";
                }
                else
                {
                    // Without bankacno, both the code and the number of the Primary account are
                    // looked up, and strBankAc is overwritten so the stored AcNo matches that
                    // Primary row.
                    if (String.IsNullOrEmpty(strBankAc))
                    {
                        userBankCd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select BANKCD from " + ssFunctions.GetDbTableName("BKMAST") + " where SUBCD=@subcd and [TYPE] = 'Primary'", new Dictionary<String, Object>()
                        {
                            {"@subcd" , userSubCd }
                        });
                        strBankAc = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select ACNO from " + ssFunctions.GetDbTableName("BKMAST") + " where SUBCD=@subcd and [TYPE] = 'Primary'", new Dictionary<String, Object>()
                        {
                            {"@subcd" , userSubCd }
                        });
                    }
                    else
                    {
                        userBankCd = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select BANKCD from " + ssFunctions.GetDbTableName("BKMAST") + " where SUBCD=@subcd and ACNO=@bankacno", new Dictionary<String, Object>()
                        {
                            {"@subcd" , userSubCd },
                            {"@bankacno" , strBankAc }
                        });
                    }
                }
                // This check also fires when the client was not found, since userBankCd then stays
                // empty, and the message shows the account number as sent.
                if (String.IsNullOrEmpty(userBankCd))
                {
                    msg += $" Client bank account number [{strBankAc}] not exist!";
                }
                if (!String.IsNullOrEmpty(msg))
                {
                    obj = new ssApiReturnData(0, msg);
                }
                else
                {
                    // Only unpaid requests (lPayment=0) for this subcd and segment are loaded;
                    // when none exist a blank row is appended, otherwise the loaded row receives
                    // the new values.
                    ssDataFilter filter = new ssDataFilter() { TableName = "CHQREQUEST" };
                    filter.AddWhere("lPayment=0");
                    filter.AddWhere("SubCd=@subCd AND Segment=@segment");
                    ssDataTable dt = filter.getDataTable(new Dictionary<String, Object>()
                    {
                        {"@subCd" , userSubCd },
                        {"@segment" , strSeg }
                    }, true);
                    if (dt.Rows.Count == 0)
                    {
                        dt.ssAppendBlank();
                        obj = new ssApiReturnData(1, "Payment Request Added Successfully in SharePro");
                    }
                    else
                    {
                        // Only the exact text "True" or "1" blocks the update; any other value,
                        // including empty, lets the pending request be overwritten.
                        if (strPendingUpdateNotAllow == "True" || strPendingUpdateNotAllow == "1")
                        {
                            obj = new ssApiReturnData(0, "Pending Payment Request found, not allowed to update! For update set pendingUpdateNotAllow:0");
                            return Request.CreateResponse(HttpStatusCode.OK, obj, JsonMediaTypeFormatter.DefaultMediaType);
                        }
                        obj = new ssApiReturnData(1, "Pending Payment Request Updated Successfully in SharePro");
                    }
                    // LoginUser stores the UCC and LoginType is fixed to CLIENT; Date and both
                    // entry dates are the server values read at the start.
                    dt.ssReplace("SubCd", userSubCd);
                    dt.ssReplace("Segment", strSeg);
                    dt.ssReplace("Date", strTmpReqDt);
                    dt.ssReplace("LoginUser", strUcc);
                    dt.ssReplace("LoginType", "CLIENT");
                    dt.ssReplace("EntryDt", strToday);
                    dt.ssReplace("LoginEntryDt", strToday);
                    dt.ssReplace("Amount", strAmt);
                    dt.ssReplace("BankCd", userBankCd);
                    dt.ssReplace("AcNo", strBankAc);
                    dt.ssUpdate();
                }
                return Request.CreateResponse(HttpStatusCode.OK, obj, JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }
}
