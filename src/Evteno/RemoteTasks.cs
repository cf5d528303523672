/*
 * Defines the object model that XmlSerializer maps a RemoteTasks XML document onto: a root object
 * holding six lists, each written as a wrapper element whose child elements carry their data only
 * in attributes. Task is one flat record with a field for every attribute any task kind may use,
 * so a given Task element fills only a few fields and leaves the rest null. Property and Setting
 * are name/value pairs, Proxy holds connection settings and Validation holds a set of machine
 * facts, all as text. The types have no behaviour, and nothing here converts, defaults or checks
 * any of the strings.
 */
using System;
using System.Configuration;
using System.Collections.Generic;

using System.IO;
using System.Security.Cryptography;

using System.Xml;
using System.Xml.Serialization;

using System.Net.Mail;
using System.Net.Configuration;


using System.Management;

namespace Evteno
{
#region Remote Tasks
    /// <summary>
    /// With Namespace null the root element is read and written without an XML namespace.
    /// IsNullable true makes a null root serialize as an element marked xsi:nil instead of being
    /// left out. ElementName fixes the root name as RemoteTasks, so renaming the class would not
    /// change the XML.
    /// </summary>
    [XmlRoot(Namespace = null, IsNullable = true, ElementName = "RemoteTasks")]
    public class RemoteTasks
    {
        /// <summary>
        /// Must stay public, with a parameterless constructor, for XmlSerializer to handle it.
        /// Every field is a String attribute named exactly as the field, case included. For
        /// example, &lt;Task label="start" command="run"/&gt; sets label to "start" and command to
        /// "run" and leaves every other field null. A present but empty attribute gives an empty
        /// string, not null. The #region headings only group fields by the task kinds they are
        /// named for and have no effect on the XML.
        /// </summary>
        public class Task
        {
            #region Generic
            /// <summary>
            /// Held as text, so "0" and "00" stay different strings, and a non-numeric value
            /// deserializes without error.
            /// </summary>
            [XmlAttribute]
            public String exitCode;
            [XmlAttribute]
            public String notEqual;
            /// <summary>
            /// contains, notEqual and condition are separate attributes, and one Task may carry any
            /// mix of them.
            /// </summary>
            [XmlAttribute]
            public String contains;
            [XmlAttribute]
            public String condition;
            /// <summary>
            /// propertyKey and propertyValue are independent of the Properties list on the root;
            /// nothing here links a key to an existing Property.
            /// </summary>
            [XmlAttribute]
            public String propertyKey;
            [XmlAttribute]
            public String propertyValue;
            [XmlAttribute]
            public String taskResultSuccess;
            /// <summary>
            /// gotoLabel and label are independent strings; nothing here checks that a gotoLabel
            /// names a label present elsewhere in the list.
            /// </summary>
            [XmlAttribute]
            public String gotoLabel;
            [XmlAttribute]
            public String label;
            #endregion

            #region Labels
            /// <summary>
            /// command and cmd are two distinct attributes; setting one leaves the other null.
            /// </summary>
            [XmlAttribute]
            public String command;
            [XmlAttribute]
            public String cmd;
            #endregion

            #region PowerAction Label
            /// <summary>
            /// days, hours, minutes and seconds are four separate text values, so minutes="90" is
            /// kept as "90" and not carried over into hours.
            /// </summary>
            [XmlAttribute]
            public String days;
            [XmlAttribute]
            public String hours;
            [XmlAttribute]
            public String minutes;
            [XmlAttribute]
            public String seconds;
            #endregion

            #region File Only

            // File
            [XmlAttribute]
            public String remoteMachinesFile;

            // Server
            [XmlAttribute]
            public String remoteMachine;
            [XmlAttribute]
            public String osType;
            /// <summary>
            /// This userName, and userPassword below, belong to the Task element; Proxy and
            /// Validation have their own userName fields that map to attributes of different
            /// elements.
            /// </summary>
            [XmlAttribute]
            public String userName;
            [XmlAttribute]
            public String userPassword;
            [XmlAttribute]
            public String privateKey;

