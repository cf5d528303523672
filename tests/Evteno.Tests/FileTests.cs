/*
 * File and folder commands of Evteno, checked by running each one inside a throwaway folder tree
 * and then looking at the files left behind, the text written, the exit code and the messages
 * printed. Every run first connects to localhost, then runs the command under test; "~" in field
 * values is swapped for the run's folder before Tasks.xml is written, and the same swap is made
 * backwards in the output, so paths in expected messages read "~/…". Tree builds the starting
 * layout each case works on, and cases that need more files add them to that tree before running.
 * Line endings are folded to "\n" before text is compared, so the expected strings use only "\n".
 */
using System;
using System.IO;
using Xunit;

namespace Evteno.Tests
{
    /// <summary>
    /// Each case starts from a fresh tree, so no case depends on another.
    /// </summary>
    public class FileTests
    {
        /// <summary>
        /// Every task list starts with this connect step, so the file commands run against the
        /// local machine.
        /// </summary>
        const string Connect = "<Task command=\"connect\" remoteMachine=\"localhost\" userName=\"evteno\" osType=\"windows\" />";
        /// <summary>
        /// Content of a.txt: 8 + 9 = 17 bytes, and reused as expected text in several cases.
        /// </summary>
        const string A = "port=80\nhost=web\n";

        /// <summary>a.txt, b.log, sub/c.txt, sub/c.log, sub/deep/c.txt, sub/deep/d.txt, sub/logs/e.txt, old1/x.txt, old2/.</summary>
        static EvtenoRun Tree()
        {
            var run = new EvtenoRun().Write("a.txt", A).Write("b.log", "b\n").Write("sub/c.txt", "c\n").Write("sub/c.log", "c\n")
                .Write("sub/deep/c.txt", "c\n").Write("sub/deep/d.txt", "d\n").Write("sub/logs/e.txt", "e\n").Write("old1/x.txt", "x\n");
            Directory.CreateDirectory(run.PathOf("old2"));
            return run;
        }

        /// <summary>Runs the tasks after a localhost connect; "~" in them is the run's folder.</summary>
        static EvtenoRun Run(EvtenoRun run, string tasks) => run.Tasks(Connect + tasks.Replace("~", run.Folder)).Run();

        /// <summary>
        /// Runs the tasks on a fresh default tree.
        /// </summary>
        static EvtenoRun Run(string tasks) => Run(Tree(), tasks);

        /// <summary>
        /// Unlike the engine tests' helper, fields is required here.
        /// </summary>
        static string Task(string command, string fields) => "<Task command=\"" + command + "\" " + fields + " />";

        /// <summary>
        /// A name counts as present whether it is a file or a folder.
        /// </summary>
        static bool Exists(EvtenoRun run, string name) => File.Exists(run.PathOf(name)) || Directory.Exists(run.PathOf(name));

        /// <summary>
        /// Folds CRLF to LF, then turns the run's folder path back into "~" so expected messages
        /// can name paths as "~/…".
        /// </summary>
        static string Output(EvtenoRun run) => run.Output.Replace("\r\n", "\n").Replace(run.Folder, "~");

        /// <summary>
        /// The output is the assertion message, so a wrong exit code shows what the program
        /// printed.
        /// </summary>
        static void AssertExit(int exitCode, EvtenoRun run) => Assert.True(run.ExitCode == exitCode, run.Output);

