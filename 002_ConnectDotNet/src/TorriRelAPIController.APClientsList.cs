/*
 * Returns the clients filed under one AP code as a JSON table. A shortcode, if sent, is resolved
 * to an AP code and replaces the apcode field. A missing or unresolved code gives a 400 reply.
 */
using garvaNor;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage getAPclientsList(dynamic jContent)
        {

            string apcode = JsonToString(jContent["apcode"]).Trim();

            string shortcode = JsonToString(jContent["shortcode"]).Trim();
            // A non-empty shortcode wins over any apcode sent. If it resolves to an empty code,
            // the request fails below even when apcode was valid.
            if (!string.IsNullOrEmpty(shortcode))
            {
                apcode = getApCodeFromShortCode(shortcode);
            }

            if (string.IsNullOrEmpty(apcode))
            {
                return this.Request.CreateResponse(HttpStatusCode.BadRequest, new
                {
                    code = 0,
                    message = "Either APcode and Shortcode is not passed, or invalid data passed!"
                });
            }

            ssDataFilter dClient = new ssDataFilter();
            dClient.TableName = "dlmast";
            dClient.Columns = @"dlmast.sbcode as apcode,rtrim(dlmast.nse_alias) as ucc,rtrim(dlmast.descr) as clientname,
                                rtrim(mailmast.mobileno) as mobile, rtrim(mailmast.mobileno1) as mobile2, rtrim(mailmast.mobileno2) as mobile3,
                                rtrim(mailmast.email) as email, rtrim(mailmast.cc1) as email2, rtrim(mailmast.cc2) as email3,
                                rtrim(dlmast.pan_no) as pan";
            dClient.AddJoin("sbmast", "sbcode");
            // Contact details come through a left join, so clients with no mailmast row still
            // appear, with null mobile and email fields. The join key is 'C' followed by subcd.
            dClient.AddJoin("left join " + ssFunctions.GetDbTableName("mailmast") + " on mailmast.id='C'+dlmast.subcd");
            dClient.AddWhere("dlmast.regpending=0");
            // The AP code is bound as the @apcode parameter rather than spliced into the SQL text.
            dClient.AddWhere("dlmast.sbcode=@apcode");
            Dictionary<string, Object> cmdParam = new Dictionary<string, Object>();
            cmdParam.Add("@apcode", apcode);
          
            System.Data.DataTable dtClients = dClient.getDataTable(cmdParam, false);
            return this.Request.CreateResponse(HttpStatusCode.OK, dtClients);

        }
    }
}
