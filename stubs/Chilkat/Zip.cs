// Part of the stand-in for the Chilkat .NET library: zip archives (Zip, ZipEntry), handed on to SharpZipLib.
using System;
using System.Collections.Generic;
using System.IO;
using SharpZip = ICSharpCode.SharpZipLib.Zip;

namespace Chilkat
{
    /// <summary>
    /// An archive held as a list of entries: those read by OpenZip and those added from disk.
    /// Writing rewrites every entry with this object's encryption settings; OpenZip takes those
    /// settings from the archive it opens.
    /// </summary>
    public class Zip : Component
    {
        private readonly List<ZipEntry> entries = new List<ZipEntry>();

        internal SharpZip.ZipFile Source;

        private MemoryStream sourceData;

        public string FileName { get; set; } = string.Empty;

        public string DecryptPassword { get; set; } = string.Empty;

        public string EncryptPassword { get; set; } = string.Empty;

        /// <summary>
        /// 0 writes entries without encryption; any other value (4 is what OpenZip sets) writes
        /// WinZip AES entries with an EncryptKeyLength-bit key (128 or 256).
        /// </summary>
        public int Encryption { get; set; }

        public int EncryptKeyLength { get; set; } = 128;

        /// <summary>
        /// Classic PKZIP password protection, used when Encryption is 0.
        /// </summary>
        public bool PasswordProtect { get; set; }

        public int NumEntries
        {
            get
            {
                if (!Check()) return -1;
                return entries.Count;
            }
        }

        /// <summary>
        /// The password that reads encrypted entries and, when EncryptPassword is empty, writes them.
        /// </summary>
        internal string ReadPassword => string.IsNullOrEmpty(DecryptPassword) ? EncryptPassword : DecryptPassword;

        public bool NewZip(string zipPath)
        {
            if (!Check()) return false;
            Clear();
            FileName = zipPath;
            return true;
        }