        /// <summary>
        /// Names in present must exist after the run and names in absent must not. copydirectory
        /// puts sub's contents straight into copy, and cleanupfile "c.*" also reaches
        /// sub/deep/c.txt, so it searches subfolders.
        /// </summary>
        [Theory]
        [InlineData("copy", "source=\"~/a.txt\" target=\"~/sub/a2.txt\"", "a.txt;sub/a2.txt", "")]
        [InlineData("copydirectory", "source=\"~/sub\" target=\"~/copy\"", "sub/c.txt;copy/c.txt;copy/deep/d.txt;copy/logs/e.txt", "")]
        [InlineData("move", "source=\"~/a.txt\" target=\"~/sub/a.txt\"", "sub/a.txt", "a.txt")]
        [InlineData("move", "source=\"~/sub/deep/c.txt\" target=\"~/sub/\" overwrite=\"true\"", "sub/c.txt;sub/c.log;sub/deep/d.txt", "sub/deep/c.txt")]
        [InlineData("movedirectory", "source=\"~/sub\" target=\"~/moved\"", "moved/c.txt;moved/deep/d.txt", "sub")]
        [InlineData("rename", "source=\"~/old1\" target=\"~/new1\"", "new1/x.txt", "old1")]
        [InlineData("delete", "file=\"~/b.log\"", "a.txt", "b.log")]
        [InlineData("createdirectory", "directory=\"~/made/inner\"", "made/inner", "")]
        [InlineData("removedirectory", "directory=\"~/sub\" force=\"true\"", "a.txt", "sub")]
        [InlineData("removedirs", "directory=\"~/sub\"", "a.txt", "sub")]
        [InlineData("cleanupfile", "path=\"~/sub\" fileName=\"c.*\"", "sub/deep/d.txt;sub/logs/e.txt", "sub/c.txt;sub/c.log;sub/deep/c.txt")]
        [InlineData("cleanupdirectory", "path=\"~\" directoryName=\"old*\"", "sub/c.txt", "old1;old2")]
        public void CommandsChangeTheTree(string command, string fields, string present, string absent)
        {
            // The tree is rebuilt for every case, so removals in one case cannot affect another.
            var run = Run(Task(command, fields));
            AssertExit(0, run);
            // An empty list splits to no names, so an empty present or absent string checks
            // nothing.
            foreach (var name in present.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) { Assert.True(Exists(run, name), name + " is missing\n" + run.Output); }
            foreach (var name in absent.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) { Assert.False(Exists(run, name), name + " is left\n" + run.Output); }
        }

        /// <summary>
        /// appendNewLine puts a line break before the added text, while append adds it straight
        /// after A; with textOverwrite false, a.txt stays exactly A.
        /// </summary>
        [Theory]
        [InlineData("writetextfile", "file=\"~/new.txt\" text=\"hello\"", "new.txt", "hello")]
        [InlineData("writetextfile", "file=\"~/a.txt\" text=\"more\" append=\"true\"", "a.txt", A + "more")]
        [InlineData("writetextfile", "file=\"~/a.txt\" text=\"more\" appendNewLine=\"true\"", "a.txt", A + "\nmore")]
        [InlineData("writetextfile", "file=\"~/a.txt\" text=\"host=web\" textOverwrite=\"false\"", "a.txt", A)]
        [InlineData("searchandreplace", "file=\"~/a.txt\" searchFor=\"80\" replaceWith=\"8080\"", "a.txt", "port=8080\nhost=web\n")]
        [InlineData("searchandreplace", "file=\"~/sub/deep/d.txt\" searchFor=\"d\" replaceWith=\"\" textFromFile=\"~/a.txt\"", "sub/deep/d.txt", A + "\n\n")]
        public void CommandsWriteTheText(string command, string fields, string file, string text)
        {
            var run = Run(Task(command, fields));
            AssertExit(0, run);
            // CRLF is folded to LF so the expected strings can use "\n" alone.
            Assert.Equal(text, run.Read(file).Replace("\r\n", "\n"));
        }

        /// <summary>
        /// v.txt holds one line; the expected output shows each value printed on its own line,
        /// ending at the comma and without the trailing space.
        /// </summary>
        [Theory]
        [InlineData("readtextfile", "file=\"~/a.txt\"", A)]
        [InlineData("getvaluefromtextfile", "file=\"~/v.txt\" text=\"name:\"", "\nname: alpha\n")]
        [InlineData("getvaluefromtextfile", "file=\"~/v.txt\" text=\"port=\"", "\nport=80\n")]
        public void CommandsPrintTheText(string command, string fields, string expected)
        {
            var run = Run(Tree().Write("v.txt", "name: alpha, port=80 \n"), Task(command, fields));
            AssertExit(0, run);
            Assert.Contains(expected, Output(run));
        }

