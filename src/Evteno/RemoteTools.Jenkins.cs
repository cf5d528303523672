/*
 * Provides three static helpers for the RemoteTools class: a build-server action runner, a
 * reporter for container command results, and an OS-based command dispatcher. Jenkins checks its
 * inputs and that the base address answers, then branches on the lowercased action. The create,
 * update, delete, status, list and parameters actions send and report their own requests. Every
 * other action appends an endpoint to _url, picks a verb and flags, and goes through one shared
 * send-and-report path, which can tag a build and poll until it finishes. Results go to
 * Program.logger and a bool, with shared state in Evteno.Jenkins.networkCredential,
 * Program.remoteMachine, Program.credential and Environment.ExitCode. DockerResultMessage turns an
 * exit code and console output into OK or FAILED, and LinuxWindowsExec sends a command to
 * LinuxExec or to WMI Exec according to Program.osType.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.VisualBasic;
using System.Management;
using System.Management.Instrumentation;
using MySql.Data;
using MySql.Data.MySqlClient;
using MySql.Data.Common;
using MySql.Data.Types;
using Oracle.ManagedDataAccess;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using Tools;
using System.Web;
using ChilkatCrypt = Chilkat.Crypt2;
using ChilkatSocket = Chilkat.Socket;
using ChilkatHashtable = Chilkat.Hashtable;
using ChilkatStream = Chilkat.Stream;
using ChilkatSsh = Chilkat.Ssh;
using ChilkatScp = Chilkat.Scp;
using ChilkatMail = Chilkat.MailMan;
using ChilkatEmail = Chilkat.Email;
using ChilkatMessageSet = Chilkat.MessageSet;
using ChilkatStringBuilder = Chilkat.StringBuilder;
using ChilkatXmlDocument = Chilkat.Xml;


namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Runs one build-server action named by action and returns true on success. Every failure
        /// path logs FAILED and returns false through the end label. Only the wait-for-build path
        /// sets Environment.ExitCode.
        /// </summary>
        public static bool Jenkins(
            string url,
            string jobName,
            string buildNumber,
            string action,
            string userName,
            string userPassword,
            string token,
            string buildParameters,
            string jobFileName,
            string buildWaitParameter,
            string displayInformation = "true",
            string delay = "0",
            System.Net.WebProxy proxyServer = null
        )
        {

            // url_ keeps the base address for follow-up calls, while _url gets an endpoint path
            // appended by the generic request branch. Merging the two would break later calls that
            // append /job/... to an address already extended.
            string url_ = SetStringProperty(url, true, false);
            string _url = SetStringProperty(url, true, false);
            displayInformation = SetStringProperty(displayInformation, true, false);
            jobName = SetStringProperty(jobName, true, false);
            token = SetStringProperty(token, true, false);
            buildParameters = SetStringProperty(buildParameters, true, false);
            // buildNumber, action and delay pass false as the second flag, while the other inputs
            // pass true, so they may be normalised differently; the flags' effect lies inside
            // SetStringProperty.
            buildNumber = SetStringProperty(buildNumber, false, false);
            action = SetStringProperty(action, false, false);
            delay = SetStringProperty(delay, false, false);
            userName = SetStringProperty(userName, true, false);
            userPassword = SetStringProperty(userPassword, true, false);
            buildWaitParameter = SetStringProperty(buildWaitParameter, true, false);

            // Receives the error text from SendRestCurl through its ref argument in the shared
            // request path.
            string error_ = "";
            bool displayInformationBool = true;
            // Starts as true, so a path that prints OK without assigning it still returns true.
            // One example is the empty-response path of the shared tail when critical is false.
            bool returnValue = true;
            // Set to true only by recognised actions in the final dispatch. An unrecognised action
            // leaves it false and is reported as invalid.
            bool sendRequest = false;
            // When true, an empty response prints a bare OK and skips the summary.
            // displayInformation "false" sets it, and so do the disable, asyncjobdelete and
            // create_json_* actions.
            bool critical = false;
            // When true, a non-empty response counts as success in the shared tail instead of
            // being printed as an error.
            bool criticalOtherAction = false;
            string urlExistsHttpStatusCode = "";
            string jobInformation = "";
            // The HTTP verb passed to SendRestCurl. For nextbuildnumber with a numeric build
            // number it stays "", because "GET" is only assigned inside the lookup block.
            string by = "";
            // Reused for different data. create and update put the configuration file text here,
            // and the wait path puts the generated tag here, which the polling loop then compares
            // with build parameter values.
            string boolString = "";
            bool urlExistResult = true;
            // Shared by the outer search loop and the inner build-running loop. When the inner
            // loop ends it is false, which also ends the outer loop.
            bool whileCondition = true;
            // All three keys are added up front, so the later indexer reads can never throw
            // KeyNotFoundException. "status" is never filled in this method.
            Dictionary<string, string> information = new Dictionary<string, string>();
            information.Add("status", "");
            information.Add("finalResult", "");
            information.Add("buildNumber", "");
            string allInformation = string.Empty;

            // displayInformation set to "false" makes critical true. A successful empty response
            // then prints only OK and skips the job summary. A value that is not a boolean leaves
            // the defaults as they are.
            if (!string.IsNullOrEmpty(displayInformation))
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case. isBool guards
                // the call, so an unparsable value cannot throw here.
                if (Tools.Misc.isBool(displayInformation))
                {
                    displayInformationBool = Convert.ToBoolean(displayInformation);
                    if (displayInformationBool == false)
                    {
                        critical = true;
                    }
                    else
                    {
                        critical = false;
                    }
                }
            }
            // The shared credential is only updated when it already exists. If it is null, the
            // later isUrlExists and GetBuildInformation calls run without these user details.
            if (Evteno.Jenkins.networkCredential != null)
            {
                // The shared credential object is changed in place, so every later call that
                // receives Evteno.Jenkins.networkCredential uses these user details.
                Evteno.Jenkins.networkCredential.UserName = userName;
                Evteno.Jenkins.networkCredential.Password = userPassword;
            }

            Program.logger.WriteInfo("Status of action is being checked...");
            // An empty URL sets false and leaves through the else chain. Nothing else runs, and
            // end returns false.
            if (string.IsNullOrEmpty(_url))
            {
                Program.logger.WriteLineRed("FAILED", false);
                Program.logger.WriteLineError("URL parameter is not defined", 1);
                returnValue = false;
            }
            else
            {
                // The base address must answer before any action runs. The health-check response
                // lands in jobInformation, and most branches overwrite it later.
                if (!Tools.Misc.isUrlExists(_url, "health check", 3, ref jobInformation))
                {
                    // This FAILED completes the status line started by the info message above.
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("URL " + _url + " is not exist", 1);
                    returnValue = false;
                }
                else
                {
                    // An empty action stops here, before any job-name check or request.
                    if (string.IsNullOrEmpty(action))
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError("Action property is empty", 1);
                        returnValue = false;
                    }
                    else
                    {
                        // These actions address one job and need a job name before anything is
                        // sent. The create and update actions check the name again in their own
                        // branches.
                        if (
                            action.ToLower() == "build"
                            ||
                            action.ToLower() == "delete"
                            ||
                            action.ToLower() == "nextbuildnumber"
                            ||
                            action.ToLower() == "status"
                            ||
                            action.ToLower() == "parameters"
                            ||
                            action.ToLower() == "list"
                            ||
                            action.ToLower() == "configuration"
                            )
                        {
                            // Actions outside the list above are not checked here.
                            // buildwithparameters checks jobName later, while disable,
                            // asyncjobdelete and dockerdelete build their address with whatever
                            // jobName holds, including "".
                            if (string.IsNullOrEmpty(jobName))
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineError("Job name parameter required for selected action -> " + action, 1);
                                returnValue = false;
                                // The jump skips the OK that would otherwise close the
                                // status-check line.
                                goto end;
                            }
                        }

                        // Closes the status-check line. Each later branch prints its own OK or
                        // FAILED for its own step.
                        Program.logger.WriteLineGreen("OK", false);
                        // A delay that is not numeric falls back to "0", so the
                        // buildWithParameters query always carries a value such as delay=0sec.
                        if (!Tools.Misc.isNumber(delay))
                        {
                            delay = "0";
                        }

                        // action.ToLower() uses the current culture and is recomputed in every
                        // comparison. All branches compare against lowercase literals, so the
                        // action name is matched case-insensitively.
                        if (action.ToLower() == "create")
                        {
                            if (string.IsNullOrEmpty(jobName))
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineError("Job name property is empty for the action", 1);
                                returnValue = false;
                            }
                            else
                            {
                                // create posts the contents of jobFileName as the job
                                // configuration. An empty response counts as success and any
                                // returned text is treated as the error.
                                string mySource = url_ + "/createItem?name=" + jobName;
                                // The job name is added to the query without URL encoding, so it
                                // must already be valid in a query string.
                                Program.logger.WriteInfo("Job name is -> " + jobName + " and config.xml file path is -> " + jobFileName + ". This file will be use as a configuration for the job");
                                // The file is read with ReadTextFile, passing
                                // Program.remoteMachine and Program.credential. The returned text
                                // becomes the XML body of the POST.
                                boolString = ReadTextFile(jobFileName, Program.remoteMachine, Program.credential, false);
                                jobInformation = Tools.Misc.SendContentRestCurl(mySource, userName, userPassword, "POST", "text/xml; charset=utf-8", boolString, "", proxyServer);
                                if (string.IsNullOrEmpty(jobInformation))
                                {
                                    Program.logger.WriteLineGreen("OK", false);
                                    returnValue = true;
                                }
                                else
                                {
                                    Program.logger.WriteLineRed("FAILED", false);
                                    Program.logger.WriteLineError(jobInformation, 1);
                                    returnValue = false;
                                }
                            }
                        }
                        else if (action.ToLower() == "update")
                        {
                            // Same job-name guard as create, because update is not in the list
                            // checked earlier.
                            if (string.IsNullOrEmpty(jobName))
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineError("Job name property is empty for the action", 1);
                                returnValue = false;
                            }
                            else
                            {
                                // update posts the new configuration to the job's config.xml. As
                                // with create, an empty response means success.
                                string mySource = url_ + "/job/" + jobName + "/config.xml";
                                Program.logger.WriteInfo("Job name is -> " + jobName + " and config.xml file path is -> " + jobFileName + ". This file will be use as a configuration for the job");
                                // The configuration file is read the same way as in create and
                                // sent as the POST body to the job's config.xml address.
                                boolString = ReadTextFile(jobFileName, Program.remoteMachine, Program.credential, false);
                                jobInformation = Tools.Misc.SendContentRestCurl(mySource, userName, userPassword, "POST", "text/xml; charset=utf-8", boolString, "", proxyServer);
                                if (string.IsNullOrEmpty(jobInformation))
                                {
                                    Program.logger.WriteLineGreen("OK", false);
                                    returnValue = true;
                                }
                                else
                                {
                                    Program.logger.WriteLineRed("FAILED", false);
                                    Program.logger.WriteLineError(jobInformation, 1);
                                    returnValue = false;
                                }
                            }
                        }
                        else if (action.ToLower() == "delete" || action.ToLower() == "dockerdelete")
                        {
                            // Waits through Tools.Misc.Pause before the check, giving the build
                            // address time to become available.
                            Tools.Misc.Pause("1", false);
                            // This branch sends no delete request. It checks the build's api/xml
                            // address and prints GetBuildInformation for it. An empty buildNumber
                            // gives an address like base/job/name//api/xml.
                            string mySource = url_ + "/job/" + jobName + "/" + buildNumber + "/api/xml";
                            Program.logger.WriteInfo("Build result is being checking...");
                            // This check uses the shared credential and proxyServer, unlike the
                            // health check at the start, which passes neither. The status code
                            // written to urlExistsHttpStatusCode is not read afterwards.
                            urlExistResult = Tools.Misc.isUrlExists(mySource, "build", 2, ref urlExistsHttpStatusCode, Evteno.Jenkins.networkCredential, proxyServer);
                            if (!urlExistResult)
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineDim("Build Number -> " + buildNumber);
                                Program.logger.WriteLineDim("Job Name -> " + jobName);
                                Program.logger.WriteLineDim("Jenkins Action -> " + action);
                                Program.logger.WriteLineError("Build result can not be checked... If the build is running please wait... if not please check the Jenkins configuration...", 1);
                                returnValue = false;
                            }
                            else
                            {
                                Program.logger.WriteLineGreen("OK", false);
                                // The build details come from the same address that passed the
                                // existence check.
                                jobInformation = Evteno.Jenkins.GetBuildInformation(mySource);
                                Program.logger.WriteLine("");
                                Program.logger.WriteLine(jobInformation);
                                Program.logger.WriteLine("");
                                returnValue = true;
                            }
                        }
                        else if (action.ToLower() == "status")
                        {
                            Tools.Misc.Pause("1", false);
                            // The job information is fetched before the existence check, so it may
                            // be collected from an address that then fails the check. It is
                            // printed only when the check passes.
                            string mySource = url_ + "/job/" + jobName + "/api/xml";
                            // This reads lastBuild, while the existence check below targets the
                            // job itself. The printed status is therefore that of the most recent
                            // build, whichever run it was.
                            jobInformation = Evteno.Jenkins.GetJobInformation(url_ + "/job/" + jobName + "/lastBuild/api/xml");
                            Program.logger.WriteInfo("Status result is being checking...");
                            urlExistResult = Tools.Misc.isUrlExists(mySource, "job status", 2, ref urlExistsHttpStatusCode, Evteno.Jenkins.networkCredential, proxyServer);
                            if (!urlExistResult)
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineDim("Job Name -> " + jobName);
                                Program.logger.WriteLineDim("Jenkins Action -> " + action);
                                Program.logger.WriteLineError("Status result can not be checked... If the job is running please wait... if not please check the Jenkins configuration...", 1);
                                returnValue = false;
                            }
                            else
                            {
                                Program.logger.WriteLineGreen("OK", false);
                                Program.logger.WriteLine("");
                                Program.logger.WriteLine(jobInformation);
                                Program.logger.WriteLine("");
                                returnValue = true;
                            }
                        }
                        else if (action.ToLower() == "list" || action.ToLower() == "parameters")
                        {
                            string mystring = string.Empty;
                            string tempParameterValue = string.Empty;
                            long number = 0;

                            // Unlike most branches, this info line is closed by OK or FAILED only
                            // after both lookups finish.
                            Program.logger.WriteInfo("Job parameters is listing...");

                            // Parameters are read from the job's api/xml address. Pairs come from
                            // defaultValue/value and string/name, and choice options come from
                            // choice/string.
                            Jenkins jenkins = new Jenkins(url_ + "/job/" + jobName + "/api/xml");

                            // The dictionary keys are printed as parameter names and the values as
                            // defaults, so the pairing between the two paths is set entirely by
                            // GetTwoValues.
                            Dictionary<string, string> jobParameter = jenkins.GetTwoValues("defaultValue/value", "string/name");
                            List<string> jobString = jenkins.GetValues("choice/string");

                            // An empty parameter map counts as a failure, even for a job that has
                            // no parameters.
                            if (jobParameter.Count != 0)
                            {
                                // Builds one flat string. For example, two parameters A and B give
                                // "[1] Parameter name is -> A ... [parameter end] [2] Parameter
                                // name is -> B ... [parameter end] ".
                                foreach (KeyValuePair<string, string> operation in jobParameter)
                                {
                                    // Only the second assignment takes effect. The value printed
                                    // is GetFixedStatus of the lowercased default, and numbering
                                    // starts at [1].
                                    tempParameterValue = Tools.Misc.UppercaseFirst(operation.Value);
                                    // operation.Value is lowercased before GetFixedStatus, so a
                                    // null default value would throw here.
                                    tempParameterValue = Evteno.Jenkins.GetFixedStatus(operation.Value.ToLower());
                                    number = number + 1;
                                    mystring = mystring + "[" + number + "] Parameter name is -> " + operation.Key + " and parameter default value is -> " + tempParameterValue + " [parameter end] ";
                                }
                                string temStr = string.Empty;
                                // All choice options of every parameter are joined into one list,
                                // so the output does not show which parameter an option belongs
                                // to.
                                foreach (string temp in jobString)
                                {
                                    temStr = temStr + " [value start] " + temp + " [value end]";
                                }

                                Program.logger.WriteLineGreen("OK", false);
                                Program.logger.WriteLine("");
                                Program.logger.WriteLine("Job parameters are -> " + mystring);
                                Program.logger.WriteLine("");
                                Program.logger.WriteLine("Job values are -> " + temStr);
                                Program.logger.WriteLine("");
                            }
                            else
                            {
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineWarning("Job parameters can not get from jenkins. Please check jenkins configuration...");
                                returnValue = false;
                                // Leaves with false before the success assignment below.
                                goto end;
                            }
                            // Reached only when at least one parameter pair was found.
                            returnValue = true;
                        }
                        else
                        {
                            // The create_json_* actions copy a fixed base job. critical and
                            // criticalOtherAction are both set, so a non-empty response is still
                            // reported as OK and returns true.
                            if (action.ToLower() == "create_json_wml")
                            {
                                Program.logger.WriteInfo("Create action is being requesting...");
                                // This branch logs only the generic message, while the other
                                // create_json_* branches also log the full copy address.
                                _url = _url + "/createItem?mode=copy&from=wmlbase";
                                critical = true;
                                sendRequest = true;
                                criticalOtherAction = true;
                                by = "POST";
                            }
                            else if (action.ToLower() == "create_json_hlm")
                            {
                                // The job name is not part of this address. Which new job the copy
                                // creates is decided by the buildParameters sent with the POST.
                                Program.logger.WriteInfo("Create action is being requesting...url -> " + _url + "/createItem?mode=copy&from=hlmbase");
                                _url = _url + "/createItem?mode=copy&from=hlmbase";
                                critical = true;
                                sendRequest = true;
                                criticalOtherAction = true;
                                by = "POST";
                            }
                            else if (action.ToLower() == "create_json_hlm_ibmmaximogit")
                            {
                                Program.logger.WriteInfo("Create action is being requesting...url -> " + _url + "/createItem?mode=copy&from=hlm_ibmmaximo-gitbase");
                                _url = _url + "/createItem?mode=copy&from=hlm_ibmmaximo-gitbase";
                                critical = true;
                                sendRequest = true;
                                criticalOtherAction = true;
                                by = "POST";
                            }
                            else if (action.ToLower() == "create_json_rat")
                            {
                                Program.logger.WriteInfo("Create action is being requesting...url -> " + _url + "/createItem?mode=copy&from=ratbase");
                                _url = _url + "/createItem?mode=copy&from=ratbase";
                                critical = true;
                                sendRequest = true;
                                criticalOtherAction = true;
                                by = "POST";
                            }
                            else if (action.ToLower() == "buildwithparameters" || action.ToLower() == "dockerbuildwithparameters")
                            {
                                // Only the log text differs here. The wait parameter itself is
                                // used after the request address is complete.
                                if (!string.IsNullOrEmpty(buildWaitParameter))
                                {
                                    Program.logger.WriteInfo("Job [" + jobName + "] is being building with wait paramater...");
                                }
                                else
                                {
                                    Program.logger.WriteInfo("Job [" + jobName + "] is being building with paramaters...");
                                }
                                // The path ends in "?" and the first appended
                                // item starts with "&". For example, token abc and delay 5 give
                                // ".../buildWithParameters?&token=abc&delay=5sec".
                                _url = _url + "/job/" + jobName + "/buildWithParameters?";
                                if (!string.IsNullOrEmpty(token))
                                {
                                    _url = _url + "&token=" + token + "&delay=" + delay + "sec";
                                }
                                else
                                {
                                    _url = _url + "&delay=" + delay + "sec";
                                }
                                by = "POST";
                                // Set before the job-name check, so the check below can clear it
                                // again.
                                sendRequest = true;

                                // An empty job name only stops the request at this point.
                                // sendRequest is false, so the request is reported as an invalid
                                // action.
                                if (string.IsNullOrEmpty(jobName))
                                {
                                    // With sendRequest false the shared tail logs "Invalid
                                    // action..." and returns false. The buildWithParameters
                                    // address built above is then left unused.
                                    sendRequest = false;
                                }
                            }
                            else if (action.ToLower() == "nextbuildnumber")
                            {
                                // If no numeric build number was given, the last build number is
                                // read from the job API, but only when the job is not queued.
                                // Lookup errors are ignored, and the numeric check below then
                                // fails.
                                if (!Tools.Misc.isNumber(buildNumber))
                                {
                                    try
                                    {
                                        by = "GET";
                                        // _url still equals the base address here, because no
                                        // branch before this one has appended to it.
                                        Jenkins cmd = new Jenkins(_url + "/job/" + jobName + "/api/xml");
                                        // If the job's XML root is not freeStyleProject, or
                                        // inQueue is anything other than "false", buildNumber
                                        // keeps its input value. A null value from GetValue would
                                        // throw at ToLower and be swallowed by the catch.
                                        if (cmd.GetValue("/freeStyleProject/inQueue").ToLower() == "false")
                                        {
                                            // The last build number is read through JenkinsAPI, a
                                            // separate client from the Jenkins reader above.
                                            buildNumber = new JenkinsAPI(_url).GetLastBuildNumberByJobName(jobName);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // The message ends with "next build number will be -> " and the
                                // number itself is not added. The following OK or FAILED completes
                                // the line.
                                Program.logger.WriteInfo(jobName + " last runned build number is -> " + buildNumber + ". So next build number will be -> ");
                                if (!Tools.Misc.isNumber(buildNumber))
                                {
                                    Program.logger.WriteLineRed("FAILED", false);
                                    Program.logger.WriteLineError("Build number can not be generated. Because last run is corrupted...", 1);
                                    returnValue = false;
                                    goto end;
                                }
                                _url = _url + "/job/" + jobName + "/" + buildNumber + "/nextBuildNumber";
                                sendRequest = true;
                            }
                            else if (action.ToLower() == "build")
                            {
                                Program.logger.WriteInfo("Job " + jobName + " is being building...");
                                // A plain build trigger: the POST to /build also goes through
                                // SendRestCurl with buildParameters.
                                _url = _url + "/job/" + jobName + "/build";
                                sendRequest = true;
                                by = "POST";
                            }
                            else if (action.ToLower() == "configuration")
                            {
                                Program.logger.WriteInfo("Build job " + jobName + " configuration is being downloading...");
                                // The configuration comes back as the response text. The shared
                                // tail then reports it as an error unless it contains "<html>".
                                _url = _url + "/job/" + jobName + "/config.xml";
                                sendRequest = true;
                                by = "GET";
                            }
                            else if (action.ToLower() == "disable")
                            {
                                // This branch logs no info line. critical makes an empty response
                                // print only OK.
                                _url = _url + "/job/" + jobName + "/disable";
                                sendRequest = true;
                                critical = true;
                                by = "POST";
                            }
                            else if (action.ToLower() == "asyncjobdelete")
                            {
                                Program.logger.WriteInfo("Job " + jobName + " is being removing...");
                                // A POST to the job's delete endpoint. Because critical is set, an
                                // empty reply prints only OK.
                                _url = _url + "/job/" + jobName + "/delete";
                                sendRequest = true;
                                critical = true;
                                by = "POST";
                            }

                            if (sendRequest)
                            {
                                // A wait parameter tags the build with a unique value in the form
                                // random-yearmonthdayhourminutesec, for example "42-2024315930".
                                // This lets the loop below find this particular build among later
                                // builds. The value is put in front of the other parameters with
                                // ";".
                                if (!string.IsNullOrEmpty(buildWaitParameter))
                                {
                                    // These stay 0 if reading the clock throws, so the tag would
                                    // still be built from the random number and zeros.
                                    int sec = 0;
                                    int minute = 0;
                                    int hour = 0;
                                    int day = 0;
                                    int month = 0;
                                    int year = 0;
                                    try
                                    {
                                        // The date parts are joined without padding, so the tag
                                        // can be ambiguous, such as month 1 day 12 versus month 11
                                        // day 2. The random prefix of 0 to 99 keeps collisions
                                        // unlikely within the same second.
                                        sec = System.DateTime.Now.Second;
                                        minute = System.DateTime.Now.Minute;
                                        hour = System.DateTime.Now.Hour;
                                        day = System.DateTime.Now.Day;
                                        month = System.DateTime.Now.Month;
                                        year = System.DateTime.Now.Year;
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    Random randomNumbers = new Random();
                                    // Random.Next(0, 100) excludes the upper bound, so the prefix
                                    // is 0 to 99.
                                    int random = randomNumbers.Next(0, 100);

                                    // For example, random 7 with month 1, day 2, hour 3, minute 4
                                    // and second 5 gives "7-", then the year, then "12345".
                                    boolString = random + "-" + year + month + day + hour + minute + sec;
                                    // For example, buildWaitParameter WAITID, tag 7-X and
                                    // buildParameters "A=1" give "WAITID=7-X;A=1". If
                                    // buildParameters is empty the result ends with ";".
                                    buildParameters = buildWaitParameter + "=" + boolString + ";" + buildParameters;
                                }

                                // The same call serves every shared-path action. Only _url, by and
                                // buildParameters change from one action to the next.
                                jobInformation = Tools.Misc.SendRestCurl(_url, userName, userPassword, by, ref error_, buildParameters, "", proxyServer);
                                // Waiting only starts when the trigger returned nothing. The loop
                                // has no timeout; it looks for the tagged build once a second
                                // until the latest build carries the matching tag value.
                                if (!string.IsNullOrEmpty(buildWaitParameter) && string.IsNullOrEmpty(jobInformation))
                                {
                                    // Built on url_, the unextended base address, because _url now
                                    // carries the trigger path and query.
                                    JenkinsAPI jenkins = new JenkinsAPI(url_);
                                    while (whileCondition)
                                    {
                                        // Each pass checks only the newest build. The tagged build
                                        // is found while it is the latest one, or on any later
                                        // pass where it is the latest again.
                                        buildNumber = jenkins.GetLastBuildNumberByJobName(jobName);
                                        // Maps parameter names to values for that build. A build
                                        // without the wait parameter simply has no matching key.
                                        Dictionary<string, string> buildParameterstemp = jenkins.GetBuildParameters(jobName, buildNumber);

                                        foreach (string temp in buildParameterstemp.Keys)
                                        {
                                            // Parameter names are compared case-insensitively, but
                                            // the tag value below must match exactly.
                                            if (temp.ToLower() == buildWaitParameter.ToLower())
                                            {
                                                if (buildParameterstemp[temp] == boolString)
                                                {
                                                    // The build is polled once per second until
                                                    // IsBuilding reports false. The result and build
                                                    // number are then stored for the summary and the
                                                    // exit code.
                                                    while (whileCondition)
                                                    {
                                                        // The sleep runs after every check, including the
                                                        // last one, so the loop ends about one second after
                                                        // IsBuilding first reports false.
                                                        whileCondition = jenkins.IsBuilding(jobName, buildNumber);
                                                        System.Threading.Thread.Sleep(1000);
                                                    }

                                                    // GetBuildResult's string drives the exit-code
                                                    // mapping in the summary, so its wording has to
                                                    // match the literals checked there.
                                                    string finalResult = jenkins.GetBuildResult(jobName, buildNumber);
                                                    information["finalResult"] = finalResult;
                                                    information["buildNumber"] = buildNumber;
                                                    whileCondition = false;
                                                    // break leaves only the foreach. The outer while
                                                    // then ends because whileCondition is now false.
                                                    break;
                                                }
                                            }
                                        }
                                        // The loop sleeps only when the tagged build was not
                                        // found, so it moves straight on once the inner loop has
                                        // finished.
                                        if (whileCondition)
                                        {
                                            System.Threading.Thread.Sleep(1000);
                                        }
                                    }
                                }
                                else
                                {
                                    // A reply containing the OK answer or an HTML page sets
                                    // criticalOtherAction. The non-empty response below is then
                                    // reported as OK.
                                    if (jobInformation.Contains("<webMethodAnswer><message>OK") || jobInformation.Contains("<html>"))
                                    {
                                        // This applies only when no waiting took place. A reply
                                        // from the wait path was empty by definition, so no check
                                        // is needed there.
                                        criticalOtherAction = true;
                                    }
                                }
                            }
                            else
                            {
                                // Reached when the action matched no branch, or when
                                // buildwithparameters had an empty job name.
                                Program.logger.WriteInfo("Invalid action...");
                                Program.logger.WriteLineRed("FAILED", false);
                                Program.logger.WriteLineError("You can not make " + action + " action because of some reasons. ", 1);
                                returnValue = false;
                                goto end;
                            }

                            // An empty response means the request succeeded. Any text returned is
                            // treated as an error unless criticalOtherAction is still set.
                            if (string.IsNullOrEmpty(jobInformation))
                            {
                                // critical is false only when displayInformation was not "false"
                                // and the action is none of disable, asyncjobdelete or
                                // create_json_*.
                                if (critical == false)
                                {
                                    Program.logger.WriteLineGreen("OK", false);
                                    // Stays empty in the wait path, so the final print below runs
                                    // only for non-waiting actions.
                                    string jobInformationFinal = "";
                                    if (!string.IsNullOrEmpty(buildWaitParameter))
                                    {
                                        // In the wait path this branch runs only after the polling
                                        // loop has stored both values, because a non-empty trigger
                                        // reply goes to the else branch instead.
                                        if (!string.IsNullOrEmpty(information["buildNumber"]))
                                        {
                                            allInformation = "Job name is -> " + jobName + Environment.NewLine;
                                            allInformation = allInformation + "Build number is -> " + information["buildNumber"] + Environment.NewLine;
                                        }
                                        if (!string.IsNullOrEmpty(information["finalResult"]))
                                        {
                                            allInformation = allInformation + "Status of build is -> " + information["finalResult"] + Environment.NewLine;
                                            // The result maps to an exit code: "failure" gives -1
                                            // and "unstable" gives 1. Only the exact text
                                            // "successfull" sets 0. Any other result leaves the
                                            // existing exit code unchanged.
                                            if (information["finalResult"].ToLower() == "failure")
                                            {
                                                Environment.ExitCode = -1;
                                            }

                                            if (information["finalResult"].ToLower() == "unstable")
                                            {
                                                Environment.ExitCode = 1;
                                            }
                                            if (information["finalResult"].ToLower() == "successfull")
                                            {
                                                Environment.ExitCode = 0;
                                            }

                                            // The printed code is whatever Environment.ExitCode
                                            // holds now, including a value set before this call
                                            // when the result matched none of the three texts.
                                            allInformation = allInformation + "Exit Code is -> " + Environment.ExitCode + Environment.NewLine;
                                        }
                                        // The summary is printed only for waited builds. Other
                                        // actions print the last-build details below.
                                        Program.logger.WriteLineDim(allInformation);
                                    }
                                    else
                                    {
                                        // Read from url_ so the address does not include the
                                        // trigger path held in _url.
                                        jobInformationFinal = Evteno.Jenkins.GetJobInformation(url_ + "/job/" + jobName + "/lastBuild/api/xml");
                                    }

                                    if (!string.IsNullOrEmpty(jobInformationFinal))
                                    {
                                        Program.logger.WriteLine("");
                                        Program.logger.WriteLine(jobInformationFinal);
                                    }
                                }
                                else
                                {
                                    // With critical set, the response is empty and nothing else is
                                    // printed, and returnValue keeps its initial true.
                                    Program.logger.WriteLineGreen("OK", false);
                                }
                            }
                            else
                            {
                                if (criticalOtherAction == false)
                                {
                                    // The whole response text becomes the error message, for
                                    // example an HTML error page or the configuration XML from the
                                    // configuration action.
                                    Program.logger.WriteLineRed("FAILED", false);
                                    Program.logger.WriteLineError(jobInformation, 1);
                                    returnValue = false;
                                    goto end;
                                }
                                else
                                {
                                    // Non-empty responses are accepted here for create_json_*
                                    // actions and for replies that SendRestCurl returned with the
                                    // OK answer or an HTML page.
                                    Program.logger.WriteLineGreen("OK", false);
                                    returnValue = true;
                                }
                            }
                        }
                    }
                }
            }
        // All early failures jump here. returnValue holds the outcome as of the jump.
        end:
            return returnValue;
        }


        /// <summary>
        /// Reports a container command result and returns whether it succeeded. An exitCode of 0
        /// or -2 counts as success, any other code goes through the failure checks. "No such
        /// image" and "unsupported" in the output always count as failures.
        /// </summary>
        private static bool DockerResultMessage(int exitCode, string consoleOutput, bool successConsoleOuput = false, string customFailureText ="", string customSuccessText ="", bool showExitCode = false)
        {
            // Every path assigns this before returning, so the initial value never reaches the
            // caller unchanged.
            bool returnValue = true;

            // With showExitCode set, a non-zero code is handled here and the function returns
            // early, printing the code after the success text. A zero code falls through to the
            // general rules below.
            if (showExitCode == true)
            {
                // Any non-zero code reaches this block, including -2. For example, exitCode 3 with
                // output "done" prints OK, then "done" if successConsoleOuput is set, then "3",
                // and returns true.
                if (exitCode !=  0)
                {
                    // The "No such image" match is case-sensitive, while "unsupported" is matched
                    // after lowercasing. A null consoleOutput throws a NullReferenceException at
                    // this Contains call.
                    if (consoleOutput.Contains("Error: No such image"))
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        // The exit code is passed to WriteLineError, while the empty-output case
                        // below passes a fixed 1.
                        Program.logger.WriteLineError(consoleOutput + " -> then end result of the operations will be -> " + exitCode, exitCode);
                        returnValue = false;
                    }
                    else if (consoleOutput.ToLower().Contains("unsupported"))
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        Program.logger.WriteLineError("OS of the machine [" + Program.remoteMachine, exitCode);
                        returnValue = false;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(customSuccessText))
                        {
                            Program.logger.WriteLineGreen(customSuccessText, false);
                        }
                        else
                        {
                            Program.logger.WriteLineGreen("OK", false);
                        }
                        if (successConsoleOuput == true)
                        {
                            Program.logger.WriteLineDim(consoleOutput);
                        }
                        // The exit code is logged on its own dim line after the success label.
                        Program.logger.WriteLineDim(exitCode.ToString());
                        returnValue = true;
                    }
                    // Returns here so the general rules below never handle a non-zero code when
                    // showExitCode is set.
                    return returnValue;
                }
            }

            // With any other exit code, non-empty output is reported as the error text. Empty
            // output is reported as a missing parameter with error code 1.
            if (exitCode != 0 && exitCode != -2)
            {
                // Checked in the same order as the showExitCode block. For example, exitCode 1
                // with empty output reaches the "One of the parameter in action is empty..."
                // message with code 1.
                if (consoleOutput.Contains("Error: No such image"))
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError(consoleOutput + " -> then end result of the operations will be -> " + exitCode, exitCode);
                    returnValue = false;
                }
                else if (consoleOutput.ToLower().Contains("unsupported"))
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("OS of the machine [" + Program.remoteMachine, exitCode);
                    returnValue = false;
                }
                else
                {
                    // customFailureText replaces only the FAILED label. The console output is
                    // still logged as the error with the real exit code.
                    if (!string.IsNullOrEmpty(consoleOutput))
                    {
                        if (!string.IsNullOrEmpty(customFailureText))
                        {
                            Program.logger.WriteLineRed(customFailureText, false);
                        }
                        else
                        {
                            Program.logger.WriteLineRed("FAILED", false);
                        }
                        Program.logger.WriteLineError(consoleOutput, exitCode);
                        returnValue = false;
                    }
                    else
                    {
                        Program.logger.WriteLineRed("FAILED", false);
                        // The fixed code 1 is used whatever exitCode was, because there is no
                        // output to report.
                        Program.logger.WriteLineError("One of the parameter in action is empty...", 1);
                        returnValue = false;
                    }
                }
            }
            else
            {
                // Reached for 0 and -2. With showExitCode set, only 0 can get here, because every
                // non-zero code returned earlier.
                if (!string.IsNullOrEmpty(customSuccessText))
                {
                    Program.logger.WriteLineGreen(customSuccessText, false);
                }
                else
                {
                    Program.logger.WriteLineGreen("OK", false);
                }
                if (successConsoleOuput == true)
                {
                    Program.logger.WriteLineDim(consoleOutput);
                }
                returnValue = true;
            }

            // The single return for all paths that did not leave through the showExitCode block.
            return returnValue;
        }


        /// <summary>
        /// Runs cmd on Program.remoteMachine according to Program.osType. The result is 0 when the
        /// OS type is neither linux nor windows, or when WMI was not enabled.
        /// </summary>
        private static int LinuxWindowsExec(string cmd, ref string consoleOutput, string waitForExit = "true", bool debug = false)
        {
            // Stays 0 for any OS type other than linux or windows, and when WMI could not be
            // enabled, so a 0 from this method does not prove the command ran.
            int returnValue = 0;
            bool enableWMI = false;

            // A null Program.osType would throw a NullReferenceException at ToLower.
            if (Program.osType.ToLower() == "linux")
            {
                // waitForExit and consoleOutput are passed on unchanged. LinuxExec fills
                // consoleOutput and its result becomes the return value.
                returnValue = LinuxExec(cmd, waitForExit, "", Program.remoteMachine, Program.credential,ref consoleOutput, debug);
            }

            // A separate if rather than else-if, but the two lowercase comparisons cannot both be
            // true, so at most one executor runs.
            if (Program.osType.ToLower() == "windows")
            {
                // EnableWMI connects, or checks and reuses the scope that is already open.
                enableWMI = EnableWMI(false);
                
                // When EnableWMI returns false, consoleOutput is left as the caller passed it.
                if (enableWMI == true)
                {
                   // Runs through Tools.WMIConn.manScope, which is why EnableWMI has to succeed
                   // first in this call.
                   returnValue = Exec(cmd, "", "", "", "", "", waitForExit, "", Tools.WMIConn.manScope, Program.remoteMachine, Program.credential, "", ref consoleOutput, debug);
                }

            }

            // The executor's exit code is returned without interpretation. Callers such as a
            // result reporter decide what counts as success.
            return returnValue;
        }


    }
}
