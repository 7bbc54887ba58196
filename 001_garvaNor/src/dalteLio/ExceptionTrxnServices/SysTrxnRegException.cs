/*
 * Builds the systematic-transaction exception request. Its service_request header carries the
 * transaction type, bank and ACH mandate columns, and its childtrans rows carry per-scheme
 * amounts, date ranges and periodicity. The constructor appends the endpoint name to Url and
 * creates every column with an empty default. The SysTrxnData setter writes appln_id, password and
 * broker_code into header row 0, overwriting any caller values, then turns the DataSet into XML
 * for PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.ExceptionTrxnServices
{
    public class SysTrxnRegException : dalteLio
    {
        #region " data members "

        /// <summary>
        /// Starts as the empty template built in the constructor; after assignment it is the
        /// caller's own DataSet, which the setter modifies in place.
        /// </summary>
        private DataSet _SysTrxnData;

        #endregion

        #region " methods, properties, events "

        public DataSet SysTrxnData
        {
            get
            {
                return _SysTrxnData;
            }
            set
            {
                _SysTrxnData = value;

                DataTable Master = _SysTrxnData.Tables["service_request"];

                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                xmlDoc.LoadXml(_SysTrxnData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public SysTrxnRegException()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "SYSTRXNREGEXCEPTION";

            // Column order here becomes the element order inside each service_request element in
            // the generated XML.
            string[] strMstColumns = {  "appln_id", "password","broker_code","iin",  "trxn_type", "dp_id",
									"euin_opted","euin","sub_brok_arn",  "trxn_acceptance", "acc_no","bank","branch","acc_type",  
									"micr_no","ifsc_code","debit_amt_type", "umrn","ach_amt", "ach_fromdate","ach_enddate",
                                    "until_cancelled", "trans_count"};
            string[] strChildColumns = { "amc", "folio", "product_code", "target_product","source_reinvest", "target_reinvest",
                                       "amt_unit_type", "amt_unit","all_unit","from_date", "to_date", "periodicity", 
                                        "period_day" };

            _SysTrxnData = new DataSet("NMFIIService");
            DataTable Master = _SysTrxnData.Tables.Add("service_request");
            DataTable Child = _SysTrxnData.Tables.Add("childtrans");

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
                Child.Columns[strTemp].DefaultValue = "";
            }
        }

        #endregion

    }
}
