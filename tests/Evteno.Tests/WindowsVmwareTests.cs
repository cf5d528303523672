using System;
using System.Diagnostics;
using Xunit;
using Errors = global::Resources.Errors;

namespace Evteno.Tests
{
    /// <summary>
    /// Windows machines (no Windows host here: each command ends in its own error path) and
    /// VMware ESX against the vSphere stand-in, whose inventory file is named by VIM_INVENTORY_FILE.
    /// </summary>
    public class WindowsVmwareTests
    {
        const string After = "<Task command=\"echo\" text=\"AFTER\" />";
        const string Esx = "esxServer=\"esx1\" esxUserName=\"root\" esxPassword=\"pw\" ";

        /// <summary>
        /// Every Windows run connects to a host that does not exist and ends with an AFTER echo;
        /// whether AFTER is printed tells if the run went on past the failing step.
        /// </summary>
        static EvtenoRun Windows(string tasks) => new EvtenoRun().Tasks("<Task command=\"connect\" remoteMachine=\"winhost\" userName=\"admin\" userPassword=\"pw\" osType=\"windows\" />" + tasks + After).Run();

        /// <summary>Runs the tasks with the vSphere stand-in holding the given inventory; addons is the VMware library placeholder.</summary>
        static EvtenoRun Vmware(string tasks, bool addons = true)
        {
            var run = new EvtenoRun().Write("inventory.txt", "VirtualMachine\tvm1\n");
            if (addons)
            {
                // The name holds a backslash on Linux: the check is not mapped by MONO_IOMAP.
                Process.Start(new ProcessStartInfo("touch", "\"addons\\VMware.Vim.dll\"") { WorkingDirectory = run.Folder, UseShellExecute = false }).WaitForExit();
            }
            // The variable is set for the whole test process, so each run points it at its own
            // folder's inventory.
            Environment.SetEnvironmentVariable("VIM_INVENTORY_FILE", run.PathOf("inventory.txt"));
            return run.Tasks(tasks + After).Run();
        }

        /// <summary>
        /// Line endings are normalised so the comparison holds on Windows and Linux alike.
        /// </summary>
        static string Inventory(EvtenoRun run) => run.Read("inventory.txt").Replace("\r\n", "\n");

        static void AssertEnd(EvtenoRun run, int exitCode, bool goesOn, params string[] texts)
        {
            Assert.True(run.ExitCode == exitCode, run.Output);
            Assert.True(run.Output.Contains("AFTER") == goesOn, run.Output);
            // An unhandled exception would mean a crash rather than the error path each test
            // expects.
            Assert.DoesNotContain("Unhandled Exception", run.Output);
            foreach (var text in texts) { Assert.Contains(text, run.Output); }
        }

        [Theory]
        [InlineData("exec", "shell=\"cmd /c dir\" failureOnExitCode=\"1\" saveOutputToProperty=\"out\"")]
        [InlineData("setservice", "name=\"W32Time\" status=\"start\" startupType=\"auto\"")]
        [InlineData("serviceinformation", "name=\"W32Time\"")]
        [InlineData("readregistryvalue", "registryPath=\"HKEY_CURRENT_USER\\Environment\" valueName=\"TEMP\"")]
        [InlineData("writeregistrykey", "registryPath=\"SOFTWARE\\Evteno\"")]
        [InlineData("writeregistryvalue", "registryPath=\"SOFTWARE\\Evteno\" valueName=\"n\" valueData=\"1\" valueType=\"REG_DWORD\"")]
        [InlineData("deleteregistrykey", "registryPath=\"SOFTWARE\\Evteno\"")]
        [InlineData("deleteregistryvalue", "registryPath=\"SOFTWARE\\Evteno\" valueName=\"n\"")]
        [InlineData("addenvironmentvariable", "name=\"EV\" value=\"1\"")]
        [InlineData("removeenvironmentvariable", "name=\"EV\"")]
        [InlineData("addpathenvironment", "newPath=\"C:\\Tools\"")]
        [InlineData("removepathenvironment", "path=\"C:\\Tools\"")]
        [InlineData("changedns", "oldDNS=\"a\" newDNS=\"b\"")]
        [InlineData("sethostname", "newHostName=\"web2\"")]
        [InlineData("killprocess", "name=\"notepad.exe\"")]
        [InlineData("uninstall", "name=\"App\"")]
        [InlineData("isapplicationinstalled", "name=\"App\"")]
        [InlineData("runvalidation", "id=\"v1\" enabled=\"true\"")]
        [InlineData("windowsmultios", "action=\"shutdown\"")]
        public void WmiCommandsStopAtTheWmiConnection(string command, string fields)
        {
            var run = Windows("<Task command=\"" + command + "\" " + fields + " />");
            // The command's own fields never matter here: the WMI connection fails first, so the
            // exit code is 1 and AFTER is never reached.
            AssertEnd(run, 1, false, "Connect to: winhost...ERROR");
        }

