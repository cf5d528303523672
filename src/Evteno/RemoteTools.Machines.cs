/*
 * Sets up and probes remote targets for a command-line tool. It checks that a URL answers, and it
 * fans a run out to many machines listed in a file by relaunching the current executable once per
 * machine. It also guesses whether a host is Linux or Windows, copies task settings for remote
 * machines and mail into static Program fields, keeps a WMI connection alive and downloads files
 * over HTTP. The methods share static state: Program's settings, the currentRemoteMachine and
 * currentCredential pair that both the multi-machine loop and EnableWMI write, and download fields
 * such as downloadFileSize and streamFileLog. SetCertificate calls RunMultiEvtenoMachines before
 * anything else, so a machines file that is processed ends the process there. DownloadFile calls
 * IsUrlExist as a silent pre-check before it starts transferring.
 */
using System;
using System.Management;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Threading;
using static Evteno.RemoteTasks;
using Chilkat;
using System.Linq;

namespace Evteno
{
   public partial class RemoteTools
    {
        
        /// <summary>
        /// Returns true when the URL answers and, if returnText is given, when
        /// Tools.Misc.ReturnTextFromWebPage also accepts the page for that text. Each input is
        /// normalised through SetStringProperty first, and an empty timeout becomes "0". With debug
        /// false nothing is logged, which is how DownloadFile uses it as a quiet probe.
        /// </summary>
        public static bool IsUrlExist(string url, string processTimeout, string returnText, string userName, string userPassword, WebProxy proxyServer = null, bool debug = true)
        {
            #region initital
            string result = string.Empty;
            url = SetStringProperty(url, true, false);
            processTimeout = SetStringProperty(processTimeout, false, false); ;
            returnText = SetStringProperty(returnText, true, false);
            userName = SetStringProperty(userName, true, false);
            userPassword = SetStringProperty(userPassword, true, false);
            bool Status = false;
            string requestMethod = Commons.HeadMethodName;

            if (debug)
                Program.logger.WriteInfo(Commons.TaskDetectUrlTitle + url + " ...");

            if (string.IsNullOrEmpty(processTimeout))
                processTimeout = "0";

            #endregion
            // An empty URL fails at once, before any request; the red line is the headline and the
            // error line carries the detail.
            if (string.IsNullOrEmpty(url))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(
                        Commons.TaskDetectUrlErrMessages[0]);
                   
                    Program.logger.WriteLineError(
                        Commons.TaskDetectUrlErrMessages[1], 1);
                }
                return false;
            }

