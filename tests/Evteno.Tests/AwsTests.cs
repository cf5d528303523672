using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon.S3;
using Amazon.S3.Model;
using Filter = Amazon.EC2.Model.Filter;
using Tag = Amazon.EC2.Model.Tag;
using Xunit;

namespace Evteno.Tests
{
    /// <summary>
    /// The EC2 and S3 jobs against moto_server on 127.0.0.1:5000 (.ci/setup-aws.sh). Each test makes
    /// its own instances, volumes, snapshots and buckets, runs Evteno on them and reads back what the
    /// service holds.
    /// </summary>
    public class AwsTests
    {
        private const string Url = "http://127.0.0.1:5000";
        private const string Connect = "<Task command=\"awsconnect\" accessKeyId=\"testing\" secretAccessKey=\"testing\" amazonServiceURL=\"" + Url + "\" />"
            + "<Task command=\"awss3connect\" accessKeyId=\"testing\" secretAccessKey=\"testing\" amazonS3ServiceURL=\"" + Url + "\" />";
        private static readonly string AddonFolder = Path.Combine(EvtenoRun.BinDirectory, "addons", "aws");
        private readonly AmazonEC2Client ec2 = new AmazonEC2Client("testing", "testing", new AmazonEC2Config { ServiceURL = Url });
        private readonly AmazonS3Client s3 = new AmazonS3Client("testing", "testing", new AmazonS3Config { ServiceURL = Url });

        static AwsTests()
        {
            // In the SDK's newer behaviour request and response lists default to null. The
            // initializers below (InstanceIds = { id }) call Add on them, and calls such as
            // .Images.Where need an empty list where the service returns none.
            AWSConfigs.InitializeCollections = true;
        }

        /// <summary>
        /// xUnit builds a new instance for every test and runs one class's tests one after another.
        /// So the config that ConnectNeedsTheAddonFilesBesideTheProgram deletes is written again
        /// before the next test.
        /// </summary>
        public AwsTests()
        {
            // awsconnect and awss3connect look for these beside Evteno.exe.
            Directory.CreateDirectory(AddonFolder);
            File.WriteAllText(Path.Combine(AddonFolder, "credentials"), "[default]\naws_access_key_id = testing\naws_secret_access_key = testing\n");
            File.WriteAllText(Path.Combine(AddonFolder, "config"), "[default]\nregion = us-east-1\n");
        }

        /// <summary>
        /// Connect goes ahead of every task list. Pass a run that already holds its input files to
        /// keep them.
        /// </summary>
        private static EvtenoRun Ok(string tasks, EvtenoRun run = null)
        {
            run = (run ?? new EvtenoRun()).Tasks(Connect + tasks).Run();
            Assert.True(run.ExitCode == 0, run.Output);
            return run;
        }

        private Instance NewInstance() => ec2.RunInstances(new RunInstancesRequest { ImageId = "ami-12345678", MinCount = 1, MaxCount = 1 }).Reservation.Instances[0];

        private Instance Describe(string id) => ec2.DescribeInstances(new DescribeInstancesRequest { InstanceIds = { id } }).Reservations[0].Instances[0];

        private static string RootVolume(Instance instance) => instance.BlockDeviceMappings[0].Ebs.VolumeId;

        private string NewVolume() => ec2.CreateVolume(new CreateVolumeRequest { AvailabilityZone = "us-east-1a", Size = 1 }).Volume.VolumeId;

        private string NewSnapshot(string volumeId, string description = "manual") => ec2.CreateSnapshot(new CreateSnapshotRequest { VolumeId = volumeId, Description = description }).Snapshot.SnapshotId;

        private List<Snapshot> Snapshots() => ec2.DescribeSnapshots(new DescribeSnapshotsRequest()).Snapshots;

        private List<Volume> Volumes() => ec2.DescribeVolumes(new DescribeVolumesRequest()).Volumes;

