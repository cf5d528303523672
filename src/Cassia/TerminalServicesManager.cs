/*
 * Hands out server objects for the local machine, for a named remote machine, or for every server
 * a domain enumeration returns. Each object is built around a handle object chosen by where it
 * points. The GetSessions overloads open a server, read its sessions and dispose of it in a
 * finally block, so callers get a list that outlives the connection. CurrentSession pairs the
 * local server with the session id of the running process.
 */
using System.Diagnostics;
using System.Collections.Generic;
using Cassia.Impl;

namespace Cassia
{
    public class TerminalServicesManager : ITerminalServicesManager
    {
        public ITerminalServer GetLocalServer()
        {
            return new TerminalServer(new LocalServerHandle());
        }

        public ITerminalServer GetRemoteServer(string serverName)
        {
            return new TerminalServer(new RemoteServerHandle(serverName));
        }

        public IList<ITerminalServer> GetServers(string domainName)
        {
            List<ITerminalServer> servers = new List<ITerminalServer>();
            // Each enumerated entry gets its own remote handle, keyed only by its name, and none
            // of them is opened here.
            foreach (WTS_SERVER_INFO serverInfo in NativeMethodsHelper.EnumerateServers(domainName))
            {
                servers.Add(new TerminalServer(new RemoteServerHandle(serverInfo.ServerName)));
            }
            return servers;
        }

        public IList<ITerminalServicesSession> GetSessions()
        {
            var server = GetLocalServer();
            IList<ITerminalServicesSession> sessions;
            try
            {
                server.Open();
                sessions = server.GetSessions();
            }
            finally
            {
                // Dispose runs even when Open or GetSessions throws, and that exception then
                // propagates to the caller.
                if (server != null)
                {
                    server.Dispose();
                }
            }
            return sessions;
        }

        public IList<ITerminalServicesSession> GetSessions(string serverName)
        {
            var server = GetRemoteServer(serverName);
            IList<ITerminalServicesSession> sessions;
            try
            {
                server.Open();
                sessions = server.GetSessions();
            }
            finally
            {
                if (server != null)
                {
                    server.Dispose();
                }
            }
            return sessions;
        }

        public ITerminalServicesSession CurrentSession
        {
            get
            {
                // Each read builds a new server and a new session object, and the server is not
                // opened here.
                return new TerminalServicesSession(GetLocalServer(), Process.GetCurrentProcess().SessionId);
            }
        }
    }

}
