/*
 * Talks to a Nexus repository manager over its REST service paths. One method searches for an
 * artifact and returns the version nodes from the XML reply. One promotes a staged repository
 * chosen by id or description. Two upload a Maven or NuGet artifact by posting concatenated form
 * data. The promote and upload methods trim their inputs, add a service path to the base URL,
 * check required values and call Tools.Misc helpers for the HTTP work. Those helpers signal
 * success with an empty status string, and detected failures are logged through Program.logger and
 * returned as null or false.
 */
using System;
using System.Net;
using System.Xml;
using System.Collections.Generic;
using System.Linq;


namespace Evteno
{
    public partial class RemoteTools
    {

        /// <summary>
        /// Returns the version nodes for artifactId, or null in several cases: the request throws,
        /// the body is empty, a status text comes back, no result marker appears in the body, or no
        /// version node is selected. With a repository, the search URL gets the repository filter
        /// appended. Without one, the search runs against nexusUrl as given. Each failure logs a
        /// red failure tag before its message.
        /// </summary>
        public static System.Xml.XmlNodeList GetNexusArtifactVersionsListByArtifactsId(string nexusUrl, string repository, string artifactId, string nexusUsername, string nexusUserPassword,WebProxy proxyServer=null)
        {
            //
            // https://help.sonatype.com/display/NXRM/REST+and+Integration+API
            //   /service/local/lucene/search?a=REPOSITORY_NAME
            //

            string statusCode = string.Empty;
            string returnedBody = string.Empty;
            System.Xml.XmlNodeList returnedNodesList;
            System.Exception error;
            int countOfItemsFound;
            System.Xml.XmlDocument servicesDefinitions;
            System.Xml.XmlNodeList ret;

            // The start message names the repository when one is given and the base URL otherwise.
            // The same test picks the search URL below.
            if (string.IsNullOrEmpty(repository) == false)
            {
                Program.logger.WriteInfo(Tools.SystemStrings.STARTING_GET_ARTIFACT_VERSION_FOR_GIVEN_ARTIFACT + artifactId + Tools.SystemStrings.ON_NEXUS_WITH_URL + repository + Tools.SystemStrings.WITH_DOT);
            }
            else
            {
                Program.logger.WriteInfo(Tools.SystemStrings.STARTING_GET_ARTIFACT_VERSION_FOR_GIVEN_ARTIFACT + artifactId + Tools.SystemStrings.WITH_NEXUS_REPOSITORY_URL + nexusUrl + Tools.SystemStrings.WITH_DOT);
            }

            try
            {
                if (string.IsNullOrEmpty(repository) == false)
                {
                    // SendRestCurl fills returnedBody through the ref argument and returns a
                    // status text that is empty on success.
                    statusCode = Tools.Misc.SendRestCurl(nexusUrl + Tools.RestUris.Search + artifactId + Tools.RestUris.WithRepository + repository, nexusUsername, nexusUserPassword, Tools.HttpVerb.GET, ref returnedBody, "", "", proxyServer);
                }
                else
                {
                    statusCode = Tools.Misc.SendRestCurl(nexusUrl + Tools.RestUris.Search + artifactId, nexusUsername, nexusUserPassword, Tools.HttpVerb.GET, ref returnedBody, "", "", proxyServer);
                }
                // The body is checked before the status, so an empty reply is reported as a
                // missing artifact even if a status text also came back.
                if (string.IsNullOrEmpty(returnedBody))
                {
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                    Program.logger.WriteLineWarning(Tools.SystemStrings.COULD_NOT_FIND_THE_ARTIFACT + artifactId + Tools.SystemStrings.ON_NEXUS);
                    return null;
                }
                // A non-empty status text is the helper's own error description and is printed as
                // returned.
                if (string.IsNullOrEmpty(statusCode) == false)
                {
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                   
                    //show error:
                    Program.logger.WriteLineError(statusCode,1);
                    return null;

                }
            }
                
            catch (System.Exception Ex)
            {
                // Exceptions from the request are logged with their message, and the method
                // returns null.
                error = Ex;
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(error.Message,1);
                return null;
            }

            // Results are counted by counting occurrences of the resource URI marker in the raw
            // text, not by parsing. For example, a body holding three markers logs a found count
            // of 3. A body with none is reported as not found before any XML parsing is tried.
            countOfItemsFound = Tools.Misc.countStringWithInString(Tools.RestXml.ResourceUri, returnedBody);
            if (countOfItemsFound != 0)
            {
                Program.logger.WriteLineGreen(Tools.SystemStrings.FOUND + countOfItemsFound + Tools.SystemStrings.ARTIFACTS_BRACKETS, false);
                
            }
            else
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineWarning(Tools.SystemStrings.COULD_NOT_FIND_THE_ARTIFACT + artifactId + Tools.SystemStrings.ON_NEXUS);
                return null;
            }

