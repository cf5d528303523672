using System;
using System.Management;
using System.Collections.Generic;
using Evteno;

namespace Monitoring
{
    public class WmiMonitor
    {
        #region -- Private Fields --------------------------------------------

        private string _UserName;
        private string _Password;
        private string _Domain;

        #endregion

        #region -- Private Methods -------------------------------------------

        private string _ServerToMonitor;
        
        private string UserName
        {
            get { return this._UserName; }
            set { this._UserName = value; }
        }

        private string Password
        {
            get { return this._Password; }
            set { this._Password = value; }
        }

        private string Domain
        {
            get { return this._Domain; }
            set { this._Domain = value; }
        }

        private string ServerToMonitor
        {
            get { return this._ServerToMonitor; }
            set { this._ServerToMonitor = value; }
        }

        /// <summary>
        /// Stored credentials are used unless a user name and a password are both set and the
        /// target is a different machine. WMI does not accept explicit credentials for a local
        /// connection.
        /// </summary>
        private bool UseLocalStoredCredentials
        {
            get
            {
                return (( ( !string.IsNullOrEmpty(this.UserName) && ( !string.IsNullOrEmpty(this.Password)
                    && ( this.ServerToMonitor.ToUpper() != Environment.MachineName.ToUpper()) ) ) ? false : true));
            }
        }

        /// <summary>
        /// Builds new options on every read from the current ServerToMonitor, so ServerToMonitor
        /// must be set before the scope is created.
        /// </summary>
        private ConnectionOptions WmiServerConnection
        {
            get
            {
                ConnectionOptions options = new ConnectionOptions();

                if (this.UseLocalStoredCredentials)
                {
                    // Without explicit credentials, the call runs as the current process identity.
                    options.Impersonation = ImpersonationLevel.Impersonate;
                    options.Authentication = AuthenticationLevel.PacketPrivacy;
                }
                else
                {
                    options.Username = this.UserName;
                    options.Password = this.Password;
                    options.Authentication = AuthenticationLevel.PacketPrivacy;
                    // A domain account is authenticated against its own domain.
                    if (!string.IsNullOrEmpty(this.Domain))
                    {
                        options.Authority = "ntlmdomain:" + this.Domain;
                    }
                }

                ConnectionOptions options2 = options;
                return options2;
            }
        }

        /// <summary>
        /// Escapes backslashes before quotes. Doing it in the other order would double the
        /// backslash added in front of each quote.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        #endregion

        #region -- Constructors ----------------------------------------------

        public WmiMonitor() { }

        /// <param name="userName">
        /// Domain User account with Window Server Application View rights
        /// </param>
        /// <param name="passWord">
        /// Corresponding password.
        /// </param>
        /// <param name="domain">
        /// User's domain.
        /// </param>
        public WmiMonitor(string userName, string passWord,  string domain)
        {
            this.UserName = userName;
            this.Password = passWord;
            this.Domain = domain;
        }

        #endregion

        #region -- Public Methods --------------------------------------------

        #region *** Application Pool Methods ******************************

