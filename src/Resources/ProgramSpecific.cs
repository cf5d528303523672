namespace Resources
{
    /// <summary>
    /// Keywords, commands and connection values of the Linux shutdown/restart, SSH machine
    /// status and VMware steps. Keywords compared with lowered input are lower case.
    /// </summary>
    internal static class ProgramSpecific
    {
        // Operating system actions (task attribute action, compared lower case)
        internal const string shutdown = "shutdown";
        internal const string restart = "restart";

        // waitForExit handed to LinuxExec with each command
        internal const string runCommand = "true";

        // Linux commands: the webMethods node service first, then the machine itself
        internal const string linux_stopWebmethodsNode103 = "systemctl stop webmethods-node103";
        internal const string linux_restartWebmethodsNode103 = "systemctl restart webmethods-node103";
        internal const string linux_shutdown = "shutdown -h now";
        internal const string linux_restart = "shutdown -r now";

        // SSH machine status
        internal const string CONNECTED = "CONNECTED";
        internal const string NOTCONNECTED = "NOT CONNECTED";

        // vSphere API endpoint: a bare host name becomes https://host/sdk
        internal const string HttpPrefix = "https://";
        internal const string sdk = "/sdk";

        // Power operations (task attribute esxPowerAction), handed on to VmPower.Change
        internal const string vmPowerChange_on = "poweron";
        internal const string vmPowerChange_off = "poweroff";
        internal const string vmPowerChange_shutdownGuest = "shutdown";
        internal const string vmPowerChange_resetGuest = "reset";
        internal const string vmPowerChange_startGuest = "reboot";
    }
}