            // From here the body is loaded as XML, and the nodes matched by the Version expression
            // become the result.
            Program.logger.WriteInfo(Tools.SystemStrings.STARTING_PARSE_ARTIFACTS);
            try
            {
                servicesDefinitions = new XmlDocument();
                servicesDefinitions = new XmlDocument();
                // Parsing runs only after the count check, and malformed XML ends in the catch
                // below with a null result.
                servicesDefinitions.LoadXml(returnedBody);
                returnedNodesList = servicesDefinitions.SelectNodes(Tools.RestXml.Version);
                // An empty selection is reported as a parse failure for this artifact even when
                // the marker count was non-zero.
                if (returnedNodesList.Count == 0)
                {
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                    Program.logger.WriteLineWarning(Tools.SystemStrings.COULD_NOT_PARSE_ARTIFACT + artifactId + Tools.SystemStrings.FOR_VERSION);
                    return null;
                }
                if (servicesDefinitions != null)
                {
                    servicesDefinitions.RemoveAll();
                    servicesDefinitions.CloneNode(true);
                    servicesDefinitions.Clone();
                }
                Program.logger.WriteLineGreen(Tools.SystemStrings.SUCCESS, false);
            }
            catch (System.Exception Ex)
            {
                // Load or selection errors are logged with their message and give null.
                error = Ex;
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(error.Message,1);
                return null;
            }
            ret = returnedNodesList;

            return ret;
        }





        //Promote staged repository that was pushed on Sonatype platform.
        //In nexusUrl specify the url for Sonatype platform. This should be in the form of ex: http://**:****/sonatype OR http://**:****/sonatype/ .
        //The description is used to specify the actual name of the staged repository and should allow the promoting of 1 specific staged repository.
        //When specifying description property, the stagedRepositoryId should not be used. If both staging id and description properties are passed, stagedRepositoryId is used.
        public static bool PromoteNexusRepository(string nexusUrl,  string profile, string description, string stagedRepositoryId, string nexusUsername, string nexusUserPassword, System.Net.WebProxy proxyServer=null)
        {
            string restBodyOut = string.Empty;
            bool urlExists_findWithDescription;
            System.Xml.XmlNodeList stagingRepositoryIds;

            System.Xml.XmlNodeList profileIdListProcessing;

            System.Xml.XmlNodeList profileNameListProcessing;

            List<string> filteredReposList = new List<string>();

            //process the values so that we remove empty spaces from before and after.
            profile = SetStringProperty(profile, true, false);
            // Every input goes through the same trimming helper, so surrounding spaces in values
            // read from the command line or files do not affect matching.
            description = SetStringProperty(description, true, false);
            nexusUsername = SetStringProperty(nexusUsername, true, false);
            nexusUserPassword = SetStringProperty(nexusUserPassword, true, false);
            // Only the URL is coalesced to empty, because the EndsWith calls below need a non-null
            // string. The other values may stay null and are tested with IsNullOrEmpty.
            nexusUrl = SetStringProperty(nexusUrl, true, false) ?? string.Empty;
            stagedRepositoryId = SetStringProperty(stagedRepositoryId, true, false);

            // Clears the shared static log text in RemoteTools before this run writes to it.
            RemoteTools.streamFileLog = "";

           

            string stageRepository_profileId = string.Empty;
            string stageRepository_profileName = string.Empty;
            string stageRepository_id = string.Empty;
            string statusCode = string.Empty;
            // The result starts false and becomes true only after the promote POST succeeds.
            bool ret_Status = false;

            bool nexusUrlWasNOTprovided = false;

            // If the lowercased URL ends with either marker, no service path is added. Otherwise a
            // non-empty URL gets the staging profiles path, so a base URL without a marker becomes
            // base plus Service_Local_Staging_Profiles.
            if ((nexusUrl.ToLower().EndsWith(Tools.SystemStrings.SLASH_F)) == true) nexusUrlWasNOTprovided = true;
            if ((nexusUrl.ToLower().EndsWith(Tools.ReservedWord.F)) == true) nexusUrlWasNOTprovided = true;

            if (nexusUrlWasNOTprovided == false && string.IsNullOrEmpty(nexusUrl) == false) nexusUrl = nexusUrl + Tools.RestUris.Service_Local_Staging_Profiles;

            // Keeps the profiles URL as built above, so the success log can still show it after
            // nexusUrl is extended with the profile name and finish path.
            string originalProvidedURL= nexusUrl ;

            Program.logger.WriteInfo(Tools.SystemStrings.PREFIX_STARTING_TO_SEARCH_FOR_PROFILE);

            // Checks run in the order URL, then id or description, then profile, so only the first
            // missing value is reported.
            if (string.IsNullOrEmpty(nexusUrl) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.NEXUS_URL_EMPTY,1);
                return false;
            }

