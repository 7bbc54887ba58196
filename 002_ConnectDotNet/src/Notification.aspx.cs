using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Connect_DotNet
{
    public partial class Notification : System.Web.UI.Page
    {
    }
}
