// Stand-in for the missing parts of the Cassia library: the server, session and remote handle.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Cassia.Impl
{
    /// <summary>
    /// A terminal server reached through its handle; Open and Close go to the handle.
    /// </summary>
    public class TerminalServer : ITerminalServer
    {
        private readonly ITerminalServerHandle _handle;

        public TerminalServer(ITerminalServerHandle handle)
        {
            _handle = handle;
        }

        public void Open()
        {
            _handle.Open();
        }

        public void Close()
        {
            _handle.Close();
        }

        public void Dispose()
        {
            _handle.Dispose();
        }

        public IList<ITerminalServicesSession> GetSessions()
        {
            List<ITerminalServicesSession> sessions = new List<ITerminalServicesSession>();
            foreach (WTS_SESSION_INFO sessionInfo in NativeMethodsHelper.EnumerateSessions(_handle))
            {
                sessions.Add(new TerminalServicesSession(this, sessionInfo.SessionID));
            }
            return sessions;
        }

        public void Shutdown(ShutdownType type)
        {
            if (!NativeMethods.WTSShutdownSystem(_handle.Handle, (int)type))
            {
                throw new Win32Exception();
            }
        }
    }

    public class TerminalServicesSession : ITerminalServicesSession
    {
        /// <summary>
        /// Both arguments are ignored in this stub, so the session holds nothing; in Cassia the
        /// session keeps them as its Server and SessionId.
        /// </summary>
        public TerminalServicesSession(ITerminalServer server, int sessionId)
        {
        }
    }

    /// <summary>
    /// Handle of a named server, from WTSOpenServer until Close or Dispose.
    /// </summary>
    public class RemoteServerHandle : ITerminalServerHandle
    {
        private readonly string _serverName;
        private IntPtr _handle = IntPtr.Zero;

        public RemoteServerHandle(string serverName)
        {
            _serverName = serverName;
        }

        public IntPtr Handle
        {
            get
            {
                if (_handle == IntPtr.Zero)
                {
                    throw new InvalidOperationException("Server connection to " + _serverName + " is not open.");
                }
                return _handle;
            }
        }

        public void Open()
        {
            if (_handle != IntPtr.Zero)
            {
                return;
            }
            _handle = NativeMethods.WTSOpenServer(_serverName);
            if (_handle == IntPtr.Zero)
            {
                throw new Win32Exception();
            }
        }

        public void Close()
        {
            if (_handle != IntPtr.Zero)
            {
                NativeMethods.WTSCloseServer(_handle);
                _handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }
}
