using System.Web;
using System.Web.SessionState;
using garvaNor;
using Connect_DotNet.RazorPay;
using System.Transactions;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
namespace Connect_DotNet.RazorPay {
    public partial class webhooks : System.Web.UI.Page {
    }
}
