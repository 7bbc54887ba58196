/*
 * Handles the browser's return from the Razorpay checkout. Page_Load reads the payment id, order
 * id and signature posted in the form and verifies the signature. It then passes the order id to
 * Update_Data, which marks the matching livedrcr row as paid and switches the page from its error
 * panels to its success panels. The panels are divs shown or hidden through inline display styles,
 * and setErrorMsg sets the failure layout. Save_Transaction updates livedrcr in a similar way and
 * also writes one JVHEADFILE row and one JVFILE line crediting the paid amount, then reports the
 * outcome in a browser alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Razorpay.Api;

using garvaNor;
using DevExpress.Web;

using System.Data.SqlClient;

namespace Connect_DotNet.RazorPay
{
    public partial class Charge : System.Web.UI.Page
    {
        /// <summary>
        /// Inline CSS display values used to show or hide the message panels.
        /// </summary>
        public const string displayNone = "none";
        public const string displayBlock = "block";

        /// <summary>
        /// Each filter/table pair is rebuilt on every call that uses it, so no rows carry over
        /// between calls.
        /// </summary>
        ssDataFilter oLivedrcrFilter;
        ssDataTable oLivedrcrTable;

        ssDataFilter oJVHEADFILEFilter;
        ssDataTable oJVHEADFILETable;

        ssDataFilter oJVFILEFilter;
        ssDataTable oJVFILETable;

        private CommonFunctions oCommonFunctions = new CommonFunctions();

        /**
         * This method is used to set values to show payment error message
         * */
        private void setErrorMsg()
        {
            // Shows only the error panel and hides the transaction details and the success text.
            divErrorMsg.Style.Add("display", displayBlock);
            divTransactionInfo.Style.Add("display", displayNone);
            divSuccessMsg.Style.Add("display", displayNone);
            footerMsg.InnerHtml = "We apologize for any inconvenience this may have caused.";
        }

        /**
         * This method is called at page load
         * */
        protected void Page_Load(object sender, EventArgs e)
        {
            // On a first request the failure layout is the default, and only a completed
            // Update_Data replaces it with the success layout.
            if (!Page.IsPostBack)
            {
                setErrorMsg();
            }

            // Payment ID
            string paymentId = Request.Form["razorpay_payment_id"];
            // Order ID
            string orderId = Request.Form["razorpay_order_id"];
            // Digital signature
            string razorpaySignature = Request.Form["razorpay_signature"];

            // The signature is not checked here; an empty signature is left for the verification
            // step below to reject.
            if (string.IsNullOrEmpty(paymentId) || string.IsNullOrEmpty(orderId))
            {
                // Payment failed
                this.setErrorMsg();
                // Every alert on this page is registered under the key "alertMessage", and
                // ScriptManager ignores a second block with the same type and key in one request.
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Something went wrong, Payment failed !!!');", true);
            }
            else
            {
                // Initialize a Razorpay client with API Keys
                string key = garvaNor.ssFunctions.GetKeyData("API_RAZOR_KEY", "", 0);
                // The key and secret come from application key data rather than the request, so
                // the browser cannot supply them.
                string secretKey = garvaNor.ssFunctions.GetKeyData("API_RAZOR_SECRETKEY", "", 0);

                RazorpayClient client = new RazorpayClient(key, secretKey);

                // These key names are the fields Utils.verifyPaymentSignature reads from the
                // dictionary.
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add("razorpay_payment_id", paymentId);
                attributes.Add("razorpay_order_id", orderId);
                attributes.Add("razorpay_signature", razorpaySignature);

                try
                {
                    // Throws when the signature does not match the order and payment ids.
                    Utils.verifyPaymentSignature(attributes);
                }
                catch (System.Exception)
                {
                    // Payment failed
                    this.setErrorMsg();
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Something went wrong, Payment failed !!!')", true);
                    // Returning here means an unverified payment never reaches Update_Data, so
                    // livedrcr is left untouched.
                    return;
                }
                try
                {
                    // If this throws partway through, the panels set before the failure stay. For
                    // example, a failing ssUpdate leaves the transaction details visible next to
                    // the error panel, and the alert quotes the payment id so the user can refer
                    // to it.
                    Update_Data(orderId, paymentId);
                }
                catch (System.Exception exc)
                {
                    // Payment verified but the record could not be updated
                    ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Payment received (Payment Id : " + HttpUtility.JavaScriptStringEncode(paymentId) + ") but could not be recorded: " + HttpUtility.JavaScriptStringEncode(exc.Message) + "')", true);
                }
            }
        }

        /**
         * This method is used to update online paymnent transaction
         * in the database table
         * */
        private void Update_Data(string cOrderId, string paymentId, bool isSuccess = true)
        {
            // The company code is found through the order id, which livedrcr stores in mer_txnid.
            string cCo = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "co", "mer_txnid = @cOrderId ", new Dictionary<string, object> { { "@cOrderId", cOrderId } });

            string cProductId = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("M_ATOMSETUP"), "productid", "co = @cCo ", new Dictionary<string, object> { { "@cCo", cCo } });

            oLivedrcrFilter = new ssDataFilter();
            oLivedrcrFilter.TableName = "livedrcr";
            // The non-empty check stops an order id from ever matching rows whose mer_txnid is
            // blank.
            oLivedrcrFilter.AddWhere("mer_txnid<>'' AND mer_txnid=@cOrderId");
            oLivedrcrTable = oLivedrcrFilter.getDataTable(new Dictionary<string, object>
            {
                { "@cOrderId", cOrderId }
            }, true);
            // The order and payment ids are shown even when no livedrcr row matches.
            divTransactionInfo.Style.Add("display", displayBlock);
            spanOrderId.InnerHtml = cOrderId;
            spanPaymentId.InnerHtml = paymentId;

            // With no matching row, the bank and amount spans keep whatever the markup holds.
            if (oLivedrcrTable.Rows.Count > 0)
            {
                spanBank.InnerHtml = Convert.ToString(oLivedrcrTable.Rows[0]["bank_name"]).Trim();
                spanAmount.InnerHtml = Convert.ToString(oLivedrcrTable.Rows[0]["Amount"]).Trim();
            }
            oLivedrcrTable.ssReplace("lSuccess", true);
            // The server time is stored as a DateTime here, while Save_Transaction writes the raw
            // string.
            oLivedrcrTable.ssReplace("SuccessDTTm", Convert.ToDateTime(ssFunctions.GetServerDateTime()));
            oLivedrcrTable.ssReplace("gw_txnid", paymentId);
            oLivedrcrTable.ssReplace("bank_txnid", paymentId);
            // Page_Load passes no isSuccess, so this records true, and the call is reached only
            // after the signature check passed.
            oLivedrcrTable.ssReplace("RSigMatch", isSuccess);
            oLivedrcrTable.ssUpdate();

            // The success layout is set only after ssUpdate returns without throwing.
            divErrorMsg.Style.Add("display", displayNone);
            divSuccessMsg.Style.Add("display", displayBlock);
            footerMsg.InnerHtml = "Thanks for your payment once again";
        }

        /**
         * This method is used to store online paymnent transaction
         * in the database table
         * */
        private bool Save_Transaction(string cOrderId, string paymentId, bool isSuccess = true)
        {
            // Five separate single-field lookups read the same livedrcr row by mer_txnid.
            string cSubcd = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "SUBCD", "mer_txnid = @cOrderId ", new Dictionary<string, object> { { "@cOrderId", cOrderId } });
            string cCo = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "co", "mer_txnid = @cOrderId ", new Dictionary<string, object> { { "@cOrderId", cOrderId } });
            string cAmount = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "Amount", "mer_txnid = @cOrderId ", new Dictionary<string, object> { { "@cOrderId", cOrderId } });
            string cAcno = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "acno", "mer_txnid = @cOrderId ", new Dictionary<string, object> { { "@cOrderId", cOrderId } });
            string cBankName = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("livedrcr"), "bank_name", "mer_txnid = @cOrderId ", new Dictionary<string, object> { { "@cOrderId", cOrderId } });
           
            // The branch comes from dlmast through the sub code of the order, not from livedrcr.
            string cBranchId = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(ssFunctions.GetDbTableName("dlmast"), "BranchId", "SUBCD = @cSubcd ", new Dictionary<string, object> { { "@cSubcd", cSubcd } });

            string serverDateTime = garvaNor.ssFunctions.GetServerDateTime();

            oLivedrcrFilter = new ssDataFilter();
            oLivedrcrFilter.TableName = "livedrcr";
            oLivedrcrFilter.AddWhere("mer_txnid=@cOrderId");
            oLivedrcrTable = oLivedrcrFilter.getDataTable(new Dictionary<string, object>
            {
                { "@cOrderId", cOrderId }
            }, true);
            oLivedrcrTable.ssReplace("gw_txnid", paymentId);
            oLivedrcrTable.ssReplace("lSuccess", isSuccess);
            oLivedrcrTable.ssReplace("SuccessDTTm", serverDateTime);

            oJVHEADFILEFilter = new ssDataFilter();
            oJVHEADFILEFilter.TableName = "JVHEADFILE";
            // The filter "1=2" matches no rows, so the table arrives empty with only its schema,
            // and ssAppendBlank adds exactly one new voucher header.
            oJVHEADFILEFilter.AddWhere("1=2");
            oJVHEADFILETable = oJVHEADFILEFilter.getDataTable(true);
            oJVHEADFILETable.ssAppendBlank();
            oJVHEADFILETable.ssReplace("co", cCo);
            oJVHEADFILETable.ssReplace("tt", "FT");
            oJVHEADFILETable.ssReplace("Vrdt", garvaNor.ssFunctions.GetServerDateTime(true));
            oJVHEADFILETable.ssReplace("BranchId", cBranchId);


            oJVFILEFilter = new ssDataFilter();
            oJVFILEFilter.TableName = "JVFILE";
            oJVFILEFilter.AddWhere("1=2");
            // The line table is built the same way, so the voucher has one credit line and no
            // debit line is added here.
            oJVFILETable = oJVFILEFilter.getDataTable(true);
            oJVFILETable.ssAppendBlank();
            oJVFILETable.ssReplace("co", cCo);
            oJVFILETable.ssReplace("tt", "FT");
            oJVFILETable.ssReplace("Vrdt", garvaNor.ssFunctions.GetServerDateTime(true));
            oJVFILETable.ssReplace("BranchId", cBranchId);
            oJVFILETable.ssReplace("Accd", "62 ");
            oJVFILETable.ssReplace("SubCode", cSubcd);
            // The credit amount is the livedrcr Amount text for this order.
            oJVFILETable.ssReplace("AmtCr", cAmount);
            oJVFILETable.ssReplace("AutoJv", true);
            oJVFILETable.ssReplace("AutoType", "Razor_PG");
            // For example, acno "A1 " at bank "X" with payment "pay_1" gives "Online Payment from
            // A/c : A1 in X with RazorPay. Payment Id : pay_1".
            oJVFILETable.ssReplace("Narr", "Online Payment from A/c : " + cAcno.Trim() + " in " + cBankName + " with RazorPay. Payment Id : " + paymentId.Trim());

            try
            {
                // The order is livedrcr first, then the header, then the line. An exception from
                // any of them skips the rest and returns false.
                oLivedrcrTable.ssUpdate();

                oJVHEADFILETable.ssUpdate();
                oJVFILETable.ssUpdate();
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Payment successful')", true);
                return true;
            }
            catch (Exception exc)
            {
                // JavaScriptStringEncode escapes quotes in the message so they cannot end the
                // alert string early.
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "alertMessage", "alert('Payment failed: " + HttpUtility.JavaScriptStringEncode(exc.Message.ToString()) + "')", true);
                return false;
            }
        }


    }
}
