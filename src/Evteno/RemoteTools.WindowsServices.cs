/*
 * Controls Windows services on a machine reached through a WMI ManagementScope. It lists services
 * by a name fragment, starts, stops, pauses, resumes and deletes a service, changes its start
 * mode, and switches a load-balancing node through WmiMonitor. Each action method normalizes the
 * service name with SetStringProperty, builds a Win32_Service object path from it, calls the
 * matching WMI method and reads its ReturnValue, where 0 means the request was accepted. Start,
 * stop, pause and resume then poll GetServiceState, with a one-second pause between reads, until
 * the target state appears or the poll count reaches the timeout. SetService sends a status word
 * and a start type to these methods over the shared WMIConn.manScope, applying the status first
 * and the start type second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Web.Services.Description;

using Monitoring;

using Tools;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Prints every service whose Name or DisplayName contains svcName, ignoring case, and
        /// returns true once at least one matched. details is a list of field words separated by
        /// ';' or ','. When details is empty, each match prints its name, display name, state and
        /// start mode. Otherwise only the fields chosen by recognized words are printed. A service
        /// with a null or empty Name is skipped entirely.
        /// </summary>
        public static bool ServicesListInformation(string svcName, string details, ManagementScope manScope)
        {
            Program.logger.WriteInfo(" Reading service information for [" + svcName + "]. ");

            // Both inputs are normalized before the empty check below, so that check sees the
            // normalized value rather than the raw argument.
            svcName = SetStringProperty(svcName, true);
            details = SetStringProperty(details, true);

            Dictionary<string, string> keyValueResult = new Dictionary<string, string>();

            bool result = false;

            string objPath =  string.Format(@"Win32_Service.Name='{0}'",svcName);

            ObjectGetOptions objectGetOptions = new ObjectGetOptions();

            string serviceNameResult = string.Empty;
            string serviceDisplayName = string.Empty;
            string serviceState = string.Empty;
            string servicestartupType = string.Empty;

            bool getServiceCanStop = false;
            bool getServiceCanPauseAndContinue = false;
            bool getServiceCanShutdown = false;
            bool getServiceAcceptStop = false;
            bool getServiceDescription = false;
            bool getServicePath = false;

            // choice counts recognized detail words and gates the blank separator line. It and the
            // flags live outside the service loop and are never reset. Because details is the same
            // for every service, each match prints the same set of fields.
            int choice = 0;

            if (string.IsNullOrEmpty(svcName))
            {
                Program.logger.WriteLineRed(" FAIL ", false);
                Program.logger.WriteLineError("Service Name is null or empty.", 1);
                return false;
            }
            else
            {
                // Replacing "*" with empty text makes every service match, because every string
                // contains the empty string in the Contains test below.
                if (svcName == "*")
                { svcName = string.Empty; }

                using (ManagementObject service = new ManagementObject(manScope, new ManagementPath(objPath), objectGetOptions))
                {
                    ObjectQuery objectQuery = new ObjectQuery(@"SELECT * FROM Win32_Service");

                    // Create a ManagementObjectSearcher to find the query matches.
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(manScope, objectQuery);

                    ManagementObjectCollection serviceObject = searcher.Get();
                    Misc.Pause("2");

                    // Process the objects found during the search.
                    foreach (ManagementObject resObject in searcher.Get())
                    {
                        // Though you don't need to check for null values of the 
                        // properties obtained, in this application you can get null
                        // values because you are returning a collection of known
                        // properties but only operating system specific values.
                        // You need to check to make sure they are not null before
                        // using them.
                        if (resObject["Name"] != null && !string.IsNullOrEmpty(resObject["Name"].ToString()))
                        {
                            // These values are captured for the current service before the match
                            // test, so the prints further down always show the service being
                            // examined.
                            serviceNameResult = resObject["Name"].ToString();
                            serviceDisplayName = resObject["DisplayName"].ToString();
                            serviceState = resObject["State"].ToString();
                            servicestartupType = resObject["StartMode"].ToString();

                            char[] delimiterChars = { ';', ',' };

                            // Both sides are lowercased, so the match ignores case. For example,
                            // svcName "spool" matches Name "Spooler", and it also matches any
                            // service whose display name contains "spool".
                            if ((serviceNameResult.ToLower().Contains(svcName.ToLower())) || (serviceDisplayName.ToLower().Contains(svcName.ToLower())))
                            {
                                // The header is written only on the first match, so " SERVICE(S)
                                // FOUND " appears once however many services are listed.
                                if (!result)
                                {
                                    result = true;
                                    Program.logger.WriteLineGreen(" SERVICE(S) FOUND ", false);
                                }
                                if (!string.IsNullOrEmpty(details))
                                {
                                    // "desc;path" gives the tokens "desc" and "path". Each token
                                    // is lowercased and compared with the MSTools constants, and a
                                    // token matching none of them is ignored. Tokens are not
                                    // trimmed, so a space after a delimiter stays part of the next
                                    // token.
                                    string[] values = details.Split(delimiterChars);

                                    foreach (string value in values)
                                    {
                                        // Despite their names, the four get* flags only select
                                        // which line to print: the first selects the name, the
                                        // second the display name, the third the state and the
                                        // fourth the start mode. The description and the path
                                        // have flags of their own.
                                        if (value.ToLower() == MSTools.tStartType)
                                        {
                                            getServiceAcceptStop = true;
                                            choice = choice + 1;
                                        }
                                        if ((value.ToLower() == MSTools.tNameDisplay))
                                        {
                                            getServiceCanPauseAndContinue = true;
                                            choice = choice + 1;
                                        }
                                        if ((value.ToLower() == MSTools.tDescription) || (value.ToLower() == MSTools.tDesc))
                                        {
                                            getServiceDescription = true;
                                            choice = choice + 1;
                                        }
                                        if ((value.ToLower() == MSTools.tCmdLine) || (value.ToLower() == MSTools.tPath))
                                        {
                                            getServicePath = true;
                                            choice = choice + 1;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no details, the first four flags and choice 4 print
                                    // name, display name, state and start mode, and leave
                                    // description and path off. Name and state can only be printed
                                    // this way, because no detail word sets their flags.
                                    choice = 4;
                                    getServiceCanStop = true;

                                    getServiceCanPauseAndContinue = true;
                                    getServiceCanShutdown = true;
                                    getServiceAcceptStop = true;
                                }

                                // Each of these four lines prints only when its flag is set and
                                // the value is non-empty.
                                if (!string.IsNullOrEmpty(serviceNameResult) && (getServiceCanStop))
                                {
                                    Program.logger.WriteLineDim(" Service Name: \t\t\t\t\t" + serviceNameResult);
                                }
                                if (!string.IsNullOrEmpty(serviceDisplayName) && (getServiceCanPauseAndContinue))
                                {
                                    Program.logger.WriteLineDim(" Display Name: \t\t\t\t\t\t" + serviceDisplayName);
                                }
                                if (!string.IsNullOrEmpty(serviceState) && (getServiceCanShutdown))
                                {
                                    Program.logger.WriteLineDim(" Service: \t\t\t\t\t\t" + serviceState);
                                }
                                if (!string.IsNullOrEmpty(servicestartupType) && (getServiceAcceptStop))
                                {
                                    Program.logger.WriteLineDim(" Startup: \t\t\t\t\t\t" + servicestartupType);
                                }
                                // Description and path are concatenated straight from the WMI
                                // object. A null value adds nothing to the string, so only the
                                // label prints.
                                if (getServiceDescription)
                                {
                                    Program.logger.WriteLineDim(" Description: \t\t\t\t\t" + resObject["Description"]);
                                }
                                if (getServicePath)
                                {
                                    Program.logger.WriteLineDim(" Path: \t\t\t\t\t\t" + resObject["PathName"]);
                                }
                                // Adds a blank line after a service's block whenever any field was
                                // requested. This always happens on the no-details path, because
                                // choice is 4 there.
                                if (choice >= 1) { Program.logger.WriteLineDim(""); }
                            }
                        }
                    }
                }
            }

            // Reached both when the query returned no rows and when no row matched the name
            // fragment.
            if (!result)
            {
                Program.logger.WriteLineRed(" NOT FOUND ", false);
                Program.logger.WriteLineError("No services were found.", 1);
                return false;
            }

            return result;
        }

        /// <summary>
        /// Asks WMI to start the named service, then waits for its state to read as
        /// MSTools.tRunning. timeout is the largest number of state reads. When debug is false, the
        /// progress dots and result lines are not written. The method returns true when the start
        /// request returned 0, false for any other code, and false on any exception.
        /// </summary>
        public static bool StartService(string svcName, ManagementScope manScope, string timeout = "0", bool debug = true)
        {
            WMIConn.ValidAuthentication(true);

            if (debug) { Program.logger.WriteInfo(" Starting service [" + svcName + "]. "); }

            if (debug)
            {
                if (string.IsNullOrEmpty(svcName))
                {
                    Program.logger.WriteLineRed(" FAIL ", false);
                    Program.logger.WriteLineError("Service name cannot be null or empty.", 1);
                    return false;
                }
            }

            svcName = SetStringProperty(svcName, true);
            
            // Number of one-second polls to wait for the target state; 300 unless timeout is a
            // whole number.
            int controllerSleep = 300;

            // The conversion runs only when Misc.isNumber accepts the text; otherwise the default
            // of 300 stays.
            if(Misc.isNumber(timeout))
            {
                controllerSleep = Convert.ToInt32(timeout);
            }

            // Win32_Service is keyed by Name, so this path addresses one service by its short
            // name, not by its display name.
            string objPath = string.Format(@"Win32_Service.Name='{0}'", svcName);
            bool result = false;

            ObjectGetOptions objectGetOptions = new ObjectGetOptions();
            string sState = string.Empty;

            //create a new managementObject
            using (ManagementObject service = new ManagementObject(manScope, new ManagementPath(objPath), objectGetOptions))
            {
                //invoke a method
                try
                {
                    // StartService takes no in-parameters, so null is passed. The reply object
                    // carries the numeric ReturnValue read below.
                    ManagementBaseObject result1 = service.InvokeMethod("StartService", null, null);

                    if (Convert.ToInt32(result1["ReturnValue"]) == 0)
                    {
                        bool flag = false;
                        int counter = 0;

                        // counter is 1 before its first comparison. With timeout "3" and a service
                        // that never reaches running, the loop reads the state 3 times, pausing
                        // after each read, and then ends. With a count of 0 or 1, it reads the
                        // state once. The loop ends on the limit as well as on the state, and OK
                        // and true follow in either case.
                        while (!flag)
                        {
                            sState = GetServiceState(svcName, manScope);

                            counter = counter + 1;

                            if (counter >= controllerSleep)
                            { flag = true; }

                            if ((!string.IsNullOrEmpty(sState)) && (sState.ToLower() == MSTools.tRunning))
                            { flag = true; }
                            else
                            {
                                Misc.Pause("1");
                                if (debug) { Program.logger.Write("."); }
                            }
                        }

                        if (debug) { Program.logger.WriteLineGreen(" OK ", false); }
                        result = true;
                    }

                    // This check is a separate if that runs after the 0 branch. So 0 keeps result
                    // true, 10 (which the log treats as already running) gives a yellow warning
                    // and false, and any other non-zero code gives a red failure and false.
                    if (Convert.ToInt32(result1["ReturnValue"]) == 10)
                    {
                        if (debug) { Program.logger.WriteLineYellow("ACTION ALREADY RUNNING ", false); Program.logger.WriteLineWarning(""); }
                        result = false;
                    }
                    else
                    {
                        if (Convert.ToInt32(result1["ReturnValue"]) != 0)
                        {
                            if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Something unexpected happen. ", 1); }
                            result = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception whose trimmed, lowercased message is "generic failure", or
                    // whose hash code equals the fixed value, gets the short invoke-failure
                    // message. Any other exception logs its own message. Both paths return false.
                    if ((e.Message.ToLower().Trim() == "generic failure") || (e.GetHashCode() == 41149443))
                    {
                        if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Attempt to invoke action on service failed. ", 1); }
                        return false;
                    }

                    if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError(e.Message, 1); }
                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// Stops the named service and waits for its state to read as MSTools.tStopped. Unlike
        /// StartService, it first asks IsServiceCanStop and refuses early when the service reports
        /// that it cannot stop. The poll loop and timeout rules match StartService.
        /// </summary>
        public static bool StopService(string svcName, ManagementScope manScope, string timeout = "0", bool debug = true)
        {
            WMIConn.ValidAuthentication(true);

            if (debug) { Program.logger.WriteInfo(" Stopping service [" + svcName + "]."); }

            // This check runs regardless of debug; debug only controls whether the failure is
            // logged.
            if (string.IsNullOrEmpty(svcName))
            {
                if (debug) {Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service name cannot be null or empty.", 1);}
                return false;
            }

            svcName = SetStringProperty(svcName, true);

            string objPath = string.Format(@"Win32_Service.Name='{0}'",svcName);
            bool result = false;
            string sState = string.Empty;

            int controllerSleep = 300;
            
            // Conversion runs only when Misc.isNumber accepts the text, so a non-numeric timeout
            // keeps 300 polls.
            if(Misc.isNumber(timeout))
            {
                controllerSleep = Convert.ToInt32(timeout);
            }

            // The capability check is made before any WMI method is invoked. A service that
            // reports it cannot stop returns false with a yellow notice and is never sent a stop
            // request.
            if (!IsServiceCanStop(svcName, manScope))
            {
                if (debug){Program.logger.WriteLineYellow("SERVICE CANNOT BE STOPPED ", false); Program.logger.WriteLineWarning("");}
                return false;
            }

            ObjectGetOptions objectGetOptions = new ObjectGetOptions();

            //create a new managementObject
            using (ManagementObject service = new ManagementObject(manScope, new ManagementPath(objPath), objectGetOptions))
            {
                //invoke a method
                try
                {
                    ManagementBaseObject result1 = service.InvokeMethod("StopService", null, null);

                    // Set as soon as the call returns. Every branch below assigns it again, so
                    // this value alone never reaches the caller.
                    result = true;

                    if (Convert.ToInt32(result1["ReturnValue"]) == 0)
                    {
                        bool flag = false;
                        int counter = 0;

                        // Same loop as in StartService: it ends after controllerSleep reads or as
                        // soon as the state reads stopped, and it reports OK in both cases.
                        while (!flag)
                        {
                            sState = GetServiceState(svcName, manScope);

                            counter = counter + 1;

                            if (counter >= controllerSleep)
                            { flag = true; }

                            if ((!string.IsNullOrEmpty(sState)) && (sState.ToLower() == MSTools.tStopped))
                            { flag = true; }
                            else
                            {
                                Misc.Pause("1");
                                if (debug) { Program.logger.Write("."); }
                            }
                        }

                        if (debug) { Program.logger.WriteLineGreen(" OK ", false); }
                        result = true;
                    }
                    else
                    {
                        // A non-zero ReturnValue is a failure; for a service that reports it can
                        // stop, the code is logged with it.
                        if (!IsServiceCanStop(svcName, manScope))
                        {
                            if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service Cannot be stopped.", 1); }
                            result = false;
                        }
                        else
                        {
                            if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Controller Error Code: " + result1["ReturnValue"] + ".", 1); }
                            result = false;
                        }
                    }

                }
                catch (Exception e)
                {
                    // Here the generic-failure text is compared with MSTools.tGenericFailure. The
                    // failure message includes the service name.
                    if ((e.Message.ToLower().Trim() == MSTools.tGenericFailure) || (e.GetHashCode() == 41149443))
                    {
                        if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Attempt to invoke action on service '" + svcName + "' failed. ", 1); }
                        return false;
                    }

                    if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError(e.Message, 1); }

                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// Pauses the named service and waits for its state to read as MSTools.tPaused, after
        /// confirming through IsServiceCanPauseAndContinue that the service accepts pause. The
        /// timeout and polling rules match StartService.
        /// </summary>
        public static bool PauseService(string svcName, ManagementScope manScope, string timeout = "0", bool debug = true)
        {
            WMIConn.ValidAuthentication(true);

            if (debug) { Program.logger.WriteInfo(" Pausing service [" + svcName + "]. "); }

            if (string.IsNullOrEmpty(svcName))
            {
                if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service name cannot be null or empty.", 1);}
                return false;
            }

            svcName = SetStringProperty(svcName, true);

            string objPath = string.Format(@"Win32_Service.Name='{0}'",svcName);
            bool result = false; ;
            string sState = string.Empty;

            int controllerSleep = 300;
            
            if(Misc.isNumber(timeout))
            {
                controllerSleep = Convert.ToInt32(timeout);
            }

            // This refusal is logged even when debug is false, unlike most other messages here.
            if (!IsServiceCanPauseAndContinue(svcName, manScope))
            {
                Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service '" + svcName + "' does not allows pause/continue. ", 1);
                return false;
            }

            ObjectGetOptions objectGetOptions = new ObjectGetOptions();

            //create a new managementObject
            using (ManagementObject service = new ManagementObject(manScope, new ManagementPath(objPath), objectGetOptions))
            {
                //invoke a method
                try
                {
                    ManagementBaseObject result1 = service.InvokeMethod("PauseService", null, null);

                    result = true;

                    if (Convert.ToInt32(result1["ReturnValue"]) == 0)
                    {
                        bool flag = false;
                        int counter = 0;

                        while (!flag)
                        {
                            sState = GetServiceState(svcName, manScope);

                            counter = counter + 1;

                            if (counter >= controllerSleep)
                            { flag = true; }

                            if ((!string.IsNullOrEmpty(sState)) && (sState.ToLower() == MSTools.tPaused))
                            { flag = true; }
                            else
                            {
                                Misc.Pause("1");
                                if (debug) { Program.logger.Write("."); }
                            }
                        }

                        if (debug) { Program.logger.WriteLineGreen(" OK ", false); }
                        result = true;
                    }
                    else
                    {
                        // Every non-zero ReturnValue is reported with the same message about the
                        // service possibly being paused already; the code itself is not shown.
                        if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service might be already paused.", 1); }
                        result = false;
                    }

                }
                catch (Exception e)
                {
                    if ((e.Message.ToLower().Trim() == MSTools.TGenericFailure1) || (e.GetHashCode() == 41149443))
                    {
                        if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Attempt to invoke action on service failed. ", 1); }
                        return false;
                    }

                    if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError(e.Message, 1); }
                    
                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// Resumes a paused service and waits until its state reads as MSTools.tRunning, the same
        /// target as StartService. There is no capability check before the call. Messages in the
        /// catch block are logged whether or not debug is set.
        /// </summary>
        public static bool ResumeService(string svcName, ManagementScope manScope, string timeout = "0", bool debug = true)
        {
            WMIConn.ValidAuthentication(true);

            if (debug) 
            { 
                Program.logger.WriteInfo(" Resuming service [" + svcName + "].");

                if (string.IsNullOrEmpty(svcName))
                {
                    Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service name cannot be null or empty.", 1);
                    return false;
                }
            }

            svcName = SetStringProperty(svcName, true);

            string objPath = string.Format(@"Win32_Service.Name='{0}'",svcName);
            bool result = false;
            string sState = string.Empty;

            int controllerSleep = 300;
            
            if(Misc.isNumber(timeout))
            {
                controllerSleep = Convert.ToInt32(timeout);
            }

            ObjectGetOptions objectGetOptions = new ObjectGetOptions();

            //create a new managementObject
            using (ManagementObject service = new ManagementObject(manScope, new ManagementPath(objPath), objectGetOptions))
            {
                //invoke a method
                try
                {
                    ManagementBaseObject result1 = service.InvokeMethod("ResumeService", null, null);

                    result = true;

                    if (Convert.ToInt32(result1["ReturnValue"]) == 0)
                    {
                        bool flag = false;
                        int counter = 0;

                        while (!flag)
                        {
                            sState = GetServiceState(svcName, manScope);

                            counter = counter + 1;

                            if (counter >= controllerSleep)
                            { flag = true; }

                            if ((!string.IsNullOrEmpty(sState)) && (sState.ToLower() == MSTools.tRunning))
                            { flag = true; }
                            else
                            {
                                Misc.Pause("1");
                                if (debug) { Program.logger.Write("."); }
                            }
                        }

                        if (debug) { Program.logger.WriteLineGreen(" OK ", false); }
                        result = true;
                    }
                    else
                    {
                        // Every non-zero ReturnValue is reported with this one message, and the
                        // actual code is not shown.
                        if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service may be already resumed.", 1); }
                        result = false;
                    }

                }
                catch (Exception e)
                {
                    if ((e.Message.ToLower().Trim() == MSTools.TGenericFailure1) || (e.GetHashCode() == 41149443))
                    {
                        Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Attempt to invoke action on service failed due to invalid service name.", 1);
                        return false;
                    }

                    Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError(e.Message, 1);
                    
                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes the named service. First it confirms with IsServiceInstalled that the service
        /// exists and stops it, then it invokes the WMI Delete method. Returns true only when
        /// Delete returns 0. A service that is not installed returns false with a yellow notice.
        /// </summary>
        public static bool UninstallService(string svcName, ManagementScope manScope, bool debug = true)
        {
            WMIConn.ValidAuthentication(true);

            // Here the name is normalized before the empty check and before it is logged. In the
            // other action methods, logging comes before normalization.
            svcName = SetStringProperty(svcName, true);

            ObjectGetOptions objectGetOptions = new ObjectGetOptions();

            string objPath = string.Format(@"Win32_Service.Name='{0}'",svcName);

            bool result = false;

            if (debug) { Program.logger.WriteInfo(" Uninstalling service [" + svcName + "]."); }

            if (string.IsNullOrEmpty(svcName))
            {
                if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service name cannot be null or empty.", 1); }
                return false;
            }

            //create a new managementObject
            using (ManagementObject service = new ManagementObject(manScope, new ManagementPath(objPath), objectGetOptions))
            {
                //invoke a method
                try
                {
                    // The stop is run quietly with at most 10 polls, and its result is discarded.
                    // Delete is attempted whether or not the service reached the stopped state.
                    if (IsServiceInstalled(svcName, manScope))
                    { StopService(svcName, manScope, "10", false); }
                    else
                    {
                        if (debug) { Program.logger.WriteLineYellow(" NOT INSTALLED ", false); Program.logger.WriteLineWarning("Service [" + svcName + "] is not installed ?. "); }
                        return false;
                    }

                    ManagementBaseObject result1 = service.InvokeMethod("Delete", null, null);

                    //list of possible outcomes
                    //http://msdn.microsoft.com/en-us/library/aa384901%28VS.85%29.aspx
                    result = true;

                    // Any code other than 0 is reported as a generic failure, without the code.
                    if (Convert.ToInt32(result1["ReturnValue"]) == 0)
                    {
                        if(debug) { Program.logger.WriteLineGreen(" OK ", false); }
                        result = true;
                    }
                    else
                    {
                        if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Something unexpected happen. ", 1); }
                        result = false;
                    }

                }
                catch (Exception e)
                {
                    // A generic failure prints only a yellow FAIL and then falls through to return
                    // result. That value is still false when the throw came before the Delete
                    // reply was read. Any other exception returns false directly.
                    if ((e.Message.ToLower().Trim() == MSTools.TGenericFailure1) || (e.GetHashCode() == 41149443))
                    {
                        if (debug) { Program.logger.WriteLineYellow(" FAIL ", false);}
                    }
                    else
                    {
                        if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError(e.Message, 1); }
                        return false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Sets a service's start mode through the WMI ChangeStartMode method. The startupType text
        /// is passed unchanged as the StartMode argument. Both inputs must be non-empty. Returns
        /// true only on ReturnValue 0, and any other code is shown in the yellow error line.
        /// </summary>
        public static bool ChangeServiceStartupType(string svcName, string startupType, ManagementScope manScope, bool debug = true)
        {
            WMIConn.ValidAuthentication(true);

            if(debug){ Program.logger.WriteInfo(" Changing service '" + svcName + "' startup to '" + startupType + "'. "); }
         
            if (string.IsNullOrEmpty(svcName))
            {
                if(debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service name cannot be null or empty. ", 1);}
                return false;
            }

            if (string.IsNullOrEmpty(startupType))
            {
                if(debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service startup type cannot be null or empty.", 1); }
                return false;
            }

            startupType = SetStringProperty(startupType);
            svcName = SetStringProperty(svcName);

            string objPath = string.Format(@"Win32_Service.Name='{0}'",svcName);
            bool result = false;

            ObjectGetOptions objectGetOptions = new ObjectGetOptions();

            //create a new managementObject
            using (ManagementObject service = new ManagementObject(manScope, new ManagementPath(objPath), objectGetOptions))
            {
                //invoke a method
                try
                {
                    // The in-parameter object comes from the method's own definition, so the
                    // StartMode property exists before it is assigned.
                    ManagementBaseObject param = service.GetMethodParameters("ChangeStartMode");
                    param["StartMode"] = startupType;

                    ManagementBaseObject result1 = service.InvokeMethod("ChangeStartMode", param, null);

                    if (Convert.ToInt32(result1["ReturnValue"]) == 0)
                    {
                        if(debug) { Program.logger.WriteLineGreen(" OK ", false); }
                        result = true;
                    }
                    else
                    {
                        if (debug) { Program.logger.WriteLineYellow(" ERROR (" + result1["ReturnValue"] + ")", false); }
                        result = false;
                    }
                }
                catch (Exception e)
                {
                    if ((e.Message.ToLower().Trim() == "generic failure") || (e.GetHashCode() == 41149443))
                    {
                        if(debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Attempt to invoke action on service failed. ", 1); }
                        return false;
                    }

                    if (debug) { Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError(e.Message, 1); }

                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// Applies a status word and a start type to one service over the shared WMIConn.manScope.
        /// The status word is one of start, stop, continue, uninstall or pause. Returns false
        /// without any log when that scope is null. The status action runs first and the start-type
        /// change second. When both run, the start-type change overwrites result, so the returned
        /// value reflects only the last call.
        /// </summary>
        public static bool SetService(string serviceName, string status, string startupType, string timout = "0")
        {
            serviceName = SetStringProperty(serviceName, true);
            status = SetStringProperty(status);
            startupType = SetStringProperty(startupType);

            bool result = false;

            if (string.IsNullOrEmpty(serviceName))
            {
                Program.logger.WriteLineRed(" FAIL ", false); Program.logger.WriteLineError("Service Name is null or empty.", 1);
                return false;
            }

            if (WMIConn.manScope != null)
            {
                if (!string.IsNullOrEmpty(status))
                {
                    // Each status test is a separate if, and the lowercased status is compared
                    // with "start" or an MSTools constant. An unrecognized status runs nothing and
                    // leaves result false.
                    if (status.ToLower() == "start")
                    {
                        result = StartService(serviceName, WMIConn.manScope, timout, true);
                    }
                    if (status.ToLower() == MSTools.tStop)
                    {
                        result = StopService(serviceName, WMIConn.manScope, timout, true);
                    }
                    if (status.ToLower() == MSTools.tContinue)
                    {
                        result = ResumeService(serviceName, WMIConn.manScope, timout, true);
                    }
                    if (status.ToLower() == MSTools.tUninstall)
                    {
                        result = UninstallService(serviceName, WMIConn.manScope, true);
                    }
                    if (status.ToLower() == MSTools.tPause)
                    {
                        result = PauseService(serviceName, WMIConn.manScope, timout, true);
                    }
                }

                // The start type is changed only when status is not null and is not "uninstall".
                // For example, status "stop" with start type "disabled" stops the service and then
                // disables it, and returns the disable result even if the stop failed. An empty
                // status with a start type changes only the start mode.
                if ((!string.IsNullOrEmpty(startupType)) && (status != null) &&(status.ToLower() != "uninstall"))
                {
                    // "auto" and "automatic" both become MSTools.tAuto, so
                    // ChangeServiceStartupType always receives a single form for the automatic
                    // mode.
                    if ((startupType.ToLower() == MSTools.tAuto) || (startupType.ToLower() == MSTools.tAutomatic))
                    {
                        result = ChangeServiceStartupType(serviceName, MSTools.tAuto, WMIConn.manScope, true);
                    }
                    if (startupType.ToLower() == MSTools.tDisabled)
                    {
                        result = ChangeServiceStartupType(serviceName, MSTools.tDisabled, WMIConn.manScope, true);
                    }
                    if (startupType.ToLower() == MSTools.tManual)
                    {
                        result = ChangeServiceStartupType(serviceName, MSTools.tManual, WMIConn.manScope, true);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Switches a node of a load-balanced cluster through WmiMonitor, using the given
        /// credentials. remoteMachine and machineHostName identify the node. A status equal to
        /// MSTools.TDisable disables it, and any other text enables it.
        /// </summary>
        public static bool MSLB(string remoteMachine, string machineHostName, string status, string userName, string userPassword)
        {
            remoteMachine = SetStringProperty(remoteMachine);
            userName = SetStringProperty(userName, true);
            userPassword = SetStringProperty(userPassword, true);
            machineHostName = SetStringProperty(machineHostName, true);
            status = SetStringProperty(status);

            bool flag = false;
            bool result;

            WMIConn.ValidAuthentication(true);

            WmiMonitor newWmi = new WmiMonitor(userName, userPassword, "");

            //enable => True
            //disable => False
            if (status.ToLower() == MSTools.TDisable)
            {
                flag = false;
            }
            else
            {
                flag = true;
            }

            // The result comes only from SetNlbNodeState; the ValidAuthentication result above is
            // not checked. Its last argument asks for the stopped (suspended) state.
            result = newWmi.SetNlbNodeState(remoteMachine, machineHostName, !flag);

            return result;
        }
    }
}
