/*
 * Builds the edit-customer request, keyed by iin, with one service_request row of investor
 * details, addresses, NRI address, bank branch and up to three nominees. It has no PAN, KYC,
 * joint-holder or guardian columns. The constructor appends the endpoint name to Url and creates
 * the template; the CustomerData setter stamps credentials into row 0 and serializes the DataSet
 * into PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class EditCustomer : dalteLio
    {
        #region " data members "

        private DataSet _CustomerData;

        #endregion

        #region " methods, properties, events "

        public DataSet CustomerData
        {
            get
            {
                return _CustomerData;
            }
            set
            {
                // From here on the getter returns the caller's DataSet rather than the template
                // built in the constructor.
                _CustomerData = value;

                DataTable Master = _CustomerData.Tables["service_request"];

                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                // GetXml output has NMFIIService as root and one service_request element per row,
                // each holding one child element per column in constructor column order.
                xmlDoc.LoadXml(_CustomerData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public EditCustomer()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "EDITCUSTOMER";
            string[] strColumns = { "appln_id", "password","broker_code", "iin","title", "inv_name",  "dob", "occupation", "mfu_can", "dp_id", "father_name", "mother_name",
            											"addr1","addr2", "addr3", "city", "state", "pincode","country",
            											"mobile_no", "res_phone", "off_phone","res_fax", "off_fax","email",
            											"nri_addr1", "nri_addr2", "nri_addr3","nri_city", "nri_state","nri_pincode","nri_country",
            											"bank_name", "acc_no", "acc_type", "ifsc_code","branch_name",
            											"branch_addr1", "branch_addr2","branch_addr3", "branch_city", "branch_pincode", "branch_country",
            											
            											"no_of_nominee", "nominee1_type","nominee1_name", "nominee1_dob", "nominee1_addr1","nominee1_addr2", "nominee1_addr3",
            											"nominee1_city", "nominee1_state","nominee1_pincode",  "nominee1_relation",  "nominee1_percent",
            											"nominee1_guard_name","nominee1_guard_pan",
            											"nominee2_type", "nominee2_name","nominee2_dob", "nominee2_relation", "nominee2_percent", "nominee2_guard_name", "nominee2_guard_pan", 
            											"nominee3_type", "nominee3_Name","nominee3_dob", "nominee3_relation",  "nominee3_percent",  "nominee3_guard_name",  "nominee3_guard_pan"
            										};

            _CustomerData = new DataSet("NMFIIService");
            DataTable Master = _CustomerData.Tables.Add("service_request");

            //Master Column Def
            foreach (string strTemp in strColumns)
            {
                Master.Columns.Add(strTemp);
                // With an empty default, a new row serializes unfilled fields as empty elements
                // instead of leaving them out.
                Master.Columns[strTemp].DefaultValue = "";
            }
        }

        #endregion

    }
}
