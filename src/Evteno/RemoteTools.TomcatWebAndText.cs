/*
 * Runs deployment-style steps on a target machine and reports each one as a pass or fail Boolean,
 * or a string for the key lookup. The steps are Tomcat manager calls, generic REST calls,
 * comparing two text files on Windows or Linux, unzipping an archive over WMI, search-and-replace
 * in a text file, and reading a key's value from a Linux text file. Each method first passes its
 * string arguments through SetStringProperty and then validates the returned values in a fixed
 * order, returning false at the first failed check. Output goes through the shared Program.logger:
 * a "Trying to ..." info message, then ": Success." or ": Fail." with details, and where a debug
 * flag exists it controls only this logging, never the return value.
 */
using System;
using System.Security;
using System.Net;
using Tools;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Requires a non-empty url, an action of list, start or stop in any letter case, and an
        /// artifact name, checked in that order; even "list" needs an artifact name. Success means
        /// Tools.Misc.SendRestCurl returned an empty string, and the response text it fills through
        /// the ref argument is logged in both outcomes.
        /// </summary>
        public static Boolean Tomcat(string url, string artifactName, string tomcatAction, string userName, string userPassword, System.Net.WebProxy proxyServer = null)
        {
            url = SetStringProperty(url, true);
            tomcatAction = SetStringProperty(tomcatAction, true);
            artifactName = SetStringProperty(artifactName, true);
            userName = SetStringProperty(userName, true);
            userPassword = SetStringProperty(userPassword, true);

            string outputMessage = string.Empty;
            string outputMessages = string.Empty;

            // The log line is written before validation, so a failed check still shows which
            // action and artifact were attempted; UppercaseFirst only affects how the action reads
            // in the log.
            if (!String.IsNullOrEmpty(artifactName))
            {
                Program.logger.WriteInfo("Trying to " + Tools.Misc.UppercaseFirst(tomcatAction.Trim()) + " " + artifactName + " using Tomcat Manager Rest API");
            }
            else
            {
                Program.logger.WriteInfo("Trying to " + Tools.Misc.UppercaseFirst(tomcatAction.Trim()) + " Tomcat Manager Rest API");
            }

            if (String.IsNullOrEmpty(url))
            {
                Program.logger.WriteLineRed(": Fail.");
                Program.logger.WriteLineError("Url is blank.", 1);
                return false;
            }

            // The comparison lowercases the action, so "Start", "START" and "start" are all
            // accepted, and the same lowercased value is placed into the request path below.
            if (string.IsNullOrEmpty(tomcatAction) || (!tomcatAction.ToLower().Equals("list") && !tomcatAction.ToLower().Equals("start") && !tomcatAction.ToLower().Equals("stop")))
            {
                Program.logger.WriteLineRed(": Fail.");
                Program.logger.WriteLineError("Action parameter of step is blank or not specified [ List, Start, Stop].", 1);
                return false;
            }

            if (String.IsNullOrEmpty(artifactName))
            {
                Program.logger.WriteLineRed(": Fail.");
                Program.logger.WriteLineError("Artifact name is blank.", 1);
                return false;
            }

            // Builds the Tomcat manager text API address from the base url; for example, base B,
            // action "Start" and artifact "app" give B/manager/text/start?path=/app. No method and
            // no timeout argument are passed.
            outputMessage = Tools.Misc.SendRestCurl(url + "/manager/text/" + tomcatAction.ToLower() + "?path=/" + artifactName, userName, userPassword, "", ref outputMessages, "", "", proxyServer);
            // An empty result from SendRestCurl is treated as success, and any non-empty result is
            // taken as the error text and logged after the response output.
            if (String.IsNullOrEmpty(outputMessage))
            {
                Program.logger.WriteLineGreen(": Success.");
                Program.logger.WriteLineDim(outputMessages);
                return true;
            }
            else
            {
                Program.logger.WriteLineRed(": Fail.");
                Program.logger.WriteLineDim(outputMessages);
                Program.logger.WriteLineError(outputMessage, 1);
                return false;
            }
        }

        /// <summary>
        /// Calls a web service once and returns true when SendRestCurl returns no error text. The
        /// method text is used both in the log line and as the request method argument, and a null
        /// or empty method is passed on unchanged.
        /// </summary>
        public static Boolean SendCurl(string url, string userName, string userPassword, string timeoutInSeconds, string method = null, System.Net.WebProxy proxyServer = null)
        {
            timeoutInSeconds = SetStringProperty(timeoutInSeconds, true);
            url = SetStringProperty(url, true);
            userName = SetStringProperty(userName, true);
            userPassword = SetStringProperty(userPassword, true);

            string outputMessage = string.Empty;
            string outputMessage2 = string.Empty;

            int timeout = 0;

            // The timeout stays 0 when timeoutInSeconds is blank or fails Tools.Misc.isNumber, and
            // that 0 is passed on to SendRestCurl as is; "30" becomes 30.
            if ((!String.IsNullOrEmpty(timeoutInSeconds)) && (Tools.Misc.isNumber(timeoutInSeconds)))
            {
                timeout = Convert.ToInt32(timeoutInSeconds);
            }

            if (!String.IsNullOrEmpty(method))
            {
                Program.logger.WriteInfo("Trying to " + method + " web service at " + url);
            }
            else
            {
                Program.logger.WriteInfo("Trying to call web service at " + url);
            }

            if (String.IsNullOrEmpty(url))
            {
                Program.logger.WriteLineRed(": Fail.");
                Program.logger.WriteLineError("Url is blank.", 1);
                return false;
            }

            // outputMessage2 receives the response text through the ref argument and is logged
            // only on success; on failure only the returned error text is logged.
            outputMessage = Tools.Misc.SendRestCurl(url, userName, userPassword, method, ref outputMessage2, "", "", proxyServer, timeout);
            if (String.IsNullOrEmpty(outputMessage))
            {
                Program.logger.WriteLineGreen(": Success.");
                Program.logger.WriteLineDim(outputMessage2);
                return true;

            }
            else
            {
                Program.logger.WriteLineRed(": Fail.");
                Program.logger.WriteLineError(outputMessage, 1);
                return false;
            }
        }

        /// <summary>
        /// Compares two text files on remoteMachine through IsFileExist and ReadTextFile. It
        /// returns true only when both files exist, both read as non-empty text and the texts
        /// differ; identical files are logged as success with a warning but return false, so
        /// callers get true only when a difference is found.
        /// </summary>
        public static Boolean DiffBetweenTwoFiles(string file1, string file2, string remoteMachine, System.Net.NetworkCredential credential, bool debug = true)
        {
            file1 = SetStringProperty(file1, true);
            file2 = SetStringProperty(file2, true);
            remoteMachine = SetStringProperty(remoteMachine);

            string file1Text = string.Empty;
            string file2Text = string.Empty;

            if (debug)
            {
                Program.logger.WriteInfo("Trying to look for difference between " + file1 + " and " + file2 + " file");
            }

            if (String.IsNullOrEmpty(file1))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File Name in  " + Program.tasksFileName + ".txt is blank.", 1);
                }
                return false;
            }

            // Each file's existence is checked right after its own blank check, so a blank file2
            // is reported only once file1 has been found.
            if (!IsFileExist(file1, remoteMachine, credential, "0", false, "0"))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File name " + file1 + " specified in  " + Program.tasksFileName + ".txt does not exist.", 1);
                }
                return false;
            }

            if (String.IsNullOrEmpty(file2))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File2 in  " + Program.tasksFileName + ".txt is blank.", 1);
                }
                return false;
            }

            if (!IsFileExist(file2, remoteMachine, credential, "0", false, "0"))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File name " + file2 + " specified in  " + Program.tasksFileName + ".txt does not exist.", 1);
                }
                return false;
            }

            // A file that reads back as an empty string fails the step, so two empty files are
            // never compared.
            file1Text = ReadTextFile(file1, remoteMachine, credential, false);
            if (String.IsNullOrEmpty(file1Text))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File1 " + file1 + " is empty or existing in the directory.", 1);
                }
                return false;
            }

            file2Text = ReadTextFile(file2, remoteMachine, credential, false);
            if (String.IsNullOrEmpty(file2Text))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File2 " + file2 + " is empty or existing in the directory.", 1);
                }
                return false;
            }

            // The comparison is an exact, case-sensitive string equality over the whole text,
            // including line endings.
            if (file1Text == file2Text)
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(": Success.");
                    Program.logger.WriteLineWarning("Files are identical.");
                }
                return false;
            }

            if (debug)
            {
                Program.logger.WriteLineGreen(": Success.");
                Program.logger.WriteLineInfo("Following are different lines in file for you.");
                // The printed "difference" is file2 with every occurrence of file1's whole text
                // removed: if file1 is "a\n" and file2 is "a\nb\n", it prints "b\n"; if file1 is
                // not contained in file2, all of file2 is printed.
                Program.logger.WriteLineDim(file2Text.Replace(file1Text, ""));
            }
            return true;
        }

        /// <summary>
        /// Extracts an archive on remoteMachine by running 7z.exe through Exec over WMI. It checks
        /// file name, target location and machine name for blanks, rejects embedded double quotes,
        /// opens a WMI connection if none exists yet, then maps the exit code to the result.
        /// </summary>
        public static Boolean UnZip(string fileName, string targetLocation, string quietMode, string remoteMachine, System.Net.NetworkCredential credential, bool debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine);
            quietMode = SetStringProperty(quietMode, true);
            fileName = SetStringProperty(fileName, true);
            targetLocation = SetStringProperty(targetLocation, true);

            string result = string.Empty;
            string errorMessage = string.Empty;

            int exitCode = 0;
            bool localWMIFlag = false;

            if (debug)
            {
                Program.logger.WriteInfo("Trying to unzip " + fileName + " zip file in " + targetLocation);
            }

            if (String.IsNullOrEmpty(fileName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File Name in  " + Program.tasksFileName + ".txt is blank.", 1);
                }
                return false;
            }

            if (String.IsNullOrEmpty(targetLocation))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("Target Location in  " + Program.tasksFileName + ".txt is blank.", 1);
                }
                return false;
            }

            if (String.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("Remote Machine in  " + Program.tasksFileName + ".txt is blank.", 1);
                }
                return false;
            }

            // Outer quotes are allowed because QuoteCommandLineArgument strips them, but a quote
            // inside the value is refused so each path stays a single argument once it is wrapped
            // in quotes.
            if (fileName.Trim('"').Contains("\"") || targetLocation.Trim('"').Contains("\""))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File Name or Target Location in  " + Program.tasksFileName + ".txt contains an invalid character '\"'.", 1);
                }
                return false;
            }

            // Only a null Tools.WMIConn.manScope triggers EnableWMI; an existing scope is reused
            // as it is, and the scope field is what gets passed to Exec below.
            if (Tools.WMIConn.manScope == null)
            {
                localWMIFlag = EnableWMI(false);
                if (!localWMIFlag)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed(": Fail.");
                        Program.logger.WriteLineError("Not able to establish WMI connection with " + remoteMachine + ".", 1);
                    }
                    return false;
                }

                if (debug)
                {
                    Program.logger.Write(".");
                }
            }

            if (debug)
            {
                Program.logger.Write(".");
            }

            // In the 7z command, x extracts with full paths, -y answers yes to prompts, -o must be
            // followed directly by the output folder with no space, and -- ends switch parsing so
            // a file name starting with '-' is not taken as a switch.
            exitCode = Exec("C:\\Windows\\System32\\7z.exe x -y -o" + QuoteCommandLineArgument(targetLocation) + " -- " + QuoteCommandLineArgument(fileName), "", "", "", "", "", "4", Method.NON_INTERACTIVE_PROC, Tools.WMIConn.manScope, remoteMachine, credential, "", ref result, false);
            // Exit code 1 is reported as a failure to run the command over WMI and 9 as a missing
            // archive; any other non-zero code reports the text Exec placed in result, and only 0
            // counts as success.
            if (exitCode == 1)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("Not able to execute unzip command on target machine '" + remoteMachine + "' through WMI.", 1);
                }
                return false;
            }
            else if (exitCode == 9)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File " + fileName + " does not exist in specified directory on target machine.", 1);
                }
                return false;
            }
            else if (exitCode != 0 && exitCode != 9)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("Unzip of " + fileName + " to " + targetLocation + " failed due to " + result + ".", 1);
                }
                return false;
            }

            if (debug)
            {
                Program.logger.WriteLineGreen(": Success.");
            }

            return true;
        }

        /// <summary>
        /// Strips any leading and trailing double quotes and wraps the value in exactly one pair,
        /// so "\"C:\\a b\"" and "C:\\a b" both become "\"C:\\a b\"".
        /// </summary>
        private static string QuoteCommandLineArgument(string value)
        {
            return "\"" + value.Trim('"') + "\"";
        }

        /// <summary>
        /// Same flow and result rules as DiffBetweenTwoFiles, but existence checks and reads go
        /// through LinuxIsFileExist and LinuxReadTextFile, so identical files again return false.
        /// </summary>
        public static Boolean LinuxDiffBetweenTwoFiles(string file1, string file2, string remoteMachine, System.Net.NetworkCredential credential, bool debug = true)
        {
            file1 = SetStringProperty(file1, true);
            file2 = SetStringProperty(file2, true);
            remoteMachine = SetStringProperty(remoteMachine);

            string file1Text = string.Empty;
            string file2Text = string.Empty;

            if (debug)
            {
                Program.logger.WriteInfo("Trying to look for difference between " + file1 + " and " + file2 + " file");
            }

            if (String.IsNullOrEmpty(file1))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File Name in  " + Program.tasksFileName + ".txt is blank.", 1);
                }
                return false;
            }

            // The argument order differs from the Windows IsFileExist call: both "0" values come
            // before the false flag here.
            if (!LinuxIsFileExist(file1, remoteMachine, credential, "0", "0", false))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File name " + file1 + " specified in  " + Program.tasksFileName + ".txt does not exist.", 1);
                }
                return false;
            }

            if (String.IsNullOrEmpty(file2))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File2 in  " + Program.tasksFileName + ".txt is blank.", 1);
                }
                return false;
            }

            if (!LinuxIsFileExist(file2, remoteMachine, credential, "0", "0", false))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File name " + file2 + " specified in  " + Program.tasksFileName + ".txt does not exist.", 1);
                }
                return false;
            }

            // Both files are read with ENCODER.ASCIIType, so the comparison and the printed
            // difference use the text as that read returns it.
            file1Text = LinuxReadTextFile(file1, ENCODER.ASCIIType, remoteMachine, credential, false);
            if (String.IsNullOrEmpty(file1Text))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File1 " + file1 + " is empty or existing in the directory.", 1);
                }
                return false;
            }

            file2Text = LinuxReadTextFile(file2, ENCODER.ASCIIType, remoteMachine, credential, false);
            if (String.IsNullOrEmpty(file2Text))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File2 " + file2 + " is empty or existing in the directory.", 1);
                }
                return false;
            }

            if (file1Text == file2Text)
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen(": Success.");
                    Program.logger.WriteLineWarning("Files are identical.");
                }
                return false;
            }

            if (debug)
            {
                Program.logger.WriteLineGreen(": Success.");
                Program.logger.WriteLineInfo("Following are different lines in file for you.");
                Program.logger.WriteLineDim(file2Text.Replace(file1Text, ""));
            }
            return true;
        }

        /// <summary>
        /// Replaces searchFor in a file on remoteMachine and writes the whole text back. The
        /// replacement is replaceWith, followed by the contents of the local file textFromFile when
        /// one is given. Either every occurrence is replaced or, when itemNumber is a non-zero
        /// number, only the occurrences on the Nth line that contains searchFor.
        /// </summary>
        public static Boolean SearchAndReplace(string file, string searchFor, string replaceWith, string itemNumber, string textFromFile, string remoteMachine, System.Net.NetworkCredential credential, bool debug = true)
        {
            bool replaceStatus = false;

            file = SetStringProperty(file);
            searchFor = SetStringProperty(searchFor, true);
            replaceWith = SetStringProperty(replaceWith, true);
            textFromFile = SetStringProperty(textFromFile, true);
            remoteMachine = SetStringProperty(remoteMachine);
            itemNumber = SetStringProperty(itemNumber, true);

            string textInFile = string.Empty;
            string replaceString = string.Empty;

            int targetedItem = 0;

            // A blank or non-numeric itemNumber leaves targetedItem at 0, which below selects
            // replace-all mode.
            if (Tools.Misc.isNumber(itemNumber))
            {
                targetedItem = (Convert.ToInt32(itemNumber));
            }

            if (debug)
            {
                string attributes = string.Empty;

                if (!String.IsNullOrEmpty(itemNumber) && targetedItem != 0)
                {
                    attributes = attributes + " for " + itemNumber;
                }

                if (!String.IsNullOrEmpty(textFromFile))
                {
                    if (!String.IsNullOrEmpty(replaceWith))
                    {
                        attributes = attributes + " with replace value " + replaceWith + " using file " + textFromFile;
                    }
                    else
                    {
                        attributes = attributes + " with file " + textFromFile;
                    }
                }
                else
                {
                    attributes = attributes + " with replaceValue " + replaceWith;
                }

                Program.logger.WriteInfo("Trying to search " + searchFor + attributes + " in " + file + " file");
            }

            if (String.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File Name in  " + Program.tasksFileName + ".txt is blank.", 1);
                }
                return false;
            }

            if (String.IsNullOrEmpty(searchFor))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("String to search for in  " + Program.tasksFileName + ".txt is blank.", 1);
                }
                return false;
            }

            // Only a null replacement fails; the step that follows turns an empty replacement into
            // string.Empty, so an empty replaceWith deletes every match.
            if (replaceWith == null)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("String to replace with in  " + Program.tasksFileName + ".txt is blank.", 1);
                }
                return false;
            }

            if (String.IsNullOrEmpty(replaceWith))
            {
                replaceWith = string.Empty;
            }

            string text = string.Empty;
            // textFromFile is opened with StreamReader on the machine running this code, not
            // through remoteMachine and credential; a newline is appended to its contents before
            // they are added after replaceWith.
            if (!String.IsNullOrEmpty(textFromFile))
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(textFromFile);
                try
                {
                    text = text + reader.ReadToEnd() + System.Environment.NewLine;
                }
                finally
                {
                    if (reader != null)
                    {
                        ((IDisposable)reader).Dispose();
                    }
                }
                if (!String.IsNullOrEmpty(text))
                {
                    replaceWith = replaceWith + text;
                }
            }

            // The target file is read through ReadTextFile with logging off, so an unreadable file
            // and an empty file both end in the same "File is empty" failure.
            textInFile = ReadTextFile(file, remoteMachine, credential, false);

            if (String.IsNullOrEmpty(textInFile))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File is empty. File name is " + file + ".", 1);
                }
                return false;
            }

            // The presence check accepts either the literal searchFor or its HTML-decoded form,
            // but the replacement steps below match only the literal searchFor.
            if (!textInFile.Contains(searchFor) && !textInFile.Contains(Misc.HtmlDecode(searchFor)))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("String to replace " + searchFor + " is no present in " + file + " file.", 1);
                }
                return false;
            }

            replaceString = string.Empty;
            // In replace-all mode, replaceStatus records whether the literal searchFor occurs at
            // all; when only the HTML-decoded form is present, the step fails at the check below.
            if (String.IsNullOrEmpty(itemNumber) || targetedItem == 0)
            {
                replaceString = textInFile.Replace(searchFor, replaceWith);
                replaceStatus = textInFile.Contains(searchFor);
            }
            else
            {
                // Item mode counts matching lines, not individual matches. For lines "a=1", "b"
                // and "a=2 a=3" with searchFor "a=" and itemNumber "2", the second matching line
                // is the third line, and both "a=" in it are replaced.
                string[] allLines = textInFile.Split('\n');
                if (allLines.Length == 0)
                {
                    replaceString = textInFile.Replace(searchFor, replaceWith);
                }
                int currentRCount = 0;
                string currentString = string.Empty;
                foreach (string eachLine in allLines)
                {
                    currentString = eachLine;
                    if (currentString.Contains(searchFor))
                    {
                        currentRCount++;
                        if (currentRCount == targetedItem)
                        {
                            currentString = eachLine.Replace(searchFor, replaceWith);
                            replaceStatus = true;
                        }
                    }
                    // Every line is rejoined with "\n", including the last, so in item mode the
                    // written text ends with one newline more than the split input had.
                    replaceString = replaceString + currentString + "\n";
                }
            }

            // In item mode this fails when itemNumber is larger than the number of lines
            // containing searchFor, because replaceStatus is then never set.
            if (!replaceStatus)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("String to replace " + searchFor + " at position  " + targetedItem + " is not present in " + file + " file.", 1);
                }
                return false;
            }

            // The rebuilt text overwrites the whole file as UTF8, and replaceStatus is reused to
            // hold the write result.
            replaceStatus = WriteTextFile(file, replaceString, "Overwrite", "UTF8", "", "0",
                remoteMachine, credential, false);
            if (!replaceStatus)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("String to replace " + searchFor + " is not present in " + file + " file.", 1);
                }
                return false;
            }

            if (debug)
            {
                Program.logger.WriteLineGreen(": Success.");
            }

            return true;
        }

        /// <summary>
        /// Reads a Linux text file and returns the value for keyName through
        /// Tools.Misc.GetValueFromString, using "=" as the separator. Failures return an empty
        /// string; errorMessage is set only when the key text is missing from the file.
        /// </summary>
        public static string LinuxGetValueFromTextFile(string file, string keyName, string largeSize, string remoteMachine, System.Net.NetworkCredential credential, ref string errorMessage, bool debug = true)
        {
            largeSize = SetStringProperty(largeSize, true);
            file = SetStringProperty(file, true);
            keyName = SetStringProperty(keyName, true);

            string result = string.Empty;
            string textInFile = string.Empty;

            // The file is read before keyName is checked, so an empty keyName still costs one read
            // and then returns "" with no log.
            textInFile = LinuxReadTextFile(file, largeSize, remoteMachine, credential, debug);
            // An empty read is retried once, and only when a key is requested; a second empty
            // result falls through to the "is Empty" failure.
            if (string.IsNullOrEmpty(textInFile) && !string.IsNullOrEmpty(keyName))
            {
                Program.logger.WriteLineWarning("Text in file " + file + " is empty retrying");
                textInFile = LinuxReadTextFile(file, largeSize, remoteMachine, credential, debug);
            }

            if (!string.IsNullOrEmpty(keyName))
            {
                if (debug)
                {
                    Program.logger.WriteInfo("Trying to get info for " + keyName + " from file");
                }
            }
            else
            {
                return "";
            }

            if (string.IsNullOrEmpty(textInFile))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError("File " + file + " is Empty.", 1);
                }
                return "";
            }

            // Contains is a plain substring test, so a key that appears anywhere in the file, even
            // inside another key's name or value, passes this check.
            if (!String.IsNullOrEmpty(keyName) && !textInFile.Contains(keyName))
            {
                errorMessage = "File does not have value for [" + keyName + "] specified into " + file + " file.";
                if (debug)
                {
                    Program.logger.WriteLineRed(": Fail.");
                    Program.logger.WriteLineError(errorMessage, 1);
                }
                return "";
            }

            // A key that is found but gives no value returns "" with a success log and a warning,
            // which callers cannot tell apart from the failure cases without errorMessage.
            result = Tools.Misc.GetValueFromString(textInFile, keyName, "=", true);
            if (debug)
            {
                Program.logger.WriteLineGreen(": Success.");
                if (string.IsNullOrEmpty(result))
                {
                    Program.logger.WriteLineWarning("No valid result found");
                }
            }
            return result;
        }
    }
}
