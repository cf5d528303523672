/*
 * Loads XML from files or strings with external resolution turned off, reads values by XPath from
 * a shared static document, and deserializes a task file into RemoteTasks. Open fills the static
 * doc that GetValue reads, so Open has to succeed before GetValue can return data.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Evteno;

namespace Tools
{
    class XMLTools
    {
        /// <summary>
        /// Shared by Open and GetValue; it starts as an empty document, so GetValue returns ""
        /// until Open has loaded a file.
        /// </summary>
        public static XmlDocument doc = new XmlDocument();

        /// <summary>
        /// Picks the first node that matches xmlPath in doc and returns its inner text or the value
        /// of the named attribute. Attribute names are compared case-insensitively and the last
        /// match wins. For example, with an empty doc or a path that matches nothing, the null node
        /// throws, the exception is swallowed, and "" is returned.
        /// </summary>
        public static string GetValue(string xmlPath, string attributeName = "")
        {
            XmlNode node;
            string returnStr = "";
            if (!string.IsNullOrEmpty(xmlPath))
            {
                try
                {
                    node = doc.SelectSingleNode(xmlPath);
                    if (!string.IsNullOrEmpty(attributeName))
                    {
                        foreach (var attribute in node.Attributes)
                        {
                            if (((XmlAttribute)attribute).Name.ToLower() ==
                                attributeName.ToLower())
                            {
                                returnStr = ((XmlAttribute)attribute).Value;
                            }
                        }
                    }
                    else
                    {
                        returnStr = node.InnerText;
                    }
                }
                catch (Exception) { }
            }
            return returnStr;
        }

        public static XmlDocument OpenXml(string xmlFile)
        {
            if (string.IsNullOrEmpty(xmlFile))
                return null;

            XmlDocument xml = new XmlDocument();
            // A null XmlResolver stops the loader from fetching external DTDs or entities that the
            // file references.
            xml.XmlResolver = null;
            try
            {
                // A load failure is swallowed, so the caller gets an empty XmlDocument; null only
                // means xmlFile was empty.
                xml.Load(xmlFile);
            }
            catch (Exception) { }
            return xml;
        }

        public static XmlDocument OpenXmlContent(string xmlContent)
        {
            if (string.IsNullOrEmpty(xmlContent))
                return null;

            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            try
            {
                xml.InnerXml = xmlContent;
            }
            catch (Exception) { }
            return xml;
        }

        /// <summary>
        /// Returns true when doc is null or its content was removed, and false only if one of these
        /// calls throws.
        /// </summary>
        public static bool Close(XmlDocument doc)
        {
            try
            {
                if (doc != null) {
                    doc.RemoveAll();
                    doc.CloneNode(true);
                    doc.Clone();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static bool Open(string xmlFile)
        {
            try
            {
                // doc is replaced before Load, so after a failed Open it is a new empty document
                // and not the previous one.
                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(xmlFile);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the deserialized RemoteTasks, or null if reading or deserializing fails; in that
        /// case the exception message is logged.
        /// </summary>
        public static RemoteTasks LoadTasks(string xmlFileName)
        {
            Program.logger.WriteInfo("Detecting " + xmlFileName + " file..");
            RemoteTasks collCon = null;
            Stream stream = new MemoryStream();
            String wholeString = string.Empty;
            String buffer = string.Empty;

            // A missing file calls Methods.UsageScreen, and the code below runs only if that call
            // returns.
            if (!File.Exists(xmlFileName))
            {
                Program.logger.WriteLineRed("Not Exist!", false);
                Methods.UsageScreen();
            }

            if (!string.IsNullOrEmpty(xmlFileName))
            {
                try
                {
                    using (FileStream fs = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read))
                    {
                        using (StreamReader sr = new StreamReader(fs))
                        {
                            while (!sr.EndOfStream)
                            {
                                buffer = sr.ReadLine();
                                // ReadLine drops line breaks and none are added back, so the lines
                                // are joined end to end.
                                wholeString = wholeString + Misc.FixXmlWithAmpersand(buffer);
                            }
                        }
                    }

                    stream = Misc.ToStream(wholeString);
                    // The serializer reads the joined text, so the element names in the file must
                    // match what RemoteTasks expects.
                    XmlSerializer serializer = new XmlSerializer(typeof(RemoteTasks));
                    collCon = (RemoteTasks)serializer.Deserialize(stream);
                    stream.Close();
                }
                catch (Exception ex)
                {
                    Program.logger.WriteLineRed("Failed!", false);
                    Program.logger.WriteLineError(ex.Message, 1);
                }
            }
            else
            {
                Program.logger.WriteLineError("xmlFileName should not be empty", 1);
            }
            Program.logger.WriteLineGreen("Loaded!", false);
            return collCon;
        }
    }
}
