using System;
using System.IO;
using System.Net;
using System.Text;
using Evteno;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Tools
{
    /// <summary>
    /// Static helpers that create or extract gzip-compressed TAR archives on a local or remote
    /// share, following the TAR helpers. The archive holds the directory under its own name.
    /// Bz2 shares the work with a bzip2 stream in place of the gzip one.
    /// </summary>
    class Tgz
    {
        #region Methods

        public static bool Compress(string fileName, string directory, string writeFormat, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            return CompressWith(fileName, directory, overwrite, remoteMachine, credential, output => new GZipOutputStream(output));
        }

        public static bool Extract(string fileName, string target, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            return ExtractWith(fileName, target, overwrite, remoteMachine, credential, input => new GZipInputStream(input));
        }

        internal static bool CompressWith(string fileName, string directory, string overwrite, string remoteMachine, NetworkCredential credential, Func<Stream, Stream> compression)
        {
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
                try
                {
                    using (TarOutputStream tar = new TarOutputStream(compression(File.Create(fileName)), Encoding.UTF8))
                    {
                        AddDirectory(tar, directory, Path.GetFileName(directory.TrimEnd('/', '\\')));
                    }
                }
                catch (Exception ex)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Failed to create tar file [" + fileName + "]" + ": " + ex.Message);
                    return false;
                }
            }
            Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
            return true;
        }

        /// <summary>
        /// Extracts into target. Without overwrite, a file that already exists there stops the
        /// extraction.
        /// </summary>
        internal static bool ExtractWith(string fileName, string target, string overwrite, string remoteMachine, NetworkCredential credential, Func<Stream, Stream> decompression)
        {
            fileName = RemoteTools.SetStringProperty(fileName, false, false);
            target = RemoteTools.SetStringProperty(target, false, false);
            overwrite = RemoteTools.SetStringProperty(overwrite, false, false);
            bool boolOverwrite = Misc.isBool(overwrite) && Convert.ToBoolean(overwrite);
            int numFilesUnTared = 0;
            Evteno.Program.logger.WriteInfo("Extracting [" + fileName + "] to [" + target + "]...");
            using (new NetworkConnection(@"\\" + remoteMachine, credential))
            {
                if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(target))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError(string.IsNullOrEmpty(fileName) ? "Did not specify a file name" : "Did not specify target directory name");
                    return false;
                }
                if (!File.Exists(fileName))
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("File: [" + fileName + "] does not exists.");
                    return false;
                }
                try
                {
                    using (TarInputStream tar = new TarInputStream(decompression(File.OpenRead(fileName)), Encoding.UTF8))
                    {
                        TarEntry entry;
                        while ((entry = tar.GetNextEntry()) != null)
                        {
                            string path = Path.Combine(target, entry.Name.TrimStart('/'));
                            if (entry.IsDirectory)
                            {
                                Directory.CreateDirectory(path);
                                continue;
                            }
                            if (entry.TarHeader.TypeFlag != TarHeader.LF_NORMAL && entry.TarHeader.TypeFlag != TarHeader.LF_OLDNORM)
                            {
                                continue;
                            }
                            if (File.Exists(path) && !boolOverwrite)
                            {
                                Evteno.Program.logger.WriteLineRed("FAILED", false);
                                Evteno.Program.logger.WriteLineError("target file [" + path + "] exist, unable to extact, if you wish to overwrite, use -overwrite=true");
                                return false;
                            }
                            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                            using (FileStream file = File.Create(path))
                            {
                                tar.CopyEntryContents(file);
                            }
                            numFilesUnTared++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Evteno.Program.logger.WriteLineRed("FAILED", false);
                    Evteno.Program.logger.WriteLineError("Unable to Untar file [" + fileName + "]" + ": " + ex.Message);
                    return false;
                }
            }
            Evteno.Program.logger.WriteLineGreen("SUCCESS", false);
            Evteno.Program.logger.WriteLineSuccess("Untared " + Convert.ToString(numFilesUnTared) + " files");
            return true;
        }

        private static void AddDirectory(TarOutputStream tar, string directory, string name)
        {
            // Modes are octal 755 for directories and 644 for files.
            TarEntry entry = TarEntry.CreateTarEntry(name + "/");
            entry.TarHeader.Mode = 493;
            entry.ModTime = Directory.GetLastWriteTimeUtc(directory);
            tar.PutNextEntry(entry);
            tar.CloseEntry();
            foreach (string file in Directory.GetFiles(directory))
            {
                entry = TarEntry.CreateTarEntry(name + "/" + Path.GetFileName(file));
                entry.TarHeader.Mode = 420;
                entry.Size = new FileInfo(file).Length;
                entry.ModTime = File.GetLastWriteTimeUtc(file);
                tar.PutNextEntry(entry);
                using (FileStream input = File.OpenRead(file))
                {
                    input.CopyTo(tar);
                }
                tar.CloseEntry();
            }
            foreach (string subDirectory in Directory.GetDirectories(directory))
            {
                AddDirectory(tar, subDirectory, name + "/" + Path.GetFileName(subDirectory));
            }
        }

        #endregion
    }
}
