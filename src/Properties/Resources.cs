using System;

namespace Evteno.Properties
{
    /// <summary>
    /// Share paths and messages of the file, directory, machine status, text file, web text and
    /// XML value steps. REMOTETOOLS_QUOTE closes the quote that the piece before it opens.
    /// </summary>
    internal static class Resources
    {
        // Shares of a remote machine: \\machine, and //machine/share for the status check
        internal const string NETWORK_CONNECTION_PATH = @"\\";
        /// <summary>
        /// The share pieces below start with a slash, so "//" + "pc1" + "/c$" gives "//pc1/c$". The
        /// machine name must carry no slash of its own.
        /// </summary>
        internal const string NETWORK_CONNECTION_PATH_FORWARD_SLASH = "//";
        /// <summary>
        /// "/c$" and "/d$" are the administrative C and D shares. The Users pieces reach one folder
        /// below them, such as "//pc1/d$/Users".
        /// </summary>
        internal const string NETWORK_CONNECTION_C_ADMIN = "/c$";
        internal const string NETWORK_CONNECTION_D_ADMIN = "/d$";
        internal const string NETWORK_CONNECTION_C_USERS = "/c$/Users";
        internal const string NETWORK_CONNECTION_D_USERS = "/d$/Users";

        // Status words and joining pieces
        internal const string REMOTETOOLS_SUCCESS = "SUCCESS";
        internal const string REMOTETOOLS_FAILED = "FAILED";
        internal const string REMOTETOOLS_COMPLETE = "COMPLETE";
        /// <summary>
        /// Holds the closing quote and one space, so the next piece needs no space. Example: "File
        /// '" + path + "' " + "FAILED".
        /// </summary>
        internal const string REMOTETOOLS_QUOTE = "' ";
        /// <summary>
        /// Closes the quote and ends the sentence. The trailing space lets a further sentence
        /// follow directly.
        /// </summary>
        internal const string REMOTETOOLS_QUOTE_FAILURE = "'. ";
        internal const string REMOTETOOLS_PERIOD = ".";
        /// <summary>
        /// Holds the same single period as REMOTETOOLS_PERIOD. They are separate constants, so
        /// changing one does not change the other.
        /// </summary>
        internal const string PERIOD_ = ".";
        // Separator of GetValueFromTextFile: the value runs from the key to the next comma
        internal const string REMOTETOOLS_COMMA = ",";
        // Joins the lines read by ReadTextFile
        internal static readonly string REMOTETOOLS_NEWLINE = Environment.NewLine;

