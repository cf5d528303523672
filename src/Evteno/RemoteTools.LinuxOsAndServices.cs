/*
 * Manages Linux hosts remotely. It can rename a host, report the distributor ID, OS version and
 * kernel version, check those against requested values, and start, stop, restart or reload
 * services. Every remote action goes through LinuxExec, LinuxReadTextFile or LinuxWriteTextFile
 * with the caller's remote machine and credential, and results come back as exit codes or captured
 * text. Inputs are first passed through SetStringProperty, and when debug is true progress and
 * errors go to Program.logger. The two validation methods call the getters for their live values,
 * and the rename calls LinuxGetOSVersion when starting the network fails. Requested versions may
 * carry '+' or '-' to mean the given version or newer, or the given version or older.
 */
using System;
using System.Net;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Renames the remote host in stages. It rewrites the hostname file, strips lines from the
        /// network card file, then runs the hostname commands and starts networking. Any failed
        /// input check, empty read or failed write returns false before the commands run. Once the
        /// commands have run, the method returns true in every case, and their exit code only
        /// chooses the closing log messages.
        /// </summary>
        public static Boolean LinuxSetHostName(String newHostName, String networkCardName, String remoteMachine, NetworkCredential credential, Boolean debug = true) { 
            
            Boolean returnValue=false;
            newHostName = SetStringProperty(newHostName, true);
            remoteMachine = SetStringProperty(remoteMachine);
            // The card name only changes which network file is used; an empty name leaves the base
            // path from the constants.
            networkCardName = SetStringProperty(networkCardName);
            
            // Set file value
            String hostName_file = ConstantValuesVariables.LINUX_HOST_NAME_FILE;
            String networkCard_file = ConstantValuesVariables.LINUX_NETWORK_CARD_FILE;

            String returnMessage = "";
            int exitCode = 0;
            String oldHostName;
            String[] values;
            String[] optionString;
            Boolean debugBool = debug;


            // The start of the operation is logged before any input is checked, so a call with an
            // empty host name still logs this line first.
            if (debugBool == true)
            {
                String[] args = new String[5];
                args[0] = ConstantValuesMessages.SET_HOSTNAME_OPERATION;
                args[1] = newHostName;
                args[2] = ConstantValuesMessages.ON_MACHINE;
                args[3] = remoteMachine;
                args[4] = ConstantValuesMessages.USING_CREDENTIALS;
                Program.logger.WriteInfo(String.Concat(args));

            }
            // The card name is appended to the constant with nothing between them, so a card named
            // "eth1" gives the constant's text followed directly by "eth1".
            if (!string.IsNullOrEmpty(networkCardName))
            {
                networkCard_file = ConstantValuesVariables.LINUX_NETWORK_CARD_FILE +   networkCardName;
            }

            // Inputs are checked in this order: the new name, then the remote machine. The
            // credential is passed on without a check here.
            if (string.IsNullOrEmpty(newHostName))
            {
                if (debugBool == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.HOSTNAME_NULL_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_START + Program.tasksFileName + ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_END, 1);
                }
                return false;
                
            }
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debugBool == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.REMOTE_MACHINE_NULL_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_START + Program.tasksFileName + ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_END, 1);
                }
                return false;
            }

            // The read is asked not to log (last argument false), so this method does its own
            // logging. Empty content is treated as a missing file, so an existing but empty
            // hostname file also fails here.
            returnMessage = LinuxReadTextFile(hostName_file, ConstantValuesMessages.READ_OLD_HOSTNAME, remoteMachine, credential, false);
            if (string.IsNullOrEmpty(returnMessage))
            {
                if (debugBool == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.GENERAL_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.FILE_NOT_EXIST_START + hostName_file + ConstantValuesMessages.FILE_NOT_EXIST_END, 1);
                }
                return false;
            }
            String txtFile = returnMessage; // HOSTNAME
            // Splitting on '\n' leaves a trailing '\r' on lines from CRLF text; the Trim calls in
            // the loop remove it from both key and value.
            values = txtFile.Split('\n');
            optionString = null;
            oldHostName = "";
            try
            {
                // Every line is scanned and the last line whose key matches wins. For a line "KEY
                // = old-name" whose key matches the constant, oldHostName becomes "old-name". A
                // value that itself holds '=' keeps only its first piece: "KEY=a=b" splits into
                // three parts, giving "a".
                foreach (String s in values)
                {
                    if (s.Contains("="))
                    {
                        optionString = s.Split('=');
                        if (optionString.Length > 1)
                        {
                            if (optionString[0].ToLower().Trim() == ConstantValuesVariables.HOSTNAME_OPTIONSTRING)
                            {
                                oldHostName = optionString[1].Trim();
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // A parse error is logged whatever debug is. The method then goes on with whatever
                // oldHostName held when the error happened, empty if none.
                Program.logger.WriteLineRed(ConstantValuesMessages.GENERAL_ERROR, false);
                Program.logger.WriteLineError(ConstantValuesMessages.PARSING_TEXT_START + hostName_file + ConstantValuesMessages.ON_MACHINE + error.Message, 1);
                
            }

            if (!string.IsNullOrEmpty(oldHostName))
            {
                
                // Replace acts on the whole text, not just the matched line. Every occurrence of
                // the old name changes, including inside other lines and longer words. With old
                // name "web", a line "ALIAS=web2" becomes "ALIAS=" followed by the new name and
                // "2".
                try
                {
                    txtFile = txtFile.Replace(oldHostName, newHostName);
                }
                catch(Exception error)
                {
                    if (debugBool == true)
                    {
                        Program.logger.WriteLineRed(ConstantValuesMessages.GENERAL_ERROR, false);
                        Program.logger.WriteLineError(error.Message, 1);
                    }
                    return false ;
                } 

            }
            else//if hostName not defined on the file
            {
                // With no matching key=value line, the existing text is kept and the bare new name
                // is appended on a line of its own.
                txtFile = txtFile + ConstantValuesVariables.TRUE_NEW_LINE + newHostName;
            }

            // An empty result at this point fails the method before anything is written to the
            // remote file.
            if (string.IsNullOrEmpty(txtFile))
            {
                if (debugBool == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.GENERAL_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.NEW_HOSTNAME_START +  txtFile + ConstantValuesMessages.NEW_HOSTNAME_END +  hostName_file + ConstantValuesMessages.ON_MACHINE   + "." , 1);
                }
                return false;

            }
 
            // Write the new HOSTNAME file
            returnValue = LinuxWriteTextFile(hostName_file, txtFile, ConstantValuesMessages.SET_HOSTNAME_FILE, ConstantValuesMessages.SET_HOSTNAME_FILE_SUCCESS, ConstantValuesMessages.SET_HOSTNAME_FILE_ERROR, remoteMachine,  ref errorMessage, credential, false);
            // The write call is also told not to log, so its failure is reported only by this
            // block.
            if (!returnValue)
            {
                if (debugBool == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.GENERAL_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.SET_HOSTNAME_FILE_ERROR + hostName_file + ".", 1);
                }
                return false;
            }
            

                // The hostname file has already been written by this point. Every failure from
                // here to the commands returns false and leaves the hostname file as written.
                returnMessage = "";
                // As with the hostname read, empty content from the network card file is treated
                // as a missing file.
                returnMessage = LinuxReadTextFile(networkCard_file, ConstantValuesMessages.READ_OLD_NETWORK_CARD, remoteMachine, credential, false);


                if (string.IsNullOrEmpty(returnMessage))
                {
                    if (debugBool == true)
                    {
                        Program.logger.WriteLineRed(ConstantValuesMessages.GENERAL_ERROR, false);
                        Program.logger.WriteLineError(ConstantValuesMessages.FILE_NOT_EXIST_START + networkCard_file + ConstantValuesMessages.FILE_NOT_EXIST_END +   ".", 1);
                    }
                    return false;
                }
                // The kept lines are rebuilt into tmp with '\n' after each one. Blank lines are
                // dropped along the way.
                String[] items =  returnMessage.Split('\n');
                String tmp = String.Empty;
                try { 

                foreach (String item in items)
                {
                    //DEMO_PARAMETER_NAME="DEMO_VALUE"
                    if (!String.IsNullOrEmpty(item)) { 
                            // IndexOf(...) != 0 keeps a line unless its lowercased, trimmed form
                            // starts with the device constant. For the lines "A=1", "", and a line
                            // starting with that constant, tmp ends up as "A=1\n".
                            if (item.ToLower().Trim().IndexOf(ConstantValuesMessages.ETH0_DEVICE) != 0)
                            {
                                tmp +=    item + "\n";
                            }
                    }
                }
                        }
                            catch (Exception error)
                            {
                                // As with the hostname parse, this error is logged regardless of
                                // debug, and whatever tmp held so far is still used below.
                                Program.logger.WriteLineRed(ConstantValuesMessages.GENERAL_ERROR, false);
                                Program.logger.WriteLineError(ConstantValuesMessages.PARSING_TEXT_START + networkCard_file + ConstantValuesMessages.ON_MACHINE + error.Message, 1);

                            }

                    // If every line was dropped, tmp is empty and the network card file is not
                    // written at all, so it keeps its old content.
                    if (!String.IsNullOrEmpty(tmp)) { 

                   
                        // Write the new NETWORKING file
                        returnValue = LinuxWriteTextFile(networkCard_file, tmp, ConstantValuesMessages.NETWORK_CARD_FILE, ConstantValuesMessages.NETWORK_CARD_FILE_SUCCESS, ConstantValuesMessages.NETWORK_CARD_FILE_ERROR, remoteMachine, ref errorMessage, credential, false);
                        if (!returnValue)
                        {
                            if (debugBool == true)
                            {
                                Program.logger.WriteLineRed(ConstantValuesMessages.GENERAL_ERROR, false);
                                Program.logger.WriteLineError(ConstantValuesMessages.NETWORK_CARD_FILE_ERROR + networkCard_file + ".", 1);
                            }
                            return false;
                        }
                   } 


            // set Host name now!   
            exitCode = 0;
             

            // The four commands below run in order. Each assignment replaces exitCode, so only the
            // code from the final "systemctl start networking" reaches the checks that follow. The
            // new name is passed through QuoteShellArgument so the shell sees it as a single word.
            exitCode = LinuxExec("hostnamectl set-hostname " + QuoteShellArgument(newHostName), "Set Host Name", "", remoteMachine, credential,  ref returnMessage, false);


            exitCode = LinuxExec("hostname " + QuoteShellArgument(newHostName), "Set the new Host Name in the fly", "", remoteMachine, credential,  ref returnMessage, false);
            
            // Restarting systemd-hostnamed comes after both name changes, and starting networking
            // comes last. The CentOS check below depends on that last exit code.
            exitCode = LinuxExec("systemctl restart systemd-hostnamed", "Reload the Host Name file in the operating system", "", remoteMachine, credential, ref returnMessage, false);

            // then restart network
            exitCode = LinuxExec("systemctl start networking", "Start network interface", "", remoteMachine, credential, ref returnMessage, false);

             
            
            // An exit code of 1 from the network start is accepted as success when the string
            // returned by LinuxGetOSVersion starts with the CentOS constant. That call runs
            // further remote commands.
            if (exitCode == 1) // not good network
            {
                    
                    String dsName = LinuxGetOSVersion(remoteMachine, credential);
                    
                    if (dsName.StartsWith(ConstantValuesVariables.DISTRIBUTOR_ID_OPTIONSTRING_CENTOS))
                    {
                        exitCode = 0;
                    }

            }

            // A pause, given as the string "5", is made after the commands and before the result
            // is reported.
            Tools.Misc.Pause("5");


            // Both branches return true. A non-zero code only switches the log to a network error
            // plus a warning that the new name needs a reboot.
            if (exitCode != 0) // not good
            {
                if (debugBool == true)
                {
                    Program.logger.WriteLineGreen(ConstantValuesMessages.RESTARTING_NETWORK_ERROR, false);
                    Program.logger.WriteLineWarning(ConstantValuesMessages.HOSTNAME_UPDATE_NEED_REBOOT);
                }
                return true;

            }
            else // no error OK
            {
                if (debugBool == true)
                {
                    Program.logger.WriteLineGreen(ConstantValuesMessages.RESTARTING_NETWORK_SUCCESS, false);
                }

                return true;
            }

            

        }

        /// <summary>
        /// Wraps the value in single quotes and turns each embedded quote into '\'' (close, escaped
        /// quote, reopen), so the shell reads it as one literal word. For example, O'Brien becomes
        /// 'O'\''Brien'. Null gives ''.
        /// </summary>
        private static String QuoteShellArgument(String value)
        {
            return "'" + (value ?? String.Empty).Replace("'", "'\\''") + "'";
        }

        public static String LinuxGetKernelOSVersion(String remoteMachine, NetworkCredential credential)
        {

            String returnValue = String.Empty;
            String tmp = String.Empty;

            // The version is the first word /proc/version prints after the kernel prefix
            // constant. A non-zero exit gives an empty string, which callers treat as "unknown".
            int exitCode = LinuxExec("cat /proc/version", "Reading /proc/version", "", remoteMachine, credential,   ref tmp, false);

            // Any non-zero exit from the cat leaves the empty string in returnValue.
            if (exitCode == 0)
            {
                // Every occurrence of the prefix constant is removed, then the text is trimmed and
                // its first space-separated word is kept. For output "<prefix> 5.4.0-42-generic
                // (build info)", the result is "5.4.0-42-generic".
                returnValue = tmp.Replace(ConstantValuesVariables.LINUX_KERNEL_OS_VERSION, "").Trim().Split(' ')[0];
            }

            return returnValue;

        }


        /// <summary>
        /// Returns the OS version string, or an empty string when neither source yields one.
        /// LinuxOperatingSystemVersionValidation compares this result as a string or parses it as a
        /// number.
        /// </summary>
        public static String LinuxGetOSVersion(String remoteMachine, NetworkCredential credential)
        {

            String returnValue = String.Empty;
            String tmp = String.Empty;

            // The primary source is the version line of /etc/os-release, without quotes. Only when
            // that cat fails does the method try the glob below.
            int exitCode = LinuxExec("cat /etc/os-release", "Reading /proc/version", "", remoteMachine, credential, ref tmp, false);

            // Prefixing both the text and the key with a newline lets the key match only where a
            // line starts, the first line included. Double quotes are then stripped from the
            // value.
            if (exitCode == 0)
            {
                returnValue = Tools.Misc.GetValueFromString("\n" + tmp, "\n" + ConstantValuesVariables.LINUX_OS_VERSION, "\n", true).Replace("\"", "");
            }
            else
            {
                // The glob makes cat print every matching release file back to back, so lines from
                // several files are scanned together.
                exitCode = LinuxExec("cat /etc/*-release", "Reading *-release", "", remoteMachine, credential,  ref tmp, false);
                if (exitCode == 0)
                {
                    try
                    {

                        String[] lines = tmp.Split('\n');
                        String s = ConstantValuesVariables.LINUX_OS_VERSION_VERSION_ID;

                        // Each line that starts with the version-ID key overwrites the result, so
                        // the last such line wins. A later match with no digit clears an earlier
                        // good value.
                        foreach (String line in lines)
                        {
                            if (line.StartsWith(s))
                            {
                                // For a line made of the key, "=" and "\"8.4\"", removing the key
                                // with its '=' and all quotes leaves 8.4. A result with no digit
                                // in it is discarded by the check that follows.
                                returnValue = line.Replace(s + "=", "").Replace("\"", "").Trim();
                                if (!Tools.Misc.isContainNumber(returnValue))
                                {
                                    returnValue = String.Empty;
                                }


                            }
                        }

                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Works like LinuxGetOSVersion, but reads the ID line of os-release and, in the glob
        /// fallback, the distributor key. The fallback has no digit check, and its last matching
        /// line wins.
        /// </summary>
        public static String LinuxGetDistributorID(String remoteMachine, NetworkCredential credential)
        {

            String returnValue = String.Empty;
            String tmp = String.Empty;

            int exitCode = LinuxExec("cat /etc/os-release", "Reading /etc/os-release", "", remoteMachine, credential,  ref tmp, false);

            if (exitCode == 0)
            {
                // With os-release readable, the value of its ID line is returned, without quotes.
                returnValue = Tools.Misc.GetValueFromString("\n" + tmp, "\n" + ConstantValuesVariables.LINUX_OS_RELEASE_ID, "\n", true).Replace("\"", "");
            }
            else
            {
                exitCode = LinuxExec("cat /etc/*-release", "Reading *-release", "", remoteMachine, credential, ref tmp, false);
                // As in LinuxGetOSVersion, a failed glob cat or an exception inside the loop
                // leaves the result empty or as last set.
                if (exitCode == 0)
                {
                    try
                    {

                        String[] lines = tmp.Split('\n');
                        String s = ConstantValuesVariables.LINUX_DISTRIBUTOR_ID;
                        foreach (String line in lines)
                        {
                            if (line.StartsWith(s))
                            {
                                returnValue = line.Replace(s + "=", "").Replace("\"", "").Trim();
                                
                            }
                        }

                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return returnValue;



        }
        /// <summary>
        /// Checks the remote host against a requested distributor ID, version, or both, and returns
        /// false when both are empty. A requested distributor is checked first. A version without
        /// '+' or '-' must equal the host's version string exactly. '+' passes when the host
        /// version is numerically the same or newer, and '-' when it is the same or older.
        /// </summary>
        public static Boolean LinuxOperatingSystemVersionValidation(String version, String distributorID, String remoteMachine, NetworkCredential credential, Boolean debug = true)
        {
            version = SetStringProperty(version, true);
            distributorID = SetStringProperty(distributorID, true);
            remoteMachine = SetStringProperty(remoteMachine);

            String linuxVersion = String.Empty;
            String linuxDistributorID = String.Empty;
            String versionString = String.Empty;
            if (string.IsNullOrEmpty(version) && string.IsNullOrEmpty(distributorID))
            {
                if (debug == true)
                {
                    Program.logger.WriteInfo(ConstantValuesMessages.LINUX_OS_VERSION_VALIDATION);
                    Program.logger.WriteLineRed(ConstantValuesMessages.PARAMETER_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_START + Program.tasksFileName + ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_END, 1);
                }
                return false;

            }

            // Both getters run even when only one value was requested. Each runs its own remote
            // commands.
            linuxDistributorID = LinuxGetDistributorID(remoteMachine, credential);
            linuxVersion = LinuxGetOSVersion(remoteMachine, credential);
            if (!string.IsNullOrEmpty(distributorID))
            {
                if (debug == true)
                {
                    String[] ops = new String[5];
                    ops[0] = ConstantValuesMessages.LINUX_DISTRIBUTOR_ID_VALIDATION_FIRST_PART;
                    ops[1] = distributorID;
                    ops[2] = ConstantValuesMessages.LINUX_DISTRIBUTOR_ID_VALIDATION_THIRD_PART;
                    ops[3] = remoteMachine;
                    ops[4] = ConstantValuesMessages.USING_CREDENTIALS;
                    Program.logger.WriteInfo(String.Concat(ops));
                }
                // The distributor comparison ignores case and surrounding spaces. When a match is
                // found and no version was asked for, the result is true right away. With a
                // version, the check below decides the result; a mismatch fails.
                if (linuxDistributorID.ToLower().Trim() == distributorID.ToLower().Trim())
                {
                    // The debug test is nested twice; the success line is written once.
                    if (debug == true)
                    {
                        if (debug == true)
                        {
                            Program.logger.WriteLineGreen(ConstantValuesMessages.LINUX_DISTRIBUTOR_ID_VALIDATION_FIRST_PART_SUCESS, false);
                        }
                    }

                    if (string.IsNullOrEmpty(version))
                    {
                        return true;
                    }


                }
                else
                {
                    // A requested value equal to the combined CentOS/Red Hat constant is swapped
                    // for the CentOS constant before a second comparison. Only that one value gets
                    // a second chance.
                    if (distributorID.ToLower().Trim() == ConstantValuesVariables.LINUX_CENTOS_RED_HAT_ENTERPRISE)
                    {
                        distributorID = ConstantValuesVariables.LINUX_CENTOS;
                    }

                    if (linuxDistributorID.ToLower().Trim() == distributorID.ToLower().Trim()) {
                        if (debug == true)
                        {
                            if (debug == true)
                            {
                                Program.logger.WriteLineGreen(ConstantValuesMessages.LINUX_DISTRIBUTOR_ID_VALIDATION_FIRST_PART_SUCESS, false);
                            }
                        }

                        if (string.IsNullOrEmpty(version))
                        {
                            return true;

                        }
                    }
                    else
                    {
                        if (debug == true)
                        {
                            Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_DISTRIBUTOR_ID_VALIDATION_FIRST_PART_ERROR, false);
                            Program.logger.WriteLineError(ConstantValuesMessages.LINUX_DISTRIBUTOR_ID_VALIDATION_SECOND_PART + Environment.NewLine + ConstantValuesMessages.LINUX_DISTRIBUTOR_ID_VALIDATION_THIRD_PART + linuxDistributorID + Environment.NewLine + ConstantValuesMessages.LINUX_DISTRIBUTOR_ID_VALIDATION_FOUR_PART + distributorID, 1);
                        }
                        // A distributor mismatch fails the method, whether or not a version was
                        // also requested.
                        return false;
                        
                    }

                }

            }
            // With no distributor requested, or with a matching one and a version also given, the
            // version alone decides the result.
            if (!string.IsNullOrEmpty(version))
            {
                if (debug == true)
                {
                   String[] lcm =  new String[5];
                   lcm[0] = ConstantValuesMessages.LINUX_VERSION_VALIDATION_FIRST_PART;
                   lcm[1] = version;
                   lcm[2] = ConstantValuesMessages.LINUX_VERSION_VALIDATION_THIRD_PART;
                   lcm[3] = remoteMachine;
                   lcm[4] = ConstantValuesMessages.USING_CREDENTIALS;
                    Program.logger.WriteInfo(String.Concat(lcm));
                }
                // Without a sign, the comparison is exact and ordinal on the strings. Requested
                // "8" against a host version "8.4" fails, with no numeric reading.
                if (!(version.Contains("+") || version.Contains("-")))
                {
                    if (version == linuxVersion)
                    {
                        if (debug == true)
                        {
                            Program.logger.WriteLineGreen(ConstantValuesMessages.LINUX_VERSION_VALIDATION_FOURTH_PART_SUCESS, false);
                        }
                        return true;
                    }
                    else
                    {
                        if (debug == true)
                        {
                            Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_VERSION_VALIDATION_FOURTH_PART_ERROR, false);
                            Program.logger.WriteLineError(ConstantValuesMessages.LINUX_VERSION_VALIDATION_SECOND_PART + Environment.NewLine + ConstantValuesMessages.LINUX_VERSION_VALIDATION_THIRD_PART + linuxVersion + Environment.NewLine + ConstantValuesMessages.LINUX_VERSION_VALIDATION_FOURTH_PART + version, 1);
                        }
                        return false;
                    }
                }
                else
                {
                    // The '+' test looks anywhere in the string, not only at the end. All '+'
                    // characters are removed before the number check, so "8+" and "+8" both become
                    // "8".
                    if(version.Contains("+"))
                    {
                        
                        versionString = version.Replace("+", "").Trim();
                        if (!Tools.Misc.isDouble(versionString))
                        {
                            if (debug == true)
                            {
                                Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_VERSION_VALIDATION_SIXTH_PART_ERROR, false);
                                Program.logger.WriteLineError(ConstantValuesMessages.LINUX_VERSION_VALIDATION_SIXTH_PART_ERROR_VALUE, 1);
                            }
                            return false;
                        }
                        // A host version that is empty or not numeric fails here. The log says
                        // which of the two it was.
                        if (!Tools.Misc.isDouble(linuxVersion))
                        {
                            if (debug == true)
                            {
                                Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_VERSION_VALIDATION_SEVENTH_PART_ERROR, false);
                                if (string.IsNullOrEmpty(linuxVersion))
                                {
                                    Program.logger.WriteLineError(ConstantValuesMessages.LINUX_VERSION_VALIDATION_SEVENTH_PART_ERROR_LINUX, 1);
                                }
                                else
                                {
                                    Program.logger.WriteLineError(ConstantValuesMessages.LINUX_VERSION_VALIDATION_SEVENTH_PART_ERROR_LINUX_EXIST + linuxVersion + ConstantValuesMessages.LINUX_VERSION_VALIDATION_SEVENTH_PART_ERROR_LINUX_EXIST_MESSAGE, 1);
                                }
                            }
                            return false;
                        }



                        Double versionDouble = 0;
                        Double linuxVersionDouble = 0;
                        try
                        {
                            versionDouble = Convert.ToDouble(versionString);
                            linuxVersionDouble = Convert.ToDouble(linuxVersion);
                        }
                        catch (Exception error)
                        {
                            if (debug == true)
                            {
                                Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_VERSION_VALIDATION_EIGHTH_PART_ERROR, false);
                                Program.logger.WriteLineError(ConstantValuesMessages.LINUX_VERSION_VALIDATION_EIGHTH_PART_ERROR_E + error.Message, 1);
                            }
                            return false;
                        }
                        // With '+', the host must be at least the requested number. For example,
                        // "8+" on a host reporting "8.4" gives 8 <= 8.4, so it passes, and because
                        // the numbers differ both are logged.
                        if (versionDouble <= linuxVersionDouble)
                        {
                            if (debug == true)
                            {
                                Program.logger.WriteLineGreen(ConstantValuesMessages.LINUX_VERSION_VALIDATION_NINTH_PART_SUCESS, false);
                                if (linuxVersionDouble != versionDouble)
                                {
                                    Program.logger.WriteLineInfoBold(ConstantValuesMessages.LINUX_VERSION_VALIDATION_NINTH_PART_SUCESS_O + linuxVersionDouble);
                                    Program.logger.WriteLineInfoBold(ConstantValuesMessages.LINUX_VERSION_VALIDATION_NINTH_PART_SUCESS_E + versionDouble);
                                }
                            }
                            return true;
                        }
                        else
                        {
                            if (debug == true)
                            {
                                Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_VERSION_VALIDATION_TENTH_PART_ERROR, false);
                                Program.logger.WriteLineError(ConstantValuesMessages.LINUX_VERSION_VALIDATION_TENTH_PART_ERROR_1 + versionDouble + Environment.NewLine + ConstantValuesMessages.LINUX_VERSION_VALIDATION_TENTH_PART_ERROR_2 + linuxVersionDouble + Environment.NewLine + ConstantValuesMessages.LINUX_VERSION_VALIDATION_TENTH_PART_ERROR_3 + versionDouble, 1);
                            }
                            return false;
                        }
                        
                        
                    }

                    // This branch has no isDouble pre-check. A value that cannot be parsed is
                    // caught below and returns false. Every '-' is removed, so "9-" becomes "9".
                    if (version.Contains("-"))
                    {
                        String versionString2 = version.Replace("-", "").Trim();

                        Double versionDouble2 = 0;
                        Double linuxVersionDouble = 0;

                        try
                        {
                            versionDouble2 = Convert.ToDouble(versionString2);
                            linuxVersionDouble = Convert.ToDouble(linuxVersion);
                        }
                        catch (Exception error)
                        {
                            if (debug == true)
                            {
                                Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_VERSION_VALIDATION_ELEVEN_PART_ERROR, false);
                                Program.logger.WriteLineError(ConstantValuesMessages.LINUX_VERSION_VALIDATION_EIGHTH_PART_ERROR_E + error.Message, 1);
                            }
                            return false;
                        }
                        if (version.Contains("-"))
                        {
                            // With '-', the host must be at most the requested number. For
                            // example, "9-" on a host reporting "8.4" gives 9 >= 8.4, so it
                            // passes; "8-" on "8.4" fails.
                            if (versionDouble2 >= linuxVersionDouble)
                            {
                                if (debug == true)
                                {
                                    Program.logger.WriteLineGreen(ConstantValuesMessages.LINUX_VERSION_VALIDATION_TWELWE_PART_SUCESS, false);
                                    if (linuxVersionDouble != versionDouble2)
                                    {
                                        Program.logger.WriteLineInfoBold(ConstantValuesMessages.LINUX_VERSION_VALIDATION_NINTH_PART_SUCESS_O + linuxVersionDouble);
                                        Program.logger.WriteLineInfoBold(ConstantValuesMessages.LINUX_VERSION_VALIDATION_NINTH_PART_SUCESS_E + versionDouble2);
                                    }
                                }
                                return true;
                            }
                            else
                            {
                                if (debug == true)
                                {
                                    Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_VERSION_VALIDATION_THIRTEEN_PART_ERROR, false);
                                    Program.logger.WriteLineError(ConstantValuesMessages.LINUX_VERSION_VALIDATION_TENTH_PART_ERROR_1 + versionDouble2 + Environment.NewLine + ConstantValuesMessages.LINUX_VERSION_VALIDATION_TENTH_PART_ERROR_4 + linuxVersionDouble + Environment.NewLine + ConstantValuesMessages.LINUX_VERSION_VALIDATION_FOURTHEEN_PART_ERROR + versionDouble2, 1);
                                }
                                return false;
                            }
                        }
                    }
                }
                return false;
                
               
            }
            return false;

        }

        /// <summary>
        /// Checks the remote kernel version against a requested one. An exact string match with any
        /// trailing '+' or '-' removed always passes. Without a suffix, anything else fails. With a
        /// suffix, the two versions are compared part by part as 16-bit integers.
        /// </summary>
        public static Boolean LinuxKernelVersionValidation(String version, String remoteMachine, NetworkCredential credential, Boolean debug = true)
        {
            version = SetStringProperty(version, true);
            remoteMachine = SetStringProperty(remoteMachine);

            String linuxVersion = String.Empty;
            String versionValue = String.Empty;

            // These locals hold the requested (Menores, strMenores) and host (Iguales, strIguales)
            // part arrays and the current parts, with j as the position counter.
            int strMenores =0;
            int strIguales = 0;

            string[] Menores =null;
            string[] Iguales =null;
            int j = 0;
            string m = String.Empty;
            string s = string.Empty;

            if (string.IsNullOrEmpty(version))
            {
                if (debug == true)
                {
                    Program.logger.WriteInfo(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION);
                    Program.logger.WriteLineRed(ConstantValuesMessages.PARAMETER_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_START + Program.tasksFileName + ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_END, 1);
                }
                return false;

            }

            
            // An empty kernel version from a failed read cannot match a non-empty request. The
            // numeric branches then fail on parsing.
            linuxVersion = LinuxGetKernelOSVersion(remoteMachine, credential);

            
            if(!string.IsNullOrEmpty(version))
            {
                if (debug == true)
                {
                    String[] ops = new String[5];
                    ops[0] = ConstantValuesMessages.LINUX_VERSION_VALIDATION_FIRST_PART;
                    ops[1] = version;
                    ops[2] = ConstantValuesMessages.LINUX_VERSION_VALIDATION_THIRD_PART_SERVER;
                    ops[3] = remoteMachine;
                    ops[4] = ConstantValuesMessages.USING_CREDENTIALS;
                    Program.logger.WriteInfo(String.Concat(ops));
                }
                // Only a sign in the last position counts. "5.4.0+" is compared as "5.4.0", so it
                // passes on a host reporting exactly "5.4.0" before any numeric work.
                if (!(version[version.Length - 1] == '+' || version[version.Length - 1] == '-'))
                {
                    
                    versionValue = version;
                }
                else 
                {
                    versionValue = version.Remove(version.Length - 1);
                }
                
                if (versionValue == linuxVersion)
                {
                    if (debug == true)
                    {
                        Program.logger.WriteLineGreen(ConstantValuesMessages.LINUX_VERSION_VALIDATION_FOURTH_PART_SUCESS, false);
                    }
                    return true;
                }
                else 
                { 
                    if(!(version[version.Length - 1] == '+' || version[version.Length - 1] == '-'))
                    {
                        
                        if (debug == true)
                            {
                                Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FOURTH_PART_ERROR, false);
                                Program.logger.WriteLineError(ConstantValuesMessages.LINUX_VERSION_VALIDATION_SECOND_PART + Environment.NewLine + ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_SERVER + linuxVersion + Environment.NewLine + ConstantValuesMessages.LINUX_VERSION_VALIDATION_FOURTH_PART + version, 1);
                            }
                            return false;
                        
                    }

                    // For '+', the sign is dropped, '-' and '_' become '.', and both strings go
                    // through Tools.Misc.ConvertNumberToText before splitting on '.'.
                    if (version[version.Length - 1] == '+')
                    {
                        version = version.Remove(version.Length - 1);
                        m = Tools.Misc.ConvertNumberToText(version.Replace("-", ".").Replace("_", "."));
                        s = Tools.Misc.ConvertNumberToText(linuxVersion.Replace("-", ".").Replace("_", "."));

                        strMenores = 0;
                        strIguales = 0;

                        try
                        {
                            // Convert.ToInt16 throws on a part that is not a number or is above
                            // 32767. That exception is caught below and the method returns false.
                            Menores = m.Split('.');
                            Iguales = s.Split('.');

                            j = 0;
                            foreach (string n2 in Menores)
                            {
                                strMenores = Convert.ToInt16(n2);
                                j++;
                                if ((j - 1) < Iguales.Length)
                                {
                                    strIguales = Convert.ToInt16(Iguales[j - 1]);
                                }

                                
                                // Parts are compared in order: the first part that is smaller
                                // passes and the first that is larger fails; equal parts go on to
                                // the next, and a version equal in every part passes.
                                if (strMenores < strIguales)
                                {
                                    if (debug == true)
                                    {
                                        Program.logger.WriteLineGreen(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_SUCESS, false);
                                        if (m != s)
                                        {
                                            Program.logger.WriteLineInfoBold(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_SUCESS_SE + linuxVersion);
                                            Program.logger.WriteLineInfoBold(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_SUCCESS_VER + version);
                                        }
                                    }
                                    return true;
                                }


                                if (strMenores > strIguales)
                                {
                                    if (debug == true)
                                    {
                                        Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR, false);
                                        Program.logger.WriteLineError(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR_VER + version + Environment.NewLine + ConstantValuesMessages.LINUX_VERSION_VALIDATION_TENTH_PART_ERROR_4 + linuxVersion + Environment.NewLine + ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR_VERS + version + ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR_VERS2, 1);
                                    }
                                    return false;
                                }



                            }
                            // Reaching the end means every requested part tied. That includes a
                            // shorter request: "5.4+" against a host "5.4.3" passes after two
                            // equal parts.
                            return true;

                        }
                        catch (Exception error)
                        {
                            if (debug == true)
                            {
                                Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_KERNEL_VERSION_ERROR, false);
                                Program.logger.WriteLineError(ConstantValuesMessages.AFTER_CONVERT_TO_TEXT_MINOR + error.Message, 1);
                            }
                            return false;
                        }
                        
                        
                    }
                    else
                    {
                        if (version[version.Length - 1] == '-')
                        {
                            version = version.Remove(version.Length - 1);
                        }
                        // After the '-' sign is removed, the same conversion and split as in the
                        // '+' branch are applied. The loop below mirrors that branch's index
                        // handling.
                        m = Tools.Misc.ConvertNumberToText(version.Replace("-", ".").Replace("_", "."));
                        s = Tools.Misc.ConvertNumberToText(linuxVersion.Replace("-", ".").Replace("_", "."));

                        strMenores = 0;
                        strIguales = 0;
                        try
                        {
                            Menores = m.Split('.');
                            Iguales = s.Split('.');

                            j = 0;
                            foreach (string n2 in Menores)
                            {
                                strMenores = Convert.ToInt16(n2);
                                j ++;
                                if ((j-1) < Iguales.Length)
                                {
                                    strIguales = Convert.ToInt16(Iguales[j-1]);
                                }

                               

                                // This is the mirror of the '+' branch. The first requested part
                                // that is larger returns true, and the first smaller one false.
                                if (strMenores > strIguales)
                                {
                                    if (debug == true)
                                    {
                                        Program.logger.WriteLineGreen(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_SIXTEEN_PART_SUCESS, false);
                                        if (m != s)
                                        {
                                            Program.logger.WriteLineInfoBold(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_SUCESS_SE + linuxVersion);
                                            Program.logger.WriteLineInfoBold(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_SUCCESS_VER + version);
                                        }
                                    }
                                    return true;
                                }


                                if (strMenores < strIguales)
                                {
                                    if (debug == true)
                                    {
                                        Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR2, false);
                                        Program.logger.WriteLineError(ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_FIFTEEN_PART_ERROR_VER + version + Environment.NewLine + ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_SISTEEN_PART_ERROR_SERVER + linuxVersion + Environment.NewLine + ConstantValuesMessages.LINUX_KERNEL_VERSION_VALIDATION_SISTEEN_PART_ERROR_VERSION + version, 1);
                                    }
                                    return false;
                                }



                            }
                            // As in the '+' branch, a request whose parts all tie passes.
                            return true;

                        }
                        catch (Exception error)
                        {
                            if (debug == true)
                            {
                                Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_KERNEL_VERSION_ERROR, false);
                                Program.logger.WriteLineError(ConstantValuesMessages.AFTER_CONVERT_TO_TEXT_MAJOR + error.Message, 1);
                            }
                            return false;
                        }
                        

                    }
                }
                return false;
            }
            
            return false;
        }

        /// <summary>
        /// Runs chkconfig or service on the remote host for one service with the given status. It
        /// returns true on exit code 0 or 141 and false on empty inputs, an unknown type, exit code
        /// 127 or any other code.
        /// </summary>
        public static Boolean LinuxSetService(String serviceName, String type, String status, String remoteMachine, NetworkCredential credential, Boolean debug = true)
        {
            serviceName = SetStringProperty(serviceName, true);
            type = SetStringProperty(type);
            // A missing status is lowered as an empty one, and reported below as not one of the
            // known values.
            status = SetStringProperty((status ?? string.Empty).ToLower());

            String statusName = "";
            Int32 exitCode = 0;
            String returnMessage = "";
            // Each known status maps to the past-tense word used in the log. Any other status
            // leaves statusName empty.
            if (status.ToLower() == ConstantValuesVariables.VALUE_START)
            {
                statusName = ConstantValuesMessages.HTML_TEXT_STARTED;
            }
            if (status.ToLower() == ConstantValuesVariables.VALUE_STOP)
            {
                statusName = ConstantValuesMessages.HTML_TEXT_STOPPED;
            }
            if (status.ToLower() == ConstantValuesVariables.VALUE_RESTART)
            {
                statusName = ConstantValuesMessages.HTML_TEXT_RESTARTED;
            }
            if (status.ToLower() == ConstantValuesVariables.VALUE_RELOAD)
            {
                statusName = ConstantValuesMessages.HTML_TEXT_RELOADED;
            }


            // An unknown status is only logged. The method goes on and later passes the status to
            // the remote command as given.
            if (string.IsNullOrEmpty(statusName))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineError(ConstantValuesMessages.LINUX_SERVICE_STATUS_ERROR, 1);
                }
            }


            // This line is logged before the inputs below are checked. It begins with an empty
            // word when the status was unknown.
            if (debug == true)
            {
                
                String[] vs = new String[6];
                vs[0] = statusName;
                vs[1] = " ";
                vs[2] = Tools.Misc.ToUpperFirstLetter(type);
                vs[3] = ConstantValuesMessages.LINUX_SERVICE_DESC;
                vs[4] = serviceName;
                vs[5] = ConstantValuesMessages.LINUX_SERVICE_DESC2;
                Program.logger.WriteInfo(String.Concat(vs));
            }


            // Inputs are checked in this order: type, service name, then remote machine. The first
            // empty one returns false.
            if (string.IsNullOrEmpty(type))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_SERVICE_TYPE_NULL_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_START + Program.tasksFileName + ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_END, 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(serviceName))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_SERVICE_NULL_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_START + Program.tasksFileName + ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_END, 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_SERVICE_REMOTE_MACHINE_NULL_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_START + Program.tasksFileName + ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_END, 1);
                }
                return false;
            }

            // An unknown type fails before any command runs.
            if (!(type.ToLower() == ConstantValuesVariables.VALUE_CHKCONFIG || type.ToLower() == ConstantValuesVariables.VALUE_SERVICE))
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_SERVICE_TYPE_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_START + Program.tasksFileName + ConstantValuesMessages.ASSIGN_VALUE_PARAMETER_END, 1);
                }
                return false;
            }


            // The service name and status are each passed through QuoteShellArgument so the remote
            // shell receives them as single words.
            if(type.ToLower() == ConstantValuesVariables.VALUE_CHKCONFIG)
            {
                exitCode = LinuxExec("/sbin/chkconfig " + QuoteShellArgument(serviceName) + " " + QuoteShellArgument(status), "Set service in chkconfig (" + ConstantValuesMessages.RUNLEVEL_3__AND__5 + ")", "", remoteMachine, credential,   ref returnMessage, false);
            }
            
            if(type.ToLower() == ConstantValuesVariables.VALUE_SERVICE)
            {
                exitCode = LinuxExec("service " + QuoteShellArgument(serviceName) + " " + QuoteShellArgument(status), "Set service", "", remoteMachine, credential, ref returnMessage, false);
            }
            // In POSIX shells, 127 is the exit status for a command that was not found. Here it
            // fails with a message naming both the service and the type.
            if(exitCode == 127)
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.LINUX_SERVICE_VALID_COMMAND_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.LINUX_SERVICE_VALID_COMMAND_ERROR_P1 
                        + serviceName 
                        + ConstantValuesMessages.LINUX_SERVICE_VALID_COMMAND_ERROR_P2 
                        + type 
                        + ConstantValuesMessages.LINUX_SERVICE_VALID_COMMAND_ERROR_P3, 1);
                }
                return false;
            }

            // In shell convention, 141 is 128 plus signal 13 (SIGPIPE). The code accepts it here
            // as success alongside 0. Every other code fails with the service, type and status in
            // the log.
            if (exitCode == 0 || exitCode == 141)
            {
                if (debug == true)
                {
                    Program.logger.WriteLineGreen(ConstantValuesMessages.LINUX_SERVICE_SUCCESS, false);
                }
                return true;
            }
            else
            {
                if (debug == true)
                {
                    Program.logger.WriteLineRed(ConstantValuesMessages.GENERAL_ERROR, false);
                    Program.logger.WriteLineError(ConstantValuesMessages.LINUX_SERVICE_ERROR_P1
                        + serviceName
                        + ConstantValuesMessages.LINUX_SERVICE_ERROR_P2
                        + type 
                        + ConstantValuesMessages.LINUX_SERVICE_DESC2 
                        + status 
                        + ".", 1);
                }
                return false;

            }
                    
            
        }

    }
}
