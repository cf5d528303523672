using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using Tools;
using System.Threading;


namespace Evteno
{   
    /// <summary>
    /// Class contains methods for interatction with : Jenkins REST API 
    /// </summary>
    public class JenkinsAPI
    {
        
        /// <summary>
        /// Public string variable contains an exception error message
        /// </summary>
        public string errorMessage = string.Empty;

        /// <summary>
        /// XmlDocument variable contains all data in xml to parce
        /// </summary>
        private XmlDocument doc = new XmlDocument();

        /// <summary>
        /// private bool variable contains connected status to Jenkins master server
        /// </summary>
        private bool isConnected = false;

        /// <summary>
        /// xmlPath variable contains all xpath to parce node: "/api/xml"
        /// </summary>
        private string apiXmlPath = @"/api/xml";

        /// <summary>
        /// jenkinsPath variable contains Jenkins path
        /// </summary>
        private string jenkinsPath = string.Empty;
        
        /// <summary>
        /// Networkcredential variable contains username and password to access Jenkins server
        /// </summary>
        public NetworkCredential networkCredential = new NetworkCredential();
        
        /// <summary>
        /// Loads Jenkins server API (http://host:8080/api/xml)
        /// </summary>
        /// <param name="jenkinsURL">Jenkins server main URL ( example : http://host:8080 ) </param>
        public JenkinsAPI(string jenkinsURL)
        {
            // A null or empty URL leaves jenkinsPath empty. Every later Open call then fails with
            // "URL is empty", so the public getters return null.
            bool bResult = string.IsNullOrEmpty(jenkinsURL);
            if (!bResult)
            {
                bResult = jenkinsURL.EndsWith("/");
                if (!bResult)
                {
                    jenkinsURL = jenkinsURL + "/"; 
                }
                jenkinsPath = jenkinsURL;
            }
        }

        /// <summary>
        /// Opens xml document and loads data into XmlDocument
        /// </summary>
        /// <param name="xmlFile">Xml document or web path( example http://host/api/xml ) </param>
        /// <returns>True if success. False if failed with code error errorMessage </returns>
        private bool Open(string xmlFile)
        {
            bool bNeedCredentials = false;
            errorMessage = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(this.jenkinsPath)) 
                {
                    errorMessage = "URL is empty";
                    return false; 
                }
                if (string.IsNullOrEmpty(xmlFile)) 
                {
                    errorMessage = "Path to xml document is empty";
                    return false; 
                }

                // A fresh document is created for every load. Any XmlNode or XmlNodeList a caller
                // still holds keeps pointing into the old document, not the new one.
                doc = new XmlDocument();
                doc.Load(xmlFile);  // Loading.xml from local host or remote host                
                bNeedCredentials = false;
            } catch (Exception exp)
            {
                // Only a failure whose message contains "(401) Unauthorized" leads to the second
                // attempt with credentials. Any other load failure leaves errorMessage empty at
                // this point.
                if (exp.Message.Contains("(401) Unauthorized"))
                {
                    bNeedCredentials = true;
                }
            }

