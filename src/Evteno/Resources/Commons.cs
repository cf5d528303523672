namespace Evteno
{
    /// <summary>
    /// Messages and values of the url check, machines file, OS detection, connection and mail
    /// settings, WMI check and file download steps.
    /// </summary>
    internal static class Commons
    {
        // HTTP methods tried by the url check, in this order
        public const string HeadMethodName = "HEAD";
        public const string GetMethodName = "GET";
        public const string PostMethodName = "POST";

        // Url check; unused slots are empty
        public const string TaskDetectUrlTitle = "Checking the url ";
        /// <summary>
        /// Entries are read by position. The empty strings only hold places, so inserting or
        /// removing one shifts every later message to a wrong index.
        /// </summary>
        public static readonly string[] TaskDetectUrlErrMessages =
        {
            "FAILED",
            "A 'url' to check was not given in the task file",
            "FAILED",
            "The 'processTimeout' value must be a number of seconds",
            "OK",
            "FAILED",
            "The url '",
            "' did not answer within ",
            string.Empty,
            string.Empty,
            "FAILED",
            " seconds",
            "The text '",
            "' was not found on the page '",
            "'",
            "The text '",
            "' was found on the page"
        };

        // Machines file mode; the child runs get the machine, user and password as task properties
        // and "-c" so that they do not start machines file mode again
        public const string RemoteToolsMultiMachineReadFile = "Reading the machines file '";
        /// <summary>
        /// Closes the quoted file name opened by the message above, e.g. "Reading the machines file
        /// 'hosts.txt' ...".
        /// </summary>
        public const string RemoteToolsRetrieveFile = "' ...";
        /// <summary>
        /// Starts with a space so it can be appended straight to the passed arguments without
        /// running into the last word.
        /// </summary>
        public const string RemoteToolsRemoteRunsss = " -c";
        /// <summary>
        /// Each property piece starts with a space and ends with '=', so the value follows
        /// directly. Machine srv01 gives " -prop-``remoteMachine=srv01". The double backtick is
        /// part of the notation.
        /// </summary>
        public const string RemoteToolsRemoteMachine = " -prop-``remoteMachine=";
        public const string RemoteToolsUserNameNotation = " -prop-``userName=";
        public const string RemoteToolsPasswordNotation = " -prop-``userPassword=";
        public const string RemoteToolsErrMultiMachineOpenFile = "FAILED";
        public const string RemoteToolsErrMultiMachineOpenFileError = "The machines file could not be opened: ";
        public const string RemoteToolsErrMultiMachineArgs = "FAILED";
        public const string RemoteToolsErrMultiMachineArgsError = "The path of the running program could not be read from the command line";
        public const string RemoteToolsErrMultiMachineMissParams = "FAILED";
        public const string RemoteToolsErrMultiMachineMissParamsError = "No arguments to pass to each machine were found on the command line";
        public const string TaskExecuteTitle = "OK";
        public const string RemoteToolsCredentialInfo = "Machine from the machines file:";
        public const string RemoteToolsMachineLog = "  Machine : ";
        public const string RemoteToolsUsernameLog = "  User    : ";
        /// <summary>
        /// A single space that separates the program path from the arguments passed to each
        /// machine.
        /// </summary>
        public const string RemoteToolsRemoteRun1 = " ";
        public const string RemoteToolsRunning = "  Running the tasks on this machine ...";
        public const string RemoteExecuteError = "The tasks could not be started for the machine: ";
        public const string TaskExecuteAfterConfiguration = "The tasks were run on every machine of the machines file";
        public const string TaskClosingExit = "The last machine of the machines file ended with exit code ";

        // OS types (lower case, as compared elsewhere)
        public const string OSTypeLinux = "linux";
        public const string OSTypeWindows = "windows";

        // OS detection; unused slots are empty
        public const string TaskOSDetectTitle = "Detecting the operating system of ";
        public const string TaskOSDetectDetected = "Linux";
        /// <summary>
        /// Entries are read by position. "Windows" sits among the failure texts at its own index,
        /// so the order must not change.
        /// </summary>
        public static readonly string[] TaskOSDetectErrMessages =
        {
            "FAILED",
            "A remote machine to detect was not given in the task file",
            "FAILED",
            string.Empty,
            "The remote machine answers neither on the SSH port nor to ping",
            string.Empty,
            "Windows",
            "FAILED",
            string.Empty,
            "The SFTP component could not be unlocked, so the operating system was not detected"
        };

        // Connection settings
        public const string RemoteToolsTitle = "Setting the remote machine ...";
        public const string RemoteToolsTitle2 = "OK";
        public const string RemoteToolsResolveToIPFailed = "FAILED";
        public const string RemoteToolsHost = "The host '";
        public const string RemoteToolsMessage = "' could not be resolved to an IP address: ";
        public const string RemoteToolsRemoteMachineValue = "The remote machine is not given as an IP address";
        public const string RemoteToolsRemoteMachineHost = "  Remote machine : ";
        public const string RemoteToolsRemoteMachineHostName = "  Host name      : ";
        public const string RemoteToolsRemoteMachineOS = "  OS type        : ";
        public const string RemoteToolsRemoteMachineUSN = "  User           : ";
        public const string RemoteToolsRemoteMachineKEY = "  Private key    : ";

        // Mail settings
        public const string RemoteToolsMailTitle = "Clearing the collected mail text ...";
        public const string RemoteToolsMailTitle2 = "OK";
        public const string RemoteToolsMailTitle3 = "Setting the mail server ...";
        public const string RemoteToolsMailTitle5 = "OK";
        public const string RemoteToolsMailTitle6 = "  Mail server : ";
        public const string RemoteToolsMailTitle7 = "  Port        : ";
        public const string RemoteToolsMailTitle8 = "  SSL         : ";
        public const string RemoteToolsMailTitle9 = "  To          : ";
        public const string RemoteToolsMailTitle10 = "  From        : ";
        public const string RemoteToolsMailTitle11 = "  Subject     : ";
        public const string RemoteToolsMailTitle12 = "  User        : ";
        public const string RemoteToolsMailTitle13 = "  Password    : ";
        // SmtpClient's SSL is STARTTLS, which mail servers offer on the submission port
        public const string DefaultSslSmtpPort = "587";
        /// <summary>
        /// 25 is the plain SMTP port, for when SSL is off.
        /// </summary>
        public const string DefaultUnSslSmtpPort = "25";

        // WMI connection check
        public const string WMIInstallneWQueryString = "SELECT * FROM Win32_OperatingSystem";
        /// <summary>
        /// This is matched as message text, not as an error code. It only matches an error reported
        /// with exactly these words.
        /// </summary>
        public const string ErrorMessageOfOperationFailed = "The remote procedure call failed";
        public const string RemoteToolsWMIClientNotConnectError1 = "The WMI connection to '";
        public const string RemoteToolsWMIClientNotConnectError2 = "' was lost, connecting again ...";

        // File download; unused slots are empty
        public const string FileDownloadTitle = "Checking the download parameters ...";
        /// <summary>
        /// Entries are read by position. The empty strings keep the later messages at their
        /// indexes, so do not insert or remove any entry.
        /// </summary>
        public static readonly string[] FileDownloadErrMessages =
        {
            "FAILED",
            "A 'url' to download was not given in the task file",
            "FAILED",
            "The url is not valid: ",
            "FAILED",
            "A 'targetFileName' to download to was not given in the task file",
            string.Empty,
            string.Empty,
            "FAILED",
            "The target file already exists and 'overwrite' is not true",
            string.Empty,
            "FAILED",
            "The target file name is a directory"
        };
        public const string FileDownloadFileCheckPass = "OK";
        public const string RemoteToolsErrCreateFolder = "FAILED";
        public const string RemoteToolsErrCreateFolderError = "The target folder could not be created: ";
        public const string RemoteToolsFileDownloadStartTitle = "Downloading '";
        public const string RemoteToolsFileDownloadStartTitle2 = "' ...";
        /// <summary>
        /// This array is read by position as well. The url is wrapped between the third and fourth
        /// entries: "The url 'x' does not exist or cannot be reached".
        /// </summary>
        public static readonly string[] RemoteToolsFileDownloadStartErrMessages =
        {
            "FAILED",
            string.Empty,
            "The url '",
            "' does not exist or cannot be reached"
        };
        public const string RemoteToolsFileDownloadStartError = "FAILED";
        public const string StreamFileTimeError = "FAILED";
        public const string StreamFileTimeErrorError = "The download did not finish within the time limit";
        public const string streamFileDownLoadError1 = "FAILED";
        public const string streamFileDownLoadError2 = "FAILED";
        public const string streamFileDownLoadErrorError = "The downloaded file could not be checked: ";
        public const string RemoteToolsFileDownloadErrMessages = "FAILED";
        public const string RemoteToolsFileDownloadErrMessages2 = "SIZE MISMATCH";
        /// <summary>
        /// Joined with the two sizes, e.g. "The download size is 2048 bytes but the downloaded file
        /// has 1024".
        /// </summary>
        public const string StreamFileFileExistError = "The download size is ";
        public const string StreamFileFileExistError2 = " bytes but the downloaded file has ";
        public const string RemoteToolsFileDownloadFinished = "SIZE MATCH";
        public const string StreamFileSuccess = "OK";
        public const string StreamFileFileCreated = "  Target: ";
        public const string StreamFileFileSize = "  Size  : ";
        public const string StreamFileFileSizeKB = "KB";
        public const string StreamFileFileWarning = "The downloaded file is empty";
        /// <summary>
        /// This is the .NET PathTooLongException message in lower case. A case-sensitive comparison
        /// matches only if the exception text is lowered first. The 260 and 248 limits belong to
        /// that message.
        /// </summary>
        public const string ErrorMessageOfPathLong = "the specified path, file name, or both are too long. the fully qualified file name must be less than 260 characters, and the directory name must be less than 248 characters.";
        /// <summary>
        /// Opens a parenthesis, so the closing one has to follow the file name.
        /// </summary>
        public const string ErrorMessageOfPathLongErrorMsg1 = " (target file: ";
    }
}
