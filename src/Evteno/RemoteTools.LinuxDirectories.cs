/*
 * Carries out maintenance tasks on a remote Linux host: killing processes by name or by command
 * text and age, creating and removing directories, and deleting files. Each public method first
 * normalizes its string arguments with SetStringProperty, then checks that a target and the remote
 * machine are present; when debug is true it logs a red FAIL and an error naming the tasks file if
 * either is missing. Work then goes through one of two routes. LinuxExec runs a shell command and
 * returns a status; 0 and -2 count as success, and after a forced removal -1 does too. The other
 * route is the Chilkat SFTP session in the static sftp member, shared by the three file-system
 * methods and reconnected only when it reports it is not connected. When an SFTP call fails and
 * Program.sudoEnabled is set, the directory and file methods look for specific messages in the
 * error text and, on a match, retry the operation as a shell command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Vim25Api;
using System.IO;
using System.Management;
using MySql.Data.MySqlClient;
using System.Xml.Serialization;
using Amazon.S3;
using Amazon.S3.Model;
using System.Net.Sockets;

namespace Evteno
{
    // remote functionality
    public partial class RemoteTools
    {
        /// <summary>
        /// Kills processes on remoteMachine in two modes. With processName, it only checks whether
        /// pgrep finds a match: a match is logged as an error and the method returns without
        /// killing anything, while no match lets it go on. With cmd, it lists processes through a
        /// ps/awk command and keeps those whose command text contains cmd and whose elapsed time
        /// meets the days/hours limits. It then kills each collected PID. Nothing is returned, and
        /// outcomes exist only as log lines, most of them written only when debug is true.
        /// </summary>
        public static void LinuxKillProcess(string processName, string cmd, string days, string hours, string remoteMachine, NetworkCredential credential, bool debug = true)
        {

            // Status of the latest LinuxExec call; for the pgrep call the code treats 0 as
            // "process found".
            int stderr;
            // Passed by ref to every LinuxExec call in this method, so it holds whatever the
            // latest call left in it; the kill-failure warning prints it for the PID just tried.
            string stdout = string.Empty;
            // Day and hour limits. 0 means the limit was absent or not numeric, and a zero day
            // limit switches the filter below to the hours-only case.
            int numDayLimit = 0;
            int numHourLimit = 0;

            // prevent nulls
            remoteMachine = RemoteTools.SetStringProperty(remoteMachine);
            processName = RemoteTools.SetStringProperty(processName);
            cmd = RemoteTools.SetStringProperty(cmd);
            hours = RemoteTools.SetStringProperty(hours);
            days = RemoteTools.SetStringProperty(days);

            // If isNumber accepts a value outside -32768..32767, Convert.ToInt16 throws
            // OverflowException here, outside any try block.
            if (Tools.Misc.isNumber(days))
            {
                numDayLimit = Convert.ToInt16(days);
            }
            if (Tools.Misc.isNumber(hours))
            {
                numHourLimit = Convert.ToInt16(hours);
            }

            // build log messages piece for 'cmd' syntax
            if (debug)
            {
                // Bracketed description of the cmd filter and its limits, used only in the
                // progress line when cmd is set.
                string DebugMessage = string.Empty;
                
                if (!string.IsNullOrEmpty(cmd))
                {
                    // with "cmd" and "days"|"hours" it will search process with cmd and some restrictions
                    DebugMessage = " [" + cmd + "]";

                    if (!string.IsNullOrEmpty(days))
                    {
                        DebugMessage += " (More than " + days + " days)";
                        if (!string.IsNullOrEmpty(hours))
                        {
                            DebugMessage += " or (" + days + " days + " + hours + " hours)";
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(hours))
                        {
                            DebugMessage += " (2 days + " + hours + " hours)";
                        }
                    }
                }

                // Without cmd the progress line names processName; with cmd it shows the filter
                // description built above.
                if (string.IsNullOrEmpty(cmd))
                {
                    Program.logger.WriteInfo(Program.messages.DEBUG_REMOTE_TOOLS_CHECKING + processName + Program.messages.DEBUG_REMOTE_TOOLS_USING_PROCESS_IN_RUNNING_STATE);
                }
                else
                {
                    Program.logger.WriteLineInfo(Program.messages.CHECKING + DebugMessage + Program.messages.USING_PROCESS_IN_RUNNING_STATE);
                }
            }

            // At least one of processName or cmd must be given. With neither, the method only logs
            // the parameter error (when debug is on) and runs nothing remotely.
            if (string.IsNullOrEmpty(processName) && string.IsNullOrEmpty(cmd))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Program.messages.FAIL, false);
                    Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.tasksFileName + Program.messages.PARAMS_MISSING_REMOTE_KILL_PROCESS, 1);
                }
            }
            else
            {
                // remoteMachine is checked only after the targets, so a call missing both reports
                // the target error.
                if (string.IsNullOrEmpty(remoteMachine))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                        Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.tasksFileName + Program.messages.PARAMS_MISSING_STRING, 1);
                    }
                }
                else
                {

                    // if processName (!IsNullOrEmpty)
                    if (!string.IsNullOrEmpty(processName))
                    {
                        // check if process exist
                        stderr = RemoteTools.LinuxExec("pgrep " + processName, "", "", remoteMachine, credential, ref stdout, false);

                        // pgrep runs with LinuxExec's own output off, so this status is the only
                        // result. A non-zero status is logged as "not found" and execution falls
                        // through to the cmd check. Zero means the named process is running: that
                        // is reported as an error together with pgrep's output (its PIDs), and the
                        // method returns, so the cmd-based kill is skipped.
                        if (stderr != 0)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineGreen(Program.messages.LINUX_KILL_PROCESS_NOT_FOUND, false);
                            }					
                        }
                        else
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed(Program.messages.LINUX_KILL_PROCESS_FOUND, false);
                                Program.logger.WriteLineError(Program.messages.LINUX_KILL_PROCESS_PROCESS_NAME + processName + Program.messages.LINUX_KILL_PROCESS_WAS_FOUND_ON_REMOTE_MACHINE + stdout, 1);
                            }
                            return;
                        }
                    }


                    // The cmd mode. The command built from the two PS_AND_AWK_FORMAT parts around
                    // cmd should print one line per process with three fields: PID, elapsed time
                    // and command text. The status of this call is ignored; only stdout is parsed.
                    if (!string.IsNullOrEmpty(cmd))
                    {
                        LinuxExec(Program.messages.PS_AND_AWK_FORMAT + cmd + Program.messages.PS_AND_AWK_FORMAT_2, "", "", remoteMachine, credential, ref stdout, false);
                        // PIDs selected for killing. Kills start only after every line has been
                        // parsed, so a failed kill never changes the selection.
                        List<int> killProcessId = new List<int>();
                        if (!string.IsNullOrEmpty(stdout))
                        {
                            // Splits on '\n' only. A trailing empty line gives a single empty
                            // piece, which fails the three-field test and cannot match a non-empty
                            // cmd.
                            string[] resultLines = stdout.Split('\n');
                            foreach (string line in resultLines)
                            {
                                // The separator string is matched exactly and empty entries are
                                // kept, so a line counts only when it yields exactly three pieces;
                                // a command whose text contains the separator gives more pieces
                                // and is not parsed.
                                string[] result = line.Split(new string[] { Program.messages.PS_AND_AWK_STRING_SPACE }, StringSplitOptions.None);

                                // Per-line results start empty or zero, so a line that fails any
                                // step below cannot be selected: a processId2 of 0 is never added,
                                // and an empty process never contains cmd.
                                string processId = string.Empty;
                                string processDayAndHour = string.Empty;
                                string[] processDaysAndHourCut = null;
                                
                                string dayResult = string.Empty;
                                string hourResult = string.Empty;

                                string process = string.Empty;
                                int processRunningDays = 0;
                                int processRunningHours = 0;
                                int processId2 = 0;

                                // Lines without exactly three fields skip parsing and keep the
                                // defaults above.
                                if (result.Length == 3)
                                {
                                    try
                                    {
                                        // A non-numeric PID leaves processId2 at 0. A
                                        // Convert.ToInt32 overflow lands in the catch and is
                                        // logged as a warning.
                                        processId = result[0];	// processId = 33895
                                        if (Tools.Misc.isNumber(processId))
                                        {
                                            processId2 = Convert.ToInt32(processId);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Program.logger.WriteLineWarning(Program.messages.WARNING + e.Message + Program.messages.SSHKILL_FIRST_LINE_FAILED_TO_SPLIT);
                                    }

                                    try
                                    {
                                        // Elapsed time in the D-HH:MM:SS form, e.g. "2-06:15:00"
                                        // gives days 2 and hours 6. Only a value with exactly one
                                        // dash and three colon parts sets these; a value without a
                                        // dash leaves both days and hours at 0.
                                        processDayAndHour = result[1];
                                        processDaysAndHourCut = processDayAndHour.Split('-');

                                        // day started
                                        if (processDaysAndHourCut.Length == 2)
                                        {
                                            dayResult = processDaysAndHourCut[0];
                                            string[] timeResult = processDaysAndHourCut[1].Split(':');

                                            // hour started
                                            if (timeResult.Length == 3)
                                            {
                                                hourResult = timeResult[0];
                                                if (Tools.Misc.isNumber(hourResult))
                                                {
                                                    processRunningHours = Convert.ToInt16(hourResult);
                                                }
                                            }

                                            // A non-numeric day part leaves days at 0 even when
                                            // the hour part parsed. Convert.ToInt16 failures here
                                            // are caught and logged as a warning.
                                            if (Tools.Misc.isNumber(dayResult))
                                            {
                                                processRunningDays = Convert.ToInt16(dayResult);
                                            }
                                        }

                                    }
                                    catch (Exception e)
                                    {
                                        Program.logger.WriteLineWarning(Program.messages.WARNING + e.Message + Program.messages.SSHKILL_SECOND_LINE_FAILED_TO_SPLIT);
                                    }


                                    try
                                    {
                                        // Command text is the third field. The match that follows
                                        // is a plain, case-sensitive substring test against cmd.
                                        process = result[2];
                                    }
                                    catch (Exception e)
                                    {
                                        Program.logger.WriteLineWarning(Program.messages.WARNING + e.Message + Program.messages.SSHKILL_THIRD_LINE_FAILED_TO_SPLIT);
                                    }
                                }


                                // process found ----
                                if (process.Contains(cmd)){

                                    // CASE: number of days
                                    if (numDayLimit != 0)
                                    {
                                        // processRunningDays reaches the limit specified
                                        if (numDayLimit <= processRunningDays)
                                        {

                                            // get max hour
                                            if (processRunningDays == numDayLimit && processRunningHours != 0)
                                            {
                                                // Day-limit case (numDayLimit non-zero). A process
                                                // running more days than the limit is selected
                                                // outright, as is one at exactly the limit whose
                                                // hour field is zero. At exactly the limit with
                                                // non-zero hours, it also needs numHourLimit <= its
                                                // hours. With days=2, hours=5: "2-06:…" is selected
                                                // (5 <= 6), "2-03:…" is not, "3-01:…" and "2-00:…"
                                                // are selected, and "1-23:…" is not.
                                                if (numHourLimit <= processRunningHours)
                                                {

                                                    // PID pending to kill
                                                    if (processId2 != 0)
                                                    {
                                                        killProcessId.Add(processId2);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // PID pending to kill
                                                if (processId2 != 0)
                                                {
                                                    // Reached when days exceed the limit, or when the
                                                    // hour field is zero at exactly the limit.
                                                    killProcessId.Add(processId2);
                                                }
                                            }
                                        }
                                    }
                                    else {
                                        // CASE: number of hours
                                        if (processRunningHours != 0)
                                        {
                                            // Hours-only case (no day limit). A process whose hour
                                            // field is 0 is skipped before any conversion,
                                            // whatever its days. Otherwise 24 is added once per
                                            // elapsed day (days × 24) and the total is compared
                                            // with numHourLimit. With hours=30: "1-08:…" gives 8 +
                                            // 24 = 32 and is selected, "1-05:…" gives 29 and is
                                            // not, and "3-00:…" is skipped. With no hour limit
                                            // either, any process with a non-zero hour field is
                                            // selected.
                                            if (processRunningDays != 0)
                                            {
                                                for (int i = 0; i < processRunningDays; i++)
                                                {
                                                    processRunningHours = processRunningHours + 24;
                                                }
                                            }

                                            // get max hour
                                            if (numHourLimit <= processRunningHours)
                                            {

                                                // PID pending to kill
                                                if (processId2 != 0)
                                                {
                                                    killProcessId.Add(processId2);
                                                }
                                            }
                                        }
                                    }
                                }

                            }

                            // Each selected PID gets its own LinuxExec call built from
                            // KILLING_PID_3 and the PID. Each call overwrites stdout.
                            foreach (int pidKill2 in killProcessId)
                            {
                                if (debug)
                                {
                                    Program.logger.WriteInfo(Program.messages.KILLING_PID + pidKill2 + Program.messages.KILLING_PID_2);
                                }

                                stderr = RemoteTools.LinuxExec(Program.messages.KILLING_PID_3 + pidKill2, "", "", remoteMachine, credential, ref stdout, false);

                                // Status 0 or -2 is logged as a successful kill even when debug is
                                // false. Other statuses are logged as warnings only with debug on,
                                // and the loop goes on to the next PID.
                                if ((stderr == 0 || stderr == -2))
                                {
                                    Program.logger.WriteLineGreen(Program.messages.LINUX_KILL_PROCESS_SUCCESSFULLY_KILLED, false);
                                }
                                else
                                {
                                    if (debug) 
                                    {
                                        Program.logger.WriteLineWarning(Program.messages.LINUX_KILL_PROCESS_FAILED_TO_KILL_PID);
                                        Program.logger.WriteLineWarning(Program.messages.LINUX_KILL_PROCESS_PROCESS_WITH_PID_COULD_NOT_BE_KILLED_1 + pidKill2 + Program.messages.COULD_NOT_BE_KILLED_2 + stdout);
                                    }
                                }
                            }
                        }

                        // Also reached when the ps/awk call printed nothing, since the list is
                        // then still empty.
                        if (killProcessId.Count == 0) {
                            if (debug)
                            {
                                Program.logger.WriteLineWarning(Program.messages.NO_PROCESS_MATCH_EVERYTHING_OK);
                            }
                        }
                    }
                }
            }		
        }
		
		
	/// <summary>
	/// Removes directoryName on remoteMachine and returns true when the chosen route reports
	/// success. When forceToDelete parses as true, it runs a forced shell removal and then checks
	/// that the directory is gone. Otherwise it uses SFTP RemoveDir, falling back to a shell
	/// removal only when the SFTP error says the directory is not empty and sudo is enabled.
	/// Missing parameters return false without contacting the remote host.
	/// </summary>
	public static bool LinuxRemoveDirectory(string directoryName, string forceToDelete, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            bool result = false;
            
            // prevent nulls
            remoteMachine = RemoteTools.SetStringProperty(remoteMachine);
            directoryName = RemoteTools.SetStringProperty(directoryName, true);
            forceToDelete = RemoteTools.SetStringProperty(forceToDelete);

            // --- force
            bool boolForceToDelete = false;
            // forceToDelete stays false when it is empty or when isBool rejects it, so only a
            // value that parses as true enables the forced shell route.
            if (!string.IsNullOrEmpty(forceToDelete))
            {
                if (Tools.Misc.isBool(forceToDelete))
                {
                    boolForceToDelete = Convert.ToBoolean(forceToDelete);
                }
            }
            
            // The progress line is written before validation, so a call with an empty
            // directoryName still prints it when debug is on.
            if (debug)               
            {
                Program.logger.WriteInfo(Program.messages.REMOVING + directoryName + Program.messages.FOLDER);
            }
            
            
            // comprobamos parametros
            if (string.IsNullOrEmpty(directoryName))
            {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                        Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.tasksFileName + Program.messages.PARAMS_MISSING_REMOVE_REMOTE_DIRECTORY, 1);
                    }
                    result = false;
            } else {
                if (string.IsNullOrEmpty(remoteMachine))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                        Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.tasksFileName + Program.messages.PARAMS_MISSING_STRING, 1);
                    }
                    result = false;
                } else {
                    // start remove directory
                    int stderr;
                    string stdout = string.Empty;
                    if (boolForceToDelete)
                    {
						// The path goes through QuoteShellArgument, and FORCE_REMOVE_EXPECT_CMD is
						// handed to LinuxExec as its second argument; stdout is used only in the
						// failure message.
						stderr = RemoteTools.LinuxExec(Program.messages.FORCE_REMOVE_COMMAND + QuoteShellArgument(directoryName), Program.messages.FORCE_REMOVE_EXPECT_CMD, "", remoteMachine, credential, ref stdout, false);
                        // Statuses 0, -1 and -2 all lead to the existence check rather than
                        // straight to success, so the result depends on whether the directory is
                        // still present afterwards; that check runs with debug off.
                        if (stderr == 0 || stderr == -1 || stderr == -2)
                        {
                            if (RemoteTools.LinuxIsDirectoryExist(directoryName, remoteMachine, credential, "2", false))
                            {
                                if (debug)
                                {
                                    Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                    
                                    Program.logger.WriteLineError(Program.messages.FAILED_TO_REMOVE_REMOTE_PATH + directoryName + Program.messages.OUTPUT_RESULT, 1);
                                }

                                result = false;
                            } else {
                                if (debug)
                                {
                                    Program.logger.WriteLineGreen(Program.messages.OK, false);
                                }
                                result = true; // well done
                            }
                        } else {
                            if (debug)
                            {
                                Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                Program.logger.WriteLineError(Program.messages.FAILED_TO_REMOVE_REMOTE_PATH + directoryName + Program.messages.OUTPUT_RESULT + stdout, 1);
                            }
                            // Any other status fails without checking the directory.
                            result = false;
                        } 
                    } else {
                        // The session in the static sftp member is shared with
                        // LinuxCreateDirectory and LinuxDelete. It is rebuilt only when
                        // IsConnected is false; a connected session is reused as is, whatever host
                        // or credential it was opened with. Rebuilding reads credential.UserName
                        // and Password, so credential must not be null on this route.
                        if (!sftp.IsConnected)
                        {
                            sftp = new Chilkat.SFtp();
                            sftp = RemoteTools.SFtpConnect(remoteMachine, credential.UserName, credential.Password, Program.privateKey, true);
                            sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
                            sftp.IdleTimeoutMs = Program.linuxConnectTimeoutMs;
                        }
                        
                        // RemoveDir's true result ends the method with success and skips all
                        // fallback logic.
                        result = sftp.RemoveDir(directoryName);
                        if (!result)
                        {
                            // The reason is taken from Chilkat's LastErrorText by
                            // GetValueFromString, with CCHILKAT_RESPONSE and "." as its bounds. It
                            // is lowercased before each comparison, so the message constants it is
                            // compared with must be lowercase to match.
                            string controlText = Tools.Misc.GetValueFromString(sftp.LastErrorText, Program.messages.CCHILKAT_RESPONSE, ".", true);
                            // Only a not-empty-directory reason with sudo enabled gets the shell
                            // retry; every other SFTP failure, permission errors included, returns
                            // false.
                            if (controlText.ToLower().Contains(Program.messages.DIRECTORY_IS_NOT_EMPTY) && Program.sudoEnabled)
                            {
                                // SFTP could not remove it ... with sudo enabled the shell tries again, still without force
                                stdout = string.Empty;
				                // Uses REMOVE_COMMAND rather than FORCE_REMOVE_COMMAND, with the
				                // same quoting and expect text. Here -1 counts as failure, unlike
				                // on the forced route, and no existence check follows.
				                stderr = RemoteTools.LinuxExec(Program.messages.REMOVE_COMMAND + QuoteShellArgument(directoryName), Program.messages.FORCE_REMOVE_EXPECT_CMD, "", remoteMachine, credential, ref stdout, false);
                                if ((stderr == 0 || stderr == -2))
                                {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineGreen(Program.messages.OK, false);
                                    }
                                    result = true;
                                } else {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                        Program.logger.WriteLineError(Program.messages.FAILED_TO_REMOVE_REMOTE_PATH + directoryName + Program.messages.OUTPUT_RESULT + stdout, 1);
                                    }
                                    result = false;
                                }
                            } else {                            
                                if (debug)
                                {
                                    Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                    // The log prefers the extracted reason and maps an exact
                                    // permission-denied reason to a fixed message. With no
                                    // extracted reason, it prints Chilkat's whole LastErrorText.
                                    if (!string.IsNullOrEmpty(controlText))
                                    {
                                        if (controlText.ToLower() == Program.messages.PERMISSION_DENIED)
                                            Program.logger.WriteLineError(Program.messages.FAILED_TO_REMOVE_REMOTE_PATH + directoryName + Program.messages.DETAILS_PERMISSION_DENIED, 1);
                                        else
                                            Program.logger.WriteLineError(controlText + ".", 1);
                                    }
                                    else
                                    {
                                        Program.logger.WriteLineError(sftp.LastErrorText, 1);
                                    }
                                }
                                result = false;
                            }
                        }
                        else
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineGreen(Program.messages.OK, false);                            
                            }
                            result = true;
                        }
                    }
                }
            }
            // Every branch sets result, and false covers both parameter errors and remote
            // failures, so a caller cannot tell them apart from the return value.
            return result;
        }
		
		
        /// <summary>
        /// Creates directoryName on remoteMachine and returns whether it succeeded. When parents
        /// parses as true, a shell command made of CREATE_FOLDER_COMMAND, the name and
        /// MKDIR_PARENTS does the work. Otherwise SFTP CreateDir is tried first. If its error
        /// reports that the folder already exists and sudo is enabled, the shell create command
        /// without the parents suffix runs, and its status decides the result.
        /// </summary>
        public static bool LinuxCreateDirectory(string directoryName, string parents, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            bool result = false;
            int stderr = 0;

            // prevent nulls
            remoteMachine = RemoteTools.SetStringProperty(remoteMachine);
            parents = RemoteTools.SetStringProperty(parents);
            directoryName = RemoteTools.SetStringProperty(directoryName, true);

            // --- parents
            bool boolParents = false;
            // Unlike forceToDelete, parents goes to isBool without an empty check; any value
            // isBool rejects leaves boolParents false.
            if (Tools.Misc.isBool(parents))
            {
                boolParents = Convert.ToBoolean(parents);
            }

            if (debug)
            {
                Program.logger.WriteInfo(Program.messages.MAKING + directoryName + Program.messages.FOLDER);
            }
            
            
            // comprobamos parametros
            if (string.IsNullOrEmpty(directoryName))
            {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                        Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.tasksFileName + Program.messages.PARAMS_MISSING_CREATE_REMOTE_DIRECTORY, 1);
                    }
                    result = false;
            } else {
                if (string.IsNullOrEmpty(remoteMachine))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                        Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.tasksFileName + Program.messages.PARAMS_MISSING_STRING, 1);
                    }
                    result = false;
                } else {
                    // start create directory
                    if (boolParents)
                    {
                        string stdout = string.Empty;
                        stderr = RemoteTools.LinuxExec(Program.messages.CREATE_FOLDER_COMMAND + directoryName + Program.messages.MKDIR_PARENTS, Program.messages.CREATE_FOLDER_EXPECT_CMD, "", remoteMachine, credential, ref stdout, false);
                        // Status 0 or -2 is success. On failure the status itself is passed as
                        // WriteLineError's second argument, where the parameter errors in this
                        // file pass 1, and stdout is appended only when non-empty.
                        if ((stderr == 0  || stderr == -2))
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineGreen(Program.messages.OK, false);
                            }
                            result = true;
                        } else {
                            if (debug)
                            {
                                Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                
                                if (!string.IsNullOrEmpty(stdout))
                                {
                                    Program.logger.WriteLineError(Program.messages.CREATE_FOLDER_ERROR + directoryName + Program.messages.COLON + stdout, stderr);
                                } else
                                {
                                    Program.logger.WriteLineError(Program.messages.CREATE_FOLDER_ERROR + directoryName, stderr);
                                }
                            }
                            result = false;
                        }
                    } else {
                        // Same shared-session rule as in LinuxRemoveDirectory: reconnect only when
                        // not connected, and credential must be non-null then.
                        if (!sftp.IsConnected)
                        {
                            sftp = new Chilkat.SFtp();
                            sftp = RemoteTools.SFtpConnect(remoteMachine, credential.UserName, credential.Password, Program.privateKey, true);
                            sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
                            sftp.IdleTimeoutMs = Program.linuxConnectTimeoutMs;
                        }
                        
                        result = sftp.CreateDir(directoryName);
                        if (!result)
                        {
                            string controlText = Tools.Misc.GetValueFromString(sftp.LastErrorText, Program.messages.CCHILKAT_RESPONSE, ".", true);
                            // An already-exists reason with sudo enabled leads to the shell create
                            // command. Its status alone decides the result, so a true return here
                            // reflects what the shell command reported, not CreateDir.
                            if (controlText.ToLower().Contains(Program.messages.FOLDER_ALREADY_EXIST) && Program.sudoEnabled)
                            {
                                // forcing create it
                                string stdout = string.Empty;
                                stderr = RemoteTools.LinuxExec(Program.messages.CREATE_FOLDER_COMMAND + directoryName, Program.messages.CREATE_FOLDER_EXPECT_CMD, "", remoteMachine, credential, ref stdout, false);
                                if ((stderr == 0  || stderr == -2))
                                {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineGreen(Program.messages.OK, false);
                                    }
                                    result = true;
                                } else {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                        
                                        if (!string.IsNullOrEmpty(stdout))
                                        {
                                            Program.logger.WriteLineError(Program.messages.CREATE_FOLDER_ERROR + directoryName + Program.messages.COLON + stdout, stderr);
                                        } else
                                        {
                                            Program.logger.WriteLineError(Program.messages.CREATE_FOLDER_ERROR + directoryName, stderr);
                                        }
                                    }
                                    result = false;
                                }
                            } else {
                                if (debug)
                                {
                                    // Without debug nothing is logged here. With debug, the red
                                    // FAIL line is written only when a reason was extracted. Two
                                    // exact lowercase reasons map to fixed messages, the first
                                    // naming directoryName with MISS_PARENT_FOLDER; any other
                                    // reason is printed with a closing period.
                                    if (!string.IsNullOrEmpty(controlText))
                                    {
                                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                        if (controlText.ToLower() == Program.messages.CREATE_FOLDER_RESPONSE)
                                        {
                                            Program.logger.WriteLineError(Program.messages.FAILED_TO_MAKE_REMOTE_PATH + directoryName + Program.messages.MISS_PARENT_FOLDER, 1);
                                        }
                                        else if (controlText.ToLower() == Program.messages.CREATE_FOLDER_RESPONSE_2)
                                        {
                                            Program.logger.WriteLineError(Program.messages.CREATE_FOLDER_RESPONSE_2_ERROR, 1);
                                        }
                                        else
                                        {
                                            Program.logger.WriteLineError(controlText + ".", 1);
                                        }
                                    } else
                                    {
                                        // No reason could be extracted, so Chilkat's full error
                                        // text is logged instead.
                                        Program.logger.WriteLineError(sftp.LastErrorText, 1);
                                    }
                                    
                                }
                                result = false;
                            }
                        }
                        else
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineGreen(Program.messages.OK, false);                            
                            }
                            result = true;
                        }
                    }
                }
            }
            
            return result;
        }

        
        /// <summary>
        /// Deletes one remote file through SFTP RemoveFile and returns whether it succeeded.
        /// quantityToDelete and quantityToKeep are validated before anything runs remotely: empty
        /// means 0, and a non-numeric value or two non-zero values fail the call. A path containing
        /// "*" changes only the progress wording; RemoveFile receives the path as it stands.
        /// </summary>
        public static bool LinuxDelete(string file, string quantityToDelete, string quantityToKeep, string remoteMachine, NetworkCredential credential, bool debug = true)
       {
            bool result = false;

            // prevent nulls
            remoteMachine = RemoteTools.SetStringProperty(remoteMachine);
            file = RemoteTools.SetStringProperty(file, true);

            // var
            quantityToDelete = RemoteTools.SetStringProperty(quantityToDelete);
            quantityToKeep = RemoteTools.SetStringProperty(quantityToKeep);
            int numQuantityToDelete = 0;
            int numQuantityToKeep = 0;
            
            bool needToSearch = false;
            
            // needToSearch is true when neither quantity is given. It only picks which progress
            // message is printed below.
            if (string.IsNullOrEmpty(quantityToKeep) && string.IsNullOrEmpty(quantityToDelete))
            {
                needToSearch = true;
            }
            
            // debug
            if (debug)
            {
                if (!needToSearch)
                {
                    if (file.Contains("*"))
                    {
                        Program.logger.WriteInfo(Program.messages.SEARCHING_FOLDERS_GIVEN_PATH + file);
                    } else {
                        Program.logger.WriteInfo(Program.messages.REMOVING + file + Program.messages.REMOVE_FILE_2);
                    }
                } else {
                    string advice = string.Empty;

                    if (!string.IsNullOrEmpty(quantityToKeep))
                    {
                        advice = " [" + quantityToKeep + ")";
                    }

                    if (!string.IsNullOrEmpty(quantityToDelete))
                    {
                        advice = advice + " (" + quantityToDelete + ")";
                    }

                    if (file.Contains("*"))
                    {
                        Program.logger.WriteInfo(Program.messages.SEARCHING + file + Program.messages.SEARCHING_REMOTE_2 + advice + Program.messages.SEARCHING_REMOTE_3);
                    } else {
                        Program.logger.WriteInfo(Program.messages.REMOVING + file + Program.messages.WHOLE_GROUP_REMOVE_FILE_2);
                    }
                }
            }
            
            
            // Validation comes after the progress line, so an empty file name is logged before the
            // parameter error.
            if (string.IsNullOrEmpty(file))
            {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                        Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.tasksFileName + Program.messages.PARAMS_MISSING_REMOTE_FILE, 1);
                    }
                    result = false;
            } else {
                if (string.IsNullOrEmpty(remoteMachine))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                        Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.tasksFileName + Program.messages.PARAMS_MISSING_STRING, 1);
                    }
                    result = false;
                } else {
                    // Empty quantities become "0" so the numeric checks below accept an omitted
                    // parameter.
                    if (string.IsNullOrEmpty(quantityToKeep))
                    {
                        quantityToKeep = "0";
                    }
                    if (string.IsNullOrEmpty(quantityToDelete))
                    {
                        quantityToDelete = "0";
                    }

                    // setting up numbers
                    if (!Tools.Misc.isNumber(quantityToKeep))
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed(Program.messages.FAIL, false);
                            Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.messages.PARAMS_KEEP_NEED_NUMBER, 1);
                        }
                        result = false;
                    } else {
                        // If isNumber lets through a value beyond the Int32 range, Convert.ToInt32
                        // throws OverflowException here, outside any try block.
                        numQuantityToKeep = Convert.ToInt32(quantityToKeep);

                        if (!Tools.Misc.isNumber(quantityToDelete))
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.messages.PARAMS_DELETE_NEED_NUMBER, 1);
                            }
                            result = false;
                        } else {
                            numQuantityToDelete = Convert.ToInt32(quantityToDelete);
                            
                            // Keep and delete exclude each other. For example, keep "3" with
                            // delete empty passes, since delete becomes 0, while keep "3" with
                            // delete "2" fails here.
                            if (numQuantityToKeep != 0 && numQuantityToDelete != 0)
                            {
                                if (debug)
                                {
                                    Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                    Program.logger.WriteLineError(Program.messages.REMOTE_TOOLS_PARAMETER_ERROR + Program.messages.CANNOT_USE_PARAMS_TOGETHER, 1);
                                }
                                result = false;
                            } else {
                                // Shared-session reconnect, as in the directory methods.
                                if (!sftp.IsConnected)
                                {
                                    sftp = new Chilkat.SFtp();
                                    sftp = RemoteTools.SFtpConnect(remoteMachine, credential.UserName, credential.Password, Program.privateKey, true);
                                    sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
                                    sftp.IdleTimeoutMs = Program.linuxConnectTimeoutMs;
                                }

                                // Clears the class-level errorMessage before the removal attempt.
                                errorMessage = string.Empty;

                                // chilkat
                                result = sftp.RemoveFile(file);
                                if (!result)
                                {
                                    // Same reason extraction and lowercase comparison as in
                                    // LinuxRemoveDirectory.
                                    string controlText = Tools.Misc.GetValueFromString(sftp.LastErrorText, Program.messages.CCHILKAT_RESPONSE, ".", true);
                                    // The shell fallback runs only when the reason contains
                                    // REMOVE_FILE_INVALID_PATH and sudo is enabled. The path is
                                    // quoted with QuoteShellArgument after
                                    // REMOVE_FILE_COMMAND_EXPECT.
                                    if (controlText.ToLower().Contains(Program.messages.REMOVE_FILE_INVALID_PATH) && Program.sudoEnabled)
                                    {
                                        // forcing delete because parameter is enabled
                                        string stdout = string.Empty;
                                        int stderr = RemoteTools.LinuxExec(Program.messages.REMOVE_FILE_COMMAND_EXPECT + QuoteShellArgument(file), Program.messages.REMOVE_FILE_COMMAND_EXPECT_3, "", remoteMachine, credential, ref stdout, false);
                                        // Status 0 or -2 counts as deleted; no follow-up check
                                        // confirms that the file is gone.
                                        if ((stderr == 0 || stderr == -2))
                                        {
                                            if (debug)
                                            {
                                                Program.logger.WriteLineGreen(Program.messages.OK, false);
                                            }
                                            result = true;
                                        } else {
                                            if (debug)
                                            {
                                                Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                                Program.logger.WriteLineError(Program.messages.REMOTE_REMOVE_COULD_NOT_REMOVE_FILE + file + Program.messages.REPLY_ERROR + stdout, 1);
                                            }
                                            result = false;
                                        }
                                    }
                                    else if (debug)
                                    {
                                        // Every other SFTP failure keeps result false. The else-if
                                        // ties the logging to debug, so without debug this failure
                                        // leaves no log line.
                                        Program.logger.WriteLineRed(Program.messages.FAIL, false);
                                        if (!string.IsNullOrEmpty(controlText))
                                        {
                                            Program.logger.WriteLineError(controlText, 1);
                                        }else
                                        {
                                            Program.logger.WriteLineError(sftp.LastErrorText, 1);
                                        }
                                    }
                                }
                                else
                                {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineGreen(Program.messages.OK, false);
                                    }
                                    result = true;
                                }
                            }
                        }
                    }
                }
            } 
			
            // False on every validation failure and on any SFTP failure the shell fallback did not
            // recover.
            return result;
        }
	}
}
