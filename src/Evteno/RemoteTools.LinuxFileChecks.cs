/*
 * Checks, renames and moves files and directories on a remote Linux host, and copies files between
 * that host and the local machine. It works through the shared Chilkat SFtp session and falls back
 * to shell commands sent through LinuxExec. Each public method first passes its string arguments
 * through SetStringProperty and rejects empty required values with an error naming the missing
 * element of the tasks file. It then reopens the SFtp session if it is not connected. The four
 * existence checks poll: each attempt opens the path, reads the failureInfo value out of
 * LastErrorText, and pauses before the next try until the processTimeout count is used up. Every
 * method returns a bool and writes console output only when debug is true.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using Chilkat;
using Oracle.ManagedDataAccess.Client;
using Tools;
using static Evteno.Program;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Wraps a value in single quotes so that spaces and shell metacharacters in a path reach
        /// mv as one literal argument. A quote cannot appear inside single quotes, so each embedded
        /// quote is replaced by closing the quote, adding an escaped quote and reopening. For
        /// example, a'b becomes 'a'\''b'.
        /// </summary>
        private static string ShellQuote(string value)
        {
            return "'" + value.Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Renames a remote path over SFTP. If that fails and sudoEnabled is set, it retries with
        /// "sudo mv" through LinuxExec. It returns true when either attempt succeeds. It returns
        /// false on a missing required value, a failed sudo retry, or a failed SFTP rename when
        /// sudo is off.
        /// </summary>
        public static bool LinuxRename(string fileSource, string fileTarget, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            // File Rename [File] to [NewName] with [Remote Machine] using [Username] and [Password]

            bool complete = false;

            remoteMachine = SetStringProperty(remoteMachine, false, false);
            fileSource = SetStringProperty(fileSource, true, false);
            fileTarget = SetStringProperty(fileTarget, true, false);


            if (debug) logger.WriteInfo("Renaming file '" + fileSource + "' to '" + fileTarget + "'.");
            // The required values are checked in the order file, newName, remoteMachine, so only
            // the first missing one is reported.
            if (string.IsNullOrEmpty(fileSource))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'file' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(fileTarget))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'newName' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'remoteMachine' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else
            {
                // The SFtp session is shared by every method here. When it has dropped, a new one
                // is built from Program.remoteMachine, Program.credential and privateKey, not from
                // this method's remoteMachine and credential parameters. Both the connect and idle
                // timeouts are set from linuxConnectTimeoutMs.
                if (!sftp.IsConnected)
                {
                    sftp = new SFtp();
                    sftp = SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, privateKey, true);
                    sftp.ConnectTimeoutMs = linuxConnectTimeoutMs;
                    sftp.IdleTimeoutMs = linuxConnectTimeoutMs;
                }


                // RenameFileOrDir handles directories as well as files. Its bool result becomes
                // the method's result unless the sudo retry runs.
                complete = sftp.RenameFileOrDir(fileSource, fileTarget);
                if (!complete)
                {
                    if (sudoEnabled)
                    {
                        // try with sudo
                        string response = String.Empty;
                        // The retry runs as a separate shell command, so both paths are quoted
                        // with ShellQuote. The remoteMachine and credential parameters are passed
                        // through to LinuxExec, and the command output is collected into response
                        // for the error message.
                        int exitCode = LinuxExec("sudo mv " + ShellQuote(fileSource) + " " + ShellQuote(fileTarget), "$", "", remoteMachine, credential, ref response, false);
                        // Exit codes 0 and -2 both count as success here. Any other code logs the
                        // collected response and returns false.
                        if (exitCode == 0 || exitCode == -2)
                        {
                            if (debug) logger.WriteLineGreen("Done", false);
                            complete = true;
                        }
                        else
                        {
                            if (debug)
                            {
                                logger.WriteLineRed("Failed", false);
                                logger.WriteLineError("Failed to rename '" + fileSource + "'" + response, 1);
                            }

                            return false;
                        }


                    }
                    else
                    {
                        if (debug)
                        {
                            logger.WriteLineRed("Failed", false);
                            // Pulls the failureInfo value out of Chilkat's LastErrorText. If it is
                            // no_such_file (compared in lower case), a not-found message is
                            // logged. Otherwise the extracted text is logged, or the whole
                            // LastErrorText when nothing was extracted.
                            string errText = Misc.GetValueFromString(sftp.LastErrorText, "failureInfo", "LastMethodSuccess", true);
                            if (!string.IsNullOrEmpty(errText))
                            {
                                if (errText.ToLower() == "no_such_file")
                                    logger.WriteLineError("File '" + fileTarget + "' not found.", 1);
                                else
                                    logger.WriteLineError(errText + ".", 1);
                            }
                            else
                                logger.WriteLineError(sftp.LastErrorText, 1);

                        }

                        return false;
                    }
                }
                else
                {
                    if (debug) logger.WriteLineGreen("Done", false);
                    complete = true;
                }

            }
            return complete;
        }

        /// <summary>
        /// Moves a file within the remote host or between the local machine and the host. The route
        /// depends on whether each path contains '/': a path with '/' is treated as remote, and one
        /// without as local. Cross-machine moves are a LinuxCopy followed by deleting the source,
        /// and the delete runs only after the copy succeeds.
        /// </summary>
        public static bool LinuxMove(string fileSource, string fileTarget, string remoteMachine, NetworkCredential credential, string overwrite = "true", bool debug = true)
        {
            // File Copy/Move [File] to [Path] with [Remote Machine] using [Username] and [Password]

            bool complete = false;

            // overwrite stays a string because it is passed unchanged to LinuxCopy. The parsed
            // Boverwrite is used only within this method.
            overwrite = SetStringProperty(overwrite, false, false);

            remoteMachine = SetStringProperty(remoteMachine, false, false);
            fileSource = SetStringProperty(fileSource, true, false);
            fileTarget = SetStringProperty(fileTarget, true, false);

            bool Boverwrite = true;
            // Any value that Misc.isBool rejects, including an empty one, leaves Boverwrite at its
            // default of true.
            if (Misc.isBool(overwrite)) Boverwrite = Convert.ToBoolean(overwrite);
            FileInfo fi = null;



            if (debug) logger.WriteInfo("Moving file from '" + fileSource + "' to '" + fileTarget + "'.");
            if (string.IsNullOrEmpty(fileSource))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'file' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(fileTarget))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'path' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'remoteMachine' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else
            {
                if (!sftp.IsConnected)
                {
                    sftp = new SFtp();
                    sftp = SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, privateKey, true);
                    sftp.ConnectTimeoutMs = linuxConnectTimeoutMs;
                    sftp.IdleTimeoutMs = linuxConnectTimeoutMs;
                }

                // remove destination file if exist

                if (Boverwrite)
                {
                    // With overwrite on, the target is first removed as a file and, if that fails,
                    // as a directory. A failed removal does not stop the move, since the target
                    // may not exist yet.
                    complete = sftp.RemoveFile(fileTarget);
                    if (!complete)
                        complete = sftp.RemoveDir(fileTarget);
                }

                // move from linux to linux
                if (fileSource.IndexOf('/') != -1 && fileTarget.IndexOf('/') != -1)
                {
                    string keyword = string.Empty;
                    // -f lets mv replace an existing target without prompting, which matches the
                    // overwrite setting.
                    if (Boverwrite) keyword = "-f ";
                    string response = string.Empty;
                    // Both paths are quoted with ShellQuote so that names with spaces or quotes
                    // arrive as single arguments to mv.
                    int exitCode = LinuxExec("mv " + keyword + ShellQuote(fileSource) + " " + ShellQuote(fileTarget), "$", "", remoteMachine, credential, ref response, false);
                    // Exit codes -1, -2 and 0 all count as success. Any other code fails. The mv
                    // output is logged with its "mv:" prefix removed, or as a not-found message
                    // when it contains "No such file".
                    if (exitCode != -1 && exitCode != -2 && exitCode != 0)
                    {
                        if (debug)
                        {
                            logger.WriteLineRed("Failed", false);
                            if (!string.IsNullOrEmpty(response))
                            {
                                if (response.Contains("No such file"))
                                    logger.WriteLineError("Failed to move '" + fileSource + "' to '" + fileTarget + "'. File not found.", 1);
                                else
                                    logger.WriteLineError("Failed to move '" + fileSource + "' to '" + fileTarget + "'. " + response.Replace("mv:", "").Trim(), 1);
                            }
                            else
                                logger.WriteLineError("Failed to move '" + fileSource + "' to '" + fileTarget + "'.", 1);
                        }

                        return false;
                    }
                    complete = true;

                }



                // move from windows to linux
                if (fileSource.IndexOf('/') == -1 && fileTarget.IndexOf('/') != -1)
                {
                    try
                    {
                        // The FileInfo constructor throws on a malformed local path. That
                        // exception is caught and reported as a failed move rather than escaping
                        // to the caller.
                        fi = new FileInfo(fileSource);
                    }
                    catch (Exception ex)
                    {
                        if (debug)
                        {
                            logger.WriteLineRed("Failed", false);
                            logger.WriteLineError("Failed to move because " + ex.Message, 1);
                        }

                        return false;
                    }

                    // The local source must exist before anything is copied. A missing file
                    // returns false without touching the remote side.
                    if (!fi.Exists)
                    {
                        if (debug)
                        {
                            logger.WriteLineRed("Failed", false);
                            logger.WriteLineError("File '" + fileSource + "' not found.", 1);
                        }

                        return false;
                    }
                    else
                    {
                        // LinuxCopy uploads the local file with the same overwrite string. The
                        // local file is deleted only when the copy reported success. A failed copy
                        // leaves the source in place and falls through to the failure report
                        // below.
                        complete = LinuxCopy(fileSource, fileTarget, overwrite, remoteMachine, credential, false);
                        try
                        {
                            if (complete)
                                fi.Delete();
                        }
                        catch (Exception ex1)
                        {
                            if (debug)
                            {
                                logger.WriteLineRed("Failed", false);
                                logger.WriteLineError(ex1.Message, 1);
                            }

                            return false;

                        }
                    }



                }

                // A remote-to-local move downloads with LinuxCopy and then removes the remote
                // source with LinuxDelete. If that delete fails, the downloaded copy remains
                // locally and false is returned with a move-failure message.
                if (fileSource.IndexOf('/') != -1 && fileTarget.IndexOf('/') == -1)
                {
                    // move from linux to windows
                    complete = LinuxCopy(fileSource, fileTarget, overwrite, remoteMachine, credential, false);
                    if (complete)
                    {
                        complete = LinuxDelete(fileSource, "", "", remoteMachine, credential, false);
                        if (complete == false)
                        {
                            if (debug)
                            {
                                logger.WriteLineRed("Failed", false);
                                logger.WriteLineError("Failed to move '" + fileSource + "' to '" + remoteMachine + "'.", 1);

                            }

                            return false;
                        }
                    }

                }

                // The message logged here comes from the SFtp session's LastErrorText, with
                // no_such_file rewritten to "File not found" before it is printed.
                if (!complete)
                {

                    if (debug)
                    {
                        logger.WriteLineRed("Failed", false);
                        string errText = Misc.GetValueFromString(sftp.LastErrorText, "failureInfo", "LastMethodSuccess", true);
                        if (errText.ToLower() == "no_such_file")
                            errText = "File not found";

                        if (!string.IsNullOrEmpty(errText))
                        {
                            if (errText.ToLower() == "no_such_file")
                                logger.WriteLineError("File '" + fileTarget + "' not found.", 1);
                            else
                                logger.WriteLineError(errText + ".", 1);
                        }
                        else
                            logger.WriteLineError(sftp.LastErrorText, 1);

                    }

                    return false;
                }
                else
                {
                    if (debug) logger.WriteLineGreen("Done", false);
                }



            }
            return complete;
        }

        /// <summary>
        /// Waits for a remote file to be absent. Each attempt opens it read-only with openExisting.
        /// A non-empty failureInfo means the open failed, so the file is taken as gone and the
        /// method returns true. Any open failure counts, not only no_such_file.
        /// </summary>
        public static bool LinuxIsFileNotExist(string file, string remoteMachine,
            NetworkCredential credential, string processTimeout = "0", bool debug = true)
        {
            // Check File If Not Exist [File] Continue To Next Task With [RemoteMachine] Using [Username] And [Password] Wait  [ProcessTimeout] Second If File Not Exist

            bool complete = false;

            remoteMachine = SetStringProperty(remoteMachine, false, false);
            processTimeout = SetStringProperty(processTimeout, false, false);
            file = SetStringProperty(file, true, false);

            // A processTimeout that Misc.isNumber rejects leaves this at 0, which allows exactly
            // one attempt.
            int iProcessTimeout = 0;
            string responseStr = string.Empty;
            int size = 0;

            if (Misc.isNumber(processTimeout)) iProcessTimeout = Convert.ToInt32(processTimeout);

            if (debug) logger.WriteInfo("Waiting '" + file + "' if file not exist ....");

            if (string.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'file' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'remoteMachine ' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else
            {
                if (!sftp.IsConnected)
                {
                    sftp = new SFtp();
                    sftp = SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, privateKey, true);
                    sftp.ConnectTimeoutMs = linuxConnectTimeoutMs;
                    sftp.IdleTimeoutMs = linuxConnectTimeoutMs;
                }

                // The loop makes iProcessTimeout + 1 attempts, with Misc.Pause("3") between them.
                // For example, processTimeout "2" tries at i = 0, 1 and 2, pausing twice, and then
                // gives up with responseStr empty.
                for (int i = 0; ; i++)
                {
                    string handle;
                    handle = sftp.OpenFile(file, "readOnly", "openExisting");
                    size = sftp.GetFileSize32(handle, true, true);

                    responseStr = Misc.GetValueFromString(sftp.LastErrorText, "failureInfo", "LastMethodSuccess", true);
                    if (!string.IsNullOrEmpty(responseStr)) break;
                    // The file is still there: its handle is closed before the next attempt.
                    sftp.CloseHandle(handle);
                    // The attempt count is checked after the handle is closed and before the
                    // pause, so the last attempt neither leaks a handle nor waits needlessly.
                    if (i == iProcessTimeout) break;
                    Misc.Pause("3", false);
                    if (debug) logger.Write(".");
                }

                // A non-empty responseStr can only come from the break after a failed open, so it
                // marks the file as absent.
                if (!string.IsNullOrEmpty(responseStr))
                {
                    if (debug) logger.WriteLineGreen("Done", false);

                    complete = true;
                }
                else
                {

                    if (debug)
                    {
                        logger.WriteLineRed("Failed", false);
                        // Reaching this branch means responseStr is empty, so the raw
                        // LastErrorText is what gets logged.
                        if (responseStr.ToLower() != "no_such_file")
                        {
                            if (!String.IsNullOrEmpty(responseStr))
                                logger.WriteLineError(responseStr, 1);
                            else
                                logger.WriteLineError(sftp.LastErrorText, 1);
                        }

                    }
                    complete = false;
                }
            }

            return complete;
        }


        /// <summary>
        /// Waits for a remote file to exist and, optionally, to be larger than a size given in MB.
        /// It mirrors LinuxIsFileNotExist with the test inverted: an empty failureInfo means the
        /// open succeeded, so the handle is closed and polling stops.
        /// </summary>
        public static bool LinuxIsFileExist(string file, string remoteMachine,
            NetworkCredential credential, string sizeGreaterThan = null, string processTimeout = "0", bool debug = true)
        {
            // Check file Exist [File] Or Size Is Great Than  [SizeGreaterThanMB]  MB With [RemoteMachine] Using [Username] And [Password] Wait  [ProcessTimeout] Second If File Not Exist

            bool complete = false;


            remoteMachine = SetStringProperty(remoteMachine, false, false);
            processTimeout = SetStringProperty(processTimeout, false, false);
            sizeGreaterThan = SetStringProperty(sizeGreaterThan, false, false);
            file = SetStringProperty(file, true, false);

            int iProcessTimeout = 0;
            string action = "Checking";
            string responseStr = string.Empty;
            int maxFileSize = 0;
            int iFileSize = 0;

            // Only a non-zero numeric timeout changes the log wording to "Waiting". Either way,
            // the number of attempts is iProcessTimeout + 1.
            if (Misc.isNumber(processTimeout))
            {
                iProcessTimeout = Convert.ToInt32(processTimeout);
                if (iProcessTimeout != 0)
                {
                    action = "Waiting";
                }
            }

            // A non-empty sizeGreaterThan that is not numeric leaves maxFileSize at 0. The size
            // test then passes for any file longer than 0 bytes.
            if (Misc.isNumber(sizeGreaterThan)) maxFileSize = Convert.ToInt32(sizeGreaterThan);

            if (debug) logger.WriteInfo(action + " file exist '" + file + "' ....");

            if (string.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'file' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'remoteMachine ' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else
            {
                if (!sftp.IsConnected)
                {
                    sftp = new SFtp();
                    sftp = SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, privateKey, true);
                    sftp.ConnectTimeoutMs = linuxConnectTimeoutMs;
                    sftp.IdleTimeoutMs = linuxConnectTimeoutMs;
                }

                for (int i = 0; ; i++)
                {
                    string handle;
                    handle = sftp.OpenFile(file, "readOnly", "openExisting");
                    // The size is read while the handle is open. The loop exits on the first
                    // successful attempt, so iFileSize then holds the size from that open.
                    iFileSize = sftp.GetFileSize32(handle, true, true);
                    responseStr = Misc.GetValueFromString(sftp.LastErrorText, "failureInfo", "LastMethodSuccess", true);
                    if (string.IsNullOrEmpty(responseStr))
                    {
                        sftp.CloseHandle(handle);
                        break;
                    }
                    // After a failed open there is no handle to close. Once the last allowed
                    // attempt fails, the loop ends with responseStr still holding the failure
                    // text.
                    if (i == iProcessTimeout) break;
                    Misc.Pause("3", false);
                    if (debug) logger.Write(".");
                }

                if (string.IsNullOrEmpty(responseStr))
                {
                    if (debug) logger.WriteLineGreen("Done", false);

                    // The size test runs only when sizeGreaterThan was given. Without it,
                    // existence alone returns true.
                    if (!string.IsNullOrEmpty(sizeGreaterThan))
                    {
                        if (debug) logger.WriteInfo("Checking if file '" + file + "' greater that '" + sizeGreaterThan + "' MB .... ");
                        // sizeGreaterThan is in MB and GetFileSize32 returns bytes, so the
                        // threshold is converted to bytes. For example, sizeGreaterThan "5" passes
                        // for a file larger than 5242880 bytes.
                        if ((long)maxFileSize * 1024 * 1024 < iFileSize)
                        {
                            if (debug) logger.WriteLineGreen("Done", false);
                            complete = true;
                        }
                        else
                        {
                            if (debug)
                            {
                                logger.WriteLineRed("Failed", false);
                                logger.WriteLineError("File '" + file + "' " + iFileSize + "' KB not greater that '" + sizeGreaterThan + "' MB.", 1);
                            }
                            complete = false;
                        }


                    }
                    else
                        complete = true;


                }
                else
                {

                    if (debug)
                    {
                        logger.WriteLineRed("Failed", false);
                        // no_such_file gets its own "No such file" message. Any other failure text
                        // is logged as extracted, or LastErrorText is logged when the extraction
                        // is empty.
                        if (responseStr.ToLower() != "no_such_file")
                        {
                            if (!String.IsNullOrEmpty(responseStr))
                                logger.WriteLineError(responseStr, 1);
                            else
                                logger.WriteLineError(sftp.LastErrorText, 1);
                        }
                        else
                            logger.WriteLineError("File '" + file + "'...No such file.", 1);

                    }
                    complete = false;
                }
            }

            return complete;
        }

        /// <summary>
        /// Waits for a remote directory to be absent, using OpenDir in place of OpenFile. Unlike
        /// the file check, it returns from inside the loop. It returns true as soon as one open
        /// fails, and false once all iProcessTimeout + 1 attempts have opened the directory.
        /// </summary>
        public static bool LinuxIsDirectoryNotExist(string directory, string remoteMachine,
            NetworkCredential credential, string processTimeout = "0", bool debug = true)
        {
            // Check if Directory If Not Exist [Directory] Continue To Next Task With [RemoteMachine] Using [Username] And [Password] Wait  [ProcessTimeout] Second If File Not Exist

            remoteMachine = SetStringProperty(remoteMachine, false, false);
            processTimeout = SetStringProperty(processTimeout, false, false);
            directory = SetStringProperty(directory, true, false);

            int iProcessTimeout = 0;
            string responseStr = string.Empty;


            // A non-numeric timeout leaves iProcessTimeout at 0, so the directory is tried once
            // with no pause.
            if (Misc.isNumber(processTimeout)) iProcessTimeout = Convert.ToInt32(processTimeout);

            if (debug) logger.WriteInfo("Waiting directory '" + directory + "' if not exist ....");

            if (string.IsNullOrEmpty(directory))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'directory' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'remoteMachine ' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else
            {
                if (!sftp.IsConnected)
                {
                    sftp = new SFtp();
                    sftp = SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, privateKey, true);
                    sftp.ConnectTimeoutMs = linuxConnectTimeoutMs;
                    sftp.IdleTimeoutMs = linuxConnectTimeoutMs;
                }

                for (int i = 0; ; i++)
                {
                    string handle = sftp.OpenDir(directory);

                    responseStr = Misc.GetValueFromString(sftp.LastErrorText, "failureInfo", "LastMethodSuccess", true);
                    // Any failure text counts as absence, so an OpenDir failure for another reason
                    // is also reported as "is not exist".
                    if (!string.IsNullOrEmpty(responseStr))
                    {
                        if (debug)
                        {
                            logger.WriteLineGreen("Done", false);
                            logger.WriteLineInfo("Directory '" + directory + "' is not exist");
                        }

                        break;
                    }
                    // The directory still opened, so its handle is closed before the next try.
                    sftp.CloseHandle(handle);
                    // The attempt count is checked after the handle is closed. For example, with
                    // processTimeout "1" the method fails after the second successful open, having
                    // paused once.
                    if (i == iProcessTimeout)
                    {
                        {
                            if (debug)
                            {
                                logger.WriteLineRed("Failed", false);
                                logger.WriteLineError("Directory '" + directory + "' is exist.", 1);
                            }
                            return false;
                        }
                    }
                    Misc.Pause("3", false);
                    if (debug) logger.Write(".");
                }


                return true;
            }
        }


        /// <summary>
        /// Waits for a remote directory to exist. OpenDir is retried up to iProcessTimeout + 1
        /// times with Misc.Pause("3") between attempts, and the method returns true on the first
        /// successful open.
        /// </summary>
        public static bool LinuxIsDirectoryExist(string directory, string remoteMachine,
            NetworkCredential credential, string processTimeout = "0", bool debug = true)
        {
            // Check if Directory Exist [Directory] Continue To Next Task With [RemoteMachine] Using [Username] And [Password] Wait  [ProcessTimeout] Second If Directory Not Exist

            remoteMachine = SetStringProperty(remoteMachine, false, false);
            processTimeout = SetStringProperty(processTimeout, false, false);
            directory = SetStringProperty(directory, true, false);

            int iProcessTimeout = 0;
            string action = "Checking";
            string responseStr = string.Empty;


            if (Misc.isNumber(processTimeout))
            {
                iProcessTimeout = Convert.ToInt32(processTimeout);
                if (iProcessTimeout != 0)
                {
                    action = "Waiting";
                }
            }


            if (debug) logger.WriteInfo(action + " directory '" + directory + "' if exist ....");


            if (string.IsNullOrEmpty(directory))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'directory' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    logger.WriteLineRed("Failed", false);
                    logger.WriteLineError("Value of the required element 'remoteMachine ' in '" + tasksFileName + "' is missing.", 1);
                }
                return false;
            }
            else
            {
                if (!sftp.IsConnected)
                {
                    sftp = new SFtp();
                    sftp = SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, privateKey, true);
                    sftp.ConnectTimeoutMs = linuxConnectTimeoutMs;
                    sftp.IdleTimeoutMs = linuxConnectTimeoutMs;
                }

                for (int i = 0; ; i++)
                {
                    string handle = sftp.OpenDir(directory);


                    responseStr = Misc.GetValueFromString(sftp.LastErrorText, "failureInfo", "LastMethodSuccess", true);
                    // An empty failureInfo means OpenDir succeeded, so the handle is closed before
                    // the loop is left.
                    if (string.IsNullOrEmpty(responseStr))
                    {
                        sftp.CloseHandle(handle);
                        break;
                    }
                    // Once the last allowed attempt fails, the loop ends with responseStr holding
                    // the failure text, which leads to the false result below.
                    if (i == iProcessTimeout) break;
                    Misc.Pause("3", false);
                    if (debug) logger.Write(".");
                }

                if (string.IsNullOrEmpty(responseStr))
                {
                    if (debug) logger.WriteLineGreen("Done", false);
                    return true;
                }
                else
                {

                    if (debug)
                    {
                        logger.WriteLineRed("Failed", false);
                        // no_such_file produces only the "Failed" marker with no error line. Other
                        // failure texts are logged as extracted, or LastErrorText is logged when
                        // the extraction is empty.
                        if (responseStr.ToLower() != "no_such_file")
                        {
                            if (!String.IsNullOrEmpty(responseStr))
                                logger.WriteLineError(responseStr, 1);
                            else
                                logger.WriteLineError(sftp.LastErrorText, 1);
                        }


                    }
                    return false;
                }
            }
        }


    }
}