        /// <summary>
        /// Gets the Application Pool status for the specified server.
        /// </summary>
        public WmiMonitorResults GetApplicationPoolStatus(string applicationPoolName, string computer)
        {
            // Must be set before WmiServerConnection is read, because that choice depends on the
            // target machine.
            ServerToMonitor = computer;
            // Starts with StatusCode -1 and the not-found text. This stays as the result when the
            // query matches nothing or GetState does not return an integer.
            WmiMonitorResults wmiResult = new WmiMonitorResults() 
                { 
                    ServerName = computer.ToUpper(), 
                    ComponentName = applicationPoolName,  
                    StatusDisplayName = Environment.NewLine 
                        + "Error: Application Pool not found" + Environment.NewLine 
                        + "Manage it from IIS 7 Administraion tool as" + Environment.NewLine
                        + applicationPoolName + Environment.NewLine
                        + "could be misspelled.",
                    StatusCode = -1
                };
            try
            {
                ManagementScope managementScope = new ManagementScope(
                    string.Format(@"\\{0}\ROOT\WebAdministration", computer), WmiServerConnection);
                
                ObjectQuery query = new ObjectQuery(
                    string.Format("SELECT * FROM ApplicationPool WHERE Name='{0}'", EscapeWql(applicationPoolName)));
                
                ManagementObjectSearcher managementSearcher = new ManagementObjectSearcher(managementScope, query);
                
                foreach (ManagementObject item in managementSearcher.Get())
                {
                    int statusCode = -1;
                    if (int.TryParse(item.InvokeMethod("GetState", null).ToString(), out statusCode))
                    {
                        wmiResult.StatusCode = statusCode;
                        wmiResult.StatusDisplayName = GetFriendlyApplicationPoolState(statusCode);
                    }
                }
            }
            catch (ManagementException ex)
            {
                // -2 marks a WMI error and -3 any other failure. Callers can tell these apart from
                // -1 (not found) and from real states, which are 0 or higher.
                wmiResult.StatusCode = -2;
                wmiResult.StatusDisplayName = ex.Message;
                Program.logger.WriteLineRed("\n APPLICATION POOL NOT FOUND");
                Program.logger.WriteLineError(ex.Message, 1);
            }
            catch (Exception ex)
            {
                wmiResult.StatusCode = -3;
                wmiResult.StatusDisplayName = ex.Message;
                Program.logger.WriteLineRed("\n APPLICATION POOL ERROR");
                Program.logger.WriteLineError(ex.Message, 1);
            }
            return wmiResult;
        }
        #endregion

        #region *** Iis Website Methods ******************************

        /// <summary>
        /// Gets the IIS website status.
        /// </summary>
        public WmiMonitorResults GetWebSiteStatus(string WebSiteName, string computer)
        {
            ServerToMonitor = computer;
            WmiMonitorResults wmiResult = new WmiMonitorResults()
            {
                ServerName = computer.ToUpper(),
                ComponentName = WebSiteName,
                StatusDisplayName = Environment.NewLine
                    + "Error: IIS Website not found" + Environment.NewLine
                    + "Manage it from IIS 7 Administraion tool as" + Environment.NewLine
                    + WebSiteName + Environment.NewLine
                    + "could be misspelled.",
                StatusCode = -1
            };
            try
            {
                ManagementScope managementScope = new ManagementScope(
                    string.Format(@"\\{0}\ROOT\WebAdministration", computer), WmiServerConnection);

                ObjectQuery query = new ObjectQuery(
                    string.Format("SELECT * FROM Site WHERE Name='{0}'", EscapeWql(WebSiteName)));

                ManagementObjectSearcher managementSearcher = new ManagementObjectSearcher(managementScope, query);

                // Site states are mapped through the application pool table, so both kinds of
                // result use the same labels.
                foreach (ManagementObject item in managementSearcher.Get())
                {
                    int statusCode = -1;
                    if (int.TryParse(item.InvokeMethod("GetState", null).ToString(), out statusCode))
                    {
                        wmiResult.StatusCode = statusCode;
                        wmiResult.StatusDisplayName = GetFriendlyApplicationPoolState(statusCode);
                    }
                }
            }
            catch (ManagementException ex)
            {
                wmiResult.StatusCode = -2;
                wmiResult.StatusDisplayName = ex.Message;
                Program.logger.WriteLineRed("\n IIS WEBSITE NOT FOUND");
                Program.logger.WriteLineError(ex.Message, 1);
            }
            catch (Exception ex)
            {
                wmiResult.StatusCode = -3;
                wmiResult.StatusDisplayName = ex.Message;
                Program.logger.WriteLineRed("\n IIS WEBSITE ERROR");
                Program.logger.WriteLineError(ex.Message, 1);
            }
            return wmiResult;
        }
        #endregion

