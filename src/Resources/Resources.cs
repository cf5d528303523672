namespace Resources
{
    /// <summary>
    /// Setting names and messages of the settings and of the local directory steps. Setting
    /// names are lower case: keys are lowered before they are compared.
    /// </summary>
    internal static class Resources
    {
        // Settings: the name of each Setting element is the Program field it sets
        internal const string NO_SETTINGS_FILE = "No settings were found in the task file";
        internal const string USE_DEFAULT_CONFIG_FILE = "The default settings are used.";
        internal const string KEY_NAME = "Setting: ";
        internal const string KEY_VALUE = " = ";
        /// <summary>
        /// Must stay lower case. Keys are lowered before the comparison, so a capital letter here
        /// would never match.
        /// </summary>
        internal const string SET_SSH_PORT = "sshport";
        internal const string SET_REMOTE_FILE = "remotemachinesfile";
        internal const string SET_OSTYPE = "ostype";
        internal const string KW_FILENAME = "logfilename";
        internal const string KW_DIRECTORY = "logfolder";
        internal const string KW_SCREEN = "logscreenoutput";
        internal const string KW_FILEOUPUT = "logfileoutput";
        internal const string KW_FILEMODE = "logfilemode";
        internal const string KW_DEBUG = "debug";
        internal const string KW_EXECUTE_ALL = "runtasksafterfailure";
        internal const string KW_CONTINUE_WHERE_FINISHED = "continuewherefinished";
        internal const string KW_RESOLVE_HOST_IP = "resolvehosttoip";
        internal const string KW_CHECK_FOR_UPDATE = "checkforupdate";
        internal const string KW_CONNECT_TIMEOUT = "linuxconnecttimeoutms";
        internal const string KW_SUDO_COMMAND = "sudoenabled";
        /// <summary>
        /// This is the prefix value, not a setting name. The trailing space separates it from the
        /// command: "sudo " + "ls" gives "sudo ls".
        /// </summary>
        internal const string KW_SUDO_COMMAND_DEFAULT = "sudo ";
        internal const string KW_PASSWORD_ENCRYPT = "encryptpasswords";
        /// <summary>
        /// This name begins with the whole of KW_EXECUTE_ALL, so keys must be compared in full. A
        /// prefix match would confuse the two.
        /// </summary>
        internal const string KW_IGNORE_TASKS_AFTER_FAILURE = "runtasksafterfailurebypass";

        // Shared pieces
        internal const string ERROR = "FAILED";
        internal const string PATH_FOUND_ABORT = "Path found, aborted";
        /// <summary>
        /// Covers two cases in one warning: the path is a drive root, or the destination exists
        /// while overwrite is not true.
        /// </summary>
        internal const string PATH_FOUND_ABORT_WARNING = "The path is a drive root, or the destination already exists and overwrite is not true; nothing was changed.";
        // Looked for in the lowered message of a failed delete (path too long)
        internal const string DIRECTORY_DELETE_LONG = "too long";

        // Remove directory
        internal const string REMOVEDIRECTORY_REMOVE = "Removing the directory '";
        internal const string REMOVEDIRECTORY_INFO = "' ... ";
        /// <summary>
        /// Each check has its own "FAILED" constant with the same value, so changing one changes
        /// only that check.
        /// </summary>
        internal const string REMOVEDIRECTORY_NO_PATH = "FAILED";
        internal const string REMOVEDIRECTORY_NO_VALUE = "No directory was given to remove; set it in the task file.";
        internal const string REMOVEDIRECTORY_NO_DIRECTORY = "The directory to remove is empty.";
        internal const string REMOVEDIRECTORY_OK = "OK";
        internal const string REMOVEDIRECTORY_INEXIST_WARN = "The directory '";
        internal const string REMOVEDIRECTORY_INEXIST_WARN_APPRX = "' does not exist; nothing was removed.";
        internal const string REMOVEDIRECTORY_ERROR = "FAILED";

        // Remove old directories
        internal const string REMOVEDIRECTORIES_PARAM_KEEP = "(keep ";
        /// <summary>
        /// Opens a parenthesis in front of the delete count, just as REMOTETOOLS_PARAM_KEEP does
        /// for the keep count.
        /// </summary>
        internal const string REMOVEDIRECTORIES_PARAM_AND_CLEAR = "(delete ";
        internal const string REMOVEDIRECTORIES_REMOVE = "Removing the oldest subdirectories of '";
        internal const string REMOVEDIRECTORIES_REMOVE_KEEP = "' ";
        internal const string REMOVEDIRECTORIES_REMOVE_KEEP_APPRX = " ... ";
        internal const string REMOVEDIRECTORIES_REMOVE_ALL = "Removing the directory '";
        internal const string REMOVEDIRECTORIES_REMOVE_ALL_APPRX = "' with all its subdirectories ... ";
        internal const string REMOVEDIRECTORIES_PATHREQUIRED = "FAILED";
        internal const string REMOVEDIRECTORIES_PATHREQUIRED_ERROR = "No directory was given; set it in the task file.";
        internal const string REMOVEDIRECTORIES_QTY_KEEP = "FAILED";
        internal const string REMOVEDIRECTORIES_QTY_KEEP_ERROR = "The number of directories to keep must be a whole number.";
        internal const string REMOVEDIRECTORIES_QTY_DELETE = "FAILED";
        internal const string REMOVEDIRECTORIES_QTY_DELETE_ERROR = "The number of directories to delete must be a whole number.";
        internal const string REMOVEDIRECTORIES_QUANTITY_KEEP_GREATHER_ZERO = "FAILED";
        /// <summary>
        /// "Not negative" lets zero through here. The combination check then needs one of the two
        /// counts to be greater than zero.
        /// </summary>
        internal const string REMOVEDIRECTORIES_QUANTITY_KEEP_GREATHER_ZERO_APPRX = "The number of directories to keep must not be negative.";
        internal const string REMOVEDIRECTORIES_QUANTITY_DELETE_GREATHER_ZERO = "FAILED";
        internal const string REMOVEDIRECTORIES_QUANTITY_DELETE_GREATHER_ZERO_APPRX = "The number of directories to delete must not be negative.";
        internal const string REMOVEDIRECTORIES_PARAMETER_KEEP = "FAILED";
        internal const string REMOVEDIRECTORIES_PARAMETER_KEEP_INVALID = "The number of directories to keep is not valid.";
        internal const string REMOVEDIRECTORIES_PARAMETER_DELETE = "FAILED";
        internal const string REMOVEDIRECTORIES_PARAMETER_DELETE_INVALID = "The number of directories to delete is not valid.";
        internal const string REMOVEDIRECTORIES_PARAMETER_INVALID_COMBINATION = "FAILED";
        /// <summary>
        /// With the message below, exactly one count must be greater than zero. Keep 3 and delete 0
        /// passes. Keep 0 and delete 0 fails. Keep 2 and delete 1 fails.
        /// </summary>
        internal const string REMOVEDIRECTORIES_PARAMETER_INVALID_COMBINATION_INFO = "Give a number of directories to keep or to delete that is greater than zero.";
        internal const string REMOVEDIRECTORIES_PARAMETER_INVALID_COMBINATION_ERROR = "Give a number of directories to keep or to delete, not both.";
        internal const string PATH_NOT_VALID = "FAILED";
        internal const string PATH = "The directory '";
        internal const string PATH_ERROR = "' does not exist.";
        internal const string FODLER_ATTIRIBUTES = "FAILED";
        /// <summary>
        /// The directory path is appended after the colon and space.
        /// </summary>
        internal const string FODLER_ERROR = "Unable to reset the attributes of the directory: ";
        internal const string FODLER_DELETE = "OK";
        internal const string FODLER_DELETE_PATH = "Deleting '";
        internal const string FODLER_DELETE_PATH_SUBF = "' and all its subdirectories ... ";
        internal const string REMOVEDIRECTORIES_OK = "OK";
        internal const string REMOVEDIRECTORIES_PROCESSING = "OK";
        internal const string REMOVEDIRECTORIES_NOTHINGTODELETE = "There are no subdirectories to delete.";
        internal const string REMOVEDIRECTORIES_REMOVING = "Removing '";
        internal const string REMOVEDIRECTORIES_REMOVING_APPRX = "' ... ";
        internal const string REMOVEDIRECTORIES_SUCCESS = "OK";
        internal const string REMOVEDIRECTORIES_NO_PATH = "FAILED";

        // Create directory
        internal const string CREATEDIRECTORY_CREATE = "Creating the directory '";
        internal const string CREATEDIRECTORY_CHECK = "' ... ";
        internal const string CREATEDIRECTORY_PARAMETER = "No directory was given to create; set it in the task file.";
        internal const string CREATEDIRECTORIES_NO_DIRECTORY = "The directory to create is empty.";
        internal const string CREATEDIRECTORIES_OK = "OK";
        internal const string CREATEDIRECTORIES_EXIST_IGNORE = "The directory '";
        internal const string CREATEDIRECTORIES_EXIST_IGNORE_APPRX = "' already exists; nothing was created.";
        internal const string CREATEDIRECTORIES_ERROR = "FAILED";

        // Copy directory
        internal const string COPYDIRECTORY_INFO = "Copying the directory '";
        internal const string COPYDIRECTORY_INFO_TO = "' to '";
        internal const string COPYDIRECTORY_INFO_FRMT = "' (files '";
        internal const string COPYDIRECTORY_INFO_COPY = "') ... ";
        internal const string COPYDIRECTORY_SOURCE_REQUIRED = "FAILED";
        internal const string COPYDIRECTORY_SOURCE_REQUIRED_ERROR = "No source directory was given; set it in the task file.";
        internal const string COPYDIRECTORY_SOURCE_FAIL = "FAILED";
        internal const string COPYDIRECTORY_SOURCE_FAIL_APPRX = "The source directory does not exist or cannot be reached.";
        internal const string COPYDIRECTORY_REQUIRED = "FAILED";
        internal const string COPYDIRECTORY_PARAMETER = "No destination directory was given; set it in the task file.";
        // Looked for in the message of a failed copy (access denied); also its status word
        internal const string COPYDIRECTORY_NOACCESS = "denied";
        /// <summary>
        /// Starts with a space so it follows the status word. Joined: " The file '" + name + "'
        /// could not be copied; ...".
        /// </summary>
        internal const string COPYDIRECTORY_NOACCESS_ERR = " The file '";
        internal const string COPYDIRECTORY_NOACCESS_RETRY = "' could not be copied; check the access rights and run the task again.";
        internal const string COPYDIRECTORY_ERROR = "FAILED";
        /// <summary>
        /// The stopping file name is appended after the colon and space.
        /// </summary>
        internal const string COPYDIRECTORY_ERROR_COPYING = " The copy stopped at the file: ";
        internal const string COPYDIRECTORY_SUCCESS = "OK";

        // Move directory
        internal const string MOVEDIRECTORY_INFO = "Moving the directory ";
        /// <summary>
        /// Unlike the copy messages, the move messages put no quotes around the two paths.
        /// </summary>
        internal const string MOVEDIRECTORY_INFO_DEST = " to ";
        internal const string MOVEDIRECTORY_SOURCE_REQUIRED = "FAILED";
        internal const string MOVEDIRECTORY_SOURCE_REQUIRED_ERROR = "No source directory was given; set it in the task file.";
        internal const string MOVEDIRECTORY_SOURCE_FAIL = "FAILED";
        internal const string MOVEDIRECTORY_SOURCE_FAIL_ERROR = "The source directory does not exist or cannot be reached.";
        internal const string MOVEDIRECTORY_NO_PATH = "FAILED";
        internal const string MOVEDIRECTORY_NO_PATH_ERROR = "No destination directory was given; set it in the task file.";
        internal const string MOVEDIRECTORY_ERROR = "FAILED";
        internal const string MOVEDIRECTORY_SUCCESS = "OK";
    }
}
