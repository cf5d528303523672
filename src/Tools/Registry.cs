using System;
using System.Management;
using Evteno;

namespace Tools
{
    /// <summary>
    /// Registry of the machine behind a WMI scope, through StdRegProv in root\default. A path may
    /// start with a hive name ("HKEY_CURRENT_USER\Environment"); without one HKEY_LOCAL_MACHINE is
    /// used. Failures are logged when debug is set and come back as false or an empty string.
    /// </summary>
    public class Registry
    {
        /// <summary>
        /// StdRegProv takes these predefined handle values as hDefKey. The names must stay the hive
        /// names, because SplitHive parses them from the start of a path.
        /// </summary>
        public enum RegHive : uint
        {
            HKEY_CLASSES_ROOT = 0x80000000,
            HKEY_CURRENT_USER = 0x80000001,
            HKEY_LOCAL_MACHINE = 0x80000002,
            HKEY_USERS = 0x80000003,
            HKEY_CURRENT_CONFIG = 0x80000005
        }

        /// <summary>
        /// These are the codes EnumValues returns in Types, and the names are what
        /// TryParseValueType accepts from a task file.
        /// </summary>
        public enum RegValueType
        {
            REG_SZ = 1,
            REG_EXPAND_SZ = 2,
            REG_BINARY = 3,
            REG_DWORD = 4,
            REG_MULTI_SZ = 7,
            REG_QWORD = 11
        }

        public static string ReadRegistryValue(string registryPath, string valueName, ManagementScope manScope, bool debug = true)
        {
            // A null path becomes empty, which SplitHive maps to the root of HKEY_LOCAL_MACHINE.
            registryPath = RemoteTools.SetStringProperty(registryPath, true, false) ?? string.Empty;
            RegHive hive = SplitHive(ref registryPath);
            return ReadRegistryValue(registryPath, valueName, hive, manScope, debug);
        }

        public static string ReadRegistryValue(string registryKey, string valueName, RegHive hive, ManagementScope manScope, bool debug = true)
        {
            valueName = RemoteTools.SetStringProperty(valueName, true, false) ?? string.Empty;
            Begin("Reading registry value '" + valueName + "' from '" + hive + "\\" + registryKey + "'...", debug);
            try
            {
                // The value's type decides which Get method and which out field hold its data.
                ManagementBaseObject values = Invoke(manScope, "EnumValues", hive, registryKey, null, null, null);
                string[] names = (string[])values["sNames"];
                // Names match case-insensitively. A key with no values gives null sNames and takes
                // the not-found path.
                int index = names == null ? -1 : Array.FindIndex(names, n => string.Equals(n, valueName, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    throw new InvalidOperationException("Registry value '" + valueName + "' was not found in '" + hive + "\\" + registryKey + "'.");
                }
                // Types runs parallel to sNames, so the same index gives this value's type code.
                RegValueType type = (RegValueType)Convert.ToInt32(((Array)values["Types"]).GetValue(index));
                // For example, REG_DWORD calls GetDWORDValue and reads uValue, while REG_MULTI_SZ
                // calls GetMultiStringValue and reads sValue.
                object data = Invoke(manScope, "Get" + MethodName(type), hive, registryKey, valueName, null, null)[DataField(type)];

                string text;
                if (data is string[])
                {
                    // This is the comma form that SetRegistryValue splits again. An item that
                    // itself contains a comma comes back as two items.
                    text = string.Join(",", (string[])data);
                }
                else if (data is byte[])
                {
                    // BitConverter gives "01-FF", and this turns it into "01,FF", which
                    // SetRegistryValue parses back as hex bytes.
                    text = BitConverter.ToString((byte[])data).Replace('-', ',');
                }
                else
                {
                    // DWORD and QWORD values come out as decimal text.
                    text = Convert.ToString(data);
                }
                End(null, debug);
                return text ?? string.Empty;
            }
            catch (Exception ex)
            {
                End(ex, debug);
                // On failure the caller sees the same empty string as for an empty value; only the
                // debug log tells them apart.
                return string.Empty;
            }
        }

        /// <summary>
        /// valueType is a type name read from a task file, such as "REG_SZ"; empty means REG_SZ.
        /// </summary>
        public static bool SetRegistryValue(string registryPath, string valueName, string valueData, string valueType, ManagementScope manScope, bool debug = true)
        {
            // A null or empty type name parses as REG_SZ.
            valueType = RemoteTools.SetStringProperty(valueType, true, false);
            RegValueType type;
            // An unknown type is logged as a failure, and the registry is never touched.
            if (!TryParseValueType(valueType, out type))
            {
                Begin("Writing registry value '" + valueName + "'...", debug);
                End(new ArgumentException("Unknown registry value type '" + valueType + "'."), debug);
                return false;
            }
            return SetRegistryValue(registryPath, valueName, valueData, type, manScope, debug);
        }

        /// <summary>
        /// REG_MULTI_SZ and REG_BINARY data are comma separated (strings, or hex bytes such as
        /// "01,ff"), as ReadRegistryValue gives them back.
        /// </summary>
        public static bool SetRegistryValue(string registryPath, string valueName, string valueData, RegValueType valueType, ManagementScope manScope, bool debug = true)
        {
            registryPath = RemoteTools.SetStringProperty(registryPath, true, false) ?? string.Empty;
            valueName = RemoteTools.SetStringProperty(valueName, true, false) ?? string.Empty;
            valueData = RemoteTools.SetStringProperty(valueData, true, false) ?? string.Empty;
            RegHive hive = SplitHive(ref registryPath);
            Begin("Writing registry value '" + valueName + "' (" + valueType + ") to '" + hive + "\\" + registryPath + "'...", debug);
            try
            {
                object data;
                switch (valueType)
                {
                    case RegValueType.REG_DWORD:
                        // This expects decimal text. "abc", "" or "-1" throws here, and the catch
                        // below turns that into false.
                        data = Convert.ToUInt32(valueData);
                        break;
                    case RegValueType.REG_QWORD:
                        data = Convert.ToUInt64(valueData);
                        break;
                    case RegValueType.REG_MULTI_SZ:
                        // Empty entries are kept, so "a,,b" gives three strings and empty data
                        // gives one empty string.
                        data = valueData.Split(',');
                        break;
                    case RegValueType.REG_BINARY:
                        // Each piece is hex with optional spaces, so "01, ff" gives {0x01, 0xFF}.
                        // Empty data gives a zero-length array.
                        data = Array.ConvertAll(valueData.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), b => Convert.ToByte(b.Trim(), 16));
                        break;
                    default:
                        // REG_SZ and REG_EXPAND_SZ are written as text, unchanged.
                        data = valueData;
                        break;
                }
                Invoke(manScope, "Set" + MethodName(valueType), hive, registryPath, valueName, DataField(valueType), data);
                End(null, debug);
                return true;
            }
            catch (Exception ex)
            {
                End(ex, debug);
                return false;
            }
        }

