using System.Net;

namespace Tools
{
    /// <summary>
    /// Static helpers that create or extract bzip2-compressed TAR archives, doing the work of the
    /// TAR helpers with the bzip2 calls of Chilkat.Tar.
    /// </summary>
    class Bz2
    {
        #region Methods

        public static bool Compress(string fileName, string directory, string writeFormat, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            return Tar.CompressWith(fileName, directory, overwrite, remoteMachine, credential, (tar, file) => tar.WriteTarBz2(file));
        }

        public static bool Extract(string fileName, string target, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            return Tar.ExtractWith(fileName, target, overwrite, remoteMachine, credential, (tar, file) => tar.UntarBz2(file));
        }

        #endregion
    }
}
