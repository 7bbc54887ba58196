/*
 * Builds the redemption request. The constructor appends the endpoint name to Url and creates an
 * NMFIIService DataSet with a service_request header of IIN, payout bank and remarks columns. A
 * separate childtrans table has rows giving amc, folio, product_code, amt_unit_type, amt_unit,
 * all_units and input_ref_no. Assigning RedeemData stamps credentials into header row 0 and
 * serializes the DataSet into PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class RedeemTrxn : dalteLio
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
                // The caller's DataSet replaces the template and is changed in place by the
                // following lines.
                _RedeemData = value;

                DataTable Master = _RedeemData.Tables["service_request"];

                // Requires at least one service_request row; the credentials must already be set
                // on this object.
                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                xmlDoc.LoadXml(_RedeemData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public RedeemTrxn()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "REDEEMTRXN";


            string[] strMstColumns = {  "appln_id", "password","broker_code",
									"iin", "poa", "trxn_acceptance", "dp_id",
									"acc_no", "bank_name", "ifsc_code",
									"remarks", "trans_count"};
            string[] strChildColumns = { "amc", "folio", "product_code",
									"amt_unit_type", "amt_unit", "all_units","input_ref_no"};

            _RedeemData = new DataSet("NMFIIService");
            DataTable Master = _RedeemData.Tables.Add("service_request");
            DataTable Child = _RedeemData.Tables.Add("childtrans");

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
                // The empty default makes every column emit an element in rows created from this
                // table.
                Child.Columns[strTemp].DefaultValue = "";
            }
        }

        #endregion

    }
}
