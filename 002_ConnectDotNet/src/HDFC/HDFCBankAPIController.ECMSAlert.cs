/*
 * Turns an incoming credit-alert notification into a receipt row in LIVEDRCR, keyed by bank
 * reference and gateway. Client bank, MASTMSFILE, COLIST and DLMAST lookups supply the subcode,
 * broker bank code, company and segment. The inserted row is then reloaded and given a serialized
 * voucher request in its apiRequest column. Every outcome goes through createECMSAlertResponse
 * with HTTP 200: status "0" means accepted or already recorded, and "1" means rejected. The shared
 * reference member is set to the alert sequence number before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using System.Web;
using System.Data.SqlClient;
using System.Globalization;
using garvaNor;
using System.Net.Http.Headers;
using System.Xml.Serialization;

namespace Connect_DotNet.HDFC
{
    public partial class HDFCBankAPIController : ApiController
    {
        private HttpResponseMessage updateECMSAlert(dynamic jContent, string userHostAddress)
        {
            // These are declared outside the loop and the try block so that the catch block and
            // the post-loop response can still report the last sequence number and log result.
            // Both stay empty if the exception comes before the first alert is read.
            string jsonResponseData = "", AlertSequenceNo = "";
            try
            {
                // This gateway name is written to LIVEDRCR.gateway and, with bank_txnid, forms the
                // duplicate key, so changing it makes earlier alerts invisible to the duplicate
                // checks.
                string serviceName = UserHDFCCoreAlert;
                dynamic AlertArray = jContent["GenericCorporateAlertRequest"];

                // Every path through the loop body returns, so only the first alert in the array
                // is handled and later elements are never reached.
                foreach (var Alert in AlertArray)
                {
                    string ValidationFailureReason = "";
                    // reference is not declared in this method. It is assigned here and passed to
                    // the logger, and on the licence-marker path it is passed to the response as
                    // well.
                    AlertSequenceNo = CommonFunctions.JsonToString(Alert["Alert Sequence No"]); reference = AlertSequenceNo;
                    // The whole array, not just this alert, is logged. The returned value is
                    // passed into every response built below.
                    jsonResponseData = CommonFunctions.SaveApiCallsRequestLog(reference, serviceName, "IN", "", Request.RequestUri.AbsoluteUri, userHostAddress, Convert.ToString(AlertArray));

                    // The sequence number is checked before the test-response flag, so even in
                    // test mode a missing number is rejected.
                    if (string.IsNullOrEmpty(AlertSequenceNo))
                    {
                        return createECMSAlertResponse("1", "AlertSeqNo missing", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
                    }

                    // When this config value is exactly "yes", the alert is acknowledged as
                    // success without any lookup or insert.
                    if (CommonFunctions.getWebIniValue("API", "ECMS_UAT_Response") == "yes")
                        return createECMSAlertResponse("0", "Success", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);

                    string RemitterName = CommonFunctions.JsonToString(Alert["Remitter Name"]);
                    string RemitterAccount = CommonFunctions.JsonToString(Alert["Remitter Account"]);
                    string RemitterBank = CommonFunctions.JsonToString(Alert["Remitter Bank"]);
                    string UserReferenceNumber = CommonFunctions.JsonToString(Alert["User Reference Number"]);
                    string BenefDetails2 = CommonFunctions.JsonToString(Alert["BenefDetails2"]);
                    string Amount = CommonFunctions.JsonToString(Alert["Amount"]);
                    string MnemonicCode = CommonFunctions.JsonToString(Alert["Mnemonic Code"]);
                    string TransactionDate = CommonFunctions.JsonToString(Alert["Transaction Date"]);
                    string IFSCCode = CommonFunctions.JsonToString(Alert["Remitter IFSC"]);
                    // Two payload spellings are accepted for the IFSC, and the remitter key wins
                    // when it is non-empty.
                    if (string.IsNullOrEmpty(IFSCCode))
                        IFSCCode = CommonFunctions.JsonToString(Alert["IFSC Code"]);
                    string ChequeNo = CommonFunctions.JsonToString(Alert["Cheque No"]);
                    string remarks = CommonFunctions.JsonToString(Alert["Transaction Description"]);
                    // Any mnemonic other than exactly "Cheque" (case-sensitive) replaces the
                    // cheque number with "ECS" in the voucher request.
                    ChequeNo = (MnemonicCode == "Cheque") ? ChequeNo : "ECS";
                    string AccountNumber = CommonFunctions.JsonToString(Alert["Accountnumber"]);
                    // The account number is tried under three keys in order, and the first
                    // non-empty one wins.
                    if (string.IsNullOrEmpty(AccountNumber))
                        AccountNumber = CommonFunctions.JsonToString(Alert["Account number"]);
                    if (string.IsNullOrEmpty(AccountNumber))
                        AccountNumber = CommonFunctions.JsonToString(Alert["Account No"]);
                    string DebitCredit = CommonFunctions.JsonToString(Alert["DebitCredit"]);
                    if (string.IsNullOrEmpty(DebitCredit))
                        DebitCredit = CommonFunctions.JsonToString(Alert["Debit Credit"]);
                    // Both sides are trimmed and lower-cased, so " CREDIT " counts as credit.
                    // Anything else, including an empty value, is rejected below.
                    bool ispayment = DebitCredit.Trim().ToLower() == ("Credit").Trim().ToLower();
                    if (!ispayment)
                    {
                        return createECMSAlertResponse("1", "Accept only credit trns", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
                    }
                    else
                    {
                        // Within this branch ispayment is always true, so trType is "R" and the
                        // narration built below is always the received form.
                        string trType = ispayment ? "R" : "P";
                        string Remitter_AccNo = RemitterAccount;
                        // A missing remitter account does not reject the alert. The row is still
                        // inserted with an empty subcode, and this reason is written to its
                        // response column later.
                        if (string.IsNullOrEmpty(Remitter_AccNo))
                        {
                            Remitter_AccNo = "";
                            ValidationFailureReason = "Remitter account number missing";
                        }

                        if (string.IsNullOrEmpty(AccountNumber))
                            return createECMSAlertResponse("1", "Accountnumber missing", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);

                        // Falling back to the sequence number, which was already checked
                        // non-empty, keeps bank_txnid (the duplicate key) from ever being empty.
                        if (string.IsNullOrEmpty(UserReferenceNumber))
                        {
                            UserReferenceNumber = AlertSequenceNo;
                        }
                        // Convert.ToDateTime uses the current culture, and an unparseable date
                        // throws into the outer catch. The dd/MM/yyyy text feeds only the voucher
                        // request; the insert binds the raw string.
                        DateTime TxnDate = Convert.ToDateTime(TransactionDate);
                        string TransDate = TxnDate.ToString("dd/MM/yyyy");
                        // This is an early duplicate check on bank_txnid and gateway. A repeated
                        // alert is answered with success and nothing is changed.
                        string existingRec = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized("select mer_txnid from " + garvaNor.ssFunctions.GetDbTableName("LIVEDRCR") + " where bank_txnid = @userRefNumber AND gateway = @gateway", new Dictionary<string, object>() {
                        { "@userRefNumber", UserReferenceNumber },
                        { "@gateway", serviceName }
                    });
                        if (!string.IsNullOrEmpty(existingRec))
                            return createECMSAlertResponse("0", "Success", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);

                        string clientBankAcno = CommonFunctions.getActiveClientBankByAcno(Remitter_AccNo, "");
                        // The lookup result is split on "####". Part 0 is the subcode, and parts 1
                        // and 2 (bank code and account) are read only when the subcode is
                        // non-empty. For example, "S1####B1####A1" gives subcode S1, bank B1 and
                        // account A1.
                        string[] bankObj = clientBankAcno.Split(new[] { "####" }, StringSplitOptions.None);
                        string subcode = bankObj[0];
                        // Only the first reason is kept, so a missing-account reason set earlier
                        // is not overwritten by the not-found message.
                        if (string.IsNullOrEmpty(subcode) && string.IsNullOrEmpty(ValidationFailureReason))
                            ValidationFailureReason = "Client Bank Acno - " + Remitter_AccNo + " does not exists in SharePro"; 
                        string clientBank = !string.IsNullOrEmpty(subcode) ? bankObj[1] : "";
                        Remitter_AccNo = !string.IsNullOrEmpty(subcode) ? bankObj[2] : Remitter_AccNo;

                        // The selected expression joins TT and EXCHANGE with "####", so a
                        // non-empty result splits into the broker bank code and the exchange list.
                        string dataQry = ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("MASTMSFILE"), "(TT +'####'+ EXCHANGE)", "ACNO = @Accountnumber ", new Dictionary<string, object>() {
                        { "@Accountnumber", AccountNumber }});
                        if (string.IsNullOrEmpty(dataQry))
                        {
                            return createECMSAlertResponse("1", "Broker Bank Acno - " + AccountNumber + " does not exists in SharePro", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
                        }

                        string[] brokerBank = dataQry.Split(new[] { "####" }, StringSplitOptions.None);
                        string Broker_Bank = brokerBank[0].Trim();
                        // Only the first '+'-separated exchange is used; for example, "A + B"
                        // gives segment "A".
                        string segment = brokerBank[1].Trim().Split('+')[0].Trim();
                        // A known segment is mapped to its company code through COLIST. With no
                        // segment the company defaults to "01", and the segment is then read from
                        // the COLIST row whose CO is '01'.
                        string Co = !string.IsNullOrEmpty(segment) ? ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("COLIST"), "CO", "system = @Segment ", new Dictionary<string, object>() {
                        { "@Segment", segment}
                        }) : "01";
                        segment = !string.IsNullOrEmpty(segment) ? segment : ssConnApp.oApp.oDbEngine.GetSingleField(ssFunctions.GetDbTableName("COLIST"), "system", "CO = '01' ");
                        // The UCC (nse_alias) is looked up only for a matched subcode; otherwise
                        // it stays empty.
                        string ucc = !string.IsNullOrEmpty(subcode) ? ssConnApp.oApp.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("DLMAST"), "nse_alias", "subcd = @subCd ", new Dictionary<string, object>() {
                        { "@subCd", subcode}
                        }) : "";

                        // The segment can be empty here only if neither the exchange list nor
                        // COLIST CO '01' supplied one.
                        if (string.IsNullOrEmpty(segment))
                        {
                            return createECMSAlertResponse("1", "Segment not found in SharePro", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
                        }

                        if (string.IsNullOrEmpty(Broker_Bank))
                        {
                            return createECMSAlertResponse("1", "Broker Bank Acno - " + AccountNumber + " does not exists in SharePro", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
                        }

                        // When this licence is present, alerts whose remarks contain the marker
                        // are acknowledged without recording anything.
                        if (ssFunctions.IsLicenseAvailable("PAYMENT_ATOM") && remarks.Contains("-ATOM"))
                        {
                            return createECMSAlertResponse("0", "Success", reference, jsonResponseData, System.Net.HttpStatusCode.OK);
                        }

                        // IF NOT EXISTS repeats the duplicate check inside the statement, so if
                        // the same reference was inserted first by another request, this becomes a
                        // no-op. gw_txnid and mer_txnid both receive the sequence number, and
                        // lSuccess is set to 1.
                        string query = @"IF NOT EXISTS 
                    (   SELECT  1
                        FROM    " + ssConnApp.oApp.cDbName + @"..LIVEDRCR
                        WHERE   bank_txnid = @UserReferenceNumber 
                        AND gateway = @gateway
                    )
                    BEGIN
                        INSERT " + ssConnApp.oApp.cDbName + @"..LIVEDRCR 
                            (co,segment,date,subcd,clientcode,bankcd,acno,gateway,gw_txnid,mer_txnid,bank_txnid,bank_name,Amount,PayMode,lSuccess,SuccessDTTm)
                        VALUES 
                            (@Co,@Segment,@TransactionDate,@subCd,@UCC,@bankCd,@AcNo,@gateway,@AlertSequenceNo, @AlertSequenceNo,@UserReferenceNumber,@RemitterBank,@Amount,@MnemonicCode,1,GETDATE())
                    END;";

                        // The amount is parsed with the invariant culture before the insert, so a
                        // non-numeric amount throws into the outer catch and nothing is written.
                        // The decimal goes into the voucher request, while the insert binds the
                        // original string.
                        decimal parsedAmount = Convert.ToDecimal(Amount, CultureInfo.InvariantCulture);
                        SqlCommand sqlCmd = new SqlCommand(query, ssConnApp.oApp.oDbEngine.oConnection);
                        try
                        {
                            sqlCmd.Parameters.AddWithValue("@Co", Co);
                            sqlCmd.Parameters.AddWithValue("@Segment", segment);
                            sqlCmd.Parameters.AddWithValue("@TransactionDate", TransactionDate);
                            sqlCmd.Parameters.AddWithValue("@subCd", subcode);
                            sqlCmd.Parameters.AddWithValue("@UCC", ucc);
                            sqlCmd.Parameters.AddWithValue("@bankCd", clientBank);
                            sqlCmd.Parameters.AddWithValue("@AcNo", Remitter_AccNo);
                            sqlCmd.Parameters.AddWithValue("@gateway", serviceName);
                            sqlCmd.Parameters.AddWithValue("@AlertSequenceNo", AlertSequenceNo);
                            sqlCmd.Parameters.AddWithValue("@UserReferenceNumber", UserReferenceNumber);
                            sqlCmd.Parameters.AddWithValue("@RemitterBank", RemitterBank);
                            sqlCmd.Parameters.AddWithValue("@Amount", Amount);
                            sqlCmd.Parameters.AddWithValue("@MnemonicCode", MnemonicCode);
                            // ExecuteNonQuery returns the affected row count. A value below 1
                            // means the row already existed, and it is answered as success without
                            // being rewritten.
                            int isExecId = sqlCmd.ExecuteNonQuery();
                            if (isExecId < 1)
                                return createECMSAlertResponse("0", "Success", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
                        }
                        catch (Exception exeption)
                        {
                            // The exception is neither logged nor rethrown; the alert is simply
                            // rejected with status "1".
                            return createECMSAlertResponse("1", "Exception when inserting data..", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
                        }
                        finally
                        {
                            sqlCmd.Dispose();
                        }
                        // For example, MnemonicCode "NEFT" gives "Being Payment Received -
                        // (NEFT)".
                        string narr = ispayment ? "Being Payment Received" : "Being Payment Made";
                        if (!string.IsNullOrEmpty(MnemonicCode))
                            narr += " - (" + MnemonicCode + ")";
                        string lineNarr = remarks;
                        // UserReferenceNumber is always non-empty here because of the fallback
                        // above, so the reference suffix is always appended.
                        if (!string.IsNullOrEmpty(UserReferenceNumber))
                            lineNarr += " - Unique Transaction Reference number (" + UserReferenceNumber + ")";
                        string chqDt = TransDate;
                        // The anonymous object's property names become the JSON keys stored in
                        // apiRequest, and Amount is serialized as a number.
                        string apiRequest = JsonConvert.SerializeObject(new
                        {
                            Segment = segment ?? "",
                            TT = Broker_Bank ?? "",
                            PR = trType,
                            Vrdt = TransDate,
                            Narr = narr,
                            LineNarr = lineNarr ?? "",
                            UCC = ucc ?? "",
                            Amount = parsedAmount,
                            AcNo = Remitter_AccNo ?? "",
                            CheqNo = ChequeNo ?? "",
                            CheqDt = chqDt,
                            gateway = serviceName ?? "",
                            IFSC = IFSCCode ?? "",
                            bankRef = UserReferenceNumber ?? ""
                        });

                        // This reloads the row just inserted, by the same bank_txnid and gateway,
                        // so that columns outside the insert can be set.
                        ssDataFilter df = new ssDataFilter();
                        df.TableName = "livedrcr";
                        df.AddWhere("bank_txnid = @UserReferenceNumber AND gateway = @gateway");
                        ssDataTable dt = df.getDataTable(new Dictionary<string, object>() {
                        { "@UserReferenceNumber", UserReferenceNumber },
                        { "@gateway", serviceName }
                        }, true);
                        // For an unmatched remitter account, the row receives the remitter bank
                        // name and the validation reason. Matched rows keep the values from the
                        // insert.
                        if (string.IsNullOrEmpty(subcode))
                        {
                            dt.ssReplace("bank_name", RemitterBank.Trim());
                            dt.ssReplace("response", ValidationFailureReason);
                        }
                        dt.ssReplace("apiRequest", apiRequest);

                        try
                        {
                            dt.ssUpdate();
                            return createECMSAlertResponse("0", "Success", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
                        }
                        catch (Exception exp)
                        {
                            // If writing the extra columns fails, the inserted row is deleted so
                            // the duplicate checks will not treat a resend as already recorded.
                            using (SqlCommand delCmd = new SqlCommand("delete from " + ssFunctions.GetDbTableName("LIVEDRCR") + " where bank_txnid = @UserReferenceNumber AND gateway = @gateway", ssConnApp.oApp.oDbEngine.oConnection))
                            {
                                delCmd.Parameters.AddWithValue("@UserReferenceNumber", UserReferenceNumber);
                                delCmd.Parameters.AddWithValue("@gateway", serviceName);
                                delCmd.ExecuteNonQuery();
                            }
                            return createECMSAlertResponse("1", "Technical Reject", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
                        }
                    }
                }

                // This is reached only when the alert array has no elements: the request is logged
                // and rejected.
                jsonResponseData = CommonFunctions.SaveApiCallsRequestLog(reference, serviceName, "IN", "", Request.RequestUri.AbsoluteUri, userHostAddress, Convert.ToString(AlertArray));
                return createECMSAlertResponse("1", "Technical Reject", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
            }
            catch (Exception exe)
            {
                // Any unexpected error, such as an unparseable date or amount, becomes status "1"
                // with message "Exception" and HTTP 200.
                return createECMSAlertResponse("1", "Exception", AlertSequenceNo, jsonResponseData, System.Net.HttpStatusCode.OK);
            }
        }
    }
}
