/*
 * Downloads artifacts from a Nexus repository over HTTP and ends processes on a remote machine
 * through WMI, reporting each step through Program.logger and returning true or false instead of
 * throwing. Both download methods follow the same path: normalize the inputs with
 * SetStringProperty, build a URL, create the WebClient and Uri, validate the parameters, probe the
 * URL with Tools.Misc.isUrlExists, then start an asynchronous download and poll until it ends. The
 * finished file's length is compared with the class-level downloadFileSize. The class-level
 * streamFileLog and downloadCountBytes are reset before each transfer, so every download shares
 * that state. The two kill methods query win32_process in the supplied ManagementScope, by process
 * ID or by image name, and invoke Terminate on each match.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.IO;
using System.Media;
using System.Management;
using System.Web.Services;
using System.Net;
using System.Xml;




namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Downloads a file from Nexus storage
        /// <para>--------------------------------------------------------------------------------------</para>
        /// <para>Parameters :                                                                           </para>
        /// <para>nexusUrl : (Required) Nexus URL (in the format of 'http://nexus.example')              </para>
        /// <para>repository : (Required) Nexus repository (i.e., 'snapshots')                           </para>
        /// <para>artifactId : (Required) Artifact ID (i.e., 'Service')                                  </para>
        /// <para>groupId : (Required) Group Id (i.e., 'com.mycompany.myapp')                            </para>
        /// <para>version : Version of the file to be retrieved (i.e., '1.1.5000-SNAPSHOT'               </para>
        /// <para>latestVersion : Whether to return the 'latest' version or not                          </para>
        /// <para>extension : Filename extension (i.e., 'jar','zip', etc)                                </para>
        /// <para>classifier : (Optional) Classifier (i.e., 'modules')                                   </para>
        /// <para>saveFileNameToProperty : (Optional) The file name that will be stored from download    </para>
        /// <para>targetFileName : (Required) Target file and path to download save to                  </para>
        /// <para>proxyServer : Proxy server to use                                                      </para>    
        /// <para>--------------------------------------------------------------------------------------</para>
        /// <para>Examples :                                                                             </para>
        /// <code>
        /// DownloadNexusArtifact("http://nexusserver:8081/nexus/content/",repository:"snapshots",
        ///                       artifactId:"comn",groupId:"com.mycompany.myapp",
        ///                       latestVersion:true,extension:"jar",
        ///                       targetFileName:"c:\\mydirectory\\comn.jar",
        ///                       saveFileNameToProperty:"newfilename");
        /// </code>
        /// </summary>
        public static bool DownloadNexusArtifact(string nexusUrl,
                                                 string repository,
                                                 string artifactId,
                                                 string groupId,
                                                 string version,
                                                 string extension,
                                                 string classifier,
                                                 string latestVersion,
                                                 string targetFileName,
                                                 string saveFileNameToProperty = "",
                                                 WebProxy proxyServer = null)
        {
            // Returns true only after the file is downloaded and its length equals
            // downloadFileSize; every validation, probe or I/O failure is logged and becomes
            // false. errorMessage is filled by isUrlExists, and getLatest defaults to true, so a
            // missing or unparsable latestVersion asks for the latest build.
            string errorMessage = string.Empty;
            bool getLatest = true;
            bool urlExists = false;

            // Each input goes through SetStringProperty before any check; nexusUrl alone is
            // coalesced to an empty string so the EndsWith calls below can run on it.
            saveFileNameToProperty = SetStringProperty(saveFileNameToProperty, true);
            targetFileName = SetStringProperty(targetFileName, true);
            nexusUrl = SetStringProperty(nexusUrl, true) ?? string.Empty;
            repository = SetStringProperty(repository, true);
            artifactId = SetStringProperty(artifactId, true);
            groupId = SetStringProperty(groupId, true);
            version = SetStringProperty(version, true);
            extension = SetStringProperty(extension, true);
            classifier = SetStringProperty(classifier, true);
            latestVersion = SetStringProperty(latestVersion, true);
            string latestInfo = "LATEST";
            // streamFileLog is class-level state and is cleared at the start of each download.
            streamFileLog = "";
            bool UrlSlashAdded = false;

            if (nexusUrl.ToLower().EndsWith("/"))
            {
                UrlSlashAdded = true;
            }
            if (nexusUrl.ToLower().EndsWith(@"\"))
            {
                UrlSlashAdded = true;
            }
            if (!UrlSlashAdded)
            {
                nexusUrl = nexusUrl + @"\";
            }
            // orgNexusUrl keeps the normalized base for the log lines further down, while nexusUrl
            // itself goes into the metadata and download URLs.
            string orgNexusUrl = nexusUrl;

            // latestVersion changes getLatest only when isBool accepts it: "false" gives getLatest
            // false and clears latestInfo, while an empty or unrecognized value keeps the default
            // of true and "LATEST".
            if (Tools.Misc.isBool(latestVersion))
                getLatest = Convert.ToBoolean(latestVersion);
            if (!getLatest)
                latestInfo = "";

            // classifierInfo becomes an extra path segment, so classifier "modules" adds
            // "/modules" right after the version segment of the URL.
            string classifierInfo = string.Empty;
            if (!string.IsNullOrEmpty(classifier))
                classifierInfo = "/" + classifier;

            // An explicit version wins over the latest flag: latestVersion "true" with version
            // "1.1.5000-SNAPSHOT" gives versionInfo "1.1.5000-SNAPSHOT". With no version and
            // getLatest false, versionInfo stays empty and the version check further down rejects
            // the call.
            string versionInfo = string.Empty;
            if (getLatest)
                versionInfo = latestInfo;
            if (!string.IsNullOrEmpty(version))
                versionInfo = version;

            // if no 'target' file provided then use the artifactId, version and extension
            if (string.IsNullOrEmpty(targetFileName) && !string.IsNullOrEmpty(artifactId) && !string.IsNullOrEmpty(extension))
            {
                // if no version is provided then retrieve the version list from metadata
                if (string.IsNullOrEmpty(version))
                {
                    // maven-metadata.xml is read from a path built from groupId with dots turned
                    // into slashes, so groupId "com.mycompany.myapp" and artifactId "comn" read
                    // ".../snapshots/com/mycompany/myapp/comn/maven-metadata.xml". Any failure in
                    // this block is swallowed and simply leaves version empty.
                    try
                    {
                        XmlDocument xmlDoc = Tools.XMLTools.OpenXml(nexusUrl + "/" + repository + "/" + groupId.Replace(".", "/") + "/" + artifactId + "/maven-metadata.xml");
                        XmlNodeList xmlNodes = null;
                        List<string> versionList = new List<string>();
                        try
                        {
                            // Every listed version is collected and sorted with
                            // Tools.Misc.CompareVersions, and the last entry is taken as the
                            // newest. With no version nodes the list stays empty and version is
                            // left unchanged.
                            xmlNodes = xmlDoc.SelectNodes("/metadata/versioning/versions/version");
                            int count = 0;
                            while (count < xmlNodes.Count)
                            {
                                versionList.Add(xmlNodes[count].InnerText);
                                count++;
                            }
                            // sort the version list 
                            versionList.Sort(Tools.Misc.CompareVersions);
                            if (versionList.Count > 0)
                            {
                                // versionInfo was fixed before this block, so a version found here
                                // names the local file and appears in the log, while the download
                                // URL keeps the versionInfo chosen earlier.
                                version = versionList[versionList.Count - 1];

                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        // The document is closed only when the inner block finishes or its
                        // exception is caught; an exception from OpenXml skips straight to the
                        // outer catch.
                        Tools.XMLTools.Close(xmlDoc);
                    }
                    catch (Exception ex)
                    {
                        // eat the exception here
                    }
                }

                // The derived name has no directory part: artifactId "comn", version "1.2.0" and
                // extension "jar" give "comn-1.2.0.jar", and with no version the name is
                // "comn.jar".
                if (!string.IsNullOrEmpty(artifactId) && !string.IsNullOrEmpty(extension))
                    if (!string.IsNullOrEmpty(version))
                        targetFileName = artifactId + "-" + version + "." + extension;
                    else
                        targetFileName = artifactId + "." + extension;
            }

            // build the Nexus URL path
            string url = nexusUrl + 
                        "/repositories/" + repository + 
                        "/content/" + 
                        groupId + 
                        "/" + artifactId + 
                        "/" + versionInfo + 
                        classifierInfo +
                        "/" + artifactId + "." + extension;

            // Create web and uri object
            WebClient webClient = null;
            // The download URL joins the base, "/repositories/", repository, "/content/", groupId
            // as given (dots kept), artifactId, versionInfo, classifierInfo and
            // artifactId.extension. With "snapshots", "com.mycompany.myapp", "comn", LATEST, no
            // classifier and "jar", the tail is
            // "/repositories/snapshots/content/com.mycompany.myapp/comn/LATEST/comn.jar".
            Uri uri = null;
            // The WebClient and Uri are created before parameter validation, so a malformed URL is
            // reported with the Uri exception's message and returns false before "Checking
            // download parameters..." is written.
            try
            {
                webClient = new WebClient();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLineError(ex.Message, 1);
                return false;
            }
            try
            {
                uri = new Uri(url.ToString());
            }
            catch (Exception ex)
            {
                Program.logger.WriteLineError(ex.Message, 1);
                return false;
            }

            // parm validation	
            Program.logger.WriteInfo("Checking download parameters...");
            // Only the first failing check is reported. After the URL check, the chain runs in
            // fixed order: a missing version when latest is off, then groupId, repository,
            // artifactId and the target file name.
            if (string.IsNullOrEmpty(url))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Nexus url cannot be empty!", 1);
                return false;
            }
            if (!getLatest && string.IsNullOrEmpty(version))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Version parameter cannot be empty if latestVersion is set to false!", 1);
                return false;
            }
            else if (string.IsNullOrEmpty(groupId))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Group Id parameter cannot be empty!", 1);
                return false;
            }
            else if (string.IsNullOrEmpty(repository))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Repository parameter cannot be empty!", 1);
                return false;
            }
            else if (string.IsNullOrEmpty(artifactId))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Artifact Id parameter cannot be empty!", 1);
                return false;
            }
            else if (String.IsNullOrEmpty(targetFileName))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Target File Name parameter cannot be empty!", 1);
                return false;
            }
            else
            {
                // The URL is probed only when every parameter is present, with the same proxy the
                // download will use; errorMessage comes back through the ref parameter.
                urlExists = Tools.Misc.isUrlExists(url, "10", 5, ref errorMessage, null, proxyServer, true);
                if (!urlExists)
                {
                    Program.logger.WriteLineRed("ERROR", false);
                    // When the URL is missing and the request relied on LATEST with no explicit
                    // version, the message points at the latest option. Otherwise the probe's own
                    // errorMessage is shown if it gave one, or else a generic message.
                    if (getLatest && string.IsNullOrEmpty(version))
                    {
                        Program.logger.WriteLineError("Url doesn't exist! Check that the latest version option is correct.", 1);
                    }
                    else
                    {

                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            Program.logger.WriteLineError(errorMessage + " - Cannot download!", 1);
                        }
                        else
                        {
                            Program.logger.WriteLineError("Url doesn't exist!", 1);
                        }
                    }
                    return false;
                }
            }

            // all checks have passed so try copy the file
            Program.logger.WriteLineGreen("OK", false);
            // Each dim line below appears only when its value is non-empty. The Artifact line is
            // gated on targetFileName, which has already passed validation at this point.
            Program.logger.WriteLineInfo("Downloading : " +
                                        "\n     Nexus url : " + orgNexusUrl +
                                        "\n     Target    : " + targetFileName);
            if (!string.IsNullOrEmpty(orgNexusUrl))
            {
                Program.logger.WriteLineDim("     URL       : " + orgNexusUrl);
            }
            if (!string.IsNullOrEmpty(repository))
            {
                Program.logger.WriteLineDim("     Repository: " + repository);
            }
            if (!string.IsNullOrEmpty(targetFileName))
            {
                Program.logger.WriteLineDim("     Artifact  : " + artifactId);
            }
            if (!string.IsNullOrEmpty(groupId))
            {
                Program.logger.WriteLineDim("     Group Id  : " + groupId);
            }
            if (!string.IsNullOrEmpty(version))
            {
                Program.logger.WriteLineDim("     Version   : " + version);
            }
            if (!string.IsNullOrEmpty(extension))
            {
                Program.logger.WriteLineDim("     Extension : " + extension);
            }
            if (!string.IsNullOrEmpty(targetFileName))
            {
                Program.logger.WriteLineDim("     Target    : " + targetFileName);
            }
            if (!string.IsNullOrEmpty(latestVersion))
            {
                Program.logger.WriteLineDim("     Latest    : " + latestVersion);
            }
            // The Sleep calls here pause the thread between log writes; the transfer has not
            // started yet.
            System.Threading.Thread.Sleep(400);

            // Check if the directory exists, create if not
            Tools.Misc.CreateNewDirectoryIfNotExist(targetFileName);

            // The target's directory has just been made by CreateNewDirectoryIfNotExist. Screen
            // output on Program.logger is then switched off for the transfer itself.
            Program.logger.WriteInfo("Copying file...");
            // Copy the file
            Program.logger.screenOutput = false;
            Program.logger.WriteLine("");
            System.Threading.Thread.Sleep(500);
            // The proxy is assigned before the transfer starts. downloadCountBytes is reset to
            // downloadByteSplitSize and DownloadProgressCallback is attached before
            // DownloadFileAsync, so the handler is in place from the first progress event. Only
            // errors raised while starting the download reach this catch.
            try
            {
                if (proxyServer != null)
                {
                    webClient.Proxy = proxyServer;
                }
                downloadCountBytes = downloadByteSplitSize;
                webClient.DownloadProgressChanged += DownloadProgressCallback;                
                webClient.DownloadFileAsync(uri,targetFileName);
            }
            catch (Exception ex)
            {
                Program.logger.WriteLineError(ex.Message,1);
                return false;
            }
            // DownloadFileAsync returns at once, so the method blocks here, checking IsBusy once a
            // second, until the transfer has ended, whether it succeeded or failed.
            while (webClient.IsBusy)
            {
                System.Threading.Thread.Sleep(1000);
            }
            try
            {
                // Success is judged by size alone: the file length on disk must equal
                // downloadFileSize. A missing file makes FileInfo.Length throw, which is handled
                // by the outer catch.
                FileInfo fi = new FileInfo(targetFileName);
                if (fi.Length != downloadFileSize)
                {
                    System.Threading.Thread.Sleep(1000);
                    Program.logger.WriteLineErrorWithoutExit("SIZE MISMATCH");
                    Tools.Misc.RefreshOutputLog();
                    // fileOutput is off while the ERROR marker and the size message are written,
                    // then set again from Program.logFileOutput through Convert.ToBoolean.
                    Program.logger.fileOutput = false;
                    Program.logger.WriteLineRed("ERROR", false);
                    Program.logger.WriteLineError("Download file sized is [" + downloadFileSize + "] bytes, " +
                                                "target file downloaded is " + fi.Length, 1);
                    Program.logger.fileOutput = Convert.ToBoolean(Program.logFileOutput);
                    return false;
                }
                else
                {
                    System.Threading.Thread.Sleep(1000);
                    Program.logger.WriteLineSuccess("SIZE MATCH   ");
                    Tools.Misc.RefreshOutputLog();
                    // The same fileOutput toggle wraps the OK marker. The reported size is
                    // downloadFileSize divided by 1024 and labelled KB.
                    Program.logger.fileOutput = false;
                    Program.logger.WriteLineGreen("OK", false);
                    Program.logger.fileOutput = Convert.ToBoolean(Program.logFileOutput);
                    Program.logger.WriteLineDim("     Target: " + targetFileName);
                    Program.logger.WriteLineDim("     Size  : " + (downloadFileSize/1024) + "KB");
                }
                // When saveFileNameToProperty is given, the target file name is stored in
                // Program.userProperties under that key. A new key is added, and an existing key
                // is overwritten, so the name can be looked up later under that property name.
                if (!string.IsNullOrEmpty(saveFileNameToProperty))
                {
                    Program.logger.WriteInfo("Setting user saved property '" +
                                        targetFileName +
                                        "' to '" +
                                        saveFileNameToProperty + "'...");
                    //set filename to save to properties
                    try
                    {
                        if (!Program.userProperties.ContainsKey(saveFileNameToProperty))
                        {
                            Program.userProperties.Add(saveFileNameToProperty, targetFileName);
                        }
                        else
                        {
                            Program.userProperties[saveFileNameToProperty] = targetFileName;
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.logger.WriteLineRed("ERROR", false);
                        Program.logger.WriteLineError(ex.Message, 1);
                    }
                    // The OK marker follows whether or not the property step raised an exception.
                    Program.logger.WriteLineGreen("OK",false);
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading the file or from the property step ends here. An
                // "access is denied" message first gets an extra line hinting at a bad path, then
                // the raw message is logged.
                Tools.Misc.RefreshOutputLog();
                Program.logger.WriteLineRed("ERROR", false);
                if (ex.Message.ToLower().Contains("access is denied"))
                {
                    Program.logger.WriteLineError(ex.Message + " : Error might be due to an incorrect path! -- ",1);
                }
                Program.logger.WriteLineError(ex.Message, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Downloads a nuget package from Nexus storage
        /// <para>--------------------------------------------------------------------------------------</para>
        /// <para>Parameters :                                                                           </para>
        /// <para>nexusUrl : (Required) Nexus URL (in the format of 'http://nexus.example')              </para>
        /// <para>repository : (Required) Nexus repository (i.e., 'nuget')                               </para>
        /// <para>artifactId : (Required) Artifact Id (i.e., 'nunit' or 'EPPlus')                        </para>
        /// <para>version : Version string (i.e., '2.6.3')                                               </para>
        /// <para>targetFileName : (Required) Target filename to save the file to                        </para>
        /// <para>proxyServer : Proxy server to use                                                      </para>    
        /// <para>--------------------------------------------------------------------------------------</para>
        /// <para>Examples :                                                                             </para>
        /// <code>
        /// DownloadNexusNugetArtifact("http://nexusserver:8081/nexus/content/",repository:"nuget",
        ///                            artifactId:"EPPlus",version:"3.1.3",
        ///                            targetFileName:"c:\\mydirectory\\EPPlus.zip");
        /// </code>
        /// </summary>
        public static bool DownloadNexusNugetArtifact(string nexusUrl,
                                                    string repository,
                                                    string artifactId,
                                                    string version,
                                                    string targetFileName,
                                                    WebProxy proxyServer = null)
        {
            // Downloads a NuGet package by id and version. There is no group, classifier,
            // extension or latest lookup, so version is required, and the same probe, poll and
            // size check as DownloadNexusArtifact decide the result.
            string errorMessage = string.Empty;
            bool urlExists = false;

            targetFileName = SetStringProperty(targetFileName, true);
            nexusUrl = SetStringProperty(nexusUrl, true);
            repository = SetStringProperty(repository, true);
            artifactId = SetStringProperty(artifactId, true);
            version = SetStringProperty(version, true);
            // orgNexusUrl keeps the base URL as given, for logging, before the package path is
            // appended to nexusUrl.
            string orgNexusUrl = nexusUrl;
            streamFileLog = "";

            // build the Nexus URL path
            string versionInfo = string.Empty;

            if (!string.IsNullOrEmpty(version))
            {
                versionInfo = version;
            }

            nexusUrl = nexusUrl + "/repositories/" + repository + "/content/" + artifactId + "/" + versionInfo;

            // Create web and uri object
            WebClient webClient = null;
            Uri uri = null;
            bool UrlSlashAdded = false;

            // The trailing separator is added to the finished package URL rather than to the base,
            // so the example above ends in "3.1.3\" before the Uri is built from it.
            if (nexusUrl.ToLower().EndsWith("/"))
            {
                UrlSlashAdded = true;
            }
            if (nexusUrl.ToLower().EndsWith(@"\"))
            {
                UrlSlashAdded = true;
            }
            if (!UrlSlashAdded)
            {
                nexusUrl = nexusUrl + @"\";
            }

            // As in DownloadNexusArtifact, the client and Uri are created before validation, so a
            // bad URL fails with the Uri exception's message first.
            try
            {
                webClient = new WebClient();
            }
            catch (Exception ex)
            {
                Program.logger.WriteLineError(ex.Message, 1); 
                return false;
            }
            try
            {
                uri = new Uri(nexusUrl.ToString());
            }
            catch (Exception ex)
            {
                Program.logger.WriteLineError(ex.Message, 1);
                return false;
            }

            // parm validation	
            Program.logger.WriteInfo("Checking download parameters...");
            if (string.IsNullOrEmpty(nexusUrl))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Nexus url cannot be empty!", 1);
                return false;
            }
            // Version is checked on its own and is always required here. Repository, artifactId
            // and the target name then follow as one chain, which reports only the first missing
            // value.
            if (string.IsNullOrEmpty(version))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Version parameter cannot be empty!", 1);
                return false;
            }
            if (string.IsNullOrEmpty(repository))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Repository parameter cannot be empty!", 1);
                return false;
            }
            else if (string.IsNullOrEmpty(artifactId))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Artifact Id parameter cannot be empty!", 1);
                return false;
            }
            else if (String.IsNullOrEmpty(targetFileName))
            {
                Program.logger.WriteLineRed("ERROR", false);
                Program.logger.WriteLineError("Target File Name parameter cannot be empty!", 1);
                return false;
            }
            else
            {
                // The probe uses the full package URL and the given proxy. When the probe fails
                // with an errorMessage, that text is logged without the red ERROR marker, which is
                // written only in the generic branch.
                urlExists = Tools.Misc.isUrlExists(nexusUrl, "10", 5, ref errorMessage, null, proxyServer, true);
                if (!urlExists)
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Program.logger.WriteLineError(errorMessage + " - Cannot download!", 1);
                    }
                    else
                    {
                        Program.logger.WriteLineRed("ERROR", false);
                        Program.logger.WriteLineError("Url doesn't exist!", 1);
                    }
                    return false;
                }
            }

            // all checks have passed so try copy the file
            Program.logger.WriteLineGreen("OK", false);
            // The logging, directory creation, asynchronous download, IsBusy poll and size
            // comparison below mirror DownloadNexusArtifact step for step, with no property to
            // save.
            Program.logger.WriteLineInfo("Downloading : " +
                                        "\n     Nexus url : " + orgNexusUrl +
                                        "\n     Target    : " + targetFileName);
            if (!string.IsNullOrEmpty(orgNexusUrl))
            {
                Program.logger.WriteLineDim("     URL       : " + orgNexusUrl);
            }
            if (!string.IsNullOrEmpty(repository))
            {
                Program.logger.WriteLineDim("     Repository: " + repository);
            }
            if (!string.IsNullOrEmpty(targetFileName))
            {
                Program.logger.WriteLineDim("     Artifact  : " + artifactId);
            }
            if (!string.IsNullOrEmpty(version))
            {
                Program.logger.WriteLineDim("     Version   : " + version);
            }
            if (!string.IsNullOrEmpty(targetFileName))
            {
                Program.logger.WriteLineDim("     Target    : " + targetFileName);
            }
            System.Threading.Thread.Sleep(400);

            // Check if the directory exists, create if not
            Tools.Misc.CreateNewDirectoryIfNotExist(targetFileName);

            Program.logger.WriteInfo("Copying file...");
            // Copy the file
            Program.logger.screenOutput = false;
            Program.logger.WriteLine("");
            System.Threading.Thread.Sleep(500);
            try
            {
                if (proxyServer != null)
                {
                    webClient.Proxy = proxyServer;
                }
                // downloadCountBytes is reset and DownloadProgressCallback is attached before the
                // transfer starts, in the same order as the artifact download.
                downloadCountBytes = downloadByteSplitSize;
                webClient.DownloadProgressChanged += DownloadProgressCallback;
                webClient.DownloadFileAsync(uri, targetFileName);
            }
            catch (Exception ex)
            {
                Program.logger.WriteLineError(ex.Message,1);
                return false;
            }
            // Blocks here, polling IsBusy every second, until the asynchronous transfer ends.
            while (webClient.IsBusy)
            {
                System.Threading.Thread.Sleep(1000);
            }
            try
            {
                FileInfo fi = new FileInfo(targetFileName);
                // A file whose length differs from downloadFileSize is reported as a size
                // mismatch, and the call returns false even though bytes were written to the
                // target.
                if (fi.Length != downloadFileSize)
                {
                    System.Threading.Thread.Sleep(1000);
                    Program.logger.WriteLineErrorWithoutExit("SIZE MISMATCH");
                    Tools.Misc.RefreshOutputLog();
                    Program.logger.fileOutput = false;
                    Program.logger.WriteLineRed("ERROR", false);
                    Program.logger.WriteLineError("Download file sized is [" + downloadFileSize + "] bytes, " +
                                                "target file downloaded is " + fi.Length, 1);
                    Program.logger.fileOutput = Convert.ToBoolean(Program.logFileOutput);
                    return false;
                }
                else
                {
                    System.Threading.Thread.Sleep(1000);
                    Program.logger.WriteLineSuccess("SIZE MATCH   ");
                    Tools.Misc.RefreshOutputLog();
                    Program.logger.fileOutput = false;
                    Program.logger.WriteLineGreen("OK", false);
                    Program.logger.fileOutput = Convert.ToBoolean(Program.logFileOutput);
                    Program.logger.WriteLineDim("     Target: " + targetFileName);
                    Program.logger.WriteLineDim("     Size  : " + (downloadFileSize / 1024) + "KB");
                }
            }
            catch (Exception ex)
            {
                // An access-denied message gets the path hint, then the raw message is logged and
                // false is returned.
                Tools.Misc.RefreshOutputLog();
                Program.logger.WriteLineRed("ERROR", false);
                if (ex.Message.ToLower().Contains("access is denied"))
                {
                    Program.logger.WriteLineError(ex.Message + " : Error might be due to an incorrect path! -- ",1);
                }
                Program.logger.WriteLineError(ex.Message, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Kills a remote process by process ID
        /// <para>-------</para>
        /// <para>Example :     </para>
        /// <para>KillProcessByPID("4242", manScope, "server01", credential);</para>
        /// </summary>
        public static bool KillProcessByPID(string processId,
                                     ManagementScope manScope,
                                     string remoteMachine,
                                     NetworkCredential credential,
                                     bool debug = true)
        {
            // Ends a process by its numeric ID in the machine reached through manScope, and
            // returns true when at least one matching process was terminated. remoteMachine is
            // only checked for emptiness; the query itself runs in manScope.
            processId = SetStringProperty(processId);
            remoteMachine = SetStringProperty(remoteMachine, false);

            bool found = false;
            // Get authenticated remote connection first
            Tools.WMIConn.ValidAuthentication(true);

            // ValidAuthentication has already run, even for arguments rejected here. The checks
            // follow in order: empty ID, non-numeric ID, then empty machine name. debug only
            // controls whether the reason is logged, not the return value.
            if (string.IsNullOrEmpty(processId))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("ERROR", false);
                    Program.logger.WriteLineError("No process ID provided!", 1);
                }
                return false;
            }
            else if (!Tools.Misc.isNumber(processId))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("ERROR", false);
                    Program.logger.WriteLineError("Process ID must be a number!", 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("ERROR", false);
                    Program.logger.WriteLineError("No remote machine specified!", 1);
                }
                return false;
            }

            try
            {
                if (debug)
                {
                    Program.logger.WriteInfo("Attempting to kill process [" + processId + "]...");
                }
                // processId has passed isNumber and is placed inside quotes in the WQL text, so
                // "4242" gives "select * from win32_process where processId = '4242'". mos.Get()
                // runs the query.
                ObjectQuery objectQuery = new ObjectQuery("select * from win32_process where processId = '" + processId + "'");
                ManagementObjectSearcher mos = new ManagementObjectSearcher(manScope, objectQuery);
                ManagementObjectCollection moc = mos.Get();
                foreach (ManagementObject mo in moc)
                {
                    // Terminate is invoked on every matching instance, and found turns true after
                    // the first call that ends its process. Any other return value (2: access
                    // denied) is a failure.
                    object returnValue = mo.InvokeMethod("Terminate", null);
                    // Convert.ToUInt32 reads the returned code. The thrown exception carries that
                    // code into its message, and the catch below decides the outcome from found.
                    if (Convert.ToUInt32(returnValue) != 0) throw new Exception("Terminate Return Code: " + returnValue + ".");
                    found = true;
                }
            }
            catch (Exception ex)
            {
                // An exception after at least one process was ended is ignored, and the call
                // still counts as a success.
                if (!found)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("ERROR", false);
                        Program.logger.WriteLineError(ex.Message, 1);
                    }
                    return false;
                }
            }

            // found is still false when the query matched no process. The ERROR marker is then
            // written with no message, and false is returned.
            if (!found)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("ERROR", false);
                }
                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen("OK", false);
                }
                return true;
            }
        }

        /// <summary>
        /// Kills a remote process 
        /// <para>-------</para>
        /// <para>Example :     </para>
        /// <para>KillProcess("Notepad.exe");</para>
        /// </summary>
        public static bool KillProcess(string imageName,
                                     ManagementScope manScope,
                                     string remoteMachine,
                                     NetworkCredential credential,
                                     bool debug = true)
        {
            // Ends every process whose Name matches imageName, such as "Notepad.exe", in the
            // machine reached through manScope. It follows the same flow as KillProcessByPID but
            // has no numeric check.
            imageName = SetStringProperty(imageName);
            remoteMachine = SetStringProperty(remoteMachine, false);

            bool found = false;
            // Get authenticated remote connection first
            Tools.WMIConn.ValidAuthentication(true);

            if (string.IsNullOrEmpty(imageName))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("ERROR", false);
                    Program.logger.WriteLineError("No process name provided!", 1);
                }
                return false;
            }
            else if (string.IsNullOrEmpty(remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("ERROR", false);
                    Program.logger.WriteLineError("No remote machine specified!", 1);
                }
                return false;
            }

            try
            {
                if (debug)
                {
                    Program.logger.WriteInfo("Attempting to kill process '" + imageName + "'...");
                }
                // Backslashes are doubled and single quotes escaped before the name goes into the
                // quoted WQL string, so "it's.exe" becomes "it\'s.exe" and cannot end the literal
                // early.
                ObjectQuery objectQuery = new ObjectQuery("select * from win32_process where Name = '" + imageName.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
                ManagementObjectSearcher mos = new ManagementObjectSearcher(manScope, objectQuery);
                ManagementObjectCollection moc = mos.Get();
                foreach (ManagementObject mo in moc)
                {
                    // Each matching process is terminated in turn, so several instances of one
                    // image name can be ended by a single call. A non-zero return value is a
                    // failure, as in the PID variant.
                    object returnValue = mo.InvokeMethod("Terminate", null);
                    if (Convert.ToUInt32(returnValue) != 0) throw new Exception("Terminate Return Code: " + returnValue + ".");
                    found = true;
                }
            }
            catch (Exception ex)
            {
                // With three matching instances where the second returns code 2, the first is
                // ended, the loop stops at the second, the third is never tried, and the method
                // still returns true. If the first instance fails, the message is logged when
                // debug is set and false is returned.
                if (!found)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("ERROR", false);
                        Program.logger.WriteLineError(ex.Message, 1);
                    }
                    return false;
                }
            }

            // found stays false when no process had that name, giving the ERROR marker with no
            // message and false; otherwise OK is written and true is returned.
            if (!found)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("ERROR", false);
                }
                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen("OK", false);
                }
                return true;
            }
        }



    }
}
