/*
 * Runs remote Windows administration over WMI, plus one FTP read. It checks for or uninstalls
 * products listed by Win32_Product, applies a power or session action to one machine or to each
 * machine listed in a file, counts explorer.exe processes to estimate logged-on sessions, and
 * downloads an FTP file into a string. The methods share global state: Program.credential,
 * Program.remoteMachine, Program.osType and Tools.WMIConn.manScope. MultiOSOperatingSystem writes
 * each machine's values into these globals before it calls OSDetect and Tools.WMIConn.Connect, and
 * ShutdownMachine later reads them. Most failures are caught, written to Program.logger when debug
 * is set, and returned as false or an empty string instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Management;
using System.Linq;
using System.Text;
using System.Web;
using System.Net.NetworkInformation;
using System.IO;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Uninstall Application Remotely
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="like"></param>
        /// <param name="manScope"></param>
        /// <param name="remoteMachine"></param>
        /// <param name="credential"></param>
        /// <param name="debug"></param>
        /// <returns></returns>
        public static bool UninstallApplication(string applicationName, string like, ManagementScope manScope, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            // Both inputs go through SetStringProperty before any check, so the empty-name test
            // below sees the normalized value rather than the raw argument.
            applicationName = SetStringProperty(applicationName, true);
            like = SetStringProperty(like, false);
            // Matching by exact name is the default here. Only a value that Tools.Misc.isBool
            // accepts and that converts to true switches to substring matching.
            bool appLike = false;
            ObjectQuery oQuery;
            ManagementObjectSearcher remoteSearcher;
            ManagementObjectCollection installedSoftwareWins;
            bool isApplicationInstalled = false;

            if (Tools.Misc.isBool(like))
            {
                appLike = System.Convert.ToBoolean(like);
            }

            if (debug)
            {
                Program.logger.WriteInfo("Uninstall the application '" + applicationName + "'");
            }

            // The check comes after the info message, so the Error marker completes that pending
            // log line.
            if (string.IsNullOrEmpty(applicationName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("The application name parameter couldn't be null", 1);
                }

                return false;
            }

            try
            {
                // The query runs against the scope the caller supplies and lists every product
                // Windows Installer reports. A slow query delays the whole method.
                oQuery = new ObjectQuery("SELECT * FROM Win32_Product");
                remoteSearcher = new ManagementObjectSearcher(manScope, oQuery);
                installedSoftwareWins = remoteSearcher.Get();
                isApplicationInstalled = false;
                Tools.Misc.Pause("5", false);
                // Products with a null or empty Name are skipped, so they can never match or be
                // uninstalled.
                foreach (ManagementObject instsoftware in remoteSearcher.Get())
                {
                    if (instsoftware["Name"] != null && !string.IsNullOrEmpty(instsoftware["Name"].ToString()))
                    {
                        // Both sides are lowercased before comparing. With applicationName "Foo"
                        // and like "true", "Foo Tools 2" matches by Contains. With like "false" or
                        // unparsable, only a name equal to "foo" ignoring case matches.
                        if ((!appLike && instsoftware["Name"].ToString().ToLower() == applicationName.ToLower()) || (appLike && instsoftware["Name"].ToString().ToLower().Contains(applicationName.ToLower())))
                        {
                            if (debug)
                            {
                                // isApplicationInstalled also marks the first match. The first
                                // match finishes the pending info line with OK, and each later
                                // match prints a blank separator line before its details.
                                if (!isApplicationInstalled)
                                {
                                    Program.logger.WriteLineGreen("OK", false);
                                }
                                else
                                {
                                    Program.logger.WriteLineBold("");
                                }

                                Program.logger.WriteLineBold("Application Name = " + instsoftware["name"]);
                                Program.logger.WriteLineBold("Install Date = " + instsoftware["InstallDate"]);
                                Program.logger.WriteLineBold("Version = " + instsoftware["Version"]);
                                Program.logger.WriteInfo("Uninstalling the '" + applicationName + "'");
                            }

                            // Any product matched by this test is uninstalled. A non-zero return
                            // value is a failure.
                            object returnValue = instsoftware.InvokeMethod("Uninstall", null);
                            // A non-zero code throws into the catch below. The method then returns
                            // false, even if earlier matches in this loop were already
                            // uninstalled, and it processes no further products.
                            if (Convert.ToUInt32(returnValue) != 0) throw new Exception("Uninstall Return Code: " + returnValue + ".");

                            if (debug)
                            {
                                Program.logger.WriteLineGreen("OK", false);
                            }

                            // This is set only after a successful Uninstall, so true means at
                            // least one matching product was removed.
                            isApplicationInstalled = true;
                        }
                    }
                }

                // When nothing matched, the method falls through to the not-found message and
                // returns false. No uninstall was attempted in that case.
                if (isApplicationInstalled)
                {
                    return true;
                }

                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("No application name like '" + applicationName + "' was found", 1);
                }

                return false;
            }
            catch (Exception e)
            {
                // Connection errors, query errors and non-zero uninstall codes all end here. The
                // caller only sees false, and the message is logged only when debug is set.
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError(e.Message, 1);
                }

                return false;
            }
        }

        /// <summary>
        /// Check if application is installed remotely
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="wholeWord"></param>
        /// <param name="manScope"></param>
        /// <param name="remoteMachine"></param>
        /// <param name="credential"></param>
        /// <param name="debug"></param>
        /// <returns></returns>
        public static bool IsApplicationInstalled(string applicationName, string wholeWord, ManagementScope manScope, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            // Both inputs are normalized first. wholeWord is optional: an empty value keeps the
            // default.
            applicationName = SetStringProperty(applicationName, true);
            wholeWord = SetStringProperty(wholeWord, false);
            // The default here is substring matching, the opposite of UninstallApplication's
            // default. Only a parseable true value limits matches to exact names.
            bool appWholeWord = false;

            if (!string.IsNullOrEmpty(wholeWord))
            {
                if (Tools.Misc.isBool(wholeWord))
                {
                    appWholeWord = System.Convert.ToBoolean(wholeWord);
                }
            }

            if (debug)
            {
                Program.logger.WriteInfo("Checking if application '" + applicationName + "' is installed");

                if (string.IsNullOrEmpty(applicationName))
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("The application name parameter couldn't be null", 1);
                    return false;
                }
            }

            try
            {
                ObjectQuery oQuery = new ObjectQuery("SELECT * FROM Win32_Product");
                ManagementObjectSearcher remoteSearcher = new ManagementObjectSearcher(manScope, oQuery);
                ManagementObjectCollection installedSoftwareWins = remoteSearcher.Get();
                bool appli = false;
                Tools.Misc.Pause("5", false);
                // The loop does not stop at the first hit, so every matching product is logged.
                // appli records whether any matched.
                foreach (ManagementObject instsoftware in remoteSearcher.Get())
                {
                    if (instsoftware["Name"] != null && !string.IsNullOrEmpty(instsoftware["Name"].ToString()))
                    {
                        if (appWholeWord)
                        {
                            // Whole-word mode compares the entire lowercased name, not word
                            // boundaries. For example, "foo" matches "Foo" but not "Foo Tools".
                            if (instsoftware["name"].ToString().ToLower() == applicationName.ToLower())
                            {
                                if (debug)
                                {
                                    if (!appli)
                                    {
                                        Program.logger.WriteLineGreen("OK", false);
                                    }
                                    else
                                    {
                                        Program.logger.WriteLineBold("");
                                    }

                                    Program.logger.WriteLineBold("Application Name = " + instsoftware["Name"]);
                                    Program.logger.WriteLineBold("Version = " + instsoftware["Version"]);
                                    Program.logger.WriteLineBold("Install Date = " + instsoftware["InstallDate"]);
                                }

                                appli = true;
                            }
                        }
                        else
                        {
                            // Substring mode is case-insensitive. For example, "tool" matches both
                            // "Foo Tools 2" and "Toolbox".
                            if (instsoftware["name"].ToString().ToLower().Contains(applicationName.ToLower()))
                            {
                                if (debug)
                                {
                                    if (!appli)
                                    {
                                        Program.logger.WriteLineGreen("OK", false);
                                    }
                                    else
                                    {
                                        Program.logger.WriteLineBold("");
                                    }

                                    Program.logger.WriteLineBold("Application Name = " + instsoftware["Name"]);
                                    Program.logger.WriteLineBold("Version = " + instsoftware["Version"]);
                                    Program.logger.WriteLineBold("Install Date = " + instsoftware["InstallDate"]);
                                }

                                appli = true;
                            }
                        }
                    }
                }

                // True means at least one product with a non-empty name matched under the chosen
                // mode.
                if (appli)
                {
                    return true;
                }

                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("No application containing the string '" + applicationName + "' was found", 1);
                }

                return false;
            }
            catch (Exception e)
            {
                // A WMI failure returns false, the same value as "not installed". The caller can
                // only tell the two apart from the log.
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError(e.Message, 1);
                }

                return false;
            }
        }

        /// <summary>
        /// Take action in systems Windows and Unix
        /// </summary>
        /// <returns></returns>
        public static bool MultiOSOperatingSystem(string action, string file, bool debug = true)
        {
            // The file path and action are normalized here. The action is validated below against
            // a fixed list before any machine is contacted.
            string currentMachine = string.Empty;
            file = SetStringProperty(file, true);
            action = SetStringProperty(action, false);
            bool result = false;
            string remote = string.Empty;
            int machineQty = 0;
            string[] linhaSplit = null;
            // credencial starts as the same object as Program.credential, so writes to its
            // properties change the global until it is reassigned. givenCredential is a separate
            // copy of the user and password this run started with.
            NetworkCredential credencial = Program.credential;
            NetworkCredential givenCredential = new NetworkCredential(Program.credential.UserName, Program.credential.Password);
            bool ok = false;

            if (debug)
            {
                Program.logger.WriteInfo("Multioperating system options");
            }

            if (string.IsNullOrEmpty(action))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("No action param was found, data must be entered", 1);
                }

                return false;
            }

            // The comparison is case-insensitive. Any action outside these eight names is rejected
            // with false before any connection is made.
            if (action.ToLower() != "copy" && action.ToLower() != "move" && action.ToLower() != "delete" && action.ToLower() != "shutdown" && action.ToLower() != "restart" && action.ToLower() != "logoff" && action.ToLower() != "sleep" && action.ToLower() != "folder_size")
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("Action '" + action + "' is not a valid action", 1);
                }

                return false;
            }

            if (debug)
            {
                Program.logger.WriteLineGreen("OK", false);
            }

            // This is single-machine mode: no file, and the OS type is already known. Linux goes
            // to LinuxOperatingSystem with the globals. Any other OS needs EnableWMI to succeed
            // before ShutdownMachine uses the shared scope.
            if (!string.IsNullOrEmpty(Program.osType) && string.IsNullOrEmpty(file))
            {
                if (Program.osType.ToLower() == "linux")
                {
                    return LinuxOperatingSystem(action, Program.remoteMachine, Program.credential);
                }

                ok = EnableWMI();

                if (ok)
                {
                    return ShutdownMachine(action, Tools.WMIConn.manScope, debug);//send msg to shutdown machine
                }
            }

            // This is file mode: each non-empty line names one machine, optionally with its own
            // user and password.
            if (!string.IsNullOrEmpty(file))
            {
                if (System.IO.File.Exists(file))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineInfo("Files '" + file + "' found to be read");
                    }

                    string linha = string.Empty;
                    StreamReader sr = new StreamReader(file);

                    while ((linha = sr.ReadLine()) != null)
                    {
                        if (string.IsNullOrEmpty(linha))
                        {
                            continue;
                        }

                        // Each line starts again from the credential the run was given, not the
                        // one an earlier line copied into the globals.
                        Program.credential.UserName = givenCredential.UserName;
                        Program.credential.Password = givenCredential.Password;

                        // Splitting is on comma or semicolon. For example, "host1,admin,secret"
                        // gives three fields: host, user and password. Any other field count, such
                        // as "host1", uses the whole trimmed line as the host with the global
                        // credential.
                        linhaSplit = linha.Split(',', ';');

                        // A line whose first field is empty, such as ",admin,secret", is skipped
                        // and not counted.
                        if (linhaSplit == null || string.IsNullOrEmpty(linhaSplit[0]))
                        {
                            continue;
                        }

                        if (linhaSplit.Length == 3)
                        {
                            remote = linhaSplit[0];

                            if (!string.IsNullOrEmpty(linhaSplit[1]))
                            {
                                // While credencial still refers to Program.credential, this write
                                // also changes the global user name.
                                credencial.UserName = linhaSplit[1].Trim();

                                if (!string.IsNullOrEmpty(linhaSplit[2]))
                                {
                                    credencial.Password = linhaSplit[2].Trim();
                                }
                                else
                                {
                                    // A user with an empty password field gets an empty password
                                    // rather than the global one.
                                    credencial.Password = string.Empty;
                                }
                            }
                            else
                            {
                                // An empty user field falls back to the global credential, which
                                // was reset to the starting values at the top of this iteration.
                                credencial = Program.credential;
                            }
                        }
                        else
                        {
                            credencial = Program.credential;
                            remote = linha.Trim();
                        }

                        if (!string.IsNullOrEmpty(linha))
                        {
                            // machineQty counts lines that reach processing. If it is still zero
                            // after the loop, the file had no usable line.
                            machineQty++;
                            ok = false;
                            // The shared ssh field is cleared before each machine, so no value
                            // carries over from the previous line.
                            ssh = null;
                            remote = SetStringProperty(remote, false);
                            Program.logger.WriteLineInfoBold("Reaching machine '" + remote + "'");
                            // OSDetect decides whether the machine is reachable and sets the OS
                            // type. If it fails, a non-empty Program.osType, including one left
                            // from an earlier line, still lets processing continue.
                            ok = OSDetect(remote);//Check if the machine is acessible and determine the OS

                            if (!ok && !string.IsNullOrEmpty(Program.osType))
                            {
                                ok = true;
                            }

                            // One undetectable machine ends the whole run with false. Lines after
                            // it are never read.
                            if (!ok)
                            {
                                if (debug)
                                {
                                    Program.logger.WriteLineRed("Error", false);
                                    Program.logger.WriteLineError("It wasn't possible to identify the remote machine OS, check if remote machine is accessible");
                                }

                                return false;
                            }

                            Program.logger.WriteInfo("Checking if it's possible to connect to machine '" + remote + "'");

                            // With encrypted passwords, the password field is AES-decrypted with
                            // Program.sharedSecret. If decryption throws, the text is kept as
                            // written in the file.
                            if (Program.encryptPasswords)
                            {
                                try
                                {
                                    string decryptPassword = Crypto.DecryptStringAES(credencial.Password, Program.sharedSecret);
                                    credencial.Password = decryptPassword;
                                }
                                catch (Exception) { }
                            }

                            remote = SetStringProperty(remote, false);
                            credencial.UserName = SetStringProperty(credencial.UserName, true);
                            credencial.Password = SetStringProperty(credencial.Password, true);
                            // The globals now describe this machine, which later code relies on.
                            // ShutdownMachine's logoff path reads Program.credential.
                            Program.remoteMachine = remote;
                            Program.credential.UserName = credencial.UserName;
                            Program.credential.Password = credencial.Password;

                            // If no user name is available for this machine, the run stops with
                            // false and the remaining lines are left unprocessed.
                            if (string.IsNullOrEmpty(credencial.UserName))
                            {
                                if (!string.IsNullOrEmpty(Program.credential.UserName))
                                {
                                    credencial = Program.credential;
                                }
                                else
                                {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineRed("Error", false);
                                        Program.logger.WriteLineError("No username credentials was found for machine '" + remote + "'", 1);
                                    }

                                    return false;
                                }
                            }

                            Program.logger.WriteLineGreen("OK", false);

                            // result is overwritten for each machine, so the returned value
                            // reflects only the last machine that ran an action.
                            if (Program.osType.ToLower() == "linux")
                            {
                                result = LinuxOperatingSystem(action, remote, credencial, debug);//send msg to shutdown machine
                            }
                            else
                            {
                                // Connect sets Tools.WMIConn.manScope for this machine. If it
                                // fails, result keeps the value from the previous line.
                                ok = Tools.WMIConn.Connect(remote, credencial);
                                if (ok)
                                {
                                    // This list repeats the validated actions, so every accepted
                                    // action reaches ShutdownMachine. That method rejects actions
                                    // that have no Win32Shutdown flag.
                                    if (action.ToLower() == "shutdown" || action.ToLower() == "restart" || action.ToLower() == "logoff" || action.ToLower() == "sleep" || action.ToLower() == "folder_size" || action.ToLower() == "copy" || action.ToLower() == "move" || action.ToLower() == "delete")
                                    {
                                        result = ShutdownMachine(action, Tools.WMIConn.manScope, debug);//send msg to shutdown machine
                                    }
                                }
                            }
                        }
                    }

                    sr.Close();

                    // A file with only blank lines or empty first fields ends here with false.
                    if (machineQty == 0)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Error", false);
                            Program.logger.WriteLineError("No line containing machine credentials was found");
                        }

                        return false;
                    }
                }
                else
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("The file '" + file + "' wasn't found", 1);
                    }

                    return false;
                }
            }

            // This point is reached after all lines are processed in file mode. In single-machine
            // mode it is reached when EnableWMI failed or the OS type was unknown, and result is
            // then still false.
            if (debug)
            {
                Program.logger.WriteLineBold("Operation done");
            }

            return result;
        }

        /// <summary>
        /// Get quantity of login users
        /// </summary>
        /// <param name="manScope"></param>
        /// <returns></returns>
        private static int GetQuantityOfLoginUsers(string remoteMachine, ManagementScope manScope)
        {
            // The count of explorer.exe processes stands in for the number of interactive
            // sessions. Two users each running a shell give 2.
            int loginUsersQty = 0;
            ObjectQuery oQuery;
            oQuery = new ObjectQuery("select * from win32_process where name=\"explorer.exe\"");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(manScope, oQuery);
            ManagementObjectCollection users = searcher.Get();

            // A query with no matches leaves the count at 0, which ShutdownMachine treats as "no
            // one to log off".
            if (users != null && users.Count > 0)
            {
                loginUsersQty = users.Count;
            }

            return loginUsersQty;
        }

        /// <summary>
        /// Collects the trimmed, non-empty UserName values of explorer.exe processes. Duplicates
        /// are kept, and processes without a value are left out.
        /// </summary>
        private static List<string> GetListOfMachineUsers(string remoteMachine, ManagementScope manScope)
        {
            int loginUsersQty = 0;
            ObjectQuery oGetOwner;
            oGetOwner = new ObjectQuery("select * from win32_process where name=\"explorer.exe\"");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(manScope, oGetOwner);
            ManagementObjectCollection users = searcher.Get();
            loginUsersQty = 0;
            List<string> userNames = new List<string>();

            foreach (ManagementObject oReturn in users)
            {
                if (oReturn["UserName"] != null && !string.IsNullOrEmpty(oReturn["UserName"].ToString().Trim()))
                {
                    loginUsersQty++;
                    userNames.Add(oReturn["UserName"].ToString().Trim());
                }
            }

            return userNames;
        }

        private static bool ShutdownMachine(string action, ManagementScope manScope, bool debug = true)
        {
            // The target name comes from the scope's server path. It is used in messages and in
            // the TerminalServices logoff call.
            string remoteMachine = manScope.Path.Server;
            // -1 means no Win32Shutdown flag is mapped for the action.
            int intFlags = -1;       //default flag
            int loginUsersQty = 0;
            string logoffResponse = string.Empty;

            if (action.ToLower() == "shutdown")
            {
                if (debug)
                {
                    Program.logger.WriteInfo("Requesting shutdown in machine '" + remoteMachine + "'");
                }

                // Win32Shutdown flag 5 is a forced shutdown: shutdown (1) plus force (4).
                intFlags = 5;
            }

            if (action.ToLower() == "restart")
            {
                if (debug)
                {
                    Program.logger.WriteInfo("Requesting restart in machine '" + remoteMachine + "'");
                }

                // Flag 6 is a forced reboot: reboot (2) plus force (4).
                intFlags = 6;
            }

            if (action.ToLower() == "logoff")
            {
                if (debug)
                {
                    Program.logger.WriteInfo("Requesting logoff in machine '" + remoteMachine + "'");
                }

                // Flag 4 is a forced logoff. It is the only value that takes the session-counting
                // path below.
                intFlags = 4;
            }

            if (action.ToLower() == "folder_size")
            {
                if (debug)
                {
                    Program.logger.WriteInfo("Requesting folder_size in machine '" + remoteMachine + "'");
                }

                // No Win32Shutdown flag measures a folder; 12 would force the power off.
                intFlags = -1;
            }

            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("The 'remoteMachine' arg must be value for remote machine", 1);
                    return false;
                }
            }

            if (string.IsNullOrEmpty(action))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("The 'action' arg must not be null", 1);
                    return false;
                }
            }

            try
            {
                // Binds the Win32_OperatingSystem class in the given scope. The class is not
                // contacted until one of its members is read.
                ManagementPath mClassPath = new ManagementPath("Win32_OperatingSystem");
                ManagementClass mClass = new ManagementClass(manScope, mClassPath, null);
                int ok;

                try
                {
                    // Reading Methods forces the class to load. A missing connection or WMI access
                    // right fails here with "No WMI Access allowed" instead of deeper in the loop.
                    ok = mClass.Methods.Count;
                }
                catch (Exception)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("No WMI Access allowed", 1);
                    }

                    return false;
                }

                // Each operating-system instance returned by the scope runs the same action.
                ManagementObjectCollection colInstances = mClass.GetInstances();

                foreach (ManagementObject oInstance in colInstances)
                {
                    try
                    {
                        // Actions with no mapped flag, such as sleep, folder_size, copy, move or
                        // delete, stop here. The check runs inside the instance loop, so it is
                        // only reached if the scope returns at least one Win32_OperatingSystem
                        // instance.
                        if (intFlags == -1)
                        {
                            Program.logger.WriteLineRed("Error", false);
                            Program.logger.WriteLineError("The action '" + action + "' is not allowed!");

                            return false;
                        }

                        // The parameter object comes from Win32Shutdown. Flags and Reserved are
                        // filled in once and reused for every call below.
                        ManagementBaseObject inputArguments = oInstance.GetMethodParameters("Win32Shutdown");
                        inputArguments["Flags"] = intFlags;
                        inputArguments["Reserved"] = "0";
                        ManagementBaseObject outParams = null;

                        if (intFlags == 4)
                        {
                            loginUsersQty = GetQuantityOfLoginUsers(remoteMachine, manScope);

                            // With no explorer.exe processes there is nothing to log off, so the
                            // method reports success without calling Win32Shutdown.
                            if (loginUsersQty == 0)
                            {
                                Program.logger.WriteLineGreen("OK", false);
                                Program.logger.WriteLineWarning("There are no user actions in the session on machine '" + remoteMachine + "' to shutdown machine");

                                return true;
                            }

                            // Tries to log off every session through TerminalServices with the
                            // global credential. An empty response counts as success, after which
                            // named services on the same scope are stopped and started again.
                            logoffResponse = TerminalServices.Shutdown(remoteMachine, Program.credential.UserName, Program.credential.Password, Cassia.ShutdownType.LogoffAllSessions);

                            if (string.IsNullOrEmpty(logoffResponse))
                            {
                                StopService("Helpdesk Agent", manScope, "LogMeIn Client Service");
                                StopService("SchedulerService", manScope, "Task Scheduler");
                                StartService("Task Scheduler", manScope, "LogMeIn Client Service");
                                StartService("Helpdesk Agent", manScope, "Helpdesk Agent");
                                Program.logger.WriteLineGreen("OK", false);

                                return true;
                            }

                            // If the TerminalServices call returned text, Win32Shutdown runs once
                            // per counted session, with a pause between calls but none after the
                            // last. For example, three sessions give three calls and two pauses.
                            for (int i = 0; i < loginUsersQty; i++)
                            {
                                try
                                {
                                    outParams = oInstance.InvokeMethod("Win32Shutdown", inputArguments, null);

                                    if (i + 1 != loginUsersQty)
                                    {
                                        Tools.Misc.Pause("2", false);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // The exception message is compared as lowercase trimmed text,
                                    // so only an exact "permission denied" reaches this path. It
                                    // kills explorer.exe to force the logoff and returns true.
                                    if (e.Message.ToLower().Trim() == "permission denied")
                                    {
                                        KillProcess("explorer.exe", manScope, remoteMachine, Program.credential, false);
                                        if (debug)
                                        {
                                            Program.logger.WriteLineGreen("OK", false);
                                            Program.logger.WriteLineWarning("Logoff with the user in machine '" + remoteMachine + "' was done to complete the operation");
                                        }

                                        return true;
                                    }

                                    if (debug)
                                    {
                                        Program.logger.WriteLineRed("Error", false);
                                        Program.logger.WriteLineError("Not possible to logoff with the user in machine '" + remoteMachine + ".\n" + e.Message, 1);
                                    }

                                    return false;
                                }
                            }
                        }
                        else
                        {
                            // Every other mapped flag goes to Win32ShutdownTracker with the same
                            // arguments. Tools.WMIConn.manScope is then cleared, so a later call
                            // needs a new connection.
                            outParams = oInstance.InvokeMethod("Win32ShutdownTracker", inputArguments, null);
                            Tools.WMIConn.manScope = null;
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures inside the instance loop return false. A plain "permission
                        // denied" message gets the shorter wording.
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Error", false);
                            if (e.Message.Trim().ToLower() == "permission denied")
                            {
                                Program.logger.WriteLineError("Sorry but you don't have enough permission to run action '" + action + "' in the machine " + remoteMachine, 1);
                            }
                            else
                            {
                                Program.logger.WriteLineError("Sorry but you don't have enough permission to run action '" + action + "' in the machine '" + remoteMachine + "'.\n" + e.Message, 1);
                            }

                            return false;
                        }

                        return false;
                    }
                }

                // The call ran without error, so the method succeeds with or without debug.
                if (debug)
                {
                    Program.logger.WriteLineGreen("OK", false);
                }

                return true;
            }
            catch (UnauthorizedAccessException e)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("Sorry but you don't have enough permission to run action '" + action + "' in the machine '" + remoteMachine + "'!" + e, 1);
                    return false;
                }

                return false;
            }
            catch (System.Runtime.InteropServices.COMException ecom)
            {
                // This one COM error code gets the "not available" message. Every other COM error
                // is logged as a missing WMI connection.
                if (ecom.ErrorCode == -2147023174)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("The machine '" + remoteMachine + "' is not available to perform the action. " + ecom, 1);
                        return false;
                    }

                    return false;
                }

                // Without debug, a COM error that is not the specific code leaves the catch and
                // reaches the final return false.
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("No WMI connection for OS " + remoteMachine + " machine");
                    return false;
                }
            }
            catch (Exception e)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    // This exact message text is replaced by a clearer one about the argument
                    // count. Any other exception message is logged as it is.
                    if (e.Message.ToLower().Trim() == "overloaded method requires an extra argument")
                    {
                        Program.logger.WriteLineError("Number of the arguments is not correct", 1);
                    }
                    else
                    {
                        Program.logger.WriteLineError(e.Message, 1);
                    }

                    return false;
                }

                return false;
            }

            // Reached only from the COM catch when it did not return. The result is still false.
            return false;
        }

        /// <summary>
        /// Get File from FTP Site
        /// </summary>
        /// <returns>Return the content of passed FTP file</returns>
        public static string FtpReadFile(string ftpFileToRead, string userName, string userPassword, WebProxy proxyServer = null)
        {
            // The message is logged before normalization, so it shows the URL as passed in.
            Program.logger.WriteInfo("Getting the access to FTP site '" + ftpFileToRead + "' and read it in memory");

            string file = string.Empty;
            ftpFileToRead = SetStringProperty(ftpFileToRead, true);
            ftpFileToRead = Tools.Misc.FixFtpUrl(ftpFileToRead);
            userName = SetStringProperty(userName, true);
            userPassword = SetStringProperty(userPassword, true);
            ftpFileToRead = Tools.Misc.FixFtpUrl(ftpFileToRead);

            // A missing URL or user name returns an empty string, the same value as a failed
            // download.
            if (string.IsNullOrEmpty(ftpFileToRead))
            {
                Program.logger.WriteLineRed("Error", false);
                Program.logger.WriteLineError("No url passed, it must be informed", 1);
                return "";
            }

            if (string.IsNullOrEmpty(userName))
            {
                Program.logger.WriteLineRed("Error", false);
                Program.logger.WriteLineError("No username passed, it must be informed", 1);
                return "";
            }

            // The client uses the given proxy only when one is supplied. The user and password are
            // sent as a NetworkCredential.
            using (WebClient webClient = new WebClient())
            {
                if (proxyServer != null)
                {
                    webClient.Proxy = proxyServer;
                }

                webClient.Credentials = new NetworkCredential(userName, userPassword);

                try
                {
                    // The whole file is read into memory and decoded as UTF-8, whatever encoding
                    // the file actually uses.
                    byte[] data = webClient.DownloadData(ftpFileToRead);
                    string text = System.Text.Encoding.UTF8.GetString(data);
                    Program.logger.WriteLineGreen("OK", false);

                    return text;
                }
                catch (System.Net.WebException e)
                {
                    // Only WebException is caught. It is logged and falls through to the generic
                    // error and an empty return, while other exception types reach the caller.
                    if (webClient != null)
                    {
                        webClient.Dispose();
                    }

                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError(e.Message, 1);
                }

                Program.logger.WriteLineRed("Error", false);
                Program.logger.WriteLineError("It wasn't possible to get the access to FTP site '" + ftpFileToRead + "' and read it in memory", 1);
                return "";
            }
        }
    }
}
