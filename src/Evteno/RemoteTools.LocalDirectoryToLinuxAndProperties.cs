/*
 * Resolves property placeholders in option strings and uses them to copy a local directory tree to
 * a Linux host, alongside small exit, echo and logging helpers. The copy, exit, echo and
 * load-function methods first pass their string inputs through SetStringProperty. That method
 * expands machine, user and date placeholders via SetExtraProperties, substitutes keys from
 * Program.userProperties, may rewrite an "@host" reference to Program.remoteMachine, resolves
 * "$env{...}" names on the remote machine, and calls itself again while nested references remain.
 * LinuxCopyLocalDirectoryToRemote resolves and parses its options and lists local entries. For
 * each entry it maps the local relative path onto the remote target, creates missing directories,
 * copies files and counts the outcomes for a closing summary. All of this shares static state in
 * Program (logger, credential, remoteMachine, osType, userProperties, machineHostName,
 * resolveHostToIp) and the WMI scope held in Tools.WMIConn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Chilkat;
using Tools;
using System.Management;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Copy files from a local directory to a remote machine directory (Linux)
        /// </summary>
        public static bool LinuxCopyLocalDirectoryToRemote(string sourceDirectory, string targetDirectory, string overwrite, string recursive, string searchContains, string searchPattern, string searchPatternFile, string excludePattern, string emptyDirectories, string verbose, string remoteMachine, bool debug = true)
        {

            // Properties
            remoteMachine = RemoteTools.SetStringProperty(remoteMachine);

            //
            sourceDirectory = RemoteTools.SetStringProperty(sourceDirectory, true);
            // The source is normalized to backslashes for the local file system and the target to
            // forward slashes for the Linux side, so either separator style is accepted in both
            // arguments; "C:/projects/src" becomes "C:\projects\src" and "\var\www\src" becomes
            // "/var/www/src".
            sourceDirectory = sourceDirectory.Replace("/", @"\");
            //
            targetDirectory = RemoteTools.SetStringProperty(targetDirectory, true);
            targetDirectory = targetDirectory.Replace("\\", "/");
            //
            overwrite = RemoteTools.SetStringProperty(overwrite, true);
            // Option strings are resolved through the property pipeline before they are parsed;
            // searchPatternFile and excludePattern are passed on exactly as given.
            recursive = RemoteTools.SetStringProperty(recursive, true);
            searchContains = RemoteTools.SetStringProperty(searchContains, true);
            emptyDirectories = RemoteTools.SetStringProperty(emptyDirectories, true);
            //
            searchPattern = RemoteTools.SetStringProperty(searchPattern, true);
            //
            verbose = RemoteTools.SetStringProperty(verbose, true);

            //
            int success = 0;
            // Three counters feed the closing summary: success counts directory entries handled,
            // warning counts files copied, and skip counts existing remote files left alone
            // because overwrite is off.
            int warning = 0;
            int skip = 0;
            bool bEmptyDirectories = false;
            bool bOverwrite = false;
            string message = string.Empty;
            string errMessage = string.Empty;
            // These are the defaults used when an option string is empty or not accepted by
            // Tools.Misc.isBool: recursive is on and every other flag is off.
            bool bRecursive = true;
            bool bVerbose = false;
            bool bCreateDirectory = false;
            //
            bool bSearchContains = false;
            // Keys are full local paths of the entries to transfer; an entry whose path ends in a
            // backslash is treated below as a directory.
            Dictionary<string, DateTime> files = new Dictionary<string, DateTime>();


            //
            if (!string.IsNullOrEmpty(emptyDirectories) && Tools.Misc.isBool(emptyDirectories))
            {
                // Each flag is converted only after isBool accepts the text, so an unrecognized
                // value such as "yes" keeps the default instead of making Convert.ToBoolean throw.
                bEmptyDirectories = Convert.ToBoolean(emptyDirectories);
            }
            //
            if (!string.IsNullOrEmpty(verbose) && Tools.Misc.isBool(verbose))
            {
                bVerbose = Convert.ToBoolean(verbose);
            }
            //
            if (!string.IsNullOrEmpty(recursive) && Tools.Misc.isBool(recursive))
            {
                bRecursive = Convert.ToBoolean(recursive);
            }
            //
            if (!string.IsNullOrEmpty(overwrite) && Tools.Misc.isBool(overwrite))
            {
                bOverwrite = Convert.ToBoolean(overwrite);
            }
            //
            if (!string.IsNullOrEmpty(searchContains) && Tools.Misc.isBool(searchContains))
            {
                bSearchContains = Convert.ToBoolean(searchContains);
            }
            // -------------------------------------------
            // BEGIN VALIDATE THE ARGUMENTS AND PARAMETERS
            // -------------------------------------------
            if (debug == true)
            {
                // This start line is logged before validation, so it appears even when a required
                // path turns out to be missing.
                Program.logger.WriteInfo("Copy files from a local directory to a remote machine directory... \"" + sourceDirectory + "\" -> \"" + targetDirectory + "\"");
            }

            // Both paths are required; an empty value after property resolution ends the run with
            // false before anything is listed or contacted.
            if (string.IsNullOrEmpty(sourceDirectory))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed("Failed: ");
                    Program.logger.WriteLineError("Missing source directory parameter: (sourceDirectory=\"C:\\projects\\src\")", 1);
                }

                return false;
            }

            if (string.IsNullOrEmpty(targetDirectory))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed("Failed: ");
                    Program.logger.WriteLineError("Missing target directory parameter: (targetDirectory=\"/var/www/_WORK_/src\")", 1);
                }

                return false;
            }


            // Get the local source directory object
            DirectoryInfo sourceDirectoryObj = new DirectoryInfo(sourceDirectory);
            // An exception while probing the source directory is handled like a missing directory:
            // it is logged when debug is on, and the method returns false.
            try
            {
                if (!sourceDirectoryObj.Exists)
                {
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed("Failed: ");
                        Program.logger.WriteLineError("The local source directory does not exist: (\"" + sourceDirectoryObj.FullName + "\")", 1);
                    }

                    return false;
                }
            }
            catch (Exception exception)
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed("Caught Exception: ");
                    Program.logger.WriteLineError(exception.Message, 1);
                }

                return false;
            }

            // 2012-12-14: Use a semicolon separated list of search patterns
            try
            {
                // Patterns from searchPatternFile are appended to any inline pattern after a ';'
                // separator, so the inline "*.lp" plus a returned "*.xml;*.sh" gives
                // "*.lp;*.xml;*.sh"; with no inline pattern the file's text is used alone.
                if (!string.IsNullOrEmpty(searchPatternFile))
                {
                    if (string.IsNullOrEmpty(searchPattern))
                    {
                        searchPattern = Tools.Misc.ConvertListFromFileToString(searchPatternFile, ";", true);
                    }
                    else
                    {
                        searchPattern = searchPattern + ";" + Tools.Misc.ConvertListFromFileToString(searchPatternFile, ";", true);
                    }
                }
                // Get the list of files
                errMessage = string.Empty;
                // With emptyDirectories on, the listing also includes directory entries so that
                // empty folders can be recreated remotely; both listings are requested in
                // name-ascending order, and the raw recursive, searchPattern and searchContains
                // strings are passed on rather than the parsed flags.
                if (bEmptyDirectories)
                {
                    files = GetFilesAndDirectoriesList(sourceDirectory, SortType.NameAscending, recursive, searchPattern, searchContains, excludePattern, ref errMessage, remoteMachine, Program.credential);
                }
                else
                {
                    files = GetFilesList(sourceDirectory, SortType.NameAscending, recursive, searchPattern, searchContains, excludePattern, ref errMessage, remoteMachine, Program.credential);
                }
                // 
                if (!string.IsNullOrEmpty(errMessage))
                {
                    // Error text set by the listing call aborts the run even when the dictionary
                    // holds entries.
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed("Failed: ");
                        Program.logger.WriteLineError(errMessage, 1);
                    }

                    return false;
                }
            }
            catch (Exception exception)
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed("Caught Exception: ");
                    Program.logger.WriteLineError(exception.Message, 1);
                }

                return false;
            }
            // 
            if (files.Count == 0)
            {
                // An empty listing ends the run with false before any remote call is made.
                if (debug == true)
                {
                    Program.logger.WriteLineRed("Failed: ");
                    Program.logger.WriteLineError("There are no source files found in the directory to copy", 1);
                }

                return false;
            }
            // -------------------------------------------
            // END VALIDATE THE ARGUMENTS AND PARAMETERS
            // -------------------------------------------

            if (debug == true && bVerbose == false)
            {
                // In non-verbose mode, one Success line closes the validation phase and Completed
                // follows after the loop; verbose mode logs a line for each entry instead.
                Program.logger.WriteLineGreen("Success!", false);
            }

            //
            string temp = sourceDirectory;
            // Splitting on backslashes and joining from index 1 drops the drive or server part:
            // "C:\projects\src" gives "/projects/src".
            string[] sourceDirs = temp.Split('\\');
            string sourceDirName = string.Empty;

            // Select the directory where the subdirectories needs to be build up
            // E.g.
            // \\10.10.9.4,src,commands,run_git,lp
            // \\10.10.9.4,src.zip
            for (int i = 1; i < sourceDirs.Length; i++)
            {
                if (i != sourceDirs.Length)
                {
                    sourceDirName += "/" + sourceDirs[i];
                }
            }

            // Create the target directory on the remote machine
            // e.g
            // C:\projects\src
            // write remote src\layers\one.lp
            // directory to create \\10.10.9.4\src
            // C:\projects\src\layers
            // write remote src\layers\lp\one.lp
            // directory to create \\10.10.9.4\src\layers
            // C:\projects\src\layers\lp
            foreach (string file in files.Keys)
            {
                //
                string fileRelativePath = file.Replace(sourceDirectoryObj.FullName, "");
                // With source "C:\projects\src", the file "C:\projects\src\layers\one.lp" leaves
                // "\layers\one.lp", which splits into "", "layers", "one.lp"; the directory entry
                // "C:\projects\src\layers\" leaves "\layers\", which splits into "", "layers", "".
                string[] directories = fileRelativePath.Split('\\');
                string subDirectory = string.Empty;
                string sourceFileName = string.Empty;
                string targetDirectoryFullPath = string.Empty;
                string targetFileFullPath = string.Empty;
                string targetFilePath = string.Empty;
                // //
                bool bEmptyDir = false;
                // A trailing backslash is the only sign that an entry is a directory; such entries
                // are created on the remote side but never copied.
                if (file.EndsWith("\\"))
                {
                    bEmptyDir = true;
                }
                // Make sure that the sourceR directory is formatted correct
                if (!sourceDirectory.StartsWith("\\"))
                {
                    // sourceDirectory is reassigned here, so the rewrite carries over to every
                    // later iteration and to the equality test below; "C:\projects\src" becomes
                    // "C/\projects\src", and a UNC path "\\server\src" skips this step and becomes
                    // "/server\src" at the next one.
                    sourceDirectory = sourceDirectory.Replace(":", "/");
                }
                if (!sourceDirectory.StartsWith("/"))
                {
                    sourceDirectory = sourceDirectory.Replace("\\\\", "/");
                }
                //
                if (!file.Contains(sourceDirectory))
                {
                    // This check only logs a message; the entry is still processed after it.
                    Program.logger.WriteLineRed("CORRUPT!: ");
                    Program.logger.WriteLineWarning("skip it...");
                }

                //
                if (debug == true && bVerbose == true)
                {
                    if (bEmptyDirectories)
                    {
                        if (bEmptyDir)
                        {
                            Program.logger.WriteInfo("Directory: \"" + file + "\"");
                        }
                        else
                        {
                            Program.logger.WriteInfo("File: \"" + file + "\"");
                        }
                    }
                    else
                    {
                        Program.logger.WriteInfo("File: \"" + file + "\"");
                    }
                }

                //
                if (file == sourceDirectory)
                {
                    // An entry equal to the rewritten sourceDirectory is skipped without changing
                    // any counter.
                    continue;
                }

                //
                for (int y = 1; y < directories.Length; y++)
                {
                    // Starting at index 1 skips the empty segment before the leading backslash;
                    // the last non-empty segment becomes the file name and the others build
                    // subDirectory, so "\layers\one.lp" yields "/layers" and "one.lp", while a
                    // directory entry yields only subDirectory because its last segment is empty.
                    try
                    {
                        // 2013-01-08: Build the subdirectory (\\data\configure\apim\bin\testing\jboss-as\server\server-01\deploy)
                        if (!string.IsNullOrEmpty(directories[y]))
                        {
                            // The last one is the source file name
                            if (directories.Length - 1 == y)
                            {
                                // sourceFileName stays empty for directory entries, and that empty
                                // value drives the target path rules below.
                                sourceFileName = directories[y];
                            }
                            else
                            {
                                // Build the equal subdirecotry by direcotry
                                subDirectory += "/" + directories[y];
                            }
                        }
                    }
                    catch (Exception exception)
                    {

                    }
                }

                //
                if (bEmptyDir)
                {
                    // For a directory entry, the whole relative path becomes the target directory:
                    // "\layers\" becomes "/layers/".
                    targetDirectoryFullPath = file.Replace(sourceDirectoryObj.FullName, "").Replace("\\", "/");
                }
                else
                {
                    // For a file, the name is removed from the slash-converted relative path:
                    // "\layers\one.lp" becomes "/layers/one.lp" and then "/layers/".
                    targetDirectoryFullPath = file.Replace(sourceDirectoryObj.FullName, "").Replace(@"\", "/").Replace(sourceFileName, "");
                }
                // targetFileFullPath is empty for directory entries, so their target path ends in
                // '/'.
                targetFileFullPath = sourceFileName;
                if (!targetDirectoryFullPath.EndsWith("/"))
                {
                    targetDirectoryFullPath = targetDirectoryFullPath + "/";
                }
                // After these adjustments the relative directory always starts and ends with '/',
                // and is just "/" for a file directly under the source; with targetDirectory
                // "/var/www/src" this gives "/var/www/src/layers/one.lp" or "/var/www/src/one.lp".
                if (!targetDirectoryFullPath.StartsWith("/"))
                {
                    targetDirectoryFullPath = "/" + targetDirectoryFullPath;
                }
                if (!targetDirectoryFullPath.EndsWith("/"))
                {
                    targetDirectoryFullPath = targetDirectoryFullPath + "/";
                }
                //
                if (!string.IsNullOrEmpty(targetDirectoryFullPath))
                {
                    targetFilePath = targetDirectory + targetDirectoryFullPath + targetFileFullPath;
                }
                else
                {
                    targetFilePath = targetDirectory + targetFileFullPath;
                }
                
                //
                try
                {
                    // Check if the file exist on the target
                    if (LinuxIsFileExist(targetFilePath, remoteMachine, Program.credential))
                    {
                        //
                        if (!bOverwrite)
                        {
                            // Increment the skip counter
                            try
                            {
                                // A file that already exists is counted as skipped only when
                                // overwrite is off; with overwrite on, the flow falls through to
                                // the copy, and the directory check is not needed because the
                                // file's directory already exists.
                                skip = skip + 1;
                            }
                            catch (Exception exception)
                            {

                            }
                            if (debug == true && bVerbose == true)
                            {
                                Program.logger.WriteLineRed("Skip - ");
                                Program.logger.WriteLineWarning("file already exist");
                            }
                            // Skipping moves straight to the next entry, so a skipped file counts
                            // toward neither success nor warning.
                            continue;
                        }
                    }
                    else
                    {
                        // Only a missing target file triggers the directory check, and a failed
                        // creation is logged only in verbose debug mode; it does not stop the run,
                        // so the copy that follows is still attempted.
                        if (!LinuxIsDirectoryExist(targetDirectory + targetDirectoryFullPath, remoteMachine, Program.credential))
                        {
                            // Create the directory
                            bCreateDirectory = LinuxCreateDirectory(targetDirectory + targetDirectoryFullPath, "", remoteMachine, Program.credential);
                            //
                            if (!bCreateDirectory)
                            {
                                if (debug == true && bVerbose == true)
                                {
                                    Program.logger.WriteLineRed("Failed");
                                    Program.logger.WriteLineError("There was an error when creating the directory \"" + targetDirectory + targetDirectoryFullPath + "\" on the remote machine \"" + remoteMachine + "\" (Error: Unknown)", 1);
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed("Caught Exception: ");
                        Program.logger.WriteLineError(exception.Message, 1);
                    }

                    // An exception from the remote existence or creation calls aborts the whole
                    // run with false; nothing already copied is undone here.
                    return false;
                }

                // 
                if (bEmptyDir)
                {
                    // If we should create also empty directories
                    if (debug == true && bVerbose == true)
                    {
                        // A directory entry is reported and counted here after its existence and
                        // creation step, without a copy call.
                        Program.logger.WriteLineGreen("Created", false);
                    }
                    // Increment the success counter
                    try
                    {
                        success = success + 1;
                    }
                    catch (Exception exception)
                    {

                    }
                }
                else
                {
                    // Copy the file to the target
                    message = string.Empty;
                    // The raw overwrite string, not the parsed flag, is passed through, and
                    // logging inside the copy is off; any returned message is treated as fatal and
                    // ends the run with false.
                    LinuxCopyLocalFileToRemote(file, targetFilePath, overwrite, remoteMachine, ref message, false);

                    // 
                    if (!string.IsNullOrEmpty(message))
                    {
                        if (debug == true)
                        {
                            Program.logger.WriteLineRed("Failed: ");
                            Program.logger.WriteLineError(message, 1);
                        }

                        return false;
                    }

                    if (debug == true && bVerbose == true)
                    {
                        // This per-file Success line appears only in verbose debug mode, matching
                        // the Skip lines above.
                        Program.logger.WriteLineGreen("Success", false);
                    }

                    // Increment the warning counter
                    try
                    {
                        // Each copied file adds to warning, which the summary reports under the
                        // Warnings wording.
                        warning = warning + 1;
                    }
                    catch (Exception exception)
                    {

                    }
                }
            } // end foreach

            //
            if (debug == true && bVerbose == false)
            {
                // Reached only when every entry was handled without an abort, because each fatal
                // path above returns early.
                Program.logger.WriteLineGreen("Completed!", false);
            }

            //
            if (debug == true)
            {
                // 
                 string displayMessage = string.Empty;
                //
                string success_successMessage = string.Empty;
                // The summary is the warning part, then " and ", then the success part, ending
                // with "." only when there is no success part; warning 3, success 2 and skip 0
                // give "3 Warnings and 2 Successes", and warning 1 alone gives "1 Warning.".
                string success_warningMessage = string.Empty;

                // 
                if (success != 0)
                {
                    //
                    if (success == 1)
                    {
                        success_successMessage = success + " Success";
                    }
                    else // 2 or more
                    {
                        success_successMessage = success + " Successes";
                    }
                }
                //
                if (skip == 0)
                {
                    //
                    if (warning != 0)
                    {
                        if (warning == 1)
                        {
                            success_warningMessage = warning + " Warning";
                        }
                        else
                        {
                            success_warningMessage = warning + " Warnings";
                        }
                    }
                }
                else
                {
                    // When any file was skipped, the copied and skipped counts share one phrase:
                    // warning 3 and skip 2 give "3 and 2 Warnings", and the plural is used even
                    // for a count of 1.
                    object[] objects = { warning, " and ", skip, " Warnings" };
                    success_warningMessage = string.Concat(objects);
                }

                // Copy both messages :
                // 2 Successes and 2 Warnings
                if (!string.IsNullOrEmpty(success_warningMessage))
                {
                    displayMessage = success_warningMessage;
                }

                //
                if (!string.IsNullOrEmpty(success_warningMessage) && !string.IsNullOrEmpty(success_successMessage))
                {
                    displayMessage = displayMessage + " and ";
                }

                //
                if (!string.IsNullOrEmpty(success_successMessage))
                {
                    displayMessage = displayMessage + success_successMessage;
                }
                else
                {
                    displayMessage = displayMessage + ".";
                }

                Program.logger.WriteLineSuccess(displayMessage);
            }

            // Always return true since we only have warnings
            return true;
        }

        /// <summary>
        /// Exit from the application with a custom status code
        /// </summary>
        public static void ExitApplicationWithExitCode(string exitCode)
        {
            //
            exitCode = RemoteTools.SetStringProperty(exitCode, true);
            //
            int intExitCode = 0;
            // Non-numeric text leaves the code at 0; a number outside the Int16 range makes
            // Convert.ToInt16 throw OverflowException, which is swallowed, so "70000" also exits
            // with 0.
            if (Tools.Misc.isNumber(exitCode))
            {
                try
                {
                    intExitCode = Convert.ToInt16(exitCode);
                }
                catch (Exception exception)
                {

                }
            }

            //
            Program.logger.WriteLineSystemBold("Exit with exit code: " + intExitCode);
            // Environment.Exit ends the process right after the log line, so no code after a call
            // to this method runs.
            Environment.Exit(intExitCode);
        }

        /// <summary>
        /// Write text to the console
        /// </summary>
        public static void Echo(string text)
        {
            //
            text = RemoteTools.SetStringProperty(text, true);

            //
            Program.logger.WriteLineBold(text);
        }

        /// <summary>
        /// Load function (only for log)
        /// </summary>
        public static void LoadFunction(string name)
        {
            //
            name = RemoteTools.SetStringProperty(name, true);
            //
            Program.logger.WriteLineInfo("Load function \"" + name + "\"");
        }

        /// <summary>
        /// Resolve all the env parameters from the remote machines
        /// E.g
        /// CATALINA_HOME -> /usr/local/tomcat/latest
        /// </summary>
        public static string ResolveEnvValueFromRemoteMachine(string value)
        {
            //
            if (!value.ToLower().Contains("$env"))
            {
                // The presence check ignores case, but the substitutions below look for the exact
                // lowercase "$env{" text.
                return value;
            }

            //
            string envName = Tools.Misc.GetValueFromString(value, "$env{", "}");
            //
            if (string.IsNullOrEmpty(envName))
            {
                // Without a name between the "$env{" and "}" markers there is nothing to look up,
                // and the text is returned as it came in.
                return value;
            }
            // Only plain variable names may be passed to the remote shell
            if (!System.Text.RegularExpressions.Regex.IsMatch(envName, @"^[A-Za-z0-9_()]+$"))
            {
                // The name goes into a shell command without quoting, so any name containing
                // characters other than letters, digits, underscores and parentheses is left
                // unresolved; "JAVA_HOME" passes, while "A;ls" returns the text unchanged.
                return value;
            }
            //
            if (Program.osType.ToLower() == "linux")
            {
                // LINUX

                // Remove additional path e.g. C:\TEMP or /var/temp'
                string pattern = @"^[a-zA-Z\\:\/]+[^,\s]";
                string temp = System.Text.RegularExpressions.Regex.Replace(value, pattern, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Temp variables
                string output = string.Empty;
                string outputError = string.Empty;
                // returnStatus starts false, so no substitution happens unless the remote call
                // runs and reports success.
                bool returnStatus = false;

                //
                if (!string.IsNullOrEmpty(Program.credential.UserName))
                {
                    // The lookup runs only when Program.credential has a user name; the remote
                    // shell echoes "NAME=value", and the value is read from the outputError
                    // argument.
                    returnStatus = LinuxExecPutty("echo " + envName + "=$" + envName, "", "", "", "", Program.remoteMachine, Program.credential, "", ref output, ref outputError, false);
                    //
                    if (!string.IsNullOrEmpty(outputError) && returnStatus)
                    {
                        // With value "$env{CATALINA_HOME}/bin" and outputError
                        // "CATALINA_HOME=/usr/local/tomcat", stripping "CATALINA_HOME=" and
                        // trimming gives "/usr/local/tomcat/bin".
                        outputError = outputError.Replace(envName + "=", "");
                        value = value.Replace("$env{" + envName + "}", outputError.Trim());
                    }
                }
            }

            //
            if (Program.osType.ToLower() == "windows")
            {
                // WINDOWS

                // Remove additional path e.g. C:\TEMP or /var/temp'
                string pattern = "[a-zA-Z\\:\\\\]+";
                string temp = System.Text.RegularExpressions.Regex.Replace(value, pattern, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Temp variables
                string output = string.Empty;
                int exitCode = 0;
                // returnStatus starts true, so Exec runs directly whenever a WMI scope already
                // exists.
                bool returnStatus = true;
                //
                if (!string.IsNullOrEmpty(Program.credential.UserName))
                {
                    // The WMI scope is shared through Tools.WMIConn.manScope and set up on first
                    // use; if EnableWMI fails, Exec is skipped, output stays empty and the else
                    // branch below clears value.
                    if (Tools.WMIConn.manScope == null)
                    {
                        returnStatus = EnableWMI();
                    }
                    //
                    if (returnStatus)
                    {
                        // The command is sent over the shared WMI scope to Program.remoteMachine;
                        // an exit code of 0 together with non-empty output counts as a successful
                        // lookup.
                        exitCode = Exec("echo " + envName + "=%" + envName + "%", "", "", "", "", "", "Value", "5", Tools.WMIConn.manScope, Program.remoteMachine, Program.credential, "", ref output, false);
                    }

                    //
                    if (!string.IsNullOrEmpty(output) && exitCode == 0)
                    {
                        // The Windows result carries fixed status phrases around the echoed
                        // "NAME=value"; removing them and the "NAME=" prefix leaves the value,
                        // which is substituted into the text.
                        output = output.Replace("Command execution success", "").Replace("return value =", "").Replace(envName + "=", "");
                        value = value.Replace("$env{" + envName, output.Trim());
                    }
                    else
                    {
                        // Unlike the Linux branch, a failed or empty Windows lookup returns an
                        // empty string instead of the original text.
                        value = string.Empty;
                    }
                }
            }

            //
            return value;
        }

        /// <summary>
        /// Set extended patterns like {machineName} {userName} {dateTime} {time}
        /// </summary>
        public static string SetExtraProperties(string value)
        {
            // Check for {machineName}
            if (value.ToLower().Contains("{machinename}"))
            {
                // Each of these checks returns at once, so only the first matching placeholder in
                // this order is replaced per call: "{userName}@{machineName}" gets only the
                // machine name. Detection ignores case, but Replace needs the exact casing shown.
                return value.Replace("{machineName}", Environment.MachineName);
            }

            // Check for {userName}
            if (value.ToLower().Contains("{username}"))
            {
                // Because of the early return, a value containing both a user placeholder and a
                // date placeholder gets only the user name filled in.
                return value.Replace("{userName}", Environment.UserName);
            }

            // Check for {userDomainName}
            if (value.ToLower().Contains("{userdomainname}"))
            {
                return value.Replace("{userDomainName}", Environment.UserDomainName);
            }

            // Check for {systemDirectory}
            if (value.ToLower().Contains("{systemdirectory}"))
            {
                return value.Replace("{systemDirectory}", Environment.SystemDirectory);
            }

            // Check for {currentDirectory}
            if (value.ToLower().Contains("{currentdirectory}"))
            {
                // The current directory is that of this local process when the call runs, not a
                // directory on the remote machine.
                return value.Replace("{currentDirectory}", Environment.CurrentDirectory);
            }

            // Check for {date}
            if (value.ToLower().Contains("{date}") || value.ToLower().Contains("{dateformat}"))
            {
                //
                string year_0_0 = DateTime.Now.Date.Year.ToString();
                // Today, yesterday and tomorrow each come from DateTime.Now.Date with AddDays, so
                // months and years roll over correctly, e.g. yesterday of the first of a month is
                // the last day of the previous month.
                string month_0_0 = DateTime.Now.Date.Month.ToString();
                string day_0_0 = DateTime.Now.Date.Day.ToString();
                //
                string year_0_n1 = DateTime.Now.Date.AddDays(-1).Year.ToString();
                string month_0_n1 = DateTime.Now.Date.AddDays(-1).Month.ToString();
                string day_0_n1 = DateTime.Now.Date.AddDays(-1).Day.ToString();
                //
                string year_0_p1 = DateTime.Now.Date.AddDays(1).Year.ToString();
                string month_0_p1 = DateTime.Now.Date.AddDays(1).Month.ToString();
                string day_0_p1 = DateTime.Now.Date.AddDays(1).Day.ToString();
                //
                string hour = DateTime.Now.Hour.ToString();
                string minute = DateTime.Now.Minute.ToString();
                string second = DateTime.Now.Second.ToString();
                // Time parts use plain ToString without padding, so 9:05:07.042 becomes "9-5-7-42"
                // in the millisecond format and "9:5:7" in the colon format.
                string millisecond = DateTime.Now.Millisecond.ToString();

                //
                string date_n1 = Tools.Misc.AddPrefixZero(year_0_n1) + "_" + Tools.Misc.AddPrefixZero(month_0_n1) + "_" + Tools.Misc.AddPrefixZero(day_0_n1);
                // date_n1 and date_p1 join the year, month and day of yesterday and tomorrow with
                // underscores, each part passed through Tools.Misc.AddPrefixZero.
                string date_p1 = Tools.Misc.AddPrefixZero(year_0_p1) + "_" + Tools.Misc.AddPrefixZero(month_0_p1) + "_" + Tools.Misc.AddPrefixZero(day_0_p1);

                //
                string dateFormat_dd_mm_yy_n1 = Tools.Misc.AddPrefixZero(year_0_n1) + "_" + Tools.Misc.AddPrefixZero(month_0_n1) + "_" + Tools.Misc.AddPrefixZero(day_0_n1);

                //
                string dateFormat_dd_mm_yy_with_minus = Tools.Misc.AddPrefixZero(year_0_p1) + "-" + Tools.Misc.AddPrefixZero(month_0_p1) + "-" + Tools.Misc.AddPrefixZero(day_0_p1);

                //
                string dateFormat_yy_mm_dd = Tools.Misc.AddPrefixZero(year_0_0) + "_" + Tools.Misc.AddPrefixZero(month_0_0) + "_" + Tools.Misc.AddPrefixZero(day_0_0);
                // By the code, dateFormat_dd_mm_yy_n1 holds yesterday in year_month_day order,
                // dateFormat_dd_mm_yy_with_minus holds tomorrow in year-month-day order, and the
                // two yy_mm_dd formats hold today.
                string dateFormat_yy_mm_dd_with_minus = Tools.Misc.AddPrefixZero(year_0_0) + "-" + Tools.Misc.AddPrefixZero(month_0_0) + "-" + Tools.Misc.AddPrefixZero(day_0_0);

                //
                string timeFormat_hh_mm_ss_ms = hour + "-" + minute + "-" + second + "-" + millisecond;
                // dateTime is today's dashed date, an underscore and the unpadded time, ending for
                // example in "_9-5-7-42".
                string dateTime = dateFormat_yy_mm_dd_with_minus + "_" + timeFormat_hh_mm_ss_ms;
                //
                string dateFormat_yy_mm_dd_0_n1 = day_0_0 + "/" + month_0_0 + "/" + year_0_0;
                // dateFormat_yy_mm_dd_0_n1 is today's day, month and year joined by '/' without
                // padding.
                string timeFormat_hh_mm_ss = hour + ":" + minute + ":" + second;

                //
                if (value.ToLower().Contains("{dateformat_yy_mm_dd_0_n1}"))
                {
                    // These placeholders are matched in lowercase as written, and each one is
                    // replaced only when present.
                    value = value.Replace("{dateformat_yy_mm_dd_0_n1}", dateFormat_yy_mm_dd_0_n1);
                }
                if (value.ToLower().Contains("{datetime}"))
                {
                    value = value.Replace("{datetime}", dateTime);
                }
                if (value.ToLower().Contains("{date_n1}"))
                {
                    value = value.Replace("{date_n1}", date_n1);
                }
                if (value.ToLower().Contains("{date_p1}"))
                {
                    value = value.Replace("{date_p1}", date_p1);
                }
                //
                if (value.ToLower().Contains("{dateformat_yy_mm_dd}"))
                {
                    value = value.Replace("{dateformat_yy_mm_dd}", dateFormat_yy_mm_dd);
                }
                if (value.ToLower().Contains("{dateformat_dd_mm_yy_n1}"))
                {
                    value = value.Replace("{dateformat_dd_mm_yy_n1}", dateFormat_dd_mm_yy_n1);
                }
                //
                if (value.ToLower().Contains("{dateformat_yy_mm_dd_with_minus}"))
                {
                    value = value.Replace("{dateformat_yy_mm_dd_with_minus}", dateFormat_yy_mm_dd_with_minus);
                }
                //
                if (value.ToLower().Contains("{dateformat_dd_mm_yy_with_minus}"))
                {
                    value = value.Replace("{dateformat_dd_mm_yy_with_minus}", dateFormat_dd_mm_yy_with_minus);
                }
                //
                if (value.ToLower().Contains("{timeformat_hh_mm_ss}"))
                {
                    // "{timeformat_hh_mm_ss}" does not occur inside "{timeformat_hh_mm_ss_ms}"
                    // because the closing brace differs, so the order of these two replacements
                    // does not matter.
                    value = value.Replace("{timeformat_hh_mm_ss}", timeFormat_hh_mm_ss);
                }
                //
                if (value.ToLower().Contains("{timeformat_hh_mm_ss_ms}"))
                {
                    value = value.Replace("{timeformat_hh_mm_ss_ms}", timeFormat_hh_mm_ss_ms);
                }

                //
                return value;
            }

            //
            return value;
        }

        /// <summary>
        /// Set the properties with the property name
        /// </summary>
        public static string SetStringProperty(string value, bool ignoreResolveHostName = false, bool overflow = false)
        {
            //
            if (string.IsNullOrEmpty(value))
            {
                // Null or empty input is returned unchanged before any property, host or
                // environment step runs.
                return value;
            }

            //
            value = SetExtraProperties(value);

            //
            foreach (KeyValuePair<string, string> property in Program.userProperties)
            {
                // Each user property is matched by a key made of a fixed marker prefix, an opening
                // brace, the property name and a closing brace; a bare "{home}" does not match a
                // property named "home".
                string key = "ᤀ{" + property.Key + "}";

                //
                if (value.Contains(key))
                {
                    // Properties are applied in dictionary order, so a value inserted by an
                    // earlier property can still be expanded by a later one in the same pass.
                    value = value.Replace(key, property.Value);

                    // Verify if the current property value contains a key
                    if (property.Value.Contains("ᤀ{"))
                    {
                        // When the inserted value itself contains the marker prefix, the text is
                        // resolved again recursively so that nested references expand.
                        bool containsKey = Program.userProperties.ContainsKey(property.Key);

                        //
                        if (containsKey)
                        {
                            bool containsValue = !string.IsNullOrEmpty(Program.userProperties[property.Key]);
                            // An empty property value skips the recursive step, since there is
                            // nothing left in it to expand.
                            if (containsValue)
                            {
                                // 
                                if (Program.userProperties[property.Key].Contains(key))
                                {
                                    // If a property's value refers to its own key, that key is
                                    // swapped for a fixed placeholder before recursing, so the
                                    // recursive call does not expand it again.
                                    value = value.Replace(key, "!ᤜ{gᤝ");
                                }

                                // Set a new property text
                                value = value.Replace(key, SetExtraProperties(property.Value));

                                // Try to fill the key again
                                value = SetStringProperty(value, ignoreResolveHostName);

                                // Revert the string
                                if (Program.userProperties[property.Key].Contains(key))
                                {
                                    value = value.Replace("ᤞ{g", key);
                                }
                            }
                        }
                    }
                }
            }

            //
            if (!ignoreResolveHostName)
            {
                // Check if the remote name is the same as the computer name, so we change it to "localhost" || "127.0.0.1"
                if (!string.IsNullOrEmpty(Program.machineHostName) && value.Contains("@" + Program.machineHostName) && Program.resolveHostToIp == false)
                {
                    //
                    value = value.Replace("@" + Program.machineHostName, "@" + Program.remoteMachine);
                }
            }

            // Resolve all the $env from a text
            value = ResolveEnvValueFromRemoteMachine(value);

            // Find for others values
            if (value.ToLower().Contains("{evteno_"))
            {
                // Resolving again while "{evteno_" remains lets a property expand into further
                // properties; the recursion ends only once no such text is left.
                return SetStringProperty(value, ignoreResolveHostName);
            }

            //
            return value;
        }

        /// <summary>
        /// Set the properties with the property name
        /// </summary>
        public static int SetIntProperty(string value)
        {
            //
            int intValue = 0;
            //
            foreach (KeyValuePair<string, string> property in Program.userProperties)
            {
                // Unlike SetStringProperty, only the first property whose key appears is
                // substituted, and the result goes straight to Convert.ToInt32 with no other
                // placeholder handling.
                string key = "ᤀ{" + property.Key + "}";
                //
                if (value.Contains(key))
                {
                    // With a property "port" set to "8080", a value that is exactly the prefixed
                    // port key converts to 8080; any text left around the substituted value has to
                    // still form a valid integer.
                    return Convert.ToInt32(value.Replace(key, property.Value));
                }
                else
                {
                    // Without a matching key the text itself is converted, so non-numeric text
                    // throws FormatException to the caller; with no user properties the loop never
                    // runs and 0 is returned even for "42".
                    intValue = Convert.ToInt32(value);
                }
            }

            //
            return intValue;
        }
    }
}
