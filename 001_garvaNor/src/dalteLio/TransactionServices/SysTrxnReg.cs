/*
 * Builds the request document for registering systematic transactions. The header table
 * service_request carries investor, distributor and bank-mandate fields, and childtrans holds one
 * row per scheme line with its amount, date range and periodicity. The caller fills both tables in
 * the DataSet created here and assigns it to TransactionData. The setter copies the credentials
 * into the first header row and serializes both tables into PostContent. No relation links the
 * tables, so childtrans rows are written as siblings after the header row, not nested inside it.
 */
using System;
using System.Data;

namespace garvaNor.dalteLio.TransactionServices
{
    public class SysTrxnReg : dalteLio
    {
        private DataSet _TransactionData;
        public DataSet TransactionData
        {
            get
            {
                return this._TransactionData;
            }
            set
            {
                this._TransactionData = value;
                // The assigned DataSet must contain a service_request table with at least one row.
                // A missing table gives a null reference here, and an empty one gives an index
                // error on Rows[0].
                DataTable query_request = this._TransactionData.Tables["service_request"];
                query_request.Rows[0]["appln_id"] = this.ApplicationId;
                query_request.Rows[0]["password"] = this.Password;
                query_request.Rows[0]["broker_code"] = this.BrokerCode;

                this.xmlDoc.LoadXml(this._TransactionData.GetXml());
                this.PostContent = this.xmlDoc.OuterXml;
            }
        }
        public SysTrxnReg()
            : base(dalteLio.Services.TransactionServices)
        {
            // Appends this service's endpoint name to the base URL chosen for transaction
            // services.
            Url += "SYSTRXNREG";
            String[] query_request_column = { "appln_id",
                             "password",
                             "broker_code",
                             "iin",
                             "trxn_type",

                             "dp_id",
                             "euin_opted",
                             "euin",
                             "sub_brok_arn",
                             "trxn_acceptance",
                             "acc_no",

                             "bank",
                             "branch",
                             "acc_type",
                             "micr_no",
                             "ifsc_code",
                             "debit_amt_type",
                             "umrn",
                             "ach_amt",
                             "ach_fromdate",
                             "ach_enddate",
                             "until_cancelled",
                             "trans_count"};
            String[] childtrans_column = { "amc",
                             "folio",
                             "product_code",

                             "target_product",
                             "reinvest",
                             "amt_unit_type",
                             "amt_unit",
                             "all_unit",

                             "from_date",

                             "to_date",
                             "periodicity",
                             "period_day",
                             "input_ref_no"};
            this._TransactionData = new DataSet("NMFIIService");
            DataTable query_request = this._TransactionData.Tables.Add("service_request");
            DataTable childtrans = this._TransactionData.Tables.Add("childtrans");
            foreach (string col in query_request_column)
            {
                query_request.Columns.Add(col);
                query_request.Columns[col].DefaultValue = "";
            }
            foreach (string col in childtrans_column)
            {
                childtrans.Columns.Add(col);
                // Both tables use string columns with an empty default, so a childtrans row added
                // with only amc and folio set still serializes all thirteen child elements.
                childtrans.Columns[col].DefaultValue = "";
            }
        }
    }
}
