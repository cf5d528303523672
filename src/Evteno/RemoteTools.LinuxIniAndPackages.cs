/*
 * Edits, appends and reads key=value entries in ini or conf files on a remote Linux machine,
 * downloads with wget, copies folders with rsync, and updates, installs or removes packages with
 * yum or zypper. The ini editor reads the whole file with LinuxReadTextFile, rebuilds it line by
 * line in memory and writes it back in one piece with LinuxWriteTextFile. The package methods
 * first ask LinuxGetDistributorID which distribution is running, then pick a command and the
 * output markers used to explain a failure. All remote commands go through LinuxExec, and every
 * method reports its outcome as a bool and through Program.logger. The methods share the
 * class-level errorMessage and the program-wide Program.credential, Program.tasksFileName and
 * Program.delimiters.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.Services;
 
using System.Runtime.CompilerServices;
using Oracle.ManagedDataAccess.Client;
using System.Data.Common;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Tools;

using System.Management;
using Vim25Api;
using System.Web;


namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Updates the value of a key on an ini or conf file on the remote machine on Linux systems. Non recursive
        /// Without a section the key must already exist, it will not be appended. With a section a missing key is added before the next section
        /// </summary>
        /// <param name="file"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="section"></param>
        /// <param name="remoteMachine"></param>
        /// <param name="credential"></param>
        /// <returns></returns>
        public static bool LinuxModifyValueFromIniFile(string file, string key, string value, string section, string remoteMachine, NetworkCredential credential)
        {
            // Each input passes through SetStringProperty before use; from here on the method only
            // uses string.IsNullOrEmpty to decide which of key, value and section were supplied.
            file = SetStringProperty(file);
            key = SetStringProperty(key);
            value = SetStringProperty(value);
            section = SetStringProperty(section);
            ///////////////////////////////////////////

            string oldValue = string.Empty;

            // message and msgIni only build the text for the pending-action log entry below and
            // play no part in the edit. For example, key "port", value "8080" and section "main"
            // give " key=port and value=8080 passed section [main]".
            string message = string.Empty;
            bool msgIni = false;

            // Only Key and Value
            // It needs a key

            if (!string.IsNullOrEmpty(key))
            {
                message = message + " key=" + key;
                msgIni = true;
            }
            // Value

            if (!string.IsNullOrEmpty(value))
            {
                if (msgIni)
                {
                    message = message + " and";
                }
                message = message + " value=" + value + " passed";
                msgIni = true;
            }

            // Section
            if (!string.IsNullOrEmpty(section))
            {
                message = message + " section [" + section + "]";
                msgIni = true;
            }

            msgIni = false;

            Program.logger.WriteInfo("LinuxModifyValueFromIniFile modifying file[" + file + "] using" + message + ",,, Action pending");

            //  key,[value]
            if (!string.IsNullOrEmpty(key))
            {

                // An empty value is allowed. oldValue then stays empty, and any line written for
                // the key becomes "key=" with nothing after the equals sign. oldValue carries the
                // new value to write, not the value found in the file.
                if (!string.IsNullOrEmpty(value))
                {
                    oldValue = value;
                }

                // The whole file is read into memory here and later replaced as a whole.
                // IniSmallestSize is passed through to the reader. A null or empty result goes to
                // the else branch, which fails with "could not be read or is empty".
                string ini = LinuxReadTextFile(file, IniSmallestSize, remoteMachine, credential);

                if (!string.IsNullOrEmpty(ini))
                {
                    // Array
                    string[] myLine = ini.Split('\n');
                    // The split above uses '\n' only, so a '\r' at the end of a line stays on that
                    // line. The header and exact-match checks trim it away, while lines copied
                    // unchanged are written back with it intact.
                    string[] myValues = null;
                    ////////////////////////////////
                    // Variables

                    string foundKey = string.Empty;
                    string foundValue = string.Empty;

                    // content accumulates the rebuilt file. controlLine is the separator appended
                    // after each line; the last-line check below switches it to empty.
                    string content = string.Empty;
                    bool foundSection = false;
                    string controlLine = "\n";

                    // counter is the 1-based index of the current line and totalLines is the
                    // element count from the split, so counter equals totalLines only on the final
                    // element.
                    int counter = 0;
                    int totalLines = myLine.Length;

                    bool sectionTitle = false;
                    // keyWrote becomes true once the key has been replaced or inserted. If it is
                    // still false after the loop, the method fails without writing anything.
                    bool keyWrote = false;

                    // This shortcut runs only without a section. Any line that, once trimmed, is
                    // exactly "key=value" ends the call with true and nothing is written. The test
                    // needs the text with no spaces around '='; a spaced form such as "key =
                    // value" is caught later by the per-line comparison instead.
                    if (string.IsNullOrEmpty(section) && myLine.Any(l => l.Trim() == key + "=" + value))
                    {
                        Program.logger.WriteLineRed("ModifyValueFromIniFile INI File Exists but can't modify it");
                        Program.logger.WriteLineWarning("Key = Value[" + key + "=" + value + "] Already Exists on the file including Section [ " + section + " ] if defined .... Aborting");
                        return true;
                    }


                    // This is a single pass in file order. Each line is copied, replaced, or, with
                    // a section, preceded by an inserted key line, so the relative order of the
                    // existing lines never changes.
                    foreach (string line in myLine)
                    {
                        counter = counter + 1;

                        // Section
                        if (!string.IsNullOrEmpty(section))
                        {
                            // Section Found, Key Not found - update the line
                            if (foundSection)
                            {
                               // Inside the target section, any line containing both '[' and ']'
                               // counts as the next header and ends the section, even a value line
                               // that happens to hold brackets. If the key was not met in the
                               // section, "key=value" plus an empty line goes in just before that
                               // header. Example: "[a]\nx=1\n[b]" with section a, key y and value
                               // 2 becomes "[a]\nx=1\ny=2\n\n[b]\n". The key is inserted only when
                               // such a following header is reached.
                               if (line.Contains("[") && line.Contains("]"))
                                {
                                    if (!keyWrote)
                                    {
                                        content = content + key + "=" + oldValue + controlLine + controlLine;
                                        keyWrote = true;
                                    }

                                    // Clearing foundSection makes the following lines be copied
                                    // unchanged. A later header with the same name would still
                                    // match the test below and open the section again.
                                    foundSection = false;

                                    content = content + line + controlLine;
                                    continue;
                                }
                            }

                            // Section found by name
                            if (line.Trim() == "[" + section + "]")
                            {
                                foundSection = true;
                                content = content + line + controlLine;
                                continue;
                            }
                        }

                        // Lines before the target section, and after it has ended, are copied as
                        // read. If the section never appears, every line is copied, keyWrote stays
                        // false and the method fails at the key check after the loop.
                        if (!string.IsNullOrEmpty(section) && !foundSection)
                        {
                            // Outside the wanted section the line is kept as it is
                            content = content + line + controlLine;
                            continue;
                        }

                        // Pure Key and Value
                        myValues = line.Split('=');

                        // Split always returns at least one element, so every line that gets here
                        // is compared, including blank and comment lines. Only the text before the
                        // first '=' is taken as the key, and only the text between the first and
                        // second '=' as the value. For example, "opts=a=b" gives key "opts" and
                        // value "a".
                        if ((myValues != null) && myValues.Length >= 1)
                        {
                            foundKey = myValues[0].Trim();

                            if (myValues.Length >= 2)
                            {
                                foundValue = myValues[1].Trim();
                            }
                            else
                            {
                                foundValue = string.Empty;
                            }

                            // Key and value are already there, nothing to modify
                            if ((foundKey == key) && (foundValue == value))
                            {
                                Program.logger.WriteLineRed("ModifyValueFromIniFile INI File Exists but can't modify it");
                                Program.logger.WriteLineWarning("Key = Value[" + key + "=" + value + "] Already Exists on the file .... Aborting");
                                return true;
                            }

                            /////////////////////////////////////////////
                            // Problems with busybox and splitting
                            if (counter == totalLines)
                            {
                                controlLine = "";
                            }

                            // KEY + VALUE exists but not desired - Update it in the line #
                            if (foundKey == key)
                            {
                                // Every line in scope with the matching key is rewritten, not just
                                // the first one. The line is rebuilt from the trimmed key as
                                // "key=value", so the original spacing around '=' and anything
                                // after a second '=' are dropped. For example, "port = 80" with
                                // value 8080 becomes "port=8080".
                                keyWrote = true;
                                content = content + foundKey + "=" + oldValue + controlLine;
                            }
                            // This line has different key and value than the one needed. Move on, ignore it
                            else
                            {
                                // Lines with a different key, blank lines and comment lines are
                                // copied exactly as read, including any trailing '\r'.
                                content = content + line + controlLine;
                            }
                        }
                    } // End of foreach

                    /////////////////////////////////////////////
                    // A section was passed by, but nothing was collected
                    if (string.IsNullOrEmpty(content))
                    {
                        if (!string.IsNullOrEmpty(section))
                        {
                            Program.logger.WriteLineRed("ModifyValueFromIniFile Section Not Found");
                            Program.logger.WriteLineError("Section [" + section + "] on INI File [" + file + "] was not found");
                            return false;
                        }
                    }

                    /////////////////////////////////////////////
                    // Check if key was written or not
                    if (!keyWrote)
                    {
                        Program.logger.WriteLineRed("ModifyValueFromIniFile Key Not Modifyed");
                        Program.logger.WriteLineError("Update Key[" + key + "] on INI File [" + file + "] did not worked, it's Not created, not updated.");
                        
                        return false;
                    }

                    // The rebuilt text replaces the file through LinuxWriteTextFile, using the
                    // class's retry settings NumberOfTries, NumberOfMinutesToWait and
                    // SleepInMilliseconds. errorMessage is not a local of this method. It is a
                    // member shared by the class's methods and passed by reference, so its content
                    // can come from any of the remote calls that use it.
                    bool result = LinuxWriteTextFile(file, content, NumberOfTries, NumberOfMinutesToWait, SleepInMilliseconds, remoteMachine, ref errorMessage, credential);

                    if (!result)
                    {
                        Program.logger.WriteLineRed("ModifyValueFromIniFile Error");
                        // If the writer reports failure without filling errorMessage, a generic
                        // message is logged instead.
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            Program.logger.WriteLineError(errorMessage);
                        }
                        else
                        {
                            Program.logger.WriteLineError("Updating INI File [" + file + "] got: An error while WriteFileNotPath");
                        }
                        
                        return false;
                    }

                    ////////////////////////////////
                }
                else
                {
                    Program.logger.WriteLineRed("ModifyValueFromIniFile INI File Not Read");
                    Program.logger.WriteLineError("INI File [" + file + "] could not be read or is empty");
                    return false;
                }


            }
            else
            {
                // An empty key is rejected before LinuxReadTextFile is called, so nothing is read
                // from the remote machine.
                Program.logger.WriteLineRed("ModifyValueFromIniFile No Key or Value Passed");
                Program.logger.WriteLineError("Neither key nor value can be empty.");
                return false;
            }



            // This success log comes only after the file was written. The early exits for a pair
            // that already exists also return true but skip this line.
            Program.logger.WriteLineGreen("ModifyValueFromIniFile success");
            return true;
        }

        /// <summary>
        /// Writes or modifies a value from a given key and its value on an ini or conf file on the remote machine on Linux systems. Non recursive
        /// </summary>
        /// <param name="file"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="section"></param>
        /// <param name="append"></param>
        /// <param name="remoteMachine"></param>
        /// <param name="credential"></param>
        /// <returns></returns>
        public static bool LinuxWriteValueFromIniFile(string file, string key, string value, string section, string append, string remoteMachine, NetworkCredential credential)
        {
            // Unlike the modify method, this one does not read or parse the file itself. It only
            // hands text lines to LinuxWriteTextFile, so an existing key is neither looked for nor
            // replaced here.
            file = SetStringProperty(file);
            key = SetStringProperty(key);
            value = SetStringProperty(value);
            section = SetStringProperty(section);
            ///////////////////////////////////////////

            string valueString = string.Empty;

            // message only feeds the log entry. With key "port", value "80" and section "main" it
            // reads " key=port, value=80, section=main".
            string message = string.Empty;
            bool msgIni = false;

            if (!string.IsNullOrEmpty(key))
            {
                message = message + " key=" + key + ",";
                msgIni = true;
            }
            // Value
            if (!string.IsNullOrEmpty(value))
            {
                if (msgIni)
                {
                    message = message + " ";
                }
                message = message + "value=" + value + ",";
                msgIni = true;
            }
            // Section
            if (!string.IsNullOrEmpty(section))
            {
                if (msgIni)
                {
                    message = message + " ";
                }
                message = message + "section=" + section;
                msgIni = true;
            }

            msgIni = false;


            // When a section is given, a "[section]" line is written first with the caller's
            // append argument. This happens before the key is validated, and its result is not
            // used. The key line that follows is then written so that it lands after that header.
            Program.logger.WriteInfo("LinuxWriteValueFromIniFile file[" + file + "], aggregating" + message + ",,, Action pending");

            // [section]
            if (!string.IsNullOrEmpty(section))
            {
                //Usage:         LinuxWriteTextFile(filePath, appendString, soundsReasonable, keepSoundBackup, lineSeparator, linuxIP,                           ref errorMessage, credential, autoLogoff = false)
                LinuxWriteTextFile(file, "[" + section + "]", SoundsReasonable, append, NewLine, remoteMachine, ref errorMessage, credential);
            }

            // key = value
            if (!string.IsNullOrEmpty(key))
            {
                // valueString starts empty, so with no value the entry is written as "key=".
                if (!string.IsNullOrEmpty(value))
                {
                    valueString = value;
                }

                // With a section, the key line always uses NoSeparator and UseAppend, whatever the
                // caller passed as append. Without a section, it uses LikesSeparator and the
                // caller's append. msgIni is reused here to hold the result of the write.
                if (!string.IsNullOrEmpty(section))
                {
                    msgIni = LinuxWriteTextFile(file, key + "=" + valueString, NoSeparator, UseAppend, NewLine, remoteMachine, ref errorMessage, credential);
                }
                else
                {
                    msgIni = LinuxWriteTextFile(file, key + "=" + valueString, LikesSeparator, append, NewLine, remoteMachine, ref errorMessage, credential);
                }

                // Only the write of the key line decides the return value.
                if (!msgIni)
                {
                    Program.logger.WriteLineRed("WriteValueFromIniFile On Linux Didn't work");
                    Program.logger.WriteLineError("WriteValueFromIniFile on INI File on Linux[" + file + "] did not Worked, it's Not created, Not updated.");
                    return false;
                }
            }
            else
            {
                Program.logger.WriteLineRed("WriteValueFromIniFile Key not passed");
                Program.logger.WriteLineError("Key cannot be empty, aborting");
                return false;
            }

            Program.logger.WriteLineGreen("WriteValueFromIniFile on Linux Worked");
            return true;
        }


        /// <summary>
        /// Reads a value in an ini file on a Linux remote machine from a given key
        /// </summary>
        /// <param name="file"></param>
        /// <param name="key"></param>
        /// <param name="largeSize"></param>
        /// <param name="remoteMachine"></param>
        /// <param name="credential"></param>
        /// <returns></returns>
        public static bool LinuxReadValueFromIniFile(string file, string key, string largeSize, string remoteMachine, NetworkCredential credential)
        {
            file = SetStringProperty(file);
            key = SetStringProperty(key);
            // largeSize is the only input normalized with the extra true argument in this method.
            // It is passed straight through to LinuxGetValueFromTextFile.
            largeSize = SetStringProperty(largeSize, true); // Default Large

            Program.logger.WriteInfo("LinuxReadValueFromIniFile reading file[" + file + "] for key[" + key + "], should work ...");

            // The search text handed over is the key followed by '=', for example "port=" for key
            // "port". Success is judged only by errorMessage being empty after the call, not by
            // what configFile holds.
            string configFile = LinuxGetValueFromTextFile(file, key + "=", largeSize, remoteMachine, credential, ref errorMessage);

            if (string.IsNullOrEmpty(errorMessage))
            {
                Program.logger.WriteLineGreen("LinuxReadValueFromIniFile return value with out any errors");

                // The trimmed value is only written to the log. Callers receive just true or false
                // and must read the log to see the value.
                string t = configFile;

                t = configFile.Trim();
                Program.logger.WriteLineBold(t);
                return true;
            }

            Program.logger.WriteLineRed("LinuxReadValueFromIniFile file[" + file + "], key[" + key + "] method has failed");
            Program.logger.WriteLineError(errorMessage);
            return false;

        }


        /// <summary>
        /// Only Linux/Unix Can use this method. Uses wget to download a url to a target path on the remote machine.
        /// Returns false when wget is missing (exit code 127) or when wget does not end successfully.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="target"></param>
        /// <param name="extraParameters"></param>
        /// <param name="remoteMachine"></param>
        /// <param name="credential"></param>
        /// <returns></returns>
        public static bool LinuxWGet(string url, string target, string extraParameters, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine);
            url = SetStringProperty(url, true);
            target = SetStringProperty(target, true);
            extraParameters = SetStringProperty(extraParameters, true);
            ///////////////////////////////////////////

            string returnDownload = string.Empty;
            string returnRemovingDir = string.Empty;
            int returnCode = 0;

            // returnValue receives the command's output from LinuxExec. On a non-zero exit it is
            // logged together with the code.
            string returnValue = string.Empty;

            ////////////
            if (debug)
            {
                // debug only gates logging throughout this method. Every check and every return
                // value is the same with it turned off.
                if (!string.IsNullOrEmpty(extraParameters))
                {
                    Program.logger.WriteInfo("$wget " + url + " -O " + target + " " + extraParameters.Trim() + " (trim parms), action pending ....");
                }
                else
                {
                    Program.logger.WriteInfo("$wget " + url + " -O " + target + ", action pending ....");
                }
            }
            ////////////
            if (string.IsNullOrEmpty(url))
            {
                // The checks run in the order url, target, remote machine. The first empty one
                // ends the call with false before any command is sent.
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxWGet No Url");
                    Program.logger.WriteLineError("URI for the http/http source on the task line file of [" + Program.tasksFileName + "] was not found");
                }

                return false;
            }

            ////////////
            else if (string.IsNullOrEmpty(target))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxWGet No Target for Writing");
                    Program.logger.WriteLineError("Target path for the downloading source on the task line [" + Program.tasksFileName + "] for the directory/file specified was not found");
                }

                return false;
            }

            ////////////
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxWGet No Remote IP");
                    Program.logger.WriteLineError("Remote Linux IP address on the task file [" + Program.tasksFileName + "] was not found");
                }

                return false;
            }

            ////////////////////////////////////
            // Extra string ..
            if (!string.IsNullOrEmpty(extraParameters))
            {
                // Extra parameters are trimmed and given one leading space so that they follow
                // "-q". Example: target "/tmp/f.tgz" with extras "  -t 3 " yields "wget <url> -O
                // /tmp/f.tgz -q -t 3". Here -O names the output file and -q silences wget's
                // progress output.
                extraParameters = " " + extraParameters.Trim();
            }


            // Variables
            returnCode = LinuxExec("wget " + url + " -O " + target + " -q" + extraParameters, ReasonableOutput, "", remoteMachine, credential, ref returnValue);

            ////////////
            // 127 means wget could not be found on the remote machine
            if (returnCode == 127)
            {
                // Exit status 127 is the shell's "command not found" code, so it is reported as
                // wget being absent rather than as a failed download. Both cases return false.
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxWget Missing Wget");
                    Program.logger.WriteLineRed("Missing wget do 'sudo yum|zypper install wget', return code " + returnCode + Environment.NewLine);
                    Program.logger.WriteLineError("LinuxhostCentOS [" + remoteMachine + "] connected but method failed, missing library application wget!", returnCode);
                }

                return false;
            } // end return code 127

            ////////////
            if (returnCode != 0)
            {
                // Any other non-zero exit, such as a failed download or a bad option, is a
                // failure.
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxWGet Fail.");
                    Program.logger.WriteLineError("LinuxhostCentOS Key Value not read on LinuxhostCentOS" + Environment.NewLine + returnValue, returnCode);
                }
                return false;
            }
            ////////////

            if (debug)
            {
                Program.logger.WriteLineGreen("LinuxWget Success.");
            }

            // Only exit code 0 counts as success here, whereas the package methods also accept -1
            // and -2.
            return true;
        }

        /// <summary>
        /// Only Linux/Unix Can use this method. Uses rsync to copy remote folders recursively to another remote linux target machine directory. Mirror method
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="extraParameters"></param>
        /// <param name="force"></param>
        /// <param name="exclude"></param>
        /// <param name="remoteMachine"></param>
        /// <param name="credential"></param>
        /// <returns></returns>
        public static bool LinuxRsyncCopy(string source, string target, string extraParameters, string force, string exclude, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine);
            source = SetStringProperty(source, true);
            target = SetStringProperty(target, true);
            force = SetStringProperty(force, true);
            exclude = SetStringProperty(exclude, true);
            extraParameters = SetStringProperty(extraParameters, true);
            ///////////////////////////////////////////

            bool forceConvertToBool = false;
            string excludeReplaceString = string.Empty;
            string excludeConvertToString = string.Empty;

            int returnCode = 0;
            string returnValue = string.Empty;
            string[] excludeStrings;

            ////////////

            if (Misc.isBool(force))
            {
                // force takes effect only when Misc.isBool accepts it. Otherwise it stays false
                // and no deletion option is added.
                forceConvertToBool = Convert.ToBoolean(force);

            }


            if (debug)
            {
                // The logged command is shortened and omits the delete and exclude options that
                // are actually sent.
                if (!string.IsNullOrEmpty(extraParameters))
                {
                    Program.logger.WriteInfo("LinuxRsyncCopy[rsync -azvv " + source + " " + target + " " + extraParameters.Trim() + "] (trim parms) -- Parameters - action pending ....");  
                }
                else
                {
                    Program.logger.WriteInfo("LinuxRsyncCopy[rsync -azvv " + source + " " + target + "], action pending ....");
                }

            }

            ////////////
            if (string.IsNullOrEmpty(source))
            {
                // As with wget, the checks run in the order source, target, remote machine, each
                // returning false before anything runs remotely.
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxRsyncCopy No Source found");
                    Program.logger.WriteLineError("Source for the rsync directory on the task line file of [" + Program.tasksFileName + "] was not found");
                }

                return false;
            }

            ////////////
            else if (string.IsNullOrEmpty(target))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxRsyncCopy No Target for Writing");
                    Program.logger.WriteLineError("Target path for the copy destination on the task line [" + Program.tasksFileName + "] for the directory/file specified was not found");
                }

                return false;
            }

            ////////////
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxRsyncCopy No Remote IP");
                    Program.logger.WriteLineError("Remote Linux IP address on the task file [" + Program.tasksFileName + "] was not found");
                }

                return false;
            }
            ////////////

            if (forceConvertToBool)
            {
                // With force, "--delete " makes rsync remove files under the target that no longer
                // exist in the source, so the copy becomes a mirror.
                excludeConvertToString = "--delete ";
            }

            if (!string.IsNullOrEmpty(exclude))
            {
                // Any exception while building the exclude list is discarded. The command is then
                // sent with whatever options were built up to that point.
                try
                {
                    // exclude is split with Program.delimiters, and each piece becomes
                    // --exclude='piece'; the single quotes keep the remote shell from expanding
                    // wildcards. Example: force "true" with pieces "a.log" and "tmp" gives
                    // "--delete  --exclude='a.log' --exclude='tmp' ". Because "--delete " is
                    // already present, the first piece takes the space-prefixed form, producing a
                    // double space that the shell ignores.
                    excludeStrings = exclude.Split(Program.delimiters);
                    
                    foreach (string excludeString in excludeStrings)
                    {
                        if (!string.IsNullOrEmpty(excludeConvertToString))
                        {
                            excludeConvertToString = excludeConvertToString + " --exclude='" + excludeString + "'";
                        }
                        else
                        {
                            excludeConvertToString = "--exclude='" + excludeString +"'";
                        }
                    }

                    // The trailing space separates the options from the extra parameters or the
                    // source path that follow.
                    excludeConvertToString = excludeConvertToString + " ";
                }
                catch (Exception)
                { 
                
                }
            }

            // Extra string ..
            if (!string.IsNullOrEmpty(extraParameters))
            {
                // Trimmed extras get one trailing space, so the command reads "rsync -azvv
                // <options><extras><source> <target>". Here -a is archive mode, -z compresses data
                // in transit and -vv raises verbosity.
                extraParameters = extraParameters.Trim() + " ";
            }

            // Variables
            returnCode = LinuxExec("rsync -azvv " + excludeConvertToString + extraParameters + source + " " + target, FastestOutput, "", remoteMachine, credential, ref returnValue, true);

            ////////////

            if (returnCode != 0)
            {
                // Any non-zero exit code returns false, and the same hint text is logged whatever
                // the code.
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxRsyncCopy Fail, return code " + returnCode + Environment.NewLine);
                    Program.logger.WriteLineError("Rsync may not be installed on remote server, do a sudo yum install knfs-utils or sudo zypper install nfs-client; " + Environment.NewLine + "- The account running the shell script via plink may not have the rights to do it" + Environment.NewLine + "but intalled, or you Linux user are not in the sudoers file, try instead using rsync_old sudo", returnCode);
                }

                return false;
            }

            // Only exit code 0 counts as success.
            return true;
        }




        /// <summary>
        /// Only Linux
        /// Updates the system packages of a CentOS or SUSE remote machine
        /// </summary>
        /// <param name="remoteMachine"></param>
        /// <param name="verbose"></param>
        /// <returns></returns>
        public static bool LinuxUpdateSystemPackages(string remoteMachine, string verbose, bool debug = true)
        {
            // Only remoteMachine is normalized here. verbose goes to Misc.isBool as received.
            remoteMachine = SetStringProperty(remoteMachine);
            ///////////////////////////////////////////

            string message = string.Empty; // Returned Message back from remote server stdout. Means a non error
            string commandString = string.Empty;
            string returnCreate = string.Empty;
            string returnValue = string.Empty;

            string distributorID = string.Empty;
            int returnCode = 0;
            string pakage = string.Empty;

            string successfulReturnMessage = string.Empty;
            string failedReturnMessage = string.Empty;
            string failedReturnMessageDebian = string.Empty;
            string failedReturnMessageDebian1 = string.Empty;

            string notExist = string.Empty;

            // Verbose
            bool verboseConBool = false; // Convert verbose to bolean. Later on for efficiency and type reconstruction

            // verbose matters only on success with debug on, where it decides whether the command
            // output is logged in dim text.
            if (Misc.isBool(verbose))
            {
                verboseConBool = Convert.ToBoolean(verbose);

            }

            if (debug)
            {
                Program.logger.WriteInfo("LinuxUpdateSystemPackages(" + remoteMachine + ")");
            }


            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxUpdateSystemPackages No Remote IP");
                    Program.logger.WriteLineError("Remote Linux IP address on the task file [" + Program.tasksFileName + "] was not found");
                }

                return false;
            }

            // The distribution is detected with the program-wide Program.credential, not a
            // parameter, and the update command later runs with the same credential.
            distributorID = LinuxGetDistributorID(remoteMachine, Program.credential);

            // Detection is a case-insensitive substring test on the distributor ID. "centos"
            // selects the yum update and "suse" the zypper update; if both appeared, the later
            // suse block wins. Any other distribution leaves commandString empty, and the method
            // returns false before running anything.
            if (distributorID.ToLower().Contains("centos"))
            {
                commandString = BasicYumUpdate;
                failedReturnMessage = NoPackagesMarkedForUpdateInCentOS;
            }

            if (distributorID.ToLower().Contains("suse"))
            {
                commandString = BasicZypperUpdate;
                failedReturnMessage = NoPackagesToDoInSuseSummary;
            }

            if (string.IsNullOrEmpty(commandString))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Cannot find the distributor from the remote machine");
                    Program.logger.WriteLineSystem("Use the getDistributor.remotecenter for troubleshooting");
                }

                return false;
            }


            // The command output lands in returnValue for the failure and verbose logs.
            returnCode = LinuxExec(commandString, FastestOutput, "", remoteMachine, Program.credential, ref returnValue);

            // Exit codes 0, -1 and -2 all count as success, and every other code counts as
            // failure.
            if (!((returnCode == -1 || returnCode == -2) || returnCode == 0))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxUpdateSystemPackages Failure");

                    if (!string.IsNullOrEmpty(returnValue))
                    {
                        // On failure, the output is searched for the distribution's "nothing to
                        // update" text. This only chooses which message is logged, because both
                        // paths return false.
                        if ((returnValue.ToLower().Contains(failedReturnMessage)))
                        {
                            Program.logger.WriteLineError("No need to update any security package on this server");
                            return false;
                        }
                        else
                        {
                            Program.logger.WriteLineError("System Packages Update Failure" + Environment.NewLine + returnValue);
                        }
                    }
                }

                // With debug off, or with empty output, a failure returns false without any detail
                // being logged.
                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen("LinuxUpdateSystemPackages OK");
                    if (!string.IsNullOrEmpty(returnValue))
                    {
                        if (verboseConBool)
                        {
                            Program.logger.WriteLineDim(returnValue);
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// only Linux
        /// Installs a Linux package 
        /// </summary>
        /// <param name="remoteMachine"></param>
        /// <param name="packageName"></param>
        /// <param name="verbose"></param>
        /// <param name="debug"></param>
        /// <returns></returns>
        public static bool LinuxInstallPackage(string remoteMachine, string packageName, string verbose, bool debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine);
            // packageName is normalized with the extra true argument, while verbose goes to
            // Misc.isBool as received, unlike in the remove method.
            packageName = SetStringProperty(packageName, true);
            ///////////////////////////////////////////

            string message = string.Empty; // Returned Message back from remote server stdout. Means a non error
            string commandString = string.Empty;
            string returnCreate = string.Empty;
            string returnValue = string.Empty;

            string distributorID = string.Empty;
            int returnCode = 0;

            string failedReturnMessage = string.Empty;
            string failedReturnMessageDebian = string.Empty;
            string failedReturnMessageDebian1 = string.Empty;

            string notExist = string.Empty;
            bool goodToGo = false;

            // Verbose
            bool verboseConBool = false; // Convert verbose to bolean. Later on for efficiency and type reconstruction

            if (Misc.isBool(verbose))
            {
                verboseConBool = Convert.ToBoolean(verbose);

            }

            if (debug)
            {
                Program.logger.WriteInfo("LinuxInstallPackage[" + packageName + "] for remoteMachine[ " + remoteMachine + "] method");
            }

            ////////////
            if (string.IsNullOrEmpty(packageName))
            {
                // The package name is checked before the remote machine, and both checks come
                // before any remote call.
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxInstallPackage No package Name found");
                    Program.logger.WriteLineError("package name for the rsync directory on the task line file of [" + Program.tasksFileName + "] was not found");
                }

                return false;
            }

            ////////////
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxInstallPackage No Remote IP");
                    Program.logger.WriteLineError("Remote Linux IP address on the task file [" + Program.tasksFileName + "] was not found");
                }

                return false;
            }

            // As in the update method, detection and installation both use Program.credential.
            distributorID = LinuxGetDistributorID(remoteMachine, Program.credential);

            // CentOS uses yum, and SUSE is matched on either "suse" or "sles". An ID that matched
            // both sets would use zypper, because that block runs second. Each branch sets the
            // command plus four markers that are used only to classify a failure's output.
            // Example: on CentOS, package "htop" gives BasicYumInstall + "htop -y", with markers
            // "Nothing to do" and "Package htop already".
            if (distributorID.ToLower().Contains("centos"))
            {
                goodToGo = true;

                commandString = BasicYumInstall+ packageName + " -y";

                notExist = "No package";
                failedReturnMessage = "Nothing to do";
                failedReturnMessageDebian = failedReturnMessage;
                failedReturnMessageDebian1 = "Package " + packageName + " already";
            }

            if (distributorID.ToLower().Contains("suse") || distributorID.ToLower().Contains("sles"))
            {
                goodToGo = true;

                commandString = BasicZypperInstall + packageName + " -y";

                notExist = "have no installation candidate";
                failedReturnMessage = "Installing: " + packageName + "-";
                failedReturnMessageDebian = "Nothing to do";
                failedReturnMessageDebian1 = "install " + packageName + " ";
            }

            // goodToGo is true only when one of the two distribution blocks ran.
            if (!goodToGo)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Cannot find the distributor from the remote machine");
                    Program.logger.WriteLineSystem("Use the getDistributor.remotecenter for troubleshooting");
                }

                return false;
            }

            returnCode = LinuxExec(commandString, FastestOutput, "", remoteMachine, Program.credential, ref returnValue);

            // The same rule as for updates applies: 0, -1 and -2 mean success.
            if (!((returnCode == -1 || returnCode == -2) || returnCode == 0))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxInstallPackage Failure");

                    if (!string.IsNullOrEmpty(returnValue))
                    {
                        // The failure checks are case-insensitive and all return false. If none of
                        // the three markers appears, a plain installation failure is logged. If
                        // one appears and the not-found text also appears, the package is reported
                        // missing from the repository. Otherwise it is reported as possibly
                        // installed already, together with the output.
                        if ((!returnValue.ToLower().Contains(failedReturnMessage.ToLower())) &&
                            (!returnValue.ToLower().Contains(failedReturnMessageDebian.ToLower())) &&
                                (!returnValue.ToLower().Contains(failedReturnMessageDebian1.ToLower())))
                        {
                            Program.logger.WriteLineError("Package[" + packageName + "] installation failed");
                            return false;
                        }
                        if (returnValue.ToLower().Contains(notExist.ToLower()))
                        {
                            Program.logger.WriteLineError("Package[" + packageName + "] installation failed, package does not exist in this distro repository");
                            return false;
                        }
                        Program.logger.WriteLineError("Package[" + packageName + "], maybe is already installed or just does not need to install due distro dupliation, verify the remote server to be sure"+ Environment.NewLine + returnValue);

                    }
                }

                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen("LinuxInstallPackage Success");
                    if (!string.IsNullOrEmpty(returnValue))
                    {
                        if (verboseConBool)
                        {
                            Program.logger.WriteLineDim(returnValue);
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Only Linux
        /// Removes a package
        /// </summary>
        /// <param name="remoteMachine"></param>
        /// <param name="packageName"></param>
        /// <param name="verbose"></param>
        /// <param name="debug"></param>
        /// <returns></returns>
        public static bool LinuxRemovePackage(string remoteMachine, string packageName, string verbose, bool debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine);
            packageName = SetStringProperty(packageName, true);
            // Unlike the install method, verbose is normalized here before Misc.isBool reads it.
            verbose = SetStringProperty(verbose, true);
            //////////////////////////

            string message = string.Empty; // Returned Message back from remote server stdout. Means a non error
            string commandString = string.Empty;
            string returnCreate = string.Empty;
            string returnValue = string.Empty;

            string distributorID = string.Empty;
            int returnCode = 0;
            string removeString = string.Empty;
            string notExist = string.Empty;
            string failedReturnMessage = string.Empty;
            string failedReturnMessageDebian = string.Empty;
            string failedReturnMessageDebian1 = string.Empty;


            // Verbose
            bool verboseConBool = false; // Convert verbose to bolean. Later on for efficiency and type reconstruction

            if (Misc.isBool(verbose))
            {
                verboseConBool = Convert.ToBoolean(verbose);

            }

            if (debug)
            {
                Program.logger.WriteInfo("LinuxRemovePackage[" + packageName + "] for Linux remote machine[ " + remoteMachine + "] method");
            }

            //////////////////////
            if (string.IsNullOrEmpty(packageName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxRemovePackage No package Name found");
                    Program.logger.WriteLineError("package name for the directory on the task line file of [" + Program.tasksFileName + "] was not found");
                }

                return false;
            }

            //////////////////////
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxRemovePackage No Remote IP");
                    Program.logger.WriteLineError("Remote Linux IP address on the task file [" + Program.tasksFileName + "] was not found");
                }

                return false;
            }

            distributorID = LinuxGetDistributorID(remoteMachine, Program.credential);

            // CentOS uses the yum remove command. The SUSE block below tests only for "suse" and,
            // unlike install, not for "sles". Both blocks set removeString to Remove, which is
            // checked third when classifying a failure.
            if (distributorID.ToLower().Contains("centos"))
            {
                commandString = BasicYumRemove + packageName + " -y";
                notExist = "No Match for argument";
                failedReturnMessage = "No Packages marked for removal";
                failedReturnMessageDebian = failedReturnMessage;
                failedReturnMessageDebian1 = "Erasing " + packageName + " ";
                removeString = Remove;
            }

            if (distributorID.ToLower().Contains("suse"))
            {
                commandString = BasicZypperRemove + packageName + " -y";
                notExist = "not found in package names";
                failedReturnMessage = "Removing: " + packageName + "-";
                failedReturnMessageDebian = "Nothing to do";
                failedReturnMessageDebian1 = "remove " + packageName + " ";

                removeString = Remove;
            }

            // An empty commandString means neither distribution test matched, and the method
            // returns false before contacting the machine again.
            if (string.IsNullOrEmpty(commandString))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Cannot find the distributor from the remote machine");
                    Program.logger.WriteLineSystem("Use the getDistributor.remotecenter for troubleshooting");
                }

                return false;
            }

                returnCode = LinuxExec(commandString, FastestOutput, "", remoteMachine, Program.credential, ref returnValue);

            // The success codes are 0, -1 and -2, as in the other package methods.
            if (!((returnCode == -1 || returnCode == -2) || returnCode == 0))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("LinuxRemovePackage Failure");

                    if (!string.IsNullOrEmpty(returnValue))
                    {
                        // The failure checks run in order, and every path returns false. With no
                        // marker present, the removal failed. With the not-found text present, the
                        // package is absent from the repository. With the Remove text present, it
                        // is reported as already removed. Anything else falls through to a generic
                        // message that includes the output.
                        if ((!returnValue.ToLower().Contains(failedReturnMessage.ToLower())) &&
                            (!returnValue.ToLower().Contains(failedReturnMessageDebian.ToLower())) &&
                                (!returnValue.ToLower().Contains(failedReturnMessageDebian1.ToLower())))
                        {
                            Program.logger.WriteLineError("Package on remove application[" + packageName + "] failed");
                            return false;
                        }
                        if (returnValue.ToLower().Contains(notExist.ToLower()))
                        {
                            Program.logger.WriteLineError("Package [" + packageName + "] failed, package does not exist in this distro repository");
                            return false;
                        }
                        if (returnValue.ToLower().Contains(removeString.ToLower()))
                        {
                            Program.logger.WriteLineError("Package[" + packageName + "], package already removed, nothing to do");
                            return false;
                        }
                        Program.logger.WriteLineError("Package[" + packageName + "], maybe is already installed or just does not need to install it due distro dupliaction, verify the remote server for it" + Environment.NewLine + returnValue);


                    }
                }

                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen("LinuxRemovePackage Success");
                    if (!string.IsNullOrEmpty(returnValue))
                    {
                        if (verboseConBool)
                        {
                            Program.logger.WriteLineDim(returnValue);
                        }
                    }
                }
                // Success returns true, and the output is logged only when both debug and verbose
                // are on.
                return true;
            }
        }
    }
}
