using System;
using System.IO;
using System.Net;
using Tools;

namespace Evteno
{
    using Resources = Tools.Resources;

    public partial class RemoteTools
    {
        /// <summary>
        /// Downloads a file from a ftp server
        /// </summary>
        /// <param name="ftpFileName">File on FTP server to-be-downloaded</param>
        /// <param name="targetPath">Target local path</param>
        /// <param name="userName">FTP account username</param>
        /// <param name="userPassword">FTP account password</param>
        /// <param name="usePassive">Enable passive mode</param>
        /// <param name="ssl">Enable SSL</param>
        /// <param name="proxyServer">Proxy server</param>
        /// <returns>Returns true/false depending on result</returns>
        public static bool FtpDownload(string ftpFileName, string targetPath, string userName, string userPassword, string ssl, string usePassive, WebProxy proxyServer = null)
        {
            // ************************
            // Normalize the parameters
            // ************************
            ftpFileName = SetStringProperty(ftpFileName, true);
            targetPath = SetStringProperty(targetPath, true);
            userName = SetStringProperty(userName, true);
            userPassword = SetStringProperty(userPassword, true);

            //*************************************************
            // Check the ftp returned url start
            // and fix anything like ftp:// and ftps:// do not
            // belog in there
            //*************************************************
            ftpFileName = Misc.FixFtpUrl(ftpFileName);

            // ****************************
            // Declare the file information
            // ****************************
            FileInfo ftpFileInfo = null;

            // ******************
            // Declare the reader
            // ******************
            FtpWebRequest ftpRequest;
            Stream ftpResponseStream = null;
            FileStream targetFile = null;
            FtpWebResponse ftpResponse = null;

            // ************************************
            // Declare and init the save file path
            // ************************************
            string saveFilePath = string.Empty;
            // SSL defaults to off and passive mode defaults to on. A flag string changes them only
            // when the Misc.isBool gate lets Convert.ToBoolean run.
            bool useSsl = false;
            if (Misc.isBool(ssl))
            {
                useSsl = Convert.ToBoolean(ssl);
            }

            // Passive mode is the default because it is the mode most often allowed through
            // client-side firewalls.
            bool usePass = true;
            if (Misc.isBool(usePassive))
            {
                usePass = Convert.ToBoolean(usePassive);
            }

            // ****************
            // Log the activity
            // ****************
            Program.logger.WriteInfo(Tools.Resources.RT_FTPDOWNLOAD_LOG_01 + ftpFileName + Tools.Resources.RT_FTPDOWNLOAD_LOG_02 + targetPath + Tools.Resources.RT_FTPDOWNLOAD_LOG_03);

            // ***************************
            // Check for bad parameters
            // And log the error, exit
            // ***************************
            if (String.IsNullOrEmpty(ftpFileName))
            {
                Program.logger.WriteLineRed(Tools.Resources.RT_FTPDOWNLOAD_BAD_FTPFILENAME, false);
                Program.logger.WriteLineError(Tools.Resources.RT_FTPDOWNLOAD_BAD_FTPFILENAME_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(targetPath))
            {
                Program.logger.WriteLineRed(Tools.Resources.RT_FTPDOWNLOAD_BAD_TARGETPATH, false);
                Program.logger.WriteLineError(Tools.Resources.RT_FTPDOWNLOAD_BAD_TARGETPATH_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed(Tools.Resources.RT_FTPDOWNLOAD_BAD_USERNAME, false);
                Program.logger.WriteLineError(Tools.Resources.RT_FTPDOWNLOAD_BAD_USERNAME_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(userPassword))
            {
                Program.logger.WriteLineRed(Tools.Resources.RT_FTPDOWNLOAD_BAD_PASSWORD, false);
                Program.logger.WriteLineError(Tools.Resources.RT_FTPDOWNLOAD_BAD_PASSWORD_EXIT, 1);
                return false;
            }

            // ***********
            // Try FTPing
            // ***********
            try
            {
                // ******************************************
                // Create FTP request to send to FTP server
                // and embed user and password to the request
                // ******************************************
                ftpRequest = (FtpWebRequest) WebRequest.Create(new Uri(ftpFileName));

                // ******************
                // Setup proxy server
                // ******************
                if (proxyServer != null)
                {
                    WebProxy proxy = new WebProxy(proxyServer.Address);
                    proxy.Credentials = proxyServer.Credentials;
                    ftpRequest.Proxy = proxy;
                }
                else
                {
                    // Setting Proxy to null makes the request connect directly, bypassing the
                    // default system proxy. The WebProxy created on the previous line is replaced
                    // right away.
                    ftpRequest.Proxy = new System.Net.WebProxy();
                    ftpRequest.Proxy = null;
                }

                // ***********************************
                // Set the used related to ftp session
                // ***********************************
                ftpRequest.UsePassive = usePass;
                // DownloadFile with UseBinary gives a byte-for-byte transfer, so line endings are
                // not rewritten in text mode.
                ftpRequest.Method = System.Net.WebRequestMethods.Ftp.DownloadFile;
                ftpRequest.UseBinary = true;
                // The password check above ensures both credential parts are non-empty before they
                // reach the server.
                ftpRequest.Credentials = new System.Net.NetworkCredential(userName, userPassword);
                ftpRequest.EnableSsl = useSsl;
                // *******************
                // Get an FTP response
                // *******************
                ftpResponse = (FtpWebResponse) ftpRequest.GetResponse();

                // ***************************
                // Get the FTP response stream
                // ***************************
                ftpResponseStream = ftpResponse.GetResponseStream();

                // ***********************
                // Get the length in bytes
                // ***********************
                long fileSize = ftpResponse.ContentLength;

                // ****************************
                // Set buffer to 2KB of memory
                // ****************************
                int bufferSize = 2048;
                // A 2048-byte buffer keeps memory use fixed whatever the file size. The loop below
                // writes exactly readCount bytes, so a short read is handled correctly.
                byte[] byteBuffer = new byte[bufferSize];

                // ***************************
                // Get the current file data
                // ***************************
                try
                {
                    // The FileInfo constructor throws on malformed paths, for example paths with
                    // illegal characters. That is reported here and does not reach the generic
                    // download error.
                    ftpFileInfo = new FileInfo(targetPath);
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed(Tools.Resources.RT_FTPDOWNLOAD_BAD_TARGETPATH_SSL, false);
                    Program.logger.WriteLineError(Tools.Resources.RT_FTPDOWNLOAD_BAD_TARGETPATH_EXIT_SSL + ex.Message, 1);
                    return false;
                }

                // FileInfo.Name is empty when targetPath ends with a directory separator. In that
                // case targetPath is treated as a folder, and the file name is taken from the
                // request URI.
                if (!String.IsNullOrEmpty(ftpFileInfo.Name))
                {
                    // **********************************************
                    // If the target file name was specificed, assign
                    // to savefile path, else create one from ftpfile
                    // **********************************************
                    saveFilePath = targetPath;
                }
                else
                {
                    if ((ftpRequest.RequestUri.Segments != null) && (ftpRequest.RequestUri.Segments.Length > 1))
                    {
                        // With targetPath "C:\dl\" and the segments above, this joins targetPath,
                        // the resource separator and "a.zip".
                        saveFilePath = targetPath + Tools.Resources.RT_FTPDOWNLOAD_DIR + ftpRequest.RequestUri.Segments[ftpRequest.RequestUri.Segments.Length - 1];
                    }
                }

                // *****************************
                // Read the data in the pipeline
                // *****************************
                int readCount = ftpResponseStream.Read(byteBuffer, 0, bufferSize);

                // *****************************
                // Creat the file in target path
                // *****************************
                targetFile = new System.IO.FileStream(saveFilePath, FileMode.Create);

                // ***************
                // Now start to go
                // through the file
                // ***************
                while (readCount > 0)
                {
                    // ********************************************
                    // Write data already read to the target stream
                    // ********************************************
                    targetFile.Write(byteBuffer, 0, readCount);
                    // *************
                    // Read the rest
                    // *************
                    readCount = ftpResponseStream.Read(byteBuffer, 0, bufferSize);
                }

                // **********************************
                // Clean-up methods and pipe contents
                // **********************************
                ftpResponseStream.Close();
                // The local file is closed before the response. This flushes the written bytes to
                // disk before success is logged.
                targetFile.Close();
                ftpResponse.Close();
                Program.logger.WriteLineGreen(Tools.Resources.RT_FTPDOWNLOAD_SUCCESS, false);
                return true;
            }
            catch (Exception ex)
            {
                // Each handle is closed only if it was reached before the failure. Anything not
                // yet opened is still null.
                if (ftpResponseStream != null)
                {
                    ftpResponseStream.Close();
                }
                if (ftpResponse != null)
                {
                    ftpResponse.Close();
                }
                if (targetFile != null)
                {
                    targetFile.Close();
                    // If a transfer fails once the target file exists, the partial file is
                    // removed, so no truncated download is left behind. targetFile is only set
                    // after saveFilePath is assigned, so the delete always uses the path that was
                    // opened.
                    File.Delete(saveFilePath);
                }
                Program.logger.WriteLineRed(Tools.Resources.RT_FTPDOWNLOAD_BAD, false);
                Program.logger.WriteLineError(ex.Message, 1);
                return false;
            }
        }

        /// <summary>
        /// Creates and sends FTP command to host
        /// </summary>
        /// <param name="cmd">Command to be sent</param>
        /// <param name="workingDir">Working directory</param>
        /// <param name="hostName">FTP hostname</param>
        /// <param name="userName">FTP user name</param>
        /// <param name="userPassword">FTP user password</param>
        /// <param name="ssl">Use SSL</param>
        /// <param name="usePassive">Use passive mode</param>
        /// <param name="proxyServer">Proxy server</param>
        /// <returns></returns>
        public static bool FtpSendCommand(string cmd, string workingDir, string hostName, string userName, string userPassword, string ssl, string usePassive, WebProxy proxyServer = null)
        {
            // ************************
            // Normalize the parameters
            // ************************
            userName = SetStringProperty(userName, true);
            userPassword = SetStringProperty(userPassword, true);
            workingDir = SetStringProperty(workingDir, true);
            cmd = SetStringProperty(cmd, true);

            //*************************************************
            // Check the ftp returned url start
            // and fix anything like ftp:// and ftps:// do not
            // belog in there
            //*************************************************
            hostName = Misc.FixFtpUrl(hostName);

            // ***********************
            // Declare the results
            // ***********************
            bool success = false;
            bool useSsl = false;
            if (Misc.isBool(ssl))
            {
                useSsl = Convert.ToBoolean(ssl);
            }

            bool usePass = true;
            if (Misc.isBool(usePassive))
            {
                usePass = Convert.ToBoolean(usePassive);
            }

            // ****************
            // Log the activity
            // ****************
            Program.logger.WriteInfo(Resources.RT_FTPSENDCOMMAND_LOG_01 + cmd + Resources.RT_FTPSENDCOMMAND_LOG_02 + hostName + Resources.RT_FTPSENDCOMMAND_LOG_03);

            // ***************************
            // Check for bad parameters
            // And log the error, exit
            // ***************************
            if (String.IsNullOrEmpty(hostName))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPSENDCOMMAND_BAD_HOSTNAME, false);
                Program.logger.WriteLineError(Resources.RT_FTPSENDCOMMAND_BAD_HOSTNAME_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(cmd))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPSENDCOMMAND_BAD_CMD, false);
                Program.logger.WriteLineError(Resources.RT_FTPSENDCOMMAND_BAD_CMD_EXIT, 1);
                return false;
            }
            // ********************************************
            // If the workingd dir is nothing, set it to /
            // Working directory is optional to be included
            // when using the command tag
            // ********************************************
            if (String.IsNullOrEmpty(workingDir))
            {
                // When no working directory is supplied, the command runs from the server root.
                workingDir = "/";
            }
            if (String.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPSENDCOMMAND_BAD_USERNAME, false);
                Program.logger.WriteLineError(Resources.RT_FTPSENDCOMMAND_BAD_USERNAME_EXIT, 1);
                return false;
            }

