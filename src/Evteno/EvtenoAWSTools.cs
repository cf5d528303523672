/*
 * Wraps the AWS SDK for .NET EC2 and S3 clients in static helpers that describe, launch, tag, stop
 * and terminate instances, create and deregister images, create, attach, detach, copy and delete
 * volumes and snapshots, and move files and directories to and from S3 buckets. ConnectAmazonEC2
 * and ConnectAmazonS3 must run first, because the other AWS calls go through the shared static
 * fields ec2Client and amazonS3Client that they assign. Nearly every method reports trouble
 * through a ref errorMessage string and a false, empty or null return instead of throwing. The
 * describe methods flatten SDK objects into dictionaries keyed by resource id, with string values
 * under fixed hyphenated or lowercase keys that later steps read back. Higher-level steps such as
 * RevertSnapshot, DeleteAmi, CleanUpVolumes and CleanUpSnapshots chain these helpers and wait by
 * polling describe calls, some with pauses between polls and some back to back.
 */
using System;
using System.Collections.Generic;
using Amazon.EC2;
using Amazon.EC2.Model;
using Amazon;
using Amazon.S3;
using Amazon.S3.IO;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using System.IO;
using Evteno;
using Amazon.Runtime;
using System.Threading;
using System.Linq;
using Tag = Amazon.EC2.Model.Tag;

namespace Evteno {
    /// <summary>
    /// Every member is static, so the two client fields, errorMessage and tagKeyString are shared
    /// by all callers in the process; nothing here creates or needs an instance of the class.
    /// </summary>
    internal class EvtenoAWSTools {

        #region start: EC2 Instance Methods
        /// <summary>
        /// Assigned by ConnectAmazonEC2 and null until then. Only CreateAmiFromInstanceId and
        /// GetAmiInfo check it for null before use; the other EC2 helpers call it directly, inside
        /// their try blocks where they have one.
        /// </summary>
        public static AmazonEC2Client ec2Client;
        /// <summary>
        /// Assigned by ConnectAmazonS3 and used by the bucket, TransferUtility, S3FileInfo and
        /// S3DirectoryInfo helpers at the end of the class.
        /// </summary>
        public static AmazonS3Client amazonS3Client;

        /// <summary>
        /// A static constructor runs once, before the first static member of the class is touched,
        /// so the SDK setting is in place before either client or any request object is built here.
        /// </summary>
        static EvtenoAWSTools() {
            // Request and response collections start empty, not null, as the calls below expect.
            AWSConfigs.InitializeCollections = true;
        }

        /// <summary>
        /// Blocks the calling thread for seconds × 1000 milliseconds; Pause(2) waits 2000 ms. A
        /// negative count gives Thread.Sleep a negative timeout other than -1, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void Pause(int seconds = 1) {
            Thread.Sleep(seconds * 1000);
        }

        /// <summary>
        /// Blocks until every instance reports "stopped", polling once a second with no upper limit.
        /// The 2-second pause first gives the stop request time to register.
        /// </summary>
        public static void WaitUntilInstanceIsStopped(List<string> listOfInstances, ref string errorMessage) {
            bool found = true;
            var listInstances = new List<string>();
            try {
                Pause(2);
                // The first describe decides which instances are waited on: ids the service does
                // not return are not keys in this dictionary and are skipped.
                var instances = GetInstanceDescription(listOfInstances, ref errorMessage);
                // foreach keeps the enumerator of the dictionary it started with, so assigning a
                // new dictionary to instances inside the loop does not disturb the iteration.
                foreach (var instance in instances) {
                    found = true;
                    while (found) {
                        listInstances = new List<string>();
                        listInstances.Add(instance.Key);
                        // Re-describing just this one id keeps the lookup below small and current;
                        // if the describe fails, the result is empty and the indexer below throws
                        // KeyNotFoundException, which ends the whole wait through the catch.
                        instances = GetInstanceDescription(listInstances, ref errorMessage);
                        if (instances[instance.Key]["instance-state-name"] == "stopped") {
                            found = false;
                        }
                        // The pause also runs after the check that succeeds, so each instance
                        // costs at least one more second after it reaches the target state.
                        Pause(1);
                    }
                }
            } catch (Exception ex) {
                // The exception text replaces whatever GetInstanceDescription wrote into
                // errorMessage, and waiting for the remaining instances stops.
                errorMessage = ex.Message;
            }
            return;
        }

        /// <summary>
        /// Same shape as WaitUntilInstanceIsStopped but waits for the state name "running": a
        /// 2-second pause, one describe for the whole list, then one-second polls per instance with
        /// no upper limit, ending early only on an exception.
        /// </summary>
        public static void WaitUntilInstanceIsRunning(List<string> listOfInstances, ref string errorMessage) {
            bool found = true;
            var listInstances = new List<string>();
            try {
                Pause(2);
                var instances = GetInstanceDescription(listOfInstances, ref errorMessage);
                foreach (var instance in instances) {
                    found = true;
                    while (found) {
                        listInstances = new List<string>();
                        listInstances.Add(instance.Key);
                        instances = GetInstanceDescription(listInstances, ref errorMessage);
                        if (instances[instance.Key]["instance-state-name"] == "running") {
                            found = false;
                        }
                        Pause(1);
                    }
                }
            } catch (Exception ex) {
                errorMessage = ex.Message;
            }
            return;
        }

