/*
 * Reads hardware and operating-system details over WMI and returns them as flat string
 * dictionaries. Each public static method runs a select-all query for one WMI class through the
 * caller's ManagementScope, walks every property of every returned object, and keeps only a fixed
 * set of property names. Values are stored as strings, and chosen size properties are turned into
 * whole numbers by truncating integer division. The methods share no state and need no call order,
 * and the scope and its connection belong to the caller. Any exception during the query or the
 * loop is swallowed, so a caller always gets a dictionary back, though it may be partial or empty.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;

namespace Tools
{
    /// <summary>
    /// Stateless holder of the static query methods; each call builds its own searcher and result
    /// dictionary.
    /// </summary>
    class MachineInfo
    {
        /// <summary>
        /// Win32_ComputerSystem class represents a computer system running Windows
        /// </summary>
        public static Dictionary<string, string> GetComputerSystem(ManagementScope manScope)
        {
            string strTargetClass = "Win32_ComputerSystem";
            // Divisor for TotalPhysicalMemory, truncating: 17179869184 bytes / 1048576 = 16384,
            // and 1572864 gives 1.
            int intTotalVisibleMemorySizeConverter = 1048576;  //B => MB
            Int64 converted = 0;
            // Raised by a name match below and cleared once the value is stored, so each kept
            // property is recorded once and the flag does not carry over to the next property.
            bool bRecordValue = false;

            // Keys are the WMI property names; the ignore-case comparer lets callers look up
            // "model" or "MODEL" alike.
            Dictionary<string, string> DictValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                // The class name is fixed text, so no caller input reaches the query string; the
                // scope alone decides which machine answers.
                ObjectQuery oQuery = new ObjectQuery("select * from " + strTargetClass);
                ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(manScope, oQuery);

                // Every returned instance is written into the same dictionary. Add throws when a
                // key is already present, so a second instance fails on its first kept property,
                // the empty catch ends both loops, and the result holds the first instance's
                // values.
                foreach (ManagementObject oReturn in oSearcher.Get())
                {
                    PropertyDataCollection oProperties = oReturn.Properties;
                    foreach (PropertyData oProperty in oProperties)
                    {
                        // Each listed name only raises the flag; the storing happens in the shared
                        // block further down, so keeping one more property means adding one more
                        // name check here.
                        if (oProperty.Name == "Model")
                            bRecordValue = true;

                        if (oProperty.Name == "Manufacturer")
                            bRecordValue = true;

                        if (oProperty.Name == "PartOfDomain")
                            bRecordValue = true;

                        if (oProperty.Name == "Domain")
                            bRecordValue = true;

                        if (oProperty.Name == "DomainRole")
                            bRecordValue = true;

                        if (oProperty.Name == "BootupState")
                            bRecordValue = true;

                        if (oProperty.Name == "NumberOfProcessors")
                            bRecordValue = true;

                        if (oProperty.Name == "NumberOfLogicalProcessors")
                            bRecordValue = true;

                        if (oProperty.Name == "PowerState")
                            bRecordValue = true;

                        if (oProperty.Name == "Workgroup")
                            bRecordValue = true;

                        if (oProperty.Name == "Roles")
                            bRecordValue = true;

                        if (oProperty.Name == "PCSystemTypeEx")
                            bRecordValue = true;

                        // TotalPhysicalMemory never raises the flag, so it is stored only here, as
                        // the converted number. Convert.ToInt64 turns a null value into 0, so a
                        // missing reading shows as "0" rather than an empty string.
                        if (oProperty.Name == "TotalPhysicalMemory")
                        {
                            converted = Convert.ToInt64(oProperty.Value) / intTotalVisibleMemorySizeConverter;
                            DictValues.Add(oProperty.Name, converted.ToString());
                        }

                        if (bRecordValue)
                        {
                            // A null value is stored as an empty string, so a kept key is present
                            // whenever its property was enumerated.
                            if (oProperty.Value != null)
                            {
                                DictValues.Add(oProperty.Name, oProperty.Value.ToString());
                            }
                            else
                            {
                                DictValues.Add(oProperty.Name, "");
                            }
                            bRecordValue = false;
                        }
                    }
                }
            }
            catch { }

            // Reached both after success and after any swallowed failure, so callers cannot tell
            // an empty result from a query that could not run.
            return DictValues;
        }

        /// <summary>
        /// Win32_DiskDrive class represents a physical disk drive on the computer system
        /// </summary>
        public static Dictionary<string, string> GetDiskDrive(ManagementScope manScope)
        {
            // Follows the same flag-and-convert pattern as GetComputerSystem, keeping Model,
            // InterfaceType and Size.
            string strTargetClass = "Win32_DiskDrive";
            // Size is divided and truncated: a drive reporting 500107862016 bytes is stored as
            // "476940".
            int intTotalVisibleMemorySizeConverter = 1048576;  //B => MB
            Int64 converted = 0;
            bool bRecordValue = false;

            Dictionary<string, string> DictValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                ObjectQuery oQuery = new ObjectQuery("select * from " + strTargetClass);
                ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(manScope, oQuery);

                // With several disk drives, the second drive's first kept property meets an
                // existing key, Add throws and the catch stops the walk, so only the first drive
                // enumerated is reported.
                foreach (ManagementObject oReturn in oSearcher.Get())
                {
                    PropertyDataCollection oProperties = oReturn.Properties;
                    foreach (PropertyData oProperty in oProperties)
                    {
                        if (oProperty.Name == "Model")
                            bRecordValue = true;

                        if (oProperty.Name == "InterfaceType")
                            bRecordValue = true;

                        // Size bypasses the flag and is stored only in converted form; a null Size
                        // becomes "0".
                        if (oProperty.Name == "Size")
                        {
                            converted = Convert.ToInt64(oProperty.Value) / intTotalVisibleMemorySizeConverter;
                            DictValues.Add(oProperty.Name, converted.ToString());
                        }
    

                        if (bRecordValue)
                        {
                            if (oProperty.Value != null)
                            {
                                DictValues.Add(oProperty.Name, oProperty.Value.ToString());
                            }
                            else
                            {
                                DictValues.Add(oProperty.Name, "");
                            }
                            bRecordValue = false;
                        }
                    }
                }
            }
            catch { }

            return DictValues;
        }

        /// <summary>
        /// Win32_LogicalDisk class Represents a data source that resolves to an actual local storage device on a Win32 system.
        /// </summary>
        public static Dictionary<string, string> GetLogicalDisk(ManagementScope manScope, int driveType = 3)
        {
            string strTargetClass = "Win32_LogicalDisk";
            int intTotalVisibleMemorySizeConverter = 1048576;  //B => MB
            bool bRecordValue = false;
            Int64 converted = 0;

            Dictionary<string, string> DictValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // driveType is an int, so only a number is concatenated into the where clause. The
            // filtering happens in WMI, and with the default the query reads select * from
            // Win32_LogicalDisk where DriveType = 3.
            ObjectQuery oQuery = new ObjectQuery("select * from " + strTargetClass + " where DriveType = " + driveType);

            try
            {
                ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(manScope, oQuery);

                // When more than one disk matches, the duplicate-key exception described in
                // GetDiskDrive leaves only the first disk's values in the result.
                foreach (ManagementObject oReturn in oSearcher.Get())
                {
                    PropertyDataCollection oProperties = oReturn.Properties;
                    foreach (PropertyData oProperty in oProperties)
                    {
                        if (oProperty.Name == "Name")
                            bRecordValue = true;

                        if (oProperty.Name == "FileSystem")
                            bRecordValue = true;

                        if (oProperty.Name == "DriveType")
                            bRecordValue = true;

                        // FreeSpace and Size are both converted by truncating division, so a disk
                        // with 1048575 bytes free reports "0".
                        if (oProperty.Name == "FreeSpace")
                        {
                            converted = Convert.ToInt64(oProperty.Value) / intTotalVisibleMemorySizeConverter;
                            DictValues.Add(oProperty.Name, converted.ToString());
                        }

                        if (oProperty.Name == "Size")
                        {
                            converted = Convert.ToInt64(oProperty.Value) / intTotalVisibleMemorySizeConverter;
                            DictValues.Add(oProperty.Name, converted.ToString());
                        }
             
                        // DriveType is stored as the raw string form of the number returned, for
                        // example "3" under the default filter.
                        if (bRecordValue)
                        {
                            if (oProperty.Value != null)
                            {
                                DictValues.Add(oProperty.Name, oProperty.Value.ToString());
                            }
                            else
                            {
                                DictValues.Add(oProperty.Name, "");
                            }
                            bRecordValue = false;
                        }
                    }
                }
            }
            catch { }

            return DictValues;
        }

        /// <summary>
        /// Win32_OperatingSystem class
        /// </summary>
        public static Dictionary<string, string> GetOperatingSystem(ManagementScope manScope)
        {
            string strTargetClass = "Win32_OperatingSystem";
            // Truncating divisor for SizeStoredInPagingFiles, FreePhysicalMemory and
            // TotalVirtualMemorySize: 16777216 / 1048576 = 16, while 900000 / 1048576 = 0.
            int intTotalVisibleMemorySizeConverter = 1048576;  //KB => GB
            // Used only for TotalVisibleMemorySize, so that value ends up on a finer scale than
            // the other three: 16777216 / 1024 = 16384.
            int intComputerMemorySizeConverter = 1024;  //KB => MB
            bool bRecordValue = false;
            Int64 converted = 0;

            Dictionary<string, string> DictValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // Built before the try, so only the search and the enumeration are covered by the
            // swallowing catch.
            ObjectQuery oQuery = new ObjectQuery("select * from " + strTargetClass);

            try
            {
                ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(manScope, oQuery);

                foreach (ManagementObject oReturn in oSearcher.Get())
                {
                    PropertyDataCollection oProperties = oReturn.Properties;
                    foreach (PropertyData oProperty in oProperties)
                    {
                        // Flagged names are stored as the ToString text of whatever WMI returns,
                        // so numbers and booleans arrive as text such as "True" and need parsing
                        // by callers.
                        if (oProperty.Name == "Caption")
                            bRecordValue = true;

                        if (oProperty.Name == "BootDevice")
                            bRecordValue = true;

                        if (oProperty.Name == "BuildNumber")
                            bRecordValue = true;

                        if (oProperty.Name == "BuildType")
                            bRecordValue = true;

                        if (oProperty.Name == "CountryCode")
                            bRecordValue = true;

                        if (oProperty.Name == "CurrentTimeZone")
                            bRecordValue = true;

                        if (oProperty.Name == "DataExecutionPrevention_Available")
                            bRecordValue = true;

                        if (oProperty.Name == "DataExecutionPrevention_32BitApplications")
                            bRecordValue = true;

                        if (oProperty.Name == "DataExecutionPrevention_Drivers")
                            bRecordValue = true;

                        if (oProperty.Name == "DataExecutionPrevention_SupportPolicy")
                            bRecordValue = true;

                        if (oProperty.Name == "Debug")
                            bRecordValue = true;

                        if (oProperty.Name == "Description")
                            bRecordValue = true;

                        if (oProperty.Name == "Distributed")
                            bRecordValue = true;

                        if (oProperty.Name == "Locale")
                            bRecordValue = true;

                        if (oProperty.Name == "NumberOfLicensedUsers")
                            bRecordValue = true;

                        if (oProperty.Name == "NumberOfProcesses")
                            bRecordValue = true;

                        if (oProperty.Name == "NumberOfUsers")
                            bRecordValue = true;

                        if (oProperty.Name == "OSLanguage")
                            bRecordValue = true;

                        if (oProperty.Name == "OSType")
                            bRecordValue = true;

                        if (oProperty.Name == "Organization")
                            bRecordValue = true;

                        if (oProperty.Name == "ProductType")
                            bRecordValue = true;

                        if (oProperty.Name == "RegisteredUser")
                            bRecordValue = true;

                        if (oProperty.Name == "Status")
                            bRecordValue = true;

                        if (oProperty.Name == "SuiteMask")
                            bRecordValue = true;

                        if (oProperty.Name == "SystemDevice")
                            bRecordValue = true;

                        if (oProperty.Name == "SystemDrive")
                            bRecordValue = true;

                        if (oProperty.Name == "Version")
                            bRecordValue = true;

                        // These four memory properties skip the flag and are stored only as
                        // converted numbers; callers never see them in the units WMI reported.
                        if (oProperty.Name == "SizeStoredInPagingFiles")
                        {
                            converted = Convert.ToInt64(oProperty.Value) / intTotalVisibleMemorySizeConverter;
                            DictValues.Add(oProperty.Name, converted.ToString());
                        }

                        if (oProperty.Name == "FreePhysicalMemory")
                        {
                            converted = Convert.ToInt64(oProperty.Value) / intTotalVisibleMemorySizeConverter;
                            DictValues.Add(oProperty.Name, converted.ToString());
                        }

                        if (oProperty.Name == "TotalVirtualMemorySize")
                        {
                            converted = Convert.ToInt64(oProperty.Value) / intTotalVisibleMemorySizeConverter;
                            DictValues.Add(oProperty.Name, converted.ToString());
                        }

                        // Uses the smaller divisor, so the memory values are on different scales:
                        // FreePhysicalMemory 4194304 becomes "4" while TotalVisibleMemorySize
                        // 16777216 becomes "16384", and the two must not be compared directly.
                        if (oProperty.Name == "TotalVisibleMemorySize")
                        {
                            converted = Convert.ToInt64(oProperty.Value)/ intComputerMemorySizeConverter;
                            DictValues.Add(oProperty.Name, converted.ToString());
                        }

                        // Only properties whose name check raised the flag reach this block; the
                        // converted memory properties above have already been added and are not
                        // added a second time.
                        if (bRecordValue)
                        {
                            if (oProperty.Value != null)
                            {
                                DictValues.Add(oProperty.Name, oProperty.Value.ToString());
                            }
                            else
                            {
                                DictValues.Add(oProperty.Name, "");
                            }
                            // Cleared before the next property, since the name checks only ever
                            // set the flag and never clear it.
                            bRecordValue = false;
                        }
                    }
                }
            }
            catch { }

            // On success this holds one entry per kept property of the operating-system instance;
            // after a failure it holds whatever was added before the exception.
            return DictValues;
        }
    }
}