            // ******************
            // Now create the FTP
            // client object
            // ******************  
            Chilkat.Ftp2 client = new Chilkat.Ftp2();

            // *********************
            // Unlock the components
            // *********************

            success = client.UnlockComponent(Program.chikatFTPUnlockComponent);
            // UnlockComponent must succeed before the Ftp2 object is used. On failure,
            // LastErrorText carries the library's reason.
            if (!success)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPSENDCOMMAND_CLIENTERROR, false);
                Program.logger.WriteLineError(client.LastErrorText, 1);
                return false;
            }
            // **********************
            // Set FTP properties
            // **********************
            client.Hostname = hostName;
            client.Username = userName;
            client.Password = userPassword;

            if (useSsl)
            {
                client.Ssl = true;
            }

            // **************
            // Setup proxy FTP
            // **************
            if (proxyServer != null)
            {
                try
                {
                    string[] proxyInfo;
                    string hostAndPort = proxyServer.Address.AbsoluteUri;
                    // Splitting on ':' separates the scheme, the host part and the port part of
                    // the proxy URI.
                    proxyInfo = hostAndPort.Split(':');
                    if (!String.IsNullOrEmpty(proxyInfo[0]))
                    {
                        client.ProxyHostname = proxyServer.Address.Host;

                        // Credentials must be a NetworkCredential. A null value or another
                        // credential type throws here, and the catch below reports it as a proxy
                        // error.
                        if (!String.IsNullOrEmpty(((NetworkCredential)proxyServer.Credentials).UserName))
                        {
                            client.HttpProxyUsername = ((NetworkCredential)proxyServer.Credentials).UserName;
                        }

                        if (!String.IsNullOrEmpty(((NetworkCredential)proxyServer.Credentials).Password))
                        {
                            client.HttpProxyPassword = ((NetworkCredential)proxyServer.Credentials).Password;
                        }

                        if (proxyInfo.Length > 1)
                        {
                            if (Misc.isNumber(proxyInfo[proxyInfo.Length - 1].Replace("/", "")))
                            {
                                client.HttpProxyPort = Convert.ToInt32(proxyInfo[proxyInfo.Length - 1].Replace("/", ""));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed(Resources.RT_FTPSENDCOMMAND_PROXY_BAD, false);
                    Program.logger.WriteLineError(Resources.RT_FTPSENDCOMMAND_PROXY_BAD_EXIT + ex.Message, 1);
                    return false;
                }
            }

            // Passive mode is set before Connect so it applies to the data connections of this
            // session.
            client.Passive = usePass;

            // *************************************
            // Start the connection and test results
            // *************************************
            success = client.Connect();
            if (!success)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPSENDCOMMAND_CONNECT_BAD, false);
                Program.logger.WriteLineError(Resources.RT_FTPSENDCOMMAND_CONNECT_BAD_EXIT_01 + hostName + Resources.RT_FTPSENDCOMMAND_CONNECT_BAD_EXIT_02 + client.LastErrorText, 1);
                return false;
            }

            // workingDir was replaced by "/" above when empty, so this branch always runs, and at
            // least the root is selected before the command is sent.
            if (!String.IsNullOrEmpty(workingDir))
            {

                success = client.ChangeRemoteDir(workingDir);
                if (!success)
                {
                    Program.logger.WriteLineRed(Resources.RT_FTPSENDCOMMAND_CHANGEDIR_BAD, false);
                    Program.logger.WriteLineError(Resources.RT_FTPSENDCOMMAND_CHANGEDIR_BAD_EXIT_01 + workingDir + Resources.RT_FTPSENDCOMMAND_CHANGEDIR_BAD_EXIT_02, 1);
                    return false;
                }
            }
            // The session log is turned on only after connecting and changing directory, so it
            // records the command exchange.
            client.KeepSessionLog = true;

            // ******************
            // Send the command
            // ******************            
            string response = client.SendCommand(cmd);
            // SendCommand returns null when the command could not be sent or completed. Only then
            // is this treated as failure. Any non-null server reply counts as success.
            if (response == null)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPSENDCOMMAND_BAD, false);
                // In debug mode LastErrorText is appended. Otherwise a shorter message without the
                // library details is logged.
                if (Program.debug == true)
                {
                    Program.logger.WriteLineError(Resources.RT_FTPSENDCOMMAND_RUN_BAD_EXIT_01 + cmd + Resources.RT_FTPSENDCOMMAND_RUN_BAD_EXIT_02 + hostName + Resources.RT_FTPSENDCOMMAND_RUN_BAD_EXIT_03 + client.LastErrorText, 1);
                }
                else
                {
                    Program.logger.WriteLineError(Resources.RT_FTPSENDCOMMAND_RUN_BAD_EXIT_04 + cmd + Resources.RT_FTPSENDCOMMAND_RUN_BAD_EXIT_05 + hostName + Resources.RT_FTPSENDCOMMAND_RUN_BAD_EXIT_06, 1);
                }
                return false;
            }

            // ****************************
            // Disconnect FTP and clean-up
            // ****************************
            client.Disconnect();
            Program.logger.WriteLineGreen(Resources.RT_FTPSENDCOMMAND_SUCCESS, false);
            return true;
        }

        /// <summary>
        /// Upload a directory and contents to FTP server and directory
        /// </summary>
        /// <param name="sourceDirectory">Source directory to be uploaded</param>
        /// <param name="targetFtpDirectory">FTP directory and host</param>
        /// <param name="userName">FTP username</param>
        /// <param name="userPassword">FTP user password</param>
        /// <param name="ssl">Use SSL</param>
        /// <param name="usePassive">Use passive mode</param>
        /// <param name="proxyServer">Web proxy server</param>
        /// <returns></returns>
        public static bool FtpUploadDirectory(string sourceDirectory, string targetFtpDirectory, string userName, string userPassword, string ssl, string usePassive, WebProxy proxyServer = null)
        {
            // ************************
            // Normalize the parameters
            // ************************
            userName = SetStringProperty(userName, true);
            userPassword = SetStringProperty(userPassword, true);
            sourceDirectory = SetStringProperty(sourceDirectory, true);
            targetFtpDirectory = SetStringProperty(targetFtpDirectory, true);

            //*************************************************
            // Check the ftp returned url start
            // and fix anything like ftp:// and ftps:// do not
            // belog in there
            //*************************************************
            targetFtpDirectory = Misc.FixFtpUrl(targetFtpDirectory);

            string hostName = string.Empty;
            // ***********************
            // Declare the results
            // ***********************
            bool success = false;

            bool useSsl = false;
            if (Misc.isBool(ssl))
            {
                useSsl = Convert.ToBoolean(ssl);
            }

            bool usePass = true;
            if (Misc.isBool(usePassive))
            {
                usePass = Convert.ToBoolean(usePassive);
            }

            // ***************************
            // Check for bad parameters
            // And log the error, exit
            // ***************************
            if (String.IsNullOrEmpty(sourceDirectory))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOADDIR_NO_SRC_DIR, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOADDIR_NO_SRC_DIR_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(targetFtpDirectory))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOADDIR_NO_TRG_DIR, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOADDIR_NO_TRG_DIR_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOADDIR_BAD_USERNAME, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOADDIR_BAD_USERNAME_EXIT, 1);
                return false;
            }
            // The local source folder must exist before any connection is opened, so a bad path
            // fails without network traffic.
            if (!Directory.Exists(sourceDirectory))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOADDIR_BAD_SRC_DIR, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOADDIR_BAD_SRC_DIR_EXIT, 1);
                return false;
            }

            // ****************
            // Log the activity
            // ****************
            Program.logger.WriteInfo(Resources.RT_FTPUPLOADDIR_LOG_01 + sourceDirectory + Resources.RT_FTPUPLOADDIR_LOG_02 + targetFtpDirectory + Resources.RT_FTPUPLOADDIR_LOG_03);

            // ******************
            // Now create the FTP
            // client object
            // ******************
            Chilkat.Ftp2 client = new Chilkat.Ftp2();

            // *********************
            // Unlock the components
            // *********************

            success = client.UnlockComponent(Program.chikatFTPUnlockComponent);
            if (!success)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOADDIR_CLIENTERROR, false);
                Program.logger.WriteLineError(client.LastErrorText, 1);
                return false;
            }

            //*************************************************
            // Get the host name since it is not passed in, 
            // it is in the url. Process, test for http(s)://
            // and remove it
            //*************************************************
            string ftpUrl = targetFtpDirectory;
            if ((ftpUrl.IndexOf(@"http://") == -1) && (ftpUrl.IndexOf(@"https://") == -1) && (ftpUrl.IndexOf(@"ftp://") == -1))
            {
                ftpUrl = @"ftp://" + ftpUrl;
            }

            // new Uri throws a UriFormatException on a malformed address. This call is not inside
            // a try block, so the exception goes to the caller.
            Uri ftpUri = new Uri(ftpUrl);
            hostName = ftpUri.Host;
            // AbsolutePath is percent-escaped, so a space in a folder name reaches ChangeRemoteDir
            // as "%20".
            targetFtpDirectory = ftpUri.AbsolutePath;

            // **********************
            // Set FTP properties
            // **********************
            client.Hostname = hostName;
            client.Username = userName;
            client.Password = userPassword;

            if (useSsl)
            {
                client.Ssl = true;
            }

            // **************
            // Setup proxy FTP
            // **************
            if (proxyServer != null)
            {
                try
                {
                    string[] proxyInfo;
                    string hostAndPort = proxyServer.Address.AbsoluteUri;
                    proxyInfo = hostAndPort.Split(':');
                    if (!String.IsNullOrEmpty(proxyInfo[0]))
                    {
                        client.ProxyHostname = proxyServer.Address.Host;

                        if (!String.IsNullOrEmpty(((NetworkCredential)proxyServer.Credentials).UserName))
                        {
                            client.HttpProxyUsername = ((NetworkCredential)proxyServer.Credentials).UserName;
                        }
                        if (!String.IsNullOrEmpty(((NetworkCredential)proxyServer.Credentials).Password))
                        {
                            client.HttpProxyPassword = ((NetworkCredential)proxyServer.Credentials).Password;
                        }
                        if (proxyInfo.Length > 1)
                        {
                            if (Misc.isNumber(proxyInfo[proxyInfo.Length - 1].Replace("/", "")))
                            {
                                client.HttpProxyPort = Convert.ToInt32(proxyInfo[proxyInfo.Length - 1].Replace("/", ""));
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed(Resources.RT_FTPUPLOADDIR_PROXY_BAD, false);
                    Program.logger.WriteLineError(Resources.RT_FTPUPLOADDIR_PROXY_BAD_EXIT + ex.Message, 1);
                    return false;
                }
            }
            client.Passive = usePass;

            // *************************************
            // Start the connection and test results
            // *************************************
            success = client.Connect();
            if (!success)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOADDIR_CONNECT_BAD, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOADDIR_CONNECT_BAD_EXIT_01 + hostName + Resources.RT_FTPUPLOADDIR_CONNECT_BAD_EXIT_02 + client.LastErrorText, 1);
                return false;
            }

            // **************************
            // Set dir and test results
            // **************************
            success = client.ChangeRemoteDir(targetFtpDirectory);
            if (!success)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOADDIR_CHANGEDIR_BAD, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOADDIR_CHANGEDIR_BAD_EXIT_01 + targetFtpDirectory + Resources.RT_FTPUPLOADDIR_CHANGEDIR_BAD_EXIT_02, 1);
                return false;
            }

            // ***************************************
            // Upload the entire source directory
            // and all files and subdirectories to the current remote
            // directory on the FTP server.              
            // ***************************************
            success = client.PutTree(sourceDirectory);
            // PutTree uploads relative to the current remote directory set above, so the directory
            // change must come first.
            if (!success)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOADDIR_BAD, false);
                if (Program.debug == true)
                {
                    Program.logger.WriteLineError(Resources.RT_FTPUPLOADDIR_BAD_EXIT_01 + sourceDirectory + Resources.RT_FTPUPLOADDIR_BAD_EXIT_02 + hostName + Resources.RT_FTPUPLOADDIR_BAD_EXIT_03 + client.LastErrorText, 1);
                }
                else
                {
                    Program.logger.WriteLineError(Resources.RT_FTPUPLOADDIR_BAD_EXIT_04 + sourceDirectory + Resources.RT_FTPUPLOADDIR_BAD_EXIT_05 + hostName + Resources.RT_FTPUPLOADDIR_BAD_EXIT_06, 1);
                }
                return false;
            }

            // ****************************
            // Disconnect FTP and clean-up
            // ****************************
            client.Disconnect();
            Program.logger.WriteLineGreen(Resources.RT_FTPUPLOADDIR_SUCCESS, false);
            return true;
        }

        /// <summary>
        /// Download files and a directory tree from FTP host
        /// </summary>
        /// <param name="sourceDirectory">Source directory on FTP server to download</param>
        /// <param name="targetFtpDirectory">Target local directory</param>
        /// <param name="userName">FTP account username</param>
        /// <param name="userPassword">FTP account password</param>
        /// <param name="usePassive">Enable passive mode</param>
        /// <param name="ssl">Enable SSL</param>
        /// <param name="proxyServer">Proxy server to use</param>
        public static bool FtpDownloadDirectory(string sourceDirectory, string targetFtpDirectory, string userName, string userPassword, string ssl, string usePassive, WebProxy proxyServer = null)
        {
            // ************************
            // Normalize the parameters
            // ************************
            userName = SetStringProperty(userName, true);
            userPassword = SetStringProperty(userPassword, true);
            sourceDirectory = SetStringProperty(sourceDirectory, true);

            //*************************************************
            // Check the ftp returned url start
            // and fix anything like ftp:// and ftps:// do not
            // belog in there
            //*************************************************
            sourceDirectory = Misc.FixFtpUrl(sourceDirectory);
            targetFtpDirectory = SetStringProperty(targetFtpDirectory, true);

            string hostName = string.Empty;

            // ***********************
            // Declare the results
            // ***********************
            bool success = false;

            bool useSsl = false;
            if (Misc.isBool(ssl))
            {
                useSsl = Convert.ToBoolean(ssl);
            }

            bool usePass = true;
            if (Misc.isBool(usePassive))
            {
                usePass = Convert.ToBoolean(usePassive);
            }

            // ****************
            // Log the activity
            // ****************
            Program.logger.WriteInfo(Resources.RT_FTPDOWNLOADDIR_LOG_01 + sourceDirectory + Resources.RT_FTPDOWNLOADDIR_LOG_02 + targetFtpDirectory + Resources.RT_FTPDOWNLOADDIR_LOG_03);

            // ***************************
            // Check for bad parameters
            // And log the error, exit
            // ***************************
            if (String.IsNullOrEmpty(sourceDirectory))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPDOWNLOADDIR_NO_SRC_DIR, false);
                Program.logger.WriteLineError(Resources.RT_FTPDOWNLOADDIR_NO_SRC_DIR_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(targetFtpDirectory))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPDOWNLOADDIR_NO_TRG_DIR, false);
                Program.logger.WriteLineError(Resources.RT_FTPDOWNLOADDIR_NO_TRG_DIR_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPDOWNLOADDIR_BAD_USERNAME, false);
                Program.logger.WriteLineError(Resources.RT_FTPDOWNLOADDIR_BAD_USERNAME_EXIT, 1);
                return false;
            }

            // ******************
            // Now create the FTP
            // client object
            // ******************
            Chilkat.Ftp2 client = new Chilkat.Ftp2();

            // *********************
            // Unlock the components
            // *********************
            success = client.UnlockComponent(Program.chikatFTPUnlockComponent);
            if (!success)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPDOWNLOADDIR_CLIENTERROR, false);
                Program.logger.WriteLineError(client.LastErrorText, 1);
                return false;
            }

            //*************************************************
            // Get the host name since it is not passed in, 
            // it is in the url. Process, test for http(s)://
            // and remove it
            //*************************************************
            string ftpUrl = sourceDirectory;
            // The same scheme handling as the upload path applies, but here the URL names the
            // remote source folder and its host.
            if ((ftpUrl.IndexOf(@"http://") == -1) && (ftpUrl.IndexOf(@"https://") == -1) && (ftpUrl.IndexOf(@"ftp://") == -1))
            {
                ftpUrl = @"ftp://" + ftpUrl;
            }

            Uri ftpUri = new Uri(ftpUrl);
            hostName = ftpUri.Host;
            // From here on, sourceDirectory holds only the remote path. The host is kept
            // separately in hostName for logging.
            sourceDirectory = ftpUri.AbsolutePath;

            // **********************
            // Set FTP properties
            // **********************
            client.Hostname = hostName;
            client.Username = userName;
            client.Password = userPassword;

            if (useSsl)
            {
                client.Ssl = true;
            }

            // **************
            // Setup proxy FTP
            // **************
            if (proxyServer != null)
            {
                try
                {
                    string[] proxyInfo;
                    string hostAndPort = proxyServer.Address.AbsoluteUri;
                    proxyInfo = hostAndPort.Split(':');
                    if (!String.IsNullOrEmpty(proxyInfo[0]))
                    {
                        client.ProxyHostname = proxyServer.Address.Host;

                        if (!String.IsNullOrEmpty(((NetworkCredential)proxyServer.Credentials).UserName))
                        {
                            client.HttpProxyUsername = ((NetworkCredential)proxyServer.Credentials).UserName;
                        }
                        if (!String.IsNullOrEmpty(((NetworkCredential)proxyServer.Credentials).Password))
                        {
                            client.HttpProxyPassword = ((NetworkCredential)proxyServer.Credentials).Password;
                        }
                        if (proxyInfo.Length > 1)
                        {
                            if (Misc.isNumber(proxyInfo[proxyInfo.Length - 1].Replace("/", "")))
                            {
                                client.HttpProxyPort = Convert.ToInt32(proxyInfo[proxyInfo.Length - 1].Replace("/", ""));
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed(Resources.RT_FTPDOWNLOADDIR_PROXY_BAD, false);
                    Program.logger.WriteLineError(Resources.RT_FTPDOWNLOADDIR_PROXY_BAD_EXIT + ex.Message, 1);
                    return false;
                }
            }
            client.Passive = usePass;

            // *************************************
            // Start the connection and test results
            // *************************************
            success = client.Connect();
            if (!success)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPDOWNLOADDIR_CONNECT_BAD, false);
                Program.logger.WriteLineError(Resources.RT_FTPDOWNLOADDIR_CONNECT_BAD_EXIT_01 + hostName + Resources.RT_FTPDOWNLOADDIR_CONNECT_BAD_EXIT_02 + client.LastErrorText, 1);
                return false;
            }

            // **************************
            // Set dir and test results
            // **************************
            success = client.ChangeRemoteDir(sourceDirectory);
            // The remote source must be made current before DownloadTree, because DownloadTree
            // copies the current remote directory.
            if (!success)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPDOWNLOADDIR_CHANGEDIR_BAD, false);
                Program.logger.WriteLineError(Resources.RT_FTPDOWNLOADDIR_CHANGEDIR_BAD_EXIT_01 + sourceDirectory + Resources.RT_FTPDOWNLOADDIR_CHANGEDIR_BAD_EXIT_02, 1);
                return false;
            }

            // *************************************************
            // Try creating the local directory
            // Should the option fail, we'll catch and deleiver
            // an error
            // *************************************************
            
            if (!Directory.Exists(targetFtpDirectory))
            {
                try
                {
                    // CreateDirectory also creates any missing parent folders. Failures such as
                    // access denied or an invalid path are reported, and nothing is downloaded.
                    Directory.CreateDirectory(targetFtpDirectory);
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed(Resources.RT_FTPDOWNLOADDIR_TARGETFOLDER_BAD, false);
                    Program.logger.WriteLineError(Resources.RT_FTPDOWNLOADDIR_TARGETFOLDER_BAD_EXIT + ex.Message, 1);
                    return false;
                }
            }

            // ***************************************
            // Download the current remote dir on the
            // FTP server and all its contents into
            // the local target directory
            // ***************************************
            success = client.DownloadTree(targetFtpDirectory);
            // DownloadTree writes into the local folder that was checked or created just above.
            if (!success)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPDOWNLOADDIR_BAD, false);
                if (Program.debug == true)
                {
                    // These messages use the shared RT_BAD_EXIT resources and not ones prefixed
                    // with FTPDOWNLOADDIR.
                    Program.logger.WriteLineError(Resources.RT_BAD_EXIT_01 + sourceDirectory + Resources.RT_BAD_EXIT_02 + hostName + Resources.RT_BAD_EXIT_03 + client.LastErrorText, 1);
                }
                else
                {
                    Program.logger.WriteLineError(Resources.RT_BAD_EXIT_04 + sourceDirectory + Resources.RT_BAD_EXIT_05 + hostName + Resources.RT_BAD_EXIT_06, 1);
                }
                return false;
            }

            // ****************************
            // Disconnect FTP and clean-up
            // ****************************
            client.Disconnect();
            Program.logger.WriteLineGreen(Resources.RT_FTPDOWNLOADDIR_SUCCESS, false);
            return true;
        }

        /// <summary>
        /// Uploads file from local to FTP target path
        /// </summary>
        /// <param name="sourceFileName">Local source file to upload</param>
        /// <param name="targetFtpPath">Target path on FTP server</param>
        /// <param name="userName">Use account username</param>
        /// <param name="userPassword">FTP account password</param>
        /// <param name="usePassive">Enable passive mode</param>
        /// <param name="ssl">Enable SSL</param>
        /// <param name="proxyServer">Proxy server to use</param>
        /// <returns></returns>
        public static bool FtpUpload(string sourceFileName, string targetFtpPath, string userName, string userPassword, string ssl, string usePassive, WebProxy proxyServer = null)
        {
            // ************************
            // Normalize the parameters
            // ************************
            userName = SetStringProperty(userName, true);
            userPassword = SetStringProperty(userPassword, true);
            sourceFileName = SetStringProperty(sourceFileName, true);
            targetFtpPath = SetStringProperty(targetFtpPath, true);

            //*************************************************
            // Check the ftp returned url start
            // and fix anything like ftp:// and ftps:// do not
            // belog in there
            //*************************************************
            targetFtpPath = Misc.FixFtpUrl(targetFtpPath);

            // ******************
            // Declare the reader
            // ******************
            Stream requestStream = null;
            FileStream sourceFile = null;

            bool useSsl = false;
            if (Misc.isBool(ssl))
            {
                useSsl = Convert.ToBoolean(ssl);
            }

            bool usePass = true;
            if (Misc.isBool(usePassive))
            {
                usePass = Convert.ToBoolean(usePassive);
            }

            FileInfo fileNfo = null;

            // ****************
            // Log the activity
            // ****************
            Program.logger.WriteInfo(Resources.RT_FTPUPLOAD_LOG_01 + sourceFileName + Resources.RT_FTPUPLOAD_LOG_02 + targetFtpPath + Resources.RT_FTPUPLOAD_LOG_03);

            // ***************************
            // Check for bad parameters
            // And log the error, exit
            // ***************************
            if (String.IsNullOrEmpty(sourceFileName))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOAD_BAD_SRC_FILENAME, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOAD_BAD_SRC_FILENAME_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(targetFtpPath))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOAD_BAD_TRG_FTPPATH, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOAD_BAD_TRG_FTPPATH_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOAD_BAD_USERNAME, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOAD_BAD_USERNAME_EXIT, 1);
                return false;
            }
            if (String.IsNullOrEmpty(userPassword))
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOAD_BAD_PASSWORD, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOAD_BAD_PASSWORD_EXIT, 1);
                return false;
            }

            // *****************************************************
            // Get the source file directory pieces
            // Source file can be a file we are trying to upload
            // and not a directory tree.
            // Use the fileinfo class to extract this information
            // *****************************************************
            
            try
            {
                fileNfo = new FileInfo(sourceFileName);
                if (!fileNfo.Exists) throw new FileNotFoundException("Could not find file '" + fileNfo.FullName + "'.");
            }
            catch(Exception ex)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOAD_BAD_SRC_FILENAME_SSL, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOAD_BAD_SRC_FILENAME_EXIT_SSL + ex.Message, 1);
                return false;
            }

            if (!String.IsNullOrEmpty(fileNfo.Name))
            {
                targetFtpPath = targetFtpPath + "/" + fileNfo.Name;
            }
            else
            {
                // An empty file name is logged here, but execution continues with targetFtpPath
                // unchanged.
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOAD_BAD_SRC_FILENAME, false);
                Program.logger.WriteLineError(Resources.RT_FTPUPLOAD_BAD_SRC_FILENAME, 1);
            }

            // ******************************************
            // Create FTP request to send to FTP server
            // and embed user and password to the request
            // ******************************************
            FtpWebRequest ftpRequest;
            // This request is created outside the try below. A malformed URI throws a
            // UriFormatException to the caller.
            ftpRequest = (FtpWebRequest) WebRequest.Create(new Uri(targetFtpPath));
            // ******************
            // Setup proxy server
            // ******************
            if (proxyServer != null)
            {
                WebProxy proxy = new WebProxy(proxyServer.Address);
                proxy.Credentials = proxyServer.Credentials;
                ftpRequest.Proxy = proxy;
            }
            else
            {
                ftpRequest.Proxy = new System.Net.WebProxy();
                ftpRequest.Proxy = null;
            }
            // ***************************************************
            // Get the credentials if any and the keep alive option
            // ***************************************************
            ftpRequest.Credentials = new System.Net.NetworkCredential(userName, userPassword);
            // With KeepAlive false, the control connection is closed once the request completes,
            // so no connection stays pooled between calls.
            ftpRequest.KeepAlive = false;

            // *****************************************
            // Setup what the userequest should do
            // In this case, we want to write to FTP
            // from local
            // *****************************************
            ftpRequest.Method = System.Net.WebRequestMethods.Ftp.UploadFile;

            // ****************
            // Toggles SSL usage
            // ****************
            ftpRequest.EnableSsl = useSsl;

            // *******************************
            // Go to binary format for upload
            // ******************************
            ftpRequest.UseBinary = true;

            // ************************
            // Assign length of stream
            // ************************
            ftpRequest.ContentLength = fileNfo.Length;

            // *******************
            // Assign Passive mode
            // *******************
            ftpRequest.UsePassive = usePass;

            // ************************************
            // make buffer to transfer files as
            // 2kb should work for most
            // ************************************
            int buffLength = 2048;
            byte[] buffer = new byte[buffLength];

            // *******************************************
            // Open the file stream and pipe it to the
            // request object as a stream when uploading
            // *******************************************
            sourceFile = fileNfo.OpenRead();

            // The source file is opened just before this try, so a locked file throws to the
            // caller and is not logged here; a missing one was reported above.
            try
            {
                // ********************************************************
                // Write the contents of the file to the request stream
                // because noting to read since there is no
                // actual FTP response from sever for ftp_request method
                // ********************************************************
                requestStream = ftpRequest.GetRequestStream();

                //read in file...send 2kb at a time
                int contentLen = sourceFile.Read(buffer, 0, buffLength);

                // ***************
                // Go through the
                // end of file
                // ***************
                while (contentLen != 0)
                {
                    // Only contentLen bytes are written, so the final partial block is sent
                    // without trailing buffer garbage. Read returns 0 only at end of file.
                    requestStream.Write(buffer, 0, contentLen);
                    contentLen = sourceFile.Read(buffer, 0, buffLength);
                }

                // *****************************
                // Cleanup methods and pipelines
                // *****************************
                requestStream.Close();
                sourceFile.Close();
                Program.logger.WriteLineGreen(Resources.RT_FTPUPLOAD_SUCCESS, false);
                return true;
            }
            catch (Exception ex)
            {
                Program.logger.WriteLineRed(Resources.RT_FTPUPLOAD_BAD, false);
                Program.logger.WriteLineError(ex.Message, 1);
                // Streams are closed here only if they were opened before the failure.
                if (requestStream != null)
                {
                    requestStream.Close();
                }

                if (sourceFile != null)
                {
                    sourceFile.Close();
                }
                return false;
            }
        }
    }
}
