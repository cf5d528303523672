using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Evteno
{
    /// <summary>
    /// Password-based AES string encryption. The Base64 output holds a 4-byte IV length, then the
    /// IV, then the ciphertext, and DecryptStringAES reads exactly that layout back.
    /// </summary>
    public class Crypto
    {
        /// <summary>
        /// Both methods derive the key from this fixed salt. Changing it makes every value
        /// encrypted before the change impossible to decrypt.
        /// </summary>
        private static byte[] _salt = Encoding.ASCII.GetBytes("ietd45glvdsAsefe3Dsaa344790aASiCRtert322");

        /// <summary>
        /// Encrypt the given string using AES. The string can be decrypted using 
        /// DecryptStringAES(). The sharedSecret parameters must match.
        /// </summary>
        /// <param name="plainText">The text to encrypt.</param>
        /// <param name="sharedSecret">A password used to generate a key for encryption.</param>
        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            // Empty strings are rejected the same way as null, so an empty value can never be
            // encrypted.
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException("plainText");
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException("sharedSecret");

            string outStr = null;                       // Encrypted string to return
            RijndaelManaged aesAlg = null;              // RijndaelManaged object used to encrypt the data.

            try
            {
                // generate the key from the shared secret and the salt
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);

                // Create a RijndaelManaged object
                aesAlg = new RijndaelManaged();
                // RijndaelManaged defaults to a 256-bit key and a 128-bit block. That makes 32 key
                // bytes from PBKDF2 and a random 16-byte IV, created when the IV is first read.
                aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                
                // Create a encryptor to perform the stream transform.
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    // prepend the IV
                    msEncrypt.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, sizeof(int));
                    // The length prefix is written in BitConverter's machine byte order. With the
                    // default block size the header is 4 + 16 = 20 bytes before the ciphertext.
                    msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer also closes the CryptoStream, which writes the
                        // final padded block. The array must only be taken after both using blocks
                        // end.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                    }

                    // ToArray still works after the MemoryStream has been closed by the
                    // CryptoStream.
                    outStr = Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }

            // Return the encrypted bytes from the memory stream.
            return outStr;
        }

        /// <summary>
        /// Decrypt the given string. Assumes the string was encrypted using 
        /// EncryptStringAES(), using an identical sharedSecret.
        /// </summary>
        /// <param name="cipherText">The text to decrypt.</param>
        /// <param name="sharedSecret">A password used to generate a key for decryption.</param>
        public static string DecryptStringAES(string cipherText, string sharedSecret, bool debug=true)
        {
            // These failures end the process with exit code 1 instead of throwing, whatever the
            // value of debug.
            if (string.IsNullOrEmpty(cipherText))
            {
                Program.logger.WriteLineErrorWithoutExit("cipherText should not be null");
                Environment.Exit(1);
            }
            if (string.IsNullOrEmpty(sharedSecret))
            {
                Program.logger.WriteLineErrorWithoutExit("sharedSecret should not be null");
                Environment.Exit(1);
            }

            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException("cipherText");
            if (string.IsNullOrEmpty(sharedSecret))
                throw new ArgumentNullException("sharedSecret");

            // Declare the RijndaelManaged object
            // used to decrypt the data.
            RijndaelManaged aesAlg = null;

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            try
            {
                // generate the key from the shared secret and the salt
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);

                // Create the streams used for decryption.                
                byte[] bytes = null;
                try
                {
                    bytes = Convert.FromBase64String(cipherText);
                }
                catch (Exception ex)
                {
                    // Only when debug is false does malformed Base64 return an empty string
                    // instead of exiting.
                    if (debug)
                    {
                        Program.logger.WriteLineErrorWithoutExit("Failed to decrypt your input value (" + ex.Message + ")");
                        Environment.Exit(1);
                    }
                    else
                    {
                        return "";
                    }
                }

                using (MemoryStream msDecrypt = new MemoryStream(bytes))
                {
                    // Create a RijndaelManaged object
                    // with the specified key and IV.
                    aesAlg = new RijndaelManaged();
                    // The key must be derived exactly as in EncryptStringAES: same salt, same
                    // default key size.
                    aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                    // Get the initialization vector from the encrypted stream
                    aesAlg.IV = ReadByteArray(msDecrypt);
                    // Create a decrytor to perform the stream transform.
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {

                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            try
                            {
                                // A wrong password usually shows up here as a padding error on the
                                // last block.
                                plaintext = srDecrypt.ReadToEnd();
                            }
                            catch
                            {
                                if (debug)
                                {
                                    Program.logger.WriteLineErrorWithoutExit("Failed to decrypt your input value");
                                    Environment.Exit(1);
                                }
                                else
                                {
                                    return "";
                                }
                            }
                    }
                }
            }
            finally
            {
                // Clear the RijndaelManaged object.
                if (aesAlg != null)
                    aesAlg.Clear();
            }

            return plaintext;
        }

        /// <summary>
        /// Reads a 4-byte length prefix, then that many bytes, and leaves the stream at the start
        /// of the ciphertext.
        /// </summary>
        private static byte[] ReadByteArray(Stream s)
        {
            byte[] rawLength = new byte[sizeof(int)];
            if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
            {
                throw new SystemException("Stream did not contain properly formatted byte array");
            }

            byte[] buffer = null;
            try
            {
                // A negative length throws OverflowException and a huge one OutOfMemoryException.
                // Both are reported as a wrong password.
                buffer = new byte[BitConverter.ToInt32(rawLength, 0)];
            }
            catch (Exception)
            {
                Program.logger.WriteLineErrorWithoutExit("You have entered an invalid password");
                Environment.Exit(1);
            }

            // A short read means the input is truncated, and the process exits.
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                Program.logger.WriteLineErrorWithoutExit("Did not read byte array properly");
                Environment.Exit(1);
            }

            return buffer;
        }
    }
}
