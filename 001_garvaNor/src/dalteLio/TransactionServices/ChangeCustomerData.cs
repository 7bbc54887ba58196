/*
 * Builds the change-customer-data request: one wide service_request row with the investor's
 * identity, addresses, NRI address, bank branch, two joint holders and up to three nominees. The
 * constructor appends the endpoint name to Url and creates each column with an empty default. The
 * CustomerData setter overwrites the credential columns of row 0 and turns the DataSet into the
 * XML held in PostContent. Credentials are read at assignment, so they must be set first.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class ChangeCustomerData : dalteLio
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
                // The caller's DataSet is kept by reference and modified in place by the lines
                // below.
                _CustomerData = value;

                DataTable Master = _CustomerData.Tables["service_request"];

                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                xmlDoc.LoadXml(_CustomerData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public ChangeCustomerData()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "CHANGECUSTOMERDATA";
            // Names become XML element names exactly as written, so case matters; nominee3_Name,
            // for example, is emitted with a capital N while the other nominee fields are lower
            // case.
            string[] strColumns = { "appln_id", "password","broker_code", "title", "inv_name", "iin",
            											"dob", "occupation", "mfu_can", "dp_id", "father_name","mother_name",
            											"addr1","addr2", "addr3", "city", "state", "pincode","country",
            											"mobile_no", "res_phone", "off_phone","res_fax", "off_fax","email",
            											"nri_addr1", "nri_addr2", "nri_addr3","nri_city", "nri_state", "nri_pincode","nri_country",
            											"acc_no", "acc_type", "ifsc_code","branch_name", "branch_addr1", "branch_addr2","branch_addr3",
            											"branch_city", "branch_pincode", "branch_country",
            											"jh1_name", "jh1_dob", "jh2_name", "jh2_dob",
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
                // Rows created from this table start with empty strings, so unfilled nominee
                // fields still appear as empty elements.
                Master.Columns[strTemp].DefaultValue = "";
            }


        }

        #endregion

    }
}
