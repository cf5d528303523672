/*
 * Changes the power state of a named virtual machine through the vSphere API. Change checks that
 * connectionSettings is set, connects with AppUtil, stores the name and operation in static
 * fields, and calls DoPowerOps. DoPowerOps finds the machine, maps the operation string to one
 * vSphere call and, for calls that return a task, waits for it to end. Progress dots are written
 * when debug is on. DoPowerOps reads cb, _vmname and _powerOperation, so it depends on Change
 * having set them first.
 */
using System;
using AppUtil;
using VimApi;

namespace VirtualMachineTool
{
    /// <summary>
    /// This program will perform select VM operations.  
    /// </summary>

    public class VmPower
    {
        static AppUtil.AppUtil cb = null;
        static string _vmname = "";
        static string _powerOperation = "";
        public static string[] connectionSettings = null;

        public static bool Change(string vmname, string powerOperation, bool debug = true)
        {
            // This check runs before connecting: without settings the call fails at once and no
            // connection is made.
            if (connectionSettings == null)
            {
                if (debug) { Evteno.Program.logger.WriteLineRed(a.ᢢᜟ, false); Evteno.Program.logger.WriteLineError(a.ᢤᜟ); }
                return false;
            }
            bool GoodToGo = false;
            cb = AppUtil.AppUtil.initialize(a.ᢦᜟ, connectionSettings);
            _vmname = vmname;
            _powerOperation = powerOperation;
            Boolean b = cb.connect();
            if (b == true)
            {
                if (debug)
                {
                    Evteno.Program.logger.Write(".");
                }
                GoodToGo = DoPowerOps(debug);
                // Runs after DoPowerOps on every outcome once connect succeeded; DoPowerOps may
                // already have disconnected on its own paths.
                cb.disConnect();
            }

            return GoodToGo;
        }

        public static bool DoPowerOps(bool debug = true)
        {
            String VMName = _vmname;
            String PowerOperations = _powerOperation;//mandatory parameter

            ManagedObjectReference vmmor;
            Boolean softPowerOps = false;
            ManagedObjectReference taskmor = null; 
            try
            {
                vmmor = cb.getServiceUtil().GetDecendentMoRef(null,  a.ᢨᜟ, VMName);
                if (vmmor == null)
                {
                    if (debug) { cb.disConnect(); Evteno.Program.logger.WriteLineRed(a.ᢪᜟ, false); Evteno.Program.logger.WriteLineError(a.ldx); }
                    return false;
                }
                if (debug)
                {
                    Evteno.Program.logger.Write(".");
                }
                // The first descendant found for a.ldz is looked up here and passed only to
                // PowerOnVM_Task.
                ManagedObjectReference rpmor =
                 cb.getServiceUtil().GetFirstDecendentMoRef(null, a.ldz);
                  

                // Operation names are matched with case-sensitive string Equals. The first four
                // operations start a task. The last three are guest calls that return no task, so
                // taskmor stays null and the wait below is skipped; for them, success means only
                // that the call did not throw.
                if (PowerOperations.Equals(a.ᢰᜟ))
                {
                     taskmor =
                     cb.getConnection()._service.PowerOnVM_Task(vmmor, rpmor);
                }
                else if (PowerOperations.Equals(a.ᢲᜟ))
                {
                       taskmor =
                      cb.getConnection()._service.PowerOffVM_Task(vmmor);
                }
                else if (PowerOperations.Equals(a.ᣂᜟ))
                {
                        taskmor =
                         cb.getConnection()._service.SuspendVM_Task(vmmor);
                }
                else if (PowerOperations.Equals(a.ᣄᜟ))
                {
                          taskmor =
                          cb.getConnection()._service.ResetVM_Task(vmmor);
                }
                else if (PowerOperations.Equals(a.ᣆᜟ))
                {
                          cb.getConnection()._service.RebootGuest(vmmor);
                          softPowerOps = true;
                }
                else if (PowerOperations.Equals(a.ᣈᜟ))
                {
                          cb.getConnection()._service.ShutdownGuest(vmmor);
                          softPowerOps = true;
                }
                else if (PowerOperations.Equals(a.ᣊᜟ))
                {
                          cb.getConnection()._service.StandbyGuest(vmmor);
                          softPowerOps = true;
                }
                else
                {
                    // An unmatched operation is logged with its text and returns false without
                    // calling vSphere.
                    if (debug) { Evteno.Program.logger.WriteLineRed(a.ᣌᜟ, false); Evteno.Program.logger.WriteLineWarning( a.ᣎᜟ   + PowerOperations); }
                    return false;
                }

                if (taskmor != null)
                {
                    if (debug)
                    {
                        Evteno.Program.logger.Write(".");
                    }
                    // Waits until the task state reaches success or error; result holds the two
                    // requested values in order, the state and then the fault.
                    Object[] result = cb.getServiceUtil().WaitForValues(
                   taskmor, new string[] { a.leb, a.ᣒᜟ },
                   new string[] { a.ᣔᜟ },
                   new Object[][] { new Object[] { TaskInfoState.success,
                  TaskInfoState.error } });
                    
                    if (!result[0].Equals(TaskInfoState.success))
                    {
                        // Task failed for some reason
                        if (debug)
                        {
                            Evteno.Program.logger.WriteLineRed(a.ᣖᜟ, false);
                            if ((result.Length == 2) && (result[1] != null))
                            {
                                // Faults whose lowercased message contains a.ᣀᜟ are logged as
                                // warnings, and all others as errors; either way the method
                                // returns false.
                                if (((LocalizedMethodFault)result[1]).localizedMessage.ToLower().Contains(a.ᣀᜟ))
                                {
                                    Evteno.Program.logger.WriteLineWarning(((LocalizedMethodFault)result[1]).localizedMessage);
                                }
                                else
                                {
                                    Evteno.Program.logger.WriteLineError(((LocalizedMethodFault)result[1]).localizedMessage);
                                }
                                 
                            }
                            else
                            {
                                Evteno.Program.logger.WriteLineWarning(a.ᣚᜟ);
                            }
                        }
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the lookup, the power calls or the wait all end here and return
                // false; the connection is closed here only when debug is on.
                if (debug) { cb.disConnect(); Evteno.Program.logger.WriteLineRed(a.ᣜᜟ, false); Evteno.Program.logger.WriteLineError(e.Message); }
                return false;
            }
            // Reached on success, including guest calls and a null task; Change disconnects again
            // after this returns.
            cb.disConnect();
            return true;
        }
    }
}
