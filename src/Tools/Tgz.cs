using System.Net;

namespace Tools
{
    /// <summary>
    /// Static helpers that create or extract gzip-compressed TAR archives on a local or remote
    /// share, doing the work of the TAR helpers with the gzip calls of Chilkat.Tar.
    /// </summary>
    class Tgz
    {
        #region Methods

        public static bool Compress(string fileName, string directory, string writeFormat, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            return Tar.CompressWith(fileName, directory, overwrite, remoteMachine, credential, (tar, file) => tar.WriteTarGz(file));
        }

        public static bool Extract(string fileName, string target, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            return Tar.ExtractWith(fileName, target, overwrite, remoteMachine, credential, (tar, file) => tar.UntarGz(file));
        }

        #endregion
    }
}