        // File and directory checks
        internal const string REMOTETOOLS_CHECK_FOR_FILE = "Checking for: ";
        internal const string REMOTETOOLS_CHECK_FOR_FILE_WITH_TIMEOUT = "Waiting for: ";
        internal const string REMOTETOOLS_FILE = "File '";
        /// <summary>
        /// The file, url and xmlPath steps all share this message, so its wording must fit all
        /// three.
        /// </summary>
        internal const string REMOTETOOLS_FILE_VARIABLE_IS_EMPTY = "A required value (file, url or xmlPath) was not given; set it in the task file.";
        internal const string REMOTETOOLS_UNABLE_TO_FIND_THE_SPECIFIED_FILE = "Unable to find the specified file: ";
        internal const string REMOTETOOLS_FILE_EXISTS = "File exists: ";
        internal const string REMOTETOOLS_THE_FILE = "The file '";
        /// <summary>
        /// This opens a quote around the test size that a later piece has to close. Example: "The
        /// file 'a.zip' is tested for a size greater than '1024' ".
        /// </summary>
        internal const string REMOTETOOLS_TEST_FILE_SIZE = "' is tested for a size greater than '";
        internal const string REMOTETOOLS_NOT_FULLY_DOWNLOADED = "NOT FULLY DOWNLOADED";
        internal const string REMOTETOOLS_HAS_THE_SIZE = "' has the size '";
        /// <summary>
        /// Joined after REMOTETOOLS_HAS_THE_SIZE: "' has the size '" + 512 + "', but it must be
        /// greater than '" + 1024. The last quote is still open here.
        /// </summary>
        internal const string REMOTETOOLS_BUT_THE_TEST_SIZE_VARIABLE = "', but it must be greater than '";
        // Returned by ReadTextFile for a missing file, and a status word
        internal const string REMOTETOOLS_FILE_DOES_NOT_EXIST = "File does not exist";
        /// <summary>
        /// Unlike REMOTETOOLS_FILE_DOES_NOT_EXIST, this one opens a quote around the path. It is
        /// not the value that is returned.
        /// </summary>
        internal const string REMOTETOOLS_FILE_DOES_NOT_EXIST_QUOTE = "File does not exist: '";
        internal const string REMOTETOOLS_CHECK_FOR_DIRECTORY = "Checking for: ";
        internal const string REMOTETOOLS_CHECK_FOR_DIRECTORY_WITH_TIMEOUT = "Waiting for: ";
        internal const string REMOTETOOLS_CHECK_FOR_DIRECTORY_QUOTE = "Checking that the directory '";
        internal const string REMOTETOOLS_IF_DIRECTORY_DOES_EXIST_QUOTE_THEN = "' does not exist ";
        internal const string REMOTETOOLS_DIRECTORY_VARIABLE_IS_EMPTY = "No directory was given; set it in the task file.";
        internal const string REMOTETOOLS_DIRECTORY_QUOTE = "Directory '";
        /// <summary>
        /// Starts with a space so it can follow an earlier sentence.
        /// REMOTETOOLS_QUOTE_INDIRECTORY_QUOTE holds the same text.
        /// </summary>
        internal const string REMOTETOOLS_DIRECTORY = " Directory '";
        internal const string REMOTETOOLS_QUOTE_INDIRECTORY_QUOTE = " Directory '";
        internal const string REMOTETOOLS_DIRECTORY_EXISTS = "Directory exists: ";
        internal const string REMOTETOOLS_DIRECTORY_DOES_NOT_EXIST = "Directory does not exist";

        // Machine status over the shares
        internal const string REMOTETOOLS_ATTEMPTING_TO_COMMUNICATE_WITH = "Attempting to communicate with '";
        internal const string REMOTETOOLS_ATTEMPTING_TO_COMMUNICATE_WITH_END = "' through its shares ";
        internal const string REMOTETOOLS_MACHINE_IS_UP = "MACHINE IS UP";
        /// <summary>
        /// Both failIfUp messages name the task file value in brackets. Keep them in step with that
        /// name.
        /// </summary>
        internal const string REMOTETOOLS_MACHINE_IS_UP_BUT_SHOULD_NOT_BE_UP = "The machine is up, but it should not be (failIfUp is true).";
        internal const string REMOTETOOLS_MACHINE_IS_NOT_UP = "MACHINE IS NOT UP";
        internal const string REMOTETOOLS_UNABLE_TO_CONNECT_TO = "Unable to reach the shares of ";
        internal const string REMOTETOOLS_MACHINE_IS_DOWN = "MACHINE IS DOWN";
        /// <summary>
        /// Here a down machine is the expected outcome, not a failure.
        /// </summary>
        internal const string REMOTETOOLS_MACHINE_IS_DOWN_BUT_SHOULD_BE_DOWN = "The machine is down, as it should be (failIfUp is true).";