        /// <summary>
        /// Returns a map from instance state name to state code taken from the first status in the
        /// response, or null with errorMessage set when the response or its status list is missing.
        /// </summary>
        public static Dictionary<string, int> GetInstanceStatus(List<string> listOfInstances, ref string errorMessage) {

            var requestStatus = new DescribeInstanceStatusRequest();
            // One request carrying the whole list is built once and sent again on every pass of
            // the loop below.
            requestStatus.InstanceIds = listOfInstances;
            var result = new Dictionary<string, int>();

            foreach (var instance in listOfInstances) {
                var responseStatus = ec2Client.DescribeInstanceStatus(requestStatus);
                if (responseStatus == null) {
                    errorMessage = "GetInstanceStatus : response == null: Could not get responsive " + instance + ".";
                    return null;
                }
                if (responseStatus.InstanceStatuses == null) {
                    errorMessage = "GetInstanceStatus : responseStatus.InstanceStatus == null: Cannot not validate running status of instance " + instance + ".";
                    return null;
                }
                if (responseStatus.InstanceStatuses.Count == 0) {
                    // An empty status list is not treated as an error: errorMessage is cleared to
                    // "" and null is returned, so callers must test the return value rather than
                    // the message.
                    errorMessage = "";
                    return null;
                }
                try {
                    // A missing state code becomes 0. Dictionary.Add throws on a state name
                    // already present, and the catch below turns that into a null return with a
                    // message naming the current instance.
                    result.Add(responseStatus.InstanceStatuses[0].InstanceState.Name, responseStatus.InstanceStatuses[0].InstanceState.Code ?? 0);
                }
                catch (Exception) {
                    errorMessage = "GetInstanceStatus : Validate instance status. Could not get valid value for instance: " + instance + ".";
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new dictionary holding the one pair. Add on a fresh dictionary only fails for
        /// a null key, and that exception is swallowed, so a null key yields an empty dictionary
        /// instead of an error.
        /// </summary>
        public static Dictionary<string, string> AddDictionarySkipErrors (string key, string value) {
            Dictionary<string, string> item = new Dictionary<string, string>();
            try {
                item.Add(key, value);
            } catch (Exception) {
            }
            return item;
        }

        /// <summary>
        /// Lists images through DescribeImages and returns one dictionary per image, keyed by image
        /// id, with fields under "ami-…" keys; CleanUpSnapshots reads "ami-id" from it to protect
        /// snapshots that name a listed image.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetAmiDescription (List<string> ownerIds, ref string errorMessage) {
            var item = new Dictionary<string, string>();
            var result = new Dictionary<string, Dictionary<string, string>>();
            var tmpOwnerIds = new List<string>();
            try {
                var request = new DescribeImagesRequest();
                // Null or empty owner entries are dropped; with a null or empty ownerIds list the
                // Owners filter is left unset and the request goes out without an owner filter.
                if (ownerIds != null && ownerIds.Count > 0) {
                    foreach (var ownerId in ownerIds) {
                        if (!string.IsNullOrEmpty(ownerId)) {
                            tmpOwnerIds.Add(ownerId);
                        }
                    }
                    request.Owners = tmpOwnerIds;
                }
                var response = ec2Client.DescribeImages(request);
                result = new Dictionary<string, Dictionary<string, string>>();
                foreach (var i in response.Images) {
                    // Each image is converted in its own try, so one image that throws, for
                    // example through a duplicate id on the Add into result, is skipped silently
                    // while the rest are kept.
                    try {
                        item = new Dictionary<string, string>();
                        item.Add("ami-name", i.Name);
                        item.Add("ami-description", i.Description);
                        item.Add("ami-id", i.ImageId);
                        item.Add("ami-owner-id", i.OwnerId);
                        item.Add("ami-state", i.State);
                        item.Add("ami-architecture", i.Architecture);
                        item.Add("ami-creation-date", i.CreationDate.ToString());
                        item.Add("ami-hypervisor", i.Hypervisor);
                        item.Add("ami-image-location", i.ImageLocation);
                        item.Add("ami-image-owner-alias", i.ImageOwnerAlias);
                        item.Add("ami-image-type", i.ImageType);
                        item.Add("ami-kernel-id", i.KernelId);
                        item.Add("ami-platform", i.Platform);
                        // Public is a boolean, so the stored value is its text, "True" or "False".
                        item.Add("ami-public", i.Public.ToString());
                        item.Add("ami-ramdisk-id", i.RamdiskId);
                        item.Add("ami-root-device-name", i.RootDeviceName);
                        item.Add("ami-root-device-type", i.RootDeviceType);
                        item.Add("ami-sriov-net-support", i.SriovNetSupport);
                        item.Add("ami-virtualization-type", i.VirtualizationType);
                        result.Add(i.ImageId, item);
                    } catch (Exception) {

                    }
                }
                // An empty image list sets errorMessage but still returns the same empty
                // dictionary, so callers see no images either way and can tell the reason only
                // from the message.
                if (response.Images.Count == 0) {
                    errorMessage = "GetAmiDescription: Did not find any Amazon Machine Images!";
                    return result;
                }
            }
            catch (Exception ex) {
                // A failed describe leaves result as the empty dictionary created before the call,
                // returned with the prefixed exception message.
                errorMessage = "GetAmiDescription: " + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Lists EBS snapshots, optionally limited to the given owner ids (null or empty entries
        /// dropped), and returns one dictionary per snapshot keyed by snapshot id. Its keys differ
        /// from GetSnapshotDescription: the description lives under "description" here but under
        /// "snapshot-description" there, and CleanUpSnapshots depends on the names used here.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetSnapshotsDescription (List<string> ownerIds, ref string errorMessage) {
            var item = new Dictionary<string, string>();
            var result = new Dictionary<string, Dictionary<string, string>>();
            var tmpOwnerIds = new List<string>();
            try {
                var request = new DescribeSnapshotsRequest();
                if (ownerIds != null && ownerIds.Count > 0) {
                    foreach (var ownerId in ownerIds) {
                        if (!string.IsNullOrEmpty(ownerId)) {
                            tmpOwnerIds.Add(ownerId);
                        }
                    }
                    request.OwnerIds = tmpOwnerIds;
                }
                var response = ec2Client.DescribeSnapshots(request);
                result = new Dictionary<string, Dictionary<string, string>>();
                foreach (var snapshot in response.Snapshots) {
                    // A snapshot that throws while being converted, such as one whose id is
                    // already in result, is skipped and the loop continues.
                    try {
                        item = new Dictionary<string, string>();
                        item.Add("data-encryption-key-id", snapshot.DataEncryptionKeyId);
                        item.Add("description", snapshot.Description);
                        // StartTime is stored as DateTime.ToString() text in the current culture;
                        // CleanUpSnapshots parses it back with Convert.ToDateTime and
                        // DateTime.Parse, which relies on the same culture being in effect.
                        item.Add("snapshot-start-time", snapshot.StartTime.ToString());
                        item.Add("snapshot-encrypted", snapshot.Encrypted.ToString());
                        item.Add("snapshot-kms-key-id", snapshot.KmsKeyId);
                        item.Add("snapshot-owner-alias", snapshot.OwnerAlias);
                        item.Add("snapshot-owner-id", snapshot.OwnerId);
                        item.Add("snapshot-progress", snapshot.Progress);
                        item.Add("snapshot-state", snapshot.State);
                        item.Add("snapshot-state-message", snapshot.StateMessage);
                        item.Add("snapshot-volume-id", snapshot.VolumeId);
                        item.Add("snapshot-volume-size", snapshot.VolumeSize.ToString());
                        result.Add(snapshot.SnapshotId, item);
                    }
                    catch (Exception) {
                    }
                }
                // With no snapshots found, errorMessage is set and the empty dictionary returned;
                // CleanUpSnapshots then logs nothing and ends with its own "nothing to do"
                // message.
                if (response.Snapshots.Count == 0) {
                    errorMessage = "GetSnapshotsDescription: Did not find any accessible AWS EBS snapshots!";
                    return result;
                }
            }
            catch (Exception ex) {
                errorMessage = "GetSnapshotsDescription: " + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Describes every volume the request returns without filters, keyed by volume id with
        /// lowercase keys; CleanUpVolumes reads "createtime" and "state" from it.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetVolumesDescription(ref string errorMessage) {
            var item = new Dictionary<string, string>();
            var result = new Dictionary<string, Dictionary<string, string>>();
            var requestVolume = new DescribeVolumesRequest();

            try {
                var response = ec2Client.DescribeVolumes(requestVolume);
                // There is no per-volume try, so an exception on one volume ends the loop and the
                // volumes added before it stay in the returned dictionary alongside the error
                // message.
                foreach (Volume Volume in response.Volumes) {
                    item = new Dictionary<string, string>();
                    item.Add("availabilityzone", Volume.AvailabilityZone);
                    item.Add("createtime", Volume.CreateTime.ToString());
                    item.Add("encrypted", Volume.Encrypted.ToString());
                    item.Add("iops", Volume.Iops.ToString());
                    item.Add("kmskeyid", Volume.KmsKeyId);
                    item.Add("size", Volume.Size.ToString());
                    item.Add("snapshotid", Volume.SnapshotId);
                    item.Add("state", Volume.State);
                    // The volume type is stored as the string value of the SDK constant, such as
                    // "gp2".
                    item.Add("volumetype", Volume.VolumeType.Value);
                    result.Add(Volume.VolumeId, item);
                }
                if (response.Volumes.Count == 0) {
                    errorMessage = "GetVolumesDescription: Did not find any accessible AWS EBS snapshots!";
                    return result;
                }
            }
            catch (Exception ex) {
                errorMessage = "GetVolumesDescription: " + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Describes the listed instances and returns one dictionary per reservation, keyed by
        /// instance id; the wait loops read "instance-state-name" and RevertSnapshot reads
        /// "placement-az", "volume-id" and "root-device-name".
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetInstanceDescription(List<string> listOfInstances, ref string errorMessage) {
            var item = new Dictionary<string, string>();
            var result = new Dictionary<string, Dictionary<string, string>>();
            var requestDescribeInstances = new DescribeInstancesRequest();
            requestDescribeInstances.InstanceIds = listOfInstances;

            try {
                var response = ec2Client.DescribeInstances(requestDescribeInstances);
                // No reservations means no instance came back: errorMessage is set and an empty
                // dictionary returned, which makes the callers' lookups by instance id throw
                // KeyNotFoundException.
                if (response.Reservations.Count == 0) {
                    errorMessage = "GetInstanceDescription: Did not find any accessible AWS EC2 instances!";
                    return result;
                }
                // Only Instances[0] of each reservation is read, so further instances launched in
                // the same reservation do not appear in the result.
                for (var resCounter = 0; resCounter < response.Reservations.Count; resCounter++) {
                    var index = resCounter + 1;
                    item = new Dictionary<string, string>();

                    item.Add("instance-id", response.Reservations[resCounter].Instances[0].InstanceId);
                    item.Add("key-name", response.Reservations[resCounter].Instances[0].KeyName);
                    item.Add("instance-type", response.Reservations[resCounter].Instances[0].InstanceType);
                    item.Add("instance-state-name", response.Reservations[resCounter].Instances[0].State.Name);
                    // The state code is stored as text, for example "16" beside the name
                    // "running".
                    item.Add("instance-state-code", response.Reservations[resCounter].Instances[0].State.Code.ToString());
                    item.Add("public-dns-name", response.Reservations[resCounter].Instances[0].PublicDnsName);
                    item.Add("public-ip-address", response.Reservations[resCounter].Instances[0].PublicIpAddress);
                    item.Add("private-ip-address", response.Reservations[resCounter].Instances[0].PrivateIpAddress);
                    item.Add("private-dns-name", response.Reservations[resCounter].Instances[0].PrivateDnsName);
                    item.Add("architecture", response.Reservations[resCounter].Instances[0].Architecture);
                    item.Add("kernel-id", response.Reservations[resCounter].Instances[0].KernelId);
                    item.Add("launch-time", response.Reservations[resCounter].Instances[0].LaunchTime.ToString());
                    item.Add("instance-lifecycle", response.Reservations[resCounter].Instances[0].InstanceLifecycle);
                    item.Add("platform", response.Reservations[resCounter].Instances[0].Platform);
                    item.Add("ramdisk-id", response.Reservations[resCounter].Instances[0].RamdiskId);
                    item.Add("root-device-name", response.Reservations[resCounter].Instances[0].RootDeviceName);
                    item.Add("root-device-type", response.Reservations[resCounter].Instances[0].RootDeviceType);
                    item.Add("subnet-id", response.Reservations[resCounter].Instances[0].SubnetId);
                    item.Add("vpc-id", response.Reservations[resCounter].Instances[0].VpcId);
                    item.Add("ami-launch-index", response.Reservations[resCounter].Instances[0].AmiLaunchIndex.ToString());
                    // "volume-id" holds the EBS volume of the first block device mapping, or ""
                    // when the instance has no mappings; RevertSnapshot treats this value as the
                    // volume to detach and delete.
                    if (response.Reservations[resCounter].Instances[0].BlockDeviceMappings.Count > 0) {
                        item.Add("volume-id", response.Reservations[resCounter].Instances[0].BlockDeviceMappings[0].Ebs.VolumeId);
                    } else {
                        item.Add("volume-id", "");
                    }
                    item.Add("placement-az", response.Reservations[resCounter].Instances[0].Placement.AvailabilityZone);
                    item.Add("placement-affinity", response.Reservations[resCounter].Instances[0].Placement.Affinity);
                    item.Add("placement-groupname", response.Reservations[resCounter].Instances[0].Placement.GroupName);
                    item.Add("placement-hostid", response.Reservations[resCounter].Instances[0].Placement.HostId);
                    item.Add("placement-spreaddomain", response.Reservations[resCounter].Instances[0].Placement.SpreadDomain);
                    item.Add("placement-tenancy", response.Reservations[resCounter].Instances[0].Placement.Tenancy);
                    // Add throws on a repeated instance id; that exception goes to the catch below
                    // and the result returned holds only the entries added before it.
                    result.Add(response.Reservations[resCounter].Instances[0].InstanceId, item);
                }
            }
            catch (Exception ex) {
                errorMessage = "GetInstanceDescription: " + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Despite its name, this sends RunInstances and so launches an instance from imageId with
        /// the given instance type, with MinCount and MaxCount both taken from the local values of
        /// 1, then returns the new instance's fields under fixed keys.
        /// </summary>
        public static Dictionary<string, string> GetInstanceProfileSpecification(string imageId, string instanceType, string minCount, string maxCount, ref string errorMessage) {
            var result = new Dictionary<string, string>();
            var iamSpecification = string.Empty;
            var securityGroupName = string.Empty;
            var keyPairName = string.Empty;
            var minCountInt = 1;
            var maxCountInt = 1;

            // An empty image id or instance type returns the empty dictionary before any request
            // is sent.
            if (string.IsNullOrEmpty(imageId)) {
                errorMessage = "Amazon Machine Image Id was not valid!";
                return result;
            }

            if (string.IsNullOrEmpty(instanceType)) {
                errorMessage = "Instance Type was not valid!";
                return result;
            }
            try {
                var launchRequest = new RunInstancesRequest() {
                    ImageId = imageId,
                    InstanceType = instanceType,
                    MinCount = minCountInt,
                    MaxCount = maxCountInt,
                };

                // A new, empty instance profile specification is attached to the launch request as
                // it stands.
                var iamInstanceProfileSpecification = new IamInstanceProfileSpecification();

                launchRequest.IamInstanceProfile = iamInstanceProfileSpecification;
                var launchResponse = ec2Client.RunInstances(launchRequest);
                var instances = launchResponse.Reservation.Instances;
                var instanceIds = new List<string>();
                // With a count of 1 the reservation holds one instance, so these fixed keys are
                // added once; a second instance would make Add throw on the repeated "instance-id"
                // key.
                foreach (var instance in instances) {
                    result.Add("instance-id", instance.InstanceId);
                    result.Add("instance-type", instance.InstanceType);
                    result.Add("keyname", instance.KeyName);
                    result.Add("imageid", instance.ImageId);
                    result.Add("public-ip", instance.PublicIpAddress);
                    result.Add("private-ip", instance.PrivateIpAddress);
                    result.Add("public-dns", instance.PublicDnsName);
                    result.Add("architecture", instance.Architecture);
                    result.Add("launch-time", instance.LaunchTime.ToString());
                    result.Add("subnet-id", instance.SubnetId);
                    result.Add("vpc-id", instance.VpcId);
                    result.Add("virtualization-type", instance.VirtualizationType);
                }
            } catch (Exception e) {
                // Launch errors go to the console and not to errorMessage; the dictionary returned
                // is empty or holds whatever was added before the exception.
                Console.WriteLine(e.Message);
            }
            return result;
        }

        /// <summary>
        /// For each instance id, finds the first volume whose first attachment points at that
        /// instance, describes the snapshots taken of that volume, and merges them into one
        /// dictionary keyed by snapshot id. GetLastSnapshotIdByInstanceId reads
        /// "snapshot-start-time" from it.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetSnapshotDescriptionByInstance(List<string> listOfInstances, ref string errorMessage) {
            var snapshotId = string.Empty;
            var result = new Dictionary<string, Dictionary<string, string>>();

            foreach (var instanceId in listOfInstances) {
                // GetVolumesByInstanceIds returns the unfiltered DescribeVolumes response, or null
                // when a call throws; a null here makes volumes.Volumes throw
                // NullReferenceException, which this method does not catch.
                var volumes = GetVolumesByInstanceIds(listOfInstances, ref errorMessage);
                var volumeId = string.Empty;
                foreach (var volumeItem in volumes.Volumes) {
                    // A volume with no attachments is skipped; the first match ends the search, so
                    // only one volume per instance is used even if several are attached.
                    if (volumeItem.Attachments.Count > 0 && volumeItem.Attachments[0].InstanceId == instanceId) {
                        volumeId = volumeItem.VolumeId;
                        break;
                    }
                }
                var volumes_ = new List<string>();
                // When no volume matched, volumeId is still "" and the snapshot filter is sent
                // with that single empty value.
                volumes_.Add(volumeId);
                Amazon.EC2.Model.Filter filter_volume_id = new Amazon.EC2.Model.Filter();
                filter_volume_id.Name = "volume-id";
                filter_volume_id.Values = volumes_;
                List<Amazon.EC2.Model.Filter> filterList = new List<Amazon.EC2.Model.Filter>();
                filterList.Add(filter_volume_id);
                var requestSnapshot = new DescribeSnapshotsRequest();
                requestSnapshot.Filters = filterList;
                var response = ec2Client.DescribeSnapshots(requestSnapshot);
                var item = new Dictionary<string, string>();
                foreach (var snapshotElement in response.Snapshots) {
                    item = new Dictionary<string, string>();
                    item.Add("snapshot-state", snapshotElement.State);
                    item.Add("snapshot-description", snapshotElement.Description);
                    item.Add("snapshot-volume-id", snapshotElement.VolumeId);
                    item.Add("snapshot-volume-size", snapshotElement.VolumeSize.ToString());
                    item.Add("snapshot-kmskeyid", snapshotElement.KmsKeyId);
                    item.Add("snapshot-owner-alias", snapshotElement.OwnerAlias);
                    item.Add("snapshot-owner-id", snapshotElement.OwnerId);
                    item.Add("snapshot-progress", snapshotElement.Progress);
                    item.Add("snapshot-start-time", snapshotElement.StartTime.ToString());
                    item.Add("snapshot-state-message", snapshotElement.StateMessage);
                    // Add throws ArgumentException if a snapshot id is already in result; there is
                    // no try here, so that exception reaches the caller.
                    result.Add(snapshotElement.SnapshotId, item);
                }
            }
            return result;
        }

        /// <summary>
        /// Test the snapshot completion for the given instance.
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        public static bool WaitUntilSnapshotCompleted(string instanceId, ref string errorMessage) {
            // An empty instance id returns false before any AWS call.
            if (string.IsNullOrEmpty(instanceId)) {
                errorMessage = "InstanceId is not valid!";
                return false;
            }
            bool completed = false;
            var stateResult = string.Empty;
            // Create a request that lists all the volumes that are attached to instances.
            var instances_ = new List<string>();
            instances_.Add(instanceId);
            // The result is the unfiltered volume listing, or null when a call throws; the loop
            // below then throws NullReferenceException on volumes.Volumes, which is not caught
            // here.
            var volumes = GetVolumesByInstanceIds(instances_, ref errorMessage);
            var volumeId = string.Empty;
            foreach (var instance in instances_) {
                foreach (var volumeItem in volumes.Volumes) {
                    // Only the first attachment of each volume is compared with the instance id; a
                    // volume with none is skipped.
                    if (volumeItem.Attachments.Count > 0 && volumeItem.Attachments[0].InstanceId == instance) {
                        volumeId = volumeItem.VolumeId;
                        break;
                    }
                }
                var volumeList = new List<string>();
                volumeList.Add(volumeId);
                Amazon.EC2.Model.Filter filter_volume_id = new Amazon.EC2.Model.Filter();
                filter_volume_id.Name = "volume-id";
                filter_volume_id.Values = volumeList;
                List<Amazon.EC2.Model.Filter> filterList = new List<Amazon.EC2.Model.Filter>();
                filterList.Add(filter_volume_id);
                var requestSnapshot = new DescribeSnapshotsRequest();
                requestSnapshot.Filters = filterList;
                var response = ec2Client.DescribeSnapshots(requestSnapshot);
                // progress starts at a value different from "100%", so the polling loop runs at
                // least once whenever the first describe found snapshots.
                var progress = "dummy text";
                var previousProgress = "75%";
                // Polls DescribeSnapshots back to back, with no pause and no upper limit, until
                // the first listed snapshot reports the progress text "100%". With several
                // snapshots of the volume, only the one the service lists first is watched.
                while (response.Snapshots.Count > 0 && progress != "100%") {
                    requestSnapshot = new DescribeSnapshotsRequest();
                    requestSnapshot.Filters = filterList;
                    response = ec2Client.DescribeSnapshots(requestSnapshot);
                    progress = response.Snapshots[0].Progress;
                    previousProgress = progress;
                }
                // No snapshots for the volume leaves completed at its current value and moves to
                // the next instance; for a single instance that means false is returned.
                if (response.Snapshots.Count == 0) {
                    Console.WriteLine("Too few snapshots were listed. These volumes were probably just used to launch the instance earlier today.");
                    continue;
                }
                stateResult = response.Snapshots[0].State;
                // The state compare is case-insensitive; completed is set to true only when the
                // watched snapshot reports "completed".
                if (stateResult.ToLower() == "completed") {
                    completed = true;
                }
            }
            return completed;
        }

        /// <summary>
        /// Requests a new image from the instance and returns its id, or "" with errorMessage set
        /// when an argument is empty, the client is not connected or the call throws. NoReboot is
        /// passed to the service unchanged.
        /// </summary>
        public static string CreateAmiFromInstanceId(string instanceId, string imageName, string imageDescription, bool NoReboot, ref string errorMessage) {
            var imageIdResult = "";
            if (string.IsNullOrEmpty(instanceId)) {
                errorMessage = "Instance Id is not valid!";
                return imageIdResult;
            }
            if (string.IsNullOrEmpty(imageName)) {
                errorMessage = "Image Name is not valid!";
                return imageIdResult;
            }
            if (ec2Client == null) {
                errorMessage = "Internal Error: EC2 client was not connected.";
                return imageIdResult;
            }
            var request = new CreateImageRequest();
            request.InstanceId = instanceId;
            request.Name = imageName;
            request.NoReboot = NoReboot;
            request.Description = imageDescription;
            try {
                // The id comes back when the request is accepted; the image's snapshot may not be
                // listed yet, which is why GetAmiInfo re-describes the image until a snapshot id
                // appears.
                var response = ec2Client.CreateImage(request);
                imageIdResult = response.ImageId;
            } catch (Exception e) {
                errorMessage = e.Message;
            }
            return imageIdResult;
        }

        /// <summary>
        /// Deregister an AMI based on a given AMI id.
        /// </summary>
        /// <param name="amiId"></param>
        /// <param name="deleteSnapshot"></param>
        /// <param name="deleteVolume"></param>
        /// <param name="debug"></param>
        public static bool DeleteAmi(string amiId, bool deleteSnapshot, bool deleteVolume, bool debug, ref string errorMessage) {
            var result = false;
            var snapshotKey = string.Empty;
            var volumeKey = string.Empty;
            var imageKey = string.Empty;
            var snapshotList = new List<string>();
            var snapshotDeleteList = new List<string>();
            var amiInfo = new Dictionary<string, string>();
            var snapShotId = string.Empty;
            if (string.IsNullOrEmpty(amiId)) {
                errorMessage = "Ami Id is not valid!";
                return result;
            }
            try {
                // GetAmiInfo returns null on every failure path, so a null here means the image
                // could not be described, not only that it is absent.
                amiInfo = GetAmiInfo(amiId, ref errorMessage);
                if (amiInfo == null) {
                    errorMessage = "Could not get valid Ami information. Ami may not exists.";
                    return false;
                }
                // Only the snapshot of the image's first block device mapping, as found by
                // GetAmiInfo, is considered for deletion.
                snapShotId = amiInfo["ebs-snapshot-id"];
                snapshotList.Add(snapShotId);
                var request = new DeregisterImageRequest();
                request.ImageId = amiId;
                ec2Client.DeregisterImage(request);
                if (debug) {
                    Program.logger.WriteLineGreen(" Awaiting image deregistration.", false);
                }
                var counter = 0;
                var maxWaitInSeconds = 300; // Ami delete timeout
                var state = string.Empty;
                // Polls back to back until GetAmiInfo returns null, once the image can no longer
                // be described, or reports the state "deregistered".
                while (counter < maxWaitInSeconds) {
                    amiInfo = GetAmiInfo(amiId, ref errorMessage);
                    if (amiInfo == null) {
                        break;
                    }
                    if (amiInfo["ami-state"].ToLower() == "deregistered") {
                        counter = maxWaitInSeconds;
                        break;
                    }
                }
                if (deleteSnapshot) {
                    // GetSnapshotDescription stores the description under "snapshot-description",
                    // unlike GetSnapshotsDescription.
                    var snapshotInformation = GetSnapshotDescription(snapshotList, ref errorMessage);
                    var deleteList = new List<string>();
                    foreach (var snapshot in snapshotInformation) {
                        snapshotKey = snapshot.Key;
                        if (!string.IsNullOrEmpty(snapshotKey)) {
                            volumeKey = snapshotInformation[snapshotKey]["snapshot-description"];
                            if (!string.IsNullOrEmpty(volumeKey)) {
                                try {
                                    // A snapshot is deleted only if its description contains
                                    // "created" in any case and also contains the lowercased AMI
                                    // id as written. Example: with amiId "ami-0abc" and
                                    // description "Created by CreateImage for ami-0abc", both
                                    // checks pass; a description without "created" is skipped by
                                    // continue.
                                    if (!volumeKey.ToLower().Contains("created")) {
                                        continue;
                                    }
                                    // The AMI id is lowercased before the search but the
                                    // description is not, so the id must appear in lower case in
                                    // the description to match.
                                    if (volumeKey.Contains(amiId.ToLower())) {
                                        deleteList.Add(snapshotKey);
                                        // deleteList grows with every match and the whole list is
                                        // passed each time; with the single snapshot collected
                                        // above this is at most one call. deleteVolume is
                                        // forwarded, so the snapshot's source volume may be
                                        // deleted as well.
                                        result = DeleteSnapshots(deleteList, deleteVolume, debug, false, ref errorMessage);
                                        // In debug mode the message from DeleteSnapshots is left
                                        // without the "DeleteAMI" prefix.
                                        if (!result && !debug) {
                                            errorMessage = "DeleteAMI:Delete Snapshots:" + errorMessage;
                                        }
                                    }
                                } catch (Exception e) {
                                    errorMessage = "DeleteAMI:Could not delete Snapshot for AMI:" + e.Message;
                                }
                            }
                        }
                    }
                }
                // Reaching this line returns true once the image was deregistered; a problem while
                // deleting snapshots is reported only through errorMessage.
                result = true;
            }
            catch (Exception ex) {
                // An exception from deregistration or from the lookups above returns false with
                // the exception text.
                errorMessage = ex.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Describes one image and returns its fields under "ami-…" keys plus "ebs-snapshot-id";
        /// returns null with errorMessage set on an empty id, a missing client, a failed describe,
        /// or an exception while reading the image.
        /// </summary>
        public static Dictionary<string, string> GetAmiInfo (string amiId, ref string errorMessage) {
            if (string.IsNullOrEmpty(amiId)) {
                errorMessage = "Ami Id is not valid!";
                return null;
            }
            if (ec2Client == null) {
                errorMessage = "Internal Error: EC2 client was not connected.";
                return null;
            }
            var result = new Dictionary<string, string>();
            var snapshotResult = string.Empty;
            var images = new List<string>();
            images.Add(amiId);
            DescribeImagesResponse response;
            try {
                var request = new DescribeImagesRequest();
                request.ImageIds = images;
                response = ec2Client.DescribeImages(request);
            } catch (Exception) {
                // A failed describe is reported as a probably missing image, whatever the actual
                // cause of the exception.
                errorMessage = "Could not get AMI details for " + amiId + ". AMI probably does not exists!";
                return null;
            }
            // Make sure we have snapshot information after create before continuing.
            var counter = 0;
            var maxLoop = 100;
            // Re-describes the image with no pause until its first block device mapping carries a
            // snapshot id, for at most 100 passes. Example: if the id first appears on the third
            // describe, counter is 1 and then 2 after two re-describes, and the loop leaves on the
            // third pass with counter 3. After 100 passes "ebs-snapshot-id" is stored as empty or
            // null.
            while (string.IsNullOrEmpty(snapshotResult)) {
                try {
                    // An empty Images list throws ArgumentOutOfRangeException here, and a mapping
                    // without Ebs makes GetSnapshotIdFromImage throw NullReferenceException; both
                    // end in the catch below and return null.
                    var blockDevices = response.Images[0].BlockDeviceMappings;
                    snapshotResult = GetSnapshotIdFromImage(blockDevices, ref errorMessage);
                    if (string.IsNullOrEmpty(snapshotResult)) {
                        var request = new DescribeImagesRequest();
                        request.ImageIds = images;
                        response = ec2Client.DescribeImages(request);
                    }
                    counter++;
                    if (counter == maxLoop)
                        break;
                } catch (Exception e) {
                    errorMessage = "GetAmiInfo: Sanity check failed: " + e.Message;
                    return null;
                }
            }
            if (response.Images.Count == 0) {
                errorMessage = "GetAmiInfo: Count == 0: AMI not found or you don't have permissions.";
                return null;
            }
            // The fields come from the last describe in the retry loop, so they reflect the image
            // as last seen.
            result.Add("ami-id", response.Images[0].ImageId);
            result.Add("ami-name", response.Images[0].Name);
            result.Add("ami-description", response.Images[0].Description);
            result.Add("ami-image-type", response.Images[0].ImageType);
            result.Add("ami-state", response.Images[0].State);
            result.Add("ami-architecture", response.Images[0].Architecture);
            result.Add("ami-creation-date", response.Images[0].CreationDate.ToString());
            result.Add("ami-ena-support", response.Images[0].EnaSupport.ToString());
            result.Add("ami-hypervisor", response.Images[0].Hypervisor);
            result.Add("ami-image-location", response.Images[0].ImageLocation);
            result.Add("ami-owner-id", response.Images[0].OwnerId);
            result.Add("ami-root-device-name", response.Images[0].RootDeviceName);
            result.Add("ami-root-device-type", response.Images[0].RootDeviceType);
            result.Add("ami-sriov-net-support", response.Images[0].SriovNetSupport);
            result.Add("ami-virtualization-type", response.Images[0].VirtualizationType);
            // DeleteAmi reads this key to find the snapshot it may delete.
            result.Add("ebs-snapshot-id", snapshotResult);
            return result;
        }

        /// <summary>
        /// First describes the listed instances, so an instance id the service rejects throws and
        /// returns null with its message, then lists volumes with no filter. The response returned
        /// covers the volumes DescribeVolumes lists, and callers match attachments to instance ids
        /// themselves.
        /// </summary>
        public static DescribeVolumesResponse GetVolumesByInstanceIds(List<string> listOfInstances, ref string errorMessage) {
            DescribeVolumesResponse response = null;
            try {
                var request = new DescribeInstancesRequest();
                request.InstanceIds = listOfInstances;
                var responseDescribeInstances = ec2Client.DescribeInstances(request);
                var requestVolume = new DescribeVolumesRequest();
                response = ec2Client.DescribeVolumes(requestVolume);
            }
            catch (Exception e) {
                errorMessage = e.Message;
                return response;
            }
            return response;
        }

        /// <summary>
        /// Applies one tag key and value to all resources in ids with a single CreateTags call; an
        /// empty key or value returns false before any request.
        /// </summary>
        public static bool CreateTag(List<string> ids, string tagKey, string tagValue, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(tagKey)) {
                errorMessage = "Tag Key is not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(tagValue)) {
                errorMessage = "Tag value is not valid!";
                return result;
            }
            try {
                var tag = new Tag();
                tag.Key = tagKey;
                tag.Value = tagValue;
                var tagRequest = new CreateTagsRequest();
                // Tags can be added to directly because the static constructor makes SDK request
                // collections start as empty lists.
                tagRequest.Tags.Add(tag);
                tagRequest.Resources = ids;
                ec2Client.CreateTags(tagRequest);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Removes the tag key from the resources in ids with one DeleteTags call; only Key is set
        /// on the tag sent. CreateVolumeFromSnapshots uses it to drop its temporary lookup tag.
        /// </summary>
        public static bool DeleteTag(List<string> ids, string tagKey, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(tagKey)) {
                errorMessage = "Tag Key is not valid!";
                return result;
            }
            try {
                var tag = new Tag();
                tag.Key = tagKey;
                var tagRequest = new DeleteTagsRequest();
                tagRequest.Resources = ids;
                tagRequest.Tags.Add(tag);
                ec2Client.DeleteTags(tagRequest);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns true as soon as the terminate request is accepted; unlike the stop and start
        /// paths of ShutdownHelper it does not wait for a final state.
        /// </summary>
        public static bool TerminateInstances(List<string> listOfInstances, ref string errorMessage) {
            var result = false;
            try {
                var request = new TerminateInstancesRequest();
                request.InstanceIds = listOfInstances;
                ec2Client.TerminateInstances(request);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The mode is compared case-insensitively. "reboot" only reboots; "shutdown" reboots and
        /// then stops; the stop modes send a forced stop; "start" and "restart" only start;
        /// "terminate" and "destroy" terminate. An unknown mode returns false without setting
        /// errorMessage, and a null mode throws.
        /// </summary>
        public static bool ShutdownHelper(List<string> listOfInstances, string mode, ref string errorMessage) {
            var result = false;
            //
            // Possible values for mode are
            // reboot, stop, stop_regular, stop_force, start, restart, shutdown, terminate, destroy
            //
            if (mode.ToLower() == "reboot" || mode.ToLower() == "shutdown") {
                try {
                    var request = new RebootInstancesRequest();
                    request.InstanceIds = listOfInstances;
                    ec2Client.RebootInstances(request);
                    result = true;
                } catch (Exception e) {
                    errorMessage = e.Message;
                    result = false;
                }
            }
            if (mode.ToLower() == "stop" || mode.ToLower() == "stop_regular" || mode.ToLower() == "stop_force" || mode.ToLower() == "shutdown") {
                try {
                    var request = new StopInstancesRequest();
                    request.InstanceIds = listOfInstances;
                    request.Force = true;
                    ec2Client.StopInstances(request);
                    // Blocks until the instances report "stopped", with no upper limit on the
                    // wait.
                    WaitUntilInstanceIsStopped(listOfInstances, ref errorMessage);
                    // Success is read from errorMessage being empty, so a message already present
                    // on entry keeps result false even when the stop and wait worked.
                    if (string.IsNullOrEmpty(errorMessage))
                        result = true;
                }
                catch (Exception e) {
                    errorMessage = e.Message;
                    result = false;
                }
            }
            if (mode.ToLower() == "start" || mode.ToLower() == "restart") {
                try {
                    var request = new StartInstancesRequest();
                    request.InstanceIds = listOfInstances;
                    ec2Client.StartInstances(request);
                    // Blocks until the instances report "running"; the same empty-message test
                    // decides the result.
                    WaitUntilInstanceIsRunning(listOfInstances, ref errorMessage);
                    if (string.IsNullOrEmpty(errorMessage))
                        result = true;
                }
                catch (Exception e) {
                    errorMessage = e.Message;
                    result = false;
                }
            }
            if (mode.ToLower() == "terminate" || mode.ToLower() == "destroy") {
                result = TerminateInstances(listOfInstances, ref errorMessage);
            }
            return result;
        }

        /// <summary>
        /// Returns the id of the newest snapshot of the instance's first attached volume, or "" for
        /// an empty id or when none is found.
        /// </summary>
        public static string GetLastSnapshotIdByInstanceId(string InstanceId, ref string errorMessage) {
            if (string.IsNullOrEmpty(InstanceId)) {
                errorMessage = "GetLastSnapshotIdByInstanceId: InstanceId was not valid!";
                return "";
            }
            var listInstanceId = new List<string>();
            listInstanceId.Add(InstanceId);
            var snapshotId = GetSnapshotDescriptionByInstance(listInstanceId, ref errorMessage);
            // Sanity check to make sure, we only have one snapshot.
            if (snapshotId.Keys.Count == 1)
                foreach (var key in snapshotId.Keys) {
                    return key;
                }
            // Get the last recent snapshot.
            var item = new Dictionary<string, string>();
            var snapshotDateAsString = string.Empty;
            var snapshotDictionary = new Dictionary<string, DateTime>();
            var latestSnapshot = string.Empty;
            // The start time text is parsed back with Convert.ToDateTime in the current culture,
            // the same culture that wrote it with DateTime.ToString in
            // GetSnapshotDescriptionByInstance.
            foreach (var key in snapshotId.Keys) {
                item = snapshotId[key];
                snapshotDateAsString = item["snapshot-start-time"];
                DateTime dt = Convert.ToDateTime(snapshotDateAsString);
                snapshotDictionary.Add(key, dt);
            }
            // OrderBy sorts oldest first and the loop keeps the last key it sees, which is the
            // latest. Example: snapshots A at t1 and B at t2 with t1 < t2 give the order A, B, so
            // B is returned. OrderBy is stable, so among equal times the one listed later wins,
            // and an empty dictionary returns "".
            var result = snapshotDictionary.OrderBy(entry => entry.Value);
            foreach (var item_ in result) {
                latestSnapshot = item_.Key;
            }
            return latestSnapshot;
        }

        public static string GetZoneBySnapshotId(string SnapshotId, ref string errorMessage) {
            var volumeResult = string.Empty;
            if (string.IsNullOrEmpty(SnapshotId)) {
                errorMessage = "SnapshotId was not valid!";
                return "";
            }
            var list = new List<string>();
            return volumeResult;
        }

        /// <summary>
        /// Returns the snapshot id of the first block device mapping's EBS entry. An empty list
        /// returns null with a message; a null list or a first mapping without Ebs throws
        /// NullReferenceException to the caller.
        /// </summary>
        public static string GetSnapshotIdFromImage(List<BlockDeviceMapping> blockDeviceMapping, ref string errorMessage) {
            var result = string.Empty;
            if (blockDeviceMapping.Count == 0) {
                errorMessage = "GetSnapshotIdFromImage: Container was empty";
                return null;
            }
            result = blockDeviceMapping[0].Ebs.SnapshotId;
            return result;
        }

        /// <summary>
        /// Issues one CopySnapshot request built from the source id, both regions and the
        /// description, and returns true once it is accepted. The new snapshot's id is not
        /// returned, so callers cannot follow the copy through this method.
        /// </summary>
        public static bool CopySnapshot(string sourceSnapshotId, string snapshotDescription, string snapshotSourceRegion, string snapshotDestinationRegion, ref string errorMessage) {
            var result = false;
            var counter = 0;
            var ids = new List<string>();
            if (string.IsNullOrEmpty(sourceSnapshotId)) {
                errorMessage = "SourceSnapshotId was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(snapshotSourceRegion)) {
                errorMessage = "snapshotSourceRegion was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(snapshotDestinationRegion)) {
                errorMessage = "snapshotDestinationRegion was not valid!";
                return result;
            }
            try {
                var request = new CopySnapshotRequest();
                request.SourceSnapshotId = sourceSnapshotId;
                request.SourceRegion = snapshotSourceRegion;
                request.DestinationRegion = snapshotDestinationRegion;
                request.Description = snapshotDescription;
                ec2Client.CopySnapshot(request);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Replaces the instance's volume with one built from snapshotId. The order is: create the
        /// new volume in the instance's availability zone while the instance still runs, stop the
        /// instance, detach the old volume, attach the new one under the old root device name, then
        /// delete the old volume. An early return after the stop leaves the instance stopped and
        /// the new volume unattached.
        /// </summary>
        public static bool RevertSnapshot(string instanceId, string snapshotId, ref string errorMessage) {
            var result = false;
            var deviceKey = string.Empty;
            var targetDevice = string.Empty;
            var volumeId = string.Empty;
            var listOfInstances = new List<string>();
            if (string.IsNullOrEmpty(instanceId)) {
                errorMessage = "Instance Id is not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(snapshotId)) {
                errorMessage = "Snapshot Id is not valid!";
                return result;
            }
            try {
                // Get the information about the instance, this information will be required later on
                // during this operation.
                var listInstance = new List<string>();
                listInstance.Add(instanceId);
                // An empty result here means the describe found nothing or failed; errorMessage
                // already holds the reason and the check below replaces it.
                var instanceDescription = GetInstanceDescription(listInstance, ref errorMessage);
                // Sanity check to ensure that we have instance information.
                if (instanceDescription.Count == 0) {
                    errorMessage = "Could not get any instance data for instance: " + instanceId + ".";
                    return result;
                }

                Program.logger.WriteInfo("Create new volume from snapshot: " + snapshotId + ".");
                // The new volume has to be in the instance's availability zone, since EBS volumes
                // attach only within their own zone.
                var targetZone = instanceDescription[instanceId]["placement-az"];
                // Create new volume
                volumeId = CreateVolumeFromSnapshots(snapshotId, targetZone, "", ref errorMessage);
                if (string.IsNullOrEmpty(volumeId)) {
                    errorMessage = "Could not create new EBS from snapshot.";
                    return result;
                }
                Pause(1);
                Program.logger.WriteLineGreen("SUCCESS", false);
                // Update instance info. Needed for volume deletion as well as teh information
                // has been changed after volume creation.
                instanceDescription = GetInstanceDescription(listInstance, ref errorMessage);
                // The old volume is the EBS volume of the first block device mapping, while the
                // device name is the instance's root device name; the swap assumes these refer to
                // the same disk.
                var oldVolumeId = instanceDescription[instanceId]["volume-id"];
                targetDevice = instanceDescription[instanceId]["root-device-name"];
                // Sanity check to make sure that we have valid instance data.
                if (string.IsNullOrEmpty(oldVolumeId)) {
                    errorMessage = "Could not get old EBS volume ID for instance: " + instanceId + ".";
                    return result;
                }
                if (string.IsNullOrEmpty(targetDevice)) {
                    errorMessage = "Could not get target device name for instance: " + instanceId + " and volumeId: " + volumeId + ".";
                    return result;
                }

                Program.logger.WriteInfo("Stoping instance: " + instanceId + ".");
                listOfInstances.Add(instanceId);

                // Shutdown instance
                result = ShutdownHelper(listOfInstances, "shutdown", ref errorMessage);
                if (!result) {
                    return result;
                }
                Program.logger.WriteLineGreen("SUCCESS", false);

                Program.logger.WriteInfo("Detach existing volume: " + oldVolumeId + ".");
                // Detach Volume
                result = DetachVolume(oldVolumeId, ref errorMessage);
                if (!result) {
                    return result;
                }
                Program.logger.WriteLineGreen("SUCCESS", false);

                Program.logger.WriteInfo("Attach new created volume: " + volumeId + " to device.");
                // Attach volume
                AttachVolume(volumeId, instanceId, targetDevice, ref errorMessage);
                if (!result) {
                    return result;
                }
                Program.logger.WriteLineGreen("SUCCESS", false);

                Program.logger.WriteInfo("Delete old volume: " + oldVolumeId + ".");
                // Clean up and delete old volume
                DeleteVolume(oldVolumeId, false, false, false, ref errorMessage);
                if (!result) {
                    return result;
                }
                Program.logger.WriteLineGreen("SUCCESS", false);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Starts a snapshot of the volume with the given description and returns true once the
        /// request is accepted; the snapshot id is not returned and completion is not awaited.
        /// </summary>
        public static bool CreateSnapshot(string volumeId, string snapshotDescription, ref string errorMessage) {
            var result = false;
            var counter = 0;
            var ids = new List<string>();
            if (string.IsNullOrEmpty(volumeId)) {
                errorMessage = "VolumeId was not valid!";
                return result;
            }
            try {
                var request = new CreateSnapshotRequest();
                request.Description = snapshotDescription;
                request.VolumeId = volumeId;
                ec2Client.CreateSnapshot(request);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// For each snapshot id: optionally looks up its source volume, deletes the snapshot unless
        /// dryRun, waits for it to disappear, then optionally deletes that volume. An exception on
        /// one snapshot skips the rest of the list and returns false.
        /// </summary>
        public static bool DeleteSnapshots(List<string> listOfSnapshots, bool deleteVolume, bool debug, bool dryRun, ref string errorMessage) {
            var result = false;
            var volumeId = string.Empty;
            var counter = 0;
            var snapshots = new List<string>();
            var idList = new List<string>();
            var volumeDescription = new Dictionary<string, Dictionary<string, string>>();
            try {
                foreach (var snapShotId in listOfSnapshots) {
                    if (debug) {
                        Program.logger.WriteInfo("Delete snapshot: " + snapShotId + ".");
                    }
                    if (deleteVolume) {
                        snapshots = new List<string>();
                        snapshots.Add(snapShotId);
                        // Reading the source volume requires the snapshot to be describable; if it
                        // is not, the indexer on the empty result throws KeyNotFoundException and
                        // the catch below ends the whole run.
                        volumeDescription = GetSnapshotDescription(snapshots, ref errorMessage);
                        volumeId = volumeDescription[snapShotId]["snapshot-volume-id"];
                    }
                    if (!dryRun) {
                        var requestDelete = new DeleteSnapshotRequest();
                        requestDelete.SnapshotId = snapShotId;
                        ec2Client.DeleteSnapshot(requestDelete);
                        counter = 0;
                        snapshots = new List<string>();
                        snapshots.Add(snapShotId);
                        // GetSnapshotDescription returns an empty dictionary both when the
                        // snapshot is no longer listed and when the describe call throws, and
                        // either one ends the wait; otherwise up to 100 describes run back to back
                        // with no pause.
                        while (counter < 100) {
                            volumeDescription = GetSnapshotDescription(snapshots, ref errorMessage);
                            if (volumeDescription.Count == 0) {
                                break;
                            }
                            counter++;
                        }
                    }
                    if (debug) {
                        Program.logger.WriteLineGreen("SUCCESS", false);
                    }
                    if (deleteVolume && !string.IsNullOrEmpty(volumeId)) {
                        if (debug) {
                            Program.logger.WriteInfo("Delete volume: " + volumeId + ".");
                        }
                        // Wait, just to ensure that ALL related snapshots are deleted before
                        // deleting immediately the assigned volumes.
                        Tools.Misc.Pause("5");
                        // deleteSnapshot is passed as false so DeleteVolume does not turn back to
                        // deleting snapshots; dryRun is forwarded, so a dry run deletes neither
                        // the snapshot nor the volume.
                        result = DeleteVolume(volumeId, false, false, dryRun, ref errorMessage);
                        if (!result) {
                            if (debug) {
                                Program.logger.WriteLineRed("FAILED!", false);
                                Program.logger.WriteLineWarning(errorMessage);
                                // In debug mode a failed volume deletion is logged and treated as
                                // success; outside debug mode result is false only until the loop
                                // ends.
                                result = true;
                            }
                        }
                        else {
                            if (debug) {
                                Program.logger.WriteLineGreen("SUCCESS", false);
                            }
                        }
                    }
                }
                // Reaching this line returns true once every snapshot was processed without an
                // exception, whatever the volume deletions returned.
                result = true;
            } catch (Exception e) {
                if (debug) {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineWarning(e.Message);
                }
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Deletes one volume unless dryRun, waits for it to disappear, and with deleteSnapshot
        /// also deletes the snapshot the volume was created from. Returns false with the exception
        /// text on any exception; an empty id returns false before any call.
        /// </summary>
        public static bool DeleteVolume(string volumeId, bool deleteSnapshot, bool debug, bool dryRun, ref string errorMessage) {
            var result = false;
            var counter = 0;
            var snapshotId = string.Empty;
            var idList = new List<string>();
            var snapshotList = new List<string>();
            var volumeDescription = new Dictionary<string, Dictionary<string, string>>();
            if (string.IsNullOrEmpty(volumeId)) {
                errorMessage = "VolumeId was not valid!";
                return result;
            }
            if (debug) {
                Program.logger.WriteInfo("Delete volume: " + volumeId + ".");
            }
            try {
                if (deleteSnapshot) {
                    idList = new List<string>();
                    snapshotList = new List<string>();
                    idList.Add(volumeId);
                    // Reading the source snapshot requires the volume to be describable; an empty
                    // result makes the indexer throw KeyNotFoundException, handled by the catch
                    // below.
                    volumeDescription = GetVolumeDescription(idList, ref errorMessage);
                    snapshotId = volumeDescription[volumeId]["snapshotid"];
                    snapshotList.Add(snapshotId);
                }
                if (!dryRun) {
                    var request = new DeleteVolumeRequest();
                    request.VolumeId = volumeId;
                    ec2Client.DeleteVolume(request);
                    counter = 0;
                    idList = new List<string>();
                    idList.Add(volumeId);
                    // GetVolumeDescription returns an empty dictionary when the volume is no
                    // longer listed or the call throws, which ends the wait; otherwise up to 100
                    // describes run back to back.
                    while (counter < 100) {
                        volumeDescription = GetVolumeDescription(idList, ref errorMessage);
                        if (volumeDescription.Count == 0) {
                            break;
                        }
                        counter++;
                    }
                }
                if (debug) {
                    Program.logger.WriteLineGreen("SUCCESS", false);
                }
                // A volume whose "snapshotid" is empty skips the snapshot step even when
                // deleteSnapshot is true.
                if (deleteSnapshot && !string.IsNullOrEmpty(snapshotId)) {
                    if (debug) {
                        Program.logger.WriteInfo("Delete snapshot: " + snapshotId + ".");
                    }
                    Tools.Misc.Pause("5");
                    // deleteVolume is passed as false so DeleteSnapshots does not come back to
                    // this volume; dryRun is forwarded.
                    DeleteSnapshots(snapshotList, false, false, dryRun, ref errorMessage);
                    if (debug) {
                        Program.logger.WriteLineGreen("SUCCESS", false);
                    }
                }
                result = true;
            }
            catch (Exception e) {
                if (debug) {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineWarning(e.Message);
                }
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Sends the detach request, then polls the volume state up to 100 times, until it reads
        /// "available". The loop always
        /// ends after at most 100 describes, and true is returned whenever no exception occurred.
        /// </summary>
        public static bool DetachVolume(string volumeId, ref string errorMessage) {
            var result = false;
            var stateResult = string.Empty;
            var counter = 0;
            var volumeDescription = new Dictionary<string, Dictionary<string, string>>();
            var volumeList = new List<string>();
            if (string.IsNullOrEmpty(volumeId)) {
                errorMessage = "VolumeId was not valid!";
                return result;
            }
            try {
                var request = new DetachVolumeRequest();
                request.VolumeId = volumeId;
                ec2Client.DetachVolume(request);
                volumeList.Add(volumeId);
                while (counter < 100) {
                    counter++;
                    stateResult = string.Empty;
                    volumeDescription = GetVolumeDescription(volumeList, ref errorMessage);
                    // If the describe returns nothing for this id, the indexer throws
                    // KeyNotFoundException and the catch returns false; the 100 polls run back to
                    // back with no pause between them.
                    stateResult = volumeDescription[volumeId]["state"];
                    if ((!string.IsNullOrEmpty(stateResult) && stateResult.ToLower() == "available") || counter >= 100) {
                        break;
                    }
                }
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Attaches the volume to the instance under the given device name, then polls up to 100
        /// times, back to back, until the volume reads "in-use". Returns true whenever no exception
        /// occurred, even if that state was not reached within the 100 polls.
        /// </summary>
        public static bool AttachVolume(string volumeId, string instanceId, string device, ref string errorMessage) {
            var result = false;
            var stateResult = string.Empty;
            var counter = 0;
            var volumes = new List<string>();
            var volumeDescription = new Dictionary<string, Dictionary<string, string>>();
            if (string.IsNullOrEmpty(volumeId)) {
                errorMessage = "VolumeId was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(instanceId)) {
                errorMessage = "InstanceId was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(device)) {
                errorMessage = "Device was not valid!";
                return result;
            }
            try {
                var request = new AttachVolumeRequest();
                request.Device = device;
                request.InstanceId = instanceId;
                request.VolumeId = volumeId;
                ec2Client.AttachVolume(request);
                volumes.Add(volumeId);
                while (counter < 100) {
                    counter++;
                    stateResult = string.Empty;
                    volumeDescription = GetVolumeDescription(volumes, ref errorMessage);
                    // A describe that returns nothing for this id makes the indexer throw
                    // KeyNotFoundException, which the catch turns into a false return.
                    stateResult = volumeDescription[volumeId]["state"];
                    if ((!string.IsNullOrEmpty(stateResult) && stateResult.ToLower() == "in-use") || counter >= 100) {
                        break;
                    }
                }
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Deletes unattached volumes older than a cutoff: a volume qualifies when its state is
        /// "available" and its creation date is on or before today minus daysToKeep. Returns true
        /// if at least one deletion was attempted, false with a message otherwise.
        /// </summary>
        public static bool CleanUpVolumes(int daysToKeep, bool deleteSnapshot, bool dryRun, ref string errorMessage) {
            var result = false;
            var available = "available";
            var state = string.Empty;
            var counter = 0;
            try {
                var volumesList = GetVolumesDescription(ref errorMessage);
                var volumeCreationDate = new DateTime();
                var daysToProcess = DateTime.Now;
                // Only calendar dates are compared below. Example: with daysToKeep 7, run on day
                // D, the cutoff is D − 7, so a volume created on D − 7 or earlier qualifies and
                // one created on D − 6 does not. A negative daysToKeep moves the cutoff into the
                // future, so every available volume qualifies.
                daysToProcess = daysToProcess.AddDays(-daysToKeep);
                if (volumesList.Count > 0)
                    Program.logger.WriteLineInfo(volumesList.Count + " volumes detected ...");
                foreach (var volume in volumesList) {
                    // "createtime" is DateTime.ToString() text from GetVolumesDescription, parsed
                    // back in the current culture; text that fails to parse throws and the catch
                    // ends the whole cleanup.
                    volumeCreationDate = Convert.ToDateTime(volumesList[volume.Key]["createtime"]);
                    state = volumesList[volume.Key]["state"];
                    if (volumeCreationDate.Date <= daysToProcess.Date) {
                        if (state.ToLower() == available) {
                            counter++;
                            // debug is forced on so each deletion is logged; counter counts
                            // attempts whatever DeleteVolume returns, and errorMessage keeps the
                            // text of the last failure.
                            DeleteVolume(volume.Key, deleteSnapshot, debug: true, dryRun, ref errorMessage);
                        }
                    }
                }
                if (counter == 0) {
                    errorMessage = "DeleteUnprotectedOnDatastore:watchlist empty, not longer protected.";
                    result = false;
                }
                else {
                    result = true;
                }
            } catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Deletes snapshots whose start date is on or before today minus daysToKeep, with the same
        /// date-only cutoff as CleanUpVolumes. With amiConnectedEnabled, a snapshot whose
        /// description contains "created" is kept when its description names the id of an image
        /// returned by GetAmiDescription; a snapshot with no description is judged by age alone.
        /// </summary>
        public static bool CleanUpSnapshots(List<string> ownerIds, int daysToKeep, bool amiConnectedEnabled, bool deleteVolume, bool dryRun, ref string errorMessage) {
            var result = false;
            var createTimeKey = string.Empty;
            var description = string.Empty;
            var amiName = string.Empty;
            var snapshotKey = string.Empty;
            var known = false;
            try {
                var daysToProcess = DateTime.Now;
                daysToProcess = daysToProcess.AddDays(-daysToKeep);
                var snapshotDescription = GetSnapshotsDescription(ownerIds, ref errorMessage);
                // Images are listed for the same owner ids as the snapshots, so only those images
                // can protect a snapshot from deletion.
                var amiInfo = GetAmiDescription(ownerIds, ref errorMessage);
                var snapshotIds = new List<string>();
                if (snapshotDescription.Count > 0)
                    Program.logger.WriteLineInfo(snapshotDescription.Count + " snapshots detected ...");
                foreach (var snapshot in snapshotDescription) {
                    snapshotKey = snapshot.Key;
                    if (!string.IsNullOrEmpty(snapshotKey)) {
                        description = snapshotDescription[snapshotKey]["description"];
                        // The start time is parsed and turned back into text, and that text is
                        // parsed again below before the date compare.
                        createTimeKey = Convert.ToDateTime(snapshotDescription[snapshotKey]["snapshot-start-time"]).ToString();
                        if (!string.IsNullOrEmpty(description) && amiConnectedEnabled) {
                            if (description.ToLower().Contains("created")) {
                                known = false;
                                // Protection is a plain substring test: the snapshot is kept if
                                // any listed image id occurs in its description, matched with
                                // case.
                                foreach (var ami in amiInfo) {
                                    amiName = amiInfo[ami.Key]["ami-id"];
                                    if (!string.IsNullOrEmpty(amiName)) {
                                        if (description.Contains(amiName)) {
                                            known = true;
                                            break;
                                        }
                                    }
                                }
                                if (!known) {
                                    var dt = DateTime.Parse(createTimeKey);
                                    if (dt.Date <= daysToProcess.Date) {
                                        Program.logger.WriteLineInfo("Snapshot (" + snapshotKey + ") older than days provided queing for delete...");
                                        snapshotIds.Add(snapshotKey);
                                    }
                                }
                            }
                            else {
                                if (!string.IsNullOrEmpty(description)) {
                                    var dt = DateTime.Parse(createTimeKey);
                                    if (dt.Date <= daysToProcess.Date) {
                                        Program.logger.WriteLineInfo("Snapshot (" + snapshotKey + ") older than days provided queing for delete...");
                                        snapshotIds.Add(snapshotKey);
                                    }
                                }
                            }
                        }
                        else {
                            var dt = DateTime.Parse(createTimeKey);
                            if (dt.Date <= daysToProcess.Date) {
                                Program.logger.WriteLineInfo("Snapshot (" + snapshotKey + ") older than days provided queing for delete...");
                                snapshotIds.Add(snapshotKey);
                            }
                        }
                    }
                }
                if (snapshotIds.Count > 0) {
                    // The queued ids go to DeleteSnapshots in one call with debug on; result is
                    // true because the queue was not empty, and deletion failures show only in
                    // errorMessage and the log.
                    DeleteSnapshots(snapshotIds, deleteVolume, debug: true, dryRun, ref errorMessage);
                    result = true;
                }
                else {
                    // An empty queue returns false with this message even though nothing went
                    // wrong.
                    errorMessage = "DeleteUnprotectedOnDatastore:watchlist empty, nothing to do.";
                    result = false;
                }
            } catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Creates a volume from the snapshot in the given zone and returns its id, or "" with
        /// errorMessage set. The new volume is tagged with tagKeyString and a value from
        /// Tools.Misc.GenerateRandomKey, found by listing volumes and matching that pair, and the
        /// tag is then removed.
        /// </summary>
        public static string CreateVolumeFromSnapshots(string snapshotId, string availabilityZone, string volumeNewName, ref string errorMessage) {
            var result = string.Empty;
            var snapshotKey = string.Empty;
            var volumeDescription = new Dictionary<string, Dictionary<string, string>>();
            var volumeState = string.Empty;
            var counter = 0;
            try {
                var tagValue = Tools.Misc.GenerateRandomKey(ref errorMessage);
                if (string.IsNullOrEmpty(snapshotId)) {
                    errorMessage = "CreateVolumeFromSnapshots: snapshotId was not valid!";
                    return result;
                }
                if (string.IsNullOrEmpty(tagValue)) {
                    errorMessage = "CreateVolumeFromSnapshots: tagValue was not valid!";
                    return result;
                }
                if (string.IsNullOrEmpty(availabilityZone)) {
                    errorMessage = "CreateVolumeFromSnapshots: availabilityZone was not valid!";
                    return result;
                }
                var snapshotIds = new List<string>();
                snapshotIds.Add(snapshotId);
                // The snapshot has to be describable; if it is not, the indexer on the empty
                // result throws KeyNotFoundException and the catch returns "" with the message.
                var tmpSnapshot = GetSnapshotDescription(snapshotIds, ref errorMessage);
                var ids = new List<string>();
                foreach (var element in tmpSnapshot[snapshotId]) {
                    if (element.Key.ToLower() == "snapshot-id") {
                        snapshotKey = element.Value;
                    }
                }
                ids = new List<string>();
                ids.Add(snapshotKey);
                var requestNewVolume = new CreateVolumeRequest();
                requestNewVolume.SnapshotId = snapshotId;
                requestNewVolume.AvailabilityZone = availabilityZone;
                Tag awsNewTag = new Tag();
                awsNewTag.Key = tagKeyString;
                awsNewTag.Value = tagValue;
                // The lookup tag is attached at creation through a TagSpecification, so the volume
                // carries it from the moment it is listed.
                TagSpecification tagSpec = new TagSpecification();
                tagSpec.ResourceType = ResourceType.Volume;
                tagSpec.Tags.Add(awsNewTag);
                requestNewVolume.TagSpecifications.Add(tagSpec);
                // An optional Name tag goes into the same TagSpecification as the lookup tag.
                if (!string.IsNullOrEmpty(volumeNewName)) {
                    awsNewTag = new Tag();
                    awsNewTag.Key = "Name";
                    awsNewTag.Value = volumeNewName;
                    tagSpec.ResourceType = ResourceType.Volume;
                    tagSpec.Tags.Add(awsNewTag);
                }
                ec2Client.CreateVolume(requestNewVolume);
                result = string.Empty;
                var requestDescribeVolumes = new DescribeVolumesRequest();
                var doLoop = true;
                var loopCounter = 0;
                // At most 60 listings of every volume, each followed by a 2-second pause, so the
                // search gives up after about two minutes. A match stops the outer loop, though
                // that round still finishes its scan and its pause.
                var loopRounds = 60;
                while (doLoop) {
                    loopCounter++;
                    if (loopCounter == loopRounds) {
                        doLoop = false;
                    }
                    var volumeResult = ec2Client.DescribeVolumes(requestDescribeVolumes);
                    // Get corrleation between tag and volume to find the recently created
                    // volumes.
                    foreach (var volumeItem in volumeResult.Volumes) {
                        if (volumeItem.Tags.Count > 0) {
                            foreach (var tag in volumeItem.Tags) {
                                if (tag.Key == tagKeyString) {
                                    if (tag.Value == tagValue) {
                                        result = volumeItem.VolumeId;
                                        doLoop = false;
                                        // The break only leaves the tag loop; the remaining
                                        // volumes of this listing are still scanned, and a later
                                        // match would overwrite result.
                                        break;

                                    }
                                }
                            }
                        }
                    }
                    Pause(2);
                }
            }
            catch (Exception e) {
                errorMessage = e.Message;
            }
            if (!string.IsNullOrEmpty(result)) {
                try {
                    var volumes = new List<string>();
                    volumes.Add(result);
                    // The temporary tag is removed once the id is known, so later searches for a
                    // fresh tag value do not see this volume through it.
                    DeleteTag(volumes, tagKeyString, ref errorMessage);
                    // Waits, with no pause and at most 100 describes, for the new volume to read
                    // "available" before handing it back; an exception here keeps result but sets
                    // errorMessage.
                    while (counter < 100) {
                        volumeDescription = GetVolumeDescription(volumes, ref errorMessage);
                        volumeState = volumeDescription[result]["state"];
                        counter++;
                        if (volumeState.ToLower() == "available") {
                            break;
                        }
                    }
                }
                catch (Exception e) {
                    errorMessage = e.Message;
                }
            }
            return result;
        }

        /// <summary>
        /// Describes the given snapshot ids and returns one dictionary per snapshot keyed by
        /// snapshot id, with the description under "snapshot-description". An id the service does
        /// not know makes the describe throw, which is reported like an empty list: an empty
        /// dictionary plus errorMessage; DeleteSnapshots relies on that to detect deletion.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetSnapshotDescription(List<string> snapshotIds, ref string errorMessage) {
            var item = new Dictionary<string, string>();
            var result = new Dictionary<string, Dictionary<string, string>>();
            try {
                var request = new DescribeSnapshotsRequest();
                request.SnapshotIds = snapshotIds;
                var response = ec2Client.DescribeSnapshots(request);
                if (response.Snapshots.Count == 0) {
                    errorMessage = "GetSnapshotDescription: Did not find any accessible AWS EBS snapshots!";
                    return result;
                }
                foreach (var snapshot in response.Snapshots) {
                    item = new Dictionary<string, string>();
                    item.Add("snapshot-id", snapshot.SnapshotId);
                    item.Add("snapshot-description", snapshot.Description);
                    item.Add("snapshot-kms-key-id", snapshot.KmsKeyId);
                    item.Add("snapshot-owner-alias", snapshot.OwnerAlias);
                    item.Add("snapshot-owner-id", snapshot.OwnerId);
                    item.Add("snapshot-progress", snapshot.Progress);
                    item.Add("snapshot-start-time", snapshot.StartTime.ToString());
                    item.Add("snapshot-state", snapshot.State);
                    item.Add("snapshot-tags", snapshot.Tags.ToString());
                    item.Add("snapshot-volume-id", snapshot.VolumeId);
                    item.Add("snapshot-volume-size", snapshot.VolumeSize.ToString());
                    item.Add("snapshot-data-encryption-key-id", snapshot.DataEncryptionKeyId);
                    item.Add("encrypted", snapshot.Encrypted.ToString());
                    result.Add(snapshot.SnapshotId, item);
                }
            }
            catch (Exception e) {
                errorMessage = "GetSnapshotDescription: " + e.Message;
            }
            return result;
        }

        /// <summary>
        /// Describes the given volume ids into one dictionary per volume keyed by volume id.
        /// "state" holds the text of the state constant, such as "available" or "in-use", which
        /// DetachVolume, AttachVolume and CreateVolumeFromSnapshots compare in lower case;
        /// "snapshotid" is read by DeleteVolume. A failed describe yields an empty dictionary with
        /// errorMessage set.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetVolumeDescription(List<string> volumeIds, ref string errorMessage) {
            var item = new Dictionary<string, string>();
            var result = new Dictionary<string, Dictionary<string, string>>();
            try {
                var request = new DescribeVolumesRequest();
                request.VolumeIds = volumeIds;
                var response = ec2Client.DescribeVolumes(request);
                if (response.Volumes.Count == 0) {
                    errorMessage = "GetVolumeDescription: Did not find any accessible AWS EBS volumes!";
                    return result;
                }
                foreach (Volume Volume in response.Volumes) {
                    item = new Dictionary<string, string>();
                    item.Add("volumeid", Volume.VolumeId);
                    item.Add("volumetype", Volume.VolumeType);
                    item.Add("snapshotid", Volume.SnapshotId);
                    item.Add("availabilityzone", Volume.AvailabilityZone);
                    item.Add("createtime", Volume.CreateTime.ToString());
                    item.Add("encrypted", Volume.Encrypted.ToString());
                    item.Add("iops", Volume.Iops.ToString());
                    item.Add("size", Volume.Size.ToString());
                    item.Add("state", Volume.State.ToString());
                    item.Add("tags", Volume.Tags.ToString());
                    result.Add(Volume.VolumeId, item);
                }
            } catch (Exception e) {
                errorMessage = "GetVolumeDescription: " + e.Message;
            }
            return result;
        }

        /// <summary>
        /// Creates the bucket with a single PutBucket call through amazonS3Client; true means the
        /// call returned without an exception.
        /// </summary>
        public static bool CreateS3Bucket(string bucketName, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(bucketName)) {
                errorMessage = "Bucket Name was not valid!";
                return result;
            }
            try {
                PutBucketRequest request;
                var putRequest = new PutBucketRequest();
                putRequest.BucketName = bucketName;
                request = putRequest;
                amazonS3Client.PutBucket(request);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Deletes the bucket with a single DeleteBucket call; an exception from the service, such
        /// as for a bucket that still holds objects, comes back as false with its message.
        /// </summary>
        public static bool DeleteS3Bucket(string bucketName, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(bucketName)) {
                errorMessage = "Bucket Name was not valid!";
                return result;
            }
            try {
                DeleteBucketRequest request;
                var putRequest = new DeleteBucketRequest();
                putRequest.BucketName = bucketName;
                request = putRequest;
                amazonS3Client.DeleteBucket(request);
                result = true;
            } catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Checks the local file before any S3 call, then uploads it with TransferUtility; with no
        /// keyName the two-argument Upload overload is used and the library picks the object key.
        /// </summary>
        public static bool UploadFileToS3Bucket(string fileName, string bucketName, string keyName, ref string errorMessage) {
            bool result = false;
            if (string.IsNullOrEmpty(bucketName)) {
                errorMessage = "Bucket Name was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(fileName)) {
                errorMessage = "Filename was not valid!";
                return result;
            }
            if (!File.Exists(fileName)) {
                errorMessage = "File: " + fileName + " was not found!";
                return false;
            }
            try {
                var transferUtility = new TransferUtility(amazonS3Client);
                if (!string.IsNullOrEmpty(keyName)) {
                    transferUtility.Upload(fileName, bucketName, keyName);
                }
                else {
                    transferUtility.Upload(fileName, bucketName);
                }
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Downloads the object under keyName; when fileName is empty the key itself is used as the
        /// local path, so a key containing slashes lands at that relative path under the working
        /// directory.
        /// </summary>
        public static bool DownloadFileToS3Bucket(string keyName, string fileName, string bucketName, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(keyName)) {
                errorMessage = "Key Name was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(bucketName)) {
                errorMessage = "Bucket Name was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(fileName)) {
                fileName = keyName;
            }
            try {
                var transferUtility = new TransferUtility(amazonS3Client);
                transferUtility.Download(fileName, bucketName, keyName);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Deletes the single object whose key is fileName, through S3FileInfo.
        /// </summary>
        public static bool DeleteFileFromS3Bucket(string fileName, string bucketName, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(fileName)) {
                errorMessage = "File Name was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(bucketName)) {
                errorMessage = "BucketName was not valid!";
                return result;
            }
            try {
                S3FileInfo fileInfo = new S3FileInfo(amazonS3Client, bucketName, fileName);
                fileInfo.Delete();
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Uploads files matching searchPattern from the local directory; allDirectories chooses
        /// between SearchOption.AllDirectories and TopDirectoryOnly.
        /// </summary>
        public static bool UploadDirectoryToS3Bucket(string directoryName, string bucketName, string searchPattern, bool allDirectories, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(directoryName)) {
                errorMessage = "Directory Name was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(bucketName)) {
                errorMessage = "Bucket Name was not valid!";
                return result;
            }
            if (!Directory.Exists(directoryName)) {
                errorMessage = "Directory: " + directoryName + " was not found!";
                return false;
            }
            try {
                var transferUtility = new TransferUtility(amazonS3Client);
                if (allDirectories) {
                    transferUtility.UploadDirectory(directoryName, bucketName, searchPattern, SearchOption.AllDirectories);
                }
                else {
                    transferUtility.UploadDirectory(directoryName, bucketName, searchPattern, SearchOption.TopDirectoryOnly);
                }
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Downloads the objects under the sourceDirectory prefix of the bucket into the local
        /// targetDirectory through TransferUtility.DownloadDirectory.
        /// </summary>
        public static bool DownloadDirectoryFromS3Bucket(string sourceDirectory, string targetDirectory, string bucketName, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(sourceDirectory)) {
                errorMessage = "Source directory was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(targetDirectory)) {
                errorMessage = "Target directory was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(bucketName)) {
                errorMessage = "Bucket Name was not valid!";
                return result;
            }
            try {
                var transferUtility = new TransferUtility(amazonS3Client);
                transferUtility.DownloadDirectory(bucketName, sourceDirectory, targetDirectory);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Deletes the S3 directory named directoryName through S3DirectoryInfo; recursive is
        /// passed to Delete unchanged.
        /// </summary>
        public static bool DeleteDirectoryS3Bucket(string directoryName, string bucketName, bool recursive, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(directoryName)) {
                errorMessage = "Directory Name was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(bucketName)) {
                errorMessage = "Bucket Name was not valid!";
                return result;
            }
            try {
                S3DirectoryInfo directory = new S3DirectoryInfo(amazonS3Client, bucketName, directoryName);
                directory.Delete(recursive);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// directorySourceName names the S3 directory and directoryTargetName the local directory
        /// it is moved to with S3DirectoryInfo.MoveToLocal.
        /// </summary>
        public static bool MoveS3BucketDirectoryToLocal(string directorySourceName, string directoryTargetName, string bucketName, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(directorySourceName)) {
                errorMessage = "Source Directory Name was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(directoryTargetName)) {
                errorMessage = "Target Directory Name was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(bucketName)) {
                errorMessage = "Bucket Name was not valid!";
                return result;
            }
            try {
                S3DirectoryInfo directory = new S3DirectoryInfo(amazonS3Client, bucketName, directorySourceName);
                directory.MoveToLocal(directoryTargetName);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Here directorySourceName names the S3 directory and directoryTargetName the local
        /// directory whose contents are moved into it with MoveFromLocal.
        /// </summary>
        public static bool MoveDirectoryToS3Bucket(string directorySourceName, string directoryTargetName, string bucketName, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(directorySourceName)) {
                errorMessage = "Source Directory Name was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(directoryTargetName)) {
                errorMessage = "Target Directory Name was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(bucketName)) {
                errorMessage = "Bucket Name was not valid!";
                return result;
            }
            try {
                S3DirectoryInfo directory = new S3DirectoryInfo(amazonS3Client, bucketName, directorySourceName);
                directory.MoveFromLocal(directoryTargetName);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Builds ec2Client from the access key pair and the service URL; the region is chosen by
        /// substring tests on the lowercased URL. No request is sent here, so wrong credentials or
        /// a wrong URL show up only on the first real call.
        /// </summary>
        public static bool ConnectAmazonEC2(string accessKeyId, string secretAccessKey, string amazonServiceURL, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(accessKeyId)) {
                errorMessage = "AccessKeyId was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(secretAccessKey)) {
                errorMessage = "SecretAccessKey was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(amazonServiceURL)) {
                errorMessage = "AmazonServiceURL was not valid!";
                return result;
            }
            try {
                var config = new AmazonEC2Config();
                config = new AmazonEC2Config();
                if (!string.IsNullOrEmpty(amazonServiceURL)) {
                    config.ServiceURL = amazonServiceURL;
                }
                // The tests run in sequence and a later match overwrites an earlier one. Example:
                // a URL containing "eu-west-1" sets EUWest1; a URL naming none of these regions
                // leaves RegionEndpoint unchanged.
                if (amazonServiceURL.ToLower().Contains("us-east-2")) {
                    config.RegionEndpoint = RegionEndpoint.USEast2;
                }
                if (amazonServiceURL.ToLower().Contains("us-east-1")) {
                    config.RegionEndpoint = RegionEndpoint.USEast1;
                }
                if (amazonServiceURL.ToLower().Contains("ap-northeast-1")) {
                    config.RegionEndpoint = RegionEndpoint.APNortheast1;
                }
                if (amazonServiceURL.ToLower().Contains("ap-northeast-2")) {
                    config.RegionEndpoint = RegionEndpoint.APNortheast2;
                }
                if (amazonServiceURL.ToLower().Contains("ap-south-1")) {
                    config.RegionEndpoint = RegionEndpoint.APSouth1;
                }
                if (amazonServiceURL.ToLower().Contains("ap-southeast-1")) {
                    config.RegionEndpoint = RegionEndpoint.APSoutheast1;
                }
                if (amazonServiceURL.ToLower().Contains("ap-southeast-2")) {
                    config.RegionEndpoint = RegionEndpoint.APSoutheast2;
                }
                if (amazonServiceURL.ToLower().Contains("ca-central-1")) {
                    config.RegionEndpoint = RegionEndpoint.CACentral1;
                }
                if (amazonServiceURL.ToLower().Contains("cn-north-1")) {
                    config.RegionEndpoint = RegionEndpoint.CNNorth1;
                }
                if (amazonServiceURL.ToLower().Contains("eu-central-1")) {
                    config.RegionEndpoint = RegionEndpoint.EUCentral1;
                }
                if (amazonServiceURL.ToLower().Contains("eu-west-1")) {
                    config.RegionEndpoint = RegionEndpoint.EUWest1;
                }
                if (amazonServiceURL.ToLower().Contains("eu-west-2")) {
                    config.RegionEndpoint = RegionEndpoint.EUWest2;
                }
                if (amazonServiceURL.ToLower().Contains("sa-east-1")) {
                    config.RegionEndpoint = RegionEndpoint.SAEast1;
                }
                if (amazonServiceURL.ToLower().Contains("us-gov-west-1")) {
                    config.RegionEndpoint = RegionEndpoint.USGovCloudWest1;
                }
                if (amazonServiceURL.ToLower().Contains("us-west-1")) {
                    config.RegionEndpoint = RegionEndpoint.USWest1;
                }
                if (amazonServiceURL.ToLower().Contains("us-west-2")) {
                    config.RegionEndpoint = RegionEndpoint.USWest2;
                }
                // Assigning the static field replaces any client from an earlier connect for every
                // later call in the process.
                ec2Client = new AmazonEC2Client(accessKeyId, secretAccessKey, config);
                DescribeSecurityGroupsRequest request = new DescribeSecurityGroupsRequest();
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Builds amazonS3Client the same way as ConnectAmazonEC2 builds the EC2 client: ServiceURL
        /// from the argument, then a region chosen by substring tests where the last match wins,
        /// with no request sent.
        /// </summary>
        public static bool ConnectAmazonS3(string accessKeyId, string secretAccessKey, string amazonS3ServiceURL, ref string errorMessage) {
            var result = false;
            if (string.IsNullOrEmpty(accessKeyId)) {
                errorMessage = "AccessKeyId was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(secretAccessKey)) {
                errorMessage = "SecretAccessKey was not valid!";
                return result;
            }
            if (string.IsNullOrEmpty(amazonS3ServiceURL)) {
                errorMessage = "AmazonServiceURL was not valid!";
                return result;
            }
            try {
                var config = new AmazonS3Config();
                if (!string.IsNullOrEmpty(amazonS3ServiceURL)) {
                    config.ServiceURL = amazonS3ServiceURL;
                }
                if (amazonS3ServiceURL.ToLower().Contains("us-east-2")) {
                    config.RegionEndpoint = RegionEndpoint.USEast2;
                }
                if (amazonS3ServiceURL.ToLower().Contains("us-east-1")) {
                    config.RegionEndpoint = RegionEndpoint.USEast1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("ap-northeast-1")) {
                    config.RegionEndpoint = RegionEndpoint.APNortheast1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("ap-northeast-2")) {
                    config.RegionEndpoint = RegionEndpoint.APNortheast2;
                }
                if (amazonS3ServiceURL.ToLower().Contains("ap-south-1")) {
                    config.RegionEndpoint = RegionEndpoint.APSouth1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("ap-southeast-1")) {
                    config.RegionEndpoint = RegionEndpoint.APSoutheast1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("ap-southeast-2")) {
                    config.RegionEndpoint = RegionEndpoint.APSoutheast2;
                }
                if (amazonS3ServiceURL.ToLower().Contains("ca-central-1")) {
                    config.RegionEndpoint = RegionEndpoint.CACentral1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("cn-north-1")) {
                    config.RegionEndpoint = RegionEndpoint.CNNorth1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("eu-central-1")) {
                    config.RegionEndpoint = RegionEndpoint.EUCentral1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("eu-west-1")) {
                    config.RegionEndpoint = RegionEndpoint.EUWest1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("eu-west-2")) {
                    config.RegionEndpoint = RegionEndpoint.EUWest2;
                }
                if (amazonS3ServiceURL.ToLower().Contains("sa-east-1")) {
                    config.RegionEndpoint = RegionEndpoint.SAEast1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("us-gov-west-1")) {
                    config.RegionEndpoint = RegionEndpoint.USGovCloudWest1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("us-west-1")) {
                    config.RegionEndpoint = RegionEndpoint.USWest1;
                }
                if (amazonS3ServiceURL.ToLower().Contains("us-west-2")) {
                    config.RegionEndpoint = RegionEndpoint.USWest2;
                }
                // Replaces any earlier S3 client for the whole process; TransferUtility,
                // S3FileInfo and S3DirectoryInfo in the helpers above are built on this field.
                amazonS3Client = new AmazonS3Client(accessKeyId, secretAccessKey, config);
                result = true;
            }
            catch (Exception e) {
                errorMessage = e.Message;
                result = false;
            }
            return result;
        }
        #endregion end: EC2 Instance Methods

        /// <summary>
        /// The methods above take errorMessage as a ref parameter, which hides this field inside
        /// them.
        /// </summary>
        public static string errorMessage = string.Empty;
        /// <summary>
        /// Tag key of the temporary lookup tag that CreateVolumeFromSnapshots puts on a new volume
        /// and then removes with DeleteTag.
        /// </summary>
        public static string tagKeyString = "Evteno-VeeamSNB-Temp";
    }
}