        public bool OpenZip(string zipPath)
        {
            if (!Check()) return false;
            try
            {
                // Read into memory, so the archive can be written back over its own file.
                MemoryStream data = new MemoryStream();
                byte[] bytes = File.ReadAllBytes(zipPath);
                data.Write(bytes, 0, bytes.Length);
                SharpZip.ZipFile source = new SharpZip.ZipFile(data);
                Clear();
                Source = source;
                sourceData = data;
                FileName = zipPath;
                foreach (SharpZip.ZipEntry archived in source)
                {
                    entries.Add(new ZipEntry(this, archived.Name, archived, null));
                    if (archived.AESKeySize > 0)
                    {
                        Encryption = 4;
                        EncryptKeyLength = archived.AESKeySize;
                    }
                    else if (archived.IsCrypted)
                    {
                        PasswordProtect = true;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Cannot open " + zipPath + ": " + ex.Message);
            }
        }

        public void CloseZip()
        {
            if (!Check()) return;
            Clear();
        }

        /// <summary>
        /// A directory adds itself and its files (its subdirectories too when recurse is true) under
        /// its own name; a file adds itself; a wildcard pattern adds the matching files, named
        /// relative to the pattern's directory.
        /// </summary>
        public bool AppendFiles(string filePattern, bool recurse)
        {
            if (!Check()) return false;
            try
            {
                if (Directory.Exists(filePattern) || File.Exists(filePattern))
                {
                    AddFromDisk(filePattern, Path.GetFileName(filePattern.TrimEnd('/', '\\')), recurse);
                    return true;
                }
                string dir = Path.GetDirectoryName(filePattern);
                dir = string.IsNullOrEmpty(dir) ? "." : dir;
                string[] files = Directory.GetFiles(dir, Path.GetFileName(filePattern), recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                if (files.Length == 0)
                {
                    return Fail("No files match " + filePattern);
                }
                string root = Path.GetFullPath(dir);
                foreach (string file in files)
                {
                    AddFromDisk(file, Path.GetFullPath(file).Substring(root.Length).TrimStart('/', '\\'), false);
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        /// <summary>
        /// Adds one file, or one directory with everything under it. With saveExtraPath the entry
        /// keeps the path as given (without its root); otherwise only its last part.
        /// </summary>
        public bool AppendOneFileOrDir(string fileOrDirPath, bool saveExtraPath)
        {
            if (!Check()) return false;
            if (!Directory.Exists(fileOrDirPath) && !File.Exists(fileOrDirPath))
            {
                return Fail("File or directory not found: " + fileOrDirPath);
            }
            string trimmed = fileOrDirPath.TrimEnd('/', '\\');
            string name = saveExtraPath ? trimmed.Substring(Path.GetPathRoot(trimmed).Length) : Path.GetFileName(trimmed);
            try
            {
                AddFromDisk(fileOrDirPath, name, true);
                return true;
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        public ZipEntry GetEntryByIndex(int index)
        {
            if (!Check()) return null;
            if (index < 0 || index >= entries.Count)
            {
                Fail("No entry at index " + index);
                return null;
            }
            return entries[index];
        }

        /// <summary>
        /// Extracts every entry under dirPath, replacing existing files. Returns the number of files
        /// written, or -1 on failure.
        /// </summary>
        public int Unzip(string dirPath)
        {
            if (!Check()) return -1;
            int count = 0;
            try
            {
                foreach (ZipEntry entry in entries)
                {
                    entry.ExtractTo(dirPath);
                    if (!entry.Name.EndsWith("/"))
                    {
                        count++;
                    }
                }
                return count;
            }
            catch (Exception ex)
            {
                Fail("Unzip to " + dirPath + " failed: " + ex.Message);
                return -1;
            }
        }

        public bool WriteZipAndClose()
        {
            if (!Check()) return false;
            if (!Write(FileName, null))
            {
                return false;
            }
            Clear();
            return true;
        }

        /// <summary>
        /// Adds this object's entries to the archive at zipPath. The entries already there keep
        /// their own encryption and are read and written again with ReadPassword.
        /// </summary>
        public bool QuickAppend(string zipPath)
        {
            if (!Check()) return false;
            Zip existing = new Zip { DecryptPassword = ReadPassword };
            if (!existing.OpenZip(zipPath))
            {
                LastErrorText = existing.LastErrorText;
                LastMethodSuccess = false;
                return false;
            }
            return Write(zipPath, existing.entries);
        }

        /// <summary>
        /// Writes a plain zip archive to exePath, not a Windows self-extractor: no served package
        /// makes one, and any unzip tool opens the file.
        /// </summary>
        public bool WriteExe(string exePath)
        {
            if (!Check()) return false;
            return Write(exePath, null);
        }

        internal void Clear()
        {
            entries.Clear();
            Source = null;
            sourceData = null;
            Encryption = 0;
            PasswordProtect = false;
        }

        private void AddFromDisk(string path, string name, bool recurse)
        {
            name = name.Replace('\\', '/');
            if (!Directory.Exists(path))
            {
                entries.Add(new ZipEntry(this, name, null, path));
                return;
            }
            entries.Add(new ZipEntry(this, name + "/", null, path));
            foreach (string file in Directory.GetFiles(path))
            {
                entries.Add(new ZipEntry(this, name + "/" + Path.GetFileName(file), null, file));
            }
            if (recurse)
            {
                foreach (string dir in Directory.GetDirectories(path))
                {
                    AddFromDisk(dir, name + "/" + Path.GetFileName(dir), true);
                }
            }
        }

        /// <summary>
        /// Writes kept (with their own encryption) and then this object's entries (with its
        /// settings) to a temporary file that then replaces zipPath. Encrypted entries of an opened
        /// archive with no password to read them are kept as they are, and the new entries are
        /// added to that archive without encryption.
        /// </summary>
        private bool Write(string zipPath, List<ZipEntry> kept)
        {
            List<ZipEntry> all = new List<ZipEntry>(kept ?? new List<ZipEntry>());
            all.AddRange(entries);
            ZipEntry unreadable = all.Find(e => e.Archived != null && e.Archived.IsCrypted && string.IsNullOrEmpty(e.Owner.ReadPassword));
            if (unreadable != null)
            {
                return WriteKeeping(zipPath, unreadable.Owner, all);
            }
            string password = string.IsNullOrEmpty(EncryptPassword) ? DecryptPassword : EncryptPassword;
            if ((Encryption != 0 || PasswordProtect) && string.IsNullOrEmpty(password))
            {
                return Fail("Encryption is set but no password was given (EncryptPassword or DecryptPassword).");
            }
            string temp = zipPath + ".tmp";
            try
            {
                using (SharpZip.ZipOutputStream output = new SharpZip.ZipOutputStream(File.Create(temp)))
                {
                    foreach (ZipEntry entry in kept ?? new List<ZipEntry>())
                    {
                        bool crypted = entry.Archived.IsCrypted;
                        entry.WriteTo(output, crypted ? entry.Owner.ReadPassword : null, entry.Archived.AESKeySize);
                    }
                    foreach (ZipEntry entry in entries)
                    {
                        bool crypted = Encryption != 0 || PasswordProtect;
                        entry.WriteTo(output, crypted ? password : null, Encryption != 0 ? EncryptKeyLength : 0);
                    }
                }
                File.Copy(temp, zipPath, true);
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Cannot write " + zipPath + ": " + ex.Message);
            }
            finally
            {
                if (File.Exists(temp))
                {
                    File.Delete(temp);
                }
            }
        }

        /// <summary>
        /// Adds the entries read from disk to the archive that source opened, leaving its own
        /// entries untouched, and writes the result to zipPath.
        /// </summary>
        private bool WriteKeeping(string zipPath, Zip source, List<ZipEntry> all)
        {
            try
            {
                source.Source.BeginUpdate();
                foreach (ZipEntry entry in all.FindAll(e => e.Archived == null))
                {
                    if (entry.Name.EndsWith("/"))
                    {
                        source.Source.AddDirectory(entry.Name);
                    }
                    else
                    {
                        source.Source.Add(entry.DiskPath, entry.Name);
                    }
                }
                source.Source.CommitUpdate();
                File.WriteAllBytes(zipPath, source.sourceData.ToArray());
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Cannot write " + zipPath + ": " + ex.Message);
            }
        }
    }

    /// <summary>
    /// One entry of a Zip: either read from the opened archive or a file or directory on disk.
    /// Name is its path inside the archive, with "/" between parts; a name ending in "/" is a
    /// directory.
    /// </summary>
    public class ZipEntry : Component
    {
        internal readonly Zip Owner;
        internal readonly SharpZip.ZipEntry Archived;
        internal readonly string DiskPath;
        internal string Name;

        internal ZipEntry(Zip owner, string name, SharpZip.ZipEntry archived, string path)
        {
            Owner = owner;
            Name = name;
            Archived = archived;
            DiskPath = path;
        }

        /// <summary>
        /// The path inside the archive with Windows separators, as in "docs\readme.txt"; either
        /// separator may be given when setting it.
        /// </summary>
        public string FileName
        {
            get { return Name.Replace('/', '\\'); }
            set { Name = value.Replace('\\', '/'); }
        }

        public bool IsDirectory
        {
            get
            {
                if (!Check()) return false;
                return Name.EndsWith("/");
            }
        }

        /// <summary>
        /// Writes the entry under dirPath, keeping its path inside the archive.
        /// </summary>
        public bool Extract(string dirPath)
        {
            if (!Check()) return false;
            try
            {
                ExtractTo(dirPath);
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Cannot extract " + FileName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// A file entry whose place is taken by a directory fails with "Directory exists.".
        /// </summary>
        internal void ExtractTo(string dirPath)
        {
            string target = Path.Combine(dirPath, Name.TrimEnd('/'));
            if (Name.EndsWith("/"))
            {
                Directory.CreateDirectory(target);
                return;
            }
            if (Directory.Exists(target))
            {
                throw new IOException("Directory exists.");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
            using (System.IO.Stream input = OpenData())
            using (FileStream output = File.Create(target))
            {
                input.CopyTo(output);
            }
        }

        internal void WriteTo(SharpZip.ZipOutputStream output, string password, int aesKeySize)
        {
            bool directory = Name.EndsWith("/");
            SharpZip.ZipEntry written = new SharpZip.ZipEntry(Name)
            {
                DateTime = Archived != null ? Archived.DateTime : File.GetLastWriteTime(DiskPath),
                AESKeySize = directory || password == null ? 0 : aesKeySize,
            };
            if (directory)
            {
                written.Size = 0;
            }
            output.Password = directory ? null : password;
            output.PutNextEntry(written);
            if (!directory)
            {
                using (System.IO.Stream input = OpenData())
                {
                    input.CopyTo(output);
                }
            }
            output.CloseEntry();
        }

        private System.IO.Stream OpenData()
        {
            if (Archived == null)
            {
                return File.OpenRead(DiskPath);
            }
            Owner.Source.Password = Owner.ReadPassword;
            return Owner.Source.GetInputStream(Archived);
        }
    }
}
