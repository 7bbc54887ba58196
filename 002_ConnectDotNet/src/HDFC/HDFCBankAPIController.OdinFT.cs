/*
 * Handles an incoming Odin fund-transfer notice. It logs the raw request, checks the required
 * fields and the references for duplicates, and resolves client, bank, UCC, segment and trade
 * terminal from the master tables. It then inserts one LIVEDRCR row and posts a cash-receipt entry
 * to the application's own GenerateEntry.ssnp service. Every outcome, exceptions included, is
 * answered through createOdinResponse, which echoes the request with resStatus and resMsg added
 * and logs it under the reference field set here. The inserted row is looked up again by bank
 * reference and gateway, first to store the posted JSON and then to store either the accounts flag
 * or the reject text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using garvaNor;
using static Connect_DotNet.ssConnApp;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

namespace Connect_DotNet.HDFC
{
    public partial class HDFCBankAPIController : ApiController
    {
        #region Odin FT 
        /// <summary>
        /// Returns Accept only when the row was inserted and the entry service answered exactly
        /// "Success:". Every other path returns Reject with the reason in resMsg.
        /// </summary>
        private HttpResponseMessage updateOdinFT(dynamic jContent, string userHostAddress)
        {
            
            string returnResponse = "";

            try
            {
                // The odinFT value becomes the gateway column and scopes both duplicate checks.
                // Rows from other gateways that carry the same reference therefore never count as
                // duplicates.
                string gateway = odinFT;


                // HDFC FT Fields
                string exchange_periodictity = CommonFunctions.JsonToString(jContent["ExchangePeriodictiy"]);
                string product_name = CommonFunctions.JsonToString(jContent["ProductName"]);
                string client_id = CommonFunctions.JsonToString(jContent["ClientId"]);
                string group_id = CommonFunctions.JsonToString(jContent["GroupId"]);
                string DateTime = CommonFunctions.JsonToString(jContent["DateTime"]);
                string Amount = CommonFunctions.JsonToString(jContent["Amount"]);
                string ServiceCharge = CommonFunctions.JsonToString(jContent["ServiceCharge"]);
                string TransactionRefNo = CommonFunctions.JsonToString(jContent["TransactionRefNo"]);
                string BankRefNo = CommonFunctions.JsonToString(jContent["BankRefNo"]);
                string Status = CommonFunctions.JsonToString(jContent["Status"]);
                string InbRefNo = CommonFunctions.JsonToString(jContent["InbRefNo"]);
                string CURRENCY = CommonFunctions.JsonToString(jContent["CURRENCY"]);
                string UPIID = CommonFunctions.JsonToString(jContent["UPIID"]);
                string UpiOrderId = CommonFunctions.JsonToString(jContent["UpiOrderId"]);
                string ProductType = CommonFunctions.JsonToString(jContent["ProductType"]);
                string FromAccNo = CommonFunctions.JsonToString(jContent["FromAccNo"]);
                string ToAccNo = CommonFunctions.JsonToString(jContent["ToAccNo"]);
                string TransactionType = CommonFunctions.JsonToString(jContent["TransactionType"]);
                string ResponseMessage = CommonFunctions.JsonToString(jContent["ResponseMessage"]);
                string Description = CommonFunctions.JsonToString(jContent["Description"]);
                string BankId = CommonFunctions.JsonToString(jContent["BankId"]);
                string Reserved1 = CommonFunctions.JsonToString(jContent["Reserved1"]);
                string Reserved2 = CommonFunctions.JsonToString(jContent["Reserved2"]);
                string Reserved3 = CommonFunctions.JsonToString(jContent["Reserved3"]);
                string Reserved4 = CommonFunctions.JsonToString(jContent["Reserved4"]);
                string Reserved5 = CommonFunctions.JsonToString(jContent["Reserved5"]);

                // This must be set before any createOdinResponse call, because that method's
                // response log reads this field. The value returned by the SaveApiCallsRequestLog
                // call that follows is kept in returnResponse and passed as the serverDateTime
                // argument of every reply.
                reference = TransactionRefNo;

                // Save API request String
                returnResponse = CommonFunctions.SaveApiCallsRequestLog(reference, "ODINFT", "IN", "", Request.RequestUri.AbsoluteUri, userHostAddress, Convert.ToString(jContent));

                #region REJECT
                // Nothing assigns this, so the posted entry always carries an empty CheqNo.
                string CheqCrNo = "";

                // Required fields are checked in this order, and the first empty one names the
                // reject reason. DateTime and Amount are not checked here; a bad value in either
                // fails later during parsing.
                if (string.IsNullOrEmpty(TransactionRefNo))
                {
                    return createOdinResponse(jContent, "Reject", "TransactionRefNo missing", returnResponse);
                }

                #region  VALIDATION

                else if (string.IsNullOrEmpty(FromAccNo))
                {
                    return createOdinResponse(jContent, "Reject", "FromAccNo missing", returnResponse);
                }
                else if (string.IsNullOrEmpty(ToAccNo))
                {
                    return createOdinResponse(jContent, "Reject", "ToAccNo missing", returnResponse);
                }
                else if (string.IsNullOrEmpty(BankRefNo))
                {
                    return createOdinResponse(jContent, "Reject", "BankRefNo missing", returnResponse);
                }

                // The text must match dd/MM/yyyy HH:mm:ss exactly, with two-digit day and month
                // and 24-hour time. Anything else throws FormatException and ends in the outer
                // catch with resMsg "Exception". CheqDt keeps only the date part, in the same
                // day-first form.
                global::System.DateTime transactionDate = global::System.DateTime.ParseExact(DateTime, "dd/MM/yyyy HH:mm:ss", global::System.Globalization.CultureInfo.InvariantCulture);
                string CheqDt = transactionDate.ToString("dd/MM/yyyy");

                // If RefNo NOT blank
                string strCo;
                string ucc, strSegment, exchangeSegment, tradeTerminal, bankCode, bankName;
               
                // First duplicate check: is there already a row for this gateway whose mer_txnid
                // equals TransactionRefNo? The insert below repeats the check on bank_txnid, so
                // both references must be new.
                string requestResponse = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select mer_txnid from " + garvaNor.ssFunctions.GetDbTableName("LIVEDRCR") + " where mer_txnid = @transactionRefNo AND gateway = @gateway", new Dictionary<string, object>()
                {
                    { "@transactionRefNo", TransactionRefNo },
                    {"@gateway",gateway }
                });
                if (!string.IsNullOrEmpty(requestResponse))
                {
                    return createOdinResponse(jContent, "Reject", "Duplicate entry", returnResponse);
                }
                else
                {
                    string clientBankAcno = FromAccNo;
                    string brokerBankAcno = ToAccNo;

                    // The lookup result is split on "####" into sub-broker code, bank code and
                    // account number. An empty first part means there is no active client bank. A
                    // non-empty first part with fewer than three parts throws and lands in the
                    // outer catch.
                    string strValidateClientBank = CommonFunctions.getActiveClientBankByAcno(clientBankAcno);
                    string[] strTmp = strValidateClientBank.Split(new[] { "####" }, StringSplitOptions.None);
                    string subBrok = strTmp[0];

                    // If Client Bank Info Not Found
                    if (string.IsNullOrEmpty(subBrok))
                    {
                        return createOdinResponse(jContent, "Reject", "Client Bank Acno - " + clientBankAcno + " does not exists in SharePro", returnResponse);
                    }
                    bankCode = strTmp[1];

                    bankName = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("bankmast"), "DESCR", "BANKCD=@bankCd", new Dictionary<string, object>()
                    {
                        { "@bankCd", bankCode }
                    });
                    // The account number stored and posted from here on is the one returned by the
                    // lookup, not FromAccNo as received.
                    clientBankAcno = strTmp[2];

                    // Validate Sub-Broker Code
                    ucc = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "nse_alias", "subcd = @subCd ", new Dictionary<string, object>()
                    {
                        { "@subCd", subBrok }
                    });
                    // This returns TT and EXCHANGE joined by "####". The UCC looked up just above
                    // is only checked after this broker lookup.
                    string brokerDetails = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("MASTMSFILE"), "(TT +'####'+ EXCHANGE)", "ACNO = @brokerBankAcno ", new Dictionary<string, object>()
                    {
                        { "@brokerBankAcno", brokerBankAcno }
                    });


                    // Bank not found
                    if (string.IsNullOrEmpty(brokerDetails))
                    {

                        return createOdinResponse(jContent, "Reject", "Broker Bank Acno - " + brokerBankAcno + " does not exists in SharePro", returnResponse);
                    }


                    // Example: "A####B+C" gives tradeTerminal "A" and exchangeSegment "B". Only
                    // the text before the first '+' of the exchange part is kept.
                    string[] strBrokerDetails = brokerDetails.Split(new[] { "####" }, StringSplitOptions.None);
                    tradeTerminal = strBrokerDetails[0].Trim();
                    exchangeSegment = strBrokerDetails[1].Trim().Split('+')[0].Trim();
                    // Get Company
                    strCo = !string.IsNullOrEmpty(exchangeSegment) ? ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"), "CO", "system = @Segment ", new Dictionary<string, object>()
                    {
                        {"@Segment",exchangeSegment }
                    }) : "01";
                    // When a segment was found, the company was taken from COLIST for that system.
                    // Without a segment, company "01" is assumed and the segment becomes the
                    // system of company "01".
                    exchangeSegment = !string.IsNullOrEmpty(exchangeSegment) ? exchangeSegment : ssConnApp.oApp.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("COLIST"), "system", "CO = '01' ");

                    // UCC not found
                    if (string.IsNullOrEmpty(ucc))
                    {

                        return createOdinResponse(jContent, "Reject", "UCC not found in SharePro", returnResponse);
                    }
                    // segment not found
                    else if (string.IsNullOrEmpty(exchangeSegment))
                    {

                        return createOdinResponse(jContent, "Reject", "Segment not found in SharePro", returnResponse);
                    }
                    // If tradeTerminal not found
                    else if (string.IsNullOrEmpty(tradeTerminal))
                    {
                        // An empty trade terminal is reported with the same text as a missing
                        // broker account.
                        return createOdinResponse(jContent, "Reject", "Broker Bank Acno - " + brokerBankAcno + " does not exists in SharePro", returnResponse);
                    }

                    try
                    {
                        // The insert runs only if no row already has this bank reference for the
                        // gateway. gw_txnid and mer_txnid both receive TransactionRefNo. The row
                        // is marked with lSuccess 1 and lFrontEnd 1 and timestamped with the
                        // database server's GETDATE().
                        string qry = "IF NOT EXISTS \n" +
                                    "(   SELECT  1\n" +
                                    "        FROM    " + ssConnApp.oApp.cDbName + "..LIVEDRCR\n" +
                                    "        WHERE   bank_txnid = @bankRefNo \n" +
                                    "        AND gateway = @gateway\n" +
                                    "    )\n" +
                                    "    BEGIN\n" +
                                    "        INSERT " + ssConnApp.oApp.cDbName + "..LIVEDRCR \n" +
                                    "            (co,segment,date,subcd,clientcode,bankcd,acno,gateway,gw_txnid,mer_txnid,bank_txnid,bank_name,Amount,PayMode,lSuccess,SuccessDTTm,lFrontEnd)\n" +
                                    "        VALUES \n" +
                                    "            (@Co,@Segment,@dtTransactionDate,@subCd,@UCC,@bankCd,@AcNo,@gateway,@transactionRefNo, @transactionRefNo,@bankRefNo,@bankName,@amount,@transactionType,1,GETDATE(),1)\n" +
                                    "    END;";

                        // The command runs on the database engine's shared connection. Amount and
                        // TransactionType are bound as the strings received.
                        SqlCommand datacmd = new SqlCommand(qry, ssConnApp.oApp.oDbEngine.oConnection);
                        datacmd.Parameters.AddWithValue("@Co", strCo);
                        datacmd.Parameters.AddWithValue("@Segment", exchangeSegment);
                        datacmd.Parameters.AddWithValue("@dtTransactionDate", transactionDate);
                        datacmd.Parameters.AddWithValue("@subCd", subBrok);
                        datacmd.Parameters.AddWithValue("@UCC", ucc);
                        datacmd.Parameters.AddWithValue("@bankCd", bankCode);
                        datacmd.Parameters.AddWithValue("@AcNo", clientBankAcno);
                        datacmd.Parameters.AddWithValue("@gateway", gateway);
                        datacmd.Parameters.AddWithValue("@transactionRefNo", TransactionRefNo);
                        datacmd.Parameters.AddWithValue("@bankRefNo", BankRefNo);
                        datacmd.Parameters.AddWithValue("@bankName", bankName);
                        datacmd.Parameters.AddWithValue("@amount", Amount);
                        datacmd.Parameters.AddWithValue("@transactionType", TransactionType);
                        int rowsAffected = datacmd.ExecuteNonQuery();

                        // When the IF NOT EXISTS branch is skipped, no row is affected and the
                        // count is below 1, so the request is answered as a duplicate.
                        if (rowsAffected < 1)
                        {
                            return createOdinResponse(jContent, "Reject", "Duplicate entry", returnResponse);
                        }
                    }
                    catch (Exception)
                    {
                        // Any database error raised by the insert becomes a reject with this fixed
                        // text.
                        return createOdinResponse(jContent, "Reject", "Exception when inserting data..", returnResponse);
                    }

                    #region  WRITE DATA FROM HDFC TO ODIN
                    // Post data from ODIN CASH RECEIPT
                    string paymentType = "R";
                    // Example: TransactionType "NEFT" gives the narration "Being Payment Received
                    // - (NEFT)".
                    string paymentNarration = "Being Payment Received";
                    if (!string.IsNullOrEmpty(TransactionType)) paymentNarration += " - (" + TransactionType + ")";
                    string paymentLineNarration = Description;
                    // TransactionRefNo is always non-empty at this point, so the line narration
                    // always ends with the reference in brackets. An empty Description makes it
                    // start with " - ".
                    if (!string.IsNullOrEmpty(TransactionRefNo)) paymentLineNarration += " - Odin Transaction Reference number (" + TransactionRefNo + ")";

                    string instrumentDate = CheqDt;

                    // Call Web Service
                    string defaultUrl = oApp.cRootUrl + "/GenerateEntry.ssnp";
                    string apiKey = "YOUR_API_KEY";
                    string addParams = "?apikey=" + apiKey + "&data=CASHBANK";
                    addParams += "&gateway=" + gateway;
                    // Example: with gateway G, the URL becomes cRootUrl +
                    // "/GenerateEntry.ssnp?apikey=" + key + "&data=CASHBANK&gateway=G".
                    string postUrl = defaultUrl + addParams;

                    NameValueCollection collection = new NameValueCollection();
                    string strREquestedFromUrl = oApp.cRootUrl;
                    // Amount is parsed with the invariant culture and NumberStyles.Float. So
                    // "1500.50" gives 1500.50, but "1,500.50" throws, because thousands separators
                    // are not allowed. That throw lands in the outer catch after the LIVEDRCR row
                    // has already been inserted.
                    JObject postData = new JObject
                    {
                        { "Segment", exchangeSegment },
                        { "TT", tradeTerminal },
                        { "PR", paymentType },
                        { "Vrdt", CheqDt },
                        { "Narr", paymentNarration },
                        { "LineNarr", paymentLineNarration },
                        { "UCC", ucc },
                        { "Amount", decimal.Parse(Amount, NumberStyles.Float, CultureInfo.InvariantCulture) },
                        { "AcNo", clientBankAcno },
                        { "CheqNo", CheqCrNo },
                        { "CheqDt", instrumentDate },
                        { "gateway", gateway },
                        { "bankRef", BankRefNo }
                    };
                    // Compact JSON text. The same string is stored in apiRequest and sent as the
                    // JsonData form field.
                    string strPost = postData.ToString(Formatting.None);

                    // Save request to table
                    garvaNor.ssDataFilter oDataFilter = null;
                    garvaNor.ssDataTable oDataTable = null;
                    // Loads the row just inserted, using the same bank reference and gateway pair
                    // the insert used for its existence check.
                    oDataFilter = new garvaNor.ssDataFilter();
                    oDataFilter.TableName = "livedrcr";
                    oDataFilter.AddWhere("bank_txnid = @bankRefNo AND gateway = @gateway");
                    oDataTable = oDataFilter.getDataTable(new Dictionary<string, object>()
                    {
                        {"@bankRefNo",BankRefNo },
                        {"@gateway",gateway }
                    }, true);
                    oDataTable.ssReplace("apiRequest", strPost);
                    try
                    {
                        // A failure to store apiRequest is swallowed, so the entry is still
                        // posted.
                        oDataTable.ssUpdate();
                    }
                    catch (Exception)
                    {
                        
                    }
                    collection.Add("JsonData", strPost);
                    // The reply text from this post decides the outcome below.
                    string responseFromServer = CommonFunctions.PostForm(postUrl, collection);

                    // The row is loaded again into a fresh table before the second update.
                    oDataFilter = new garvaNor.ssDataFilter();
                    oDataFilter.TableName = "livedrcr";
                    oDataFilter.AddWhere("bank_txnid = @bankRefNo AND gateway = @gateway");
                    oDataTable = oDataFilter.getDataTable(new Dictionary<string, object>()
                    {
                        {"@bankRefNo",BankRefNo },
                        {"@gateway",gateway }
                    }, true);
                    // Only the exact text "Success:", after trimming surrounding whitespace,
                    // counts as success; it sets lAccounts on the row.
                    if (responseFromServer.Trim() == "Success:")
                    {
                        oDataTable.ssReplace("lAccounts", true);
                        oDataTable.ssUpdate();
                        return createOdinResponse(jContent, "Accept", "Success", returnResponse);
                    }
                    else
                    {
                        // Save response to table
                        oDataTable.ssReplace("response", "Technical Reject: " + responseFromServer);
                        // Any other reply is stored in the response column prefixed with
                        // "Technical Reject: ", while the caller only sees "Technical Reject". The
                        // row stays inserted with lSuccess 1.
                        oDataTable.ssUpdate();

                        return createOdinResponse(jContent, "Reject", "Technical Reject", returnResponse);
                    }
                    #endregion
                }
                #endregion


                #endregion
            }
            catch (Exception exception)
            {
                // Catches anything not handled above, such as an unparseable date, a short lookup
                // result or a bad Amount, and answers with a generic reject.
                return createOdinResponse(jContent, "Reject", "Exception", returnResponse);
            }
        }
        #endregion
    }
}
