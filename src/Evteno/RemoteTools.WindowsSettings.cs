/*
 * Changes settings on a remote Windows machine by reading and writing registry values through a
 * WMI ManagementScope, and changes DNS entries on a Linux host through LinuxSearchAndReplace. Most
 * public methods first pass their string arguments through SetStringProperty and check the
 * required values. They then read the current registry data, build a new value and write it back.
 * In the Windows methods, remoteMachine is only checked and logged, while every registry call goes
 * through manScope. Each method returns a bool, and with debug on, progress plus Error or Success
 * lines go to Program.logger; IsServiceInstalled instead probes a Win32_Service object through
 * WMI.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Management;
using System.Net;
using Tools;
using System.Timers;
using Evteno;

namespace Evteno
{
    public partial class RemoteTools
    {

        /*
         * PARAM networkCardDescription        REQ - Network Card Description Name or GUID to change.
         * PARAM oldDNS
         * PARAM newDNS
         * PARAM remoteMachine                 REQ - Hostname or IP Address of remote machine.
         */
        public static bool ChangeDNS(string networkCardDescription, string oldDNS, string newDNS, System.Management.ManagementScope manScope, string remoteMachine, bool debug = true)
        {
            // Walks the interface keys Tcpip_0 to Tcpip_49 under the Tcpip Parameters Interfaces
            // key. When networkCardDescription is given, it keeps only an index whose Description
            // matches it. It overwrites that index's NameServer with newDNS when any current entry
            // equals any oldDNS entry. result turns true only when such a SetRegistryValue call
            // succeeds.
            bool result = false;
            // Each index that fails a check overwrites this message, and it is cleared just before
            // each write, so its final value depends on the last such event. With debug on, any
            // text left here after the loop makes the method log an error and return false.
            string changeDNSErrorMessage = string.Empty;
            string cardDescription = string.Empty;

            // All four arguments are normalised before any check, and the checks below test the
            // normalised values; remoteMachine is passed with different flags from the other
            // three.
            networkCardDescription = RemoteTools.SetStringProperty(networkCardDescription, true, false);
            oldDNS = RemoteTools.SetStringProperty(oldDNS, true, false);
            newDNS = RemoteTools.SetStringProperty(newDNS, true, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);

            // The return value of ValidAuthentication is not used; the call comes before any
            // registry read through manScope.
            Tools.WMIConn.ValidAuthentication(true);

            // The start message is logged before the argument checks, so it appears even when a
            // check then fails.
            if (debug)
            {
                if (!string.IsNullOrEmpty(networkCardDescription))
                {
                    Program.logger.WriteInfo("Find and Replace DNS Servers of network cards with description: '" + networkCardDescription + "' on '" + remoteMachine + "'...");
                }
                else
                {
                    Program.logger.WriteInfo("Replace DNS Servers of all network cards of '" + remoteMachine + "'...");
                }
            }

            // Checks stop at the first missing value, in the order remoteMachine, oldDNS, newDNS,
            // and each returns false without touching the registry.
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify and host or remoteMachine name. Check that your " + Program.tasksFileName + " step contains a key named 'remoteMachine' with a value specified. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(oldDNS))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify an 'oldDNS' setting. Check that your " + Program.tasksFileName + " step contains a key named 'oldDNS' with a value specified. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(newDNS))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify an 'newDNS' setting. Check that your " + Program.tasksFileName + " step contains a key named 'newDNS' with a value specified. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }

            //Open network adapter keys in CurrentControlSet
            for (int i = 0; i < 50; i++)
            {
                // This is tested at the top of each pass, so once a write has succeeded no later
                // index is read. With no match anywhere, all 50 indices are read.
                if (result == true)
                {
                    break;
                }

                // An index whose Description is missing or differs, ignoring case, is skipped; for
                // example a filter 'Card One' matches a registry value 'CARD ONE'. With an empty
                // description every index is a candidate.
                if (!string.IsNullOrEmpty(networkCardDescription))
                {
                    cardDescription = string.Empty;
                    cardDescription = Tools.Registry.ReadRegistryValue("SYSTEM\\CurrentControlSet\\services\\Tcpip\\Parameters\\Interfaces\\Tcpip_" + i, "Description", Tools.Registry.RegHive.HKEY_LOCAL_MACHINE, manScope, false);

                    if (string.IsNullOrEmpty(cardDescription) || cardDescription.ToLower() != networkCardDescription.ToLower())
                    {
                        if (!string.IsNullOrEmpty(networkCardDescription))
                        {
                            changeDNSErrorMessage = "Update DNS settings on network card: '" + networkCardDescription + "' for remote machine: '" + oldDNS + "'";
                        }
                        else
                        {
                            changeDNSErrorMessage = "Update DNS settings: '" + oldDNS + "'";
                        }
                        continue;
                    }

                }

                //Open matching key, read value containing Globally Unique Identifier (GUID)
                string networkCardGUID = Tools.Registry.ReadRegistryValue("SYSTEM\\CurrentControlSet\\services\\Tcpip\\Parameters\\Interfaces\\Tcpip_" + i, "PnpInstanceID", Tools.Registry.RegHive.HKEY_LOCAL_MACHINE, manScope, false);
                // PnpInstanceID becomes a path below SYSTEM\CurrentControlSet\Enum. An empty value
                // records an error and skips the write for this index, but the loop moves on to
                // the next index.
                if (string.IsNullOrEmpty(networkCardGUID))
                {
                    if (!string.IsNullOrEmpty(networkCardDescription))
                    {
                        changeDNSErrorMessage = "Registry value 'PnpInstanceID' is invalid: '" + networkCardDescription + "'.";
                    }
                    else
                    {
                        changeDNSErrorMessage = "Both Registry values 'PnpInstanceID' and 'Description' are invalid.";
                    }
                }
                else
                {
                    //Open GUID key, read the 'ServiceName/GUID' value
                    string networkCardBinding = Tools.Registry.ReadRegistryValue("SYSTEM\\CurrentControlSet\\Enum\\" + networkCardGUID, "Service", Tools.Registry.RegHive.HKEY_LOCAL_MACHINE, manScope, false);
                    // The Service value is only tested for presence and its text is not used
                    // further, so it acts as a check that the device entry exists under Enum.
                    if (string.IsNullOrEmpty(networkCardBinding))
                    {
                        changeDNSErrorMessage = "Registry value 'Service' is invalid: '" + networkCardDescription + "'.";
                    }
                    else
                    {
                        //Compare old dns setting to the registry value
                        string[] DNSEntries = oldDNS.Split(new char[] { ',', ';' });
                        // A missing NameServer, read as null, becomes an empty string here, so the
                        // Split below returns a single empty entry instead of throwing.
                        string currentNameServers = Tools.Registry.ReadRegistryValue("SYSTEM\\CurrentControlSet\\services\\Tcpip\\Parameters\\Interfaces\\Tcpip_" + i, "NameServer", Tools.Registry.RegHive.HKEY_LOCAL_MACHINE, manScope, false) ?? string.Empty;
                        string[] registryEntries = currentNameServers.Split(new char[] { ',', ';' });
                        foreach (string registryEntry in registryEntries)
                        {
                            foreach (string DNSEntry in DNSEntries)
                            {
                                // Both lists are split on ',' and ';' and compared after Trim and
                                // ToLower. Example: oldDNS 'X;Y' against NameServer 'Z, y' gives
                                // ['X','Y'] and ['Z',' y']. ' y' becomes 'y', which equals lowered
                                // 'Y', so the write runs.
                                if (DNSEntry.Trim().ToLower() == registryEntry.Trim().ToLower())
                                {
                                    // The whole NameServer value is replaced by newDNS as a
                                    // REG_SZ, not only the matched entry; for example 'Z, y' with
                                    // newDNS 'W' becomes 'W'.
                                    changeDNSErrorMessage = "";
                                    //if the old DNS is right, then change it
                                    result = Tools.Registry.SetRegistryValue("SYSTEM\\CurrentControlSet\\services\\Tcpip\\Parameters\\Interfaces\\Tcpip_" + i, "NameServer", newDNS, Registry.RegValueType.REG_SZ, manScope, false);
                                    // This break leaves only the inner oldDNS loop, and the loop
                                    // over registry entries continues. Another matching entry
                                    // repeats the same write, and result holds the outcome of the
                                    // latest call.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // With debug on, a leftover error message outranks result and the method returns
            // false. With debug off, the message is never read and result alone is returned.
            if (debug)
            {
                if (!string.IsNullOrEmpty(changeDNSErrorMessage))
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError(changeDNSErrorMessage, 1);
                    return false;
                }
                else if (result == true)
                {
                    Program.logger.WriteLineGreen("Success", false);
                }
            }

            // Reached when debug is false, or when debug is true and no error message is left. The
            // value of result is returned.
            return result;
        }

        /*
        * PARAM oldDNS
        * PARAM newDNS
        * PARAM remoteMachine                 REQ - Hostname or IP Address of remote machine.
        */
        public static bool LinuxChangeDNS(string oldDNS, string newDNS, NetworkCredential credential, string remoteMachine, bool debug = true)
        {
            // Rewrites DNS entries in /etc/ipsec.conf on a Linux host through
            // LinuxSearchAndReplace, authenticated with the given NetworkCredential rather than a
            // WMI scope. There is no interface selection, and newDNS must be a single server.
            bool result = false;
            string changeDNSErrorMessage = string.Empty;
            string cardDescription = string.Empty;

            oldDNS = RemoteTools.SetStringProperty(oldDNS, true, false);
            newDNS = RemoteTools.SetStringProperty(newDNS, true, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);

            // This info line is written whether or not debug is set.
            Program.logger.WriteInfo("Find and Replace DNS Servers of network cards with on '" + remoteMachine + "'...");

            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify and host or remoteMachine name. Check that your " + Program.tasksFileName + " step contains a key named 'remoteMachine' with a value specified. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(oldDNS))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify an 'oldDNS' setting. Check that your " + Program.tasksFileName + " step contains a key named 'oldDNS' with a value specified. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(newDNS))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify an 'newDNS' setting. Check that your " + Program.tasksFileName + " step contains a key named 'newDNS' with a value specified. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }

            //Validate newDNS is not multiple dns servers
            if (newDNS.Contains(';') || newDNS.Contains(','))
            {
                // newDNS goes into each replacement pattern as one piece. A list such as 'A;B' is
                // refused here, while oldDNS may hold a list that is split below.
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You specified multiple dns servers in an 'newDNS' setting. Check that your " + Program.tasksFileName + " step contains a key named 'newDNS' with only one value specified. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }

            //Divide up multiple oldDNS servers and execute SearchAndReplace for each.
            string[] DNSEntries = oldDNS.Split(new char[] { ',', ';' });
            // Each oldDNS entry gets its own LinuxSearchAndReplace call, and result is overwritten
            // each time, so the value kept is that of the last entry. Example: oldDNS 'A,B' makes
            // two calls; if A is replaced but B is not found, result is false. Entries are not
            // trimmed, so 'A, B' searches for ' B'.
            foreach (string DNSEntry in DNSEntries)
            {
                // The old and new patterns are built with the same prefix ahead of the server
                // text, so they differ only in the server part.
                result = LinuxSearchAndReplace("", "", "\\(.*\\\"" + DNSEntry, "\\(.*\\\"" + newDNS, "", "", "/etc/ipsec.conf", remoteMachine, credential, false);
            }

            // With debug on, a false result from the last call is reported as the old DNS not
            // being found on remoteMachine.
            if (debug)
            {
                if (!result)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("Failed to find old DNS setting on remote machine: '" + remoteMachine + "'", 1);
                    return false;
                }
                else if (result == true)
                {
                    Program.logger.WriteLineGreen("Success", false);
                }
            }

            return result;
        }

        /*
         * PARAM variableName               REQ - Environment Variable name
         * PARAM variableValue              REQ - Environment Variable value
         * PARAM user                       U-b - User for which to apply Env Var (Default: false)
         * PARAM remoteMachine              REQ - Hostname or IP Address of remote machine.
        */
        public static bool AddEnvironmentVariable(string variableName, string user, string variableValue, System.Management.ManagementScope manScope, string remoteMachine, bool debug = true)
        {
            // Writes a named environment variable as REG_EXPAND_SZ, either under
            // HKEY_CURRENT_USER\Environment or under the machine-wide Session Manager Environment
            // key, chosen by the user string.
            bool success = false;
            variableName = RemoteTools.SetStringProperty(variableName, true, false);
            variableValue = RemoteTools.SetStringProperty(variableValue, true, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            user = SetStringProperty(user, true, false);

            bool isUser = false;
            // isUser stays false unless Tools.Misc.isBool accepts user, so an empty or unaccepted
            // value selects the machine-wide key; otherwise Convert.ToBoolean decides.
            if (Tools.Misc.isBool(user))
            {
                isUser = Convert.ToBoolean(user);
            }

            if (debug)
            {
                Program.logger.WriteInfo("Setting Environment Variable '" + variableName + "'...");
            }

            // Checks run after the info line, in the order name, value, remoteMachine; each
            // missing value returns false before any registry write.
            if (string.IsNullOrEmpty(variableName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify a variable name. Check that your " + Program.tasksFileName + " step contains a key named 'patchName' with a value specified in EVTENO format. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(variableValue))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify a variable value. Check that your " + Program.tasksFileName + " step contains a key named 'patchLocation' with a value specified in EVTENO format. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify an remoteMachine. Check that your " + Program.tasksFileName + " step contains a key named 'remoteMachine' with a value specified in EVTENO format. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }

            // REG_EXPAND_SZ keeps references such as %SystemRoot% inside variableValue as written,
            // to be expanded when the variable is read.
            if (isUser)
            {
                success = Tools.Registry.SetRegistryValue("HKEY_CURRENT_USER\\Environment", variableName, variableValue, Tools.Registry.RegValueType.REG_EXPAND_SZ, manScope, false);
                // A failed per-user write returns false at once, and nothing else is attempted.
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("Failed to manipulate registry.", 1);
                    }
                    return false;
                }
            }
            else
            {
                // A failed write here returns false before the ControlSet001 copy is touched.
                success = Tools.Registry.SetRegistryValue("SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment", variableName, variableValue, Tools.Registry.RegValueType.REG_EXPAND_SZ, manScope, false);
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("Failed to manipulate registry.", 1);
                    }
                    return false;
                }

                // This follow-up write ignores its result. ControlSet001 gets the same value as
                // REG_SZ.
                Tools.Registry.SetRegistryValue("SYSTEM\\ControlSet001\\Control\\Session Manager\\Environment", variableName, variableValue, Tools.Registry.RegValueType.REG_SZ, manScope, false);
            }

            if (debug)
            {
                Program.logger.WriteLineGreen("Success", false);
            }
            return true;

        }

        /*
         * PARAM variableName               REQ - Environment Variable name
         * PARAM user                       U-b - User for which to apply Env Var (Default: false)
         * PARAM remoteMachine              REQ - Hostname or IP Address of remote machine.
        */
        public static bool RemoveEnvironmentVariable(string variableName, string user, System.Management.ManagementScope manScope, string remoteMachine, bool debug = true)
        {
            // Deletes a variable from the per-user or machine-wide Environment key, chosen from
            // user exactly as in AddEnvironmentVariable. Only the CurrentControlSet key is used,
            // so the ControlSet001 copy written by AddEnvironmentVariable stays in place.
            bool success = false;
            variableName = RemoteTools.SetStringProperty(variableName, true, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            user = SetStringProperty(user, true, false);

            bool isUser = false;
            if (Tools.Misc.isBool(user))
            {
                isUser = Convert.ToBoolean(user);
            }

            if (debug)
            {
                Program.logger.WriteInfo("Removing Environment Variable '" + variableName + "'...");
            }

            if (string.IsNullOrEmpty(variableName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify a variable name. Check that your " + Program.tasksFileName + " step contains a key named 'variableName' with a value specified. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify an remoteMachine. Check that your " + Program.tasksFileName + " step contains a key named 'remoteMachine' with a value specified in EVTENO format. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }

            if (isUser)
            {

                // A false return from DeleteRegistryValue is reported as a registry failure, and
                // the method returns false.
                success = Tools.Registry.DeleteRegistryValue("HKEY_CURRENT_USER\\Environment", variableName, manScope, false);
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("Failed to manipulate registry.", 1);
                    }
                    return false;
                }
            }
            else
            {
                success = Tools.Registry.DeleteRegistryValue("SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment", variableName, manScope, false);
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("Failed to manipulate registry.", 1);
                    }
                    return false;
                }
            }

            if (debug)
            {
                Program.logger.WriteLineGreen("Success", false);
            }
            return true;

        }

        /*
         * PARAM newPath            REQ - Path to be Added to the likes of %SystemRoot%\System32;%SystemRoot%;%SystemRoot%\System32\Wbem
         * PARAM first              U-b - True/False parameter on whether to place the new path first or at the end
         * PARAM remoteMachine      REQ - Hostname or IP Address of remote machine.
        */
        public static bool AddPathEnvironment(string newPath, string first, System.Management.ManagementScope manScope, string remoteMachine, bool debug = true)
        {
            // Adds newPath to the machine Path value. It reads Path from CurrentControlSet and
            // falls back to ControlSet001 when that read is empty. It refuses when newPath already
            // occurs, then joins with ';' as needed and writes the value back.
            string format = string.Empty;
            string regValue = string.Empty;
            string newValue = string.Empty;
            bool success = false;
            // toExit means a Path value was found, not that the method should return; it selects
            // the write branch further down.
            bool toExit = false;
            newPath = RemoteTools.SetStringProperty(newPath, true, false);
            first = RemoteTools.SetStringProperty(first, true, false);

            bool isFirst = false;
            remoteMachine = SetStringProperty(remoteMachine, false, false);

            // first is read like user in the environment methods: an empty or unaccepted value
            // leaves isFirst false, so the path is appended at the end.
            if (Tools.Misc.isBool(first))
            {
                isFirst = Convert.ToBoolean(first);
            }

            if (debug)
            {
                Program.logger.WriteInfo("Adding path '" + newPath + "' to Environment Variable 'Path'...");
            }

            if (string.IsNullOrEmpty(newPath))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify a new path. Check that your " + Program.tasksFileName + " step contains a key named 'newPath' with a value specified in EVTENO format. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify an remoteMachine. Check that your " + Program.tasksFileName + " step contains a key named 'remoteMachine' with a value specified in EVTENO format. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }

            // This overload takes no hive argument. The ControlSet001 read happens only when this
            // first result is null or empty.
            regValue = Tools.Registry.ReadRegistryValue("SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment", "Path", manScope, false);
            if (string.IsNullOrEmpty(regValue))
            {
                regValue = Tools.Registry.ReadRegistryValue("SYSTEM\\ControlSet001\\Control\\Session Manager\\Environment", "Path", manScope, false);
            }

            if (!string.IsNullOrEmpty(regValue))
            {
                toExit = true;
            }

            // This is a case-sensitive substring test on the whole value. 'C:\Tool' counts as
            // present when 'C:\Tools' is already listed, while 'c:\tools' does not count when
            // 'C:\Tools' is.
            if (regValue.Contains(newPath))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineWarning("Already found path in Environment Variables '" + newPath + "'...");
                }
                return false;
            }

            if (toExit)
            {
                //'path' value will end with or without semi-colon, so we need to take that into account.
                if (regValue.Substring(regValue.Length - 1, 1) != ";")
                {
                    // format is ';' only when Path does not already end with one. Example: Path
                    // 'A;B' with newPath 'N' gives 'A;B;N' when appended and 'N;A;B' when first is
                    // true.
                    format = ";";
                }

                if (isFirst)
                {
                    newValue = newPath + format + regValue;
                }
                else
                {
                    newValue = regValue + format + newPath;
                }
                success = Tools.Registry.SetRegistryValue("SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment", "Path", newValue, Tools.Registry.RegValueType.REG_EXPAND_SZ, manScope, false);
                //CurrentControlSet doesn't always mirror the current version of the Operating System, so this is played safe with a backup.
                if (!success)
                {
                    // ControlSet001 is written, as REG_SZ, only when the CurrentControlSet write
                    // fails; after a successful first write ControlSet001 is left unchanged.
                    success = Tools.Registry.SetRegistryValue("SYSTEM\\ControlSet001\\Control\\Session Manager\\Environment", "Path", newValue, Tools.Registry.RegValueType.REG_SZ, manScope, false);
                }
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("Couldn't set registry key.", 1);
                    }
                    return false;
                }
            }
            else
            {
                // Reached when both reads returned an empty Path value.
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("Couldn't find key SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment | PATH", 1);
                }
                return false;
            }

            if (debug)
            {
                Program.logger.WriteLineGreen("Success", false);
            }
            return true;

        }

        /*
         * PARAM removePath              REQ - Path to be Removed of the likes of %SystemRoot%\System32;%SystemRoot%;%SystemRoot%\System32\Wbem
         * PARAM remoteMachine           REQ - Hostname or IP Address of remote machine.
        */
        public static bool RemovePathEnvironment(string removePath, System.Management.ManagementScope manScope, string remoteMachine, bool debug = true)
        {
            // Removes entries equal to removePath from the machine Path value. It uses the same
            // read fallback and the same two-step write as AddPathEnvironment.
            string regValue = string.Empty;
            bool success = false;
            bool toExit = false;
            removePath = RemoteTools.SetStringProperty(removePath, true, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);

            if (debug)
            {
                Program.logger.WriteInfo("Removing path '" + removePath + "' from Environment Variable 'Path'.");
            }

            if (string.IsNullOrEmpty(removePath))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify a path to remove. Check that your " + Program.tasksFileName + " step contains a key named 'removePath' with a value specified in EVTENO format. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify an remoteMachine. Check that your " + Program.tasksFileName + " step contains a key named 'remoteMachine' with a value specified in EVTENO format. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }

            regValue = Tools.Registry.ReadRegistryValue("SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment", "Path", manScope, false);
            if (string.IsNullOrEmpty(regValue))
            {
                regValue = Tools.Registry.ReadRegistryValue("SYSTEM\\ControlSet001\\Control\\Session Manager\\Environment", "Path", manScope, false);
            }

            if (!string.IsNullOrEmpty(regValue))
            {
                toExit = true;
            }

            // The presence test is a substring check, while the removal below matches whole
            // entries, case-sensitively. Example: Path 'A;AB;B' with removePath 'AB' becomes
            // 'A;B'. Empty entries survive, so 'A;;B' without 'B' becomes 'A;'.
            if (!regValue.Contains(removePath))
            {
                if (debug)
                {
                    Program.logger.WriteLineYellow("Error", false);
                    Program.logger.WriteLineWarning("The path '" + removePath + "' wasn't present in Environment Variables to remove");
                }
                return false;
            }
            else
            {
                // Only whole ';'-separated entries equal to removePath are removed.
                regValue = string.Join(";", regValue.Split(';').Where(p => p != removePath));
            }

            if (toExit)
            {
                // Same order as in AddPathEnvironment: CurrentControlSet is written as
                // REG_EXPAND_SZ first, and ControlSet001 as REG_SZ only if that write fails.
                success = Tools.Registry.SetRegistryValue("SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment", "Path", regValue, Tools.Registry.RegValueType.REG_EXPAND_SZ, manScope, false);
                //CurrentControlSet doesn't always mirror the current version of the Operating System, so this is played safe with a backup.
                if (!success)
                {
                    success = Tools.Registry.SetRegistryValue("SYSTEM\\ControlSet001\\Control\\Session Manager\\Environment", "Path", regValue, Tools.Registry.RegValueType.REG_SZ, manScope, false);
                }
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("Couldn't set registry key.", 1);
                    }
                    return false;
                }
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("Couldn't find key SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment | PATH", 1);
                }
                return false;
            }
            if (debug)
            {
                Program.logger.WriteLineGreen("Success", false);
            }
            return true;

        }

        /*
         * PARAM newHostName               REQ - New Server Hostname - WILL REBOOT.
         * PARAM remoteMachine             REQ - Hostname or IP Address of remote machine.
        */
        public static bool SetHostName(string newHostName, System.Management.ManagementScope manScope, string remoteMachine, bool debug = true)
        {
            // Writes newHostName into the srvcomment and OptionalNames values of the LanmanServer
            // Parameters key, in both ControlSet001 and CurrentControlSet. This happens only when
            // at least one of those four values already holds text.
            bool success = false;
            bool found = false;
            newHostName = RemoteTools.SetStringProperty(newHostName, true, false);
            remoteMachine = SetStringProperty(remoteMachine, false, false);

            if (debug)
            {
                Program.logger.WriteInfo("Changing hostname to '" + newHostName + "' on '" + remoteMachine + "'...");
            }

            if (string.IsNullOrEmpty(newHostName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify your new hostname ('newHostName'). Check that your " + Program.tasksFileName + " step contains a key named 'newHostName' with a value specified. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }
            if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("You did not specify an remoteMachine. Check that your " + Program.tasksFileName + " step contains a key named 'remoteMachine' with a value specified. Otherwise this error will continue occurring.", 1);
                }
                return false;
            }

            // found becomes true when any one of the four reads is non-empty, and all four values
            // are then written, including those that were empty or missing.
            string registryValue = Tools.Registry.ReadRegistryValue("SYSTEM\\ControlSet001\\Services\\LanmanServer\\Parameters", "srvcomment", manScope, false);
            if (!string.IsNullOrEmpty(registryValue))
            {
                found = true;
            }
            registryValue = Tools.Registry.ReadRegistryValue("SYSTEM\\CurrentControlSet\\Services\\LanmanServer\\Parameters", "srvcomment", manScope, false);
            if (!string.IsNullOrEmpty(registryValue))
            {
                found = true;
            }
            registryValue = Tools.Registry.ReadRegistryValue("SYSTEM\\ControlSet001\\Services\\LanmanServer\\Parameters", "OptionalNames", manScope, false);
            if (!string.IsNullOrEmpty(registryValue))
            {
                found = true;
            }
            registryValue = Tools.Registry.ReadRegistryValue("SYSTEM\\CurrentControlSet\\Services\\LanmanServer\\Parameters", "OptionalNames", manScope, false);
            if (!string.IsNullOrEmpty(registryValue))
            {
                found = true;
            }

            if (found)
            {
                // The writes run in a fixed order and stop at the first failure, returning false
                // while earlier writes stay in place. For example, a failure on the third write
                // leaves both srvcomment values already changed.
                success = Tools.Registry.SetRegistryValue("SYSTEM\\ControlSet001\\Services\\LanmanServer\\Parameters", "srvcomment", newHostName, Tools.Registry.RegValueType.REG_SZ, manScope, false);
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("Couldn't set registry key.", 1);
                    }
                    return false;
                }
                success = Tools.Registry.SetRegistryValue("SYSTEM\\CurrentControlSet\\Services\\LanmanServer\\Parameters", "srvcomment", newHostName, Tools.Registry.RegValueType.REG_SZ, manScope, false);
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("Couldn't set registry key.", 1);
                    }
                    return false;
                }
                success = Tools.Registry.SetRegistryValue("SYSTEM\\ControlSet001\\Services\\LanmanServer\\Parameters", "OptionalNames", newHostName, Tools.Registry.RegValueType.REG_SZ, manScope, false);
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("Couldn't set registry key.", 1);
                    }
                    return false;
                }
                success = Tools.Registry.SetRegistryValue("SYSTEM\\CurrentControlSet\\Services\\LanmanServer\\Parameters", "OptionalNames", newHostName, Tools.Registry.RegValueType.REG_SZ, manScope, false);
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error", false);
                        Program.logger.WriteLineError("Couldn't set registry key.", 1);
                    }
                    return false;
                }
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError("Invalid Registry Keys.", 1);
                }
                return false;
            }

            if (debug)
            {
                Program.logger.WriteLineGreen("Success", false);
                // This warning is printed only with debug on; the method itself does not restart
                // the machine.
                Program.logger.WriteLineWarning("You will need to reboot for the change to take place.");
            }

            return true;

        }

        /*
         * PARAM svcName                REQ - Name of Service to check.
        */
        public static bool IsServiceInstalled(string svcName, System.Management.ManagementScope manScope)
        {
            // Checks for a service by name through WMI. svcName is placed between single quotes in
            // a Win32_Service object path, and any method call on that object that does not throw
            // counts as installed.
            string managementPath = string.Format("Win32_Service.Name='{0}'", svcName);
            ObjectGetOptions objectGetOptions = new ObjectGetOptions();
            // ManagementObject binds to its path only when first used, so a missing service shows
            // up as an exception from InvokeMethod rather than from this constructor. The using
            // block disposes the object on every return.
            using (ManagementObject service = new ManagementObject(manScope, new ManagementPath(managementPath), objectGetOptions))
            {
                try
                {
                    // The returned parameters are not examined: any return without an exception
                    // yields true.
                    ManagementBaseObject outParams = service.InvokeMethod("GetStatus", null, null);
                    return true;
                }
                catch (Exception ex)
                {
                    // Every exception returns false; the message and hash tests only decide
                    // whether it is logged. An exception whose message, trimmed and lowercased, is
                    // 'not found', or whose hash code equals the fixed number, is logged as an
                    // error. Any other exception returns false without a log line. There is no
                    // debug parameter, so this logging is unconditional.
                    if (!(ex.Message.ToLower().Trim() == "not found" || ex.GetHashCode() == 41149443))
                    {
                        return false;
                    }
                    Program.logger.WriteLineRed("Error", false);
                    Program.logger.WriteLineError(ex.Message, 1);

                    return false;
                }
            }
        }
    }
}
