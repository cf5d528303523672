/*
 * Runs single FTP operations: deleting a file, creating or removing a directory, removing a
 * directory with its whole tree, renaming an item and listing a directory. Each returns a success
 * flag, except the listing, which returns an array or null. The logged methods write a start
 * message and then " OK" or " FAILED" with an error line through Program.logger. String inputs
 * pass through SetStringProperty and URLs through Tools.Misc.FixFtpUrl first. The ssl and
 * usePassive strings are parsed into booleans, and a value that does not parse keeps the default:
 * SSL off, passive on. Most methods send one FtpWebRequest with a single WebRequestMethods.Ftp
 * verb. The forced directory removal opens a Chilkat.Ftp2 session instead and turns the optional
 * WebProxy into host, port and credential settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Mail;
using MySql;
using MySql.Data;
using MySql.Data.MySqlClient;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess;
using System.DirectoryServices;
using System.Management;
using System.Data.SqlClient;
using System.Diagnostics;
using System.ServiceProcess;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Management.Automation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Web.Services.Protocols;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Sends one delete-file request for a full ftp URL and returns true only when GetResponse
        /// completes without throwing. The server's refusal arrives as a WebException in the catch,
        /// not as a status to inspect.
        /// </summary>
        public static bool FtpDelete(string ftpFileName, string userName, string userPassword, string ssl, string usePassive, System.Net.WebProxy proxyServer = null)
        {
            Program.logger.WriteInfo("Delete ftp file " + ftpFileName + "...");

            // Each string argument is processed with the same SetStringProperty flags before
            // validation, so the empty checks below see the processed values rather than the raw
            // input.
            ftpFileName = SetStringProperty(ftpFileName, true, false);
            userName = SetStringProperty(userName, true, false);
            userPassword = SetStringProperty(userPassword, true, false);

            // Cleanup happens before the empty check, so an input that FixFtpUrl reduces to
            // nothing is rejected as empty.
            ftpFileName = Tools.Misc.FixFtpUrl(ftpFileName); // clean up the url

            System.Net.FtpWebResponse response = null;
            bool enableSSL = false;
            bool usePassiveMode = true;

            // The isBool guard keeps text it does not accept away from Convert.ToBoolean, so such
            // a value leaves the default in place instead of throwing.
            if (Tools.Misc.isBool(ssl))
            {
                enableSSL = Convert.ToBoolean(ssl);
            }

            if (Tools.Misc.isBool(usePassive))
            {
                usePassiveMode = Convert.ToBoolean(usePassive);
            }

            if (String.IsNullOrEmpty(ftpFileName))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("ExFtpDeleteFile: ftpFileName was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("ExFtpDeleteFile: userName was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(userPassword))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("ExFtpDeleteFile: userPassword was empty.", 1);
                return false;
            }

            if (!ftpFileName.Replace("ftp://", "").Contains("/"))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("ExFtpDeleteFile: ftpFileName did not have a / in it for deletion portion.", 1);
                return false;
            }

            try
            {
                System.Net.FtpWebRequest FtpRequest;
                // WebRequest.Create chooses the request type from the URL scheme. A non-ftp scheme
                // makes the cast throw, and a malformed URL throws a UriFormatException; both are
                // reported by the catch below.
                FtpRequest = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(ftpFileName);

                if (proxyServer != null)
                {
                    FtpRequest.Proxy = proxyServer;
                }

                FtpRequest.UsePassive = usePassiveMode;
                FtpRequest.Credentials = new System.Net.NetworkCredential(userName, userPassword);
                // GetResponse, called after all settings are applied, is what actually contacts
                // the server and issues the command.
                FtpRequest.Method = System.Net.WebRequestMethods.Ftp.DeleteFile;
                FtpRequest.EnableSsl = enableSSL;

                //Get FTP Response
                response = (System.Net.FtpWebResponse)FtpRequest.GetResponse();
            }
            catch (Exception err)
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError(err.Message, 1);

                if (response != null)
                {
                    response.Close();
                }

                return false;
            }



            Program.logger.WriteLineGreen(" OK");
            // Closing the response releases it and its connection resources once the command has
            // succeeded.
            response.Close();
            return true;
        }

        /// <summary>
        /// Deletes a remote directory and everything beneath it in one Chilkat session. It
        /// connects, enters the directory, deletes its contents with DeleteTree, returns to the
        /// root and then removes the now-empty directory. Any failed step logs the error and
        /// returns false.
        /// </summary>
        public static bool FtpRemoveDirectoryForce(string ftpDirName, string userName, string userPassword, string ssl, string usePassive, System.Net.WebProxy proxyServer = null)
        {
            Program.logger.WriteInfo("Remove ftp directory " + ftpDirName + " with all files and subdirectories...");

            ftpDirName = SetStringProperty(ftpDirName, true, false);
            userName = SetStringProperty(userName, true, false);
            userPassword = SetStringProperty(userPassword, true, false);

            ftpDirName = Tools.Misc.FixFtpUrl(ftpDirName); // clean up the url

            string serverAddr = String.Empty;
            bool enableSSL = false;
            bool success = false;
            bool usePassiveMode = true;

            if (Tools.Misc.isBool(ssl))
            {
                enableSSL = Convert.ToBoolean(ssl);
            }

            if (Tools.Misc.isBool(usePassive))
            {
                usePassiveMode = Convert.ToBoolean(usePassive);
            }

            if (String.IsNullOrEmpty(ftpDirName))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("Ftp directory name was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("Username was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(userPassword))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("Password was empty.", 1);
                return false;
            }

            Chilkat.Ftp2 ftp = new Chilkat.Ftp2();

            // The Chilkat component must be unlocked before any other call, using the code held in
            // Program.chikatFTPUnlockComponent. A failed unlock ends the method before connecting.
            success = ftp.UnlockComponent(Program.chikatFTPUnlockComponent);
            if (success != true)
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError(ftp.LastErrorText, 1);
                return false;
            }

            String dirName = ftpDirName;
            if (dirName.IndexOf("\\") == -1 && dirName.IndexOf("/") == -1 && dirName.IndexOf("ftp://") == -1)
            {
                dirName = "ftp://" + dirName;
            }

            var uri = new Uri(dirName);
            serverAddr = uri.Host;
            ftpDirName = uri.AbsolutePath;

            ftp.Hostname = serverAddr;
            ftp.Username = userName;
            ftp.Password = userPassword;

            // SSL is only switched on here and is never set to false, so a false or unparsed value
            // leaves Chilkat's own default.
            if (enableSSL)
            {
                ftp.Ssl = true;
            }

            // Get proxy host
            if (proxyServer != null)
            {
                try
                {
                    String proxyAddr = proxyServer.Address.Authority;

                    string[] proxyAddrArr = proxyAddr.Split(new char[] { ':' });

                    if (!String.IsNullOrEmpty(proxyAddrArr[0]))
                    {
                        ftp.ProxyHostname = proxyAddrArr[0];

                        // A proxy with no credentials makes the cast yield null and the member
                        // access throw, and credentials of another type make the cast throw.
                        // Either way the catch below reports a proxy error and returns false.
                        if (!String.IsNullOrEmpty(((System.Net.NetworkCredential)proxyServer.Credentials).UserName))
                        {
                            ftp.HttpProxyUsername = ((System.Net.NetworkCredential)proxyServer.Credentials).UserName;
                        }

                        if (!String.IsNullOrEmpty(((System.Net.NetworkCredential)proxyServer.Credentials).Password))
                        {
                            ftp.HttpProxyPassword = ((System.Net.NetworkCredential)proxyServer.Credentials).Password;
                        }

                        if (proxyAddrArr.Length > 1)
                        {
                            // Slashes are stripped and the text is checked with isNumber, so
                            // non-numeric text never reaches Convert.ToInt32 and the port is
                            // simply left unset.
                            if (Tools.Misc.isNumber(proxyAddrArr[proxyAddrArr.Length - 1].Replace("/", "")))
                            {
                                ftp.HttpProxyPort = Convert.ToInt32(proxyAddrArr[proxyAddrArr.Length - 1].Replace("/", ""));
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    Program.logger.WriteLineRed(" FAILED");
                    Program.logger.WriteLineError("Proxy error: " + err.Message, 1);
                    return false;
                }
            }

            // The passive setting is applied before Connect, together with the host, login, SSL
            // and proxy settings above.
            ftp.Passive = usePassiveMode;
            success = ftp.Connect();
            if (success != true)
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("Failed to connect to server '" + serverAddr + "'. Error: " + ftp.LastErrorText, 1);
                return false;
            }

            // The && chain short-circuits, so each step runs only if every earlier one succeeded.
            // Changing to "/" first means the directory is no longer the working directory when it
            // is removed. The absolute path from the URI still names it from the root. If
            // DeleteTree fails partway, some contents may already be gone.
            success = ftp.ChangeRemoteDir(ftpDirName) && ftp.DeleteTree() && ftp.ChangeRemoteDir("/") && ftp.RemoveRemoteDir(ftpDirName);
            if (success != true)
            {
                Program.logger.WriteLineRed(" FAILED");
                // The full Chilkat LastErrorText is logged only in debug mode; otherwise just the
                // path is shown.
                if (Program.debug)
                {
                    Program.logger.WriteLineError("Failed to download tree " + ftpDirName + ". Error: " + ftp.LastErrorText, 1);
                }
                else
                {
                    Program.logger.WriteLineError("Failed to download tree " + ftpDirName + ".", 1);
                }

                return false;
            }

            // The session is closed once the tree and the directory itself have been removed.
            ftp.Disconnect();

            Program.logger.WriteLineGreen(" OK");

            return true;
        }

        /// <summary>
        /// Sends one remove-directory request for the cleaned URL. FTP servers generally refuse a
        /// directory that still has contents; FtpRemoveDirectoryForce handles that case. Unlike
        /// FtpDelete, this method does not check for a path segment after the host.
        /// </summary>
        public static bool FtpRemoveDirectory(string ftpDirName, string userName, string userPassword, string ssl, string usePassive, System.Net.WebProxy proxyServer = null)
        {
            Program.logger.WriteInfo("Remove ftp directory " + ftpDirName + "...");

            ftpDirName = SetStringProperty(ftpDirName, true, false);
            userName = SetStringProperty(userName, true, false);
            userPassword = SetStringProperty(userPassword, true, false);

            ftpDirName = Tools.Misc.FixFtpUrl(ftpDirName); // clean up the url

            string serverAddr = String.Empty;
            bool enableSSL = false;
            System.Net.FtpWebResponse response = null;
            bool usePassiveMode = true;

            if (Tools.Misc.isBool(ssl))
            {
                enableSSL = Convert.ToBoolean(ssl);
            }

            if (Tools.Misc.isBool(usePassive))
            {
                usePassiveMode = Convert.ToBoolean(usePassive);
            }

            if (String.IsNullOrEmpty(ftpDirName))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("Ftp directory name was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("Username was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(userPassword))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("Password was empty.", 1);
                return false;
            }

            try
            {
                System.Net.FtpWebRequest FtpRequest;
                FtpRequest = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(ftpDirName);

                if (proxyServer != null)
                {
                    FtpRequest.Proxy = proxyServer;
                }

                FtpRequest.UsePassive = usePassiveMode;
                FtpRequest.Credentials = new System.Net.NetworkCredential(userName, userPassword);
                FtpRequest.EnableSsl = enableSSL;
                // This verb removes only the single directory named by the URL; its contents are
                // not walked.
                FtpRequest.Method = System.Net.WebRequestMethods.Ftp.RemoveDirectory;

                //Get FTP Response
                response = (System.Net.FtpWebResponse)FtpRequest.GetResponse();
            }
            catch (Exception err)
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError(err.Message, 1);

                if (response != null)
                {
                    response.Close();
                }

                return false;
            }

            Program.logger.WriteLineGreen(" OK");
            response.Close();
            return true;
        }

        /// <summary>
        /// Sends one make-directory request for the full cleaned URL and returns true when the
        /// server accepts it. No parent directories are created first, so the outcome for a nested
        /// path depends on the server.
        /// </summary>
        public static bool FtpCreateDirectory(string ftpDirName, string userName, string userPassword, string ssl, string usePassive, System.Net.WebProxy proxyServer = null)
        {
            Program.logger.WriteInfo("Create ftp directory " + ftpDirName + "...");

            ftpDirName = SetStringProperty(ftpDirName, true, false);
            userName = SetStringProperty(userName, true, false);
            userPassword = SetStringProperty(userPassword, true, false);

            ftpDirName = Tools.Misc.FixFtpUrl(ftpDirName); // clean up the url

            System.Net.FtpWebResponse response = null;
            bool enableSSL = false;
            bool usePassiveMode = true;

            if (Tools.Misc.isBool(ssl))
            {
                enableSSL = Convert.ToBoolean(ssl);
            }

            if (Tools.Misc.isBool(usePassive))
            {
                usePassiveMode = Convert.ToBoolean(usePassive);
            }

            if (String.IsNullOrEmpty(ftpDirName))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("Ftp directory name was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("Username was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(userPassword))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("Password was empty.", 1);
                return false;
            }

            try
            {
                System.Net.FtpWebRequest FtpRequest;
                FtpRequest = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(ftpDirName);

                if (proxyServer != null)
                {
                    FtpRequest.Proxy = proxyServer;
                }

                FtpRequest.UsePassive = usePassiveMode;
                FtpRequest.Credentials = new System.Net.NetworkCredential(userName, userPassword);
                // The whole path goes into a single request; an existing directory or a missing
                // parent surfaces as a WebException in the catch.
                FtpRequest.Method = System.Net.WebRequestMethods.Ftp.MakeDirectory;
                FtpRequest.EnableSsl = enableSSL;

                //Get FTP Response
                response = (System.Net.FtpWebResponse)FtpRequest.GetResponse();
            }
            catch (Exception err)
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError(err.Message, 1);

                if (response != null)
                {
                    response.Close();
                }

                return false;
            }

            Program.logger.WriteLineGreen(" OK");
            response.Close();
            return true;
        }

        public static bool FtpRename(string source, string target, string userName, string userPassword, string ssl, string usePassive, System.Net.WebProxy proxyServer = null)
        {
            source = SetStringProperty(source, true, false);
            target = SetStringProperty(target, true, false);
            userName = SetStringProperty(userName, true, false);
            userPassword = SetStringProperty(userPassword, true, false);

            source = Tools.Misc.FixFtpUrl(source); // clean up the url

            System.Net.FtpWebResponse response = null;
            bool enableSSL = false;
            bool usePassiveMode = true;

            if (Tools.Misc.isBool(ssl))
            {
                enableSSL = Convert.ToBoolean(ssl);
            }

            if (Tools.Misc.isBool(usePassive))
            {
                usePassiveMode = Convert.ToBoolean(usePassive);
            }

            // The start message is written after cleanup, so it shows the processed source and
            // target. The other logged methods log their raw input instead.
            Program.logger.WriteInfo("Rename ftp item " + source + " to " + target + "...");

            if (String.IsNullOrEmpty(source))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("ExFtpRenameFile: source was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(target))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("ExFtpRenameFile: target was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("ExFtpRenameFile: userName was empty.", 1);
                return false;
            }

            if (String.IsNullOrEmpty(userPassword))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("ExFtpRenameFile: userPassword was empty.", 1);
                return false;
            }

            // A target holding '/' is rejected, so target can only be a plain name and never a
            // path to another directory.
            if (target.Contains('/'))
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError("ExFtpRenameFile: Target contains a / character.", 1);
                return false;
            }

            try
            {
                System.Net.FtpWebRequest FtpRequest;
                FtpRequest = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(source);

                if (proxyServer != null)
                {
                    FtpRequest.Proxy = proxyServer;
                }

                FtpRequest.UsePassive = usePassiveMode;
                FtpRequest.Credentials = new System.Net.NetworkCredential(userName, userPassword);
                FtpRequest.Method = System.Net.WebRequestMethods.Ftp.Rename;
                FtpRequest.EnableSsl = enableSSL;
                // RenameTo carries the new name, and the request URL identifies the item being
                // renamed.
                FtpRequest.RenameTo = target;

                //Get FTP Response
                response = (System.Net.FtpWebResponse)FtpRequest.GetResponse();
            }
            catch (Exception err)
            {
                Program.logger.WriteLineRed(" FAILED");
                Program.logger.WriteLineError(err.Message, 1);

                if (response != null)
                {
                    response.Close();
                }

                return false;
            }



            Program.logger.WriteLineGreen(" OK");
            response.Close();

            return true;
        }

        /// <summary>
        /// Lists the names in a directory and returns them as an array. An empty directory gives an
        /// empty array, and any exception gives null after printing the message to the console
        /// rather than the logger. There is no ssl parameter and EnableSsl is not set here.
        /// </summary>
        public static string[] FtpGetFileList(string ftp, string userName, string userPassword, string usePassive, System.Net.WebProxy proxyServer = null)
        {
            ftp = SetStringProperty(ftp, true, false);
            userName = SetStringProperty(userName, true, false);
            userPassword = SetStringProperty(userPassword, true, false);

            try
            {
                StringBuilder result = new StringBuilder();
                System.Net.FtpWebRequest reqFTP;

                bool usePassiveMode = true;

                if (Tools.Misc.isBool(usePassive))
                {
                    usePassiveMode = Convert.ToBoolean(usePassive);
                }

                ftp = Tools.Misc.FixFtpUrl(ftp) + "/"; // clean up the url

                reqFTP = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(new Uri(ftp));

                if (proxyServer != null)
                {
                    // A new WebProxy is built with the caller's proxy address and credentials and
                    // used for this request.
                    System.Net.WebProxy proxyObject = new System.Net.WebProxy(proxyServer.Address);
                    proxyObject.Credentials = proxyServer.Credentials;
                    reqFTP.Proxy = proxyObject;
                }
                else
                {
                    reqFTP.Proxy = new System.Net.WebProxy();
                    reqFTP.Proxy = null;
                }

                //Fix for error:
                //System.Net.WebException: Could not create SSL/TLS secure channel
                //System.Net.WebException was unhandled by user code
                //  HResult=-2146233079
                //  Message=Could not create SSL/TLS secure channel.
                //  Source=System
                //  StackTrace:
                //       at System.Net.FtpWebRequest.CheckError()
                //       at System.Net.FtpWebRequest.GetResponse()
                //       at Tools.Tools.FtpGetFileList(String ftp, String userName, String userPassword)
                //  InnerException: System.Net.Sockets.SocketException
                //       NativeErrorCode=10061
                //       Message=No connection could be made because the target machine actively refused it
                //       Source=System
                //       ErrorCode=-2147467259
                //       StackTrace:
                //            at System.Net.PooledStream.Activate(Object owningObject, Boolean async, GeneralAsyncDelegate asyncCallback)
                //            at System.Net.PooledStream.Activate(Object owningObject, GeneralAsyncDelegate asyncCallback)
                //            at System.Net.ConnectionPool.GetConnection(Object owningObject, GeneralAsyncDelegate asyncCallback, Int32 creationTimeout)
                //            at System.Net.FtpWebRequest.SetupSession(ContextAwareResult result)
                //            at System.Net.FtpWebRequest.CheckError()
                if (acceptAnyCertificateCallback == null)
                {
                    acceptAnyCertificateCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptAnyCertificate);
                }

                ServicePointManager.ServerCertificateValidationCallback += acceptAnyCertificateCallback;

                reqFTP.UsePassive = usePassiveMode;
                // The ListDirectory verb returns one bare name per line in the response stream,
                // which the loop below reads.
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new System.Net.NetworkCredential(userName, userPassword);
                reqFTP.Method = System.Net.WebRequestMethods.Ftp.ListDirectory;
                System.Net.WebResponse response = reqFTP.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string line = reader.ReadLine();

                // Every line is appended followed by "\n", so the buffer always ends in a newline
                // when it is not empty. For example, the lines "a.txt" and "b.txt" give
                // "a.txt\nb.txt\n".
                while (line != null)
                {
                    result.Append(line);
                    result.Append("\n");
                    line = reader.ReadLine();
                }

                if (result.Length > 0)
                {
                    // The last '\n' is always the final character, so removing it leaves
                    // "a.txt\nb.txt". Without this step, Split would produce a trailing empty
                    // entry.
                    result.Remove(result.ToString().LastIndexOf('\n'), 1);
                }
                // The reader and response are closed before the result is built, once the whole
                // listing has been read.
                reader.Close();
                response.Close();

                // An empty listing returns an empty array, because splitting an empty string would
                // yield one empty name rather than none. Otherwise "a.txt\nb.txt" splits into
                // ["a.txt", "b.txt"].
                return result.Length == 0 ? new string[0] : result.ToString().Split('\n');
            }
            catch (Exception err)
            {
                // Failure is shown only on the console. Callers tell it apart from an empty
                // directory because null is returned instead of an empty array.
                Console.WriteLine(err.Message);
                return null;
            }
        }
    }
}