            // Because an empty timeout was replaced by "0" above, this branch always runs, so
            // timeout text that is not a number, such as "5s", fails the call before any request
            // is sent.
            if (!string.IsNullOrEmpty(processTimeout))
            {
                if (!Tools.Misc.isNumber(processTimeout))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(
                             Commons.TaskDetectUrlErrMessages[2]);

                        Program.logger.WriteLineError(
                             Commons.TaskDetectUrlErrMessages[3], 1);
                    }
                    return false;
                }
            }
       
            
            requestMethod = Commons.HeadMethodName;
            // Credentials are attached only when a user name is given; an empty password is passed
            // on as it is.
            NetworkCredential credentials = null;
            if (!string.IsNullOrEmpty(userName))
            {
                credentials = new NetworkCredential(userName, userPassword);
            }
            // The same URL is tried with HEAD, then GET, then POST, and each later method runs
            // only if the previous one returned false. For example, a server for which HEAD fails
            // but GET succeeds returns true from the second call, and POST is never sent. The ref
            // result is shared across all attempts.
            Status = Tools.Misc.isUrlExists(url, requestMethod, Convert.ToInt32(processTimeout), ref result, credentials, proxyServer, debug);

            if (!Status)
            {
                requestMethod = Commons.GetMethodName;
                Status = Tools.Misc.isUrlExists(url, requestMethod, Convert.ToInt32(processTimeout), ref result, credentials, proxyServer, debug);
            }

            if (!Status)
            {
                requestMethod = Commons.PostMethodName;
                Status = Tools.Misc.isUrlExists(url, requestMethod, Convert.ToInt32(processTimeout), ref result, credentials, proxyServer, debug);
            }

            // The text check runs only after some method succeeded. Its failure returns false with
            // its own message instead of the generic not-reachable message below.
            if (Status && !string.IsNullOrEmpty(returnText))
            {
                Status = Tools.Misc.ReturnTextFromWebPage(url, returnText, Convert.ToInt32(processTimeout), debug, proxyServer);
                if (!Status)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Commons.TaskDetectUrlErrMessages[10]);

                        Program.logger.WriteLineError(
                            Commons.TaskDetectUrlErrMessages[12] + returnText + Commons.TaskDetectUrlErrMessages[13] +
                            url + Commons.TaskDetectUrlErrMessages[14], 1);
                    }
                    return false;
                }
            }


            // Success logs a green line and, when text was required, a second success line naming
            // it. Failure logs the URL and the timeout that was used.
            if (Status)
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(Commons.TaskDetectUrlErrMessages[4]);
                    if (!string.IsNullOrEmpty(returnText))
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineSuccess(
                            Commons.TaskDetectUrlErrMessages[15] + returnText + Commons.TaskDetectUrlErrMessages[16]);
                        }
                    }
                }
                return true;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(
                        Commons.TaskDetectUrlErrMessages[5]);

                    Program.logger.WriteLineError(
                        Commons.TaskDetectUrlErrMessages[6] + url + Commons.TaskDetectUrlErrMessages[7] + 
                        processTimeout + Commons.TaskDetectUrlErrMessages[11], 1);
                }
                return false;
            }

        }
  
        /// <summary>
        /// Runs the current program once per machine named in remoteMachinesFile, then ends the
        /// whole process with the last exit code. It does nothing when the file name is empty or
        /// the logger is in continuous mode. Each run gets the original command line plus a fixed
        /// suffix, a target machine, and an optional user and password, so the child processes do
        /// the single-machine work.
        /// </summary>
        public static void RunMultiEvtenoMachines(string remoteMachinesFile, string userName, string userPassword, string privateKey, string osType)
        {
            if (!string.IsNullOrEmpty(remoteMachinesFile) && !Program.logger.continuousMode)
            {
                #region intital
                string evtenoExePath = string.Empty;
                string evtenoArguments = string.Empty;
                string strLine = string.Empty;
                string tempRemoteMachine = string.Empty;
                string remoteMachinesFolder = string.Empty;
                StreamReader srMultiMachines = null;
                string machineArguments = string.Empty;
                string passwordArgument = string.Empty;
                int machinesError = 0;


                // Only the normalised value is used. If it comes out empty the method returns, and
                // SetCertificate carries on with a single machine.
                remoteMachinesFolder = remoteMachinesFile;               
                remoteMachinesFolder = SetStringProperty(remoteMachinesFile, false, false);

                if (string.IsNullOrEmpty(remoteMachinesFolder))
                    return;

                // This is logged before the file is opened. An unreadable file is reported with
                // the exception text, and the method returns without running anything.
                Program.logger.WriteInfo(Commons.RemoteToolsMultiMachineReadFile + remoteMachinesFolder + Commons.RemoteToolsRetrieveFile);

                #endregion

                #region read file
                try
                {
                    srMultiMachines = new StreamReader(remoteMachinesFolder);

                    // Element 0 is the path of the running executable and the rest are the
                    // arguments it was started with; these are reused to launch each per-machine
                    // run.
                    string[] commandLineArgs = System.Environment.GetCommandLineArgs();

                    try
                    {
                        // A first argument that contains a backslash but no space is wrapped in
                        // double quotes, so C:\x\tasks.xml becomes "C:\x\tasks.xml". With no
                        // arguments the index throws, and the empty catch skips the quoting.
                        if (!string.IsNullOrEmpty(commandLineArgs[1]) && commandLineArgs[1].Contains(@"\") && !commandLineArgs[1].Contains(" "))
                        {
                            commandLineArgs[1] = @"""" + commandLineArgs[1] +@"""";
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Joins every argument after the executable path with spaces and appends the
                    // fixed suffix. With no arguments the count is zero and only the suffix
                    // remains.
                    evtenoArguments = string.Join(" ", commandLineArgs, 1, commandLineArgs.Length - 1) + Commons.RemoteToolsRemoteRunsss;
                    evtenoExePath = commandLineArgs[0];

                }

                catch (Exception exReadFile)
                {
                    Program.logger.WriteLineRed(
                    Commons.RemoteToolsErrMultiMachineOpenFile);

                    Program.logger.WriteLineError(Commons.RemoteToolsErrMultiMachineOpenFileError + exReadFile.Message, 1);
                    return;
                }
                // Without an executable path or arguments there is nothing to relaunch, so the
                // method returns and leaves the process running.
                if (string.IsNullOrEmpty(evtenoExePath))
                {
                    Program.logger.WriteLineRed(
                    Commons.RemoteToolsErrMultiMachineArgs);

                    Program.logger.WriteLineError(
                    Commons.RemoteToolsErrMultiMachineArgsError, 1);
                    return;
                }

                if (string.IsNullOrEmpty(evtenoArguments))
                {
                    Program.logger.WriteLineRed(
                    Commons.RemoteToolsErrMultiMachineMissParams);
                    Program.logger.WriteLineError(
                    Commons.RemoteToolsErrMultiMachineMissParamsError, 1);
                    return;
                }
                Program.logger.WriteLineGreen(
                        Commons.TaskExecuteTitle);
                #endregion

               

                // Reads the file line by line. Blank lines and lines whose first field is empty
                // are skipped.
                while ((strLine = srMultiMachines.ReadLine()) != null)
                {
                    if (string.IsNullOrEmpty(strLine))
                    { 
                     continue; 
                    }

                    #region read line

                        // A line is split on commas and semicolons. Exactly three fields mean
                        // machine, user, password; any other count treats the whole trimmed line
                        // as the machine name with the global credential. So "srv1,admin,secret"
                        // targets srv1 as admin, "srv1" alone uses Program.credential, and a
                        // two-field line like "srv1,admin" is taken whole as the machine name.
                        string[] arrLine = strLine.Split(',', ';');
                        if (arrLine == null || string.IsNullOrEmpty(arrLine[0]))
                        {
                            continue;
                        }

                        if (arrLine.Length == 3 )
                        {   
                            // The machine goes into the shared currentRemoteMachine field, which
                            // EnableWMI also reads and writes.
                            currentRemoteMachine = arrLine[0];
                            if (!string.IsNullOrEmpty(arrLine[1]))
                            {
                                // A per-line user name is trimmed. If the password field is empty,
                                // the user is paired with an empty password, which the defaults
                                // below may then fill.
                                currentCredential = new NetworkCredential(arrLine[1].Trim(), string.Empty);
                                if (!string.IsNullOrEmpty(arrLine[2]))
                                    currentCredential.Password = arrLine[2].Trim();
                                else
                                    currentCredential.Password = string.Empty;
                            }
                            else
                            {
                                // An empty user field copies the global credential into a new
                                // object, so the password changes made later in this loop leave
                                // Program.credential untouched.
                                currentCredential = new NetworkCredential(Program.credential.UserName, Program.credential.Password, Program.credential.Domain);
                            }
                        }
                        else
                        {
                            currentCredential = new NetworkCredential(Program.credential.UserName, Program.credential.Password, Program.credential.Domain);
                            currentRemoteMachine = strLine.Trim();
                        }

                        #region parameters
                    
                        // A blank user name or password falls back to the method's userName and
                        // userPassword arguments. privateKey and osType, when given, overwrite the
                        // global Program settings on every pass.
                        if (string.IsNullOrEmpty(currentCredential.UserName))
                        {
                            currentCredential.UserName = userName;
                        }

                        if (string.IsNullOrEmpty(currentCredential.Password))
                        {
                            currentCredential.Password = userPassword;
                        }

                        if (!string.IsNullOrEmpty(privateKey))
                        {
                            Program.privateKey = privateKey;
                        }
                        if (!string.IsNullOrEmpty(osType))
                        {
                            Program.osType = osType;
                        }
                        #endregion

                        #region output


                        Program.logger.WriteLine("");
                        // Each machine gets a block naming the target and the user; the password
                        // is not printed here.
                        Program.logger.WriteLineBold(Commons.RemoteToolsCredentialInfo);
                        Program.logger.WriteLineBold(Commons.RemoteToolsMachineLog + currentRemoteMachine + " ");
                        
                        if (!string.IsNullOrEmpty(currentCredential.UserName))
                        {
                            Program.logger.WriteLineBold(Commons.RemoteToolsUsernameLog + currentCredential.UserName + Commons.RemoteToolsRemoteRun1);
                           
                        }

                        Program.logger.WriteLineBold(Commons.RemoteToolsRunning);
                      
                        #endregion

                        #region run task
                        Program.logger.WriteLine("");
                        // Both optional parts are reset on each pass, so a machine without a user
                        // or password does not inherit the previous line's values.
                        tempRemoteMachine = string.Empty;
                        passwordArgument = string.Empty;
                        if (!string.IsNullOrEmpty(currentCredential.UserName))
                            tempRemoteMachine = Commons.RemoteToolsUserNameNotation + currentCredential.UserName;

                        if (!string.IsNullOrEmpty(currentCredential.Password))
                        {
                            
                            // The stored password is first tried as an AES string under
                            // Program.sharedSecret. If decryption yields nothing, the text is used
                            // as it is, so both encrypted and plain passwords are accepted.
                            string tmpPassword = Crypto.DecryptStringAES(currentCredential.Password, Program.sharedSecret, false);
                            if(!string.IsNullOrEmpty(tmpPassword)){
                                currentCredential.Password=tmpPassword;
                            }
                            passwordArgument = Commons.RemoteToolsPasswordNotation + currentCredential.Password;
                           
                        }

                        // The child command line is the shared arguments followed by the machine
                        // marker and name, then the optional user and password parts.
                        machineArguments = evtenoArguments +
                            Commons.RemoteToolsRemoteMachine + currentRemoteMachine +
                         tempRemoteMachine + passwordArgument;

                        string exePathToRun = evtenoExePath;
                        // Applies only when the executable path contains the Linux type marker and
                        // debug mode is on. In that case each space is turned into
                        // quote-space-quote, so a b becomes a" "b before the path is passed to
                        // Exec.
                        if (evtenoExePath.Contains(Commons.OSTypeLinux))
                        {
                            if(Program.debug)
                           exePathToRun = evtenoExePath.Replace(" ", "\" \"");
                        }
                        // A result of -109090 is handled as a launch error: errorMessage is logged
                        // and the process exits with code 1. Any other value is stored and
                        // overwritten by the next machine, so only the last run's code reaches the
                        // summary.
                        machinesError = Tools.Misc.Exec(exePathToRun, machineArguments, ref errorMessage);
                        if (machinesError == -109090)
                        {
                            Program.logger.WriteLineError(
                             Commons.RemoteExecuteError + errorMessage, 1);
                            if (Program.debug)
                                Tools.Misc.DebugPause();
                            Environment.Exit(1);
                            
                        }
                    #endregion
                        #endregion
                }
                // Zero means the last machine's run reported success. Both branches then exit the
                // process with that same code, so no caller continues once the loop has finished.
                if (machinesError == 0)
                {
                    Program.logger.WriteLineSuccess(Commons.TaskExecuteAfterConfiguration);
                }
                else
                {
                    Program.logger.WriteLineError(Commons.TaskClosingExit + machinesError, 1);
                }
                #region closing
                if (Program.debug)
                    Tools.Misc.DebugPause();
                Environment.Exit(machinesError);
                #endregion
                }
    }

        /// <summary>
        /// Decides whether remoteMachine is Linux or Windows and records the answer in
        /// Program.osTypeAutoDetect. A working SFTP connection on Program.sshPort means Linux.
        /// Otherwise a host that answers ping means Windows, and a host that answers neither leaves
        /// the field unchanged.
        /// </summary>
        public static void OSAutoDetect(string remoteMachine, string remoteMachinesFile = "")
        {
            bool status = false;
            
            string remoteMachineFolder = SetStringProperty(remoteMachine, false, false);
            Program.logger.WriteInfo(
                Commons.TaskOSDetectTitle + remoteMachineFolder + " ...");

            if (string.IsNullOrEmpty(remoteMachineFolder))
            {
                Program.logger.WriteLineRed(
                    Commons.TaskOSDetectErrMessages[0]);
                Program.logger.WriteLineError(
                    Commons.TaskOSDetectErrMessages[1], 1);
            }


            // The Chilkat SFtp component must be unlocked with Program.chikatUnlockComponent
            // before use. If unlocking fails, no detection happens and an error is logged.
            SFtp sFtp = new SFtp();
            status = sFtp.UnlockComponent(Program.chikatUnlockComponent);
            if (status)
            {
                // The connect timeout comes from Program.linuxConnectTimeoutMs, and the idle
                // timeout is fixed at 20000 ms.
                sFtp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;  
                sFtp.IdleTimeoutMs = 20000;

                status = sFtp.Connect(remoteMachineFolder, Program.sshPort);
                if (status)
                {
                       
                    Program.logger.WriteLineGreen(Commons.TaskOSDetectDetected);
                    
                    Program.osTypeAutoDetect = Commons.OSTypeLinux;
                }
                else
                {

                    // Ping is retried in two loops of up to ten tries each, pausing through
                    // Tools.Misc.Pause and printing a dot after every miss, for up to twenty tries
                    // in all. Each loop stops at the first reply.
                    for (int i = 0; i < 10; i++)
                    {
                        status = RemoteTools.Ping(remoteMachineFolder, "", false);
                        if (!status)
                        {
                            Program.logger.Write(".");
                            
                            Tools.Misc.Pause("1", false);
                        }
                        else
                        {
                            break;
                        }
                    }
                    for (int i = 0; i < 10; i++)
                    {
                        status = RemoteTools.Ping(remoteMachineFolder, "", false);
                        if (!status)
                        {
                            Program.logger.Write(".");

                            Tools.Misc.Pause("1", false);
                        }
                        else
                        {
                            break;
                        }
                    }    
                    // A final ping decides the outcome regardless of what the loops saw: a reply
                    // marks the host as Windows, and no reply logs the failure.
                    status = RemoteTools.Ping(remoteMachineFolder, "", false);
                    if (!status)
                    {
                        Program.logger.WriteLineRed(
                         Commons.TaskOSDetectErrMessages[2]);
                        Program.logger.WriteLineError(
                        Commons.TaskOSDetectErrMessages[4], 1);
                    }
                    else
                    {
                        Program.logger.WriteLineGreen(
                        Commons.TaskOSDetectErrMessages[6]);


                    Program.osTypeAutoDetect = Commons.OSTypeWindows;
                    }
                        
                    } 
                

            }
            else
            {
                Program.logger.WriteLineRed(
                    Commons.TaskOSDetectErrMessages[7]);
                Program.logger.WriteLineError(
                    Commons.TaskOSDetectErrMessages[9], 1);
            }
        
        }

        /// <summary>
        /// Applies a task's remote-machine settings to the global Program state and prints them. It
        /// first hands off to RunMultiEvtenoMachines, which exits the process when a machines file
        /// is processed. Otherwise it resolves the host name, copies only the non-empty credential,
        /// key and OS fields into Program, and logs a summary.
        /// </summary>
        public static void SetCertificate(Task task)
        {
            task.osType = SetStringProperty(task.osType, false, false);
            
            task.remoteMachine = SetStringProperty(task.remoteMachine, false, false);

            task.machineHostName = SetStringProperty(task.machineHostName, false, false);
          
            task.userName = SetStringProperty(task.userName, false, false);
           
            task.userPassword = SetStringProperty(task.userPassword, false, false);

            #region initial
            string result = string.Empty;
            string ip = string.Empty;
            #endregion

           
            RunMultiEvtenoMachines(task.remoteMachinesFile, task.userName, task.userPassword, task.privateKey, task.osType);


            Program.logger.WriteInfo(Commons.RemoteToolsTitle);

            #region remote machine
            // An explicit machineHostName wins. Otherwise the remote machine value itself becomes
            // the host name when Tools.Misc.isContainText accepts it.
            if (!string.IsNullOrEmpty(task.machineHostName))
            {
                Program.machineHostName = task.machineHostName;
            }
            else
            {
                if (Tools.Misc.isContainText(task.remoteMachine))
                {
                    Program.machineHostName = task.remoteMachine;
                }
            }
            if (!string.IsNullOrEmpty(task.remoteMachine))
            {
                if (Tools.Misc.isContainText(task.remoteMachine))
                {
                    // With Program.resolveHostToIp on, the name is replaced by its address from
                    // Tools.Misc.GetIpFromDomain. An empty lookup result leaves the name as it
                    // was.
                    if (Program.resolveHostToIp)
                    {
                        ip = Tools.Misc.GetIpFromDomain(task.remoteMachine);
                        if (!string.IsNullOrEmpty(ip))
                        {
                            task.remoteMachine = ip;
                        }
                    }
                    // A non-empty result logs the host and the message and stops the process with
                    // exit code 1.
                    if (!string.IsNullOrEmpty(result))
                    {
                        Program.logger.WriteLineRed(
                        Commons.RemoteToolsResolveToIPFailed);
                        Program.logger.WriteLineError(Commons.RemoteToolsHost + task.remoteMachine  +Commons.RemoteToolsMessage+ result, 1);
                        Environment.Exit(1);
                    }

                }

                // Program.remoteMachine is updated only for a non-empty value, so an empty task
                // field keeps whatever target was set before.
                Program.remoteMachine = task.remoteMachine;
            }
            
            #endregion


            #region credentials
            // Each global is overwritten only by a non-empty task value, so settings from an
            // earlier task carry over to later tasks that leave them blank.
            if (!string.IsNullOrEmpty(task.userName))
            {
                Program.credential.UserName = task.userName;
            }

            if (!string.IsNullOrEmpty(task.userPassword))
            {
                Program.credential.Password = task.userPassword;
            }

            if (!string.IsNullOrEmpty(task.privateKey))
            {
                Program.privateKey = task.privateKey;
            }

            if (!string.IsNullOrEmpty(task.osType))
            {
                Program.osType = task.osType;
            }

            #endregion
            Program.logger.WriteLineGreen(
                    Commons.RemoteToolsTitle2);

            // if not ip 
            if (!Tools.Misc.isIP4Address(task.remoteMachine))
            {
                // The warning appears whenever the task's remote machine is not an IPv4 address
                // after resolution, including when it is empty.
                Program.logger.WriteLineWarning(Commons.RemoteToolsRemoteMachineValue);
            }
            if (!string.IsNullOrEmpty(Program.remoteMachine))
            {
                // The address line is printed only when it differs from the host name, so a target
                // given by name without resolution shows up once, as the host name.
                if (Program.remoteMachine != Program.machineHostName)
                {
                    // hostname
                    Program.logger.WriteLineBold(Commons.RemoteToolsRemoteMachineHost + Program.remoteMachine);
                }
            }
            if (!string.IsNullOrEmpty(Program.machineHostName))
            {
                Program.logger.WriteLineBold(Commons.RemoteToolsRemoteMachineHostName + Program.machineHostName);
            }
            if (!string.IsNullOrEmpty(Program.osType))
            {
                Program.logger.WriteLineBold(Commons.RemoteToolsRemoteMachineOS + Tools.Misc.UppercaseFirst(Program.osType));
            }
            if (!string.IsNullOrEmpty(Program.credential.UserName))
            {
                Program.logger.WriteLineBold(Commons.RemoteToolsRemoteMachineUSN + Program.credential.UserName);
            }
            if (!string.IsNullOrEmpty(Program.privateKey))
            {
                Program.logger.WriteLineBold(Commons.RemoteToolsRemoteMachineKEY + Program.privateKey);
            }

            Program.logger.WriteLine("");
        }

        /// <summary>
        /// Copies a task's mail settings into the global Program mail fields and prints them. As in
        /// SetCertificate, only non-empty values overwrite, so unset fields keep earlier values.
        /// </summary>
        public static void SetMailCertificate(Task task)
        {
            task.mailServer = SetStringProperty(task.mailServer, false, false);     
            task.userName = SetStringProperty(task.userName, false, false);
            task.userPassword = SetStringProperty(task.userPassword, false, false);

            task.SSL = SetStringProperty(task.SSL, false, false);
            task.port = SetStringProperty(task.port, false, false);

            task.subject = SetStringProperty(task.subject, false, false);
            task.from = SetStringProperty(task.from, false, false);
            task.to = SetStringProperty(task.to, false, false);

            Program.logger.WriteInfo(Commons.RemoteToolsMailTitle);
            // Program.logger.mailCollection is emptied each time mail settings are applied.
            Program.logger.mailCollection = string.Empty;
            Program.logger.WriteLineGreen(Commons.RemoteToolsMailTitle2);


            Program.logger.WriteInfo(Commons.RemoteToolsMailTitle3);
            #region credentials
            if (!string.IsNullOrEmpty(task.mailServer))
            {
                Program.mailServer = task.mailServer;
            }

            if (!string.IsNullOrEmpty(task.userName))
            {
                Program.mailUserName = task.userName;
            }

            if (!string.IsNullOrEmpty(task.userPassword))
            {
                Program.mailUserPassword = task.userPassword;
            }

            if (!string.IsNullOrEmpty(task.SSL))
            {
                Program.mailSSL = task.SSL;
            }

            // An explicit port wins. Without one, the port follows Program.mailSSL when
            // Tools.Misc.isBool accepts it: "true" picks Commons.DefaultSslSmtpPort and "false"
            // picks Commons.DefaultUnSslSmtpPort. Any other SSL text leaves the previous port in
            // place.
            if (!string.IsNullOrEmpty(task.port))
            {
                Program.mailPort = task.port;
            }
            else
            {
                if (Tools.Misc.isBool(Program.mailSSL))
                {
                    if (System.Convert.ToBoolean(Program.mailSSL))
                    {
                        Program.mailPort = Commons.DefaultSslSmtpPort;
                    }
                    else
                    {
                        Program.mailPort = Commons.DefaultUnSslSmtpPort;
                    }
                }
            }
            if (!string.IsNullOrEmpty(task.from))
            {
                Program.mailFrom = task.from;
            }

            if (!string.IsNullOrEmpty(task.to))
            {
                Program.mailTo = task.to;
            }
            if (!string.IsNullOrEmpty(task.subject))
            {
                Program.mailSubject = task.subject;
            }
            #endregion
            Program.logger.WriteLineGreen(Commons.RemoteToolsMailTitle5);



            // Server, port and SSL are always printed, even when empty; recipient, sender and
            // subject are printed only when this task set them.
            Program.logger.WriteLineBold(Commons.RemoteToolsMailTitle6 + Program.mailServer);
            Program.logger.WriteLineBold(Commons.RemoteToolsMailTitle7 + Program.mailPort);
            Program.logger.WriteLineBold(Commons.RemoteToolsMailTitle8 + Program.mailSSL);

            if (!string.IsNullOrEmpty(task.to))
            {
                Program.logger.WriteLineBold(Commons.RemoteToolsMailTitle9 + Program.mailTo);
            }

            if (!string.IsNullOrEmpty(task.from))
            {
                Program.logger.WriteLineBold(Commons.RemoteToolsMailTitle10 + Program.mailFrom);
            }

            if (!string.IsNullOrEmpty(task.subject))
            {
                Program.logger.WriteLineBold(Commons.RemoteToolsMailTitle11 + Program.mailSubject);
            }

            // In debug mode the user name is shown, but the password appears only as asterisks, or
            // as nothing when none is set.
            if (Program.debug)
            {
                Program.logger.WriteLineBold(Commons.RemoteToolsMailTitle12 + Program.mailUserName);
                Program.logger.WriteLineBold(Commons.RemoteToolsMailTitle13 + (string.IsNullOrEmpty(Program.mailUserPassword) ? string.Empty : "********"));
            }

        }

        /// <summary>
        /// Returns whether a WMI connection to Program.remoteMachine is usable, reusing
        /// Tools.WMIConn.manScope when it can. It reconnects when there is no scope yet, when the
        /// target or the credential object differs from the shared current pair, or when the scope
        /// reports it is disconnected. Otherwise it probes the live scope with a query.
        /// </summary>
        public static bool EnableWMI(bool debug = true)
        {
            bool isWMIEnable = false;
            if (Tools.WMIConn.manScope == null)
            {
                currentRemoteMachine = Program.remoteMachine;
                currentCredential = Program.credential;
                isWMIEnable = Tools.WMIConn.Connect(Program.remoteMachine, Program.credential, debug);
            }
            else
            {
                // The credential check compares references, because NetworkCredential defines no
                // equality operator, so a new object with the same values still forces a
                // reconnect. Only the first connection honours the debug flag; later reconnects
                // pass true.
                if (Program.remoteMachine != currentRemoteMachine ||
                    Program.credential != currentCredential)
                {
                    currentRemoteMachine = Program.remoteMachine;
                    currentCredential = Program.credential;
                    isWMIEnable = Tools.WMIConn.Connect(Program.remoteMachine, Program.credential, true);
                }
                else
                {
                    // sometimes WMI disconnected
                    if (!Tools.WMIConn.manScope.IsConnected)
                    {
                        currentRemoteMachine = Program.remoteMachine;
                        currentCredential = Program.credential;
                        isWMIEnable = Tools.WMIConn.Connect(Program.remoteMachine, Program.credential, true);
                    }
                    else
                    {
                        try
                        {
                            // The probe query is run against the existing scope, and getting
                            // through it sets the result to true. An exception whose message
                            // contains Commons.ErrorMessageOfOperationFailed triggers one
                            // reconnect; any other exception leaves the result false.
                            ObjectQuery objectQuery = new ObjectQuery(Commons.WMIInstallneWQueryString);
                            ManagementObjectSearcher searcher =
                                    new ManagementObjectSearcher(Tools.WMIConn.manScope, objectQuery);
                            ManagementObjectCollection osList = searcher.Get();

                            isWMIEnable = true;
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.Contains(Commons.ErrorMessageOfOperationFailed))
                            {
                                Program.logger.WriteLineInfo(Commons.RemoteToolsWMIClientNotConnectError1 + 
                                    Program.remoteMachine + Commons.RemoteToolsWMIClientNotConnectError2);
                                isWMIEnable = Tools.WMIConn.Connect(Program.remoteMachine, Program.credential, true);

                            }

                        }

                    }
                }

            }

            return isWMIEnable;

        }


        /// <summary>
        /// Download file from a url or http, and save it to target file.
        /// NOTED: if the target file size is 0, the download was failed.
        /// </summary>
        public static bool DownloadFile(string url, string targetFileName, string overwrite, string userName, string userPassword, string timeOutInSeconds = "300", WebProxy proxyServer = null, bool debug = true)
        {
            
            // One WebClient serves both the asynchronous download and the synchronous retry
            // further down.
            var client = new WebClient();
            url = SetStringProperty(url, false, false);
            timeOutInSeconds = SetStringProperty(timeOutInSeconds, false, false);
            targetFileName = SetStringProperty(targetFileName, true, false);
            overwrite =SetStringProperty(overwrite, false, false);
            userName = SetStringProperty(userName, true, false);
            userPassword = SetStringProperty(userPassword, true, false);
            #region Initial values
            // streamFileLog is shared state and is cleared at the start of every download.
            streamFileLog = "";
            int timeOut = 0;
            bool _overwrite = false;
            Uri uri =null;
            

            // The timeout is the number of one-second polls in the wait loop, and text that is not
            // a number leaves it at 0. overwrite likewise stays false unless Tools.Misc.isBool
            // accepts the text.
            if (!string.IsNullOrEmpty(timeOutInSeconds))
            {
                if (Tools.Misc.isNumber(timeOutInSeconds))
                {
                    timeOut = Convert.ToInt32(timeOutInSeconds);
                }
            }
           
            
           
            
            if (Tools.Misc.isBool(overwrite))
            {
                _overwrite = Convert.ToBoolean(overwrite);
            }

            #endregion
            
            if (debug)
                Program.logger.WriteInfo(Commons.FileDownloadTitle);

            if (string.IsNullOrEmpty(url))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(
                        Commons.FileDownloadErrMessages[0]);

                    Program.logger.WriteLineError(
                        Commons.FileDownloadErrMessages[1], 1);
                }
                return false;
            }

            try
            {
                // Parsing the URL as a Uri rejects malformed input before any folder is created or
                // any request is made.
                uri = new Uri(url);
            }
            catch (Exception ex)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(
                        Commons.FileDownloadErrMessages[2]);

                    Program.logger.WriteLineError(Commons.FileDownloadErrMessages[3] + ex.Message, 1);
                }
                return false;
            }
            #region target file  
            try
            {
                // The target's folder is created up front when missing. An empty file name already
                // fails here when FileInfo is built, so it is reported as a folder error.
                FileInfo targetFile = new FileInfo(targetFileName);
                if (!Directory.Exists(targetFile.DirectoryName))
                {
                    Directory.CreateDirectory(targetFile.DirectoryName);
                }

            }
            catch (Exception ex)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(
                    Commons.RemoteToolsErrCreateFolder);

                    Program.logger.WriteLineError(Commons.RemoteToolsErrCreateFolderError + ex.Message, 1);
                }

                return false;
            }

            if (string.IsNullOrEmpty(targetFileName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(
                    Commons.FileDownloadErrMessages[4]);

                    Program.logger.WriteLineError(
                    Commons.FileDownloadErrMessages[5], 1);
                }
                return false;
            }
            
            // An existing file is kept unless overwrite is true, and a target that names a
            // directory is refused.
            if (File.Exists(targetFileName) && !_overwrite)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(
                    Commons.FileDownloadErrMessages[8]);

                    Program.logger.WriteLineError(
                    Commons.FileDownloadErrMessages[9], 1);
                }
                return false;
            }
            // if file is directory
            if (Directory.Exists(targetFileName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(
                    Commons.FileDownloadErrMessages[11]);
                  
                    Program.logger.WriteLineError(
                    Commons.FileDownloadErrMessages[12], 1);
                }
                return false;
            }
            if (debug)
            {
                Program.logger.WriteLineGreen(
                    Commons.FileDownloadFileCheckPass);
            }


            #endregion
            #region Action before
            try
            {   
                // Screen output is turned off before the probe and stays off while the download
                // runs. Tools.Misc.RefreshOutputLog is called on each exit path from here on.
                Thread.Sleep(400);
                if (debug)
                {
                    Program.logger.WriteInfo(
                    Commons.RemoteToolsFileDownloadStartTitle + url + Commons.RemoteToolsFileDownloadStartTitle2);
                }
                Program.logger.screenOutput = false;
                Program.logger.WriteLine("");
                Thread.Sleep(400);
                // The URL is first checked quietly through IsUrlExist with timeout "2", trying
                // HEAD, GET and POST in turn. A missing resource therefore fails before the
                // download is started.
                bool isUrl = IsUrlExist(uri.ToString(), "2", "", userName, userPassword, proxyServer, false);
                if (!isUrl)
                {
                    Tools.Misc.RefreshOutputLog();
                    if (debug)
                    {
                        Program.logger.WriteLineRed(
                        Commons.RemoteToolsFileDownloadStartErrMessages[0]);

                        Program.logger.WriteLineError(
                        Commons.RemoteToolsFileDownloadStartErrMessages[2] + uri.ToString() + Commons.RemoteToolsFileDownloadStartErrMessages[3], 1);
                    }
                    return false;
                }

                NetworkCredential credentials = null;

                #region user name and pass
                // With a user name, the client gets both a NetworkCredential and a preemptive
                // Basic header: the UTF-8 bytes of user:password in Base64. For example, admin and
                // secret give admin:secret, encoded as YWRtaW46c2VjcmV0.
                if (!string.IsNullOrEmpty(userName))
                {
                    credentials = new NetworkCredential(userName, userPassword);
                    client.Credentials = credentials;

                    byte[] credentialBuffer = new UTF8Encoding().GetBytes(userName + ":" + userPassword);
                    client.Headers.Add("Authorization", "Basic " +
                    Convert.ToBase64String(credentialBuffer));
                }
                #endregion
                if (proxyServer != null)
                {
                    client.Proxy = proxyServer;
                }
                
                Program.logger.screenOutput = false;
                // DownloadProgressCallback receives progress events while the download runs in the
                // background; the wait loop below polls IsBusy.
                client.DownloadProgressChanged += new
                                                        DownloadProgressChangedEventHandler(DownloadProgressCallback);
                client.DownloadFileAsync(uri, targetFileName);


 
                client.Headers.Add("Authorization", "Basic " + "BASIC_AUTH_TOKEN_PLACEHOLDER");
            }
            catch (Exception ex2)
            {
                Tools.Misc.RefreshOutputLog();
                if (debug)
                {
                    Program.logger.fileOutput = false;
                    Program.logger.WriteLineRed(
                    Commons.RemoteToolsFileDownloadStartError);

                    Program.logger.WriteLineError(ex2.Message, 1);
                }
                return false;
            }


            #endregion

            // Polls once a second while the client is busy. With the default "300", the check on
            // the 300th pass returns false after about 299 seconds of sleeping.
            for (var i = 1; client.IsBusy; i++)
            {
                if (i == timeOut)
                {
                    Tools.Misc.RefreshOutputLog();
                    if (debug)
                    {
                        Program.logger.WriteLineRed(
                        Commons.StreamFileTimeError);

                        Program.logger.WriteLineError(
                        Commons.StreamFileTimeErrorError, 1);
                    }
                    return false;
                }

                Thread.Sleep(1000);
            }
            #region after downloaded complete  
            #region streamfilelog
            try
            {
                // A zero-length file after the wait means the asynchronous transfer produced
                // nothing. The same URL is then fetched again, synchronously, into the same path.
                FileInfo fileInfo = new FileInfo(targetFileName);
                try
                {
                    if (fileInfo.Length == 0)
                    {
                        try
                        {
                            client.DownloadFile(uri, targetFileName);
                        }
                        catch (Exception ex)
                        {
                            Tools.Misc.RefreshOutputLog();
                            if (debug)
                            {
                                Program.logger.fileOutput = false;
                                Program.logger.WriteLineRed(
                                Commons.streamFileDownLoadError1);

                                Program.logger.WriteLineError(ex.Message, 1);
                            }
                            return false;
                        }
                    }
                }

                catch (Exception exTryAgain)
                {
                    Tools.Misc.RefreshOutputLog();

                    if (debug)
                    {
                        Program.logger.fileOutput = false;
                        Program.logger.WriteLineRed(
                        Commons.streamFileDownLoadError2);

                        Program.logger.WriteLineError(
                        Commons.streamFileDownLoadErrorError + exTryAgain.Message, 1);
                    }
                    return false;
                }
                // Refresh re-reads the length after the possible retry. The download counts as
                // good only if the length equals the shared downloadFileSize, and a mismatch
                // returns false with both numbers logged.
                fileInfo.Refresh();
                if (fileInfo.Length != downloadFileSize)
                {
                    Thread.Sleep(1000);
                    if (debug)
                    {
                        Program.logger.WriteLineErrorWithoutExit(Commons.RemoteToolsFileDownloadErrMessages2);
                    } 
                    Tools.Misc.RefreshOutputLog();
                    
                    if (debug)
                    {
                        // File logging is suppressed while these result lines print and is
                        // restored from Program.logFileOutput afterwards.
                        Program.logger.fileOutput = false;
                        Program.logger.WriteLineRed(
                        Commons.RemoteToolsFileDownloadErrMessages);

                        Program.logger.WriteLineError(
                        Commons.StreamFileFileExistError + downloadFileSize + Commons.StreamFileFileExistError2 + fileInfo.Length, 1);
                        Program.logger.fileOutput = Convert.ToBoolean(Program.logFileOutput);
                    }
                    return false;

                }
                else
                {
                    Thread.Sleep(1000);
                    Program.logger.WriteLineSuccess(Commons.RemoteToolsFileDownloadFinished);
                    Tools.Misc.RefreshOutputLog();
                    if (debug)
                    {
                        Program.logger.fileOutput = false;
                        Program.logger.WriteLineGreen(
                Commons.StreamFileSuccess);

                        Program.logger.fileOutput = Convert.ToBoolean(Program.logFileOutput);
                        Program.logger.WriteLineDim(Commons.StreamFileFileCreated + targetFileName);
                        Program.logger.WriteLineDim(Commons.StreamFileFileSize + (downloadFileSize / 1024) + Commons.StreamFileFileSizeKB);
                        // Equal lengths of zero still pass as success, with a warning that the
                        // file is empty.
                        if (fileInfo.Length == 0)
                        {
                            Program.logger.WriteLineWarning(Commons.StreamFileFileWarning);
                        }
                    }
                }

            }
            #endregion
            catch (Exception ex)
            {
                Tools.Misc.RefreshOutputLog();
                if (debug)
                {
                    Program.logger.WriteLineRed(
                    Commons.RemoteToolsFileDownloadErrMessages);

                    if (!string.IsNullOrEmpty(ex.Message))
                    {
                        // A message matching Commons.ErrorMessageOfPathLong, compared in lower
                        // case, gets the target file name appended so the over-long path is
                        // visible.
                        if (ex.Message.ToLower() == Commons.ErrorMessageOfPathLong)
                        {
                            Program.logger.WriteLineError(
                                ex.Message + Commons.ErrorMessageOfPathLongErrorMsg1 + targetFileName + ")", 1);
                        }
                        else
                        {
                            Program.logger.WriteLineError(ex.Message, 1);
                        }
                    }
                        
                }
            
                return false;
            }

            

            #endregion

            // Reached only after the size check passed; output logging is refreshed and true is
            // returned.
            Tools.Misc.RefreshOutputLog();
            return true;
        }
      
    }
}
