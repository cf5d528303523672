/*
 * Runs XML and INI editing commands on a fresh folder that holds app.ini and three identical
 * copies of app.xml: at the top, in d and in d/sub. Most tests compare the edited file with the
 * seed text after a plain string replacement, so an edit is confirmed down to its whitespace. Rows
 * that put Connect first run the connected command variants against the same local files. Text
 * turns CRLF into LF, so comparisons do not depend on the line endings a command writes.
 */
using Xunit;

namespace Evteno.Tests
{
    public class XmlIniTests
    {
        /// <summary>
        /// A connect task with osType windows and no password; rows put it first to run the
        /// connected variants of the commands.
        /// </summary>
        const string Connect = "<Task command=\"connect\" remoteMachine=\"localhost\" userName=\"evteno\" osType=\"windows\" />";
        const string Ini = "[main]\nname=alpha\nport=80\n\n[other]\nname=beta\n";
        const string Xml = "<?xml version=\"1.0\"?>\n<config>\n  <server>\n    <name>alpha</name>\n  </server>\n  <client>\n    <name>beta</name>\n  </client>\n</config>\n";

        static EvtenoRun Run(string tasks)
        {
            // Every run writes the same seed files and uses plain Run.
            return new EvtenoRun().Write("app.ini", Ini).Write("app.xml", Xml).Write("d/app.xml", Xml).Write("d/sub/app.xml", Xml).Tasks(tasks).Run();
        }

        static string Task(string command, string fields) => "<Task command=\"" + command + "\" " + fields + " />";

        /// <summary>
        /// Turns CRLF into LF so the expected strings can use \n alone.
        /// </summary>
        static string Text(EvtenoRun run, string name) => run.Read(name).Replace("\r\n", "\n");

        [Theory]
        [InlineData("setlocalxmlvaluebytag", "tag=\"name\" tagValue=\"gamma\" tagParent=\"client\"", "beta", "gamma")]
        [InlineData("setlocalxmlvaluebytag", "tag=\"server\" tagValue=\"gamma\"", "  <server>\n    <name>alpha</name>\n  </server>", "  <server>gamma\n  </server>")]
        [InlineData("deletelocalxmlvaluebytag", "tagParent=\"client\"", "  <client>\n    <name>beta</name>\n  </client>\n", "")]
        [InlineData("localsearchandreplace", "oldValue=\"alpha\" newValue=\"delta\"", "alpha", "delta")]
        public void XmlCommandsEditTheFile(string command, string fields, string oldText, string newText)
        {
            var run = Run(Task(command, "fileName=\"app.xml\" " + fields));
            Assert.True(run.ExitCode == 0, run.Output);
            // The expected text is the seed with oldText replaced by newText. For example, setting
            // tag server to gamma replaces the server's child lines with "gamma" but keeps the
            // closing tag.
            Assert.Equal(Xml.Replace(oldText, newText), Text(run, "app.xml"));
        }

        [Theory]
        [InlineData("", "localwriteinifile", "key=\"port\" value=\"81\" section=\"other\"", Ini + "port=81\n")]
        [InlineData(Connect, "writevaluetoinifile", "key=\"port\" value=\"81\" section=\"other\"", Ini + "port=81\n")]
        [InlineData("", "localmodifyvalueiniini", "key=\"name\" value=\"z\"", "[main]\nname=z\nport=80\n\n[other]\nname=z\n")]
        [InlineData(Connect, "modifyvalueiniini", "key=\"name\" value=\"z\"", "[main]\nname=z\nport=80\n\n[other]\nname=z\n")]
        public void IniCommandsEditTheFile(string connect, string command, string fields, string expected)
        {
            // The local and connected variants of each command must give the same file text.
            var run = Run(connect + Task(command, "file=\"app.ini\" " + fields));
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Equal(expected, Text(run, "app.ini"));
        }

        /// <summary>The value goes to the property and the file of its own step, and the next step's output does not.</summary>
        [Theory]
        [InlineData("", "readlocalxmlvaluebytag", "fileName=\"app.xml\" tag=\"name\" tagParent=\"client\"")]
        [InlineData("", "localreadinifile", "file=\"app.ini\" key=\"name\" section=\"other\"")]
        [InlineData(Connect, "readvaluefrominifile", "file=\"app.ini\" key=\"name\" section=\"other\"")]
        public void ReadCommandsGiveTheValueToTheirPropertyAndFile(string connect, string command, string fields)
        {
            // The echo step runs after the read, so got must hold only the read value and not
            // later output.
            var run = Run(connect + Task(command, fields + " resultOutputToProperty=\"got\" resultOutputToFile=\"out.txt\"")
                + Task("echo", "text=\"got=ᤀ{got}\""));
            Assert.True(run.ExitCode == 0, run.Output);
            // Matched with the platform newline, since the output comes from the runner's own
            // console writes.
            Assert.Contains("got=beta" + System.Environment.NewLine, run.Output);
            // Trimmed because the written file may end with a line break.
            Assert.Equal("beta", run.Read("out.txt").Trim());
        }

