using System;
using System.Runtime.InteropServices;

using System.Net;

namespace Tools
{
    /// <summary>
    /// Attaches a UNC share with the given credentials for the lifetime of the object, and cancels
    /// it on Dispose or finalisation.
    /// </summary>
    public class NetworkConnection : IDisposable
    {
        string _networkName;
        bool _connected;
        public NetworkConnection(string networkName, NetworkCredential credentials)
        {
            _networkName = networkName;

            NetResource netResource = new NetResource()
            {
                Scope = ResourceScope.GlobalNetwork,
                ResourceType = ResourceType.Disk,
                DisplayType = ResourceDisplaytype.Share,
                RemoteName = networkName
            };

            // Local or empty names skip the connection. For example "\\" (an empty remoteMachine),
            // "\\localhost" or this machine's own name need no credentials, and Dispose has nothing
            // to cancel for them.
            if (networkName.ToLower().Contains("localhost") || networkName.Contains("127.0.0.1") || networkName.Contains("255.") || networkName == "\\\\" || networkName == @"\\" + Environment.MachineName)
            {
                // don't need to do anything.  \\localhost could be the original error call.
            }
            else
            {
                WMIConn.ValidAuthentication(true);
                // The password argument comes before the user name, matching the native parameter
                // order.
                int result = WNetAddConnection2(netResource, credentials.Password, credentials.UserName, 0);
                // Error 1219 means a connection to this server already exists under other
                // credentials. It is tolerated so the existing session can be reused.
                if (result != 0 && result != 1219)    // 1219 - Multiple Connections Error
                {
                    Evteno.Program.logger.WriteLineRed("Unable to create network connection", false);
                    Evteno.Program.logger.WriteLineError("Error Result: [" + result + "]" + System.Environment.NewLine);
                    // Any other failure ends the whole process with exit code 1 rather than
                    // returning to the caller.
                    System.Environment.Exit(1);
                }
                _connected = true;
            }
        }

        /// <summary>
        /// A retry loop that waits "5" between tries. retries = 0 means retry without limit. When
        /// the limit is reached, the failure is logged and the constructor returns normally.
        /// </summary>
        public NetworkConnection(string networkName, NetworkCredential credentials, int retries)
        {
            _networkName = networkName;
            int tryCount = 0;

            NetResource netResource = new NetResource()
            {
                Scope = ResourceScope.GlobalNetwork,
                ResourceType = ResourceType.Disk,
                DisplayType = ResourceDisplaytype.Share,
                RemoteName = networkName
            };

            if (networkName.ToLower().Contains("localhost") || networkName.Contains("127.0.0.1") || networkName.Contains("255.") || networkName == "\\\\")
            {
                // don't need to do anything.  \\localhost could be the original error call.
            }
            else
            {
                while (true)
                {
                    tryCount++;
                    WMIConn.ValidAuthentication(true);
                    int result = WNetAddConnection2(netResource, credentials.Password, credentials.UserName, 0);
                    if (result == 0 || result == 1219)    // 1219 - Multiple Connections Error
                    {
                        // successfully attached
                        _connected = true;
                        break;
                    }
                    else
                    {
                        if (retries != 0 && tryCount == retries)
                        {
                            // did not successfully attached and asked to try many times (0 = try many times)
                            Evteno.Program.logger.WriteLineRed("Unable to create network connection", false);
                            Evteno.Program.logger.WriteLineError("Error Result: [" + result + "]");
                            break;
                        }
                        Misc.Pause("5", false);
                        Evteno.Program.logger.Write(".");
                    }
                }
            }
        }

        ~NetworkConnection()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Forces the share to disconnect even if files are still open, so archives should be
            // closed before disposal.
            if (_connected)
            {
                WNetCancelConnection2(_networkName, 0, true);
            }
        }

        /// <summary>
        /// Without mpr.dll (no Windows networking on this host) the result is 1222,
        /// ERROR_NO_NETWORK, so the callers report it as a failed connection.
        /// </summary>
        static int WNetAddConnection2(NetResource netResource, string password, string username, int flags)
        {
            try
            {
                return MprAddConnection2(netResource, password, username, flags);
            }
            catch (DllNotFoundException)
            {
                return 1222;
            }
        }

        [DllImport("mpr.dll", EntryPoint = "WNetAddConnection2")]
        static extern int MprAddConnection2(NetResource netResource, string password, string username, int flags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);
    }
}
