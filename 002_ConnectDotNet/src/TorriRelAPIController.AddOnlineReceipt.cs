/*
 * Records an online receipt by calling the api.sp_addOnlineReceipt stored procedure and turning
 * its two output parameters into a JSON reply. The caller must first pass CheckAccess for that
 * procedure name; a refusal returns 401 with the access message. When the procedure reports
 * failure the reply is still 200, with status 0 and the procedure's error text. An exception gives
 * 417 with the exception message.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using TalmeDex;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Dynamic;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.NetworkInformation;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Http;
using System.Xml;
// << RULE >> Never Remove above namespaces


namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
        private HttpResponseMessage AddOnlineReceipt(dynamic jContent)
        {
            string accessMessage = "";
            bool hasAccess = CheckAccess("sp_addOnlineReceipt", out accessMessage);
            if (!hasAccess)
            {
                return Request.CreateResponse(HttpStatusCode.Unauthorized, accessMessage);
            }

            string message = "";
            try
            {
                SqlCommand command = new SqlCommand(ssConnApp.oApp.cDbName + ".api.sp_addOnlineReceipt", ssConnApp.oApp.oDbEngine.oConnection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@gateway", JsonToString(jContent["gateway"]));
                command.Parameters.AddWithValue("@ucc", JsonToString(jContent["ucc"]));
                command.Parameters.AddWithValue("@system", JsonToString(jContent["system"]));
                command.Parameters.AddWithValue("@bankacno", JsonToString(jContent["bankacno"]));
                // Amount is the only value converted as a number; every other field is passed as a
                // string.
                command.Parameters.AddWithValue("@amount", JsonToString(jContent["amount"], TypeDouble));
                command.Parameters.AddWithValue("@narrcr", JsonToString(jContent["narrcr"]));
                command.Parameters.AddWithValue("@narrdr", JsonToString(jContent["narrdr"]));
                SqlParameter successParameter = new SqlParameter("@lSuccess", SqlDbType.Bit);
                successParameter.Direction = ParameterDirection.Output;
                command.Parameters.Add(successParameter);
                // Size -1 declares @cErrorMsg as varchar(max), so the procedure's message is not
                // cut to a fixed length.
                SqlParameter msg = new SqlParameter("@cErrorMsg", SqlDbType.VarChar, -1);
                msg.Direction = ParameterDirection.Output;
                command.Parameters.Add(msg);
                command.ExecuteNonQuery();
                bool lSuccess = Convert.ToBoolean(successParameter.Value);
                message = "";
                var resp = new { status = 1, msg = "Online Receipt Added Successfully in SharePro" };
                // The reply starts as success and is replaced only when @lSuccess comes back
                // false; a DBNull output makes Convert.ToBoolean throw, and the catch turns that
                // into a 417.
                if (!lSuccess)
                {
                    message = msg.Value.ToString();
                    resp = new { status = 0, msg = message };
                }

                return Request.CreateResponse(HttpStatusCode.OK, resp, System.Net.Http.Formatting.JsonMediaTypeFormatter.DefaultMediaType);
            }
            catch (Exception ex)
            {
                return Request.CreateResponse(HttpStatusCode.ExpectationFailed, ex.Message);
            }
        }
    }

}
