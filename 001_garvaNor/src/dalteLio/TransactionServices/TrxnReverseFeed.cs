/*
 * Builds the request document for a transaction reverse feed: a single service_request table
 * holding iin, from_date, to_date and unique_no beside the credentials. The caller adds a row to
 * the DataSet made here and assigns it to ReverseFeedData, which fills in the credentials and
 * serializes the set into PostContent.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class TrxnReverseFeed : dalteLio
    {
        private DataSet _ReverseFeedData;
        public DataSet ReverseFeedData
        {
            get
            {
                return this._ReverseFeedData;
            }
            set
            {
                this._ReverseFeedData = value;
                // If the assigned DataSet has no service_request row, this throws before
                // PostContent is touched. By then the field already holds the new DataSet, so the
                // getter and PostContent no longer match.
                DataTable query_request = this._ReverseFeedData.Tables["service_request"];
                query_request.Rows[0]["appln_id"] = this.ApplicationId;
                query_request.Rows[0]["password"] = this.Password;
                query_request.Rows[0]["broker_code"] = this.BrokerCode;

                this.xmlDoc.LoadXml(this._ReverseFeedData.GetXml());
                this.PostContent = this.xmlDoc.OuterXml;
            }
        }
        public TrxnReverseFeed()
            : base(dalteLio.Services.TransactionServices)
        {
            Url += "TRXNREVERSEFEED";
            String[] query_request_column = { "appln_id",
                             "password",
                             "broker_code",
                             "iin",
                             "from_date",
                             "to_date",
                             "unique_no"};
            this._ReverseFeedData = new DataSet("NMFIIService");
            DataTable query_request = this._ReverseFeedData.Tables.Add("service_request");
            foreach (string col in query_request_column)
            {
                query_request.Columns.Add(col);
                query_request.Columns[col].DefaultValue = "";
            }
        }
    }
}
