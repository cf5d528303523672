/*
 * Renames a virtual machine through the vSphere API. VM connects with AppUtil using
 * connectionSettings, and doRename looks the machine up by its current name, starts a rename task
 * with the new name and waits for it to finish. VM then disconnects. The current name, debug flag
 * and connection sit in static fields set by VM before doRename reads them, so connectionSettings
 * must be assigned before the first call.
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

    public class Rename
    {
        public static string[] connectionSettings = null;
        static string _vmname = "";
        static AppUtil.AppUtil cb = null;
        static bool _debug = true;

        /// <summary>
        /// Returns true only when the lookup succeeds and the task either reports success or yields
        /// no task reference; any exception is caught, logged when _debug is set, and turned into
        /// false.
        /// </summary>
        static bool doRename(String esxVmNewName)
        {
            String VMName = _vmname;

            ManagedObjectReference vmmor;
            try
            {
                vmmor = cb.getServiceUtil().GetDecendentMoRef(null, a.lxz, VMName);
                if (vmmor == null)
                {
                    if (_debug) { Evteno.Program.logger.WriteLineRed(a.lyb, false); Evteno.Program.logger.WriteLineError(a.lyd); }
                    return false;
                }
                // Destory_Task holds the task returned by Rename_Task, which receives the new name
                // unchanged.
                ManagedObjectReference Destory_Task =
             cb.getConnection()._service.Rename_Task(vmmor, esxVmNewName);
                if (Destory_Task != null)
                {
                    Object[] result = cb.getServiceUtil().WaitForValues(
                    Destory_Task, new string[] { a.lyf, a.lyh },
                    new string[] { a.lyj },
                    new Object[][] { new Object[] { TaskInfoState.success,
                  TaskInfoState.error } });
                   
                    // result[0] is the task state; anything but success, including error, counts
                    // as failure.
                    if (!result[0].Equals(TaskInfoState.success))
                    {
                        // Task failed for some reason
                        if (_debug)
                        {
                            Evteno.Program.logger.WriteLineRed(a.lyl, false);
                            if ((result.Length == 2) && (result[1] != null))
                            {
                                Evteno.Program.logger.WriteLineError(((LocalizedMethodFault)result[1]).localizedMessage);
                            }
                            else
                            {
                                Evteno.Program.logger.WriteLineWarning(a.lyn);
                            }
                        }
                        return false;
                    }                  
                }
            }
            catch (Exception e)
            {
                if (_debug) { Evteno.Program.logger.WriteLineRed(a.lyp, false); Evteno.Program.logger.WriteLineError(e.Message); }

                return false;
            }
            return true;
        }

        private static AppUtil.OptionSpec[] constructOptions()
        {
            OptionSpec[] options = new OptionSpec[1];
            options[0] = new OptionSpec(a.lyr,
                                                a.lyt, 1, a.lyv, null);
            return options;
        }

       

        public static bool VM(string vmname, string esxVmNewName, bool debug = true)
        {
            _debug = debug;
            bool GoodToGo = false;
            // cb is reinitialised on every call, so the connection from a previous call is
            // replaced.
            cb = AppUtil.AppUtil.initialize(a.lyx, connectionSettings);
            _vmname = vmname;
            Boolean b = cb.connect();
            if (b == true)
            {
                GoodToGo = doRename(esxVmNewName);
                cb.disConnect();
            }

            return GoodToGo;
        }
    }
}
