using System;
using System.IO;
using System.Management;
using System.Net;
using System.Threading;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// This mark is written after the command's own output. It is looked up from the end, so
        /// the same text printed earlier by the command does not cut the output short.
        /// </summary>
        private const string ExecExitCodeMark = "__ExitCode__";

        /// <summary>
        /// Runs shell through cmd.exe on a Windows machine with WMI Win32_Process.Create. Its
        /// output and exit code go to a file there (logFileName, or a temporary one in the Windows
        /// Temp folder) that is read back through the machine's share. waitForExit "false" returns
        /// 0 once the process is started; processTimeout is in seconds, empty or 0 for no limit.
        /// Returns the exit code, the ReturnValue of Create when that fails, or 1 when WMI fails.
        /// </summary>
        public static int Exec(string shell, string workingDir, string failureOnExitCode, string successOnExitCode, string logFileName, string description, string waitForExit, string processTimeout, ManagementScope manScope, string remoteMachine, NetworkCredential credential, string saveOutputToProperty, ref string output, bool debug = true)
        {
            shell = SetStringProperty(shell, true, false);
            workingDir = SetStringProperty(workingDir, false, false);
            failureOnExitCode = SetStringProperty(failureOnExitCode, false, false);
            successOnExitCode = SetStringProperty(successOnExitCode, false, false);
            logFileName = SetStringProperty(logFileName, false, false);
            description = SetStringProperty(description, true, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            saveOutputToProperty = SetStringProperty(saveOutputToProperty, false, false);

            bool wait;
            // An empty or non-boolean waitForExit means wait.
            if (!bool.TryParse(SetStringProperty(waitForExit, false, false), out wait))
            {
                wait = true;
            }
            int timeout;
            // A failed parse leaves 0, and any value of 0 or below means no time limit.
            int.TryParse(SetStringProperty(processTimeout, false, false), out timeout);

            if (debug)
            {
                if (!string.IsNullOrEmpty(description))
                {
                    Program.logger.WriteLineBold(Environment.NewLine + description);
                }
                Program.logger.WriteInfo("Running windows command: {" + shell + "} on machine: " + remoteMachine + " - Please wait ...");
            }

            if (string.IsNullOrEmpty(shell) || string.IsNullOrEmpty(remoteMachine))
            {
                return ExecFailure("No command or remote machine is given - check your " + Program.tasksFileName + " file and revise it.", 1, debug);
            }
            // ExecFailed reads only the failure list when both lists are set, so giving both is
            // refused here rather than having one silently ignored.
            if (!string.IsNullOrEmpty(failureOnExitCode) && !string.IsNullOrEmpty(successOnExitCode))
            {
                return ExecFailure("The combination of 'failureOnExitCode' and 'successOnExitCode' is set in your tasks file - choose to clause success or failure - check this file and revise it.", 1, debug);
            }

            // The file as the remote cmd.exe writes it and as this side reads it through the share.
            string tempName = "evteno_" + Guid.NewGuid().ToString("N") + ".log";
            string outFile = string.IsNullOrEmpty(logFileName) ? @"%SystemRoot%\Temp\" + tempName : logFileName;
            // The share path must name the same file as outFile. A drive path maps to the
            // administrative share, e.g. "D:\logs\a.log" on host "srv" becomes
            // "\\srv\D$\logs\a.log". %SystemRoot%\Temp is ADMIN$\Temp. logFileName must therefore
            // be an absolute path on the remote machine.
            string shareFile = @"\\" + remoteMachine + @"\" + (string.IsNullOrEmpty(logFileName) ? @"ADMIN$\Temp\" + tempName : logFileName.Replace(":", "$"));

            // The inner cmd.exe runs the command as given; the outer one then appends its exit code
            // (call expands %errorlevel% only after the inner one has ended).
            string commandLine = "cmd.exe /c cmd.exe /c \"" + shell + "\" > \"" + outFile + "\" 2>&1 & call echo " + ExecExitCodeMark + "%^errorlevel% >> \"" + outFile + "\"";

            int exitCode = 0;
            try
            {
                uint processId;
                using (ManagementClass process = new ManagementClass(manScope, new ManagementPath("Win32_Process"), null))
                {
                    ManagementBaseObject inParams = process.GetMethodParameters("Create");
                    inParams["CommandLine"] = commandLine;
                    // Null leaves the start directory to Create's default.
                    inParams["CurrentDirectory"] = string.IsNullOrEmpty(workingDir) ? null : workingDir;
                    ManagementBaseObject outParams = process.InvokeMethod("Create", inParams, null);
                    int returnValue = Convert.ToInt32(outParams["ReturnValue"]);
                    // A non-zero ReturnValue of Create becomes the returned exit code.
                    if (returnValue != 0)
                    {
                        return ExecFailure("Win32_Process.Create failed on machine: " + remoteMachine + " with return value: " + returnValue, returnValue, debug);
                    }
                    processId = Convert.ToUInt32(outParams["ProcessId"]);
                }

                // Without waiting, the output file is neither read nor deleted, and output keeps
                // the value it came in with.
                if (!wait)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineGreen("PASSED", false);
                    }
                    return 0;
                }

                // The process id is polled once a second until WMI no longer lists it.
                ObjectQuery query = new ObjectQuery("SELECT ProcessId FROM Win32_Process WHERE ProcessId = " + processId);
                DateTime started = DateTime.Now;
                while (true)
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(manScope, query))
                    {
                        if (searcher.Get().Count == 0)
                        {
                            break;
                        }
                    }
                    // On timeout the command is left running, 0 is returned and no output is read.
                    if (timeout > 0 && (DateTime.Now - started).TotalSeconds >= timeout)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineWarning("There is no response after " + timeout + " seconds for Windows Exec command: {" + shell + "}; it is left running.");
                        }
                        return 0;
                    }
                    Thread.Sleep(1000);
                }

                string text;
                // The connection carries the credential for reading the share file and is dropped
                // once the read is done.
                using (new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
                {
                    text = File.ReadAllText(shareFile);
                    // Only the generated temporary file is deleted. A logFileName given by the
                    // caller is kept.
                    if (string.IsNullOrEmpty(logFileName))
                    {
                        File.Delete(shareFile);
                    }
                }
                int mark = text.LastIndexOf(ExecExitCodeMark, StringComparison.Ordinal);
                // Without the mark the exit code stays 0. For example, "hello\r\n__ExitCode__2
                // \r\n" gives exit code 2 and the output "hello\r\n".
                if (mark >= 0)
                {
                    int.TryParse(text.Substring(mark + ExecExitCodeMark.Length).Trim(), out exitCode);
                    text = text.Substring(0, mark);
                }
                output = text;
            }
            catch (Exception ex)
            {
                // WMI and share errors always return 1, whatever the command itself did.
                return ExecFailure("Unable to run the command on machine: " + remoteMachine + " through WMI: " + ex.Message, 1, debug);
            }

            if (debug)
            {
                Program.logger.WriteLineDim(output.Trim());
            }

            if (!string.IsNullOrEmpty(saveOutputToProperty))
            {
                Program.userProperties[saveOutputToProperty] = output;
            }

            if (ExecFailed(exitCode, failureOnExitCode, successOnExitCode))
            {
                return ExecFailure("Command: " + shell + " failed, returning error code: " + exitCode, exitCode, debug);
            }
            if (debug)
            {
                Program.logger.WriteLineGreen("PASSED", false);
            }
            return exitCode;
        }

        /// <summary>
        /// A failure list ("1,2") fails only the codes it names; a success list fails every code
        /// it does not name; without a list any non-zero code fails.
        /// </summary>
        internal static bool ExecFailed(int exitCode, string failureOnExitCode, string successOnExitCode)
        {
            if (!string.IsNullOrEmpty(failureOnExitCode))
            {
                // Codes are compared as text after trimming. With "1, 2", exit code 2 fails and 3
                // passes, while "01" never matches 1.
                return Array.Exists(failureOnExitCode.Split(','), s => s.Trim() == exitCode.ToString());
            }
            if (!string.IsNullOrEmpty(successOnExitCode))
            {
                return !Array.Exists(successOnExitCode.Split(','), s => s.Trim() == exitCode.ToString());
            }
            return exitCode != 0;
        }

        /// <summary>
        /// Logs only when debug is set and returns the given code unchanged.
        /// </summary>
        private static int ExecFailure(string message, int exitCode, bool debug)
        {
            if (debug)
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError(message, exitCode);
            }
            return exitCode;
        }
    }
}
