// Part of the stand-in for the Chilkat .NET library: SSH private keys, handed on to SSH.NET's PrivateKeyFile.
using System;
using System.IO;
using System.Text;
using Renci.SshNet;

namespace Chilkat
{
    public class SshKey : Component
    {
        internal PrivateKeyFile Key { get; private set; }

        public string LoadText(string path)
        {
            if (!Check()) return null;
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception ex)
            {
                Fail("Failed to load file: file does not exist or could not be accessed by the current user account. (LoadText failed)\r\n"
                    + "The file path:\r\n" + path + "\r\n(SshKey.LoadText)\r\n\r\nKeyPath: " + path + "\r\n" + ex.Message + "\r\nLastMethodSuccess: false");
                return null;
            }
        }

        /// <summary>
        /// Loads an unencrypted private key in OpenSSH or PEM form.
        /// </summary>
        public bool FromOpenSshPrivateKey(string keyText)
        {
            if (!Check()) return false;
            try
            {
                Key = new PrivateKeyFile(new MemoryStream(Encoding.ASCII.GetBytes(keyText ?? string.Empty)));
                return true;
            }
            catch (Exception ex)
            {
                return Fail("FromOpenSshPrivateKey: " + ex.Message);
            }
        }
    }
}
