/*
 * Checks for, reads and writes files and directories on a remote machine, and fetches text from
 * the web. Most methods open a Tools.NetworkConnection to the resource-defined network path plus
 * the machine name, then use ordinary System.IO calls on the given path while that connection is
 * held, and dispose it on every return from the using block. The existence checks poll, with a
 * Tools.Misc.Pause between attempts, and report progress through Program.logger when debug is set.
 * The parameterized WriteTextFile calls ReadTextFile and compares its result with ReadTextFile's
 * "file does not exist" resource string, so the two methods must keep that sentinel in step.
 * Failures come back as false, an empty string or a resource sentinel, not as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;

using Vim25Api;

namespace Evteno
{
    public partial class RemoteTools
    {

        /// <summary>
        /// Returns true when the file exists and, if sizeGreaterThan is non-empty, when its length
        /// in bytes is strictly greater than that value. processTimeout is the number of extra
        /// attempts, so the file is checked processTimeout + 1 times.
        /// </summary>
        public static bool IsFileExist(string file, string remoteMachine, NetworkCredential credential, string sizeGreaterThan = null, bool debug = true, string processTimeout = "0")
        {

            processTimeout = SetStringProperty(processTimeout, false, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            file = SetStringProperty(file, false, false);
            sizeGreaterThan = SetStringProperty(sizeGreaterThan, false, false);
            bool returnValue = false;
            // Both default to 0 when their strings are not numeric. A threshold of 0 still demands
            // a non-empty file whenever sizeGreaterThan is a non-empty string, because the size
            // test below depends on the string, not on the parsed number.
            int thisSizeGreaterThanInt = 0;
            int thisTimeOutInt = 0;
            string thisLogCommandText = Properties.Resources.REMOTETOOLS_CHECK_FOR_FILE;
            string thisMessage = string.Empty;
            FileInfo fileInfo = null;

            if (Tools.Misc.isNumber(sizeGreaterThan))
            {
                thisSizeGreaterThanInt = Convert.ToInt32(sizeGreaterThan);
            }
            // A non-zero timeout changes only the wording of the log line; the attempt count comes
            // from thisTimeOutInt in the loop.
            if (Tools.Misc.isNumber(processTimeout))
            {
                thisTimeOutInt = Convert.ToInt32(processTimeout);
                if (thisTimeOutInt != 0)
                {
                    thisLogCommandText = Properties.Resources.REMOTETOOLS_CHECK_FOR_FILE_WITH_TIMEOUT;
                }
            }
            if (debug)
            {
                Program.logger.WriteInfo(thisLogCommandText + Properties.Resources.REMOTETOOLS_FILE + file + Properties.Resources.REMOTETOOLS_QUOTE);
            }
            // An empty file name is reported even when debug is off, unlike the other failures in
            // this method.
            if (string.IsNullOrEmpty(file))
            {
                Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_FILE_VARIABLE_IS_EMPTY, 1);
                return false;
            }

            if (!string.IsNullOrEmpty(file))
            {
                // The connection is held across every polling attempt, so a long timeout keeps it
                // open for the whole wait.
                using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Properties.Resources.NETWORK_CONNECTION_PATH + remoteMachine, credential))
                {
                    try
                    {
                        // Building a FileInfo checks only that the path string is well formed and
                        // throws for malformed paths, which ends the method with false before any
                        // polling starts.
                        fileInfo = new FileInfo(file);
                    }
                    catch (Exception exc)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                            Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_UNABLE_TO_FIND_THE_SPECIFIED_FILE + exc.Message, 1);
                        }
                        return false;
                    }

                    // Attempt count is thisTimeOutInt + 1. Example: "2" gives attempts i = 0, 1
                    // and 2, with a pause after the first two, and the third returns false if the
                    // file is still missing. A value below 0 would skip the loop and fall through
                    // to returnValue, which is false.
                    for (int i = 0; i < thisTimeOutInt + 1; i++)
                    {

                        try
                        {
                            // A fresh FileInfo on each pass is needed because FileInfo caches its
                            // state after its first read, so reusing the earlier object would
                            // report the same Exists value on every attempt.
                            fileInfo = new FileInfo(file);
                        }
                        catch (Exception exc)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                                Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_UNABLE_TO_FIND_THE_SPECIFIED_FILE + exc.Message, 1);
                            }
                            return false;
                        }

                        if (fileInfo.Exists)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_SUCCESS, false);
                                Program.logger.WriteLineDim(Properties.Resources.REMOTETOOLS_FILE_EXISTS + file + Properties.Resources.REMOTETOOLS_PERIOD);
                            }
                            if (!string.IsNullOrEmpty(sizeGreaterThan))
                            {
                                if (debug)
                                {
                                    Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_THE_FILE + fileInfo + Properties.Resources.REMOTETOOLS_TEST_FILE_SIZE + sizeGreaterThan + Properties.Resources.REMOTETOOLS_QUOTE);
                                }
                                // The comparison is strict: a 1000-byte file with sizeGreaterThan
                                // "1000" fails. A file that exists but is too small returns false
                                // at once; the size test is not retried while attempts remain.
                                if (thisSizeGreaterThanInt < fileInfo.Length)
                                {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_SUCCESS, false);
                                    }
                                    return true;
                                }
                                else
                                {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_NOT_FULLY_DOWNLOADED, false);
                                        Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_THE_FILE + fileInfo + Properties.Resources.REMOTETOOLS_HAS_THE_SIZE + fileInfo.Length + Properties.Resources.REMOTETOOLS_BUT_THE_TEST_SIZE_VARIABLE + sizeGreaterThan + Properties.Resources.REMOTETOOLS_QUOTE, 1);

                                    }
                                    return false;
                                }
                            }
                            else
                            {
                                // With no size test the method returns right after the existence
                                // log, without a second success line.
                                return true;
                            }
                        }
                        // On the final attempt the method reports and returns instead of pausing,
                        // so no pause follows the last check.
                        if (i == thisTimeOutInt)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FILE_DOES_NOT_EXIST, false);
                                Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_THE_FILE + file + Properties.Resources.REMOTETOOLS_QUOTE, 1);
                            }
                            return false;
                        }

                        // Each dot written while debugging marks one failed attempt before the
                        // next poll.
                        Tools.Misc.Pause("5", false);
                        if (debug)
                        {
                            Program.logger.Write(".");
                        }
                    }
                }
                // Reached only when the loop runs zero times.
                return returnValue;
            }
            return returnValue;
        }

        /// <summary>
        /// With failIfUp false, returns true when the machine answers and false when it does not.
        /// With failIfUp true, the result is inverted: true when it stays unreachable, false when
        /// it answers. retries sets how many passes are made before giving up.
        /// </summary>
        public static bool MachineStatus(string failIfUp, string retries, string remoteMachine, NetworkCredential credential)
        {
            bool returnValue = false;
            failIfUp = SetStringProperty(failIfUp, false, false);
            retries = SetStringProperty(retries, false, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            string thisMessage = string.Empty;
            int thisRetriesInt = 0;
            int thisCounter = 0;

            if (Tools.Misc.isBool(failIfUp))
            {
                // returnValue holds the parsed failIfUp flag while the loop runs, not a running
                // result. Non-boolean text leaves it false, which means "expect the machine up".
                returnValue = Convert.ToBoolean(failIfUp);
            }

            // A non-numeric or zero retries value leaves 0, which the exit test below treats as a
            // single pass.
            if (Tools.Misc.isNumber(retries))
            {
                thisRetriesInt = Convert.ToInt32(retries);
            }

            Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_ATTEMPTING_TO_COMMUNICATE_WITH + remoteMachine + Properties.Resources.REMOTETOOLS_ATTEMPTING_TO_COMMUNICATE_WITH_END);

            while (true)
            {
                // Counts passes from 1. Example: retries "3" gives passes 1, 2 and 3, with two
                // pauses between them, and the exit test fires when the counter reaches 3.
                thisCounter = thisCounter + 1;
                // The retry count is also passed to NetworkConnection, so each pass of this loop
                // may retry internally as well; a single attempt passes 1, since 0 there means
                // retrying without limit.
                using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Properties.Resources.NETWORK_CONNECTION_PATH + remoteMachine, credential, Math.Max(thisRetriesInt, 1)))
                {

                    // The machine counts as up if any one of four resource-named directories can
                    // be seen under the forward-slash form of the machine path. The first match
                    // ends the method.
                    if (Directory.Exists(Properties.Resources.NETWORK_CONNECTION_PATH_FORWARD_SLASH + remoteMachine + Properties.Resources.NETWORK_CONNECTION_C_ADMIN) || Directory.Exists(Properties.Resources.NETWORK_CONNECTION_PATH_FORWARD_SLASH + remoteMachine + Properties.Resources.NETWORK_CONNECTION_D_ADMIN) || Directory.Exists(Properties.Resources.NETWORK_CONNECTION_PATH_FORWARD_SLASH + remoteMachine + Properties.Resources.NETWORK_CONNECTION_C_USERS) || Directory.Exists(Properties.Resources.NETWORK_CONNECTION_PATH_FORWARD_SLASH + remoteMachine + Properties.Resources.NETWORK_CONNECTION_D_USERS))
                    {
                        if (returnValue == false)
                        {
                            Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_MACHINE_IS_UP, false);
                            return true;
                        }
                        else
                        {
                            Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_MACHINE_IS_UP, false);
                            Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_MACHINE_IS_UP_BUT_SHOULD_NOT_BE_UP, 1);
                            return false;
                        }
                    }
                }
                // Either a single pass was asked for, or the last allowed pass has just failed to
                // see any of the directories.
                if (thisRetriesInt == 0 || thisRetriesInt == thisCounter)
                {

                    if (returnValue == false)
                    {
                        Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_MACHINE_IS_NOT_UP, false);
                        Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_UNABLE_TO_CONNECT_TO + remoteMachine + Properties.Resources.PERIOD_, 1);
                        return false;
                    }
                    else
                    {
                        Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_MACHINE_IS_DOWN, false);
                        Program.logger.WriteLineWarning(Properties.Resources.REMOTETOOLS_MACHINE_IS_DOWN_BUT_SHOULD_BE_DOWN);
                        return true;
                    }
                }
                // The pause and dot run only between passes, after the connection of the failed
                // pass has been disposed.
                Tools.Misc.Pause("5", false);
                Program.logger.Write(".");
            }

        }

        /// <summary>
        /// Returns true once the directory is absent, polling up to processTimeout + 1 times and
        /// pausing between attempts. It returns false if the directory is still present on the last
        /// attempt, or if the path is empty or malformed.
        /// </summary>
        public static bool IsNotDirectoryExist(string directory, string remoteMachine, NetworkCredential credential, bool debug = true, string processTimeout = "0")
        {

            processTimeout = SetStringProperty(processTimeout, false, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            directory = SetStringProperty(directory, true, false);
            bool returnValue = false;
            int thisTimeOutInt = 0;

            // Unlike IsDirectoryExist, the timeout changes only the attempt count here, not the
            // log text.
            if (Tools.Misc.isNumber(processTimeout))
            {
                thisTimeOutInt = Convert.ToInt32(processTimeout);
            }

            // An empty directory is reported even when debug is off.
            if (string.IsNullOrEmpty(directory))
            {
                Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_DIRECTORY_VARIABLE_IS_EMPTY, 1);
                return false;
            }

            if (!string.IsNullOrEmpty(directory))
            {
                if (debug)
                {
                    Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_CHECK_FOR_DIRECTORY_QUOTE + directory + Properties.Resources.REMOTETOOLS_IF_DIRECTORY_DOES_EXIST_QUOTE_THEN);
                }
                using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Properties.Resources.NETWORK_CONNECTION_PATH + remoteMachine, credential))
                {
                    System.IO.DirectoryInfo di = null;
                    try
                    {
                        // This first construction is the only guarded one. It rejects a malformed
                        // path before polling, and the loop below builds from the same string.
                        di = new System.IO.DirectoryInfo(directory);
                    }
                    catch (Exception exc)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                            Program.logger.WriteLineError(exc.Message + Properties.Resources.REMOTETOOLS_QUOTE_INDIRECTORY_QUOTE + directory + Properties.Resources.REMOTETOOLS_QUOTE, 1);
                        }
                        return false;
                    }

                    for (int i = 0; i < thisTimeOutInt + 1; i++)
                    {

                        // A new DirectoryInfo is needed on each pass because its Exists value is
                        // cached after the first read.
                        di = new System.IO.DirectoryInfo(directory);

                        // DirectoryInfo.Exists is false both when the directory is absent and when
                        // it cannot be reached, so either case counts as success here.
                        if (!di.Exists)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_SUCCESS, false);
                            }
                            return true;
                        }


                        // On the last attempt, a directory that still exists is a failure, and the
                        // method returns without pausing again.
                        if (i == thisTimeOutInt)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_DIRECTORY_EXISTS, false);
                                Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_DIRECTORY_QUOTE + directory + Properties.Resources.REMOTETOOLS_QUOTE, 1);
                            }
                            return false;
                        }
                        Tools.Misc.Pause("5", false);
                        if (debug)
                        {
                            Program.logger.Write(".");
                        }
                    }
                }
                return returnValue;
            }
            return returnValue;
        }

        /// <summary>
        /// Mirror of IsNotDirectoryExist: returns true as soon as the directory is seen, polling
        /// processTimeout + 1 times. Example: "0" means one check and no pause.
        /// </summary>
        public static bool IsDirectoryExist(string directory, string remoteMachine, NetworkCredential credential, bool debug = true, string processTimeout = "0")
        {

            processTimeout = SetStringProperty(processTimeout, false, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            directory = SetStringProperty(directory, true, false);
            bool returnValue = false;
            int thisTimeOutInt = 0;
            // The log text switches to the timeout wording only when processTimeout parses to a
            // non-zero number.
            string thisLogCommandText = Properties.Resources.REMOTETOOLS_CHECK_FOR_DIRECTORY;

            if (Tools.Misc.isNumber(processTimeout))
            {
                thisTimeOutInt = Convert.ToInt32(processTimeout);
                if (thisTimeOutInt != 0)
                {
                    thisLogCommandText = Properties.Resources.REMOTETOOLS_CHECK_FOR_DIRECTORY_WITH_TIMEOUT;
                }
            }

            if (string.IsNullOrEmpty(directory))
            {
                Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_DIRECTORY_VARIABLE_IS_EMPTY, 1);
                return false;
            }

            if (!string.IsNullOrEmpty(directory))
            {
                if (debug)
                {
                    Program.logger.WriteInfo(thisLogCommandText + Properties.Resources.REMOTETOOLS_DIRECTORY_QUOTE + directory + Properties.Resources.REMOTETOOLS_QUOTE);
                }
                using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Properties.Resources.NETWORK_CONNECTION_PATH + remoteMachine, credential))
                {
                    System.IO.DirectoryInfo di = null;
                    try
                    {
                        // Only this first construction is guarded. It rejects a malformed path
                        // before any attempt is made.
                        di = new System.IO.DirectoryInfo(directory);
                    }
                    catch (Exception exc)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                            Program.logger.WriteLineError(exc.Message + Properties.Resources.REMOTETOOLS_DIRECTORY + directory + Properties.Resources.REMOTETOOLS_QUOTE, 1);
                        }
                        return false;
                    }

                    for (int i = 0; i < thisTimeOutInt + 1; i++)
                    {

                        // A fresh DirectoryInfo on each attempt avoids the state cached by the
                        // previous object.
                        di = new System.IO.DirectoryInfo(directory);

                        if (di.Exists)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_SUCCESS, false);
                                Program.logger.WriteLineDim(Properties.Resources.REMOTETOOLS_DIRECTORY_EXISTS + directory + Properties.Resources.REMOTETOOLS_PERIOD);
                            }
                            return true;
                        }


                        // A directory that cannot be reached reads as missing. After the last
                        // attempt, that is reported as not existing.
                        if (i == thisTimeOutInt)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_DIRECTORY_DOES_NOT_EXIST, false);
                                Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_DIRECTORY_QUOTE + directory + Properties.Resources.REMOTETOOLS_QUOTE, 1);
                            }
                            return false;
                        }
                        Tools.Misc.Pause("5", false);
                        if (debug)
                        {
                            Program.logger.Write(".");
                        }
                    }
                }
                return returnValue;
            }
            return returnValue;
        }

        /// <summary>
        /// Writes each list entry as its own line. overwrite defaults to false when it is not a
        /// boolean string, so an existing file is then left untouched and the method returns false.
        /// Returns true only after the writer has been closed.
        /// </summary>
        public static bool WriteTextFile(string file, List<string> listOfText, string overwrite, string remoteMachine, NetworkCredential credential, bool debug = false)
        {
            bool returnValue = false;
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            file = SetStringProperty(file, false, false);
            overwrite = SetStringProperty(overwrite, false, false);

            bool thisOverwriteBool = false;

            // Only a string that Tools.Misc.isBool accepts can enable overwriting.
            if (Tools.Misc.isBool(overwrite))
            {
                thisOverwriteBool = Convert.ToBoolean(overwrite);
            }

            if (debug)
            {
                Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_DEBUG_ADD_TEXT_TO_FILE + file + Properties.Resources.REMOTETOOLS_QUOTE);
                if (string.IsNullOrEmpty(file))
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_WRITE_TEXT_FILE_FAILURE_NO_FILE, 1);
                    return false;
                }
            }

            // Catches an empty file name when debug is off; the debug branch above already
            // returned for that case.
            if (string.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_WRITE_TEXT_FILE_FAILURE_NO_FILE, 1);
                }
                return false;
            }

            using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Properties.Resources.NETWORK_CONNECTION_PATH + remoteMachine, credential))
            {
                try
                {
                    // The existence check runs inside the outer connection, so it sees the remote
                    // path with the supplied credential.
                    if (!thisOverwriteBool)
                    {
                        if (System.IO.File.Exists(file))
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                                Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_FILE_ALREADY_EXISTS_FOR + file + Properties.Resources.REMOTETOOLS_QUOTE, 1);
                            }
                            return false;
                        }
                    }
                    // A second connection to the same path is opened around the write itself and
                    // disposed before the success log.
                    using (Tools.NetworkConnection networkConnectionInteral = new Tools.NetworkConnection(Properties.Resources.NETWORK_CONNECTION_PATH + remoteMachine, credential))
                    {

                        try
                        {
                            System.IO.StreamWriter SW;
                            // File.CreateText creates the file or truncates an existing one, which
                            // is how overwrite takes effect once the check above has passed.
                            SW = System.IO.File.CreateText(file);
                            // A null list throws here. That exception is caught below and the
                            // method returns false.
                            foreach (string line in listOfText)
                            {
                                SW.WriteLine(line);
                            }
                            // Close flushes the buffered lines; the content is only complete on
                            // disk after this call.
                            SW.Close();
                        }

                        catch (Exception exc)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                                Program.logger.WriteLineError(exc.Message, 1);
                            }
                            return false;
                        }
                    }
                    if (debug)
                    {
                        Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_SUCCESS, false);
                    }
                    return true;
                }

                catch (Exception exc)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                        Program.logger.WriteLineError(exc.Message, 1);
                    }
                    return false;
                }

            }
        }

        /// <summary>
        /// Writes text to a path with no network connection or credentials. With append set, it
        /// adds to an existing file, starting on a new line. Returns true when the write succeeded.
        /// </summary>
        public static bool WriteTextFile(string file, string text, bool debug = true, bool append = false)
        {
            bool returnValue = false;
            file = SetStringProperty(file, false, false);
            text = SetStringProperty(text, true, false);

            if (debug)
            {
                Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_DEBUG_ADD_TEXT_TO_FILE + file + Properties.Resources.REMOTETOOLS_QUOTE);
                // The empty-name check runs only when debug is on. Without debug, an empty name
                // reaches File.WriteAllText, which throws; the catch below logs nothing and false
                // is returned.
                if (string.IsNullOrEmpty(file))
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_WRITE_TEXT_FILE_FAILURE_NO_FILE, 1);
                    return false;
                }
            }

            try
            {
                if (append)
                {
                    if (System.IO.File.Exists(file))
                    {
                        // The whole file is read only to inspect its last character before
                        // appending.
                        String textFileContent = System.IO.File.ReadAllText(file);
                        using (System.IO.StreamWriter w = new System.IO.StreamWriter(file, true))
                        {
                            // Example: existing content "a\nb" gets a line break and then "text"
                            // plus a line break, giving "a\nb\ntext\n". An empty file or one
                            // ending in \r or \n gets no extra break.
                            if (textFileContent.Length > 0 && textFileContent[textFileContent.Length - 1] != '\n' && textFileContent[textFileContent.Length - 1] != '\r') //Append to a txt file that is missing the last carriage return
                            {
                                w.WriteLine(); //Write the carriage return
                            }
                            w.WriteLine(text);
                        };
                    }
                    else
                    {
                        // Appending to a missing file creates it with WriteAllText, so the new
                        // file has no trailing line break, while text appended to an existing file
                        // ends with one.
                        System.IO.File.WriteAllText(file, text);
                    }
                }
                else
                {
                    // Without append, any existing content is replaced.
                    System.IO.File.WriteAllText(file, text);
                }
                returnValue = true;
            }
            catch (Exception exc)
            {
                if (debug)
                {
                    Program.logger.WriteLineYellow(Properties.Resources.REMOTETOOLS_UNABLE_TO_WRITE_TEXT_FILE, false);
                    Program.logger.WriteLineWarning(exc.Message);
                }
            }


            if (debug)
            {
                Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_SUCCESS, false);
            }
            return returnValue;
        }

        /// <summary>
        /// Remote text writer driven by string flags. Defaults when a flag is not a boolean string:
        /// overwrite true, append false, appendNewLine false, textOverwrite true. Returns true
        /// after the text is written, or when textOverwrite is false and the file already contains
        /// the text.
        /// </summary>
        public static bool WriteTextFile(string file, string text, string overwrite, string append, string appendNewLine, string textOverwrite, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            file = SetStringProperty(file, false, false);
            text = SetStringProperty(text, true, false);
            overwrite = SetStringProperty(overwrite, false, false);
            append = SetStringProperty(append, false, false);
            textOverwrite = SetStringProperty(textOverwrite, false, false);
            appendNewLine = SetStringProperty(appendNewLine, false, false);
            string currentFileText = string.Empty;

            //default settings
            bool thisOverwriteBool = true;
            bool thisAppendBool = false;
            bool thisAppendNewLineBool = false;
            bool returnValue = false;
            bool thisTextOverwriteBool = true;

            // textOverwrite controls the "already contains" shortcut below; it is separate from
            // overwrite, which decides what happens to an existing file.
            if (Tools.Misc.isBool(textOverwrite))
            {
                thisTextOverwriteBool = Convert.ToBoolean(textOverwrite);
            }

            if (Tools.Misc.isBool(appendNewLine))
            {
                thisAppendNewLineBool = Convert.ToBoolean(appendNewLine);
            }

            if (Tools.Misc.isBool(append))
            {
                thisAppendBool = Convert.ToBoolean(append);
            }

            if (Tools.Misc.isBool(overwrite))
            {
                thisOverwriteBool = Convert.ToBoolean(overwrite);
            }

            if (debug)
            {
                Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_DEBUG_ADD_TEXT_TO_FILE + file + Properties.Resources.REMOTETOOLS_QUOTE);
            }

            if (string.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_WRITE_TEXT_FILE_FAILURE_NO_FILE, 1);
                }
                return false;
            }


            try
            {
                //Disabling overwriting can cause side affects when changing the error message overwrite setting
                if (!thisTextOverwriteBool)
                {
                    currentFileText = ReadTextFile(file, remoteMachine, credential, false);
                    if (!string.IsNullOrEmpty(currentFileText))
                    {
                        // ReadTextFile returns this resource string for a missing file, so the
                        // comparison stops that sentinel from being searched for the text.
                        if (currentFileText != Properties.Resources.REMOTETOOLS_FILE_DOES_NOT_EXIST)
                        {
                            if (currentFileText.Contains(text))
                            {
                                if (debug)
                                {
                                    Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_SUCCESS, false);
                                    Program.logger.WriteLineWarning(Properties.Resources.REMOTETOOLS_OVERWRITE_DISABLED_FILE + file + Properties.Resources.REMOTETOOLS_ALREADY_CONTAINS_THE_DESIRED_TEXT);
                                }
                                return true;
                            }
                        }
                    }

                }
                using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Properties.Resources.NETWORK_CONNECTION_PATH + remoteMachine, credential))
                {
                    // Plain overwrite deletes the file first, so the write below always starts
                    // from a new file.
                    if (thisOverwriteBool && !thisAppendBool && !thisAppendNewLineBool)
                    {
                        if (System.IO.File.Exists(file))
                        {
                            try
                            {
                                System.IO.File.Delete(file);
                            }
                            catch (Exception exc)
                            {
                                // A failed delete is logged even when debug is off.
                                Program.logger.WriteLineYellow(Properties.Resources.REMOTETOOLS_UNABLE_TO_DELETE_THE_FILE, false);
                                Program.logger.WriteLineError(exc.Message, 1);
                                return false;
                            }
                        }
                    }
                    else if (System.IO.File.Exists(file) && !thisAppendBool && !thisAppendNewLineBool)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                            Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_OVERWRITE_DISABLED_FILE + file + Properties.Resources.REMOTETOOLS_QUOTE, 1);
                        }
                        return false;
                    }

                    // Either append flag switches to AppendAllText, which creates the file if it
                    // is missing. Example: appendNewLine "true" with append "false" writes a line
                    // break and then the text after the existing content.
                    if (!thisAppendBool && !thisAppendNewLineBool)
                    {
                        System.IO.File.WriteAllText(file, text);
                    }
                    else
                    {
                        if (thisAppendNewLineBool)
                        {
                            System.IO.File.AppendAllText(file, Environment.NewLine);
                        }
                        System.IO.File.AppendAllText(file, text);
                    }
                }

                returnValue = true;
            }

            catch (Exception exc)
            {
                // Without debug, the exception is swallowed and returnValue is still false when it
                // reaches the return below.
                if (debug)
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(exc.Message, 1);
                    return false;
                }
            }


            if (debug)
            {
                Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_SUCCESS, false);
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the resource "not found", "locked" or "unlocked" string, or an empty string for
        /// an empty file name. The test tries to open the file for read and write with no sharing,
        /// so any other open handle makes the open fail.
        /// </summary>
        public static string IsFileLocked(string file, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            System.IO.FileStream stream = null;

            file = SetStringProperty(file, false, false);

            if (debug)
            {
                Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_START_ISFILELOCKED_FOR + file + Properties.Resources.REMOTETOOLS_QUOTE);
            }

            if (string.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_FILE_VARIABLE_IS_EMPTY, 1);
                }
                return "";
            }

            using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Properties.Resources.NETWORK_CONNECTION_PATH + remoteMachine, credential))
            {

                try
                {
                    var fileInfo = new System.IO.FileInfo(file);
                    // A missing file is reported as not found before any open is tried, so it is
                    // never classed as locked.
                    if (!fileInfo.Exists)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineYellow(Properties.Resources.REMOTETOOLS_FILE_DOES_NOT_EXIST, false);
                            Program.logger.WriteLineWarning(Properties.Resources.REMOTETOOLS_FILE_DOES_NOT_EXIST_QUOTE + file + Properties.Resources.REMOTETOOLS_QUOTE_FAILURE);
                        }
                        return Properties.Resources.REMOTETOOLS_FILENOTFOUND;
                    }


                    // FileShare.None plus ReadWrite access requires that nobody else has the file
                    // open. An IOException from this call is read as "locked"; other exception
                    // types, such as access denied, are not caught here and leave the method after
                    // the connection is disposed.
                    stream = fileInfo.Open(System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);

                }


                catch (System.IO.IOException)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FILE_LOCKED, false);
                    }
                    return Properties.Resources.REMOTETOOLS_FILELOCKED;
                }

                finally
                {
                    // The probe stream is closed in every path, so the check itself does not leave
                    // the file locked. On the not-found path the stream is still null and nothing
                    // is closed.
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
            }

            if (debug)
            {
                Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_FILE_NOT_LOCKED, false);
            }
            return Properties.Resources.REMOTETOOLS_FILEUNLOCKED;
        }

        /// <summary>
        /// Fetches text from url through Tools.Misc.ReadTextFromWeb, with the given user name,
        /// password and optional proxy. No network share connection is made. An empty result comes
        /// back as an empty string, with any error message from the helper logged when debug is on.
        /// </summary>
        public static string ReadTextFromWeb(string url, string userName, string userPassword, WebProxy proxyServer = null, bool debug = true)
        {
            url = SetStringProperty(url, false, false);
            userName = SetStringProperty(userName, true, false);
            userPassword = SetStringProperty(userPassword, true, false);
            string returnString = string.Empty;
            string errorMessage = string.Empty;

            if (debug)
            {
                Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_START_READTEXTFROMWEB_FOR + url + Properties.Resources.REMOTETOOLS_QUOTE);
            }

            if (string.IsNullOrEmpty(url))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_FILE_VARIABLE_IS_EMPTY, 1);
                }
                return "";
            }
            // errorMessage is filled by reference, so an empty returnString can be told apart as
            // either a reported error or a response with no content.
            returnString = Tools.Misc.ReadTextFromWeb(url, userName, userPassword, ref errorMessage, "", proxyServer);

            if (string.IsNullOrEmpty(returnString))
            {
                if (debug)
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    else
                    {
                        Program.logger.WriteLineYellow(Properties.Resources.REMOTETOOLS_NOTHING_RETURNED_FROM, false);
                        Program.logger.WriteLineWarning(Properties.Resources.REMOTETOOLS_NOTHING_RETURNED_FROM_QUOTE);
                    }


                    // Without debug, an empty result also ends as an empty string, through the
                    // final return.
                    return "";
                }
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_COMPLETE, false);
                    // On success the full fetched text is echoed to the log.
                    Program.logger.WriteLineDim(returnString);
                }
            }
            return returnString;
        }

        /// <summary>
        /// Returns the file's text with every line followed by the resource newline string,
        /// including the last one. Example: "a\r\nb" becomes "a", newline, "b", newline. Other
        /// results: "" for an empty name, a fixed message for a malformed path, the resource "file
        /// does not exist" string for a missing file, or the exception message on a read error.
        /// </summary>
        public static string ReadTextFile(string file, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            file = SetStringProperty(file, false, false);
            string returnString = string.Empty;
            System.IO.FileInfo fileInfo = null;

            if (debug)
            {
                Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_START_READTEXTFILE_FOR + file + Properties.Resources.REMOTETOOLS_QUOTE);
            }

            if (string.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_FILE_VARIABLE_IS_EMPTY, 1);
                }
                return "";
            }

            if (!string.IsNullOrEmpty(file))
            {
                try
                {
                    // The constructor only validates the path string. Its Exists value is first
                    // read inside the connection below, which is when the file system is actually
                    // queried.
                    fileInfo = new FileInfo(file);
                }
                catch (Exception exc)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                        Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_TEXTFILE_EXISTS_BUT_UNABLE_READ + exc.Message, 1);
                    }
                    return "A invalid argument or parameter was passed to the function.";
                }

                string thisCommand = string.Empty;
                using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Properties.Resources.NETWORK_CONNECTION_PATH + remoteMachine, credential))
                {
                    if (fileInfo.Exists)
                    {
                        try
                        {
                            System.IO.StreamReader SR;
                            // ReadLine strips each original line ending, so the output uses the
                            // resource newline throughout, whatever line endings the file had.
                            SR = new System.IO.StreamReader(file);
                            thisCommand = SR.ReadLine();
                            while (thisCommand != null)
                            {
                                returnString = returnString + thisCommand + Properties.Resources.REMOTETOOLS_NEWLINE;
                                thisCommand = SR.ReadLine();
                            }
                            // Close sits in its own try so that a failure while closing does not
                            // replace text that was read successfully.
                            try
                            {
                                SR.Close();
                            }
                            catch (Exception)
                            {
                                //Not sure why this would fail. Its not necessary to close the SR.
                            }

                            if (debug)
                            {
                                Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_COMPLETE, false);
                            }
                        }
                        catch (Exception exc)
                        {
                            // A read error returns the exception text in place of file content,
                            // which the caller receives as a normal string.
                            returnString = exc.Message;
                            if (debug)
                            {
                                Program.logger.WriteLineYellow(Properties.Resources.REMOTETOOLS_UNABLE_TO_READ_THE_FILE, false);
                                Program.logger.WriteLineWarning(exc.Message);
                            }
                        }
                    }
                    else
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineYellow(Properties.Resources.REMOTETOOLS_FAILED_TO_FIND_EXPECTED_OUTPUT, false);
                            Program.logger.WriteLineWarning(Properties.Resources.REMOTETOOLS_FAILED_TO_FIND_EXPECTED_OUTPUT_QUOTE + file + Properties.Resources.REMOTETOOLS_QUOTE_FAILURE);
                        }
                        return Properties.Resources.REMOTETOOLS_FILE_DOES_NOT_EXIST;
                    }
                }
                return returnString;
            }
            return returnString;
        }

        /// <summary>
        /// Reads the whole file through ReadStreamTextFile with debug forced on, then looks keyName
        /// up in that text with Tools.Misc.GetValueFromString, using the comma resource string as
        /// the separator. Returns the found value, or an empty string when the file yields no text
        /// or no value is found.
        /// </summary>
        public static string GetValueFromTextFile(string file, string keyName, string remoteMachine, NetworkCredential credential, bool debug = true)
        {

            file = SetStringProperty(file, false, false);
            keyName = SetStringProperty(keyName, true, false);
            string returnString = string.Empty;
            string thisLine = string.Empty;
            thisLine = ReadStreamTextFile(file, remoteMachine, credential, true);


            // No text from the file ends the lookup silently, before the start-of-lookup log line.
            if (string.IsNullOrEmpty(thisLine))
            {
                return "";
            }
            if (debug)
            {
                Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_START_GETVALUEFROMTEXTFILE_FOR + keyName + Properties.Resources.REMOTETOOLS_QUOTE);
            }

            // An empty result from the lookup is treated as "not found", so a key whose value is
            // empty cannot be told apart from a missing key.
            returnString = Tools.Misc.GetValueFromString(thisLine, keyName, Properties.Resources.REMOTETOOLS_COMMA, true);

            if (string.IsNullOrEmpty(returnString))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_FAILED_TO_FIND_TEXT_QUOTE + keyName + Properties.Resources.REMOTETOOLS_QUOTE_FAILURE + file + Properties.Resources.REMOTETOOLS_QUOTE, 1);
                }
                return "";
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_SUCCESS, false);
                }
                return returnString;
            }

        }

        /// <summary>
        /// Returns one value from an XML file on the remote machine: the attribute attributeName at
        /// the node addressed by xmlPath. Returns an empty string when the path or file name is
        /// empty, the file is missing or cannot be opened, or the value is empty.
        /// </summary>
        public static string GetValueFromXMLFile(string file, string xmlPath, string attributeName, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            file = SetStringProperty(file, false, false);
            attributeName = SetStringProperty(attributeName, true, false);
            xmlPath = SetStringProperty(xmlPath, true, false);
            string returnString = string.Empty;
            bool isDocumentOpen = false;

            if (debug)
            {
                // With an empty xmlPath the second log line prints an empty path, and the check
                // below then fails the call.
                if (!string.IsNullOrEmpty(xmlPath))
                {
                    Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_START_GETVALUEFROMXMLFILE_FOR + attributeName + Properties.Resources.REMOTETOOLS_XML_PATH + xmlPath + Properties.Resources.REMOTETOOLS_QUOTE);
                }
                else
                {
                    Program.logger.WriteInfo(Properties.Resources.REMOTETOOLS_FOR_THE_XML_FILE_AT + xmlPath + Properties.Resources.REMOTETOOLS_QUOTE);
                }
            }

            // xmlPath is checked before file, so when both are empty only this failure is
            // reported.
            if (string.IsNullOrEmpty(xmlPath))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_FILE_VARIABLE_IS_EMPTY, 1);
                }
                return "";
            }

            if (string.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_FILE_VARIABLE_IS_EMPTY, 1);
                }
                return "";
            }



            using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Properties.Resources.NETWORK_CONNECTION_PATH + remoteMachine, credential))
            {
                // The file check runs inside the connection, so the remote path is evaluated with
                // the supplied credential.
                if (!System.IO.File.Exists(file))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                        Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_FILE_NOT_FOUND + file + Properties.Resources.REMOTETOOLS_QUOTE, 1);
                    }
                    return "";
                }

                // Tools.XMLTools.GetValue takes no document argument, so it reads from what Open
                // just loaded. The two calls must stay in this order and inside the connection.
                isDocumentOpen = Tools.XMLTools.Open(file);
                if (isDocumentOpen == false)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                        Program.logger.WriteLineError(Properties.Resources.REMOTETOOLS_UNABLE_TO_OPEN_THE_SPECIFIED_XML + file + Properties.Resources.REMOTETOOLS_QUOTE, 1);
                    }
                    return "";
                }
                returnString = Tools.XMLTools.GetValue(xmlPath, attributeName);
            }

            // An attribute that exists with an empty value is reported as not found.
            if (string.IsNullOrEmpty(returnString))
            {

                if (debug)
                {
                    Program.logger.WriteLineRed(Properties.Resources.REMOTETOOLS_FAILED, false);
                    Program.logger.WriteLineWarning(Properties.Resources.REMOTETOOLS_FAILED_TO_FIND_SPECIFIED_VALUE);
                }
                return "";
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(Properties.Resources.REMOTETOOLS_COMPLETE, false);
                }
                return returnString;
            }

        }

    }
}
