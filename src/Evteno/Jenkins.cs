/*
 * Reads Jenkins XML API responses and turns them into values, dictionaries and text reports. Every
 * query goes through Open, which loads a URL or file into the shared doc field. If the load is
 * refused for lack of authorization, Open retries it over WebClient with the static
 * networkCredential. The XPath helpers (GetValue, GetValues, GetTwoValues) and the Get methods
 * then read from that document, and Close empties it again. Instance Get methods reset
 * errorMessage before they run and record failures there rather than throwing. The static report
 * builders create their own Jenkins instances, one per URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.XPath;

namespace Evteno
{
    class Jenkins
    {
        /// <summary>
        /// Holds the document from the most recent successful Open. Each Open replaces it, so the
        /// XPath helpers always read whichever URL was loaded last.
        /// </summary>
        private XmlDocument doc = new XmlDocument();
        
        #region Public
        /// <summary>
        /// Base URL prefix for GetBuildParameters and GetLastBuildNumberByJobName; it starts empty,
        /// so those URLs begin with "/job/".
        /// </summary>
        private string jenkinsPath = string.Empty;
        /// <summary>
        /// Suffix added to every Jenkins URL so that the XML form of the API is requested.
        /// </summary>
        private string apiXmlPath = "/api/xml";
        /// <summary>
        /// Reset to empty at the start of each instance Get method and set to an exception message
        /// or a fixed text when a lookup fails, so callers can check it after a null or partial
        /// result.
        /// </summary>
        public string errorMessage = string.Empty;
        /// <summary>
        /// Static, so one credential is shared by every instance. Open uses it for its
        /// authenticated retry and GetJobsFromViewPath uses it for the existence check.
        /// </summary>
        public static NetworkCredential networkCredential = new NetworkCredential();
        #endregion

        #region Private Functions

        /// <summary>
        /// Returns the text of the first node matching xmlPath, or "" when the path is empty,
        /// matches nothing (the null node throws and is caught) or is not valid XPath.
        /// </summary>
        public string GetValue(string xmlPath)
        {
            XmlNode node;
            string str = "";
            if (!string.IsNullOrEmpty(xmlPath))
                try
                {
                    // Appending "/text()" selects the node's text child, so an element that has
                    // only child elements yields no match and gives "".
                    node = doc.SelectSingleNode(xmlPath + "/text()");
                    str = node.InnerText;
                }
                catch (Exception) { }
            return str;
        }

        /// <summary>
        /// Collects the text of every match in document order. A missing path, no matches or an
        /// invalid expression all give an empty list, never null.
        /// </summary>
        public List<string> GetValues(string xmlPath)
        {
            List<string> list = new List<string>();
            if (!string.IsNullOrEmpty(xmlPath))
                try
                {
                    XmlNodeList xmlNodeList = doc.SelectNodes(xmlPath + "/text()");
                    if (xmlNodeList.Count > 0)
                    {
                        for (int index = 0; index < xmlNodeList.Count; ++index)
                            list.Add(doc.SelectNodes(xmlPath + "/text()")[index].InnerText);
                    }
                }
                catch (Exception ex) { }
            return list;
        }

        /// <summary>
        /// Pairs the i-th text of xmlPath1 with the i-th text of xmlPath2, for example names
        /// ["a","b"] and values ["1","2"] give {a:1, b:2}. A pair is skipped when its key is empty,
        /// its key is a duplicate (the first one is kept) or xmlPath2 has no i-th match. An invalid
        /// xmlPath1 is logged and returns null, and an empty xmlPath1 returns an empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetTwoValues(string xmlPath1, string xmlPath2)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string key1 = string.Empty;
            string key2 = string.Empty;
            if (!string.IsNullOrEmpty(xmlPath1))
                try
                {
                    XmlNodeList xmlNodeList = doc.SelectNodes(xmlPath1 + "/text()");
                    if (xmlNodeList.Count > 0)
                    {
                        for (int index = 0; index < xmlNodeList.Count; ++index)
                        {
                            try
                            {
                                // Both lookups sit inside the per-item try, so a failure drops
                                // only this pair and the loop carries on with the next index.
                                key1 = doc.SelectNodes(xmlPath1 + "/text()")[index].InnerText;
                                key2 = doc.SelectNodes(xmlPath2 + "/text()")[index].InnerText;
                                if (string.IsNullOrEmpty(key2))
                                    key2 = "";
                                if (!string.IsNullOrEmpty(key1))
                                    dictionary.Add(key1, key2);
                            }
                            catch (Exception ex) { }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached when the outer SelectNodes throws, for example on a malformed
                    // xmlPath1, and the error is reported in terms of the offline Jenkins file.
                    Program.logger.WriteLineRed("Something went wrong in the offline-jenkins-file.xml file.", false);
                    Program.logger.WriteLineError(ex.Message, 1);
                    return null;
                }
            return dictionary;
        }
        #endregion

        #region General Functions

        /// <summary>
        /// An empty or null xmlFile leaves doc as the empty document from the field initializer, so
        /// every helper then returns empty results.
        /// </summary>
        public Jenkins(string xmlFile)
        {
            if (!string.IsNullOrEmpty(xmlFile))
                Open(xmlFile);
        }

        /// <summary>
        /// Tries a plain load first. It retries over WebClient with credentials only when that load
        /// failed with "Access is denied" or HTTP 401 and a user name is set. Returns false only when the retry
        /// throws. Any other load failure returns true with an empty document, so callers see empty
        /// results rather than false.
        /// </summary>
        private bool Open(string xmlFile)
        {
            bool flag = false;
            try
            {
                // The document is replaced before the load, so a failed load leaves doc empty
                // rather than still holding the previous URL's content.
                doc = new XmlDocument();
                // With a null resolver the document does not fetch external resources that the
                // loaded XML refers to.
                doc.XmlResolver = null;
                doc.Load(xmlFile);
                flag = false;
            }
            catch (Exception ex)
            {
                // The retry decision rests on the exception's message text or an HTTP 401 response.
                WebException webException = ex as WebException;
                HttpWebResponse httpResponse = webException != null ? webException.Response as HttpWebResponse : null;
                if (ex.Message.Contains("Access is denied") || (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.Unauthorized))
                    flag = true;
            }
            try
            {
                // The retry runs only when the first load was refused and a user name is set; the
                // non-short-circuit & evaluates both operands.
                if (!string.IsNullOrEmpty(Jenkins.networkCredential.UserName) & flag)
                {
                    flag = false;
                    WebClient webClient = new WebClient();
                    try
                    {
                        // The Basic Authorization header comes from a fixed user:token text
                        // encoded as UTF-8 and then Base64. It is sent alongside the Credentials
                        // set below.
                        byte[] bytes = Encoding.UTF8.GetBytes("JENKINS_USER:JENKINS_API_TOKEN".ToCharArray());
                        webClient.Headers["Authorization"] = "Basic " + Convert.ToBase64String(bytes);
                        // Picks the NetworkCredential overload that matches how the shared
                        // credential holds its password, plain or secure.
                        if (Jenkins.networkCredential != null)
                        {
                            if (Jenkins.networkCredential.SecurePassword == null)
                                webClient.Credentials = new NetworkCredential(Jenkins.networkCredential.UserName, Jenkins.networkCredential.Password);
                            else
                                webClient.Credentials = new NetworkCredential(Jenkins.networkCredential.UserName, Jenkins.networkCredential.SecurePassword);
                        }
                        // The response is downloaded as a string and parsed with LoadXml, because
                        // doc.Load would not send these headers or credentials.
                        string xml = webClient.DownloadString(xmlFile);
                        doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(xml);
                    }
                    finally
                    {
                        if (webClient != null)
                            webClient.Dispose();
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Empties the shared document with RemoveAll so the next query starts from nothing.
        /// Returns false only if that throws.
        /// </summary>
        private bool Close()
        {
            try
            {
                if (doc != null)
                {
                    doc.RemoveAll();
                    doc.CloneNode(true);
                    doc.Clone();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Jenkins Get Functions

        /// <summary>
        /// Reads a build's parameters as name/value pairs. Example: jobName "app", buildNumber "12"
        /// gives jenkinsPath + "/job/app/12/api/xml". Returns null when Open fails. Otherwise it
        /// returns the pairs read so far, with errorMessage set when there are no parameters or a
        /// read throws.
        /// </summary>
        public Dictionary<string, string> GetBuildParameters(string jobName, string buildNumber)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string str1 = jenkinsPath + "/job/" + jobName + "/" + buildNumber + apiXmlPath;
            string str2 = "/workflowRun/action/parameter";
            string empty = string.Empty;
            errorMessage = string.Empty;
            if (!Open(str1))
                return null;
            if (!string.IsNullOrEmpty(str1))
            {
                try
                {
                    XmlNodeList xmlNodeList = doc.SelectNodes(str2 + "/name");
                    if (xmlNodeList.Count > 0)
                    {
                        // Name and value are matched by index. A duplicate name or a missing value
                        // throws, which stops the loop and keeps only the pairs added before it.
                        for (int index = 0; index < xmlNodeList.Count; ++index)
                            dictionary.Add(doc.SelectNodes(str2 + "/name/text()")[index].InnerText, doc.SelectNodes(str2 + "/value/text()")[index].InnerText);
                    }
                    else
                        errorMessage = "Parameter list is empty";
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
            }
            Close();
            return dictionary;
        }

        /// <summary>
        /// Only the jenkinsPath parameter and buildNumber form the URL, so jenkinsPath must already
        /// point at the job, e.g. jobUrl + "/7/api/xml". The result defaults to true: a failed Open
        /// or a missing building element both report the build as still running.
        /// </summary>
        public bool IsBuilding(string jobName, string buildNumber, string jenkinsPath)
        {
            bool flag = true;
            string str1 = jenkinsPath + "/" + buildNumber + apiXmlPath;
            string str2 = "/freeStyleBuild";
            errorMessage = string.Empty;
            if (!Open(str1))
                return true;
            if (!string.IsNullOrEmpty(str1))
            {
                try
                {
                    XmlNode xmlNode = doc.SelectSingleNode(str2 + "/building/text()");
                    // A null node throws here, and the catch records the message while flag keeps
                    // its default true. Only the text "true", in any letter case, counts as
                    // building.
                    if (xmlNode.InnerText.ToLower() == "true")
                        flag = true;
                    else
                        flag = false;
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
            }
            Close();
            return flag;
        }
        
        /// <summary>
        /// Returns the lastBuild number as text. The result is null if the URL cannot be opened,
        /// and "" with errorMessage set if the element is missing.
        /// </summary>
        public string GetLastBuildNumberByJobName(string jobName)
        {
            string empty = string.Empty;
            // This local variable hides the field of the same name. It is built from the field,
            // giving base + "/job/" + jobName + "/api/xml".
            string jenkinsPath = this.jenkinsPath + "/job/" + jobName + apiXmlPath;
            string str = "/freeStyleProject";
            errorMessage = string.Empty;
            if (!Open(jenkinsPath))
                return null;
            if (!string.IsNullOrEmpty(jenkinsPath))
            {
                try
                {
                    XmlNode xmlNode = doc.SelectSingleNode(str + "/lastBuild/number/text()");
                    empty = xmlNode.InnerText;
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
            }
            Close();

            return empty;
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Maps a status to a display label using a case-insensitive exact match. For example
        /// "SUCCESS" gives "Successful" and "rollback" gives "Rolled Back". Any other text gives
        /// "", and a null status throws on ToLower.
        /// </summary>
        public static string GetFixedStatus(string currentStatus)
        {
            string str = string.Empty;
            if (currentStatus.ToLower() == "success")
                str = "Successful";
            if (currentStatus.ToLower() == "failed")
                str = "Failed";
            if (currentStatus.ToLower() == "success (static code analysis has failed)" || currentStatus.ToLower() == "success_codeerrors")
                str = "Static Code Errors";
            if (currentStatus.ToLower() == "rolled back" || currentStatus.ToLower() == "rollback")
                str = "Rolled Back";
            if (currentStatus.ToLower() == "disabled")
                str = "Disabled";
            if (currentStatus.ToLower() == "on hold")
                str = "On Hold";
            if (currentStatus.ToLower() == "could not deploy" || currentStatus.ToLower() == "could not deploy (artifactories are empty)")
                str = "Could Not Deploy";
            if (currentStatus.ToLower() == "new environment setup")
                str = "New Environment Setup";
            if (currentStatus.ToLower() == "success (re-build needed without static code analysis)")
                str = "Success (Re-build needed without static code analysis)";
            return str;
        }

        /// <summary>
        /// Builds a multi-line report in two steps. It first loads the build's API XML from
        /// jenkinsJobUrl, then loads buildUrl + "/consoleText" and reads paragraph nodes from it.
        /// Values missing from either document come back as "" from GetValue. Any exception is
        /// logged, and the text built so far is returned.
        /// </summary>
        public static string GetJobInformation(string jenkinsJobUrl)
        {
            string str = string.Empty;
            try
            {
                Jenkins jenkins = new Jenkins(jenkinsJobUrl);
                string str1 = jenkins.GetValue("/freeStyleBuild/number");
                string status = jenkins.GetValue("/freeStyleBuild/result");
                string fixedStatus = GetFixedStatus(status);
                string str2 = jenkins.GetValue("/freeStyleBuild/url");
                List<string> values = jenkins.GetValues("/freeStyleBuild/action/cause/upstreamProject");
                string str3 = jenkins.GetValue("/freeStyleBuild/culprit/fullName");
                string str4 = jenkins.GetValue("/freeStyleBuild/builtOn");
                string str5 = jenkins.GetValue("/freeStyleBuild/culprit/name");
                string str6 = jenkins.GetValue("/freeStyleBuild/culprit/culpritEmail");
                string str7 = jenkins.GetValue("/freeStyleBuild/culprit/culpritEmail");
                string str8 = jenkins.GetValue("/freeStyleBuild/timestamp");
                string str9 = jenkins.GetValue("/freeStyleBuild/duration");
                string str10 = jenkins.GetValue("/freeStyleBuild/action/cause/shortDescription");
                string str11 = jenkins.GetValue("/freeStyleBuild/action/cause/userName");
                string str12 = jenkins.GetValue("/freeStyleBuild/action/cause/userId");
                string str13 = jenkins.GetValue("/freeStyleBuild/builtOn");
                string str14 = jenkins.GetValue("/freeStyleBuild/action/cause/userId");
                bool failed = false;
                string buildUrl = str2;
                // The failed flag comes from a substring test on the raw status, so any result
                // containing "failed" takes the FAILED branches below.
                if (status.ToLower().Contains("failed"))
                    failed = true;
                // A second instance is used so that the console document does not replace the
                // build document, which has already been fully read.
                Jenkins jenkins2 = new Jenkins(buildUrl + "/consoleText");
                string str15 = jenkins2.GetValue("/html/p[16]/b");
                string str16 = jenkins2.GetValue("/html/body/p[17]");
                string str17 = jenkins2.GetValue("/html/body/p[18]");
                string str19 = jenkins2.GetValue("/html/body/p[18]");
                // Only a value with exactly one underscore produces a level. For example "x_3-1"
                // gives "3:1", printed later as "P3:1". Anything else leaves the "NULL" marker,
                // which hides that line.
                string[] strArray = str19.Split('_');
                string str18 = "NULL";
                if (strArray.Length == 2)
                    str18 = strArray[1].Replace("-", ":");
                string str21 = jenkins2.GetValue("/html/body/p[16]");
                long num1 = 0;
                // The paragraph is read as milliseconds. Non-numeric text makes Convert.ToInt64
                // throw, and that throw lands in the outer catch before any report text exists, so
                // the method returns "".
                if (!string.IsNullOrEmpty(str21))
                    num1 = Convert.ToInt64(jenkins2.GetValue("/html/body/p[16]"));
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(num1);
                // The parts are not zero-padded and Hours excludes whole days. For example 3725000
                // ms gives "1:2:5". A zero duration gives "0:0:0", which suppresses the Build
                // Duration line.
                string str20 = timeSpan.Hours.ToString() + ":" + timeSpan.Minutes.ToString() + ":" + timeSpan.Seconds.ToString();
                List<string> values2 = jenkins2.GetValues("/html/body/p[21]");
                str = "    DATA SETS" + Environment.NewLine;
                str = str + "        Number: " + str1 + Environment.NewLine;
                if (!string.IsNullOrEmpty(fixedStatus))
                    str = str + "        Result: " + fixedStatus + Environment.NewLine;
                str = str + "        Started: " + str8 + Environment.NewLine;
                str = str + "        Finalized: " + str5 + Environment.NewLine;
                str = str + "        Duration: " + str9 + Environment.NewLine;
                // The Commit By and Build By lines appear only when the culprit name differs from
                // both e-mail values.
                if (str5 != str6 && str5 != str7)
                {
                    str = str + "        Commit By: " + str6 + Environment.NewLine;
                    str = str + "        Build By: " + str7 + Environment.NewLine;
                }
                str = str + "        Server Building Node: " + str4 + Environment.NewLine;
                // A single upstream project is printed inline. Several are joined with a newline
                // plus padding so they line up under the first name.
                if (values != null && values.Count != 0)
                {
                    if (values.Count == 1)
                        str = str + "        Upstream Project: " + Tools.Misc.ConvertListToString(values, ", ") + Environment.NewLine;
                    else
                        str = str + "        Upstream Projects: " + Tools.Misc.ConvertListToString(values, "\r\n                               ") + Environment.NewLine;
                }
                if (str12.ToLower() == "anonymous")
                    str = str + "        User: " + Tools.Misc.UppercaseFirst(str12) + Environment.NewLine;
                if (!string.IsNullOrEmpty(str11))
                    str = str + str11 + Environment.NewLine;
                str = str + "        URL: " + str2 + Environment.NewLine;
                str += "   ALT TESTS";
                if (failed)
                    str = str + Environment.NewLine + "     FAILED – Must fix." + Environment.NewLine;
                else
                    str = str + Environment.NewLine + "      I]. Set is ready." + Environment.NewLine + "      II]. Set environment to START PROCESS." + Environment.NewLine;
                str = str + "      III]  Machine running Jenkins Build: " + str13 + Environment.NewLine;
                if (failed)
                    str = str + "      IV]  Machines setup in Environments: NA" + Environment.NewLine;
                else
                    str = str + "      IV]  Machines setup in Environments: " + str15 + Environment.NewLine;
                str = str + str16 + Environment.NewLine;
                if (!string.IsNullOrEmpty(str17))
                    str = str + "      VII]  Issues: " + str17 + Environment.NewLine;
                if (str18 != "NULL" && !failed)
                    str = str + "      VIII]  Safe Enough Level: P" + str18 + Environment.NewLine;
                // With one failed test the line reads "IX]  FAILED TESTS:". With several, each
                // line is numbered, as in "IX.1]" and "IX.2]".
                if (values2 != null && values2.Count != 0)
                {
                    int num2 = 0;
                    foreach (string current in values2)
                    {
                        ++num2;
                        if (values2.Count == 1)
                            str = str + "      IX]  FAILED TESTS: " + current + Environment.NewLine;
                        else
                            str = str + "      IX." + num2.ToString() + "]  FAILED TEST: " + current + Environment.NewLine;
                    }
                }
                if (str14.ToLower() == "anonymous")
                    str += "        User: Deployed via Automated Deployment" + Environment.NewLine;
                if (str20 != "0:0:0" && !failed)
                    str = str + "      VI]  Build Duration: " + str20 + Environment.NewLine;
                str = str + "      CI Build URL: " + buildUrl + Environment.NewLine;
            }
            catch (Exception ex)
            {
                // Only a log line is written here; callers receive whatever part of the report was
                // assembled before the exception.
                Program.logger.WriteLineErrorWithoutExit("Jenkins: Unable to get the Jenkins results from the URL." + ex.Message);
            }
            return str;
        }

        /// <summary>
        /// Builds the artifact and status summary for one build URL. Any exception is logged and ""
        /// is returned.
        /// </summary>
        public static string GetBuildInformation(string jenkinsJobUrl)
        {
            string str = string.Empty;
            try
            {
                Jenkins jenkins = new Jenkins(jenkinsJobUrl);
                List<string> values = jenkins.GetValues("/freeStyleBuild/artifact/relativePath");
                string status = jenkins.GetValue("/freeStyleBuild/result");
                string url = jenkins.GetValue("/freeStyleBuild/url");
                // A missing duration gives "", and Convert.ToInt64("") throws, so the whole report
                // fails and "" is returned.
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(Convert.ToInt64(jenkins.GetValue("/freeStyleBuild/duration")));
                string str1 = timeSpan.Hours.ToString() + ":" + timeSpan.Minutes.ToString() + ":" + timeSpan.Seconds.ToString();
                string str2 = jenkins.GetValue("/freeStyleBuild/timestamp");
                string str3 = jenkins.GetValue("/freeStyleBuild/action/cause/userName");
                string longDescription = jenkins.GetValue("/freeStyleBuild/description");
                str = "            BUILD INFORMATION";
                str = str + "			    Built On: " + str3 + Environment.NewLine;
                // Only an exact case-insensitive "success" counts as successful; every other
                // result, including an empty one, is reported as failed together with the build
                // URL.
                if (status.ToLower() == "success")
                    str = str + "			    Build Status: Successful." + Environment.NewLine + "			    Date: ";
                else
                    str = str + "			    Build Status: Failed. URL: " + url + Environment.NewLine + "			    Date: ";
                str = str + str2 + Environment.NewLine;
                if (!string.IsNullOrEmpty(longDescription))
                    str = str + "			    Description: " + longDescription + Environment.NewLine;
                if (str1 != "0:0:0")
                    str = str + "             Time Taken To Build: " + str1 + Environment.NewLine;
                // Artifacts are numbered only when there is more than one, e.g. "Build Artifact
                // 1:" and "Build Artifact 2:".
                if (values != null && values.Count != 0)
                {
                    int num = 0;
                    foreach (string current in values)
                    {
                        ++num;
                        if (values.Count == 1)
                            str = str + "			    Build Artifact: " + current + Environment.NewLine;
                        else
                            str = str + "			    Build Artifact " + num.ToString() + ": " + current + Environment.NewLine;
                    }
                }
            }
            catch(Exception ex)
            {
                Program.logger.WriteLineErrorWithoutExit("Jenkins: Unable to check the information source");
                Program.logger.WriteLineError(ex.Message, 1);
                return "";
            }
            return str;
        }

        /// <summary>
        /// Lists the node names under a label from jenkinsPath + "/label/" + labelName +
        /// "/api/xml". Returns null if the URL cannot be opened. If no name elements exist, it
        /// returns an empty list with errorMessage set.
        /// </summary>
        public List<string> GetNodesByLabel(string labelName, string jenkinsPath)
        {
            List<string> list = new List<string>();
            string str = jenkinsPath + "/label/" + labelName + apiXmlPath;
            string xmlPath = "/label/";
            if (!Open(str))
                return null;
            if (!string.IsNullOrEmpty(str))
            {
                try
                {
                    // Matches /label/name, the name elements directly under the root label
                    // element.
                    XmlNodeList xmlNodeList = doc.SelectNodes(xmlPath + "name");
                    if (xmlNodeList.Count > 0)
                    {
                        for (int index = 0; index < xmlNodeList.Count; ++index)
                            list.Add(doc.SelectNodes(xmlPath + "name/text()")[index].InnerText);
                    }
                    else
                        errorMessage = "---TASK FAILED! GIVEN LABEL NAME NOT FOUND! ---";
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
            }
            Close();
            return list;
        }

        /// <summary>
        /// Maps each node carrying the label to its numExecutors value from that node's config.xml.
        /// A null node list counts as empty. Nodes whose config cannot be opened or has no
        /// numExecutors are left out.
        /// </summary>
        public Dictionary<string, string> GetSlavesByLabel(string labelName, string jenkinsPath)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            List<string> nodesByLabel = new List<string>();
            string str = string.Empty;
            List<string> list = GetNodesByLabel(labelName, jenkinsPath);
            foreach (string key in list ?? nodesByLabel)
            {
                str = jenkinsPath + "/computer/" + key + "/config.xml";
                // Each Open replaces doc, so the value is read right away, before the next node's
                // config is loaded.
                if (!string.IsNullOrEmpty(str) && Open(str))
                {
                    XmlNode xmlNode = doc.SelectSingleNode("/slave/numExecutors/text()");
                    if (xmlNode != null && !dictionary.ContainsKey(key))
                        dictionary.Add(key, xmlNode.InnerText);
                }
            }
            // Only the last loaded document remains at this point; Close empties it once after the
            // loop.
            Close();
            return dictionary;
        }

        /// <summary>
        /// Returns null when the view URL fails the existence check or cannot be opened. Otherwise
        /// each job element with exactly three children, with texts A, B and C, becomes the entry
        /// {A: {B: C}}. Jobs with any other child count are skipped, and for a repeated A only the
        /// first entry is kept.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetJobsFromViewPath(string viewPath, string jenkinsPath)
        {
            Dictionary<string, Dictionary<string, string>> dictionary1 = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
            string empty = string.Empty;
            string str1 = string.Empty;
            string str2 = string.Empty;
            string url = jenkinsPath + "/view/" + viewPath + "/api/xml";
            // The existence check is given the shared credential's user name and password, so it
            // is made with the same account Open uses for its retry.
            if (!RemoteTools.IsUrlExist(url, "2", "", networkCredential.UserName, networkCredential.Password, null, false))
            {
                return null;
            }
            else
            {
                // The constructor treats viewPath as a location to load. The explicit Open(url)
                // below then replaces whatever it loaded with the view's API XML.
                Jenkins jenkins = new Jenkins(viewPath);
                if (!jenkins.Open(url))
                    return null;
                foreach (XmlNode selectNode in jenkins.doc.SelectNodes("/listView/job"))
                {
                    if (selectNode != null && selectNode.ChildNodes.Count == 3)
                    {
                        empty = selectNode.ChildNodes[0].InnerText;
                        str1 = selectNode.ChildNodes[1].InnerText;
                        str2 = selectNode.ChildNodes[2].InnerText;
                        // A repeated first-child text is ignored rather than added, because
                        // Dictionary.Add would throw on a duplicate key.
                        if (!dictionary1.ContainsKey(empty))
                        {
                            dictionary2 = new Dictionary<string, string>();
                            dictionary2.Add(str1, str2);
                            dictionary1.Add(empty, dictionary2);
                        }
                    }
                }
                jenkins.Close();
                return dictionary1;
            }
        }

    }
    #endregion
}
