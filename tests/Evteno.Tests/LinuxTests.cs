/*
 * Drives Evteno task runs over SSH against this same machine and checks each command's effect
 * directly on the local disk, the evteno user's profile, the demo service's marker file and the
 * docker state file. A test builds a run folder with Files and passes task XML to Linux, which
 * puts a connect task first and defines the host and w properties. It then judges the run with Ok
 * or Fails, or by reading results back through File, Directory and Sh. Remote and local paths are
 * the same, so every remote change can be checked with ordinary local calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Evteno.Tests
{
    /// <summary>
    /// Linux steps against the test host that .ci/setup-ssh.sh starts: sshd on 127.0.0.1:22, the
    /// user evteno (password and key, passwordless sudo), the docker CLI stand-in and the
    /// evteno-demo init script. The host is this machine, so the remote files are the run's own
    /// folder, opened to that user.
    /// </summary>
    public class LinuxTests
    {
        /// <summary>
        /// Attribute text spliced into the connect task; this password login is the default for
        /// Linux.
        /// </summary>
        const string Login = "userName=\"evteno\" userPassword=\"evteno-pw\"";
        /// <summary>
        /// Same user but signed in with a private key file; only KeyLoginRunsCommandsAsTheUser uses
        /// it.
        /// </summary>
        const string KeyLogin = "userName=\"evteno\" privateKey=\"/var/lib/evteno-test/id_rsa\"";
        /// <summary>
        /// JSON file where the host's docker command records its containers; the docker tests read
        /// it to check names, env entries and removal.
        /// </summary>
        const string DockerState = "/var/lib/evteno-test/bin/docker-state.json";
        /// <summary>
        /// Marker file whose presence shows whether the evteno-demo service is started.
        /// </summary>
        const string DemoService = "/var/lib/evteno-test/demo/running";

        /// <summary>A run folder with the given files (name, text, ...), writable by the test user.</summary>
        static EvtenoRun Files(params string[] files)
        {
            // Each call gets its own run folder, so tests do not share files.
            var run = new EvtenoRun();
            // Arguments come as name/text pairs, so i steps by two: Files("a.txt", "a", "d/b.txt",
            // "b") writes two files. An odd count makes files[i + 1] throw on the last name. No
            // arguments gives an empty folder.
            for (int i = 0; i < files.Length; i += 2)
            {
                run.Write(files[i], files[i + 1]);
            }
            // Runs after the writes so the mode covers every file: a+rwX gives everyone read and
            // write, and execute only on directories, so the evteno user can enter and change the
            // tree. Files made later with Sh need their own chmod.
            Sh("chmod -R a+rwX " + run.Folder);
            return run;
        }

        /// <summary>Connects to the test host, then runs the tasks; ᤀ{w} is the run folder.</summary>
        static EvtenoRun Linux(EvtenoRun run, string tasks, string login = Login, string settings = "")
        {
            return run.Tasks("<Task command=\"connect\" remoteMachine=\"ᤀ{host}\" " + login + " osType=\"linux\" />" + tasks, settings,
                "<Property name=\"host\" value=\"127.0.0.1\" /><Property name=\"w\" value=\"" + run.Folder + "\" />").RunUnlocked();
        }

        /// <summary>
        /// Passes only if the exit code is zero and "Done" appears. The output is the assertion
        /// message, so a failing run shows its whole log. Returns the run so callers can keep
        /// asserting.
        /// </summary>
        static EvtenoRun Ok(EvtenoRun run)
        {
            Assert.True(run.ExitCode == 0 && run.Output.Contains("Done"), run.Output);
            return run;
        }

        /// <summary>
        /// Requires a non-zero exit code and the expected message together, so a run that fails for
        /// some other reason does not count.
        /// </summary>
        static EvtenoRun Fails(EvtenoRun run, string message)
        {
            Assert.True(run.ExitCode != 0 && run.Output.Contains(message), run.Output);
            return run;
        }

        /// <summary>
        /// Runs a command locally through sh -c and returns its standard output, trimmed. Standard
        /// error is not captured and the exit code is not checked, so callers judge success by the
        /// returned text.
        /// </summary>
        static string Sh(string command)
        {
            // The command goes to sh as one double-quoted argument, so embedded double quotes are
            // escaped with a backslash to keep it whole.
            var info = new ProcessStartInfo("sh", "-c \"" + command.Replace("\"", "\\\"") + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                // Standard output is read to the end before WaitForExit; waiting first could block
                // once the pipe buffer fills.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        // ---------------- Connect and exec ----------------

        [Fact]
        public void ExecRunsTheCommandAndSavesItsOutput()
        {
            // whoami and pwd print one line each into the out property. The brackets in the echo
            // show where the saved value starts.
            var run = Ok(Linux(Files(), "<Task command=\"exec\" shell=\"whoami; pwd\" workingDir=\"ᤀ{w}\" saveOutputToProperty=\"out\" /><Task command=\"echo\" text=\"got [ᤀ{out}]\" />"));
            // The user name followed by the run folder shows the command ran as evteno inside
            // workingDir.
            Assert.Contains("got [evteno\n" + run.Folder, run.Output);
        }

        /// <summary>
        /// Each row gives a shell command, the exit attributes, the expected run exit code and a
        /// message from the exec task's judgement.
        /// </summary>
        [Theory]
        [InlineData("sh -c 'exit 4'", "", 4, "returning error code: 4")]
        [InlineData("sh -c 'exit 3'", "successOnExitCode=\"1,3\"", 0, "listed in success keyword")]
        [InlineData("true", "failureOnExitCode=\"0\"", 0, "failed, returning error code: 0")]
        [InlineData("false", "ignoreExitOnError=\"true\"", 0, "continue on error is in effect")]
        public void ExecJudgesTheExitCode(string shell, string attributes, int exitCode, string message)
        {
            var run = Linux(Files(), "<Task command=\"exec\" shell=\"" + shell + "\" " + attributes + " /><Task command=\"echo\" text=\"after\" />");
            Assert.True(run.ExitCode == exitCode && run.Output.Contains(message), run.Output);
            // The following echo runs only when the attributes let the run go on. "after" is
            // expected exactly when attributes are given and do not start with "failure": it
            // appears in the successOnExitCode and ignoreExitOnError rows but not in the bare and
            // failureOnExitCode rows.
            Assert.Equal(attributes.Length != 0 && !attributes.StartsWith("failure"), run.Output.Contains("after"));
        }

        [Fact]
        public void ExecWithSudoKeepsChainsAndRedirects()
        {
            // XML-escaped, the command reads "false && echo not-$(id -un); id -un 2>&1". With sudo
            // enabled, the && chain must short-circuit and the redirect must stay on id.
            var run = Ok(Linux(Files(), "<Task command=\"exec\" shell=\"false &amp;&amp; echo not-$(id -un); id -un 2&gt;&amp;1\" />", Login, "<Setting name=\"sudoEnabled\" value=\"true\" />"));
            // "root" on a line of its own shows the last command ran under sudo. The absence of
            // "not-root" shows the && still skipped the echo.
            Assert.True(run.Output.Contains("\nroot\n") && !run.Output.Contains("not-root"), run.Output);
        }

        [Fact]
        public void KeyLoginRunsCommandsAsTheUser()
        {
            var run = Ok(Linux(Files(), "<Task command=\"exec\" shell=\"id -un\" />", KeyLogin));
            Assert.Contains("evteno", run.Output);
        }

        [Fact]
        public void WrongPasswordStopsAtTheLogin()
        {
            // A bad password must stop the run at the connect step with the SSH server's refusal.
            Fails(Linux(Files(), "<Task command=\"exec\" shell=\"id\" />", "userName=\"evteno\" userPassword=\"wrong\""), "Permission denied");
        }

        [Fact]
        public void WithoutAPurchasedUnlockTheConnectStops()
        {
            // Uses Run, not RunUnlocked, with only the connect task, so the failure can come from
            // the unlock check alone.
            var run = Files().Tasks("<Task command=\"connect\" remoteMachine=\"ᤀ{host}\" " + Login + " osType=\"linux\" />", "",
                "<Property name=\"host\" value=\"127.0.0.1\" />").Run();
            Fails(run, "Component is not unlocked");
        }

        [Fact]
        public void OsAutoDetectFindsLinux()
        {
            // Expects the task's line format: the host address, then "...", then the detected
            // system.
            Assert.Contains("127.0.0.1 ...Linux", Ok(Linux(Files(), "<Task command=\"osautodetect\" remoteMachine=\"ᤀ{host}\" />")).Output);
        }

        [Theory]
        [InlineData("", "CONNECTED")]
        [InlineData("failIfUp=\"true\"", "should be down")]
        public void MachineStatusChecksTheSshPort(string attributes, string message)
        {
            var run = Linux(Files(), "<Task command=\"linuxmachinestatus\" " + attributes + " />");
            // Without attributes a reachable SSH port reports CONNECTED and succeeds. With
            // failIfUp the same live port must fail with "should be down".
            Assert.True(run.Output.Contains(message) && (run.ExitCode == 0) == (attributes.Length == 0), run.Output);
        }

        // ---------------- Files over SFTP ----------------

        [Fact]
        public void GetFilesListListsTheTree()
        {
            // Full names, one per line, with the top folder's file listed just before the
            // subfolder's file.
            var run = Ok(Linux(Files("d/a.txt", "a", "d/sub/c.txt", "c"), "<Task command=\"linuxgetfileslist\" path=\"ᤀ{w}/d\" recursive=\"true\" fullName=\"true\" />"));
            Assert.Contains(run.PathOf("d/a.txt") + "\n" + run.PathOf("d/sub/c.txt"), run.Output);
        }

        [Fact]
        public void ReadTextFilePrintsTheText()
        {
            Assert.Contains("remote text", Ok(Linux(Files("r.txt", "remote text"), "<Task command=\"linuxreadtextfile\" file=\"ᤀ{w}/r.txt\" />")).Output);
        }

        [Fact]
        public void WriteTextFileRewritesTheFile()
        {
            // overwrite true and append false replace "old" entirely, and the written text ends
            // with a newline.
            var run = Ok(Linux(Files("w.txt", "old"), "<Task command=\"linuxwritetextfile\" file=\"ᤀ{w}/w.txt\" text=\"new line\" overwrite=\"true\" append=\"false\" />"));
            Assert.Equal("new line\n", run.Read("w.txt"));
        }

        [Fact]
        public void GetValueFromTextFilePrintsTheKeyAndValue()
        {
            // text is the key prefix searched for; the output must show the whole matching line,
            // key and value.
            Assert.Contains("port=8080", Ok(Linux(Files("v.cfg", "name: x\nport=8080\n"), "<Task command=\"linuxgetvaluefromtextfile\" file=\"ᤀ{w}/v.cfg\" text=\"port=\" />")).Output);
        }

        [Theory]
        [InlineData("linuxisfileexist", "file", "there.txt", true)]
        [InlineData("linuxisfileexist", "file", "gone.txt", false)]
        [InlineData("linuxisfileexist", "minSize=\"1\" file", "there.txt", false)]
        [InlineData("linuxisfilenotexist", "file", "gone.txt", true)]
        [InlineData("linuxisdirectoryexist", "directory", "dir", true)]
        [InlineData("linuxisdirectorynotexist", "directory", "dir", false)]
        public void ExistenceChecksAnswerForThePath(string command, string attribute, string name, bool passes)
        {
            // The attribute column can carry an extra attribute before the path's name, as the
            // minSize row does. {{w}} in the interpolated string yields the literal {w}. "dir/f"
            // is written only so that dir exists.
            var run = Linux(Files("there.txt", "there", "dir/f", "x"), $"<Task command=\"{command}\" {attribute}=\"ᤀ{{w}}/{name}\" />");
            Assert.True((run.ExitCode == 0) == passes, run.Output);
        }

        [Fact]
        public void CopyLocalFileToRemoteUploads()
        {
            // Source and target are both in the run folder, since the local and remote machines
            // are the same.
            var run = Ok(Linux(Files("local/up.txt", "up"), "<Task command=\"linuxcopylocalfiletoremote\" sourceFileName=\"ᤀ{w}/local/up.txt\" targetFileName=\"ᤀ{w}/up.txt\" overwrite=\"true\" />"));
            Assert.Equal("up", run.Read("up.txt"));
        }

        [Fact]
        public void CopyRemoteFileToLocalDownloads()
        {
            var run = Ok(Linux(Files("down.txt", "down"), "<Task command=\"linuxcopyremotefiletolocal\" sourceFileName=\"ᤀ{w}/down.txt\" targetFileName=\"ᤀ{w}/got.txt\" overwrite=\"true\" />"));
            Assert.Equal("down", run.Read("got.txt"));
        }

        [Theory]
        [InlineData("true")]
        [InlineData("false")]
        public void CopyRemoteDirectoryToLocalCopiesTheTree(string overwrite)
        {
            // Both overwrite values must copy into the new copy folder, including the two files
            // one level down.
            var run = Ok(Linux(Files("d/a.txt", "a", "d/sub/c.txt", "c", "d/sub/e.txt", "e"), $"<Task command=\"linuxcopyremotedirectorytolocal\" sourceDirectoryName=\"ᤀ{{w}}/d\" targetDirectoryName=\"ᤀ{{w}}/copy\" overwrite=\"{overwrite}\" recursive=\"true\" />"));
            Assert.Equal("c", run.Read("copy/sub/c.txt"));
            Assert.Equal("e", run.Read("copy/sub/e.txt"));
        }

        // ---------------- Files through shell commands ----------------

        [Fact]
        public void CreateDirectoryMakesTheParents()
        {
            // parents="true" must create both a and a/b, since a does not exist yet.
            var run = Ok(Linux(Files(), "<Task command=\"linuxcreatedirectory\" directory=\"ᤀ{w}/a/b\" parents=\"true\" />"));
            Assert.True(Directory.Exists(run.PathOf("a/b")));
        }

        [Fact]
        public void RemoveDirectoryRemovesTheTree()
        {
            // The space in "t s" checks that the directory name is quoted in the shell command.
            var run = Ok(Linux(Files("t s/s/f.txt", "x"), "<Task command=\"linuxremovedirectory\" directory=\"ᤀ{w}/t s\" force=\"true\" />"));
            Assert.False(Directory.Exists(run.PathOf("t s")));
        }

        [Fact]
        public void DeleteRemovesTheFile()
        {
            var run = Ok(Linux(Files("del.txt", "x"), "<Task command=\"linuxdelete\" file=\"ᤀ{w}/del.txt\" />"));
            Assert.False(File.Exists(run.PathOf("del.txt")));
        }

        [Theory]
        [InlineData("s.conf", "/opt/old", "")]
        [InlineData("it's s.conf", "it's", "")]
        [InlineData("s.conf", "/opt/o.d", " cleanRegexTextEnabled=\"false\"")]
        public void SearchAndReplaceEditsTheFile(string file, string searchFor, string fields)
        {
            // The file starts as "root=<searchFor>/app" and must become "root=/srv/new/app". The
            // rows cover slashes in the pattern, an apostrophe in both file name and pattern, and
            // a dot with cleanRegexTextEnabled off.
            var run = Ok(Linux(Files(file, "root=" + searchFor + "/app\n"), $"<Task command=\"linuxsearchandreplace\" file=\"ᤀ{{w}}/{file}\" searchFor=\"{searchFor}\" replaceWith=\"/srv/new\"{fields} />"));
            Assert.Equal("root=/srv/new/app\n", run.Read(file));
        }

        [Fact]
        public void RenameRenamesTheFile()
        {
            var run = Ok(Linux(Files("a.txt", "a"), "<Task command=\"linuxrename\" source=\"ᤀ{w}/a.txt\" target=\"ᤀ{w}/b.txt\" />"));
            Assert.Equal("a", run.Read("b.txt"));
        }

        [Fact]
        public void MoveReplacesTheTarget()
        {
            var run = Ok(Linux(Files("m.txt", "moved", "t/m.txt", "old"), "<Task command=\"linuxmove\" source=\"ᤀ{w}/m.txt\" target=\"ᤀ{w}/t/m.txt\" />"));
            // The existing target is replaced by the moved text, and the source is gone.
            Assert.True(run.Read("t/m.txt") == "moved" && !File.Exists(run.PathOf("m.txt")));
        }

        [Theory]
        [InlineData("false", "t.txt", "old")]
        [InlineData("true", "new.txt", "up")]
        public void CopyFromLocalKeepsAnExistingTargetWithoutOverwrite(string overwrite, string target, string text)
        {
            // The source is a plain relative name, not under ᤀ{w}. Without overwrite the existing
            // t.txt must keep "old" and the run must fail. With overwrite, new.txt gets "up" and
            // the run succeeds.
            var run = Linux(Files("up.txt", "up", "t.txt", "old"), $"<Task command=\"linuxcopy\" source=\"up.txt\" target=\"ᤀ{{w}}/{target}\" overwrite=\"{overwrite}\" />");
            Assert.True(run.Read(target) == text && (run.ExitCode == 0) == (overwrite == "true"), run.Output);
        }

        [Fact]
        public void CopyQuotesNamesWithSpacesAndQuotes()
        {
            // The target name contains "; touch x.txt". If it reached the shell unquoted, x.txt
            // would be created, so the test needs the literal file and no x.txt. The source name
            // also carries an apostrophe.
            var run = Ok(Linux(Files("it's a.txt", "q"), "<Task command=\"linuxcopy\" source=\"ᤀ{w}/it's a.txt\" target=\"ᤀ{w}/b; touch x.txt\" overwrite=\"true\" />"));
            Assert.True(run.Read("b; touch x.txt") == "q" && !File.Exists(run.PathOf("x.txt")));
        }

        [Fact]
        public void CopyDirectoryCopiesTheTree()
        {
            // The copied tree must keep its nested sub folder under the new e folder.
            var run = Ok(Linux(Files("d/sub/c.txt", "c"), "<Task command=\"linuxcopydirectory\" source=\"ᤀ{w}/d\" target=\"ᤀ{w}/e\" overwrite=\"true\" />"));
            Assert.Equal("c", run.Read("e/sub/c.txt"));
        }

        [Fact]
        public void RsyncCopyMirrorsTheTree()
        {
            // The trailing slash on the source makes rsync copy d's contents, so the file lands at
            // mirror/sub/c.txt rather than mirror/d/sub/c.txt.
            var run = Ok(Linux(Files("d/sub/c.txt", "c"), "<Task command=\"linuxrsynccopy\" source=\"ᤀ{w}/d/\" target=\"ᤀ{w}/mirror\" />"));
            Assert.Equal("c", run.Read("mirror/sub/c.txt"));
        }

        [Fact]
        public void TarPacksTheFolder()
        {
            // file is given without an extension and the archive is expected at pack.tar.bz2. tar
            // -tjf lists it as bzip2, and EndsWith allows any path prefix on the last entry.
            var run = Ok(Linux(Files("d/c.txt", "c"), "<Task command=\"linuxtar\" file=\"ᤀ{w}/pack\" source=\"ᤀ{w}/d\" />"));
            Assert.EndsWith("d/c.txt", Sh("tar -tjf " + run.PathOf("pack.tar.bz2")));
        }

        [Fact]
        public void UnTarUnpacksIntoTheTarget()
        {
            // out/keep makes sure the out folder already exists before the untar.
            var run = Files("d/c.txt", "c", "out/keep", "");
            // The archive is built locally with -C so its entries start with d/. It is created
            // after Files ran its chmod, so it needs its own a+r for the evteno user.
            Sh($"tar -czf {run.PathOf("p.tgz")} -C {run.Folder} d && chmod a+r {run.PathOf("p.tgz")}");
            Ok(Linux(run, "<Task command=\"linuxuntar\" file=\"ᤀ{w}/p.tgz\" target=\"ᤀ{w}/out\" />"));
            Assert.Equal("c", run.Read("out/d/c.txt"));
        }

        [Fact]
        public void LinkNameMakesASymbolicLinkAndUnlinkRemovesIt()
        {
            var run = Ok(Linux(Files("target.txt", "t"), "<Task command=\"linuxlinkname\" source=\"ᤀ{w}/target.txt\" target=\"ᤀ{w}/link\" />"));
            // readlink prints the link's stored target, which must be the target file's full path.
            Assert.Equal(run.PathOf("target.txt"), Sh("readlink " + run.PathOf("link")));
            Ok(Linux(run, "<Task command=\"linuxunlinkname\" file=\"ᤀ{w}/link\" />"));
            // Unlinking removes only the link; the file it pointed to must remain.
            Assert.True(!File.Exists(run.PathOf("link")) && File.Exists(run.PathOf("target.txt")));
        }

        [Fact]
        public void DiffBetweenTwoFilesShowsTheOtherLines()
        {
            // The expected text is the task's header line followed by the line that file2 has and
            // file1 lacks.
            Assert.Contains("different lines in file for you.\nbeta", Ok(Linux(Files("1.txt", "alpha\n", "2.txt", "beta\n"), "<Task command=\"linuxdiffbetweentwofiles\" file1=\"ᤀ{w}/1.txt\" file2=\"ᤀ{w}/2.txt\" />")).Output);
        }

        [Fact]
        public void ChownWithSudoHandsTheFileOver()
        {
            // The file is created by the account running the tests, so handing it to evteno needs
            // the sudo setting.
            var run = Files("root.txt", "x");
            Ok(Linux(run, "<Task command=\"linuxchown\" path=\"ᤀ{w}/root.txt\" owner=\"evteno\" />", Login, "<Setting name=\"sudoEnabled\" value=\"true\" />"));
            // stat -c %U prints the owner's name. "FAILED" must also be absent from the output.
            Assert.True(Sh("stat -c %U " + run.PathOf("root.txt")) == "evteno" && !run.Output.Contains("FAILED"), run.Output);
        }

        [Fact]
        public void WgetFetchesTheUrl()
        {
            var listener = new HttpListener();
            // Random.Next's upper bound is exclusive, so the port falls between 20000 and 29999.
            int port = new Random().Next(20000, 30000);
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Serves exactly one request: GetContext blocks until the wget task connects, then the
            // body "served" is sent and the response closed.
            var serve = Task.Run(() =>
            {
                var context = listener.GetContext();
                var body = System.Text.Encoding.UTF8.GetBytes("served");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            var run = Ok(Linux(Files(), $"<Task command=\"linuxwget\" url=\"http://127.0.0.1:{port}/f\" target=\"ᤀ{{w}}/f.txt\" />"));
            // The listener is stopped only after the run, while the single request has already
            // been answered.
            listener.Stop();
            Assert.Equal("served", run.Read("f.txt"));
        }

        [Theory]
        [InlineData("<Task command=\"linuxreadtextfile\" file=\"ᤀ{w}/none.txt\" />", "No such file")]
        [InlineData("<Task command=\"linuxcopy\" source=\"ᤀ{w}/none.txt\" target=\"ᤀ{w}/x\" />", "does not exist in that directory")]
        [InlineData("<Task command=\"linuxmove\" source=\"ᤀ{w}/none.txt\" target=\"ᤀ{w}/x\" />", "File not found")]
        [InlineData("<Task command=\"linuxgetfileslist\" path=\"ᤀ{w}/none\" />", "Fail to open directory")]
        public void MissingPathsEndWithTheirMessage(string task, string message)
        {
            // Each row pairs a task on a path that was never created with the message that task
            // gives for it.
            Fails(Linux(Files(), task), message);
        }

        [Theory]
        [InlineData("<Task command=\"linuxcreatedirectory\" />", "does not give the 'directory' to create.")]
        [InlineData("<Task command=\"linuxchangedns\" oldDNS=\"10.0.0.1\" />", "You did not specify an 'newDNS' setting")]
        [InlineData("<Task command=\"docker\" />", "A 'containerName' or an 'imageName' is required")]
        [InlineData("<Task command=\"linuxmultios\" action=\"fly\" />", "Action 'fly' is not a valid action")]
        [InlineData("<Task command=\"linuxsearchandreplace\" file=\"ᤀ{w}/x\" searchFor=\"a\" />", "A 'replaceWith' to replace in the file was not given")]
        [InlineData("<Task command=\"linuxsetservice\" name=\"x\" type=\"service\" />", "The status given is not one of start, stop, restart or reload")]
        public void EmptyOrWrongFieldsGetTheCodesMessage(string task, string message)
        {
            // The messages are matched as literal text, so changing a task's wording breaks these
            // rows.
            Fails(Linux(Files(), task), message);
        }

        // ---------------- INI files ----------------

        [Theory]
        [InlineData("other", "port", "8080", "[main]\nport=80\n[other]\nport=8080\n")]
        [InlineData("other", "port", "80", "[main]\nport=80\n[other]\nport=80\n")]
        [InlineData("main", "host", "h", "[main]\nport=80\nhost=h\n\n[other]\nport=81\n\n")]
        public void ModifyValueInIniChangesTheKeyInItsSection(string section, string key, string value, string ini)
        {
            // The file starts as "[main] port=80, [other] port=81". Changing port in other leaves
            // main's port=80 alone. Adding a missing key appends it at the end of its section, and
            // that row's expected text also has a blank line after each section.
            var run = Ok(Linux(Files("a.ini", "[main]\nport=80\n[other]\nport=81\n"), $"<Task command=\"linuxmodifyvalueiniini\" file=\"ᤀ{{w}}/a.ini\" section=\"{section}\" key=\"{key}\" value=\"{value}\" />"));
            Assert.Equal(ini, run.Read("a.ini"));
        }

        [Fact]
        public void WriteIniFileAddsTheSectionAndKey()
        {
            var run = Ok(Linux(Files("a.ini", "[main]\nport=80\n"), "<Task command=\"linuxwriteinifile\" file=\"ᤀ{w}/a.ini\" section=\"extra\" key=\"mode\" value=\"fast\" />"));
            // A section not yet in the file is appended at the end, with its key under it.
            Assert.Equal("[main]\nport=80\n[extra]\nmode=fast\n", run.Read("a.ini"));
        }

        [Fact]
        public void ReadIniFilePrintsTheValue()
        {
            // The value is expected on the line right after the task's success text.
            Assert.Contains("with out any errors\n8080", Ok(Linux(Files("a.ini", "[main]\nport=8080\n"), "<Task command=\"linuxreadinifile\" file=\"ᤀ{w}/a.ini\" key=\"port\" />")).Output);
        }

        // ---------------- System ----------------

        [Fact]
        public void OperatingSystemVersionMatchesTheHost()
        {
            // Parses /etc/os-release into key/value pairs. Only lines with exactly one '=' are
            // kept, and surrounding quotes are trimmed. Indexing ID or VERSION_ID throws if the
            // host's file lacks them.
            var release = File.ReadAllLines("/etc/os-release").Select(l => l.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1].Trim('"'));
            // The host's own ID and VERSION_ID must pass.
            Ok(Linux(Files(), $"<Task command=\"linuxoperatingsystemversion\" distributorID=\"{release["ID"]}\" version=\"{release["VERSION_ID"]}\" />"));
            // A different distributor must fail, and the message names the expected one.
            Fails(Linux(Files(), "<Task command=\"linuxoperatingsystemversion\" distributorID=\"centos\" />"), "Expected: centos");
            var run = Linux(Files(), $"<Task command=\"linuxoperatingsystemversion\" distributorID=\"centos\" version=\"{release["VERSION_ID"]}\" ignoreExitOnError=\"true\" />");
            // With ignoreExitOnError the mismatch is still printed, but the "VALIDATE LINUX
            // VERSION" text must not appear.
            Assert.True(run.Output.Contains("Expected: centos") && !run.Output.Contains("VALIDATE LINUX VERSION"), run.Output);
        }

        [Theory]
        [InlineData("{release}", true)]
        [InlineData("{major}+", true)]
        [InlineData("1.99+", true)]
        [InlineData("999+", false)]
        [InlineData("1-", false)]
        public void KernelVersionChecksTheRelease(string version, bool passes)
        {
            string release = File.ReadAllText("/proc/sys/kernel/osrelease").Trim();
            // {release} becomes the full kernel release and {major} its first dotted part. The
            // rows expect a trailing + to accept releases at or above the number and a trailing -
            // to accept those at or below it. On 6.1.0, "6.1.0", "6+" and "1.99+" pass while
            // "999+" and "1-" fail.
            var run = Linux(Files(), "<Task command=\"linuxkernelversion\" version=\"" + version.Replace("{release}", release).Replace("{major}", release.Split('.')[0]) + "\" />");
            Assert.True((run.ExitCode == 0) == passes, run.Output);
        }

        [Fact]
        public void EnvironmentVariableIsAddedToAndRemovedFromTheProfile()
        {
            // A random suffix keeps the names apart from earlier runs, since .profile persists
            // between runs. longer starts with name, so removing name must not remove longer.
            string name = "EVT_" + Guid.NewGuid().ToString("N").Substring(0, 6), longer = name + "_KEEP";
            Ok(Linux(Files(), $"<Task command=\"linuxaddenvironmentvariable\" name=\"{name}\" value=\"42\" /><Task command=\"linuxaddenvironmentvariable\" name=\"{longer}\" value=\"1\" />"));
            // The export line is expected in the evteno user's .profile, ending in a newline.
            Assert.Contains("export " + name + "=42\n", File.ReadAllText("/home/evteno/.profile"));
            Ok(Linux(Files(), $"<Task command=\"linuxremoveenvironmentvariable\" name=\"{name}\" />"));
            string profile = File.ReadAllText("/home/evteno/.profile");
            // After removing name, its export is gone while the longer, prefix-sharing variable
            // stays intact.
            Assert.True(!profile.Contains("export " + name + "=") && profile.Contains("export " + longer + "=1\n"), profile);
            Ok(Linux(Files(), $"<Task command=\"linuxremoveenvironmentvariable\" name=\"{longer}\" />"));
            // longer contains name, so this single check shows both exports are now gone.
            Assert.DoesNotContain(name, File.ReadAllText("/home/evteno/.profile"));
        }

        [Fact]
        public void SetServiceStartsAndStopsTheService()
        {
            Ok(Linux(Files(), "<Task command=\"linuxsetservice\" name=\"evteno-demo\" type=\"service\" status=\"start\" />"));
            // Starting the service must create the marker file, and stopping it must remove it.
            Assert.True(File.Exists(DemoService));
            Ok(Linux(Files(), "<Task command=\"linuxsetservice\" name=\"evteno-demo\" type=\"service\" status=\"stop\" />"));
            Assert.False(File.Exists(DemoService));
            // An unknown type with ignoreExitOnError must not print "ignored." followed by "OK".
            Assert.DoesNotContain("ignored.\nOK", Linux(Files(), "<Task command=\"linuxsetservice\" name=\"evteno-demo\" type=\"bogus\" status=\"start\" ignoreExitOnError=\"true\" />").Output);
        }

        [Theory]
        [InlineData("<Task command=\"linuxsetservice\" name=\"evteno-demo\" type=\"chkconfig\" status=\"start\" />", "'chkconfig' was not found")]
        [InlineData("<Task command=\"linuxsetservicestartuptype\" name=\"evteno-demo\" type=\"automatic\" />", "Could not change the startup type")]
        [InlineData("<Task command=\"linuxsethostname\" newHostName=\"other\" />", "'/etc/sysconfig/network' does not exist")]
        [InlineData("<Task command=\"linuxinstallpackage\" name=\"sl\" />", "Cannot find the distributor")]
        public void RedHatToolsAreMissingOnTheDebianHost(string task, string message)
        {
            var run = Linux(Files(), task);
            // Only the message is checked; the exit code is left unasserted.
            Assert.True(run.Output.Contains(message), run.Output);
        }

        [Fact]
        public void KillProcessChecksWhetherTheProcessRuns()
        {
            // Both the name form and the cmd form with an hours limit succeed when no matching
            // process runs.
            Ok(Linux(Files(), "<Task command=\"linuxkillprocess\" name=\"no-such-process\" /><Task command=\"linuxkillprocess\" cmd=\"no-such-process\" hours=\"1\" />"));
            // sshd is running because it serves this very connection, so the task must report it
            // found and fail.
            Fails(Linux(Files(), "<Task command=\"linuxkillprocess\" name=\"sshd\" />"), "The process 'sshd' was found");
        }

        // ---------------- Docker ----------------

        [Fact]
        public void DockerRunsAndManagesAContainer()
        {
            // A random name keeps containers from other runs, still listed in the state file, from
            // colliding.
            string name = "c" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var run = Files();
            // A single run pulls, runs with two env entries, execs, stops, starts, stops again and
            // renames. The steps depend on this order.
            Ok(Linux(run, "<Task command=\"docker\" action=\"pull\" imageName=\"alpine\" />"
                + $"<Task command=\"docker\" action=\"run\" containerName=\"{name}\" containerHostName=\"h\" imageName=\"alpine\" shell=\"/bin/sh\" env=\"A=1;B=2\" />"
                + $"<Task command=\"docker\" action=\"exec\" containerName=\"{name}\" shell=\"touch ᤀ{{w}}/made\" />"
                + $"<Task command=\"docker\" action=\"stop\" containerName=\"{name}\" />"
                + $"<Task command=\"docker\" action=\"start\" containerName=\"{name}\" />"
                + $"<Task command=\"docker\" action=\"stop\" containerName=\"{name}\" />"
                + $"<Task command=\"docker\" action=\"rename\" containerName=\"{name}\" containerNewName=\"{name}x\" />"));
            string state = File.ReadAllText(DockerState);
            // The made file shows the exec step's command took effect. The state file must show
            // the renamed container and the "A=1" env entry.
            Assert.True(File.Exists(run.PathOf("made")) && state.Contains($"\"name\": \"{name}x\"") && state.Contains("\"A=1\""), state);
            Ok(Linux(run, $"<Task command=\"docker\" action=\"removecontainer\" containerName=\"{name}x\" />"));
            // The old name is a prefix of the new one, so its absence shows the renamed record is
            // gone too.
            Assert.DoesNotContain(name, File.ReadAllText(DockerState));
        }

        [Fact]
        public void DockerRefusesToRemoveARunningContainer()
        {
            string name = "c" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Fails(Linux(Files(), $"<Task command=\"docker\" action=\"run\" containerName=\"{name}\" containerHostName=\"h\" imageName=\"alpine\" shell=\"/bin/sh\" />"
                + $"<Task command=\"docker\" action=\"removecontainer\" containerName=\"{name}\" />"), "is running: stop it first");
            // Removing with force succeeds and also cleans up the container.
            Ok(Linux(Files(), $"<Task command=\"docker\" action=\"removecontainer\" containerName=\"{name}\" force=\"true\" />"));
        }
    }
}
