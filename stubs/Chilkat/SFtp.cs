// Part of the stand-in for the Chilkat .NET library: SFTP, handed on to SSH.NET's SftpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace Chilkat
{
    public class SFtp : SshSession<SftpClient>
    {
        private int idleTimeoutMs;
        private readonly Dictionary<string, SftpFileStream> files = new Dictionary<string, SftpFileStream>();
        private readonly Dictionary<string, SFtpDir> dirs = new Dictionary<string, SFtpDir>();
        private int dirCount;

        /// <summary>
        /// Starts at 0 here, which means no timeout. Chilkat's IdleTimeoutMs defaults to 30000 ms.
        /// </summary>
        public int IdleTimeoutMs
        {
            get { return idleTimeoutMs; }
            set
            {
                idleTimeoutMs = value;
                if (client != null) client.OperationTimeout = Operation(value);
            }
        }

        protected override SftpClient NewClient(ConnectionInfo info)
        {
            return new SftpClient(info) { OperationTimeout = Operation(idleTimeoutMs) };
        }

        /// <summary>
        /// This stub only checks that the client is connected. Chilkat's InitializeSftp is the call
        /// that starts the SFTP subsystem.
        /// </summary>
        public bool InitializeSftp()
        {
            if (!Check()) return false;
            if (client == null || !client.IsConnected) return Fail("InitializeSftp: not authenticated, no SFTP session.");
            return true;
        }

        /// <summary>
        /// access: readOnly, writeOnly or readWrite. createDisposition: createNew (or create),
        /// createTruncate, openExisting, openOrCreate, truncateExisting, appendToExisting,
        /// appendOrCreate. Returns the server's handle, or null.
        /// </summary>
        public string OpenFile(string remotePath, string access, string createDisposition)
        {
            if (!Check()) return null;
            FileAccess fileAccess;
            switch ((access ?? string.Empty).ToLowerInvariant())
            {
                case "readonly": fileAccess = FileAccess.Read; break;
                case "writeonly": fileAccess = FileAccess.Write; break;
                case "readwrite": fileAccess = FileAccess.ReadWrite; break;
                default: Fail("OpenFile: unknown access \"" + access + "\"."); return null;
            }
            FileMode mode;
            bool append = false;
            switch ((createDisposition ?? string.Empty).ToLowerInvariant())
            {
                case "create":
                case "createnew": mode = FileMode.CreateNew; break;
                case "createtruncate": mode = FileMode.Create; break;
                case "openexisting": mode = FileMode.Open; break;
                case "openorcreate": mode = FileMode.OpenOrCreate; break;
                case "truncateexisting": mode = FileMode.Truncate; break;
                case "appendtoexisting": mode = FileMode.Open; append = true; break;
                case "appendorcreate": mode = FileMode.OpenOrCreate; append = true; break;
                default: Fail("OpenFile: unknown createDisposition \"" + createDisposition + "\"."); return null;
            }
            if (!Session("OpenFile", remotePath)) return null;
            try
            {
                SftpFileStream stream = client.Open(remotePath, mode, fileAccess);
                if (append) stream.Seek(0, SeekOrigin.End);
                string handle = BitConverter.ToString(stream.Handle).Replace("-", string.Empty);
                files[handle] = stream;
                return handle;
            }
            catch (Exception ex)
            {
                Failed("OpenFile", remotePath, ex);
                return null;
            }
        }

        /// <summary>
        /// Reads the whole directory at once; ReadDir hands the listing out.
        /// </summary>
        public string OpenDir(string path)
        {
            if (!Check()) return null;
            if (!Session("OpenDir", path)) return null;
            try
            {
                var entries = client.ListDirectory(path)
                    .Where(f => f.Name != "." && f.Name != "..")
                    .Select(f => new SFtpFile(f))
                    .ToList();
                string handle = "dir" + (++dirCount);
                dirs[handle] = new SFtpDir(entries);
                return handle;
            }
            catch (Exception ex)
            {
                Failed("OpenDir", path, ex);
                return null;
            }
        }

        public SFtpDir ReadDir(string handle)
        {
            if (!Check()) return null;
            SFtpDir dir;
            if (handle != null && dirs.TryGetValue(handle, out dir)) return dir;
            Failed("ReadDir", handle, "Invalid handle", "invalid_handle");
            return null;
        }

        public bool CloseHandle(string handle)
        {
            if (!Check()) return false;
            if (handle != null && dirs.Remove(handle)) return true;
            SftpFileStream stream = Opened("CloseHandle", handle);
            if (stream == null) return false;
            files.Remove(handle);
            try
            {
                stream.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                return Failed("CloseHandle", handle, ex);
            }
        }

        /// <summary>
        /// Writes the local file through the open handle, from its current position.
        /// </summary>
        public bool UploadFile(string handle, string fromLocalPath)
        {
            if (!Check()) return false;
            SftpFileStream stream = Opened("UploadFile", handle);
            if (stream == null) return false;
            try
            {
                using (FileStream local = File.OpenRead(fromLocalPath))
                {
                    local.CopyTo(stream);
                }
                stream.Flush();
                return true;
            }
            catch (Exception ex)
            {
                return Failed("UploadFile", fromLocalPath, ex);
            }
        }

        public bool DownloadFile(string handle, string toLocalPath)
        {
            if (!Check()) return false;
            SftpFileStream stream = Opened("DownloadFile", handle);
            if (stream == null) return false;
            try
            {
                using (FileStream local = File.Create(toLocalPath))
                {
                    stream.CopyTo(local);
                }
                return true;
            }
            catch (Exception ex)
            {
                return Failed("DownloadFile", toLocalPath, ex);
            }
        }

        public bool UploadFileByName(string remoteFilePath, string localFilePath)
        {
            if (!Check()) return false;
            if (!Session("UploadFileByName", remoteFilePath)) return false;
            try
            {
                using (FileStream local = File.OpenRead(localFilePath))
                {
                    client.UploadFile(local, remoteFilePath, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                return Failed("UploadFileByName", remoteFilePath, ex);
            }
        }

        /// <summary>
        /// followLinks is ignored in this stub, so a path is always measured through its links.
        /// Chilkat with false gives the size of the link itself.
        /// </summary>
        public int GetFileSize32(string pathOrHandle, bool followLinks, bool isHandle)
        {
            if (!Check()) return -1;
            long size = Size("GetFileSize32", pathOrHandle, isHandle);
            if (size <= int.MaxValue) return (int)size;
            Failed("GetFileSize32", pathOrHandle, "The size " + size + " does not fit in 32 bits", "failure");
            return -1;
        }

        public long GetFileSize64(string pathOrHandle, bool followLinks, bool isHandle)
        {
            if (!Check()) return -1;
            return Size("GetFileSize64", pathOrHandle, isHandle);
        }

        private long Size(string method, string pathOrHandle, bool isHandle)
        {
            if (isHandle)
            {
                SftpFileStream stream = Opened(method, pathOrHandle);
                if (stream == null) return -1;
                try
                {
                    return stream.Length;
                }
                catch (Exception ex)
                {
                    Failed(method, pathOrHandle, ex);
                    return -1;
                }
            }
            if (!Session(method, pathOrHandle)) return -1;
            try
            {
                // SSH.NET asks with stat, which follows links.
                return client.GetAttributes(pathOrHandle).Size;
            }
            catch (Exception ex)
            {
                Failed(method, pathOrHandle, ex);
                return -1;
            }
        }

        /// <summary>
        /// Reads up to numBytes from the given offset of the open file.
        /// </summary>
        public string ReadFileText32(string handle, int offset, int numBytes, string charset)
        {
            if (!Check()) return null;
            SftpFileStream stream = Opened("ReadFileText32", handle);
            if (stream == null) return null;
            try
            {
                var bytes = new byte[Math.Max(numBytes, 0)];
                int count = 0, read;
                stream.Position = offset;
                while (count < bytes.Length && (read = stream.Read(bytes, count, bytes.Length - count)) > 0)
                {
                    count += read;
                }
                return SshLink.Charset(charset).GetString(bytes, 0, count);
            }
            catch (Exception ex)
            {
                Failed("ReadFileText32", handle, ex);
                return null;
            }
        }

        public bool WriteFileText(string handle, string charset, string textData)
        {
            if (!Check()) return false;
            SftpFileStream stream = Opened("WriteFileText", handle);
            if (stream == null) return false;
            try
            {
                byte[] bytes = SshLink.Charset(charset).GetBytes(textData ?? string.Empty);
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
                return true;
            }
            catch (Exception ex)
            {
                return Failed("WriteFileText", handle, ex);
            }
        }

        /// <summary>
        /// Nothing in this stand-in gathers read data into an accumulate buffer, so it is always empty.
        /// </summary>
        public void ClearAccumulateBuffer()
        {
            Check();
        }

        public bool CreateDir(string path)
        {
            if (!Check()) return false;
            if (!Session("CreateDir", path)) return false;
            try
            {
                client.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                return Failed("CreateDir", path, ex);
            }
        }

        public bool RemoveDir(string path)
        {
            if (!Check()) return false;
            if (!Session("RemoveDir", path)) return false;
            try
            {
                client.DeleteDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                return Failed("RemoveDir", path, ex);
            }
        }

        public bool RemoveFile(string filename)
        {
            if (!Check()) return false;
            if (!Session("RemoveFile", filename)) return false;
            try
            {
                client.DeleteFile(filename);
                return true;
            }
            catch (Exception ex)
            {
                return Failed("RemoveFile", filename, ex);
            }
        }

        public bool RenameFileOrDir(string oldPath, string newPath)
        {
            if (!Check()) return false;
            if (!Session("RenameFileOrDir", oldPath)) return false;
            try
            {
                client.RenameFile(oldPath, newPath);
                return true;
            }
            catch (Exception ex)
            {
                return Failed("RenameFileOrDir", oldPath, ex);
            }
        }

        private bool Session(string method, string target)
        {
            return (client != null && client.IsConnected) || Failed(method, target, "Not connected", "connection_lost");
        }

        private SftpFileStream Opened(string method, string handle)
        {
            SftpFileStream stream;
            if (handle != null && files.TryGetValue(handle, out stream)) return stream;
            Failed(method, handle, "Invalid handle", "invalid_handle");
            return null;
        }

        /// <summary>
        /// Reports the server's status message (without the path SSH.NET adds to a missing one)
        /// and its status name, e.g. no_such_file.
        /// </summary>
        private bool Failed(string method, string target, Exception ex)
        {
            string message = ex.Message;
            int path = ex is SftpPathNotFoundException ? message.LastIndexOf(". Path: '", StringComparison.Ordinal) : -1;
            if (path > 0) message = message.Substring(0, path);
            string status = ex is SftpException ? Regex.Replace(((SftpException)ex).StatusCode.ToString(), "(?<=[a-z])([A-Z])", "_$1").ToLowerInvariant()
                : ex is SshConnectionException ? "connection_lost"
                : "failure";
            return Failed(method, target, message, status);
        }

        private bool Failed(string method, string target, string message, string status)
        {
            return Fail(method + " \"" + target + "\" failed with the message: \"" + message + "\"\r\n"
                + "  failureInfo " + status + "\r\n  LastMethodSuccess: false");
        }

        private static TimeSpan Operation(int timeoutMs)
        {
            return timeoutMs > 0 ? TimeSpan.FromMilliseconds(timeoutMs) : System.Threading.Timeout.InfiniteTimeSpan;
        }
    }

    public class SFtpDir : Component
    {
        private readonly List<SFtpFile> entries;

        internal SFtpDir(List<SFtpFile> entries)
        {
            this.entries = entries;
        }

        public int NumFilesAndDirs
        {
            get { return Check() ? entries.Count : -1; }
        }

        public SFtpFile GetFileObject(int index)
        {
            if (!Check()) return null;
            if (index >= 0 && index < entries.Count) return entries[index];
            Fail("GetFileObject: index " + index + " is out of range, the directory holds " + entries.Count + " entries.");
            return null;
        }
    }

    public class SFtpFile : Component
    {
        internal SFtpFile(ISftpFile file)
        {
            Filename = file.Name;
            FileType = file.IsDirectory ? "directory" : file.IsRegularFile ? "regular" : file.IsSymbolicLink ? "symLink" : "special";
            LastAccessTime = file.LastAccessTime;
        }

        public string Filename { get; }

        /// <summary>
        /// regular, directory, symLink or special.
        /// </summary>
        public string FileType { get; }

        public DateTime LastAccessTime { get; }
    }
}
