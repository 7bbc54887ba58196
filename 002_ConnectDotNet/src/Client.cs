/*
 * Holds a client code together with an old and a new password, all as plain strings.
 */
namespace Connect_DotNet
{
    public class Client
    {
        public string ucc = "";
        public string oldPwd = "";
        public string newPwd = "";
    }
}
