using System;
using System.Net;
using System.IO;
using Evteno;

namespace Tools
{
    /// <summary>
    /// Static helpers that create or extract gzip-compressed TAR archives on a local or remote
    /// share, written as the TAR helpers are. Bz2 shares the work with the bzip2 calls of
    /// Chilkat.Tar in place of the gzip ones.
    /// </summary>
    class Tgz
    {
        private static string chikatUnlockComponent = "CHILKAT_UNLOCK_CODE";

        #region Methods

        public static bool Compress(string fileName, string directory, string writeFormat, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            return CompressWith(fileName, directory, overwrite, remoteMachine, credential, (tar, file) => tar.WriteTarGz(file));
        }

        public static bool Extract(string fileName, string target, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            return ExtractWith(fileName, target, overwrite, remoteMachine, credential, (tar, file) => tar.UntarGz(file));
        }

        internal static bool CompressWith(string fileName, string directory, string overwrite, string remoteMachine, NetworkCredential credential, Func<Chilkat.Tar, string, bool> write)
        {
            Chilkat.Tar tar = new Chilkat.Tar();
            fileName = RemoteTools.SetStringProperty(fileName, false, false);
            directory = RemoteTools.SetStringProperty(directory, false, false);
            overwrite = RemoteTools.SetStringProperty(overwrite, false, false);
            bool boolOverwrite = Misc.isBool(overwrite) && Convert.ToBoolean(overwrite);
            Evteno.Program.logger.WriteInfo("Compressing [" + directory + "] to [" + fileName + "]...");
            using (new NetworkConnection(@"\\" + remoteMachine, credential))
            {
                if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(directory))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError(string.IsNullOrEmpty(fileName) ? "Did not specify a file name" : "Did not specify directory name");
                    return false;
                }
                if (File.Exists(fileName) && !boolOverwrite)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("file [" + fileName + "] exist, if you wish to overwrite, use -overwrite=true");
                    return false;
                }
                if (!Directory.Exists(directory))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Directory: [" + directory + "] does not exists.");
                    return false;
                }
                if (!tar.UnlockComponent(chikatUnlockComponent))
                {
                    Evteno.Program.logger.WriteLineRed("Failed", false);
                    Evteno.Program.logger.WriteLineError(tar.LastErrorText);
                    return false;
                }
                if (!tar.AddDirRoot(directory))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Unable to add Directory: [" + directory + "] [" + tar.LastErrorText + "]");
                    return false;
                }
                if (!write(tar, fileName))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    string lastError = Misc.GetValueFromString(tar.LastErrorText, "Error :", Environment.NewLine, true);
                    Evteno.Program.logger.WriteLineError(!string.IsNullOrEmpty(lastError) ? lastError : "Failed to create tar file [" + fileName + "]" + ": " + tar.LastErrorText);
                    return false;
                }
            }
            Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
            return true;
        }

        internal static bool ExtractWith(string fileName, string target, string overwrite, string remoteMachine, NetworkCredential credential, Func<Chilkat.Tar, string, bool> untar)
        {
            Chilkat.Tar tar = new Chilkat.Tar();
            fileName = RemoteTools.SetStringProperty(fileName, false, false);
            target = RemoteTools.SetStringProperty(target, false, false);
            overwrite = RemoteTools.SetStringProperty(overwrite, false, false);
            bool boolOverwrite = Misc.isBool(overwrite) && Convert.ToBoolean(overwrite);
            Evteno.Program.logger.WriteInfo("Extracting [" + fileName + "] to [" + target + "]...");
            using (new NetworkConnection(@"\\" + remoteMachine, credential))
            {
                if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(target))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError(string.IsNullOrEmpty(fileName) ? "Did not specify a file name" : "Did not specify target directory name");
                    return false;
                }
                if (File.Exists(target) && !boolOverwrite)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("target file [" + target + "] exist, unable to extact, if you wish to overwrite, use -overwrite=true");
                    return false;
                }
                if (!File.Exists(fileName))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("File: [" + fileName + "] does not exists.");
                    return false;
                }
                if (!tar.UnlockComponent(chikatUnlockComponent))
                {
                    Evteno.Program.logger.WriteLineRed("Failed", false);
                    Evteno.Program.logger.WriteLineError(tar.LastErrorText);
                    return false;
                }
                tar.UntarFromDir = target;
                tar.NoAbsolutePaths = true;
                if (!untar(tar, fileName))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Unable to Untar file [" + fileName + "]" + ": " + tar.LastErrorText);
                    return false;
                }
                Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
            }
            return true;
        }

        #endregion
    }
}