        [Fact]
        public void UnzipStopsAtTheWmiConnection()
        {
            var run = Windows("<Task command=\"unzip\" file=\"C:\\a.zip\" target=\"C:\\out\" />");
            AssertEnd(run, 1, false, "Not able to establish WMI connection with winhost.");
        }

        [Fact]
        public void WmiConnectionFailureGoesOnWhenIgnored()
        {
            var run = Windows("<Task command=\"serviceinformation\" name=\"W32Time\" ignoreExitOnError=\"true\" />");
            // The same connection failure with ignoreExitOnError gives exit code 0 and lets the
            // run reach AFTER.
            AssertEnd(run, 0, true, "Connect to: winhost...ERROR", "The error has been ignored.");
        }

        [Theory]
        [InlineData("machinestatus", "retries=\"1\"", false, "Unable to create network connection", "Error Result: [1222]")]
        [InlineData("machinestatus", "retries=\"1\"", true, "Error Result: [1222]", "MACHINE IS NOT UP")]
        [InlineData("mslb", "status=\"disable\"", false, "Suspending NLB Node winhost", "ADAPTER NLB QUERY ERROR")]
        [InlineData("mslb", "status=\"enable\"", true, "Starting NLB Node winhost", "ADAPTER NLB QUERY ERROR")]
        public void SharesAndNlbReportTheMissingHostAsIgnoreExitOnErrorSays(string command, string fields, bool ignore, string first, string last)
        {
            var run = Windows("<Task command=\"" + command + "\" " + fields + " ignoreExitOnError=\"" + ignore.ToString().ToLower() + "\" />");
            // Exit code 0 and the AFTER line come only with ignore set; the first and last texts
            // show each command reached its own error report.
            AssertEnd(run, ignore ? 0 : 1, ignore, first, last);
        }

        [Fact]
        public void ConnectToAWindowsMachineNeedsAUserName()
        {
            var run = new EvtenoRun().Tasks("<Task command=\"connect\" remoteMachine=\"winhost\" osType=\"windows\" />" + After).Run();
            AssertEnd(run, 1, false, "Username parameter is missing");
        }

        [Fact]
        public void SetEnvironmentVariableChangesTheSettingTheNextStepUses()
        {
            var run = Windows("<Task command=\"setenvironmentvariable\" name=\"osType\" value=\"linux\" /><Task command=\"serviceinformation\" name=\"W32Time\" />");
            AssertEnd(run, 0, true, "Setting EnvironmentVariable -> osType with value linux");
            // Once osType is linux, serviceinformation makes no WMI connection, which shows the
            // setting was read again by the next step.
            Assert.DoesNotContain("Connect to:", run.Output);
        }

        /// <summary>
        /// A non-empty success list decides alone: 0 against "3010" fails. With no lists any
        /// nonzero code fails, and a failure list limits failure to its codes, so 2 against "1,3"
        /// passes. Spaces after commas are accepted.
        /// </summary>
        [Theory]
        [InlineData(0, "", "", false)]
        [InlineData(3, "", "", true)]
        [InlineData(3, "1, 3", "", true)]
        [InlineData(2, "1,3", "", false)]
        [InlineData(0, "", "0,3010", false)]
        [InlineData(3010, "", "0, 3010", false)]
        [InlineData(0, "", "3010", true)]
        public void ExitCodeListsDecideAFailedExec(int exitCode, string failureOnExitCode, string successOnExitCode, bool failed)
        {
            Assert.Equal(failed, RemoteTools.ExecFailed(exitCode, failureOnExitCode, successOnExitCode));
        }