            // AmazonEc2
            [XmlAttribute]
            public String instanceIds;
            [XmlAttribute]
            public String deleteSnapshot;
            [XmlAttribute]
            public String amiId;
            /// <summary>
            /// instanceId and instanceIds are separate attributes, and a list given in instanceIds
            /// stays one unsplit string.
            /// </summary>
            [XmlAttribute]
            public String instanceId;
            [XmlAttribute]
            public String accessKeyId;
            [XmlAttribute]
            public String secretAccessKey;
            /// <summary>
            /// awsPowerAction is distinct from the generic action and from esxPowerAction; each is
            /// read only from its own attribute name.
            /// </summary>
            [XmlAttribute]
            public String awsPowerAction;
            /// <summary>
            /// The upper-case URL suffix is part of the attribute name, so amazonS3ServiceUrl in
            /// the XML would not fill this field.
            /// </summary>
            [XmlAttribute]
            public String amazonS3ServiceURL;
            [XmlAttribute]
            public String amazonServiceURL;

            // VMWare / ESX / ESXi
            [XmlAttribute]
            public String targetUserName;
            [XmlAttribute]
            public String targetUserPassword;
            [XmlAttribute]
            public String sourceUserName;
            [XmlAttribute]
            public String sourceUserPassword;
            #endregion

			#region Incus Only
			[XmlAttribute]
			public String imageFile;
			#endregion

			#region Docker Only
			[XmlAttribute]
			public String volume;
			[XmlAttribute]
			public String env;
			/// <summary>
			/// Kept verbatim as text; no unit or size check is applied on deserialization.
			/// </summary>
			[XmlAttribute]
			public String memory;
			#endregion

			#region Execute / Shell Only
			[XmlAttribute]
            public String shell;
            /// <summary>
            /// file is distinct from fileName and fullName further down; each is read only from its
            /// own attribute.
            /// </summary>
            [XmlAttribute]
            public String file;
            #endregion

            #region Execute Only
            [XmlAttribute]
            public String workingDir;
            [XmlAttribute]
            public String saveOutputToProperty;
            [XmlAttribute]
            public String saveFileNameToProperty;
            [XmlAttribute]
            public String description;
            [XmlAttribute]
            public String logFileName;
            /// <summary>
            /// waitForExit, requestTimeout and processTimeout are text, so "true", "True" and "1"
            /// are each stored exactly as written, with no boolean or numeric conversion.
            /// </summary>
            [XmlAttribute]
            public String waitForExit;
            [XmlAttribute]
            public String requestTimeout;
            [XmlAttribute]
            public String processTimeout;
            [XmlAttribute]
            public String extraParameters;
            #endregion

            #region RoboCopy Only
            [XmlAttribute]
			public String verbose;
            /// <summary>
            /// recursive, verbose and quietMode hold whatever text the attribute has; an absent
            /// attribute leaves the field null, not false.
            /// </summary>
            [XmlAttribute]
            public String recursive;
            [XmlAttribute]
            public String source;
            [XmlAttribute]
            public String quietMode;
            [XmlAttribute]
            public String target;
            #endregion

            #region File, Email and HTML Only
            [XmlAttribute]
            public String cleanRegexTextEnabled;
            [XmlAttribute]
            public String textFromFile;
            #endregion

            #region File Only
            /// <summary>
            /// textOverwrite is separate from overwrite in the next group, though both are flags
            /// held as text.
            /// </summary>
            [XmlAttribute]
            public String textOverwrite;

            // File
            #endregion

            #region Directory Only
            [XmlAttribute]
            public String overwrite;
            [XmlAttribute]
            public String parentDirectory;

            // Console
            #endregion

            #region Console Only
            [XmlAttribute]
            public String itemNumber;
            [XmlAttribute]
            public String append;
            [XmlAttribute]
            public String appendNewLine;
            /// <summary>
            /// Like every flag here, failIfUp is a string, so callers see null when the attribute
            /// is missing.
            /// </summary>
            [XmlAttribute]
            public String failIfUp;

            // Registry
            #endregion

            #region Registry Only
            [XmlAttribute]
            public String failureOnExitCode;
            /// <summary>
            /// successOnExitCode and failureOnExitCode are two independent strings; nothing here
            /// stops both from being set.
            /// </summary>
            [XmlAttribute]
            public String successOnExitCode;
            // Service
            #endregion

            #region Service Only
            [XmlAttribute]
            public String status;
            [XmlAttribute]
            public String password;
            [XmlAttribute]
            public String like;
            [XmlAttribute]
            public String user;
            #endregion

