/*
 * Runs shell commands on a remote Linux machine over SSH through the Chilkat library, in three
 * ways. The first is an interactive shell on a pseudo-terminal, with output cut out between echoed
 * marker lines. The second is an exec request that prints its exit status between markers and
 * checks it against success or failure code lists. The third is a plain exec that returns the
 * channel's exit status. All three share the static ssh field: each reuses it while it is
 * connected, and otherwise calls SshConnect, which builds a new instance, stores it in ssh,
 * authenticates with a private key or a password, and returns it or null. The connection always
 * goes to Program.remoteMachine with Program.credential, Program.privateKey and Program.sshPort,
 * while the remoteMachine argument is only checked for emptiness and logged; output goes to the
 * ref consoleOutput and can be stored in Program.userProperties, and a failing exit code in the
 * list-checking method can end the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Serialization;
using System.Collections.Generic;

using Tools;

namespace Evteno
{
    public partial class RemoteTools
    {

        /// <summary>
        /// Sends cmd to a login shell on a pseudo-terminal and, when waiting, collects everything
        /// printed until the output stops or the iteration limit is hit. The text between the two
        /// markers is returned in valueOutput and optionally saved as a user property. The method
        /// returns true once the command was sent, whatever exit status the command had, since this
        /// path never reads one. All logging depends on debug.
        /// </summary>
        public static bool LinuxExecPutty(string cmd, string waitForExit, string description, string processTimeout, string workingDir, string remoteMachine, NetworkCredential credential, string saveOutputToProperty, ref string consoleOutput, ref string valueOutput, bool debug = true)
        {
            bool success = false;

            remoteMachine = SetStringProperty(remoteMachine, false, false);
            saveOutputToProperty = SetStringProperty(saveOutputToProperty, false, false);
            waitForExit = SetStringProperty(waitForExit, false, false);
            description = SetStringProperty(description, true, false);
            workingDir = SetStringProperty(workingDir, false, false);

            string output = string.Empty;
            // Waiting is the default; only a string that Tools.Misc.isBool accepts can turn it
            // off.
            bool waitForExitBool = true;
            int processTimeoutInt = 0;
            int exitCode;
            string readChannelString = string.Empty;
            string logOutput = string.Empty;
            // These markers are echoed before and after the command so its own output can be cut
            // out of the shell's banner, prompt and echoed input.
            string startSepString = "Result Start -->";
            string endSepString = "<-- Result End";
            // Pseudo-terminal settings: a vt100 of 120 columns by 40 rows, with the pixel size
            // left at 0.
            string terminalType = "vt100";
            int terminalWidth = 120;
            int terminalHeight = 40;
            int terminalWidthInPixels = 0;
            int terminalHeightInPixels = 0;
            int loopCounter = 0;
            // Int32.MaxValue serves as the "no limit" value for the read loop counter.
            int exitWhileLoopCounter = Int32.MaxValue;

            if (Tools.Misc.isBool(waitForExit))
            {
                waitForExitBool = Convert.ToBoolean(waitForExit);
            }

            if (!string.IsNullOrEmpty(description))
            {
                if (debug)
                    Program.logger.WriteLineBold(Environment.NewLine + description);
            }

            if (debug)
            {
                Program.logger.WriteInfo("Running linux command: {" + cmd + "} on machine: " + remoteMachine + " {executed from putty plink protocol} - Please wait ...");
            }

            // processTimeout is the maximum number of read loop iterations. A value of "0", or any
            // non-numeric text, means no limit (Int32.MaxValue). For example, "30" stops the loop
            // after 31 passes if the output never stops arriving.
            if (Tools.Misc.isNumber(processTimeout))
            {
                processTimeoutInt = Convert.ToInt32(processTimeout);
            } else
            {
                processTimeoutInt = 0;
            }
            if (processTimeoutInt == 0)
            {
                processTimeoutInt = exitWhileLoopCounter;
            }

            // An empty machine name or an empty command fails with the same message and no
            // connection is made.
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("Example component is defined in your " + Program.tasksFileName + " file - check this file and revise it.", 1);
                }
                success = false;
            }
            else if (string.IsNullOrEmpty(cmd))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("Example component is defined in your " + Program.tasksFileName + " file - check this file and revise it.", 1);
                }
                success = false;
            }
            else
            {
                // The shared connection is reused while it is up. Otherwise SshConnect is called
                // with an idle timeout of 180000 ms (3 minutes), and debug is passed through so it
                // logs its own failures.
                if (ssh == null || !ssh.IsConnected)
                {
                    ssh = new Chilkat.Ssh();
                    // SshConnect returns null on any failure, and that null is stored in ssh, so
                    // the check below catches every failed connect.
                    ssh = RemoteTools.SshConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, Program.sshPort, 0, 180000, debug);
                }

                if (ssh == null)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError(">>>>>> Cannot create an instance of Chilkat SSH for machine: " + remoteMachine + " - Exiting ...", 1);
                    success = false;
                }
                else
                {


                    // Chilkat returns a negative channel number when the session channel cannot be
                    // opened.
                    int channelNum = ssh.OpenSessionChannel();
                    
                    if (channelNum < 0)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("FAILED", false);
                            Program.logger.WriteLineError(ssh.LastErrorText, 1);
                        }
                        success = false;
                    }
                    else
                    {

                        // The pseudo-terminal makes the shell echo the typed line back. The
                        // received text therefore holds each marker twice, once in the echoed
                        // command and once as printed output, and the extraction below takes the
                        // part after the last start marker for this reason.
                        success = ssh.SendReqPty(channelNum, terminalType, terminalWidth, terminalHeight, terminalWidthInPixels, terminalHeightInPixels);
                        if (!success)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineError(ssh.LastErrorText, 1);
                            }
                            success = false;
                        }
                        else
                        {

                            success = ssh.SendReqShell(channelNum);
                            if (!success)
                            {
                                if (debug)
                                {
                                    Program.logger.WriteLineRed("FAILED", false);
                                    Program.logger.WriteLineError(ssh.LastErrorText, 1);
                                }
                                success = false;
                            }
                            else
                            {

                                // The cd is joined with ';', so cmd still runs in the current
                                // directory if cd fails. For example, workingDir "dir" and cmd
                                // "ls" give "cd dir;ls".
                                if (!string.IsNullOrEmpty(workingDir))
                                {
                                    cmd = "cd " + workingDir + ";" + cmd;
                                }

                                // The whole line is typed into the shell, and the trailing newline
                                // makes the shell run it. For example, cmd "ls" becomes "echo
                                // 'Result Start -->';ls;echo '<-- Result End'".
                                success = ssh.ChannelSendString(channelNum, "echo '" + startSepString + "';" + cmd + ";echo '" + endSepString + "'" + Environment.NewLine, "ascii");
                                if (!success)
                                {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineRed("FAILED", false);
                                        Program.logger.WriteLineError(ssh.LastErrorText, 1);
                                    }
                                    success = false;
                                }
                                else if (!waitForExitBool)
                                {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineGreen("PASSED", false);
                                    }
                                    success = true;
                                }
                                else
                                {


                                    if (debug)
                                    {
                                        Program.logger.WriteLineGreen("PASSED", false);
                                    }


                                    // The loop ends when a poll returns -2, or when loopCounter
                                    // reaches processTimeoutInt. Other results, including the -1
                                    // error and the 2 EOF, keep it running.
                                    while (true)
                                    {

                                        //  Read whatever output is available from the shell.
                                        //  This will return when any output is available,
                                        //  or after the wait time has elapsed.  It will not necessary wait
                                        //  the full time.  When data is available it will do 
                                        //  a non-blocking read of all the available data.
                                        exitCode = ssh.ChannelReadAndPoll(channelNum, 1);
                                        

                                        //  exitStatus values:
                                        //  -2 Indicates a timeout occurred.
                                        //  -1 Another error occurred, such as a failure to send/receive, out-of-memory, etc.  Any error should be rare. 
                                        //  0  No output was ever received.  This is probable if the SSH server doesn't do any character echoing and doesn't emit any login banner text
                                        //  1  Data was read
                                        //  2  An EOF (End-Of-File) was received
                                        readChannelString = ssh.GetReceivedText(channelNum, "ansi");

                                        // output keeps the raw text with markers for the
                                        // extraction after the loop. consoleOutput gets the text
                                        // with markers removed, appended to whatever the caller
                                        // passed in.
                                        if (readChannelString != null)
                                        {
                                            output = output + readChannelString;
                                            readChannelString = readChannelString.Replace(endSepString, "").Replace(startSepString, "");
                                            consoleOutput = consoleOutput + readChannelString;
                                            
                                            if (debug)
                                            {
                                                Program.logger.WriteLineDim(readChannelString.Trim());
                                            }
                                        }

                                        // The pause between polls happens only in debug mode.
                                        if (debug)
                                        {
                                            Tools.Misc.Pause("1");
                                        }

                                        // A poll of 1 ms that times out ends the loop, so a
                                        // command that is silent for longer than the time between
                                        // polls can be cut off before the end marker arrives.
                                        if (exitCode == -2)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            // Each pass that is not a timeout counts toward the
                                            // limit. The counter is checked before it is raised,
                                            // so a limit of N allows N+1 passes.
                                            if (loopCounter >= processTimeoutInt)
                                            {
                                                if (debug)
                                                {
                                                    Program.logger.WriteLineWarning("There is no response after " + processTimeoutInt + " seconds for Linux Exec command. Possible cause: Java or standard Linux stream application flush, will not result for streams to end - if you are trying to deploy an apliaction, we recomend that you configure None-Stdout-Stdin mode for application during DEV phase (for example, -set nostdout) or the commande being send is a continous streams task.");
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                loopCounter++;
                                            }

                                        }



                                    } // while (true)

                                    try
                                    {

                                        if (debug)
                                        {
                                            Program.logger.WriteInfo("Trying to get console output string ...");
                                        }

                                        // Example: for output "...echo 'Result Start -->';ls;echo
                                        // '<-- Result End'\r\nResult Start -->\r\nfile\r\n<--
                                        // Result End\r\n", the last piece after a start marker is
                                        // "\r\nfile\r\n<-- Result End\r\n". Its first piece before
                                        // the end marker is "\r\nfile\r\n".
                                        string[] splitStart = output.Split(new string[] { startSepString }, StringSplitOptions.RemoveEmptyEntries);
                                        string[] splitEnd = splitStart[(splitStart.Length) - 1].Split(new string[] { endSepString }, StringSplitOptions.RemoveEmptyEntries);
                                        // All Environment.NewLine sequences are removed, so a
                                        // multi-line result becomes one joined line. valueOutput
                                        // is set only when this extraction succeeds.
                                        logOutput = splitEnd[0].Replace(Environment.NewLine, "");
                                        valueOutput = logOutput;
                                        if (debug)
                                        {
                                            Program.logger.WriteLineGreen("PASSED", false);
                                        }

                                    }
                                    catch (Exception e2)
                                    {
                                        if (debug)
                                        {
                                            Program.logger.WriteLineYellow("WARNING", false);
                                            Program.logger.WriteLineWarning("The reason: " + e2.Message);
                                        }
                                        logOutput = string.Empty;
                                    }

                                    // Nothing is saved when the extracted value is empty. An
                                    // existing key is removed first so that Add replaces its
                                    // value.
                                    if (!string.IsNullOrEmpty(saveOutputToProperty) && !string.IsNullOrEmpty(logOutput))
                                    {
                                        if (debug)
                                        {
                                            Program.logger.WriteInfo("Trying to save console output string to '" + saveOutputToProperty + "' property ...");
                                        }

                                        try
                                        {

                                            if (Program.userProperties.ContainsKey(saveOutputToProperty))
                                            {
                                                Program.userProperties.Remove(saveOutputToProperty);
                                            }

                                            Program.userProperties.Add(saveOutputToProperty, logOutput);
                                            if (debug)
                                            {
                                                Program.logger.WriteLineGreen("PASSED", false);
                                            }
                                        }
                                        catch (Exception ex2)
                                        {
                                            if (debug)
                                            {
                                                Program.logger.WriteLineYellow("WARNING", false);
                                                Program.logger.WriteLineWarning("Unable to save data to " + saveOutputToProperty + " property. The reason: " + ex2.Message);
                                            }
                                        }
                                    }

                                    // Only this waiting path disconnects. The next call then sees
                                    // IsConnected as false and connects again.
                                    ssh.Disconnect();

                                    success = true;
                                }

                            }
                        }
                    }

                }
            }

            return success;
        }

        /// <summary>
        /// Runs cmd as an exec request, optionally with sudo prefixes and a working directory. It
        /// reads the output and the exit status printed after the command, then decides success
        /// from failureOnExitCode, successOnExitCode or a non-zero code. A failure either returns
        /// false (when Program.condition is set), ends the process, or is logged and ignored. All
        /// other completed runs return true.
        /// </summary>
        public static bool LinuxExec(string cmd, string failureOnExitCode, string successOnExitCode, string waitForExit, string description, string processTimeout, string workingDir, string remoteMachine, NetworkCredential credential, string saveOutputToProperty, ref string consoleOutput)
        {

            bool success = false;
            bool exitCodeFailBool = false;

            remoteMachine = SetStringProperty(remoteMachine, false, false);
            saveOutputToProperty = SetStringProperty(saveOutputToProperty, false, false);
            waitForExit = SetStringProperty(waitForExit, false, false);
            description = SetStringProperty(description, true, false);
            workingDir = SetStringProperty(workingDir, false, false);
            failureOnExitCode = SetStringProperty(failureOnExitCode, false, false);
            successOnExitCode = SetStringProperty(successOnExitCode, false, false);
            processTimeout = SetStringProperty(processTimeout, false, false);
            // remoteCommand keeps the command before any sudo or cd prefix. It is used in log
            // messages and error messages, and as the fallback when the command is not split.
            string remoteCommand = SetStringProperty(cmd, true, false);

            cmd = SetStringProperty(cmd, true, false);

            // Prefixing is skipped when the lower-cased command already starts with the trimmed
            // prefix. For example, with sudoCommand "sudo ", "sudo ls" is left unchanged.
            if ((!string.IsNullOrEmpty(Program.sudoCommand)) && (!cmd.ToLower().StartsWith(Program.sudoCommand.Trim())))
            {

                try
                {

                    // The command is split after each ';', '&&', '||' or lone '&', and each part
                    // gets its own prefix, because sudo applies to a single command only, and
                    // keeps its separator. For example, with
                    // sudoCommand "sudo ", "a;b" becomes "sudo a;sudo b" and "a && b" becomes
                    // "sudo a &&sudo  b", so b still runs only after a succeeds. The '&' of a
                    // redirect such as "2>&1" does not split.
                    string[] lines = System.Text.RegularExpressions.Regex.Split(cmd, @"(?<=;|&&|\|\||[^<>&]&(?![>&]))").Where(s => s.Trim(' ', ';').Length > 0).ToArray();
                    // The Where filter drops pieces that are only spaces or ';'. For example, "a;"
                    // splits to "a;" and "", leaves one part, and takes the single-prefix branch.
                    if (lines.Length > 1)
                    {
                        cmd = string.Empty;
                        foreach (string s in lines)
                        {
                            cmd += Program.sudoCommand + s;
                        }
                        // Removes a ';' left after the last part.
                        if (cmd[cmd.Length - 1] == ';') cmd = cmd.Remove(cmd.Length - 1);

                    }
                    else
                    {
                        // A single part gets the prefix once, in front of the untouched command.
                        cmd = Program.sudoCommand + remoteCommand;
                    }
                }
                catch (Exception)
                {
                    // If splitting or joining throws, the command is prefixed once as a whole.
                    cmd = Program.sudoCommand + remoteCommand;
                }

            }

            int exitCodeNum = 0;
            int exitCodeNumFail = 0;
            int exitCodeNumOk = 0;
            int loopCounter = 0;
            int exitWhileLoopCounter = Int32.MaxValue;
            // delay holds the poll result code, not a time.
            int delay = 100;
            bool waitForExitBool = true;
            int processTimeoutInt = 0;
            string readChannelString = string.Empty;
            string resultMarkStart = "__RStart__";
            // numberResult stays empty until a received chunk yields the text between the result
            // markers.
            string numberResult = string.Empty;

            if (Tools.Misc.isBool(waitForExit))
            {
                waitForExitBool = Convert.ToBoolean(waitForExit);
            }

            if (Tools.Misc.isNumber(processTimeout))
            {
                processTimeoutInt = Convert.ToInt32(processTimeout);
            } else
            {
                processTimeoutInt = 0;
            }
            // The same rule as in LinuxExecPutty applies: zero or non-numeric means a loop limit
            // of Int32.MaxValue.
            if (processTimeoutInt == 0)
            {
                processTimeoutInt = exitWhileLoopCounter;
            }

            if (!string.IsNullOrEmpty(description))
            {
                Program.logger.WriteLineBold(Environment.NewLine + description);
            }

            Program.logger.WriteInfo("Running linux command: {" + remoteCommand + "} on machine: " + remoteMachine + " - Please wait ...");

            // Each check below fails without connecting. Only one of failureOnExitCode and
            // successOnExitCode may be set.
            if (string.IsNullOrEmpty(remoteMachine))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("Example component is defined in your " + Program.tasksFileName + " file - check this file and revise it.", 1);
                success = false;
            }
            else if (string.IsNullOrEmpty(cmd))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("Example component is defined in your " + Program.tasksFileName + " file - check this file and revise it.", 1);
                success = false;
            }
            else if ((!string.IsNullOrEmpty(successOnExitCode)) && (!string.IsNullOrEmpty(failureOnExitCode)))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("The combination of 'failureOnExitCode' and 'successOnExitCode' is set in your tasks file - choose to clause success or failure - check this file and revise it.", 1);
                success = false;
            }
            else
            {
                // SshConnect gets debug false here, so it logs nothing itself, and an idle timeout
                // of 0, which makes it use 120000 ms. A null result is reported just below.
                if (ssh == null || !ssh.IsConnected)
                {
                    ssh = new Chilkat.Ssh();
                    ssh = RemoteTools.SshConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, Program.sshPort, 0, 0, false);
                }

                if (ssh == null)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError(">>>>>> Cannot create an instance of Chilkat SSH for machine: " + remoteMachine + " - Exiting ...", 1);
                    success = false;
                }
                else
                {

                    int channelNum = ssh.OpenSessionChannel();

                    if (channelNum < 0)
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError(ssh.LastErrorText, 1);
                        success = false;
                    }
                    else
                    {

                        // The cd is added after the sudo prefixes, so it runs without sudo. For
                        // example, "sudo ls" with workingDir "dir" becomes "cd dir;sudo ls".
                        if (!string.IsNullOrEmpty(workingDir))
                        {
                            cmd = "cd " + workingDir + ";" + cmd;
                        }

                        // After the command, the marker followed by the value of $? and the end
                        // marker are printed. $? is read right after cmd, so it is the exit status
                        // of the last part of cmd. That number is then pulled out from between the
                        // two markers.
                        success = ssh.SendReqExec(channelNum, cmd + ";echo " + resultMarkStart + "$?;echo __REnd__");
                        if (!success)
                        {
                            Program.logger.WriteLineRed("FAILED", false);
                            Program.logger.WriteLineError(ssh.LastErrorText, 1);
                            success = false;
                        }
                        else if (!waitForExitBool)
                        {
                            Program.logger.WriteLineGreen("PASSED", false);
                            success = true;
                        }
                        else
                        {

                            Program.logger.WriteLineGreen("PASSED", false);
                            loopCounter = 0;
                            
                            // The loop ends when a poll returns -2, when the iteration limit is
                            // reached, or on the first non-null chunk that arrives after
                            // numberResult was found.
                            while (true)
                            {

                                //  Read whatever output is available from the shell.
                                //  This will return when any output is available,
                                //  or after the wait time has elapsed.  It will not necessary wait
                                //  the full time.  When data is available it will do 
                                //  a non-blocking read of all the available data.
                                delay = ssh.ChannelReadAndPoll(channelNum, 1);
                                

                                readChannelString = ssh.GetReceivedText(channelNum, "ansi");

                                if (readChannelString != null)
                                {
                                    // Until the status is found, each chunk is searched for it.
                                    // The marker and the number are removed from the chunk before
                                    // it is appended to consoleOutput, but the "__REnd__" text can
                                    // remain. A chunk arriving after the status is found ends the
                                    // loop without being appended or logged.
                                    if (string.IsNullOrEmpty(numberResult))
                                    {
                                        numberResult = Tools.Misc.GetValueFromString(readChannelString, resultMarkStart, "__REnd__", false);
                                        readChannelString = readChannelString.Replace(resultMarkStart + numberResult, "");
                                        consoleOutput = consoleOutput + readChannelString;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                    Program.logger.WriteLineDim(readChannelString.Trim());
                                }

                                // Unlike LinuxExecPutty, this pause runs on every pass, whatever
                                // the debug setting.
                                Tools.Misc.Pause("1");

                                if (delay == -2)
                                {
                                    break;
                                }
                                else
                                {
                                    if (loopCounter >= processTimeoutInt)
                                    {
                                        Program.logger.WriteLineWarning("There is no response after " + processTimeoutInt + " seconds for Linux Exec command. Possible cause: Java or standard Linux stream application flush will not result in the streams to end - if you are trying to deploy an application, we recommend that you configure the None-Stdout-Stdin mode for the application during the DEV phase (for example, -set nostdout) or the task being configured is a continuous streams task.");
                                        break;
                                    }
                                    else
                                    {
                                        loopCounter++;
                                    }

                                }

                            } //while (true)

                            // The saved value is the whole consoleOutput, including any text the
                            // caller passed in, with both markers removed. It is saved even when
                            // that value is empty.
                            if (!string.IsNullOrEmpty(saveOutputToProperty))
                            {

                                Program.logger.WriteInfo("Trying to save console output string to '" + saveOutputToProperty + "' property ...");

                                try
                                {
                                    if (Program.userProperties.ContainsKey(saveOutputToProperty))
                                    {
                                        Program.userProperties.Remove(saveOutputToProperty);
                                    }
                                    Program.userProperties.Add(saveOutputToProperty, consoleOutput.Replace("__RStart__", "").Replace("__REnd__", ""));
                                    Program.logger.WriteLineGreen("PASSED", false);
                                }
                                catch (Exception ex2)
                                {
                                    Program.logger.WriteLineYellow("WARNING", false);
                                    Program.logger.WriteLineWarning("Unable to save data to " + saveOutputToProperty + " property. The reason: " + ex2.Message);
                                }

                            }

                            // If the status never arrived, or is not numeric, exitCodeNum stays 0
                            // and is treated as success below.
                            if (!string.IsNullOrEmpty(numberResult) && Tools.Misc.isNumber(numberResult))
                            {
                                exitCodeNum = Convert.ToInt32(numberResult);
                            }
                            if (exitCodeNum == 0)
                            {
                                Program.logger.WriteLineDim("The exit code: " + exitCodeNum);
                            }
                            else
                            {
                                Program.logger.WriteLineWarning("The exit code: " + exitCodeNum);
                            }
                            // 137 is the shell status for a process ended by signal 9 (128+9). It
                            // marks a failure before the code lists are checked, so even a code
                            // listed in successOnExitCode cannot turn it into success.
                            if (exitCodeNum == 137)
                            {
                                Program.logger.WriteLineError("Outside kill signal detected for machine: " + remoteMachine + ". Terminating ...", 1);
                                exitCodeFailBool = true;
                            }

                            // With a failure list, only listed codes fail. Any other non-zero code
                            // passes, because the check at the end of these rules needs both lists
                            // to be empty.
                            if (!string.IsNullOrEmpty(failureOnExitCode) && !exitCodeFailBool)
                            {

                                string[] lines = failureOnExitCode.Split(',');
                                foreach (string s in lines)
                                {
                                    if (Tools.Misc.isNumber(s))
                                    {
                                        exitCodeNumFail = Convert.ToInt32(s);
                                    }
                                    // A non-numeric entry is compared using the last parsed value,
                                    // or 0 before any. For example, with "x,3" an exit code of 0
                                    // matches on "x" and fails.
                                    if (exitCodeNumFail == exitCodeNum)
                                    {
                                        Program.logger.WriteLineErrorWithoutExit("ERROR --> Command: " + remoteCommand + " failed, returning error code: " + exitCodeNum);
                                        exitCodeFailBool = true;
                                    }
                                }

                            }
                            // With a success list, only listed codes pass, and 0 passes only if it
                            // is listed. For example, with "1,2" an exit code of 2 passes with a
                            // message, and an exit code of 0 fails.
                            if (!string.IsNullOrEmpty(successOnExitCode) && !exitCodeFailBool)
                            {

                                string[] lines = successOnExitCode.Split(',');
                                bool returnVal = false;


                                foreach (string s in lines)
                                {
                                    if (Tools.Misc.isNumber(s))
                                    {
                                        // A numeric string that Convert.ToInt32 cannot take, such
                                        // as one out of the Int32 range, is skipped, and the
                                        // previous value stays in exitCodeNumOk.
                                        try
                                        {
                                            exitCodeNumOk = Convert.ToInt32(s);
                                        }
                                        catch (Exception)
                                        {

                                        }

                                    }



                                    if (exitCodeNumOk == exitCodeNum)
                                    {
                                        Program.logger.WriteLineSuccess(" WARNING ---> Command: " + remoteCommand + " completed successfully with exit code: " + exitCodeNum + " and it is listed in success keyword - this is a specific application behavior - ignore the ERROR message and the above warning when is indicated as such");
                                        returnVal = true;
                                    }

                                }

                                if (!returnVal)
                                {
                                    Program.logger.WriteLineErrorWithoutExit("ERROR --> Command: " + remoteCommand + " failed, returning some error code(s): " + exitCodeNum);
                                    exitCodeFailBool = true;
                                }
                            }
                            // When neither list is set, any non-zero code other than those already
                            // failed counts as a failure.
                            if ((string.IsNullOrEmpty(successOnExitCode)) && (string.IsNullOrEmpty(failureOnExitCode)) && (exitCodeNum != 0) && !exitCodeFailBool)
                            {
                                Program.logger.WriteLineErrorWithoutExit("ERROR --> Command: " + remoteCommand + " failed, returning error code: " + exitCodeNum);
                                exitCodeFailBool = true;
                            }
                            // Three outcomes are possible. When a condition is being evaluated,
                            // the code is handed back and false is returned. Otherwise the process
                            // exits, unless ignoreExitOnError is set, in which case the method
                            // continues.
                            if (exitCodeFailBool)
                            {
                                if (!string.IsNullOrEmpty(Program.condition))
                                {
                                    // Program.conditionResult receives the remote exit code as
                                    // text for the condition logic.
                                    Program.conditionResult = exitCodeNum.ToString();
                                    return false;
                                }
                                else
                                {
                                    if (!Program.ignoreExitOnError)
                                    { 
                                        if (Program.debug)
                                        {
                                            Tools.Misc.DebugPause();
                                        }
                                        // This ends the whole local program, using the remote
                                        // command's exit code as its own exit code.
                                        Environment.Exit(exitCodeNum);
                                    }
                                    else
                                    {
                                        Program.logger.WriteLineGreen("WARNING: You have configured settings to be ignored - continue on error is in effect", false);
                                    }
                                    
                                }
                            }

                            // The method reaches true on every path that is not ended above,
                            // including an ignored failure.
                            success = true;

                        }

                    }

                    
                }

            }
            
            return success;

        }

        /// <summary>
        /// Creates a new Chilkat.Ssh, stores it in the static ssh field, connects it and
        /// authenticates it. The connected instance is returned, or null if connecting, key loading
        /// or authentication fails. Callers assign the result back to ssh, so a failure leaves ssh
        /// null.
        /// </summary>
        public static Chilkat.Ssh SshConnect(string remoteMachine, string userName, string userPassword, string privateKey, int port, int linuxConnectTimeoutMs = 0, int idleTimeoutMs=0, bool debug = true)
        {

            bool success = false;

            remoteMachine = SetStringProperty(remoteMachine, false, false);
            userName = SetStringProperty(userName, false, false);
            userPassword = SetStringProperty(userPassword, false, false);
            privateKey = SetStringProperty(privateKey, false, false);



            // The shared instance is replaced before any check, so any earlier connection object
            // is dropped even if this attempt fails.
            ssh = new Chilkat.Ssh();
            string keyError = string.Empty;


            // An empty machine name ends the process with exit code 1, even when debug is false.
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("Example component is defined in your " + Program.tasksFileName + " file - check this file and revise it.", 1);
                }
                System.Environment.Exit(1);
            }
            
            success = ssh.UnlockComponent(Program.chikatUnlockComponent);
            

            // A zero argument means "use the defaults": Program.linuxConnectTimeoutMs for the
            // connect timeout, and 120000 ms (2 minutes) for the idle timeout.
            if (linuxConnectTimeoutMs == 0)
            {
                ssh.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
            }
            else
            {
                ssh.ConnectTimeoutMs = linuxConnectTimeoutMs;
            }


            if (idleTimeoutMs == 0)
            {
                ssh.IdleTimeoutMs = 120000;
            }
            else
            {
                ssh.IdleTimeoutMs = idleTimeoutMs;
            }
            ssh.SocksPort = port;
            // The connection always uses Program.sshPort.
            success = ssh.Connect(remoteMachine, Program.sshPort);

            // A non-zero ChannelOpenFailCode is treated as a failure before the Connect result is
            // even looked at.
            if(ssh.ChannelOpenFailCode != 0)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("SSH connection to " + remoteMachine + " failed. Reason: " + ssh.ChannelOpenFailReason, 1);
                }
                return null;
            }

            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("SSH connection to " + remoteMachine + " failed. Check your hostname, username and password. The connection trying to be established on port: " + Program.sshPort, 1);
                }
                return null;
            }

            Chilkat.SshKey sshKey = new Chilkat.SshKey();
            // A private key, when given, is used instead of the password.
            if (!string.IsNullOrEmpty(privateKey))
            {
                //
                //  If the private key is in PuTTY .ppk format, the application will need to convert.  
                //  (Chilkat does not yet have the ability to decrypt .ppk files.)
                //  To convert, use PuTTYGen's menu options to convert to OpenSSH format which is unencrypted PEM.
                //  Go to the Conversion menu > Export OpenSSH key.
                //

                string privateKeyLoaded = sshKey.LoadText(privateKey);
                // LoadText returns null when the key cannot be read. The logged message is the
                // part of the error text between "KeyPath:" and "LastMethodSuccess:". If that part
                // is empty, "Converting error" is used, unless the text contains
                // DHE-BIT-LENGTH-ERR, in which case the full error text is printed.
                if (privateKeyLoaded == null)
                {
                    if (debug)
                    {
                        keyError = Tools.Misc.GetValueFromString(sshKey.LastErrorText, "KeyPath:", "LastMethodSuccess:", true);
                        Program.logger.WriteLineRed("FAILED", false);
                        if ((string.IsNullOrEmpty(keyError)) && (!sshKey.LastErrorText.Contains("DHE-BIT-LENGTH-ERR")))
                        {
                            keyError = "Converting error";
                        }
                        if (!string.IsNullOrEmpty(keyError))
                        {
                            Program.logger.WriteLineError(keyError, 1);
                        }
                        else
                        {
                            Program.logger.WriteLineError(sshKey.LastErrorText, 1);
                        }
                    }
                    return null;
                }
                // The loaded text must be an OpenSSH private key. Its error message is taken
                // between "IV:" and "LastMethodSuccess:", or the full text is printed.
                success = sshKey.FromOpenSshPrivateKey(privateKeyLoaded);
                if (!success)
                {
                    if (debug)
                    {
                        keyError = Tools.Misc.GetValueFromString(sshKey.LastErrorText, "IV:", "LastMethodSuccess:", true);
                        Program.logger.WriteLineRed("FAILED", false);
                        if (!string.IsNullOrEmpty(keyError))
                        {
                            Program.logger.WriteLineError(keyError, 1);
                        }
                        else
                        {
                            Program.logger.WriteLineError(sshKey.LastErrorText, 1);
                        }
                    }
                    return null;
                }

                success = ssh.AuthenticatePk(userName, sshKey);
            }
            else
            {
                success = ssh.AuthenticatePw(userName, userPassword);
            }

            if (!success)
            {
                // Two known error tags get their own explanation. Any other failure logs the part
                // of sshKey.LastErrorText between "version" and "OpenSSH_version", or the whole
                // text.
                if (ssh.LastErrorText.Contains("ENCRYPTED_PRIVATE_KEY"))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError("Your private key is encrypted. Try to use 'Load Text' method to load encrypted private keys, or to convert your key to unencrypted format.", 1);
                    }
                    return null;
                }
                else if (ssh.LastErrorText.Contains("CK_CKR_ARGUMENTS_BAD"))
                { 
                    if (debug)
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError("An inconsistent DH prime size is detected. Your key is inconsistent with your Chilkat DH primes. Use only the SSH key library that Chilkat provides.", 1);
                    }
                    return null;
                }
                else
                {
                    if (debug)
                    {
                        keyError = Tools.Misc.GetValueFromString(sshKey.LastErrorText, "version", "OpenSSH_version", true);
                        Program.logger.WriteLineRed("FAILED", false);
                        if (!string.IsNullOrEmpty(keyError))
                        {
                            Program.logger.WriteLineError(keyError, 1);
                        }
                        else
                        {
                            Program.logger.WriteLineError(sshKey.LastErrorText, 1);
                        }
                    }
                    return null;
                }
            }

            // The same instance is also held in ssh, so returning it and storing it are the same
            // object.
            return ssh;

        }

        /// <summary>
        /// Runs cmd once and returns its exit status. It returns -1 for a missing machine, a failed
        /// channel or a failed request, and -99 if opening the channel throws. A failed poll (-1)
        /// is passed back as is. consoleOutput is replaced, not appended.
        /// </summary>
        public static int LinuxExec(string cmd, string waitForExit, string workingDir, string remoteMachine, NetworkCredential credential, ref string consoleOutput, bool debug = true)
        {

            bool success = false;

            remoteMachine = SetStringProperty(remoteMachine, false, false);
            waitForExit = SetStringProperty(waitForExit, false, false);
            workingDir = SetStringProperty(workingDir, false, false);
            cmd = SetStringProperty(cmd, true, false);

            // The prefix is added once, without splitting. For example, with "sudo ", "a;b"
            // becomes "sudo a;b", so only a runs under sudo.
            if ((!string.IsNullOrEmpty(Program.sudoCommand)) && (!cmd.ToLower().StartsWith(Program.sudoCommand.Trim())))
            {
                cmd = Program.sudoCommand + cmd;
            }

            int exitCodeNum = 0;
            bool waitForExitBool = true;
            int exitCode = 0;
            string returnString = string.Empty;

            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("Example component is defined in your " + Program.tasksFileName + " file - check this file and revise it.", 1);
                }
                return -1;
            }
            
            // Besides a missing or disconnected instance, a recorded channel-open failure also
            // forces a new connection.
            if (ssh == null || !ssh.IsConnected || ssh.ChannelOpenFailCode != 0)
            {
                ssh = new Chilkat.Ssh();
                ssh = RemoteTools.SshConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, Program.sshPort, 0, 0, debug);
            }

            int channelNum;
            try
            {
                // If SshConnect failed, ssh is null here and this call throws. That exception is
                // caught below and gives -99.
                channelNum = ssh.OpenSessionChannel();
                if (channelNum < 0)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError(ssh.LastErrorText, 1);
                    }
                    return -1;
                }
            }
            catch (Exception e3)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("Fatal error: " + e3.Message, 1);
                }
                return -99;
            }

            if (!string.IsNullOrEmpty(workingDir))
            {
                cmd = "cd " + workingDir + ";" + cmd;
            }

            // No markers are added; the exit status comes from the channel itself after it closes.
            success = ssh.SendReqExec(channelNum, cmd);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError(ssh.LastErrorText, 1);
                }
                return -1;
            }

            // The first wait is up to 2000 ms.
            int waitTimeoutMs = 2000;
            // Waits for the first output. An error is returned as the status; -2 (no output came)
            // goes on to read the exit status of a command that prints nothing.
            exitCode = ssh.ChannelReadAndPoll(channelNum, waitTimeoutMs);
            if (exitCode == -1)
            {
                // Close the channel (which is the SSH terminal session started above)
                success = ssh.ChannelSendClose(channelNum);
                return exitCode;
            }

            // The remote end closes the channel when the command ends.

            // Therefore, the ChannelReceiveToClose method can be called to wait for and receive
            // the channel close.  Note: ChannelReceiveToClose method will automatically acknowledge
            // close channels as they arrive and the ChannelReceiveToClose method returns when there are
            // no unclosed channels.

            if (waitForExitBool)
            {
                // The exit status and text are read only after the remote end has closed the
                // channel. Before that the status is not final. waitForExitBool is never changed
                // from true here, so this block always runs.
                success = ssh.ChannelReceiveToClose(channelNum);
                // Because the status is read after the channel closes, it is the final status of
                // the command. The received text is read only here, as one block.
                exitCodeNum = ssh.GetChannelExitStatus(channelNum);
                returnString = ssh.GetReceivedText(channelNum, "ansi");
            }

            // Close the channel (which is the SSH terminal session started above)
            success = ssh.ChannelSendClose(channelNum);

            // Any non-zero status is logged as FAILED, together with the output.
            if (debug)
            {
                if (exitCodeNum != 0)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineDim(returnString);
                }
                else
                {
                    Program.logger.WriteLineGreen("PASSED", false);
                    Program.logger.WriteLineDim(returnString);
                }
            }

            // The connection is left open for the next call; only the channel was closed.
            consoleOutput = returnString;

            return exitCodeNum;

        }


    }
}
