/*
 * Writes, reads and edits text files on a Linux host and sets service startup types there. It uses
 * a Chilkat SFTP session kept in the class-level sftp field, and runs remote commands through
 * LinuxExec. LinuxWriteTextFile can first call LinuxReadTextFile to skip text the file already
 * holds. It then opens the file in a mode chosen from its flag strings, writes UTF-8 text ending
 * in a newline and closes the handle. LinuxReadTextFile reads the whole file over SFTP, or for
 * large files copies it to a local temporary file and reads that. The methods report failure by
 * returning false or an empty string and log only when debug is true; the SFTP paths reconnect the
 * shared session when it reports disconnected or an open returns null.
 */
using System;
using System.Management;
using System.Net;
using System.IO;
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.IO;
using Amazon.S3.Model;
using System.Security.Cryptography;



namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Writes text to a remote file and returns true on success, or without writing when
        /// textOverwrite is false and the file already contains the text. The flag strings each
        /// default to true when isBool rejects them, so by default the file is opened in append
        /// mode and no duplicate check runs. errorMessage is assigned only on the duplicate path
        /// and on some failure paths; on success it keeps whatever the caller passed in.
        /// </summary>
        public static bool LinuxWriteTextFile(string file, string text, string overwrite, string append, string textOverwrite, 
                                              string remoteMachine, ref string errorMessage, NetworkCredential credential, bool debug = true)
        {
            bool wasSuccessfull = false;
            remoteMachine = Evteno.RemoteTools.SetStringProperty(remoteMachine, false);
            text = Evteno.RemoteTools.SetStringProperty(text, true);
            file = Evteno.RemoteTools.SetStringProperty(file, true);
            overwrite = Evteno.RemoteTools.SetStringProperty(overwrite, true);
            append = Evteno.RemoteTools.SetStringProperty(append, true);
            // Holds the server message pulled out of sftp.LastErrorText after a failed open or
            // write; it is lower-cased whenever it is compared against the resource error strings.
            string theError = string.Empty;
            // The three flags start as true and change only when the matching string passes
            // isBool, e.g. append "false" gives append1 false, while a string isBool rejects
            // leaves it true.
            bool overwriteBoolValue = true;
            bool append1 = true;
            bool textOverwrite1 = true;
            // Only a starting value: the step before the write replaces it with LinuxNewLine or an
            // empty string on every path.
            string endWithCarriage = Evteno.StringResources.WindowsCRLF;
            if (Tools.Misc.isBool(textOverwrite) == true) { textOverwrite1 = Convert.ToBoolean(textOverwrite); }
            if (Tools.Misc.isBool(append) == true) { append1 = Convert.ToBoolean(append); }
            if (Tools.Misc.isBool(overwrite) == true) { overwriteBoolValue = Convert.ToBoolean(overwrite); }
            // The log label depends only on append1, so a call with append false reports REWRITE
            // even when overwrite is also false.
            if (debug == true) 
            { 
                if (append1 == true) 
                { 
                       Program.logger.WriteInfo(" - WRITE LINUX TEXT FILE: '" + file + "' (APPEND)");
                }
                else
                {
                       Program.logger.WriteInfo(" - WRITE LINUX TEXT FILE: '" + file + "' (REWRITE)");
                }
            }
            // Validation runs after the log line, so a missing file name still produces the WRITE
            // header before the failure message.
            if (string.IsNullOrEmpty(file))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" A 'file' to write to was not given in '" + Program.tasksFileName + "'", 1);
                }
                return false;                
            }
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" A remote machine to run on was not given in '" + Program.tasksFileName + "'", 1);
                }
                return false;
            }



			// Reconnects only when the shared session reports it is not connected; the new session
			// is built from Program's host, user name, password and private key, not from the
			// remoteMachine and credential parameters.
			if (sftp.IsConnected == false)
			{
				// The object created here is replaced right away by the session SFtpConnect
				// returns.
				sftp = new Chilkat.SFtp();
				sftp = Evteno.RemoteTools.SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey);
				// The timeouts are set on the new session after it connects, so they govern the
				// operations that follow on it.
				sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
				sftp.IdleTimeoutMs = Program.linuxConnectTimeoutMs;
			}




            // The open type is picked by precedence. It starts as the plain write type, becomes
            // the existing-file type when overwrite is true, and then becomes the append type when
            // append is true. For example, overwrite true with append true ends on the append
            // type, and both false keep the plain write type.
            string openFileType = Evteno.StringResources.OpenTypeForWriteTextFile;
            if (overwriteBoolValue == true) 
            {
                openFileType = Evteno.StringResources.OpenTypeForWriteTextFileExisting;
            }
            if (append1 == true) 
            {
                openFileType = Evteno.StringResources.OpenTypeForWriteTextFileAppend;
            }
            // Duplicate check: when textOverwrite is false, the current file contents are read
            // first and the write is skipped if they already contain the text.
            if (textOverwrite1 == false)
            {
                // Read with NoLargeSize and debug false, so nothing is logged; a failed read and
                // an empty file both return an empty string and let the write go ahead.
                string fileText = Evteno.RemoteTools.LinuxReadTextFile(file, Evteno.StringResources.NoLargeSize, remoteMachine, credential, false);
                if (string.IsNullOrEmpty(fileText) == false)
                {
                    // A plain case-sensitive substring test, so text "port=80" counts as present
                    // in a file holding "port=8080".
                    if (fileText.Contains(text) == true)
                    {
                        errorMessage = " The text '" + text + "' already exists in the file '" + file + "'";
                        if (debug == true) 
                        {
                            Program.logger.WriteLineGreen(" Success: ");
                            Program.logger.WriteLineWarning(errorMessage);
                        }
                        // Returns success without opening the file; the notice is left in
                        // errorMessage and logged as a warning.
                        return true;
                    }
                }
            }
            // First open attempt, using the access value for the whole file and the open type
            // chosen above.
            string sftpFile = sftp.OpenFile(file, Evteno.StringResources.OpenWholeFileExtraParameter, openFileType);
            // A null handle triggers one reconnect and a second attempt, this time with the access
            // value for a file that may not exist.
            if (sftpFile == null)
            {
                sftp = new Chilkat.SFtp();
                sftp = Evteno.RemoteTools.SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey);
                sftpFile = sftp.OpenFile(file, Evteno.StringResources.OpenReadTypeForFileNonExisting, openFileType);
            }
            if (sftpFile == null)
            {
                // Takes the server's message, delimited in LastErrorText by 'failed with the
                // message: "' and a closing quote followed by CRLF, so it can be matched against
                // known error strings.
                theError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "failed with the message: \"", "\"\r\n", true);
                // When the server reports the file is missing, a third open is made with the
                // create-capable type, and theError is refreshed from that attempt's
                // LastErrorText.
                if (theError.ToLower() == Evteno.StringResources.FailedToOpenFileReasonNonExistingFile)
                {
                    openFileType = Evteno.StringResources.WriteTextFileDirectoryNonExistentOpenType;
                    sftpFile = sftp.OpenFile(file, Evteno.StringResources.WriteTextFileNonExistingCommand, openFileType);
                    theError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "failed with the message: \"", "\"\r\n", true);
                }
                // A path-creation error ends the call here, with a directory-not-found message
                // assembled from three resource parts around the file name and server text.
                if (theError.ToLower() == Evteno.StringResources.CannotCreatePathError)
                {
                    errorMessage = Evteno.StringResources.LinuxDirectoryNotFoundPart1 + file + Evteno.StringResources.LinuxDirectoryNotFoundPart2 + theError + Evteno.StringResources.LinuxDirectoryNotFoundPart3;
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed(" Failed: ");
                        Program.logger.WriteLineError(errorMessage, 1);
                    }
                    return false;
                }
            }
            // Any handle still null picks its message this way: a does-not-exist error gets a
            // fixed sentence naming the file, any other extracted message is used as is, and an
            // empty extraction falls back to the full LastErrorText.
            if (sftpFile == null) 
            {
                if (theError.ToLower() != Evteno.StringResources.CannotCreatePathError)
                {
                    if (string.IsNullOrEmpty(theError) == false)
                    {
                        if (theError.ToLower() == Evteno.StringResources.FileDoesNotExistError)
                        {
                            errorMessage = " The file '" + file + "' does not exist and could not be created";
                        }
                        else
                        {
                            errorMessage = theError;
                        }
                    }
                    else
                    {
                        errorMessage = sftp.LastErrorText;
                    }                    
                }
                else
                {
                    errorMessage = " The directory path given for the file '" + file + "' was not found";
                }
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(errorMessage, 1);
                }
                return false;
            }
            // Makes the written text end in exactly one line break. "a=1\n" is written unchanged,
            // while "a=1" gets LinuxNewLine appended. Empty text makes text[-1] throw
            // IndexOutOfRangeException, which the catch turns into writing just the newline.
            try
            {
                if (text[text.Length - 1] == '\n')
                {
                    endWithCarriage = string.Empty;
                }
                else
                {
                    endWithCarriage = Evteno.StringResources.LinuxNewLine;
                }
            }
            catch (Exception)
            {
                endWithCarriage = Evteno.StringResources.LinuxNewLine;
            }
            // The text and its line ending are sent as UTF-8 to the handle opened above, in
            // whichever open mode was chosen.
            wasSuccessfull = sftp.WriteFileText(sftpFile, "utf-8", text + endWithCarriage);
            if (wasSuccessfull == false)
            {
                theError = Tools.Misc.GetValueFromString(sftp.LastErrorText, "failed with the message: \"", "\"\r\n", true);
                // When the extracted message equals the NullError resource, errorMessage is not
                // assigned and keeps the caller's value; otherwise the extracted text is used, or
                // the full LastErrorText when extraction yields nothing.
                if (theError.ToLower() != Evteno.StringResources.NullError)
                {
                    if (string.IsNullOrEmpty(theError) == false)
                    {
                        errorMessage = theError;
                    }
                    else
                    {
                        errorMessage = sftp.LastErrorText;
                    }
                }
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(errorMessage, 1);
                }
                return false;
            }
            // Closes the handle only after a successful write; exceptions from the close are
            // ignored, so a close problem does not turn a completed write into a failure.
            try
            {
                sftp.CloseHandle(sftpFile);
            }
            catch (Exception) { }

            if (debug == true) { Program.logger.WriteLineGreen(Evteno.StringResources.SuccessLabel); }
            return true;
        }



        /// <summary>
        /// Returns the file's text, or an empty string on every failure, so a caller cannot tell an
        /// empty file from a failed read. largeSize is a boolean string: when true, the file is
        /// copied to a local temporary file and read from disk; otherwise it is read in one call
        /// over the shared SFTP session.
        /// </summary>
        public static string LinuxReadTextFile(string file, string largeSize, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            remoteMachine = Evteno.RemoteTools.SetStringProperty(remoteMachine, false);
            file = Evteno.RemoteTools.SetStringProperty(file, true);
            string results = string.Empty;
            // Reused for two results: whether the local copy succeeded in the large-file path, and
            // the CloseHandle result in the SFTP path.
            bool appendedToFile = false;
            string contents = string.Empty;
            string randomFilePath = string.Empty;
            string errorMessage = string.Empty;
            largeSize = Evteno.RemoteTools.SetStringProperty(largeSize, true);
            bool doLargeFile = false;
            // Large-file mode stays off unless isBool accepts the string and it converts to true.
            if (Tools.Misc.isBool(largeSize) == true)
            {
                doLargeFile = Convert.ToBoolean(largeSize);
            }
            if (doLargeFile == true)
            {
                if (debug == true)
                {
                    Program.logger.WriteLineInfo(" - READ LINUX TEXT FROM LARGE FILE");
                    Program.logger.WriteInfo("   File: '" + file + "'");
                }
                if (string.IsNullOrEmpty(file))
                {
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed(" Failed: ");
                        Program.logger.WriteLineError(" A 'file' to read from was not given in '" + Program.tasksFileName + "'", 1);
                    }
                    return "";
                }
                if (string.IsNullOrEmpty(remoteMachine))
                {
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed(" Failed: ");
                        Program.logger.WriteLineError(" A remote machine to run on was not given in '" + Program.tasksFileName + "'", 1);
                    }
                    return "";
                }                
                // The temporary name is built from a fresh random key plus a fixed prefix and
                // extension, so each large read gets its own local file; errorMessage is passed by
                // ref here and then reused by the copy call.
                string tempFileName = Evteno.StringResources.DotSlash + Tools.Misc.GenerateRandomKey(ref errorMessage) + Evteno.StringResources.DemoFileExtension; 
                // The copy runs with debug false; on failure, the errorMessage it filled is the
                // only detail logged.
                appendedToFile = Evteno.RemoteTools.LinuxCopyRemoteFileToLocal(file, tempFileName, Evteno.StringResources.OverwriiteFileChoice, remoteMachine, ref errorMessage, false);                
                if (appendedToFile == false)
                {
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed(" Failed: ");
                        Program.logger.WriteLineError(" " + errorMessage, 1);
                    }
                    return "";
                }
                else
                {
                    try
                    {
                        // File.ReadAllText detects a byte order mark and otherwise decodes as
                        // UTF-8; after reading, the code pauses through Tools.Misc.Pause and
                        // deletes the temporary file, ignoring any delete failure.
                        contents = System.IO.File.ReadAllText(tempFileName);
                        try
                        {
                            Tools.Misc.Pause("2", false);
                            File.Delete(tempFileName);
                        }
                        catch (Exception) { }
                    }
                    catch (Exception e)
                    {                        
                        // When the local read throws, the method returns an empty string and the
                        // delete is never reached, so the temporary file stays on disk.
                        if (debug == true)
                        {
                            Program.logger.WriteLineRed(" Failed: ");
                            Program.logger.WriteLineError(" " + e.Message, 1);
                        }
                        return "";
                    }
                    if (debug == true)
                    {
                        Program.logger.WriteLineGreen(" Success: ");
                    }
                    return contents;
                }
            }
            else
            {
                if (debug == true)
                {
                    Program.logger.WriteInfo(" - READ LINUX TEXT:  '" + file + "'");
                }
                if (string.IsNullOrEmpty(file))
                {
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed(" Failed: ");
                        Program.logger.WriteLineError(" A 'file' to read from was not given in '" + Program.tasksFileName + "'", 1);
                    }
                    return "";
                }
                if (string.IsNullOrEmpty(remoteMachine))
                {
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed(" Failed: ");
                        Program.logger.WriteLineError(" A remote machine to run on was not given in '" + Program.tasksFileName + "'", 1);
                    }
                    return "";
                }
                // Same reconnect rule as in the write path: only when the shared session reports
                // it is disconnected, using Program's connection settings.
                if (sftp.IsConnected == false)
                {
                    sftp = new Chilkat.SFtp();
                    sftp = Evteno.RemoteTools.SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey);
                    sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
                    sftp.IdleTimeoutMs = Program.linuxConnectTimeoutMs;
                }
                // Opens for reading; a null handle leads to one reconnect and a retry with the
                // access value for a possibly missing file.
                string sftpFile = sftp.OpenFile(file, Evteno.StringResources.OpenWholeFileExtraParameter, Evteno.StringResources.OpenTypeForRead);
                if (sftpFile == null)
                {
                    sftp = new Chilkat.SFtp();
                    sftp = Evteno.RemoteTools.SFtpConnect(Program.remoteMachine, Program.credential.UserName, Program.credential.Password, Program.privateKey);
                    sftpFile = sftp.OpenFile(file, Evteno.StringResources.OpenReadTypeForFileNonExisting, Evteno.StringResources.OpenTypeForRead);
                }
                if (sftpFile == null)
                {
                    if (debug == true)
                    {
                        // The logged message is chosen in this order: the extracted server
                        // message, then the full LastErrorText when Program.debug is set, and
                        // otherwise a generic does-not-exist sentence. Nothing is logged when the
                        // debug parameter is false.
                        string errorReadingTextFile = Tools.Misc.GetValueFromString(sftp.LastErrorText,
                                                                                    "failed with the message: \"",
                                                                                    "\"\r\n", true);
                        
                        if (string.IsNullOrEmpty(errorReadingTextFile) == false)
                        {
                            Program.logger.WriteLineRed(" Failed: ");
                            Program.logger.WriteLineError(errorReadingTextFile, 1);
                        }
                        else
                        {
                            if (Program.debug == true)
                            {
                                Program.logger.WriteLineRed(" Failed: ");
                                Program.logger.WriteLineError(sftp.LastErrorText, 1);
                            }
                            else
                            {
                                Program.logger.WriteLineRed(" Failed: ");
                                Program.logger.WriteLineError(" The file '" + file + "' does not exist", 1);
                            }
                        }
                    }
                    return "";
                }
                bool getSize64 = false;
                // isServerHandle true tells Chilkat that sftpFile is an open handle rather than a
                // remote path.
                bool isServerHandle = true;
                long fileSize = sftp.GetFileSize32(sftpFile, getSize64, isServerHandle);
                // A negative size means the size query failed; LastErrorText is logged and the
                // empty result returned.
                if (fileSize < 0)
                {
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed(" Failed: ");
                        Program.logger.WriteLineError(sftp.LastErrorText, 1);
                    }
                    return "";
                }
                string charset = Evteno.StringResources.ReadTextTextCharSet;
                int morebytes = 0;                                
                sftp.ClearAccumulateBuffer();                
                // Reads from offset 0 for the full reported size and decodes with the
                // ReadTextTextCharSet charset; for example, a 1200-byte file is read as 1200 bytes
                // starting at byte 0. A null result means the read failed.
                contents = sftp.ReadFileText32(sftpFile, morebytes, Convert.ToInt32(fileSize), charset);
                if (contents == null)
                {
                    if (debug == true)
                    {
                        // LastErrorText is lower-cased before it is searched for the session-died
                        // text, and that case gets a hint to restart the agent instead of the raw
                        // error dump.
                        if (sftp.LastErrorText.ToLower().Contains(Evteno.StringResources.SessionHasDieError))
                        {
                            Program.logger.WriteLineRed(" Failed: ");
                            Program.logger.WriteLineError(Evteno.StringResources.SessionHasDieError + ". Please restart the agent!", 1);
                        }
                        else
                        {
                            Program.logger.WriteLineRed(" Failed: ");
                            Program.logger.WriteLineError(" Linux Error:" + Environment.NewLine + sftp.LastErrorText, 1);
                        }
                    }
                    return "";
                }
                if (debug == true)
                {
                    Program.logger.WriteLineGreen(Evteno.StringResources.SuccessLabel);
                }
                results = contents;
                // The handle is closed after the contents are captured; the close result does not
                // affect what is returned.
                appendedToFile = sftp.CloseHandle(sftpFile);
                return results;
            }
        }



        /// <summary>
        /// Sets a Linux service's startup type by running the startup-change command under sudo
        /// through LinuxExec, with the service name shell-quoted. Returns true for exit codes 0 and
        /// -2 and false otherwise, including for missing arguments.
        /// </summary>
        public static bool LinuxSetServiceStartupType(string serviceName, string type, string remoteMachine, NetworkCredential credential, bool debug = true)
        {
            serviceName = Evteno.RemoteTools.SetStringProperty(serviceName, true);
            type = Evteno.RemoteTools.SetStringProperty(type, false);
            string commandText1 = string.Empty;
            string commandText2 = string.Empty;            
            string theResult = string.Empty;
            int errorLevel = 0;            
            // type is lower-cased before it is compared. Automatic and automatic-delayed both map
            // to the same automatic pair, and manual maps to the manual pair. commandText1 is the
            // label used in logs, and commandText2 is the argument appended to the command.
            if (type.ToLower() == Evteno.StringResources.StartupTypeAutomatic || type.ToLower() == Evteno.StringResources.StartupTypeAutomaticDelayed)
            {
                commandText1 = Evteno.StringResources.StartupTypeAutomatic;
                commandText2 = Evteno.StringResources.StartupTypeAutomaticTeamviewer;
            }
            if (type.ToLower() == Evteno.StringResources.StartupTypeManual)
            {
                commandText1 = Evteno.StringResources.StartupTypeManual;
                commandText2 = Evteno.StringResources.StartupTypeManualTeamviewer;
            }
            if (string.IsNullOrEmpty(commandText1))
            {
                if (debug == true)
                {                    
                    Program.logger.WriteLineError(" The startup type of '" + type + "' is not valid", 1);
                }  
            }            
            // The log line shows commandText1, the mapped type, rather than the string the caller
            // passed.
            if (debug == true)
            {
                Program.logger.WriteInfo(Evteno.StringResources.SetLinuxServiceStartupTypeLabel + " '" + serviceName + "' - Setting Startup type to '" + commandText1 + "'");
            }
            if (string.IsNullOrEmpty(type))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" A 'type' to set the service to was not given in '" + Program.tasksFileName + "'", 1);
                }
                return false;
            }            
            if (string.IsNullOrEmpty(serviceName))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" A 'serviceName' to set the service startup type of was not given in '" + Program.tasksFileName + "'", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" A remote machine to run on was not given in '" + Program.tasksFileName + "'", 1);
                }
                return false;
            }
            // The command is the resource prefix, then the quoted service name, a space and
            // commandText2. Output goes into theResult, and LinuxExec runs with debug false, so
            // only this method logs.
            errorLevel = Evteno.RemoteTools.LinuxExec(Evteno.StringResources.LinuxChangeStartupTypeCommand + QuoteShellArgument(serviceName) + " " + commandText2, Evteno.StringResources.ExecSudo, "", remoteMachine, credential, ref theResult, false);
            // Exit code 1 fails with the command output attached, 0 and -2 count as success, and
            // any other code fails with the code shown, e.g. 5 is logged as "(5)".
            if (errorLevel == 1)
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" Could not change the startup type of the service: " + serviceName + " to " + type + " Error Text: " + theResult, 1);                    
                }
                return false;
            }
            if (errorLevel == 0 || errorLevel == -2)
            {
                if (debug == true)
                {
                    Program.logger.WriteLineGreen(" Success: ");
                }
                return true;
            }
            else
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" Could not change the startup type of the service: " + serviceName + " to " + type + " (" + errorLevel + ")", 1);
                }
                return false;
            }            
        }




        /// <summary>
        /// Runs a remote search-and-replace command over one file or a path pattern. The search and
        /// replace texts are either cleaned with CleanRegexString or have '/' swapped for resource
        /// replacements. Returns true when LinuxExec ends with 0, -1 or -2.
        /// </summary>
        public static bool LinuxSearchAndReplace(string file, string path, string searchFor, string replaceWith,
                                                string itemNumber, string textFromFile, string cleanRegexTextEnabled, string remoteMachine,
                                                NetworkCredential credential, bool debug = true)
        {
            bool wasSuccessful = false;
            file = Evteno.RemoteTools.SetStringProperty(file, true);
            path = Evteno.RemoteTools.SetStringProperty(path, true);
            searchFor = Evteno.RemoteTools.SetStringProperty(searchFor, true);
            replaceWith = Evteno.RemoteTools.SetStringProperty(replaceWith, true);
            textFromFile = Evteno.RemoteTools.SetStringProperty(textFromFile, true);
            itemNumber = Evteno.RemoteTools.SetStringProperty(itemNumber, true);
            remoteMachine = Evteno.RemoteTools.SetStringProperty(remoteMachine, false);
            cleanRegexTextEnabled = Evteno.RemoteTools.SetStringProperty(cleanRegexTextEnabled, false);
            bool removeRegexText = true;
            string remoteExecResults = string.Empty;
            string infoStatement = string.Empty;
            int replaceItemNumber = 0;
            int errorLevel = 0;
            // The '/'-swapped versions are computed before any validation; they are used only when
            // regex cleaning is turned off. The command joins the search and replace texts with
            // '/'.
            string newSearchFor = searchFor.Replace("/", Evteno.StringResources.ToForwardSlashReplacement);
            string newReplaceWith = replaceWith?.Replace("/", Evteno.StringResources.ToForwardSlashReplacement1);
            string seperator = string.Empty;
            string infoStatement1 = string.Empty;
            if (string.IsNullOrEmpty(path) == false)
            {
                if (path.Contains("*") == false) 
                { 
                    path = path + Evteno.StringResources.LinuxDirectorySeperator; 
                }
                // From here on, logs and the command use the path value in place of any file
                // argument.
                file = path;
            }
            if (Tools.Misc.isBool(cleanRegexTextEnabled) == true)
            {
                removeRegexText = Convert.ToBoolean(cleanRegexTextEnabled);
            }
            // replaceItemNumber stays 0 unless itemNumber passes isNumber, and it is used only to
            // decide whether the item number appears in the log text.
            if (Tools.Misc.isNumber(itemNumber) == true)
            {
                replaceItemNumber = Convert.ToInt32(itemNumber);
            }
            // Builds the description for the log only. textFromFile appears in this text and in
            // the local existence check below, and nowhere else in this method.
            if (debug == true)
            {
                if (string.IsNullOrEmpty(path) == false)
                {
                    if (string.IsNullOrEmpty(textFromFile) == false)
                    {
                        if (string.IsNullOrEmpty(replaceWith) == false)
                        {
                            infoStatement1 = infoStatement1 + StringResources.WithString + replaceWith + StringResources.WithFileDataStringMiddlePart + textFromFile + StringResources.WithFileDataStringEndPart;
                        }
                        else
                        {
                            infoStatement1 = infoStatement1 + StringResources.WithFileDataStringBeginPart + textFromFile + StringResources.WithFileDataStringEndPart;
                        }
                    }
                    else
                    {
                        infoStatement1 = infoStatement1 + StringResources.ReplaceLabel + " --> '" + replaceWith + StringResources.WithFileTextStringEndPart;
                    }
                       Program.logger.WriteInfo(" - REPLACE: " + StringResources.InTextFileLabel + ": '" + searchFor + StringResources.ReplaceInTextFileStringMiddlePart + infoStatement1 + StringResources.RemoteMachineDirectoryOfLabel + path + StringResources.SingleQuoteText);
                }
                else
                {
                    if (string.IsNullOrEmpty(itemNumber) == false && replaceItemNumber != 0)
                    {
                        infoStatement1 = infoStatement1 + StringResources.RemoteMachineStringAtItemNumberLabel + itemNumber;
                    }
                    if (string.IsNullOrEmpty(textFromFile) == false)
                    {
                        if (string.IsNullOrEmpty(replaceWith) == false)
                        {
                            infoStatement1 = infoStatement1 + StringResources.WithString + replaceWith + StringResources.WithFileDataStringMiddlePart + textFromFile + StringResources.WithFileDataStringEndPart;
                        }
                        else
                        {
                            infoStatement1 = infoStatement1 + StringResources.WithFileDataStringBeginPart + textFromFile + StringResources.WithFileDataStringEndPart;
                        }
                    }
                    else
                    {
                        infoStatement1 = infoStatement1 + StringResources.ReplaceLabel + " --> '" + replaceWith + StringResources.WithFileTextStringEndPart;
                    }
                       Program.logger.WriteInfo(" - REPLACE: " + StringResources.InTextFileLabel + ": '" + searchFor + StringResources.ReplaceInTextFileStringMiddlePart + infoStatement1 + StringResources.RemoteMachineFilePathOfLabel + file + StringResources.SingleQuoteText);
                }
            }
            // Because a given path has already overwritten file, this fails only when both are
            // empty.
            if (string.IsNullOrEmpty(file) && string.IsNullOrEmpty(path))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" A 'file' or 'path' to search and replace in was not given in '" + Program.tasksFileName + "'", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(searchFor))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" A 'searchFor' to search for in the file was not given in '" + Program.tasksFileName + "'", 1);
                }
                return false;
            }
            // A null replaceWith is rejected, but an empty one is allowed, so matches can be
            // replaced with nothing.
            if (replaceWith == null)
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" A 'replaceWith' to replace in the file was not given in '" + Program.tasksFileName + "'", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(replaceWith))
            {
                replaceWith = string.Empty;
            }
            // File.Exists checks the local machine running this code, not the remote host.
            if (string.IsNullOrEmpty(textFromFile) == false)
            {
                if (System.IO.File.Exists(textFromFile) == false)
                {
                    if (debug == true)
                    {
                        Program.logger.WriteLineRed(" Failed: ");
                        Program.logger.WriteLineError(" A file to replace the text with '" + textFromFile + "' does not exist in '" + Program.tasksFileName + "'", 1);
                    }
                    return false;
                }                
            }
            if (string.IsNullOrEmpty(remoteMachine)) 
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed: ");
                    Program.logger.WriteLineError(" A remote machine to run on was not given in '" + Program.tasksFileName + "'", 1);
                }
                return false;
            }
            // Cleaning is on by default. When cleanRegexTextEnabled parses as false, the
            // '/'-swapped texts computed earlier are used instead.
            if (removeRegexText == true)
            {
                searchFor = Tools.Misc.CleanRegexString(searchFor);
                replaceWith = Tools.Misc.CleanRegexString(replaceWith);
            }
            else
            {
                searchFor = newSearchFor;
                replaceWith = newReplaceWith;
            }
            // Quotes in the texts are closed and reopened around an escaped quote, and the file is
            // one quoted argument whose '*' stays outside the quotes, so a path pattern still
            // expands.
            errorLevel = Evteno.RemoteTools.LinuxExec(Evteno.StringResources.LinuxSearchAndReplaceCommand + searchFor.Replace("'", "'\\''") + "/" + replaceWith.Replace("'", "'\\''") + Evteno.StringResources.LinuxSearchReplaceExtraParameter + QuoteShellArgument(file).Replace("*", "'*'"), 
                                                                            Evteno.StringResources.LinuxCheckCreateDirectory, "", remoteMachine, credential, ref remoteExecResults, false);
            // Exit codes 0, -1 and -2 count as success; any other code, e.g. 2, fails and logs the
            // file name followed by the command output.
            if (errorLevel != 0 && errorLevel != -1 && errorLevel != -2)
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(" Failed.");
                    Program.logger.WriteLineError(" File name: '" + file + "'" + remoteExecResults, 1);
                }
                return false;
            }                                 
            if (debug == true)
            {
                Program.logger.WriteLineGreen(StringResources.SuccessLabel);
            }
            return true;
        }



    }
}
