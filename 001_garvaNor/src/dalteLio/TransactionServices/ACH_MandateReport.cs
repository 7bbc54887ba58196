/*
 * Builds the ACH mandate report request: one service_request row with credentials, a from/to date
 * range and cust_id. The constructor appends the endpoint name to Url and defines the columns with
 * empty defaults. Assigning ACH_Data fills the credentials into row 0 and stores the serialized
 * DataSet as PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class ACH_MandateReport : dalteLio
    {
        #region " data members "

        private DataSet _ACH_Data;

        #endregion

        #region " methods, properties, events "

        public DataSet ACH_Data
        {
            get
            {
                return _ACH_Data;
            }
            set
            {
                _ACH_Data = value;

                DataTable Master = _ACH_Data.Tables["service_request"];

                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                xmlDoc.LoadXml(_ACH_Data.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public ACH_MandateReport()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "ACHMANDATEREPORT";

            string[] strColumns = { "appln_id", "password","broker_code", "ach_fromdate", "ach_todate", "cust_id"};

            _ACH_Data = new DataSet("NMFIIService");
            DataTable Master = _ACH_Data.Tables.Add("service_request");

            foreach (string strTemp in strColumns)
            {
                Master.Columns.Add(strTemp);
                // With an empty default, a row created from this table emits every element, even
                // unfilled ones, because GetXml drops DBNull values.
                Master.Columns[strTemp].DefaultValue = "";
            }
        }

        #endregion
    }
}
