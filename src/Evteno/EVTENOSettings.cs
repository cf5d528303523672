namespace Evteno
{
    /// <summary>
    /// Machine settings of the program.
    /// </summary>
    internal static class EVTENOSettings
    {
        /// <summary>
        /// Folder for temporary files, ending with a directory separator.
        /// </summary>
        public static readonly string machineTempFolder = System.IO.Path.GetTempPath();
    }
}
