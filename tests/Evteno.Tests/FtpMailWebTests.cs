/*
 * Runs the program end to end against local FTP, SMTP, HTTP and Tomcat manager servers, and checks
 * each step's effect in the servers' own folders or replies. Each test builds an EvtenoRun from
 * task XML, runs it, and passes it through Ok, which requires exit code zero and "Done" in the
 * output, before checking results. Names from NewName keep tests apart on the shared server
 * folders. ServerFile seeds files for downloads, Mail finds a delivered message by subject, and
 * Status reads HTTP codes even from error replies. The error theories instead require a nonzero
 * exit code and a given message.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace Evteno.Tests
{
    /// <summary>
    /// FTP, mail and web steps against the local servers that .ci/setup-ftp.sh, setup-mail.sh,
    /// setup-web.sh and setup-tomcat.sh start: vsftpd (plain on 21, implicit FTPS on 990), an
    /// aiosmtpd Maildir sink, Python's http.server and Tomcat 10's manager.
    /// </summary>
    public class FtpMailWebTests
    {
        /// <summary>
        /// The folders that the plain and implicit-TLS FTP servers serve. Tests write and read them
        /// directly, so setup and checks never go through the step under test.
        /// </summary>
        const string FtpRoot = "/srv/evteno-ftp";
        const string FtpsRoot = "/srv/evteno-ftps";
        /// <summary>
        /// Spliced verbatim into task XML as attribute text, so it must stay well-formed attribute
        /// syntax.
        /// </summary>
        const string FtpLogin = "userName=\"ftptest\" userPassword=\"ftp-Pass1\"";
        const string WebRoot = "/srv/evteno-web";
        const string Web = "http://127.0.0.1:18081/";
        const string Tomcat = "http://127.0.0.1:18080";
        const string TomcatLogin = "userName=\"tomcat-script\" userPassword=\"tomcat-Pass1\"";
        /// <summary>
        /// A complete setmailcertificate step that is prepended to the mail tasks. It sets the
        /// server, a non-SSL port, and the From and To that the send-mail test later finds in the
        /// message headers.
        /// </summary>
        const string MailServer = "<Task command=\"setmailcertificate\" mailServer=\"127.0.0.1\" port=\"2525\" SSL=\"false\" from=\"evteno@localhost\" to=\"ops@localhost\" />";

        /// <summary>
        /// Takes eight hex characters of a fresh GUID behind "t", giving names like "t3fa9c01b".
        /// They start with a letter and are unlikely to collide between tests that share server
        /// folders.
        /// </summary>
        static string NewName() => "t" + Guid.NewGuid().ToString("N").Substring(0, 8);

        static EvtenoRun Ok(EvtenoRun run)
        {
            // Passing the output as the message makes a failed assertion show what the run
            // printed.
            Assert.True(run.ExitCode == 0 && run.Output.Contains("Done"), run.Output);
            return run;
        }

        static string ServerFile(string root, string name, string text)
        {
            // Writes straight into the server's folder so the file exists before the FTP or HTTP
            // step asks for it. It returns only the name, which callers splice into the remote
            // URL.
            File.WriteAllText(Path.Combine(root, name), text);
            return name;
        }

        /// <summary>The message the SMTP sink kept for this subject.</summary>
        static string Mail(string subject)
        {
            // Single throws when no message or more than one message matches, so each subject must
            // be unique. Matching the trailing "\n" keeps a subject from also matching a longer
            // subject that starts with it.
            return Directory.GetFiles("/srv/evteno-mail/new").Select(File.ReadAllText).Single(m => m.Contains("Subject: " + subject + "\n"));
        }

        static HttpStatusCode Status(string url)
        {
            // GetResponse throws WebException on 4xx and 5xx replies, so the catch reads the code
            // from the attached response. A failure with no response, such as a refused
            // connection, still propagates.
            try
            {
                using (var response = (HttpWebResponse)WebRequest.Create(url).GetResponse())
                {
                    return response.StatusCode;
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                return ((HttpWebResponse)ex.Response).StatusCode;
            }
        }

        // ---------------- FTP ----------------

        [Fact]
        public void FtpUploadSendsTheFile()
        {
            string name = NewName() + ".txt";
            // The check reads FtpRoot directly, so the upload is expected to land in the login's
            // root folder.
            Ok(new EvtenoRun().Write(name, "uploaded").Tasks($"<Task command=\"ftpupload\" source=\"{name}\" target=\"ftp://127.0.0.1\" {FtpLogin} />").Run());
            Assert.Equal("uploaded", File.ReadAllText(Path.Combine(FtpRoot, name)));
        }

        [Fact]
        public void FtpDownloadFetchesTheFile()
        {
            string name = ServerFile(FtpRoot, NewName() + ".txt", "from the server");
            // The target is relative, so the downloaded file is read back from the run's own
            // folder.
            var run = Ok(new EvtenoRun().Tasks($"<Task command=\"ftpdownload\" source=\"ftp://127.0.0.1/{name}\" target=\"got.txt\" {FtpLogin} />").Run());
            Assert.Equal("from the server", run.Read("got.txt"));
        }

        [Fact]
        public void FtpReadFilePrintsTheText()
        {
            string name = ServerFile(FtpRoot, NewName() + ".txt", "read over ftp");
            Assert.Contains("read over ftp", Ok(new EvtenoRun().Tasks($"<Task command=\"ftpreadfile\" file=\"ftp://127.0.0.1/{name}\" {FtpLogin} />").Run()).Output);
        }

        [Fact]
        public void FtpDeleteRemovesTheFile()
        {
            string name = ServerFile(FtpRoot, NewName() + ".txt", "x");
            Ok(new EvtenoRun().Tasks($"<Task command=\"ftpdelete\" file=\"ftp://127.0.0.1/{name}\" {FtpLogin} />").Run());
            Assert.False(File.Exists(Path.Combine(FtpRoot, name)));
        }

        [Fact]
        public void FtpRenameGivesTheFileItsNewName()
        {
            string name = ServerFile(FtpRoot, NewName() + ".txt", "renamed");
            string target = NewName() + ".txt";
            // The target is a bare name, and the assertions expect the file renamed in place
            // within the same root folder.
            Ok(new EvtenoRun().Tasks($"<Task command=\"ftprename\" source=\"ftp://127.0.0.1/{name}\" target=\"{target}\" {FtpLogin} />").Run());
            Assert.False(File.Exists(Path.Combine(FtpRoot, name)));
            Assert.Equal("renamed", File.ReadAllText(Path.Combine(FtpRoot, target)));
        }

        [Fact]
        public void FtpCreateDirectoryMakesTheFolder()
        {
            string name = NewName();
            Ok(new EvtenoRun().Tasks($"<Task command=\"ftpcreatedirectory\" directory=\"ftp://127.0.0.1/{name}\" {FtpLogin} />").Run());
            Assert.True(Directory.Exists(Path.Combine(FtpRoot, name)));
        }

        [Fact]
        public void FtpRemoveDirectoryRemovesTheFolder()
        {
            string name = NewName();
            // The folder is made on disk directly, so only the removal goes through FTP.
            Directory.CreateDirectory(Path.Combine(FtpRoot, name));
            Ok(new EvtenoRun().Tasks($"<Task command=\"ftpremovedirectory\" directory=\"ftp://127.0.0.1/{name}\" {FtpLogin} />").Run());
            Assert.False(Directory.Exists(Path.Combine(FtpRoot, name)));
        }

        [Fact]
        public void FtpUploadDirectorySendsTheTreeOverSslWhenAsked()
        {
            // The implicit FTPS server has a root of its own, so the files show which server got them.
            string name = NewName();
            Ok(new EvtenoRun().Write($"tree/{name}.txt", "top").Write($"tree/{name}/inner.txt", "inner")
                .Tasks($"<Task command=\"ftpuploaddirectory\" source=\"tree\" target=\"ftp://127.0.0.1/\" SSL=\"true\" {FtpLogin} />").RunUnlocked());
            Assert.Equal("top", File.ReadAllText(Path.Combine(FtpsRoot, name + ".txt")));
            Assert.Equal("inner", File.ReadAllText(Path.Combine(FtpsRoot, name, "inner.txt")));
        }

        [Fact]
        public void FtpDownloadDirectoryFetchesTheTree()
        {
            string name = NewName();
            // The sub folder is created first because File.WriteAllText does not create missing
            // directories.
            Directory.CreateDirectory(Path.Combine(FtpRoot, name, "sub"));
            ServerFile(FtpRoot, name + "/top.txt", "top");
            ServerFile(FtpRoot, name + "/sub/inner.txt", "inner");
            var run = Ok(new EvtenoRun().Tasks($"<Task command=\"ftpdownloaddirectory\" source=\"ftp://127.0.0.1/{name}\" target=\"back\" {FtpLogin} />").RunUnlocked());
            Assert.Equal("top", run.Read("back/top.txt"));
            Assert.Equal("inner", run.Read("back/sub/inner.txt"));
        }

        [Fact]
        public void FtpCommandSendsTheRawCommand()
        {
            string name = NewName();
            // The raw MKD is relative to the login's root, so the new folder appears under
            // FtpRoot.
            Ok(new EvtenoRun().Tasks($"<Task command=\"ftpcommand\" cmd=\"MKD {name}\" hostName=\"127.0.0.1\" {FtpLogin} />").RunUnlocked());
            Assert.True(Directory.Exists(Path.Combine(FtpRoot, name)));
        }

        [Theory]
        [InlineData("ftp://127.0.0.1/")]
        [InlineData("ftps://127.0.0.1//")]
        [InlineData(@"ftp:\\127.0.0.1\")]
        public void FtpAddressesAreCleanedUpBeforeUse(string target)
        {
            string name = NewName() + ".txt";
            Ok(new EvtenoRun().Write(name, "cleaned").Tasks($"<Task command=\"ftpupload\" source=\"{name}\" target=\"{target}\" {FtpLogin} />").Run());
            Assert.Equal("cleaned", File.ReadAllText(Path.Combine(FtpRoot, name)));
        }

        // ---------------- Mail ----------------

        [Fact]
        public void SendMailDeliversBodyTemplateAndAttachment()
        {
            string subject = NewName();
            Ok(new EvtenoRun().Write("note.txt", "attached text").Write("body.html", "<p>from the template</p>")
                .Tasks(MailServer + $"<Task command=\"sendmail\" subject=\"{subject}\" body=\"Hello\" attachFile=\"note.txt\" htmlTemplateBodyFile=\"body.html\" isBodyHtml=\"true\" />").Run());
            string mail = Mail(subject);
            Assert.Contains("From: evteno@localhost", mail);
            Assert.Contains("To: ops@localhost", mail);
            Assert.Contains("text/html", mail);
            // The body attribute and the HTML template are expected concatenated, "Hello" directly
            // followed by the template's markup.
            Assert.Contains("Hello<p>from the template</p>", mail);
            Assert.Contains("filename=note.txt", mail);
            // The attachment is compared in its base64 form, because the message file holds the
            // MIME-encoded text rather than the raw bytes.
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("attached text")), mail);
        }

        [Fact]
        public void MailNotificationPutsTheRunsOutputInTheMail()
        {
            string subject = NewName();
            // mailnotification comes before echo so the echo's line is collected. The final
            // sendmail has no body and is expected to carry that collected output.
            Ok(new EvtenoRun().Tasks(MailServer + "<Task command=\"mailnotification\" enabled=\"true\" /><Task command=\"echo\" text=\"collected line\" />"
                + $"<Task command=\"sendmail\" subject=\"{subject}\" />").Run());
            Assert.Contains("collected line", Mail(subject));
        }

        [Fact]
        public void LastSendMailWithAlwaysRunReportsAFailure()
        {
            string subject = NewName();
            // The web read of a missing page fails the run. alwaysRun still lets the later
            // sendmail go out, and its mail must report the failed step while the exit code stays
            // nonzero.
            var run = new EvtenoRun().Tasks(MailServer + "<Task command=\"mailnotification\" enabled=\"true\" />"
                + $"<Task command=\"readtextfromweb\" url=\"{Web}missing.txt\" /><Task command=\"sendmail\" subject=\"{subject}\" alwaysRun=\"true\" />").Run();
            Assert.NotEqual(0, run.ExitCode);
            Assert.Contains("missing.txt' FAILED", Mail(subject));
        }

        [Theory]
        [InlineData("false", "25")]
        [InlineData("true", "587")]
        public void SetMailCertificateWithoutPortTakesTheDefaultForSsl(string ssl, string port)
        {
            // No port is given, so the printed settings are expected to show 25 without SSL and
            // 587 with it.
            var run = Ok(new EvtenoRun().Tasks($"<Task command=\"setmailcertificate\" mailServer=\"127.0.0.1\" SSL=\"{ssl}\" />").Run());
            Assert.Contains("Port        : " + port, run.Output);
        }

        // ---------------- Web ----------------

        [Fact]
        public void ReadTextFromWebPrintsThePage()
        {
            string name = ServerFile(WebRoot, NewName() + ".txt", "text on the web");
            Assert.Contains("text on the web", Ok(new EvtenoRun().Tasks($"<Task command=\"readtextfromweb\" url=\"{Web}{name}\" />").Run()).Output);
        }

        [Fact]
        public void ReadLocalXmlValueByTagReadsAPageOnTheWeb()
        {
            string name = ServerFile(WebRoot, NewName() + ".xml", "<config>\n  <name>on the web</name>\n</config>\n");
            // fileName is a URL here, so the XML step has to fetch the document over HTTP before
            // finding the tag.
            Assert.Contains("on the web", Ok(new EvtenoRun().Tasks($"<Task command=\"readlocalxmlvaluebytag\" fileName=\"{Web}{name}\" tag=\"name\" />").Run()).Output);
        }

        [Fact]
        public void DownloadFileSavesThePage()
        {
            string name = ServerFile(WebRoot, NewName() + ".txt", "downloaded from the web");
            var run = Ok(new EvtenoRun().Tasks($"<Task command=\"downloadfile\" url=\"{Web}{name}\" target=\"dl/{name}\" />").Run());
            Assert.Equal("downloaded from the web", run.Read("dl/" + name));
        }

        [Fact]
        public void IsUrlExistFindsTheTextOnThePage()
        {
            string name = ServerFile(WebRoot, NewName() + ".txt", "needle in the page");
            // returnText is searched for in the fetched page, and the step reports the match.
            Assert.Contains("The text 'needle' was found", Ok(new EvtenoRun().Tasks($"<Task command=\"isurlexist\" url=\"{Web}{name}\" returnText=\"needle\" />").Run()).Output);
        }

        [Fact]
        public void CurlPrintsTheReply()
        {
            string name = ServerFile(WebRoot, NewName() + ".txt", "curl reply");
            Assert.Contains("curl reply", Ok(new EvtenoRun().Tasks($"<Task command=\"curl\" url=\"{Web}{name}\" />").Run()).Output);
        }

        [Fact]
        public void PingAnswersForTheLocalMachine()
        {
            Assert.Contains("IP Address 127.0.0.1", Ok(new EvtenoRun().Tasks("<Task command=\"ping\" remoteMachine=\"127.0.0.1\" />").Run()).Output);
        }

        [Fact]
        public void TomcatListsStopsAndStartsAnApplication()
        {
            // An unclosed prefix ending in action=. Each use appends a quoted action and the
            // closing "/>". Note that "list" and "Start" differ in case and both are expected to
            // work.
            string step = $"<Task command=\"tomcat\" url=\"{Tomcat}\" artifactName=\"evteno-probe\" {TomcatLogin} action=";
            // list and stop run in one task file. The 404 that follows shows the application was
            // stopped. The separate Start run then restores it, leaving the server as this test
            // found it.
            var run = Ok(new EvtenoRun().Tasks(step + "\"list\" />" + step + "\"stop\" />").Run());
            Assert.Contains("/evteno-probe:", run.Output);
            Assert.Equal(HttpStatusCode.NotFound, Status(Tomcat + "/evteno-probe/"));
            Ok(new EvtenoRun().Tasks(step + "\"Start\" />").Run());
            Assert.Equal(HttpStatusCode.OK, Status(Tomcat + "/evteno-probe/"));
        }

        // ---------------- Errors ----------------

        [Theory]
        [InlineData("<Task command=\"ftpdownload\" source=\"ftp://127.0.0.1/missing.txt\" target=\"x.txt\" " + FtpLogin + " />", "(550)")]
        [InlineData("<Task command=\"ftpdownload\" source=\"ftp://127.0.0.1/missing.txt\" target=\"x.txt\" userName=\"ftptest\" userPassword=\"wrong\" />", "(530)")]
        [InlineData("<Task command=\"readtextfromweb\" url=\"http://127.0.0.1:1/\" />", "Connection refused")]
        [InlineData("<Task command=\"downloadfile\" url=\"" + Web + "missing.txt\" target=\"x.txt\" />", "does not exist or cannot be reached")]
        [InlineData("<Task command=\"isurlexist\" url=\"" + Web + "missing.txt\" />", "did not answer")]
        [InlineData("<Task command=\"tomcat\" url=\"" + Tomcat + "/missing\" action=\"list\" artifactName=\"x\" " + TomcatLogin + " />", "(404)")]
        [InlineData("<Task command=\"tomcat\" url=\"" + Tomcat + "\" action=\"list\" artifactName=\"x\" userName=\"tomcat-script\" userPassword=\"wrong\" />", "(401)")]
        public void ServerErrorsFailTheRunWithTheReason(string task, string reason)
        {
            // Expected reasons are the server's reply code in parentheses, or the socket error for
            // a port where nothing listens. 550 is FTP's file-unavailable code and 530 is its
            // not-logged-in code.
            var run = new EvtenoRun().Tasks(task).Run();
            Assert.True(run.ExitCode != 0 && run.Output.Contains(reason), run.Output);
        }

        [Fact]
        public void FtpCommandWithBadCredentialsFailsToConnect()
        {
            // With a wrong password, the raw-command step is expected to report that it could not
            // connect, not a 530 reply.
            var run = new EvtenoRun().Tasks("<Task command=\"ftpcommand\" cmd=\"NOOP\" hostName=\"127.0.0.1\" userName=\"ftptest\" userPassword=\"wrong\" />").RunUnlocked();
            Assert.True(run.ExitCode != 0 && run.Output.Contains("Unable to connect to the FTP host '127.0.0.1'"), run.Output);
        }

        [Theory]
        [InlineData("<Task command=\"ftpupload\" source=\"a.txt\" target=\"ftp://127.0.0.1\" userPassword=\"x\" />", "No FTP user name was given; set it in the task file.")]
        [InlineData("<Task command=\"ftpupload\" source=\"missing.txt\" target=\"ftp://127.0.0.1\" " + FtpLogin + " />", "The source file name is not valid: ")]
        [InlineData("<Task command=\"ftpdelete\" file=\"\" userName=\"u\" userPassword=\"x\" />", "ExFtpDeleteFile: ftpFileName was empty.")]
        [InlineData(MailServer + "<Task command=\"sendmail\" />", "No subject: give 'subject' in the step or in setMailCertificate.")]
        [InlineData("<Task command=\"tomcat\" url=\"\" action=\"list\" artifactName=\"x\" />", "Url is blank.")]
        [InlineData("<Task command=\"tomcat\" url=\"" + Tomcat + "\" action=\"reload\" artifactName=\"x\" />", "Action parameter of step is blank or not specified [ List, Start, Stop].")]
        public void MissingFieldsGetTheirMessage(string task, string message)
        {
            // Each case blanks or omits one required field, or gives the unknown action "reload".
            // It expects that case's own message and a nonzero exit.
            var run = new EvtenoRun().Tasks(task).Run();
            Assert.True(run.ExitCode != 0 && run.Output.Contains(message), run.Output);
        }
    }
}
