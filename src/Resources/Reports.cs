namespace Resources
{
    /// <summary>
    /// Status words and report pieces of the Linux and VMware steps.
    /// </summary>
    internal static class Reports
    {
        internal const string ok = "OK";
        internal const string notOk = "FAILED";
        internal const string operation = "Checking the machine ";

        // Power-on keyword accepted besides ProgramSpecific.vmPowerChange_on
        internal const string vmPowerChange_PowerOn = "poweron";
    }
}
