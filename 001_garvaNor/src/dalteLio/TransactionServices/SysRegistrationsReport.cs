/*
 * Builds the request document for a systematic registration report: a single service_request table
 * in which report_type and ceased_trxn sit beside the date range and cust_id. The caller adds one
 * row to the DataSet made by the constructor and assigns it to RegistrationData. That setter
 * writes the credentials into the row and serializes the set into PostContent, which then stays
 * unchanged until the next assignment.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class SysRegistrationsReport : dalteLio
    {
        private DataSet _RegistrationData;
        public DataSet RegistrationData
        {
            get
            {
                return this._RegistrationData;
            }
            set
            {
                this._RegistrationData = value;
                DataTable query_request = this._RegistrationData.Tables["service_request"];
                query_request.Rows[0]["appln_id"] = this.ApplicationId;
                query_request.Rows[0]["password"] = this.Password;
                query_request.Rows[0]["broker_code"] = this.BrokerCode;

                this.xmlDoc.LoadXml(this._RegistrationData.GetXml());
                this.PostContent = this.xmlDoc.OuterXml;
            }
        }
        public SysRegistrationsReport()
            : base(dalteLio.Services.TransactionServices)
        {
            Url += "SYSREGISTRATIONSREPORT";
            String[] query_request_column = { "appln_id",
                             "password",
                             "broker_code",

                             "fromdate",
                             "todate",
                             "report_type",
                             "ceased_trxn",
                             "cust_id"};
            this._RegistrationData = new DataSet("NMFIIService");
            DataTable query_request = this._RegistrationData.Tables.Add("service_request");
            foreach (string col in query_request_column)
            {
                query_request.Columns.Add(col);
                // Every column is a string defaulting to "", so fields the caller never sets are
                // still written as empty elements.
                query_request.Columns[col].DefaultValue = "";
            }
        }
    }
}