        #region **** NLB Methods ******************************************

        /// <summary>
        /// Returns null on failure, and an empty list when the query succeeds but finds no nodes.
        /// Callers need to check for both.
        /// </summary>
        public List<string> GetNLBComputers(string nlbServer)
        {
            ServerToMonitor = nlbServer;
            List<string> computerList = new List<string>();
            try
            {
                ManagementScope managementScope = new ManagementScope(
                    string.Format(@"\\{0}\ROOT\MicrosoftNLB", nlbServer), WmiServerConnection);

                ObjectQuery query = new ObjectQuery("SELECT * FROM MicrosoftNLB_Node");

                ManagementObjectSearcher managementSearcher = new ManagementObjectSearcher(managementScope, query);

                foreach (ManagementObject item in managementSearcher.Get())
                {
                    // This throws if a node has no ComputerName, and the catch below then returns
                    // null instead of a partial list.
                    computerList.Add(item["ComputerName"].ToString());
                }
            }
            catch (ManagementException ex)
            {
                Program.logger.WriteLineRed("\n ADAPTER NLB QUERY COULD NOT BE ACQUIRED");
                Program.logger.WriteLineError(ex.Message, 1);
                return null;
            }
            catch (Exception ex)
            {
                Program.logger.WriteLineRed("\n ADAPTER NLB QUERY ERROR");
                Program.logger.WriteLineError(ex.Message, 1);
                return null;
            }

            return computerList;
        }

        /// <summary>
        /// Returns true only when the requested change was invoked on at least one matching node. A
        /// node already in the target state also gives false.
        /// </summary>
        public bool SetNlbNodeState(string serverNode, string machineHostName, bool stateStopped)
        {
            ServerToMonitor = serverNode;
            bool resultFailed = false;
            string strState = string.Empty;

            try
            {
                if (stateStopped)
                {
                    strState = "Suspending";
                }
                else
                {
                    strState = "Starting";
                }

                Program.logger.WriteInfo("\n  " + strState + " NLB Node " + machineHostName + " at ");

                ManagementScope managementScope = new ManagementScope(
                    string.Format(@"\\{0}\ROOT\MicrosoftNLB", serverNode), WmiServerConnection);

                ObjectQuery query = new ObjectQuery(
                    string.Format("SELECT * FROM MicrosoftNLB_Node WHERE ComputerName ='" + EscapeWql(machineHostName) + "'", serverNode));

                ManagementObjectSearcher managementSearcher = new ManagementObjectSearcher(managementScope, query);

                foreach (ManagementObject item in managementSearcher.Get())
                {
                    int statusCode = -1;
                    int result = 0;
                    string strStatus = string.Empty;
                    
                    // If StatusCode cannot be parsed, strStatus stays empty and matches none of
                    // the state checks, so no action is taken.
                    if (int.TryParse(item["StatusCode"].ToString(), out result))
                    {
                        strStatus = GetFriendlyNlbNodeStatusCode(result);
                    }
                    
                    if (stateStopped)
                    {
                        //confirm node isn't already suspended or converging
                        if (!(strStatus.ToUpper() == "SUSPENDED" || strStatus.ToUpper() == "CONVERGING"))
                        {
                            // Success here means only that SuspendNLB returned an integer. The
                            // value itself is not checked.
                            if (int.TryParse(item.InvokeMethod("SuspendNLB", null).ToString(), out statusCode))
                            {
                                resultFailed = true;
                                Program.logger.WriteLineGreen("\n  " + "  adapter nlb node stopped.");
                            }
                        }
                    }
                    else
                    {
                        // Only a node mapped to "Suspended" (code 1013) is restarted, because no
                        // code maps to "Stopped".
                        if (strStatus.ToUpper() == "SUSPENDED" || strStatus.ToUpper() == "STOPPED")
                        {
                            // A suspended node takes no other control call until ResumeNLB. DrainStop
                            // then runs before StartNLB, and StartNLB is called only if both returned
                            // an integer.
                            if (int.TryParse(item.InvokeMethod("ResumeNLB", null).ToString(), out statusCode) && int.TryParse(item.InvokeMethod("DrainStop", null).ToString(), out statusCode))
                            {
                                if (int.TryParse(item.InvokeMethod("StartNLB", null).ToString(), out statusCode))
                                {
                                    resultFailed = true;
                                    Program.logger.WriteLineGreen("\n  " + " adapter nlb node started");
                                }
                            }
                        }
                    }
                }
            }
            catch (ManagementException ex)
            {
                Program.logger.WriteLineRed("\n ADAPTER NLB QUERY ERROR");
                Program.logger.WriteLineError(ex.Message, 1);
            }
            catch (Exception ex)
            {
                Program.logger.WriteLineRed("\n ADAPTER NLB QUERY ERROR");
                Program.logger.WriteLineError(ex.Message, 1);
            }
            // Exceptions are only logged, so a failure here also ends up returning false.
            if (!resultFailed)
            {
                Program.logger.WriteLineYellow("\n  " + " NLB Node state change could not be confirmed.");
            }
            return resultFailed;
        }