        /// <summary>
        /// Hive names match in any case and surrounding backslashes are dropped; a path with no
        /// known hive keeps its whole text under HKEY_LOCAL_MACHINE.
        /// </summary>
        [Theory]
        [InlineData("HKEY_CURRENT_USER\\Environment", Tools.Registry.RegHive.HKEY_CURRENT_USER, "Environment")]
        [InlineData("\\hkey_users\\S-1-5-18\\", Tools.Registry.RegHive.HKEY_USERS, "S-1-5-18")]
        [InlineData("HKEY_CLASSES_ROOT", Tools.Registry.RegHive.HKEY_CLASSES_ROOT, "")]
        [InlineData("SOFTWARE\\Evteno", Tools.Registry.RegHive.HKEY_LOCAL_MACHINE, "SOFTWARE\\Evteno")]
        [InlineData("HKEY_OTHER\\Evteno", Tools.Registry.RegHive.HKEY_LOCAL_MACHINE, "HKEY_OTHER\\Evteno")]
        public void RegistryPathsNameTheirHive(string path, Tools.Registry.RegHive hive, string key)
        {
            Assert.Equal(hive, Tools.Registry.SplitHive(ref path));
            Assert.Equal(key, path);
        }

        /// <summary>
        /// An empty name means REG_SZ, names are trimmed and match in any case, and REG_NONE and
        /// numbers are rejected.
        /// </summary>
        [Theory]
        [InlineData("", true, Tools.Registry.RegValueType.REG_SZ)]
        [InlineData("reg_expand_sz", true, Tools.Registry.RegValueType.REG_EXPAND_SZ)]
        [InlineData(" REG_DWORD ", true, Tools.Registry.RegValueType.REG_DWORD)]
        [InlineData("REG_MULTI_SZ", true, Tools.Registry.RegValueType.REG_MULTI_SZ)]
        [InlineData("REG_NONE", false, null)]
        [InlineData("5", false, null)]
        public void RegistryValueTypesAreParsedByName(string name, bool known, Tools.Registry.RegValueType? type)
        {
            Assert.Equal(known, Tools.Registry.TryParseValueType(name, out var parsed));
            if (known) { Assert.Equal(type, parsed); }
        }

        /// <summary>Start modes and states are compared lower case and sent to Win32_Service as they are.</summary>
        [Theory]
        [InlineData(MSTools.tAuto, "Automatic")]
        [InlineData(MSTools.tManual, "Manual")]
        [InlineData(MSTools.tDisabled, "Disabled")]
        [InlineData(MSTools.tRunning, "Running")]
        [InlineData(MSTools.tStopped, "Stopped")]
        [InlineData(MSTools.tPaused, "Paused")]
        public void ServiceNamesAreWin32ServiceNames(string name, string wmiName)
        {
            Assert.Equal(wmiName.ToLower(), name);
        }

        [Fact]
        public void EsxServerSnapshotTakesRevertsAndDeletesOnTheServer()
        {
            const string vm = Esx + "esxVmName=\"vm1\" esxSnapshotDescription=\"d\" ";
            var run = Vmware("<Task command=\"esxserversnapshot\" " + vm + "esxSnapshotAction=\"take\" esxSnapshotName=\"s1\" />"
                + "<Task command=\"esxserversnapshot\" " + vm + "esxSnapshotAction=\"take\" esxSnapshotName=\"s2\" />"
                + "<Task command=\"esxserversnapshot\" " + vm + "esxSnapshotAction=\"Revert\" esxSnapshotName=\"s1\" />"
                + "<Task command=\"esxserversnapshot\" " + vm + "esxSnapshotAction=\"consolidate\" esxSnapshotName=\"\" />"
                + "<Task command=\"esxserversnapshot\" " + vm + "esxSnapshotAction=\"delete\" esxSnapshotName=\"s2\" ignoreExitOnError=\"true\" />");
            // delete powers the machine off first, which stops at the power step's own lookup.
            AssertEnd(run, 0, true, "-- ldx");
            Assert.Equal("VirtualMachine\tvm1\t\tpoweredOff\t1\t\nVirtualMachineSnapshot\ts1\t0\tpoweredOff\t\td\n", Inventory(run));
        }

