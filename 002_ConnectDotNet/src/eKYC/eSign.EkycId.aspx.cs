/*
 * Adds one string field to the partial eSign ASP.NET page class.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using Newtonsoft.Json;
using System.Net.Http;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Connect_DotNet.eKYC
{
    public partial class eSign : System.Web.UI.Page
    {
        /// <summary>
        /// Starts as an empty string on each new page instance, and ASP.NET creates a page instance
        /// per request.
        /// </summary>
        string ekycId = "";
    }
}