            // The retry with credentials runs only when a user name has been set on
            // networkCredential. With an empty user name, a 401 is not retried.
            if (bNeedCredentials && !string.IsNullOrEmpty(networkCredential.UserName))
            {
                try
                {
                    bNeedCredentials = false;

                    // Authenticazion with username and password
                    using (var webClient = new WebClient())
                    {
                        // The Basic header is built by hand from "user:password" in UTF-8, then
                        // Base64. For example, "bob:pw" gives "Basic Ym9iOnB3".
                        // WebClient.Credentials alone would send nothing until the server answers
                        // with a challenge, so the header is added to the first request.
                        byte[] encodedDataAsBytes = System.Text.Encoding.UTF8.GetBytes(networkCredential.UserName + ":" + networkCredential.Password);
                        webClient.Headers["Authorization"] = "Basic " + Convert.ToBase64String(encodedDataAsBytes);
                        webClient.Credentials = new NetworkCredential( networkCredential.UserName, networkCredential.Password ); 
                        string sContent = webClient.DownloadString(xmlFile);

                        doc = new XmlDocument();
                        // With XmlResolver set to null, LoadXml does not fetch any external DTD or
                        // entity that the downloaded text refers to.
                        doc.XmlResolver = null;
                        doc.LoadXml(sContent);
                    }
                } catch (Exception exp)
                {
                    errorMessage = exp.Message;
                    return false;
                }            
            }
            isConnected = true;
            return true;
        }

        /// <summary>
        /// Clears XmlDocument 
        /// </summary>
        /// <returns>True if success. False if failed with code error errorMessage</returns>
        private bool Close() 
        {
            try
            {
                if ( doc != null )
                {
                    doc.RemoveAll();
                    doc.CloneNode(true);
                    doc.Clone();
                }
                isConnected = false;
            } catch (Exception exp)
            {
                errorMessage = exp.Message;
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Returns conected state of Jenkins server 
        /// </summary>
        /// <returns>True if connection is ok</returns>
        private bool IsConnected() 
        {
            if ( ! isConnected ) 
            {
                errorMessage = " is not connected";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Run a job from Jenkins server 
        /// </summary>
        /// <param name="jobName">Jenkins job name</param>
        /// <param name="parameters">Parameters to job. Can be null</param>
        /// <param name="buildWait">if build will wait for job to finish</param>
        /// <param name="buildWaitParameter">Build wait specified parameter</param>
        /// <returns>Dictionary with result code, build number and build result of the started job</returns>
        public Dictionary<string,string> StartJob(string jobName, string parameters = "", bool buildWait = false, string buildWaitParameter = "" )
        {
            string Result = string.Empty;
            string sURL = string.Empty;
            string sMode = string.Empty;
            errorMessage = string.Empty;

            bool bIsBuilding = true;
            string sLastBuildNumber = string.Empty;
            string[] sMultipleParams = null;
            string[] sSplitter = null;
            string sParameterValue = string.Empty;
            bool bNeedToWaitForWaitParameter = true;
            string sFinalBuildResult = string.Empty;

            Dictionary<string, string> dReturn = new Dictionary<string,string>();
            dReturn.Add("Result Code", "");
            dReturn.Add("Build Number", "");
            dReturn.Add("Build Result", "");

            // With no parameters the job is triggered through "/build" with GET. With parameters
            // it goes through "/buildWithParameters" with POST, and the parameter string is passed
            // through to Misc.SendRestCurl unchanged.
            if ( string.IsNullOrEmpty(parameters) )
            {
                sURL = jenkinsPath + "job/" + jobName + "/build";
                sMode = "GET";
            }
            else
            {
                sURL = jenkinsPath + "job/" + jobName + "/buildWithParameters";
                sMode = "POST";
            }

            // An empty string from SendRestCurl means success. The same string is stored both in
            // errorMessage and under "Result Code".
            errorMessage = Misc.SendRestCurl(sURL, this.networkCredential.UserName, this.networkCredential.Password, sMode, ref Result, parameters) ;
            dReturn["Result Code"] = errorMessage;
            // Waiting is attempted only when the trigger succeeded and buildWait was requested.
            // Otherwise only "Result Code" is filled in, and the build number and build result
            // stay empty.
            if (string.IsNullOrEmpty(errorMessage) && buildWait)
            {
                // Without parameters there is no value to recognise the new build by, so the
                // method returns at once even when buildWait is true.
                if (string.IsNullOrEmpty(parameters))
                {
                    return dReturn;
                }
                else
                {
                    // Parameters are expected as "name=value" pairs separated by ';'. For example,
                    // "BRANCH=main;ID=42" with buildWaitParameter "id" selects the value "42".
                    sMultipleParams = parameters.Split(';');
                    if (sMultipleParams.Length == 0)
                    {
                        return dReturn;
                    }
                    
                    foreach (string s in sMultipleParams)
                    {
                        sSplitter = s.Split('=');
                        // A pair is used only when it splits into exactly two parts. "A=b=c"
                        // splits into three parts and is ignored, and so is a pair with no '='.
                        if (sSplitter.Length == 2)
                        {
                            // Parameter names are compared without regard to case. The value is
                            // compared exactly, both here and when matching builds later.
                            if (sSplitter[0].ToLower() == buildWaitParameter.ToLower())
                            {
                                sParameterValue = sSplitter[1];
                                break;
                            }
                        }
                    }
                    
                    // If the wait parameter is not among the parameters, or its value is empty,
                    // the method returns without waiting.
                    if (!string.IsNullOrEmpty(sParameterValue)) 
                    {
                        // This loop polls the newest build once a second until its value for the
                        // wait parameter equals the value that was just sent. The only exit is a
                        // match. A build queued earlier with the same value can also satisfy the
                        // match.
                        while (bNeedToWaitForWaitParameter)
                        {
                            // The newest build number is fetched again on every pass, because the
                            // triggered build may still be queued and not yet numbered.
                            sLastBuildNumber = this.GetLastBuildNumberByJobName(jobName);
                            Dictionary<string,string> dLastBuildParameters = this.GetBuildParameters( jobName, sLastBuildNumber );
                            foreach ( string sparam in dLastBuildParameters.Keys ) 
                            {
                                if ( sparam.ToLower() == buildWaitParameter.ToLower() ) 
                                {
                                    if ( dLastBuildParameters[sparam] == sParameterValue ) 
                                    {
                                        // Polls once a second until the build reports that it is
                                        // no longer building. IsBuilding returns true when the
                                        // page cannot be loaded, so a missing or unreachable build
                                        // keeps this loop waiting.
                                        while ( bIsBuilding ) 
                                        {
                                            bIsBuilding = this.IsBuilding( jobName, sLastBuildNumber );
                                            Thread.Sleep(1000);
                                        }
                                        // The result is read only after building has stopped,
                                        // because the build page reports no result while the build
                                        // is still running.
                                        sFinalBuildResult = this.GetBuildResult(jobName, sLastBuildNumber);
                                        dReturn["Build Result"] = sFinalBuildResult;
                                        dReturn["Build Number"] = sLastBuildNumber;
                                        return dReturn;
                                    }
                                }
                            }
                            Thread.Sleep(1000);
                        }
                    }
                }
            }
            return dReturn;
        }



        /// <summary>
        /// Returns build parameters based on job name and build number
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <param name="buildNumber">Build number</param>
        /// <returns>Dictionary<PararmeterName,Value> with all parameters for particular build and job.<returns>
        public Dictionary<string, string> GetBuildParameters(string jobName, string buildNumber)
        {
            List<string> lParametersNames = new List<string>();
            Dictionary<string, string> dReturn = new Dictionary<string, string>();
            string xmlUrl = jenkinsPath + "job/" + jobName + "/" + buildNumber + apiXmlPath;
            string xmlPath = @"/freeStyleBuild/action/parameter";
            string xmlPathValue = string.Empty;
            errorMessage = string.Empty;

            // A null return means the page could not be loaded. An empty dictionary means the page
            // loaded but no parameters were read, and errorMessage then says so.
            if (!this.Open(xmlUrl))
            {
                return null; // if not success
            }

            try
            {
                if (String.IsNullOrEmpty(xmlUrl)) 
                { 
                    return null; 
                }

                XmlNodeList NodesList = null;
                NodesList = doc.SelectNodes(xmlPath + @"/name");         // getting all parameter names
                if (NodesList.Count > 0)
                {
                    for (int i = 0; i < NodesList.Count; i++)
                    {
                        lParametersNames.Add(doc.SelectNodes(xmlPath + @"/name")[i].InnerText);
                    }
                } else 
                {
                    errorMessage = "There is no available parameters";
                }

                int iCount = lParametersNames.Count;
                if ( iCount == 0 ) {
                    errorMessage = "Sorry, there is no available data for your search.Please check name and number of  build and job.";
                }

                NodesList = doc.SelectNodes(xmlPath + @"/*");         // getting all parameter names and values
                string paramName = string.Empty;
                
                for (int i = 0; i < NodesList.Count; i++)
                {    
                    // Values are walked in document order. A value node whose text equals a known
                    // parameter name switches the current name, and each other value is stored
                    // under the name most recently seen. A repeated name makes Add throw, and the
                    // exception is caught, so the parameters collected before it are still
                    // returned.
                    if (lParametersNames.Contains(NodesList[i].InnerText))
                    {
                        paramName = NodesList[i].InnerText;
                    }  else 
                    {
                        // Until a name has been seen, paramName is empty, so a value appearing
                        // first is stored under the empty key.
                        dReturn.Add(paramName, NodesList[i].InnerText);
                    }
                }
            }
            catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return dReturn;            
        }
        
        /// <summary>
        /// Returns parameter value from specified buid number and job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <param name="buildNumber">Build number</param>
        /// <param name="parameterName">Parameter name</param>
        /// <returns>Parameter value</returns>
        public string GetParameterValueFromBuild(string jobName, string buildNumber, string parameterName)
        {

            string xmlUrl = jenkinsPath + "job/" + jobName + "/" + buildNumber + apiXmlPath;
            string xmlPath = @"/freeStyleBuild/action/parameter";
            string result = string.Empty;
            errorMessage = string.Empty;
            if (!this.Open(xmlUrl))            
            { 
                return null; 
            }

            if (String.IsNullOrEmpty(xmlUrl)) 
            {
                return null; 
            }
            try {
                // Names and values are paired by their position in the two node lists, so the i-th
                // name is taken to belong to the i-th value.
                XmlNodeList NodesList = doc.SelectNodes(xmlPath + @"/name"); // getting all parameter names
                
                if (NodesList.Count > 0)
                {
                    for (int i = 0; i < NodesList.Count; i++)
                    {
                        // Names are compared with case. The first match wins and the loop stops.
                        if ( doc.SelectNodes(xmlPath + @"/name")[i].InnerText == parameterName ) {
                            if ( doc.SelectNodes(xmlPath + @"/value")[i] != null ) 
                            {
                                result = doc.SelectNodes(xmlPath + @"/value")[i].InnerText;
                            }
                            else 
                            {
                                result = doc.SelectNodes(xmlPath + @"/value")[i-1].InnerText;
                            }
                            break;
                        }
                    }
                } else 
                {
                    errorMessage = "There is no available data for your search.Please check name and number of  build and job.";
                }
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return result; 
        }
        
        /// <summary>
        /// Returns change set based on specified build and job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <param name="buildNumber">Build number</param>
        /// <returns>Dictionary<UserAccount, Date&Message> with change set</returns>
        public Dictionary<string, string> GetChangeSet(string jobName, string buildNumber)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();

            List<string> lChangeDates = new List<string>();
            List<string> lChangeMessages = new List<string>();
            List<string> lChangedUsers = new List<string>();

            // The "tree" query limits the response to the change set's items (user, msg) and kind,
            // which keeps the downloaded document small.
            string xmlUrl = jenkinsPath + "job/" + jobName + "/" + buildNumber + apiXmlPath +"?tree=changeSet[items[user,msg],kind]";
            string xmlPathUsers = @"/freeStyleBuild/changeSet/item/user";       // getting value of "user" 
            string xmlPathDates = @"/freeStyleBuild/changeSet/item/date";       // getting value of "date" 
            string xmlPathMessages = @"/freeStyleBuild/changeSet/kind";         // getting value of "kind"  
            string xmlPathItemMessages = @"/freeStyleBuild/changeSet/item/msg"; // getting value of "msg"  
            string xmlPathValue = string.Empty;
            errorMessage = string.Empty;      

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success

            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                XmlNodeList NodesList = null;

                // -----  Getting values for date & message  
                NodesList = doc.SelectNodes(xmlPathDates);
                if (NodesList.Count > 0)
                {
                    for (int i = 0; i < NodesList.Count; i++)
                    {
                        xmlPathValue = doc.SelectNodes(xmlPathDates)[i].InnerText;
                        if( xmlPathValue != string.Empty && !string.IsNullOrEmpty(xmlPathValue) )  {
                            lChangeDates.Add(xmlPathValue);
                        }
                    }
                } else 
                {
                    errorMessage = "There is no available parameters";
                }
                NodesList = null;

                NodesList = doc.SelectNodes(xmlPathItemMessages);
                if (NodesList.Count > 0)
                {
                    for (int i = 0; i < NodesList.Count; i++)
                    {
                        xmlPathValue = doc.SelectNodes(xmlPathItemMessages)[i].InnerText;
                        if( xmlPathValue != string.Empty && !string.IsNullOrEmpty(xmlPathValue) )  {
                            lChangeMessages.Add(xmlPathValue);
                        }
                    }
                } else 
                {
                    errorMessage = "There is no available parameters";
                }
                NodesList = null;

                // -----  Getting values for users
                NodesList = doc.SelectNodes(xmlPathUsers);
                if (NodesList.Count > 0)
                {
                    for (int i = 0; i < NodesList.Count; i++)
                    {
                        xmlPathValue = doc.SelectNodes(xmlPathUsers)[i].InnerText;
                        if( xmlPathValue != string.Empty && !string.IsNullOrEmpty(xmlPathValue) )  { 
                            lChangedUsers.Add(xmlPathValue); 
                        }	
                    }
                } else 
                {
                    errorMessage = "There is no available parameters";
                }
                NodesList = null;

                NodesList = doc.SelectNodes(xmlPathMessages);
                if (NodesList.Count > 0)
                {
                    for (int i = 0; i < NodesList.Count; i++)
                    {
                        // The "kind" text is appended after the item messages, so it takes an
                        // index past the item messages in lChangeMessages.
                        xmlPathValue = doc.SelectNodes(xmlPathMessages)[i].InnerText;
                        if( xmlPathValue != string.Empty && !string.IsNullOrEmpty(xmlPathValue) )  {
                            lChangeMessages.Add(xmlPathValue);
                        }
                    }
                } else 
                {
                    errorMessage = "There is no available parameters";
                }

                int j = 0;
                foreach ( string user in lChangedUsers ) {
                    // Users, dates and messages are paired by index j. Each value is
                    // "date<br/>message", for example "2020-...<br/>Fix typo". If a list is
                    // shorter than the user list, the index throws, the exception is caught, and
                    // only the entries added before that point are returned. A user appearing
                    // twice also throws on Add, so each user can appear only once.
                    dReturn.Add(user, lChangeDates[j] + "<br/>" + lChangeMessages[j]);
                    j++;
                }
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            return dReturn;
        }
        
        /// <summary>
        /// Returns downstream projects by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns> Dictionary<Job name, Job color+url> with all downstream projects for specified job </returns>
        public Dictionary<string, string> GetDownstreamProjectsByJobName(string jobName)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();

            List<string> dDownstreamProjectUrl = new List<string>();
            List<string> lDownstreamProjectName = new List<string>();

            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string xmlPath = @"/freeStyleProject/downstreamProject/name";       // getting value of "name" 
            string xmlPathValue = string.Empty;
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl))
            { 
                return null;
            }

            if (String.IsNullOrEmpty(xmlUrl))  { 
                return null; 
            }
            
            try {
                XmlNodeList NodesList = doc.SelectNodes(xmlPath);
                if (NodesList.Count > 0)
                {
                    for (int i = 0; i < NodesList.Count; i++)
                    {
                        dReturn.Add(doc.SelectNodes(xmlPath)[i].InnerText, doc.SelectNodes(xmlPath+"/../color")[i].InnerText + "<br/>" + doc.SelectNodes(xmlPath+"/../url")[i].InnerText);
                    }
                } else {
                    errorMessage = "There is no available parameters";
                }
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return dReturn;
        }

        /// <summary>
        /// Returns all builds numbers by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>List<string> with all builds numbers by specified job name</returns>
        public List<string> GetBuildsByJobName(string jobName)
        {
            List<string> lReturn = new List<string>();

            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/*/build/number";      // getting value of "number" 
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                XmlNodeList NodesList = doc.SelectNodes(ValueXmlPath);
                if (NodesList.Count > 0)
                {
                    for (int i = 0; i < NodesList.Count; i++)
                    {
                        // The XPath is evaluated again on each pass. The node order matches
                        // NodesList, so the result is the same as NodesList[i].
                        lReturn.Add(doc.SelectNodes(ValueXmlPath)[i].InnerText);
                    }
                } else 
                { 
                    errorMessage = "There is no available parameters"; 
                }
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return lReturn;
        }
        
        /// <summary>
        /// Returns last build number by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>String with last build number for specified job name</returns>
        public string GetLastBuildNumberByJobName(string jobName)
        {
            string sReturn = string.Empty;
            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastBuild/number";
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }

            if (String.IsNullOrEmpty(xmlUrl)) {
                return null; 
            }

            try {
                // When the job has no last build, SelectSingleNode returns null and InnerText
                // throws. The exception is caught, and the method returns an empty string with
                // errorMessage set. A null return instead means the page failed to load.
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                sReturn = node.InnerText;
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return sReturn;
        }
        
        /// <summary>
        /// Returns last build number and build url by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>Dictionary<BuildNumber,BuildUrl> with last build number and url for specified job name</returns>
        public Dictionary<string,string> GetLastBuildNumberAndUrlByJobName(string jobName)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();

            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastBuild";
            string BuildNumber = string.Empty;
            string BuildUrl = string.Empty;
            string BuilPath = string.Empty;
            errorMessage = string.Empty;
            XmlNode node;
            Exception exp;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success

            // Number and URL are read in separate try blocks, so a missing number still leaves the
            // URL to be read, and the other way round.
            BuilPath = ValueXmlPath+"/number";
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildNumber = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            BuilPath = ValueXmlPath+"/url";
            if (string.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildUrl = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            this.Close();
            // The dictionary always holds exactly one entry, keyed by the build number. If the
            // number could not be read, the key is the empty string.
            dReturn.Add(BuildNumber, BuildUrl);
            return dReturn;
        }
        
        /// <summary>
        /// Returns last completed build number by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>String with last completed build number for specified job name</returns>
        public string GetLastCompletedBuildNumberByJobName(string jobName)
        {
            string sReturn = string.Empty;
            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastCompletedBuild/number";
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                sReturn = node.InnerText;
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return sReturn;
        }
        /// <summary>
        /// Returns last completed build number and build url by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>Dictionary<BuildNumber,BuildUrl> with last completed build number and url for specified job name</returns>
        public Dictionary<string,string> GetLastCompletedBuildNumberAndUrlByJobName(string jobName)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();

            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastCompletedBuild";
            string BuildNumber = string.Empty;
            string BuildUrl = string.Empty;
            string BuilPath = string.Empty;
            errorMessage = string.Empty;
            XmlNode node;
            Exception exp;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success

            BuilPath = ValueXmlPath+"/number";
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildNumber = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            BuilPath = ValueXmlPath+"/url";
            if (string.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildUrl = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            this.Close();
            dReturn.Add(BuildNumber, BuildUrl);
            return dReturn;
        }
        
        /// <summary>
        /// Returns last successful build number by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>String with last successful build number for specified job name</returns>
        public string GetLastSuccessfulBuildNumberByJobName(string jobName)
        {
            string sReturn = string.Empty;
            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastSuccessfulBuild/number";
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                sReturn = node.InnerText;
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return sReturn;
        }
        
        /// <summary>
        /// Returns last successful build number and build url by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>Dictionary<BuildNumber,BuildUrl> with last successful build number and url for specified job name</returns>
        public Dictionary<string,string> GetLastSuccessfulBuildNumberAndUrlByJobName(string jobName)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();

            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastSuccessfulBuild";
            string BuildNumber = string.Empty;
            string BuildUrl = string.Empty;
            string BuilPath = string.Empty;
            errorMessage = string.Empty;
            XmlNode node;
            Exception exp;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success

            BuilPath = ValueXmlPath+"/number";
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildNumber = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            BuilPath = ValueXmlPath+"/url";
            if (string.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildUrl = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            this.Close();
            dReturn.Add(BuildNumber, BuildUrl);
            return dReturn;
        }
        
        /// <summary>
        /// Returns last unstable build number by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>String with last unstable build number for specified job name</returns>
        public string GetLastUnstableBuildNumberByJobName(string jobName)
        {
            string sReturn = string.Empty;
            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastUnstableBuild/number";
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                sReturn = node.InnerText;
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return sReturn;
        }
        
        /// <summary>
        /// Returns last unstable build number and build url by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>Dictionary<BuildNumber,BuildUrl> with last unstable build number and url for specified job name</returns>
        public Dictionary<string,string> GetLastUnstableBuildNumberAndUrlByJobName(string jobName)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();

            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastUnstableBuild";
            string BuildNumber = string.Empty;
            string BuildUrl = string.Empty;
            string BuilPath = string.Empty;
            errorMessage = string.Empty;
            XmlNode node;
            Exception exp;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success

            BuilPath = ValueXmlPath+"/number";
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildNumber = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            BuilPath = ValueXmlPath+"/url";
            if (string.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildUrl = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            this.Close();
            dReturn.Add(BuildNumber, BuildUrl);
            return dReturn;
        }
        
        /// <summary>
        /// Returns last unsuccessful build number by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>String with last unsuccessful build number for specified job name</returns>
        public string GetLastUnsuccessBuildNumberByJobName(string jobName)
        {
            string sReturn = string.Empty;
            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastUnsuccessfulBuild/number";
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                sReturn = node.InnerText;
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return sReturn;
        }
        
        /// <summary>
        /// Returns last unsuccessful build number and build url by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>Dictionary<BuildNumber,BuildUrl> with last unsuccessful build number and url for specified job name</returns>
        public Dictionary<string,string> GetLastUnsuccessBuildNumberAndUrlByJobName(string jobName)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();

            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastUnsuccessfulBuild";
            string BuildNumber = string.Empty;
            string BuildUrl = string.Empty;
            string BuilPath = string.Empty;
            errorMessage = string.Empty;
            XmlNode node;
            Exception exp;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success

            BuilPath = ValueXmlPath+"/number";
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildNumber = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            BuilPath = ValueXmlPath+"/url";
            if (string.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildUrl = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            this.Close();
            dReturn.Add(BuildNumber, BuildUrl);
            return dReturn;
        }

        /// <summary>
        /// Returns last failed build number by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>String with last failed build number for specified job name</returns>
        public string GetLastFailedBuildNumberByJobName(string jobName)
        {
            string sReturn = string.Empty;
            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastFailedBuild/number";
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                sReturn = node.InnerText;
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return sReturn;
        }

        /// <summary>
        /// Returns next build number by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>String with next build number for specified job name</returns>
        public string GetNextBuildNumberByJobName(string jobName)
        {
            string sReturn = string.Empty;
            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/*/nextBuildNumber";
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                sReturn = node.InnerText;
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return sReturn;
        }
        
        /// <summary>
        /// Returns build resul - based on job name and build number
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <param name="buildNumber">Build number</param> 
        /// <returns>String with build result for specified job name</returns>
        public string GetBuildResult(string jobName, string buildNumber)
        {
            string sReturn = string.Empty;
            string xmlUrl = jenkinsPath + "job/" + jobName + "/" + buildNumber + apiXmlPath;
            // This path is relative, but it is evaluated from the document node, so it still
            // reaches the root element freeStyleBuild.
            string ValueXmlPath = @"freeStyleBuild/result";
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                sReturn = node.InnerText;
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return sReturn;
        }
        
        /// <summary>
        /// Returns true if build is still building - If buildNumber is empty, then holds on last build number for specifiend job
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <param name="buildNumber">Build number, can be empty</param>
        /// <returns>True if build is building</returns>
        public bool IsBuilding(string jobName, string buildNumber)
        {
            bool blReturn = false;
            
            // An empty build number means the newest build of the job is checked.
            if (string.IsNullOrEmpty(buildNumber)) {
                buildNumber = GetLastBuildNumberByJobName(jobName);
            }

            // The method answers true by default, so a load failure or a missing node reads as
            // "still building". StartJob relies on this to keep waiting instead of reading a
            // result too early.
            blReturn = true;
            string xmlUrl = jenkinsPath + "job/" + jobName + "/" + buildNumber + apiXmlPath;
            string ValueXmlPath = @"freeStyleBuild/building";
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return true; 
            } // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return true; 
            }              
            try {
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                // Compared without case, so both "true" and "True" count as building.
                if (node.InnerText.ToLower() == @"true")
                {
                    blReturn = true;
                }
                else {
                    blReturn = false;
                }
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return blReturn;
        }

        /// <summary>
        /// Return true if job is disabled
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>True if job is disabled</returns>
        public bool IsJobDisabled(string jobName)
        {
            bool blReturn = false;
            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/disabled";
            errorMessage = string.Empty;

            // Unlike IsBuilding, a load failure here reads as "not disabled".
            if (!this.Open(xmlUrl)) { 
                return false; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return false; 
            }

            try {
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                if (node.InnerText.ToLower() == @"true")
                {
                    blReturn = true;
                }
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return blReturn;
        }
        
        /// <summary>
        /// Returns the name of the node the build was built on
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <param name="buildNumber">Build number</param>
        /// <returns>String with the node name of the build</returns>
        public string GetBuildOn(string jobName, string buildNumber)
        {
            string sReturn = string.Empty;
            string xmlUrl = jenkinsPath + "job/" + jobName + "/" + buildNumber + apiXmlPath;
            string ValueXmlPath = @"freeStyleBuild/builtOn";
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                XmlNode node = doc.SelectSingleNode(ValueXmlPath);
                sReturn = node.InnerText;
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();
            return sReturn;
        }

        /// <summary>
        /// Returns failed build number and build url by specified job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <returns>Dictionary<BuildNumber,BuildUrl>with failed build number and url for specified job name</returns>
        public Dictionary<string,string> GetFailedBuildNumberAndUrlByJobName(string jobName)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();

            string xmlUrl = jenkinsPath + "job/" + jobName + apiXmlPath;
            string ValueXmlPath = @"/freeStyleProject/lastFailedBuild";
            string BuildNumber = string.Empty;
            string BuildUrl = string.Empty;
            string BuilPath = string.Empty;
            errorMessage = string.Empty;
            XmlNode node;
            Exception exp;

            if (!this.Open(xmlUrl)) { 
                return null;
            }  // if not success

            BuilPath = ValueXmlPath+"/number";
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildNumber = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            BuilPath = ValueXmlPath+"/url";
            if (string.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }
            
            try {
                node = doc.SelectSingleNode(BuilPath);
                BuildUrl = node.InnerText;
            } catch (System.Exception excp) {
                exp = excp;
                errorMessage = exp.Message;
            }

            this.Close();
            dReturn.Add(BuildNumber, BuildUrl);
            return dReturn;
        }

        /// <summary>
        /// Returns nodes name by specified label name
        /// </summary>
        /// <param name="labelName">Label name</param>
        /// <returns>List<string> with all nodes names with specified label name</returns>
        public List<string> GetNodesByLabel(string labelName)
        {
            List<string> lReturn = new List<string>();
            // Label pages live under "label/", not "job/".
            string xmlUrl = jenkinsPath + "label/" + labelName + apiXmlPath;
            string ValueXmlPath = @"/label/assignedNodes/node/name";             // getting value of "name" 
            errorMessage = string.Empty;

            if (!this.Open(xmlUrl)) { 
                return null; 
            }  // if not success
            if (String.IsNullOrEmpty(xmlUrl)) { 
                return null; 
            }

            try {
                XmlNodeList NodesList = null;
                NodesList = doc.SelectNodes(ValueXmlPath);
                if (NodesList.Count > 0) {
                    for (int i = 0; i < NodesList.Count; i++)
                        {
                            // Node names are returned in document order, and duplicates are kept.
                            lReturn.Add(doc.SelectNodes(ValueXmlPath)[i].InnerText);
                        }
                } else {
                    errorMessage = "There is no available data for your search.Please check name and number of  build and job.";
                }
            } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }           
            this.Close();      
            return lReturn;      
        }

        /// <summary>
        /// Returns all nodes by specified label name and its total number of executors
        /// </summary>
        /// <param name="labelName">Label name</param>
        /// <returns>Dictionary<NodeName, Number of executors> with all nodes by label name and its total number of executors</returns>
        public Dictionary<string, string> GetSlavesByLabel(string labelName)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();         
            List<string> lNodes = new List<string>();
            string xmlUrl = string.Empty;
            errorMessage = string.Empty;

            lNodes = GetNodesByLabel(labelName);
            XmlNode node;
            // Each node's computer page is loaded in turn, and each load replaces doc.
            foreach ( string sNodeName in lNodes ?? new List<string>() ) {
                xmlUrl = jenkinsPath + "computer/"+ sNodeName + "/api/xml";
                if (!string.IsNullOrEmpty(xmlUrl)) {
                    if (this.Open(xmlUrl)) {
                        // Only the first executor's running build number is read. An idle executor
                        // has no executable element.
                        node = doc.SelectSingleNode(@"/computer/executor/executable/number");
                        // A node name that appears twice is recorded only once, with the value
                        // from its first page.
                        if (node != null && !dReturn.ContainsKey(sNodeName)) { 
                            dReturn.Add(sNodeName, node.InnerText);
                        }                        
                    }
                }
            }
            this.Close();      
            return dReturn;
        }

        /// <summary>
        /// Returns value based on xml path - General method that can be used with any get methods
        /// </summary>
        /// <param name="xmlPath">Xml path</param>
        /// <returns>String value for specified xml path</returns>
        private string GetValue(string xmlPath)
        {
            XmlNode node;
            string sReturn = "";
            
            if (!string.IsNullOrEmpty(xmlPath))                
            {       
                try {
                    // "/value" is always appended, so the callers pass the path of the parent
                    // element.
                    node = doc.SelectSingleNode(xmlPath+"/value");
                    sReturn = node.InnerText;                
                } catch (System.Exception) {}
            }            

            return sReturn;
        }

        /// <summary>
        /// Returns List of values based on xml path - General method that can be used with any  methods
        /// </summary>
        /// <param name="xmlPath">Xml path</param>
        /// <returns>List<string> with all values for specified xml path</returns>
        private List<string> GetValues(string xmlPath)
        {
            List<string> lReturn = new List<string>();

            if (!string.IsNullOrEmpty(xmlPath))                
            {       
                try {
                    XmlNodeList NodesList = null;
                    // Errors are swallowed, and an empty list is returned both for "nothing found"
                    // and for a failed query.
                    NodesList = doc.SelectNodes(xmlPath+"/value");
                    
                    if (NodesList.Count > 0)
                    {
                        for (int i = 0; i < NodesList.Count; i++)
                        {
                            lReturn.Add (doc.SelectNodes(xmlPath+"/value")[i].InnerText);
                        }
                    }              
                } catch (System.Exception) {}
            }

            return lReturn;
        }

        /// <summary>
        /// Returns two strings in Dicti<string,string> based on specified xml paths
        /// </summary>
        /// <param name="xmlPath1">Xml path for dictionary Key</param>
        /// <param name="xmlPath2">Xml path for dictionary Value</param>
        /// <returns>Dictionary<string,string> with all values for specified xml paths</returns>
        private Dictionary<string, string>  GetTwoValues(string xmlPath1, string xmlPath2)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();

            string sString1 = string.Empty;
            string sString2 = string.Empty;

            if (!string.IsNullOrEmpty(xmlPath1))                
            {       
                try {
                    XmlNodeList NodesList = null;

                    NodesList = doc.SelectNodes(xmlPath1+"/value");
                    if (NodesList.Count > 0)
                    {
                        for (int i = 0; i < NodesList.Count; i++)
                        {
                            // Each row has its own try block, so a missing value at index i, or a
                            // repeated key, skips only that row and keeps the others.
                            try {
                                sString1 = doc.SelectNodes(xmlPath1+"/value")[i].InnerText;
                                sString2 = doc.SelectNodes(xmlPath2+"/value")[i].InnerText;
                                if ( string.IsNullOrEmpty(sString2) ) {
                                    sString2 = "";
                                }
                                // Rows with an empty key are dropped, while an empty value is kept
                                // as "".
                                if ( !string.IsNullOrEmpty(sString1) ) {
                                    dReturn.Add (sString1, sString2);
                                }
                            }
                            catch (System.Exception) {}
                        }
                    }              
                } catch (System.Exception exp) {
                    // Only a failure outside the per-row loop returns null, and only here is
                    // errorMessage set.
                    errorMessage = exp.Message;
                    return null;
                }
            }

            return dReturn;
        }

        /// <summary>
        /// Converts string value to readable value
        /// </summary>
        /// <param name="currentStatus">Value status</param>
        /// <returns>Readable status</returns>
        public static string ConvertBuildStatusToString (string currentStatus)
        {
            // Any status not listed below maps to an empty string. A null status throws when
            // ToLower is called.
            string result = string.Empty;
            // Each test is an independent if, not an else-if. The statuses are distinct strings,
            // so at most one of them matches.
            if ( currentStatus.ToLower() == "blue" ) {
                result = @"<img width='20' height='20' src='/log/images/green.png'>";
            }
            if ( currentStatus.ToLower() == "yellow" ) {
                result = @"<img width='20' height='20' src='/log/images/yellow.png'>";
            }
            // The "_anime" suffix marks a state that is in progress. Running blue and yellow
            // states both show the same icon.
            if ( currentStatus.ToLower() == "blue_anime" || currentStatus.ToLower() == "yellow_anime" ) {
                result = @"<img width='20' height='20' src='/log/images/blue.png'>";
            }
            if ( currentStatus.ToLower() == "red_anime" || currentStatus.ToLower() == "red" ) {
                result = @"<img width='20' height='20' src='/log/images/red.png'>";
            }
            if ( currentStatus.ToLower() == "disabled" ) {
                result = @"<img width='20' height='20' src='/log/images/disabled.png'>";
            }
            if ( currentStatus.ToLower() == "disabled_anime" ) {
                result = @"<img width='20' height='20' src='/log/images/disabled.png'>";
            }
            if ( currentStatus.ToLower() == "aborted" || currentStatus.ToLower() == "aborted_anime" ) {
                result = @"<img width='20' height='20' src='/log/images/aborted.png'>";
            }
            if ( currentStatus.ToLower() == "notbuilt" || currentStatus.ToLower() == "notbuilt_anime" ) {
                result = @"<img width='20' height='20' src='/log/images/noconnection.png'>";
            }
            if ( currentStatus.ToLower() == "grey" ) {
                result = @"<img width='20' height='20' src='/log/images/grey.png'>";
            }
            return result;
        }

        /// <summary>
        /// Gets Jenkins job log by specified Jenkins job name and build number
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <param name="buildNumber">Build number</param>
        /// <returns>String with job log</returns>
        public string GetConsoleLog(string jobName, string buildNumber)
        {
            string sReturn = string.Empty;
            // An empty job name returns "" without any request being made.
            if (string.IsNullOrEmpty(jobName)) {
                return "";
            }

            if (string.IsNullOrEmpty(buildNumber)) {
                buildNumber = GetLastBuildNumberByJobName(jobName);
            }
            // When the newest build number cannot be found, the method returns "", so no URL with
            // an empty build segment is requested.
            if (string.IsNullOrEmpty(buildNumber)) {
                return "";
            }

            // consoleText is plain text, not XML, so it is read directly instead of going through
            // Open.
            string xmlUrl = jenkinsPath + "job/" + jobName + "/" + buildNumber + @"/consoleText";
            errorMessage = string.Empty;
            
            if (!string.IsNullOrEmpty(xmlUrl)) {
                try {
                    // The credential's Domain is passed along here as well. The other requests use
                    // only the user name and password.
                    sReturn = Misc.ReadTextFromWeb(xmlUrl, networkCredential.UserName, networkCredential.Password, ref errorMessage, networkCredential.Domain);
                } catch (Exception exp) {
                    errorMessage = exp.Message;
                }
            }

            return sReturn;
        }

        /// <summary>
        /// Gets Jenkins matrix job URL by specified Jenkins job name
        /// </summary>
        /// <param name="jobName">Job name</param>
        /// <param name="buildNumber">Build number</param>
        /// <returns>Dictionary<ConfigurationUrl, Status> with matrix runs</returns>
        public Dictionary<string, string>  GetMatrixUrl(string jobName, string buildNumber)
        {
            Dictionary<string, string> dReturn = new Dictionary<string, string>();
            string xmlUrl = jenkinsPath + "job/" + jobName + "/" + buildNumber + apiXmlPath;       
            string xmlPath = @"/matrixBuild/runs/build";
            string result = string.Empty;
            string buildStatus = string.Empty;
            string buildNumberMatrix = string.Empty;
            string configUrlMatrix = string.Empty;

            errorMessage = string.Empty;
            XmlDocument doc11 = new XmlDocument();

            if (!this.Open(xmlUrl))           
            { 
                return null; 
            }

            if (String.IsNullOrEmpty(xmlUrl))
            {
                return null; 
            }

            try {
              // Run numbers, URLs and results are taken from the same list of run elements and
              // paired by index i.
              XmlNodeList NodesList = doc.SelectNodes(xmlPath+"/number");

                if (NodesList.Count > 0)
                {
                    // A copy, since Close empties doc before each run's page is loaded.
                    doc11 = (XmlDocument)doc.CloneNode(true);

                    for (int i = 0; i < NodesList.Count; i++)
                    {
                        configUrlMatrix = doc11.SelectNodes(xmlPath+"/url")[i].InnerText;
                        buildNumberMatrix = doc11.SelectNodes(xmlPath+"/number")[i].InnerText;
                        // Each run's own API page is requested through its absolute URL, so
                        // jenkinsPath is not prefixed here.
                        xmlUrl = configUrlMatrix + apiXmlPath;
                        this.Close();
                        // One run that fails to load makes the whole call return null, and the
                        // runs collected so far are discarded.
                        if (!this.Open(xmlUrl))
                        {
                            return null;
                        }

                        buildStatus = doc11.SelectNodes(xmlPath+@"/result")[i].InnerText;
                        // A run with no result yet, or one that never ran, gets placeholder text
                        // instead of an icon.
                        if ( string.IsNullOrEmpty(buildStatus) ) {
                            buildStatus = "Building... or Did not run";
                        }
                        else 
                        {
                            buildStatus = ConvertBuildStatusToString(buildStatus);
                        }
                        // The key is the run URL, which differs for each configuration, so Add
                        // does not collide in normal output.
                        dReturn.Add(configUrlMatrix, buildStatus);
                    }
                } else {
                    errorMessage = "There are no available matrix jobs for submitted job name or build number";
                }
                } catch (System.Exception exp)
            {
                errorMessage = exp.Message;
            }
            this.Close();
            return dReturn;
        }
    }
}
