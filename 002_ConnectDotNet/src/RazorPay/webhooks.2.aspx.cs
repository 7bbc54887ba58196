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

            if (eventType != eventPaymentCaptured || transactionStatus != statusCaptured || string.IsNullOrEmpty(orderid) || string.IsNullOrEmpty(paymentId))
            {
                Response.Write("Error: Event or Data is not available !!!");
            }
            else if (Method == method_BankTransfer)
            {
                Response.Write("Ignore Bank Transfer");
            }
            else
            {
                string isUpdated = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(
                     garvaNor.ssFunctions.GetDbTableName("livedrcr")
                    , "lSuccess", "mer_txnid = @cOrderid ", new Dictionary<string, object>() { { "@cOrderid", orderid } });

                if (string.IsNullOrEmpty(isUpdated))
                {
                    Response.Write("Error: Invalid Data !!!");
                }
                else
                {
                    bool boolIsUpdated = Convert.ToBoolean(isUpdated);
                    if (boolIsUpdated)
                    {
                        Response.Write("Error: Data was already updated !!!");
                    }
                    else
                    {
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
    }
}
