/*
 * Builds the request document for a systematic-plan cease report: one service_request table of
 * search fields and no child table. After the constructor creates the empty NMFIIService DataSet,
 * the caller adds a row, sets fromdate, todate or cust_id, and assigns the DataSet to CeaseData,
 * which fills in the credentials and refreshes PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class SysCeaseReport : dalteLio
    {
        private DataSet _CeaseData;
        public DataSet CeaseData
        {
            get
            {
                return this._CeaseData;
            }
            set
            {
                this._CeaseData = value;
                // Without at least one service_request row this throws. Credentials go into the
                // first row only, so any further rows are sent without them.
                DataTable query_request = this._CeaseData.Tables["service_request"];
                query_request.Rows[0]["appln_id"] = this.ApplicationId;
                query_request.Rows[0]["password"] = this.Password;
                query_request.Rows[0]["broker_code"] = this.BrokerCode;

                this.xmlDoc.LoadXml(this._CeaseData.GetXml());
                this.PostContent = this.xmlDoc.OuterXml;
            }
        }
        public SysCeaseReport()
            : base(dalteLio.Services.TransactionServices)
        {
            Url += "SYSCEASEREPORT";
            String[] query_request_column = { "appln_id",
                             "password",
                             "broker_code",
                             "fromdate",
                             "todate",
                             "cust_id"};
            this._CeaseData = new DataSet("NMFIIService");
            DataTable query_request = this._CeaseData.Tables.Add("service_request");
            foreach (string col in query_request_column)
            {
                query_request.Columns.Add(col);
                query_request.Columns[col].DefaultValue = "";
            }
        }
    }
}
