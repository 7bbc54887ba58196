/*
 * Handles a collection notification that may arrive encrypted. When decryptedICICIdata returns
 * text, that JSON replaces the request object, and each field is read under either of two key
 * naming schemes. After logging and validation, the credit is recorded once in LIVEDRCR keyed by
 * UTR and gateway, using client bank, MASTMSFILE, COLIST, DLMAST and BANKMAST lookups. A
 * hand-built voucher request is then stored in the row's apiRequest column. Every result goes
 * through createICICIeCollectionResponse with "Accept" or "Reject", the isEncrypted flag, the raw
 * request text and the log id.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Http;

namespace Connect_DotNet.HDFC {
    public partial class HDFCBankAPIController : ApiController {

        // ICICI ECOLL Main Method
        // AS PER ICICI DOCUMENTS -  DOC_13_ICICIBank_eCollectionV2.1Doc_240514_0.pdf (06-Jun-2024)
        private HttpResponseMessage updateICICI_ECollection(dynamic jContent, string userHostAddress) {
            string gateway = "ICICIeColl";
            string errorMessage = "";
            // This is an 18-digit local timestamp down to ten-thousandths of a second. It becomes
            // both gw_txnid and mer_txnid, and it identifies this call's row in the cleanup
            // delete.
            string uniqueSequenceId = DateTime.Now.ToString("yyyyMMddHHmmssffff");
            bool isEncrypted = false;

            // REQUEST PARAMETER LOG
            string requestString = Convert.ToString(jContent);
            // reference starts as the whole raw body, so the outer catch can still log something
            // if decryption or parsing fails before the UTR is read.
            string reference = requestString;
            // apiLogId stays empty until the log call returns, and the outer catch uses that to
            // log only once.
            string apiLogId = "";
            // This holds the decrypted plaintext, which is empty for unencrypted requests, and it
            // is logged alongside the raw body.
            string jsonToString = "";

            try {
                jsonToString = decryptedICICIdata(jContent);
                // An encrypted body is recognised only by decryption yielding text, and the flag
                // is passed to every response builder.
                isEncrypted = !string.IsNullOrEmpty(jsonToString);

                if (isEncrypted) {
                    // From here on jContent is the decrypted object, so both the field reads and
                    // the responses use it rather than the encrypted envelope.
                    jContent = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonToString);
                }
                

                // assign request parameter to variable
                string utrn = CommonFunctions.JsonToString(jContent["utrn"]);
                // Each field is read under its first key and falls back to an alternative key only
                // when that value is empty.
                utrn = string.IsNullOrEmpty(utrn) ? CommonFunctions.JsonToString(jContent["UTR"]) : utrn;
                reference = utrn;

                // create log entry
                apiLogId = CommonFunctions.SaveApiCallsRequestLog(reference, gateway, "IN", "", Request.RequestUri.AbsoluteUri, userHostAddress, requestString, jsonToString, "", "");


                // assign request parameter to variable
                string clientCode = CommonFunctions.JsonToString(jContent["clientCode"]);
                clientCode = string.IsNullOrEmpty(clientCode) ? CommonFunctions.JsonToString(jContent["ClientCode"]) : clientCode;

                string creditAccNo = CommonFunctions.JsonToString(jContent["van"]);
                creditAccNo = string.IsNullOrEmpty(creditAccNo) ? CommonFunctions.JsonToString(jContent["VirtualAccountNumber"]) : creditAccNo;

                string txnAmount = CommonFunctions.JsonToString(jContent["txnAmount"]);
                txnAmount = string.IsNullOrEmpty(txnAmount) ? CommonFunctions.JsonToString(jContent["Amount"]) : txnAmount;

                string payMode = CommonFunctions.JsonToString(jContent["payMode"]);
                // Single letters are expanded: N to NEFT, R to RTGS, F to FUND TRANS and O to
                // IMPS. Other values pass through, and only an empty value falls back to the
                // "Mode" key, whose value is not expanded.
                payMode = payMode == "N" ? "NEFT" : payMode == "R" ? "RTGS" : payMode == "F" ? "FUND TRANS" : payMode == "O" ? "IMPS" : payMode;
                payMode = string.IsNullOrEmpty(payMode) ? CommonFunctions.JsonToString(jContent["Mode"]) : payMode;

                string remitterName = CommonFunctions.JsonToString(jContent["remitterName"]);
                remitterName = string.IsNullOrEmpty(remitterName) ? CommonFunctions.JsonToString(jContent["PayerName"]) : remitterName;

                string remitterAccNo = CommonFunctions.JsonToString(jContent["remitterAccNo"]);
                remitterAccNo = string.IsNullOrEmpty(remitterAccNo) ? CommonFunctions.JsonToString(jContent["PayerAccNumber"]) : remitterAccNo;

                string remitterIFSC = CommonFunctions.JsonToString(jContent["Ifsc"]);
                remitterIFSC = string.IsNullOrEmpty(remitterIFSC) ? CommonFunctions.JsonToString(jContent["PayerBankIFSC"]) : remitterIFSC;
                // Three keys are tried for the IFSC, in this order.
                remitterIFSC = string.IsNullOrEmpty(remitterIFSC) ? CommonFunctions.JsonToString(jContent["ifsc"]) : remitterIFSC;

                string remarks = CommonFunctions.JsonToString(jContent["remarks"]);
                remarks = string.IsNullOrEmpty(remarks) ? CommonFunctions.JsonToString(jContent["SenderRemark"]) : remarks;

                string txnDate = CommonFunctions.JsonToString(jContent["txnDate"]);
                txnDate = string.IsNullOrEmpty(txnDate) ? CommonFunctions.JsonToString(jContent["PayerPaymentDate"]) : txnDate;

                // This is a strict dd/MM/yyyy parse. Any other shape, such as one with a time
                // part, throws into the outer catch after the request has already been logged.
                DateTime txnDate1 = DateTime.ParseExact(txnDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);     // Mapped from PayerPaymentDate

                string clientAccNo = CommonFunctions.JsonToString(jContent["creditAccNo"]);
                clientAccNo = string.IsNullOrEmpty(clientAccNo) ? CommonFunctions.JsonToString(jContent["ClientAccountNo"]) : clientAccNo;

                string bankInternalTransactionNumber = CommonFunctions.JsonToString(jContent["BankInternalTransactionNumber"]);


                #region ***** Validation Check *****

                // The check order decides the message when several fields are missing: remitter
                // account first, then credit account, then UTR.
                if (string.IsNullOrEmpty(remitterAccNo))
                    return createICICIeCollectionResponse(jContent, "Reject", "Remitter’s Account Number missing", isEncrypted, requestString, apiLogId);

                if (string.IsNullOrEmpty(clientAccNo))
                    return createICICIeCollectionResponse(jContent, "Reject", "Credit Account Number missing", isEncrypted, requestString, apiLogId);

                if (string.IsNullOrEmpty(utrn))
                    return createICICIeCollectionResponse(jContent, "Reject", "Unique Transaction Reference number (UTRN) missing", isEncrypted, requestString, apiLogId);

                // The test-response flag accepts the request after basic validation, before the
                // duplicate check or any insert.
                if (CommonFunctions.getWebIniValue("API", "ICICIeCol_UAT_Response") == "yes") {    // IF ONLY TO DO IN UAT SERVER
                    return createICICIeCollectionResponse(jContent, "Accept", "Success", isEncrypted, requestString, apiLogId);
                }

                // ***** VALIDATION ONLY - ICICI wants to proceed with validation of credit account number (clientAccNo) and not broker account number (bnkAcno) *****

                string isoTransDate = txnDate1.ToString("yyyy-MM-dd");
                // The ISO form is bound to the insert's date column, and this dd/MM/yyyy form goes
                // into the voucher request.
                string transDate = txnDate1.ToString("dd/MM/yyyy");

                // A UTR already recorded for this gateway is accepted again without changes, so
                // repeated notifications leave a single row.
                string alreadyExists = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select mer_txnid from " + garvaNor.ssFunctions.GetDbTableName("LIVEDRCR") + " where bank_txnid = @utrn AND gateway = @gateway", new Dictionary<string, object>() { { "@utrn", utrn }, { "@gateway", gateway } });

                if (!string.IsNullOrEmpty(alreadyExists)) {
                    return createICICIeCollectionResponse(jContent, "Accept", "Success", isEncrypted, requestString, apiLogId);
                }

                // get client bank info - client a/c based 
                string clientBankInfo = CommonFunctions.getActiveClientBankByAcno(remitterAccNo, "");
                // The result is split on "####" into subcode, bank code and account number. Parts
                // 1 and 2 are read only when the subcode is present.
                string[] info = clientBankInfo.Split(new[] { "####" }, StringSplitOptions.None);

                string subcd = info[0];
                // An unknown remitter account is not rejected. The row is inserted with an empty
                // subcode, bank code, bank name and UCC and the trimmed remitter account, and it
                // later gets this message in its response column.
                errorMessage = string.IsNullOrEmpty(subcd) ? "Client Bank Acno - " + remitterAccNo + " does not exists in SharePro" : "";

                string bankCd = string.IsNullOrEmpty(subcd) ? "" : info[1];
                string acno = string.IsNullOrEmpty(subcd) ? remitterAccNo.Trim() : info[2];
                // The BANKMAST description is what fills bank_name in the insert.
                string bankName = string.IsNullOrEmpty(subcd) ? "" : ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("BANKMAST"), "DESCR", "bankCd = @bankCd ", new Dictionary<string, object>() { { "@bankCd", bankCd } });
                string ucc = string.IsNullOrEmpty(subcd) ? "" : ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("DLMAST"), "nse_alias", "subcd = @subCd ", new Dictionary<string, object>() { { "@subCd", subcd } });

                // get the broker bank account
                string brokerBank = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("MASTMSFILE"), "(TT +'####'+ EXCHANGE)", "ACNO = @creditAccNo ", new Dictionary<string, object>() { { "@creditAccNo", clientAccNo } });
                // Unlike the remitter account, an unknown credit account rejects the notification.
                if (string.IsNullOrEmpty(brokerBank)) {
                    return createICICIeCollectionResponse(jContent, "Reject", "Broker Bank Acno - " + clientAccNo + " does not exists in SharePro", isEncrypted, requestString, apiLogId);
                }

                string[] bank = brokerBank.Split(new[] { "####" }, StringSplitOptions.None);
                string tt = bank[0].Trim();
                // Only the first '+'-separated exchange is kept; for example, "A + B" gives "A".
                string exchange = bank[1].Trim().Split('+')[0].Trim();
                // A known exchange is mapped to its CO through COLIST. An empty one defaults the
                // company to "01", and the segment is then read from the COLIST row whose CO is
                // '01'.
                string co = !string.IsNullOrEmpty(exchange) ? ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("COLIST"), "CO", "system = @Segment ", new Dictionary<string, object>() { { "@Segment", exchange } }) : "01";
                exchange = string.IsNullOrEmpty(exchange) ? ssConnApp.oApp.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("COLIST"), "system", "CO = '01' ") : exchange;

                if (string.IsNullOrEmpty(exchange)) {
                    return createICICIeCollectionResponse(jContent, "Reject", "Segment not found in SharePro", isEncrypted, requestString, apiLogId);
                }

                // The segment is checked first, so when both the segment and TT are empty, the
                // segment message is returned.
                if (string.IsNullOrEmpty(tt)) {
                    return createICICIeCollectionResponse(jContent, "Reject", "Broker Bank Acno - " + clientAccNo + " does not exists in SharePro", isEncrypted, requestString, apiLogId);
                }


                #endregion


                // INSERT RECORD IN LIVEDRCR
                string dmlQuery = @"IF NOT EXISTS 
                    (   SELECT  1
                        FROM    " + ssConnApp.oApp.cDbName + @"..LIVEDRCR
                        WHERE   bank_txnid = @utrn 
                        AND gateway = @gateway
                    )
                    BEGIN
                        INSERT " + ssConnApp.oApp.cDbName + @"..LIVEDRCR 
                            (co,segment,date,subcd,clientcode,bankcd,acno,gateway,gw_txnid,mer_txnid,bank_txnid,bank_name,Amount,PayMode,lSuccess,SuccessDTTm)
                        VALUES 
                            (@Co,@Segment,@TransactionDate,@subCd,@UCC,@bankCd,@AcNo,@gateway,@UniqueSequenceId, @UniqueSequenceId,@utrn,@bankName,@txnAmount,@payMode,1,GETDATE())
                    END;";

                // The statement repeats the duplicate check inside SQL, so if the same UTR was
                // inserted first by another request, the statement does nothing. bank_name takes
                // the BANKMAST description, and Amount takes the raw text.
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(dmlQuery, ssConnApp.oApp.oDbEngine.oConnection);
                try {
                    cmd.Parameters.AddWithValue("@Co", co);
                    cmd.Parameters.AddWithValue("@Segment", exchange);
                    cmd.Parameters.AddWithValue("@TransactionDate", isoTransDate);
                    cmd.Parameters.AddWithValue("@subCd", subcd);
                    cmd.Parameters.AddWithValue("@UCC", ucc);
                    cmd.Parameters.AddWithValue("@bankCd", bankCd);
                    cmd.Parameters.AddWithValue("@AcNo", acno);
                    cmd.Parameters.AddWithValue("@gateway", gateway);
                    cmd.Parameters.AddWithValue("@UniqueSequenceId", uniqueSequenceId);
                    cmd.Parameters.AddWithValue("@utrn", utrn);
                    cmd.Parameters.AddWithValue("@bankName", bankName);
                    cmd.Parameters.AddWithValue("@txnAmount", txnAmount);
                    cmd.Parameters.AddWithValue("@payMode", payMode);

                    int res = cmd.ExecuteNonQuery();

                    // Fewer than one affected row means the UTR was recorded in the meantime; it
                    // is accepted without touching that row.
                    if (res < 1) {
                        return createICICIeCollectionResponse(jContent, "Accept", "Success", isEncrypted, requestString, apiLogId);
                    }
                } catch (Exception) {
                    // A failed insert rejects the notification without recording anything further.
                    return createICICIeCollectionResponse(jContent, "Reject", "Exception when inserting data..", isEncrypted, requestString, apiLogId);
                }



                // update additional info field in livedrcr onscussesful iinsert
                string naration = "Being Payment Received";
                // For example, payMode "IMPS" gives "Being Payment Received - (IMPS)".
                if (!string.IsNullOrEmpty(payMode)) naration = naration + " - (" + payMode + ")";

                // A literal "Null" string is treated like an empty remark.
                if (string.IsNullOrEmpty(remarks) || remarks == "Null") remarks = "NA";

                // For example, amount "500", mode NEFT, account "123", IFSC "X1" and no remark
                // give "500 rupees received by NEFT transaction from bank account number: 123 and
                // IFSC: X1. Remarks: NA".
                remarks = txnAmount + " rupees received by " + payMode + " transaction from bank account number: " + acno + " and IFSC: " + remitterIFSC + ". Remarks: " + remarks;

                string lineNarration = @remarks;
                // utrn was validated non-empty above, so the reference suffix is always added.
                if (!string.IsNullOrEmpty(utrn)) lineNarration = lineNarration + " - Unique Transaction Reference number (" + utrn + ")";

                string chequeDate = transDate;
                // q returns a quoted, escaped JSON string literal, and null becomes "".
                string q(string v) => Newtonsoft.Json.JsonConvert.ToString(v ?? "");
                // A parseable amount is written as a bare invariant-culture number; for example,
                // "1,250.50" becomes 1250.50. Anything else stays a quoted string so the JSON
                // remains well-formed.
                string amountJson = decimal.TryParse(txnAmount, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal amountValue)
                    ? amountValue.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    : q(txnAmount);
                // The keys match the voucher request built by updateECMSAlert. PR is fixed to "R",
                // and CheqNo is always empty.
                string apiRequest = "{\"Segment\":" + q(exchange) + ",\"TT\":" + q(tt) + ",\"PR\":\"R\",\"Vrdt\":" + q(transDate) + ",\"Narr\":" + q(naration) + ",\"LineNarr\":" + q(lineNarration) + ",\"UCC\":" + q(ucc) + ",\"Amount\":" + amountJson + ",\"AcNo\":" + q(acno) + ",\"CheqNo\":\"\",\"CheqDt\":" + q(chequeDate) + ",\"gateway\":" + q(gateway) + ",\"IFSC\":" + q(remitterIFSC) + ",\"bankRef\":" + q(utrn) + "}";

                garvaNor.ssDataFilter dtFilter = new garvaNor.ssDataFilter();
                dtFilter.TableName = "livedrcr";
                dtFilter.AddWhere("bank_txnid = @utrn AND gateway = @gateway");
                // This reloads the row just inserted, by UTR and gateway, to set columns the
                // insert does not cover.
                garvaNor.ssDataTable dt = dtFilter.getDataTable(new Dictionary<string, object>() { { "@utrn", utrn }, { "@gateway", gateway } }, true);
                // For an unknown remitter account bankName is empty, so bank_name is written empty
                // and the response column gets the not-found message.
                if (string.IsNullOrEmpty(subcd)) {
                    dt.ssReplace("bank_name", bankName);
                    dt.ssReplace("response", errorMessage);
                }
                dt.ssReplace("apiRequest", apiRequest);

                try {
                    dt.ssUpdate();
                    return createICICIeCollectionResponse(jContent, "Accept", "Success", isEncrypted, requestString, apiLogId);
                } catch (Exception) {
                    // remove the incomplete row so that a retry of the same UTR is processed again
                    System.Data.SqlClient.SqlCommand delCmd = new System.Data.SqlClient.SqlCommand("DELETE FROM " + ssConnApp.oApp.cDbName + "..LIVEDRCR WHERE bank_txnid = @utrn AND gateway = @gateway AND mer_txnid = @UniqueSequenceId", ssConnApp.oApp.oDbEngine.oConnection);
                    // Matching mer_txnid as well limits the delete to the row this call inserted.
                    delCmd.Parameters.AddWithValue("@utrn", utrn);
                    delCmd.Parameters.AddWithValue("@gateway", gateway);
                    delCmd.Parameters.AddWithValue("@UniqueSequenceId", uniqueSequenceId);
                    delCmd.ExecuteNonQuery();
                    return createICICIeCollectionResponse(jContent, "Reject", "Technical Reject", isEncrypted, requestString, apiLogId);
                }
            } catch (Exception) {
                // The request is logged here only if the failure came before the log call, as in
                // decryption or JSON parsing; reference is then still the raw body.
                if (string.IsNullOrEmpty(apiLogId)) apiLogId = CommonFunctions.SaveApiCallsRequestLog(reference, gateway, "IN", "", Request.RequestUri.AbsoluteUri, userHostAddress, requestString, jsonToString, "", "");

                // If decryption failed, isEncrypted is still false. If parsing the plaintext
                // failed, isEncrypted is true but jContent is still the original envelope.
                return createICICIeCollectionResponse(jContent, "Reject", "Exception", isEncrypted, requestString, apiLogId);
            }
        }
    }
}
