/*
 * A COM-visible bag of task arguments. source defaults to "SCHEDULER" and every other field is
 * empty until set. Public fields let COM clients read and write the values directly.
 */
using System.Security.Principal;
using System.Security.Claims;
using System.Runtime.InteropServices;


namespace garvaNor
{
    [ComVisible(true)]
    public class ssFoxComArgs
    {
        [ComVisible(true)]
        public string source = "SCHEDULER";

        [ComVisible(true)]
        public string TaskId = "";

        [ComVisible(true)]
        public string UrlTaskId = "";

        [ComVisible(true)]
        public string LastHitTime = "";

        [ComVisible(true)]
        public string todttm = "";

        [ComVisible(true)]
        public string ServerName = "";

        [ComVisible(true)]
        public string AdminName = "";
    }
}
