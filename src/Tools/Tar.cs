/*
 * Builds and unpacks tar archives through the Chilkat Tar component, optionally on a remote
 * machine whose share is attached for the length of each call. Compress and Extract hand
 * CompressWith or ExtractWith a delegate that performs the actual write or untar, so the argument
 * checks, overwrite handling, component unlock and logging are shared. Every path opens a
 * NetworkConnection to \\remoteMachine in a using block, so the share is released on each return,
 * early failures included. Results come back as a bool and as FAILED or SUCCESS lines on the
 * program logger.
 */
using System;
using System.Net;
using System.IO;
using Evteno;

namespace Tools
{
    class Tar
    {
        /// <summary>
        /// Key passed to UnlockComponent on each new Chilkat.Tar before any archive work is done.
        /// </summary>
        private static string chikatUnlockComponent = "CHILKAT_UNLOCK_CODE";

        #region Methods

        public static bool Compress(string fileName, string directory, string writeFormat, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            // Passes the plain WriteTar call as the write step, so the output is an uncompressed
            // tar and CompressWith does every check and log line.
            return CompressWith(fileName, directory, overwrite, remoteMachine, credential, (tar, file) => tar.WriteTar(file));
        }

        /// <summary>
        /// The work of Compress, with the call that writes the archive given: Tgz and Bz2 pass
        /// the compressed forms.
        /// </summary>
        internal static bool CompressWith(string fileName, string directory, string overwrite, string remoteMachine, NetworkCredential credential, Func<Chilkat.Tar, string, bool> write)
        {
            Chilkat.Tar tar = new Chilkat.Tar();
            // Each text argument goes through RemoteTools.SetStringProperty before any check, so
            // the empty-name tests below see the processed values.
            fileName = RemoteTools.SetStringProperty(fileName, false, false);
            directory = RemoteTools.SetStringProperty(directory, false, false);
            overwrite = RemoteTools.SetStringProperty(overwrite, false, false);

            bool success = false;
            // Overwrite stays false unless Misc.isBool accepts the text and Convert.ToBoolean
            // reads it as true; any text Misc.isBool rejects leaves it off.
            bool boolOverwrite = false;
            string lastError = string.Empty;

            if (!string.IsNullOrEmpty(overwrite))
            {
                if (Misc.isBool(overwrite))
                {
                    boolOverwrite = Convert.ToBoolean(overwrite);
                }
            }
            Evteno.Program.logger.WriteInfo("Compressing [" + directory + "] to [" + fileName + "]...");

            // The share is attached before the path checks because fileName and directory may be
            // UNC paths on remoteMachine. An empty remoteMachine gives "\\", which
            // NetworkConnection treats as local and does not attach. A failed attach ends the
            // process inside NetworkConnection rather than returning here.
            using (new NetworkConnection(@"\\" + remoteMachine, credential))
            {
                // The checks run in order: file name, directory name, existing output, missing
                // source directory. The first failure logs FAILED and its reason and returns
                // false, and the using block still cancels the connection.
                if (string.IsNullOrEmpty(fileName))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Did not specify a file name");
                    return false;
                }

                if (string.IsNullOrEmpty(directory))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Did not specify directory name");
                    return false;
                }

                // An existing output file is only a problem when overwrite is off. When it is on,
                // the archive's write is left to replace the file.
                if (File.Exists(fileName))
                {
                    if (!boolOverwrite)
                    {
                        Evteno.Program.logger.WriteLineRed("FAILED", false);
                        Evteno.Program.logger.WriteLineError("file [" + fileName + "] exist, if you wish to overwrite, use -overwrite=true");
                        return false;
                    }
                }

                if (!Directory.Exists(directory))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Directory: [" + directory + "] does not exists.");
                    return false;
                }

                // Unlock comes after the path checks, so bad arguments are reported without
                // touching the component.
                bool UnlockSuccess = tar.UnlockComponent(chikatUnlockComponent);
                if (!UnlockSuccess)
                {
                    Evteno.Program.logger.WriteLineRed("Failed", false);
                    Evteno.Program.logger.WriteLineError(tar.LastErrorText);
                    return false;
                }

