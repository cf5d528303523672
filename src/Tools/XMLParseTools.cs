using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using System.Linq;

namespace Tools
{
    class XMLParseTools
    {
        #region Local Variables

        /// <summary>
        /// Set when ReplaceValueByTag meets an opening tag whose element does not close on that
        /// line, and cleared at a closing tag, so lines between them count as old element content.
        /// Being static, it is shared by every caller and keeps its value from one call, and one
        /// file pass, to the next.
        /// </summary>
        static bool openTag = false;

        #endregion

        #region Shared Methods

        /// <summary>
        /// Returns the lines even when the XML check fails, so callers must test errorMessage, not
        /// the list; errorMessage is reset on entry, so an empty value afterwards means success.
        /// </summary>
        public static List<string> Read(string xmlFile, ref string errorMessage)
        {
            List<string> lines = new List<string>();
            string line = string.Empty;
            string xmlCheck = string.Empty;
            errorMessage = string.Empty;
            string fileContent = string.Empty;

            // Downloaded content is split into lines and returned at once, without the XML parse
            // check; if the download comes back empty, control falls through to the local-file
            // checks with the same string.
            if(xmlFile.StartsWith("http://"))
            {
                fileContent = Misc.ReadTextFromWeb(xmlFile, "", "", ref errorMessage, "", null);

                if(!string.IsNullOrEmpty(fileContent))
                {
                    System.IO.StringReader textReader = new System.IO.StringReader(fileContent);

                    while ((line = textReader.ReadLine()) != null)
                    {
                        lines.Add(line);
                        xmlCheck = xmlCheck + line + Environment.NewLine;
                    }
                    return lines;
                }
            }

            if (string.IsNullOrEmpty(xmlFile))
            {
                errorMessage = "XML parser requires file name";
                return lines;
            }
            
            if (!File.Exists(xmlFile))
            {
                errorMessage = "XML file " + xmlFile + " does not exist";
                return lines;
            }

            using (System.IO.StreamReader sr = new System.IO.StreamReader(xmlFile))
            {
                while ((line = sr.ReadLine()) != null)
                {
                    lines.Add(line);
                    xmlCheck = xmlCheck + line + Environment.NewLine;
                }
            }

            // The text is parsed only to prove it is well-formed and the document is then
            // discarded; with XmlResolver null, no external DTDs or entities are fetched while
            // loading.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlCheck);
            }
            catch(Exception ex)
            {
                errorMessage = "Failed to load XML from file name " + xmlFile + ". Detail: " + ex.Message;
            }

            return lines;
        }

        /// <summary>
        /// Works on a single line: the trimmed line must start with the exact opening tag, and the
        /// value is what remains after removing that tag, the closing tag and any '/&gt;'. For '
        /// &lt;name&gt;vm1&lt;/name&gt;' it returns 'vm1'; for '&lt;name&gt;&lt;/name&gt;' or a
        /// line not led by '&lt;name&gt;' it returns empty and sets errorMessage, which a success
        /// leaves unchanged.
        /// </summary>
        public static string GetValueByTag(string line, string tag, ref string errorMessage)
        {
            string result = string.Empty;

            if (string.IsNullOrEmpty(line))
            {
                errorMessage = "XMLParseTools::GetValueByTag -> Text is required";
                return "";
            }

            if (string.IsNullOrEmpty(tag))
            {
                errorMessage = "XMLParseTools::GetValueByTag -> Tag is required";
                return "";
            }

            if (line.TrimStart().StartsWith("<" + tag + ">"))
            {
                result = line.Trim().Replace("<" + tag + ">", "");
                result = result.Replace("</" + tag + ">", "");
                result = result.Replace("/>", "");
            }
            if (string.IsNullOrEmpty(result))
            {
                errorMessage = "The text '" + tag + "' can't be found";
            }
            return result;
        }

