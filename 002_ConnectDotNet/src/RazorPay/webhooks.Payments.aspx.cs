/*
 * Handles two Razorpay webhook events against LIVEDRCR payment rows and writes a plain-text result
 * to the page response. PaymentCaptured completes an existing row found by order id.
 * VirtualAccountCredited first inserts a new row keyed by payment id. Both end in Update_Data,
 * called with the row's mer_txnid as the first argument. PaymentCaptured refuses a row whose
 * lSuccess is true or whose gw_txnid is filled; VirtualAccountCredited checks gw_txnid only.
 */
using System;
using System.Web;
using System.Web.UI;
using Razorpay.Api;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO.Compression;
using Connect_DotNet.RazorPay;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Connect_DotNet.RazorPay
{
    public partial class webhooks : Page
    {
        private void PaymentCaptured(dynamic jContent)
        {
            string eventType = jContent["event"];
            string transactionStatus = jContent.payload.payment.entity.status;
            string orderid = JsonToString(jContent.payload.payment.entity.order_id);
            string paymentId = jContent.payload.payment.entity.id;
            string Amount = jContent.payload.payment.entity.amount;
            string Method = jContent.payload.payment.entity.method;

            // All four conditions must hold: event and status must equal the captured values, and
            // both ids must be non-empty.
            if (eventType != eventPaymentCaptured || transactionStatus != statusCaptured || string.IsNullOrEmpty(orderid) || string.IsNullOrEmpty(paymentId))
            {
                Response.Write("Error: Event or Data is not available !!!");
            }
            else if (Method == method_BankTransfer)
            {
                // Bank transfers get this reply but no update here.
                Response.Write("Ignore Bank Transfer");
            }
            else
            {
                // Reads lSuccess of the row whose mer_txnid is the order id; an empty result means
                // no such row exists.
                string isUpdated = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                     garvaNor.ssFunctions.GetDbTableName("livedrcr")
                    , "lSuccess", "mer_txnid = @cOrderid ", new Dictionary<string, object>() { { "@cOrderid", orderid } });

                if (string.IsNullOrEmpty(isUpdated))
                {
                    Response.Write("Error: Invalid Data !!!");
                }
                else
                {
                    // Convert.ToBoolean on a string accepts only "True" or "False", in any case.
                    if (Convert.ToBoolean(isUpdated))
                    {
                        Response.Write("Error: Data was already updated !!!");
                    }
                    else
                    {
                        // A filled gw_txnid also counts as already processed, even when lSuccess
                        // is false.
                        string isUpdate = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                           garvaNor.ssFunctions.GetDbTableName("livedrcr")
                          , "gw_txnid", "mer_txnid = @cOrderid ", new Dictionary<string, object>() { { "@cOrderid", orderid } });

                        if (!string.IsNullOrEmpty(isUpdate))
                        {
                            Response.Write("Error: Invalid Data Provided !!!");
                        }
                        else
                        {
                            try
                            {
                                // Only failures inside Update_Data are caught here, and their
                                // message goes into the reply text.
                                Update_Data(orderid, paymentId, true);
                                Response.Write("Data updated successfully");
                            }
                            catch (Exception ex)
                            {
                                Response.Write("Error:" + ex.Message);
                            }
                        }
                    }
                }
            }
          
        }

        /// <summary>
        /// A bank transfer credited to a client's virtual account (SmartPay): the client is the one whose
        /// DLAGREE2 holds the virtual account; the credit is saved to LIVEDRCR once, as a successful payment.
        /// </summary>
        private void VirtualAccountCredited(dynamic jContent)
        {
            string paymentId = JsonToString(jContent.payload.payment.entity.id);
            string virtualAccountId = JsonToString(jContent.payload.virtual_account.entity.id);
            string Amount = JsonToString(jContent.payload.payment.entity.amount, TypeDouble);

            // The client is found by matching the virtual account id against RPAY_VIRTUALACID.
            string cSubcd = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("dlagree2"),
                "Subcd", "RPAY_VIRTUALACID = @cVirtualAcId ", new Dictionary<string, object>() { { "@cVirtualAcId", virtualAccountId } });

            // An empty payment id and an unknown virtual account get the same reply and write
            // nothing.
            if (string.IsNullOrEmpty(paymentId) || string.IsNullOrEmpty(cSubcd))
            {
                Response.Write("Error: Invalid Data !!!");
                return;
            }
            // A second delivery is refused only when a row with this payment id as mer_txnid
            // already has a filled gw_txnid. A row with that mer_txnid but an empty gw_txnid does
            // not prevent another insert.
            if (!string.IsNullOrEmpty(ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("livedrcr"),
                "gw_txnid", "mer_txnid = @cPaymentId ", new Dictionary<string, object>() { { "@cPaymentId", paymentId } })))
            {
                Response.Write("Error: Data was already updated !!!");
                return;
            }

            // The 1=2 filter loads no rows, giving an empty table with the livedrcr columns to
            // append to.
            oLivedrcrFilter = new garvaNor.ssDataFilter();
            oLivedrcrFilter.TableName = "livedrcr";
            oLivedrcrFilter.AddWhere("1=2");
            oLivedrcrTable = oLivedrcrFilter.getDataTable(true);
            oLivedrcrTable.ssAppendBlank();
            // The date is the server's time. Columns such as co, segment, bank and account are not
            // set here.
            oLivedrcrTable.ssReplace("date", garvaNor.ssFunctions.GetServerDateTime(false));
            oLivedrcrTable.ssReplace("subcd", cSubcd);
            oLivedrcrTable.ssReplace("PayMode", method_BankTransfer);
            oLivedrcrTable.ssReplace("gateway", "RazorPay");
            oLivedrcrTable.ssReplace("mer_txnid", paymentId);
            // Razorpay sends amounts in the smallest currency unit, so 150000 is stored as 1500.
            oLivedrcrTable.ssReplace("Amount", Convert.ToDouble(Amount) / 100);
            oLivedrcrTable.ssUpdate();

            // The payment id is passed both as the mer_txnid just written and as the gateway id,
            // matching PaymentCaptured, where the first argument is also the row's mer_txnid.
            Update_Data(paymentId, paymentId, true);
            Response.Write("Data updated successfully");
        }
    }
}
