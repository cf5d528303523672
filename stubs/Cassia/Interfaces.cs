// Stand-in for the missing parts of the Cassia library: its interfaces, ShutdownType and PropertyLoader.
using System;
using System.Collections.Generic;

namespace Cassia
{
    public interface ITerminalServicesManager
    {
        ITerminalServer GetRemoteServer(string serverName);
    }

    public interface ITerminalServer : IDisposable
    {
        void Open();
        void Close();
        IList<ITerminalServicesSession> GetSessions();
        void Shutdown(ShutdownType type);
    }

    public interface ITerminalServicesSession
    {
    }

    public interface ITerminalServerHandle : IDisposable
    {
        IntPtr Handle { get; }
        void Open();
        void Close();
    }

    /// <summary>
    /// WTSShutdownSystem flags.
    /// </summary>
    public enum ShutdownType
    {
        LogoffAllSessions = 0x1
    }
}

namespace Cassia.Impl
{
    public delegate T PropertyLoader<T>();
}
