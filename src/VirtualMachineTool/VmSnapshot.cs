using System;
using AppUtil;
using VimApi;

namespace VirtualMachineTool
{
    /// <summary>
    /// This program will perform select VM snapshot operations.  
    /// </summary>

    public class VmSnapshot
    {
        /// <summary>
        /// State lives in static fields that each VM call overwrites. DoSnapshotOps reads whatever
        /// the last call stored.
        /// </summary>
        static AppUtil.AppUtil cb = null;
        static string _vmname = "";
        static string _snapshotName = "";
        static string _snapshotDescription = "";
        static string _snapshotOperation = "";
        static bool _removeChildren = false;
        public static string[] connectionSettings = null;

        /// <summary>
        /// Refuses to start when connectionSettings is null. The action is matched after ToLower
        /// and Trim: take, revert, delete or consolidate.
        /// </summary>
        public static bool VM(string vmname, string snapshotName, string snapshotDescription, string snapshotOperation, bool removeChildren, bool debug = true)
        {
            if (connectionSettings == null)
            {
                if (debug) { Evteno.Program.logger.WriteLineRed("FAILED", false); Evteno.Program.logger.WriteLineError("No connection settings were given for the snapshot action."); }
                return false;
            }
            bool GoodToGo = false;
            // The connection is set up again from connectionSettings on every call.
            cb = AppUtil.AppUtil.initialize("VmSnapshot", connectionSettings);
            _vmname = vmname;
            _snapshotName = snapshotName;
            _snapshotDescription = snapshotDescription;
            _snapshotOperation = snapshotOperation;
            _removeChildren = removeChildren;
            // A failed connect returns false without logging anything, and it skips disconnect.
            Boolean b = cb.connect();
            if (b == true)
            {
                if (debug)
                {
                    Evteno.Program.logger.Write(".");
                }
                GoodToGo = DoSnapshotOps(debug);
                cb.disConnect();
            }

            return GoodToGo;
        }

        /// <summary>
        /// Reads the fields set by VM. Take and consolidate work on the VM; revert and delete look
        /// the snapshot up by name under it first.
        /// </summary>
        public static bool DoSnapshotOps(bool debug = true)
        {
            String VMName = _vmname;
            String SnapshotOperations = _snapshotOperation.ToLower().Trim();

            ManagedObjectReference vmmor;
            ManagedObjectReference snapmor = null;
            ManagedObjectReference taskmor = null;
            try
            {
                // A null root searches the whole inventory for a VirtualMachine with this name.
                vmmor = cb.getServiceUtil().GetDecendentMoRef(null, "VirtualMachine", VMName);
                if (vmmor == null)
                {
                    if (debug) { Evteno.Program.logger.WriteLineRed("FAILED", false); Evteno.Program.logger.WriteLineError("Virtual Machine " + VMName + " was not found."); }
                    return false;
                }
                // Only revert and delete need an existing snapshot, which is looked up by name
                // under this VM.
                if (SnapshotOperations.Equals("revert") || SnapshotOperations.Equals(Resources.Evteno_ProgramSpecific.snapshotStatusDelete))
                {
                    snapmor = cb.getServiceUtil().GetDecendentMoRef(vmmor, "VirtualMachineSnapshot", _snapshotName);
                    if (snapmor == null)
                    {
                        if (debug) { Evteno.Program.logger.WriteLineRed("FAILED", false); Evteno.Program.logger.WriteLineError("Snapshot " + _snapshotName + " of Virtual Machine " + VMName + " was not found."); }
                        return false;
                    }
                }
                if (debug)
                {
                    Evteno.Program.logger.Write(".");
                }

                if (SnapshotOperations.Equals(Resources.Evteno_ProgramSpecific.snapshotStatusTake))
                {
                    // The two false arguments are memory and quiesce, so the snapshot holds no
                    // memory state and the guest is not quiesced.
                    taskmor = cb.getConnection()._service.CreateSnapshot_Task(vmmor, _snapshotName, _snapshotDescription, false, false);
                }
                else if (SnapshotOperations.Equals("revert"))
                {
                    // No host is named for the revert.
                    taskmor = cb.getConnection()._service.RevertToSnapshot_Task(snapmor, null);
                }
                else if (SnapshotOperations.Equals(Resources.Evteno_ProgramSpecific.snapshotStatusDelete))
                {
                    // When _removeChildren is true, the snapshots below this one are removed too.
                    taskmor = cb.getConnection()._service.RemoveSnapshot_Task(snapmor, _removeChildren);
                }
                else if (SnapshotOperations.Equals(Resources.Evteno_ProgramSpecific.snapshotStatusConsolidate))
                {
                    taskmor = cb.getConnection()._service.ConsolidateVMDisks_Task(vmmor);
                }
                else
                {
                    if (debug) { Evteno.Program.logger.WriteLineRed("FAILED", false); Evteno.Program.logger.WriteLineError("Unknown snapshot action: " + _snapshotOperation); }
                    return false;
                }

                // If no task came back, nothing is waited for, and the action is reported OK.
                if (taskmor != null)
                {
                    if (debug)
                    {
                        Evteno.Program.logger.Write(".");
                    }
                    // This blocks until info.state is success or error. result[0] holds the state
                    // and result[1] holds info.error.
                    Object[] result = cb.getServiceUtil().WaitForValues(
                   taskmor, new string[] { "info.state", "info.error" },
                   new string[] { "info.state" },
                   new Object[][] { new Object[] { TaskInfoState.success,
                  TaskInfoState.error } });

                    if (!result[0].Equals(TaskInfoState.success))
                    {
                        // Task failed for some reason
                        if (debug)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            // An error state can come without a fault object, so the generic
                            // warning covers that case.
                            if ((result.Length == 2) && (result[1] != null))
                            {
                                Evteno.Program.logger.WriteLineError(((LocalizedMethodFault)result[1]).localizedMessage);
                            }
                            else
                            {
                                Evteno.Program.logger.WriteLineWarning("The snapshot task did not succeed.");
                            }
                        }
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                if (debug) { Evteno.Program.logger.WriteLineRed("FAILED", false); Evteno.Program.logger.WriteLineError(e.Message); }
                return false;
            }
            if (debug)
            {
                Evteno.Program.logger.WriteLineGreen("OK", false);
            }
            return true;
        }
    }
}
