namespace Evteno
{
    /// <summary>
    /// Messages, SFTP open modes, shell commands and reply fragments of the Linux text file,
    /// service startup type and search and replace steps, and of the stream file reader.
    /// </summary>
    internal static class StringResources
    {
        // Line endings
        public const string WindowsCRLF = "\r\n";
        /// <summary>
        /// Remote Linux text uses this single line feed, while WindowsCRLF is two characters, so a
        /// length worked out with one does not hold for the other.
        /// </summary>
        public const string LinuxNewLine = "\n";

        // SFTP open: access modes and create dispositions
        public const string OpenWholeFileExtraParameter = "readWrite";
        /// <summary>
        /// These access modes and create dispositions are passed as plain text, so any rename here
        /// must keep the exact spelling and casing the SFTP open call compares against.
        /// </summary>
        public const string OpenReadTypeForFileNonExisting = "readOnly";
        public const string OpenTypeForRead = "openExisting";
        public const string OpenTypeForWriteTextFile = "createNew";
        public const string OpenTypeForWriteTextFileExisting = "createTruncate";
        public const string OpenTypeForWriteTextFileAppend = "appendOrCreate";
        public const string WriteTextFileNonExistingCommand = "writeOnly";
        public const string WriteTextFileDirectoryNonExistentOpenType = "openOrCreate";
        public const string ReadTextTextCharSet = "utf-8";

        // SFTP server replies, compared in lower case
        public const string FailedToOpenFileReasonNonExistingFile = "no such file";
        /// <summary>
        /// These three replies hold the same text, so a reply that matches one of them matches all
        /// three, and the fragment alone cannot tell a missing file from a path that cannot be
        /// created.
        /// </summary>
        public const string CannotCreatePathError = "no such file";
        public const string FileDoesNotExistError = "no such file";
        public const string NullError = "null";
        /// <summary>
        /// Lower case like the other replies, because replies are lowered before they are compared.
        /// </summary>
        public const string SessionHasDieError = "not connected";

        // Reading a large file through a local copy
        public const string NoLargeSize = "false";
        /// <summary>
        /// A path that starts with this prefix is taken relative to the working directory of the
        /// local process.
        /// </summary>
        public const string DotSlash = "./";
        public const string DemoFileExtension = ".tmp";
        /// <summary>
        /// Switches such as this one are held as the strings "true" and "false", not as bool, so
        /// whatever reads them has to parse the text.
        /// </summary>
        public const string OverwriiteFileChoice = "true";

        // Messages
        public const string SuccessLabel = " Success: ";
        /// <summary>
        /// The three parts frame the path and the reason. For the path /opt/a.txt and the reason X,
        /// the message reads " The directory of the file '/opt/a.txt' was not found (X)".
        /// </summary>
        public const string LinuxDirectoryNotFoundPart1 = " The directory of the file '";
        public const string LinuxDirectoryNotFoundPart2 = "' was not found (";
        public const string LinuxDirectoryNotFoundPart3 = ")";

        // Service startup type: task values (lower case) and the chkconfig command
        public const string StartupTypeAutomatic = "automatic";
        /// <summary>
        /// The task value is lowered before it is compared, so this text has to match exactly,
        /// parenthesis and spaces included.
        /// </summary>
        public const string StartupTypeAutomaticDelayed = "automatic (delayed start)";
        public const string StartupTypeManual = "manual";
        /// <summary>
        /// chkconfig takes on or off as the switch for a service, so the task values map onto these
        /// two words.
        /// </summary>
        public const string StartupTypeAutomaticTeamviewer = "on";
        public const string StartupTypeManualTeamviewer = "off";
        public const string LinuxChangeStartupTypeCommand = "chkconfig ";
        public const string ExecSudo = "true";
        public const string SetLinuxServiceStartupTypeLabel = " - SET LINUX SERVICE STARTUP TYPE:";

        // Search and replace: sed command
        public const string LinuxSearchAndReplaceCommand = "sed -i 's/";
        public const string LinuxSearchReplaceExtraParameter = "/g' ";
        /// <summary>
        /// The C# literal is a backslash followed by a slash. It escapes each slash in the search
        /// or replace text so that /opt/app becomes \/opt\/app and does not end the sed s command
        /// early.
        /// </summary>
        public const string ToForwardSlashReplacement = "\\/";
        public const string ToForwardSlashReplacement1 = "\\/";
        public const string LinuxDirectorySeperator = "/*";
        public const string LinuxCheckCreateDirectory = "true";

        // Search and replace: messages
        public const string InTextFileLabel = "Text in file";
        public const string ReplaceInTextFileStringMiddlePart = "'";
        public const string ReplaceLabel = " replace";
        public const string WithString = " with '";
        public const string WithFileDataStringBeginPart = " with the text of the file '";
        public const string WithFileDataStringMiddlePart = "' and the text of the file '";
        public const string WithFileDataStringEndPart = "'";
        public const string WithFileTextStringEndPart = "'";
        public const string RemoteMachineStringAtItemNumberLabel = " at item number ";
        public const string RemoteMachineDirectoryOfLabel = " in the directory '";
        public const string RemoteMachineFilePathOfLabel = " in the file '";
        public const string SingleQuoteText = "'";

        // Stream file reader (RemoteTools.StreamTextFile.cs)
        public const string READ_TOOLS_READ_FILE_IN_PATH = @"\\";
        public const string READ_TOOLS_READ_FILE_IN_FOLDER = "Reading the file '";
        public const string READ_TOOLS_READ_FILE_IN_FOLDER_2 = "' ...";
        public const string READ_TOOLS_READ_FILE_OK = "OK";
        public const string READ_TOOLS_READ_FILE_ERROR = "Error reading the file: ";
        public const string READ_TOOLS_READ_FILE_NOT_FOUND = "File not found";
        public const string READ_TOOLS_READ_FILE_NOT_FOUND_2 = "' does not exist";
        public const string FAIL_FILE_EMPTY = "FAILED";
        public const string FAIL_FILE_EMPTY_REPAT = "A 'file' to read was not given in the task file";
    }
}
