namespace Tools
{
    /// <summary>
    /// Messages, separators and keywords of the logger.
    /// </summary>
    internal static class Language
    {
        // Messages
        public const string ApplicationError = "Application error: a log file name must be given.";
        public const string LoggerNameNotSpecified = "The log file name is not specified.";
        public const string ErrorCreatingFile = "Error creating the log file: ";
        public const string NewLogHere = "---------------------------------------- New log ----------------------------------------";
        public const string FileNotOpen = "The log file is not open.";
        public const string RunCatchTasks = "Running the after-failure tasks ...";
        public const string FinalizingEvtenoProcessing = "Finalizing Evteno processing.";
        public const string PreviouslyCatchTasksHasBeenExecutedSuccessfully = "The after-failure tasks have been run.";
        public const string Failure = "FAILURE";
        public const string ErrorHasBeenIgnored = "The error has been ignored.";
        public const string PressAnyKeyToContinue = "Press any key to continue ...";
        public const string Exception = "Exception: ";
        public const string ExceptionEnd = ".";

        // Separators between the time stamp and the text
        public const string Space = " ";
        /// <summary>
        /// Same single space as Space.
        /// </summary>
        public const string AddSpace = " ";
        public const string ColonSpace = ": ";
        public const string SpacePlusSpace = " + ";
        public const string SpaceMinusSpace = " - ";
        public const string SpaceDoubleMinusSpace = " -- ";
        /// <summary>
        /// Same text as SpaceMinusSpace. They are two constants, so each can change alone.
        /// </summary>
        public const string SpaceDash = " - ";
        public const string SpaceDotSpace = " . ";
        public const string SpaceHash = " # ";
        public const string SpaceQuestion = " ? ";
        public const string SpaceWarningSpace = " WARNING ";

        // Line ends of the mail digest
        public const string Crlf = "\r\n";
        /// <summary>
        /// Every line end here is CRLF, the line end that mail text uses.
        /// </summary>
        public const string CrlfSmall = "\r\n";
        public const string CrlfCrlf = "\r\n\r\n";
        public const string CrlfCrlfSmall = "\r\n\r\n";
        /// <summary>
        /// Both this and SuccessCrlfCrlf are a plain double CRLF. Neither adds a word.
        /// </summary>
        public const string CrlfWarningCrlf = "\r\n\r\n";
        public const string SuccessCrlfCrlf = "\r\n\r\n";

        // Keywords compared with lower-cased task values
        public const string EvtenoHasSendMail = "sendmail";
        /// <summary>
        /// Lower case because the task values are lowered first, so "True" and "TRUE" both match.
        /// </summary>
        public const string True = "true";
    }
}