            #region Generic - Computer - EsxVmSnapShot - Login - GetFile
            /// <summary>
            /// One name field serves every task kind listed in its region heading, so what it means
            /// depends on which kind of task the element describes.
            /// </summary>
            [XmlAttribute]
            public String name;
            #endregion

            #region Computer Only
            [XmlAttribute]
            public String machineHostName;

            // Machine
            #endregion

            #region Machine Only
            [XmlAttribute]
            public String hostName;
            [XmlAttribute]
            public String newHostName;
            #endregion

            #region Computer and Login Only
            // Computer
            [XmlAttribute]
            public String first;
            #endregion

            #region Computer Only
            [XmlAttribute]
            public String newPath;

            // GetFile
            #endregion

            #region GetFile Only
            [XmlAttribute]
            public String sourceUrl;
            [XmlAttribute]
            public String targetUrl;
            [XmlAttribute]
            public String url;
            /// <summary>
            /// largeSize is text; any size limit it carries is not parsed here.
            /// </summary>
            [XmlAttribute]
            public String largeSize;

            // GetHttpText
            #endregion

            #region GetHTTPText Only
            [XmlAttribute]
            public String text;
            [XmlAttribute]
            public String returnText;

            // GetNexusFile
            #endregion

            #region GetNexusFile Only
            [XmlAttribute]
            public String nexusVersion;
            [XmlAttribute]
            public String nexusUrl;
            [XmlAttribute]
            public String repository;
            [XmlAttribute]
            public String artifactName;
            [XmlAttribute]
            public String stagedRepositoryId;
            [XmlAttribute]
            public String profile;
            [XmlAttribute]
            public String artifactId;
            [XmlAttribute]
            public String applicationName;
            [XmlAttribute]
            public String owner;
            [XmlAttribute]
            public String group;
            [XmlAttribute]
            public String groupId;
            /// <summary>
            /// version, nexusVersion and latestVersion are three separate attributes, and none of
            /// them is filled from another.
            /// </summary>
            [XmlAttribute]
            public String version;
            [XmlAttribute]
            public String distributorID;
            [XmlAttribute]
            public String extension;
            [XmlAttribute]
            public String classifier;
            [XmlAttribute]
            public String latestVersion;
            // CopyDirectory
            #endregion

            #region CopyDirectory Only
            [XmlAttribute]
            public String sourceDirectoryName;
            [XmlAttribute]
            public String targetDirectoryName;

            // CopyFile
            #endregion

            #region CopyFile Only
            [XmlAttribute]
            public String sourceFileName;
            [XmlAttribute]
            public String targetFileName;

            // Compress
            #endregion

            #region Compress Only
            [XmlAttribute]
            public String objectToCompress;

            // Extract
            #endregion

            #region Extract Only
            [XmlAttribute]
            public String fileToExtract;

            // Start Cortex Cloud Agent Scan
            #endregion

            #region Start Cortex Cloud Agent Scan Only
            [XmlAttribute]
            public String securityValidation;
            #endregion

            #region General AWS Snapshot Manager Only
            [XmlAttribute]
            public String dryRun;
            #endregion

            #region AWS AMI Manager Only
            [XmlAttribute]
            public String amiConnectedEnabled;
            [XmlAttribute]
            public String daysToKeep;
            [XmlAttribute]
            public String ownerIds;
            #endregion

            #region AWS Snapshot Manager Only
            [XmlAttribute]
            public String snapshotId;
            [XmlAttribute]
            public String deleteVolume;
            #endregion

            #region AWS Snapshot Transfer Only
            [XmlAttribute]
            public String snapshotIds;
            [XmlAttribute]
            public String snapshotSourceRegion;
            [XmlAttribute]
            public String snapshotDescription;
            [XmlAttribute]
            public String bucketRegion;
            [XmlAttribute]
            public String bucketName;
            [XmlAttribute]
            public String snapshotDestinationRegion;
            #endregion

            #region AWS Volume Manager Only
            [XmlAttribute]
            public String volumeId;
            #endregion

            #region Cortex XDR Delete Agent Only
            [XmlAttribute]
            public String ids;
            #endregion

            #region Batch Properties File Only
            /// <summary>
            /// key is separate from propertyKey and propertyName; each has its own attribute.
            /// </summary>
            [XmlAttribute]
            public String key;
            #endregion

