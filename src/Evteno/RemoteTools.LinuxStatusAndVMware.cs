/*
 * Stops or restarts Linux servers over SSH, checks whether a Linux machine answers on the SSH
 * port, and deletes, renames, powers and snapshots virtual machines, and records a jump label for
 * the task run. Each public method normalizes its string inputs with Tools.Misc.SetStringProperty,
 * rejects missing required values with a red status line and an error, and reports progress
 * through Program.logger. The virtual machine methods prefix and suffix the API endpoint the same
 * way, then store server, user and password in the static connectionSettings of the matching
 * VirtualMachineTool type just before calling it. VMDelete, and VMSnapshot for its delete action,
 * first call VMPower to switch the machine off and carry on whatever that returns. Goto works only
 * on the shared Program.userProperties dictionary.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using System.Management;
using System.Data.Odbc;
using MySql.Data.MySqlClient;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Microsoft.VisualBasic;
using System.Security.Cryptography.X509Certificates;
using VimApi;
using Chilkat;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Static, so every caller of this partial class shares one instance; it starts as an empty
        /// credential.
        /// </summary>
        private static NetworkCredential currentCredential = new NetworkCredential();
        private static long downloadCountBytes = 0;
        /// <summary>
        /// 1048576 bytes is 1024 × 1024.
        /// </summary>
        private static long downloadByteSplitSize = 1048576;
        private static long downloadFileSize = 0;
        private static string streamFileLog = string.Empty;

        /// <summary>
        /// Shared, static SFTP and SSH objects created once for the type; LinuxMachineStatus
        /// declares its own local sftp instead of using this one.
        /// </summary>
        public static SFtp sftp = new SFtp();
        public static Ssh ssh = new Ssh();
		
        /// <summary>
        /// Public and static, so its text is visible to every caller and is not tied to any one
        /// call; it starts empty.
        /// </summary>
        public static string errorMessage = string.Empty;

        /// <summary>
        /// Stops or restarts a Linux server in two SSH steps: first the service command, then the
        /// operating system command. Returns true when the final exit code is 0, or -1 from the
        /// operating system command itself. Returns false when an input is empty or the action is
        /// neither shutdown nor restart.
        /// </summary>
        public static bool LinuxOperatingSystem(string action, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            // Both inputs are normalized before any check, so the empty checks and comparisons
            // below see the normalized values.
            remoteMachine = Tools.Misc.SetStringProperty(remoteMachine, false, false);
            action = Tools.Misc.SetStringProperty(action, false, false);
            // Starts at 0 but is always overwritten by LinuxExec once validation passes, since one
            // of the two action branches then runs.
            int exitCode = 0;
            NetworkCredential remoteCredential = credential;
            string exitMessage = string.Empty;
            string returnMessage = string.Empty;
            string command = string.Empty;

            if (debug == true)
            {
                Program.logger.WriteInfo(Resources.Errors.RemoteTools_OperatingSystemAction);
            }

            // Checks run in order: empty action, then empty machine, then an action that is
            // neither of the two allowed values; the first one that fails returns false.
            if (string.IsNullOrEmpty(action))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_OperatingSystemActionIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.TheParameter + Program.tasksFileName + Resources.Errors.RemoteTools_OperatingSystemActionEmpty, 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_OperatingSystemRemoteMachineEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.TheParameter + Program.tasksFileName + Resources.Errors.RemoteTools_OperatingSystemRemoteMachineIsEmpty, 1);
                }
                return false;
            }
            // Both comparisons use the lowercased action; the single & evaluates both sides, which
            // changes nothing here because neither side has side effects.
            if (action.ToLower() != Resources.ProgramSpecific.shutdown & action.ToLower() != Resources.ProgramSpecific.restart)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_OperatingSystemOptionIsNotShutdownOrRestart, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_LinuxOperatingSystemActionValueIs + action + Resources.Errors.RemoteTools_LinuxOperatingSystemActionValueIs2, 1);
                }
                return false;
            }
            

            if (debug)
            {
                Program.logger.WriteLineGreen(Resources.Reports.ok, false);;
            }

            // Each branch runs two LinuxExec calls in sequence on the same machine with the same
            // credential; only the second call's code and message are kept.
            if (action.ToLower() == Resources.ProgramSpecific.shutdown)
            {
                if (debug)
                {
                    Program.logger.WriteInfo(Resources.Errors.RemoteTools_OperatingSystemStartingShutdownOfServer + remoteMachine + Resources.Errors.DotSymbol);
                }
                 //stop webmethods
                command = Resources.ProgramSpecific.linux_stopWebmethodsNode103;
                // A code other than -1 from this service step, for example 3, does not stop the
                // shutdown; if the shutdown then returns 0, the method returns true and the 3 is
                // lost.
                exitCode = LinuxExec(command, Resources.ProgramSpecific.runCommand, string.Empty, remoteMachine, credential, ref returnMessage, false);
                // The shutdown command runs unless the service command could not be sent (-1);
                // -1 stays in exitCode and is reported below as a failed connection.
                if (exitCode != -1)
                {
                    //shut down the server
                    command = Resources.ProgramSpecific.linux_shutdown;
                    // Overwrites both exitCode and returnMessage, so the failure branch below
                    // reports only on this command.
                    exitCode = LinuxExec(command, Resources.ProgramSpecific.runCommand, string.Empty, remoteMachine, credential, ref returnMessage, false);
                }
            }
            if (action.ToLower() == Resources.ProgramSpecific.restart)
            {
                if (debug)
                {
                    Program.logger.WriteInfo(Resources.Errors.RemoteTools_OperatingSystemStartingRestartOfServer + remoteMachine + Resources.Errors.DotSymbol);
                }
                //restart webmethods
                command = Resources.ProgramSpecific.linux_restartWebmethodsNode103;
                // Same rule as the shutdown branch: only -1 skips the second command, and any
                // other code is replaced by the reboot's result.
                exitCode = LinuxExec(command, Resources.ProgramSpecific.runCommand, string.Empty, remoteMachine, credential, ref returnMessage, false);
                // The reboot command runs unless the service restart could not be sent (-1).
                if (exitCode != -1)
                {
                    //restart the server
                    command = Resources.ProgramSpecific.linux_restart;
                    // If the reboot's session drops and -1 comes back, the success test below
                    // still counts it as success because command now holds the restart command.
                    exitCode = LinuxExec(command, Resources.ProgramSpecific.runCommand, string.Empty, remoteMachine, credential, ref returnMessage, false);
                }
            }

            // 0 counts as success, and so does -1 from the shutdown or restart command, whose
            // session ends with the server. A -1 from the service command reaches the -1 branch
            // below.
            if (exitCode == 0 || (exitCode == -1 && (command == Resources.ProgramSpecific.linux_shutdown || command == Resources.ProgramSpecific.linux_restart)))
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(Resources.Reports.ok, false);
                }
                return true;
            }
            else
            {
                // Every failure message sits inside this debug check. With debug off, any code
                // other than 0, -1 and -2 goes straight to return false.
                if (debug)
                {
                    // -99 logs a failure naming the action and machine and returns false; with
                    // debug off the same code falls to the final line and also yields false.
                    if (exitCode == -99)
                    {
                        Program.logger.WriteLineRed(Resources.Reports.notOk, false);
                        Program.logger.WriteLineError(Resources.Errors.RemoteTools_LinuxOperatingSystemErrorFor + action + Resources.Errors.RemoteTools_LinuxOperatingSystemErrorFor2 + remoteMachine + Resources.Errors.RemoteTools_LinuxOperatingSystemErrorFor3, 1);
                        return false;
                    }
                    // Only a -1 from the service step can reach this point, since a -1 from the
                    // second command already returned true; after logging, control falls to the
                    // final return, which gives false.
                    if (exitCode == -1)
                    {
                        Program.logger.WriteLineRed(Resources.Errors.RemoteTools_LinuxOperatingSystemErrorLinuxSshConnectionAttempt, false);
                        Program.logger.WriteLineError(Resources.Errors.RemoteTools_LinuxOperatingSystemErrorFor + remoteMachine + Resources.Errors.RemoteTools_LinuxOperatingSystemErrorFor2 + Program.sshPort + Resources.Errors.RemoteTools_LinuxOperatingSystemErrorFor3, 1);;
                    }
                    else if (exitCode != -2 && exitCode != 0)
                    {
                        Program.logger.WriteLineRed(Resources.Reports.notOk, false);
                        // returnMessage holds the output of the last LinuxExec call; it is
                        // lowercased before searching for the expired-password text, which picks
                        // the longer multi-line explanation over the generic message.
                        if (returnMessage.ToLower().Contains(Resources.Errors.RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired))
                        {
                            Program.logger.WriteLineError(Resources.Errors.RemoteTools_OperatingSystemErrorCommand + System.Environment.NewLine +
                                         Resources.Errors.RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired + System.Environment.NewLine +
                                         Resources.Errors.RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired2 + System.Environment.NewLine +
                                         Resources.Errors.RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired3 + System.Environment.NewLine + System.Environment.NewLine +
                                         Resources.Errors.RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired4 + System.Environment.NewLine +
                                         Resources.Errors.RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired5 + System.Environment.NewLine +
                                         Resources.Errors.RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired6 + System.Environment.NewLine +
                                         Resources.Errors.RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired7 + System.Environment.NewLine +
                                         Resources.Errors.RemoteTools_OperatingSystemErrorPowershellCommand + System.Environment.NewLine + System.Environment.NewLine +
                                         Resources.Errors.RemoteTools_OperatingSystemErrorPleaseinvestigate + System.Environment.NewLine, 1);
                        }
                        else
                        {
                            Program.logger.WriteLineError(Resources.Errors.RemoteTools_OperatingSystemErrorFor2 + action + Resources.Errors.RemoteTools_LinuxOperatingSystemErrorFor2 + remoteMachine + Resources.Errors.RemoteTools_OperatingSystemErrorSendReturnMessageIs + returnMessage, 1);
                        }
                    }
                    else
                    {
                        // A code of -2 ends up here and is reported as success, as it is with
                        // debug off.
                        if (debug)
                        {
                            Program.logger.WriteLineGreen(Resources.Reports.ok, false);
                        }
                        return true;
                    }
                }
                // With debug on, the only codes that reach here are -1 and other failures, so this
                // yields false; with debug off, -2 returns true and everything else returns false.
                return exitCode == -2;
            }
        }

        /// <summary>
        /// Tries an SFTP connection to remoteMachine on Program.sshPort and treats a successful
        /// connect as the machine being up. When failIfUp is false, up is success and down is
        /// failure; when it is true the meaning flips, so the method can wait for a machine to go
        /// down. retries caps the attempts: with "3", attempts 1 and 2 fail and pause, and attempt
        /// 3 decides; with 0 or a non-number, the first failed attempt decides.
        /// </summary>
        public static bool LinuxMachineStatus(string failIfUp, string retries, string remoteMachine)
        {
            bool fail = false;
            failIfUp = Tools.Misc.SetStringProperty(failIfUp, false, false);
            retries = Tools.Misc.SetStringProperty(retries, false, false);
            remoteMachine = Tools.Misc.SetStringProperty(remoteMachine, false, false);
            string line = string.Empty;
            int exitCode = 0;
            int counter = 0;
            bool isConnected = false;

            // Anything that is not valid bool text, including an empty value, leaves fail false,
            // so a reachable machine counts as success.
            if (Tools.Misc.isBool(failIfUp))
            {
                fail = Convert.ToBoolean(failIfUp);
            }
            // The retry limit is kept in exitCode, which here is an attempt count rather than a
            // process code; a non-number leaves it at 0.
            if (Tools.Misc.isNumber(retries))
            {
                exitCode = Convert.ToInt32(retries);
            }

            Program.logger.WriteInfo(Resources.Reports.operation + remoteMachine + Resources.Errors.RemoteTools_LinuxSshConnectionAttempt);

            // The loop has no exit condition of its own; every exit is one of the return
            // statements below.
            while (true)
            {
                counter++;
                // A new client is built on each attempt, and this local name hides the static sftp
                // field for the rest of the loop body.
                Chilkat.SFtp sftp = new SFtp();
                // If unlocking fails, the method returns false at once, whatever fail and retries
                // say, and logs the library's LastErrorText.
                isConnected = sftp.UnlockComponent(Program.chikatUnlockComponent);
                if (!isConnected)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_LinuxFailedToUnlockTheChilkatComponent, false);
                    Program.logger.WriteLineError(sftp.LastErrorText, 1);
                    return false;
                }
                sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
                // 20000 ms is 20 seconds; the connect timeout itself comes from
                // Program.linuxConnectTimeoutMs.
                sftp.IdleTimeoutMs = 20000;
                // Connect alone decides the state; no login is attempted, so credentials play no
                // part in this check.
                isConnected = sftp.Connect(remoteMachine, Program.sshPort);
                if (isConnected)
                {
                    if (!fail)
                    {
                        Program.logger.WriteLineGreen(Resources.ProgramSpecific.CONNECTED, false);
                        return true; ;
                    }
                    else
                    {
                        Program.logger.WriteLineRed(Resources.ProgramSpecific.CONNECTED, false);
                        Program.logger.WriteLineError(Resources.Errors.RemoteTools_LinuxRemoteMachineIsConnected, 1);
                        return false;
                    }
                }
                else
                {
                    // Ends the wait when there is no limit (0) or the attempt counter has reached
                    // it. With retries 2: attempt 1 fails, counter 1 differs from 2, so pause and
                    // retry; attempt 2 fails, counter equals 2, so return.
                    if (exitCode == 0 || exitCode == counter)
                    {
                        if (!fail)
                        {
                            Program.logger.WriteLineRed(Resources.ProgramSpecific.NOTCONNECTED, false);
                            Program.logger.WriteLineError(Resources.Errors.RemoteMachineRemoteMachineIsNotConnected + remoteMachine + Resources.Errors.DotSymbol, 1);
                            return false;
                        }
                        else
                        {
                            // In fail mode, running out of attempts without a connection is the
                            // desired result, so it returns true, with a warning that the retry
                            // number was reached.
                            Program.logger.WriteLineGreen(Resources.Reports.ok, false);
                            Program.logger.WriteLineWarning(Resources.Errors.RemoteTools_LinuxTheRetryNumberWasReached);
                            return true;
                        }
                    }
                    // Pauses between failed attempts and prints a dot on the same line as the
                    // connection message, one per retry.
                    Tools.Misc.Pause("5", false);
                    Program.logger.Write(".");
                }
            }
        }

        /// <summary>
        /// Validates server, machine name and user, builds the API endpoint, powers the machine
        /// off, then asks VirtualMachineTool.Delete to remove it. Returns that call's result; a
        /// success line is printed only when debug is on.
        /// </summary>
        public static bool VMDelete(string esxServer, string esxVmName, string esxUserName, string esxPassword, bool debug = true)
        {
            bool result = false;
            esxServer = Tools.Misc.SetStringProperty(esxServer, false, false);
            // The name, user and password use a different second argument to SetStringProperty
            // than the server; its effect is decided inside that helper.
            esxVmName = Tools.Misc.SetStringProperty(esxVmName, true, false);
            esxUserName = Tools.Misc.SetStringProperty(esxUserName, true, false);
            esxPassword = Tools.Misc.SetStringProperty(esxPassword, true, false);

            if (debug)
            {
                Program.logger.WriteInfo(Resources.Errors.RemoteTools_DeletingVirtualMachine);
            }

            if (string.IsNullOrEmpty(esxServer))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_DeletingVirtualMachineAPIEndpointIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_DeletingVirtualMachineAPIEndpointEmpty, 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(esxVmName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_DeletingVirtualMachineVMNameIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_DeletingVirtualMachineVMNameEmpty, 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(esxUserName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_DeletingVirtualMachineUserNameIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_DeletingVirtualMachineUserNameEmpty, 1);
                }
                return false;
            }

            // Both adjustments test with Contains anywhere in the string, not at the start or end.
            // A bare host becomes HttpPrefix + host + sdk, while an endpoint already holding both
            // parts passes unchanged, so neither part is ever added twice.
            if (!esxServer.Contains(Resources.ProgramSpecific.HttpPrefix))
            {
                esxServer = Resources.ProgramSpecific.HttpPrefix + esxServer;
            }
            if (!esxServer.Contains(Resources.ProgramSpecific.sdk))
            {
                esxServer = esxServer + Resources.ProgramSpecific.sdk;
            }

            if (debug)
            {
                Program.logger.WriteLineGreen(Resources.Reports.ok, false);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_DeletingVirtualMachineUserName + esxUserName);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_DeletingVirtualMachineAPIEndpoint + esxServer);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_DeletingVirtualMachineVMName + esxVmName);
            }
            // Passing advDebug false hides VMPower's validation and setup lines, while debug true
            // still prints its power-off line. Its result is not checked, so deletion is attempted
            // whether or not the power-off succeeded.
            VMPower(esxServer, Resources.ProgramSpecific.vmPowerChange_off, esxVmName, esxUserName, esxPassword, true, false);

            if (debug)
            {
                Program.logger.WriteInfo(Resources.Errors.RemoteTools_DeletingVirtualMachineStartingTheDeletionOfVm + esxVmName + Resources.Errors.RemoteTools_DeletingVirtualMachineStartingTheDeletionOfVm2);
            }

            // The array pairs each setting name with its value, endpoint, then user, then
            // password, and ends with the exit entry. It is set on the type rather than an
            // instance, immediately before the call, so this call uses the values normalized
            // above.
            VirtualMachineTool.Delete.connectionSettings = new string[] { Resources.UserAndPasswords.endPointServer, esxServer, Resources.UserAndPasswords.endPointUserName, esxUserName, Resources.UserAndPasswords.endPointPassword, esxPassword, Resources.UserAndPasswords.endPointExit};

            // The debug flag is handed through, so the tool's own output follows the caller's
            // choice.
            result = VirtualMachineTool.Delete.VM(esxVmName, debug);

            if (result)
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(Resources.Reports.ok, false);
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Same flow as VMDelete without the power-off step. It validates server, source name,
        /// target name and user, builds the endpoint the same way, and calls
        /// VirtualMachineTool.Rename with both names.
        /// </summary>
        public static bool VMRename(string esxServer, string esxVmSourceName, string esxVmTargetName, string esxUserName, string esxPassword, bool debug = true)
        {
            bool result = false;
            esxServer = Tools.Misc.SetStringProperty(esxServer, false, false);
            esxUserName = Tools.Misc.SetStringProperty(esxUserName, true, false);
            esxPassword = Tools.Misc.SetStringProperty(esxPassword, true, false);
            esxVmSourceName = Tools.Misc.SetStringProperty(esxVmSourceName, true, false);
            esxVmTargetName = Tools.Misc.SetStringProperty(esxVmTargetName, true, false);

            if (debug)
            {
                Program.logger.WriteInfo(Resources.Errors.RemoteTools_RenamingVirtualMachine);
            }

            // Validation order is server, source name, target name, user; the first empty value
            // ends the call with false.
            if (string.IsNullOrEmpty(esxServer))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_RenamingVirtualMachineAPIEndpointIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_RenamingVirtualMachineAPIEndpointEmpty, 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(esxVmSourceName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_RenamingVirtualMachineSourceVMNameIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_RenamingVirtualMachineSourceVMNameEmpty, 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(esxVmTargetName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_RenamingVirtualMachineTargetVMNameIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_RenamingVirtualMachineTargetVMNameEmpty, 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(esxUserName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_RenamingVirtualMachineUserNameIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_RenamingVirtualMachineUserNameEmpty, 1);
                }
                return false;
            }

            // Same normalization as in VMDelete: HttpPrefix and sdk are each added only when the
            // string does not already contain them.
            if (!esxServer.Contains(Resources.ProgramSpecific.HttpPrefix))
            {
                esxServer = Resources.ProgramSpecific.HttpPrefix + esxServer;
            }
            if (!esxServer.Contains(Resources.ProgramSpecific.sdk))
            {
                esxServer = esxServer + Resources.ProgramSpecific.sdk;
            }

            // The setup summary and the starting line are two separate debug blocks but print one
            // after the other.
            if (debug)
            {
                Program.logger.WriteLineGreen(Resources.Reports.ok, false);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_RenamingVirtualMachineUserName + esxUserName);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_RenamingVirtualMachineAPIEndpoint + esxServer);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_RenamingVirtualMachineSourceVMName + esxVmSourceName);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_RenamingVirtualMachineTargetVMName + esxVmTargetName);
            }

            if (debug)
            {
                Program.logger.WriteInfo(Resources.Errors.RemoteTools_RenamingVirtualMachineStartingTheRenamingOfVmTo + esxVmSourceName + Resources.Errors.RemoteTools_RenamingVirtualMachineStartingTheRenamingOfVmTo2 + esxVmTargetName + Resources.Errors.DotSymbol);
            }

            // Rename has its own static connectionSettings, separate from the other tool types,
            // and it is refreshed here on every call.
            VirtualMachineTool.Rename.connectionSettings = new string[] { Resources.UserAndPasswords.endPointServer, esxServer, Resources.UserAndPasswords.endPointUserName, esxUserName, Resources.UserAndPasswords.endPointPassword, esxPassword, Resources.UserAndPasswords.endPointExit };

            // The tool receives the source and target names exactly as normalized above.
            result = VirtualMachineTool.Rename.VM(esxVmSourceName, esxVmTargetName, debug);

            if (result)
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(Resources.Reports.ok, false);
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Checks the inputs, builds the endpoint, makes sure the requested action matches one of
        /// the known power-action constants, and only then calls VirtualMachineTool.VmPower.Change.
        /// advDebug controls the validation and setup output; debug controls the action line, the
        /// unknown-action error and the final success line. VMDelete and VMSnapshot call it with
        /// debug true and advDebug false.
        /// </summary>
        public static bool VMPower(string esxServer, string esxPowerAction, string esxVmName, string esxUserName, string esxPassword, bool debug = true, bool advDebug = true)
        {
            bool result = false;
            esxServer = Tools.Misc.SetStringProperty(esxServer, false, false);
            esxUserName = Tools.Misc.SetStringProperty(esxUserName, true, false);
            esxPassword = Tools.Misc.SetStringProperty(esxPassword, true, false);
            esxVmName = Tools.Misc.SetStringProperty(esxVmName, true, false);
            esxPowerAction = Tools.Misc.SetStringProperty(esxPowerAction, true, false);

            // Validation failures return false silently when advDebug is false, even if debug is
            // true.
            if (advDebug)
            {
                Program.logger.WriteInfo(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerState);
            }

            if (string.IsNullOrEmpty(esxServer))
            {
                if (advDebug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateAPIEndpointIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateAPIEndpointEmpty, 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(esxVmName))
            {
                if (advDebug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateVMNameIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateVMNameEmpty, 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(esxUserName))
            {
                if (advDebug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateUserNameIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateUserNameEmpty, 1);
                }
                return false;
            }

            // The action is checked for emptiness last, after the server, the machine name and the
            // user.
            if (string.IsNullOrEmpty(esxPowerAction))
            {
                if (advDebug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStatePowerOptionIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStatePowerOptionEmpty, 1);
                }
                return false;
            }

            if (!esxServer.Contains(Resources.ProgramSpecific.HttpPrefix))
            {
                esxServer = Resources.ProgramSpecific.HttpPrefix + esxServer;
            }
            if (!esxServer.Contains(Resources.ProgramSpecific.sdk))
            {
                esxServer = esxServer + Resources.ProgramSpecific.sdk;
            }

            if (advDebug)
            {
                Program.logger.WriteLineGreen(Resources.Reports.ok, false);
                Program.logger.WriteLineDim(Resources.Errors.UserName + esxUserName);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateAPIEndpoint + esxServer);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateVMName + esxVmName);
            }

            // Each test is a separate if with an exact, case-sensitive match on the trimmed
            // action. result serves as a "recognized" flag here before it holds the outcome of the
            // call.
            if (esxPowerAction.Trim() == Resources.Reports.vmPowerChange_PowerOn)
            {
                result = true;
                if (debug == true)
                {
                   Program.logger.WriteInfo(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateStartingPowerOnFor + esxVmName + Resources.Errors.DotSymbol);
                }
            }
            if (esxPowerAction.Trim() == Resources.ProgramSpecific.vmPowerChange_shutdownGuest)
            {
                result = true;
                if (debug == true)
                {
                    Program.logger.WriteInfo(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateStartingGuestShutdownFor + esxVmName + Resources.Errors.DotSymbol);
                }
            }
            if (esxPowerAction.Trim() == Resources.ProgramSpecific.vmPowerChange_off)
            {
                result = true;
                if (debug == true)
                {
                    Program.logger.WriteInfo(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateStartingPowerOffFor + esxVmName + Resources.Errors.DotSymbol);
                }
            }
            if (esxPowerAction.Trim() == Resources.ProgramSpecific.vmPowerChange_resetGuest)
            {
                result = true;
                if (debug == true)
                {
                    Program.logger.WriteInfo(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateStartingResetGuestFor + esxVmName + Resources.Errors.DotSymbol);
                }
            }
            // This constant and the power-on constant above both print the same power-on line.
            if (esxPowerAction.Trim() == Resources.ProgramSpecific.vmPowerChange_on)
            {
                result = true;
                if (debug == true)
                {
                    Program.logger.WriteInfo(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateStartingPowerOnFor + esxVmName + Resources.Errors.DotSymbol);
                }
            }
            if (esxPowerAction.Trim() == Resources.ProgramSpecific.vmPowerChange_startGuest)
            {
                result = true;
                if (debug == true)
                {
                    Program.logger.WriteInfo(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateStartingStartGuestFor + esxVmName + Resources.Errors.DotSymbol);
                }
            }
            // Repeats the power-off test above, so an off action prints its starting line twice
            // when debug is on.
            if (esxPowerAction.Trim() == Resources.ProgramSpecific.vmPowerChange_off)
            {
                result = true;
                if (debug == true)
                {
                    Program.logger.WriteInfo(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateStartingPowerOffFor + esxVmName + Resources.Errors.DotSymbol);
                }
            }
            //if result is still false that means we didnt get a valid power action
            if (!result)
            {
                // An unrecognized action returns false without touching the host; the error is
                // printed only when debug is on.
                if (debug == true)
                {
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_ChangingVirtualMachinePowerStateActionSpecifiedIsNotCompatibleWithVCenterSDK, 1);
                }
                return false;
            }
            // Clears the "recognized" flag so that result now reflects only the tool's answer.
            result = false;
            VirtualMachineTool.VmPower.connectionSettings = new string[] { Resources.UserAndPasswords.endPointServer, esxServer, Resources.UserAndPasswords.endPointUserName, esxUserName, Resources.UserAndPasswords.endPointPassword, esxPassword, Resources.UserAndPasswords.endPointExit };

            // The action string handed to the tool is the normalized value, not the trimmed copy
            // used in the comparisons above.
            result = VirtualMachineTool.VmPower.Change(esxVmName, esxPowerAction, debug);

            if (result)
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(Resources.Reports.ok, false);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs one snapshot action on a virtual machine through VirtualMachineTool.VmSnapshot.
        /// Which inputs are required depends on the action: the snapshot name may be empty only for
        /// consolidate, and the description is required only for take. A delete first powers the
        /// machine off. The removal of child snapshots comes from esxRemoveChidren when that holds
        /// valid bool text.
        /// </summary>
        public static bool VMSnapshot(string esxServer, string esxSnapshotName, string esxSnapshotDescription, string esxSnapshotAction, string esxVmName, string esxRemoveChidren, string esxUserName, string esxPassword, bool debug = true)
        {
            bool result = false;
            bool removeChildren = false;
            esxServer = Tools.Misc.SetStringProperty(esxServer, false, false);
            esxVmName = Tools.Misc.SetStringProperty(esxVmName, true, false);
            esxSnapshotName = Tools.Misc.SetStringProperty(esxSnapshotName, true, false);
            esxSnapshotDescription = Tools.Misc.SetStringProperty(esxSnapshotDescription, true, false);
            esxSnapshotAction = Tools.Misc.SetStringProperty(esxSnapshotAction, true, false);
            esxRemoveChidren = Tools.Misc.SetStringProperty(esxRemoveChidren, true, false);
            esxUserName = Tools.Misc.SetStringProperty(esxUserName, true, false);
            esxPassword = Tools.Misc.SetStringProperty(esxPassword, true, false);

            // Conversion is attempted only for valid bool text; anything else, or an exception
            // during conversion, leaves removeChildren false.
            if (!string.IsNullOrEmpty(esxRemoveChidren) && Tools.Misc.isBool(esxRemoveChidren))
            {
                try
                {
                    removeChildren = Convert.ToBoolean(esxRemoveChidren);
                }
                catch
                {
                }
            }

            if (debug)
            {
                Program.logger.WriteInfo(Resources.Errors.RemoteTools_SnapShotAction);
            }

            if (string.IsNullOrEmpty(esxServer))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_SnapShotActionAPIEndpointIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_SnapShotActionAPIEndpointEmpty, 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(esxVmName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_SnapShotActionVMNameIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_SnapShotActionVMNameEmpty, 1);
                }
                return false;
            }
            // The lowercased, trimmed action is compared with the consolidate constant, so
            // consolidate is the only action allowed to omit a snapshot name.
            if (string.IsNullOrEmpty(esxSnapshotName) && esxSnapshotAction.ToLower().Trim() != Resources.Evteno_ProgramSpecific.snapshotStatusConsolidate)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_SnapShotActionSnapShotNameIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_SnapShotActionSnapShotNameEmpty, 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(esxUserName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_SnapShotActionUserNameIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_SnapShotActionUserNameEmpty, 1);
                }
                return false;
            }

            // The empty-action check comes after the user check, so an empty user is reported
            // first.
            if (string.IsNullOrEmpty(esxSnapshotAction))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Errors.RemoteTools_SnapShotActionActionIsEmpty, false);
                    Program.logger.WriteLineError(Resources.Errors.RemoteTools_SnapShotActionActionEmpty, 1);
                }
                return false;
            }

            // Take is the only action that needs a description; for other actions an empty
            // description is passed on unchanged.
            if (esxSnapshotAction.ToLower().Trim() == Resources.Evteno_ProgramSpecific.snapshotStatusTake)
            {
                if (string.IsNullOrEmpty(esxSnapshotDescription))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Resources.Errors.RemoteTools_SnapShotActionSnapShotDescriptionIsEmpty, false);
                        Program.logger.WriteLineError(Resources.Errors.RemoteTools_SnapShotActionSnapShotDescriptionEmpty, 1);
                    }
                    return false;
                }
            }

            // Same endpoint normalization as the other virtual machine methods.
            if (!esxServer.Contains(Resources.ProgramSpecific.HttpPrefix))
            {
                esxServer = Resources.ProgramSpecific.HttpPrefix + esxServer;
            }
            if (!esxServer.Contains(Resources.ProgramSpecific.sdk))
            {
                esxServer = esxServer + Resources.ProgramSpecific.sdk;
            }

            if (debug)
            {
                Program.logger.WriteLineGreen(Resources.Reports.ok, false);;
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_SnapShotActionUserName + esxUserName);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_SnapShotActionAPIEndpoint + esxServer);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_SnapShotActionVMName + esxVmName);
                Program.logger.WriteLineDim(Resources.Errors.RemoteTools_SnapShotActionSnapShotName + esxSnapshotName);
            }

            // VMPower runs with advDebug false, so only its power-off line and result line show;
            // its return value is ignored and the snapshot call goes ahead.
            if (esxSnapshotAction.ToLower().Trim() == Resources.Evteno_ProgramSpecific.snapshotStatusDelete)
            {
                //power off the vm for delete
                VMPower(esxServer, Resources.ProgramSpecific.vmPowerChange_off, esxVmName, esxUserName, esxPassword,true,false);
            }

            // VmSnapshot keeps its own static connectionSettings, filled here with the normalized
            // endpoint and credentials before the call.
            VirtualMachineTool.VmSnapshot.connectionSettings = new string[] { Resources.UserAndPasswords.endPointServer, esxServer, Resources.UserAndPasswords.endPointUserName, esxUserName, Resources.UserAndPasswords.endPointPassword, esxPassword, Resources.UserAndPasswords.endPointExit };

            // The last argument is the literal true, not the caller's debug value; the action is
            // passed as normalized, not lowercased.
            result = VirtualMachineTool.VmSnapshot.VM(esxVmName, esxSnapshotName, esxSnapshotDescription, esxSnapshotAction, removeChildren, true);

            // Unlike the other virtual machine methods, no success line is printed here; the
            // tool's result is returned as it is.
            if (result)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Records a label as the active jump target in Program.userProperties and clears any
        /// stored GotoLabel entry. Returns nothing and never fails visibly.
        /// </summary>
        public static void Goto(string label, bool debug = true)
        {
            label = Tools.Misc.SetStringProperty(label, false, false);

            // An empty label, after normalization, leaves the properties untouched.
            if (!string.IsNullOrEmpty(label))
            {
                //check if property does not exist
                if (!Program.userProperties.ContainsKey(Resources.Evteno_ProgramSpecific.GotoLabelActivated) || Program.userProperties[Resources.Evteno_ProgramSpecific.GotoLabelActivated] != label)
                {
                    // Runs only when no label is active or a different one is active; calling
                    // again with the label already active changes nothing and prints nothing.
                    if (Program.userProperties.ContainsKey(Resources.Evteno_ProgramSpecific.GotoLabel))
                    {
                        //remove prop
                        Program.userProperties.Remove(Resources.Evteno_ProgramSpecific.GotoLabel);
                    }
                    // The label is stored under the activated key, so a repeat call with the same
                    // label is caught by the check above.
                    Program.userProperties.Add(Resources.Evteno_ProgramSpecific.GotoLabelActivated, label);
                    if (debug)
                    {
                        // The notice is printed in bold system style and only when debug is on;
                        // the property changes happen either way.
                        Program.logger.WriteLineSystemBold(Resources.Evteno_ProgramSpecific.GotoLabelReached + label + Resources.Evteno_ProgramSpecific.GotoTheLabelIsntBack);
                    }
                }
            }
        }
    }
}
