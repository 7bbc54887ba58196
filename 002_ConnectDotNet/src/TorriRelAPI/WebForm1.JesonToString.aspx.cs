/*
 * Turns a JSON value into text, and swaps an empty result for "0" when cType names the int, double
 * or boolean type, or for an empty string otherwise.
 */
using System;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Remoting.Messaging;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class WebForm1 : System.Web.UI.Page
    {

        private string JesonToString(JValue jValue, string cType = TypeString)
        {
            string text = Convert.ToString(jValue);
            if (string.IsNullOrEmpty(text))
            {
                // The non-short-circuit | checks all three types, and any match gives "0": an
                // empty value asked for as TypeInt comes back as "0".
                if (cType == TypeInt | cType == TypeDouble | cType == TypeBoolean)
                {
                    text = "0";
                }
                else
                {
                    text = "";
                }
            }
            return text;
        }
       
    }
}
