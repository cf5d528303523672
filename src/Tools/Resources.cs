namespace Tools
{
    /// <summary>
    /// Messages of the FTP download, upload and command steps. Status words complete the line
    /// started by the matching _LOG pieces.
    /// </summary>
    internal static class Resources
    {
        // FTP download of one file
        internal const string RT_FTPDOWNLOAD_LOG_01 = "Downloading the FTP file '";
        internal const string RT_FTPDOWNLOAD_LOG_02 = "' to '";
        /// <summary>
        /// A line is built as LOG_01 + source + LOG_02 + target + LOG_03, for example "Downloading
        /// the FTP file 'a.txt' to 'C:\t' ... ". A status word such as SUCCESS or FAILED then
        /// completes it.
        /// </summary>
        internal const string RT_FTPDOWNLOAD_LOG_03 = "' ... ";
        /// <summary>
        /// Each status word is paired with the _EXIT text that has the same stem, and that text
        /// gives the reason on its own line.
        /// </summary>
        internal const string RT_FTPDOWNLOAD_BAD_FTPFILENAME = "FAILED";
        internal const string RT_FTPDOWNLOAD_BAD_FTPFILENAME_EXIT = "No FTP file was given to download; set it in the task file.";
        internal const string RT_FTPDOWNLOAD_BAD_TARGETPATH = "FAILED";
        internal const string RT_FTPDOWNLOAD_BAD_TARGETPATH_EXIT = "No target path was given for the download; set it in the task file.";
        internal const string RT_FTPDOWNLOAD_BAD_USERNAME = "FAILED";
        internal const string RT_FTPDOWNLOAD_BAD_USERNAME_EXIT = "No FTP user name was given; set it in the task file.";
        internal const string RT_FTPDOWNLOAD_BAD_PASSWORD = "FAILED";
        internal const string RT_FTPDOWNLOAD_BAD_PASSWORD_EXIT = "No FTP password was given; set it in the task file.";
        internal const string RT_FTPDOWNLOAD_BAD_TARGETPATH_SSL = "FAILED";
        /// <summary>
        /// The trailing colon and space expect the error text to be appended.
        /// </summary>
        internal const string RT_FTPDOWNLOAD_BAD_TARGETPATH_EXIT_SSL = "The target path is not valid: ";
        // Joins a target folder and the file name taken from the FTP address
        internal const string RT_FTPDOWNLOAD_DIR = @"\";
        internal const string RT_FTPDOWNLOAD_SUCCESS = "SUCCESS";
        internal const string RT_FTPDOWNLOAD_BAD = "FAILED";

        // FTP command
        internal const string RT_FTPSENDCOMMAND_LOG_01 = "Sending the FTP command '";
        internal const string RT_FTPSENDCOMMAND_LOG_02 = "' to '";
        internal const string RT_FTPSENDCOMMAND_LOG_03 = "' ... ";
        internal const string RT_FTPSENDCOMMAND_BAD_HOSTNAME = "FAILED";
        internal const string RT_FTPSENDCOMMAND_BAD_HOSTNAME_EXIT = "No FTP host was given; set it in the task file.";
        internal const string RT_FTPSENDCOMMAND_BAD_CMD = "FAILED";
        internal const string RT_FTPSENDCOMMAND_BAD_CMD_EXIT = "No FTP command was given; set it in the task file.";
        internal const string RT_FTPSENDCOMMAND_BAD_USERNAME = "FAILED";
        internal const string RT_FTPSENDCOMMAND_BAD_USERNAME_EXIT = "No FTP user name was given; set it in the task file.";
        internal const string RT_FTPSENDCOMMAND_CLIENTERROR = "FAILED";
        internal const string RT_FTPSENDCOMMAND_PROXY_BAD = "FAILED";
        internal const string RT_FTPSENDCOMMAND_PROXY_BAD_EXIT = "The proxy settings could not be used: ";
        internal const string RT_FTPSENDCOMMAND_CONNECT_BAD = "FAILED";
        /// <summary>
        /// Combined as _EXIT_01 + host + _EXIT_02 + error text.
        /// </summary>
        internal const string RT_FTPSENDCOMMAND_CONNECT_BAD_EXIT_01 = "Unable to connect to the FTP host '";
        internal const string RT_FTPSENDCOMMAND_CONNECT_BAD_EXIT_02 = "': ";
        internal const string RT_FTPSENDCOMMAND_CHANGEDIR_BAD = "FAILED";
        internal const string RT_FTPSENDCOMMAND_CHANGEDIR_BAD_EXIT_01 = "Unable to change to the remote directory '";
        internal const string RT_FTPSENDCOMMAND_CHANGEDIR_BAD_EXIT_02 = "'.";
        internal const string RT_FTPSENDCOMMAND_BAD = "FAILED";
        /// <summary>
        /// _EXIT_01 to _03 frame the command, host and error text. _04 to _06 give a form without
        /// the error, which points the reader to debug.
        /// </summary>
        internal const string RT_FTPSENDCOMMAND_RUN_BAD_EXIT_01 = "The FTP command '";
        internal const string RT_FTPSENDCOMMAND_RUN_BAD_EXIT_02 = "' failed on '";
        internal const string RT_FTPSENDCOMMAND_RUN_BAD_EXIT_03 = "': ";
        internal const string RT_FTPSENDCOMMAND_RUN_BAD_EXIT_04 = "The FTP command '";
        internal const string RT_FTPSENDCOMMAND_RUN_BAD_EXIT_05 = "' failed on '";
        internal const string RT_FTPSENDCOMMAND_RUN_BAD_EXIT_06 = "'; set debug to true to see the details.";
        internal const string RT_FTPSENDCOMMAND_SUCCESS = "SUCCESS";

        // FTP upload of a directory
        internal const string RT_FTPUPLOADDIR_NO_SRC_DIR = "FAILED";
        internal const string RT_FTPUPLOADDIR_NO_SRC_DIR_EXIT = "No source directory was given to upload; set it in the task file.";
        internal const string RT_FTPUPLOADDIR_NO_TRG_DIR = "FAILED";
        internal const string RT_FTPUPLOADDIR_NO_TRG_DIR_EXIT = "No target FTP directory was given; set it in the task file.";
        internal const string RT_FTPUPLOADDIR_BAD_USERNAME = "FAILED";
        internal const string RT_FTPUPLOADDIR_BAD_USERNAME_EXIT = "No FTP user name was given; set it in the task file.";
        internal const string RT_FTPUPLOADDIR_BAD_SRC_DIR = "FAILED";
        internal const string RT_FTPUPLOADDIR_BAD_SRC_DIR_EXIT = "The source directory to upload does not exist.";
        internal const string RT_FTPUPLOADDIR_LOG_01 = "Uploading the directory '";
        internal const string RT_FTPUPLOADDIR_LOG_02 = "' to '";
        internal const string RT_FTPUPLOADDIR_LOG_03 = "' ... ";
        internal const string RT_FTPUPLOADDIR_CLIENTERROR = "FAILED";
        internal const string RT_FTPUPLOADDIR_PROXY_BAD = "FAILED";
        internal const string RT_FTPUPLOADDIR_PROXY_BAD_EXIT = "The proxy settings could not be used: ";
        internal const string RT_FTPUPLOADDIR_CONNECT_BAD = "FAILED";
        internal const string RT_FTPUPLOADDIR_CONNECT_BAD_EXIT_01 = "Unable to connect to the FTP host '";
        internal const string RT_FTPUPLOADDIR_CONNECT_BAD_EXIT_02 = "': ";
        internal const string RT_FTPUPLOADDIR_CHANGEDIR_BAD = "FAILED";
        internal const string RT_FTPUPLOADDIR_CHANGEDIR_BAD_EXIT_01 = "Unable to change to the remote directory '";
        internal const string RT_FTPUPLOADDIR_CHANGEDIR_BAD_EXIT_02 = "'.";
        internal const string RT_FTPUPLOADDIR_BAD = "FAILED";
        /// <summary>
        /// The same full and short forms as the command messages: _01 to _03 end with the error
        /// text, and _04 to _06 with the debug hint.
        /// </summary>
        internal const string RT_FTPUPLOADDIR_BAD_EXIT_01 = "Uploading the directory '";
        internal const string RT_FTPUPLOADDIR_BAD_EXIT_02 = "' to '";
        internal const string RT_FTPUPLOADDIR_BAD_EXIT_03 = "' failed: ";
        internal const string RT_FTPUPLOADDIR_BAD_EXIT_04 = "Uploading the directory '";
        internal const string RT_FTPUPLOADDIR_BAD_EXIT_05 = "' to '";
        internal const string RT_FTPUPLOADDIR_BAD_EXIT_06 = "' failed; set debug to true to see the details.";
        internal const string RT_FTPUPLOADDIR_SUCCESS = "SUCCESS";

        // FTP download of a directory
        internal const string RT_FTPDOWNLOADDIR_LOG_01 = "Downloading the FTP directory '";
        internal const string RT_FTPDOWNLOADDIR_LOG_02 = "' to '";
        internal const string RT_FTPDOWNLOADDIR_LOG_03 = "' ... ";
        internal const string RT_FTPDOWNLOADDIR_NO_SRC_DIR = "FAILED";
        internal const string RT_FTPDOWNLOADDIR_NO_SRC_DIR_EXIT = "No FTP directory was given to download; set it in the task file.";
        internal const string RT_FTPDOWNLOADDIR_NO_TRG_DIR = "FAILED";
        internal const string RT_FTPDOWNLOADDIR_NO_TRG_DIR_EXIT = "No local target directory was given; set it in the task file.";
        internal const string RT_FTPDOWNLOADDIR_BAD_USERNAME = "FAILED";
        internal const string RT_FTPDOWNLOADDIR_BAD_USERNAME_EXIT = "No FTP user name was given; set it in the task file.";
        internal const string RT_FTPDOWNLOADDIR_CLIENTERROR = "FAILED";
        internal const string RT_FTPDOWNLOADDIR_PROXY_BAD = "FAILED";
        internal const string RT_FTPDOWNLOADDIR_PROXY_BAD_EXIT = "The proxy settings could not be used: ";
        internal const string RT_FTPDOWNLOADDIR_CONNECT_BAD = "FAILED";
        internal const string RT_FTPDOWNLOADDIR_CONNECT_BAD_EXIT_01 = "Unable to connect to the FTP host '";
        internal const string RT_FTPDOWNLOADDIR_CONNECT_BAD_EXIT_02 = "': ";
        internal const string RT_FTPDOWNLOADDIR_CHANGEDIR_BAD = "FAILED";
        internal const string RT_FTPDOWNLOADDIR_CHANGEDIR_BAD_EXIT_01 = "Unable to change to the remote directory '";
        internal const string RT_FTPDOWNLOADDIR_CHANGEDIR_BAD_EXIT_02 = "'.";
        internal const string RT_FTPDOWNLOADDIR_TARGETFOLDER_BAD = "FAILED";
        internal const string RT_FTPDOWNLOADDIR_TARGETFOLDER_BAD_EXIT = "Unable to create the local target directory: ";
        internal const string RT_FTPDOWNLOADDIR_BAD = "FAILED";
        /// <summary>
        /// These RT_BAD_EXIT pieces belong to the directory download. They read directory, then
        /// "from", then host, with the same full and short forms.
        /// </summary>
        internal const string RT_BAD_EXIT_01 = "Downloading the FTP directory '";
        internal const string RT_BAD_EXIT_02 = "' from '";
        internal const string RT_BAD_EXIT_03 = "' failed: ";
        internal const string RT_BAD_EXIT_04 = "Downloading the FTP directory '";
        internal const string RT_BAD_EXIT_05 = "' from '";
        internal const string RT_BAD_EXIT_06 = "' failed; set debug to true to see the details.";
        internal const string RT_FTPDOWNLOADDIR_SUCCESS = "SUCCESS";

        // FTP upload of one file
        internal const string RT_FTPUPLOAD_LOG_01 = "Uploading the file '";
        internal const string RT_FTPUPLOAD_LOG_02 = "' to '";
        internal const string RT_FTPUPLOAD_LOG_03 = "' ... ";
        /// <summary>
        /// This status word completes the open upload line like the others, and its _EXIT text
        /// gives the reason.
        /// </summary>
        internal const string RT_FTPUPLOAD_BAD_SRC_FILENAME = "No source file name was given";
        internal const string RT_FTPUPLOAD_BAD_SRC_FILENAME_EXIT = "No source file was given to upload; set it in the task file.";
        internal const string RT_FTPUPLOAD_BAD_TRG_FTPPATH = "FAILED";
        internal const string RT_FTPUPLOAD_BAD_TRG_FTPPATH_EXIT = "No target FTP path was given; set it in the task file.";
        internal const string RT_FTPUPLOAD_BAD_USERNAME = "FAILED";
        internal const string RT_FTPUPLOAD_BAD_USERNAME_EXIT = "No FTP user name was given; set it in the task file.";
        internal const string RT_FTPUPLOAD_BAD_PASSWORD = "FAILED";
        internal const string RT_FTPUPLOAD_BAD_PASSWORD_EXIT = "No FTP password was given; set it in the task file.";
        internal const string RT_FTPUPLOAD_BAD_SRC_FILENAME_SSL = "FAILED";
        internal const string RT_FTPUPLOAD_BAD_SRC_FILENAME_EXIT_SSL = "The source file name is not valid: ";
        internal const string RT_FTPUPLOAD_SUCCESS = "SUCCESS";
        internal const string RT_FTPUPLOAD_BAD = "FAILED";
    }
}
