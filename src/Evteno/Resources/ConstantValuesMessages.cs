namespace Evteno
{
    /// <summary>
    /// Messages of the Linux host name, version and service steps, and the read and write options
    /// those steps pass to the Linux text file methods.
    /// </summary>
    internal static class ConstantValuesMessages
    {
        // Shared pieces
        public const string GENERAL_ERROR = "FAILED";
        public const string PARAMETER_ERROR = "FAILED";
        /// <summary>
        /// Spaces at both ends let a step name and a machine name be joined on either side without
        /// gluing words.
        /// </summary>
        public const string ON_MACHINE = " on the remote machine ";
        public const string USING_CREDENTIALS = " using the given credentials ...";
        /// <summary>
        /// Paired with the line below to quote the missing name, e.g. "A required value was not
        /// given in 'hostName'".
        /// </summary>
        public const string ASSIGN_VALUE_PARAMETER_START = "A required value was not given in '";
        public const string ASSIGN_VALUE_PARAMETER_END = "'";
        public const string FILE_NOT_EXIST_START = "The file '";
        /// <summary>
        /// Paired with the start text around a path, e.g. "The file '/path/file' does not exist or
        /// is empty". An empty file gets the same message as a missing one.
        /// </summary>
        public const string FILE_NOT_EXIST_END = "' does not exist or is empty";
        public const string PARSING_TEXT_START = "Error parsing the text of the file ";

        // Host name
        public const string SET_HOSTNAME_OPERATION = " - SET LINUX HOST NAME: ";
        public const string HOSTNAME_NULL_ERROR = "FAILED: no host name";
        public const string REMOTE_MACHINE_NULL_ERROR = "FAILED: no remote machine";
        public const string NEW_HOSTNAME_START = "The new text '";
        public const string NEW_HOSTNAME_END = "' could not be made for the file ";
        public const string RESTARTING_NETWORK_SUCCESS = "OK";
        public const string RESTARTING_NETWORK_ERROR = "OK";
        public const string HOSTNAME_UPDATE_NEED_REBOOT = "The host name was changed but the network did not restart; reboot the machine to finish the change";

        // Host name: read options (large file flag) of the host name and network card files
        public const string READ_OLD_HOSTNAME = "false";
        /// <summary>
        /// These options are text, not bool, so they must stay exactly "true" or "false". "false"
        /// here means the file is not read as a large file.
        /// </summary>
        public const string READ_OLD_NETWORK_CARD = "false";

        // Host name: write options (overwrite, append, text overwrite) of the rewritten files; the
        // last one is also the write error message
        public const string SET_HOSTNAME_FILE = "true";
        /// <summary>
        /// The three options are overwrite "true", append "false" and text overwrite. The error
        /// text fills the last slot and also serves as the message.
        /// </summary>
        public const string SET_HOSTNAME_FILE_SUCCESS = "false";
        /// <summary>
        /// Ends with a space so the file name can be appended directly.
        /// </summary>
        public const string SET_HOSTNAME_FILE_ERROR = "Could not write the host name file ";
        public const string NETWORK_CARD_FILE = "true";
        public const string NETWORK_CARD_FILE_SUCCESS = "false";
        public const string NETWORK_CARD_FILE_ERROR = "Could not write the network card file ";

        // Network card file: lines starting with this key (lower case) are removed
        public const string ETH0_DEVICE = "dhcp_hostname";

        // Distributor validation
        public const string LINUX_DISTRIBUTOR_ID_VALIDATION_FIRST_PART = " - VALIDATE LINUX DISTRIBUTOR: ";
        public const string LINUX_DISTRIBUTOR_ID_VALIDATION_FIRST_PART_SUCESS = "OK";
        public const string LINUX_DISTRIBUTOR_ID_VALIDATION_FIRST_PART_ERROR = "FAILED";
        /// <summary>
        /// Ends with a period, and the next part starts with a space. Together they read "... does
        /// not match. Remote machine: 7.9".
        /// </summary>
        public const string LINUX_DISTRIBUTOR_ID_VALIDATION_SECOND_PART = "The distributor of the remote machine does not match.";
        public const string LINUX_DISTRIBUTOR_ID_VALIDATION_THIRD_PART = " Remote machine: ";
        public const string LINUX_DISTRIBUTOR_ID_VALIDATION_FOUR_PART = "Expected: ";

        // OS version validation
        public const string LINUX_OS_VERSION_VALIDATION = " - VALIDATE LINUX VERSION";
        public const string LINUX_VERSION_VALIDATION_FIRST_PART = " - VALIDATE LINUX VERSION: ";
        public const string LINUX_VERSION_VALIDATION_SECOND_PART = "The version of the remote machine does not match.";
        public const string LINUX_VERSION_VALIDATION_THIRD_PART = " Remote machine: ";
        /// <summary>
        /// Starts with a space for the same joining. It marks that the shown value is the kernel.
        /// </summary>
        public const string LINUX_VERSION_VALIDATION_THIRD_PART_SERVER = " (kernel) Remote machine: ";
        public const string LINUX_VERSION_VALIDATION_FOURTH_PART = "Expected: ";
        public const string LINUX_VERSION_VALIDATION_FOURTH_PART_SUCESS = "OK";
        public const string LINUX_VERSION_VALIDATION_FOURTH_PART_ERROR = "FAILED";
        public const string LINUX_VERSION_VALIDATION_SIXTH_PART_ERROR = "FAILED";
        public const string LINUX_VERSION_VALIDATION_SIXTH_PART_ERROR_VALUE = "The version given in the task file is not a number";
        public const string LINUX_VERSION_VALIDATION_SEVENTH_PART_ERROR = "FAILED";
        public const string LINUX_VERSION_VALIDATION_SEVENTH_PART_ERROR_LINUX = "The version of the remote machine could not be read";
        public const string LINUX_VERSION_VALIDATION_SEVENTH_PART_ERROR_LINUX_EXIST = "The version of the remote machine '";
        public const string LINUX_VERSION_VALIDATION_SEVENTH_PART_ERROR_LINUX_EXIST_MESSAGE = "' is not a number";
        public const string LINUX_VERSION_VALIDATION_EIGHTH_PART_ERROR = "FAILED";
        public const string LINUX_VERSION_VALIDATION_EIGHTH_PART_ERROR_E = "The versions could not be compared: ";
        public const string LINUX_VERSION_VALIDATION_NINTH_PART_SUCESS = "OK";
        public const string LINUX_VERSION_VALIDATION_NINTH_PART_SUCESS_O = "Remote machine version: ";
        public const string LINUX_VERSION_VALIDATION_NINTH_PART_SUCESS_E = "Expected version: ";
        public const string LINUX_VERSION_VALIDATION_TENTH_PART_ERROR = "FAILED";
        public const string LINUX_VERSION_VALIDATION_TENTH_PART_ERROR_1 = "Expected version: ";
        public const string LINUX_VERSION_VALIDATION_TENTH_PART_ERROR_2 = "Remote machine version: ";
        /// <summary>
        /// Ends with a space before the version, e.g. "lower than the minimum version 7.0".
        /// </summary>
        public const string LINUX_VERSION_VALIDATION_TENTH_PART_ERROR_3 = "The remote machine version is lower than the minimum version ";
        public const string LINUX_VERSION_VALIDATION_TENTH_PART_ERROR_4 = "Remote machine version: ";
        public const string LINUX_VERSION_VALIDATION_ELEVEN_PART_ERROR = "FAILED";
        public const string LINUX_VERSION_VALIDATION_TWELWE_PART_SUCESS = "OK";
        public const string LINUX_VERSION_VALIDATION_THIRTEEN_PART_ERROR = "FAILED";
        /// <summary>
        /// Same form as the minimum text, e.g. "higher than the maximum version 8.0".
        /// </summary>
        public const string LINUX_VERSION_VALIDATION_FOURTHEEN_PART_ERROR = "The remote machine version is higher than the maximum version ";

        // Kernel version validation
        public const string LINUX_KERNEL_VERSION_VALIDATION = " - VALIDATE LINUX KERNEL VERSION";
        public const string LINUX_KERNEL_VERSION_VALIDATION_SERVER = "Remote machine kernel: ";
        public const string LINUX_KERNEL_VERSION_VALIDATION_FOURTH_PART_ERROR = "FAILED";
        public const string LINUX_KERNEL_VERSION_ERROR = "FAILED";
        public const string AFTER_CONVERT_TO_TEXT_MINOR = "The kernel versions could not be compared (minimum): ";
        public const string AFTER_CONVERT_TO_TEXT_MAJOR = "The kernel versions could not be compared (maximum): ";
        public const string LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_SUCESS = "OK";
        public const string LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_SUCESS_SE = "Remote machine kernel: ";
        public const string LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_SUCCESS_VER = "Expected kernel: ";
        public const string LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR = "FAILED";
        public const string LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR2 = "FAILED";
        public const string LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR_VER = "Expected kernel: ";
        /// <summary>
        /// Followed by the version and then the " (minimum)" text, e.g. "not higher than 3.10
        /// (minimum)".
        /// </summary>
        public const string LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR_VERS = "The remote machine kernel is not higher than ";
        public const string LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR_VERS2 = " (minimum)";
        public const string LINUX_KERNEL_VERSION_VALIDATION_SIXTEEN_PART_SUCESS = "OK";
        public const string LINUX_KERNEL_VERSION_VALIDATION_SISTEEN_PART_ERROR_SERVER = "Remote machine kernel: ";
        /// <summary>
        /// Ends with a space so the maximum kernel version follows directly.
        /// </summary>
        public const string LINUX_KERNEL_VERSION_VALIDATION_SISTEEN_PART_ERROR_VERSION = "The remote machine kernel is not lower than the maximum kernel ";

        // Service
        public const string HTML_TEXT_STARTED = " - Starting";
        public const string HTML_TEXT_STOPPED = " - Stopping";
        public const string HTML_TEXT_RESTARTED = " - Restarting";
        public const string HTML_TEXT_RELOADED = " - Reloading";
        /// <summary>
        /// Together with the line below, this wraps the service name between an action and its
        /// result, e.g. " - Starting 'sshd' -&gt; OK".
        /// </summary>
        public const string LINUX_SERVICE_DESC = " '";
        public const string LINUX_SERVICE_DESC2 = "' -> ";
        public const string LINUX_SERVICE_STATUS_ERROR = "The status given is not one of start, stop, restart or reload";
        public const string LINUX_SERVICE_TYPE_NULL_ERROR = "FAILED: no service type";
        public const string LINUX_SERVICE_NULL_ERROR = "FAILED: no service name";
        public const string LINUX_SERVICE_REMOTE_MACHINE_NULL_ERROR = "FAILED: no remote machine";
        public const string LINUX_SERVICE_TYPE_ERROR = "FAILED: the type must be chkconfig or service";
        /// <summary>
        /// Run levels 3 and 5 are the multi-user text and graphical run levels of chkconfig.
        /// </summary>
        public const string RUNLEVEL_3__AND__5 = "run levels 3 and 5";
        public const string LINUX_SERVICE_VALID_COMMAND_ERROR = "FAILED";
        public const string LINUX_SERVICE_VALID_COMMAND_ERROR_P1 = "The service '";
        public const string LINUX_SERVICE_VALID_COMMAND_ERROR_P2 = "' could not be set: the command '";
        /// <summary>
        /// This closes a three-part message, e.g. "The service 'x' could not be set: the command
        /// 'chkconfig' was not found on the remote machine".
        /// </summary>
        public const string LINUX_SERVICE_VALID_COMMAND_ERROR_P3 = "' was not found on the remote machine";
        public const string LINUX_SERVICE_SUCCESS = "OK";
        public const string LINUX_SERVICE_ERROR_P1 = "The service '";
        public const string LINUX_SERVICE_ERROR_P2 = "' could not be set with '";
    }
}
