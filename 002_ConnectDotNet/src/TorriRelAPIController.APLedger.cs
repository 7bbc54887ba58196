/*
 * Returns an AP's ledger entries for a date range as a table. Input is handled as for commissions:
 * a given shortcode is resolved and overrides apcode, and an empty code yields 400 with a Message
 * field. Rows come from the genLedgerData table function, called with a fixed list of codes,
 * '2AP', the AP code and the two dates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Http;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage getAPledger(dynamic jContent)
        {
            string apcode = JsonToString(jContent["apcode"]).Trim();
            string shortcode = JsonToString(jContent["shortcode"]).Trim();
            string datefrom = JsonToString(jContent["datefrom"]).Trim();
            string dateto = JsonToString(jContent["dateto"]).Trim();

            if(!string.IsNullOrEmpty(shortcode))
            {
                apcode = getApCodeFromShortCode(shortcode);
            }

            if (string.IsNullOrEmpty(apcode))
            {
                return Request.CreateResponse(HttpStatusCode.BadRequest, new { Message = "Either APcode and Shortcode is not passed, or invalid data passed!" });
            }

            // Type 'A' rows are labelled Open and all others Voucher, so ordering by that text
            // puts opening entries before vouchers; order within each group is not set.
            string sql = $@"
                select @apcode as apcode, @shortcode as shortcode,
                    vrdt as voucherdate,vrno as vouchernumber,
                    (case when type='A' then 'Open' else 'Voucher' end) as type,
                    narr as narration, cheqno as chequeno, cheqdt as chequedt,
                    amtdr as amountDebit, amtcr as amountCredit
                from {ssConnApp.oApp.cDbName}.dbo.genLedgerData('01,02,03,04,05,06,07,08,09,10','2AP',@apcode,@datefrom,@dateto) 
                order by type";

            Dictionary<string, Object> param = new Dictionary<string, object>();
            param.Add("@apcode", garvaNor.ssFunctions.getVarcharParam(apcode, 200));
            // Apart from apcode's fixed 200, each value's size is its own text length.
            param.Add("@shortcode", garvaNor.ssFunctions.getVarcharParam(shortcode, shortcode.Length));
            param.Add("@datefrom", garvaNor.ssFunctions.getVarcharParam(datefrom, datefrom.Length));
            param.Add("@dateto", garvaNor.ssFunctions.getVarcharParam(dateto,dateto.Length));

            return Request.CreateResponse(HttpStatusCode.OK, garvaNor.ssFunctions.getDataTable(sql, param));
        }
    }
}
