// A plain in-memory stand-in for the VMware vSphere API (VimApi): one server's inventory, its tasks and the calls the code makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VimApi
{
    public class ManagedObjectReference
    {
        public string type;
        public string Value;
    }

    /// <summary>
    /// vSphere also has queued and running states; tasks here are already finished when they are
    /// handed back, so a wait loop never sees those states.
    /// </summary>
    public enum TaskInfoState { success, error }

    public enum VirtualMachinePowerState { poweredOff, poweredOn, suspended }

    public class LocalizedMethodFault
    {
        public string localizedMessage;
    }

    /// <summary>
    /// One object the server holds (virtual machine, snapshot, task), with its properties by path.
    /// </summary>
    public class ManagedEntity
    {
        public ManagedObjectReference Ref;
        public ManagedEntity Parent;
        public readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public string Name
        {
            get { return Properties.TryGetValue("name", out object name) ? (string)name : null; }
            set { Properties["name"] = value; }
        }

        public VirtualMachinePowerState PowerState
        {
            get { return (VirtualMachinePowerState)Properties["runtime.powerState"]; }
            set { Properties["runtime.powerState"] = value; }
        }

        public bool IsDescendantOf(ManagedEntity root)
        {
            for (ManagedEntity e = Parent; e != null; e = e.Parent)
            {
                if (e == root)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The server. Its inventory is shared by every connection. When the environment variable
    /// VIM_INVENTORY_FILE names a file, the inventory is read from it at start and written back
    /// after each change, so it outlives the process: one object a line, tab separated: type,
    /// name, parent line, power state, current snapshot line, description (lines count from 0;
    /// empty trailing fields may be left off, e.g. "VirtualMachine", tab, "vm1").
    /// </summary>
    public class VimService
    {
        public static readonly List<ManagedEntity> Inventory = new List<ManagedEntity>();
        private static int lastId;
        private static readonly string InventoryFile = Environment.GetEnvironmentVariable("VIM_INVENTORY_FILE");

        static VimService()
        {
            if (string.IsNullOrEmpty(InventoryFile) || !File.Exists(InventoryFile))
            {
                return;
            }
            string[][] lines = File.ReadAllLines(InventoryFile).Where(l => l.Length > 0).Select(l => (l + "\t\t\t\t\t").Split('\t')).ToArray();
            List<ManagedEntity> loaded = lines.Select(f => Add(f[0], f[1])).ToList();
            for (int i = 0; i < lines.Length; i++)
            {
                string[] f = lines[i];
                if (f[2].Length > 0)
                {
                    loaded[i].Parent = loaded[int.Parse(f[2])];
                }
                if (f[3].Length > 0)
                {
                    loaded[i].PowerState = (VirtualMachinePowerState)Enum.Parse(typeof(VirtualMachinePowerState), f[3]);
                }
                if (f[4].Length > 0)
                {
                    loaded[i].Properties["snapshot.currentSnapshot"] = loaded[int.Parse(f[4])];
                }
                if (f[5].Length > 0)
                {
                    loaded[i].Properties["description"] = f[5];
                }
            }
        }

        private static void Save()
        {
            if (string.IsNullOrEmpty(InventoryFile))
            {
                return;
            }
            List<ManagedEntity> kept = Inventory.Where(e => e.Ref.type != "Task").ToList();
            File.WriteAllLines(InventoryFile, kept.Select(e => string.Join("\t", e.Ref.type, e.Name,
                e.Parent == null ? string.Empty : kept.IndexOf(e.Parent).ToString(),
                e.Properties.TryGetValue("runtime.powerState", out object power) ? power.ToString() : string.Empty,
                e.Properties.TryGetValue("snapshot.currentSnapshot", out object current) && current != null ? kept.IndexOf((ManagedEntity)current).ToString() : string.Empty,
                e.Properties.TryGetValue("description", out object description) ? description : string.Empty)));
        }

        /// <summary>
        /// Adds an object to the inventory; a virtual machine starts powered off.
        /// </summary>
        public static ManagedEntity Add(string type, string name, ManagedEntity parent = null)
        {
            lock (Inventory)
            {
                ManagedEntity entity = new ManagedEntity { Parent = parent };
                entity.Ref = new ManagedObjectReference { type = type, Value = type.ToLower() + "-" + ++lastId };
                entity.Name = name;
                if (type == "VirtualMachine")
                {
                    entity.PowerState = VirtualMachinePowerState.poweredOff;
                }
                Inventory.Add(entity);
                return entity;
            }
        }

        public static ManagedEntity Find(ManagedObjectReference mor)
        {
            lock (Inventory)
            {
                ManagedEntity entity = mor == null ? null : Inventory.FirstOrDefault(e => e.Ref.Value == mor.Value);
                if (entity == null)
                {
                    // vSphere answers an unknown reference with a ManagedObjectNotFound fault, not
                    // with an ArgumentException.
                    throw new ArgumentException("The object " + mor?.Value + " does not exist on the server.");
                }
                return entity;
            }
        }

        /// <summary>
        /// The host argument is ignored here; vSphere uses it to choose where the machine starts.
        /// </summary>
        public ManagedObjectReference PowerOnVM_Task(ManagedObjectReference _this, ManagedObjectReference host)
        {
            return RunTask(_this, vm => SetPower(vm, VirtualMachinePowerState.poweredOn, VirtualMachinePowerState.poweredOff, VirtualMachinePowerState.suspended));
        }

        public ManagedObjectReference PowerOffVM_Task(ManagedObjectReference _this)
        {
            return RunTask(_this, vm => SetPower(vm, VirtualMachinePowerState.poweredOff, VirtualMachinePowerState.poweredOn, VirtualMachinePowerState.suspended));
        }

        public ManagedObjectReference SuspendVM_Task(ManagedObjectReference _this)
        {
            return RunTask(_this, vm => SetPower(vm, VirtualMachinePowerState.suspended, VirtualMachinePowerState.poweredOn));
        }

        public ManagedObjectReference ResetVM_Task(ManagedObjectReference _this)
        {
            return RunTask(_this, vm => SetPower(vm, VirtualMachinePowerState.poweredOn, VirtualMachinePowerState.poweredOn));
        }

        public void RebootGuest(ManagedObjectReference _this)
        {
            SetPower(Find(_this), VirtualMachinePowerState.poweredOn, VirtualMachinePowerState.poweredOn);
        }

        /// <summary>
        /// vSphere's ShutdownGuest needs VMware Tools and returns before the guest has stopped;
        /// here the machine is powered off before the call returns.
        /// </summary>
        public void ShutdownGuest(ManagedObjectReference _this)
        {
            SetPower(Find(_this), VirtualMachinePowerState.poweredOff, VirtualMachinePowerState.poweredOn);
        }

        public void StandbyGuest(ManagedObjectReference _this)
        {
            SetPower(Find(_this), VirtualMachinePowerState.suspended, VirtualMachinePowerState.poweredOn);
        }

        public ManagedObjectReference Destroy_Task(ManagedObjectReference _this)
        {
            return RunTask(_this, vm =>
            {
                CheckPower(vm, VirtualMachinePowerState.poweredOff, VirtualMachinePowerState.suspended);
                Inventory.RemoveAll(e => e == vm || e.IsDescendantOf(vm));
            });
        }

        public ManagedObjectReference Rename_Task(ManagedObjectReference _this, string newName)
        {
            return RunTask(_this, entity =>
            {
                if (Inventory.Any(e => e != entity && e.Ref.type == entity.Ref.type && e.Parent == entity.Parent && e.Name == newName))
                {
                    throw new InvalidOperationException("The name '" + newName + "' already exists.");
                }
                entity.Name = newName;
            });
        }

        /// <summary>
        /// The new snapshot becomes the child of the current one and then the current one. Without
        /// memory it records the machine as powered off.
        /// </summary>
        public ManagedObjectReference CreateSnapshot_Task(ManagedObjectReference _this, string name, string description, bool memory, bool quiesce)
        {
            return RunTask(_this, vm =>
            {
                ManagedEntity snapshot = Add("VirtualMachineSnapshot", name, Current(vm) ?? vm);
                snapshot.Properties["description"] = description;
                snapshot.PowerState = memory ? vm.PowerState : VirtualMachinePowerState.poweredOff;
                vm.Properties["snapshot.currentSnapshot"] = snapshot;
            });
        }

        public ManagedObjectReference RevertToSnapshot_Task(ManagedObjectReference _this, ManagedObjectReference host)
        {
            return RunTask(_this, snapshot =>
            {
                ManagedEntity vm = Owner(snapshot);
                vm.PowerState = snapshot.PowerState;
                vm.Properties["snapshot.currentSnapshot"] = snapshot;
            });
        }

        /// <summary>
        /// Without removeChildren the children move up to the removed snapshot's parent.
        /// </summary>
        public ManagedObjectReference RemoveSnapshot_Task(ManagedObjectReference _this, bool removeChildren)
        {
            return RunTask(_this, snapshot =>
            {
                ManagedEntity vm = Owner(snapshot);
                ManagedEntity current = Current(vm);
                Inventory.RemoveAll(e => e == snapshot || (removeChildren && e.IsDescendantOf(snapshot)));
                foreach (ManagedEntity child in Inventory.Where(e => e.Parent == snapshot))
                {
                    child.Parent = snapshot.Parent;
                }
                if (current != null && !Inventory.Contains(current))
                {
                    vm.Properties["snapshot.currentSnapshot"] = snapshot.Parent == vm ? null : snapshot.Parent;
                }
            });
        }

        /// <summary>
        /// The stand-in keeps no disk files, so there is nothing left to merge.
        /// </summary>
        public ManagedObjectReference ConsolidateVMDisks_Task(ManagedObjectReference _this)
        {
            return RunTask(_this, vm => { });
        }

        private static ManagedEntity Current(ManagedEntity vm)
        {
            return vm.Properties.TryGetValue("snapshot.currentSnapshot", out object current) ? (ManagedEntity)current : null;
        }

        private static ManagedEntity Owner(ManagedEntity snapshot)
        {
            ManagedEntity vm = snapshot.Parent;
            while (vm.Ref.type == snapshot.Ref.type)
            {
                vm = vm.Parent;
            }
            return vm;
        }

        private static void CheckPower(ManagedEntity vm, params VirtualMachinePowerState[] allowed)
        {
            if (!allowed.Contains(vm.PowerState))
            {
                throw new InvalidOperationException("The attempted operation cannot be performed in the current state (" + vm.PowerState + ").");
            }
        }

        private static void SetPower(ManagedEntity vm, VirtualMachinePowerState target, params VirtualMachinePowerState[] allowed)
        {
            lock (Inventory)
            {
                CheckPower(vm, allowed);
                vm.PowerState = target;
                Save();
            }
        }

        /// <summary>
        /// Runs the work at once and hands back a finished task whose info.state and info.error
        /// tell how it ended.
        /// </summary>
        private static ManagedObjectReference RunTask(ManagedObjectReference _this, Action<ManagedEntity> work)
        {
            ManagedEntity target = Find(_this);
            ManagedEntity task = Add("Task", null);
            try
            {
                lock (Inventory)
                {
                    work(target);
                }
                task.Properties["info.state"] = TaskInfoState.success;
                task.Properties["info.error"] = null;
            }
            catch (Exception e)
            {
                task.Properties["info.state"] = TaskInfoState.error;
                task.Properties["info.error"] = new LocalizedMethodFault { localizedMessage = e.Message };
            }
            lock (Inventory)
            {
                Save();
            }
            return task.Ref;
        }
    }
}

// The other two namespaces the code imports; it uses none of their types.
namespace VimApiVmodl { }
namespace Vim25Api { }
