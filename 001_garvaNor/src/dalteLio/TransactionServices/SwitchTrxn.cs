/*
 * Builds the request document for a mutual-fund switch. The constructor lays out an empty
 * NMFIIService DataSet with a service_request header table and a childtrans table for per-scheme
 * lines. The caller adds rows and assigns the DataSet to SwitchData, whose setter stamps the
 * credentials into the header and serializes the whole set into PostContent. PostContent changes
 * only in that setter, so edits made later through the getter are not sent until the DataSet is
 * assigned again.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class SwitchTrxn : dalteLio
    {
        private DataSet _SwitchData;
        public DataSet SwitchData
        {
            get
            {
                return this._SwitchData;
            }
            set
            {
                this._SwitchData = value;
                // service_request must already hold a row, or Rows[0] throws. Only that first row
                // gets appln_id, password and broker_code from the base properties.
                DataTable query_request = this._SwitchData.Tables["service_request"];
                query_request.Rows[0]["appln_id"] = this.ApplicationId;
                query_request.Rows[0]["password"] = this.Password;
                query_request.Rows[0]["broker_code"] = this.BrokerCode;

                this.xmlDoc.LoadXml(this._SwitchData.GetXml());
                this.PostContent = this.xmlDoc.OuterXml;
            }
        }
        public SwitchTrxn()
            : base(dalteLio.Services.TransactionServices)
        {
            Url += "SWITCHTRXN";
            String[] query_request_column = { "appln_id",
                             "password",
                             "broker_code",
                             "iin",
                             "poa",
                             "trxn_acceptance",
                             "dp_id",
                             "sub_broker_arn_code",
                             "sub_broker_code",
                             "euin_opted",
                             "euin",
                             "trxn_execution",
                             "remarks",
                             "trans_count"};
            String[] childtrans_column = { "amc",
                             "folio",
                             "source_product_code",
                             "target_product_code",
                             "reinvest",
                             "amt_unit_type",
                             "amt_unit",
                             "all_units",
                             "input_ref_no"};
            this._SwitchData = new DataSet("NMFIIService");
            DataTable query_request = this._SwitchData.Tables.Add("service_request");
            DataTable childtrans = this._SwitchData.Tables.Add("childtrans");
            foreach (string col in query_request_column)
            {
                query_request.Columns.Add(col);
                // Columns.Add(name) makes string columns. The empty default makes new rows hold ""
                // instead of DBNull, so GetXml writes every column as an element, even ones left
                // unset.
                query_request.Columns[col].DefaultValue = "";
            }
            foreach (string col in childtrans_column)
            {
                childtrans.Columns.Add(col);
                childtrans.Columns[col].DefaultValue = "";
            }
        }
    }
}
