/*
 * Handles an incoming fund-withdrawal or withdrawal-cancel request and answers with Accept or
 * Reject through createOdinResponse. updateOdinFW logs the raw request, validates date, account
 * and amount, and resolves the client and bank from the account number. It then reads pending
 * CHQREQUEST rows for that client as an updatable table. A cancel marks the matching pending rows
 * as rejected; any other request type appends a new pending row, but only when the client has none
 * pending. Each failed check and any exception returns a Reject.
 */
using Connect_DotNet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web.Http;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class IntegratedAPIController : ApiController
    {

        private HttpResponseMessage updateOdinFW(dynamic jContent, String userHostAddress)
        {
            try
            {
                string exPeriodictiy = CommonFunctions.JsonToString(jContent["ExchangePeriodictiy"]);
                string productName = CommonFunctions.JsonToString(jContent["ProductName"]);
                string clientId = CommonFunctions.JsonToString(jContent["ClientId"]);
                string groupId = CommonFunctions.JsonToString(jContent["GroupId"]);
                string dateTime = CommonFunctions.JsonToString(jContent["DateTime"]);
                string amount = CommonFunctions.JsonToString(jContent["Amount"], "Int");
                string transactionRefNo = CommonFunctions.JsonToString(jContent["TransactionRefNo"]);
                string status = CommonFunctions.JsonToString(jContent["Status"]);
                string fromAccNo = CommonFunctions.JsonToString(jContent["FromAccNo"]);
                string requestType = CommonFunctions.JsonToString(jContent["RequestType"]);
                string bankId = CommonFunctions.JsonToString(jContent["BankId"]);
                string reserved1 = CommonFunctions.JsonToString(jContent["Reserved1"]);
                string reserved2 = CommonFunctions.JsonToString(jContent["Reserved2"]);
                // The reference is set before SaveApiCallsRequestLog, so the IN log entry is keyed
                // by this request's transaction reference.
                reference = transactionRefNo;

                // Logging comes before any validation, so rejected and malformed requests are also
                // recorded with their full JSON body.
                hitTime = CommonFunctions.SaveApiCallsRequestLog(reference, "ODINFW", "IN", "", Request.RequestUri.AbsoluteUri, userHostAddress, Convert.ToString(jContent)); ;

                string[] segmentsToCheck = { "SEC", "COM" };
                string segment = CommonFunctions.JsonToString(jContent["segment"]);
                // The segment from the body is replaced by SEC unconditionally. The segment check
                // below therefore always passes, and every row is read and written under SEC.
                segment = "SEC"; // As Always be SEC - sent 12/02/2020 

                if (string.IsNullOrEmpty(dateTime))
                {
                    return createOdinResponse(jContent, "Reject", "dateTime missing!");
                }

                DateTime requestDate;
                // Accepts only a day-first date with slashes or dashes and a 24-hour time with
                // seconds, parsed culture-independently. A value without seconds or with a
                // two-digit year is rejected.
                if (!DateTime.TryParseExact(dateTime, new[] { "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out requestDate))
                {
                    return createOdinResponse(jContent, "Reject", "Invalid Date Format");
                }

                var _timeStamp = garvaNor.ssFunctions.GetServerDateTime(false);
              
                if (string.IsNullOrEmpty(fromAccNo))
                {
                    return createOdinResponse(jContent, "Reject", "fromAccNo missing");
                }

                // The pattern allows only unsigned decimals. "12.50" passes on to the minimum
                // check, while "0.001" passes the pattern but is below 0.01 and rejects. "-5",
                // "1e3", ".5" and an empty amount reject as invalid.
                if (Regex.Match(amount, @"^([0-9]+)(\.[0-9]+)?$").Success)
                {
                    if (Convert.ToDouble(amount) < 0.01)
                    {
                        return createOdinResponse(jContent, "Reject", "Amount should be minimum Rs 0.01!");
                    }
                }
                else
                {
                    return createOdinResponse(jContent, "Reject", "Please provide valid amount!");
                }

                if (!segmentsToCheck.Contains(segment, StringComparer.CurrentCultureIgnoreCase))
                {
                    return createOdinResponse(jContent, "Reject", "Please provide valid segment! ( Security - SEC | Commodity - COM) !");
                }

                string loginUser = "";
                // When a client id is given, it must map through the nse_alias of DLMAST to a
                // subcd, which is then handed to the bank lookup. With no client id, the lookup
                // gets an empty login user.
                if (!string.IsNullOrEmpty(clientId))
                {
                    loginUser = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @clientId ", new Dictionary<string, object>
                        {
                            {"@clientId", clientId }
                        });

                    if (string.IsNullOrEmpty(loginUser))
                    {
                        return createOdinResponse(jContent, "Reject", "This Client Id/UCC [" + clientId + "] not found in SharePro");
                    }
                }


                // The bank lookup returns one string whose fields are split on "####": element 0
                // is read as the client code, 1 as the bank code and 2 as the account number. An
                // empty result splits into one empty element and is rejected below before element
                // 1 is read.
                var bankAccountRow = CommonFunctions.getActiveClientBankByAcno(fromAccNo, loginUser);
                var bankAccountRowArray = bankAccountRow.Split(new string[] { "####" }, StringSplitOptions.None);
                loginUser = bankAccountRowArray[0];

                if (string.IsNullOrEmpty(loginUser))
                {
                    return createOdinResponse(jContent, "Reject", "Client Bank Acno - " + fromAccNo + " does not exists in SharePro");
                }

                var bankCd = bankAccountRowArray[1];
                var bankName = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("bankmast"), "DESCR", "BANKCD=@bankCd", new Dictionary<string, object>
                {
                    {"@bankCd", bankCd }
                });

                // The account number from the request is replaced by the one from the bank row,
                // and that value is what goes into a new request.
                fromAccNo = bankAccountRowArray[2];


                garvaNor.ssDataFilter Fltr = new garvaNor.ssDataFilter();
                Fltr.TableName = "CHQREQUEST";

                // lPayment=0 marks a request as still pending. A cancel narrows the match to
                // odinFW requests with the same amount and reference, while a new request looks at
                // every pending request of the client in the segment.
                string sWhere = "lPayment=0 AND SubCd=@subCd AND Segment=@segment ";
                if (requestType == "FWCancel")
                {
                    sWhere = sWhere + " AND gateway='odinFW' AND Amount=@amount AND transactionRefNo=@transactionRefNo ";
                }

                Fltr.AddWhere(sWhere);
                var dictionary = new Dictionary<string, object>();
                dictionary.Add("@subCd", loginUser);
                dictionary.Add("@segment", segment);
                dictionary.Add("@amount", amount);
                dictionary.Add("@transactionRefNo", transactionRefNo);


                // updatable: true lets the rows read here be changed or appended and then written
                // back by ssUpdate.
                garvaNor.ssDataTable dtPending = Fltr.getDataTable(dictionary, updatable: true);

                if (requestType == "FWCancel")
                {
                    if (dtPending.Rows.Count < 1)
                    {
                        return createOdinResponse(jContent, "Reject", "Pending Fund Withdrawal Request not found for Cancellation!");

                    }

                    // The cancel sets lPayment to 1 so the request no longer counts as pending,
                    // and records the server time and the Rejected action.
                    dtPending.ssReplace("EntryDt", _timeStamp);
                    dtPending.ssReplace("lPayment", 1);
                    dtPending.ssReplace("Action", "Rejected");
                    dtPending.ssUpdate();

                    return createOdinResponse(jContent, "Accept", "Fund Withdrawal Cancellation Success");
                }
                else
                {

                    // Only one pending request per client and segment is allowed, whatever its
                    // gateway or amount.
                    if (dtPending.Rows.Count > 0)
                    {
                        return createOdinResponse(jContent, "Reject", "Pending Payment Request found!");

                    }

                    dtPending.ssAppendBlank();
                    dtPending.ssReplace("SubCd", loginUser);
                    dtPending.ssReplace("Segment", segment);
                    // The request date is stored as yyyy-MM-dd, while EntryDt and LoginEntryDt
                    // take the server time read earlier.
                    dtPending.ssReplace("Date", requestDate.ToString("yyyy-MM-dd"));
                    // LoginUser keeps the client id as sent, which is empty when the request gave
                    // only an account number.
                    dtPending.ssReplace("LoginUser", clientId);
                    dtPending.ssReplace("LoginType", "CLIENT");
                    dtPending.ssReplace("EntryDt", _timeStamp);
                    dtPending.ssReplace("LoginEntryDt", _timeStamp);
                    dtPending.ssReplace("Amount", amount);
                    dtPending.ssReplace("BankCd", bankCd);
                    dtPending.ssReplace("AcNo", fromAccNo);

                    dtPending.ssReplace("transactionRefNo", transactionRefNo);
                    // The cancel path only finds rows whose gateway is the literal 'odinFW', so a
                    // later cancel of this row succeeds only if the value written here equals that
                    // text.
                    dtPending.ssReplace("gateway", odinFW);

                    dtPending.ssUpdate();

                    return createOdinResponse(jContent, "Accept", "Success");
                }


            }
            catch (Exception)
            {
                // Any exception, such as a bank row with too few "####" fields or a database
                // error, turns into a Reject with the bare text "Exception", and the exception
                // details are not passed on.
                return createOdinResponse(jContent, "Reject", "Exception");
            }
        }
    }
}
