/*
 * Part of the Chat page class, holding a private nested type that groups one user's name, id,
 * unread count, image path and type.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Services;

namespace Connect_DotNet
{
    public partial class Chat : System.Web.UI.Page
    {
        private class LoggedUser
        {
            internal string UserName;
            internal string UserId;
            /// <summary>
            /// As an int field, it stays 0 until assigned.
            /// </summary>
            internal int UnreadMsgCount;
            internal string ImgPath;
            internal string UserType;
        }
    }
}
