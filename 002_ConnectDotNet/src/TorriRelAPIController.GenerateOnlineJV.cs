/*
 * Records a successful online payment as one row in the livedrcr table, after validating the JSON
 * request and resolving client, bank and company details from the database. Request fields are
 * read as strings, and references, amount, gateway and pay mode are checked. The ucc is mapped to
 * a subcd through DLMAST, the debit account is resolved to client, bank and account, and the
 * system is resolved to a company code through COLIST. A lookup on bank reference plus gateway,
 * and a duplicate-key catch on insert, make a repeated post answer as a successful duplicate
 * instead of inserting twice.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web.Http;
using garvaNor;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        /// <summary>
        /// Returns status 1 with OK when the row is saved or is a duplicate, and status 0 with
        /// BadRequest for every validation failure or exception.
        /// </summary>
        private HttpResponseMessage generateOnlineJV(dynamic jContent)
        {
            try
            {
                //Input Parameters
                string gateway = Convert.ToString(CommonFunctions.JsonToString(jContent["gateway"]));
                string ucc = Convert.ToString(CommonFunctions.JsonToString(jContent["ucc"]));
                string system = Convert.ToString(CommonFunctions.JsonToString(jContent["system"]));
                string dateTime = Convert.ToString(CommonFunctions.JsonToString(jContent["dateTime"]));
                string amount = Convert.ToString(CommonFunctions.JsonToString(jContent["amount"]));
                string merchantRefNo = Convert.ToString(CommonFunctions.JsonToString(jContent["merchantRefNo"]));
                string gatewayRefNo = Convert.ToString(CommonFunctions.JsonToString(jContent["gatewayRefNo"]));
                string bankRefNo = Convert.ToString(CommonFunctions.JsonToString(jContent["bankRefNo"]));
                string upiId = Convert.ToString(CommonFunctions.JsonToString(jContent["upiId"]));
                string fromAccNo = Convert.ToString(CommonFunctions.JsonToString(jContent["fromAccNo"]));
                string toAccNo = Convert.ToString(CommonFunctions.JsonToString(jContent["toAccNo"]));
                string payMode = Convert.ToString(CommonFunctions.JsonToString(jContent["payMode"]));

                //Check Input Parameters
                if (string.IsNullOrEmpty(bankRefNo))
                    return createJsonResponse("bankRefNo missing", 0, HttpStatusCode.BadRequest);

                // Missing merchant and gateway references fall back to bankRefNo, so all three
                // transaction ids are filled in the stored row.
                if (string.IsNullOrEmpty(merchantRefNo))
                    merchantRefNo = bankRefNo;

                if (string.IsNullOrEmpty(gatewayRefNo))
                    gatewayRefNo = bankRefNo;

                if (string.IsNullOrEmpty(fromAccNo))
                    return createJsonResponse("FromAccNo missing", 0, HttpStatusCode.BadRequest);

                // Accepts only plain digits with an optional fraction, so "100.50" passes while
                // "-5", ".5", "1,000", "1e3" and an empty string fail. "0.001" matches but then
                // fails the 0.01 minimum.
                Regex regex = new Regex(@"^([0-9]+)(\.[0-9]+)?$");
                Match match = regex.Match(amount);
                if (match.Success)
                {
                    if (Convert.ToDouble(amount) < 0.01)
                    {
                        return createJsonResponse("Amount should be minimum Rs 0.01 !", 0, HttpStatusCode.BadRequest);
                    }
                }
                else
                {
                    return createJsonResponse("Please provide valid amount !", 0, HttpStatusCode.BadRequest);
                }

                // An empty dateTime uses server local time. Otherwise the exact "dd/MM/yyyy
                // HH:mm:ss" form is required, and any other form throws into the outer catch.
                DateTime date = string.IsNullOrEmpty(dateTime) ? DateTime.Now : DateTime.ParseExact(dateTime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                // Comparison is exact and case-sensitive, so "razor" or "Atom" is rejected.
                if (!"RAZOR,RazorPay,ATOM".Split(',').Contains(gateway))
                    return createJsonResponse("Payment Gateway must be in RAZOR, ATOM ", 0, HttpStatusCode.BadRequest);

                if (string.IsNullOrEmpty(payMode))
                    payMode = "Net Banking";

                // An omitted payMode already defaulted to "Net Banking" above, so only a non-empty
                // wrong value fails here.
                if (!"Debit Card,Net Banking,UPI".Split(',').Contains(payMode))
                    return createJsonResponse("payMode must be in Debit Card, Net Banking, UPI ", 0, HttpStatusCode.BadRequest);

                // RAZOR is normalised to RazorPay so the duplicate lookup and the stored gateway
                // use one spelling for both inputs.
                gateway = gateway == "RAZOR" ? "RazorPay" : gateway;
                string fromAcno = fromAccNo;
                string toAcno = toAccNo;
                string clientCdCode = ""; ;
                // Without a ucc, clientCdCode stays empty and the account lookup below gets an
                // empty client code.
                if (!string.IsNullOrEmpty(ucc))
                    clientCdCode = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "subcd", "nse_alias = @ucc",
                    new Dictionary<string, object>
                    {
                        { "@ucc", ucc }
                    });

                if (!string.IsNullOrEmpty(ucc) && string.IsNullOrEmpty(clientCdCode))
                    return createJsonResponse("ucc not found in SharePro", 0, HttpStatusCode.BadRequest);

                string bsrCode = CommonFunctions.getActiveClientBankByAcno(fromAcno, clientCdCode);

                // The lookup result is split on "####" into client subcd, bank code and account
                // number. A result with fewer parts makes the indexing below throw into the outer
                // catch.
                string[] res = bsrCode.Split(new string[] { "####" }, StringSplitOptions.None);

                string clientCode = res[0];
                if (string.IsNullOrEmpty(clientCode))
                    return createJsonResponse("Client Bank Acno - " + fromAcno + " does not exists in SharePro", 0, HttpStatusCode.BadRequest);

                string bankCode = res[1];
                string bankName = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("bankmast"), "DESCR", "BANKCD = @bankCd",
                   new Dictionary<string, object>
                   {
                        { "@bankCd", bankCode }
                   });

                // The account number stored in the row is the one returned by the lookup, not the
                // raw request value.
                fromAcno = res[2];
                // Reverse lookup from subcd to nse_alias. This gives the clientcode column, which
                // is required even when the caller sent no ucc.
                string clientCode1 = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "nse_alias", "subcd = @subcd",
                   new Dictionary<string, object>
                   {
                        { "@subcd", clientCode }
                   });

                if (string.IsNullOrEmpty(clientCode1))
                    return createJsonResponse("UCC not found in SharePro", 0, HttpStatusCode.BadRequest);

                // With no system, company "01" is used and its system name is fetched below. A
                // system that is given but not found in COLIST yields an empty co and is rejected.
                string co = "01";
                if (!string.IsNullOrEmpty(system))
                    co = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"), "co", "system = @system",
                       new Dictionary<string, object>
                       {
                        { "@system", system }
                       });

                if (string.IsNullOrEmpty(co))
                    return createJsonResponse("system - " + system + " does not exists in SharePro", 0, HttpStatusCode.BadRequest);

                if (string.IsNullOrEmpty(system))
                    system = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"), "system", "co = @co",
                       new Dictionary<string, object>
                       {
                        { "@co", co }
                       });

                CommonFunctions.createUXliveDrCr();
                garvaNor.ssDataFilter dataFilter = new garvaNor.ssDataFilter();
                dataFilter.TableName = "livedrcr";
                dataFilter.AddWhere("bank_txnid = @bankRefNo AND gateway = @gateway");
                // The same table object that returns any existing rows for this bank reference and
                // gateway is reused to append the new row. ssUpdate then writes that appended row.
                ssDataTable sdtLiveDrCr = dataFilter.getDataTable(new Dictionary<string, object>
                           {
                                { "@bankRefNo", bankRefNo },
                                { "@gateway", gateway }
                           }, true);

                // A duplicate reports status 1 with OK, so a caller retrying the same payment sees
                // success.
                if (sdtLiveDrCr.Rows.Count > 0)
                    return createJsonResponse("Duplicate entry", 1, HttpStatusCode.OK);

                sdtLiveDrCr.ssAppendBlank();
                sdtLiveDrCr.ssReplace("co", co);
                sdtLiveDrCr.ssReplace("segment", system);
                sdtLiveDrCr.ssReplace("date", date);
                sdtLiveDrCr.ssReplace("subcd", clientCode);
                sdtLiveDrCr.ssReplace("clientcode", clientCode1);
                sdtLiveDrCr.ssReplace("bankcd", bankCode);
                sdtLiveDrCr.ssReplace("acno", fromAcno);
                // Tags the mode with its source, e.g. "UPI" is stored as "UPI-RESTAPI".
                sdtLiveDrCr.ssReplace("PayMode", payMode + "-RESTAPI");
                sdtLiveDrCr.ssReplace("gateway", gateway);
                sdtLiveDrCr.ssReplace("gw_txnid", gatewayRefNo);
                sdtLiveDrCr.ssReplace("mer_txnid", merchantRefNo);
                sdtLiveDrCr.ssReplace("bank_txnid", bankRefNo);
                // Amount is stored as the validated request string, not the parsed double.
                sdtLiveDrCr.ssReplace("Amount", amount);
                sdtLiveDrCr.ssReplace("bank_name", bankName);
                sdtLiveDrCr.ssReplace("lSuccess", true);
                // SuccessDTTm takes the server's time, while the date column holds the request's
                // dateTime.
                sdtLiveDrCr.ssReplace("SuccessDTTm", Convert.ToDateTime(garvaNor.ssFunctions.GetServerDateTime(false)));
                // The whole request body is kept with the row.
                sdtLiveDrCr.ssReplace("apiRequest", Convert.ToString(jContent));
                // RSigMatch is set only for RazorPay. ATOM rows leave it at its default.
                if (gateway.ToUpper() == "RazorPay".ToUpper())
                    sdtLiveDrCr.ssReplace("RSigMatch", true);
                try
                {
                    sdtLiveDrCr.ssUpdate();
                    return createJsonResponse("Data save Successfully in SharePro", 1, HttpStatusCode.OK);
                }
                catch (Exception pEx)
                {
                    // A unique-key violation from a concurrent insert of the same payment, passing
                    // the earlier check, is reported as a duplicate like the lookup case. Any
                    // other insert error is a BadRequest.
                    if (pEx.Message.Contains("Cannot insert duplicate key row"))
                        return createJsonResponse("Duplicate entry", 1, HttpStatusCode.OK);
                    else
                        return createJsonResponse("Exception when inserting data..", 0, HttpStatusCode.BadRequest);
                }
            }
            catch (Exception)
            {
                // Any other exception, such as a date parse failure or a short lookup result,
                // becomes a generic BadRequest with no detail returned.
                return createJsonResponse("Exception..", 0, HttpStatusCode.BadRequest);
            }
        }
    }
}
