/*
 * End-to-end checks of the Evteno engine, each run as its own process through EvtenoRun: a test
 * writes a Tasks.xml into a fresh temporary folder, starts the program on it and asserts on the
 * combined standard output and error text and on the exit code. The helpers only build XML
 * strings, so each case is just the task, setting and property elements it needs. Several tests
 * call Run twice on the same folder; files written by the first run stay there, while Output and
 * ExitCode always describe the latest run. The ᤀ{name} form inside field values is the property
 * reference whose substitution many cases check.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Evteno.Tests
{
    /// <summary>
    /// Exercises settings, properties, command-line switches and step commands, but not file
    /// handling.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// Marker step: finding "next step" in the output proves the run went past the steps placed
        /// before it.
        /// </summary>
        const string Next = "<Task command=\"echo\" text=\"next step\" />";

        /// <summary>
        /// The fields are pasted in raw, so callers pass ready attribute text; the default ""
        /// leaves an extra space, which XML accepts.
        /// </summary>
        static string Task(string command, string fields = "") => "<Task command=\"" + command + "\" " + fields + " />";

        static string Setting(string name, string value) => "<Setting name=\"" + name + "\" value=\"" + value + "\" />";

        static string Property(string name, string value) => "<Property name=\"" + name + "\" value=\"" + value + "\" />";

        /// <summary>A task file with sections that EvtenoRun.Tasks does not write (proxy, after-failure list).</summary>
        static EvtenoRun TaskFile(string settings, string tasks, string extra = "")
        {
            // Unlike EvtenoRun.Tasks, this writes no Properties element and puts the extra
            // sections between Settings and Tasks; checkForUpdate is switched off here as well.
            return new EvtenoRun().Write("Tasks.xml", "<RemoteTasks><Settings>" + Setting("checkForUpdate", "false") + settings
                + "</Settings>" + extra + "<Tasks>" + tasks + "</Tasks></RemoteTasks>");
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BannerAndDoneShowOutsideContinuousMode(bool continuous)
        {
            // With no arguments EvtenoRun passes "Tasks.xml" on its own, so only the -c case
            // differs in its arguments.
            var run = new EvtenoRun().Tasks(Task("echo", "text=\"hi\"")).Run(continuous ? new[] { "Tasks.xml", "-c" } : new string[0]);
            Assert.Equal(0, run.ExitCode);
            Assert.Contains("hi", run.Output);
            // The banner and the closing "Done" must both appear without -c and both be absent
            // with it.
            Assert.Equal(!continuous, run.Output.Contains("Forensic v"));
            Assert.Equal(!continuous, run.Output.Contains("Done"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PasswordsFromGetArgsAreDecryptedBeforeUse(bool fromGetArgs)
        {
            // In the getargs case a separate run is started, and the first run of 20 or more
            // letters, digits, + or / (plus any trailing '=') in its output becomes the password;
            // otherwise the literal word is used.
            var password = fromGetArgs ? Regex.Match(new EvtenoRun().Run("-getargs=``secret").Output, "[A-Za-z0-9+/]{20,}=*").Value : "secret";
            var run = TaskFile(Setting("encryptPasswords", "true"), Task("echo", "text=\"used\" userPassword=\"" + password + "\""),
                "<ProxySettings><Proxy enable=\"true\" server=\"127.0.0.1\" port=\"3128\" userName=\"u\" userPassword=\"" + password + "\" /></ProxySettings>").Run();
            // With encryptPasswords on, a plain password fails to decrypt and the run ends with
            // exit code 1.
            Assert.True(run.ExitCode == (fromGetArgs ? 0 : 1), run.Output);
            Assert.Equal(fromGetArgs, run.Output.Contains("User password for target machine was successfuly deccrypted!"));
            Assert.Equal(!fromGetArgs, run.Output.Contains("Failed to decrypt your input value"));
        }

        [Theory]
        [InlineData("", "/opt/bin a=b")]
        [InlineData("-prop-``base=/srv", "/srv/bin a=b")]
        [InlineData("-prop-``eq=c=d", "/opt/bin c=d")]
        public void PropertiesAreSubstitutedIntoFields(string arg, string expected)
        {
            // bin refers to base, so the -prop- override of base must be in place before nested
            // references resolve: base=/srv makes bin /srv/bin. In "eq=c=d" only the first '='
            // splits the name from the value, giving c=d.
            var run = new EvtenoRun().Tasks(Task("echo", "text=\"v: ᤀ{bin} ᤀ{eq}\""), "", Property("base", "/opt") + Property("bin", "ᤀ{base}/bin") + Property("eq", "a=b"))
                .Run("Tasks.xml", arg);
            Assert.True(run.ExitCode == 0, run.Output);
            // Appending NewLine makes sure nothing follows the substituted text on that line.
            Assert.Contains("v: " + expected + System.Environment.NewLine, run.Output);
        }

        [Theory]
        [InlineData("-prop-``x=new", "new")]
        [InlineData("-prop-`x=new", "new")]
        [InlineData("-prop-``x=a=b", "a=b")]
        [InlineData("-prop-``x=", "file")]
        public void PropArgumentsOverrideProperties(string arg, string expected)
        {
            // Both the double and single backtick forms are accepted, and "x=" with an empty value
            // leaves the file's value "file" in place.
            var run = new EvtenoRun().Tasks(Task("echo", "text=\"x is ᤀ{x}\""), "", Property("x", "file")).Run("Tasks.xml", arg, "-c");
            Assert.Contains("x is " + expected + System.Environment.NewLine, run.Output);
        }

        [Theory]
        [InlineData("Create", false)]
        [InlineData("Append", true)]
        public void FileLogFollowsTheLogSettings(string mode, bool keepsFirst)
        {
            // logScreenOutput false keeps the echo off the console, so the text can only be found
            // in logs/run.log.
            var run = new EvtenoRun().Tasks(Task("echo", "text=\"said ᤀ{word}\""), Setting("LogFileOutput", "true") + Setting("logFolder", "logs/")
                + Setting("logFileName", "run.log") + Setting("logFileMode", mode) + Setting("logScreenOutput", "false"));
            // Both runs share one folder and log file; Create starts the log again on the second
            // run, while Append keeps the first run's line.
            run.Run("Tasks.xml", "-prop-``word=first").Run("Tasks.xml", "-prop-``word=second");
            // Output holds only the second run, and the screen copy is off.
            Assert.DoesNotContain("said second", run.Output);
            Assert.Contains("said second", run.Read("logs/run.log"));
            Assert.Equal(keepsFirst, run.Read("logs/run.log").Contains("said first"));
        }

        [Theory]
        [InlineData("server=\"\" port=\"3128\"", "A server is needed to setup proxy", 1)]
        [InlineData("server=\"127.0.0.1\"", "A port is needed to setup proxy", 1)]
        [InlineData("server=\"127.0.0.1\" port=\"31a\"", "The port needs to be a number", 1)]
        [InlineData("server=\"127.0.0.1\" port=\"3128\"", "Port: 3128", 0)]
        public void ProxySettingsAreChecked(string fields, string message, int exitCode)
        {
            // A failed proxy check ends the run with exit code 1 before any task, so "next step"
            // shows only in the valid case.
            var run = TaskFile("", Next, "<ProxySettings><Proxy enable=\"true\" " + fields + " /></ProxySettings>").Run();
            Assert.True(run.ExitCode == exitCode, run.Output);
            Assert.Contains(message, run.Output);
            Assert.Equal(exitCode == 0, run.Output.Contains("next step"));
        }

        [Fact]
        public void ResumeSkipsTheStepsDoneInTheFailedRun()
        {
            // Step two takes its seconds from a property, so the first run can fail there and the
            // second pass it without editing the task file.
            var run = new EvtenoRun().Tasks(Task("echo", "text=\"step one\"") + Task("pause", "seconds=\"ᤀ{wait}\"") + Task("echo", "text=\"step three\""),
                Setting("continueWhereFinished", "true") + Setting("logFolder", "logs/"));
            run.Run("Tasks.xml", "-prop-``wait=x");
            Assert.Equal(1, run.ExitCode);
            // After the failure, the steps log holds just the command of the one finished step.
            Assert.Equal("echo", run.Read("logs/EvtenoTaskSteps.log").Trim());

            // The resumed run must skip step one, run step three, and remove the steps log once it
            // succeeds.
            run.Run("Tasks.xml", "-prop-``wait=0");
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.DoesNotContain("step one", run.Output);
            Assert.Contains("step three", run.Output);
            Assert.False(File.Exists(run.PathOf("logs/EvtenoTaskSteps.log")));
        }

        [Theory]
        [InlineData("setproperty", "propertyName=\"p\" value=\"a-b-c\" replaceValueOld=\"-\" replaceValueNew=\"+\"", "p is a+b+c", 0)]
        [InlineData("setproperty", "propertyName=\"p\" value=\"ᤀ{p}-2\"", "p is file-2", 0)]
        [InlineData("echo", "text=\"hi ᤀ{p}\"", "hi file", 0)]
        [InlineData("label", "label=\"here\"", "p is file", 0)]
        [InlineData("loadfunction", "name=\"ᤀ{p}\"", "Load function \"file\"", 0)]
        [InlineData("pause", "seconds=\"1\"", "Pausing for 1 seconds ...OK", 0)]
        [InlineData("pause", "seconds=\"\"", "Pause needs a number of seconds, not ''.", 1)]
        [InlineData("exitapplicationwithexitcode", "exitCode=\"7\"", "Exit with exit code: 7", 7)]
        public void StepCommandsDoTheirWork(string command, string fields, string expected, int exitCode)
        {
            // Each command is followed by an echo of p, so commands that change p show their
            // effect and the others show p left at "file". Only a zero exit code allows "Done" to
            // appear.
            var run = new EvtenoRun().Tasks(Task(command, fields) + Task("echo", "text=\"p is ᤀ{p}\""), "", Property("p", "file")).Run();
            Assert.True(run.ExitCode == exitCode, run.Output);
            Assert.Contains(expected, run.Output);
            Assert.Equal(exitCode == 0, run.Output.Contains("Done"));
        }

        [Theory]
        [InlineData("true", "a\nb\n")]
        [InlineData("false", "b")]
        public void StepOutputGoesToPropertyAndFile(string append, string fileText)
        {
            // The same target goes on the first two echoes; with append true the file collects
            // "a\nb\n", with false the second write leaves only "b" and no line break.
            var toFile = "resultOutputToFile=\"out/r.txt\" resultOutputToFileAppend=\"" + append + "\"";
            // out/keep is written first so the out folder already exists when the steps write into
            // it.
            var run = new EvtenoRun().Write("out/keep", "").Tasks(Task("echo", "text=\"a\" resultOutputToProperty=\"got\" " + toFile)
                + Task("echo", "text=\"b\" " + toFile) + Task("echo", "text=\"got ᤀ{got}\"")).Run();
            Assert.True(run.ExitCode == 0, run.Output);
            // The third echo shows that resultOutputToProperty stored "a" under the name got.
            Assert.Contains("got a" + System.Environment.NewLine, run.Output);
            Assert.Equal(fileText, run.Read("out/r.txt").Replace("\r\n", "\n"));
        }

        [Fact]
        public void MachinesFileRunsTheTasksOncePerMachine()
        {
            // The blank line is skipped and "m2;bob;pw" gives machine m2 its own user and
            // password, so exactly three machines run the task, in file order.
            var run = new EvtenoRun().Write("machines.txt", "m1\n\nm2;bob;pw\nm3\n")
                .Tasks(Task("echo", "text=\"on ᤀ{remoteMachine}\""), Setting("remoteMachinesFile", "machines.txt")).Run();
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Equal(new[] { "on m1", "on m2", "on m3" }, run.Output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("on ")));
            // A machine's own user and password do not carry over to the machines after it.
            Assert.DoesNotContain("bob", run.Output.Substring(run.Output.IndexOf("Machine : m3")));
            Assert.Contains("The tasks were run on every machine of the machines file", run.Output);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void IgnoreExitOnErrorLetsTheRunGoOn(bool ignore)
        {
            // The pause gets a non-number; ignoring the error gives exit 0 and reaches "next
            // step", otherwise the run stops with exit 1 and FAILURE.
            var run = new EvtenoRun().Tasks(Task("pause", "seconds=\"x\" ignoreExitOnError=\"" + ignore.ToString().ToLower() + "\"") + Next).Run();
            Assert.Contains("Pause needs a number of seconds, not 'x'.", run.Output);
            Assert.Equal(ignore ? 0 : 1, run.ExitCode);
            Assert.Equal(ignore, run.Output.Contains("The error has been ignored."));
            Assert.Equal(ignore, run.Output.Contains("next step"));
            Assert.Equal(!ignore, run.Output.Contains("FAILURE"));
        }

        /// <summary>A step that ignores its error and stops early does not pass that on to the steps after it.</summary>
        [Fact]
        public void AnIgnoredErrorEndsWithItsStep()
        {
            // The first step fails on a missing amazonServiceURL and ignores it, but the second
            // step's error still ends the run with exit 1.
            var run = new EvtenoRun().Tasks(Task("awsconnect", "accessKeyId=\"k\" secretAccessKey=\"s\" ignoreExitOnError=\"true\"")
                + Task("pause", "seconds=\"x\"") + Next).Run();
            Assert.Contains("Invalid parameter: amazonServiceURL", run.Output);
            Assert.Equal(1, run.ExitCode);
            Assert.DoesNotContain("next step", run.Output);
        }

        /// <summary>Which steps a goto skips is decided by hidden strings; the jumps themselves are taken and the run ends.</summary>
        [Fact]
        public void GotoStepsRecordTheirLabels()
        {
            // The label steps have no command attribute, and the second goto gets its target "two"
            // from a property.
            var run = new EvtenoRun().Tasks(Task("goto", "label=\"one\"") + "<Task label=\"one\" />" + Task("goto", "label=\"ᤀ{next}\"")
                + "<Task label=\"two\" />", "", Property("next", "two")).Run();
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Contains("label 'one' is reached", run.Output);
            Assert.Contains("label 'two' is reached", run.Output);
            Assert.Contains("Done", run.Output);
        }

        /// <summary>A property condition is resolved and tested (continuous mode keeps the properties out of the output);
        /// an error while it is active does not end the run.</summary>
        [Fact]
        public void ConditionStepsResolveTheirPropertyTest()
        {
            // The condition compares color with ᤀ{want}, which resolves to blue; the later pause
            // error still leaves exit code 0.
            var run = new EvtenoRun().Tasks("<Task condition=\"c1\" propertyKey=\"color\" propertyValue=\"ᤀ{want}\" />" + Task("pause", "seconds=\"x\""),
                "", Property("color", "red") + Property("want", "blue")).Run("Tasks.xml", "-c");
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Contains("c1", run.Output);
            Assert.Contains("color", run.Output);
            Assert.Contains("blue", run.Output);
        }

        [Fact]
        public void AFailureStartsTheAfterFailureRunAndEndsWith99()
        {
            // With runTasksAfterFailure on, the failing pause starts the TasksAfterFailure list,
            // the run ends with 99, and the main list's later step is never reached.
            var run = TaskFile(Setting("runTasksAfterFailure", "true"), Task("pause", "seconds=\"x\"") + Next,
                "<TasksAfterFailure>" + Task("echo", "text=\"cleanup\"") + "</TasksAfterFailure>").Run();
            Assert.Equal(99, run.ExitCode);
            Assert.Contains("Running the after-failure tasks ...", run.Output);
            Assert.Contains("Finalizing Evteno processing.", run.Output);
            Assert.DoesNotContain("next step", run.Output);
        }
    }
}