        /// <summary>
        /// Any code not listed, including an unparsed one, maps to "Unknown NLB Node Status". The
        /// callers compare these strings case-insensitively, so changing a label changes their
        /// behavior.
        /// </summary>
        private string GetFriendlyNlbNodeStatusCode(int statusCode)
        {
            string strStatusCode = string.Empty;
            switch (statusCode)
            {
                case 0:
                    strStatusCode = "Good";
                    break;
                case 1005:
                    strStatusCode = "Port Settings not found";
                    break;
                case 1006:
                    strStatusCode = "Port Settings Rule not registered";
                    break;
                case 1007:
                    strStatusCode = "Port Rule Exists";
                    break;
                case 1008:
                    strStatusCode = "Converged as Default";
                    break;
                case 1009:
                    strStatusCode = "Draining";
                    break;
                case 1013:
                    strStatusCode = "Suspended";
                    break;
                default:
                    strStatusCode = "Unknown NLB Node Status";
                    break;
            }

            return strStatusCode;
        }
        #endregion

        /// <summary>
        /// GetState gives 0 starting, 1 started, 2 stopping, 3 stopped and 4 unknown. Starting,
        /// running and stopped are wrapped in newlines for display and the others are not.
        /// Negative codes fall through to "Undefined State".
        /// </summary>
        private string GetFriendlyApplicationPoolState(int stateCode)
        {
            string strStateCode = string.Empty;
            switch (stateCode)
            {
                case 0: strStateCode = "\n Starting \n";
                    break;
                case 1: strStateCode = "\n Running \n";
                    break;
                case 2: strStateCode = "Stopping";
                    break;
                case 3: strStateCode = "\n Stopped \n";
                    break;
                case 4: strStateCode = "Unknown";
                    break;
                default: strStateCode = "Undefined State";
                    break;
            }
            return strStateCode;
        }

        #endregion
    }

    /// <summary>
    /// StatusCode holds either a WMI state (0 or higher) or a negative marker set by WmiMonitor: -1
    /// not found, -2 WMI error, -3 other error.
    /// </summary>
    public class WmiMonitorResults
    {
        private string _ServerName;
        private string _ComponentName;
        private int _StatusCode;
        private string _StatusDisplayName;
		

		public string ServerName
		{
			get { return _ServerName; }
			set { _ServerName = value; }
		}
	
		public string ComponentName
		{
			get { return _ComponentName; }
			set { _ComponentName = value; }
		}
	
		public int StatusCode
		{
			get { return _StatusCode; }
			set { _StatusCode = value; }
		}
	
		public string StatusDisplayName
		{
			get { return _StatusDisplayName; }
			set { _StatusDisplayName = value; }
		}
	}
}
