/*
 * Builds the bank mandate registration request: a single service_request row with process_flag,
 * IIN, account, branch address and proof_of_account columns. The constructor appends the endpoint
 * name to Url and creates the template DataSet. A caller fills a row, sets the credentials on the
 * object, then assigns BankData. The setter stamps appln_id, password and broker_code into row 0
 * and serializes everything into PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class BankMandateRegistration : dalteLio
    {
        #region " data members "

        private DataSet _BankData;

        #endregion

        #region " methods, properties, events "

        public DataSet BankData
        {
            get
            {
                return _BankData;
            }
            set
            {
                _BankData = value;

                DataTable Master = _BankData.Tables["service_request"];

                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                // LoadXml replaces the whole content of xmlDoc with the DataSet XML, so any
                // elements the document held before are dropped.
                xmlDoc.LoadXml(_BankData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public BankMandateRegistration()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "BANKMANDATEREGISTRATION";

            string[] strColumns = {  "appln_id", "password","broker_code", "process_flag",
            											"iin","acc_no", "acc_type", "ifsc_code", "micr_no", "bank_name", "branch_name",
            											"branch_address1","branch_address2", "branch_address3","branch_city",
            											"branch_country", "branch_pincode","proof_of_account"
            										};

            _BankData = new DataSet("NMFIIService");
            DataTable Master = _BankData.Tables.Add("service_request");

            foreach (string strTemp in strColumns)
            {
                Master.Columns.Add(strTemp);
                Master.Columns[strTemp].DefaultValue = "";
            }
        }

        #endregion

    }
}
