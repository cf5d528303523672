// Part of the stand-in for the Chilkat .NET library: enveloping XML signatures (XmlDSigGen, StringBuilder), handed on to System.Security.Cryptography.Xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace Chilkat
{
    public class XmlDSigGen : Component
    {
        private readonly List<Reference> references = new List<Reference>();
        private string objectId;
        private PrivateKey key;

        /// <summary>
        /// "Object" makes an enveloping signature: the signed document goes inside the Signature.
        /// </summary>
        public string SigLocation { get; set; } = string.Empty;

        /// <summary>
        /// Adds a reference to the element with the given Id; in an enveloping signature the first
        /// id names the Object that holds the document. Empty arguments keep the defaults
        /// (inclusive C14N, no type).
        /// </summary>
        public bool AddSameDocRef(string id, string digestAlgorithm, string canonMethod, string prefixList, string refType)
        {
            if (!Check()) return false;
            Reference reference = new Reference("#" + id);
            switch (digestAlgorithm.ToLowerInvariant())
            {
                case "sha1": reference.DigestMethod = SignedXml.XmlDsigSHA1Url; break;
                case "sha256": reference.DigestMethod = SignedXml.XmlDsigSHA256Url; break;
                case "sha384": reference.DigestMethod = SignedXml.XmlDsigSHA384Url; break;
                case "sha512": reference.DigestMethod = SignedXml.XmlDsigSHA512Url; break;
                default: return Fail("Unknown digest algorithm: " + digestAlgorithm);
            }
            if (canonMethod.ToUpperInvariant() == "EXCL_C14N")
            {
                reference.AddTransform(new XmlDsigExcC14NTransform(prefixList));
            }
            if (!string.IsNullOrEmpty(refType))
            {
                reference.Type = refType;
            }
            objectId = objectId ?? id;
            references.Add(reference);
            return true;
        }

        public bool SetPrivateKey(PrivateKey privateKey)
        {
            if (!Check()) return false;
            if (!(privateKey?.Key is RsaPrivateCrtKeyParameters))
            {
                return Fail("An RSA private key is needed.");
            }
            key = privateKey;
            return true;
        }

        /// <summary>
        /// Signs the XML in sb and replaces it with the Signature element that holds it.
        /// </summary>
        public bool CreateXmlDSigSb(StringBuilder sb)
        {
            if (!Check()) return false;
            if (SigLocation != "Object")
            {
                return Fail("Only enveloping signatures (SigLocation \"Object\") are made.");
            }
            if (key == null || references.Count == 0)
            {
                return Fail("A private key and a reference are needed before signing.");
            }
            try
            {
                XmlDocument document = new XmlDocument { PreserveWhitespace = true };
                document.LoadXml(sb.Text);
                RSA rsa = RSA.Create();
                rsa.ImportParameters(DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)key.Key));
                SignedXml signedXml = new SignedXml { SigningKey = rsa };
                signedXml.AddObject(new DataObject { Id = objectId, Data = document.SelectNodes("/*") });
                references.ForEach(signedXml.AddReference);
                signedXml.ComputeSignature();
                sb.Text = signedXml.GetXml().OuterXml;
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Signing failed: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// A text buffer that other classes fill or replace.
    /// </summary>
    public class StringBuilder : Component
    {
        internal string Text = string.Empty;

        /// <summary>
        /// Replaces the text with the file's contents, read in the given charset.
        /// </summary>
        public bool LoadFile(string path, string charset)
        {
            if (!Check()) return false;
            try
            {
                Text = System.IO.File.ReadAllText(path, System.Text.Encoding.GetEncoding(charset));
                return true;
            }
            catch (Exception ex)
            {
                return Fail("LoadFile " + path + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the text to the file in the given charset, with its byte order mark only when
        /// emitBom is set.
        /// </summary>
        public bool WriteFile(string path, string charset, bool emitBom)
        {
            if (!Check()) return false;
            try
            {
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(charset);
                byte[] bom = emitBom ? encoding.GetPreamble() : new byte[0];
                System.IO.File.WriteAllBytes(path, bom.Concat(encoding.GetBytes(Text)).ToArray());
                return true;
            }
            catch (Exception ex)
            {
                return Fail("WriteFile " + path + ": " + ex.Message);
            }
        }
    }
}
