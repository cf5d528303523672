/*
 * Turns a RemoteTasks description into program state. It copies properties and settings into
 * dictionaries, sets a shared web proxy, checks expected machine values against what
 * Tools.MachineInfo reports, and adds or overrides entries in Program.userProperties. Each public
 * method is a static helper that works on its own; ValidString is private and is called only from
 * RunValidations. The methods share no state with each other, but they read and write static
 * fields on Program: the logger, userArgs, proxyServer, userProperties, debug, encryptPasswords
 * and sharedSecret.
 */
using System;
using System.Collections.Generic;

namespace Evteno
{
    public partial class Tasks
    {
        /// <summary>
        /// Copies every property of the task into a new dictionary and logs the ones being applied.
        /// An entry whose name is already present, or whose name makes Add throw, is skipped
        /// silently, so the first entry for a name wins.
        /// </summary>
        public static Dictionary<string, string> GetProperties(RemoteTasks tasks)
        {
            Dictionary<string, string> Properties = new Dictionary<string, string>();
            foreach (RemoteTasks.Property property in tasks.Properties)
            {
                try
                {
                    // Add runs before the logging, so an entry rejected here is also never logged:
                    // the exception jumps straight to the empty catch.
                    Properties.Add(property.name, property.value);
                    // Logs only when the name does not contain "password" in any letter case,
                    // continuous mode is off and the value is non-empty. Names such as
                    // "proxyPassword" are stored but never printed.
                    if (!property.name.ToLower().Contains("password") && !Program.logger.continuousMode && !string.IsNullOrEmpty(property.value))
                    {
                        // With user arguments present, the property is reported as a user
                        // property, otherwise as a product property.
                        if (Program.userArgs.Length > 0)
                        {
                            foreach (string userArg in Program.userArgs)
                            {
                                // The line is written at most once per property. The loop stops at
                                // the first argument whose lower-cased text does not contain the
                                // lower-cased property name; if every argument contains the name,
                                // nothing is logged.
                                if (!userArg.ToLower().Contains(property.name.ToLower()))
                                {
                                    Program.logger.WriteLineBold("\t- setting user property: " + property.name + "=" + property.value);
                                    break;
                                }
                            }
                        }
                        else
                            Program.logger.WriteLineBold("\t- setting product property: " + property.name + "=" + property.value);
                    }

                }
                catch (Exception) { }
            }

            // The dictionary is always returned, even when every entry was skipped, so callers
            // never get null from this method.
            return Properties;
        }

        /// <summary>
        /// Same copy as GetProperties, but for settings and without logging. Duplicate names keep
        /// the first value and drop later ones without notice.
        /// </summary>
        public static Dictionary<string, string> GetSettings(RemoteTasks tasks)
        {
            Dictionary<string, string> Settings = new Dictionary<string, string>();
            foreach (RemoteTasks.Setting setting in tasks.Settings)
            {
                try { Settings.Add(setting.name, setting.value); }
                catch (Exception) { }
            }

            return Settings;
        }

