/*
 * Builds the switch-exception request, whose childtrans rows carry both source and target product
 * and reinvest columns. The constructor appends the endpoint name to Url and creates the empty
 * NMFIIService DataSet. The SwitchData setter takes the caller's filled copy, writes the
 * credentials into service_request row 0 and serializes it into PostContent. PostContent is
 * rebuilt only on that assignment, so later edits to the DataSet are not sent unless it is
 * assigned again.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.ExceptionTrxnServices
{
    public class SwitchTrxnException : dalteLio
    {
        #region " data members "

        private DataSet _SwitchData;

        #endregion

        #region " methods, properties, events "

        public DataSet SwitchData
        {
            get
            {
                return _SwitchData;
            }
            set
            {
                _SwitchData = value;

                DataTable Master = _SwitchData.Tables["service_request"];

                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                // No relation links the tables, so GetXml writes childtrans rows as siblings of
                // service_request under the NMFIIService root, not inside it.
                xmlDoc.LoadXml(_SwitchData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public SwitchTrxnException()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "SWITCHTRXNEXCEPTION";

            string[] strMstColumns = {  "appln_id", "password","broker_code","iin", "poa", "trxn_acceptance", "dp_id",
									"sub_broker_arn_code","sub_broker_code","euin_opted","euin", "remarks", "trans_count"};
            string[] strChildColumns = { "amc", "folio", "source_product_code", "target_product_code","source_reinvest", 
                                        "target_reinvest","amt_unit_type", "amt_unit", "all_units" };

            _SwitchData = new DataSet("NMFIIService");
            DataTable Master = _SwitchData.Tables.Add("service_request");
            DataTable Child = _SwitchData.Tables.Add("childtrans");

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