        /// <summary>
        /// Removes each element whose opening line starts with '&lt;' plus tagParent, from that
        /// line through its closing line; with remark true it keeps the lines and wraps them in
        /// '&lt;!--' and '--&gt;' lines. Matching is by prefix, so 'vm' also matches a line
        /// starting '&lt;vmList'. An empty tagParent never sets isFound, so the method returns
        /// false.
        /// </summary>
        public static bool DeleteValueByTag(string fileName, string tagParent, bool remark, bool overwrite, ref string errorMessage)
        {
            bool isMultiTag = false;
            List<string> lines = Read(fileName, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            List<String> newLines = new List<string>();
            string newLine = string.Empty;

            bool isFound = false;
            bool isClosingFound = false;

            // isMultiTag means copy the current line to the output; it starts true only when a
            // parent tag is given.
            if (string.IsNullOrEmpty(tagParent))
            {
                isClosingFound = true;
                isMultiTag = false;
            }
            else
            {
                isClosingFound = false;
                isMultiTag = true;
            }

            foreach (string line in lines)
            {
                // In delete mode copying stops before the opening line is added, so that line is
                // dropped; in remark mode the comment marker goes in just before it.
                if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("<" + tagParent))
                {
                    isClosingFound = false;
                    isFound = true;
                    if (remark)
                    {
                        newLines.Add("<!--");
                    }
                    else
                    {
                        isMultiTag = false;
                    }
                }

                if (isMultiTag)
                {
                    newLines.Add(line);
                }

                // Checked after the copy step, so in delete mode the closing line is also skipped
                // and copying resumes with the next line, while in remark mode '-->' follows the
                // closing line.
                if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("</" + tagParent))
                {
                    isClosingFound = true;
                    if (remark)
                    {
                        newLines.Add("-->");
                    }
                    else
                    {
                        isMultiTag = true;
                    }
                }
            }
            if (!isFound)
            {
                errorMessage = "Parent tag not found";
                return false;
            }
            if (!isClosingFound)
            {
                errorMessage = "Closing parent tag not found";
                return false;
            }

