/*
 * Copies Jenkins job definitions from a source server to a target server by downloading each job's
 * config.xml and posting it to the target. JenkinsJobImport picks one of three modes in order: a
 * view path lists jobs from a source view, a list file read from the remote machine gives one job
 * name per line, and otherwise the single jobName is imported. The first two modes call the method
 * again once per job with the view path and list file blanked, so every nested call runs the
 * single-job branch. That branch checks both servers and the job, downloads config.xml to a temp
 * file, and posts it to the target to create or replace the job. It can then disable the job. The
 * method also overwrites the shared Evteno.Jenkins.networkCredential with the source account,
 * which later lookups depend on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Returns true when a single job is posted and the target answers with an empty reply. In
        /// view or list mode it returns true once every name has been tried, because the nested
        /// results are not checked. An exception from one job is caught so the loop moves on to the
        /// next name.
        /// </summary>
        public static bool JenkinsJobImport(string sourceURL, string targetURL, string jobName, string viewPath, string disableJob, string sourceUserName, string sourceUserPassword, string targetUserName, string targetUserPassword,
                                                    string fileNameListOfJobs = "", string overwrite = "false", WebProxy proxyServer = null)
        {
            sourceURL = SetStringProperty(sourceURL);
            targetURL = SetStringProperty(targetURL);
            fileNameListOfJobs = SetStringProperty(fileNameListOfJobs, true);
            disableJob = SetStringProperty(disableJob, true);
            jobName = SetStringProperty(jobName, true);
            viewPath = SetStringProperty(viewPath, true);
            overwrite = SetStringProperty(overwrite, true);
            sourceUserName = SetStringProperty(sourceUserName, true);
            sourceUserPassword = SetStringProperty(sourceUserPassword, true);
            targetUserName = SetStringProperty(targetUserName, true);
            targetUserPassword = SetStringProperty(targetUserPassword, true);

            // variables
            string reply = string.Empty;
            // The name is fixed, so every job in a batch writes to and deletes the same temp file
            // in turn. The nested calls run one after another, so they never overlap.
            string fileTempName = EVTENOSettings.machineTempFolder + "tmp-JenkinsJobImport";
            string remoteUrl = string.Empty;

            List<string> _listOfJobs = new List<string>();
            // All four flags start false. A disableJob or overwrite string that isBool rejects
            // leaves its flag false, so the default is to neither disable nor replace anything.
            bool _overWrite = false;
            bool _disableJob = false;
            bool _doUpdateRequest = false;
            bool _isDownloaded = false;

            // credential
            NetworkCredential sourceCredential = new NetworkCredential(sourceUserName, sourceUserPassword);
            NetworkCredential targetCredential = new NetworkCredential(targetUserName, targetUserPassword);

            // set flags
            if (Tools.Misc.isBool(disableJob))
                _disableJob = Convert.ToBoolean(disableJob);
            // For example, overwrite "true" parses to _overWrite = true, which lets an existing
            // target job be replaced further down.
            if (Tools.Misc.isBool(overwrite))
                _overWrite = Convert.ToBoolean(overwrite);

            // set global credential
            if (Evteno.Jenkins.networkCredential != null)
            {
                // The shared Jenkins credential is switched to the source account because
                // GetJobsFromViewPath and the source job check below use it instead of a local
                // credential.
                Evteno.Jenkins.networkCredential.UserName = sourceUserName;
                // When the shared credential is null it is left unset. The source-job existence
                // check below then passes null as its credential.
                Evteno.Jenkins.networkCredential.Password = sourceUserPassword;
            }

            // if viewPath is defined, then view list is being extracted from source
            if (!string.IsNullOrEmpty(viewPath))
            {
                Program.logger.WriteInfo("    View path is defined: ");

                Evteno.Jenkins.networkCredential.UserName = sourceUserName;
                Evteno.Jenkins.networkCredential.Password = sourceUserPassword;

                // Only the keys of the returned dictionary are used, as job names. A null result
                // fails the whole import before any job is touched.
                Dictionary<string, Dictionary<string, string>> jobsFromView = Evteno.Jenkins.GetJobsFromViewPath(viewPath, sourceURL);
                if (jobsFromView == null)
                {
                    Program.logger.WriteLineRed("FAIL", false);
                    Program.logger.WriteLineError("  view list of jobs in " + viewPath + " has NO listed jobs.", 1);
                    return false;
                }
                else
                {
                    Program.logger.WriteLineGreen("SUCCESS", false);
                    Program.logger.WriteLineInfo("  Found " + jobsFromView.Count() + " jobs in view with path: " + viewPath + ".");
                    // Each key is trimmed and imported recursively. The view path and list file
                    // are passed as empty strings so the nested call cannot recurse again.
                    // disableJob and overwrite are passed as the original strings and parsed again
                    // inside.
                    foreach (string key in jobsFromView.Keys)
                    {
                        try
                        {
                            if (!string.IsNullOrEmpty(key))
                            {
                                Program.logger.WriteLineInfoBold("  JenkinsJobImport: " + key.Trim() + " ...");
                                JenkinsJobImport(sourceURL, targetURL, key.Trim(), "", disableJob, sourceUserName, sourceUserPassword, targetUserName, targetUserPassword, "", overwrite, proxyServer);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // True here only means the view was listed and each of its jobs was attempted.
                    return true;
                }
            }
            else if (!string.IsNullOrEmpty(fileNameListOfJobs))
            {
                Program.logger.WriteInfo("  User passed list of jobs");

                // verify if text file exists in remote machine
                if (!IsFileExist(fileNameListOfJobs, Program.remoteMachine, Program.credential))
                {
                    Program.logger.WriteLineRed("FAIL", false);
                    Program.logger.WriteLineError("  To execute JenkinsJobImport with list of jobs,  " + fileNameListOfJobs + " file must exist.", 1);
                    return false;
                }
                else
                {
                    // read remote file
                    string textFile = ReadTextFile(fileNameListOfJobs, Program.remoteMachine, Program.credential, false);
                    // return false if text file contains no content
                    if (string.IsNullOrEmpty(textFile))
                    {
                        Program.logger.WriteLineRed("FAIL", false);
                        Program.logger.WriteLineError("  File: " + fileNameListOfJobs + ", has no content.", 1);
                        return false;
                    }
                    else
                    {
                        // covert user defined jobs into array value by new line (pressing Enter in command line)
                        _listOfJobs.AddRange(textFile.Split('\n'));

                        // return false if user defined jobs contains no content
                        if (_listOfJobs == null || _listOfJobs.Count == 0)
                        {
                            Program.logger.WriteLineRed("FAIL", false);
                            Program.logger.WriteLineError("  File: " + fileNameListOfJobs + ", has no contents/text lines", 1);
                            return false;
                        }
                        else
                        {
                            Program.logger.WriteLineGreen("SUCCESS", false);
                            Program.logger.WriteLineInfo("  Check jobs consist in '" + fileNameListOfJobs + "' file");

                            // loop user defined job set
                            foreach (string job in _listOfJobs)
                            {
                                // Empty entries come from blank lines or a trailing newline. They
                                // are skipped rather than sent as an empty job name.
                                if (!string.IsNullOrEmpty(job))
                                {
                                    try
                                    {
                                        Program.logger.WriteLineInfoBold("  JenkinsJobImport: " + job.Trim() + " ...");
                                        JenkinsJobImport(sourceURL, targetURL, job.Trim(), "", disableJob, sourceUserName, sourceUserPassword, targetUserName, targetUserPassword, "", overwrite, proxyServer);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            else
            {
                Program.logger.WriteInfo("    User passed single job name");

                // verify required remote machine variables inputted by user
                if (string.IsNullOrEmpty(jobName) && string.IsNullOrEmpty(fileNameListOfJobs))
                {
                    Program.logger.WriteLineRed("FAIL", false);
                    Program.logger.WriteLineError("Message: Input either 'jobName' or 'fileListOfJobs' required to execute this operation", 1);
                    return false;
                }
                else if (string.IsNullOrEmpty(sourceURL))
                {
                    Program.logger.WriteLineRed("FAIL", false);
                    Program.logger.WriteLineError("Message: Required Jenkins URL to 'Copy From'.", 1);
                    return false;
                }
                else if (string.IsNullOrEmpty(targetURL))
                {
                    Program.logger.WriteLineRed("FAIL", false);
                    Program.logger.WriteLineError("Message: Required Jenkins URL to 'Copy To'.", 1);
                    return false;
                }
                else if (!Tools.Misc.isUrlExists(sourceURL, DateTime.Now.AddMinutes(3), 3, out remoteUrl, sourceCredential, null, true))
                {
                    Program.logger.WriteLineRed("FAIL", false);
                    Program.logger.WriteLineError("Message: Failed to connect to jenkins URL: " + sourceURL + ". Please verify jenkins credential", 1);
                    return false;
                }
                else if (!Tools.Misc.isUrlExists(targetURL, DateTime.Now.AddMinutes(3), 3, out remoteUrl, targetCredential, null, true))
                {
                    Program.logger.WriteLineRed("FAIL", false);
                    Program.logger.WriteLineError("Message: Failed to connect to jenkins URL: " + targetURL + ". Please verify jenkins credential", 1);
                    return false;
                }
                else if (!Tools.Misc.isUrlExists(sourceURL + "/job/" + jobName, DateTime.Now.AddMinutes(3), 3, out remoteUrl, Evteno.Jenkins.networkCredential, proxyServer, false))
                {
                    Program.logger.WriteLineRed("FAIL", false);
                    Program.logger.WriteLineError("Message Job: " + jobName + " does not exists in " + sourceURL + ".", 1);
                    return false;
                }
                else if (Tools.Misc.isUrlExists(targetURL + "/job/" + jobName, DateTime.Now.AddMinutes(3), 3, out remoteUrl, targetCredential, proxyServer, false) && !_overWrite)
                {
                    Program.logger.WriteLineYellow("WARNING", false);
                    Program.logger.WriteLineWarning("Message: Job: " + jobName + " already exists in " + targetURL + ". NOTE: To override existing job in target, overwrite must be set to 'true'");
                    return false;
                }
                else
                {
                    Program.logger.WriteLineGreen("SUCCESS", false);
                    Program.logger.WriteInfo("Action: Extracting " + jobName + " from jenkins " + sourceURL + " ... ");

                    // download extracted xml job to local temp folder, if not successful return
                    _isDownloaded = DownloadFile(sourceURL + "/job/" + jobName + "/config.xml", fileTempName, "remoteMachine",
                                sourceUserName, sourceUserPassword, "JenkinsJobImport", proxyServer, false);
                    // If the plain config.xml download fails, the same file is requested once more
                    // with an empty for-user query parameter before the job is reported as failed.
                    if (!_isDownloaded)
                    {
                        _isDownloaded = DownloadFile(sourceURL + "/job/" + jobName + "/config.xml?for-user=", fileTempName, "remoteMachine",
                                sourceUserName, sourceUserPassword, "JenkinsJobImport", proxyServer, false);
                    }

                    if (!_isDownloaded)
                    {
                        Program.logger.WriteLineRed("FAIL", false);
                        Program.logger.WriteLineError("Message: Failed to pull " + jobName + " from jenkins " + sourceURL + ".", 1);
                        return false;
                    }

                    Program.logger.WriteLineGreen("SUCCESS", false);
                    Program.logger.WriteInfo("Action: Import " + jobName + " ... ");

                    // read downloaded xml job
                    string configXML = ReadTextFile(fileTempName, Program.remoteMachine, Program.credential, false);

                    // report whether downloaded xml job has content
                    if (!string.IsNullOrEmpty(configXML))
                    {
                        Program.logger.WriteLineGreen("SUCCESS", false);
                    }
                    else
                    {
                        try { File.Delete(fileTempName); }
                        catch (Exception) { }
                        Program.logger.WriteLineRed("FAIL", false);
                        Program.logger.WriteLineError("   Job is empty: " + jobName, 1);
                        return false;
                    }

                    // add jenkins job (overwrite existing job)
                    Program.logger.WriteInfo("Action: Adding " + jobName + " in jenkins " + targetURL + " ... ");
                    // Without overwrite the job is always created through createItem, because an
                    // existing target job was already rejected above. With overwrite, the target
                    // is checked again. For example, if job "build" exists, the XML is posted to
                    // targetURL/job/build/config.xml with _doUpdateRequest true. Otherwise
                    // createItem is used as for a new job.
                    if (!_overWrite)
                    {
                        remoteUrl = targetURL + "/createItem?name=" + jobName;
                        _doUpdateRequest = false;
                    }
                    else
                    {
                        if (Tools.Misc.isUrlExists(targetURL + "/job/" + jobName, DateTime.Now.AddMinutes(3), 3, out remoteUrl, targetCredential, proxyServer, false))
                        {
                            remoteUrl = targetURL + "/job/" + jobName + "/config.xml";
                            _doUpdateRequest = true;
                        }
                        else
                        {
                            remoteUrl = targetURL + "/createItem?name=" + jobName;
                            _doUpdateRequest = false;
                        }
                    }

                    // The XML is sent as the POST body with the target account. An empty reply
                    // counts as success. Any non-empty reply counts as failure, and its text goes
                    // into the error log.
                    reply = Tools.Misc.SendContentRestCurl(remoteUrl, targetUserName, targetUserPassword, "POST", "text/xml; charset=utf-8", configXML, "", proxyServer);
                    // evaluate api response
                    if (string.IsNullOrEmpty(reply))
                    {
                        if (!_doUpdateRequest)
                            Program.logger.WriteLineGreen("SUCCESS", false);
                        else
                            Program.logger.WriteLineGreen("OVERWRITE ... SUCCESS", false);
                        // The temp file is deleted on both outcomes. Deletion errors are ignored
                        // so they cannot change the result.
                        try { File.Delete(fileTempName); }
                        catch (Exception) { }

                        // disable target job if requested
                        if (_disableJob)
                        {
                            // Disabling happens only after a successful post, through the Jenkins
                            // helper with the "disable" action. Its result is not checked, so the
                            // method returns true even if the disable step fails.
                            Jenkins(targetURL, jobName,
                                    "", "disable", targetUserName, targetUserPassword, "", "", "", "", "JenkinsJobImport", "0", null);
                        }
                        return true;
                    }
                    else
                    {
                        try { File.Delete(fileTempName); }
                        catch (Exception) { }
                        Program.logger.WriteLineRed("FAIL", false);
                        Program.logger.WriteLineError("Message: Failed to add " + jobName + " to jenkins " + targetURL + ". Response: " + reply, 1);
                        return false;
                    }
                }
            }
        }
    }
}
