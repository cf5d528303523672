/*
 * Static helpers on RemoteTools that either edit XML tag values in local files or move files
 * between this machine and a remote host over SFTP. The XML helper turns a path into a list of
 * files and hands each one to XMLParseTools. The copy helpers share the static sftp connection.
 * They reconnect with Program.remoteMachine and Program.credential when it is down, and retry an
 * open once on a fresh connection. The directory download gets its entries from LinuxGetFilesList
 * and sends each file through LinuxCopyRemoteFileToLocal. Flags arrive as strings checked by
 * Misc.isBool, and results come back as a bool, an errorMessage and "OK"/"Failed" lines on
 * Program.logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Chilkat;
using Tools;
using System.Security.Cryptography;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// set xml file tag value by tag
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="tag"></param>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        public static bool LocalSetXMLValueByTag(string fileName, string tag, string tagValue, string tagParent, string insertLine, string recursive, bool debug = true)
        {
            // Filled by reference from the XMLParseTools calls, so the logged text comes from the
            // XML layer rather than from this method.
            string errorMessage = string.Empty;
            // Holds the result of the most recent per-file call. In recursive mode the value
            // returned at the end is the result of the last file processed, not of the whole
            // batch.
            bool _rc = false;
            fileName = SetStringProperty(fileName, true, false);
            tag = SetStringProperty(tag, true, false);
            tagValue = SetStringProperty(tagValue, true, false);
            insertLine = SetStringProperty(insertLine, true, false);
            tagParent = SetStringProperty(tagParent, true, false);

            bool _recursive = false;
            bool _insertLine = false;
            string[] files = null;
            List<string> listFiles = new List<string>();
            int count = 0;

            // insertLine is turned into a bool only when Misc.isBool accepts it. Any other text,
            // including empty, leaves _insertLine false, which means set mode rather than insert
            // mode.
            if (Misc.isBool(insertLine))
            {
                _insertLine = Convert.ToBoolean(insertLine);
            }

            // Unlike the other inputs, recursive is not passed through SetStringProperty before
            // this check. An unparsable value leaves _recursive false, so only the literal path is
            // processed.
            if (Misc.isBool(recursive))
            {
                _recursive = Convert.ToBoolean(recursive);
            }

            // In recursive mode fileName is read as a path whose last segment is either an
            // existing directory or a file-name search pattern.
            if (_recursive)
            {
                DirectoryInfo di = new DirectoryInfo(fileName);
                // Splits the path into its parent directory and its last name. For example,
                // C:\data\config.xml gives directory C:\data\ and searchPattern config.xml, so
                // every config.xml under C:\data is later found.
                string directory = di.FullName.Replace(di.Name, "");
                string searchPattern = di.Name;

                string _searchPattern = string.Empty;

                // If the last segment names an existing directory, the whole directory is taken.
                // The pattern is cleared and becomes "*" below, so every file under it is
                // processed.
                if (Directory.Exists(directory + searchPattern))
                {
                    searchPattern = string.Empty;
                    directory = di.FullName;
                }

                // A non-empty directory part must exist. Otherwise the method returns false before
                // touching any file.
                if (!string.IsNullOrEmpty(directory))
                {
                    if (!Directory.Exists(directory))
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineError("Directory: " + directory + " doesn't exist!", 1);
                        }
                        return false;
                    }


                    // An empty pattern means all files, so Directory.GetFiles receives "*".
                    if (!string.IsNullOrEmpty(searchPattern))
                    {
                        _searchPattern = searchPattern;
                    }
                    else
                    {
                        _searchPattern = "*";
                    }

                    // _recursive is always true inside this branch, so the search always covers
                    // all subdirectories.
                    if (_recursive)
                    {
                        files = Directory.GetFiles(directory, _searchPattern, SearchOption.AllDirectories);
                    }
                    else
                    {
                        files = Directory.GetFiles(directory, _searchPattern, SearchOption.TopDirectoryOnly);
                    }
                }

                // When nothing matched, the original path is processed as a single entry, so the
                // XML call itself reports why that path could not be changed.
                if (files != null && files.Length > 0)
                {
                    listFiles.AddRange(files);
                }
                else
                {
                    listFiles.Add(fileName);
                }
            }
            else
            {
                // Without recursion exactly one entry, the given path, is processed.
                listFiles.Add(fileName);
            }

            // Every entry is validated, changed and logged in turn. The loop's behaviour on
            // failure depends on whether recursion is on.
            foreach (string file in listFiles)
            {
                if (debug)
                {
                    if (_insertLine)
                        Program.logger.WriteInfo("Insert value: " + tagValue + " for tag: " + tag + " into file: " + file + " ...");
                    else
                        Program.logger.WriteInfo("Set value: " + tagValue + " for tag: " + tag + " into file: " + file + " ...");
                }
                // This checks the fileName argument rather than the loop entry. An empty input
                // therefore stops the run at the first iteration.
                if (string.IsNullOrEmpty(fileName))
                {
                    errorMessage = "Input file cannot be empty!";
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed", false);
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    return false;
                }

                if (string.IsNullOrEmpty(tag))
                {
                    errorMessage = "Tag cannot be empty!";
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed", false);
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    return false;
                }

                // Insert mode and set mode take the same arguments. Both pass tagParent and true,
                // and both report problems through errorMessage.
                if (_insertLine)
                {
                    _rc = XMLParseTools.InsertValueByTag(file, tag, tagValue, tagParent, true, ref errorMessage);
                }
                else
                {
                    _rc = XMLParseTools.SetValueByTag(file, tag, tagValue, tagParent, true, ref errorMessage);
                }

                // Without recursion the first failure ends the call with false. With recursion the
                // failure is only logged as a warning and the loop moves on, so one bad file does
                // not stop the batch.
                if (!_rc)
                {
                    if (!_recursive)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed", false);
                            Program.logger.WriteLineError(errorMessage, 1);
                        }
                        return false;
                    }
                    else
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed", false);
                            Program.logger.WriteLineWarning(errorMessage);
                        }
                    }
                }
                else
                {
                    // The "OK" line is written whether or not debug is set. A single-file call
                    // returns true here straight away.
                    Program.logger.WriteLineGreen("OK", false);
                    if (!_recursive)
                    {
                        return true;
                    }

                    // Only successful files are counted. The count drives the summary line below.
                    count += 1;
                }
            }

            // The summary appears only when at least one file changed. For example, three matches
            // with two successes print "2 total files changed!".
            if (_recursive)
            {
                if (count != 0)
                {
                    Program.logger.WriteLineSuccess(count + " total files changed!");
                }
            }

            // Taking the three-file example, if only the last file fails this returns false even
            // though two files changed.
            return _rc;
        }

        /// <summary>
        /// linux copy file to remote linux machine
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="targetFile"></param>
        /// <param name="overwrite"></param>
        /// <param name="remoteMachine"></param>
        /// <returns></returns>
        public static bool LinuxCopyLocalFileToRemote(string sourceFile, string targetFile, string overwrite, string remoteMachine, ref string errorMessage, bool debug = true)
        {            
            // The normalized remoteMachine is not what the connection uses. A reconnect below
            // always targets Program.remoteMachine.
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            sourceFile = SetStringProperty(sourceFile, true, false);
            targetFile = SetStringProperty(targetFile, true, false);
            targetFile = targetFile.Replace("\\", "/");
            overwrite = SetStringProperty(overwrite, true, false);
            bool _rc = false;
            string handle = string.Empty;
            errorMessage = string.Empty;
            bool _overwrite = false;
            string fileOpenMode = string.Empty;

            // overwrite defaults to false unless it parses as a bool.
            if (!string.IsNullOrEmpty(overwrite) && Misc.isBool(overwrite))
            {
                _overwrite = Convert.ToBoolean(overwrite);
            }

            if (debug)
            {
                Program.logger.WriteInfo("Copy file " + sourceFile + " to remote file " + targetFile + " ...");                
            }
            // Both names are checked before the local file system or the network is touched. Each
            // failure returns false with a specific errorMessage.
            if (string.IsNullOrEmpty(sourceFile))
            {
                errorMessage = "Source file name cannot be empty!";
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError(errorMessage, 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(targetFile))
            {
                errorMessage = "Target file name cannot be empty!";
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError(errorMessage, 1);
                }
                return false;
            }

            // The local source must exist before any SFTP work starts. This avoids opening or
            // creating a remote file that could never be filled.
            FileInfo fileInfo = new FileInfo(sourceFile);

            if (!fileInfo.Exists)
            {
                errorMessage = "Source file doesn't exist: " + sourceFile;
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError(errorMessage, 1);
                }
                return false;
            }

            try
            {
                // The static sftp connection is reused across calls. A new session is opened only
                // when the current one reports it is not connected, and that session gets
                // Program.linuxConnectTimeoutMs as both its connect and idle timeout.
                if (!sftp.IsConnected)
                {
                    sftp = new Chilkat.SFtp();
                    // SFtpConnect returns the connected object, which replaces the freshly
                    // constructed one.
                    sftp = RemoteTools.SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, true);
                    sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
                    sftp.IdleTimeoutMs = Program.linuxConnectTimeoutMs;
                }                

                // With overwrite, "createTruncate" is used so an existing remote file is cut to
                // zero length before the upload. Without it, the "create" disposition is passed
                // instead.
                if (_overwrite)
                {
                    fileOpenMode = "createTruncate";
                }
                else
                {
                    fileOpenMode = "create";
                }
                // Chilkat's OpenFile returns a handle string, or null when the open fails. The
                // handle is needed by UploadFile and CloseHandle.
                handle = sftp.OpenFile(targetFile, "writeOnly", fileOpenMode);

                // A null handle triggers one reconnect and one more open, which covers a
                // connection that reported itself connected but no longer works. There is no
                // further retry.
                if (handle == null)
                {
                    sftp = new Chilkat.SFtp();
                    sftp = RemoteTools.SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, true);
                    handle = sftp.OpenFile(targetFile, "writeOnly", fileOpenMode);                    
                }

                // A second failure turns Chilkat's LastErrorText into a shorter message.
                if (handle == null)
                {                    
                    errorMessage = string.Empty;
                    // Misc.GetValueFromString is given the connect-failure markers first. If that
                    // yields nothing, it is given the "Exception in " marker ending at ".".
                    errorMessage = Misc.GetValueFromString(sftp.LastErrorText, "ConnectFailReason:", "ClientLocalAddress:", true);
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = Misc.GetValueFromString(sftp.LastErrorText, "Exception in ", ".", true);
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        // An extracted value of just "StandardError:" carries no detail, so it is
                        // replaced by the plain failure message.
                        if (errorMessage == "StandardError:")
                        {
                            errorMessage = "Failed to create remote file " + targetFile + "!";
                        }
                        else
                        {
                            errorMessage = "Failed to create remote file " + targetFile + "! Error: " + errorMessage;
                        }
                    }
                    else
                    {
                        errorMessage = "Failed to create remote file " + targetFile + "!";
                    }
                    
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed", false);
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    return false;
                }

                // UploadFile writes the local file's content through the open handle. A false
                // result leaves the remote file open and returns an error built from
                // LastErrorText.
                _rc = sftp.UploadFile(handle, sourceFile);

                if (!_rc)
                {                    
                    // Upload errors are looked for under different markers than open errors, with
                    // "ReadFile, Remote Error: " tried first.
                    errorMessage = Misc.GetValueFromString(sftp.LastErrorText, "ReadFile, Remote Error: ", "ClientLocalAddress:", true);
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = Misc.GetValueFromString(sftp.LastErrorText, "Exception in ", ".", true);
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = "Failed to create remote file " + targetFile + "! Error: " + errorMessage;                        
                    }
                    else
                    {
                        errorMessage = "Failed to create remote file " + targetFile + "!";
                    }
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed", false);
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    return false;
                }

                // The close result is stored in _rc but does not change the return value. Reaching
                // this point means the upload succeeded.
                _rc = sftp.CloseHandle(handle);

            }
            catch (Exception e)
            {
                // Any exception from the SFTP layer ends the call with false, and the exception's
                // message becomes errorMessage.
                errorMessage = e.Message;
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError(errorMessage, 1);
                }
                return false;
            }

            // The success line is written only in debug mode, so callers with debug off rely on
            // the return value alone.
            if (debug)
            {
                Program.logger.WriteLineGreen("OK", false);
            }

            return true;
        }

        /// <summary>
        /// linux copy remote file to local machine
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="targetFile"></param>
        /// <param name="overwrite"></param>
        /// <param name="remoteMachine"></param>
        /// <returns></returns>
        public static bool LinuxCopyRemoteFileToLocal(string sourceFile, string targetFile, string overwrite, string remoteMachine, ref string errorMessage, bool debug = true)
        {                        
            remoteMachine = SetStringProperty(remoteMachine, false,false);
            sourceFile = SetStringProperty(sourceFile, true, false);
            // The remote source is normalized to forward slashes, the same way the upload
            // normalizes its target.
            sourceFile = sourceFile.Replace("\\", "/");
            targetFile = SetStringProperty(targetFile, true, false);
            overwrite = SetStringProperty(overwrite, true, false);
            bool _rc = false;            
            bool _overwrite = false;
            string handle = string.Empty;
            // Cleared at the start so a caller can treat any non-empty errorMessage after the call
            // as failure. Every false return below sets it, and the success path leaves it empty.
            errorMessage = string.Empty;

            if (!string.IsNullOrEmpty(overwrite) && Misc.isBool(overwrite))
            {
                _overwrite = Convert.ToBoolean(overwrite);
            }

            if (debug)
            {
                Program.logger.WriteInfo("Copy remote file " + sourceFile + " to file " + targetFile + " ...");
            }
            if (string.IsNullOrEmpty(sourceFile))
            {
                errorMessage = "Source file name cannot be empty!";
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError(errorMessage, 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(targetFile))
            {
                errorMessage = "Target file name cannot be empty!";
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError(errorMessage, 1);
                }
                return false;
            }            

            // With overwrite, an existing local target is deleted before the remote file is even
            // opened. If the download then fails, no local copy is left.
            if (_overwrite)
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(targetFile);
                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                    }
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed", false);
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    return false;
                }
            }
            else
            {
                // Without overwrite, an existing local target fails the call before any connection
                // is made.
                try
                {
                    FileInfo fileInfo = new FileInfo(targetFile);
                    if (fileInfo.Exists)
                    {
                        errorMessage = "Target file already exists!";
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed", false);
                            Program.logger.WriteLineError(errorMessage, 1);
                        }
                        return false;
                    }
                }
                catch (Exception e)
                {
                    errorMessage = e.Message;
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed", false);
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    return false;
                }
            }            

            try
            {
                // This uses the same shared-connection rule as the upload: reconnect only when not
                // connected, and apply Program.linuxConnectTimeoutMs to both timeouts.
                if (!sftp.IsConnected)
                {
                    sftp = new Chilkat.SFtp();
                    sftp = RemoteTools.SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, true);
                    sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
                    sftp.IdleTimeoutMs = Program.linuxConnectTimeoutMs;
                }                

                // "readOnly" with "openExisting" requires the remote file to already exist. A
                // missing source gives a null handle instead of creating one.
                handle = sftp.OpenFile(sourceFile, "readOnly", "openExisting");

                // One reconnect and one retry, as in the upload.
                if (handle == null)
                {
                    sftp = new Chilkat.SFtp();
                    sftp = RemoteTools.SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey, true);
                    handle = sftp.OpenFile(sourceFile, "readOnly", "openExisting");
                }

                if (handle == null)
                {
                    errorMessage = string.Empty;
                    // Open failures are explained from the connect-failure text first, then from
                    // the "Exception in " text.
                    errorMessage = Misc.GetValueFromString(sftp.LastErrorText, "ConnectFailReason:", "ClientLocalAddress:", true);
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = Misc.GetValueFromString(sftp.LastErrorText, "Exception in ", ".", true);
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = "Failed to open source file " + sourceFile + "! Error: " + errorMessage;
                    }
                    else
                    {
                        errorMessage = "Failed to open source file " + sourceFile + "!";
                    }                    
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed", false);
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    return false;
                }

                // DownloadFile writes the remote content from the handle into the local target
                // path.
                _rc = sftp.DownloadFile(handle, targetFile);

                if (!_rc)
                {                    
                    // Download failures are looked for first as remote error codes. The fallback
                    // is the local file creation text between "Output_Sink::CreateFile" and
                    // "FileSourceSink".
                    errorMessage = Misc.GetValueFromString(sftp.LastErrorText, "Remote Error: Failed, code: ", "Exception in ", true);                    
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = Misc.GetValueFromString(sftp.LastErrorText, "Output_Sink::CreateFile", "FileSourceSink", true);
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = "Failed to open target file " + targetFile + "! Error: " + errorMessage;
                    }
                    else
                    {
                        // When nothing useful was extracted and the source path ends with "/", the
                        // path was a directory. The message then reports a missing source
                        // directory.
                        if (sourceFile.EndsWith(@"/"))
                        {
                            errorMessage = "Source directory does not exist: " + targetFile + "!";
                        }
                        else
                        {
                            errorMessage = "Failed to open target file " + targetFile + "!";
                        }                        
                    }
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed", false);
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    return false;
                }

                // The close result is kept in _rc but does not affect the true returned below.
                _rc = sftp.CloseHandle(handle);
            }
            catch (Exception e)
            {
                // Exceptions end the call with false, and e.Message becomes errorMessage.
                errorMessage = e.Message;
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError(errorMessage, 1);
                }
                return false;
            }

            if (debug)
            {
                Program.logger.WriteLineGreen("OK", false);
            }
            return true;
        }

        /// <summary>
        /// copy remote machine linux directory to local directory
        /// </summary>
        /// <param name="sourceDirectory"></param>
        /// <param name="targetDirectory"></param>
        /// <param name="overwrite"></param>
        /// <param name="recursive"></param>
        /// <param name="searchContains"></param>
        /// <param name="searchPattern"></param>
        /// <param name="searchPatternFile"></param>
        /// <param name="excludePattern"></param>
        /// <param name="emptyDirectories"></param>
        /// <param name="fullPath"></param>
        /// <param name="verbose"></param>
        /// <param name="remoteMachine"></param>
        /// <returns></returns>
        public static bool LinuxCopyRemoteDirectoryToLocal(string sourceDirectory, string targetDirectory, 
                                                           string overwrite, string recursive, string searchContains, 
                                                           string searchPattern, string searchPatternFile,
                                                           string excludePattern, string emptyDirectories,
                                                           string fullPath, string verbose, string remoteMachine, 
                                                           bool debug = true)
        {                        
            remoteMachine = SetStringProperty(remoteMachine, false,false);
            sourceDirectory = SetStringProperty(sourceDirectory, true, false);
            // Remote paths use "/" and local paths use "\". For example, C:/out/logs becomes
            // C:\out\logs.
            sourceDirectory = sourceDirectory.Replace("\\", "/");
            targetDirectory = SetStringProperty(targetDirectory, true, false);
            targetDirectory = targetDirectory.Replace("/", "\\");
            overwrite = SetStringProperty(overwrite, true, false);
            fullPath = SetStringProperty(fullPath, true, false);
            searchPatternFile = SetStringProperty(searchPatternFile, true, false);
            searchPattern = SetStringProperty(searchPattern, true, false);
            searchContains = SetStringProperty(searchContains, true, false);
            recursive = SetStringProperty(recursive, true, false);            
            verbose = SetStringProperty(verbose, true, false);
            emptyDirectories = SetStringProperty(emptyDirectories, true, false);
            bool _emptyDirectories = false;
            // totalfiles counts entries that reached the download step. fileerrors counts only
            // files skipped because they already existed locally.
            int totalfiles = 0;
            int fileerrors = 0;
            bool _overwrite = false;
            string sourceFile = string.Empty;
            string errorMessage = string.Empty;
            bool _fullPath = false;
            bool _searchContains = false;
            // Unlike the other flags, recursion defaults to true when the string is empty or
            // unparsable.
            bool _recursive = true;
            bool _verbose = false;            
            // The listing maps each remote path to a DateTime. Only the keys are used here, and
            // keys ending with "/" are directories.
            Dictionary<string, DateTime> LinuxFilesList = new Dictionary<string, DateTime>();

            // fullPath decides whether the full remote path or only the part below sourceDirectory
            // is rebuilt under the target.
            if (!string.IsNullOrEmpty(fullPath) && Misc.isBool(fullPath))
            {
                _fullPath = Convert.ToBoolean(fullPath);
            }

            // Empty remote directories are recreated locally only when this flag is true.
            if (!string.IsNullOrEmpty(emptyDirectories) && Misc.isBool(emptyDirectories))
            {
                _emptyDirectories = Convert.ToBoolean(emptyDirectories);
            }

            // Per-entry progress lines are written only when debug is on and verbose is false.
            // Setting verbose leaves only warnings, errors and the final summary.
            if (!string.IsNullOrEmpty(verbose) && Misc.isBool(verbose))
            {
                _verbose = Convert.ToBoolean(verbose);
            }

            if (!string.IsNullOrEmpty(recursive) && Misc.isBool(recursive))
            {
                _recursive = Convert.ToBoolean(recursive);
            }

            if (!string.IsNullOrEmpty(overwrite) && Misc.isBool(overwrite))
            {
                _overwrite = Convert.ToBoolean(overwrite);
            }

            if (!string.IsNullOrEmpty(searchContains) && Misc.isBool(searchContains))
            {
                _searchContains = Convert.ToBoolean(searchContains);
            }

            if (debug)
            {
                Program.logger.WriteInfo("Copy remote directory: " + sourceDirectory + " files to directory: " + targetDirectory + " ...");
            }
            if (string.IsNullOrEmpty(sourceDirectory))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError("Source directory cannot be empty!", 1);
                }
                return false;
            }

            if (string.IsNullOrEmpty(targetDirectory))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError("Target directory cannot be empty!", 1);
                }
                return false;
            }
            
            // Without overwrite, an existing target directory aborts the whole copy before
            // listing, so no existing directory is ever merged into.
            DirectoryInfo targetDirectoryInfo = new DirectoryInfo(targetDirectory);
            if (!_overwrite)
            {
                try
                {
                    if (targetDirectoryInfo.Exists)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed", false);
                            Program.logger.WriteLineError("Overwrite parameter is set to false and target directory already exist! No files will be copied! Please change -overwrite to true or delete target directory!", 1);
                        }
                        return false;
                    }
                }
                catch (Exception e)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed", false);
                        Program.logger.WriteLineError(e.Message, 1);
                    }
                    return false;
                }
            }

            // The target directory is created up front so that later per-entry directory creation
            // only has to add subdirectories.
            try
            {
                if (!targetDirectoryInfo.Exists)
                {
                    targetDirectoryInfo.Create();
                }
            }
            catch (Exception e)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError(e.Message, 1);
                }
                return false;
            }


            try
            {
                // Patterns read from searchPatternFile through Misc.ConvertListFromFileToString
                // with separator ";" are appended to searchPattern after a ";". If searchPattern
                // is empty, the converted list replaces it.
                if (!string.IsNullOrEmpty(searchPatternFile))
                {
                    if (string.IsNullOrEmpty(searchPattern))
                    {
                        searchPattern = Misc.ConvertListFromFileToString(searchPatternFile, ";", true);
                    }
                    else
                    {
                        searchPattern = searchPattern + ";" + Misc.ConvertListFromFileToString(searchPatternFile, ";", true);
                    }
                }

                errorMessage = string.Empty;
                //get list of files from source directory
                LinuxFilesList = LinuxGetFilesList(sourceDirectory, "true", recursive, searchPattern, searchContains, excludePattern, remoteMachine, ref errorMessage, false, false);
                // Any message from the listing aborts the copy, even if some entries were
                // returned.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed", false);
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    return false;
                }
            }
            catch (Exception e)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError(e.Message, 1);
                }
                return false;
            }

            // An empty listing counts as failure, so a successful call always had at least one
            // remote entry to process.
            if (LinuxFilesList.Count == 0)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError("No files or directories were found on the source directory!", 1);
                }
                return false;
            }

            try
            {                                
                // This "OK" closes the opening "Copy remote directory" line once the listing is
                // ready.
                if (debug && !_verbose)
                {
                    Program.logger.WriteLineGreen("OK", false);
                }

                // Each entry is handled on its own. Problems with one entry produce a warning and
                // a continue, not a failed return.
                foreach (String file in LinuxFilesList.Keys)
                {
                    string subdirectory = string.Empty;
                    string _targetDirectoryInfo = string.Empty;
                    string _sourceFile = string.Empty;
                    string _localFile = string.Empty;
                    string errorParsing = string.Empty;
                    string[] sourceSubDirArray = file.Split('/');
                                        
                    errorMessage = string.Empty;
                    sourceFile = string.Empty;
                    // Without fullPath the sourceDirectory prefix is removed. For example, source
                    // /var/app and entry /var/app/conf/a.xml give /conf/a.xml, which is then
                    // placed below targetDirectory.
                    if (_fullPath)
                    {
                        sourceFile = file;
                    }
                    else
                    {                        
                        sourceFile = file.Replace(sourceDirectory, "");
                    }                    

                    // The code reads index 0 as the local directory, index 1 as the converted
                    // source, and index 2 as the local file path. An empty list means the entry
                    // could not be converted and is skipped with a warning.
                    List<string> paths = Misc.ConvertLinuxToWindowsPath(sourceFile, targetDirectory, ref errorMessage);
                    if(paths.Count == 0)
                    {
                        if (debug && !_verbose)
                        {
                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                Program.logger.WriteLineWarning("Invalid value for file: " + file + ", Error: " + errorMessage);
                            }
                            else
                            {
                                Program.logger.WriteLineWarning("Invalid value for file: " + file);
                            }
                        }
                        continue;
                    }

                    _targetDirectoryInfo = paths[0];
                    _sourceFile = paths[1];
                    _localFile = paths[2];

                    // Directory entries are either skipped or recreated, depending on
                    // emptyDirectories. If recreation throws, only a warning is written and the
                    // entry falls through to the file steps below.
                    if (file.EndsWith(@"/"))
                    {
                        if (!_emptyDirectories)
                        {
                            if (debug && !_verbose)
                            {
                                Program.logger.WriteLineWarning("Ignoring directory: " + _localFile + " ...");                                                                
                            }
                            continue;
                        }
                        else
                        {
                            if (debug && !_verbose)
                            {
                                Program.logger.WriteInfo("Copying directory: " + _localFile + " ...");                                
                            }
                            try
                            {
                                Directory.CreateDirectory(_localFile);
                                if (debug && !_verbose)
                                {
                                    Program.logger.WriteLineGreen("OK", false);
                                }
                                // A created directory is finished here, so it never reaches the
                                // download or the totalfiles count.
                                continue;
                            }
                            catch (Exception e)
                            {
                                if (debug && !_verbose)
                                {
                                    Program.logger.WriteLineWarning("Failed");
                                    Program.logger.WriteLineWarning("Target directory: " + _localFile + " failed to create! Error: " + e.Message);
                                }
                            }
                        }
                    }

                    if (debug && !_verbose)
                    {
                        Program.logger.WriteInfo("Copying file: " + file + " ...");
                    }

                    try
                    {
                        // Without overwrite, an existing local file is treated as a
                        // conflict. The file is skipped and counted in fileerrors.
                        if (Directory.Exists(_targetDirectoryInfo))
                        {
                            if (!_overwrite && File.Exists(_localFile))
                            {
                                try
                                {
                                    fileerrors += 1;
                                }
                                catch (Exception)
                                {
                                }

                                if (debug && !_verbose)
                                {
                                    Program.logger.WriteLineRed("Failed", false);
                                    Program.logger.WriteLineWarning("File already exists! Ignoring file!");
                                }
                                continue;
                            }
                        }
                        else
                        {
                            // The local parent directory is created when missing, so nested remote
                            // paths rebuild their folder structure under the target.
                            Directory.CreateDirectory(_targetDirectoryInfo);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure while checking or creating the local directory skips the
                        // entry. It is not counted in fileerrors or totalfiles.
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed", false);
                            Program.logger.WriteLineWarning(e.Message);
                        }
                        continue;
                    }
                    

                    errorMessage = string.Empty;


                    // A directory entry whose creation failed reaches this point but is not
                    // downloaded.
                    if (!file.EndsWith(@"/"))
                    {
                        // The original overwrite string is passed on, so each file follows the
                        // same rule: delete the existing local file, or refuse when it exists.
                        // With debug false, failure shows only through errorMessage.
                        LinuxCopyRemoteFileToLocal(file, _localFile, overwrite, remoteMachine, ref errorMessage, false);
                    }
                    
                    try
                    {
                        // Every entry reaching this point is counted, including failed downloads.
                        // For example, with five file entries, one skipped as existing and one
                        // failing to download, totalfiles ends at 4 and fileerrors at 1.
                        totalfiles += 1;
                    }
                    catch (Exception)
                    {
                    }

                    // Download errors are logged as warnings. They are not added to fileerrors and
                    // do not change the method's result.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed", false);
                            Program.logger.WriteLineWarning(errorMessage);
                        }
                    }
                    else
                    {
                        if (debug && !_verbose)
                        {
                            Program.logger.WriteLineGreen("OK", false);
                        }
                    } 
                     
                }

                // This closes the per-entry output before the summary.
                if (debug && !_verbose)
                {
                    Program.logger.WriteLineGreen("OK", false);
                }

                // With no skipped files, a bold line reports the count, worded for one file or
                // several. Otherwise a success line also states how many files were skipped.
                if (debug)
                {
                    if (fileerrors == 0)
                    {
                        if (totalfiles == 1)
                        {
                            Program.logger.WriteLineBold(totalfiles + " file copied to directory: " + targetDirectory + System.Environment.NewLine);
                        }
                        else
                        {
                            Program.logger.WriteLineBold(totalfiles + " files copied to directory: " + targetDirectory + System.Environment.NewLine);
                        }
                    }
                    else
                    {
                        Program.logger.WriteLineSuccess(totalfiles + " files copied to directory: " + targetDirectory + System.Environment.NewLine + "Warning: " + fileerrors + " errors were found while copying one or more files. Please check the output log for more information.");                            
                    }
                }
                // Once the loop completes the result is true, whatever individual downloads
                // reported.
                return true;
            }
            catch(Exception e)
            {
                // Only exceptions that escape the per-entry handling reach here, and they turn the
                // whole call into a failure.
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed", false);
                    Program.logger.WriteLineError(e.Message, 1);
                }
                return false;
            }
        }

    }
}