        /// <summary>
        /// Returns an empty string when a proxy is set, "okey" when none is enabled and an error
        /// message otherwise. The first enabled entry that fails a check stops the loop and its
        /// message is returned. Later enabled entries replace Program.proxyServer, so the last
        /// valid one is the one in effect.
        /// </summary>
        public static string SetProxySettings(RemoteTasks tasks)
        {
            // Set only after an enabled entry has passed every check and been applied; the final
            // result ("" versus "okey") depends on it alone.
            bool okProxy = false;
            string msg = "";

            foreach (RemoteTasks.Proxy proxy in tasks.ProxySettings)
            {
                // Matches "true" in any letter case. Entries with any other value are ignored, and
                // if none is enabled the method returns "okey": no proxy is used.
                if (proxy.enable.ToLower() == "true")
                {
                    if (tasks.ProxySettings == null) break;
                    // The checks run in order: server present, port present, port numeric. The
                    // first one that fails returns its message, and no later entry is looked at.
                    if (string.IsNullOrEmpty(proxy.server))
                    {
                        msg = "A server is needed to setup proxy";
                        return msg;
                    }
                    if (string.IsNullOrEmpty(proxy.port))
                    {
                        msg = "A port is needed to setup proxy";
                        return msg;
                    }
                    if (!Tools.Misc.isNumber(proxy.port))
                    {
                        msg = "The port needs to be a number";
                        return msg;
                    }
                    try
                    {
                        // When passwords are stored encrypted, the decrypted text replaces the
                        // value on the entry itself, so the task object holds plain text after
                        // this call.
                        if (Program.encryptPasswords && !string.IsNullOrEmpty(proxy.userPassword))
                        {
                            string password = Crypto.DecryptStringAES(proxy.userPassword, Program.sharedSecret, true);
                            proxy.userPassword = password;
                        }

                        Program.logger.WriteLineBold("Server: " + proxy.server);
                        Program.logger.WriteLineBold("Port: " + proxy.port);
                        if (!string.IsNullOrEmpty(proxy.userName)) Program.logger.WriteLineBold("User name: " + proxy.userName);
                        // The password is never printed; only a mask shows that one is set.
                        if (!string.IsNullOrEmpty(proxy.userPassword)) Program.logger.WriteLineBold("Password: ********");
                        if (!string.IsNullOrEmpty(proxy.domain)) Program.logger.WriteLineBold("Domain: " + proxy.domain);
                        Program.proxyServer = new System.Net.WebProxy(proxy.server + ":" + proxy.port + "/", true);
                        // Credentials are attached even when name, password and domain are all
                        // empty.
                        Program.proxyServer.Credentials = new System.Net.NetworkCredential(proxy.userName, proxy.userPassword, proxy.domain);
                        if (!string.IsNullOrEmpty(proxy.bypassList))
                        {
                            // The list is split on commas and semicolons; empty pieces and exact
                            // repeats are dropped. For example "a.com;b.com,,a.com" yields
                            // ["a.com", "b.com"]. The repeat check is case-sensitive and does not
                            // trim spaces.
                            string[] bypass = proxy.bypassList.Split(new char[] { ',', ';' });
                            List<string> list = new List<string>();
                            foreach (string arg in bypass)
                            {
                                if (!string.IsNullOrEmpty(arg))
                                {
                                    if (!list.Contains(arg))
                                        list.Add(arg);
                                }
                            }
                            Program.proxyServer.BypassArrayList.AddRange(list);
                        }
                        okProxy = true;
                    }
                    catch (Exception ex)
                    {
                        // Any exception while decrypting or building the proxy ends the whole
                        // method with its message. If it is thrown after the assignment above,
                        // Program.proxyServer already holds the new, partly set-up proxy.
                        msg = ex.Message;
                        return msg;
                    }
                }
            }

            // Reached only when no check failed; "" means at least one proxy was applied, and
            // "okey" means no entry was enabled.
            if (okProxy)
                msg = "";
            else
                msg = "okey";

            return msg;
        }