            #region Batch Properties File and ReplaceProperty
            [XmlAttribute]
            public String propertyName;
            #endregion

            #region ReplaceProperty
            /// <summary>
            /// replaceValueNew and replaceValueOld are stored as given, with empty strings kept as
            /// empty rather than turned into null.
            /// </summary>
            [XmlAttribute]
            public String replaceValueNew;
            [XmlAttribute]
            public String replaceValueOld;
            #endregion

            #region Generic - Batch Properties File - Computer - Registry - VMWareServer - VMWare - XMLAttribute
            /// <summary>
            /// One value field is shared by all task kinds in the region heading, in the same way
            /// as name.
            /// </summary>
            [XmlAttribute]
            public String value;
            #endregion

            #region Batch Properties File Only
            [XmlAttribute]
            public String valueName;
            // Registry
            #endregion

            #region Registry Only
            [XmlAttribute]
            public String valueData;
            [XmlAttribute]
            public String valueType;

            // ini File Reader
            #endregion

            #region ini File Reader and Replace Property
            [XmlAttribute]
            public String section;
            #endregion

            #region ini File Reader and ReplaceProperty
            [XmlAttribute]
            public String id;
            #endregion

            #region ini File Reader
            [XmlAttribute]
            public String enabled;
            #endregion

            #region Directory and File
            // Directory
            [XmlAttribute]
            public String directory;
            #endregion

            #region Directory Only
            [XmlAttribute]
            public String parents;
            #endregion

            #region Registry Only
            [XmlAttribute]
            public String registryPath;
            #endregion

            #region PowerAction, Play, Pause and Stop Only
            [XmlAttribute]
            public String action;
            #endregion

            #region Cortex XDR Scan and File Only
            [XmlAttribute]
            public String mode;
            #endregion

            #region AWS Snapshot Remover and AMI Remover Only
            /// <summary>
            /// quantityToKeep and quantityToDelete are independent strings; no relation between
            /// them is enforced.
            /// </summary>
            [XmlAttribute]
            public String quantityToKeep;
            [XmlAttribute]
            public String quantityToDelete;
            // CheckCommand
            #endregion

            #region CheckCommand Only
            [XmlAttribute]
            public String resultOutputToProperty;
            [XmlAttribute]
            public String resultOutputToFile;
            [XmlAttribute]
            public String resultOutputToFileAppend;
            [XmlAttribute]
            public String ignoreExitOnError;

            // Ping
            #endregion

            #region Ping Only
            [XmlAttribute]
            public String usePassive;
            /// <summary>
            /// The attribute name is upper-case SSL, matching the field exactly; an attribute
            /// written as ssl is ignored by XmlSerializer and leaves this field null.
            /// </summary>
            [XmlAttribute]
            public String SSL;
            [XmlAttribute]
            public String delay;
			[XmlAttribute]
			public String containerHostName;
			[XmlAttribute]
			public String containerNewName;
			[XmlAttribute]
			public String containerName;
			[XmlAttribute]
			public String noReboot;
			[XmlAttribute]
			public String imageDescription;
			[XmlAttribute]
			public String imageName;

			// InsertJob
			#endregion

			#region InsertJob Only
			[XmlAttribute]
            public String displayInformation;
            [XmlAttribute]
            public String buildWaitParameter;
            [XmlAttribute]
            public String disableJob;
            // Email
            #endregion

            #region Email Only
            [XmlAttribute]
            public String viewPath;
            [XmlAttribute]
            public String jobName;
            [XmlAttribute]
            public String buildNumber;
            [XmlAttribute]
            public String buildParameters;
            [XmlAttribute]
            public String token;
            [XmlAttribute]
            public String mailServer;
            /// <summary>
            /// port is text, for example "25", and is not range-checked here.
            /// </summary>
            [XmlAttribute]
            public String port;
            [XmlAttribute]
            public String from;
            [XmlAttribute]
            public String to;
            [XmlAttribute]
            public String subject;
            [XmlAttribute]
            public String body;
            [XmlAttribute]
            public String htmlTemplateBodyFile;
            [XmlAttribute]
            public String attachFile;
            /// <summary>
            /// isBodyHtml is a string flag, so an absent attribute gives null rather than false.
            /// </summary>
            [XmlAttribute]
            public String isBodyHtml;

            // File and HTML
            #endregion

