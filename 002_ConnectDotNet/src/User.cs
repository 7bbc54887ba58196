/*
 * Holds a user's id, name, type and connection id as public fields.
 */
using System.Web;

namespace Connect_DotNet
{
    class User
    {
        public string UserId;
        public string UserName;
        public string UserType;
        public string ConnectionId;
    }
}
