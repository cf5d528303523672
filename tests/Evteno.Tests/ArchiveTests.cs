using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Evteno.Tests
{
    public class ArchiveTests
    {
        /// <summary>A zip of in/src (src/a.txt "hello", src/sub/b.txt "world") with password pw.</summary>
        const string Zipped = "<Task command=\"zip\" file=\"out.zip\" objectToCompress=\"in/src\" password=\"pw\" />";
        /// <summary>
        /// The expected listing of Zipped in ZipFiles' form: every entry is marked "*" because the
        /// zip task was given a password.
        /// </summary>
        const string Files = "src/a.txt*=hello;src/sub/b.txt*=world";

        static string Task(string command, string fields) => "<Task command=\"" + command + "\" " + fields + " />";

        /// <summary>in/src/a.txt, in/src/sub/b.txt and in/extra.txt, with the tasks in its task file.</summary>
        static EvtenoRun Sources(string tasks) =>
            new EvtenoRun().Write("in/src/a.txt", "hello").Write("in/src/sub/b.txt", "world").Write("in/extra.txt", "extra").Tasks(tasks);

        /// <summary>The files of a zip archive as "name=text", sorted; a "*" after the name marks an encrypted one.</summary>
        static string ZipFiles(string path, string password)
        {
            using (var zip = new ZipFile(path) { Password = password })
            {
                return string.Join(";", zip.Cast<ZipEntry>().Where(e => e.IsFile).OrderBy(e => e.Name)
                    .Select(e => e.Name + (e.IsCrypted ? "*" : "") + "=" + new StreamReader(zip.GetInputStream(e)).ReadToEnd()));
            }
        }

        /// <summary>The files of a tar archive as "name=text", sorted.</summary>
        static string TarFiles(Stream input)
        {
            var files = new List<string>();
            using (var tar = new TarInputStream(input, System.Text.Encoding.UTF8))
            {
                for (TarEntry entry; (entry = tar.GetNextEntry()) != null;)
                {
                    // Only files are compared, so the listing does not depend on whether the
                    // writer stored directory entries.
                    if (entry.IsDirectory) continue;
                    var text = new MemoryStream();
                    tar.CopyEntryContents(text);
                    files.Add(entry.Name + "=" + System.Text.Encoding.UTF8.GetString(text.ToArray()));
                }
            }
            // Ordinal order keeps the expected strings independent of the test machine's culture.
            return string.Join(";", files.OrderBy(f => f, StringComparer.Ordinal));
        }

        static void AssertDone(EvtenoRun run)
        {
            Assert.True(run.ExitCode == 0 && run.Output.Contains("Done"), run.Output);
        }

        /// <summary>
        /// The password column is what ZipFiles opens the archive with. It is null only where no
        /// entry stays encrypted: the self-extractor has no password, and removezipencryption with
        /// the right password clears it. Without a password removezipencryption leaves every entry
        /// encrypted. Appended entries are encrypted only when that task names a password.
        /// </summary>
        [Theory]
        [InlineData("", "out.zip", "pw", Files)]
        [InlineData("<Task command=\"selfextractor\" file=\"out.exe\" objectToCompress=\"in/src\" />", "out.exe", null, "src/a.txt=hello;src/sub/b.txt=world")]
        [InlineData("<Task command=\"append\" file=\"out.zip\" objectToCompress=\"in/extra.txt\" password=\"pw\" />", "out.zip", "pw", "extra.txt*=extra;" + Files)]
        [InlineData("<Task command=\"appendandrename\" file=\"out.zip\" source=\"in/extra.txt\" target=\"docs/renamed.txt\" />", "out.zip", "pw", "docs/renamed.txt=extra;" + Files)]
        [InlineData("<Task command=\"removezipencryption\" file=\"out.zip\" password=\"pw\" />", "out.zip", null, "src/a.txt=hello;src/sub/b.txt=world")]
        [InlineData("<Task command=\"removezipencryption\" file=\"out.zip\" />", "out.zip", "pw", Files)]
        public void ZipCommandsWriteArchivesThatOpenAgain(string task, string archive, string password, string files)
        {
            // Every task list starts with Zipped, so each case runs on out.zip as the zip task
            // wrote it. Under plain Run the zip and tar commands stop with "Component is not
            // unlocked" (see the last test), so these tests use RunUnlocked.
            var run = Sources(Zipped + task).RunUnlocked();
            AssertDone(run);
            Assert.Equal(files, ZipFiles(run.PathOf(archive), password));
        }

        [Theory]
        [InlineData("", "x/src/a.txt;x/src/sub/b.txt")]
        [InlineData("fileToExtract=\"src/sub/b.txt\"", "x/src/sub/b.txt")]
        public void ExtractRestoresTheArchivedFiles(string fields, string extracted)
        {
            var run = Sources(Zipped + Task("extract", "file=\"out.zip\" target=\"x\" password=\"pw\" " + fields)).RunUnlocked();
            AssertDone(run);
            // Paths are cut to be relative to the run folder, so the second case proves that
            // fileToExtract wrote nothing but b.txt.
            Assert.Equal(extracted, string.Join(";", Directory.GetFiles(run.PathOf("x"), "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(run.Folder.Length + 1)).OrderBy(f => f, StringComparer.Ordinal)));
            Assert.Equal("world", run.Read("x/src/sub/b.txt"));
        }

        [Theory]
        [InlineData("tar", "untar", null)]
        [InlineData("tgz", "untgz", "gzip")]
        [InlineData("bz2", "unbz2", "bzip2")]
        [InlineData("bzip2", "unbzip2", "bzip2")]
        public void TarCommandsRoundTripTheDirectory(string create, string extract, string compression)
        {
            var run = Sources(Task(create, "file=\"out.t\" directory=\"in/src\"") + Task(extract, "file=\"out.t\" target=\"x\"")).RunUnlocked();
            AssertDone(run);
            // Chilkat's Untar counts the files it wrote; the compressed forms only succeed or fail.
            Assert.Equal(compression == null, run.Output.Contains("Untared 2 files"));
            Assert.Equal("hello", run.Read("x/src/a.txt"));
            Assert.Equal("world", run.Read("x/src/sub/b.txt"));
            Stream file = File.OpenRead(run.PathOf("out.t"));
            file = compression == "gzip" ? new GZipInputStream(file) : compression == "bzip2" ? new BZip2InputStream(file) : file;
            // Entry names start with src/, so the archive holds the directory itself and not only
            // its contents.
            Assert.Equal("src/a.txt=hello;src/sub/b.txt=world", TarFiles(file));
        }

        [Theory]
        [InlineData("<Task command=\"extract\" file=\"none.zip\" target=\"x\" />", "File [none.zip] does not exist")]
        [InlineData(Zipped + "<Task command=\"extract\" file=\"out.zip\" target=\"x\" password=\"bad\" />", "Unzip to x failed: Invalid password")]
        [InlineData(Zipped + "<Task command=\"removezipencryption\" file=\"out.zip\" password=\"bad\" />", "Failed to remove encryption on [out.zip]")]
        [InlineData("<Task command=\"append\" file=\"none.zip\" objectToCompress=\"in/extra.txt\" />", "Unable to save zip to: [none.zip]")]
        [InlineData("<Task command=\"zip\" file=\"out.zip\" objectToCompress=\"in/none\" />", "Unable to append files to zip: [in/none]")]
        [InlineData(Zipped + "<Task command=\"extract\" file=\"out.zip\" target=\"y\" password=\"pw\" />", "target directory [y] already exist")]
        [InlineData(Zipped + "<Task command=\"extract\" file=\"out.zip\" target=\"in\" fileToExtract=\"src/a.txt\" password=\"pw\" />", "File [src/a.txt] already exist")]
        [InlineData("<Task command=\"tar\" file=\"in/extra.txt\" directory=\"in/src\" />", "file [in/extra.txt] exist, if you wish to overwrite")]
        [InlineData("<Task command=\"untar\" file=\"none.tar\" target=\"x\" />", "File: [none.tar] does not exists.")]
        [InlineData("<Task command=\"tgz\" file=\"out.t\" directory=\"in/src\" /><Task command=\"untgz\" file=\"out.t\" target=\"in/extra.txt\" />", "target file [in/extra.txt] exist")]
        public void FailuresStopTheRunWithTheirMessage(string tasks, string message)
        {
            // Every case gets folder y, for the case that expects "target directory [y] already
            // exist". Its a.txt is a folder, not a file.
            var run = Sources(tasks).Write("y/src/a.txt/keep", "").RunUnlocked();
            Assert.True(run.ExitCode == 1 && run.Output.Contains("FAILED"), run.Output);
            Assert.Contains(message, run.Output);
        }

        [Theory]
        [InlineData("tar", "file=\"\" directory=\"in/src\"", "Did not specify a file name")]
        [InlineData("untgz", "file=\"out.t\" target=\"\"", "Did not specify target directory name")]
        [InlineData("appendandrename", "file=\"out.zip\" source=\"in/extra.txt\" target=\"\"", "Did not specify a target name for this file")]
        [InlineData("zip", "file=\"out.zip\" objectToCompress=\"in/src\"", "Component is not unlocked")]
        [InlineData("untar", "file=\"in/extra.txt\" target=\"x\"", "Component is not unlocked")]
        [InlineData("tgz", "file=\"out.t\" directory=\"in/src\"", "Component is not unlocked")]
        public void FromTheStartEmptyFieldsAndTheLockedComponentStopTheRun(string command, string fields, string message)
        {
            var run = Sources(Task(command, fields)).Run();
            Assert.True(run.ExitCode == 1 && run.Output.Contains(message), run.Output);
            // These checks stop the run before any archive or target folder is written.
            Assert.False(File.Exists(run.PathOf("out.zip")) || File.Exists(run.PathOf("out.t")) || Directory.Exists(run.PathOf("x")), run.Output);
        }
    }
}
