/*
 * Builds the ACH mandate registration request from a single-table NMFIIService DataSet whose
 * service_request columns hold the IIN, the bank account, and the mandate's date range and amount.
 * The constructor appends the endpoint name to Url and defines the columns. The ACH_Data setter
 * puts the broker credentials in row 0 and serializes the DataSet into PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class ACH_MandateRegistrations : dalteLio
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

                // Throws when service_request has no rows; only row 0 gets credentials, so any
                // further rows keep whatever the caller put in those columns.
                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                xmlDoc.LoadXml(_ACH_Data.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public ACH_MandateRegistrations()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "ACHMANDATEREGISTRATIONS";

            string[] strColumns = { "appln_id", "password","broker_code",  "iin", "acc_no", "acc_type", "ifsc_code", "bank_name",
                "branch_name", "micr_no", "uc", "ach_fromdate", "ach_todate", "ach_amount"};

            _ACH_Data = new DataSet("NMFIIService");
            DataTable Master = _ACH_Data.Tables.Add("service_request");

            foreach (string strTemp in strColumns)
            {
                Master.Columns.Add(strTemp);
                Master.Columns[strTemp].DefaultValue = "";
            }
        }

        #endregion

    }
}
