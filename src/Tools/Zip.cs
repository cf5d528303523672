/*
 * Creates, extends, unpacks and re-saves zip archives, including self-extracting executables,
 * through the Chilkat Zip component. Each public method builds its own Chilkat.Zip, passes its
 * text arguments through RemoteTools.SetStringProperty, and unlocks the component with the shared
 * key. Its file work runs inside a using block over a NetworkConnection to \\remoteMachine, so the
 * share is released on every return. Each method follows a fixed order: unlock, open or create,
 * set passwords, add or extract, then write. Any failing step logs FAILED with a reason, and most
 * methods call CloseZip in a try that ignores exceptions before logging SUCCESS.
 */
using System;
using System.IO;
using System.Net;
using Evteno;

namespace Tools
{
    class Zip
    {
        /// <summary>
        /// Passed to UnlockComponent by every method before an archive is opened or created.
        /// </summary>
        private static string chikatUnlockComponent = "CHILKAT_UNLOCK_CODE";

        #region Methods

        /// <summary>
        /// Extracts one named entry or the whole archive into targetFolder. The flag val records
        /// whether that extraction succeeded and alone decides the final SUCCESS or FAILED.
        /// </summary>
        public static bool Extract(string zipFileName, string targetFolder, string fileToUnzip, string password, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            Chilkat.Zip zip = new Chilkat.Zip();
            Chilkat.ZipEntry entry = null;
            zipFileName = RemoteTools.SetStringProperty(zipFileName, false, false);
            fileToUnzip = RemoteTools.SetStringProperty(fileToUnzip, false, false);
            targetFolder = RemoteTools.SetStringProperty(targetFolder, false, false);
            overwrite = RemoteTools.SetStringProperty(overwrite, false, false);
            password = RemoteTools.SetStringProperty(password, false, false);
            // Unlike the other methods, remoteMachine also passes through SetStringProperty here,
            // so the share name below uses the processed value.
            remoteMachine = RemoteTools.SetStringProperty(remoteMachine, false, false);
            bool val = false;
            bool overwriteBool = false;
            // overwriteBool stays false unless Misc.isBool accepts the text; only then does
            // Convert.ToBoolean read it.
            if (Misc.isBool(overwrite))
            {
                overwriteBool = Convert.ToBoolean(overwrite);
            }
            Evteno.Program.logger.WriteInfo("Extracting [" + zipFileName + "] to [" + targetFolder + "]...");
            // Unlock and every file check happen inside the connection, so zipFileName and
            // targetFolder may be paths on remoteMachine.
            using (new NetworkConnection(@"\\" + remoteMachine, credential))
            {
                bool success = zip.UnlockComponent(chikatUnlockComponent);
                if (!success)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError(zip.LastErrorText);
                    return false;
                }
                // verify file to unzip exists
                bool fExists = System.IO.File.Exists(zipFileName);
                if (!fExists)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("File [" + zipFileName + "] does not exist");
                    return false;
                }
                // unzip
                bool success1 = zip.OpenZip(zipFileName);
                if (!success1)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("unable to open zip file: [" + zipFileName + "][" + zip.LastErrorText + "]");
                    return false;
                }
                // Does the Zip have an encryption password set?
                if (!string.IsNullOrEmpty(password))
                {
                    // DecryptPassword is set after OpenZip and before any entry is extracted, so
                    // extraction below uses it. An empty password leaves the property untouched.
                    zip.DecryptPassword = password;
                }

