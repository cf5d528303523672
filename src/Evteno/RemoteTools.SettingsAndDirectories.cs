/*
 * Applies a key/value settings map to static Program fields, and removes, prunes, creates, copies
 * and moves directories on paths used under a Tools.NetworkConnection. That connection is built
 * from "\\" plus the remote machine name and the given credential. Each public method first passes
 * its string arguments through SetStringProperty, then parses flag and count strings with
 * Tools.Misc.isBool and isNumber, keeping defaults when parsing fails. Results come back as a bool
 * plus messages written through Program.logger, and most exceptions are caught and turned into
 * false. CopyDirectory and MoveDirectory build on IsDirectoryExist and CreateDirectory, and
 * MoveDirectory ends by calling RemoveDirectory on its source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Tools;

namespace Evteno
{
	public partial class RemoteTools
	{
        /// <summary>
        /// Sets the settings.
        /// </summary>
        /// <param name="settingsList">The settings list.</param>
        /// <param name="debug">if set to <c>true</c> [debug].</param>
        public static void SetSettings(Dictionary<string,string> settingsList,bool debug=true)
        {
            // Holds each entry's value after SetStringProperty. It is overwritten on every
            // iteration, so only the current entry's value is meaningful at any point.
            var _data = string.Empty;

            // A null map changes no Program field, so every setting keeps the value it already
            // had. The two messages are written only when debug is true.
            if (settingsList == null)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Resources.NO_SETTINGS_FILE, false);
                    Program.logger.WriteLineError(Resources.Resources.USE_DEFAULT_CONFIG_FILE);
                }
            }
            else
            {
                foreach (var item in settingsList)
                {
                    // Every value goes through SetStringProperty before any parsing, whatever its
                    // key, so the checks below see the processed string rather than the raw one.
                    _data = SetStringProperty(item.Value, false);

                    // Program.debug is read again for each entry. A debug entry enumerated earlier
                    // in the map can therefore switch this key/value echo on or off for the
                    // entries after it.
                    if (Program.debug && debug)
                        Program.logger.WriteLineBold(Resources.Resources.KEY_NAME + item.Key + Resources.Resources.KEY_VALUE + _data);

                    // Keys are lowercased and trimmed before the == comparison, so a resource
                    // constant holding uppercase letters or padding could never match. Two keys
                    // differing only in case or padding hit the same branch, and the one
                    // enumerated later wins. Unknown keys fall through every test and are ignored
                    // silently. For the SSH port, a value that isNumber rejects resets the port to
                    // 22 rather than keeping the previous one.
                    if (item.Key.ToLower().Trim() == Resources.Resources.SET_SSH_PORT)
                    {
                        //if port number is a whole number
                        if (Tools.Misc.isNumber(_data))
                            Program.sshPort = Convert.ToInt32(_data);
                        else
                            Program.sshPort = 22;
                    }

                    // The following six settings are stored as strings exactly as processed, with
                    // no validation. An empty value replaces whatever was there before, and even
                    // switch-like settings such as screen and file output stay strings in Program.
                    if (item.Key.ToLower().Trim() == Resources.Resources.SET_REMOTE_FILE)
                        Program.remoteMachinesFile = _data;

                    if (item.Key.ToLower().Trim() == Resources.Resources.SET_OSTYPE)
                        Program.osType = _data;

                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_FILENAME)
                        Program.logFileName = _data;

                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_DIRECTORY)
                        Program.logFolder = _data;

                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_SCREEN)
                        Program.logScreenOutput = _data;

                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_FILEOUPUT)
                        Program.logFileOutput = _data;

                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_FILEMODE)
                        Program.logFileMode = _data;

                    // Boolean settings change their field only when Tools.Misc.isBool accepts the
                    // value. Otherwise the field keeps its earlier value, unlike the SSH port,
                    // which falls back to 22.
                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_DEBUG)
                    {
                        if (Tools.Misc.isBool(_data))
                            Program.debug = Convert.ToBoolean(_data);
                    }
                    
                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_EXECUTE_ALL)
                    {
                        if (Tools.Misc.isBool(_data))
                            Program.runTasksAfterFailure = Convert.ToBoolean(_data);
                    }
                    
                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_CONTINUE_WHERE_FINISHED)
                    {
                        if (Tools.Misc.isBool(_data))
                            Program.continueWhereFinished = Convert.ToBoolean(_data);
                    }
                    
                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_RESOLVE_HOST_IP)
                    {
                        if (Tools.Misc.isBool(_data))
                            Program.resolveHostToIp = Convert.ToBoolean(_data);
                    }

                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_CHECK_FOR_UPDATE)
                    {
                        if (Tools.Misc.isBool(_data))
                            Program.checkForUpdate = Convert.ToBoolean(_data);
                    }

                    // A timeout that isNumber rejects leaves linuxConnectTimeoutMs at its previous
                    // value instead of resetting it.
                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_CONNECT_TIMEOUT)
                    {
                        if (Tools.Misc.isNumber(_data))
                            Program.linuxConnectTimeoutMs = Convert.ToInt32(_data);
                    }

                    // This one key drives two fields. True stores the default sudo command text
                    // from resources, and false clears the command to an empty string, so
                    // sudoCommand matches sudoEnabled afterwards. An unparseable value leaves both
                    // fields untouched.
                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_SUDO_COMMAND)
                    {
                        if (Tools.Misc.isBool(_data))
                        {
                            Program.sudoEnabled = Convert.ToBoolean(_data);

                            if (Program.sudoEnabled)
                                Program.sudoCommand = Resources.Resources.KW_SUDO_COMMAND_DEFAULT;
                            else
                                Program.sudoCommand = string.Empty;
                        }
                    }

                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_PASSWORD_ENCRYPT)
                    {
                        if (Tools.Misc.isBool(_data))
                            Program.encryptPasswords = Convert.ToBoolean(_data);
                    }

                    // Written to runTasksAfterFailureBypass, a field separate from
                    // runTasksAfterFailure, which the execute-all key sets.
                    if (item.Key.ToLower().Trim() == Resources.Resources.KW_IGNORE_TASKS_AFTER_FAILURE)
                    {
                        if (Tools.Misc.isBool(_data))
                            Program.runTasksAfterFailureBypass = Convert.ToBoolean(_data);
                    }
                    
                }//foreach loop
            }
        }//SetSettings

        #region Directory operations

        /// <summary>
        /// Removes the directory.
        /// </summary>
        /// <param name="directoryName">Name of the directory.</param>
        /// <param name="forceToDelete">If true, subdirectories and files are deleted too.</param>
        /// <param name="credential">The credential.</param>
        /// <param name="remoteMachine">Name of the remote machine.</param>
        /// <returns></returns>
        public static bool RemoveDirectory(string directoryName, string forceToDelete, string remoteMachine, NetworkCredential credential, bool debug=true)
        {
            // Stays false on every path except one: Directory.Delete returning without an
            // exception.
            var _result = false;

            // directoryName is the only argument here passed to SetStringProperty with true; the
            // machine name and the force flag use false.
            remoteMachine = SetStringProperty(remoteMachine, false);
            directoryName = SetStringProperty(directoryName, true);
            forceToDelete = SetStringProperty(forceToDelete, false);

            // Defaults to non-recursive deletion. With an absent or unparseable force flag,
            // Directory.Delete throws IOException for a non-empty directory, and the catch below
            // turns that into false.
            var _forceDelete = false;

            if (Tools.Misc.isBool(forceToDelete))
                _forceDelete = Convert.ToBoolean(forceToDelete);


            if (debug)
                Program.logger.WriteInfo(Resources.Resources.REMOVEDIRECTORY_REMOVE + directoryName + Resources.Resources.REMOVEDIRECTORY_INFO);

            // An empty or null path returns false before any network connection object is created.
            if (string.IsNullOrEmpty(directoryName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORY_NO_PATH, false);
                    Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORY_NO_VALUE);
                }
                return false;
            }
            else
            {
                // The connection is built from the UNC root, for example "\\fileserver" for
                // remoteMachine "fileserver". It is disposed when the block ends, so the existence
                // check and delete below both run while it is alive.
                using (var _net=new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
                {
	                if (string.IsNullOrEmpty(directoryName))
	                {
                        if (debug)
                        {
	                        Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORY_NO_PATH, false);
	                        Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORY_NO_DIRECTORY);
                        }
	                    return false;
	                }
	                else
	                {
	                    try
	                    {
	                        // A directory that is not found does not count as success. The method
	                        // returns false, and in debug mode a warning names the path.
	                        if (Directory.Exists(directoryName))
	                        {
	                            // A path that Tools.Misc.isRootLanDrive accepts is never deleted;
	                            // debug mode logs the abort, and the result is false.
	                            if (!Tools.Misc.isRootLanDrive(directoryName))
	                            {
	                                Directory.Delete(directoryName, _forceDelete);

                                    if (debug)
                                        Program.logger.WriteLineGreen(Resources.Resources.REMOVEDIRECTORY_OK, false);

	                                _result = true;
	                            }
	                            else
	                            {
                                    if (debug)
                                    {
	                                    Program.logger.WriteLineError(Resources.Resources.PATH_FOUND_ABORT);
	                                    Program.logger.WriteLineWarning(Resources.Resources.PATH_FOUND_ABORT_WARNING);
                                    }
	                                _result = false;
	                            }
	                        }
	                        else
	                        {
                                if (debug)
                                {
	                                Program.logger.WriteLineGreen(Resources.Resources.REMOVEDIRECTORY_OK, false);
	                                Program.logger.WriteLineWarning(Resources.Resources.REMOVEDIRECTORY_INEXIST_WARN + directoryName + Resources.Resources.REMOVEDIRECTORY_INEXIST_WARN_APPRX);
                                }
	                            _result = false;
	                        }
	                    }
	                    catch (Exception _ex)
	                    {
                            // With debug on, the exception message is logged and false is returned
                            // at once. With debug off nothing is logged, and the same false
                            // reaches the final return.
                            if (debug)
                            {
	                            Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORY_ERROR, false);
	                            Program.logger.WriteLineError(_ex.Message);
	                            return false;
                            }
                            _result = false;
	                    }
	                }
                }//using
                // True only when the delete call returned without throwing.
                return _result;
            }
        }

        /// <summary>
        /// Deletes old local directories from a network drive.
        /// </summary>
        /// <param name="rootDirectoryName"></param>
        /// <param name="quantityToKeep"></param>
        /// <param name="quantityToDelete"></param>
        /// <param name="remoteMachine"></param>
        /// <param name="credential"></param>
        /// <returns></returns>
        public static bool RemoveDirectories(string rootDirectoryName, string quantityToKeep, string quantityToDelete, string remoteMachine, NetworkCredential credential)
        {
            // A zero here, combined with no keep count, ends up selecting deletion of the whole
            // root directory.
            Int32 _quantityToDelete = 0;
            Int32 _quantityToKeep = 0;

            remoteMachine = SetStringProperty(remoteMachine, false);
            rootDirectoryName = SetStringProperty(rootDirectoryName, true);
            quantityToDelete = SetStringProperty(quantityToDelete, false);
            quantityToKeep = SetStringProperty(quantityToKeep, false);

            // Receives the return value of Tools.Misc.DirectoryDeleteLong; a false value is
            // handled as a failed delete.
            var _rebootRemoteMachine = false;

            // The start message names whichever limits were given. With neither limit, a different
            // message announces removal of everything under the root.
            if ((!string.IsNullOrEmpty(quantityToKeep)) || (!string.IsNullOrEmpty(quantityToDelete)))
            {
                var _parameterInfo = string.Empty;

                if (!string.IsNullOrEmpty(quantityToKeep))
                    _parameterInfo = Resources.Resources.REMOVEDIRECTORIES_PARAM_KEEP + quantityToKeep + ")";

                if (!string.IsNullOrEmpty(quantityToDelete))
                    _parameterInfo = _parameterInfo + Resources.Resources.REMOVEDIRECTORIES_PARAM_AND_CLEAR + quantityToDelete + ")";

                Program.logger.WriteInfo(Resources.Resources.REMOVEDIRECTORIES_REMOVE + rootDirectoryName + Resources.Resources.REMOVEDIRECTORIES_REMOVE_KEEP + _parameterInfo + Resources.Resources.REMOVEDIRECTORIES_REMOVE_KEEP_APPRX);
            }
            else
                Program.logger.WriteInfo(Resources.Resources.REMOVEDIRECTORIES_REMOVE_ALL + rootDirectoryName + Resources.Resources.REMOVEDIRECTORIES_REMOVE_ALL_APPRX);

            // Validation runs in this order: the path is required; each given quantity must pass
            // isNumber and must not be negative; then exactly one of the two may be non-zero.
            if (string.IsNullOrEmpty(rootDirectoryName))
            {
                Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_PATHREQUIRED, false);
                Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORIES_PATHREQUIRED_ERROR);
                return false;
            }

            if (!string.IsNullOrEmpty(quantityToKeep))
            {
                if (!Tools.Misc.isNumber(quantityToKeep))
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_QTY_KEEP, false);
                    Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORIES_QTY_KEEP_ERROR);
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(quantityToDelete))
            {
                if (!Tools.Misc.isNumber(quantityToDelete))
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_QTY_DELETE, false);
                    Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORIES_QTY_DELETE_ERROR);
                    return false;
                }
            }

            if (!string.IsNullOrEmpty(quantityToKeep))
            {
                if (Convert.ToInt32(quantityToKeep) < 0)
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_QUANTITY_KEEP_GREATHER_ZERO, false);
                    Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORIES_QUANTITY_KEEP_GREATHER_ZERO_APPRX);
                    return false;
                }
            }
            
            if (!string.IsNullOrEmpty(quantityToDelete))
            {
                if (Convert.ToInt32(quantityToDelete) < 0)
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_QUANTITY_DELETE_GREATHER_ZERO, false);
                    Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORIES_QUANTITY_DELETE_GREATHER_ZERO_APPRX);
                    return false;
                }
            }
            
            // Both counts empty selects whole-tree deletion. Otherwise an empty count becomes "0"
            // so both parse. Examples: keep "3" with delete empty gives keep 3 and delete 0, which
            // passes. Keep "3" with delete "2" fails because both are non-zero. Keep "0" with
            // delete "0" fails because both are zero.
            if ((string.IsNullOrEmpty(quantityToDelete)) && (string.IsNullOrEmpty(quantityToKeep)))
            {
                _quantityToDelete = 0;
            }
            else
            {
                if (string.IsNullOrEmpty(quantityToKeep))
                    quantityToKeep = "0";


                if (string.IsNullOrEmpty(quantityToDelete))
                    quantityToDelete = "0";


                if (!Tools.Misc.isNumber(quantityToKeep))
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_PARAMETER_KEEP, false);
                    Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORIES_PARAMETER_KEEP_INVALID);
                    return false;
                }
                
                _quantityToKeep = Convert.ToInt32(quantityToKeep);

                if (!Tools.Misc.isNumber(quantityToDelete))
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_PARAMETER_DELETE, false);
                    Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORIES_PARAMETER_DELETE_INVALID);
                    return false;
                }
                
                _quantityToDelete = Convert.ToInt32(quantityToDelete);

                if ((_quantityToKeep == 0) && (_quantityToDelete == 0))
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_PARAMETER_INVALID_COMBINATION, false);
                    Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORIES_PARAMETER_INVALID_COMBINATION_INFO);
                    return false;
                }
                
                if ((_quantityToKeep != 0) && (_quantityToDelete != 0))
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_PARAMETER_INVALID_COMBINATION, false);
                    Program.logger.WriteLineError(Resources.Resources.REMOVEDIRECTORIES_PARAMETER_INVALID_COMBINATION_ERROR);
                    return false;
                }
                
            }

            // The attribute change and every deletion below happen inside this connection's using
            // block.
            using (var _net=new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
            {
	            try
	            {
	                // Existence is checked through DirectoryInfo. Any exception while reading or
	                // setting attributes returns false before anything is deleted.
	                var _sourcePath = new DirectoryInfo(rootDirectoryName);//Provided directory for check already existance
	
	                if (_sourcePath.Exists)
	                    _sourcePath.Attributes = FileAttributes.Normal;//To prevent acces denied error
	                else
	                {
	                    Program.logger.WriteLineRed(Resources.Resources.PATH_NOT_VALID, false);
	                    Program.logger.WriteLineError(Resources.Resources.PATH + rootDirectoryName + Resources.Resources.PATH_ERROR);
	                    return false;
	                }
	            }
	            catch (Exception _ex)
	            {
	                Program.logger.WriteLineRed(Resources.Resources.FODLER_ATTIRIBUTES, false);
	                Program.logger.WriteLineError(Resources.Resources.FODLER_ERROR + _ex.Message);
	                return false;
	            }
	
	
	            // Both strings can still be empty here only if neither count was given, because
	            // the branch above replaced a single empty count with "0". This branch is
	            // therefore the whole-tree case.
	            if ((string.IsNullOrEmpty(quantityToDelete)) && (string.IsNullOrEmpty(quantityToKeep)))
	            {
	                Program.logger.WriteLineGreen(Resources.Resources.FODLER_DELETE, false);
	                Program.logger.WriteInfo(Resources.Resources.FODLER_DELETE_PATH + rootDirectoryName + Resources.Resources.FODLER_DELETE_PATH_SUBF);
	
	                try
	                {
	                    // Removes the root directory itself together with all its contents, not
	                    // just its subdirectories.
	                    Directory.Delete(rootDirectoryName, true);
	                }
	                catch (Exception _ex)
	                {
	                    //check is this error caused by long path for exported files
	                    if (_ex.Message.ToLower().Contains(Resources.Resources.DIRECTORY_DELETE_LONG))
	                    {
	                        try
	                        {
	                            // The long-path helper is tried only when the lowercased message
	                            // contains the resource text checked above. A false return or any
	                            // exception from it logs the original exception message and
	                            // returns false.
	                            _rebootRemoteMachine = Tools.Misc.DirectoryDeleteLong(rootDirectoryName);
	
	                            if (!_rebootRemoteMachine)
	                            {
	                                Program.logger.WriteLineRed(Resources.Resources.ERROR, false);
	                                Program.logger.WriteLineError(_ex.Message);
	                                return false;
	                            }
	                        }
	                        catch (Exception)
	                        {
	                            Program.logger.WriteLineRed(Resources.Resources.ERROR, false);
	                            Program.logger.WriteLineError(_ex.Message);
	                            return false;
	                        }
	                    }
	                    else
	                    {
	                        Program.logger.WriteLineRed(Resources.Resources.ERROR, false);
	                        Program.logger.WriteLineError(_ex.Message);
	                        return false;
	                    }
	                }

	                Program.logger.WriteLineGreen(Resources.Resources.REMOVEDIRECTORIES_OK, false);
	                return true;
	            }
	            else
	            {
	                //get directories
	                var _directories = Directory.GetDirectories(rootDirectoryName);
	
	                // Only immediate subdirectories of the root are considered, sorted by
	                // LastWriteTime ascending so the oldest comes first. Files lying directly in
	                // the root are never touched. Only Name is used later, and full paths are
	                // rebuilt as root + "\" + name.
	                var _sortDirectories = from _df in _directories
	                                       let _dir = new DirectoryInfo(_df)
	                                       orderby _dir.LastWriteTime
	                                       select new
	                                       {
	                                           _dir.Name,
	                                           _dir.Attributes,
	                                           _dir.LastWriteTime
	                                       };
	                // _toBeDeleteDirectories is the target number of deletions;
	                // _currentDeleteDirectories counts attempts made so far.
	                Int64 _currentDeleteDirectories = 0;
	                Int64 _toBeDeleteDirectories = 0;
	                var _deleteDirectories = new List<string>();
	
	                foreach (var _dir in _sortDirectories)
	                {
	                    _deleteDirectories.Add(_dir.Name);
	                }
	
	                // Keep mode: the target is the subdirectory count minus the keep count. For
	                // example, 7 subdirectories with keep 3 gives 4, so the four oldest are
	                // removed. With keep 10 the target is -3, which the check below treats as
	                // nothing to delete, returning true.
	                if ((_quantityToDelete == 0) && (_quantityToKeep != 0))
	                {
	                    _toBeDeleteDirectories = _deleteDirectories.Count() - _quantityToKeep;
	                }
	
	                // Delete mode: the target is the delete count itself, whatever the number of
	                // existing subdirectories.
	                if ((_quantityToDelete != 0) && (_quantityToKeep == 0))
	                {
	                    _toBeDeleteDirectories = _quantityToDelete;
	                }
	                
	                _currentDeleteDirectories = 0;
	                Program.logger.WriteLineGreen(Resources.Resources.REMOVEDIRECTORIES_PROCESSING, false);
	
	                // A target of zero or less ends the method with true and deletes nothing.
	                if (_toBeDeleteDirectories <= 0)
	                {
	                    Program.logger.WriteLineInfo(Resources.Resources.REMOVEDIRECTORIES_NOTHINGTODELETE);
	                    return true;
	                }
	                
	                // Walks the list from oldest to newest. The counter rises before each attempt,
	                // so a failed deletion still counts toward the target. A failure logs a
	                // warning and moves to the next directory without running the target check.
	                foreach (var _dirToDelete in _deleteDirectories)
	                {
	                    Program.logger.WriteInfo(Resources.Resources.REMOVEDIRECTORIES_REMOVING + rootDirectoryName + @"\" + _dirToDelete + Resources.Resources.REMOVEDIRECTORIES_REMOVING_APPRX);
	                    _currentDeleteDirectories += 1;
	
	                    try
	                    {
	                        Directory.Delete(rootDirectoryName + @"\" + _dirToDelete, true);
	                    }
	                    catch (Exception _ex)
	                    {
	                        //check is this error caused by long path for exported files
	                        if (_ex.Message.ToLower().Contains(Resources.Resources.DIRECTORY_DELETE_LONG))
	                        {
	                            try
	                            {
	                                // Same long-path retry as the whole-tree case, but here a
	                                // failure skips only this directory instead of ending the
	                                // method.
	                                _rebootRemoteMachine = Tools.Misc.DirectoryDeleteLong(rootDirectoryName + @"\" + _dirToDelete);
	
	                                if (!_rebootRemoteMachine)
	                                {
	                                    Program.logger.WriteLineYellow(Resources.Resources.ERROR, false);
	                                    Program.logger.WriteLineWarning(_ex.Message);
	                                    continue;
	                                }
	                            }
	                            catch (Exception _exck)
	                            {
	                                Program.logger.WriteLineYellow(Resources.Resources.ERROR, false);
	                                Program.logger.WriteLineWarning(_exck.Message);
	                                continue;
	                            }
	                        }
	                        else
	                        {
	                            Program.logger.WriteLineYellow(Resources.Resources.ERROR, false);
	                            Program.logger.WriteLineWarning(_ex.Message);
	                            continue;
	                        }
	                    }
	                    Program.logger.WriteLineGreen(Resources.Resources.REMOVEDIRECTORIES_SUCCESS, false);
	
	                    // After a successful delete, the loop stops once the attempt count reaches
	                    // the target. Example: delete 2 out of 5 returns true right after the
	                    // second-oldest directory is removed.
	                    if (_toBeDeleteDirectories <= _currentDeleteDirectories)
	                    {
	                        return true;
	                    }
	                }
                }

                // Reached when the list runs out before the target is met. With delete 5 and only
                // 3 subdirectories, all three are attempted and the method then returns false.
                return false;
            }
        }

        /// <summary>
        /// Creates the directory.
        /// </summary>
        /// <param name="directoryName">Name of the directory.</param>
        /// <param name="remoteMachine">Name of the remote machine.</param>
        /// <param name="credential">The credential.</param>
        /// <returns></returns>
        public static bool CreateDirectory(string directoryName, string remoteMachine, NetworkCredential credential, bool debug=true)
        {
            remoteMachine = SetStringProperty(remoteMachine, false);
            // Slashes are turned into backslashes after processing, so forward-slash paths work
            // for UNC shares; a missing directory stays null for the checks below.
            directoryName = SetStringProperty(directoryName, false);
            directoryName = directoryName?.Replace("/", @"\");
            // Stays false when the directory already exists. Callers therefore get false both for
            // a failure and for a path that was already present.
            var _result = false;

            // With debug on, an empty path is caught here with its own message. The later check
            // then covers the debug-off case, returning false without logging.
            if (debug)
            {
                Program.logger.WriteInfo(Resources.Resources.CREATEDIRECTORY_CREATE + directoryName + Resources.Resources.CREATEDIRECTORY_CHECK);

                if (string.IsNullOrEmpty(directoryName))
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_NO_PATH, false);
                    Program.logger.WriteLineError(Resources.Resources.CREATEDIRECTORY_PARAMETER);
                    return false;
                }
            }
            
            if (string.IsNullOrEmpty(directoryName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Resources.Resources.REMOVEDIRECTORIES_NO_PATH, false);
                    Program.logger.WriteLineError(Resources.Resources.CREATEDIRECTORIES_NO_DIRECTORY);
                }
                return false;
            }
            else
            {
                // The existence check and creation run while the connection object is alive.
                // Directory.CreateDirectory also creates any missing parent directories along the
                // path.
                using (var _net=new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
                {
	                try
	                {
	                    if (!Directory.Exists(directoryName))
	                    {
	                        Directory.CreateDirectory(directoryName);

                            if (debug)
                                Program.logger.WriteLineGreen(Resources.Resources.CREATEDIRECTORIES_OK, false);

	                        _result = true;
	                    }
	                    else
	                    {
                            if (debug)
                            {
	                            Program.logger.WriteLineGreen(Resources.Resources.CREATEDIRECTORIES_OK, false);
	                            Program.logger.WriteLineWarning(Resources.Resources.CREATEDIRECTORIES_EXIST_IGNORE + directoryName + Resources.Resources.CREATEDIRECTORIES_EXIST_IGNORE_APPRX);
                            }
	                    }
	                }
	                catch (Exception _ex)
	                {
                        // As in RemoveDirectory, debug changes only the logging and the point of
                        // return; both paths yield false.
                        if (debug)
                        {
	                        Program.logger.WriteLineRed(Resources.Resources.CREATEDIRECTORIES_ERROR, false);
	                        Program.logger.WriteLineError(_ex.Message);
	                        return false;
                        }
                        _result = false;
	                }
                }//using
                // True only when a missing directory was created without an exception.
                return _result;
            }
        }
        
        /// <summary>
        /// Copies the directory.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="searchPatternFile">The search pattern file.</param>
        /// <param name="recursive">The recursive.</param>
        /// <param name="overwrite">The overwrite.</param>
        /// <param name="remoteMachine">Name of the remote machine.</param>
        /// <param name="credential">The credential.</param>
        /// <returns></returns>
        public static bool CopyDirectory(string sourcePath, string destinationPath, string searchPatternFile, string recursive, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            var _result = false;

            remoteMachine = SetStringProperty(remoteMachine, false);
            recursive = SetStringProperty(recursive, false);
            searchPatternFile = SetStringProperty(searchPatternFile, false);
            sourcePath = SetStringProperty(sourcePath, false);
            destinationPath = SetStringProperty(destinationPath, false);
            overwrite = SetStringProperty(overwrite, false);

            // Defaults are no overwrite and recursive copying, and the search pattern falls back
            // to "*". A flag that isBool rejects keeps its default.
            var _overwrite = false;
            var _recursive = true;
            var _errorCopy = string.Empty;
            var _directorySearchOption = SearchOption.AllDirectories;

            //if recursive is requested
            if (Tools.Misc.isBool(recursive))
                _recursive = Convert.ToBoolean(recursive);

            //if overwrite is requested
            if (Tools.Misc.isBool(overwrite))
                _overwrite = Convert.ToBoolean(overwrite);

            //if search pattern is not proveded
            if (string.IsNullOrEmpty(searchPatternFile))
                searchPatternFile = @"*";

            // Called before any logging or validation, and its return value is not used.
            Tools.WMIConn.ValidAuthentication(true);
            Program.logger.WriteInfo(Resources.Resources.COPYDIRECTORY_INFO + sourcePath + Resources.Resources.COPYDIRECTORY_INFO_TO + destinationPath + Resources.Resources.COPYDIRECTORY_INFO_FRMT + searchPatternFile + Resources.Resources.COPYDIRECTORY_INFO_COPY);

            if (string.IsNullOrEmpty(sourcePath))
            {
                Program.logger.WriteLineRed(Resources.Resources.COPYDIRECTORY_SOURCE_REQUIRED, false);
                Program.logger.WriteLineError(Resources.Resources.COPYDIRECTORY_SOURCE_REQUIRED_ERROR);
                return false;
            }

            // The source must exist according to IsDirectoryExist, which is called with debug
            // false.
            if (!IsDirectoryExist(sourcePath, remoteMachine, credential,false))
            {
                Program.logger.WriteLineRed(Resources.Resources.COPYDIRECTORY_SOURCE_FAIL, false);
                Program.logger.WriteLineError(Resources.Resources.COPYDIRECTORY_SOURCE_FAIL_APPRX);
                return false;
            }

            if (string.IsNullOrEmpty(destinationPath))
            {
                Program.logger.WriteLineRed(Resources.Resources.COPYDIRECTORY_REQUIRED, false);
                Program.logger.WriteLineError(Resources.Resources.COPYDIRECTORY_PARAMETER);
                return false;
            }

            // An existing destination aborts the copy unless overwrite is true. A missing one is
            // created through CreateDirectory with logging off, and its result is ignored, so a
            // creation failure only shows up later as a copy exception.
            if (IsDirectoryExist(destinationPath, remoteMachine, credential,false))
            {
                if (!_overwrite)
                {
                    Program.logger.WriteLineRed(Resources.Resources.PATH_FOUND_ABORT, false);
                    Program.logger.WriteLineError(Resources.Resources.PATH_FOUND_ABORT_WARNING);
                    return false;
                }
            }
            else
            {
                CreateDirectory(destinationPath, remoteMachine, credential,false);
            }

            using (var _net=new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
            {
	            var _filesToCopy = string.Empty;
	            var _filesCopied = string.Empty;
	
	            // One search option drives both the directory and the file enumeration.
	            // Non-recursive mode therefore copies only files lying directly in the source and
	            // creates no subdirectories.
	            if (_recursive)
	                _directorySearchOption = SearchOption.AllDirectories;
	            else
	                _directorySearchOption = SearchOption.TopDirectoryOnly;
	
	            try
	            {
	                if (_recursive)
	                {
	                    // The directory tree is mirrored first so every file copy below finds its
	                    // parent folder already present.
	                    var _allDirs = Directory.GetDirectories(sourcePath, "*", _directorySearchOption);
	
	                    for (int i = 0; i < _allDirs.Length; i++)
	                    {
	                        string _curDir = _allDirs[i];
	
	                        // Destination paths come from string replacement of the source path.
	                        // For example, with source "C:\a" and destination "D:\b",
	                        // "C:\a\x\f.txt" becomes "D:\b\x\f.txt". String.Replace acts on every
	                        // occurrence and is case-sensitive.
	                        Directory.CreateDirectory(_curDir.Replace(sourcePath, destinationPath));
	                    }
	                }
	
	
	                // searchPatternFile filters files only; with recursion on, it applies at every
	                // level of the tree.
	                var _allFiles = Directory.GetFiles(sourcePath, searchPatternFile, _directorySearchOption);
	
	                for (int i = 0; i < _allFiles.Length; i++)
	                {
	                    string _curFile = _allFiles[i];
	                    // The current file is kept in _filesToCopy so the catch block can name the
	                    // file in progress when an exception occurred.
	                    _filesToCopy = _curFile;
	
	                    _filesCopied = _filesToCopy.Replace(sourcePath, destinationPath);
	                    // With overwrite false, File.Copy throws IOException when the target file
	                    // exists, and that ends the whole copy.
	                    File.Copy(_filesToCopy, _filesCopied, _overwrite);
	                }
	            }
	            catch (Exception _ex)
	            {
	                // Any exception stops the copy and returns false, and folders and files
	                // created before the failure stay in place. Which message is shown depends on
	                // whether the exception text contains COPYDIRECTORY_NOACCESS.
	                if (_ex.Message.Contains(Resources.Resources.COPYDIRECTORY_NOACCESS))
	                {
	                    Program.logger.WriteLineRed(Resources.Resources.COPYDIRECTORY_NOACCESS, false);
	                    Program.logger.WriteLineError(_ex.Message + Resources.Resources.COPYDIRECTORY_NOACCESS_ERR + _filesToCopy + Resources.Resources.COPYDIRECTORY_NOACCESS_RETRY);
	                }
	                else
	                {
	                    Program.logger.WriteLineRed(Resources.Resources.COPYDIRECTORY_ERROR, false);
	                    Program.logger.WriteLineError(_ex.Message + Resources.Resources.COPYDIRECTORY_ERROR_COPYING + _filesToCopy);
	                }
	                return false;
	            }
            }//using
            // Success is reported only after every directory and file was processed without an
            // exception.
            _result = true;
            Program.logger.WriteLineGreen(Resources.Resources.COPYDIRECTORY_SUCCESS, false);

            return _result;
        }

        /// <summary>
        /// Moves the directory.
        /// </summary>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="overwrite">The overwrite.</param>
        /// <param name="remoteMachine">Name of the remote machine.</param>
        /// <param name="credential">The credential.</param>
        /// <returns></returns>
        public static bool MoveDirectory(string sourcePath, string destinationPath, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            var _result = false;

            remoteMachine = SetStringProperty(remoteMachine, false);

            sourcePath = SetStringProperty(sourcePath, false);
            destinationPath = SetStringProperty(destinationPath, false);
            overwrite = SetStringProperty(overwrite, false);

            // Unlike CopyDirectory, there is no recursive flag or search pattern here: every file
            // at every level is moved.
            var _overwrite = false;
            var _errorCopy = string.Empty;
            
            if (Tools.Misc.isBool(overwrite))
            {
                _overwrite = Convert.ToBoolean(overwrite);
            }

            Tools.WMIConn.ValidAuthentication(true);
            // Logged before validation, so the message can show empty paths.
            Program.logger.WriteInfo(Resources.Resources.MOVEDIRECTORY_INFO + sourcePath + Resources.Resources.MOVEDIRECTORY_INFO_DEST + destinationPath + ".");

            if (string.IsNullOrEmpty(sourcePath))
            {
                Program.logger.WriteLineRed(Resources.Resources.MOVEDIRECTORY_SOURCE_REQUIRED, false);
                Program.logger.WriteLineError(Resources.Resources.MOVEDIRECTORY_SOURCE_REQUIRED_ERROR);
                return false;
            }

            if (!IsDirectoryExist(sourcePath, remoteMachine, credential,false))
            {
                Program.logger.WriteLineRed(Resources.Resources.MOVEDIRECTORY_SOURCE_FAIL, false);
                Program.logger.WriteLineError(Resources.Resources.MOVEDIRECTORY_SOURCE_FAIL_ERROR);
                return false;
            }

            if (string.IsNullOrEmpty(destinationPath))
            {
                Program.logger.WriteLineRed(Resources.Resources.MOVEDIRECTORY_NO_PATH, false);
                Program.logger.WriteLineError(Resources.Resources.MOVEDIRECTORY_NO_PATH_ERROR);
                return false;
            }

            // An existing destination is accepted only when overwrite is true. In that case
            // CreateDirectory leaves it as it is, and existing files are replaced by File.Copy.
            if (IsDirectoryExist(destinationPath, remoteMachine, credential,false) && !_overwrite)
            {
                Program.logger.WriteLineRed(Resources.Resources.PATH_FOUND_ABORT, false);
                Program.logger.WriteLineError(Resources.Resources.PATH_FOUND_ABORT_WARNING);
                return false;
            }

            // The result is ignored; a failure here surfaces as an exception in the copy below.
            CreateDirectory(destinationPath, remoteMachine, credential, false);
            
            using (var _net=new Tools.NetworkConnection(@"\\" + remoteMachine, credential))
            {
	            // The move is a copy followed by a delete. Directories are mirrored first, then
	            // every file is copied using the same source-to-destination replacement as
	            // CopyDirectory.
	            try
	            {
	                var _allDirs = Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories);
	
	                for (int i = 0; i < _allDirs.Length; i++)
	                {
	                    string _curDir = _allDirs[i];
	
	                    Directory.CreateDirectory(_curDir.Replace(sourcePath, destinationPath));
	                }

	                var _allFiles = Directory.GetFiles(sourcePath, @"*", SearchOption.AllDirectories);
	
	                for (int i = 0; i < _allFiles.Length; i++)
	                {
	                    string _curFile = _allFiles[i];
	
	                    File.Copy(_curFile, _curFile.Replace(sourcePath, destinationPath), _overwrite);
	                }
	                
	            }
	            catch (Exception _ex)
	            {
	                // Any exception returns false before the source is touched, though whatever
	                // was already copied stays at the destination.
	                Program.logger.WriteLineRed(Resources.Resources.MOVEDIRECTORY_ERROR, false);
	                Program.logger.WriteLineError(_ex.Message);
	                return false;
	            }
            }//using
            
            // Runs only after every copy succeeded, with forced recursive removal and logging off.
            // Its result is ignored, so the method returns true even if the source directory
            // remains.
            RemoveDirectory(sourcePath, "true", remoteMachine, credential, false);
            _result = true;
            Program.logger.WriteLineGreen(Resources.Resources.MOVEDIRECTORY_SUCCESS, false);

            return _result;
        }

        #endregion //Directory operation

    }//RemoteTools

}//Evteno
