using System.Net;
using ICSharpCode.SharpZipLib.BZip2;

namespace Tools
{
    /// <summary>
    /// Static helpers that create or extract bzip2-compressed TAR archives, doing the work of the
    /// Tgz helpers with a bzip2 stream.
    /// </summary>
    class Bz2
    {
        #region Methods

        public static bool Compress(string fileName, string directory, string writeFormat, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            return Tgz.CompressWith(fileName, directory, overwrite, remoteMachine, credential, output => new BZip2OutputStream(output));
        }

        public static bool Extract(string fileName, string target, string overwrite, string remoteMachine, NetworkCredential credential)
        {
            return Tgz.ExtractWith(fileName, target, overwrite, remoteMachine, credential, input => new BZip2InputStream(input));
        }

        #endregion
    }
}
