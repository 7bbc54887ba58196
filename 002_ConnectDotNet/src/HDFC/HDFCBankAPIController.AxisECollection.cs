/*
 * Takes an Axis e-collection credit notice as a JSON object, logs it in APICALLSLOG, checks its
 * fields and records the credit in LIVEDRCR once per UTR and gateway. The sender's account is
 * matched against clients' open bank accounts, and the beneficiary virtual account against
 * MASTMSFILE for transaction type and segment. An unknown sender still gets a row, with the reason
 * in its response column. The inserted row is then reloaded through ssDataFilter and given a
 * compact JSON voucher request; if that write fails, the row is deleted. Every outcome goes
 * through createAxisECollResponse with the log hit time, a message, S or F and 000 or 001, always
 * as HTTP 200.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Data.SqlClient;
using garvaNor;
using System.Web.UI;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Connect_DotNet.HDFC
{
    public partial class HDFCBankAPIController : ApiController
    {
        /// <summary>
        /// It also sets the controller's reference field, to this call's Tran_id, or to its UTR
        /// when Tran_id is blank.
        /// </summary>
        private HttpResponseMessage updateAxis_eColl(dynamic jContent, string userHostAddress)
        {
            var gateway = eCollAxis;
            // JsonToString gives "" for a missing or null key, so each later required-field check
            // is an empty-string test.
            string UTR = CommonFunctions.JsonToString(jContent["UTR"]);
            string beneAccNo = CommonFunctions.JsonToString(jContent["Bene_acc_no"]);
            string reqType = CommonFunctions.JsonToString(jContent["Req_type"]);
            string reqDtTime = CommonFunctions.JsonToString(jContent["Req_dt_time"]);

            // Req_date is the fallback when Req_dt_time is blank; the later missing-date message
            // names Req_dt_time for both.
            if (string.IsNullOrEmpty(reqDtTime))
            {
                reqDtTime = CommonFunctions.JsonToString(jContent["Req_date"]);
            }

            string txnAmnt = CommonFunctions.JsonToString(jContent["Txn_amnt"]);
            string pMode = CommonFunctions.JsonToString(jContent["Pmode"]);
            string sndrAcnt = CommonFunctions.JsonToString(jContent["Sndr_acnt"]);
            string sndrName = CommonFunctions.JsonToString(jContent["Sndr_nm"]);
            string sndrAcnt1 = CommonFunctions.JsonToString(jContent["Sndr_acnt1"]);
            string sndrName1 = CommonFunctions.JsonToString(jContent["Sndr_nm1"]);
            string sndrIfsc = CommonFunctions.JsonToString(jContent["Sndr_Ifsc"]);
            string corpCode = CommonFunctions.JsonToString(jContent["Corp_code"]);
            string tranId = CommonFunctions.JsonToString(jContent["Tran_id"]);
            var response = "";
            try
            {
                var exceptionCustCode = "";
                // Tran_id is preferred as the log reference and is stored as both gw_txnid and
                // mer_txnid of the row; UTR stands in only when Tran_id is blank.
                reference = string.IsNullOrEmpty(tranId) ? UTR : tranId;
                // response holds the log hit time (yyyy-MM-dd HH:mm:ss), not a reply body, and is
                // handed to every createAxisECollResponse; a failed log insert is swallowed, so a
                // time still comes back.
                response = CommonFunctions.SaveApiCallsRequestLog(reference, gateway, "IN", "", Request.RequestUri.AbsoluteUri, userHostAddress, Convert.ToString(jContent));

                if (string.IsNullOrEmpty(UTR))
                {
                    return createAxisECollResponse(response, "UTR is missing!", "F", "001", HttpStatusCode.OK);
                }
                else if (CommonFunctions.getWebIniValue("API", "ECOLL_UAT_Response") == "yes")
                {
                    return createAxisECollResponse(response, "Success", "S", "000", HttpStatusCode.OK);
                }

                // Sndr_acnt wins and Sndr_acnt1 is used only when it is blank; Sndr_nm and
                // Sndr_nm1 follow the same rule for the narration.
                var accNo = string.IsNullOrEmpty(sndrAcnt) ? sndrAcnt1 : sndrAcnt;
                if (string.IsNullOrEmpty(accNo))
                {
                    return createAxisECollResponse(response, "Sender bank account number (Sndr_acnt/Sndr_acnt1) is missing!", "F", "001", HttpStatusCode.OK);
                }
                else if (string.IsNullOrEmpty(beneAccNo))
                {
                    return createAxisECollResponse(response, "Bene_acc_no is missing!", "F", "001", HttpStatusCode.OK);
                }
                else if (string.IsNullOrEmpty(txnAmnt))
                {
                    return createAxisECollResponse(response, "Txn_amnt is missing!", "F", "001", HttpStatusCode.OK);
                }

                decimal amount;
                // Only digits, a decimal point and a leading sign pass, in invariant culture:
                // "1500.50" parses, "1,500.50" is rejected as invalid. The parsed value goes only
                // into the voucher JSON; the insert sends the raw text.
                if (!decimal.TryParse(txnAmnt.Trim(), NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out amount))
                {
                    return createAxisECollResponse(response, "Txn_amnt is invalid!", "F", "001", HttpStatusCode.OK);
                }

                if (string.IsNullOrEmpty(reqDtTime))
                {
                    return createAxisECollResponse(response, "Req_dt_time is missing!", "F", "001", HttpStatusCode.OK);
                }

                // Parsed with the server's current culture; text that does not parse throws and
                // ends in the outer catch's "Exception" answer. TransDate (dd/MM/yyyy) becomes
                // Vrdt and CheqDt.
                var transDate = Convert.ToDateTime(reqDtTime);
                var TransDate = transDate.ToString("dd/MM/yyyy");
                // A repeated notice for a UTR already stored under this gateway is acknowledged as
                // a success without changes, so a resend adds no second row.
                var existingReference = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select mer_txnid from " + ssFunctions.GetDbTableName("LIVEDRCR") + " where bank_txnid = @UTR AND gateway = @gateway", new Dictionary<string, object>() { { "@UTR", UTR }, { "@gateway", gateway } });
                if (!string.IsNullOrEmpty(existingReference))
                {
                    return createAxisECollResponse(response, "Success", "S", "000", HttpStatusCode.OK);
                }

                // With no open account the result is "########", which splits into three empty
                // strings, so indices 1 and 2 below exist and loginId is blank.
                var getActiveClientBankByAcno = CommonFunctions.getActiveClientBankByAcno(accNo, "");
                var getActiveClientBankByAcnoArray = getActiveClientBankByAcno.Split(new[] { "####" }, StringSplitOptions.None);
                var loginId = getActiveClientBankByAcnoArray[0];
                if (string.IsNullOrEmpty(loginId) && string.IsNullOrEmpty(exceptionCustCode))
                {
                    exceptionCustCode = "Client Bank Acno - " + accNo + " does not exists in SharePro";
                }

                // For a known client, BKMAST's trimmed bank code and account number replace the
                // sender's; otherwise the sender's number is kept and the bank code stays blank.
                var bankCode = !string.IsNullOrEmpty(loginId) ? getActiveClientBankByAcnoArray[1] : "";
                accNo = !string.IsNullOrEmpty(loginId) ? getActiveClientBankByAcnoArray[2] : accNo;

                // Reads the virtual account's TT and EXCHANGE joined by "####"; a blank result
                // rejects the notice.
                var fields = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("MASTMSFILE"), "(TT +'####'+ EXCHANGE)", "VACNO = @BeneAccNo ", new Dictionary<string, object>() { { "@BeneAccNo", beneAccNo } });
                if (string.IsNullOrEmpty(fields))
                {
                    return createAxisECollResponse(response, "Virtual Bank account no. - " + beneAccNo + " does not exists in SharePro", "F", "001", HttpStatusCode.OK);
                }

                var tType = "";
                var segment = "";
                if (!string.IsNullOrEmpty(fields))
                {
                    var fieldsArray = fields.Split(new[] { "####" }, StringSplitOptions.None);
                    tType = fieldsArray[0].Trim();
                    // Only the part of EXCHANGE before the first '+' is the segment: "A+B" gives
                    // "A".
                    segment = fieldsArray[1].Trim().Split('+')[0].Trim();
                }

                if (string.IsNullOrEmpty(segment))
                {
                    return createAxisECollResponse(response, "Segment not found using Virtual Bank account no. - " + beneAccNo, "F", "001", HttpStatusCode.OK);
                }
                else if (string.IsNullOrEmpty(tType))
                {
                    return createAxisECollResponse(response, "Virtual Bank account no. - " + beneAccNo + " does not exists in SharePro", "F", "001", HttpStatusCode.OK);
                }

                var co = !string.IsNullOrEmpty(segment) ? ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("COLIST"), "CO", "system = @Segment ", new Dictionary<string, object>() { { "@Segment", segment } }) : "01";
                segment = !string.IsNullOrEmpty(segment) ? segment : ssConnApp.oApp.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "system", "CO = '01' ");
                // The client's nse_alias is stored as clientcode and sent as the voucher's UCC; it
                // is blank for an unknown sender.
                var crdrAc = !string.IsNullOrEmpty(loginId) ? ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "nse_alias", "subcd = @subCd ", new Dictionary<string, object>() { { "@subCd", loginId } }) : "";

                var bankName = "";
                // Test and insert run as one batch, so a row is written only when none exists for
                // this UTR and gateway; ReqDtTime and TxnAmnt go in as the raw request text for
                // SQL Server to convert.
                var instQuery = @"IF NOT EXISTS 
                    (   SELECT  1
                        FROM    " + ssConnApp.oApp.cDbName + @"..LIVEDRCR
                        WHERE   bank_txnid = @UTR 
                        AND gateway = @gateway  
                    )
                    BEGIN
                        INSERT " + ssConnApp.oApp.cDbName + @"..LIVEDRCR 
                            (co,segment,date,subcd,clientcode,bankcd,acno,gateway,gw_txnid,mer_txnid,bank_txnid,bank_name,Amount,PayMode,lSuccess,SuccessDTTm)
                        VALUES 
                            (@Co,@Segment,@ReqDtTime,@subCd,@UCC,@bankCd,@AcNo,@gateway,@reference, @reference,@UTR,@SenderBank,@TxnAmnt,@Pmode,1,GETDATE())
                    END;";
                var instCmd = new SqlCommand(instQuery, ssConnApp.oApp.oDbEngine.oConnection);

                try
                {
                    instCmd.Parameters.AddWithValue("@Co", co);
                    instCmd.Parameters.AddWithValue("@Segment", segment);
                    instCmd.Parameters.AddWithValue("@ReqDtTime", reqDtTime);
                    instCmd.Parameters.AddWithValue("@subCd", loginId);
                    instCmd.Parameters.AddWithValue("@UCC", crdrAc);
                    instCmd.Parameters.AddWithValue("@bankCd", bankCode);
                    instCmd.Parameters.AddWithValue("@AcNo", accNo);
                    instCmd.Parameters.AddWithValue("@gateway", gateway);
                    instCmd.Parameters.AddWithValue("@reference", reference);
                    instCmd.Parameters.AddWithValue("@UTR", UTR);
                    instCmd.Parameters.AddWithValue("@SenderBank", bankName);
                    instCmd.Parameters.AddWithValue("@TxnAmnt", txnAmnt);
                    instCmd.Parameters.AddWithValue("@Pmode", pMode);
                    // If another request stored the row between the duplicate check and this
                    // batch, nothing is inserted and the count is below 1; that is answered as a
                    // success too.
                    int rowAffected = instCmd.ExecuteNonQuery();
                    if (rowAffected < 1)
                    {
                        return createAxisECollResponse(response, "Success", "S", "000", HttpStatusCode.OK);
                    }
                }
                catch (Exception ex)
                {
                    // A failed insert has written no LIVEDRCR row, so nothing needs undoing before
                    // the F answer.
                    return createAxisECollResponse(response, "Exception when inserting data..", "F", "001", HttpStatusCode.OK);
                }
                // With Pmode NEFT, the narration reads "Being Payment Received - (NEFT)" and the
                // line narration "Payment Received from <sender> via NEFT UTR: <UTR>".
                var narration = "Being Payment Received";
                if (!string.IsNullOrEmpty(pMode))
                {
                    narration = narration + " - (" + pMode + ")";
                }
                var senderName = string.IsNullOrEmpty(sndrName) ? sndrName1 : sndrName;
                var lineNarr = "Payment Received from " + senderName;
                if (!string.IsNullOrEmpty(pMode))
                {
                    lineNarr = lineNarr + " via " + pMode;
                }
                if (!string.IsNullOrEmpty(UTR))
                {
                    lineNarr = lineNarr + " UTR: " + UTR;
                }
                var chequeDate = TransDate;
                var recOrPay = "R";
                // recOrPay "R" goes in as PR, voucher and cheque dates are both the notice date,
                // and Amount is the parsed decimal rather than the raw text.
                var apiReq = new JObject
                {
                    { "Segment", segment },
                    { "TT", tType },
                    { "PR", recOrPay },
                    { "Vrdt", TransDate },
                    { "Narr", narration },
                    { "LineNarr", lineNarr },
                    { "UCC", crdrAc },
                    { "Amount", amount },
                    { "AcNo", accNo },
                    { "CheqNo", "" },
                    { "CheqDt", chequeDate },
                    { "gateway", gateway },
                    { "IFSC", sndrIfsc },
                    { "bankRef", UTR }
                }.ToString(Formatting.None);

                // Reloads the row just inserted, by UTR and gateway, so columns outside the insert
                // can be set with ssReplace and written back by ssUpdate.
                var ssTable = new ssDataFilter();

                ssTable.TableName = "livedrcr";
                ssTable.AddWhere("bank_txnid = @UTR AND gateway = @gateway");
                var dTable = ssTable.getDataTable(new Dictionary<string, object>() { { "@UTR", UTR }, { "@gateway", gateway } }, true);

                // For a sender not among the clients, the row keeps a blank subcd and its response
                // column carries the "does not exists in SharePro" text.
                if (string.IsNullOrEmpty(loginId))
                {
                    dTable.ssReplace("bank_name", bankName);
                    dTable.ssReplace("response", exceptionCustCode);
                }
                dTable.ssReplace("apiRequest", apiReq);
                try
                {
                    dTable.ssUpdate();
                    return createAxisECollResponse(response, "Success", "S", "000", HttpStatusCode.OK);
                }
                catch (Exception ex)
                {
                    // Deleting the row undoes the insert, so a resend of the same UTR is processed
                    // again instead of being acknowledged as a duplicate without its apiRequest; a
                    // failed delete is ignored and the answer is still a reject.
                    try
                    {
                        var delCmd = new SqlCommand("delete from " + ssFunctions.GetDbTableName("LIVEDRCR") + " where bank_txnid = @UTR AND gateway = @gateway", ssConnApp.oApp.oDbEngine.oConnection);
                        delCmd.Parameters.AddWithValue("@UTR", UTR);
                        delCmd.Parameters.AddWithValue("@gateway", gateway);
                        delCmd.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                    }
                    return createAxisECollResponse(response, "Technical Reject", "F", "001", HttpStatusCode.OK);
                }
            }
            catch (Exception ex)
            {
                // Any other exception, such as an unparsable date or a failed lookup, becomes a
                // generic F/001 answer, still with HTTP 200.
                return createAxisECollResponse(response, "Exception", "F", "001", HttpStatusCode.OK);
            }
        }
    }
}
