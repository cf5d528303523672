/*
 * Wraps Chilkat components to do three jobs: sign a binary file with RSASSA-PSS using a PFX
 * certificate, remove the encryption and signature layers from a MIME file, and add an enveloping
 * XML digital signature with a PEM private key. The Chilkat objects are public static fields
 * shared by all three methods. The signing methods recreate crypt and DecryptMIME recreates mime
 * on each call, while bounce and http persist between calls. Each method checks its input files,
 * unlocks the components it needs with codes held on Program, and then runs a fixed sequence of
 * library calls. Every failure the code checks ends the process with exit code 1; the debug flag
 * only decides whether the error is logged first.
 */
using Chilkat;

namespace Evteno
{
    class DigitalSignatureTools
    {
        /// <summary>
        /// Because these are public and static, state set on them by one call stays there for the
        /// next; a method that needs a fresh object reassigns the field when it starts.
        /// </summary>
        public static Mime mime = new Mime();
        public static Crypt2 crypt = new Crypt2();
        public static Http http = new Http();
        public static Bounce bounce = new Bounce();
        /// <summary>
        /// Signs binFile with the first certificate in the PFX. The signed file goes into
        /// targetPath under the same file name, or replaces binFile itself when targetPath is
        /// empty.
        /// </summary>
        static public void SignBinaryDataRSASSAPSS(string pfxFile, string pfxPassword, string binFile, string targetPath, bool debug = true)
        {
            bool success = false;
            string errMsg = string.Empty;
            crypt = new Chilkat.Crypt2();
            // success is still false here, so the inner test is always true and a missing or
            // unnamed file always exits.
            if (string.IsNullOrEmpty(pfxFile) || !System.IO.File.Exists(pfxFile))
            {
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: ", false);
                        Program.logger.WriteLineError("Pfx (.pfx/.pem) file doesn't exist (" + pfxFile + ")", 1);
                    }
                    System.Environment.Exit(1);
                }
            }