            #region File and HTML Only
            [XmlAttribute]
            public String searchFor;
            [XmlAttribute]
            public String replaceWith;
            [XmlAttribute]
            public String caseSensitive;

            // File
            #endregion

            #region File Only
            [XmlAttribute]
            public String type;
            [XmlAttribute]
            public String method;
            [XmlAttribute]
            public String force;
            [XmlAttribute]
            public String excludeDirectories;
            [XmlAttribute]
            public String excludeFiles;

            // Service
            #endregion

            #region Generic - Service - Directory - File - Computer - StartOutlook - VMWareVMDK - Cortex XDR Endpoint - EsxRestart - EsxStart - EsxStop
            [XmlAttribute]
            public String exclude;
            #endregion

            #region Service - Directory - File Only
            /// <summary>
            /// retries is text; a value such as "3" stays a string until something parses it.
            /// </summary>
            [XmlAttribute]
            public String retries;
            #endregion

            #region Service Only
            [XmlAttribute]
            public String startupType;
            #endregion

            #region Generic - EsxRestart - EsxStart - EsxStop
            [XmlAttribute]
            public String sqlQuery;

            #endregion

            #region SQL Query - MySQL Backup - MySQL File Backup - MSSQL Backup - MSSQL File Backup - OracleSQL Backup - Oracle File Backup - MySQLSQL Backup - MySQLSQL File Backup
            [XmlAttribute]
            public String dbType;
            #endregion

            #region SQL Query - All Backup - All File Backup Only
            [XmlAttribute]
            public String dbServer;
            /// <summary>
            /// dbPort is held as text, like the Proxy port, so a blank or non-numeric value
            /// deserializes without error.
            /// </summary>
            [XmlAttribute]
            public String dbPort;
            [XmlAttribute]
            public String dbSid;
            [XmlAttribute]
            public String dbUserName;
            [XmlAttribute]
            public String dbPassword;
            // Backup
            #endregion

            #region Backup & FileBackup
            [XmlAttribute]
            public String dbTableExclude;
            [XmlAttribute]
            public String dbExclude;
            [XmlAttribute]
            public String dbPrefix;
            [XmlAttribute]
            public String dbTablePrefix;
            /// <summary>
            /// dbDaysToKeep is distinct from the AWS daysToKeep attribute above, and each fills
            /// only its own field.
            /// </summary>
            [XmlAttribute]
            public String dbDaysToKeep;
            [XmlAttribute]
            public String dbForceKill;
            [XmlAttribute]
            public String dbName;
            #endregion

            #region Copy File and Get File and Get Nexus File and Open Next Version
            [XmlAttribute]
            public String format;
            #endregion

            #region Copy File and Get File and Get Nexus File and Open Next Version Only
            [XmlAttribute]
            public String fileName;
            #endregion

            #region Copy Directory or Copy File
            [XmlAttribute]
            public String update;
            #endregion

            #region Copy Directory or Copy File Only
            [XmlAttribute]
            public String searchPatternFile;
            #endregion

            #region Copy Directory - Directory Size - Directory Status - Count Dirs - Count Files
            [XmlAttribute]
            public String searchPattern;
            #endregion

            #region Copy Directory - Directory Size - Directory Status - Count Dirs - Count Files Only
            [XmlAttribute]
            public String allDirectories;
            #endregion

            #region Generic - Copy Directory - Directory Size - Directory Status - count Directories - Count Files
            [XmlAttribute]
            public String directoryName;
            #endregion

            #region Generic - Copy File - File Size - File Status
            /// <summary>
            /// fullName, fullPath, path and fileName are four separate attributes; setting one does
            /// not fill the others.
            /// </summary>
            [XmlAttribute]
            public String fullName;
            #endregion

            #region Copy File - File Size - File Status
            [XmlAttribute]
            public String fullPath;
            #endregion

            #region Generic - Copy Directory - Directory Size - Directory Status - Count Directories - Count Files - Copy File - File Size - File Status
            [XmlAttribute]
            public String path;
            #endregion

            #region Copy Directory - Directory Size - Directory Status - Count Dirs - Count Files - Find Files Directories
            [XmlAttribute]
            public String includeHidden;
            #endregion

            #region File Size Only
            [XmlAttribute]
            public String minSize;

            // Directory Size and File Size
            #endregion

