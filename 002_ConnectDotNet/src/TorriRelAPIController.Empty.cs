using Org.BouncyCastle.Asn1.X509;
using System.Data.SqlClient;
using System.Web.Http;

namespace Connect_DotNet
{
    public partial class TorriRelAPIController : ApiController
    {
    }
}
