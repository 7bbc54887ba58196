/*
 * Builds the purchase request. The constructor appends the endpoint name to Url and creates an
 * NMFIIService DataSet. Its service_request header covers investor, sub-broker, payment
 * instrument, nominee, SIP bank and ACH mandate columns, and a separate childtrans table holds
 * per-scheme lines with SIP dates, frequency and input_ref_no. A caller fills the template from
 * PurchaseData and assigns it back; the setter stamps credentials into header row 0 and serializes
 * the DataSet into PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class PurchaseTrxn : dalteLio
    {
        #region " data members "

        /// <summary>
        /// Template exposed by the getter until the setter replaces it.
        /// </summary>
        private DataSet _PurchaseData;

        #endregion

        #region " constructors / destructor "

        public PurchaseTrxn()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "PURCHASETRXN";

            string[] strMstColumns = {  "appln_id", "password","broker_code","iin",  "sub_trxn_type",  "poa", "trxn_acceptance", "demat_user",
									"dp_id", "bank", "ac_no", "ifsc_code", "sub_broker_arn_code","sub_broker_code","euin_opted",
									"euin","trxn_execution","remarks", "payment_mode","billdesk_bank","instrm_bank", "instrm_ac_no", "instrm_no",
									"instrm_amount", "instrm_date", "instrm_branch", "instrm_charges", "micr", "rtgs_code", "neft_ifsc",
									"advisory_charge", "dd_charge",  "cheque_deposit_mode", "debit_amount_type",
									"nominee_flag", "no_of_nominee", "nominee1_name","nominee1_dob", "nominee1_addr1","nominee1_addr2", "nominee1_addr3",
									"nominee1_city", "nominee1_state","nominee1_pincode",  "nominee1_relation",  "nominee1_percent",
									"nominee1_guard_name","nominee1_guard_pan", "nominee2_name",
									"nominee2_dob",  "nominee2_relation", "nominee2_percent", "nominee2_guard_name", "nominee2_guard_pan",
									"nominee3_Name","nominee3_dob", "nominee3_relation",  "nominee3_percent", "nominee3_guard_name",  "nominee3_guard_pan",
									"sip_micr_no", "sip_bank", "sip_branch", "sip_acc_no", "sip_ac_type", "sip_ifsc_code", 
									"umrn", "ach_amt", "ach_fromdate", "ach_enddate", "until_cancelled","Return_paymnt_flag","Client_callback_url", "trans_count"
									};
            string[] strChildColumns = { "amc", "folio", "product_code", "reinvest", "amount","sip_from_date",
                                            "sip_end_date", "sip_freq", "sip_amount","sip_period_day", "input_ref_no" };

            _PurchaseData = new DataSet("NMFIIService");
            DataTable Master = _PurchaseData.Tables.Add("service_request");
            // No relation is added, so childtrans rows are serialized beside service_request, not
            // nested in it.
            DataTable Child = _PurchaseData.Tables.Add("childtrans");

            //Master Column Def
            foreach (string strTemp in strMstColumns)
            {
                Master.Columns.Add(strTemp);
                Master.Columns[strTemp].DefaultValue = "";
            }

            //Child Column Def
            foreach (string strTemp in strChildColumns)
            {
                Child.Columns.Add(strTemp);
                // The empty default ensures unfilled SIP columns still appear as empty elements
                // for rows created from this table.
                Child.Columns[strTemp].DefaultValue = "";
            }
        }

        #endregion

        #region " methods, properties, events "

        public DataSet PurchaseData
        {
            get
            {
                return _PurchaseData;
            }
            set
            {
                _PurchaseData = value;

                DataTable Master = _PurchaseData.Tables["service_request"];

                // Throws if no header row exists; the three values replace anything the caller put
                // there.
                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;


                // LoadXml discards the previous document, so PostContent reflects only this
                // DataSet.
                xmlDoc.LoadXml(_PurchaseData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

    }
}