                // Inflate all the files & directories contained in the zip.
                int numEntries = zip.NumEntries;
                // numEntries is the loop bound below. A count of zero passes this check and then
                // matches nothing, which ends in the not-found message.
                if (numEntries < 0)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Nothing to extract in [" + zipFileName + "]");
                    return false;
                }

                // With a name given, only matching entries are extracted; with none, the whole
                // archive is unzipped. With overwrite off, an existing file at that combined path
                // stops the method before any entry is read.
                if (!string.IsNullOrEmpty(fileToUnzip))
                {
                    // This test checks fileToUnzip as a path inside targetFolder.
                    if (File.Exists(Path.Combine(targetFolder, fileToUnzip)) && !overwriteBool)
                    {
                        Evteno.Program.logger.WriteLineRed("FAILED", false);
                        Evteno.Program.logger.WriteLineError("File [" + fileToUnzip + "] already exist, if you wish to overwrite, use -overwrite=true");
                        return false;
                    }
                    // Every entry is visited and directory entries are skipped. The comparison
                    // lowercases both names and turns forward slashes in fileToUnzip into
                    // backslashes, so "Docs/Readme.TXT" matches an entry named "docs\readme.txt".
                    for (int i = 0; i <= numEntries - 1; i++)
                    {

                        entry = zip.GetEntryByIndex(i);
                        if (!entry.IsDirectory)
                        {
                            if (entry.FileName.ToLower() == fileToUnzip.ToLower().Replace("/", "\\"))
                            {
                                // A match counts as success only if writing the file succeeds.
                                val = entry.Extract(targetFolder);
                            }
                        }

                    }
                }
                else
                {
                    // Only -1 from Unzip counts as failure. Any other count, including 0, sets val
                    // to true.
                    int numFilesUnzipped = zip.Unzip(targetFolder);
                    if (numFilesUnzipped == -1)
                    {
                        Evteno.Program.logger.WriteLineRed("FAILED", false);
                        // A LastErrorText containing "Directory exists." gets a message about
                        // choosing a new target directory; any other text is logged as is.
                        if (zip.LastErrorText.Contains("Directory exists."))
                        {
                            Evteno.Program.logger.WriteLineError("target directory [" + targetFolder + "] already exist, unable to unzip. to overwrite, adjust the task to write to a new (or temporary) directory");
                        }
                        else
                        {
                            Evteno.Program.logger.WriteLineError(zip.LastErrorText);
                        }
                    }
                    else
                    {
                        val = true;
                    }
                }
            }

            // CloseZip runs after the connection block on each path that gets here, and any
            // exception it throws is discarded so it cannot change the result.
            try
            {
                zip.CloseZip();
            }
            catch (Exception) { }

            if (val)
            {
                Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
                return true;
            }
            else
            {
                // When val is false, a non-empty password selects the wrong-password message and
                // an empty one selects the not-found message; both name fileToUnzip.
                if (!string.IsNullOrEmpty(password))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Incorrect password specified for [" + fileToUnzip + "]");
                    return false;
                }
                else
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("The specified file: [" + fileToUnzip + "] was not find in the archive");
                    return false;
                }
            }
        }

        /// <summary>
        /// Adds objectToAdd to an existing archive. NewZip starts an in-memory archive named
        /// zipFileName, AppendFiles fills it, and QuickAppend adds those entries to the file on
        /// disk.
        /// </summary>
        public static bool Append(string zipFileName, string objectToAdd, string password, string remoteMachine, NetworkCredential credential)
        {
            Chilkat.Zip zip = new Chilkat.Zip();
            zipFileName = RemoteTools.SetStringProperty(zipFileName, false, false);
            objectToAdd = RemoteTools.SetStringProperty(objectToAdd, false, false);
            password = RemoteTools.SetStringProperty(password, false, false);
            Evteno.Program.logger.WriteInfo("Appending to zip file: [" + zipFileName + "]...");
            // Unlock happens before the connection is opened, so an unlock failure returns without
            // attaching the share.
            bool success = zip.UnlockComponent(chikatUnlockComponent);
            {
                if (!success)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError(zip.LastErrorText);
                    return false;
                }
                else
                {
                    using (new NetworkConnection(@"\\" + remoteMachine, credential))
                    {

                        bool success1 = zip.NewZip(zipFileName);
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to open [" + zipFileName + "]" + " [" + zip.LastErrorText + "]");
                            return false;
                        }

                        // set the password
                        if (!string.IsNullOrEmpty(password))
                        {
                            // Encryption mode 4, a 128-bit key length and the password are set
                            // before AppendFiles, so the entries added next are written with them.
                            // An empty password leaves these properties at their defaults.
                            zip.Encryption = 4;
                            zip.EncryptKeyLength = 128;
                            zip.EncryptPassword = password;
                        }
                        // The second argument, true, makes AppendFiles recurse into subdirectories
                        // for entries matching objectToAdd.
                        success1 = zip.AppendFiles(objectToAdd, true);
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to append files to zip: [" + objectToAdd + "]");
                            return false;
                        }
                        // QuickAppend adds the collected entries to the existing file at
                        // zipFileName instead of writing a new archive the way Compress does with
                        // WriteZipAndClose.
                        success1 = zip.QuickAppend(zipFileName);
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to save zip to: [" + zipFileName + "]");
                            return false;
                        }
                    }

                    try
                    {
                        zip.CloseZip();
                    }
                    catch (Exception) { }

                    Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
                    return true;
                }
            }
        }

        /// <summary>
        /// Adds one file or directory to an existing archive, stores it under a new entry name,
        /// then rewrites the archive.
        /// </summary>
        public static bool AppendAndRename(string zipFileName, string source, string target , string remoteMachine, NetworkCredential credential)
        {
            Chilkat.Zip zip = new Chilkat.Zip();
            zipFileName = RemoteTools.SetStringProperty(zipFileName, false, false);
            source = RemoteTools.SetStringProperty(source, false, false);
            target = RemoteTools.SetStringProperty(target, false, false);
            Evteno.Program.logger.WriteInfo("Appending [" + source + "] as [" + target + "] to zip file: [" + zipFileName + "]...");

            // Both names are checked before unlock or connection, so missing arguments fail
            // without touching the component or the share.
            if (string.IsNullOrEmpty(source))
            {
                Evteno.Program.logger.WriteLineRed("FAILED", false);
                Evteno.Program.logger.WriteLineError("Did not specify a file to be appended to the zip file");
                return false;
            }

            if (string.IsNullOrEmpty(target))
            {
                Evteno.Program.logger.WriteLineRed("FAILED", false);
                Evteno.Program.logger.WriteLineError("Did not specify a target name for this file, if you don't wish to rename, use -append, not -appendAndRename");
                return false;
            }

            bool success = zip.UnlockComponent(chikatUnlockComponent);
            {
                if (!success)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError(zip.LastErrorText);
                    return false;
                }
                else
                {
                    using (new NetworkConnection(@"\\" + remoteMachine, credential))
                    {

                        bool success1 = zip.OpenZip(zipFileName);
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to open [" + zipFileName + "]" + " [" + zip.LastErrorText + "]");
                            return false;
                        }

                        // The entry count before appending is the index of the first new entry,
                        // because indexes start at 0. For example, an archive with 5 entries
                        // (indexes 0 to 4) puts a single appended file at index 5, and that entry
                        // is renamed next.
                        int lastEntryIdx = zip.NumEntries;

                        success1 = zip.AppendOneFileOrDir(source, true);

                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Failed to append: [" + source + "]");
                            return false;
                        }
                        Chilkat.ZipEntry appendedEntry = zip.GetEntryByIndex(lastEntryIdx);
                        // Only the stored entry name changes; the new name reaches disk when
                        // WriteZipAndClose saves the archive.
                        appendedEntry.FileName = target;
                        
                        success1 = zip.WriteZipAndClose();
                        
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Failed to save zip: [" + zipFileName + "]");
                            return false;
                        }

                    }

                    try
                    {
                        zip.CloseZip();
                    }
                    catch (Exception) { }

                    Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
                    return true;
                }
            }
        }

        /// <summary>
        /// Creates a new archive from objectToAdd. NewZip names the output, AppendFiles collects
        /// matching files recursively, and WriteZipAndClose writes the archive. The steps match
        /// Append except for the final write.
        /// </summary>
        public static bool Compress(string zipFileName, string objectToAdd, string password, string remoteMachine, NetworkCredential credential)
        {
            Chilkat.Zip zip = new Chilkat.Zip();
            zipFileName = RemoteTools.SetStringProperty(zipFileName, false, false);
            objectToAdd = RemoteTools.SetStringProperty(objectToAdd, false, false);
            password = RemoteTools.SetStringProperty(password, false, false);
            Evteno.Program.logger.WriteInfo("Creating zip file: [" + zipFileName + "]...");
            bool success = zip.UnlockComponent(chikatUnlockComponent);
            {
                if (!success)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError(zip.LastErrorText);
                    return false;
                }
                else
                {
                    using (new NetworkConnection(@"\\" + remoteMachine, credential))
                    {
                       
                        bool success1 = zip.NewZip(zipFileName);
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to open [" + zipFileName + "]" + " [" + zip.LastErrorText + "]");
                            return false;
                        }

                        // set the password
                        if (!string.IsNullOrEmpty(password))
                        {
                            // Same encryption settings as Append; they must be in place before the
                            // write below to apply.
                            zip.Encryption = 4;
                            zip.EncryptKeyLength = 128;
                            zip.EncryptPassword = password;
                        }
                        success1 = zip.AppendFiles(objectToAdd, true);
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to append files to zip: [" + objectToAdd + "]");
                            return false;
                        }
                        // Unlike Append's QuickAppend, this writes a complete archive to
                        // zipFileName.
                        success1 = zip.WriteZipAndClose();
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to save zip to: [" + zipFileName + "]");
                            return false;
                        }
                    }

                    try
                    {
                        zip.CloseZip();
                    }
                    catch (Exception) { }

                    Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
                    return true;
                }
            }
        }

        /// <summary>
        /// Builds an archive the same way as Compress but saves it with WriteExe as a
        /// self-extracting executable. This is the only method here that does not call CloseZip.
        /// </summary>
        public static bool SelfExtractor(string zipFileName, string objectToAdd, string password, string remoteMachine, NetworkCredential credential)
        {
            Chilkat.Zip zip = new Chilkat.Zip();
            objectToAdd = RemoteTools.SetStringProperty(objectToAdd, false, false);
            zipFileName = RemoteTools.SetStringProperty(zipFileName, false, false);
            password = RemoteTools.SetStringProperty(password, false, false);
            Evteno.Program.logger.WriteInfo("Creating self extractor: [" + zipFileName + "]...");
            bool success = zip.UnlockComponent(chikatUnlockComponent);
            {
                if (!success)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError(zip.LastErrorText);
                    return false;
                }
                else
                {
                    using (new NetworkConnection(@"\\" + remoteMachine, credential))
                    {
                       
                        bool success1 = zip.NewZip(zipFileName);
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to open [" + zipFileName + "]" + " [" + zip.LastErrorText + "]");
                            return false;
                        }

                        // set the password
                        if (!string.IsNullOrEmpty(password))
                        {
                            zip.Encryption = 4;
                            zip.EncryptKeyLength = 128;
                            zip.EncryptPassword = password;
                        }
                        success1 = zip.AppendFiles(objectToAdd, true);
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to append files to zip: [" + objectToAdd + "]");
                            return false;
                        }
                        // The zipFileName given to NewZip is also the WriteExe output path, so the
                        // executable is written under that name.
                        success1 = zip.WriteExe(zipFileName);
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to save zip to: [" + zipFileName + "]");
                            return false;
                        }

                    }

                    Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
                    return true;
                }
            }
        }

        /// <summary>
        /// Rewrites an existing archive without encryption. It opens the file, supplies the current
        /// password for reading, switches off encryption and password protection, and saves back
        /// under the same name.
        /// </summary>
        public static bool RemoveZipEncryption(string zipFileName, string currentPassword, string remoteMachine, NetworkCredential credential)
        {
            Chilkat.Zip zip = new Chilkat.Zip();
            zipFileName = RemoteTools.SetStringProperty(zipFileName, false, false);
            currentPassword = RemoteTools.SetStringProperty(currentPassword, false, false);
            Evteno.Program.logger.WriteInfo("Removing encryption [" + zipFileName + "]...");

            bool success = zip.UnlockComponent(chikatUnlockComponent);
            {
                if (!success)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError(zip.LastErrorText);
                    return false;
                }
                else
                {
                    using (new NetworkConnection(@"\\" + remoteMachine, credential))
                    {
                        bool success1 = zip.OpenZip(zipFileName);
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Unable to open [" + zipFileName + "]" + " [" + zip.LastErrorText + "]");
                            return false;
                        }

                        // Provide the expected encryption password for reading.
                        if (!string.IsNullOrEmpty(currentPassword))
                        {
                            // The three settings work together: DecryptPassword lets the existing
                            // entries be read, while Encryption 0 and PasswordProtect false make
                            // the rewrite store them without protection. With an empty
                            // currentPassword none of them change, so the archive is rewritten
                            // with the settings it was opened with.
                            zip.DecryptPassword = currentPassword;
                            zip.Encryption = 0;
                            zip.PasswordProtect = false;
                        }

                        // Setting FileName to zipFileName makes WriteZipAndClose write over the
                        // source archive rather than to another path.
                        zip.FileName = zipFileName;

                        success1 = zip.WriteZipAndClose();
                        if (!success1)
                        {
                            Evteno.Program.logger.WriteLineRed("FAILED", false);
                            Evteno.Program.logger.WriteLineError("Failed to remove encryption on [" + zipFileName + "]" + " [" + zip.LastErrorText + "]");
                            return false;
                        }

                        // Unlike the other methods, the close and the SUCCESS log happen inside
                        // the using block, before the connection is cancelled.
                        try
                        {
                            zip.CloseZip();
                        }
                        catch (Exception) { }

                        Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
                        return true;
                    }
                }
            }
        }

        #endregion

    }
}
