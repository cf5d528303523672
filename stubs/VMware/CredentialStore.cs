// A plain in-memory stand-in for the VMware vSphere API's credential store types.
using System.IO;

namespace VMware.Security.CredentialStore
{
    public interface ICredentialStore
    {
    }

    /// <summary>
    /// A store kept in the given file, or in no file at all.
    /// </summary>
    public class CredentialStore : ICredentialStore
    {
        public CredentialStore()
        {
        }

        public CredentialStore(FileInfo file)
        {
        }
    }
}