        /// <summary>
        /// a.txt is 17 bytes, so minSize 16 passes and 17 fails: its size has to be above minSize.
        /// </summary>
        [Theory]
        [InlineData("isfileexist", "file=\"~/a.txt\"", 0)]
        [InlineData("isfileexist", "file=\"~/none.txt\"", 1)]
        [InlineData("isfileexist", "file=\"~/a.txt\" minSize=\"16\"", 0)]
        [InlineData("isfileexist", "file=\"~/a.txt\" minSize=\"17\"", 1)]
        [InlineData("isfilenotexist", "file=\"~/none.txt\"", 0)]
        [InlineData("isfilenotexist", "file=\"~/a.txt\"", 1)]
        [InlineData("isdirectoryexist", "directory=\"~/sub\"", 0)]
        [InlineData("isdirectoryexist", "directory=\"~/none\"", 1)]
        [InlineData("isdirectorynotexist", "directory=\"~/none\"", 0)]
        [InlineData("isdirectorynotexist", "directory=\"~/sub\"", 1)]
        public void ExistChecksEndWithTheirExitCode(string command, string fields, int exitCode)
        {
            AssertExit(exitCode, Run(Task(command, fields)));
        }

        /// <summary>The listing is sorted by name; without fullName a name found twice is listed once.</summary>
        [Theory]
        [InlineData("", "c.log,c.txt")]
        [InlineData("recursive=\"true\"", "c.log,c.txt,d.txt,e.txt")]
        [InlineData("recursive=\"true\" fullName=\"true\" searchPattern=\"*.txt\"", "~/sub/c.txt,~/sub/deep/c.txt,~/sub/deep/d.txt,~/sub/logs/e.txt")]
        [InlineData("recursive=\"true\" searchPattern=\"*.log;d*\"", "c.log,d.txt")]
        [InlineData("recursive=\"true\" exclude=\"logs,.log\"", "c.txt,d.txt")]
        [InlineData("searchPattern=\"c\"", "")]
        [InlineData("searchPattern=\"c\" contains=\"true\"", "c.log,c.txt")]
        public void GetFilesListFiltersTheFiles(string fields, string expected)
        {
            // The task runs on sub, which holds c.txt and c.log directly plus deep/c.txt,
            // deep/d.txt and logs/e.txt below it.
            var run = Run(Task("getfileslist", "path=\"~/sub\" " + fields));
            AssertExit(0, run);
            var output = Output(run);
            // The listing is read between the line after the first "DONE\n" (5 characters long)
            // and the final "Done"; splitting on '\n' drops empty lines before joining with
            // commas.
            var start = output.IndexOf("DONE\n") + 5;
            Assert.Equal(expected, string.Join(",", output.Substring(start, output.LastIndexOf("Done") - start).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)));
        }

        /// <summary>
        /// The extra sub/.h.txt has a dot name; includeHidden false leaves it, while by default
        /// *.txt removes it too. *.none matches nothing, and "deep" is not found from the root
        /// because it sits inside sub; both end with exit 1 and "nothing to clean".
        /// </summary>
        [Theory]
        [InlineData("cleanupfile", "path=\"~/sub\" fileName=\"*.txt\" includeHidden=\"false\"", 0, "sub/.h.txt", "sub/c.txt")]
        [InlineData("cleanupfile", "path=\"~/sub\" fileName=\"*.txt\"", 0, "sub/c.log", "sub/.h.txt")]
        [InlineData("cleanupfile", "path=\"~/sub/deep\" fileName=\"*.none\"", 1, "sub/deep/c.txt", "")]
        [InlineData("cleanupdirectory", "path=\"~\" directoryName=\"deep\"", 1, "sub/deep", "")]
        public void CleanupFollowsPatternAndHiddenRules(string command, string fields, int exitCode, string present, string absent)
        {
            var run = Run(Tree().Write("sub/.h.txt", "h\n"), Task(command, fields));
            AssertExit(exitCode, run);
            Assert.True(Exists(run, present), run.Output);
            // An empty absent name skips the check.
            Assert.False(absent != "" && Exists(run, absent), run.Output);
            if (exitCode == 1) { Assert.Contains("nothing to clean", run.Output); }
        }

