/*
 * Performs Linux administration on remote machines: package updates, ownership changes,
 * profile-file environment variables, links and tar archives. Each public method runs its string
 * arguments through SetStringProperty, writes an info line when debug is on, checks required
 * values in a fixed order and returns false at the first missing one. The command methods then
 * build one command from strings constants and run it with LinuxExec, treating only exit code 0 as
 * success and matching captured output against known error texts. The environment-variable methods
 * instead read and write profile files, sharing IsEnvironmentVariableLine to recognise
 * definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Evteno
{
    public partial class RemoteTools
    { 
        /// <summary>
        /// Installs or updates one package on a remote machine, using a command chosen by the
        /// distributor ID, and returns true only when LinuxExec reports exit code 0. Unlike the
        /// other methods here it takes no credential parameter and uses Program.credential for both
        /// remote calls. verbose arrives as a string, so it can come straight from a task file.
        /// </summary>
        public static bool LinuxUpdatePackage(string remoteMachine, string packageName, string verbose, bool debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine, false);
            packageName = SetStringProperty(packageName, true);
            verbose = SetStringProperty(verbose, true);
            string cmdOutput = string.Empty;       
            string distributor = string.Empty;
            string isVerbose = string.Empty;
            int returnValue = 0;
            string cmdCode = string.Empty;
            string updateSTring = string.Empty;
            string installString = string.Empty;
            string alreadyInstalled = string.Empty;
            string updated = string.Empty;
            string notFound = string.Empty;
            string unavailable = string.Empty;
            bool boolIsVerbose = false;

            // A value that isBool rejects is ignored and never reaches Convert.ToBoolean, which
            // throws on text it cannot parse; boolIsVerbose then stays false.
            if (Tools.Misc.isBool(verbose))
            {
                 boolIsVerbose = Convert.ToBoolean(verbose);
            }


            // Every log call in this method is gated by debug, so with debug false the caller
            // learns the outcome only from the return value.
            if (debug)
            {
                Program.logger.WriteInfo(strings.INFO_LNX_UPDATEPACKAGE + packageName + strings.ON_MACHINE + remoteMachine + strings.DOT);

            }


            // Validation runs after the info line is written, so the FAIL marker follows that
            // message. The package is checked before the machine, and only the first missing value
            // is reported.
            if (string.IsNullOrEmpty(packageName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_PACKAGE_IS_EMPTY + Program.tasksFileName + strings.ERR_PACKAGE_IS_EMPTY2, 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_MACHINE_NOT_SPECIFIED + Program.tasksFileName + strings.ERR_MACHINE_NOT_SPECIFIED2, 1);
                }
                return false;
            }


            // The distributor ID selects both the command and the output patterns, and it is
            // lowercased before the Contains tests. If it contains neither "ubuntu" nor "centos",
            // every command and pattern string keeps its empty initial value.
            distributor = LinuxGetDistributorID(remoteMachine,Program.credential);
            

            // On Ubuntu, updated is given the same text as alreadyInstalled, so two of the checks
            // in the failure branch look for one pattern.
            if (distributor.ToLower().Contains("ubuntu"))
            {
                updateSTring = strings.LINUX_INSTALL_UBUNTU + packageName + strings.LINUX_INSTALL_UBUNTU2;
                notFound = strings.LINUX_NOTFOUND_UBUNTU;
                alreadyInstalled = strings.LINUX_ALREADY_INSTALLED;
                updated = alreadyInstalled;
                installString = strings.LINUX_INSTALLED_UBUNTU + packageName + strings.LINUX_INSTALLED_UBUNTU2;
                unavailable = strings.LINUX_UNAVAILABLE_UBUNTU;
            }

            // The CentOS test comes second and is not an else, so an ID containing both words ends
            // up with the CentOS settings.
            if (distributor.ToLower().Contains("centos"))
            {
                updateSTring = strings.LINUX_INSTALL_CENTOS  + packageName + strings.LINUX_INSTALL_CENTOS2;
                notFound = strings.LINUX_NOTFOUND_CENTOS;
                alreadyInstalled = strings.LINUX_ALREADY_INSTALLED_CENTOS + packageName + strings.LINUX_ALREADY_INSTALLED_CENTOS2;
                updated = strings.LINUX_UPDATED_CENTOS;
                installString = strings.LINUX_INSTALLED_CENTOS + packageName + strings.LINUX_INSTALLED_CENTOS2;
                unavailable = strings.LINUX_UNAVAILABLE_CENTOS;

            }

            // The output is captured by ref into cmdOutput for the classification below. Only a
            // return of 0 counts as success; -1 and -2 are non-zero, so they take the same failure
            // path as any other code.
            returnValue = LinuxExec(updateSTring,strings.LINUX_UPDATE_WAIT, "", remoteMachine, Program.credential, ref cmdOutput, false);

            if (returnValue == -1 || returnValue == -2 || returnValue != 0)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    if (!string.IsNullOrEmpty(cmdOutput))
                    {
                        // Each pattern is tested against the lowercased output, in a fixed order:
                        // already-installed, updated or installed text first, then not-found, then
                        // unavailable. Only the first match is logged before the method returns.
                        if (cmdOutput.ToLower().Contains(alreadyInstalled) || cmdOutput.ToLower().Contains(updated) || cmdOutput.ToLower().Contains(installString))
                        {
                            Program.logger.WriteLineError(strings.LINUX_UPDATEPACKAGE_ALREADY + packageName + strings.LINUX_UPDATEPACKAGE_ALREADY2, 1);
                            return false;
                        }


                        if (cmdOutput.ToLower().Contains(notFound))
                        {
                            Program.logger.WriteLineError(strings.LINUX_UPDATEPACKAGE_NOT_FOUND + packageName + strings.LINUX_UPDATEPACKAGE_NOT_FOUND2, 1);
                            return false;
                        }


                        if (cmdOutput.ToLower().Contains(unavailable))
                        {
                            Program.logger.WriteLineError(strings.LINUX_UPDATEPACKAGE_UNAVAILABLE + packageName + strings.LINUX_UPDATEPACKAGE_UNAVAILABLE2, 1);
                            return false;
                        }


                        //if none match
                       
                        Program.logger.WriteLineError(strings.LINUX_UPDATEPACKAGE_ERROR + packageName + strings.LINUX_UPDATEPACKAGE_ERROR2 + System.Environment.NewLine + cmdOutput, 1);
                    }
                }

                // Reached after the catch-all message, which appends the raw output, or directly
                // when debug is off or the output is empty. With debug on and empty output, only
                // FAIL is shown and no reason is given.
                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(strings.SUCC, false);

                    // On success, the command output is echoed dimmed only when verbose parsed to
                    // true.
                    if (!string.IsNullOrEmpty(cmdOutput)  && boolIsVerbose) 
                    {
                        Program.logger.WriteLineDim(cmdOutput);

                    }
                }
                return true;
            }
            
        }

        /// <summary>
        /// Changes the owner, and optionally the group, of a path on a remote machine through one
        /// LinuxExec command run with the given credential. recursive and verbose are string
        /// options: recursive defaults to false and verbose to true when either is empty or not a
        /// boolean.
        /// </summary>
        public static bool LinuxChown(string remoteMachine, string path, string owner, string group, string recursive, string verbose, System.Net.NetworkCredential credential, bool debug=true)
        {
            remoteMachine = SetStringProperty(remoteMachine, false);
            path = SetStringProperty(path, true);
            owner = SetStringProperty(owner, true);
            group = SetStringProperty(group, true);
            recursive = SetStringProperty(recursive, true);
            verbose = SetStringProperty(verbose, true);
            string cmdOutput = string.Empty;            
            string isRecursive = string.Empty;
            int returnValue = 0;
            string cmdCode = string.Empty;
            bool boolRecursive = false;
            // Defaults to true, unlike LinuxUpdatePackage, where verbose output is off unless
            // requested.
            bool boolVerbose = true;

            if (!string.IsNullOrEmpty(verbose) && Tools.Misc.isBool(verbose))
            {
                boolVerbose = Convert.ToBoolean(verbose);
            }


            if (!string.IsNullOrEmpty(recursive) && Tools.Misc.isBool(recursive))
            {
                boolRecursive = Convert.ToBoolean(recursive);
            }


            if (debug)
            {
                // The info message shows owner:group only when a group is given, the same form
                // that is built for the command later.
                if (!string.IsNullOrEmpty(group))
                {
                    Program.logger.WriteInfo(strings.INFO_LNX_CHOWN + path + strings.INFO_TO + owner + ":" + group + strings.ON_MACHINE + remoteMachine + strings.DOT);
                }
                else
                {
                    Program.logger.WriteInfo(strings.INFO_LNX_CHOWN + path + strings.INFO_TO + owner + strings.ON_MACHINE + remoteMachine + strings.DOT);
                }
                
            }

            // Required values are checked in the order path, owner, machine; group is optional.
            if (string.IsNullOrEmpty(path))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_PATH_IS_EMPTY + Program.tasksFileName + strings.ERR_PATH_IS_EMPTY2, 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(owner))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_OWNER_IS_EMPTY + Program.tasksFileName + strings.ERR_OWNER_IS_EMPTY2, 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_MACHINE_IS_EMPTY + Program.tasksFileName + strings.ERR_MACHINE_IS_EMPTY2, 1);
                }
                return false;
            }


            // Joins owner and group with a colon, so owner "app" and group "staff" give
            // "app:staff". With no group, the owner alone is passed.
            if (!string.IsNullOrEmpty(group))
            {
                owner = owner + ":" + group;
            }

            // The string parameters are reused to hold the option text appended to the command,
            // here LINUX_RECURSIVE or nothing.
            if (boolRecursive)
            {
                recursive = strings.LINUX_RECURSIVE;
            }
            else
            {
                recursive = string.Empty;
            }


            if (boolVerbose)
            {
                verbose = strings.LINUX_VERBOSE;
            }
            else 
            {
                // When verbose is off, a single space is appended in place of LINUX_VERBOSE.
                verbose = " ";
                
            }


            // The command is assembled in this order: LINUX_CHOWN, owner, a space, path, the
            // verbose text, then the recursive text. For example, "app:staff" on "/srv/data" with
            // both options off gives LINUX_CHOWN + "app:staff /srv/data" + " ".
            returnValue = LinuxExec(strings.LINUX_CHOWN + owner +" " + path + verbose + recursive, strings.LINUX_CHOWN_WAIT, "", remoteMachine, credential, ref cmdOutput, false);

            // With debug on, empty output still produces a generic message here.
            // LinuxUpdatePackage differs: with empty output it writes only FAIL.
            if (returnValue == -1 || returnValue == -2 || returnValue != 0)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    if (!string.IsNullOrEmpty(cmdOutput))
                    {
                        // Output containing LINUX_CHOWN_ERROR_INVALID_USER gets a dedicated
                        // message naming the path. Any other output is shown with
                        // LINUX_CHOWN_ERROR8 removed and surrounding whitespace trimmed.
                        if (cmdOutput.Contains(strings.LINUX_CHOWN_ERROR_INVALID_USER))
                        {
                            Program.logger.WriteLineError(strings.LINUX_CHOWN_ERROR_DOESNOT_EXIST + path + strings.LINUX_CHOWN_ERROR_DOESNOT_EXIST2, 1);
                        }
                        else 
                        {
                            Program.logger.WriteLineError(strings.LINUX_CHOWN_ERROR_NOTDONE + path + strings.LINUX_CHOWN_ERROR3 + cmdOutput.Replace(strings.LINUX_CHOWN_ERROR8, "").Trim(), 1);
                        }
                    }
                    else
                    {
                        Program.logger.WriteLineError(strings.LINUX_CHOWN_ERROR_NOTDONE + path + strings.LINUX_CHOWN_ERROR_NOTDONE2, 1);
                    }
                }
                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(strings.SUCC, false);

                    // On success the output is echoed whenever debug is on. boolVerbose changes
                    // only the command sent, not this display.
                    if (!string.IsNullOrEmpty(cmdOutput))
                    {
                        Program.logger.WriteLineDim(cmdOutput);

                    }
                }
                return true;
            }

        }

        /// <summary>
        /// Appends a variable definition to a remote profile file instead of running a command. The
        /// general profile path is used when it exists on the machine; otherwise the CentOS path is
        /// used, with a different line format. Returns true when LinuxWriteTextFile reports
        /// success.
        /// </summary>
        public static bool LinuxAddEnvironmentVariable(string remoteMachine, string name, string value, System.Net.NetworkCredential credential, bool debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine, false);
            name = SetStringProperty(name, true);
            value = SetStringProperty(value, true);
     
            bool returnValue = false;
            bool isSpecific = false;
            string envFileName; string envCentos;

            if (debug)
            {
                Program.logger.WriteInfo(strings.INFO_LNX_ADDENV + name + strings.ON_MACHINE + remoteMachine + strings.DOT);

            }

            // Both candidate paths are resolved before validation. The progress dots in this
            // method are not gated by debug, so they appear even with debug off.
            envFileName = RemoteTools.SetStringProperty(strings.LINUX_PROFILE_PATH, true);

            Program.logger.Write(".");

            envCentos = RemoteTools.SetStringProperty(strings.CENTOS_PROFILE_PATH, true);

            Program.logger.Write(".");


            // Required values are checked in the order name, value, machine.
            if (string.IsNullOrEmpty(name))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_NOTSPECIFIED + Program.tasksFileName + strings.ERR_NOTSPECIFIED2, 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(value))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_VALUE_NOTSPECIFIED + Program.tasksFileName + strings.ERR_NOTSPECIFIED2, 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_MACHINE_NOSPECIFIED + Program.tasksFileName + strings.ERR_MACHINE_NOSPECIFIED2, 1);
                }
                return false;
            }

            // The existence of the general profile path decides both the target file and the line
            // format. Any false result sends the write to the CentOS path.
            isSpecific = LinuxIsFileExist(envFileName, remoteMachine, credential, null);

            Program.logger.Write(".");

            if (isSpecific)
            {
                // Appends LINUX_ADDENV1 followed by name=value in LINUX_APPEND mode; name
                // JAVA_HOME and value /opt/jdk give LINUX_ADDENV1 + "JAVA_HOME=/opt/jdk".
                // errorMessage is not declared in this method and is passed by ref from a static
                // method, so it is a static field shared by all callers.
                returnValue = LinuxWriteTextFile(envFileName, strings.LINUX_ADDENV1 + name + "=" + value, strings.LINUX_APPEND, strings.LINUX_ADDENV2, strings.LINUX_ADDENV3, remoteMachine, ref errorMessage, credential, false);
            }
            else
            {
                // The CentOS form separates name and value with a space instead of '=', as in
                // LINUX_ADDENV1_ALT + "JAVA_HOME /opt/jdk". IsEnvironmentVariableLine splits on
                // both characters, so removal recognises either form.
                returnValue = LinuxWriteTextFile(envCentos, strings.LINUX_ADDENV1_ALT + name + " " + value, strings.LINUX_APPEND, strings.LINUX_ADDENV2_ALT, strings.LINUX_ADDENV3_ALT, remoteMachine, ref errorMessage, credential, false);

            }


            Program.logger.Write(".");

            // No check for an existing definition is made, so adding the same name twice appends a
            // second line.
            if (returnValue)
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(strings.SUCC, false);
                    
                }
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.LINUX_ADDENV_ERROR + name + strings.LINUX_ADDENV_ERROR2, 1);
                }
                return false;
            }

         
            return true;
        }

        /// <summary>
        /// Removes every line that defines the variable from a remote profile file: it reads the
        /// file, filters lines with IsEnvironmentVariableLine and overwrites the file with the
        /// lines kept. If the first file has no such line, the CentOS profile path is scanned as a
        /// fallback. A variable found in neither file produces a warning, but the method still
        /// returns true.
        /// </summary>
        public static bool LinuxRemoveEnvironmentVariable(string remoteMachine, string name, System.Net.NetworkCredential credential, bool debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine, false);
            name = SetStringProperty(name, true);
           
            bool isSpecific = false;
            string envFileName; string centOSenvFileName;
            string fileContent = string.Empty;
            int i = 0;
            string fileContent2 = string.Empty;
            // Separator written after each kept line. Every kept line resets it, to empty for the
            // last entry in the list and to LINUX_TRAILCHAR otherwise.
            string trailChar = "\n";
            bool contains = false;
            bool contains2 = false;
            // Holds the file that is finally written, or named in the not-found warning. It
            // switches to the CentOS path during the fallback.
            string metEnvironment;
            bool returnValue = false;


            if (debug)
            {
                Program.logger.WriteInfo(strings.INFO_LNX_RMVENV + name + strings.ON_MACHINE + remoteMachine + strings.DOT);

            }

            envFileName = RemoteTools.SetStringProperty(strings.LINUX_PROFILE_PATH, true);

            Program.logger.Write(".");

            centOSenvFileName = RemoteTools.SetStringProperty(strings.CENTOS_PROFILE_PATH, true);

            Program.logger.Write(".");


            if (string.IsNullOrEmpty(name))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_NOTSPECIFIED + Program.tasksFileName + strings.ERR_NOTSPECIFIED2, 1);
                }
                return false;
            }

           

            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_MACHINE_NOSPECIFIED + Program.tasksFileName + strings.ERR_MACHINE_NOSPECIFIED2, 1);
                }
                return false;
            }

            // Uses the same existence test as LinuxAddEnvironmentVariable, so removal looks first
            // where adding would have written.
            isSpecific = LinuxIsFileExist(envFileName, remoteMachine, credential, null);

            Program.logger.Write(".");

            if (isSpecific)
            {
                metEnvironment = envFileName;
            }
            else
            {
                metEnvironment = centOSenvFileName;
            }


            // Null or empty content ends the method with false before any parsing.
            fileContent = LinuxReadTextFile(metEnvironment, strings.LINUX_ENV_READ_ERROR, remoteMachine, credential, false);

            if (string.IsNullOrEmpty(fileContent))
            {
                if (debug)
                {
                    {
                        Program.logger.WriteLineRed(strings.FAIL, false);
                        Program.logger.WriteLineError(strings.ERR_READ_ENVSH + metEnvironment + strings.ERR_READ_ENVSH2, 1);
                    }
                }
                return false;

            }

            Program.logger.Write(".");


            try
            {
                // Content is split on the local Environment.NewLine and on the two newline
                // constants. StringSplitOptions.None keeps blank lines, so they are written back
                // unchanged.
                List<string> strSplites = fileContent.Split(new string[] { Environment.NewLine, strings.LINUX_NEWLINE, strings.NEWLINE }, StringSplitOptions.None).ToList();

                // A file ending in a separator yields an empty last entry. Dropping it stops the
                // rebuilt file from gaining a blank line. Split returns at least one element for
                // non-empty content, so this index is valid.
                if (strSplites[strSplites.Count - 1] == string.Empty)
                {
                    strSplites.RemoveAt(strSplites.Count - 1);
                }

               

                // i counts every line, kept or removed, and only position Count gets no separator.
                // Lines [A, X, B] with X matching give A + LINUX_TRAILCHAR + B. Lines [A, B, X]
                // give A + T + B + T, because the separator-free position was the removed line.
                foreach (string strSplite in strSplites)
                {
                    i++;
                    if (!IsEnvironmentVariableLine(strSplite, name))
                    {
                        if (i == strSplites.Count)
                        {
                            trailChar = string.Empty;
                        }
                        else
                        {
                            trailChar = strings.LINUX_TRAILCHAR;
                        }

                        fileContent2 = fileContent2 + strSplite + trailChar;

                    }
                    else
                    {
                        // Every matching line is dropped, so duplicate definitions are all removed
                        // in one call.
                        contains = true;
                    }
                }

            }
            catch (Exception ex)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_METHOD_REMENV + metEnvironment + strings.ERR_METHOD_REMENV2 + ex.Message, 1);
                }
                return false;
            }


           Program.logger.Write(".");


            // Empty rebuilt content is treated as failure and nothing is written. This happens,
            // for example, with a file holding only the variable's line.
            if (string.IsNullOrEmpty(fileContent2))
            {
                if (debug)
                {
                    {
                        Program.logger.WriteLineRed(strings.FAIL, false);
                        Program.logger.WriteLineError(strings.ERR_FIND_ENV, 1);
                    }
                }
                return false;

            }


            // Fallback when the first file had no match. The CENTOS_PROFILE_PATH constant, used
            // here without SetStringProperty, is checked and, if present, scanned the same way
            // with fileContent2 and i reset. If it does not exist, contains stays false and the
            // warning below names this path.
            if (!contains)
            {
                metEnvironment = strings.CENTOS_PROFILE_PATH;

                contains2 = LinuxIsFileExist(metEnvironment, remoteMachine, credential, null);

                if (contains2)
                {
                    fileContent = LinuxReadTextFile(metEnvironment, strings.LINUX_ENV_READ_ERROR, remoteMachine, credential, false);

                    if (string.IsNullOrEmpty(fileContent))
                    {
                        if (debug)
                        {
                            {
                                Program.logger.WriteLineRed(strings.FAIL, false);
                                Program.logger.WriteLineError(strings.ERR_READ_ENVSH + metEnvironment + strings.ERR_READ_ENVSH2, 1);
                            }
                        }
                        return false;

                    }

                    Program.logger.Write(".");


                    try
                    {

                        List<string> strSplites2 = fileContent.Split(new string[] { Environment.NewLine, strings.LINUX_NEWLINE, strings.NEWLINE }, StringSplitOptions.None).ToList();

                        fileContent2 = string.Empty;

                        i = 0;

                        // Same trimming and rebuild as the first pass. trailChar carries over from
                        // that pass but is reassigned on each kept line.
                        if (strSplites2[strSplites2.Count - 1] == string.Empty)
                        {
                            strSplites2.RemoveAt(strSplites2.Count - 1);
                        }


                        foreach (string strSplite in strSplites2)
                        {
                            i++;
                            if (!IsEnvironmentVariableLine(strSplite, name))
                            {
                                if (i == strSplites2.Count)
                                {
                                    trailChar = string.Empty;
                                }
                                else
                                {
                                    trailChar = strings.LINUX_TRAILCHAR;
                                }

                                fileContent2 = fileContent2 + strSplite + trailChar;

                            }
                            else
                            {
                                contains = true;
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed(strings.FAIL, false);
                            Program.logger.WriteLineError(strings.ERR_METHOD_REMENV + metEnvironment + strings.ERR_METHOD_REMENV2 + ex.Message, 1);
                        }
                        return false;
                    }


                    Program.logger.Write(".");


                    if (string.IsNullOrEmpty(fileContent2))
                    {
                        if (debug)
                        {
                            {
                                Program.logger.WriteLineRed(strings.FAIL, false);
                                Program.logger.WriteLineError(strings.ERR_FIND_ENV, 1);
                            }
                        }
                        return false;

                    }
                }
            }


            // The file is rewritten only when at least one line matched. LINUX_OVERWRITE mode
            // makes fileContent2 replace the old content entirely.
            if (contains)
            {
                returnValue = LinuxWriteTextFile(metEnvironment, fileContent2, strings.LINUX_OVERWRITE, strings.LINUX_APPEND, "", remoteMachine, ref errorMessage, credential, false);

                Program.logger.Write(".");

                if (!returnValue)
                {

                    if (debug)
                    {
                        {
                            Program.logger.WriteLineRed(strings.FAIL, false);
                            Program.logger.WriteLineError(strings.LINUX_ENV_UPDATE + metEnvironment + strings.LINUX_ENV_UPDATE2, 1);
                        }
                    }
                    return false;

                }

                // The success and not-found messages are written whether or not debug is set,
                // unlike the failure messages above.
                Program.logger.WriteLineGreen(strings.SUCC, false);
            }
            else
            {
                // A missing variable counts as success: the method warns and returns true, so the
                // return value cannot tell removal apart from absence.
                Program.logger.WriteLineYellow(strings.LINUX_ENV_NOTFOUND, false);
                Program.logger.WriteLineWarning(strings.LINUX_ENV_NOTFOUND1 + name + strings.LINUX_ENV_NOTFOUND2 + metEnvironment + strings.LINUX_ENV_NOTFOUND3 + remoteMachine + strings.LINUX_ENV_NOTFOUND4);
            }


            return true;
        }

        /// <summary>
        /// Decides whether a line defines name: it trims the line, splits it on spaces, tabs and
        /// '=', and compares the first two tokens exactly and case-sensitively. "JAVA_HOME=/opt"
        /// matches on the first token, and "export JAVA_HOME=/opt" or "setenv JAVA_HOME /opt" on
        /// the second. "FOO=JAVA_HOME" also matches, because its second token equals the name. A
        /// blank line gives no tokens and never matches.
        /// </summary>
        private static bool IsEnvironmentVariableLine(string line, string name)
        {
            string[] tokens = line.Trim().Split(new char[] { ' ', '\t', '=' }, StringSplitOptions.RemoveEmptyEntries);
            return tokens.Length > 0 && (tokens[0] == name || (tokens.Length > 1 && tokens[1] == name));
        }

        /// <summary>
        /// Creates a link from source to target on a remote machine with one LinuxExec command.
        /// recursive and force are string options; each adds its option text only when isBool
        /// accepts it and it parses to true.
        /// </summary>
        public static bool LinuxLinkName(string remoteMachine, string source, string target, string recursive, string force, System.Net.NetworkCredential credential, bool debug = true)
        {
            bool returnValue = false;
            remoteMachine = SetStringProperty(remoteMachine, false);
            source = SetStringProperty(source, true);
            target = SetStringProperty(target, true);
            recursive = SetStringProperty(recursive, true);
            force = SetStringProperty(force, true);
            string cmdOutput = string.Empty;         
            string isRecursive = string.Empty;
            int returnCode = 0;
            string cmdCode = string.Empty;
            bool boolRecursive = false;
            bool boolForce = false;


            if (Tools.Misc.isBool(force))
            {
                boolForce = Convert.ToBoolean(force);
            }


            if (Tools.Misc.isBool(recursive))
            {
                boolRecursive = Convert.ToBoolean(recursive);
            }


            if (debug)
            {
                // The info line ends with strings.FORCE instead of strings.DOT when force is set.
                if (boolForce)
                {
                    Program.logger.WriteInfo(strings.INFO_LNK + source + strings.INFO_AS + target + strings.FORCE);
                }
                else
                {
                    Program.logger.WriteInfo(strings.INFO_LNK + source + strings.INFO_AS + target + strings.DOT);
                }
                
            }

            // Required values are checked in the order source, target, machine.
            if (string.IsNullOrEmpty(source))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_SRC_IS_EMPTY + Program.tasksFileName + strings.ERR_SRC_IS_EMPTY2, 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(target))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_TRGT_IS_EMPTY + Program.tasksFileName + strings.ERR_TRGT_IS_EMPTY2, 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_MACHINE_NOT_SPECIFIED3 + Program.tasksFileName + strings.ERR_MACHINE_NOT_SPECIFIED4, 1);
                }
                return false;
            }


            // recursive maps to LINUX_FORCE and force maps to LINUX_FORCE0. Both are appended
            // after LINUX_LINK0, with force first.
            if (boolRecursive)
            {
                recursive = strings.LINUX_FORCE;
            }
            else
            {
                recursive = string.Empty;
            }


            if (boolForce)
            {
                force = strings.LINUX_FORCE0;
            }
            else 
            {
                force = string.Empty;

            }
        

            // The command is LINUX_LINK, source, a space, target, LINUX_LINK0, the force text,
            // then the recursive text. With both options off it is LINUX_LINK + source + " " +
            // target + LINUX_LINK0.
            returnCode = LinuxExec(strings.LINUX_LINK + source + " "+ target +  strings.LINUX_LINK0 + force + recursive, strings.LINUX_LINK_WAIT, "", remoteMachine, credential, ref cmdOutput, false);

            if (returnCode == -1 || returnCode == -2 || returnCode != 0)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    if (!string.IsNullOrEmpty(cmdOutput))
                    {
                        // Output containing LINUX_LINK_ERROR_INVALID_SRC blames the source. Any
                        // other output is appended after LINUX_LINK_ERROR8 is removed and the rest
                        // trimmed.
                        if (cmdOutput.Contains(strings.LINUX_LINK_ERROR_INVALID_SRC))
                        {
                            Program.logger.WriteLineError(strings.ERR_SRC  + source + strings.ERR_SRC2, 1);
                        }
                        else 
                        {
                            Program.logger.WriteLineError(strings.ERR_CHOWN_LINK + source + strings.DOT + cmdOutput.Replace(strings.LINUX_LINK_ERROR8, "").Trim(), 1);
                        }
                    }
                    else
                    {
                        Program.logger.WriteLineError(strings.ERR_CHOWN_LINK+ source + strings.ERR_CHOWN_LINK4, 1);
                    }
                }
                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(strings.SUCC, false);

                    if (!string.IsNullOrEmpty(cmdOutput))
                    {
                        Program.logger.WriteLineDim(cmdOutput);

                    }
                }
                return true;
            }

        }

        /// <summary>
        /// Runs LINUX_UNLINK followed by the file path on a remote machine and reports the outcome.
        /// The file is checked before the machine, and the result is true only for exit code 0.
        /// </summary>
        public static bool UnLinuxLinkName(string remoteMachine, string file, System.Net.NetworkCredential credential, bool debug = true)
        {
            bool returnValue = false;
            remoteMachine = SetStringProperty(remoteMachine, false);
            file = SetStringProperty(file, true);
            string cmdOutput = string.Empty;
            string isRecursive = string.Empty;
            int returnCode = 0;
            string cmdCode = string.Empty;
       

            if (debug)
            {
                Program.logger.WriteInfo(strings.INFO_UNLNK + file + strings.DOT); 
            }

            if (string.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_FILE_NOT_SPECIFIED + Program.tasksFileName + strings.ERR_FILE_NOT_SPECIFIED2, 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_MACHINE_NOT_SPECIFIED5 + Program.tasksFileName + strings.ERR_MACHINE_NOT_SPECIFIED6, 1);
                }
                return false;
            }
          
            returnCode = LinuxExec(strings.LINUX_UNLINK + file, strings.LINUX_UNLINK_WAIT, "", remoteMachine, credential, ref cmdOutput, false);

            if (returnCode == -1 || returnCode == -2 || returnCode != 0)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    if (!string.IsNullOrEmpty(cmdOutput))
                    {
                        // Output containing LINUX_UNLINK_ERROR_INVALID_FILE gets the DEL_FILE
                        // message. Any other output is shown with LINUX_UNLINK_ERROR8 removed and
                        // surrounding whitespace trimmed.
                        if (cmdOutput.Contains(strings.LINUX_UNLINK_ERROR_INVALID_FILE))
                        {
                            Program.logger.WriteLineError(strings.DEL_FILE + file + strings.DEL_FILE2, 1);
                        }
                        else 
                        {
                            Program.logger.WriteLineError(strings.DEL_UNLINK + file + strings.DEL_UNLINK2 + cmdOutput.Replace(strings.LINUX_UNLINK_ERROR8, "").Trim(), 1);
                        }
                    }
                    else
                    {
                        Program.logger.WriteLineError(strings.DEL_UNLINK + file + strings.DEL_NOMESSAGE, 1);
                    }
                }
                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(strings.SUCC, false);

                    if (!string.IsNullOrEmpty(cmdOutput))
                    {
                        Program.logger.WriteLineDim(cmdOutput);

                    }
                }
                return true;
            }

        }

        /// <summary>
        /// Creates an archive named fileName from sourceLocation on a remote machine, adding
        /// LINUX_TARBZ2Ext to the name when it is missing. Returns true only when LinuxExec returns
        /// 0.
        /// </summary>
        public static bool LinuxTar(string fileName, string sourceLocation, string remoteMachine, System.Net.NetworkCredential credential, bool debug = true)
        {
            bool returnValue = false;
            remoteMachine = SetStringProperty(remoteMachine, false);
            fileName = SetStringProperty(fileName, true);
            sourceLocation = SetStringProperty(sourceLocation, true);
            string cmdOutput = string.Empty;         
            string isRecursive = string.Empty;
            int returnCode = 0;
            string cmdCode = string.Empty;


            if (debug)
            {
                Program.logger.WriteInfo(strings.INFO_TAR + fileName + strings.INFO_TAR2 + sourceLocation + strings.INFO_TAR3);
            }


            // fileName is validated before the extension is added, so an empty name fails here
            // rather than becoming a name made only of the extension.
            if (string.IsNullOrEmpty(fileName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_FILE_NOT_SPECIFIED4 + Program.tasksFileName + strings.ERR_FILE_NOT_SPECIFIED6, 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(sourceLocation))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_SRCLOC_NOT_SPECIFIED + Program.tasksFileName + strings.ERR_SRCLOC_NOT_SPECIFIED2, 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    Program.logger.WriteLineError(strings.ERR_MACHSPEC + Program.tasksFileName + strings.ERR_MACHSPEC2, 1);
                }
                return false;
            }

            // The test uses the lowercased name, so a name containing LINUX_TARBZ2 anywhere, not
            // only at its end, is left unchanged. Otherwise "backup" becomes "backup" +
            // LINUX_TARBZ2Ext.
            if (!fileName.ToLower().Contains(strings.LINUX_TARBZ2))
            {
                fileName = fileName + strings.LINUX_TARBZ2Ext;

            }

            // The command is LINUX_TAR_CMD, the possibly extended fileName, a space and
            // sourceLocation. The failure messages below quote the extended name.
            returnCode = LinuxExec(strings.LINUX_TAR_CMD + fileName + " " + sourceLocation, strings.LINUX_TAR_CMD_WAIT, "", remoteMachine, credential, ref cmdOutput, false);

            if (returnCode == -1 || returnCode == -2 || returnCode != 0)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(strings.FAIL, false);
                    if (!string.IsNullOrEmpty(cmdOutput))
                    {
                        // LINUX_TAR_ERROR_INVALID_USER in the output selects the short message.
                        // Other output is appended after LINUX_TAR_ERROR8 is removed and the rest
                        // trimmed.
                        if (cmdOutput.Contains(strings.LINUX_TAR_ERROR_INVALID_USER))
                        {
                            Program.logger.WriteLineError(strings.LINUX_TAR_ERROR1 + fileName + strings.LINUX_TAR_ERROR2 + sourceLocation + strings.LINUX_TAR_ERROR3, 1);
                        }
                        else
                        {
                            Program.logger.WriteLineError(strings.LINUX_TAR_ERROR1 + fileName + strings.LINUX_TAR_ERROR2 + sourceLocation + strings.LINUX_TAR_ERROR5 + cmdOutput.Replace(strings.LINUX_TAR_ERROR8, "").Trim(), 1);
                        }
                    }
                    else
                    {
                        Program.logger.WriteLineError(strings.LINUX_TAR_ERROR1 + fileName + strings.LINUX_TAR_ERROR2 + sourceLocation + strings.LINUX_TAR_ERROR10, 1);
                    }
                }
                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(strings.SUCC, false);

                    // As in the other command methods, the output is echoed on success whenever
                    // debug is on.
                    if (!string.IsNullOrEmpty(cmdOutput))
                    {
                        Program.logger.WriteLineDim(cmdOutput);

                    }
                }
                return true;
            }

        }
    }
}
