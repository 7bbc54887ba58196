/*
 * Keeps one process-wide instance that maps each ASP.NET session ID to its ssConnectApplication,
 * looked up through the current request's session. A session's value must be stored through
 * SessionVars before SessionVars or Db is read.
 */
using System.Collections.Generic;

namespace Connect_DotNet
{
    public sealed class ssApp
    {
        private static readonly object padLock = new object();
        private static ssApp _instance = null;
        public static ssApp oApp
        {
            get
            {
                // The check outside the lock lets later reads skip locking, and the second check
                // inside stops two first callers from each creating an instance.
                if (_instance == null)
                {
                    lock (padLock)
                    {
                        if (_instance == null) _instance = new ssApp();
                    }
                }
                return _instance;
            }
        }

        private Dictionary<string, ssConnectApplication> _SessionVars = null;
        private ssApp()
        {

            _SessionVars = new Dictionary<string, ssConnectApplication>();

        }
        public ssConnectApplication SessionVars
        {
            get
            {
                 // Throws KeyNotFoundException if nothing was stored for this session.
                 lock (padLock) { return _SessionVars[System.Web.HttpContext.Current.Session.SessionID]; }
                
            }
            set
            {
                lock (padLock)
                {
                    // Another assignment for the same session is ignored, so the first stored
                    // value stays.
                    if (!_SessionVars.ContainsKey(System.Web.HttpContext.Current.Session.SessionID))
                    {
                        _SessionVars.Add(System.Web.HttpContext.Current.Session.SessionID, value);
                    }
                }
            }
        }

        public garvaNor.DbEngineMssql Db { get { return SessionVars.oDbEngine; } }

        public void DeleteSessionVars(string sessionId)
        {
            // Removing an ID that is not present does nothing.
            lock (padLock) { _SessionVars.Remove(sessionId); }
        }
    }

}
