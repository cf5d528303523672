// Stand-in for the missing parts of the Cassia library: wtsapi32.dll and logon P/Invoke declarations.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Cassia.Impl;

namespace Cassia
{
    public static class NativeMethods
    {
        /// <summary>
        /// WTS_CURRENT_SERVER_HANDLE.
        /// </summary>
        public static readonly IntPtr LocalServerHandle = IntPtr.Zero;

        public enum LogonType
        {
            NewCredentials = 9
        }

        public enum LogonProvider
        {
            Default = 0
        }

        public enum SecurityImpersonationLevel
        {
            Impersonation = 2
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool LogonUser(string userName, string domain, string password, LogonType logonType, LogonProvider logonProvider, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool DuplicateToken(IntPtr existingToken, SecurityImpersonationLevel level, out IntPtr duplicateToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("wtsapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr WTSOpenServer(string serverName);

        [DllImport("wtsapi32.dll")]
        public static extern void WTSCloseServer(IntPtr server);

        [DllImport("wtsapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool WTSEnumerateSessions(IntPtr server, int reserved, int version, out IntPtr sessionInfo, out int count);

        [DllImport("wtsapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool WTSEnumerateServers(string domainName, int reserved, int version, out IntPtr serverInfo, out int count);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        public static extern bool WTSShutdownSystem(IntPtr server, int shutdownFlag);

        [DllImport("wtsapi32.dll")]
        public static extern void WTSFreeMemory(IntPtr memory);
    }
}

namespace Cassia.Impl
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct WTS_SERVER_INFO
    {
        public string ServerName;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct WTS_SESSION_INFO
    {
        public int SessionID;
        public string WinStationName;
        public int State;
    }

    /// <summary>
    /// Copies the arrays that the WTSEnumerate calls hand out and frees them.
    /// </summary>
    public static class NativeMethodsHelper
    {
        public static IList<WTS_SERVER_INFO> EnumerateServers(string domainName)
        {
            IntPtr buffer;
            int count;
            if (!NativeMethods.WTSEnumerateServers(domainName, 0, 1, out buffer, out count))
            {
                throw new Win32Exception();
            }
            return CopyArray<WTS_SERVER_INFO>(buffer, count);
        }

        public static IList<WTS_SESSION_INFO> EnumerateSessions(ITerminalServerHandle server)
        {
            IntPtr buffer;
            int count;
            if (!NativeMethods.WTSEnumerateSessions(server.Handle, 0, 1, out buffer, out count))
            {
                throw new Win32Exception();
            }
            return CopyArray<WTS_SESSION_INFO>(buffer, count);
        }

        private static IList<T> CopyArray<T>(IntPtr buffer, int count)
        {
            List<T> items = new List<T>();
            try
            {
                int size = Marshal.SizeOf(typeof(T));
                for (int i = 0; i < count; i++)
                {
                    items.Add((T)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * size), typeof(T)));
                }
            }
            finally
            {
                NativeMethods.WTSFreeMemory(buffer);
            }
            return items;
        }
    }
}
