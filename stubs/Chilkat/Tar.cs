// Part of the stand-in for the Chilkat .NET library: tar archives (Tar), plain or compressed with
// gzip or bzip2, handed on to SharpZipLib.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Chilkat
{
    public class Tar : Component
    {
        private readonly List<string> roots = new List<string>();

        /// <summary>
        /// The directory that Untar writes into.
        /// </summary>
        public string UntarFromDir { get; set; } = string.Empty;

        /// <summary>
        /// Untar strips a leading "/" or drive from entry names, so every entry lands under UntarFromDir.
        /// </summary>
        public bool NoAbsolutePaths { get; set; }

        /// <summary>
        /// Adds a directory tree; its entries are named from the directory's own name down.
        /// </summary>
        public bool AddDirRoot(string dirPath)
        {
            if (!Check()) return false;
            if (!Directory.Exists(dirPath))
            {
                return Fail("Error : directory not found: " + dirPath);
            }
            roots.Add(dirPath);
            return true;
        }

        public bool WriteTar(string tarPath)
        {
            return Write(tarPath, file => file);
        }

        public bool WriteTarGz(string gzPath)
        {
            return Write(gzPath, file => new GZipOutputStream(file));
        }

        public bool WriteTarBz2(string bz2Path)
        {
            return Write(bz2Path, file => new BZip2OutputStream(file));
        }

        /// <summary>
        /// Extracts into UntarFromDir, replacing existing files. Returns the number of files written,
        /// or -1 on failure.
        /// </summary>
        public int Untar(string tarPath)
        {
            return Read(tarPath, file => file);
        }

        public bool UntarGz(string tgzPath)
        {
            return Read(tgzPath, file => new GZipInputStream(file)) >= 0;
        }

        public bool UntarBz2(string bz2Path)
        {
            return Read(bz2Path, file => new BZip2InputStream(file)) >= 0;
        }

        private bool Write(string path, Func<System.IO.Stream, System.IO.Stream> compression)
        {
            if (!Check()) return false;
            try
            {
                using (TarOutputStream output = new TarOutputStream(compression(File.Create(path)), Encoding.UTF8))
                {
                    foreach (string root in roots)
                    {
                        WriteDir(output, root, Path.GetFileName(root.TrimEnd('/', '\\')));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Error : " + ex.Message);
            }
        }

        private int Read(string path, Func<System.IO.Stream, System.IO.Stream> decompression)
        {
            if (!Check()) return -1;
            int count = 0;
            try
            {
                using (TarInputStream input = new TarInputStream(decompression(File.OpenRead(path)), Encoding.UTF8))
                {
                    TarEntry entry;
                    while ((entry = input.GetNextEntry()) != null)
                    {
                        string name = entry.Name;
                        if (NoAbsolutePaths)
                        {
                            name = name.Substring(Path.GetPathRoot(name).Length).TrimStart('/', '\\');
                        }
                        string target = Path.Combine(UntarFromDir, name);
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(target);
                        }
                        else if (entry.TarHeader.TypeFlag == TarHeader.LF_NORMAL || entry.TarHeader.TypeFlag == TarHeader.LF_OLDNORM)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
                            using (FileStream file = File.Create(target))
                            {
                                input.CopyEntryContents(file);
                            }
                            count++;
                        }
                    }
                }
                return count;
            }
            catch (Exception ex)
            {
                Fail("Error : " + ex.Message);
                return -1;
            }
        }

        private static void WriteDir(TarOutputStream output, string dir, string name)
        {
            // Modes are octal 755 for directories and 644 for files.
            TarEntry entry = TarEntry.CreateTarEntry(name + "/");
            entry.TarHeader.Mode = 493;
            entry.ModTime = Directory.GetLastWriteTimeUtc(dir);
            output.PutNextEntry(entry);
            output.CloseEntry();
            foreach (string file in Directory.GetFiles(dir))
            {
                entry = TarEntry.CreateTarEntry(name + "/" + Path.GetFileName(file));
                entry.TarHeader.Mode = 420;
                entry.Size = new FileInfo(file).Length;
                entry.ModTime = File.GetLastWriteTimeUtc(file);
                output.PutNextEntry(entry);
                using (FileStream input = File.OpenRead(file))
                {
                    input.CopyTo(output);
                }
                output.CloseEntry();
            }
            foreach (string sub in Directory.GetDirectories(dir))
            {
                WriteDir(output, sub, name + "/" + Path.GetFileName(sub));
            }
        }
    }
}
