/*
 * Builds the IIN lookup request from one service_request row holding tax status and holding
 * nature. The row also holds the exemption flag and PAN of the first holder, both joint holders
 * and the guardian. The constructor appends the endpoint name to Url and creates the template; the
 * CustomerData setter stamps credentials into row 0 and serializes the DataSet into PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class Get_IIN : dalteLio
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
                _CustomerData = value;

                DataTable Master = _CustomerData.Tables["service_request"];

                Master.Rows[0]["appln_id"] = this.ApplicationId;
                Master.Rows[0]["password"] = this.Password;
                Master.Rows[0]["broker_code"] = this.BrokerCode;

                // This is the only place the request body is built, so changes to the DataSet
                // after assignment are not sent unless it is assigned again.
                xmlDoc.LoadXml(_CustomerData.GetXml());
                this.PostContent = xmlDoc.OuterXml;
            }
        }

        #endregion

        #region " constructors / destructor "

        public Get_IIN()
            : base(dalteLio.Services.TransactionServices)
        {
            this.Url += "GETIIN";
            string[] strColumns = { "appln_id", "password","broker_code", "tax_status", "hold_nature",
            											"exempt_flag",  "fh_pan","jh1_exempt_flag",
            											"jh1_pan", "jh2_exempt_flag", "jh2_pan", "guardian_pan"
            										};

            _CustomerData = new DataSet("NMFIIService");
            DataTable Master = _CustomerData.Tables.Add("service_request");

            //Master Column Def
            foreach (string strTemp in strColumns)
            {
                Master.Columns.Add(strTemp);
                Master.Columns[strTemp].DefaultValue = "";
            }
        }

        #endregion

    }
}
