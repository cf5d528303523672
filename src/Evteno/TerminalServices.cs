/*
 * Shuts down a remote terminal server under alternate credentials. It logs on with the
 * new-credentials logon type, duplicates the token at impersonation level and impersonates it. It
 * then opens the remote server, issues the shutdown and closes the server. Both token handles are
 * closed in nested finally blocks whatever happens inside them. Logon or duplication failures
 * throw Win32Exception, while failures talking to the server come back as the returned message,
 * and an empty string means success.
 */
using System;
using System.ComponentModel;
using System.Security.Principal;
using Cassia;

namespace Evteno
{
    class TerminalServices
    {
        public static string Shutdown(string serverAddr, string userName, string serverPassword, ShutdownType shutdownType)
        {
            ITerminalServicesManager manager = new TerminalServicesManager();
            IntPtr userHandle;
            var returnErrorMessage = "";

            //  LogonUser
            if (!NativeMethods.LogonUser(userName, serverAddr, serverPassword, NativeMethods.LogonType.NewCredentials, NativeMethods.LogonProvider.Default, out userHandle))
            {
                throw new Win32Exception();
            }

            //  DuplicateToken
            try
            {
                IntPtr dupUserHandle;
                if (!NativeMethods.DuplicateToken(userHandle, NativeMethods.SecurityImpersonationLevel.Impersonation, out dupUserHandle))
                {
                    throw new Win32Exception();
                }

                //  Impersonate
                try
                {
                    using (var context = new WindowsIdentity(dupUserHandle).Impersonate())
                    {
                        using (var server = manager.GetRemoteServer(serverAddr))
                        {
                            try
                            {
                                server.Open();
                                server.Shutdown(shutdownType);
                                server.Close();
                            }
                            catch (Exception e)
                            {
                                // Returning here still leaves both using blocks, which disposes
                                // the server and ends the impersonation, and runs the finally
                                // blocks that close the handles.
                                return e.Message;
                            }
                        }
                        context.Undo();
                    }
                }
                finally
                {
                    if (dupUserHandle != IntPtr.Zero)
                    {
                        NativeMethods.CloseHandle(dupUserHandle);
                    }
                }
            }
            finally
            {
                if (userHandle != IntPtr.Zero)
                {
                    NativeMethods.CloseHandle(userHandle);
                }
            }
            returnErrorMessage = "";
            return returnErrorMessage;
        }

    }
}
