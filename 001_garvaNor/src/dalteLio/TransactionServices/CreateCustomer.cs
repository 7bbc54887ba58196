/*
 * Builds the create-customer request from one service_request row. The row covers the first
 * holder's PAN and exemption details, tax status, KYC, contact and NRI addresses and bank branch.
 * It also covers two joint holders with their own PAN, KYC and contact columns, up to three
 * nominees, and a guardian. The constructor appends the endpoint name to Url and defines the
 * columns; assigning CustomerData stamps credentials into row 0 and serializes the DataSet into
 * PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class CreateCustomer : dalteLio
    {
        #region " data members "

        /// <summary>
        /// Holds the constructor's template until the setter runs, then the caller's DataSet.
        /// </summary>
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
                _CustomerData = value;

                DataTable Master = _CustomerData.Tables["service_request"];

                // Overwrites whatever the caller placed in these columns. The values come from
                // this object at the moment of assignment, so setting ApplicationId, Password or
                // BrokerCode afterwards has no effect on PostContent.
                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                xmlDoc.LoadXml(_CustomerData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public CreateCustomer()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "CREATECUSTOMER";
            // Each name must appear once, since Columns.Add throws on a duplicate column name.
            string[] strColumns = {  "appln_id", "password","broker_code", "process_mode", "title", "inv_name", "pan",
            											"valid_pan", "exemption", "exempt_category", "exempt_ref_no", "dob", "hold_nature", "tax_status","kyc",
            											"occupation", "mfu_can", "dp_id", "father_name","mother_name", "trxn_acceptance",
            											"addr1","addr2", "addr3", "city", "state", "pincode","country",
            											"mobile_no", "res_phone", "off_phone","res_fax", "off_fax","email",
            											"nri_addr1", "nri_addr2", "nri_addr3","nri_city", "nri_state","nri_pincode","nri_country",
            											"bank_name", "acc_no", "acc_type", "ifsc_code","branch_name",
            											"branch_addr1", "branch_addr2","branch_addr3", "branch_city", "branch_pincode", "branch_country",
            											"jh1_name", "jh1_pan", "jh1_valid_pan", "jh1_exemption", "jh1_exempt_category", "jh1_exempt_ref_no", "jh1_dob", "jh1_kyc", "jh1_email", "jh1_mobile_no",
            											"jh2_name", "jh2_pan", "jh2_valid_pan", "jh2_exemption", "jh2_exempt_category", "jh2_exempt_ref_no", "jh2_dob", "jh2_kyc", "jh2_email", "jh2_mobile_no",
            											"no_of_nominee", "nominee1_type","nominee1_name", "nominee1_dob", "nominee1_addr1","nominee1_addr2", "nominee1_addr3",
            											"nominee1_city", "nominee1_state","nominee1_pincode",  "nominee1_relation",  "nominee1_percent",
            											"nominee1_guard_name","nominee1_guard_pan",
            											"nominee2_type", "nominee2_name","nominee2_dob", "nominee2_relation", "nominee2_percent", "nominee2_guard_name", "nominee2_guard_pan", 
            											"nominee3_type", "nominee3_Name","nominee3_dob", "nominee3_relation",  "nominee3_percent",  "nominee3_guard_name",  "nominee3_guard_pan",
            											"guard_name","guard_pan", "guard_valid_pan", "guard_exemption", "guard_exempt_category", "guard_pan_ref_no", "guard_dob", "guard_kyc"
            										};

            _CustomerData = new DataSet("NMFIIService");
            DataTable Master = _CustomerData.Tables.Add("service_request");

            //Master Column Def
            foreach (string strTemp in strColumns)
            {
                Master.Columns.Add(strTemp);
                // The empty default keeps every holder, nominee and guardian element in the output
                // even when unused.
                Master.Columns[strTemp].DefaultValue = "";
            }


        }

        #endregion

    }
}