        public static bool DeleteRegistryValue(string registryPath, string valueName, ManagementScope manScope, bool debug = true)
        {
            registryPath = RemoteTools.SetStringProperty(registryPath, true, false) ?? string.Empty;
            valueName = RemoteTools.SetStringProperty(valueName, true, false) ?? string.Empty;
            RegHive hive = SplitHive(ref registryPath);
            return Change("DeleteValue", "Deleting registry value '" + valueName + "' from '" + hive + "\\" + registryPath + "'...", hive, registryPath, valueName, manScope, debug);
        }

        public static bool CreateRegistryKey(string registryPath, ManagementScope manScope, bool debug = true)
        {
            registryPath = RemoteTools.SetStringProperty(registryPath, true, false) ?? string.Empty;
            RegHive hive = SplitHive(ref registryPath);
            return Change("CreateKey", "Creating registry key '" + hive + "\\" + registryPath + "'...", hive, registryPath, null, manScope, debug);
        }

        /// <summary>
        /// StdRegProv deletes only a key without subkeys.
        /// </summary>
        public static bool DeleteRegistryKey(string registryPath, ManagementScope manScope, bool debug = true)
        {
            registryPath = RemoteTools.SetStringProperty(registryPath, true, false) ?? string.Empty;
            RegHive hive = SplitHive(ref registryPath);
            return Change("DeleteKey", "Deleting registry key '" + hive + "\\" + registryPath + "'...", hive, registryPath, null, manScope, debug);
        }

        /// <summary>
        /// Shared by the key and value methods that send no data. A null valueName leaves
        /// sValueName unset.
        /// </summary>
        private static bool Change(string method, string info, RegHive hive, string registryKey, string valueName, ManagementScope manScope, bool debug)
        {
            Begin(info, debug);
            try
            {
                Invoke(manScope, method, hive, registryKey, valueName, null, null);
                End(null, debug);
                return true;
            }
            catch (Exception ex)
            {
                End(ex, debug);
                return false;
            }
        }