            #region Generic - Condition - Exclude Job - Pause Job - Rerun Job - Stop Job
            [XmlAttribute]
            public String alwaysRun;
            #endregion

            #region Check Condition and File Compare
            /// <summary>
            /// wholeWord, file1 and file2 are plain strings; no file existence check happens on
            /// deserialization.
            /// </summary>
            [XmlAttribute]
            public String wholeWord;
            [XmlAttribute]
            public String file1;
            [XmlAttribute]
            public String file2;

            // Create Label
            #endregion

            #region Create Label Only
            [XmlAttribute]
            public String details;
            [XmlAttribute]
            public String tag;
            [XmlAttribute]
            public String tagValue;
            [XmlAttribute]
            public String tagParent;

            // Create System Environment
            #endregion

            #region Create System Environment Only
            [XmlAttribute]
            public String oldValue;
            [XmlAttribute]
            public String newValue;
            [XmlAttribute]
            public String remark;
            [XmlAttribute]
            public String insertLine;

            // ESX Server Information
            #endregion

            #region ESX Server Information Only
            [XmlAttribute]
            public String esxServer;

            // VMWare VM GuestLogin
            #endregion

            #region VMWare VM GuestLogin Only
            [XmlAttribute]
            public String esxUserName;
            [XmlAttribute]
            public String esxPassword;

            // VMWarev VMDK Backup
            #endregion

            #region VMWare VMDK Backup Only
            [XmlAttribute]
            public String esxVmSourceName;
            [XmlAttribute]
            public String esxVmTargetName;

            // VMWare Start Cortex XDR Scan
            #endregion

            #region VMWare Start Cortex XDR Scan Only
            [XmlAttribute]
            public String esxVmName;

            // VMWare VM Snapshot
            #endregion

            #region VMWare VM Snapshot Only
            [XmlAttribute]
            public String esxSnapshotDescription;
            /// <summary>
            /// The attribute name is esxRemoveChidren exactly as spelled, so the XML must use that
            /// same spelling to fill the field.
            /// </summary>
            [XmlAttribute]
            public String esxRemoveChidren;
            [XmlAttribute]
            public String esxSnapshotName;
            [XmlAttribute]
            public String esxPowerAction;
            [XmlAttribute]
            public String esxSnapshotAction;

            // Write To XML File
            #endregion

            #region Write To XML File Only
            [XmlAttribute]
            public String xmlPath;
            [XmlAttribute]
            public String attributeName;
            #endregion

            #region Set / Get Network Information
            [XmlAttribute]
            public String networkCardDescription;
            [XmlAttribute]
            public String networkCardName;
            /// <summary>
            /// The network settings are kept as text; an address string is not validated as an IP
            /// address here.
            /// </summary>
            [XmlAttribute]
            public String setIPAddress;
            [XmlAttribute]
            public String setSubnetMask;
            [XmlAttribute]
            public String setDefaultGateway;
            [XmlAttribute]
            public String setEnableDHCP;
            [XmlAttribute]
            public String setDNS;
            [XmlAttribute]
            public String oldDNS;
            [XmlAttribute]
            public String newDNS;
            #endregion

            #region File
            /// <summary>
            /// The last Task attribute; like the rest it is null unless the element carries it.
            /// </summary>
            [XmlAttribute]
            public String emptyDirectories;
            #endregion
        }

        /// <summary>
        /// Has the same shape as Setting, but as a separate type its items are written as Property
        /// elements inside Properties.
        /// </summary>
        public class Property
        {
            [XmlAttribute]
            public String name;
            [XmlAttribute]
            public String value;
        }

        /// <summary>
        /// Mirrors Property field for field; the distinct type gives its items the element name
        /// Setting inside Settings.
        /// </summary>
        public class Setting
        {
            [XmlAttribute]
            public String name;
            [XmlAttribute]
            public String value;
        }

        /// <summary>
        /// All proxy fields are text attributes, so port and enable keep their raw strings, and
        /// bypassList stays a single unsplit value.
        /// </summary>
        public class Proxy
        {
            [XmlAttribute]
            public String server;
            [XmlAttribute]
            public String port;
            [XmlAttribute]
            public String userName;
            [XmlAttribute]
            public String userPassword;
            [XmlAttribute]
            public String bypassList;
            [XmlAttribute]
            public String domain;
            [XmlAttribute]
            public String enable;
        }