        /// <summary>Files are counted oldest first by access time, folders by write time.</summary>
        [Theory]
        [InlineData("delete", "file=\"~/n/*.log\" quantityToKeep=\"2\"", 0, "n1.log,n3.log,v1,v2,v3,v4")]
        [InlineData("delete", "file=\"~/n/*.log\" quantityToDelete=\"1\"", 0, "n1.log,n3.log,n4.log,v1,v2,v3,v4")]
        [InlineData("delete", "file=\"~/n/*.log\" quantityToKeep=\"9\"", 0, "n1.log,n2.log,n3.log,n4.log,v1,v2,v3,v4")]
        [InlineData("delete", "file=\"~/n/*.log\"", 0, "v1,v2,v3,v4")]
        [InlineData("delete", "file=\"~/n/*.log\" quantityToKeep=\"2\" quantityToDelete=\"1\"", 1, "n1.log,n2.log,n3.log,n4.log,v1,v2,v3,v4")]
        [InlineData("removedirs", "directory=\"~/n\" quantityToKeep=\"1\"", 0, "n1.log,n2.log,n3.log,n4.log,v3")]
        [InlineData("removedirs", "directory=\"~/n\" quantityToDelete=\"2\"", 0, "n1.log,n2.log,n3.log,n4.log,v1,v3")]
        [InlineData("removedirs", "directory=\"~/n\" quantityToKeep=\"1\" quantityToDelete=\"2\"", 1, "n1.log,n2.log,n3.log,n4.log,v1,v2,v3,v4")]
        public void DeleteCountsKeepTheNewest(string command, string fields, int exitCode, string left)
        {
            // n holds n1–n4.log and folders v1–v4, each folder with one file; index i gets day
            // number 3, 1, 4, 2 of one month. Oldest first, the files are n2, n4, n1, n3, so
            // keeping 2 leaves n1 and n3 and deleting 1 removes only n2. Folders in the same order
            // v2, v4, v1, v3: keeping 1 leaves v3, deleting 2 leaves v1 and v3. Giving both counts
            // fails with exit 1 and changes nothing; quantityToKeep 9 is more than there are, so
            // nothing goes.
            var run = Tree();
            var days = new[] { 3, 1, 4, 2 };
            for (int i = 0; i < 4; i++)
            {
                run.Write("n/n" + (i + 1) + ".log", "n").Write("n/v" + (i + 1) + "/f.txt", "v");
                // The access time drives the order in which files are counted.
                File.SetLastAccessTime(run.PathOf("n/n" + (i + 1) + ".log"), new DateTime(2024, 1, days[i]));
            }
            // The folders' write times drive the order in which removedirs counts them.
            for (int i = 0; i < 4; i++) { Directory.SetLastWriteTime(run.PathOf("n/v" + (i + 1)), new DateTime(2024, 1, days[i])); }
            Run(run, Task(command, fields));
            AssertExit(exitCode, run);
            // Only names directly in n are listed; the ordinal sort puts the n files before the v
            // folders in a fixed order.
            var names = Array.ConvertAll(Directory.GetFileSystemEntries(run.PathOf("n")), Path.GetFileName);
            Array.Sort(names, StringComparer.Ordinal);
            Assert.Equal(left, string.Join(",", names));
        }

        /// <summary>
        /// An empty overwrite is refused like "false": exit 1 and the target keeps "c\n".
        /// copydirectory onto old1 without overwrite must not create old1/c.txt, which the null
        /// text checks.
        /// </summary>
        [Theory]
        [InlineData("copy", "source=\"~/a.txt\" target=\"~/sub/c.txt\"", "", 1, "sub/c.txt", "c\n")]
        [InlineData("copy", "source=\"~/a.txt\" target=\"~/sub/c.txt\"", "true", 0, "sub/c.txt", A)]
        [InlineData("move", "source=\"~/a.txt\" target=\"~/sub/c.txt\"", "", 1, "sub/c.txt", "c\n")]
        [InlineData("move", "source=\"~/a.txt\" target=\"~/sub/c.txt\"", "true", 0, "sub/c.txt", A)]
        [InlineData("writetextfile", "file=\"~/sub/c.txt\" text=\"new\"", "false", 1, "sub/c.txt", "c\n")]
        [InlineData("writetextfile", "file=\"~/sub/c.txt\" text=\"new\"", "true", 0, "sub/c.txt", "new")]
        [InlineData("copydirectory", "source=\"~/sub\" target=\"~/old1\"", "", 1, "old1/c.txt", null)]
        [InlineData("copydirectory", "source=\"~/sub\" target=\"~/old1\"", "true", 0, "old1/c.txt", "c\n")]
        public void OverwriteIsRefusedUnlessTrue(string command, string fields, string overwrite, int exitCode, string file, string text)
        {
            // The overwrite attribute is always written, even when empty.
            var run = Run(Task(command, fields + " overwrite=\"" + overwrite + "\""));
            AssertExit(exitCode, run);
            Assert.Equal(text, Exists(run, file) ? run.Read(file) : null);
        }