        private string TagOf(string id, string key) => ec2.DescribeTags(new DescribeTagsRequest { Filters = { new Filter("resource-id", new List<string> { id }) } }).Tags.FirstOrDefault(t => t.Key == key)?.Value;

        /// <summary>
        /// EC2 rejects a second image with the same name in an account. The moto server keeps state
        /// across tests, so each image gets a fresh name.
        /// </summary>
        private string NewImage(Instance instance) => ec2.CreateImage(new CreateImageRequest { InstanceId = instance.InstanceId, Name = "img-" + Guid.NewGuid().ToString("N") }).ImageId;

        private string ImageSnapshot(string imageId) => ec2.DescribeImages(new DescribeImagesRequest { ImageIds = { imageId } }).Images[0].BlockDeviceMappings[0].Ebs.SnapshotId;

        private string NewBucket(params string[] keys)
        {
            // "evteno-" plus 12 hex digits gives 19 lowercase characters, inside S3's 3 to 63
            // character limit for bucket names.
            var bucket = "evteno-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            s3.PutBucket(bucket);
            foreach (var key in keys)
            {
                s3.PutObject(new PutObjectRequest { BucketName = bucket, Key = key, ContentBody = key });
            }
            return bucket;
        }

        /// <summary>
        /// One ListObjectsV2 page holds at most 1000 keys, which is enough for the few each test
        /// puts in a bucket.
        /// </summary>
        private List<string> Keys(string bucket) => s3.ListObjectsV2(new ListObjectsV2Request { BucketName = bucket }).S3Objects.Select(o => o.Key).OrderBy(k => k).ToList();

        private bool BucketExists(string bucket) => s3.ListBuckets().Buckets.Any(b => b.BucketName == bucket);

        [Fact]
        public void CreateTagsTagsEveryId()
        {
            var instance = NewInstance();
            // awscreatetags takes its ids separated by ";", like the terminate commands; awspower
            // and awsdeletesnapshots are given "," instead.
            Ok($"<Task command=\"awscreatetags\" ids=\"{instance.InstanceId};{RootVolume(instance)}\" key=\"team\" value=\"ops\" />");
            Assert.Equal("ops", TagOf(instance.InstanceId, "team"));
            Assert.Equal("ops", TagOf(RootVolume(instance), "team"));
        }

        [Fact]
        public void DeleteTagsRemovesOnlyTheKey()
        {
            var id = NewInstance().InstanceId;
            ec2.CreateTags(new CreateTagsRequest { Resources = { id }, Tags = { new Tag("team", "ops"), new Tag("env", "dev") } });
            Ok($"<Task command=\"awsdeletetags\" ids=\"{id}\" key=\"team\" />");
            Assert.Null(TagOf(id, "team"));
            Assert.Equal("dev", TagOf(id, "env"));
        }

