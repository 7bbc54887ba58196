/*
 * Builds the redemption-exception request. The constructor appends the endpoint name to Url and
 * builds an empty NMFIIService DataSet with a service_request header table and an unlinked
 * childtrans table. A caller takes RedeemData, fills one header row and any childtrans rows, and
 * assigns it back. The setter then stamps the broker credentials into the header row and
 * serializes the DataSet into PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.ExceptionTrxnServices
{
    public class RedeemTrxnException : dalteLio
    {
        #region " data members "

        private DataSet _RedeemData;

        #endregion

        #region " methods, properties, events "

        public DataSet RedeemData
        {
            get
            {
                return _RedeemData;
            }
            set
            {
                _RedeemData = value;

                DataTable Master = _RedeemData.Tables["service_request"];

                // Throws unless service_request has at least one row. ApplicationId, Password and
                // BrokerCode are read only at this point, so they must be set on the object before
                // the DataSet is assigned.
                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                xmlDoc.LoadXml(_RedeemData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public RedeemTrxnException()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "REDEEMTRXNEXCEPTION";


            string[] strMstColumns = {  "appln_id", "password","broker_code","iin", "poa", "trxn_acceptance", "dp_id",
									"acc_no", "bank_name", "ifsc_code","remarks", "trans_count"};
            string[] strChildColumns = { "amc", "folio", "product_code", "amt_unit_type", "amt_unit", "all_units", "reinvest" };

            _RedeemData = new DataSet("NMFIIService");
            DataTable Master = _RedeemData.Tables.Add("service_request");
            DataTable Child = _RedeemData.Tables.Add("childtrans");

            //Master Column Def
            foreach (string strTemp in strMstColumns)
            {
                Master.Columns.Add(strTemp);
                // GetXml skips DBNull values, so this empty default keeps every column present as
                // an element in rows created from this table.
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
