/*
 * Holds one connected client's login along with connection, ping and last-action details; the
 * constructor stamps the connection and ping times with the local current time.
 */
using System;

namespace FM_Library
{
    [Serializable]
    public class fmClientListItem
    {
        public String Login;
        public DateTime ConnectionTime;
        public String RemotePoint;
        public DateTime LastPingTime;
        public String LastAction;
        public DateTime LastActionTime;
        public fmClientListItem(String UserLogin)
        {
            ConnectionTime = DateTime.Now;
            LastPingTime = DateTime.Now;
            Login = UserLogin;
        }
    }
}