        /// <summary>
        /// A type name in any case, such as "reg_dword"; empty means REG_SZ.
        /// </summary>
        internal static bool TryParseValueType(string valueType, out RegValueType type)
        {
            type = RegValueType.REG_SZ;
            // Enum.TryParse also accepts numbers. IsDefined therefore lets "4" through as
            // REG_DWORD but rejects "5". A name that is only spaces fails.
            return string.IsNullOrEmpty(valueType) || (Enum.TryParse(valueType.Trim(), true, out type) && Enum.IsDefined(typeof(RegValueType), type));
        }

        /// <summary>
        /// Takes a leading hive name off the path; HKEY_LOCAL_MACHINE when there is none.
        /// </summary>
        internal static RegHive SplitHive(ref string registryPath)
        {
            // Outer backslashes go first, so "\HKEY_USERS\x\" is read as "HKEY_USERS\x".
            registryPath = registryPath.Trim('\\');
            int slash = registryPath.IndexOf('\\');
            string first = slash < 0 ? registryPath : registryPath.Substring(0, slash);
            RegHive hive;
            // The prefix test keeps a numeric first segment from parsing as a hive. Short forms
            // such as "HKLM" are not hives, so they stay in the path under HKEY_LOCAL_MACHINE.
            if (first.StartsWith("HKEY_", StringComparison.OrdinalIgnoreCase) && Enum.TryParse(first, true, out hive))
            {
                // A bare hive name leaves an empty subkey, which is the hive's root.
                registryPath = slash < 0 ? string.Empty : registryPath.Substring(slash + 1);
                return hive;
            }
            // The path is left as it was; the whole of it is the key.
            return RegHive.HKEY_LOCAL_MACHINE;
        }

        /// <summary>
        /// This is the suffix after Get or Set. REG_SZ and any other type use StringValue.
        /// </summary>
        private static string MethodName(RegValueType type)
        {
            switch (type)
            {
                case RegValueType.REG_EXPAND_SZ: return "ExpandedStringValue";
                case RegValueType.REG_BINARY: return "BinaryValue";
                case RegValueType.REG_DWORD: return "DWORDValue";
                case RegValueType.REG_MULTI_SZ: return "MultiStringValue";
                case RegValueType.REG_QWORD: return "QWORDValue";
                default: return "StringValue";
            }
        }

        private static string DataField(RegValueType type)
        {
            // String types carry data in sValue; DWORD, QWORD and binary use uValue.
            return type == RegValueType.REG_SZ || type == RegValueType.REG_EXPAND_SZ || type == RegValueType.REG_MULTI_SZ ? "sValue" : "uValue";
        }

        /// <summary>
        /// Calls one StdRegProv method on the scope's machine; a non-zero ReturnValue throws.
        /// </summary>
        private static ManagementBaseObject Invoke(ManagementScope manScope, string method, RegHive hive, string registryKey, string valueName, string dataField, object data)
        {
            // This targets root\default on the same server, with the same connection options,
            // whatever namespace manScope names. A new scope is made on each call.
            ManagementScope scope = new ManagementScope(@"\\" + manScope.Path.Server + @"\root\default", manScope.Options);
            using (ManagementClass registry = new ManagementClass(scope, new ManagementPath("StdRegProv"), null))
            {
                ManagementBaseObject inParams = registry.GetMethodParameters(method);
                inParams["hDefKey"] = (uint)hive;
                inParams["sSubKeyName"] = registryKey;
                // Key methods take no sValueName, so it is only set when given.
                if (valueName != null)
                {
                    inParams["sValueName"] = valueName;
                }
                if (dataField != null)
                {
                    inParams[dataField] = data;
                }
                ManagementBaseObject outParams = registry.InvokeMethod(method, inParams, null);
                // A nonzero code, such as a missing key, throws, and callers turn that into a
                // logged false or an empty string.
                uint returnValue = Convert.ToUInt32(outParams["ReturnValue"]);
                if (returnValue != 0)
                {
                    throw new InvalidOperationException("StdRegProv." + method + " on '" + hive + "\\" + registryKey + "' returned error " + returnValue + ".");
                }
                return outParams;
            }
        }

        private static void Begin(string info, bool debug)
        {
            if (debug)
            {
                Program.logger.WriteInfo(info);
            }
        }

        /// <summary>
        /// Begin and End write nothing when debug is false.
        /// </summary>
        private static void End(Exception ex, bool debug)
        {
            if (!debug)
            {
                return;
            }
            if (ex == null)
            {
                Program.logger.WriteLineGreen("Success", false);
            }
            else
            {
                Program.logger.WriteLineRed("Error", false);
                Program.logger.WriteLineError(ex.Message, 1);
            }
        }
    }
}
