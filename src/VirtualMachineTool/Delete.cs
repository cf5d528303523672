/*
 * Deletes a virtual machine by name through the vSphere API. VM connects with AppUtil using
 * connectionSettings, and doDelete finds the machine, starts its destroy task and waits for the
 * task to end. VM then disconnects and returns the outcome. The VM name, debug flag and connection
 * live in static fields that VM sets before doDelete reads them, so connectionSettings has to be
 * assigned first.
 */
using System;
using AppUtil;
using VimApi;
using System.Security.Cryptography;

namespace VirtualMachineTool
{
    /// <summary>
    /// This program will perform select VM operations.  
    /// </summary>

    public class Delete
    {
        public static string[] connectionSettings = null;
        static string _vmname = "";
        static AppUtil.AppUtil cb = null;
        /// <summary>
        /// When false, nothing is logged and only the returned bool reports a failure.
        /// </summary>
        static bool _debug = true;

        static bool doDelete()
        {
            String VMName = _vmname;

            ManagedObjectReference vmmor;
            try
            {
                // A null result means no machine of that name was found, which ends the call with
                // false before any task starts.
                vmmor = cb.getServiceUtil().GetDecendentMoRef(null,a.lnr, VMName);
                if (vmmor == null)
                {
                    if (_debug) { Evteno.Program.logger.WriteLineRed(a.គᜡ, false); Evteno.Program.logger.WriteLineError(a.ងᜡ); }
                    return false;
                }
                ManagedObjectReference Destory_Task =
             cb.getConnection()._service.Destroy_Task(vmmor);
                // If Destroy_Task gives no task reference, the wait is skipped and the method
                // returns true.
                if (Destory_Task != null)
                {
                    // Blocks until the task state reaches success or error; result holds the two
                    // requested property values in order, read below as the state and the fault.
                    Object[] result = cb.getServiceUtil().WaitForValues(
                    Destory_Task, new string[] { a.ឆᜡ, a.ឈᜡ },
                    new string[] { a.ដᜡ},
                    new Object[][] { new Object[] { TaskInfoState.success,
                  TaskInfoState.error } });                    
                    if (!result[0].Equals(TaskInfoState.success))
                    {
                        // Task failed for some reason
                        if (_debug)
                        {
                            Evteno.Program.logger.WriteLineRed(a.ឌᜡ, false);
                            // The fault is read only when both values came back and the second is
                            // set; otherwise a generic warning is logged.
                            if ((result.Length == 2) && (result[1] != null))
                            {
                                Evteno.Program.logger.WriteLineError(((LocalizedMethodFault)result[1]).localizedMessage);
                            }
                            else
                            {
                                Evteno.Program.logger.WriteLineWarning(a.ណᜡ);
                            }
                        }
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                if (_debug) { Evteno.Program.logger.WriteLineRed(a.lnt, false); Evteno.Program.logger.WriteLineError(e.Message); }
                return false;
            }
            return true; 
        }

        private static AppUtil.OptionSpec[] constructOptions()
        {
            OptionSpec[] options = new OptionSpec[1];
            options[0] = new OptionSpec(a.ធᜡ,
                                                a.បᜡ, 1, a.ពᜡ, null);
            return options;
        }

        public static bool VM(string vmname, bool debug = true)
        {
            _debug = debug;
            bool GoodToGo = false;
            cb = AppUtil.AppUtil.initialize(a.កᜡ, connectionSettings);
            _vmname = vmname;
            Boolean b = cb.connect();
            if (b == true)
            {
                GoodToGo = doDelete();
                cb.disConnect();
            }

            return GoodToGo;
        }
    }
}
