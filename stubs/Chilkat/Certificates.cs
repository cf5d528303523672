// Part of the stand-in for the Chilkat .NET library: certificates and keys (Pfx, Cert, PrivateKey), handed on to BouncyCastle (served with SSH.NET).
using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace Chilkat
{
    public class Pfx : Component
    {
        private readonly List<Cert> certs = new List<Cert>();

        /// <summary>
        /// Reads every certificate of a PKCS#12 file; those with a private key come first.
        /// </summary>
        public bool LoadPfxFile(string path, string password)
        {
            if (!Check()) return false;
            try
            {
                Pkcs12Store store = new Pkcs12StoreBuilder().Build();
                using (FileStream input = File.OpenRead(path))
                {
                    store.Load(input, (password ?? string.Empty).ToCharArray());
                }
                certs.Clear();
                foreach (string alias in store.Aliases)
                {
                    if (store.IsKeyEntry(alias))
                    {
                        certs.Add(new Cert(store.GetCertificate(alias).Certificate, store.GetKey(alias).Key));
                    }
                }
                foreach (string alias in store.Aliases)
                {
                    X509Certificate certificate = store.GetCertificate(alias)?.Certificate;
                    if (certificate != null && !certs.Exists(c => c.Certificate.Equals(certificate)))
                    {
                        certs.Add(new Cert(certificate, null));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Cannot load " + path + ": " + ex.Message);
            }
        }

        public Cert GetCert(int index)
        {
            if (!Check()) return null;
            if (index < 0 || index >= certs.Count)
            {
                Fail("No certificate at index " + index);
                return null;
            }
            return certs[index];
        }
    }

    public class Cert : Component
    {
        internal readonly X509Certificate Certificate;
        internal readonly AsymmetricKeyParameter PrivateKey;

        internal Cert(X509Certificate certificate, AsymmetricKeyParameter privateKey)
        {
            Certificate = certificate;
            PrivateKey = privateKey;
        }

        public string SubjectCN
        {
            get
            {
                if (!Check()) return null;
                IList<string> names = Certificate.SubjectDN.GetValueList(X509Name.CN);
                return names.Count > 0 ? names[0] : string.Empty;
            }
        }
    }

    public class PrivateKey : Component
    {
        internal AsymmetricKeyParameter Key;

        /// <summary>
        /// Reads an unencrypted PEM private key (PKCS#1 or PKCS#8).
        /// </summary>
        public bool LoadPemFile(string path)
        {
            if (!Check()) return false;
            try
            {
                using (StreamReader reader = File.OpenText(path))
                {
                    object read = new PemReader(reader).ReadObject();
                    Key = read is AsymmetricCipherKeyPair pair ? pair.Private : read as AsymmetricKeyParameter;
                }
                if (Key == null || !Key.IsPrivate)
                {
                    Key = null;
                    return Fail("No private key found in " + path);
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Cannot load " + path + ": " + ex.Message);
            }
        }
    }
}