        [Fact]
        public void GetValueFromXmlFileGoesThroughTheWmiConnection()
        {
            var run = Run(Connect + Task("getvaluefromxmlfile", "file=\"app.xml\" xmlPath=\"/config/server/name\""));
            // The connected XML read must fail, but only after the connect step has started
            // against localhost.
            Assert.NotEqual(0, run.ExitCode);
            Assert.Contains("Connect to: localhost", run.Output);
        }

        [Theory]
        [InlineData("key=\"x\" value=\"1\" section=\"new\"", "name=beta\n", "name=beta\n[new]\nx=1\n")]
        [InlineData("key=\"x\" value=\"1\" section=\"main\"", "port=80\n", "port=80\nx=1\n")]
        [InlineData("key=\"name\" value=\"z\" section=\"other\"", "name=beta", "name=z")]
        [InlineData("key=\"x\" value=\"1\"", "[main]", "x=1\n[main]")]
        public void IniWriteAddsWhatIsMissingInItsSectionOnly(string fields, string oldText, string newText)
        {
            // The rows cover four cases: a new section is appended with its key, a new key goes at
            // the end of an existing section, an existing key is replaced, and with no section the
            // key lands at the top of the file.
            var run = Run(Task("localwriteinifile", "file=\"app.ini\" " + fields));
            Assert.True(run.ExitCode == 0, run.Output);
            Assert.Equal(Ini.Replace(oldText, newText), Text(run, "app.ini"));
        }

        [Theory]
        [InlineData("localmodifyvalueiniini", "file=\"app.ini\" key=\"x\" value=\"1\"", "Key x was not found in INI file app.ini.")]
        [InlineData("localmodifyvalueiniini", "file=\"none.ini\" key=\"name\" value=\"1\"", "INI file none.ini does not exist.")]
        [InlineData("localreadinifile", "file=\"app.ini\" key=\"port\" section=\"other\"", "Key port was not found in INI file app.ini.")]
        public void IniModifyAndReadFailOnWhatIsMissing(string command, string fields, string message)
        {
            var run = Run(Task(command, fields));
            Assert.Equal(1, run.ExitCode);
            Assert.Contains(message, run.Output);
            // A failed modify or read must leave app.ini exactly as seeded.
            Assert.Equal(Ini, Text(run, "app.ini"));
        }

        [Theory]
        [InlineData("setlocalxmlvaluebytag", "fileName=\"d/*.xml\" tag=\"name\" tagValue=\"gamma\" recursive=\"true\"", "<name>gamma</name>", true)]
        [InlineData("setlocalxmlvaluebytag", "fileName=\"d/app.xml\" tag=\"port\" tagValue=\"81\" tagParent=\"client\" insertLine=\"true\"", "  <client>\n<port>81</port>\n    <name>beta</name>", false)]
        [InlineData("deletelocalxmlvaluebytag", "fileName=\"d/app.xml\" tagParent=\"client\" remark=\"true\"", "<!--\n  <client>\n    <name>beta</name>\n  </client>\n-->", false)]
        [InlineData("localsearchandreplace", "fileName=\"d/app.xml\" oldValue=\"name\" newValue=\"title\" tagParent=\"client\"", "<title>beta</title>", false)]
        public void XmlEditsKeepToTheirParentAndFiles(string command, string fields, string expectedPart, bool recursive)
        {
            var run = Run(Task(command, fields));
            Assert.True(run.ExitCode == 0, run.Output);
            string changed = Text(run, "d/app.xml");
            Assert.Contains(expectedPart, changed);
            Assert.Equal(recursive ? changed : Xml, Text(run, "d/sub/app.xml"));
            // Index 3 of the split text is the server's name line. Only the recursive glob edit
            // changes it to gamma. The client-targeted rows insert, remark or rename after it, so
            // it stays alpha.
            Assert.Equal(recursive ? "<name>gamma</name>" : "<name>alpha</name>", changed.Split('\n')[3].Trim());
        }

        [Theory]
        [InlineData("setlocalxmlvaluebytag", "fileName=\"app.xml\" tag=\"\" tagValue=\"x\"", "Tag cannot be empty!")]
        [InlineData("readlocalxmlvaluebytag", "fileName=\"app.xml\" tag=\"\"", "You have to input your tag keyword for XML reading!")]
        [InlineData("deletelocalxmlvaluebytag", "fileName=\"app.xml\" tagParent=\"\"", "No XML tag inputed.")]
        [InlineData("localwriteinifile", "file=\"app.ini\" key=\"\" value=\"1\"", "The INI file and the key must be given.")]
        [InlineData("localreadinifile", "file=\"\" key=\"name\"", "The INI file and the key must be given.")]
        public void EmptyRequiredFieldShowsItsMessage(string command, string fields, string message)
        {
            var run = Run(Task(command, fields));
            Assert.Equal(1, run.ExitCode);
            // Each empty required field must end the run with exit code 1 and its own message.
            Assert.Contains(message, run.Output);
        }
    }
}
