// Part of the stand-in for the Chilkat .NET library: CMS signing (Crypt2, BinData), handed on to BouncyCastle (served with SSH.NET), which also does RSASSA-PSS.
using System;
using System.IO;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;

namespace Chilkat
{
    public class Crypt2 : Component
    {
        private Cert signingCert;

        /// <summary>
        /// "rsassapss" signs with RSASSA-PSS; anything else with RSA PKCS#1 v1.5.
        /// </summary>
        public string SigningAlg { get; set; } = string.Empty;

        public string HashAlgorithm { get; set; } = "sha256";

        /// <summary>
        /// How signatures are returned as text: "base64" or "hex".
        /// </summary>
        public string EncodingMode { get; set; } = "base64";

        public bool SetSigningCert(Cert cert)
        {
            if (!Check()) return false;
            if (cert == null || cert.PrivateKey == null)
            {
                return Fail("The signing certificate has no private key.");
            }
            signingCert = cert;
            return true;
        }

        /// <summary>
        /// Returns a detached CMS signature of the data, encoded by EncodingMode; null on failure.
        /// </summary>
        public string SignBdENC(BinData data)
        {
            if (!Check()) return null;
            byte[] signature = Sign(data.Data, false);
            if (signature == null)
            {
                return null;
            }
            switch (EncodingMode.ToLowerInvariant())
            {
                case "base64":
                    return Convert.ToBase64String(signature);
                case "hex":
                    return BitConverter.ToString(signature).Replace("-", string.Empty);
                default:
                    Fail("Unknown EncodingMode: " + EncodingMode);
                    return null;
            }
        }

        /// <summary>
        /// Replaces the data with a CMS signed-data structure that holds it (an opaque signature).
        /// </summary>
        public bool OpaqueSignBd(BinData data)
        {
            if (!Check()) return false;
            byte[] signed = Sign(data.Data, true);
            if (signed == null)
            {
                return false;
            }
            data.Data = signed;
            return true;
        }

        private byte[] Sign(byte[] data, bool encapsulate)
        {
            if (signingCert == null)
            {
                Fail("No signing certificate was set.");
                return null;
            }
            try
            {
                string digest = DigestUtilities.GetObjectIdentifier(HashAlgorithm.Replace("-", string.Empty).ToUpperInvariant()).Id;
                string encryption = SigningAlg.ToLowerInvariant() == "rsassapss" ? CmsSignedGenerator.EncryptionRsaPss : CmsSignedGenerator.EncryptionRsa;
                CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
                generator.AddSigner(signingCert.PrivateKey, signingCert.Certificate, encryption, digest);
                generator.AddCertificates(Org.BouncyCastle.Utilities.Collections.CollectionUtilities.CreateStore(new[] { signingCert.Certificate }));
                return generator.Generate(new CmsProcessableByteArray(data), encapsulate).GetEncoded();
            }
            catch (Exception ex)
            {
                Fail("Signing failed: " + ex.Message);
                return null;
            }
        }
    }

    public class BinData : Component
    {
        internal byte[] Data = new byte[0];

        public bool LoadFile(string path)
        {
            if (!Check()) return false;
            try
            {
                Data = File.ReadAllBytes(path);
                return true;
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        public bool WriteFile(string path)
        {
            if (!Check()) return false;
            try
            {
                File.WriteAllBytes(path, Data);
                return true;
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }
    }
}
