/*
 * Copies, renames, moves and deletes files or folders, and waits for a file to disappear, on paths
 * that can reach a remote machine. Each method first passes its string arguments through
 * SetStringProperty and then opens a Tools.NetworkConnection to "\\" plus the machine name with
 * the given credential. It keeps that connection for all of its System.IO work and disposes it
 * when the using block ends. Progress goes to Program.logger as an info line followed by a colored
 * status word such as FAILED or successfull, and the outcome comes back as a bool. Copy, Rename
 * and Move hand the target's parent folder to the CreateDirectory helper before writing. Move
 * calls Delete or RemoveDirectory to clear an existing target when overwrite is on, and Delete can
 * expand a wildcard through GetFilesList and limit how many matches it removes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using Tools;

namespace Evteno
{
    /// <summary>
    /// WMI methods for remote machine
    /// </summary>
    public partial class RemoteTools
    {
        /// <summary>
        /// Copy file to remote machine
        /// </summary>
        /// <param name="fileSource">File source</param>
        /// <param name="fileTarget">File target</param>
        /// <param name="overwrite">Overwrite file if exist (true|false)</param>
        /// <param name="remoteMachine">Remote machine name</param>
        /// <param name="credential">Credential</param>
        /// <returns>True if succeeded and false if failed</returns>
        public static bool Copy(string fileSource, string fileTarget, string overwrite, string remoteMachine, System.Net.NetworkCredential credential)
        {
            // fileExists is the value Copy returns; it turns true only after File.Copy finishes
            // and the copied path is seen on disk, while every failure returns false directly.
            bool fileExists = false;
            // All four strings are processed before any check, so the null and empty tests below
            // see the values SetStringProperty returned, not the raw arguments.
            remoteMachine = SetStringProperty(remoteMachine, false, false);

            fileSource = SetStringProperty(fileSource, false, false);

            fileTarget = SetStringProperty(fileTarget, false, false);

            overwrite = SetStringProperty(overwrite, false, false);

            bool fileOverwrite = false;
            string targetFile = string.Empty;

            // Overwrite stays false unless the text passes Tools.Misc.isBool; Convert.ToBoolean
            // accepts "true" or "false" in any letter case, so "True" enables overwriting while an
            // empty value leaves it off.
            if (Tools.Misc.isBool(overwrite))
            {
                fileOverwrite = Convert.ToBoolean(overwrite);
            }

            //// Check user credential
            Tools.WMIConn.ValidAuthentication(true);

            // The description is logged first so that the FAILED or successfull word written later
            // completes this same report.
            Program.logger.WriteInfo("Copy file: '" + fileSource + "' (local) => '" + fileTarget + "' (" + remoteMachine + ")");

            // Both empty-argument checks run before the connection is built, so no connection is
            // opened for an empty source or target.
            if (string.IsNullOrEmpty(fileSource))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("null file source", 1);
                return false;
            }

            if (string.IsNullOrEmpty(fileTarget))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("null file target", 1);
                return false;
            }

            // The connection is disposed when the using block ends, including on each early return
            // inside it, so every path check and copy below runs while it is open.
            using (Tools.NetworkConnection NetworkConnection = new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
            {
                FileInfo fileInfoSource = null;
                FileInfo fileInfoTarget = null;
                long fileSourceSize = 0;
                long fileTargetSize = 0;

                //// Get file info
                try
                {
                    // The FileInfo constructor only parses the path and throws for malformed ones
                    // (invalid characters, unsupported format, too long), reported as a file
                    // error; whether the file exists is tested separately below.
                    fileInfoSource = new FileInfo(fileSource);
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("file error: " + ex.Message, 1);
                    return false;
                }

                //// Get path info
                try
                {
                    // Same parsing check for the target, reported as a path error; its
                    // DirectoryName and Name drive the folder preparation and the folder-target
                    // case below.
                    fileInfoTarget = new FileInfo(fileTarget);
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("path error: " + ex.Message, 1);
                    return false;
                }

                // A missing source stops here, before any folder is created on the target side.
                if (!fileInfoSource.Exists)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("source file: '" + fileSource + "' not exists", 1);
                    return false;
                }

                // The source length is read before copying so it can be compared with the copied
                // file afterwards; FileInfo.Length would throw for a missing file, which the check
                // above has ruled out.
                fileSourceSize = fileInfoSource.Length;

                // If file begin with drive
                if (fileSource.StartsWith(@"\\") && fileTarget.StartsWith(@"\\"))
                {
                    // Check if store folder exist
                    CreateDirectory(fileInfoTarget.DirectoryName, remoteMachine, credential, false);
                }

                // If file begin with drive
                if (fileSource.StartsWith(@"/") && !fileTarget.StartsWith(@"/"))
                {
                    // Check if store folder exist
                    if (!Directory.Exists(fileInfoTarget.DirectoryName))
                    {
                        //// Create remote directory
                        try
                        {
                            // Directory.CreateDirectory creates every missing folder along the
                            // path; a failure aborts the copy with the ErrorCreateDir status
                            // instead of FAILED.
                            Directory.CreateDirectory(fileInfoTarget.DirectoryName);
                        }
                        catch (Exception ex)
                        {
                            Program.logger.WriteLineRed("ErrorCreateDir", false);
                            Program.logger.WriteLineError(ex.Message, 1);
                            return false;}
                    }
                }

                // If file begin with path
                if (!fileSource.StartsWith(@"/") && fileTarget.StartsWith(@"/"))
                {
                    // Check if store folder exist
                    CreateDirectory(fileInfoTarget.DirectoryName, remoteMachine, credential, false);
                }

                ////Replace folders
                try
                {
                    // if target is folder
                    if (string.IsNullOrEmpty(fileInfoTarget.Name))
                    {
                        // A target that ends in a directory separator has an empty FileInfo.Name,
                        // so the source file name is appended; for example target "D:\Backup\" and
                        // source "C:\data\report.txt" give "D:\Backup\report.txt", and the
                        // trailing separator makes plain concatenation correct.
                        targetFile = fileTarget + fileInfoSource.Name;
                    }
                    else
                    {
                        // Any other target is used as the full destination file path, so the copy
                        // may give the file a different name from the source.
                        targetFile = fileTarget;
                    }

                    // With fileOverwrite false, File.Copy throws IOException when targetFile
                    // already exists; that and any other copy error end in the catch below as
                    // FAILED.
                    System.IO.File.Copy(fileSource, targetFile, fileOverwrite);

                    // A new FileInfo is built for targetFile because the earlier object described
                    // fileTarget, which differs when a name was appended; the new object reads the
                    // state of the file just written.
                    fileInfoTarget = new FileInfo(targetFile);

                    // Set success to true
                    if (System.IO.File.Exists(targetFile))
                    {
                        // Success is recorded here, but the existence and size checks that follow
                        // can still turn the result into false.
                        fileExists = true;
                    }
                    else
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError("can't copy file: " + fileSource + " => " + fileTarget, 1);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError(ex.Message, 1);
                    return false;
                }

                // This second existence check uses the FileInfo for the final target path, so its
                // Length can be read right after it.
                if (!fileInfoTarget.Exists)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("target file: '" + targetFile + "' not exists", 1);
                    return false;
                }

                fileTargetSize = fileInfoTarget.Length;

                // Check file size
                if (fileTargetSize != fileSourceSize)
                {
                    // A size mismatch fails only when neither length is -1; for example a
                    // 2048-byte source and a 1024-byte copy report both sizes and return false,
                    // while equal sizes pass straight through.
                    if (fileTargetSize != -1 && fileSourceSize != -1)
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError("source and target files are not same size ('" + fileSource + "': " + fileSourceSize + " != '" + targetFile + "': " + fileTargetSize + ")", 1);
                        return false;
                    }
                }

                // The success word is written only when the copy reached this point with
                // fileExists set.
                if (fileExists)
                {
                    Program.logger.WriteLineGreen("successfull", false);
                }
            }

            // Every failure has already returned false, so this is true only after the copy,
            // existence and size checks all passed.
            return fileExists;
        }

        /// <summary>
        /// Rename a file or folder
        /// </summary>
        /// <param name="source">Source file or path</param>
        /// <param name="target">New file or parth</param>
        /// <param name="remoteMachine">Remote machine</param>
        /// <param name="credential">Credential</param>
        /// <returns>True if succeeded and false if failed</returns>
        public static bool Rename(string source, string target, string remoteMachine, System.Net.NetworkCredential credential)
        {
            // success is returned at the end; it becomes true only when, after the move, no file
            // is left at the source path, and a missing source leaves it false.
            bool success = false;
            // Arguments are processed exactly as in Copy before any validation.
            remoteMachine = SetStringProperty(remoteMachine, false, false);

            source = SetStringProperty(source, false, false);

            target = SetStringProperty(target, false, false);

            System.IO.FileInfo fileInfoTarget = null;

            //// Check user credential
            Tools.WMIConn.ValidAuthentication(true);

            // The info line comes before validation so the status word that follows belongs to
            // this operation.
            Program.logger.WriteInfo("Rename file or folder: '" + source + "' (local) => '" + target + "' (" + remoteMachine + ")");

            // Empty source or target fails before any connection is made.
            if (string.IsNullOrEmpty(source))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("null file or path source", 1);
                return false;
            }

            if (string.IsNullOrEmpty(target))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("null file or path target", 1);
                return false;
            }

            // All checks and moves below run while this connection is open; it is disposed on each
            // return path inside the block.
            using (Tools.NetworkConnection NetworkConnection = new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
            {
                //// Get path info
                try
                {
                    // The target is parsed only to get its parent folder; a malformed target fails
                    // as a path error before anything is created or moved.
                    fileInfoTarget = new FileInfo(target);
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("path error: " + ex.Message, 1);
                    return false;
                }

                // Check if store folder exist
                CreateDirectory(fileInfoTarget.DirectoryName, remoteMachine, credential, false);

                // The source has to exist as a file or a folder; otherwise the method logs
                // NotFound as a yellow warning, writes no error line and returns false.
                if (System.IO.File.Exists(source) || System.IO.Directory.Exists(source))
                {
                    try
                    {
                        // Tools.Misc.GetFileType decides the move: a result of 1 is moved with
                        // File.Move and 2 with Directory.Move, and any other value moves nothing;
                        // both calls throw IOException when the target already exists, which the
                        // catch reports as FAILED.
                        if (Tools.Misc.GetFileType(source) == 1)
                        {
                            System.IO.File.Move(source, target);
                        }

                        if (Tools.Misc.GetFileType(source) == 2)
                        {
                            System.IO.Directory.Move(source, target);
                        }

                        // Set success to true
                        if (!System.IO.File.Exists(source))
                        {
                            // The success test looks for a file at the source path after the move.
                            success = true;
                        }

                        Program.logger.WriteLineGreen("successfull", false);
                    }
                    catch (Exception ex)
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError(ex.Message, 1);
                        return false;
                    }
                }
                else
                {
                    Program.logger.WriteLineYellow("NotFound", false);
                    Program.logger.WriteLineWarning("no such file or path '" + source + "'.");
                }
            }

            // False when the source was missing; true when the move left no file at the source
            // path.
            return success;
        }

        /// <summary>
        /// Move file to remote machine
        /// </summary>
        /// <param name="source">Source: file or folder</param>
        /// <param name="target">Target: file or folder</param>
        /// <param name="overwrite">Overwrite file if exist (true|false)</param>
        /// <param name="remoteMachine">Remote machine name</param>
        /// <param name="credential">Credential</param>
        /// <returns>True if succeeded and false if failed</returns>
        public static bool Move(string source, string target, string overwrite, string remoteMachine, System.Net.NetworkCredential credential)
        {
            // success is the return value and is set only after a move leaves no file at the
            // source path.
            bool success = false;
            // Inputs are processed like Copy's, and overwrite is parsed the same way below.
            remoteMachine = SetStringProperty(remoteMachine, false, false);

            source = SetStringProperty(source, false, false);

            target = SetStringProperty(target, false, false);

            overwrite = SetStringProperty(overwrite, false, false);

            bool fileOverwrite = false;
            System.IO.FileInfo fileInfoTarget = null;
            System.IO.FileInfo fileInfoSource = null;
            // fileInfoTarget and fileInfo both describe the target path: the first supplies the
            // parent folder to prepare, the second the file name used to detect a folder target.
            System.IO.FileInfo fileInfo = null;
            
            ////Check overwrite property
            if (Tools.Misc.isBool(overwrite))
            {
                // Anything that isn't a boolean string leaves fileOverwrite false, so an existing
                // target makes the move fail instead of being replaced.
                fileOverwrite = Convert.ToBoolean(overwrite);
            }

            //// Check user credential
            Tools.WMIConn.ValidAuthentication(true);

            // Logged before validation so the later status word completes this line.
            Program.logger.WriteInfo("Move file: '" + source + "' (local) => '" + target + "' (" + remoteMachine + ")");

            // Empty arguments fail before the connection is opened.
            if (string.IsNullOrEmpty(source))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("null file source", 1);
                return false;
            }

            if (string.IsNullOrEmpty(target))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("null file target", 1);
                return false;
            }

            // The connection stays open for the folder preparation, the optional target removal
            // and the move itself.
            using (Tools.NetworkConnection NetworkConnection = new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
            {
                // The outer try catches failures from the CreateDirectory call and reports them
                // with " (target folder)"; the inner try covers only the FileInfo constructor.
                try
                {
                    //// Get path info
                    try
                    {
                        fileInfoTarget = new FileInfo(target);
                    }
                    catch (Exception ex)
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError("path error: " + ex.Message, 1);
                        return false;
                    }

                    // Check if store folder exist
                    CreateDirectory(fileInfoTarget.DirectoryName, remoteMachine, credential, false);
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError(ex.Message + " (target folder)", 1);
                    return false;
                }

                //// Get file info
                try
                {
                    // Parsing the source here gives fileInfoSource, whose Exists and Name are used
                    // for file moves.
                    fileInfoSource = new FileInfo(source);
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("file error: " + ex.Message, 1);
                    return false;
                }

                //// Get file info
                try
                {
                    // Parsed again for fileInfo, whose Name is empty when the target ends in a
                    // separator.
                    fileInfo = new FileInfo(target);
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("file error: " + ex.Message, 1);
                    return false;
                }

                // The source must exist either as a file or as a directory; otherwise FAILED is
                // logged, success stays false and false is returned once the connection closes.
                if (fileInfoSource.Exists || System.IO.Directory.Exists(source))
                {
                    try
                    {
                        //// Move file
                        if (Tools.Misc.GetFileType(source) == 1)
                        {
                            // GetFileType result 1 is handled as a file, and this repeats the file
                            // existence check through fileInfoSource so a path that isn't an
                            // existing file fails with its own message.
                            if (!fileInfoSource.Exists)
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineError("'" + source + "' file source not exists!" , 1);
                                return false;
                            }

                            // if target file
                            if (string.IsNullOrEmpty(fileInfo.Name))
                            {
                                // A target ending in a separator gets the source file name
                                // appended, for example "E:\Archive\" and "log.txt" give
                                // "E:\Archive\log.txt", so File.Move receives a full file path.
                                target = target + fileInfoSource.Name;
                            }

                            //// Overwrite file
                            if (fileOverwrite)
                            {
                                // File.Move throws when the destination exists, so with overwrite
                                // on the target is removed first through Delete with empty keep
                                // and delete values and debug off, which writes no progress lines
                                // of its own; its result isn't checked, so the move is attempted
                                // either way.
                                Delete(target, "", "", remoteMachine, credential, false);
                            }

                            // Runs after the target path is completed and optionally cleared; any
                            // exception here is logged as FAILED by the catch below.
                            System.IO.File.Move(source, target);
                        }

                        ////Move path
                        if (Tools.Misc.GetFileType(source) == 2)
                        {
                            // Check if target path is not exist
                            if (!System.IO.Directory.Exists(source))
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineError("'" + target + "' path source not exists!", 1);
                                return false;
                            }

                            ////Delete target path if exist
                            if (fileOverwrite)
                            {
                                // Directory.Move also throws when the destination exists, so with
                                // overwrite on RemoveDirectory is called on the target first; its
                                // result is not checked either.
                                RemoveDirectory(target, "", remoteMachine, credential, false);
                            }

                            // The directory is moved to target as given; unlike the file branch,
                            // nothing is appended to the target path.
                            System.IO.Directory.Move(source, target);
                        }

                        // Set success to true
                        if (!System.IO.File.Exists(source))
                        {
                            // Success is judged by the absence of a file at the source path after
                            // the move.
                            success = true;
                        }

                        // Written whenever the move steps finished without an exception.
                        Program.logger.WriteLineGreen("successfull", false);
                    }
                    catch (Exception ex)
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError(ex.Message, 1);
                        return false;
                    }
                }
                else
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("file: '" + source + "' not exists!", 1);
                }
            }

            // False for a missing source; otherwise the outcome of the success test above, since
            // exceptions already returned false.
            return success;
        }

        /// <summary>
        /// Delete a file from remote machine
        /// </summary>
        /// <param name="file">File path</param>
        /// <param name="quantityToDelete">Quantity to delete</param>
        /// <param name="quantityToKeep">Quantity to keep</param>
        /// <param name="remoteMachine">Remote machine</param>
        /// <param name="credential">Other credential</param>
        /// <param name="debug">Debug (true|false)</param>
        /// <returns>True if succeeded and false if failed</returns>
        public static bool Delete(string file, string quantityToDelete, string quantityToKeep, string remoteMachine, System.Net.NetworkCredential credential, bool debug = true)
        {
            // The file string is coalesced to empty so the Contains calls in the logging below
            // never run on null; emptiness itself is rejected a few steps later.
            remoteMachine = SetStringProperty(remoteMachine, false, false);

            file = SetStringProperty(file, false, false) ?? string.Empty;

            bool success = false;
            System.IO.FileInfo fileInfo = null;
            // filesList receives the wildcard matches from GetFilesList, whose keys are used as
            // file paths to delete; filesListSorted holds the same entries ordered by their
            // DateTime values and is used when a keep or delete count is given.
            Dictionary<string, System.DateTime> filesList = new Dictionary<string, System.DateTime>();
            string fileNoFilter = string.Empty;
            Dictionary<string, System.DateTime> filesListSorted = new Dictionary<string, System.DateTime>();

            quantityToDelete = SetStringProperty(quantityToDelete, false, false);

            quantityToKeep = SetStringProperty(quantityToKeep, false, false);

            // keepQuantity and deleteQuantity are the parsed limits, totalFiles is how many
            // matches may be removed, and totalSucceeded counts the list entries processed.
            int keepQuantity = 0;
            int deleteQuantity = 0;
            long totalSucceeded = 0;
            long totalFiles = 0;

            // log is true when either quantity string is non-empty; it switches on the extra text
            // in the log line, the sorting and the count limit.
            bool log = false;

            // if keep or delete is not empty
            if (!string.IsNullOrEmpty(quantityToKeep) || !string.IsNullOrEmpty(quantityToDelete))
            {
                log = true;
            }

            // if debug is enabled
            if (debug == true)
            {
                // With debug off, none of these description lines are written, which is how Move
                // calls Delete quietly.
                if (log == true)
                {
                    string msg = string.Empty;

                    // if keep is not empty
                    if (!string.IsNullOrEmpty(quantityToKeep))
                    {
                        // For example keep "3" on "D:\Logs\*.log" logs "Delete files:
                        // 'D:\Logs\*.log' (remote), keep = 3)".
                        msg = ", keep = " + quantityToKeep + ")";
                    }

                    // if delete is not empty
                    if (!string.IsNullOrEmpty(quantityToDelete))
                    {
                        msg = msg + ", delete = " + quantityToDelete + ")";
                    }

                    // if file includes *.
                    if (file.Contains("*"))
                    {
                        Program.logger.WriteInfo("Delete files: '" + file + "' (remote)" + msg);
                    }
                    else
                    {
                        Program.logger.WriteInfo("Delete file: '" + file + "' (remote)" + msg);
                    }
                }
                else
                {
                    if (file.Contains("*"))
                    {
                        Program.logger.WriteInfo("Delete files: '" + file + "' (remote)");
                    }
                    else
                    {
                        Program.logger.WriteInfo("Delete file: '" + file + "' (remote)");
                    }
                }
            }

            // The empty-path failure is logged even with debug off, while the later validation
            // failures are logged only in debug mode; all of them return false.
            if (string.IsNullOrEmpty(file))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("null file/path", 1);
                return false;
            }

            // An empty machine name fails before the connection is built, since the share path
            // would be only "\\".
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("target_machine attribute was not set in " + Program.tasksFileName + " file", 1);
                }
                return false;
            }

            // Empty quantities become "0" so they pass the number checks and parse to zero,
            // meaning no limit of that kind.
            if (string.IsNullOrEmpty(quantityToKeep))
            {
                quantityToKeep = "0";
            }

            if (string.IsNullOrEmpty(quantityToDelete))
            {
                quantityToDelete = "0";
            }

            if (!Tools.Misc.isNumber(quantityToKeep))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("keep must be a number", 1);
                }
                return false;
            }

            // keepQuantity is parsed only after quantityToKeep passed Tools.Misc.isNumber.
            keepQuantity = Convert.ToInt32(quantityToKeep);

            if (!Tools.Misc.isNumber(quantityToDelete))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("delete must be a number", 1);
                }
                return false;
            }
            else
            {
                deleteQuantity = Convert.ToInt32(quantityToDelete);

                // Keep and delete exclude each other: keep 3 with delete 2 fails, while either one
                // alone, or neither, is accepted.
                if (keepQuantity != 0 && deleteQuantity != 0)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError("use keep or delete attribute", 1);
                    }
                    return false;
                }
            }

            // The listing, deletes and existence checks below all run while this connection is
            // open.
            using (Tools.NetworkConnection NetworkConnection = new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
            {
                ////Check if file has filter, example: C:\Windows\Temp\*.txt
                if (file.Contains("*"))
                {
                    // Any exception in the wildcard branch is swallowed, so filesList keeps what
                    // it held and the code falls through to the branches below.
                    try
                    {
                        string path = string.Empty;
                        string filter = string.Empty;

                        // "/" is turned into "\" before splitting, so either separator style
                        // works; "D:\Logs\app*.log" splits into "D:", "Logs" and "app*.log".
                        string[] parts = file.Replace("/", @"\").Split('\\');

                        // errorMessage is cleared before it is passed by reference to
                        // GetFilesList.
                        errorMessage = string.Empty;

                        ////Get folder and filter
                        ////Get path into file
                        for (int i = 0; i < parts.Length; i++)
                        {
                            //// Check if is the last word file
                            if (i == parts.Length - 1)
                            {
                                // The last segment, the name pattern such as "app*.log", goes into
                                // path, and the earlier segments are joined into filter with a
                                // trailing backslash, giving "D:\Logs\"; both are passed to
                                // GetFilesList.
                                path = parts[i]; // Folder
                            }
                            else
                            {
                                filter = filter + parts[i] + @"\"; // Path
                            }
                        }

                        //// Get all files with a filter
                        filesList = GetFilesList(filter, "true", "", path, "", "", ref errorMessage, remoteMachine, credential, false, false);

                        // If keep or delete is enable
                        if (log == true)
                        {
                            // Errors in sorting or counting are swallowed, leaving totalFiles as
                            // computed so far, and the deletion loop then runs with that limit.
                            try
                            {
                                ////Get all files with a filter and sort by date
                                filesListSorted = filesList.OrderBy(a => a.Value).ToDictionary(x => x.Key, x => x.Value);

                                // Total remaing files
                                if (keepQuantity != 0 && deleteQuantity == 0)
                                {
                                    // With keep set, the number to delete is the file count minus
                                    // keep. For example, 10 files with keep 3 gives 7. When keep
                                    // is greater than the count, the result is negative and
                                    // nothing is deleted.
                                    totalFiles = filesListSorted.Count() - keepQuantity;
                                }

                                if (deleteQuantity != 0 && keepQuantity == 0)
                                {
                                    // With delete set, totalFiles is that count directly; delete 2
                                    // removes the first two sorted entries, and a count larger
                                    // than the list simply lets the loop run out.
                                    totalFiles = deleteQuantity;
                                }

                                // Zero or fewer to delete, for example keep equal to or above
                                // the file count, returns true without deleting anything.
                                if (totalFiles <= 0)
                                {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineRed("ERROR", false);
                                        Program.logger.WriteLineWarning("Not delete files because keep file must be lower than files qty");
                                    }

                                    // Also reached when a quantity was given as "0": log is true
                                    // but both values are zero, so totalFiles stays 0 and the
                                    // method returns true without deleting.
                                    return true;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                ////Delete single file
                if (filesList.Count == 0)
                {
                    // Reached when no wildcard was given or the listing produced no entries; the
                    // file string itself is then treated as a single path, so an unmatched pattern
                    // is checked as a literal path.
                    fileNoFilter = file;

                    if (!string.IsNullOrEmpty(file))
                    {
                        try
                        {
                            // A malformed path returns false here, logged only in debug mode.
                            fileInfo = new FileInfo(file);
                        }
                        catch (Exception ex)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineError("not a valid file: " + ex.Message, 1);
                            }

                            return false;
                        }

                        ////Check if file exists
                        if (fileInfo.Exists)
                        {
                            // FileInfo.Delete throws UnauthorizedAccessException for a read-only
                            // file, so the attributes are reset to Normal before the delete.
                            try
                            {
                                // Set the file to normal value, like a common file
                                fileInfo.Attributes = System.IO.FileAttributes.Normal;

                                // Delete the file
                                fileInfo.Delete();

                                if (debug)
                                {
                                    Program.logger.WriteLineGreen("successfull", false);
                                }

                                // Set success
                                success = true;
                            }
                            catch (Exception ex)
                            {
                                if (debug)
                                {
                                    Program.logger.WriteLineRed("FAILED", false);
                                    Program.logger.WriteLineError(ex.Message, 1);
                                }

                                return false;
                            }
                        }
                        else
                        {
                            // A missing single file is only a warning and success stays false, so
                            // the caller receives false.
                            if (debug)
                            {
                                Program.logger.WriteLineRed("Delete", false);
                                Program.logger.WriteLineWarning("File '" + file + "' not exist in '" + remoteMachine + "'");
                            }
                        }
                    }
                }
                else
                {
                    // In the list branch "successfull" is written once before any item is touched,
                    // and each item's result follows on its own lines when debug is on.
                    Program.logger.WriteLineGreen("successfull", false);

                    // With log set, the sorted dictionary is walked so the count limit applies in
                    // date order; without it every match in filesList is deleted.
                    foreach (string item in (log ? filesListSorted : filesList).Keys)
                    {
                        ////Delete
                        if (log == true)
                        {
                            // If keep or delete is set
                            if (keepQuantity != 0 || deleteQuantity != 0)
                            {
                                // The limit is tested at the top of each pass: with totalFiles 3,
                                // entries one to three are processed, and at the fourth the
                                // counter equals 3, the summary is logged and the loop stops; a
                                // list shorter than totalFiles ends without the summary.
                                if (totalSucceeded == totalFiles)
                                {
                                    // Write total of files deleted
                                    if (totalSucceeded != 0)
                                    {
                                        if (totalSucceeded == 1)
                                        {
                                            Program.logger.WriteLineSuccess("1 file deleted, others were kept");
                                        }
                                        else
                                        {
                                            Program.logger.WriteLineSuccess(totalSucceeded + " files deleted, others were kept");
                                        }
                                    }

                                    // Stop delete
                                    break;
                                }
                            }
                        }

                        if (debug)
                        {
                            Program.logger.WriteInfo("File '" + item + "' ...");
                        }

                        // Every entry reached adds one to totalSucceeded whether or not it was
                        // deleted, so the limit counts processed entries, not successful
                        // deletions.
                        if (!string.IsNullOrEmpty(item))
                        {
                            try
                            {
                                // Get single file info
                                fileInfo = new FileInfo(item);
                            }
                            catch (Exception ex)
                            {
                                if (debug)
                                {
                                    Program.logger.WriteLineRed("FAILED", false);
                                    Program.logger.WriteLineWarning("not a valid file: " + ex.Message);
                                }
                            }

                            // If single file info exist
                            if (fileInfo.Exists)
                            {
                                // Per-item failures are logged as warnings and the loop goes on; a
                                // single successful delete is enough to set success.
                                try
                                {

                                    // Set the file to normal value, like a common file
                                    fileInfo.Attributes = System.IO.FileAttributes.Normal;

                                    // Delete the file
                                    fileInfo.Delete();

                                    if (debug)
                                    {
                                        Program.logger.WriteLineGreen("successfull", false);
                                    }

                                    // Set success to true
                                    success = true;
                                }
                                catch (Exception ex)
                                {
                                    if (debug)
                                    {
                                        Program.logger.WriteLineRed("FAILED", false);
                                        Program.logger.WriteLineWarning(ex.Message);
                                    }
                                }
                            }
                            else
                            {
                                if (debug)
                                {
                                    Program.logger.WriteLineRed("FAILED", false);
                                    Program.logger.WriteLineWarning("the file '" + item + "' not exist in '" + remoteMachine + "'");
                                }
                            }
                        }

                        // Get total succeeded
                        totalSucceeded = totalSucceeded + 1;
                    }
                }
            }

            // True when at least one file was deleted; in the list branch this holds even if other
            // entries failed.
            return success;
        }

        /// <summary>
        /// Check if file or folder not exist on remote machine
        /// </summary>
        /// <param name="file">File or folder path</param>
        /// <param name="remoteMachine">Remote Machine Name</param>
        /// <param name="credential">Other Credential</param>
        /// <param name="debug">Debug (true|false)</param>
        /// <param name="processTimeout">Total seconds to wait to the file be deleted</param>
        /// <returns>True if file or folder not exist or false if not</returns>
        public static bool IsFileNotExist(string file, string remoteMachine, System.Net.NetworkCredential credential, bool debug = true, string processTimeout = "0")
        {
            // processTimeout sets how many extra checks follow the first; a value that isn't a
            // number leaves startToCount at 0, giving a single check with no pause.
            processTimeout = SetStringProperty(processTimeout, false, false);

            remoteMachine = SetStringProperty(remoteMachine, false, false);

            // The path is processed before the empty check, so the check sees the value
            // SetStringProperty returned.
            file = SetStringProperty(file, false, false);

            bool returnValue = false;
            int startToCount = 0;
            string path = string.Empty;
            System.IO.FileInfo fileInfo = null;

            // Process timeout
            if (Tools.Misc.isNumber(processTimeout))
            {
                startToCount = Convert.ToInt32(processTimeout);
            }

            // If debug is true then write action
            if (debug == true)
            {
                Program.logger.WriteInfo("Check if file '" + file + "' not exist in remote machine");
            }

            // An empty path fails and is logged even with debug off.
            if (string.IsNullOrEmpty(file))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("null file", 1);
                return false;
            }

            if (!string.IsNullOrEmpty(file))
            {
                using (Tools.NetworkConnection NetworkConnection = new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
                {
                    // Get file info
                    try
                    {
                        // The first parse only validates the path format, so a malformed path
                        // returns false before any polling starts.
                        fileInfo = new FileInfo(file);
                    }
                    catch (Exception ex)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("FAILED", false);
                            Program.logger.WriteLineError("The path format is invalid: " + ex.Message, 1);
                        }
                        return false;
                    }

                    // Wait until the file is gone
                    for (int i = 0; i < startToCount+1; i++)
                    {
                        // Get file info
                        try
                        {
                            // A new FileInfo is created on every pass because a FileInfo keeps the
                            // file state it first read, and reusing one would keep reporting the
                            // old state.
                            fileInfo = new FileInfo(file);
                        }
                        catch (Exception ex)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineError("The path format is invalid: " + ex.Message, 1);
                            }
                            return false;
                        }

                        // The method returns true as soon as the path no longer exists, without
                        // waiting out the remaining passes.
                        if (!fileInfo.Exists)
                        {
                            if (debug)
                            {
                                Program.logger.WriteLineGreen("successfull", false);
                            }

                            return true;
                        }
                        else
                        {
                            // On the last pass the file is still present, so the method fails here
                            // instead of pausing again.
                            if (i == startToCount)
                            {
                                if (debug)
                                {
                                    Program.logger.WriteLineRed("FAILED", false);
                                    Program.logger.WriteLineError("File '" + file + "' was not deleted during the timeout period.",1);
                                }

                                return false;
                            }

                            // The pause comes only between checks, never after the final one.
                            Tools.Misc.Pause("5", false);

                            if (debug)
                            {
                                Program.logger.Write(".");
                            }
                        }
                    }
                }
            }
            
            return returnValue;
        }
    }
}
