/*
 * Builds credential stores: a missing or null file gives the default CredentialStore, and
 * otherwise one bound to that file, provided its directory exists.
 */
using System.IO;

namespace VMware.Security.CredentialStore
{
   public class CredentialStoreFactory
   {
      public static ICredentialStore CreateCredentialStore()
      {
         return new CredentialStore();
      }

      public static ICredentialStore CreateCredentialStore(FileInfo file)
      {
         if(file == null)
         {
            return CreateCredentialStore();
         }
         else
         {
            // Only the directory's existence is checked, not the file's.
            if(file.Directory.Exists)
            {
               return new CredentialStore(file);
            }
            else
            {
               throw new DirectoryNotFoundException(file.Directory.FullName);
            }
         }
      }
   }
}