        [Fact]
        public void Ec2InstanceMakesAnImageOfTheInstance()
        {
            var name = "img-" + Guid.NewGuid().ToString("N");
            var run = Ok($"<Task command=\"awsec2instance\" instanceId=\"{NewInstance().InstanceId}\" imageName=\"{name}\" imageDescription=\"nightly\" />");
            var image = ec2.DescribeImages(new DescribeImagesRequest { Filters = { new Filter("name", new List<string> { name }) } }).Images.Single();
            Assert.Equal("nightly", image.Description);
            Assert.Contains("AMI " + image.ImageId, run.Output);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Ec2DeleteImageDeregistersItAndDeletesItsSnapshotWhenAsked(bool deleteSnapshot)
        {
            var image = NewImage(NewInstance());
            var snapshot = ImageSnapshot(image);
            // setproperty stores the image id as ami, and amiId reads it back. The doubled braces
            // give a literal {ami} in the interpolated string. A bool prints as "True" or "False".
            Ok($"<Task command=\"setproperty\" propertyName=\"ami\" value=\"{image}\" /><Task command=\"awsec2deleteimage\" amiId=\"ᤀ{{ami}}\" deleteSnapshot=\"{deleteSnapshot}\" />");
            // Owners = self limits the listing to this account's images.
            Assert.Empty(ec2.DescribeImages(new DescribeImagesRequest { Owners = { "self" } }).Images.Where(i => i.ImageId == image));
            Assert.Equal(!deleteSnapshot, Snapshots().Any(s => s.SnapshotId == snapshot));
        }

        [Theory]
        [InlineData("awsec2terminateinstance")]
        [InlineData("awsdetachterminate")]
        public void TerminateEndsEveryListedInstance(string command)
        {
            var ids = new[] { NewInstance().InstanceId, NewInstance().InstanceId };
            Ok($"<Task command=\"{command}\" instanceIds=\"{ids[0]};{ids[1]}\" />");
            Assert.All(ids, id => Assert.Equal("terminated", Describe(id).State.Name.Value));
        }

        [Theory]
        [InlineData("stop", "stopped")]
        [InlineData("shutdown", "stopped")]
        [InlineData("start", "running")]
        [InlineData("terminate", "terminated")]
        public void PowerBringsEveryListedInstanceToItsState(string action, string state)
        {
            var ids = new List<string> { NewInstance().InstanceId, NewInstance().InstanceId };
            // New instances are running, so the start case stops them first to see them start.
            if (action == "start")
            {
                ec2.StopInstances(new StopInstancesRequest { InstanceIds = ids });
            }
            Ok($"<Task command=\"awspower\" instanceIds=\"{ids[0]},{ids[1]}\" awsPowerAction=\"{action}\" />");
            Assert.All(ids, id => Assert.Equal(state, Describe(id).State.Name.Value));
        }

        [Fact]
        public void CreateSnapshotSnapshotsTheVolume()
        {
            var volume = NewVolume();
            Ok($"<Task command=\"awscreatesnapshot\" volumeId=\"{volume}\" snapshotDescription=\"nightly\" />");
            Assert.Equal("nightly", Snapshots().Single(s => s.VolumeId == volume).Description);
        }

        [Fact]
        public void CopySnapshotMakesASecondSnapshotOfTheVolume()
        {
            var volume = NewVolume();
            var snapshot = NewSnapshot(volume);
            Ok($"<Task command=\"awscopysnapshot\" snapshotId=\"{snapshot}\" snapshotDescription=\"copy\" snapshotSourceRegion=\"us-east-1\" snapshotDestinationRegion=\"us-east-1\" />");
            // "manual" is NewSnapshot's default description; the copy must land on the same volume
            // id.
            Assert.Equal(new[] { "copy", "manual" }, Snapshots().Where(s => s.VolumeId == volume).Select(s => s.Description).OrderBy(d => d));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeleteSnapshotsDeletesThemAndTheirVolumeWhenAsked(bool deleteVolume)
        {
            var volume = NewVolume();
            var snapshots = new[] { NewSnapshot(volume), NewSnapshot(volume) };
            Ok($"<Task command=\"awsdeletesnapshots\" snapshotIds=\"{snapshots[0]},{snapshots[1]}\" deleteVolume=\"{deleteVolume}\" />");
            Assert.DoesNotContain(Snapshots(), s => snapshots.Contains(s.SnapshotId));
            Assert.Equal(!deleteVolume, Volumes().Any(v => v.VolumeId == volume));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DeleteVolumeDeletesItAndItsSourceSnapshotWhenAsked(bool deleteSnapshot)
        {
            var snapshot = NewSnapshot(NewVolume());
            // The volume is made from a snapshot so that deleteSnapshot has a source snapshot to
            // remove.
            var volume = ec2.CreateVolume(new CreateVolumeRequest { AvailabilityZone = "us-east-1a", SnapshotId = snapshot }).Volume.VolumeId;
            Ok($"<Task command=\"awsdeletevolume\" volumeId=\"{volume}\" deleteSnapshot=\"{deleteSnapshot}\" />");
            Assert.DoesNotContain(Volumes(), v => v.VolumeId == volume);
            Assert.Equal(!deleteSnapshot, Snapshots().Any(s => s.SnapshotId == snapshot));
        }

        [Fact]
        public void RevertSnapshotPutsAVolumeOfTheSnapshotInPlaceOfTheRootVolume()
        {
            var instance = NewInstance();
            var snapshot = NewSnapshot(RootVolume(instance));
            Ok($"<Task command=\"awsrevertsnapshot\" instanceId=\"{instance.InstanceId}\" snapshotId=\"{snapshot}\" />");
            var reverted = Describe(instance.InstanceId);
            // After the revert the instance is stopped and has one mapping, on its old root
            // device. That mapping is a new volume made from the snapshot, and the former root
            // volume is gone.
            Assert.Equal("stopped", reverted.State.Name.Value);
            Assert.Equal(instance.RootDeviceName, reverted.BlockDeviceMappings.Single().DeviceName);
            Assert.Equal(snapshot, Volumes().Single(v => v.VolumeId == RootVolume(reverted)).SnapshotId);
            Assert.DoesNotContain(Volumes(), v => v.VolumeId == RootVolume(instance));
        }

        /// <summary>
        /// daysToKeep 0 makes every snapshot old enough. With 1 nothing created now qualifies, so
        /// the run fails with "watchlist empty".
        /// </summary>
        [Theory]
        [InlineData("daysToKeep=\"0\"", true, true)]
        [InlineData("daysToKeep=\"0\" dryRun=\"true\"", false, true)]
        [InlineData("daysToKeep=\"1\"", false, false)]
        public void CleanupSnapshotsDeletesOldOnesButThoseOfLiveImages(string attributes, bool deleted, bool succeeds)
        {
            var instance = NewInstance();
            var imageSnapshot = ImageSnapshot(NewImage(instance));
            var manual = NewSnapshot(RootVolume(instance));
            // orphan carries the description form of an image snapshot but is expected to go like
            // the manual one. imageSnapshot, whose image is still registered, must always stay.
            var orphan = NewSnapshot(RootVolume(instance), "Created by CreateImage(i-0) for ami-00000000");
            // Run is called directly rather than Ok because some cases are meant to fail.
            var run = new EvtenoRun().Tasks(Connect + $"<Task command=\"awscleanupsnapshots\" {attributes} amiConnectedEnabled=\"true\" />").Run();
            Assert.True(succeeds == (run.ExitCode == 0), run.Output);
            var left = Snapshots().Select(s => s.SnapshotId).ToList();
            Assert.Contains(imageSnapshot, left);
            Assert.Equal(!deleted, left.Contains(manual));
            Assert.Equal(!deleted, left.Contains(orphan));
            Assert.True(succeeds || run.Output.Contains("watchlist empty"), run.Output);
        }

        [Theory]
        [InlineData("daysToKeep=\"0\"", true, true)]
        [InlineData("daysToKeep=\"0\" dryRun=\"true\"", false, true)]
        [InlineData("daysToKeep=\"1\"", false, false)]
        public void CleanupVolumesDeletesOldDetachedOnes(string attributes, bool deleted, bool succeeds)
        {
            // The attached root volume must survive every case; only the new, detached volume can
            // be deleted.
            var attached = RootVolume(NewInstance());
            var detached = NewVolume();
            var run = new EvtenoRun().Tasks(Connect + $"<Task command=\"awscleanupvolumes\" {attributes} />").Run();
            Assert.True(succeeds == (run.ExitCode == 0), run.Output);
            Assert.Contains(Volumes(), v => v.VolumeId == attached);
            Assert.Equal(!deleted, Volumes().Any(v => v.VolumeId == detached));
            Assert.True(succeeds || run.Output.Contains("watchlist empty"), run.Output);
        }

        [Fact]
        public void S3CreateBucketMakesTheBucket()
        {
            var bucket = "evteno-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Ok($"<Task command=\"awss3createbucket\" bucketName=\"{bucket}\" />");
            Assert.True(BucketExists(bucket));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void S3DeleteBucketDeletesOnlyAnEmptyBucket(bool holdsObject)
        {
            var bucket = holdsObject ? NewBucket("a.txt") : NewBucket();
            var run = new EvtenoRun().Tasks(Connect + $"<Task command=\"awss3deletebucket\" bucketName=\"{bucket}\" />").Run();
            Assert.Equal(holdsObject, BucketExists(bucket));
            // A bucket that holds an object stays, and the run fails with "not empty".
            Assert.True(holdsObject == run.Output.Contains("not empty") && holdsObject == (run.ExitCode != 0), run.Output);
        }

        [Theory]
        [InlineData("docs/a.txt", "docs/a.txt")]
        [InlineData("", "a.txt")]
        public void S3UploadFileStoresTheFileUnderItsKey(string target, string key)
        {
            var bucket = NewBucket();
            var run = new EvtenoRun().Write("up/a.txt", "one");
            Ok($"<Task command=\"awss3uploadfile\" bucketName=\"{bucket}\" sourceFileName=\"up/a.txt\" targetFileName=\"{target}\" />", run);
            Assert.Equal(new[] { key }, Keys(bucket));
        }

        [Fact]
        public void S3DownloadFileWritesTheObject()
        {
            var run = Ok($"<Task command=\"awss3downloadfile\" bucketName=\"{NewBucket("docs/a.txt")}\" sourceFileName=\"docs/a.txt\" targetFileName=\"down/a.txt\" />");
            Assert.Equal("docs/a.txt", run.Read("down/a.txt"));
        }

        [Fact]
        public void S3DeleteFileDeletesTheKey()
        {
            var bucket = NewBucket("a.txt", "b.txt");
            Ok($"<Task command=\"awss3deletefile\" bucketName=\"{bucket}\" fileName=\"a.txt\" />");
            Assert.Equal(new[] { "b.txt" }, Keys(bucket));
        }

        /// <summary>
        /// b.log never matches "*.txt"; allDirectories false leaves out sub/c.txt.
        /// </summary>
        [Theory]
        [InlineData("true", new[] { "a.txt", "sub/c.txt" })]
        [InlineData("false", new[] { "a.txt" })]
        public void S3UploadDirectoryStoresTheMatchingFiles(string allDirectories, string[] keys)
        {
            var bucket = NewBucket();
            var run = new EvtenoRun().Write("up/a.txt", "1").Write("up/b.log", "2").Write("up/sub/c.txt", "3");
            Ok($"<Task command=\"awss3uploaddirectory\" bucketName=\"{bucket}\" directoryName=\"up\" searchPattern=\"*.txt\" allDirectories=\"{allDirectories}\" />", run);
            Assert.Equal(keys, Keys(bucket));
        }

        [Fact]
        public void S3DownloadDirectoryWritesThePrefixIntoTheFolder()
        {
            var run = Ok($"<Task command=\"awss3downloaddirectory\" bucketName=\"{NewBucket("x/top.txt", "x/y/deep.txt", "other.txt")}\" sourceDirectoryName=\"x\" targetDirectoryName=\"down\" />");
            Assert.Equal("x/y/deep.txt", run.Read("down/y/deep.txt"));
            // other.txt lies outside the prefix, and the prefix itself is dropped from the local
            // paths.
            Assert.Equal(new[] { "top.txt", "y" }, Directory.GetFileSystemEntries(run.PathOf("down")).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void S3MoveDirectoryUploadsTheFolderAndRemovesIt()
        {
            var bucket = NewBucket();
            var run = new EvtenoRun().Write("mv/m1.txt", "1").Write("mv/in/m2.txt", "2");
            // For this upload the bucket prefix goes in sourceDirectoryName and the local folder
            // in targetDirectoryName.
            Ok($"<Task command=\"awss3movedirectory\" bucketName=\"{bucket}\" sourceDirectoryName=\"moved\" targetDirectoryName=\"mv\" />", run);
            // Subset lets the bucket hold keys beyond the two files, as long as both are there.
            Assert.Subset(new HashSet<string>(Keys(bucket)), new HashSet<string> { "moved/m1.txt", "moved/in/m2.txt" });
            Assert.False(Directory.Exists(run.PathOf("mv")));
        }

        [Fact]
        public void S3MoveDirectoryToLocalDownloadsThePrefixAndRemovesIt()
        {
            var bucket = NewBucket("moved/m1.txt", "keep.txt");
            var run = new EvtenoRun();
            Directory.CreateDirectory(run.PathOf("back"));
            Ok($"<Task command=\"awss3movedirectorytolocal\" bucketName=\"{bucket}\" sourceDirectoryName=\"moved\" targetDirectoryName=\"back\" />", run);
            Assert.Equal("moved/m1.txt", run.Read("back/m1.txt"));
            // The moved prefix leaves the bucket; keys outside it stay.
            Assert.Equal(new[] { "keep.txt" }, Keys(bucket));
        }

        [Theory]
        [InlineData("true", new[] { "keep.txt" })]
        [InlineData("false", new[] { "dir/a.txt", "dir/sub/b.txt", "keep.txt" })]
        public void S3DeleteDirectoryDeletesThePrefixOnlyWhenRecursive(string recursive, string[] keys)
        {
            var bucket = NewBucket("dir/a.txt", "dir/sub/b.txt", "keep.txt");
            // Without recursive nothing is deleted, not even dir/a.txt at the top of the prefix.
            Ok($"<Task command=\"awss3deletedirectory\" bucketName=\"{bucket}\" directoryName=\"dir\" recursive=\"{recursive}\" />");
            Assert.Equal(keys, Keys(bucket));
        }

        [Theory]
        [InlineData("<Task command=\"awsconnect\" secretAccessKey=\"testing\" amazonServiceURL=\"" + Url + "\" />", "Invalid parameter: accessKeyId")]
        [InlineData("<Task command=\"awsconnect\" accessKeyId=\"testing\" secretAccessKey=\"testing\" />", "Invalid parameter: amazonServiceURL")]
        [InlineData("<Task command=\"awss3connect\" accessKeyId=\"testing\" amazonS3ServiceURL=\"" + Url + "\" />", "Invalid parameter: secretAccessKey")]
        [InlineData(Connect + "<Task command=\"awss3createbucket\" bucketName=\"\" />", "Invalid parameter: bucketName in task awsS3CreateBucket")]
        [InlineData(Connect + "<Task command=\"awspower\" instanceIds=\"i-0123456789abcdef0\" awsPowerAction=\"sleep\" />", "Invalid awsPowerAction")]
        [InlineData(Connect + "<Task command=\"awspower\" instanceIds=\"i-0123456789abcdef0\" awsPowerAction=\"start\" />", "i-0123456789abcdef0' does not exist")]
        public void AFaultEndsTheRunWithItsMessage(string tasks, string message)
        {
            var run = new EvtenoRun().Tasks(tasks).Run();
            // Only a non-zero exit is checked, not a particular code.
            Assert.NotEqual(0, run.ExitCode);
            Assert.Contains(message, run.Output);
        }

        [Fact]
        public void ConnectNeedsTheAddonFilesBesideTheProgram()
        {
            // The constructor writes this file again before the next test.
            File.Delete(Path.Combine(AddonFolder, "config"));
            var run = new EvtenoRun().Tasks(Connect).Run();
            Assert.NotEqual(0, run.ExitCode);
            Assert.Contains("Required file \\addons\\aws\\config", run.Output);
        }
    }
}
