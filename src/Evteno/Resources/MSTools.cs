namespace Evteno
{
    /// <summary>
    /// Task keywords, WMI service states, start modes and replies of the Windows service steps.
    /// All values are lower case: they are compared with lower-cased input.
    /// </summary>
    internal static class MSTools
    {
        // Service details to show (serviceinformation)
        public const string tStartType = "starttype";
        public const string tNameDisplay = "displayname";
        public const string tDescription = "description";
        public const string tDesc = "desc";
        public const string tCmdLine = "cmdline";
        public const string tPath = "path";

        // Win32_Service State values
        public const string tRunning = "running";
        public const string tStopped = "stopped";
        public const string tPaused = "paused";

        // Status actions (setservice)
        public const string tStop = "stop";
        public const string tContinue = "continue";
        public const string tUninstall = "uninstall";
        public const string tPause = "pause";

        // Start types: tAuto, tDisabled and tManual are also passed to Win32_Service.ChangeStartMode
        public const string tAuto = "automatic";
        public const string tAutomatic = "auto";
        public const string tDisabled = "disabled";
        public const string tManual = "manual";

        // Load balancing node status (mslb)
        public const string TDisable = "disable";

        // WMI error message of a failed method call
        public const string tGenericFailure = "generic failure";
        public const string TGenericFailure1 = "generic failure";
    }
}
