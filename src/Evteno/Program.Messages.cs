/*
 * Holds the text for the Linux process, folder and file steps and for the file listings. This
 * covers short status words, log fragments that are joined around a name, path or process id, and
 * command prefixes for ps, kill, rm, rmdir and mkdir. It also holds lowercase fragments of command
 * replies. The nested classes hold only constants, so nothing here keeps state or needs calls in a
 * set order. Each fragment's leading or trailing space or quote is part of how it joins the text
 * beside it.
 */
namespace Evteno
{
    internal partial class Program
    {
        /// <summary>
        /// Messages, commands and reply fragments of the Linux kill-process, folder and delete
        /// steps.
        /// </summary>
        internal static class messages
        {
            /// <summary>
            /// Status words and prefixes. WARNING and COLON end in a space so the detail after them
            /// reads cleanly, as in "Warning: " followed by the text.
            /// </summary>
            public const string FAIL = "FAILED";
            public const string OK = "OK";
            public const string WARNING = "Warning: ";
            public const string COLON = ": ";

            // Parameter errors: REMOTE_TOOLS_PARAMETER_ERROR [+ tasks file name] + detail
            public const string REMOTE_TOOLS_PARAMETER_ERROR = "Parameter error: ";
            /// <summary>
            /// Each detail starts with a space because it follows a tasks file name. The number
            /// rules below are whole sentences and carry no leading space.
            /// </summary>
            public const string PARAMS_MISSING_STRING = " does not give a 'remoteMachine'.";
            public const string PARAMS_MISSING_REMOTE_KILL_PROCESS = " gives neither a 'name' nor a 'cmd' of the process.";
            public const string PARAMS_MISSING_REMOVE_REMOTE_DIRECTORY = " does not give the 'directory' to remove.";
            public const string PARAMS_MISSING_CREATE_REMOTE_DIRECTORY = " does not give the 'directory' to create.";
            public const string PARAMS_MISSING_REMOTE_FILE = " does not give the 'file' to remove.";
            public const string PARAMS_KEEP_NEED_NUMBER = "'quantityToKeep' must be a number.";
            public const string PARAMS_DELETE_NEED_NUMBER = "'quantityToDelete' must be a number.";
            public const string CANNOT_USE_PARAMS_TOGETHER = "'quantityToKeep' and 'quantityToDelete' cannot be used together.";

            // Kill process
            public const string DEBUG_REMOTE_TOOLS_CHECKING = "Checking process '";
            /// <summary>
            /// Joined around a process name, for example "Checking process 'java' in running state
            /// ... ".
            /// </summary>
            public const string DEBUG_REMOTE_TOOLS_USING_PROCESS_IN_RUNNING_STATE = "' in running state ... ";
            public const string CHECKING = "Checking processes";
            public const string USING_PROCESS_IN_RUNNING_STATE = " in running state";
            public const string LINUX_KILL_PROCESS_NOT_FOUND = "NOT FOUND";
            public const string LINUX_KILL_PROCESS_FOUND = "FOUND";
            /// <summary>
            /// Joined as "The process 'java' was found on the remote machine: " followed by the
            /// process details.
            /// </summary>
            public const string LINUX_KILL_PROCESS_PROCESS_NAME = "The process '";
            public const string LINUX_KILL_PROCESS_WAS_FOUND_ON_REMOTE_MACHINE = "' was found on the remote machine: ";
            // Lines of "pid<TAB>elapsed time<TAB>command line" for the processes whose command
            // line holds the text given in between.
            public const string PS_AND_AWK_FORMAT = "ps -eo pid=,etime=,args= | grep -F -- '";
            /// <summary>
            /// The name goes inside the single quotes between the two parts; for "java", ps prints
            /// id, elapsed time and command line, and grep -F matches the name as fixed text. The
            /// "--" keeps a name starting with "-" from being read as an option, and grep -v grep
            /// drops the grep processes, whose own command lines hold the name. Then awk blanks the
            /// first two fields, strips the leading spaces and prints "1234", "01:02:03" and "java
            /// -jar app.jar" separated by tabs.
            /// </summary>
            public const string PS_AND_AWK_FORMAT_2 = "' | grep -v grep | awk '{p=$1; e=$2; $1=$2=\"\"; sub(/^ +/, \"\"); print p \"\\t\" e \"\\t\" $0}'";
            /// <summary>
            /// Splitting an awk line on this tab gives the id, elapsed time and command line in
            /// that order. The three messages below name whichever part could not be read.
            /// </summary>
            public const string PS_AND_AWK_STRING_SPACE = "\t";
            public const string SSHKILL_FIRST_LINE_FAILED_TO_SPLIT = " (the process id could not be read)";
            public const string SSHKILL_SECOND_LINE_FAILED_TO_SPLIT = " (the elapsed time could not be read)";
            public const string SSHKILL_THIRD_LINE_FAILED_TO_SPLIT = " (the command line could not be read)";
            /// <summary>
            /// Joined as "Killing process 1234 ... ". In the kill command the id follows the
            /// trailing space, and -9 sends SIGKILL, which the process cannot catch or ignore.
            /// </summary>
            public const string KILLING_PID = "Killing process ";
            public const string KILLING_PID_2 = " ... ";
            public const string KILLING_PID_3 = "kill -9 ";
            public const string LINUX_KILL_PROCESS_SUCCESSFULLY_KILLED = "KILLED";
            public const string LINUX_KILL_PROCESS_FAILED_TO_KILL_PID = "Failed to kill the process.";
            /// <summary>
            /// Joined as "The process 1234 could not be killed: " followed by the reason.
            /// </summary>
            public const string LINUX_KILL_PROCESS_PROCESS_WITH_PID_COULD_NOT_BE_KILLED_1 = "The process ";
            public const string COULD_NOT_BE_KILLED_2 = " could not be killed: ";
            public const string NO_PROCESS_MATCH_EVERYTHING_OK = "No process matches, nothing to kill.";

