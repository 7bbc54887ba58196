/*
 * Builds the request that ceases a systematic plan, identified by IIN and trxn_no, with a request
 * date, initiator, remarks and cease type. The constructor appends the endpoint name to Url and
 * builds the one-table template. Assigning TransactionData stamps the broker credentials into the
 * first row and serializes the DataSet to PostContent, the only point where the request body is
 * produced.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class CeaseSIP : dalteLio
    {
        #region " data members "

        private DataSet _TransactionData;

        #endregion

        #region " methods, properties, events "

        public DataSet TransactionData
        {
            get
            {
                return _TransactionData;
            }
            set
            {
                _TransactionData = value;

                DataTable Master = _TransactionData.Tables["service_request"];

                // A DataSet without a service_request table makes Master null, and this line then
                // throws.
                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                xmlDoc.LoadXml(_TransactionData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public CeaseSIP()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "CEASESIP";

            string[] strMstColumns = {  "appln_id", "password","broker_code",
            										"iin","trxn_no", "cease_req_date", 
            										"initiated_by","nigo_remarks", "ceasetrxn_type"  
            										};

            _TransactionData = new DataSet("NMFIIService");
            DataTable Master = _TransactionData.Tables.Add("service_request");

            //Master Column Def
            foreach (string strTemp in strMstColumns)
            {
                Master.Columns.Add(strTemp);
                Master.Columns[strTemp].DefaultValue = "";
            }
        }

        #endregion

    }
}