            if (string.IsNullOrEmpty(binFile) || !System.IO.File.Exists(binFile))
            {
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: ", false);
                        Program.logger.WriteLineError("Binary (.js/.exe) file doesn't exist (" + binFile + ")", 1);
                    }
                    System.Environment.Exit(1);
                }
            }

            // Crypt2 has to be unlocked before any signing call. On failure, and in each later
            // branch that uses the same call, LastErrorText is passed to
            // Tools.Misc.GetValueFromString with the "ExpireMsg=" and "IncludeVerboseLog="
            // markers, and that result is what gets logged.
            success = crypt.UnlockComponent(Program.chikatCryptUnlockComponent);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(crypt.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            // Load the certificate and private key from a PFX file.
            Pfx pfx = new Pfx();
            // pfxPassword opens the PFX, so a wrong password or an unreadable file fails at this
            // step.
            success = pfx.LoadPfxFile(pfxFile, pfxPassword);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(pfx.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            // Only the certificate at index 0 is used, so in a PFX with several certificates the
            // first one signs. GetCert reports failure through LastMethodSuccess instead of a bool
            // return, which is why that property is checked.
            Cert cert = pfx.GetCert(0);
            if (!pfx.LastMethodSuccess)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(pfx.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            // Sign against the specified certificate.
            crypt.SetSigningCert(cert);

            // Use RSASSA-PSS
            crypt.SigningAlg = "rsassapss";

            // SHA-512 is the hash used inside the PSS signature, and Base64 is the encoding of the
            // string that SignBdENC returns.
            crypt.HashAlgorithm = "sha512";
            crypt.EncodingMode = "Base64";

            BinData bindata = new BinData();
            // The whole binary is read into bindata, and the same object later holds the signed
            // output that is written back.
            success = bindata.LoadFile(binFile);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = "BinData is empty";
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            // Sign some binary data contained in the "bindata" object.
            string sigStr = crypt.SignBdENC(bindata);

            //The signature string can be used as a detached signature for other applications to verify. 
            //However, Chilkat also allows the signature to be embedded within the bindata object itself.
            success = crypt.OpaqueSignBd(bindata);
            // OpaqueSignBd replaces the content of bindata, so the file written below is the
            // signed form rather than the original bytes.
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(crypt.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }
            // Example: targetPath "out" with binFile "C:\app\tool.exe" gives "out\tool.exe",
            // because the directory part of binFile is dropped.
            if (!string.IsNullOrEmpty(targetPath))
            {
                success = bindata.WriteFile(System.IO.Path.Combine(targetPath, System.IO.Path.GetFileName(binFile)));
            }
            else
            {
                // When targetPath is null or empty, the concatenation yields binFile unchanged, so
                // the signed output overwrites the input file.
                success = bindata.WriteFile(targetPath + binFile);
            }
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = "Signed file could not be written";
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }
        }

        /// <summary>
        /// Loads mimeFile, removes its security layers with UnwrapSecurity, and logs the subject CN
        /// of the first signer and encryption certificates. The result is saved to exampleOUT.mime.
        /// </summary>
        static public void DecryptMIME(string mimeFile, bool debug = true)
        {
            bool success = false;
            string errMsg = string.Empty;
            // The output name is relative and fixed, so every call writes to the same file in the
            // current working directory and replaces any earlier result.
            string fileName = "exampleOUT.mime";
            mime = new Chilkat.Mime();

            if (string.IsNullOrEmpty(mimeFile) || !System.IO.File.Exists(mimeFile))
            {
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: ", false);
                        Program.logger.WriteLineError("MIME file doesn't exist (" + mimeFile + ")", 1);
                    }
                    System.Environment.Exit(1);
                }
            }

            // Unlock the first component we need:
            success = mime.UnlockComponent(Program.chikatMimeUnlockComponent);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(mime.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            try
            {
                Chilkat.Cert signer = null;
                Chilkat.Cert encryptor = null;

                mime.UnwrapExtras = false;

                success = mime.LoadMimeFile(mimeFile);
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: ", false);
                        errMsg = Tools.Misc.GetValueFromString(mime.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                        Program.logger.WriteLineError(errMsg, 1);
                    }
                    mime.UnwrapExtras = false;
                    System.Environment.Exit(1);
                }

                // Both flags are read before UnwrapSecurity, because unwrapping removes the
                // encrypted and signed layers and a check made afterwards would no longer find
                // them.
                bool encrypted = mime.ContainsEncryptedParts();
                bool signed = mime.ContainsSignedParts();

                // Decryption and signature handling both happen in this one call, so a failure in
                // either ends the process here.
                success = mime.UnwrapSecurity();
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: ", false);
                        errMsg = Tools.Misc.GetValueFromString(mime.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                        Program.logger.WriteLineError(errMsg, 1);
                    }
                    mime.UnwrapExtras = false;
                    System.Environment.Exit(1);
                }

                // Examine the encryption and signing certificates.
                if (signed)
                {
                    signer = null;
                    // Only index 0 is examined, so a message with several signers reports just the
                    // first; a null certificate is skipped without any message.
                    signer = mime.GetSignerCert(0);
                    if (signer != null)
                    {
                        Program.logger.WriteLineGreen("Signer cert: ", false);
                        Program.logger.WriteLineInfo("Signing cert: " + signer.SubjectCN);
                    }
                }

                if (encrypted)
                {
                    encryptor = null;
                    // As with the signer, only the first encryption certificate is reported.
                    encryptor = mime.GetEncryptCert(0);
                    if (encryptor != null)
                    {
                        Program.logger.WriteLineGreen("Encryptor cert: ", false);
                        Program.logger.WriteLineInfo("Encryption cert: " + encryptor.SubjectCN);
                    }
                }

                Program.logger.WriteLineInfo("Saving new unwrapped MIME to " + fileName);
                // SaveMime writes the unwrapped MIME, which no longer has the encrypted or signed
                // parts that were found above.
                success = mime.SaveMime(fileName);
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: ", false);
                        errMsg = Tools.Misc.GetValueFromString(mime.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                        Program.logger.WriteLineError(errMsg, 1);
                    }
                    System.Environment.Exit(1);
                }
            }
            catch (System.Exception)
            {
                // Any exception thrown by the library calls in the try block ends the process with
                // code 1, and the exception itself is never logged.
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(mime.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                }
                System.Environment.Exit(1);
            }

            if (!string.IsNullOrEmpty(errMsg))
            {
                Program.logger.WriteLineError(errMsg, 1);
            }
        }

        /// <summary>
        /// Creates an enveloping XML digital signature with the RSA private key read from pemFile,
        /// over the XML read from xmlFile, and writes the signed XML back to xmlFile.
        /// </summary>
        public static void SignXMLRSAKey(string pemFile, string xmlFile, bool debug = true)
        {
            bool success = false;
            string errMsg = string.Empty;
            crypt = new Chilkat.Crypt2();
            if (string.IsNullOrEmpty(pemFile) || !System.IO.File.Exists(pemFile))
            {
                if (!success)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Error: ", false);
                        Program.logger.WriteLineError("Pem file doesn't exist (" + pemFile + ")", 1);
                    }
                    System.Environment.Exit(1);
                }
            }

            success = crypt.UnlockComponent(Program.chikatCryptUnlockComponent);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(crypt.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            // The Bounce and Http components are unlocked here as well; each follows the same
            // pattern of logging the error and then exiting.
            success = bounce.UnlockComponent(Program.chikatBounceUnlockComponent);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(bounce.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            success = crypt.UnlockComponent(Program.chikatCryptUnlockComponent);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(crypt.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            success = http.UnlockComponent(Program.chikatHTMLUnlockComponent);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(http.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            http = new Http();
            
            Chilkat.StringBuilder sbXmlDSigKey = new Chilkat.StringBuilder();
            // The document to sign is read from xmlFile into a Chilkat StringBuilder.
            success = sbXmlDSigKey.LoadFile(xmlFile, "utf-8");
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = "XML file could not be loaded (" + xmlFile + ")";
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            // Load a RSA private key into "privKey"
            PrivateKey privKey = new PrivateKey();
            // pemFile was only checked for existence earlier; loading fails here if it does not
            // contain a private key the library can read.
            success = privKey.LoadPemFile(pemFile);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(privKey.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            // ------------------------------
            // Sign the same-doc reference

            XmlDSigGen dsigGen = new XmlDSigGen();
            // To create an enveloping signature, do this:
            dsigGen.SigLocation = "Object";

            // The reference digest uses SHA-256. The empty arguments leave canonicalization, prefix
            // list and reference type at the library defaults.
            dsigGen.AddSameDocRef("refToWholeDoc", "sha256", "", "", "");
            dsigGen.SetPrivateKey(privKey);

            // With SigLocation "Object", the original document is placed inside the Signature
            // element, and the builder's text is replaced with that signed XML.
            success = dsigGen.CreateXmlDSigSb(sbXmlDSigKey);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = Tools.Misc.GetValueFromString(dsigGen.LastErrorText, "ExpireMsg=", "IncludeVerboseLog=", true);
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }

            // The false argument writes no byte-order mark. xmlFile is overwritten, so the
            // unsigned original is not kept.
            success = sbXmlDSigKey.WriteFile(xmlFile, "utf-8", false);
            if (!success)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("Error: ", false);
                    errMsg = "Signed XML could not be written (" + xmlFile + ")";
                    Program.logger.WriteLineError(errMsg, 1);
                }
                System.Environment.Exit(1);
            }
        }
    }
}