            //we need at least one match:
            if (string.IsNullOrEmpty(stagedRepositoryId) && string.IsNullOrEmpty(description))
            {
                //since both of them are empty, we need to throw error
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.DESCRIPTION_OR_STAGINGID_REQUIRED,1);
                return false;
            }

            // The profile value is only checked for presence here. The loop below matches rows by
            // staged repository id alone.
            if (string.IsNullOrEmpty(profile) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.PROFILE_REQUIRED,1);
                return false;
            }

            try
            {
                ret_Status = false;
                // The listing is read from the profiles URL with a .json suffix, and statusCode is
                // filled by reference. Only an empty body stops the call at this point, because
                // the status text is not inspected here.
                restBodyOut = Tools.Misc.ReadTextFromWeb(nexusUrl + ".json", nexusUsername, nexusUserPassword, ref statusCode, "", proxyServer);
                if (string.IsNullOrEmpty(restBodyOut) == true)
                {
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                    Program.logger.WriteLineError(Tools.ProgramErrors.NEXUS_RESPONSE_ERROR,1);
                    return false;
                }

                System.Xml.XmlDocument xmlDocument10 = null;


                try
                {
                    // A body that OpenXmlContent cannot load is reported together with the
                    // exception message and ends the call with false.
                    xmlDocument10 = Tools.XMLTools.OpenXmlContent(restBodyOut);
                }
                catch (System.Exception e3)
                {
                    System.Exception ex2;
                    ex2 = e3;
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                    Program.logger.WriteLineError(Tools.ProgramErrors.FAILED_TO_READ_NEXUS_RESPONSE_ERROR + ex2.Message,1);
                    return false;

                }

                try
                {
                    // The three selections are read as parallel lists, so entry i of each is taken
                    // to describe the same staged repository row.
                    profileIdListProcessing = xmlDocument10.SelectNodes(Tools.RestXml.ProfileId);
                    profileNameListProcessing = xmlDocument10.SelectNodes(Tools.RestXml.ProfileName);
                    stagingRepositoryIds = xmlDocument10.SelectNodes(Tools.RestXml.StagedRepositoryId);

                    int countProfileIds = profileIdListProcessing.Count;
                    int countProfileNames = profileNameListProcessing.Count;

                    int countStagingRepositoryIds = stagingRepositoryIds.Count;

                    // No profile ids at all means there is no staged repository to promote.
                    if (countProfileIds == 0)
                    {
                        Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                        Program.logger.WriteLineError(Tools.ProgramErrors.NO_STAGED_REPOSITORY_FOR_PROFILE,1);
                        return false;
                    }
                    int profileLoopCounter;
                    // The content is rejected only when the id count differs from both the name
                    // count and the staged repository id count. If it matches either one, the loop
                    // proceeds.
                    if (countProfileIds != countProfileNames)
                    {
                        if (countProfileIds != countStagingRepositoryIds)
                        {
                            Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                            Program.logger.WriteLineError(Tools.ProgramErrors.ERROR_PARSING_CONTENT_FROM_NEXUS,1);
                            return false;
                        }
                    }

                    // The loop stops at the first row whose staged repository id matches. If no
                    // row matches, the three fields stay empty after the last pass.
                    for (profileLoopCounter = 0;  profileLoopCounter < profileIdListProcessing.Count; profileLoopCounter = profileLoopCounter + 1)
                    {
                        string currentProfileName = profileNameListProcessing[profileLoopCounter].Value;
                        string currentProfileId = profileIdListProcessing[profileLoopCounter].Value;
                        string currentStagedRepositoryId = stagingRepositoryIds[profileLoopCounter].Value;


                        // The fields are cleared at the top of every pass, so only a row that
                        // matched and broke out of the loop leaves values behind.
                        stageRepository_profileName = string.Empty;
                        stageRepository_profileId = string.Empty;
                        stageRepository_id = string.Empty;


                        // A description is used only when no staged repository id was given. It is
                        // compared case-insensitively with the row's staged repository id, not
                        // with a separate description field. For example, description abc-1001
                        // matches a row whose id is ABC-1001.
                        if (string.IsNullOrEmpty(description) == false && string.IsNullOrEmpty(stagedRepositoryId) == true)
                        {
                            if (description.ToLower() == currentStagedRepositoryId.ToLower())
                            {
                                stageRepository_profileName = currentProfileName;
                                stageRepository_profileId = currentProfileId;
                                stageRepository_id = currentStagedRepositoryId;

                                //since we have found the repository, we don;t need to search anymore:
                                break;
                            }
                        }

                        // When an id was supplied it is compared, case-insensitively, with the
                        // staged repository id of the row. A hit fills all three fields from that
                        // same row.
                        if (string.IsNullOrEmpty(stagedRepositoryId) == false)
                        {
                            if (stagedRepositoryId.ToLower() == currentStagedRepositoryId.ToLower())
                            {
                                stageRepository_profileName = currentProfileName;
                                stageRepository_profileId = currentProfileId;
                                stageRepository_id = currentStagedRepositoryId;

                                //since we have found the repository, we don;t need to search anymore:
                                break;
                            }
                        }
                    }
                }
                catch (System.Exception e4)
                {
                    System.Exception ex3;
                    ex3 = e4;
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                    // Errors while selecting or indexing the node lists are logged with the
                    // read-and-process message and give false.
                    Program.logger.WriteLineError(Tools.ProgramErrors.FAILED_TO_READ_AND_PROCESS_NEXUS_RESPONSE_ERROR + ex3.Message,1);
                    return false;

                }

                // Closes the parsed document once the matching pass has finished.
                Tools.XMLTools.Close(xmlDocument10);
            }
            catch (System.Exception e5)
            {
                System.Exception ex4;
                ex4 = e5;
                // Any other failure during the listing read is reported with the update or promote
                // failure message.
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.SystemStrings.FAILED_TO_UPDATE_PROMOTE + ex4.Message,1);
                return false;
            }


            // An empty profile name after the loop means no row matched. The error then names the
            // description or the id path, depending on which value was supplied.
            if (string.IsNullOrEmpty(stageRepository_profileName) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                if (string.IsNullOrEmpty(description) == false)
                {
                    Program.logger.WriteLineError(Tools.ProgramErrors.FAILED_TO_RESOLVE_PROFILE_DESCRIPTION,1);
                }
                else
                {
                    Program.logger.WriteLineError(Tools.ProgramErrors.FAILED_TO_RESOLVE_PROFILE_VALUE,1);
                }

                return false;
            }

            // The promote URL is the profiles URL, a slash, the matched profile name and the
            // finish path. For example, profiles URL P and name N give P/N followed by Finish.
            nexusUrl = nexusUrl + @"/" + stageRepository_profileName + Tools.RestUris.Finish;

            System.Net.NetworkCredential credentialToUse;
            credentialToUse = new System.Net.NetworkCredential(nexusUsername, nexusUserPassword);

            // Before the POST, the finish URL is probed with GET using the trimmed credentials.
            // Only a status containing the 404 marker stops the promotion here; any other failed
            // probe still goes on to the POST.
            urlExists_findWithDescription = Tools.Misc.isUrlExists(nexusUrl, Tools.HttpVerb.GET, 5, ref statusCode, credentialToUse, proxyServer, true);

            if (urlExists_findWithDescription == false)
            {
                if (statusCode.Contains(Tools.ReservedWord._404NOTFOUND) == true)
                {
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                    Program.logger.WriteLineError(Tools.SystemStrings.COULD_NOT_FIND_REPOSITORY_COMMAND, 1);

                  
                    return false;
                }
            }

            Program.logger.WriteLineGreen(Tools.SystemStrings.SUCCESS + ".", false);
            // The dim lines record what was resolved: the profiles URL, and the profile id, staged
            // repository id and profile name from the matched row.
            if (string.IsNullOrEmpty(originalProvidedURL) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_INPUT + originalProvidedURL);
            }

            if (string.IsNullOrEmpty(stageRepository_profileId) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.FOUND_PROFILEID_DEFAULT + stageRepository_profileId);
            }

            if (string.IsNullOrEmpty(stageRepository_id) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.FOUND_STAGINGREPOSITORYID + stageRepository_id);
            }
            if (string.IsNullOrEmpty(stageRepository_profileName) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.FOUND_PROFILENAME + stageRepository_profileName);
            }

            //NOTE: " If nexus does not find one of name/value pairs (which are passed within data PROFILE) then it falls back to defaults: description will be "staging profile 'default'.", and targetRepositoryId will be the first promotion target marked as default in the repository." (https://repository.sonatype.org/content/sites/maven-sites/nexus-staging-maven-plugin/maven-v3/userguide/promotion.html)
            //for that reason, we use the default values of STAGINGREPOSITORYID and PROFILENAME but we pass the correct value for profile ID

            string postContent = Tools.SystemStrings.PROFILEID + stageRepository_profileId + Tools.SystemStrings.PROFILEID_END;

            Program.logger.WriteInfo(Tools.SystemStrings.STARTING_THE_POST_TO_PROMOTE_STAGING_REPOSITORY + stageRepository_profileId + Tools.SystemStrings.WITH_DOT);

            // The JSON body carries the profile id from the matched row, and restBodyOut is reused
            // to receive the reply. A non-empty status text means the promotion failed, and the
            // message names that profile id.
            statusCode = Tools.Misc.SendRestCurl(nexusUrl, nexusUsername, nexusUserPassword, Tools.HttpVerb.POST, ref restBodyOut, postContent, Tools.HttpDataType.JSON, proxyServer);
            if (string.IsNullOrEmpty(statusCode) == false)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS,false);
                Program.logger.WriteLineError(Tools.SystemStrings.FAILED_TO_PROMOTE_BRACKET + statusCode + Tools.SystemStrings.FOR_STAGING_VALUE + stageRepository_profileId + Tools.SystemStrings.DOT, 1);
                return false;
            }

            // Success is reported only once the promote POST returns an empty status.
            Program.logger.WriteLineGreen(Tools.SystemStrings.SUCCESS, false);
            ret_Status = true;

            return ret_Status;
        }


        // Uploads artifact to Sonatype platform.
        // In nexusUrl you specify the url for Sonatype platform. This should be in the form of: http://**:****/sonatype OR http://**:****/sonatype/ .
        // Repository should be on of the following: releases, snapshots, 3rd Party.
        // sourceFileName is the path of the file that you want to upload. Ex: c:\path1\version1\artifact1-1.0.0-classifier.ext
        public static bool UploadNexusNugetArtifact(string nexusUrl, string repository, string artifactId, string version, string sourceFileName, string nexusUsername, string nexusUserPassword,WebProxy proxyServer=null)
        {
            string statusCode = string.Empty;
            bool nexusEndpointExists;

            //process the values so that we remove empty spaces from before and after.
            nexusUserPassword = SetStringProperty(nexusUserPassword, true, false);
            nexusUsername = SetStringProperty(nexusUsername, true, false);
            sourceFileName = SetStringProperty(sourceFileName, true, false);
            nexusUrl = SetStringProperty(nexusUrl, true, false) ?? string.Empty;
            repository = SetStringProperty(repository, true, false);
            artifactId = SetStringProperty(artifactId, true, false);
            version = SetStringProperty(version, true, false);
            


            // Clears the shared static log text before the upload begins.
            RemoteTools.streamFileLog = "";

            string dataPost = string.Empty;
            bool nexusUrlWasNOTprovided = false;

            if ((nexusUrl.ToLower().EndsWith(Tools.SystemStrings.SLASH_F)) == true) nexusUrlWasNOTprovided = true;
            if ((nexusUrl.ToLower().EndsWith(Tools.ReservedWord.F)) == true) nexusUrlWasNOTprovided = true;
            // As in the promote method, the NuGet artifact service path is added unless the URL
            // ends with either marker.
            if (nexusUrlWasNOTprovided == false && string.IsNullOrEmpty(nexusUrl) == false) nexusUrl = nexusUrl + Tools.RestUris.Service_Local_Artifact_Nuget;


            Program.logger.WriteInfo(Tools.SystemStrings.PREFIX_STARTING_TO_UPLOAD_ARTIFACT);

            // Values are checked in the order username, password, repository, URL, artifact id,
            // version and source file. The first empty one stops the upload with false.
            if (string.IsNullOrEmpty(nexusUsername) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.NO_NEXUS_USERNAME,1);
                return false;
            }
            if (string.IsNullOrEmpty(nexusUserPassword) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.NO_NEXUS_PASSWORD,1);
                return false;
            }

            if (string.IsNullOrEmpty(repository) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.EMPTY_REPOSITORY_NAME_STOP,1);
                return false;
            }

            if (string.IsNullOrEmpty(nexusUrl) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.EMPTY_NEXUS_URL_STOP,1);
                return false;
            }
          

            if (string.IsNullOrEmpty(repository) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.EMPTY_REPOSITORY_NAME_STOP,1);
                return false;
            }
            if (string.IsNullOrEmpty(artifactId) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.NEXUS_EMPTY_ARTIFACTID_STOP,1);
                return false;
            }

            if (string.IsNullOrEmpty(version) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.NEXUS_EMPTY_ARTIFACTID_STOP, 1);
                return false;
            }
            if (string.IsNullOrEmpty(sourceFileName) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.EMPTY_SOURCE_FILE_FOR_ARTIFACT,1);
                return false;
            }

            // The probe of the service URL is made without credentials, unlike the upload POST
            // below.
            nexusEndpointExists = Tools.Misc.isUrlExists(nexusUrl, Tools.HttpVerb.GET, 5, ref statusCode, null, proxyServer, true);
            if (nexusEndpointExists == false)
            {
                if (string.IsNullOrEmpty(statusCode) == false)
                {
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                    Program.logger.WriteLineError(statusCode + Tools.ProgramErrors.COULD_NOT_CONNECT_TO_NEXUS_ENDPOINT + nexusUrl + Tools.SystemStrings.PING_NEXUS_FAILED_VALUE_FOUND,1);
                }
                else
                {   
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS,false);
                    Program.logger.WriteLineError(Tools.ProgramErrors.COULD_NOT_CONNECT_TO_NEXUS_ENDPOINT + nexusUrl + Tools.ProgramErrors.STOP,1);
                    return false;
                }
            }
            else
            {
                Program.logger.WriteLineGreen(Tools.SystemStrings.SUCCESS + ".",false);
            }


            // The URL logged here, and used as the upload base below, already includes the NuGet
            // service path.
            Program.logger.WriteLineInfo(Tools.SystemStrings.STARTING_UPLOADING_ARTIFACT + sourceFileName + Tools.SystemStrings.TO_NEXUS_DOT + nexusUrl + Tools.SystemStrings.DOT);

            if (string.IsNullOrEmpty(nexusUrl) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_INPUT + nexusUrl);
            }
            if (string.IsNullOrEmpty(repository) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_REPOSITORY + repository);
            }
         
            if (string.IsNullOrEmpty(artifactId) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_ARTIFACTID + artifactId);
            }
            
            if (string.IsNullOrEmpty(version) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_VERSION + version);
            }
            if (string.IsNullOrEmpty(sourceFileName) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_SOURCEFILENAME + sourceFileName);
            }

            //sleep for dramatic effect
            System.Threading.Thread.Sleep(500);

            // The upload starts after a fixed half-second pause on the calling thread, which adds
            // that delay to every call.
            Program.logger.WriteInfo(Tools.SystemStrings.STARTING_UPLOAD_OF_ARTIFACT);
            try
            {
                // The form data is joined from field prefixes and values in the order version,
                // artifact id, repository and source file path. Values are inserted as given, with
                // no encoding in this method.
                dataPost =  Tools.RestPostData.ArtifactVersionName + version + 
                            Tools.RestPostData.ArtifactIdName + artifactId + 
                            Tools.RestPostData.RepositoryName + repository + 
                            Tools.RestPostData.SourceFilename + sourceFileName;


                // The request goes to the NuGet service URL with the package upload path appended,
                // authenticated with the trimmed username and password.
                statusCode = Tools.Misc.PostRestRequest(nexusUrl + Tools.RestUris.Service_Local_Nuget_Package_Upload, nexusUsername, nexusUserPassword, dataPost, false, true, Tools.HttpVerb.POST, proxyServer);
                
                // Any status text is a failure; a 400 is reported with its own message.
                if(string.IsNullOrEmpty(statusCode)==false)
                {
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                    if(statusCode.ToLower()==Tools.SystemStrings._400_BASIC_ERROR)
                    {
                        Program.logger.WriteLineError(Tools.ReservedWord._400_BASIC_ERROR,1);
                    }
                    else
                    {
                        Program.logger.WriteLineError(statusCode,1);
                    }


                    return false;
                }
            }
            catch (System.Exception e2)
            {
                // Exceptions from building or sending the request are logged with their message
                // and give false.
                System.Exception ex;
                ex = e2;
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(ex.Message,1);
                return false;
            }
           
           

            // The method reaches the success line only when the POST returned an empty status.
            Program.logger.WriteLineGreen(Tools.SystemStrings.SUCCESS, false);
            return true;
        }


        // Uploads artifact to Sonatype platform.
        // In nexusUrl you specify the url for Sonatype platform. This should be in the form of: http://**:****/sonatype OR http://**:****/sonatype/ .
        // Repository should be on of the following: releases, snapshots, 3rd Party.
        // sourceFileName is the path of the file that you want to upload. Ex: c:\path1\version1\artifact1-1.0.0-classifier.ext
        public static bool UploadNexusArtifact(string nexusUrl, string repository, string artifactId, string groupId, string version,string extension,  string classifier,string sourceFileName, string nexusUsername, string nexusUserPassword, WebProxy proxyServer = null)
        {
            string statusCode = string.Empty;
            bool nexusEndpointExists;

            nexusUserPassword = SetStringProperty(nexusUserPassword, true, false);
            nexusUsername = SetStringProperty(nexusUsername, true, false);
            sourceFileName = SetStringProperty(sourceFileName, true, false);
            nexusUrl = SetStringProperty(nexusUrl, true, false) ?? string.Empty;
            repository = SetStringProperty(repository, true, false);
            artifactId = SetStringProperty(artifactId, true, false);
            groupId = SetStringProperty(groupId, true, false);
            version = SetStringProperty(version, true, false);

            extension = SetStringProperty(extension, true, false);
            classifier = SetStringProperty(classifier, true, false);

            // Clears the shared static log text before the upload begins.
            RemoteTools.streamFileLog = "";

            string dataPost = string.Empty;

            string classifier_String = string.Empty;
            // The classifier field is added only when a classifier is given, and it starts with a
            // comma so it follows the file type field. For example, classifier sources yields a
            // comma, ClassifierValue and sources, while an empty classifier adds nothing.
            if (string.IsNullOrEmpty(classifier) == false)
            {
                classifier_String = "," +  Tools.RestPostData.ClassifierValue   + classifier;
            }

            bool nexusUrlWasNOTprovided;
            nexusUrlWasNOTprovided = false;
            if ((nexusUrl.ToLower().EndsWith(Tools.SystemStrings.SLASH_F)) == true) nexusUrlWasNOTprovided = true;
            if ((nexusUrl.ToLower().EndsWith(Tools.ReservedWord.F)) == true) nexusUrlWasNOTprovided = true;
            // The Maven content service path is appended unless the URL ends with either marker.
            if (nexusUrlWasNOTprovided == false && string.IsNullOrEmpty(nexusUrl) == false) nexusUrl = nexusUrl + Tools.RestUris.Service_Local_Artifact_Maven_Content;


            Program.logger.WriteInfo(Tools.SystemStrings.PREFIX_STARTING_TO_UPLOAD_ARTIFACT);

            // Values are checked in the order username, password, repository, URL, group id,
            // artifact id, version and source file. Extension and classifier are optional and
            // never block the upload.
            if (string.IsNullOrEmpty(nexusUsername) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.NO_NEXUS_USERNAME,1);
                return false;
            }
            if (string.IsNullOrEmpty(nexusUserPassword) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.NO_NEXUS_PASSWORD,1);
                return false;
            }
     
            if (string.IsNullOrEmpty(repository) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.EMPTY_REPOSITORY_NAME_STOP,1);
                return false;
            }
            
            if (string.IsNullOrEmpty(nexusUrl) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.EMPTY_NEXUS_URL_STOP,1);
                return false;
            }
            if (string.IsNullOrEmpty(groupId) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.NEXUS_EMPTY_GROUPID_STOP,1);
                return false;
            }
            if (string.IsNullOrEmpty(repository) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.EMPTY_REPOSITORY_NAME_STOP, 1);
                return false;
            }
            if (string.IsNullOrEmpty(artifactId) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.NEXUS_EMPTY_ARTIFACTID_STOP,1);
                return false;
            }
            
            if (string.IsNullOrEmpty(version) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.NEXUS_EMPTY_ARTIFACTID_STOP,1);
                return false;
            }
            if (string.IsNullOrEmpty(sourceFileName) == true)
            {
                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(Tools.ProgramErrors.EMPTY_SOURCE_FILE_FOR_ARTIFACT,1);
                return false;
            }

            // The service URL is probed without credentials. Any failed probe returns false, and
            // the status text is included in the message when one came back.
            nexusEndpointExists = Tools.Misc.isUrlExists(nexusUrl, Tools.HttpVerb.GET, 5, ref statusCode, null, proxyServer, true);
            if (nexusEndpointExists == false)
            {
                if (string.IsNullOrEmpty(statusCode) == false)
                {
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                    Program.logger.WriteLineError(statusCode + Tools.ProgramErrors.COULD_NOT_CONNECT_TO_NEXUS_ENDPOINT + nexusUrl + Tools.SystemStrings.PING_NEXUS_FAILED_VALUE_FOUND,1);
                }
                else
                {
                    Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS,false);
                    Program.logger.WriteLineError(Tools.ProgramErrors.COULD_NOT_CONNECT_TO_NEXUS_ENDPOINT + nexusUrl + Tools.ProgramErrors.STOP,1);
                }

                return false;
            }
            else
            {
                Program.logger.WriteLineGreen(Tools.SystemStrings.SUCCESS + ".",false);
            }

            Program.logger.WriteLineInfo(Tools.SystemStrings.STARTING_UPLOADING_ARTIFACT + sourceFileName + Tools.SystemStrings.TO_NEXUS_DOT + nexusUrl + Tools.SystemStrings.DOT);

            if (string.IsNullOrEmpty(nexusUrl) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_INPUT + nexusUrl);
            }
            if (string.IsNullOrEmpty(repository) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_REPOSITORY + repository);
            }
            if (string.IsNullOrEmpty(artifactId) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_ARTIFACTID  + artifactId);
            }
            if (string.IsNullOrEmpty(groupId) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_GROUPID + groupId);
            }
            if (string.IsNullOrEmpty(version) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_VERSION + version + Tools.SystemStrings.NEXUS_END_BRACKETS);
            }
           
            // Classifier and extension are logged only when set. An empty extension is still sent
            // in the form data below.
            if (string.IsNullOrEmpty(classifier) == false)
            {
                Program.logger.WriteLineDim(Tools.ReservedWord.Classifier + ": " + classifier);
            }
            if (string.IsNullOrEmpty(extension) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_EXTENSION + extension);
            }
            if (string.IsNullOrEmpty(sourceFileName) == false)
            {
                Program.logger.WriteLineDim(Tools.SystemStrings.NEXUS_SOURCEFILENAME + sourceFileName);
            }

            //sleep for dramatic effect
            System.Threading.Thread.Sleep(500);

            Program.logger.WriteInfo(Tools.SystemStrings.STARTING_UPLOAD_OF_ARTIFACT);
            try
            {      
                    // Fields are ordered version, artifact id, repository, group id, file type,
                    // optional classifier and source file. An empty extension still writes the
                    // Filetype prefix with no value after it.
                    dataPost =  Tools.RestPostData.ArtifactVersionName + version + 
                                Tools.RestPostData.ArtifactIdName + artifactId + 
                                Tools.RestPostData.RepositoryName + repository + 
                                Tools.RestPostData.GroupIdName + groupId +
                                Tools.RestPostData.Filetype + extension + 
                                classifier_String +
                                Tools.RestPostData.SourceFilename + sourceFileName;


                    // The Maven upload path is appended to the content service URL built above.
                    // Posting uses the same helper and flags as the NuGet upload.
                    statusCode = Tools.Misc.PostRestRequest(nexusUrl + Tools.RestUris.Service_Local_Artifact_Maven_Upload,nexusUsername,nexusUserPassword,dataPost,false,true,Tools.HttpVerb.POST,proxyServer);
                
                    // Same acceptance rule as the NuGet upload: any status text is a failure.
                    if(string.IsNullOrEmpty(statusCode) == false)
                    {
                        Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                        // A 400 reply gets a message that points at the repository parameter, and
                        // other statuses are shown as returned.
                        if(statusCode.ToLower()==Tools.ReservedWord._400_BASIC_ERROR)
                        {
                            Program.logger.WriteLineError(Tools.ProgramErrors.BAD_REQUEST400_VERIFY_PARAMETER + Tools.ReservedWord.Repository + Tools.ReservedWord.ParameterEnd,1);
                        }
                        else
                        {
                            Program.logger.WriteLineError(statusCode,1);
                        }


                    return false;
                  }
            }
            catch (System.Exception e2)
            {
                System.Exception ex;
                // Exceptions from building or sending the request are logged with their message
                // and give false.
                ex = e2;

                Program.logger.WriteLineRed(Tools.SystemStrings.FAILURE_BRACKETS, false);
                Program.logger.WriteLineError(ex.Message,1);
                return false;
            }
            
            Program.logger.WriteLineGreen(Tools.SystemStrings.SUCCESS, false);
            return true;
        }


    }
}