        /// <summary>
        /// rename and delete of a missing source only report it and still end with exit 0; the
        /// others end with 1.
        /// </summary>
        [Theory]
        [InlineData("copy", "source=\"~/none.txt\" target=\"~/b.txt\"", 1, "source file: '~/none.txt' not exists")]
        [InlineData("move", "source=\"~/none.txt\" target=\"~/b.txt\"", 1, "file: '~/none.txt' not exists!")]
        [InlineData("copydirectory", "source=\"~/none\" target=\"~/b\"", 1, "The source directory does not exist")]
        [InlineData("movedirectory", "source=\"~/none\" target=\"~/b\"", 1, "The source directory does not exist")]
        [InlineData("readtextfile", "file=\"~/none.txt\"", 1, "'~/none.txt' does not exist")]
        [InlineData("rename", "source=\"~/none\" target=\"~/b\"", 0, "no such file or path '~/none'")]
        [InlineData("delete", "file=\"~/none.txt\"", 0, "File '~/none.txt' not exist")]
        public void MissingSourceIsReported(string command, string fields, int exitCode, string message)
        {
            var run = Run(Task(command, fields));
            AssertExit(exitCode, run);
            Assert.Contains(message, Output(run));
        }

        [Theory]
        [InlineData("~/sub/c.txt", "~/sub/deep/c.txt", 0, "Files are identical.")]
        [InlineData("~/a.txt", "~/a2.txt", 0, "Following are different lines in file for you.\nextra\n")]
        [InlineData("~/a.txt", "~/none.txt", 1, "File name ~/none.txt specified in  Tasks.xml.txt does not exist.")]
        public void DiffShowsTheLinesOnlyInTheSecondFile(string file1, string file2, int exitCode, string message)
        {
            // a2.txt is A plus one line, so the diff lists only "extra"; a missing second file
            // gives exit 1.
            var run = Run(Tree().Write("a2.txt", A + "extra\n"), Task("diffbetweentwofiles", "file1=\"" + file1 + "\" file2=\"" + file2 + "\""));
            AssertExit(exitCode, run);
            Assert.Contains(message, Output(run));
        }

        /// <summary>
        /// Each case leaves out or empties a field its command needs; each must end with exit 1 and
        /// name what is missing.
        /// </summary>
        [Theory]
        [InlineData("cleanupfile", "path=\"~\"", "Invalid fileName parameter!")]
        [InlineData("cleanupdirectory", "path=\"~\"", "Invalid directoryName parameter!")]
        [InlineData("copy", "source=\"~/a.txt\"", "null file target")]
        [InlineData("delete", "", "null file/path")]
        [InlineData("createdirectory", "", "No directory was given to create")]
        [InlineData("removedirs", "", "No directory was given")]
        [InlineData("getfileslist", "", "No 'path' was given to search.")]
        [InlineData("writetextfile", "text=\"x\"", "No file was given to write the text to")]
        [InlineData("searchandreplace", "file=\"~/a.txt\"", "String to search for in  Tasks.xml.txt is blank.")]
        [InlineData("isfileexist", "", "A required value (file, url or xmlPath) was not given")]
        public void EmptyRequiredFieldIsReported(string command, string fields, string message)
        {
            var run = Run(Task(command, fields));
            AssertExit(1, run);
            Assert.Contains(message, run.Output);
        }
    }
}
