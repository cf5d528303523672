using System.IO;
using Xunit;

namespace Evteno.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void HelpShowsTheUsageScreen()
        {
            var run = new EvtenoRun().Run("-help");
            // The usage screen is recognised by one word of its text, and the whole output is the
            // failure message so a mismatch shows what was printed.
            Assert.True(run.Output.Contains("Kullanım"), run.Output);
        }

        [Fact]
        public void GetArgsPrintsTheEncryptedPassword()
        {
            var run = new EvtenoRun().Run("-getargs=``secret");
            Assert.Equal(0, run.ExitCode);
            // The encrypted password is checked only by its shape: at least 20 base64 characters,
            // with the plain password nowhere in the output.
            Assert.Matches("[A-Za-z0-9+/]{20,}=*", run.Output);
            Assert.DoesNotContain("secret", run.Output);
        }

        [Fact]
        public void ReadmeExampleRunsToDoneWithItsLog()
        {
            var run = new EvtenoRun().Write("Tasks.xml", @"<?xml version=""1.0"" encoding=""utf-8""?>
<RemoteTasks>
  <Settings>
    <Setting name=""checkForUpdate"" value=""false"" />
    <Setting name=""logFileOutput"" value=""true"" />
    <Setting name=""logFolder"" value=""logs/"" />
  </Settings>
  <Properties>
    <Property name=""greeting"" value=""Hello"" />
    <Property name=""folder"" value=""work"" />
  </Properties>
  <Tasks>
    <Task command=""connect"" remoteMachine=""localhost"" userName=""evteno"" osType=""windows"" />
    <Task command=""setproperty"" propertyName=""target"" value=""ᤀ{folder}/copy.txt"" />
    <Task command=""echo"" text=""ᤀ{greeting} from Evteno"" />
    <Task command=""writetextfile"" file=""ᤀ{folder}/note.txt"" text=""ᤀ{greeting}, world"" />
    <Task command=""readtextfile"" file=""ᤀ{folder}/note.txt"" />
    <Task command=""copy"" source=""ᤀ{folder}/note.txt"" target=""ᤀ{target}"" overwrite=""true"" />
  </Tasks>
</RemoteTasks>");
            Directory.CreateDirectory(run.PathOf("work"));
            // The command-line property overrides the file's greeting, so the echo, the copied
            // note and the log must all say "Hi", never "Hello".
            run.Run("Tasks.xml", "-prop-``greeting=Hi");

            Assert.Equal(0, run.ExitCode);
            Assert.Contains("Hi from Evteno", run.Output);
            Assert.Contains("Done", run.Output);
            Assert.StartsWith("Hi, world", run.Read("work/copy.txt"));
            Assert.Contains("Hi from Evteno", run.Read("logs/Evteno.log"));
        }
    }
}