        [Fact]
        public void EsxServerPowerStopsAtItsVirtualMachineLookup()
        {
            var run = Vmware("<Task command=\"esxserverpower\" " + Esx + "esxVmName=\"vm1\" esxPowerAction=\"poweron\" />");
            AssertEnd(run, 1, false, "Starting power on of the virtual machine vm1", "ᢪᜟ", "-- ldx");
            // The inventory is unchanged, so the power step failed before writing anything.
            Assert.Equal("VirtualMachine\tvm1\n", Inventory(run));
        }

        [Fact]
        public void EsxServerCreateDestroyStopsAtItsPowerOffAndDeleteLookups()
        {
            var run = Vmware("<Task command=\"esxservercreatedestroy\" " + Esx + "esxVmName=\"vm1\" ignoreExitOnError=\"true\" />");
            // With the error ignored, both the power-off and the delete lookups report, and the
            // run still reaches AFTER.
            AssertEnd(run, 0, true, "-- ldx", "Starting the deletion of the virtual machine vm1", "-- ងᜡ");
            Assert.Equal("VirtualMachine\tvm1\n", Inventory(run));
        }

        [Theory]
        [InlineData("esxserverpower", "esxVmName=\"vm1\" esxPowerAction=\"poweron\"", false, "Required file addons\\VMware.Vim.dll")]
        [InlineData("esxserverpower", "esxVmName=\"\" esxPowerAction=\"poweron\"", true, Errors.RemoteTools_ChangingVirtualMachinePowerStateVMNameEmpty)]
        [InlineData("esxserverpower", "esxVmName=\"vm1\" esxPowerAction=\"hibernate\"", true, Errors.RemoteTools_ChangingVirtualMachinePowerStateActionSpecifiedIsNotCompatibleWithVCenterSDK)]
        [InlineData("esxservercreatedestroy", "esxVmName=\"\"", true, Errors.RemoteTools_DeletingVirtualMachineVMNameEmpty)]
        [InlineData("esxserversnapshot", "esxVmName=\"vm1\" esxSnapshotAction=\"take\" esxSnapshotName=\"s1\"", true, Errors.RemoteTools_SnapShotActionSnapShotDescriptionEmpty)]
        [InlineData("esxserversnapshot", "esxVmName=\"vm1\" esxSnapshotAction=\"revert\" esxSnapshotName=\"\"", true, Errors.RemoteTools_SnapShotActionSnapShotNameEmpty)]
        [InlineData("esxserversnapshot", "esxVmName=\"vm1\" esxSnapshotAction=\"revert\" esxSnapshotName=\"s9\"", true, "Snapshot s9 of Virtual Machine vm1 was not found.")]
        [InlineData("esxserversnapshot", "esxVmName=\"vm2\" esxSnapshotAction=\"consolidate\"", true, "Virtual Machine vm2 was not found.")]
        [InlineData("esxserversnapshot", "esxVmName=\"vm1\" esxSnapshotAction=\"merge\" esxSnapshotName=\"s1\"", true, "Unknown snapshot action: merge")]
        public void VmArgumentsAreCheckedBeforeTheServerIsAsked(string command, string fields, bool addons, string message)
        {
            // Each row must exit with 1 and its own message; the first row runs without the addons
            // file, so it fails on that file instead.
            var run = Vmware("<Task command=\"" + command + "\" " + Esx + fields + " />", addons);
            AssertEnd(run, 1, false, message);
        }
    }
}
