/*
 * Deletes artifacts from a Nexus repository by sending HTTP DELETE requests to its content paths,
 * in three ways: a whole group, a single artifact version or all but the newest N versions of an
 * artifact, and every artifact that a search finds for a given version. The three public methods
 * follow the same order: pass each input through SetStringProperty, build a probe URL, reject
 * missing required values, confirm the server answers a GET probe, and then call
 * Tools.Misc.SendRestCurl. Checked failures are written through Program.logger and end in a false
 * result. Each method first clears the shared streamFileLog field. The artifact-id method calls
 * itself once per version to delete when trimming old versions.
 */
#region Using Directives
using System;
using System.Xml;
using System.Data.Common;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Generic;
#endregion

namespace Evteno
{
    public partial class RemoteTools
    {
        /**************************************************************************
     ** Purpose:     Delete Artifacts from a Nexus repository using groupId.
    **     
    ** Params:
    **
    **     nexusUrl         (string) : URL for nexus ex: (http://nexusServer:8081/nexus/content/) Warning: spaces will be removed.
    **     repository       (string) : Name of Nexus repository
    **     groupId          (string) : Group ID
    **     nexusUsername    (string) : Username to access Nexus Repository. Warning: spaces will be removed.
    **     nexusUserPassword(string) : The password to access Nexus Repository. Warning: spaces will be removed.
    **          
    ** Returns:
    **
    **     success          (bool)   :  True = Completed Successfully
     **                                  False = Failed
    ***************************************************************************/
        public static bool DeleteNexusArtifactsByGroupId(string nexusUrl, string repository, string groupId, string nexusUsername, string nexusUserPassword, System.Net.WebProxy proxyServer = null)
        {
            // msg receives any error text from the URL probe through its ref parameter. success
            // holds the probe result.
            string msg = string.Empty;
            bool success = false;
            // Each input goes through SetStringProperty with true before it is used. Only nexusUrl
            // is coalesced to an empty string, because the EndsWith checks below call ToLower on
            // it and would throw on null. The other values are only tested with IsNullOrEmpty.
            nexusUserPassword = (SetStringProperty(nexusUserPassword, true));
            nexusUsername = (SetStringProperty(nexusUsername, true));
            nexusUrl = (SetStringProperty(nexusUrl, true)) ?? string.Empty;
            repository = (SetStringProperty(repository, true));
            groupId = (SetStringProperty(groupId, true));

            // streamFileLog is a static field of the class, because it is reached from this static
            // method. It is cleared at the start of each delete operation.
            streamFileLog = "";
            string restResults = string.Empty;
            string groupIdUrlDir = string.Empty;
            bool worked = false;
            string listUrl = nexusUrl;
            // Only URLs ending in "store/content", with or without a trailing slash, are checked
            // as they are. Every other URL is checked with the list query appended.
            if (nexusUrl.ToLower().EndsWith(@"store/content"))
            {
                worked = true;
            }
            if (nexusUrl.ToLower().EndsWith(@"store/content/"))
            {
                worked = true;
            }
            if (!worked)
            {
                listUrl = nexusUrl + @"?list=true";
            }

            // The checks run in this order and return false at the first empty value, so one call
            // reports only the first missing property.
            Program.logger.WriteInfo(@"Validating properties working.");
            if (string.IsNullOrEmpty(nexusUsername))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"nexusUsername is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(nexusUserPassword))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"nexusUserPassword is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(repository))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"repository is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(nexusUrl))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"nexusUrl is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(groupId))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"groupId is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(repository))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"repository is null or Empty. Please check properties.", 1);
                return false;
            }
            // No DELETE is sent until the server answers the GET probe on listUrl. The error lines
            // name nexusUrl rather than the probed listUrl. msg is logged when isUrlExists filled
            // it, and a generic line is logged otherwise.
            success = Tools.Misc.isUrlExists(listUrl,"GET", 5, ref msg, null, proxyServer, true);
            if (!success)
            {
                if (!string.IsNullOrEmpty(msg))
                {
                    Program.logger.WriteLineRed(@"Nexus Url Validation Issue.", false);
                    Program.logger.WriteLineError(msg + @" URL: " + nexusUrl + @" ", 1);
                }
                else
                {
                    Program.logger.WriteLineRed(@"Nexus Url Validation Issue.", false);
                    Program.logger.WriteLineError(@"URL doesn't appear to work: " + nexusUrl + @"", 1);
                }
                return false;
            }
            Program.logger.WriteLineGreen(@"All properties are good.", false);

            // These lines only log. Every value is already known to be non-empty here, so the dim
            // lines always print.
            Program.logger.WriteLineInfo(@"Attempting to delete Group '" + groupId + @"'  on Nexus Url '" + nexusUrl + @"' ");
            if (!string.IsNullOrEmpty(nexusUrl))
                Program.logger.WriteLineDim(@"nexusUrl: " + nexusUrl);
            if (!string.IsNullOrEmpty(repository))
                Program.logger.WriteLineDim(@"repository: " + repository);
            if (!string.IsNullOrEmpty(groupId))
                Program.logger.WriteLineDim(@"groupId: " + groupId);
            Program.logger.WriteInfo(@"Attempting to delete Group '" + groupId + @"'  on Nexus Server '" + repository + @"' ");

            try
            {
                //
                //  Delete the group
                //
                groupId = groupId.Replace(".", "/");
                // Dots in the group become path segments. For group "com.example.app" in
                // repository "releases", the target is nexusUrl +
                // "content/repositories/releases/com/example/app/". Nothing separates nexusUrl
                // from "content", so nexusUrl needs a trailing slash. A non-empty string returned
                // by SendRestCurl is treated as the error text.
                restResults = Tools.Misc.SendRestCurl(nexusUrl + @"content/repositories/" + repository + @"/" + groupId + @"/", nexusUsername, nexusUserPassword, "DELETE", ref groupIdUrlDir, "", "", proxyServer);
                if (!string.IsNullOrEmpty(restResults))
                {
                    Program.logger.WriteLineRed(@"Error found.", false);
                    Program.logger.WriteLineError(restResults, 1);
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception from building the path or sending the request is logged with its
                // message and turned into false. Nothing is retried.
                Program.logger.WriteLineRed(@"	Delete failed.", false);
                Program.logger.WriteLineError(e.Message, 1);
                return false;
            }
            Program.logger.WriteLineGreen(@"Delete Finished.", false);
            // True here means only that SendRestCurl returned no error text for the single DELETE.
            return true;
        }
        /**************************************************************************
** Purpose:     Delete Artifacts from a Nexus repository using artifactId, groupId, & versions.
**     
** Params:
**
**     nexusUrl            (string) : URL for nexus ex: (http://nexusServer:8081/nexus/content/) Warning: spaces will be removed.
**     repository          (string) : Name of Nexus repository
**     artifactId          (string) : Artifact ID
**     groupId             (string) : Group ID
**     version             (string) : Version to remove from nexus.
**     versionsNumberToKeep (string) : 0 = Just this version, otherwise the number of newest versions to keep.
**     nexusUsername       (string) : Username to perform the task under.
**     nexusUserPassword   (string) : Password to perform the task under.
**          
** Returns:
**
**     success             (bool)   : True = Completed Successfully
**                                    False = Failed
***************************************************************************/
        public static bool DeleteNexusArtifactsByArtifactId(string nexusUrl, string repository, string artifactId, string groupId, string version, string versionsNumberToKeep, string nexusUsername, string nexusUserPassword, System.Net.WebProxy proxyServer = null)
        {
            bool success = false;
            // The inputs are normalized the same way as in the group delete. Again only nexusUrl
            // is coalesced to empty, because it is the only value passed to ToLower.
            nexusUserPassword = (SetStringProperty(nexusUserPassword, true));
            nexusUsername = (SetStringProperty(nexusUsername, true));
            nexusUrl = (SetStringProperty(nexusUrl, true)) ?? string.Empty;
            repository = (SetStringProperty(repository, true));
            artifactId = (SetStringProperty(artifactId, true));
            groupId = (SetStringProperty(groupId, true));
            version = (SetStringProperty(version, true));
            versionsNumberToKeep = (SetStringProperty(versionsNumberToKeep, true));
            List<string> allArtifactIdVersions = new List<string>();
            streamFileLog = "";
            int intVersionsNumberToKeep = 0;   // 0 = Delete just this version, otherwise the number of newest versions to keep.

            string restResults = string.Empty;
            string msg = string.Empty;
            string artifactIdUrlDir = string.Empty;
            //
            //  Validate that the versionsNumberToKeep is a number if not the default will be used.
            //
            if (!string.IsNullOrEmpty(versionsNumberToKeep))
            {
                // If versionsNumberToKeep is empty or isNumber rejects it, the count stays 0,
                // which means delete only the given version. ToInt16 limits the count to the short
                // range. A larger numeric string would make Convert throw OverflowException, and
                // nothing in this method catches it.
                if (Tools.Misc.isNumber(versionsNumberToKeep))
                {
                    intVersionsNumberToKeep = System.Convert.ToInt16(versionsNumberToKeep);
                }
            }

            bool worked = false;
            // The probe URL is built the same way as in the group delete: the "?list=true" query
            // is appended unless the URL ends in "store/content".
            string listUrl = nexusUrl;
            if (nexusUrl.ToLower().EndsWith(@"store/content"))
            {
                worked = true;
            }
            if (nexusUrl.ToLower().EndsWith(@"store/content/"))
            {
                worked = true;
            }
            if (!worked)
            {
                listUrl = nexusUrl + @"?list=true";
            }




            Program.logger.WriteInfo(@"Validating properties working.");
            // A non-numeric value leaves the count at 0, so this check fails only when the parsed
            // number is negative, for example if isNumber accepts "-1".
            if (!(intVersionsNumberToKeep >= 0))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"versionsNumberToKeep is not a number or is null. Please check properties.", 1);
                return false;
            }
            // version is not among the required values. In keep-N mode it is not used at all. With
            // a count of 0 and an empty version, the DELETE path ends in "artifactId//".
            if (string.IsNullOrEmpty(nexusUsername))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"nexusUsername is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(nexusUserPassword))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"nexusUserPassword is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(repository))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"repository is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(nexusUrl))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"nexusUrl is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(groupId))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"groupId is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(repository))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"repository is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(artifactId))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"artifactId is null or Empty. Please check properties.", 1);
                return false;
            }
            // The same GET probe gates both branches below, so trimming versions also needs a
            // reachable server first.
            success = Tools.Misc.isUrlExists(listUrl, "GET", 5, ref msg, null, proxyServer, true);
            if (!success)
            {
                if (!string.IsNullOrEmpty(msg))
                {
                    Program.logger.WriteLineRed(@"Nexus Url Validation Issue.", false);
                    Program.logger.WriteLineError(msg + @" URL: " + nexusUrl + @" ", 1);
                }
                else
                {
                    Program.logger.WriteLineRed(@"Nexus Url Validation Issue.", false);
                    Program.logger.WriteLineError(@"URL doesn't appear to work: " + nexusUrl + @"", 1);
                }
                return false;
            }
            Program.logger.WriteLineGreen(@"All properties are good.", false);




            // These lines only log. The wording depends only on whether a version was given.
            if (!string.IsNullOrEmpty(version))
            {
                Program.logger.WriteLineInfo(@"Attempting to delete Artifact '" + artifactId + @"' with version '" + version + @"' on Nexus Url '" + nexusUrl + @"' ");
            }
            else
            {
                Program.logger.WriteLineInfo(@"Attempting to delete Artifact '" + artifactId + @"' on Nexus Server '" + nexusUrl + @"' ");
            }


            if (!string.IsNullOrEmpty(nexusUrl))
                Program.logger.WriteLineDim(@"nexusUrl: " + nexusUrl);
            if (!string.IsNullOrEmpty(repository))
                Program.logger.WriteLineDim(@"repository: " + repository);
            if (!string.IsNullOrEmpty(artifactId))
                Program.logger.WriteLineDim(@"artifactId: " + artifactId);
            if (!string.IsNullOrEmpty(groupId))
                Program.logger.WriteLineDim(@"groupId: " + groupId);
            if (!string.IsNullOrEmpty(version))
                Program.logger.WriteLineDim(@"version: " + version);

            //
            //  Deleting all except the latest.
            //
            if (!(intVersionsNumberToKeep == 0))
            {
                //
                //  Delete all but the lastest.                
                //  
                if (!(intVersionsNumberToKeep == 1))
                {
                    // A count of 1 gets its own message. Any other positive count is printed as a
                    // number.
                    Program.logger.WriteLineInfo(@"Deleting all but " + intVersionsNumberToKeep + @" versions.");
                }
                else
                {
                    Program.logger.WriteLineInfo(@"Deleting all but the latest version.");
                }

                // The version list is fetched with the artifact id, repository and credentials;
                // groupId is not passed to the lookup. A null result is the only error this branch
                // detects before deleting.
                XmlNodeList searchResults = GetNexusArtifactVersionsListByArtifactsId(nexusUrl, repository, artifactId, nexusUsername, nexusUserPassword, proxyServer);
                //
                //  Make sure we have enough once we get into deleting them.
                //
                if (searchResults == null)
                {
                    Program.logger.WriteLineError(@"Error Retrieving Artifact Versions from Repository", 1);
                    return false;
                }
                // Each result element's InnerXml is taken as one version string. Empty ones are
                // skipped, so they neither count toward the total nor get deleted.
                foreach (XmlElement oneResult in searchResults)
                {
                    string strOneResult = oneResult.InnerXml;
                    if (!string.IsNullOrEmpty(strOneResult))
                    {
                        allArtifactIdVersions.Add(strOneResult);
                    }
                }
                // Oldest first, in version order ("9.0" before "10.0"): the versions that come
                // first are the ones deleted.
                allArtifactIdVersions.Sort(Tools.Misc.CompareVersions);
                // The keep count is reused as the number to delete. With 5 versions and keep 2 it
                // becomes 3, and the first three sorted entries are queued. With 1 version and
                // keep 3 it becomes -2, the loop below adds nothing, and "Nothing to delete." is
                // logged.
                intVersionsNumberToKeep = allArtifactIdVersions.Count - intVersionsNumberToKeep;

                List<string> toDeleteArtifactIdVersions = new List<string>();
                // Because the list is sorted oldest first, indexes 0 up to the delete count are
                // the oldest versions. The newest ones stay at the end of the list.
                for (int i = 0; intVersionsNumberToKeep > i; i++)
                {
                    toDeleteArtifactIdVersions.Add(allArtifactIdVersions[i]);
                }
                if (!(toDeleteArtifactIdVersions.Count == 0))
                {
                    Program.logger.WriteLineInfo(@"Deleting the following version(s) of   " + artifactId + @"");
                    foreach (var oneVersion in toDeleteArtifactIdVersions)
                    {
                        // All queued versions are listed before any request goes out, so the log
                        // shows the full plan even if a later delete fails.
                        Program.logger.WriteLineBold(oneVersion);
                    }
                    foreach (var oneVersion in toDeleteArtifactIdVersions)
                    {
                        // Each queued version is deleted by calling this method again with "0", so
                        // each call re-runs normalization, validation and the URL probe, and logs
                        // its own result. The loop moves on to the next version whatever that call
                        // returns.
                        DeleteNexusArtifactsByArtifactId(nexusUrl, repository, artifactId, groupId, oneVersion, "0", nexusUsername, nexusUserPassword, proxyServer);
                    }
                }
                else
                {
                    Program.logger.WriteLineInfo(@"Nothing to delete.");
                }
                // This branch returns true once the loop ends, including when there was nothing to
                // delete.
                return true;
            }


            else
            {
                //
                //  Delete jsut the version.
                //
                if (!(string.IsNullOrEmpty(version)))
                {
                    // This is the single-delete branch, reached when the keep count is 0,
                    // including the default for a non-numeric value.
                    Program.logger.WriteInfo(@"Deleting artifact version " + artifactId + @" version " + version + @".");
                }
                else
                {
                    Program.logger.WriteInfo(@"Deleting artifact " + artifactId + @".");
                }

                try
                {
                    //
                    //  Delete the artifact
                    //
                    groupId = groupId.Replace(".", "/");
                    // For group "com.example", artifact "app", version "1.2.0" and repository
                    // "releases", the target is nexusUrl +
                    // "content/repositories/releases/com/example/app/1.2.0/". The trailing slash
                    // addresses the version directory. As in the group delete, any text returned
                    // by SendRestCurl means failure.
                    restResults = Tools.Misc.SendRestCurl(nexusUrl + @"content/repositories/" + repository + @"/" + groupId + @"/" + artifactId + @"/" + version + @"/", nexusUsername, nexusUserPassword, "DELETE", ref artifactIdUrlDir, "", "", proxyServer);
                    if (!string.IsNullOrEmpty(restResults))
                    {
                        Program.logger.WriteLineRed(@"Error found.", false);
                        Program.logger.WriteLineError(restResults, 1);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    // An exception during the single delete is logged and returns false. When this
                    // method was called from the keep-N loop, that false goes back to the loop.
                    Program.logger.WriteLineRed(@"	Delete failed.", false);
                    Program.logger.WriteLineError(e.Message, 1);
                    return false;
                }
                Program.logger.WriteLineGreen(@"Delete Finished.", false);
                return true;
            }
        }
        /**************************************************************************
** Purpose:     Delete Nexus Artifacts by Version
**     
** Params:
**
**      nexusUrl            (string) :    URL for nexus ex: (http://nexusServer:8081/nexus/) Warning: spaces will be removed.
**      repository          (string) :    Name of Nexus repository
**      version             (string) :    Version to be deleted.
**      nexusUsername       (string) :    Username to access Nexus. Warning: spaces will be removed.
**      nexusUserPassword   (string) :    Password to access Nexus. Warning: spaces will be removed.
**      requestTimeout      (string) :    Request timeout. (Default 10 Seconds)
**      securityValidation  (bool)   :    Security Validation, True = Validta all, false = Do not validate. (Default is true)
**     
** Returns:
**
**       success             (bool)   :   True = Completed Successfully
**                                        False = Failed
***************************************************************************/
        public static bool DeleteNexusArtifactsByVersion(string nexusUrl, string repository,string version, string securityValidation, string requestTimeout, string nexusUsername, string nexusUserPassword, System.Net.WebProxy proxyServer = null)
        {
            string msg = string.Empty;
            bool success = false;
            // requestTimeout and securityValidation are normalized together with the other inputs,
            // before they are parsed below.
            requestTimeout = (SetStringProperty(requestTimeout, true));
            securityValidation = (SetStringProperty(securityValidation, true));
            nexusUserPassword = (SetStringProperty(nexusUserPassword, true));
            nexusUsername = (SetStringProperty(nexusUsername, true));
            nexusUrl = (SetStringProperty(nexusUrl, true)) ?? string.Empty;
            repository = (SetStringProperty(repository, true));
            version = (SetStringProperty(version, true));
            streamFileLog = "";
            string restResults = string.Empty;
            string versionGuid = string.Empty;
            string versionName = string.Empty;
            // This flag starts true, and securityValidation can turn it off when isBool accepts
            // the value. The flag controls only the version length check below.
            bool isVersionNameSet = true;
            int downloadFileCount = 0;
            int foundFileCount = 0;
            // The timeout stays 10 unless isNumber accepts requestTimeout. It is passed only to
            // the per-artifact DELETE calls, not to the probe or the search.
            int intRequestTimeout = 10;


            if (Tools.Misc.isNumber(requestTimeout))
            {
                intRequestTimeout = System.Convert.ToInt32(requestTimeout);
            }


            if (Tools.Misc.isBool(securityValidation))
            {
                isVersionNameSet = System.Convert.ToBoolean(securityValidation);
            }


            bool worked = false;
            string listUrl = nexusUrl;
            // The probe URL is built the same way as in the other two methods.
            if (nexusUrl.ToLower().EndsWith(@"store/content"))
            {
                worked = true;
            }
            if (nexusUrl.ToLower().EndsWith(@"store/content/"))
            {
                worked = true;
            }
            if (!worked)
            {
                listUrl = nexusUrl + @"?list=true";
            }

            Program.logger.WriteInfo(@"Validating properties working.");
            if (isVersionNameSet)
            {
                // When the flag is true, a version shorter than 18 characters is rejected with the
                // same message as a missing version. When it is false, any non-empty version
                // passes the later check.
                if (!(version.Length >= 18))
                {
                    Program.logger.WriteLineRed(@"Missing Properties.", false);
                    Program.logger.WriteLineError(@"Version is null or Empty. Please check properties.", 1);
                    return false;
                }
            }
            // Unlike the other two methods, repository is optional here. It only narrows the
            // search.
            if (string.IsNullOrEmpty(nexusUsername))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"nexusUsername is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(nexusUserPassword))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"nexusUserPassword is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(version))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"Version is null or Empty. Please check properties.", 1);
                return false;
            }
            if (string.IsNullOrEmpty(nexusUrl))
            {
                Program.logger.WriteLineRed(@"Missing Properties.", false);
                Program.logger.WriteLineError(@"nexusUrl is null or Empty. Please check properties.", 1);
                return false;
            }
            // The server must answer the GET probe before the search runs. A failed probe returns
            // false without searching.
            success = Tools.Misc.isUrlExists(listUrl, "GET", 5, ref msg, null, proxyServer, true);
            if (!success)
            {
                if (!string.IsNullOrEmpty(msg))
                { 
                    Program.logger.WriteLineRed(@"Nexus Url Validation Issue.", false);
                    Program.logger.WriteLineError(msg + @" URL: " + nexusUrl + @" ", 1);
                }
                else
                {
                    Program.logger.WriteLineRed(@"Nexus Url Validation Issue.", false);
                    Program.logger.WriteLineError(@"URL doesn't appear to work: " + nexusUrl + @"", 1);
                }
                return false;
            }
            Program.logger.WriteLineGreen(@"All properties are good.", false);


            //
            //  Show and update the user on what is happening.
            //
            if (!string.IsNullOrEmpty(repository))
            {
                Program.logger.WriteLineInfo(@"Attempting to delete version '" + version + @" " + version + @"' on Nexus repository '" + repository + @"' ");
            }
            else
            {
                Program.logger.WriteLineInfo(@"Attempting to new version '" + version + @"' on Nexus Url '" + nexusUrl + @"' ");
            }
            if (!string.IsNullOrEmpty(nexusUrl))
                Program.logger.WriteLineDim(@"nexusUrl: " + nexusUrl);
            if (!string.IsNullOrEmpty(repository))
                Program.logger.WriteLineDim(@"Repository: " + repository);
            if (!string.IsNullOrEmpty(version))
                Program.logger.WriteLineDim(@"Version: " + version);

            try
            {
                // The search and the deletes share this outer try. An exception not caught by an
                // inner block is logged as "Search failed." and returns false.
                if (!string.IsNullOrEmpty(repository))
                {
                    Program.logger.WriteInfo(@"Searching for version '" + version + @"' in repository '" + repository + @"' ");
                }
                else
                {
                    Program.logger.WriteInfo(@"Searching for version '" + version + @"' on Nexus Url '" + nexusUrl + @"' ");
                }

                try
                {
                    if (!string.IsNullOrEmpty(repository))
                    {
                        // The search goes to service/local/data_index with the version as v.
                        // repositoryId is added only when a repository was given, so an empty
                        // repository searches every repository. Here SendRestCurl's return value
                        // is the error text, and the response body arrives in restResults through
                        // its ref parameter.
                        msg = Tools.Misc.SendRestCurl(nexusUrl + @"service/local/data_index?v=" + version + @"&repositoryId=" + repository, nexusUsername, nexusUserPassword, "GET", ref restResults, "", "", proxyServer);
                    }
                    else
                    {
                        msg = Tools.Misc.SendRestCurl(nexusUrl + @"service/local/data_index?v=" + version, nexusUsername, nexusUserPassword, "GET", ref restResults, "", "", proxyServer);
                    }

                    // The empty body is checked before the error text, so a failed request that
                    // returns no body is reported as "no results" rather than with the error
                    // message.
                    if (string.IsNullOrEmpty(restResults))
                    {
                        Program.logger.WriteLineRed(@"No results found with that filter.", false);
                        Program.logger.WriteLineWarning(@"It's possible that the artifact '" + version + @"' doesn't exists.");
                        return false;
                    }
                    if (!string.IsNullOrEmpty(msg))
                    {
                        Program.logger.WriteLineRed(@"Error found on Nexus.", false);
                        Program.logger.WriteLineError(msg, 1);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    Program.logger.WriteLineRed(@"Search failed.", false);
                    Program.logger.WriteLineError(e.Message, 1);
                    return false;
                }
                // This counts occurrences of the closing data-index tag in the body. Zero means
                // the body is not a data-index document, and the method stops before any XML
                // parsing.
                foundFileCount = Tools.Misc.countStringWithInString(@"</data-index>", restResults);
                if (foundFileCount != 0)
                {
                    Program.logger.WriteLineGreen("Found " + foundFileCount + " version(s) of the artifact(s).", false);
                }
                else
                {
                    Program.logger.WriteLineRed(@"0 found.", false);
                    Program.logger.WriteLineWarning(@"No Version artifact '" + version + @"' found.");
                    return false;
                }
                Program.logger.WriteInfo(@"Search Complete.");

                XmlNodeList dataSearchResults;
                try
                {
                    Dictionary<string, string> matches = new Dictionary<string, string>();
                    XmlDocument doc = new XmlDocument();
                    doc = new XmlDocument();
                    // With XmlResolver set to null, LoadXml does not fetch DTDs or external
                    // entities that the response refers to.
                    doc.XmlResolver = null;
                    doc.LoadXml(restResults);

                    // Only data elements whose class attribute names the artifact model are
                    // selected. Each match is later read by extracting substrings from its
                    // InnerXml, not by further XPath.
                    dataSearchResults = doc.SelectNodes(@"/data-index/data/data[@class=""org.sonatype.nexus.rest.model.NexusNGArtifact""]");

                    // An empty selection returns false before any DELETE, even though the tag
                    // count above was non-zero.
                    if (dataSearchResults.Count == 0)
                    {
                        Program.logger.WriteLineRed(@"No results found with that filter.", false);
                        Program.logger.WriteLineWarning(@"It's possible that the version '" + version + @"' doesn't exists.");
                        return false;
                    }

                    if (!(doc == null))
                    {
                        doc.RemoveAll();
                        doc.CloneNode(true);
                        doc.Clone();
                    }
                    Program.logger.WriteLineGreen(@"Found results.", false);
                }
                catch (Exception e)
                {
                    Program.logger.WriteLineRed(@"Reading search results failed.", false);
                    Program.logger.WriteLineError(e.Message, 1);
                    return false;
                }

                // The fields of each selected element are pulled out as text between tags. A
                // DELETE is sent only when each of the four tags occurs exactly once, and any
                // other element is skipped without a log line. The repository comes from the
                // result itself, so without a repository filter, matches in several repositories
                // are each deleted.
                foreach (XmlElement oneVersion in dataSearchResults)
                {
                    try
                    {

                        versionGuid = string.Empty;
                        versionGuid = oneVersion.InnerXml;
                        if (!string.IsNullOrEmpty(versionGuid))
                        {
                            List<string> repositoryIds = Tools.Misc.ExtractFromString(versionGuid, "<repositoryId>", "</repositoryId>");
                            List<string> groupdId = Tools.Misc.ExtractFromString(versionGuid, "<groupId>", "</groupId>");
                            List<string> artifactIds = Tools.Misc.ExtractFromString(versionGuid, "<artifactId>", "</artifactId>");
                            List<string> versions = Tools.Misc.ExtractFromString(versionGuid, "<version>", "</version>");
                            if (repositoryIds.Count == 1 && groupdId.Count == 1 && artifactIds.Count == 1 && versions.Count == 1)
                            {
                                if (string.IsNullOrEmpty(repository))
                                {
                                    Program.logger.WriteInfo(@"Deleting artifact '" + artifactIds[0] + @"' of group '" + groupdId[0] + @"' version '" + versions[0] + @"' from repository '" + repositoryIds[0] + @"' on Nexus Url '" + nexusUrl + @"' ");
                                }
                                else
                                {
                                    Program.logger.WriteInfo(@"Deleting artifact '" + artifactIds[0] + @"' of group '" + groupdId[0] + @"' version '" + versions[0] + @"' on Nexus Url '" + nexusUrl + @"' ");
                                }

                                msg = string.Empty;
                                groupdId[0] = groupdId[0].Replace(".", "/");
                                // The example path is nexusUrl +
                                // "content/repositories/releases/com/example/app/1.2.0/" with the
                                // configured timeout. restResults is reused to receive this
                                // response; the search body is not needed anymore because the
                                // nodes were already selected.
                                msg = Tools.Misc.SendRestCurl(nexusUrl + @"content/repositories/" + repositoryIds[0] + @"/" + groupdId[0] + @"/" + artifactIds[0] + @"/" + versions[0] + @"/", nexusUsername, nexusUserPassword, "DELETE", ref restResults, "", "", proxyServer, intRequestTimeout);
                                // A message containing "Could not resolve artifact" counts as
                                // success, so a version already missing still raises the count.
                                // Any other message is logged as a warning, and the loop goes on
                                // to the next element.
                                if (!string.IsNullOrEmpty(msg) && (!msg.Contains(@"Could not resolve artifact")))
                                {
                                    Program.logger.WriteLineRed(@"Error: ", false);
                                    // The settings hint is added only when a repository filter was
                                    // given and the server reports that the snapshot repository is
                                    // disabled.
                                    if (!string.IsNullOrEmpty(repository) && msg.Contains(@"snapshot repository is disabled"))
                                    {
                                        Program.logger.WriteLineWarning(msg + "  Please check the Nexus repository settings.");
                                    }
                                    else
                                    {
                                        Program.logger.WriteLineWarning(msg);
                                    }
                                }
                                else
                                {
                                    Program.logger.WriteLineGreen(@"Success.", false);
                                    // downloadFileCount counts successful deletes, including the
                                    // "could not resolve" case above.
                                    downloadFileCount = downloadFileCount + 1;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception on one element turns screen output off, logs the message,
                        // refreshes the output log and continues with the next element. Nothing in
                        // this method sets screenOutput back.
                        Program.logger.screenOutput = false;
                        Program.logger.WriteLineInfo(@"Oops: "+e.Message);
                        Tools.Misc.RefreshOutputLog();
                    }
                }
            }
            catch (Exception e)
            {
                // This catches failures outside the inner blocks, such as an exception while
                // logging the search, and returns false.
                Program.logger.WriteLineRed(@"	Search failed.", false);
                Program.logger.WriteLineError(e.Message, 1);
                return false;
            }

            // Zero deletions are logged as an error, but the method still reaches the true return
            // below.
            if (!(downloadFileCount == 0))
            {
                Program.logger.WriteLineInfoBold(downloadFileCount + @" versions deleted from the nexus url '" + nexusUrl + @"' .");
            }
            else
            {
                Program.logger.WriteLineError(@"No versions deleted. Please check values are correct.", 1);
            }

            // True here means the search found artifact entries and the loop finished. It does not
            // mean that any delete succeeded.
            return true;
        }

    }
}
