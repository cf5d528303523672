/*
 * Connects this tool to remote machines and provides helpers for credentials, reachability and
 * Windows service state. DecryptPassword turns a task's encrypted secrets into plain text in place
 * using Program.sharedSecret. Connect then sets the certificate and treats localhost as a local
 * Windows copy; otherwise OSDetect decides Linux or Windows by whether the SSH port accepts a
 * connection, falling back to Ping. For Linux, Connect opens the shared sftp and ssh sessions
 * through SFtpConnect and SshConnect and can check sudo's requiretty setting. Results travel
 * through static state: Program.osType, Program.remoteMachine and the sftp and ssh fields are
 * written here and read by later calls, so Connect must run before code that uses those sessions.
 * The WMI helpers read a Win32_Service instance's AcceptStop, AcceptPause and State, and two
 * callbacks log WebClient transfer progress.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Management;
using System.Security.Principal;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using static Evteno.RemoteTasks;
using Chilkat;

namespace Evteno {
    public partial class RemoteTools
    {
        private static string currentRemoteMachine;

        #region "SFTP Methods"


        #endregion 

        #region " SSH Methods"

        /// <summary>
        /// Decrypts each non-empty secret of the task in place. The value first passes through
        /// SetStringProperty, then Crypto.DecryptStringAES with Program.sharedSecret, and the
        /// result overwrites the field. Empty fields are left as they are. Because the fields are
        /// overwritten, the method expects ciphertext and should run once per task: a second call
        /// would hand plain text to the decryptor. With debug set, one success line is logged for
        /// each decrypted field.
        /// </summary>
        public static void DecryptPassword(RemoteTasks.Task task, bool debug = true)
        {
            string plainText = string.Empty;

            if (!(string.IsNullOrEmpty(task.esxPassword))) { 
                task.esxPassword = SetStringProperty(task.esxPassword, false);

                plainText = Crypto.DecryptStringAES(task.esxPassword, Program.sharedSecret);

                task.esxPassword = plainText;

                if (debug)
                    Program.logger.WriteLineSystem(@"VMWare ESX Host password was successfuly deccrypted!");
            }

            if (!(string.IsNullOrEmpty(task.userPassword))) { 
                task.userPassword = SetStringProperty(task.userPassword, false);

                // Only userPassword is checked again after SetStringProperty, so a value that this
                // step turns empty is skipped rather than decrypted.
                if (!(string.IsNullOrEmpty(task.userPassword)))
                {
                    plainText = Crypto.DecryptStringAES(task.userPassword, Program.sharedSecret);

                    task.userPassword = plainText;

                    if (debug)
                        Program.logger.WriteLineSystem(@"User password for target machine was successfuly deccrypted!");
                }
            }


            if (!(string.IsNullOrEmpty(task.dbPassword))) { 
                task.dbPassword = SetStringProperty(task.dbPassword, false);

                plainText = Crypto.DecryptStringAES(task.dbPassword, Program.sharedSecret);

                task.dbPassword = plainText;

                if (debug)
                    Program.logger.WriteLineSystem(@"Database password of target machine was successfuly deccrypted!");
            }


            if (!(string.IsNullOrEmpty(task.sourceUserPassword))) { 
                task.sourceUserPassword = SetStringProperty(task.sourceUserPassword, false);

                plainText = Crypto.DecryptStringAES(task.sourceUserPassword, Program.sharedSecret);

                task.sourceUserPassword = plainText;

                if (debug)
                    Program.logger.WriteLineSystem(@"User password of source remote machine was successfuly deccrypted!");
            }


            if (!(string.IsNullOrEmpty(task.targetUserPassword))) { 
                task.targetUserPassword = SetStringProperty(task.targetUserPassword, false);

                plainText = Crypto.DecryptStringAES(task.targetUserPassword, Program.sharedSecret);

                task.targetUserPassword = plainText;

                if (debug)
                    Program.logger.WriteLineSystem(@"User password of target remote machine was successfuly deccrypted!");
            }

            if (!(string.IsNullOrEmpty(task.secretAccessKey)))
            {
                task.secretAccessKey = SetStringProperty(task.secretAccessKey, false);

                string plainTextAWS = Crypto.DecryptStringAES(task.secretAccessKey, Program.sharedSecret);

                task.secretAccessKey = plainTextAWS;

                if (debug)
                    Program.logger.WriteLineSystem(@"Amazon AWS key secret was successfuly deccrypted!");
            }
        }

        /// <summary>
        /// OSDetect on target machine
        /// If we have ssh port then it is CentOS/Ubuntu Linux server
        /// if not then it is a Windows server
        /// return osType Windows - Linux
        /// </summary>
        /// <param name="remoteMachine">target remote machine, which will be testing SSH port connection</param>
        /// <returns>if can not connect the remote machine's ssh port return false, else return true</returns>
        public static bool OSDetect(string remoteMachine = @"")
        {
            // An explicit argument takes priority. Otherwise the global Program.remoteMachine is
            // probed, which is how Connect calls this method.
            string remoteMachineDetect = string.Empty;

            if (!(string.IsNullOrEmpty(remoteMachine)))
            {
                remoteMachineDetect = SetStringProperty(remoteMachine, false);
            }
            else
            {
                remoteMachineDetect = Program.remoteMachine;
            }

            // With nothing to probe, the method logs and returns false, and the caller decides
            // whether to stop.
            if (string.IsNullOrEmpty(remoteMachineDetect))
            {
                Program.logger.WriteLineRed(@"OSDetect machine is empty. Can not detect it's OS type. Please enter OSDetect machine name or IP");
                Program.logger.WriteLineError(@"Program will be exited.", 1);
                return false;
            }

            bool success = false;

            Program.logger.WriteInfo("Detecting OS type of remote machine...");

            // A private SFtp instance is used only for the port probe, so the shared sftp session
            // is left untouched.
            Chilkat.SFtp _sftp = new SFtp();

            // The Chilkat object must be unlocked before Connect can be used. If unlocking fails,
            // the method returns false before any network traffic.
            success = _sftp.UnlockComponent(Program.chikatUnlockComponent);
            if (!(success))
            {
                Program.logger.WriteLineRed(@"sftp.UnlockComponent in RemoteTools.OSDetect() function failed!", false);
                Program.logger.WriteLineError(@"Program will be exited.", 1);
                return false;
            }

            _sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
            // 20000 ms is 20 seconds of allowed inactivity; the connect timeout comes from the
            // same setting that SFtpConnect uses.
            _sftp.IdleTimeoutMs = 20000;

            // Only the connect on Program.sshPort is tested, with no login, so any host with an
            // SSH server answering there is classed as Linux. The result goes into the global
            // Program.osType, which Connect reads next.
            success = _sftp.Connect(remoteMachineDetect, Program.sshPort);
            if (success)
            {
                Program.logger.WriteLineGreen("Connected", false);
                Program.osType = "Linux";
            }
            else {

                // With no SSH answer, a quiet ping separates an unreachable host (false) from a
                // reachable one.
                success = Ping(remoteMachineDetect, "", false);

                if (!(success))
                {
                    Program.logger.WriteLineRed("Could not reach machine.", false);
                    Program.logger.WriteLineError(@"Program will be exited.", 1);
                    return false;
                }

                Program.logger.WriteLineGreen("Pinged", false);
                // Windows is inferred only by elimination: any host that answers ping but not the
                // SSH port gets this value.
                Program.osType = "Windows";
            }
            return true;
        }

        /// <summary>
        /// Connect remote machine
        /// </summary>
        /// <param name="remoteMachine"></param>
        /// <param name="userName"></param>
        /// <param name="userPassword"></param>
        /// <param name="privateKey"></param>
        /// <param name="debug"></param>
        /// <returns></returns>
        public static SFtp SFtpConnect(string remoteMachine, string userName, string userPassword, string privateKey, bool debug = true)
        {
            bool success = false;

            // Every input goes through SetStringProperty before use, so the values actually used
            // can differ from the raw arguments.
            remoteMachine = SetStringProperty(remoteMachine, false);
            userName = SetStringProperty(userName, false);
            userPassword = SetStringProperty(userPassword, false);
            privateKey = SetStringProperty(privateKey, false);

            // This replaces the shared static sftp field, and the same object is returned at the
            // end, so later code can use either one.
            sftp = new Chilkat.SFtp();

            string splitText = string.Empty;

            // An empty host, or a private key given together with a password, ends the process
            // with exit code 1 and nothing is returned.
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(@"Remote machine is empty. You should enter remote machine name or ip adress.", false);
                    Program.logger.WriteLineError(@"Please enter taskType='RemoteConnection' remoteMachine=""MachineToBeConnect"" userName=""User""  userPassword=""Password"" OSDetect=""RemoteMachine"" task element in file " + Program.tasksFileName + @" file.", 1);
                }

                System.Environment.Exit(1);
            }

            // Key and password are mutually exclusive: the key path below ignores the password,
            // and the password path runs only when the key is empty.
            if (!(string.IsNullOrEmpty(privateKey)) && (!string.IsNullOrEmpty(userPassword)))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(@"Private key and userPassword are full. You should put only username and password for remote machine connection or you should use private key signed by shared key.", false);
                    Program.logger.WriteLineError(@"Please enter taskType='RemoteConnection' remoteMachine=""MachineToBeConnect"" userName=""User""  userPassword=""Password"" OSDetect=""RemoteMachine"" task element in file " + Program.tasksFileName + @" file.", 1);
                }

                System.Environment.Exit(1);
            }

            // An unlock failure ends the process. With debug set, the log tries a shorter message
            // first: a piece of LastErrorText from GetValueFromString, or a proxy tip if none is
            // found and the text mentions HTTP/1.1. Otherwise it logs the full LastErrorText.
            success = sftp.UnlockComponent(Program.chikatUnlockComponent);

            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(@"sftp.UnlockComponent in RemoteTools.SFtpConnect() function failed!", false);
                    splitText = Tools.Misc.GetValueFromString(sftp.LastErrorText, "connection to 127.0.0.1 port 9080 [HTTP/1.1]: failure ", "Send to JaneD broadcasting a link to this log and a description of what was happening", true);

                    if (string.IsNullOrEmpty(splitText))
                    {
                        if (sftp.LastErrorText.Contains("HTTP/1.1"))
                        {
                            splitText = "TIP: Your proxy Server is enabled in Task Scheduler. You can disable your proxy server in Task Scheduler for avoid this error.";
                        }
                    }

                    if (!(string.IsNullOrEmpty(splitText)))
                    {
                        Program.logger.WriteLineError(splitText, 1);
                    }
                    else
                    {
                        Program.logger.WriteLineError(sftp.LastErrorText, 1);
                    }

                }

                System.Environment.Exit(1);
            }

            sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
            sftp.IdleTimeoutMs = Program.linuxConnectTimeoutMs;

            // The key object is created up front but is filled and used only on the private-key
            // path.
            Chilkat.SshKey sshKey = new Chilkat.SshKey(); 


            // A failed connect gets one retry after Tools.Misc.Pause("1"); if the second attempt
            // also fails, the process exits. Connecting only opens the transport, and
            // authentication follows below.
            success = sftp.Connect(remoteMachine, Program.sshPort);

            if (!(success))
            {
                Tools.Misc.Pause("1", false);
                success = sftp.Connect(remoteMachine, Program.sshPort);

                if (!(success))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(@"sftp.Connect in RemoteTools.SFtpConnect() function failed.", false);
                        Program.logger.WriteLineError(@"Please check connection for " + remoteMachine + @" on port " + Program.sshPort + @" which is SFTP port number for linux.", 1);
                    }
                    System.Environment.Exit(1);
                }

            }

            // A non-empty privateKey is treated as a file path. LoadText reads the file's contents
            // and returns null when the file cannot be read.
            if (!(string.IsNullOrEmpty(privateKey)))
            {
                string strPrivKey = sshKey.LoadText(privateKey);

                if (strPrivKey == null)
                {
                    if (debug)
                    {
                        splitText = Tools.Misc.GetValueFromString(sshKey.LastErrorText, "Failed to load file: file does not exist or could not be accessed by the current user account. (LoadText failed)\r\nThe file path:\r\n", "\r\n(SshKey.LoadText)\r\n\r\n", true);

                        // When no path can be cut out of the error text, the message falls back to
                        // the configured key name with a .ppk suffix.
                        if (splitText == @"")
                            splitText = splitText + @"Private key file: " + privateKey + ".ppk";

                        Program.logger.WriteLineRed(@"You are using private key. You should check your privacy file's availibility!", false);

                        if (!(string.IsNullOrEmpty(splitText)))
                        {
                            Program.logger.WriteLineError(splitText, 1);
                        }
                        else
                        {
                            Program.logger.WriteLineError(sshKey.LastErrorText, 1);
                        }

                    }
                    System.Environment.Exit(1);
                }

                // The loaded text is parsed as an OpenSSH private key. A key in another format
                // fails here and ends the process, and the log suggests converting it.
                success = sshKey.FromOpenSshPrivateKey(strPrivKey);
                if (!(success))
                {
                    splitText = Tools.Misc.GetValueFromString(sshKey.LastErrorText, "One or more ", @"\r\n", true);

                    if (debug)
                    {
                        Program.logger.WriteLineRed(@"You have wrong private key or does not compatible with putty-gen/.ppk version file. Please convert it to OPENSSH type with puttygen.exe and .ppk file....", false);

                        if (!(string.IsNullOrEmpty(splitText)))
                        {
                            Program.logger.WriteLineError(splitText, 1);
                        }
                        else
                        {
                            Program.logger.WriteLineError(sshKey.LastErrorText, 1);
                        }
                    }

                    System.Environment.Exit(1);
                }

                success = sftp.AuthenticatePk(userName, sshKey);
            }
            else
            {
                success = sftp.AuthenticatePw(userName, userPassword);
            }

            // Authentication failures are sorted by searching LastErrorText for known phrases in
            // this order, and the first match logs its own message. A failure whose text contains
            // the channel "Connection refused" message skips this block and continues to
            // InitializeSftp. Every other failure exits with code 1, except the "already created"
            // case, which can return null.
            if (!(success) && (!(sftp.LastErrorText.Contains("channel 0: open failed: connect failed: Connection refused"))))
            {
                // Error text that mentions HTTP/1.1 is reported as a wrong user name or password.
                if (sftp.LastErrorText.Contains("HTTP/1.1")) { 
                    if (debug)
                    {
                        Program.logger.WriteLineRed(@"You have wrong user name and password. Please check it! ", false);
                        Program.logger.WriteLineError(@"Please check userName and userPassword of your task.", 1);
                    }
                    System.Environment.Exit(1);
                }

                if (sftp.LastErrorText.Contains("Failure into Tunnel"))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(@"Can not use VPN tunnelling for access to file!", false);
                        Program.logger.WriteLineError(@"Please close your VPN connection and try again.", 1);
                    }
                    System.Environment.Exit(1);
                }

                if (sftp.LastErrorText.Contains("SSL is required for FTP servers but not available"))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(@"SSL is required for FTP servers but not available in this version of cUrl!", false);
                        Program.logger.WriteLineError(@"Please Update Your cUrl.exe File: https://curl.haxx.se/", 1);
                    }
                    System.Environment.Exit(1);
                }

                if (sftp.LastErrorText.Contains("already created"))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(@"Remote object is already created.", false);
                        Program.logger.WriteLineError(@"Please check the task definition in your tasks file.", 1);
                    }

                    // When a conditional goto label is configured, this case returns null instead
                    // of exiting; Connect checks for null and returns false.
                    if (!(string.IsNullOrEmpty(Program.conditionGotoLabel)))
                    {
                        // no failure while alraedy exist
                        return null;
                    }

                    System.Environment.Exit(1);
                }

                if (sftp.LastErrorText.Contains("does not exist"))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(@"Remote machine does not connect. Is your remote machine running or it is connected on network?", false);
                        Program.logger.WriteLineError(@"Please check remote machine " + remoteMachine + @" is declared properly and is running.", 1);
                    }
                    System.Environment.Exit(1);
                }

                // This if/else closes the chain: any failure not matched above lands in the else
                // branch, which also exits after logging.
                if (sftp.LastErrorText.Contains("Connection timed out"))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(@"Remote machine's SSH port (default= 22) is not answering...", false);
                        Program.logger.WriteLineError("Your connection is not established. Connection is timed out about 10 seconds. Remote machine does not responding on ssh port 22", 1);
                    }
                    System.Environment.Exit(1);
                }
                else
                {

                    if (debug)
                    {
                        if (sftp.LastErrorText.Contains("Failed to set socket non-blocking (create)"))
                        {
                            Program.logger.WriteLineRed(@"You are Tunelling!", false);
                            Program.logger.WriteLineError("Your connection is not established via internet because of you use VNPN tunnel. Please close your VPN connection!", 1);
                        }
                        else
                        {
                            // Messages are tried in this order: a socket-connect detail, then an
                            // ECC-session detail with two known noise phrases stripped, then the
                            // raw LastErrorText.
                            splitText = Tools.Misc.GetValueFromString(sftp.LastErrorText, "socket connect failed: ", "\r\n", true);

                            if (!(string.IsNullOrEmpty(splitText)))
                            {
                                Program.logger.WriteLineError(splitText, 1);
                            }
                            else
                            {
                                if (sftp.LastErrorText.Contains("ECC"))
                                {
                                    splitText = Tools.Misc.GetValueFromString(sftp.LastErrorText, "Failed to create an ECC SSH session.", "(Full Debug Log)", true);
                                    splitText = splitText.Replace(@"(Failed to set socket non-blocking (create))", "").Replace(@"ECC Operation failed.", "").Trim();
                                    Program.logger.WriteLineRed(@"Your connection is not established via internet", false);

                                    if (!(string.IsNullOrEmpty(splitText)))
                                    {
                                        Program.logger.WriteLineError(splitText, 1);
                                    }
                                    else
                                    {
                                        Program.logger.WriteLineError(sftp.LastErrorText, 1);
                                    }
                                }
                                else
                                {
                                    if (debug)
                                        Program.logger.WriteLineError(sftp.LastErrorText, 1);
                                }
                            }

                        }
                    }
                    System.Environment.Exit(1);
                }
            }

            // InitializeSftp starts the SFTP subsystem on the authenticated connection, and file
            // operations cannot run on the session without it. A status-9 reply is reported as
            // missing SFTP permission, and any failure exits.
            success = sftp.InitializeSftp();

            if (!(success))
            {
                if (debug)
                {

                    if (sftp.LastErrorText.Contains("taskOpen failed: status 9 (SFTP_P"))
                    {
                        Program.logger.WriteLineRed(@"Your user does not have SFTP permissions!", false);
                        Program.logger.WriteLineError(@"Program will be exited!", 1);
                    }
                    else
                    {
                        Program.logger.WriteLineRed(@"taskOpen failed", false);
                        Program.logger.WriteLineError(sftp.LastErrorText, 1);
                    }
                }
            System.Environment.Exit(1);
            }


            // This point is reached only with a connected, authenticated and initialized session.
            return sftp;
        }

        /// <summary>
        /// Connect to server and download certificate from server
        /// </summary>
        /// <param name="props"></param>
        public static bool Connect(RemoteTasks.Task task)
        {
            bool success = false;
            
            string osType = task.osType; // we use remoteOS variabled fo OpSystem because of Linux currency
            string remoteMachine = task.remoteMachine;
            
            // This runs before the local check, so the certificate is set for local tasks too.
            SetCertificate(task);

            // Local targets need no remote session. The globals are set to localhost and Windows,
            // and true is returned without touching sftp or ssh. For example, "." and
            // "localhost.domain" both take this path.
            if (remoteMachine.ToLower() == "localhost" || remoteMachine == "127.0.0.1" || remoteMachine.Contains("localhost.") || remoteMachine == ".")
            {
                Program.logger.WriteLineInfoBold("Local Machine, no external SSL certifications of FTP Connection Required!");
               
                Program.remoteMachine = "localhost";
                
                Program.osType = "Windows";

                return true; // local copy
            }
            
            // WMI credentials are validated for every remote target, before the OS is known.
            Tools.WMIConn.ValidAuthentication();

            // Only "auto" triggers detection. Any other value leaves Program.osType as it is, and
            // that global, not task.osType, decides the branch below. OSDetect is called without
            // an argument, so it probes Program.remoteMachine rather than task.remoteMachine.
            if (osType.ToLower() == "auto")
            {
                success = RemoteTools.OSDetect();
                if (!success)
                {
                    Program.logger.WriteLineRed(@"OSDetect could not detect the ping to remote machine host.", false);
                    Program.logger.WriteLineError(@"Program will be exited.", 1);
                    return false;
                }
            }

            if (Program.osType.ToLower() == "linux")
            {
                Program.logger.WriteInfo(@"Remote machine " + task.remoteMachine + @" is linux box. Connecting to SSH server port 22 using SFTP protocol...");

                sftp = new Chilkat.SFtp();
                // This uses the global credential and key, not the task's fields. SFtpConnect
                // exits on most failures, so null here only comes from the "already created" case
                // with a goto label set.
                sftp = RemoteTools.SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey);

                if (sftp == null)
                    return false;

                // A connected ssh session is reused; otherwise a new one is opened with the same
                // credentials.
                if (ssh == null || !ssh.IsConnected)
                {
                    ssh = new Chilkat.Ssh();
                    ssh = SshConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, Program.sshPort, 0, 180000, false);
                }

                Program.logger.WriteLineGreen(@"Connected.", false);

                // With sudo enabled, the sudoers file is grepped for a requiretty default, because
                // that default makes sudo refuse commands that run without a terminal.
                if (Program.sudoEnabled)
                {
                    /*
                    To add sudoers, update sudoers file: 
                    username    ALL=(ALL)   NOPASSWD: ALL
                    */
                    Program.logger.WriteInfo(@"Checking your sudoers file for non-tty issues.....");

                    string result = string.Empty;

                    // The output comes back through the ref result. An empty result, meaning no
                    // matching line, counts as a pass and skips every check below.
                    RemoteTools.LinuxExec(Program.sudoCommand + @" grep -n '^Defaults.*requiretty' /etc/sudoers", "cat", "", Program.remoteMachine, Program.credential, ref result, false);

                    if (!(string.IsNullOrEmpty(result)))
                    {

                        // The only accepted non-empty output is the missing-file message. After
                        // lowercasing and removing "sudo:", "cat:" and newlines, it must equal
                        // this string exactly. Any other output, including a matching requiretty
                        // line, is logged as a failure and ends the process.
                        if ((result.ToLower().Replace(@"sudo:", "").Replace(@"cat:", "").Replace(Environment.NewLine, "") == @"/etc/sudoers:no such file or directory"))
                        {
                            Program.logger.WriteLineGreen(@"No edit file. It seems everything is ok.", false);
                        }
                        else
                        {

                            Program.logger.WriteLineRed(@"FAILED!", false);

                            // The failure message is chosen by content: three rejected sudo
                            // passwords, a permission denial, or else the raw output.
                            if (result.ToLower().Contains("sudo: 3 incorrect password attempts"))
                            {
                                Program.logger.WriteLineError("ERROR:" + Environment.NewLine +
                                    "sudo: 3 incorrect password attempts" + Environment.NewLine +
                                    "Your sudo password is not accepted." + Environment.NewLine +
                                    "Do you have root permissions?" + Environment.NewLine +
                                    Environment.NewLine +
                                    "Please try from root or check your sudoers parameters." + Environment.NewLine +
                                    "try sudo grep -n 'requiretty' /etc/sudoers" + Environment.NewLine +
                                    "If requiretty is defined, comment it out with visudo:" + Environment.NewLine +
                                    "#Defaults requiretty" + Environment.NewLine +
                                    "and add: username ALL=(ALL) NOPASSWD: ALL" + Environment.NewLine +
                                    Environment.NewLine +
                    "You can not use sudo command anymore..." + Environment.NewLine, 1);
                            }
                            else
                            {
                                if (result.ToLower().Contains("permission denied"))
                                {
                                    Program.logger.WriteLineError(@"You do not have root access user, please give root access to commands in sudoers file ");
                                }
                                else
                                {
                                    Program.logger.WriteLineError("ERROR:" + result, 1);
                                }
                            }

                            Environment.Exit(1);
                        }
                    }
                }

            }

            return true;
        }


        #endregion 

        #region " GSPlusSecurityKey Methods"

        private static void UploadProgressCallback(object sender, UploadProgressChangedEventArgs e)
        {
            try
            {
                // UserState is cast to string, so the upload must be started with a string token
                // or null as its user state. Any other type throws here and is logged by the
                // catch.
                Program.logger.WriteLineDim((string)e.UserState + " Bytes sending: " + e.BytesSent + " - Total bytes: " + e.TotalBytesToSend + " - Progress percentage: " + e.ProgressPercentage + "%");
            }
            catch (Exception ex)
            {
                // Errors are logged here instead of propagating out of the WebClient progress
                // event.
                Program.logger.WriteLineError(ex.Message, 1);
            }

        }

        private static void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // The total size is stored in the shared downloadFileSize field on every progress
                // event.
                downloadFileSize = e.TotalBytesToReceive;

                // Downloads below downloadByteSplitSize bytes log every event in KB; larger ones
                // log only when BytesReceived crosses the next threshold. Each line is also
                // appended to streamFileLog, ending with a semicolon. Example: 51200 of 102400
                // bytes at 50% logs "50/100 KB (50%)".
                if (e.TotalBytesToReceive < downloadByteSplitSize)
                {
                    streamFileLog = streamFileLog + (e.BytesReceived / 1024) + "/" + e.TotalBytesToReceive / 1024 + " KB (" + e.ProgressPercentage + "%);";
                    Program.logger.WriteLineDim((e.BytesReceived / 1024) + "/" + e.TotalBytesToReceive / 1024 + " KB (" + e.ProgressPercentage + "%)");
                }
                else
                {
                    // When the threshold counter equals the split size, the split size is first
                    // reduced by one, and the divisions below use the reduced value.
                    if (downloadCountBytes == downloadByteSplitSize)
                    {
                        downloadByteSplitSize = downloadByteSplitSize - 1;
                        streamFileLog = streamFileLog + (e.BytesReceived / downloadByteSplitSize) + "/" + e.TotalBytesToReceive / downloadByteSplitSize + " KB;";
                        Program.logger.WriteLineDim((e.BytesReceived / downloadByteSplitSize) + "/" + e.TotalBytesToReceive / downloadByteSplitSize + " KB");
                    }

                    // The next log point is set one split size past the bytes received so far.
                    // Example with a split size of 1000 and a counter of 0: an event at 2500 bytes
                    // logs "2/..." and moves the counter to 3500, so events from 2501 to 3499
                    // bytes log nothing.
                    if (e.BytesReceived >= downloadCountBytes)
                    {
                        downloadCountBytes = e.BytesReceived + downloadByteSplitSize;

                        streamFileLog = streamFileLog + (e.BytesReceived / downloadByteSplitSize) + "/" + e.TotalBytesToReceive / downloadByteSplitSize + " KB;";
                        Program.logger.WriteLineDim((e.BytesReceived / downloadByteSplitSize) + "/" + e.TotalBytesToReceive / downloadByteSplitSize + " KB");
                    }
                }

            }
            catch (Exception ex)
            {
                Program.logger.WriteLineError(ex.Message, 1);
            }
        }

        #endregion 

        #region "Service Control Manager wrapers"

        private static bool IsServiceCanStop(string svcName, ManagementScope manScope)
        {
            // An empty name returns false without querying WMI.
            if (!(string.IsNullOrEmpty(svcName)))
            {
                // This builds the WMI object path of the Win32_Service instance with that Name,
                // inserting the name between single quotes as given.
                string clsObj = string.Format("Win32_Service.Name='{0}'", svcName);

                ObjectGetOptions objectGetOptions = new System.Management.ObjectGetOptions();
                ManagementObject mngObj = new ManagementObject(manScope, new ManagementPath(clsObj), objectGetOptions);

                try
                {
                    // AcceptStop is read through its string form. Any exception, for example from
                    // a service that does not exist, is swallowed and reported as false, so false
                    // covers both "cannot stop" and "could not be read".
                    return (bool.Parse(mngObj.Properties["AcceptStop"].Value.ToString()));
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // The WMI object is disposed on every path, including the return inside try.
                    if (mngObj != null)
                    {
                        mngObj.Dispose();
                    }
                }
            }
            else
            {
                return false;
            }
        }

        private static bool IsServiceCanPauseAndContinue(string svcName, ManagementScope manScope)
        {
            if (!(string.IsNullOrEmpty(svcName)))
            {
                string clsObj = string.Format("Win32_Service.Name='{0}'", svcName);

                ManagementObject mngObj = new ManagementObject(manScope, new ManagementPath(clsObj), new System.Management.ObjectGetOptions());

                try
                {

                    // This follows the same pattern as IsServiceCanStop but reads AcceptPause,
                    // which governs both pausing and continuing.
                    return (bool.Parse(mngObj.Properties["AcceptPause"].Value.ToString()));
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (mngObj != null)
                    {
                        mngObj.Dispose();
                    }
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Check Service State
        /// </summary>
        /// <param name="svcName"></param>
        /// <param name="manScope"></param>
        /// <returns></returns>
        private static string GetServiceState(String svcName, ManagementScope manScope)
        {
            string result = string.Empty;
            string svcState = string.Empty;
            // The name is not checked for empty here, and lookup errors are rethrown to the caller
            // instead of becoming a result.
            string clsObj = String.Format("Win32_Service.Name='{0}'", svcName);
            ObjectGetOptions objectGetOptions = new System.Management.ObjectGetOptions();
            ManagementObject mngObj = new ManagementObject(manScope, new ManagementPath(clsObj), objectGetOptions);

            try
            {
                svcState = mngObj.Properties["State"].Value.ToString().Trim();

                // The WMI State text is mapped to an upper-case word; a state not listed, such as
                // "Unknown", leaves the result empty. Example: "StopPending" becomes "STOPPING".
                switch (svcState)
                {
                    case "Stopped":
                        result = "STOPPED";
                        break;
                    case "StartPending":
                        result = "STARTING";
                        break;
                    case "StopPending":
                        result = "STOPPING";
                        break;
                    case "Running":
                        result = "RUNNING";
                        break;
                    case "ContinuePending":
                        result = "RESUMING";
                        break;
                    case "PausePending":
                        result = "PAUSING";
                        break;
                    case "Paused":
                        result = "PAUSED";
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (mngObj != null)
                {
                    mngObj.Dispose();
                }
            }


            return result;
        }

        #endregion 

        /// <summary>
    /// Is Alive
    /// </summary>
    /// <param name="retries"></param>
    /// <param name="machineHostName"></param>
    /// <param name="debug"></param>
    /// <returns></returns>
        public static bool Ping(string machineHostName, string retries, bool debug = true)
        {
            machineHostName = SetStringProperty(machineHostName, true);
            retries = SetStringProperty(retries, true);

            string callMethod = string.Empty;
            int i = 0;

            // retries counts extra pings to the resolved IP; a missing or non-numeric value gives
            // 0.
            if (!(string.IsNullOrEmpty(retries)))
            {
                if (Tools.Misc.isNumber(retries))
                {
                    i = Convert.ToInt32(retries);
                }
            }

            if (!(string.IsNullOrEmpty(machineHostName)))
            {

                if (debug)
                {
                    if (i != 0)
                    {
                        callMethod = "Ping Retries = " + retries + "! ";
                    }

                    // The debug banner describes the check as pseudo-code, and it shows the retry
                    // count only when the count is non-zero.
                    Program.logger.WriteInfo(@"if (ping(" + machineHostName + @") " + callMethod + @"== failed){exit;} ");
                }

                try
                {
                    System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();

                    // The first attempt uses the name as given. If the name cannot be resolved,
                    // Ping.Send throws and control lands in the catch below.
                    System.Net.NetworkInformation.PingReply reply = ping.Send(machineHostName);

                    // On failure, Tools.Misc.GetIpFromDomain resolves the name to an IP, which is
                    // pinged once, then up to retries more times. Each retry prints a dot, and the
                    // loop stops at the first success. Example: retries "3" allows at most 1 + 1 +
                    // 3 = 5 sends. If no IP is found, the first reply decides.
                    if (reply.Status != IPStatus.Success)
                    {
                        string ip = Tools.Misc.GetIpFromDomain(machineHostName);

                        if (!(string.IsNullOrEmpty(ip)))
                        {
                            reply = ping.Send(ip);

                            if (i != 0)
                            {
                                for (int y = 0; (y < i); y++)
                                {
                                    Program.logger.Write(@".");
                                    reply = ping.Send(ip);
                                    if (reply.Status == IPStatus.Success)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                    }

                    // Only the last reply's status counts toward the result.
                    if (reply.Status == IPStatus.Success)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineGreen("OK", false);
                        }
                        // Detail logging has its own try because reply.Options can be null; an
                        // error there does not change the true result.
                        try
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineDim("IP Address " + reply.Address.ToString());
                                Program.logger.WriteLineDim("Roundtrip Time " + reply.RoundtripTime.ToString());
                                Program.logger.WriteLineDim("TTL " + reply.Options.Ttl.ToString());
                                Program.logger.WriteLineDim("Don't Fragment " + reply.Options.DontFragment.ToString());
                                Program.logger.WriteLineDim("Buffer Size " + reply.Buffer.Length.ToString());
                            }
                        }
                        catch (Exception)
                        { }
                    }
                    else
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("FAILED!", false);

                            if (reply.Status == IPStatus.TimedOut)
                            {
                                Program.logger.WriteLineError("Request timed out.", 1);
                            }
                            else
                            {
                                Program.logger.WriteLineError(reply.Status.ToString(), 1);
                            }
                        }
                        return false;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("FAILED!", false);

                        // Names without a dot get an extra hint to use the IP address instead.
                        if (machineHostName.Contains("."))
                        {
                            Program.logger.WriteLineError(ex.Message, 1);
                        }
                        else
                        {
                            Program.logger.WriteLineError(ex.Message + " Please use IP Adress of host name instead of the computer name!", 1);
                        }

                    }
                    return false;
                }
            }
            else
            {
                // An empty host name returns false without sending any ping.
                if (debug)
                {
                    Program.logger.WriteLineError("Machine host name required! Program will be exited!", 1);
                }
                return false;
            }

        }//ping
    }

}
