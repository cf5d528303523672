namespace Resources
{
    /// <summary>
    /// Messages of the Linux shutdown/restart, SSH machine status and VMware delete, rename,
    /// power and snapshot steps.
    /// </summary>
    internal static class Errors
    {
        // Shared pieces
        internal const string DotSymbol = ".";
        /// <summary>
        /// Ends with a space. The piece joined after it supplies the rest of the sentence.
        /// </summary>
        internal const string TheParameter = "The task file ";
        internal const string UserName = "User name: ";

        // Linux shutdown or restart
        internal const string RemoteTools_OperatingSystemAction = "Checking the operating system action ... ";
        /// <summary>
        /// Each check has its own "FAILED" constant with the same value. Changing one changes only
        /// that check's status word.
        /// </summary>
        internal const string RemoteTools_OperatingSystemActionIsEmpty = "FAILED";
        internal const string RemoteTools_OperatingSystemActionEmpty = " gives no action; set action to shutdown or restart.";
        internal const string RemoteTools_OperatingSystemRemoteMachineEmpty = "FAILED";
        internal const string RemoteTools_OperatingSystemRemoteMachineIsEmpty = " gives no remote machine for the operating system action.";
        internal const string RemoteTools_OperatingSystemOptionIsNotShutdownOrRestart = "FAILED";
        internal const string RemoteTools_LinuxOperatingSystemActionValueIs = "The action '";
        /// <summary>
        /// Wraps the given action: "The action '" + "halt" + "' is not valid; use shutdown or
        /// restart."
        /// </summary>
        internal const string RemoteTools_LinuxOperatingSystemActionValueIs2 = "' is not valid; use shutdown or restart.";
        internal const string RemoteTools_OperatingSystemStartingShutdownOfServer = "Starting the shutdown of the server ";
        internal const string RemoteTools_OperatingSystemStartingRestartOfServer = "Starting the restart of the server ";
        internal const string RemoteTools_LinuxOperatingSystemErrorLinuxSshConnectionAttempt = "SSH CONNECTION FAILED";
        /// <summary>
        /// Three pieces wrap two quoted values. The first ends with an open quote, the second
        /// closes one and opens another, and the third closes it.
        /// </summary>
        internal const string RemoteTools_LinuxOperatingSystemErrorFor = "No SSH session for '";
        internal const string RemoteTools_LinuxOperatingSystemErrorFor2 = "' on '";
        internal const string RemoteTools_LinuxOperatingSystemErrorFor3 = "'; check the machine, the port and the credentials.";
        internal const string RemoteTools_OperatingSystemErrorFor2 = "The command for '";
        /// <summary>
        /// Follows RemoteTools_OperatingSystemErrorFor2 and the command name. The machine's own
        /// reply text is appended after the colon.
        /// </summary>
        internal const string RemoteTools_OperatingSystemErrorSendReturnMessageIs = "' failed; the machine answered: ";
        internal const string RemoteTools_OperatingSystemErrorCommand = "The command was refused because the password of the account has expired:";
        // Looked for in the lowered command output
        internal const string RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired = "password has expired";
        internal const string RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired2 = "The machine runs no command for this account until its password is changed.";
        internal const string RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired3 = "Log on to the machine with this account once and set a new password.";
        internal const string RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired4 = "To set it from a shell on the machine:";
        internal const string RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired5 = "    passwd <user name>";
        internal const string RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired6 = "To keep the password from expiring:";
        /// <summary>
        /// "chage -M -1" removes the maximum password age, so the password stops expiring. It is
        /// the Linux counterpart of the PowerShell line below.
        /// </summary>
        internal const string RemoteTools_OperatingSystemErrorPasswordForAdministratorAccountHasExpired7 = "    chage -M -1 <user name>";
        /// <summary>
        /// "-PasswordNeverExpires $true" is the Set-LocalUser switch that stops a local Windows
        /// account's password from expiring.
        /// </summary>
        internal const string RemoteTools_OperatingSystemErrorPowershellCommand = "On Windows, in PowerShell: Set-LocalUser -Name <user name> -PasswordNeverExpires $true";
        internal const string RemoteTools_OperatingSystemErrorPleaseinvestigate = "Please investigate and run the task again.";

        // SSH machine status
        internal const string RemoteTools_LinuxSshConnectionAttempt = " with an SSH connection attempt ... ";
        /// <summary>
        /// Names the Chilkat component. This message covers the case where the component cannot be
        /// unlocked, before any SSH attempt is made.
        /// </summary>
        internal const string RemoteTools_LinuxFailedToUnlockTheChilkatComponent = "FAILED to unlock the Chilkat component";
        internal const string RemoteTools_LinuxRemoteMachineIsConnected = "The remote machine is up, but it should be down (failIfUp is true).";
        internal const string RemoteMachineRemoteMachineIsNotConnected = "No SSH connection could be made to the remote machine ";
        /// <summary>
        /// With failIfUp true, running out of retries without an answer is reported as expected.
        /// </summary>
        internal const string RemoteTools_LinuxTheRetryNumberWasReached = "The retry number was reached without an answer, as expected (failIfUp is true).";

        // VMware: delete
        internal const string RemoteTools_DeletingVirtualMachine = "Checking the values for deleting the virtual machine ... ";
        internal const string RemoteTools_DeletingVirtualMachineAPIEndpointIsEmpty = "FAILED";
        /// <summary>
        /// Names the task file value esxServer. If that name changes, the rename, power and
        /// snapshot messages name it as well.
        /// </summary>
        internal const string RemoteTools_DeletingVirtualMachineAPIEndpointEmpty = "No vSphere API endpoint was given; set esxServer in the task file.";
        internal const string RemoteTools_DeletingVirtualMachineVMNameIsEmpty = "FAILED";
        internal const string RemoteTools_DeletingVirtualMachineVMNameEmpty = "No virtual machine name was given; set esxVmName in the task file.";
        internal const string RemoteTools_DeletingVirtualMachineUserNameIsEmpty = "FAILED";
        internal const string RemoteTools_DeletingVirtualMachineUserNameEmpty = "No user name was given; set esxUserName in the task file.";
        internal const string RemoteTools_DeletingVirtualMachineUserName = "User name: ";
        internal const string RemoteTools_DeletingVirtualMachineAPIEndpoint = "API endpoint: ";
        internal const string RemoteTools_DeletingVirtualMachineVMName = "Virtual machine: ";
        internal const string RemoteTools_DeletingVirtualMachineStartingTheDeletionOfVm = "Starting the deletion of the virtual machine ";
        /// <summary>
        /// Closes the start line after the machine name, for example "Starting the deletion of the
        /// virtual machine vm1 ... ".
        /// </summary>
        internal const string RemoteTools_DeletingVirtualMachineStartingTheDeletionOfVm2 = " ... ";

        // VMware: rename
        internal const string RemoteTools_RenamingVirtualMachine = "Checking the values for renaming the virtual machine ... ";
        internal const string RemoteTools_RenamingVirtualMachineAPIEndpointIsEmpty = "FAILED";
        internal const string RemoteTools_RenamingVirtualMachineAPIEndpointEmpty = "No vSphere API endpoint was given; set esxServer in the task file.";
        internal const string RemoteTools_RenamingVirtualMachineSourceVMNameIsEmpty = "FAILED";
        internal const string RemoteTools_RenamingVirtualMachineSourceVMNameEmpty = "No virtual machine to rename was given; set esxVmSourceName in the task file.";
        internal const string RemoteTools_RenamingVirtualMachineTargetVMNameIsEmpty = "FAILED";
        internal const string RemoteTools_RenamingVirtualMachineTargetVMNameEmpty = "No new virtual machine name was given; set esxVmTargetName in the task file.";
        internal const string RemoteTools_RenamingVirtualMachineUserNameIsEmpty = "FAILED";
        internal const string RemoteTools_RenamingVirtualMachineUserNameEmpty = "No user name was given; set esxUserName in the task file.";
        internal const string RemoteTools_RenamingVirtualMachineUserName = "User name: ";
        internal const string RemoteTools_RenamingVirtualMachineAPIEndpoint = "API endpoint: ";
        internal const string RemoteTools_RenamingVirtualMachineSourceVMName = "Virtual machine: ";
        internal const string RemoteTools_RenamingVirtualMachineTargetVMName = "New name: ";
        internal const string RemoteTools_RenamingVirtualMachineStartingTheRenamingOfVmTo = "Starting the renaming of the virtual machine ";
        /// <summary>
        /// Sits between the two names: "Starting the renaming of the virtual machine " + "vm1" + "
        /// to " + "vm2".
        /// </summary>
        internal const string RemoteTools_RenamingVirtualMachineStartingTheRenamingOfVmTo2 = " to ";

        // VMware: power
        internal const string RemoteTools_ChangingVirtualMachinePowerState = "Checking the values for changing the power state of the virtual machine ... ";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateAPIEndpointIsEmpty = "FAILED";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateAPIEndpointEmpty = "No vSphere API endpoint was given; set esxServer in the task file.";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateVMNameIsEmpty = "FAILED";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateVMNameEmpty = "No virtual machine name was given; set esxVmName in the task file.";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateUserNameIsEmpty = "FAILED";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateUserNameEmpty = "No user name was given; set esxUserName in the task file.";
        internal const string RemoteTools_ChangingVirtualMachinePowerStatePowerOptionIsEmpty = "FAILED";
        internal const string RemoteTools_ChangingVirtualMachinePowerStatePowerOptionEmpty = "No power action was given; set esxPowerAction in the task file.";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateAPIEndpoint = "API endpoint: ";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateVMName = "Virtual machine: ";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateStartingPowerOnFor = "Starting power on of the virtual machine ";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateStartingPowerOffFor = "Starting power off of the virtual machine ";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateStartingGuestShutdownFor = "Starting guest shutdown of the virtual machine ";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateStartingResetGuestFor = "Starting reset of the virtual machine ";
        internal const string RemoteTools_ChangingVirtualMachinePowerStateStartingStartGuestFor = "Starting guest reboot of the virtual machine ";
        /// <summary>
        /// Lists five actions. Keep the list in step with the five "Starting ..." power messages
        /// above.
        /// </summary>
        internal const string RemoteTools_ChangingVirtualMachinePowerStateActionSpecifiedIsNotCompatibleWithVCenterSDK = "The power action given is not one the vCenter SDK takes; use poweron, poweroff, shutdown, reset or reboot.";

        // VMware: snapshot
        internal const string RemoteTools_SnapShotAction = "Checking the values for the snapshot action ... ";
        internal const string RemoteTools_SnapShotActionAPIEndpointIsEmpty = "FAILED";
        internal const string RemoteTools_SnapShotActionAPIEndpointEmpty = "No vSphere API endpoint was given; set esxServer in the task file.";
        internal const string RemoteTools_SnapShotActionVMNameIsEmpty = "FAILED";
        internal const string RemoteTools_SnapShotActionVMNameEmpty = "No virtual machine name was given; set esxVmName in the task file.";
        internal const string RemoteTools_SnapShotActionSnapShotNameIsEmpty = "FAILED";
        internal const string RemoteTools_SnapShotActionSnapShotNameEmpty = "No snapshot name was given; set esxSnapshotName in the task file.";
        internal const string RemoteTools_SnapShotActionUserNameIsEmpty = "FAILED";
        internal const string RemoteTools_SnapShotActionUserNameEmpty = "No user name was given; set esxUserName in the task file.";
        internal const string RemoteTools_SnapShotActionActionIsEmpty = "FAILED";
        /// <summary>
        /// The four actions named here are the ones the snapshot step is told to accept.
        /// </summary>
        internal const string RemoteTools_SnapShotActionActionEmpty = "No snapshot action was given; set esxSnapshotAction to take, revert, delete or consolidate.";
        internal const string RemoteTools_SnapShotActionSnapShotDescriptionIsEmpty = "FAILED";
        /// <summary>
        /// Only take needs a description. The other snapshot actions do without one.
        /// </summary>
        internal const string RemoteTools_SnapShotActionSnapShotDescriptionEmpty = "No snapshot description was given; take needs esxSnapshotDescription in the task file.";
        internal const string RemoteTools_SnapShotActionUserName = "User name: ";
        internal const string RemoteTools_SnapShotActionAPIEndpoint = "API endpoint: ";
        internal const string RemoteTools_SnapShotActionVMName = "Virtual machine: ";
        internal const string RemoteTools_SnapShotActionSnapShotName = "Snapshot: ";
    }
}
