/*
 * Marks a gateway order as paid in livedrcr and turns JSON values into strings with type-dependent
 * defaults. Update_Data finds the order's rows by mer_txnid and writes the success flag, the time,
 * the payment id and the signature result in one save.
 */
using Newtonsoft.Json.Linq;
using garvaNor;
using System;


namespace Connect_DotNet.RazorPay
{
    public partial class webhooks : System.Web.UI.Page
    {
        void Update_Data(string cOrderId, string paymentId, bool isSuccess = true)
        {
            // Reads the order's co from livedrcr and then that co's productid from M_ATOMSETUP,
            // each through a parameterized single-field query.
            string cGrpCode = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("livedrcr"), "co", "mer_txnid = @cOrderId ", new System.Collections.Generic.Dictionary<string, object> {
                { "@cOrderId", cOrderId}
            });
            string cProductId = ssApp.oApp.SessionVars.oDbEngine.getSingleFieldParameterized(garvaNor.ssFunctions.GetDbTableName("M_ATOMSETUP"), "productid", "co = @cCo ", new System.Collections.Generic.Dictionary<string, object> {
                                    { "@cCo", cGrpCode}
            });
            // The filter and table fields are rebuilt on every call, so the rows edited are always
            // those of the order passed in.
            oLivedrcrFilter = new ssDataFilter();

            oLivedrcrFilter.TableName = "livedrcr";
            oLivedrcrFilter.AddWhere("mer_txnid=@cOrderId");
            
            oLivedrcrTable = oLivedrcrFilter.getDataTable(new System.Collections.Generic.Dictionary<string, object> {
                { "@cOrderId", cOrderId}
            },true);

            // lSuccess is set to true whatever isSuccess is; isSuccess only reaches RSigMatch.
            oLivedrcrTable.ssReplace("lSuccess", true);
            oLivedrcrTable.ssReplace("SuccessDTTm", Convert.ToDateTime(garvaNor.ssFunctions.GetServerDateTime(false)));

            // The same payment id goes into both the gateway and the bank transaction columns.
            oLivedrcrTable.ssReplace("gw_txnid", paymentId);
            oLivedrcrTable.ssReplace("bank_txnid",paymentId);
            oLivedrcrTable.ssReplace("RSigMatch", isSuccess);
            oLivedrcrTable.ssUpdate();
        }

        string JsonToString(JValue jValue, string cType = TypeString)
        {
            // Convert.ToString returns the value's text, and a null or empty value falls to the
            // default below. For example, an empty value with TypeInt gives "0", and with
            // TypeString gives "".
            string cField = Convert.ToString(jValue);

            if (string.IsNullOrEmpty(cField))
            {
                if (cType == TypeInt | cType == TypeDouble | cType == TypeBoolean)
                {
                    cField = "0";
                }
                else
                {
                    cField = "";
                }
            }
            return cField;
        }
    }
}
