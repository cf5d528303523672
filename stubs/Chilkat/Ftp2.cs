// Part of the stand-in for the Chilkat .NET library: FTP and FTPS, handed on to FluentFTP.
using System;
using System.Linq;
using System.Net;
using FluentFTP;
using FluentFTP.Proxy.SyncProxy;

namespace Chilkat
{
    public class Ftp2 : Component
    {
        private FtpClient client;

        public string Hostname { get; set; } = string.Empty;

        public string Username { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// Implicit FTPS: TLS from the first byte, on port 990.
        /// </summary>
        public bool Ssl { get; set; }

        public bool Passive { get; set; }

        /// <summary>
        /// When set, the control and data connections go through this HTTP proxy (CONNECT).
        /// </summary>
        public string ProxyHostname { get; set; } = string.Empty;

        public int HttpProxyPort { get; set; }

        public string HttpProxyUsername { get; set; } = string.Empty;

        public string HttpProxyPassword { get; set; } = string.Empty;

        /// <summary>
        /// Nothing in this stub reads KeepSessionLog, so no session log is ever kept. In Chilkat,
        /// true records the FTP exchange in the SessionLog property.
        /// </summary>
        public bool KeepSessionLog { get; set; }

        public bool Connect()
        {
            if (!Check()) return false;
            try
            {
                Disconnect();
                // The port is fixed here: 990 with Ssl, else 21. Chilkat's Ftp2 takes it from its
                // Port property instead.
                int port = Ssl ? 990 : 21;
                var login = new NetworkCredential(Username, Password);
                if (string.IsNullOrEmpty(ProxyHostname))
                {
                    client = new FtpClient(Hostname, login, port);
                }
                else
                {
                    client = new FtpClientHttp11Proxy(new FtpProxyProfile
                    {
                        ProxyHost = ProxyHostname,
                        ProxyPort = HttpProxyPort,
                        ProxyCredentials = string.IsNullOrEmpty(HttpProxyUsername) ? null : new NetworkCredential(HttpProxyUsername, HttpProxyPassword),
                        FtpHost = Hostname,
                        FtpPort = port,
                        FtpCredentials = login,
                    });
                }
                client.Config.EncryptionMode = Ssl ? FtpEncryptionMode.Implicit : FtpEncryptionMode.None;
                // No certificate store is configured, so the server's certificate is taken as given.
                client.Config.ValidateAnyCertificate = true;
                client.Config.DataConnectionType = Passive ? FtpDataConnectionType.AutoPassive : FtpDataConnectionType.AutoActive;
                client.Connect();
                return true;
            }
            catch (Exception ex)
            {
                client = null;
                return Fail("Connect to " + Hostname + ": " + Reason(ex));
            }
        }

        public bool Disconnect()
        {
            if (!Check()) return false;
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
            return true;
        }

        public bool ChangeRemoteDir(string remoteDirPath)
        {
            if (!Check()) return false;
            if (client == null) return Fail("ChangeRemoteDir: not connected.");
            try
            {
                client.SetWorkingDirectory(remoteDirPath);
                return true;
            }
            catch (Exception ex)
            {
                return Fail("ChangeRemoteDir " + remoteDirPath + ": " + Reason(ex));
            }
        }

        /// <summary>
        /// Sends a raw command and returns the server's reply ("code message"), whatever the code;
        /// null when no reply came.
        /// </summary>
        public string SendCommand(string cmd)
        {
            if (!Check()) return null;
            if (client == null)
            {
                Fail("SendCommand: not connected.");
                return null;
            }
            try
            {
                FtpReply reply = client.Execute(cmd);
                return reply.Code + " " + reply.Message;
            }
            catch (Exception ex)
            {
                Fail("SendCommand " + cmd + ": " + Reason(ex));
                return null;
            }
        }

        /// <summary>
        /// Uploads the contents of the local directory, with all subdirectories, into the current
        /// remote directory.
        /// </summary>
        public bool PutTree(string localBaseDir)
        {
            if (!Check()) return false;
            if (client == null) return Fail("PutTree: not connected.");
            try
            {
                FtpResult failed = client.UploadDirectory(localBaseDir, client.GetWorkingDirectory(), FtpFolderSyncMode.Update, FtpRemoteExists.Overwrite)
                    .FirstOrDefault(r => r.IsFailed);
                return failed == null || Fail("PutTree: " + failed.LocalPath + ": " + Reason(failed.Exception));
            }
            catch (Exception ex)
            {
                return Fail("PutTree " + localBaseDir + ": " + Reason(ex));
            }
        }

        /// <summary>
        /// Downloads the current remote directory, with all subdirectories, into the local directory.
        /// </summary>
        public bool DownloadTree(string localRoot)
        {
            if (!Check()) return false;
            if (client == null) return Fail("DownloadTree: not connected.");
            try
            {
                FtpResult failed = client.DownloadDirectory(localRoot, client.GetWorkingDirectory(), FtpFolderSyncMode.Update, FtpLocalExists.Overwrite)
                    .FirstOrDefault(r => r.IsFailed);
                return failed == null || Fail("DownloadTree: " + failed.RemotePath + ": " + Reason(failed.Exception));
            }
            catch (Exception ex)
            {
                return Fail("DownloadTree " + localRoot + ": " + Reason(ex));
            }
        }

        /// <summary>
        /// Deletes every file and subdirectory in the current remote directory; the directory
        /// itself stays.
        /// </summary>
        public bool DeleteTree()
        {
            if (!Check()) return false;
            if (client == null) return Fail("DeleteTree: not connected.");
            try
            {
                foreach (FtpListItem item in client.GetListing(client.GetWorkingDirectory()))
                {
                    if (item.Type == FtpObjectType.Directory) client.DeleteDirectory(item.FullName);
                    else client.DeleteFile(item.FullName);
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail("DeleteTree: " + Reason(ex));
            }
        }

        /// <summary>
        /// Removes an empty remote directory (RMD).
        /// </summary>
        public bool RemoveRemoteDir(string remoteDirPath)
        {
            if (!Check()) return false;
            if (client == null) return Fail("RemoveRemoteDir: not connected.");
            try
            {
                FtpReply reply = client.Execute("RMD " + remoteDirPath);
                return reply.Success || Fail("RemoveRemoteDir " + remoteDirPath + ": " + reply.Code + " " + reply.Message);
            }
            catch (Exception ex)
            {
                return Fail("RemoveRemoteDir " + remoteDirPath + ": " + Reason(ex));
            }
        }

        private static string Reason(Exception ex)
        {
            if (ex == null) return "failed.";
            return ex.InnerException == null ? ex.Message : ex.Message + " " + ex.InnerException.Message;
        }
    }
}