        // Text files
        internal const string REMOTETOOLS_DEBUG_ADD_TEXT_TO_FILE = "Writing text to the file '";
        internal const string REMOTETOOLS_WRITE_TEXT_FILE_FAILURE_NO_FILE = "No file was given to write the text to; set it in the task file.";
        internal const string REMOTETOOLS_FILE_ALREADY_EXISTS_FOR = "Overwrite is not true and the file already exists: '";
        internal const string REMOTETOOLS_UNABLE_TO_WRITE_TEXT_FILE = "Unable to write the text file";
        /// <summary>
        /// Joined with REMOTETOOLS_ALREADY_CONTAINS_THE_DESIRED_TEXT: "Overwrite is not true for
        /// the existing file '" + path + "', which already holds the text."
        /// </summary>
        internal const string REMOTETOOLS_OVERWRITE_DISABLED_FILE = "Overwrite is not true for the existing file '";
        internal const string REMOTETOOLS_ALREADY_CONTAINS_THE_DESIRED_TEXT = "', which already holds the text.";
        internal const string REMOTETOOLS_UNABLE_TO_DELETE_THE_FILE = "Unable to delete the file";
        internal const string REMOTETOOLS_START_READTEXTFILE_FOR = "Reading the text file '";
        internal const string REMOTETOOLS_TEXTFILE_EXISTS_BUT_UNABLE_READ = "Unable to read the text file: ";
        internal const string REMOTETOOLS_UNABLE_TO_READ_THE_FILE = "Unable to read the file";
        internal const string REMOTETOOLS_FAILED_TO_FIND_EXPECTED_OUTPUT = "File not found";
        internal const string REMOTETOOLS_FAILED_TO_FIND_EXPECTED_OUTPUT_QUOTE = "The file to read was not found: '";
        internal const string REMOTETOOLS_START_GETVALUEFROMTEXTFILE_FOR = "Getting the value of '";
        internal const string REMOTETOOLS_FAILED_TO_FIND_TEXT_QUOTE = "Failed to find the value of '";

        // File lock check: status words and the values IsFileLocked returns
        internal const string REMOTETOOLS_START_ISFILELOCKED_FOR = "Checking whether the file is locked: '";
        internal const string REMOTETOOLS_FILE_LOCKED = "FILE IS LOCKED";
        internal const string REMOTETOOLS_FILE_NOT_LOCKED = "FILE IS NOT LOCKED";
        /// <summary>
        /// These are handed back as values, apart from the upper-case status words above. Changing
        /// their text changes what is returned, not just what is logged.
        /// </summary>
        internal const string REMOTETOOLS_FILENOTFOUND = "FileNotFound";
        internal const string REMOTETOOLS_FILELOCKED = "FileLocked";
        internal const string REMOTETOOLS_FILEUNLOCKED = "FileUnlocked";

        // Text from the web
        internal const string REMOTETOOLS_START_READTEXTFROMWEB_FOR = "Reading text from the web address '";
        internal const string REMOTETOOLS_NOTHING_RETURNED_FROM = "NOTHING RETURNED";
        /// <summary>
        /// Pairs with REMOTETOOLS_NOTHING_RETURNED_FROM. That one is the short status word, and
        /// this one is the sentence that goes with it.
        /// </summary>
        internal const string REMOTETOOLS_NOTHING_RETURNED_FROM_QUOTE = "The web address answered with no text.";

        // XML values
        internal const string REMOTETOOLS_START_GETVALUEFROMXMLFILE_FOR = "Getting the attribute '";
        /// <summary>
        /// Joins two quoted values: "Getting the attribute '" + name + "' at the XML path '" +
        /// path. The second quote is left open.
        /// </summary>
        internal const string REMOTETOOLS_XML_PATH = "' at the XML path '";
        internal const string REMOTETOOLS_FOR_THE_XML_FILE_AT = "Getting a value at the XML path '";
        internal const string REMOTETOOLS_FILE_NOT_FOUND = "The file was not found: '";
        internal const string REMOTETOOLS_UNABLE_TO_OPEN_THE_SPECIFIED_XML = "Unable to open the XML file '";
        internal const string REMOTETOOLS_FAILED_TO_FIND_SPECIFIED_VALUE = "The specified value was not found in the XML file.";
    }
}