            errorMessage = string.Empty;
            // The file is deleted and written again from newLines; a local file that Read just
            // loaded will normally still exist, so without overwrite the method returns false and
            // writes nothing.
            if (newLines.Count > 0)
            {
                try
                {
                    if (File.Exists(fileName))
                    {
                        if (overwrite)
                        {
                            File.Delete(fileName);
                        }
                        else
                        {
                            errorMessage = "File " + fileName + " already exists";
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    return false;
                }

                try
                {
                    using (System.IO.StreamWriter filewriter = new System.IO.StreamWriter(fileName))
                    {
                        foreach (string line in newLines)
                        {
                            filewriter.WriteLine(line);
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// An empty return with no error means the line is old content to drop, and an empty return
        /// with errorMessage set means the line stays as it was; SetValueByTag depends on that
        /// difference. This method only ever sets errorMessage and never clears it.
        /// </summary>
        public static string ReplaceValueByTag(string line, string tag, string newValue, ref string errorMessage)
        {
            string oldValue = string.Empty;
            string result = string.Empty;

            if (string.IsNullOrEmpty(line))
            {
                errorMessage = "XMLParseTools::ReplaceValueByTag -> Text is required";
                return "";
            }

            if (string.IsNullOrEmpty(tag))
            {
                errorMessage = "XMLParseTools::ReplaceValueByTag -> Tag is required";
                return "";
            }

            // oldValue is still empty at the condition below, and every string contains the empty
            // string, so openTag is set on every opening-tag line and cleared again if the element
            // closes on that same line.
            if (line.TrimStart().StartsWith("<" + tag + ">"))
            {
                if (line.Contains(oldValue))
                openTag = true;

                oldValue = line.Trim().Replace("<" + tag + ">", "");
                if (oldValue.Contains("</"))
                {
                    oldValue = oldValue.Replace("</" + tag + ">", "");
                    openTag = false;
                }
                if (!string.IsNullOrEmpty(oldValue))
                {
                    result = line.Replace(oldValue, newValue);
                }
                else if (openTag)
                {
                    // The opening tag stands alone: the new value follows it on its line.
                    result = line + newValue;
                }
            }
            else if (line.TrimEnd().EndsWith("</" + tag + ">"))
            {
                // Closing line of a multi-line element: for 'old</ip>' the text 'old' is stripped,
                // leaving '</ip>' after the line that received the new value; a bare '</ip>'
                // leaves nothing to strip, so it returns empty with an error and is kept as it
                // was.
                openTag = false;
                oldValue = line.Trim().Replace("<" + tag + " ", "");
                oldValue = oldValue.Replace("</" + tag + ">", "");
                oldValue = oldValue.Replace("/>", "");
                if (!string.IsNullOrEmpty(oldValue))
                {
                    result = result + line.TrimStart().Replace(oldValue, "");
                }
            }
            // Lines between an opening and closing tag match neither branch, but openTag is still
            // true from the opening line, so they return empty without an error.
            if (string.IsNullOrEmpty(result) && openTag == false)
            {
                errorMessage = "The text '" + tag + "' can't be found";
            }
            
            return result;
        }

        /// <summary>
        /// Replaces every occurrence of oldValue, but only when the trimmed line starts with the
        /// exact opening tag: '&lt;port&gt;80&lt;/port&gt;' with oldValue '80' and newValue '8080'
        /// gives '&lt;port&gt;8080&lt;/port&gt;'. An empty return with errorMessage set means the
        /// tag did not lead the line.
        /// </summary>
        public static string ValueReplacer(string line, string tag, string oldValue, string newValue, ref string errorMessage)
        {
            string result = string.Empty;

            if (string.IsNullOrEmpty(line))
            {
                errorMessage = "XMLParseTools::ValueReplacer > Line is empty";
                return "";
            }

            if (string.IsNullOrEmpty(tag))
            {
                errorMessage = "XMLParseTools::ValueReplacer > tag is empty";
                return "";
            }

            if (string.IsNullOrEmpty(oldValue))
            {
                errorMessage = "XMLParseTools::ValueReplacer > oldValue is empty";
                return "";
            }

            if (line.TrimStart().StartsWith("<" + tag + ">"))
            {
                result = line.Replace(oldValue, newValue);
            }
            if (string.IsNullOrEmpty(result))
            {
                errorMessage = "The text '" + tag + "' can't be found";
            }
            return result;
        }

        /// <summary>
        /// Returns null when Read reports an error; otherwise it returns one entry per line of each
        /// tag element, searched only within parent elements when tagParent is given. Each entry
        /// has the opening and closing tags removed and is trimmed, so the lines '&lt;disk&gt;', '
        /// a', '&lt;/disk&gt;' give '', 'a', '' and '&lt;disk&gt;a&lt;/disk&gt;' gives 'a'.
        /// </summary>
        public static List<string> ReadValueByTag(string fileName, string tag, string tagParent, ref string errorMessage)
        {
            List<string> lines = Read(fileName, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return null;
            }

            List<String> newLines = new List<string>();
            string newLine = string.Empty;
            bool isParentFound = false;
            bool isFound = false;
            List<string> children = new List<string>();
            string subChild = string.Empty;

            if (string.IsNullOrEmpty(tagParent))
            {
                isParentFound = true;
            }
            else
            {
                isParentFound = false;
            }

            foreach (string line in lines)
            {
                if (string.IsNullOrEmpty(tagParent))
                {
                    isParentFound = true;
                }

                if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("<" + tagParent))
                {
                    isParentFound = true;
                }

                if (isParentFound)
                {
                    // This is a prefix match, so a longer tag name with the same start also begins
                    // capture, and its line is kept with its own tags in place.
                    if (line.TrimStart().StartsWith("<" + tag))
                    {
                        isFound = true;
                    }
                    if (isFound)
                    {
                        children.Add(line.Replace("<" + tag + ">", "").Replace("</" + tag + ">", "").Trim());
                    }
                    // Capture ends only after the line holding the closing tag has been added, so
                    // that line contributes an entry too.
                    if (isFound && line.Contains("</" + tag))
                    {
                        isFound = false;
                    }
                }

                if (isParentFound)
                {
                    if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("</" + tagParent))
                    {
                        isParentFound = false;
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Rewrites the value of each tag element inside the parent scope, or in the whole file
        /// when tagParent is empty. Each scoped line goes through ReplaceValueByTag and is changed,
        /// dropped or kept by what comes back. Returns false if the last parent opens without
        /// closing, if no line was handled, or if the file cannot be rewritten.
        /// </summary>
        public static bool SetValueByTag(string fileName, string tag, string tagValue, string tagParent, bool overwrite, ref string errorMessage)
        {
            List<string> lines = Read(fileName, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            List<String> newLines = new List<string>();
            string newLine = string.Empty;

            bool isValueSet = false;
            bool isParentFound = false;
            bool isClosingFound = false;

            // isClosingFound starts true in both cases and is false only between a parent's
            // opening and closing lines, so a tagParent that never appears ends in 'The tag does
            // not exist' instead.
            if (string.IsNullOrEmpty(tagParent))
            {
                isParentFound = true;
                isClosingFound = true;
            }
            else
            {
                isParentFound = false;
                isClosingFound = true;
            }

            foreach (string line in lines)
            {
                if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("<" + tagParent))
                {
                    isClosingFound = false;
                    isParentFound = true;
                }

                if (isParentFound)
                {
                    // Cleared before each call because ReplaceValueByTag only sets the message,
                    // and an empty message is what marks a handled line.
                    errorMessage = string.Empty;
                    newLine = ReplaceValueByTag(line, tag, tagValue, ref errorMessage);
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        // An empty line back is old content inside the element, which the new
                        // value replaces.
                        if (!string.IsNullOrEmpty(newLine))
                        {
                            newLines.Add(newLine);
                        }
                        isValueSet = true;
                    }
                    else
                    {
                        newLines.Add(line);
                    }
                    // Tested after the line is processed, so the closing parent line itself also
                    // passes through ReplaceValueByTag.
                    if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("</" + tagParent))
                    {
                        isClosingFound = true;
                        isParentFound = false;
                    }
                }
                else
                {
                    newLines.Add(line);
                }
            }

            if (!isClosingFound)
            {
                errorMessage = "Cannot find closing tag";
                return false;
            }

            if (!isValueSet)
            {
                errorMessage = "The tag does not exist";
                return false;
            }

            if (newLines.Count > 0)
            {
                try
                {
                    if (File.Exists(fileName))
                    {
                        if (overwrite)
                        {
                            File.Delete(fileName);
                        }
                        else
                        {
                            errorMessage = "File " + fileName + " already exists";
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    return false;
                }

                try
                {
                    using (System.IO.StreamWriter filewriter = new System.IO.StreamWriter(fileName))
                    {
                        foreach (string line in newLines)
                        {
                            filewriter.WriteLine(line);
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a new '&lt;tag&gt;tagValue&lt;/tag&gt;' line directly after each line starting with
        /// '&lt;' plus tagParent, or once after the first line of the file when tagParent is empty.
        /// For parent 'vm', tag 'name' and value 'x', '&lt;vm&gt;' is followed by
        /// '&lt;name&gt;x&lt;/name&gt;'. The value is inserted as given, without indentation.
        /// </summary>
        public static bool InsertValueByTag(string fileName, string tag, string tagValue, string tagParent, bool overwrite, ref string errorMessage)
        {
            List<string> lines = Read(fileName, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            List<String> newLines = new List<string>();
            string newLine = string.Empty;

            bool isValueSet = false;
            bool isParentFound = false;
            bool isClosingFound = false;

            if (string.IsNullOrEmpty(tagParent))
            {
                isParentFound = true;
                isClosingFound = true;
            }
            else
            {
                isParentFound = false;
                isClosingFound = true;
            }

            foreach (string line in lines)
            {
                if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("<" + tagParent))
                {
                    isClosingFound = false;
                    // Reset at each parent opening so every parent gets one insertion; it stays
                    // true afterwards, which sends the rest of the lines down the plain copy path.
                    isValueSet = false;
                    isParentFound = true;
                }
                if (isParentFound && !isValueSet)
                {
                    newLine = "<" + tag + ">" + tagValue + "</" + tag + ">";
                    newLines.Add(line);
                    newLines.Add(newLine);
                    isValueSet = true;
                    isParentFound = true;
                    // A parent that opens and closes on one line is closed here, because that line
                    // never reaches the else branch.
                    if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("</" + tagParent))
                    {
                        isClosingFound = true;
                        isParentFound = false;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("</" + tagParent))
                    {
                        isClosingFound = true;
                        isParentFound = false;
                    }
                    newLines.Add(line);
                }
            }
            if (!isClosingFound)
            {
                errorMessage = "Cannot find closing tag";
                return false;
            }

            // Reached when tagParent is given but no line starts with it, or when the file has no
            // lines.
            if (!isValueSet)
            {
                errorMessage = "The tag does not exist";
                return false;
            }

            if (newLines.Count > 0)
            {
                try
                {
                    if (File.Exists(fileName))
                    {
                        if (overwrite)
                        {
                            File.Delete(fileName);
                        }
                        else
                        {
                            errorMessage = "File " + fileName + " already exists";
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    return false;
                }

                try
                {
                    using (System.IO.StreamWriter filewriter = new System.IO.StreamWriter(fileName))
                    {
                        foreach (string line in newLines)
                        {
                            filewriter.WriteLine(line);
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Plain substring replacement through TextLineReplacer on every line of each parent scope,
        /// or of the whole file when tagParent is empty; lines without oldValue are copied
        /// unchanged. Unlike SetValueByTag, isClosingFound starts false, so a tagParent that never
        /// appears, or an empty file, fails with 'Cannot find closing tag'.
        /// </summary>
        public static bool StringReplacer(string fileName, string oldValue, string newValue, string tagParent, bool overwrite, ref string errorMessage)
        {
            List<string> lines = Read(fileName, ref errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return false;
            }

            List<String> newLines = new List<string>();
            string newLine = string.Empty;

            bool isValueSet = false;
            bool isParentFound = false;
            bool isClosingFound = false;

            foreach (string line in lines)
            {
                if (string.IsNullOrEmpty(tagParent))
                {
                    isClosingFound = true;
                    isParentFound = true;
                }

                if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("<" + tagParent))
                {
                    isParentFound = true;
                    isClosingFound = false;
                }

                if (isParentFound)
                {
                    // An empty return comes back for no match, for an empty line and for a line
                    // the replacement empties, and all three keep the original line.
                    newLine = TextLineReplacer(line, oldValue, newValue, ref errorMessage);
                    if (!string.IsNullOrEmpty(newLine))
                    {
                        newLines.Add(newLine);
                        isValueSet = true;
                    }
                    else
                    {
                        newLines.Add(line);
                    }
                    if (!string.IsNullOrEmpty(tagParent) && line.TrimStart().StartsWith("</" + tagParent))
                    {
                        isClosingFound = true;
                        isParentFound = false;
                    }
                }
                else
                {
                    newLines.Add(line);
                }
            }

            if (!isClosingFound)
            {
                errorMessage = "Cannot find closing tag";
                return false;
            }

            if (!isValueSet)
            {
                errorMessage = "The tag does not exist";
                return false;
            }

            // Clears messages TextLineReplacer left for empty lines, so success returns an empty
            // errorMessage unless the rewrite fails.
            errorMessage = string.Empty;
            if (newLines.Count > 0)
            {
                try
                {
                    if (File.Exists(fileName))
                    {
                        if (overwrite)
                        {
                            File.Delete(fileName);
                        }
                        else
                        {
                            errorMessage = "File " + fileName + " already exists";
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    return false;
                }

                try
                {
                    using (System.IO.StreamWriter filewriter = new System.IO.StreamWriter(fileName))
                    {
                        foreach (string line in newLines)
                        {
                            filewriter.WriteLine(line);
                        }
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the line with every occurrence of oldValue replaced, or empty when oldValue is
        /// absent. 'host=a' with oldValue 'a' and newValue 'b' gives 'host=b'; the line 'a' with
        /// newValue '' gives an empty result, which is reported as not found.
        /// </summary>
        public static string TextLineReplacer(string line, string oldValue, string newValue, ref string errorMessage)
        {
            string result = string.Empty;

            if (string.IsNullOrEmpty(line))
            {
                errorMessage = "XMLParseTools::TextLineReplacer > Line is empty";
                return "";
            }

            if (string.IsNullOrEmpty(oldValue))
            {
                errorMessage = "XMLParseTools::TextLineReplacer > oldValue is empty";
                return "";
            }

            if (line.Contains(oldValue))
            {
                result = line.Replace(oldValue, newValue);
                if (string.IsNullOrEmpty(result))
                {
                    errorMessage = "The value " + oldValue + " not found";
                }
            }
            return result;
        }

        #endregion

        #region Local Methods

        #endregion
    }
}