                // AddDirRoot only queues the directory tree on the tar object; nothing is written
                // until the delegate runs.
                success = tar.AddDirRoot(directory);
                if (!success)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Unable to add Directory: [" + directory + "] [" + tar.LastErrorText + "]");
                    return false;
                }

                success = write(tar, fileName);
                if (!success)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    // Logs the part of LastErrorText that Misc.GetValueFromString finds between
                    // "Error :" and the line end; if that is empty, the whole LastErrorText is
                    // logged with the file name.
                    lastError = Misc.GetValueFromString(tar.LastErrorText, "Error :", Environment.NewLine, true);

                    if (!string.IsNullOrEmpty(lastError))
                    {
                        Evteno.Program.logger.WriteLineError(lastError);
                    }
                    else
                    {
                        Evteno.Program.logger.WriteLineError("Failed to create tar file [" + fileName + "]" + ": " + tar.LastErrorText);
                    }
                    return false;
                }
            }
            // SUCCESS is logged after the using block, so the remote connection is already
            // cancelled here.
            Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
            return true;
        }

        public static bool Extract(string fileName, string target, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            int numFilesUnTared = 0;
            // The lambda stores Untar's count in the captured numFilesUnTared and treats a
            // negative count as failure. For example, a return of 12 succeeds and logs "Untared 12
            // files", while -1 makes Extract return false with nothing more logged here.
            if (!ExtractWith(fileName, target, overwrite, remoteMachine, credential, (tar, file) => (numFilesUnTared = tar.Untar(file)) >= 0))
            {
                return false;
            }
            Evteno.Program.logger.WriteLineSuccess("Untared " + Convert.ToString(numFilesUnTared) + " files");
            return true;
        }

        /// <summary>
        /// The work of Extract, with the call that extracts the archive given: Tgz and Bz2 pass
        /// the compressed forms.
        /// </summary>
        internal static bool ExtractWith(string fileName, string target, string overwrite, string remoteMachine, NetworkCredential credential, Func<Chilkat.Tar, string, bool> untar)
        {
            Chilkat.Tar tar = new Chilkat.Tar();
            fileName = RemoteTools.SetStringProperty(fileName, false, false);
            target = RemoteTools.SetStringProperty(target, false, false);
            overwrite = RemoteTools.SetStringProperty(overwrite, false, false);

            bool boolOverwrite = false;

            if (!string.IsNullOrEmpty(overwrite))
            {
                if (Misc.isBool(overwrite))
                {
                    boolOverwrite = Convert.ToBoolean(overwrite);
                }
            }
            Evteno.Program.logger.WriteInfo("Extracting [" + fileName + "] to [" + target + "]...");
            // As in CompressWith, the share is attached before the path checks so fileName and
            // target can be paths on remoteMachine.
            using (new NetworkConnection(@"\\" + remoteMachine, credential))
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Did not specify a file name");
                    return false;
                }

                if (string.IsNullOrEmpty(target))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Did not specify target directory name");
                    return false;
                }

                // Only a target that exists as a file is rejected, and only when overwrite is off;
                // an existing directory always passes.
                if (File.Exists(target))
                {
                    if (!boolOverwrite)
                    {
                        Evteno.Program.logger.WriteLineRed("FAILED", false);
                        Evteno.Program.logger.WriteLineError("target file [" + target + "] exist, unable to extact, if you wish to overwrite, use -overwrite=true");
                        return false;
                    }
                }

                if (!File.Exists(fileName))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("File: [" + fileName + "] does not exists.");
                    return false;
                }

                bool UnlockSuccess = tar.UnlockComponent(chikatUnlockComponent);
                if (!UnlockSuccess)
                {
                    Evteno.Program.logger.WriteLineRed("Failed", false);
                    Evteno.Program.logger.WriteLineError(tar.LastErrorText);
                    return false;
                }

                // Both settings go on the shared tar object before the delegate runs, so whatever
                // extract call it makes writes under target.
                tar.UntarFromDir = target;
                tar.NoAbsolutePaths = true;

                if (!untar(tar, fileName))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Unable to Untar file [" + fileName + "]" + ": " + tar.LastErrorText);
                    return false;
                }
                // Unlike CompressWith, SUCCESS is logged inside the using block, before the
                // connection is cancelled.
                Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
            }
            return true;
        }

        #endregion
    }
}