        /// <summary>
        /// Checks one expected machine value against what Tools.MachineInfo reports and logs OK or
        /// ERROR. It does nothing when key or value is empty, so callers can pass every field and
        /// only the filled ones are checked.
        /// </summary>
        private static void ValidString(string key, string value)
        {
            bool found = false;
            string newKey = string.Empty;
            string newKeyValue = string.Empty;

            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                // Called before the four queries below, which all read Tools.WMIConn.manScope.
                Tools.WMIConn.ValidAuthentication(true);
                // newKey is used only in the log messages; the lookup below always uses the
                // original key. Keys not listed here are shown as they are.
                newKey = key;
                if (key == "autoResolveAddress") newKey = "internal.plugins.alad.connection.autoAddressResolving";
                if (key == "netBIOSEnabled") newKey = "internal.plugins.alad.connection.netbiosNameQueries";
                if (key == "resolutionType") newKey = "internal.plugins.alad.connection.dnsNameQueries";
                if (key == "logonServerAddress") newKey = "internal.plugins.alad.connection.dnsPrimaryAddress";
                if (key == "alternativeAddress") newKey = "internal.plugins.alad.connection.dnsBackupAddress";
                if (key == "aladBlackBoxCommand") newKey = "internal.plugins.alad.connection.blackBoxCommand";
                if (key == "encryptedConnection") newKey = "internal.plugins.alad.connection.encryptedConnection";
                if (key == "preferGlobalCatalog") newKey = "internal.plugins.alad.connection.preferGlobalCatalog";
                if (key == "sslName") newKey = "internal.plugins.alad.connection.secureConnectionName";
                if (key == "secureMode") newKey = "internal.plugins.alad.connection.secureMode";
                if (key == "portNumber") newKey = "internal.plugins.alad.connection.nonSecurePortNumber";
                if (key == "timeout") newKey = "internal.plugins.alad.connection.responseTimeout";
                if (key == "ccmPreferred") newKey = "internal.plugins.ccmRegBased.useFirstCCMA";
                if (key == "eventCacheSize") newKey = "internal.plugins.cache.addEventCacheSize";
                if (key == "taskProcessingTimeout") newKey = "internal.plugins.considerTaskTimeoutDefault";
                if (key == "filterStatus") newKey = "internal.plugins.lexmarkPrint.queueHandler.filters.filterStatus";
                if (key == "waitOnPrintCommand") newKey = "internal.plugins.lexmarkPrint.queueHandler.reporting.enable";
                if (key == "reportingEnabled") newKey = "internal.plugins.lexmarkPrint.queueHandler.waitOnPrintCommand";
                if (key == "minEffectiveDtOnState") newKey = "internal.plugins.lexmarkPrint.queueHandler.monitoring.minEffectiveDtOnState";
                if (key == "statusTimeout") newKey = "internal.plugins.lexmarkPrint.queueHandler.reporting.timeout.statusTimeout";
                if (key == "printFileTimeout") newKey = "internal.plugins.lexmarkPrint.queueHandler.reporting.timeout.printFileTimeout";
                if (key == "printJobToPortTimeout") newKey = "internal.plugins.lexmarkPrint.queueHandler.reporting.timeout.printJobToPortTimeout";
                if (key == "printJobToFileTimeout") newKey = "internal.plugins.lexmarkPrint.queueHandler.reporting.timeout.printJobToFileTimeout";
                if (key == "printJobToQueueTimeout") newKey = "internal.plugins.lexmarkPrint.queueHandler.reporting.timeout.printJobToQueueTimeout";
                if (key == "manualPollTime") newKey = "internal.plugins.lexmarkPrint.queueHandler.serviceActions.manualPollTime";
                if (key == "overridePollInterval") newKey = "internal.plugins.lexmarkPrint.queueHandler.serviceActions.overridePollInterval";
                if (key == "pollInterval") newKey = "internal.plugins.lexmarkPrint.queueHandler.serviceActions.pollInterval";
                if (key == "conversionDelay") newKey = "internal.plugins.lexmarkPrint.queueHandler.serviceActions.conversionDelay";
                if (key == "serviceExpiration") newKey = "internal.plugins.nls.serviceExpirationDefault";
                if (key == "processorMax") newKey = "internal.plugins.nls.workqueue.processor.max";
                if (key == "busUid") newKey = "internal.plugins.plm.busId";
                if (key == "busAddress") newKey = "internal.plugins.plm.listenerConfig.address";
                if (key == "tcpPort") newKey = "internal.plugins.plm.listenerConfig.port";
                if (key == "tcpIP") newKey = "internal.plugins.plm.tcpListenerConfig.address";
                Program.logger.WriteInfo("Checking " + newKey + "...");
                // All four sources are queried again on every call, even when the first one
                // already holds the key.
                Dictionary<string, string> logicalDisk3 = Tools.MachineInfo.GetLogicalDisk(Tools.WMIConn.manScope, 3);
                Dictionary<string, string> diskDrive = Tools.MachineInfo.GetDiskDrive(Tools.WMIConn.manScope);
                Dictionary<string, string> computerSystem = Tools.MachineInfo.GetComputerSystem(Tools.WMIConn.manScope);
                Dictionary<string, string> operatingSystem = Tools.MachineInfo.GetOperatingSystem(Tools.WMIConn.manScope);
                // Holds the value of the last matching key, which is shown in debug and error
                // output; it stays empty if no source has the key.
                string currValue = string.Empty;
                foreach (string currKey in logicalDisk3.Keys)
                {
                    // Key names are compared without regard to letter case, but the value is then
                    // read with the caller's key exactly as given.
                    if (currKey.ToLower() == key.ToLower())
                    {
                        currValue = logicalDisk3[key];
                        if (logicalDisk3[key] == value)
                        {
                            found = true;
                        }
                        // Numeric values act as a minimum. An expected "8" passes for an actual
                        // "16" but fails for "4"; the text comparison above handles exact matches.
                        if (Tools.Misc.isNumber(logicalDisk3[key]) && Tools.Misc.isNumber(value) && System.Convert.ToInt64(logicalDisk3[key]) >= System.Convert.ToInt64(value))
                        {
                            found = true;
                        }
                    }
                }
                // Sources are tried in a fixed order: logical disk, disk drive, computer system,
                // operating system. A later source is searched only while no match has been found.
                if (!found)
                {
                    foreach (string currKey2 in diskDrive.Keys)
                    {
                        if (currKey2.ToLower() == key.ToLower())
                        {
                            currValue = diskDrive[key];
                            if (diskDrive[key] == value)
                            {
                                found = true;
                            }
                            if (Tools.Misc.isNumber(diskDrive[key]) && Tools.Misc.isNumber(value) && System.Convert.ToInt64(diskDrive[key]) >= System.Convert.ToInt64(value))
                            {
                                found = true;
                            }
                        }
                    }
                }
                if (!found)
                {
                    foreach (string currKey3 in computerSystem.Keys)
                    {
                        if (currKey3.ToLower() == key.ToLower())
                        {
                            currValue = computerSystem[key];
                            if (computerSystem[key] == value)
                            {
                                found = true;
                            }
                            // Only the computer-system values also pass on a case-insensitive
                            // substring match, so an expected "dell" passes for an actual "Dell
                            // Inc.".
                            if (computerSystem[key].ToLower().Contains(value.ToLower()))
                            {
                                found = true;
                            }
                            if (Tools.Misc.isNumber(computerSystem[key]) && Tools.Misc.isNumber(value) && System.Convert.ToInt64(computerSystem[key]) >= System.Convert.ToInt64(value))
                            {
                                found = true;
                            }
                        }
                    }
                }
                if (!found)
                {
                    foreach (string currKey4 in operatingSystem.Keys)
                    {
                        if (currKey4.ToLower() == key.ToLower())
                        {
                            currValue = operatingSystem[key];
                            if (operatingSystem[key] == value)
                            {
                                found = true;
                            }
                            if (Tools.Misc.isNumber(operatingSystem[key]) && Tools.Misc.isNumber(value) && System.Convert.ToInt64(operatingSystem[key]) >= System.Convert.ToInt64(value))
                            {
                                found = true;
                            }
                        }
                    }
                }
                // Failure covers both a key missing from every source and a value that did not
                // pass any rule.
                if (!found)
                {
                    Program.logger.WriteLineRed("ERROR ", false);
                    if (Program.debug)
                    {
                        Program.logger.WriteLineDim("KEY: " + key + " EXPECTED: " + value + " VALUE: " + currValue + " ");
                    }
                    // The error is reported through WriteLineError with code 1 after the red ERROR
                    // marker.
                    Program.logger.WriteLineError("\r\nFailed to validate" + newKey + " Error Code (1)\r\n", 1);
                    return;
                }
                else
                {
                    // In debug mode the OK marker is followed by the key, expected and actual
                    // values; otherwise only "OK" is written.
                    if (Program.debug)
                    {
                        Program.logger.WriteLineGreen("OK ", false);
                        Program.logger.WriteLineDim("KEY: " + key + " EXPECTED: " + value + " VALUE: " + currValue + " ");
                        return;
                    }
                    Program.logger.WriteLineGreen("OK", false);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs the machine checks of each validation entry whose normalized id equals the
        /// normalized id passed in. If several entries share that id, all of them run in list
        /// order.
        /// </summary>
        public static void RunValidations(string id, RemoteTasks tasks)
        {
            // The id is normalized with the same call used on each entry's id below, so both sides
            // are compared in the same form.
            id = RemoteTools.SetStringProperty(id, false, false);
            RemoteTasks.Validation validations = new RemoteTasks.Validation();
            foreach (RemoteTasks.Validation validation in tasks.Validations)
            {
                // The normalized id is written back onto the entry, so the task's validation list
                // is changed by this call.
                validation.id = RemoteTools.SetStringProperty(validation.id, false, false);
                if (id == validation.id)
                {
                    // Each check logs its own result and returns, so a failed check does not stop
                    // the ones after it; empty fields are skipped inside ValidString.
                    ValidString("bootDevice", validation.bootDevice);
                    ValidString("buildNumber", validation.buildNumber);
                    ValidString("LogicalDiskCaption", validation.LogicalDiskCaption);
                    ValidString("codeSet", validation.codeSet);
                    ValidString("codeSet", validation.codeSet);
                    ValidString("countryCode", validation.countryCode);
                    ValidString("CSDVersion", validation.CSDVersion);
                    ValidString("currentTimeZone", validation.currentTimeZone);
                    ValidString("daylightInEffect", validation.daylightInEffect);
                    ValidString("description", validation.description);
                    ValidString("DNSHostName", validation.DNSHostName);
                    ValidString("domain", validation.domain);
                    ValidString("encryptionLevel", validation.encryptionLevel);
                    ValidString("freePhysicalMemory", validation.freePhysicalMemory);
                    ValidString("logicalDiskFreeSpace", validation.logicalDiskFreeSpace);
                    ValidString("freeSpaceInPagingFiles", validation.freeSpaceInPagingFiles);
                    ValidString("freeVirtualMemory", validation.freeVirtualMemory);
                    ValidString("manufacturer", validation.manufacturer);
                    ValidString("model", validation.model);
                    ValidString("LogicalDiskName", validation.LogicalDiskName);
                    ValidString("numberOfLogicalProcessors", validation.numberOfLogicalProcessors);
                    ValidString("numberOfProcessors", validation.numberOfProcessors);
                    ValidString("organization", validation.organization);
                    ValidString("OSArchitecture", validation.OSArchitecture);
                    ValidString("OSLanguage", validation.OSLanguage);
                    ValidString("LogicalDiskPartitions", validation.LogicalDiskPartitions);
                    ValidString("partOfDomain", validation.partOfDomain);
                    ValidString("primaryOwnerName", validation.primaryOwnerName);
                    ValidString("registeredUser", validation.registeredUser);
                    ValidString("serialNumber", validation.serialNumber);
                    ValidString("servicePackMajorVersion", validation.servicePackMajorVersion);
                    ValidString("LogicalDiskSize", validation.LogicalDiskSize);
                    ValidString("sizeStoredInPagingFiles", validation.sizeStoredInPagingFiles);
                    ValidString("logicalDiskFileSystem", validation.logicalDiskFileSystem);
                    ValidString("systemDevice", validation.systemDevice);
                    ValidString("systemDirectory", validation.systemDirectory);
                    ValidString("systemDrive", validation.systemDrive);
                    ValidString("systemType", validation.systemType);
                    ValidString("totalPhysicalMemory", validation.totalPhysicalMemory);
                    ValidString("totalVirtualMemorySize", validation.totalVirtualMemorySize);
                    ValidString("userName", validation.userName);
                    ValidString("version", validation.version);
                    ValidString("windowsDirectory", validation.windowsDirectory);
                    ValidString("workgroup", validation.workgroup);
                }
            }
        }

        /// <summary>
        /// Stores a property in Program.userProperties, replacing an existing entry of the same
        /// name. Before storing, it can substitute text inside the value. The debug flag only
        /// controls logging.
        /// </summary>
        public static void SetupProperty(string propertyName, string value, string replaceValueNew, string replaceValueOld, bool debug = true)
        {
            // All four inputs are normalized the same way before any check or replacement.
            propertyName = RemoteTools.SetStringProperty(propertyName, false, false);
            value = RemoteTools.SetStringProperty(value, false, false);
            replaceValueNew = RemoteTools.SetStringProperty(replaceValueNew, false, false);
            replaceValueOld = RemoteTools.SetStringProperty(replaceValueOld, false, false);

            if (!string.IsNullOrEmpty(propertyName))
            {
                // An existing entry is removed first so that the Add at the end does not throw for
                // a duplicate name.
                if (Program.userProperties.ContainsKey(propertyName))
                {
                    Program.userProperties.Remove(propertyName);

                    if (!string.IsNullOrEmpty(replaceValueOld))
                    {
                        // A missing replacement text means the old text is simply removed from the
                        // value.
                        if (string.IsNullOrEmpty(replaceValueNew)) replaceValueNew = string.Empty;
                        // Replaces every occurrence, case-sensitively. With value "C:\old\x", old
                        // "old" and new "new", the result is "C:\new\x".
                        value = value.Replace(replaceValueOld, replaceValueNew);
                    }
                    if (debug) Program.logger.WriteInfo("Property " + propertyName + " overriding value by: " + value + "...");
                }
                else
                {
                    // The same substitution is applied when the property is new; only the log
                    // message differs between the two branches.
                    if (!string.IsNullOrEmpty(replaceValueOld))
                    {
                        if (string.IsNullOrEmpty(replaceValueNew)) replaceValueNew = string.Empty;
                        value = value.Replace(replaceValueOld, replaceValueNew);
                    }

                    if (debug) Program.logger.WriteInfo("Creating product property " + propertyName + " with value " + value + "...");
                }
                // Runs in both branches, so after the call the name always maps to the possibly
                // substituted value.
                Program.userProperties.Add(propertyName, value);
                if (debug) Program.logger.WriteLineGreen("OK", false);
            }
        }
    }
}
