/*
 * Runs the jenkins, jenkinsjobimport and Nexus steps end to end against local servers. Jenkins
 * state is set up and read back through its HTTP API; Nexus state is set up and read back by
 * writing and listing the folders of its repositories. Http is the admin client behind NewJob,
 * which creates a parameterized job from JobConfig. Artifact lays files out in Maven form, and
 * Versions lists which version folders remain. Ok and Fails check the exit code and the output,
 * and NewName keeps tests apart on the shared servers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

namespace Evteno.Tests
{
    /// <summary>
    /// jenkins, jenkinsjobimport and the Nexus steps against the stand-in servers that
    /// .ci/setup-jenkins-nexus.sh starts: Jenkins on 8090 (and 8092, the import target) and Nexus 2
    /// on 8091, whose repositories are the folders of /srv/evteno-nexus.
    /// </summary>
    public class JenkinsNexusTests
    {
        /// <summary>
        /// Jenkins is the source server and also the target of the plain jenkins steps. Target is
        /// the second server that jenkinsjobimport copies jobs into.
        /// </summary>
        const string Jenkins = "http://127.0.0.1:8090";
        const string Target = "http://127.0.0.1:8092";
        const string JenkinsLogin = "userName=\"jenkins-admin\" userPassword=\"jenkins-Pass1\"";
        /// <summary>
        /// Both servers' URLs and the admin logins, as attribute text for jenkinsjobimport steps.
        /// </summary>
        const string Import = "sourceUrl=\"" + Jenkins + "\" targetUrl=\"" + Target + "\" sourceUserName=\"jenkins-admin\" sourceUserPassword=\"jenkins-Pass1\" targetUserName=\"jenkins-admin\" targetUserPassword=\"jenkins-Pass1\"";
        const string Nexus = "nexusUrl=\"http://127.0.0.1:8091/nexus/\" userName=\"nexus-deploy\" userPassword=\"nexus-Pass1\"";
        /// <summary>
        /// Each subfolder is one repository of the Nexus server. Tests seed artifacts there and
        /// check deletions and uploads on disk.
        /// </summary>
        const string NexusData = "/srv/evteno-nexus";

        static string NewName() => "t" + Guid.NewGuid().ToString("N").Substring(0, 8);

        static EvtenoRun Ok(EvtenoRun run)
        {
            Assert.True(run.ExitCode == 0 && run.Output.Contains("Done"), run.Output);
            return run;
        }

        /// <summary>
        /// Counterpart of Ok for expected failures. It shows the output when the exit code is zero
        /// or the message is absent.
        /// </summary>
        static EvtenoRun Fails(EvtenoRun run, string message)
        {
            Assert.True(run.ExitCode != 0 && run.Output.Contains(message), run.Output);
            return run;
        }

        /// <summary>A job with the parameters TAG and ID (default 7) whose build runs command.</summary>
        static string JobConfig(string command) =>
            "<project><properties><hudson.model.ParametersDefinitionProperty><parameterDefinitions>" +
            "<hudson.model.StringParameterDefinition><name>TAG</name><defaultValue></defaultValue></hudson.model.StringParameterDefinition>" +
            "<hudson.model.StringParameterDefinition><name>ID</name><defaultValue>7</defaultValue></hudson.model.StringParameterDefinition>" +
            "</parameterDefinitions></hudson.model.ParametersDefinitionProperty></properties>" +
            "<builders><hudson.tasks.Shell><command>" + command + "</command></hudson.tasks.Shell></builders></project>";

        /// <summary>A Jenkins request as the admin user: GET without a body, otherwise a POST of it.</summary>
        static string Http(string url, string body = null)
        {
            // The Basic header is built by hand from user:password in Base64, so every request
            // carries it without waiting for a challenge.
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("jenkins-admin:jenkins-Pass1"));
                client.Headers[HttpRequestHeader.ContentType] = "text/xml";
                return body == null ? client.DownloadString(url) : client.UploadString(url, body);
            }
        }

        static string NewJob(string server, string command)
        {
            string name = NewName();
            // createItem takes the job name in the query and the config XML as the POST body. The
            // name is returned for the later job URLs.
            Http(server + "/createItem?name=" + name, JobConfig(command));
            return name;
        }

        static HttpStatusCode Status(string url)
        {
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

        /// <summary>Puts a file in the Nexus repository in the Maven layout and returns its path.</summary>
        static string Artifact(string repository, string group, string artifact, string version, string text, string classifier = "")
        {
            // Dots in the group become folders. For example, group "org.x", artifact "app",
            // version "9.0" and classifier "sources" give
            // releases/org/x/app/9.0/app-9.0-sources.jar.
            string folder = Path.Combine(NexusData, repository, group.Replace('.', '/'), artifact, version);
            Directory.CreateDirectory(folder);
            // An empty classifier adds no suffix, giving app-9.0.jar.
            string file = Path.Combine(folder, artifact + "-" + version + (classifier == "" ? "" : "-" + classifier) + ".jar");
            File.WriteAllText(file, text);
            return file;
        }

        static string[] Versions(string repository, string group, string artifact) =>
            Directory.GetDirectories(Path.Combine(NexusData, repository, group.Replace('.', '/'), artifact)).Select(Path.GetFileName).OrderBy(v => v.Length).ThenBy(v => v).ToArray();

        // ---------------- Jenkins ----------------

        [Fact]
        public void JenkinsCreatesAJobAndWaitsForItsBuild()
        {
            string job = NewName();
            // The uploaded job echoes $ID, and the build overrides the default of 7 with ID=5.
            // buildWaitParameter makes the step wait for the build's result, and the console then
            // shows "built 5".
            var run = Ok(new EvtenoRun().Write("job.xml", JobConfig("echo built $ID")).Tasks(
                $"<Task command=\"jenkins\" action=\"create\" url=\"{Jenkins}\" jobName=\"{job}\" fileName=\"job.xml\" {JenkinsLogin} />" +
                $"<Task command=\"jenkins\" action=\"buildwithparameters\" url=\"{Jenkins}\" jobName=\"{job}\" buildParameters=\"ID=5\" buildWaitParameter=\"TAG\" {JenkinsLogin} />").Run());
            Assert.Contains("Status of build is -> SUCCESS", run.Output);
            // The server's config.xml must equal the uploaded XML. TrimEnd drops trailing
            // whitespace from the reply before the comparison.
            Assert.Equal(JobConfig("echo built $ID"), Http(Jenkins + "/job/" + job + "/config.xml").TrimEnd());
            Assert.Contains("built 5", Http(Jenkins + "/job/" + job + "/1/consoleText"));
        }

        [Fact]
        public void JenkinsUpdatesBuildsDisablesAndDeletesJobs()
        {
            // Three fresh jobs: job is updated and built twice, other is disabled, and gone is
            // deleted through asyncjobdelete.
            string job = NewJob(Jenkins, "echo old"), other = NewJob(Jenkins, "true"), gone = NewJob(Jenkins, "true");
            Ok(new EvtenoRun().Write("job.xml", JobConfig("echo new")).Tasks(
                $"<Task command=\"jenkins\" action=\"update\" url=\"{Jenkins}\" jobName=\"{job}\" fileName=\"job.xml\" {JenkinsLogin} />" +
                $"<Task command=\"jenkins\" action=\"build\" url=\"{Jenkins}\" jobName=\"{job}\" {JenkinsLogin} />" +
                $"<Task command=\"jenkins\" action=\"buildwithparameters\" url=\"{Jenkins}\" jobName=\"{job}\" {JenkinsLogin} />" +
                $"<Task command=\"jenkins\" action=\"disable\" url=\"{Jenkins}\" jobName=\"{other}\" {JenkinsLogin} />" +
                $"<Task command=\"jenkins\" action=\"asyncjobdelete\" url=\"{Jenkins}\" jobName=\"{gone}\" {JenkinsLogin} />").Run());
            Assert.Equal(JobConfig("echo new"), Http(Jenkins + "/job/" + job + "/config.xml").TrimEnd());
            // Builds 1 and 2 both exist, showing that build and buildwithparameters without
            // parameters each started a build.
            Assert.Contains("<number>1</number>", Http(Jenkins + "/job/" + job + "/1/api/xml"));
            Assert.Contains("<number>2</number>", Http(Jenkins + "/job/" + job + "/2/api/xml"));
            Assert.Contains("<disabled>true</disabled>", Http(Jenkins + "/job/" + other + "/api/xml"));
            // A 404 for the job's API shows the asynchronous delete finished before the run ended.
            Assert.Equal(HttpStatusCode.NotFound, Status(Jenkins + "/job/" + gone + "/api/xml"));
        }

        [Fact]
        public void JenkinsReportsStatusBuildAndNextBuildNumber()
        {
            string job = NewJob(Jenkins, "true");
            // Build 1 is started directly with an empty POST before the run, so the status step
            // has a build to report.
            Http(Jenkins + "/job/" + job + "/build", "");
            var run = Ok(new EvtenoRun().Tasks(
                $"<Task command=\"jenkins\" action=\"status\" url=\"{Jenkins}\" jobName=\"{job}\" {JenkinsLogin} />" +
                $"<Task command=\"jenkins\" action=\"delete\" url=\"{Jenkins}\" jobName=\"{job}\" buildNumber=\"1\" {JenkinsLogin} />" +
                $"<Task command=\"jenkins\" action=\"configuration\" url=\"{Jenkins}\" jobName=\"{job}\" {JenkinsLogin} />" +
                $"<Task command=\"jenkins\" action=\"nextbuildnumber\" url=\"{Jenkins}\" jobName=\"{job}\" {JenkinsLogin} />").Run());
            Assert.Contains("Number: 1", run.Output);
            Assert.Contains("Build Status: Successful.", run.Output);
            // The expectation of 1 holds even though the same run deleted build 1 before asking.
            Assert.Contains(job + " last runned build number is -> 1.", run.Output);
        }

        [Fact]
        public void JenkinsFailedBuildGivesExitCodeMinusOne()
        {
            // The shell step exits nonzero exactly when ID is 13, so passing ID=13 makes the build
            // fail.
            string job = NewJob(Jenkins, "test \"$ID\" != 13");
            var run = new EvtenoRun().Tasks($"<Task command=\"jenkins\" action=\"buildwithparameters\" url=\"{Jenkins}\" jobName=\"{job}\" buildParameters=\"ID=13\" buildWaitParameter=\"TAG\" {JenkinsLogin} />").Run();
            // An exit code of -1 shows up as 255 because the process exit status keeps only its
            // low 8 bits.
            Assert.True(run.ExitCode == 255 && run.Output.Contains("Status of build is -> FAILURE"), run.Output);
        }

        [Fact]
        public void JenkinsJobImportCopiesAndDisablesTheJob()
        {
            string job = NewJob(Jenkins, "echo imported");
            // With disableJob, the copy must keep the source's config unchanged and be disabled on
            // the target.
            Ok(new EvtenoRun().Tasks($"<Task command=\"jenkinsjobimport\" jobName=\"{job}\" disableJob=\"true\" {Import} />").Run());
            Assert.Equal(JobConfig("echo imported"), Http(Target + "/job/" + job + "/config.xml").TrimEnd());
            Assert.Contains("<disabled>true</disabled>", Http(Target + "/job/" + job + "/api/xml"));
        }

        [Fact]
        public void JenkinsJobImportOverwritesOnlyWhenAsked()
        {
            string job = NewJob(Jenkins, "echo source"), view = NewName();
            // The target already holds a job of the same name with a different config, so the
            // first import meets a clash.
            Http(Target + "/createItem?name=" + job, JobConfig("echo target"));
            // A list view on the source that contains only this job. It lets the second import
            // select the job through viewPath.
            Http(Jenkins + "/createView?name=" + view, "<hudson.model.ListView><jobNames><string>" + job + "</string></jobNames></hudson.model.ListView>");
            var run = Ok(new EvtenoRun().Tasks($"<Task command=\"jenkinsjobimport\" jobName=\"{job}\" {Import} />").Run());
            Assert.Contains("already exists in " + Target, run.Output);
            // Without overwrite, the step reports the clash and leaves the target's config as it
            // was.
            Assert.Equal(JobConfig("echo target"), Http(Target + "/job/" + job + "/config.xml").TrimEnd());
            Ok(new EvtenoRun().Tasks($"<Task command=\"jenkinsjobimport\" viewPath=\"{view}\" overwrite=\"true\" {Import} />").Run());
            // With overwrite, the import through the view replaces the target's config with the
            // source's.
            Assert.Equal(JobConfig("echo source"), Http(Target + "/job/" + job + "/config.xml").TrimEnd());
        }

        // ---------------- Nexus ----------------

        [Fact]
        public void UploadNexusArtifactStoresTheFile()
        {
            string group = "org." + NewName();
            Ok(new EvtenoRun().Write("lib.jar", "library").Tasks(
                $"<Task command=\"uploadnexusartifact\" repository=\"releases\" groupId=\"{group}\" artifactId=\"lib\" version=\"1.2\" extension=\"jar\" classifier=\"sources\" sourceFileName=\"lib.jar\" {Nexus} />").Run());
            // The classifier becomes the file-name suffix in the Maven path, lib-1.2-sources.jar.
            Assert.Equal("library", File.ReadAllText(Path.Combine(NexusData, "releases", group.Replace('.', '/'), "lib/1.2/lib-1.2-sources.jar")));
        }

        [Fact]
        public void DownloadNexusArtifactFetchesTheNewestOrTheGivenVersion()
        {
            string group = "org." + NewName();
            Artifact("releases", group, "app", "9.0", "nine", "sources");
            Artifact("releases", group, "app", "9.0", "nine");
            Artifact("releases", group, "app", "10.0", "ten");
            // The first step gives no version or target, so it is expected to pick 10.0 over 9.0
            // and save it under its default name in the run folder. The second asks for 9.0 with
            // classifier sources, saved to a nested target.
            var run = Ok(new EvtenoRun().Tasks(
                $"<Task command=\"downloadnexusartifact\" repository=\"releases\" groupId=\"{group}\" artifactId=\"app\" extension=\"jar\" {Nexus} />" +
                $"<Task command=\"downloadnexusartifact\" repository=\"releases\" groupId=\"{group}\" artifactId=\"app\" version=\"9.0\" classifier=\"sources\" extension=\"jar\" targetFileName=\"got/src.jar\" {Nexus} />").Run());
            Assert.Equal("ten", run.Read("app-10.0.jar"));
            Assert.Equal("nine", run.Read("got/src.jar"));
        }

        [Fact]
        public void DownloadNexusNugetArtifactFetchesThePackage()
        {
            string id = NewName();
            // The package is laid out as repository/id/version/id.version.nupkg directly on disk.
            Directory.CreateDirectory(Path.Combine(NexusData, "nuget", id, "2.1.0"));
            File.WriteAllText(Path.Combine(NexusData, "nuget", id, "2.1.0", id + ".2.1.0.nupkg"), "package");
            var run = Ok(new EvtenoRun().Tasks($"<Task command=\"downloadnexusnugetartifact\" repository=\"nuget\" artifactId=\"{id}\" version=\"2.1.0\" targetFileName=\"p.nupkg\" {Nexus} />").Run());
            Assert.Equal("package", run.Read("p.nupkg"));
        }

        [Fact]
        public void DeleteNexusArtifactsByGroupIdRemovesTheGroup()
        {
            string group = "org." + NewName();
            Artifact("releases", group + ".core", "lib", "1.0", "x");
            // A sibling group whose name only extends the deleted group's name, for example
            // "org.tab" against "org.tabx". It must survive, while the subgroup ".core" goes with
            // its parent.
            string kept = Artifact("releases", group + "x", "lib", "1.0", "x");
            Ok(new EvtenoRun().Tasks($"<Task command=\"deletenexusartifactsbygroupid\" repository=\"releases\" groupId=\"{group}\" {Nexus} />").Run());
            Assert.False(Directory.Exists(Path.Combine(NexusData, "releases", group.Replace('.', '/'))));
            Assert.True(File.Exists(kept));
        }

        [Theory]
        [InlineData("", "1", "10.0")]
        [InlineData("", "2", "9.0,10.0")]
        [InlineData("9.0", "0", "1.0,10.0")]
        public void DeleteNexusArtifactsByArtifactIdKeepsTheNewestVersions(string version, string keep, string left)
        {
            // The versions are searched by artifact id alone, so the artifact id is this test's own.
            string group = "org.example", artifact = NewName();
            // Each version holds one jar whose text is its version string.
            foreach (string v in new[] { "1.0", "9.0", "10.0" })
            {
                Artifact("releases", group, artifact, v, v);
            }
            // The theory's cases are keep 1, which leaves 10.0; keep 2, which leaves 9.0 and 10.0;
            // and version 9.0 with keep 0, which removes only 9.0 and leaves 1.0 and 10.0.
            Ok(new EvtenoRun().Tasks($"<Task command=\"deletenexusartifactsbyartifactid\" repository=\"releases\" groupId=\"{group}\" artifactId=\"{artifact}\" version=\"{version}\" quantityToKeep=\"{keep}\" {Nexus} />").Run());
            Assert.Equal(left, string.Join(",", Versions("releases", group, artifact)));
        }

        [Fact]
        public void DeleteNexusArtifactsByVersionRemovesThatVersionOfEveryArtifact()
        {
            string group = "org." + NewName(), version = "2.0.0-20240101.101010-1";
            Artifact("snapshots", group, "lib", version, "a");
            Artifact("snapshots", group, "tool", version, "b");
            string kept = Artifact("snapshots", group, "lib", "2.0.1", "c");
            // Deleting by version alone must remove it under every artifact in the repository,
            // here both lib and tool, while the other version of lib stays.
            Ok(new EvtenoRun().Tasks($"<Task command=\"deletenexusartifactsbyversion\" repository=\"snapshots\" version=\"{version}\" {Nexus} />").Run());
            Assert.Equal("2.0.1", string.Join(",", Versions("snapshots", group, "lib")));
            Assert.Empty(Versions("snapshots", group, "tool"));
            Assert.True(File.Exists(kept));
        }

        [Theory]
        [InlineData("description")]
        [InlineData("stagedRepositoryId")]
        public void PromoteNexusRepositoryClosesTheStagedRepository(string field)
        {
            string profile = NewName();
            string staging = Path.Combine(NexusData, "staging.json");
            // One profile with one open staging repository, named profile-1001. The theory finds
            // it either by description or by stagedRepositoryId.
            File.WriteAllText(staging, "{\"profiles\":[{\"id\":\"" + profile + "-id\",\"name\":\"" + profile + "\",\"repositories\":[{\"id\":\"" + profile + "-1001\",\"state\":\"open\"}]}]}");
            Ok(new EvtenoRun().Tasks($"<Task command=\"promotenexusrepository\" profile=\"{profile}\" {field}=\"{profile}-1001\" {Nexus} />").Run());
            // The spacing after the colon matches how the file looks after the step rewrites it,
            // not the compact text written above.
            Assert.Contains("\"state\": \"closed\"", File.ReadAllText(staging));
        }

        // ---------------- Rules and error paths ----------------

        [Theory]
        [InlineData("<Task command=\"jenkins\" action=\"build\" url=\"\" jobName=\"a\" />", "URL parameter is not defined")]
        [InlineData("<Task command=\"jenkins\" action=\"build\" url=\"" + Jenkins + "\" />", "Job name parameter required for selected action -> build")]
        [InlineData("<Task command=\"jenkinsjobimport\" " + Import + " />", "Input either 'jobName' or 'fileListOfJobs' required")]
        [InlineData("<Task command=\"uploadnexusartifact\" repository=\"releases\" groupId=\"g\" artifactId=\"a\" version=\"1\" sourceFileName=\"f\" nexusUrl=\"\" userName=\"u\" userPassword=\"p\" />", "A 'nexusUrl' was not given in the task file, stopping")]
        [InlineData("<Task command=\"uploadnexusartifact\" repository=\"\" groupId=\"g\" artifactId=\"a\" version=\"1\" sourceFileName=\"f\" " + Nexus + " />", "A 'repository' was not given in the task file, stopping")]
        [InlineData("<Task command=\"deletenexusartifactsbyartifactid\" repository=\"releases\" groupId=\"g\" " + Nexus + " />", "artifactId is null or Empty. Please check properties.")]
        [InlineData("<Task command=\"deletenexusartifactsbygroupid\" repository=\"releases\" groupId=\"g\" nexusUrl=\"\" userName=\"u\" userPassword=\"p\" />", "nexusUrl is null or Empty. Please check properties.")]
        [InlineData("<Task command=\"downloadnexusartifact\" repository=\"releases\" groupId=\"g\" extension=\"jar\" " + Nexus + " />", "Artifact Id parameter cannot be empty!")]
        [InlineData("<Task command=\"promotenexusrepository\" description=\"d\" " + Nexus + " />", "A 'profile' must be given in the task file")]
        public void AMissingRequiredFieldIsNamed(string task, string message)
        {
            // Each case blanks or omits one required field, and the message must name that field.
            Fails(new EvtenoRun().Tasks(task).Run(), message);
        }

        [Theory]
        [InlineData("<Task command=\"jenkins\" action=\"build\" url=\"" + Jenkins + "\" jobName=\"any\" userName=\"jenkins-admin\" userPassword=\"wrong\" />", "(401) Unauthorized")]
        [InlineData("<Task command=\"uploadnexusartifact\" repository=\"releases\" groupId=\"g\" artifactId=\"a\" version=\"1\" extension=\"jar\" sourceFileName=\"Tasks.xml\" nexusUrl=\"http://127.0.0.1:8091/nexus/\" userName=\"nexus-deploy\" userPassword=\"wrong\" />", "(401) Unauthorized")]
        [InlineData("<Task command=\"jenkins\" action=\"status\" url=\"" + Jenkins + "\" jobName=\"no-such-job\" " + JenkinsLogin + " />", "Status result can not be checked")]
        [InlineData("<Task command=\"downloadnexusartifact\" repository=\"releases\" groupId=\"no.such\" artifactId=\"a\" version=\"1\" extension=\"jar\" " + Nexus + " />", "(404) Not Found. - Cannot download!")]
        [InlineData("<Task command=\"deletenexusartifactsbygroupid\" repository=\"releases\" groupId=\"no.such.group\" " + Nexus + " />", "(404) Not Found")]
        [InlineData("<Task command=\"uploadnexusartifact\" repository=\"no-such-repository\" groupId=\"g\" artifactId=\"a\" version=\"1\" extension=\"jar\" sourceFileName=\"Tasks.xml\" " + Nexus + " />", "verify the parameter 'repository'")]
        public void ARefusedRequestFailsWithTheServersAnswer(string task, string message)
        {
            // Wrong passwords must yield 401, and a missing job, group or artifact must yield 404
            // or the step's own message. An unknown repository gets a hint to check 'repository'.
            Fails(new EvtenoRun().Tasks(task).Run(), message);
        }
    }
}
