/*
 * Represents the local machine's terminal server: it is always reported as open, its handle is
 * NativeMethods.LocalServerHandle, and Open, Close and Dispose do nothing, so callers can use it
 * without managing its lifetime.
 */
using System;

namespace Cassia.Impl
{
    public class LocalServerHandle : ITerminalServerHandle, IDisposable
    {
        public void Close()
        {
        }

        public void Dispose()
        {
        }

        public void Open()
        {
        }

        public IntPtr Handle
        {
            get
            {
                return NativeMethods.LocalServerHandle;
            }
        }

        public bool IsOpen
        {
            get
            {
                return true;
            }
        }

        public string ServerName
        {
            get
            {
                // A null server name is how this handle says it refers to the local machine rather
                // than a named remote server.
                return null;
            }
        }
    }
}
