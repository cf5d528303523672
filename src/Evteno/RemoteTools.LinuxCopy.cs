/*
 * Runs file operations against a remote Linux machine: unpacking a gzip tar archive there, copying
 * a single file, and copying a directory tree. Each method passes its string arguments through
 * SetStringProperty, rejects empty required values, and returns false on the failures it detects,
 * writing reasons to Program.logger only when debug is set. Work that stays on the remote side
 * builds a shell command from QuoteShellArgument pieces and runs it with LinuxExec, whose exit
 * code decides the result. Transfers between the local machine and the remote one go through the
 * shared Chilkat SFtp connection in sftp, which LinuxCopy opens on demand from Program's
 * connection settings and rebuilds once when opening a remote file fails. The direction of a copy
 * follows from whether each path contains a '/'.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Evteno
{
    public partial class RemoteTools
    {   
        /// <summary>
        /// Unpacks a gzip-compressed tar archive that already sits on the remote machine into a
        /// directory there, returning true when LinuxExec reports success. Nothing is transferred;
        /// both paths are remote paths, and the target directory must already exist, because tar's
        /// -C switch does not create it.
        /// </summary>
        public static bool LinuxUnTar(string fileName, string targetLocation, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            bool success = false;
            // All three arguments pass through SetStringProperty before the checks below, so the
            // checks, the command and the log lines all use the normalized values; remoteMachine
            // is passed false as the second argument, unlike the two paths.
            remoteMachine = Evteno.RemoteTools.SetStringProperty(remoteMachine, false);
            fileName = Evteno.RemoteTools.SetStringProperty(fileName);
            targetLocation = Evteno.RemoteTools.SetStringProperty(targetLocation);

            string remoteSudo = "";
            string linuxLog = "";
            int exitcode = 0;

            string stderrRecv = string.Empty;

            if (debug) { Program.logger.WriteInfo(">LinuxUnTar(" + fileName + "," + targetLocation + "):"); }

            // Each required argument is checked in turn and the first empty one ends the call with
            // false; with debug false the failure is silent, so callers must rely on the return
            // value.
            if (string.IsNullOrEmpty(fileName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: fileName is empty");
                    Program.logger.WriteLineError("XML configuration error: fileName property on command line or " + Program.tasksFileName + " is empty", 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(targetLocation))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: targetLocation is empty");
                    Program.logger.WriteLineError("XML configuration error: targetLocation property on command line or " + Program.tasksFileName + " is empty", 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: remote machine argument is empty");
                    Program.logger.WriteLineError("XML configuration error: remoteEndPoint property on command line or " + Program.tasksFileName + " is empty", 1);
                }
                return false;
            }

            ///////////////////////// Exec remote untar //////////////////////
            exitcode = Evteno.RemoteTools.LinuxExec("tar -xzvf " + QuoteShellArgument(fileName) + " -C " + QuoteShellArgument(targetLocation), remoteSudo, "", remoteMachine, credential, ref linuxLog, false);
            // The exit code comes from LinuxExec running "tar -xzvf <archive> -C <directory>" with
            // both paths shell-quoted and an empty remoteSudo. Codes -1 and -2 are handled like 0
            // and end in success; only other nonzero codes count as failure, and the output
            // collected in linuxLog is used to explain it.
            if (exitcode != -1 && exitcode != -2 && exitcode !=0)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: Exec failed");
                    if (!string.IsNullOrEmpty(linuxLog))
                    {
                        // A "No such file" message is attributed by its content: if the output
                        // mentions targetLocation, the directory is blamed, otherwise the archive.
                        // For example, with targetLocation "/srv/app" and output "tar: /srv/app:
                        // Cannot open: No such file or directory", the missing-directory message
                        // is written.
                        if (linuxLog.Contains("No such file"))
                        {
                            if (linuxLog.Contains(targetLocation))
                            {
                                Program.logger.WriteLineError("The targetLocation directory to untar '" + fileName + "' into, '" + targetLocation + "', does not exist on the remote target machine.",1);
                            }
                            else
                            {
                                Program.logger.WriteLineError("The fileName '" + fileName + "' to untar to '" + targetLocation + "' does not exist in that directory on the remote target machine.", 1);
                            }
                        }
                        else
                        {
                            // Newlines are removed from the command output so the reason fits on
                            // one log line.
                            Program.logger.WriteLineError("Reason: Evteno's untar command '" + fileName + "' to unpack to '" + targetLocation + "' command failed because: " +
                                    linuxLog.Replace("\n", "").Trim(), 1);
                        }
                    }
                    else
                    {
                        Program.logger.WriteLineError("Evteno's untar command '" + fileName + "' to unpack to '" + targetLocation + "' folder failed without an error!", 1);
                    }
                }
                return false;
            }
            else
            {
                if (debug) { Program.logger.WriteLineGreen("Success"); }
                return true;
            }
        }

        /// <summary>
        /// Copies one file and returns true on success. The kind of copy follows from the paths: a
        /// path containing '/' is treated as remote Linux, any other as local Windows.
        /// Remote-to-remote runs cp through LinuxExec, remote-to-local downloads over SFTP, and
        /// local-to-remote uploads over SFTP; both SFTP directions then compare file sizes.
        /// </summary>
        public static bool LinuxCopy(string fileSource, string fileTarget, string overwrite, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            bool success = false;
            // Set by whichever branch completed its copy; it stays false when no branch matches
            // the pair of paths.
            bool sftpsucessfuldownload = false;
            remoteMachine = Evteno.RemoteTools.SetStringProperty(remoteMachine, false);
            fileSource = Evteno.RemoteTools.SetStringProperty(fileSource);
            fileTarget = Evteno.RemoteTools.SetStringProperty(fileTarget);
            // overwrite arrives as a string and is normalized like the paths before it is parsed
            // below.
            overwrite = Evteno.RemoteTools.SetStringProperty(overwrite, false);


            long filesizeSource = 0;
            long filesizeTarget = 0;

            bool overwriteTarget = false;

            // Holds the SFTP handle from OpenFile; it stays empty for a remote cp and is closed at
            // the end.
            string handle = string.Empty;

            string remoteSudo = "";
            int exitcode = 0;
            FileInfo fileInfo = null;
            string sftpError = string.Empty;
            string linuxLog = string.Empty;

            // Only a string that Tools.Misc.isBool accepts is converted; for any other value, such
            // as an empty string, overwriteTarget stays false and existing targets are kept.
            if (Tools.Misc.isBool(overwrite)) { overwriteTarget = Convert.ToBoolean(overwrite); }

            if (debug) { Program.logger.WriteInfo(">LinuxCopy(" + fileSource + "," + fileTarget + "):"); }

            if (string.IsNullOrEmpty(fileSource))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: fileSource is empty");
                    Program.logger.WriteLineError("XML configuration error: fileSource property on command line or " + Program.tasksFileName + " is empty", 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(fileTarget))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: fileTarget is empty");
                    Program.logger.WriteLineError("XML configuration error: fileTarget property on command line or " + Program.tasksFileName + " is empty", 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: remoteMachine is empty");
                    Program.logger.WriteLineError("XML configuration error: remoteEndPoint property on command line or " + Program.tasksFileName + " is empty", 1);
                }
                return false;
            }

            // The SFTP connection is a shared static member reused across calls and is built only
            // when absent or disconnected. It connects with Program.remoteMachine,
            // Program.credential and Program.privateKey, not with this method's remoteMachine and
            // credential parameters, and the timeouts are set on the returned object after it has
            // connected. This also runs for a remote-to-remote copy, which never uses SFTP.
            if (sftp == null || !sftp.IsConnected)
            {
                sftp = new Chilkat.SFtp();
                sftp = SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, true);
                sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
                sftp.IdleTimeoutMs = Program.linuxConnectTimeoutMs;
            }

            string tempDirSource = Path.GetTempPath();

            // Both paths contain '/', so the copy happens entirely on the remote machine. For
            // example, fileSource "/home/app/a.conf", fileTarget "/etc/app/a.conf" and overwrite
            // "true" give "cp  -f  <source> <target>" with both paths quoted by
            // QuoteShellArgument; the extra spaces do not change how the shell splits the command.
            if (fileSource.IndexOf('/') != -1 && fileTarget.IndexOf('/') != -1) // Linux to Linux
            {
                string overWriteSyntaxTarget = "";
                if (overwriteTarget)
                {
                    overWriteSyntaxTarget = " -f ";
                }
                exitcode = Evteno.RemoteTools.LinuxExec("cp " + overWriteSyntaxTarget + QuoteShellArgument(fileSource) + " " + QuoteShellArgument(fileTarget), remoteSudo, "", remoteMachine, credential, ref linuxLog, false);
                // As in LinuxUnTar, exit codes -1 and -2 count as success and only other nonzero
                // codes fail the copy.
                if (exitcode != -1 && exitcode != -2 && exitcode != 0)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: Copy failed");
                        if (!string.IsNullOrEmpty(linuxLog))
                        {
                            if (linuxLog.Contains("No such file"))
                            {
                                Program.logger.WriteLineError("Source file '" + fileSource + "' to copy to '" + fileTarget + "' does not exist in that directory on the remote Linux machine.", 1);
                            }
                            else
                            {
                                Program.logger.WriteLineError("Reason: Evteno's copy command '" + fileSource + "' to '" + fileTarget + "' command failed because: " +
                                    linuxLog.Replace("\n", "").Trim(), 1);
                            }
                        }
                        else
                        {
                            Program.logger.WriteLineError("Evteno's copy command '" + fileSource + "' to '" + fileTarget + "' folder failed without an error!", 1);
                        }
                    }
                    return false;
                }
                // The remote cp never touches SFTP, so the flag is set here to let the check after
                // the branches pass.
                sftpsucessfuldownload = true; // Hack for cp
            }


            // Remote source, local target. The three branches test mutually exclusive
            // combinations, so at most one of them runs; if neither path contains '/', none runs
            // and the flag check near the end returns false.
            if (fileSource.IndexOf('/') != -1 && fileTarget.IndexOf('/') == -1) // Linux to Windows
            {
                try
                {
                    // The FileInfo constructor throws for malformed paths; that becomes a false
                    // result here rather than an exception for the caller.
                    fileInfo = new FileInfo(fileTarget);
                }
                catch (System.Exception ex)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: Windows target fileTarget failed");
                        Program.logger.WriteLineError("Error: " + ex.Message, 1);
                    }
                    return false;
                }

                // Without overwrite, an existing local file stops the download. With overwrite,
                // the file's parent directory is created if missing; without overwrite no
                // directory is created, so the download then needs an existing directory.
                if (!overwriteTarget)
                {
                    if (fileInfo.Exists)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Error: Target SFTP download file exists and overwrite property is false");
                            Program.logger.WriteLineError("Target file name '" + fileTarget + "' can't be overwritten and is an existing file.", 1);
                        }
                        return false;
                    }
                }
                else
                {
                    if (System.IO.Directory.Exists(fileInfo.DirectoryName) == false)
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(fileInfo.DirectoryName);
                        }
                        catch (System.Exception ex)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed("Error: TEMP directory creation error");
                                Program.logger.WriteLineError(ex.Message, 1);
                            }
                            return false;
                        }
                    }
                }

                // If the first open returns null, the connection is rebuilt once and the open is
                // retried. A second null is reported as an error below.
                handle = sftp.OpenFile(fileSource, "readOnly", "openExisting");
                if (handle == null)
                {
                    // The rebuilt connection replaces the shared one, so later calls keep using
                    // it; the timeout properties are not set on this new object.
                    sftp = new Chilkat.SFtp();
                    sftp = SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, true);
                    handle = sftp.OpenFile(fileSource, "readOnly", "openExisting");
                }
                // The error text is taken from Chilkat's LastErrorText by trying one marker pair
                // after another with Tools.Misc.GetValueFromString, falling back to the full
                // LastErrorText when all come back empty. A result of "no error" is reported as a
                // missing path and "failed, critical" as access denied.
                if (handle == null)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: OpenFile failed");
                        sftpError = string.Empty;
                        sftpError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "LastErrorText:\n", "LastMethodSuccess");
                        if (string.IsNullOrEmpty(sftpError)) { sftpError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "No Error\n", "LastMethodSuccess:\n"); }
                        if (sftpError.ToLower() == "no error") { sftpError = "Directory '" + fileSource + "', doesn't exist!"; }
                        if (sftpError.ToLower() == "failed, critical") { sftpError = "Access Denied by remote server."; }
                        if (!string.IsNullOrEmpty(sftpError)) { Program.logger.WriteLineError(sftpError, 1); }
                        else
                        {
                            sftpError = string.Empty;
                            sftpError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "LastErrorText:\n", "ChilkatLog");
                            if (!string.IsNullOrEmpty(sftpError)) { Program.logger.WriteLineError(sftpError, 1); }
                            else
                            {
                                Program.logger.WriteLineError(sftp.LastErrorText, 1);
                            }
                        }
                    }
                    return false;
                }
                // DownloadFile reads through the open handle into the local path. The flag is set
                // before the result is checked, but a failure returns false anyway, so the flag
                // only matters on the success path.
                success = sftp.DownloadFile(handle, fileTarget);
                sftpsucessfuldownload = true;
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: DownloadFile failed");
                        Program.logger.WriteLineError(sftp.LastErrorText, 1);
                    }
                    return false;
                }

                // A new FileInfo is made because the first one may hold the file's state from
                // before the download; reading Exists and Length from it could show the file as
                // missing or with an old size.
                try
                {
                    fileInfo = new FileInfo(fileTarget);
                }
                catch (System.Exception ex)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: Windows target fileTarget failed");
                        Program.logger.WriteLineError("Error: " + ex.Message, 1);
                    }
                    return false;
                }
                
                if (!fileInfo.Exists)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: fileTarget does not exist");
                        Program.logger.WriteLineError("Error: '" + fileTarget + "' file was not found that was downloaded by SFTP.", 1);
                    }
                    return false;
                }

                filesizeTarget = fileInfo.Length;
                // The remote size is looked up by path: the third argument false says the first
                // argument is a path, not a handle, and the second follows symbolic links.
                filesizeSource = sftp.GetFileSize64(fileSource, true, false);

                // The sizes must match exactly unless either side is -1, in which case the
                // comparison is skipped and the copy still counts as good. For example, 2048
                // remote bytes against 2000 local bytes fails, while a remote size of -1 passes.
                if (filesizeTarget != filesizeSource)
                {
                    if (filesizeTarget != -1 && filesizeSource != -1)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Error: File download copy size compare failed");
                            Program.logger.WriteLineError("Error: '" + fileSource + " (" + filesizeSource + ") hasn't downloaded to '" + fileTarget + "' close to original file size (" + filesizeTarget + ")", 1);
                        }
                        return false;
                    }
                }
            }

            // Local source, remote target. The local file must exist before any remote file is
            // opened, so a missing source leaves the remote side untouched.
            if (fileSource.IndexOf('/') == -1 && fileTarget.IndexOf('/') != -1) // Windows to Linux
            {
                if (System.IO.File.Exists(fileSource) == false)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: Windows source directory does not exist");
                        Program.logger.WriteLineError("Error: '" + fileSource + "' directory not found.", 1);
                    }
                    return false;
                }
                string fileMode = "createNew";
                // With overwrite the remote file is opened as "createTruncate", and without it as
                // "createNew", which fails on an existing file. The mode chosen here is used again
                // for the retry after a reconnect.
                if (overwriteTarget) { fileMode = "createTruncate"; }
                handle = sftp.OpenFile(fileTarget, "writeOnly", fileMode);

                // The same single reconnect-and-retry as for the download, reusing the fileMode
                // chosen above.
                if (handle == null)
                {
                    sftp = new Chilkat.SFtp();
                    sftp = SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, true);
                    handle = sftp.OpenFile(fileTarget, "writeOnly", fileMode);
                }
                if (handle == null)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: OpenFile failed");
                        sftpError = string.Empty;
                        sftpError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "LastErrorText:\n", "LastMethodSuccess");
                        if (string.IsNullOrEmpty(sftpError)) { sftpError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "No Error\n", "LastMethodSuccess:\n"); }
                        // Here "no error" is reported as a network or path problem that names both
                        // files and the process's current directory, against which a relative
                        // local path is resolved.
                        if (sftpError.ToLower() == "no error")
                        {
                            sftpError = "Network Error" + Environment.NewLine +
                                "Source file name '" + fileSource + "'" + Environment.NewLine +
                                        "is in use or the directory path is wrong, or remote file name " + fileTarget + Environment.NewLine +
                                        "is in use or the remote directory path is wrong. Current directory is: " + Directory.GetCurrentDirectory();
                        }
                        if (sftpError.ToLower() == "failed, critical") { sftpError = "Access Denied by remote server."; }
                        if (!string.IsNullOrEmpty(sftpError)) { Program.logger.WriteLineError(sftpError, 1); }
                        else
                        {
                            sftpError = string.Empty;
                            sftpError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "LastErrorText:\n", "ChilkatLog");
                            if (!string.IsNullOrEmpty(sftpError)) { Program.logger.WriteLineError(sftpError, 1); }
                            else
                            {
                                Program.logger.WriteLineError(sftp.LastErrorText, 1);
                            }
                        }
                    }
                    return false;
                }

                // UploadFileByName transfers by remote path rather than through the handle opened
                // above; that handle only confirms the remote file could be opened with the chosen
                // mode and is closed at the end.
                success = sftp.UploadFileByName(fileTarget, fileSource);
                sftpsucessfuldownload = true;
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: UploadFile failed");
                        sftpError = string.Empty;
                        // Upload errors are searched with a different marker set, including an
                        // HTTP status description section, before falling back to the full
                        // LastErrorText.
                        sftpError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "LastErrorText:\n", "ChilkatLog");
                        if (string.IsNullOrEmpty(sftpError)) { sftpError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "HttpWebResponse StatusDescription:", "ResponseStatusText"); }
                        if (!string.IsNullOrEmpty(sftpError)) { Program.logger.WriteLineError(sftpError, 1); }
                        else
                        {
                            Program.logger.WriteLineError(sftp.LastErrorText, 1);
                        }
                    }
                    return false;
                }

                // The local source is read again after the upload to get its length for the size
                // comparison, which follows the same -1 rule as the download.
                try
                {
                    fileInfo = new FileInfo(fileSource);
                }
                catch (System.Exception ex)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: Linux source does not exist");
                        Program.logger.WriteLineError("Error: " + ex.Message, 1);
                    }
                    return false;
                }

                if (!fileInfo.Exists)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: Windows fileSource does not exist to upload to Linux.");
                        Program.logger.WriteLineError("Error: '" + fileSource + "' file was not found to upload by SFTP.", 1);
                    }
                    return false;
                }
                filesizeSource = fileInfo.Length;
                filesizeTarget = sftp.GetFileSize64(fileTarget, true, false);
                if (filesizeTarget != filesizeSource)
                {
                    if (filesizeTarget != -1 && filesizeSource != -1)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Error: File upload file copy size compare failed");
                            Program.logger.WriteLineError("Error: '" + fileSource + "' (" + filesizeSource + ") hasn't uploaded to '" + fileTarget + "' close to original file size (" + filesizeTarget + ")", 1);
                        }
                        return false;
                    }
                }
            }

            // Reached with the flag still false only when no branch ran, that is when neither path
            // contains '/'; each branch that ran to its end has set the flag.
            if (!sftpsucessfuldownload)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: LinuxCopy Failed to download or upload file");
                    Program.logger.WriteLineError("Error: Successs was still 'False'", 1);
                }
                return false;
            }


            // Closes the handle from the download or upload branch; after a remote cp the handle
            // is still empty. The result of closing is stored but not used, so a failed close
            // still returns true.
            success = sftp.CloseHandle(handle);
            if (debug) { Program.logger.WriteLineGreen("Success"); }
            return true;
        }

        /// <summary>
        /// Copies a directory tree recursively on the remote machine with cp -r and returns true on
        /// success. Only remote-to-remote copies are handled: both paths must contain '/', and any
        /// other combination is rejected. parentDirectory is parsed as a boolean and then reused as
        /// the suffix appended to the source path in the command.
        /// </summary>
        public static bool LinuxCopyDirectory(string sourcePath, string destinationPath, string overwrite, string parentDirectory, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            remoteMachine = Evteno.RemoteTools.SetStringProperty(remoteMachine, false);
            sourcePath = Evteno.RemoteTools.SetStringProperty(sourcePath);
            parentDirectory = Evteno.RemoteTools.SetStringProperty(parentDirectory);
            destinationPath = Evteno.RemoteTools.SetStringProperty(destinationPath);
            overwrite = Evteno.RemoteTools.SetStringProperty(overwrite, false);

            bool overwriteTarget = false;
            string f = string.Empty;
            bool sftpsucessfuldownload = false;
            string remoteSudo = "";
            string linuxLog = "";
            
            int exitcode = 0;
            bool doparent = true;

            string tempDirSource = Path.GetTempPath();
            string overWriteSyntaxTarget = "";

            if (Tools.Misc.isBool(overwrite)) { overwriteTarget = Convert.ToBoolean(overwrite); }
            // A missing or unparsable parentDirectory leaves doparent true, so the source
            // directory itself is copied.
            if (Tools.Misc.isBool(parentDirectory)) { doparent = Convert.ToBoolean(parentDirectory); }

            if (debug)
            {
                if (doparent)
                {

                    Program.logger.WriteInfo(">LinuxCopyDirectory(" + sourcePath + "," + destinationPath + "):");
                }
                else
                {
                    Program.logger.WriteInfo(">LinuxCopyDirectory(" + sourcePath + "," + destinationPath + "):");
                }
            }
            if (string.IsNullOrEmpty(sourcePath))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: sourcePath is empty");
                    Program.logger.WriteLineError("XML configuration error: sourcePath property on command line or " + Program.tasksFileName + " is empty", 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(destinationPath))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: destinationPath is empty");
                    Program.logger.WriteLineError("XML configuration error: destinationPath property on command line or " + Program.tasksFileName + " is empty", 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: remoteMachine is empty");
                    Program.logger.WriteLineError("XML configuration error: remoteEndPoint property on command line or " + Program.tasksFileName + " is empty", 1);
                }
                return false;
            }

            if (sourcePath.IndexOf('/') != -1 && destinationPath.IndexOf('/') != -1) //Linux to Linux
            {

                if (overwriteTarget)
                {
                    f = "-f ";
                }
                // With doparent true nothing is appended, and cp copies the source directory into
                // the destination; for example "/opt/app" to an existing "/srv" yields "/srv/app".
                // With doparent false, "* " is appended directly after the quoted source, so the
                // shell expands a wildcard on that path; for a source ending in '/', such as
                // "/opt/app/", that copies the entries inside it straight into "/srv".
                if (doparent)
                {
                    parentDirectory = "";
                }
                else
                {
                    parentDirectory = "* ";
                }
                exitcode = Evteno.RemoteTools.LinuxExec("cp -r " + f + QuoteShellArgument(sourcePath) + parentDirectory + " " + QuoteShellArgument(destinationPath), remoteSudo, "", remoteMachine, credential, ref linuxLog, false);
                // As in the other methods, exit codes -1 and -2 count as success and only other
                // nonzero codes fail.
                if (exitcode != -1 && exitcode != -2 && exitcode != 0)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: Copy failed");
                        // Unlike LinuxCopy, the LinuxExec output is logged as it is, newlines
                        // included.
                        Program.logger.WriteLineError("Reason: Evteno's copy command '" + sourcePath + "' to '" + destinationPath + "' folder failed because '" + 
                            linuxLog + "'", 1);
                    }
                    return false;
                }
                else
                {
                    sftpsucessfuldownload = true;
                }


            }
            else
            {
                // Any pair where one or both paths lack '/' ends here, including two local paths.
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: Windows and Linux can't be in Source and Target");
                    Program.logger.WriteLineError("Can't copy '" + sourcePath + "' to '" + destinationPath + "' from windows to linux or linux to windows between the remote servers", 1);
                }
                return false;
            }
            if (!sftpsucessfuldownload)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: LinuxCopyDirectory Failed");
                    Program.logger.WriteLineError("Error: Successs was still 'False'", 1);
                }
                return false;
            }
            if (debug) { Program.logger.WriteLineGreen("Success"); }
            return true;
        }

    }
}
