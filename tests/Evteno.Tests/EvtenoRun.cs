using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Evteno.Tests
{
    /// <summary>
    /// Runs Evteno as its users do, in a process of its own, on a task file written into a fresh
    /// folder. Run() starts Evteno.exe itself; RunUnlocked() starts this test assembly, whose Main
    /// unlocks the Chilkat stand-in and then hands over to Evteno's own Main.
    /// </summary>
    public class EvtenoRun
    {
        private static readonly string TestsExe = new Uri(typeof(EvtenoRun).Assembly.CodeBase).LocalPath;
        public static readonly string BinDirectory = Path.GetDirectoryName(TestsExe);

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "evteno-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        public string Output { get; private set; }
        public int ExitCode { get; private set; }

        public EvtenoRun()
        {
            Directory.CreateDirectory(Folder);
        }

        public string PathOf(string name) => Path.Combine(Folder, name);

        public EvtenoRun Write(string name, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(name)));
            File.WriteAllText(PathOf(name), text);
            return this;
        }

        public string Read(string name) => File.ReadAllText(PathOf(name));

        /// <summary>A task file with the given settings, properties and tasks (inner XML).</summary>
        public EvtenoRun Tasks(string tasks, string settings = "", string properties = "")
        {
            return Write("Tasks.xml", "<RemoteTasks><Settings><Setting name=\"checkForUpdate\" value=\"false\" />" + settings
                + "</Settings><Properties>" + properties + "</Properties><Tasks>" + tasks + "</Tasks></RemoteTasks>");
        }

        public EvtenoRun Run(params string[] args) => Start(Path.Combine(BinDirectory, "Evteno.exe"), args);

        public EvtenoRun RunUnlocked(params string[] args) => Start(TestsExe, args);

        private EvtenoRun Start(string exe, string[] args)
        {
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", Array.ConvertAll(args.Length == 0 ? new[] { "Tasks.xml" } : args, a => "\"" + a + "\"")))
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(300000))
                {
                    process.Kill();
                }
                process.WaitForExit();
                Output = output.Result + error.Result;
                ExitCode = process.ExitCode;
            }
            return this;
        }

        /// <summary>Entry point of the unlocked run: the tests' own unlock, then Evteno's Main.</summary>
        public static void Main(string[] args)
        {
            Chilkat.Component.Unlock();
            typeof(global::Evteno.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }
    }
}