        /// <summary>
        /// Every field is a text attribute, and the mixed capitalisation is significant:
        /// LogicalDiskSize and logicalDiskFreeSpace must be written with exactly those initial
        /// letters to be read.
        /// </summary>
        public class Validation
        {
            [XmlAttribute]
            public String systemType;

            [XmlAttribute]
            public String primaryOwnerName;

            [XmlAttribute]
            public String numberOfProcessors;

            [XmlAttribute]
            public String numberOfLogicalProcessors;

            [XmlAttribute]
            public String model;

            [XmlAttribute]
            public String manufacturer;

            [XmlAttribute]
            public String partOfDomain;

            [XmlAttribute]
            public String domain;

            [XmlAttribute]
            public String workgroup;

            /// <summary>
            /// DNSHostName, OSLanguage, OSArchitecture and CSDVersion keep their upper-case
            /// prefixes in the attribute names.
            /// </summary>
            [XmlAttribute]
            public String DNSHostName;

            [XmlAttribute]
            public String daylightInEffect;

            [XmlAttribute]
            public String userName;

            [XmlAttribute]
            public String totalPhysicalMemory;

            [XmlAttribute]
            public String windowsDirectory;

            [XmlAttribute]
            public String version;

            [XmlAttribute]
            public String totalVirtualMemorySize;

            [XmlAttribute]
            public String systemDrive;

            [XmlAttribute]
            public String systemDirectory;

            [XmlAttribute]
            public String systemDevice;

            [XmlAttribute]
            public String sizeStoredInPagingFiles;

            [XmlAttribute]
            public String servicePackMajorVersion;

            [XmlAttribute]
            public String serialNumber;

            [XmlAttribute]
            public String registeredUser;

            [XmlAttribute]
            public String OSLanguage;

            [XmlAttribute]
            public String OSArchitecture;

            [XmlAttribute]
            public String organization;

            [XmlAttribute]
            public String freeVirtualMemory;

            [XmlAttribute]
            public String freeSpaceInPagingFiles;

            [XmlAttribute]
            public String logicalDiskFileSystem;

            [XmlAttribute]
            public String freePhysicalMemory;

            [XmlAttribute]
            public String encryptionLevel;

            [XmlAttribute]
            public String description;

            [XmlAttribute]
            public String currentTimeZone;

            [XmlAttribute]
            public String CSDVersion;

            [XmlAttribute]
            public String countryCode;

            [XmlAttribute]
            public String codeSet;

            [XmlAttribute]
            public String buildNumber;

            [XmlAttribute]
            public String bootDevice;

            [XmlAttribute]
            public String LogicalDiskSize;

            [XmlAttribute]
            public String LogicalDiskPartitions;

            [XmlAttribute]
            public String LogicalDiskCaption;

            [XmlAttribute]
            public String logicalDiskFreeSpace;

            [XmlAttribute]
            public String LogicalDiskName;

            /// <summary>
            /// Separate from the id attribute of Task, because it is read from a Validation
            /// element.
            /// </summary>
            [XmlAttribute]
            public String id;
        }

        /// <summary>
        /// XmlSerializer writes this list as a Tasks element with one Task child per item, in list
        /// order, and on reading it appends items in document order. Because the list is created
        /// here, a document with no Tasks element yields an empty list, not null.
        /// </summary>
        public List<Task> Tasks = new List<Task>();
        /// <summary>
        /// Written as a Properties element containing Property children; like every list here, it
        /// starts out empty.
        /// </summary>
        public List<Property> Properties = new List<Property>();
        public List<Setting> Settings = new List<Setting>();
        public List<Validation> Validations = new List<Validation>();
        /// <summary>
        /// Uses the same Task shape as Tasks but is read from and written to its own
        /// TasksAfterFailure element, so its items never mix with those in Tasks.
        /// </summary>
        public List<Task> TasksAfterFailure = new List<Task>();
        /// <summary>
        /// The field name makes the wrapper element ProxySettings, while each item is a Proxy
        /// element.
        /// </summary>
        public List<Proxy> ProxySettings = new List<Proxy>();

        /// <summary>
        /// XmlSerializer needs this parameterless constructor, and it must remain if any other
        /// constructor is ever added.
        /// </summary>
        public RemoteTasks() { }
    }
#endregion
}
