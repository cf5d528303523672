// Part of the stand-in for the Chilkat .NET library: S/MIME unwrapping (Mime), handed on to System.Security.Cryptography.Pkcs and the certificate stores.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Security;

namespace Chilkat
{
    /// <summary>
    /// One MIME entity, kept as Latin-1 text so that every byte survives as it was.
    /// </summary>
    public class Mime : Component
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private readonly List<Cert> signers = new List<Cert>();
        private readonly List<Cert> encryptors = new List<Cert>();
        private string text = string.Empty;

        /// <summary>
        /// This stand-in removes the outer security layers only, which is what false asks for.
        /// </summary>
        public bool UnwrapExtras { get; set; }

        public bool LoadMimeFile(string path)
        {
            if (!Check()) return false;
            try
            {
                text = Latin1.GetString(File.ReadAllBytes(path));
                signers.Clear();
                encryptors.Clear();
                return true;
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        public bool SaveMime(string path)
        {
            if (!Check()) return false;
            try
            {
                File.WriteAllBytes(path, Latin1.GetBytes(text));
                return true;
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        public bool ContainsSignedParts()
        {
            if (!Check()) return false;
            string lower = text.ToLowerInvariant();
            // This stub searches the raw text, so these words anywhere count, even in a body or a
            // header value. Chilkat looks at the MIME parts themselves.
            return lower.Contains("multipart/signed") || lower.Contains("signed-data");
        }

        public bool ContainsEncryptedParts()
        {
            if (!Check()) return false;
            return text.ToLowerInvariant().Contains("enveloped-data");
        }

        /// <summary>
        /// Verifies signatures and decrypts (with a certificate of the user's or machine's "My"
        /// store) until the entity is neither signed nor encrypted. The outer headers other than
        /// Content-* are kept.
        /// </summary>
        public bool UnwrapSecurity()
        {
            if (!Check()) return false;
            try
            {
                string inner;
                while ((inner = UnwrapOnce(text)) != null)
                {
                    text = inner;
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail("Unwrapping failed: " + ex.Message);
            }
        }

        public Cert GetSignerCert(int index)
        {
            if (!Check()) return null;
            return Pick(signers, index);
        }

        public Cert GetEncryptCert(int index)
        {
            if (!Check()) return null;
            return Pick(encryptors, index);
        }

        private Cert Pick(List<Cert> certs, int index)
        {
            if (index < 0 || index >= certs.Count)
            {
                Fail("No certificate at index " + index);
                return null;
            }
            return certs[index];
        }

        /// <summary>
        /// The entity inside one security layer, or null when the entity has none.
        /// </summary>
        private string UnwrapOnce(string entity)
        {
            string newline = entity.Contains("\r\n") ? "\r\n" : "\n";
            int split = entity.IndexOf(newline + newline, StringComparison.Ordinal);
            string head = split < 0 ? entity : entity.Substring(0, split);
            string body = split < 0 ? string.Empty : entity.Substring(split + 2 * newline.Length);
            List<string> headers = Headers(head, newline);
            string type = headers.Find(h => h.StartsWith("content-type:", StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
            string lowerType = type.ToLowerInvariant();
            byte[] content;
            if (lowerType.Contains("multipart/signed"))
            {
                List<string> parts = Parts(body, Parameter(type, "boundary"), newline);
                SignedCms detached = new SignedCms(new ContentInfo(Latin1.GetBytes(parts[0])), true);
                detached.Decode(Convert.FromBase64String(Parts(parts[1], null, newline)[0]));
                Verify(detached);
                content = Latin1.GetBytes(parts[0]);
            }
            else if (lowerType.Contains("pkcs7-mime") && lowerType.Contains("signed-data"))
            {
                SignedCms opaque = new SignedCms();
                opaque.Decode(Convert.FromBase64String(body));
                Verify(opaque);
                content = opaque.ContentInfo.Content;
            }
            else if (lowerType.Contains("pkcs7-mime"))
            {
                EnvelopedCms enveloped = new EnvelopedCms();
                enveloped.Decode(Convert.FromBase64String(body));
                X509Certificate2 recipient = FindRecipient(enveloped);
                enveloped.Decrypt(new X509Certificate2Collection(recipient));
                encryptors.Add(new Cert(DotNetUtilities.FromX509Certificate(recipient), null));
                content = enveloped.ContentInfo.Content;
            }
            else
            {
                return null;
            }
            System.Text.StringBuilder kept = new System.Text.StringBuilder();
            foreach (string header in headers)
            {
                if (!header.StartsWith("content-", StringComparison.OrdinalIgnoreCase) && !header.StartsWith("mime-version:", StringComparison.OrdinalIgnoreCase))
                {
                    kept.Append(header + newline);
                }
            }
            return kept.ToString() + Latin1.GetString(content);
        }

        private void Verify(SignedCms cms)
        {
            cms.CheckSignature(true);
            foreach (SignerInfo signer in cms.SignerInfos)
            {
                signers.Add(new Cert(DotNetUtilities.FromX509Certificate(signer.Certificate), null));
            }
        }

        private static X509Certificate2 FindRecipient(EnvelopedCms enveloped)
        {
            foreach (StoreLocation location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                X509Store store = new X509Store(StoreName.My, location);
                store.Open(OpenFlags.ReadOnly);
                try
                {
                    foreach (RecipientInfo recipient in enveloped.RecipientInfos)
                    {
                        if (recipient.RecipientIdentifier.Value is System.Security.Cryptography.Xml.X509IssuerSerial issuerSerial)
                        {
                            foreach (X509Certificate2 certificate in store.Certificates.Find(X509FindType.FindBySerialNumber, issuerSerial.SerialNumber, false))
                            {
                                if (certificate.HasPrivateKey)
                                {
                                    return certificate;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    store.Close();
                }
            }
            throw new InvalidOperationException("no certificate with a private key for this message is in the My store.");
        }

        /// <summary>
        /// Header fields, each with its folded continuation lines.
        /// </summary>
        private static List<string> Headers(string head, string newline)
        {
            List<string> headers = new List<string>();
            foreach (string line in head.Split(new[] { newline }, StringSplitOptions.None))
            {
                if (headers.Count > 0 && (line.StartsWith(" ") || line.StartsWith("\t")))
                {
                    headers[headers.Count - 1] += newline + line;
                }
                else if (line.Length > 0)
                {
                    headers.Add(line);
                }
            }
            return headers;
        }

        private static string Parameter(string header, string name)
        {
            int at = header.IndexOf(name + "=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                throw new InvalidDataException("no " + name + " in " + header);
            }
            string value = header.Substring(at + name.Length + 1).Trim();
            return value.StartsWith("\"") ? value.Substring(1, value.IndexOf('"', 1) - 1) : value.Split(';', ' ', '\r', '\n')[0];
        }

        /// <summary>
        /// The parts of a multipart body exactly as written; with no boundary, the body of one
        /// part (the text after its headers).
        /// </summary>
        private static List<string> Parts(string body, string boundary, string newline)
        {
            List<string> parts = new List<string>();
            if (boundary == null)
            {
                int split = body.IndexOf(newline + newline, StringComparison.Ordinal);
                parts.Add(body.Substring(split + 2 * newline.Length));
                return parts;
            }
            string delimiter = "--" + boundary;
            int start = body.IndexOf(delimiter, StringComparison.Ordinal);
            while (start >= 0 && !body.Substring(start + delimiter.Length).StartsWith("--"))
            {
                int from = body.IndexOf(newline, start, StringComparison.Ordinal) + newline.Length;
                int next = body.IndexOf(newline + delimiter, from, StringComparison.Ordinal);
                if (next < 0)
                {
                    break;
                }
                parts.Add(body.Substring(from, next - from));
                start = next + newline.Length;
            }
            if (parts.Count < 2)
            {
                throw new InvalidDataException("the signed message does not have two parts.");
            }
            return parts;
        }
    }
}