            // SFTP failure text: the server's status message follows this marker and ends at '.'
            public const string CCHILKAT_RESPONSE = "StatusMessage: ";

            // Remove folder
            public const string REMOVING = "Removing '";
            /// <summary>
            /// Closes the quoted name opened by REMOVING or MAKING, as in "Removing '/tmp/x' folder
            /// ... ".
            /// </summary>
            public const string FOLDER = "' folder ... ";
            /// <summary>
            /// rm -rf removes a folder with everything in it, while rmdir fails unless the folder
            /// is empty.
            /// </summary>
            public const string FORCE_REMOVE_COMMAND = "rm -rf ";
            public const string REMOVE_COMMAND = "rmdir ";
            public const string FORCE_REMOVE_EXPECT_CMD = "true";
            /// <summary>
            /// These reply fragments are written in lowercase.
            /// </summary>
            public const string DIRECTORY_IS_NOT_EMPTY = "failure";
            public const string PERMISSION_DENIED = "permission denied";
            public const string FAILED_TO_REMOVE_REMOTE_PATH = "Failed to remove the remote folder ";
            public const string OUTPUT_RESULT = ". ";
            public const string DETAILS_PERMISSION_DENIED = ": permission denied.";

            // Create folder
            public const string MAKING = "Creating '";
            public const string CREATE_FOLDER_COMMAND = "mkdir ";
            /// <summary>
            /// With -p, mkdir creates missing parent folders and does not fail when the folder
            /// already exists. The last message of this group points the user to parents="true"
            /// when a parent is missing.
            /// </summary>
            public const string MKDIR_PARENTS = " -p";
            public const string CREATE_FOLDER_EXPECT_CMD = "true";
            public const string CREATE_FOLDER_ERROR = "Failed to create the folder ";
            public const string FOLDER_ALREADY_EXIST = "failure";
            public const string CREATE_FOLDER_RESPONSE = "no such file";
            public const string CREATE_FOLDER_RESPONSE_2 = "permission denied";
            public const string CREATE_FOLDER_RESPONSE_2_ERROR = "Permission denied: the folder cannot be created there.";
            public const string FAILED_TO_MAKE_REMOTE_PATH = "Failed to create the remote folder ";
            public const string MISS_PARENT_FOLDER = ": its parent folder does not exist (set parents=\"true\").";

            // Delete file
            public const string SEARCHING_FOLDERS_GIVEN_PATH = "Removing the files matching ";
            /// <summary>
            /// Closes a quoted file name, as in "'a.log' file ... ". The plural form below is used
            /// for a group of files.
            /// </summary>
            public const string REMOVE_FILE_2 = "' file ... ";
            /// <summary>
            /// Joined as "Searching '/var/log' to remove ... ".
            /// </summary>
            public const string SEARCHING = "Searching '";
            public const string SEARCHING_REMOTE_2 = "' to remove";
            public const string SEARCHING_REMOTE_3 = " ... ";
            public const string WHOLE_GROUP_REMOVE_FILE_2 = "' files ... ";
            public const string REMOVE_FILE_INVALID_PATH = "no such file";
            /// <summary>
            /// rm without -r removes files only, not folders.
            /// </summary>
            public const string REMOVE_FILE_COMMAND_EXPECT = "rm ";
            public const string REMOVE_FILE_COMMAND_EXPECT_3 = "true";
            public const string REMOTE_REMOVE_COULD_NOT_REMOVE_FILE = "Could not remove ";
            public const string REPLY_ERROR = ". Reply: ";
        }

        /// <summary>
        /// Messages and constants of the file and folder listings.
        /// </summary>
        internal static class glCon
        {
            /// <summary>
            /// "*" matches every name in a listing. The two backslashes begin a network path such
            /// as \\server\share, and the single backslash joins its parts.
            /// </summary>
            public const string AllInAll = "*";
            public const string PathPRESTART = @"\\";
            public const string StringBackSlash = @"\";
            public const string PathSEARCHING = "Searching files in '";
            public const string PathISEMPTY = "No 'path' was given to search.";
            /// <summary>
            /// The short upper-case status words pair with the longer message just before each of
            /// them.
            /// </summary>
            public const string BadPATH = "BAD PATH";
            public const string UserNameISEMPTY = "The user name of the credential is empty.";
            public const string BadUSER = "BAD USER";
            public const string PathONDOESNTEXISTSTART = "The path '";
            public const string ENDERROREND = "' does not exist.";
            public const string PathINVALIDERROR = "INVALID PATH";
            public const string NOFILESFOUNDEMPY = "No files were found.";
            public const string NOFILESFOUND = "NO FILES FOUND";
            public const string SearchFileErrorContinues = "The search failed: ";
            public const string ErrorOccured = "ERROR";
            public const string SearchResults = "DONE";
        }
    }
}
