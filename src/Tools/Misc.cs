using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Evteno;

namespace Tools
{
    /// <summary>
    /// Small shared helpers: text checks and conversions, web requests, mail, INI files and local
    /// file system work.
    /// </summary>
    public static class Misc
    {
        #region Text checks

        public static bool isBool(string value)
        {
            bool result;
            return bool.TryParse(value, out result);
        }

        /// <summary>
        /// True for a whole number with an optional sign, surrounding white space allowed. The
        /// range is not checked.
        /// </summary>
        public static bool isNumber(string value)
        {
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, @"^\s*[+-]?\d+\s*$");
        }

        public static bool isDouble(string value)
        {
            double result;
            return double.TryParse(value, out result);
        }

        public static bool isContainText(string value)
        {
            return !string.IsNullOrEmpty(value) && value.Any(char.IsLetter);
        }

        public static bool isContainNumber(string value)
        {
            return !string.IsNullOrEmpty(value) && value.Any(char.IsDigit);
        }

        public static bool isIP4Address(string value)
        {
            IPAddress address;
            return !string.IsNullOrEmpty(value) && value.Split('.').Length == 4 && IPAddress.TryParse(value, out address) && address.AddressFamily == AddressFamily.InterNetwork;
        }

        /// <summary>
        /// True when the path is the root of a drive or of a network share, for example "C:\",
        /// "\\server\share" or "/".
        /// </summary>
        public static bool isRootLanDrive(string path)
        {
            string root = (path ?? string.Empty).Trim().Replace('/', '\\').TrimEnd('\\');
            return root.Length == 0 || Regex.IsMatch(root, @"^[A-Za-z]:$") || Regex.IsMatch(root, @"^\\\\[^\\]+(\\[^\\]+)?$");
        }

        public static bool isFileExistAndFileSizeGreaterThan(string file, long size = 0)
        {
            return File.Exists(file) && new FileInfo(file).Length > size;
        }

        public static bool ConvertToBool(string value)
        {
            bool result;
            return bool.TryParse(value, out result) && result;
        }

        #endregion

        #region Text conversions

        /// <summary>
        /// Returns the text between the first start marker and the end marker after it, or "" when
        /// the start marker is missing. With lineOnly the value also ends at the end of its line
        /// and is trimmed; without it the text is returned as found. A missing end marker takes
        /// the rest of the line (lineOnly) or of the text.
        /// </summary>
        public static string GetValueFromString(string text, string start, string end, bool lineOnly = true)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(start))
            {
                return string.Empty;
            }
            int startIndex = text.IndexOf(start, StringComparison.Ordinal);
            if (startIndex < 0)
            {
                return string.Empty;
            }
            string rest = text.Substring(startIndex + start.Length);
            int endIndex = string.IsNullOrEmpty(end) ? -1 : rest.IndexOf(end, StringComparison.Ordinal);
            if (lineOnly)
            {
                int lineEnd = rest.IndexOfAny(new[] { '\r', '\n' });
                if (lineEnd >= 0 && (endIndex < 0 || lineEnd < endIndex))
                {
                    endIndex = lineEnd;
                }
            }
            string value = endIndex < 0 ? rest : rest.Substring(0, endIndex);
            return lineOnly ? value.Trim() : value;
        }

        /// <summary>
        /// Returns every piece of text found between a start marker and the next end marker.
        /// </summary>
        public static List<string> ExtractFromString(string text, string start, string end)
        {
            List<string> values = new List<string>();
            int index = 0;
            while (!string.IsNullOrEmpty(text) && (index = text.IndexOf(start, index, StringComparison.Ordinal)) >= 0)
            {
                index += start.Length;
                int endIndex = text.IndexOf(end, index, StringComparison.Ordinal);
                if (endIndex < 0)
                {
                    break;
                }
                values.Add(text.Substring(index, endIndex - index));
                index = endIndex + end.Length;
            }
            return values;
        }

        public static int countStringWithInString(string find, string text)
        {
            if (string.IsNullOrEmpty(find) || string.IsNullOrEmpty(text))
            {
                return 0;
            }
            return (text.Length - text.Replace(find, string.Empty).Length) / find.Length;
        }

        /// <summary>
        /// Orders two versions by their numbers, so "9.0" comes before "10.0".
        /// </summary>
        public static int CompareVersions(string x, string y)
        {
            Func<string, string> key = v => Regex.Replace(v ?? string.Empty, @"\d+", m => m.Value.PadLeft(10, '0'));
            return string.CompareOrdinal(key(x), key(y));
        }

        public static string SetStringProperty(string value, bool ignoreResolveHostName = false, bool overflow = false)
        {
            return RemoteTools.SetStringProperty(value, ignoreResolveHostName, overflow);
        }

        /// <summary>
        /// Pads a one digit number with a leading zero, so "7" becomes "07".
        /// </summary>
        public static string AddPrefixZero(string value)
        {
            return value != null && value.Length == 1 ? "0" + value : value;
        }

        public static string UppercaseFirst(string value)
        {
            return string.IsNullOrEmpty(value) ? value : char.ToUpper(value[0]) + value.Substring(1);
        }

        public static string ToUpperFirstLetter(string value)
        {
            return UppercaseFirst(value);
        }

        /// <summary>
        /// Keeps only the digits of each dot separated part of a version and drops parts without
        /// any, so "3.10.0.1160.el7" becomes "3.10.0.1160.7".
        /// </summary>
        public static string ConvertNumberToText(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return string.Empty;
            }
            return string.Join(".", version.Split('.').Select(part => new string(part.Where(char.IsDigit).ToArray())).Where(part => part.Length > 0));
        }

        public static string ConvertListToString(List<string> values, string separator)
        {
            return values == null ? string.Empty : string.Join(separator, values);
        }

        /// <summary>
        /// Joins the lines of a local file with the separator. With skipEmpty the lines are trimmed
        /// and blank ones left out.
        /// </summary>
        public static string ConvertListFromFileToString(string file, string separator, bool skipEmpty)
        {
            IEnumerable<string> lines = File.ReadAllLines(file);
            if (skipEmpty)
            {
                lines = lines.Select(line => line.Trim()).Where(line => line.Length > 0);
            }
            return string.Join(separator, lines);
        }

        /// <summary>
        /// Escapes the characters sed reads as pattern syntax, so the text is matched and written
        /// as it is.
        /// </summary>
        public static string CleanRegexString(string text)
        {
            return string.IsNullOrEmpty(text) ? text : Regex.Replace(text, @"[\\/.*\[\]^$&]", @"\$0");
        }

        public static string HtmlDecode(string text)
        {
            return WebUtility.HtmlDecode(text);
        }

        /// <summary>
        /// Escapes every '&amp;' that does not start an XML entity, so a task file line like
        /// "a &amp; b" loads.
        /// </summary>
        public static string FixXmlWithAmpersand(string line)
        {
            return string.IsNullOrEmpty(line) ? string.Empty : Regex.Replace(line, @"&(?!(?:amp|lt|gt|quot|apos|#[0-9]+|#x[0-9a-fA-F]+);)", "&amp;");
        }

        /// <summary>
        /// Normalises an FTP address: back slashes become slashes, repeated and trailing slashes
        /// are dropped and an "ftps://" start becomes "ftp://" (SSL is a separate setting). Applying
        /// it twice gives the same result.
        /// </summary>
        public static string FixFtpUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            url = url.Trim().Replace('\\', '/');
            string scheme = string.Empty;
            Match match = Regex.Match(url, "^ftps?://", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                scheme = "ftp://";
                url = url.Substring(match.Length);
            }
            return scheme + Regex.Replace(url, "/{2,}", "/").TrimEnd('/');
        }

        /// <summary>
        /// Maps a Linux path below the copied folder to a local one. Returns the local folder, the
        /// source path and the local file path, or an empty list with errorMessage set when the
        /// name is empty or holds a character Windows does not accept.
        /// </summary>
        public static List<string> ConvertLinuxToWindowsPath(string sourceFile, string targetDirectory, ref string errorMessage)
        {
            List<string> paths = new List<string>();
            string relative = (sourceFile ?? string.Empty).Trim('/');
            if (relative.Length == 0 || relative.IndexOfAny("<>:\"|?*\\".ToCharArray()) >= 0)
            {
                errorMessage = "The path '" + sourceFile + "' is empty or holds a character that a Windows path cannot hold.";
                return paths;
            }
            string localFile = Path.Combine(targetDirectory, relative.Replace('/', Path.DirectorySeparatorChar));
            paths.Add(Path.GetDirectoryName(localFile));
            paths.Add(sourceFile);
            paths.Add(localFile);
            return paths;
        }

        public static Stream ToStream(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public static string GenerateRandomKey(ref string errorMessage)
        {
            try
            {
                return Guid.NewGuid().ToString("N");
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return string.Empty;
            }
        }

        #endregion

        #region Program and console

        public static string GetCurrentEvtenoVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Sleeps for the given number of seconds. With debug the pause is logged, and a value that
        /// is not a number is reported.
        /// </summary>
        public static void Pause(string seconds, bool debug = false)
        {
            seconds = SetStringProperty(seconds, true);
            if (!isNumber(seconds))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("Pause needs a number of seconds, not '" + seconds + "'.", 1);
                }
                return;
            }
            if (debug)
            {
                Program.logger.WriteInfo("Pausing for " + seconds.Trim() + " seconds ...");
            }
            Thread.Sleep(Convert.ToInt32(seconds) * 1000);
            if (debug)
            {
                Program.logger.WriteLineGreen("OK", false);
            }
        }

        /// <summary>
        /// Waits for a key, but only on an interactive console.
        /// </summary>
        public static void DebugPause()
        {
            if (!Console.IsInputRedirected)
            {
                Program.logger.DebugPause();
            }
        }

        /// <summary>
        /// Restores screen and file logging to the configured settings after a step switched them
        /// off.
        /// </summary>
        public static void RefreshOutputLog()
        {
            Program.logger.screenOutput = ConvertToBool(Program.logScreenOutput);
            Program.logger.fileOutput = ConvertToBool(Program.logFileOutput);
        }

        /// <summary>
        /// Runs a local program with the console of this one and waits for it. Returns its exit
        /// code, or -109090 with errorMessage set when it cannot be started.
        /// </summary>
        public static int Exec(string fileName, string arguments, ref string errorMessage)
        {
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false }))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return -109090;
            }
        }

        #endregion

        #region Files and folders

        public static int GetFileType(string fileOrDirectoryName)
        {
            return SearchAndDestroy.GetFileType(fileOrDirectoryName);
        }

        /// <summary>
        /// Creates the folder of the given file path when it is missing.
        /// </summary>
        public static void CreateNewDirectoryIfNotExist(string filePath)
        {
            string directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// Deletes a folder tree whose paths are too long for the plain call, using the "\\?\"
        /// extended path form on Windows.
        /// </summary>
        public static bool DirectoryDeleteLong(string directory)
        {
            string path = directory;
            if (Environment.OSVersion.Platform == PlatformID.Win32NT && !path.StartsWith(@"\\?\"))
            {
                path = path.StartsWith(@"\\") ? @"\\?\UNC\" + path.Substring(2) : @"\\?\" + Path.GetFullPath(path);
            }
            try
            {
                Directory.Delete(path, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Web

        static readonly string[] HttpMethods = { "GET", "HEAD", "POST", "PUT", "DELETE", "OPTIONS", "PATCH" };

        static NetworkCredential Credential(string userName, string userPassword, string domain = null)
        {
            return string.IsNullOrEmpty(userName) ? null : new NetworkCredential(userName, userPassword, domain);
        }

        /// <summary>
        /// Builds a request with the proxy, a timeout in seconds (0 keeps the default) and, for
        /// HTTP, Basic authorization sent up front, since Jenkins and Nexus answer anonymous
        /// requests without a challenge.
        /// </summary>
        static WebRequest NewRequest(string url, string method, NetworkCredential credential, WebProxy proxyServer, int timeoutSeconds)
        {
            WebRequest request = WebRequest.Create(url);
            if (request is HttpWebRequest && !string.IsNullOrEmpty(method))
            {
                request.Method = method;
            }
            if (timeoutSeconds > 0)
            {
                request.Timeout = timeoutSeconds * 1000;
            }
            if (proxyServer != null)
            {
                request.Proxy = proxyServer;
            }
            if (credential != null)
            {
                request.Credentials = credential;
                if (request is HttpWebRequest)
                {
                    request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.Password));
                }
            }
            return request;
        }

        /// <summary>
        /// Sends the request with an optional body and reads the reply into body. Returns "" on
        /// success, otherwise the error text; for an HTTP error the reply body is still read.
        /// </summary>
        static string Send(WebRequest request, byte[] content, string contentType, ref string body)
        {
            try
            {
                if (content != null)
                {
                    request.ContentType = contentType;
                    request.ContentLength = content.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(content, 0, content.Length);
                    }
                }
                else if (request.Method == "POST" || request.Method == "PUT")
                {
                    request.ContentLength = 0;
                }
                using (WebResponse response = request.GetResponse())
                {
                    if (request.Method != "HEAD")
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            body = reader.ReadToEnd();
                        }
                    }
                }
                return string.Empty;
            }
            catch (WebException ex)
            {
                // A reply to HEAD has no body to read, whatever length its headers give.
                using (WebResponse response = ex.Response)
                {
                    if (response != null && request.Method != "HEAD")
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            body = reader.ReadToEnd();
                        }
                    }
                }
                return ex.Message;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// True when the address answers the request with success. requestMethod is used when it
        /// names an HTTP method, otherwise GET is sent. result is "" on success, otherwise the
        /// error text, such as "The remote server returned an error: (404) Not Found.".
        /// </summary>
        public static bool isUrlExists(string url, string requestMethod, int timeout, ref string result, NetworkCredential credentials = null, WebProxy proxyServer = null, bool debug = false)
        {
            string method = (requestMethod ?? string.Empty).Trim().ToUpper();
            string body = string.Empty;
            try
            {
                result = Send(NewRequest(url, HttpMethods.Contains(method) ? method : "GET", credentials, proxyServer, timeout), null, null, ref body);
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            return string.IsNullOrEmpty(result);
        }

        /// <summary>
        /// GETs the address up to attempts times until the deadline, repeating only when no server
        /// answered. responseUrl is the address that answered, after any redirect. With debug the
        /// reason of a failure is logged.
        /// </summary>
        public static bool isUrlExists(string url, DateTime deadline, int attempts, out string responseUrl, NetworkCredential credential, WebProxy proxyServer, bool debug)
        {
            responseUrl = string.Empty;
            string error = string.Empty;
            for (int attempt = 0; attempt < Math.Max(attempts, 1) && (attempt == 0 || DateTime.Now < deadline); attempt++)
            {
                try
                {
                    WebRequest request = NewRequest(url, "GET", credential, proxyServer, 0);
                    int left = (int)(deadline - DateTime.Now).TotalMilliseconds;
                    if (left > 0)
                    {
                        request.Timeout = left;
                    }
                    using (WebResponse response = request.GetResponse())
                    {
                        responseUrl = response.ResponseUri.ToString();
                        return true;
                    }
                }
                catch (WebException ex)
                {
                    error = ex.Message;
                    if (ex.Response != null)
                    {
                        ex.Response.Close();
                        break;
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    break;
                }
            }
            if (debug)
            {
                Program.logger.WriteLineWarning(url + ": " + error);
            }
            return false;
        }

        /// <summary>
        /// True when the page at url holds returnText.
        /// </summary>
        public static bool ReturnTextFromWebPage(string url, string returnText, int timeout, bool debug, WebProxy proxyServer = null)
        {
            string body = string.Empty;
            try
            {
                return string.IsNullOrEmpty(Send(NewRequest(url, "GET", null, proxyServer, timeout), null, null, ref body)) && body.Contains(returnText);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads the text at url. On failure "" is returned and errorMessage holds the reason.
        /// </summary>
        public static string ReadTextFromWeb(string url, string userName, string userPassword, ref string errorMessage, string domain, WebProxy proxyServer = null)
        {
            string body = string.Empty;
            try
            {
                errorMessage = Send(NewRequest(url, "GET", Credential(userName, userPassword, domain), proxyServer, 0), null, null, ref body);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            return string.IsNullOrEmpty(errorMessage) ? body : string.Empty;
        }

        /// <summary>
        /// Calls a REST address and puts the reply in result. Returns "" on success, otherwise the
        /// error text. Without a method, GET is used, or POST when there is data. Data without a
        /// content type is a list of name=value pairs split by ';' or '&amp;', sent as a form (in
        /// the query for GET); with a content type it is sent as it is.
        /// </summary>
        public static string SendRestCurl(string url, string userName, string userPassword, string method, ref string result, string data = "", string contentType = "", WebProxy proxyServer = null, int timeout = 0)
        {
            if (string.IsNullOrEmpty(method))
            {
                method = string.IsNullOrEmpty(data) ? "GET" : "POST";
            }
            method = method.ToUpper();
            byte[] content = null;
            if (!string.IsNullOrEmpty(data))
            {
                if (string.IsNullOrEmpty(contentType))
                {
                    contentType = "application/x-www-form-urlencoded";
                    data = string.Join("&", data.Split(new[] { ';', '&' }, StringSplitOptions.RemoveEmptyEntries).Select(pair =>
                    {
                        int equals = pair.IndexOf('=');
                        return equals < 0 ? Uri.EscapeDataString(pair) : Uri.EscapeDataString(pair.Substring(0, equals)) + "=" + Uri.EscapeDataString(pair.Substring(equals + 1));
                    }));
                }
                if (method == "GET" || method == "HEAD")
                {
                    url = url + (url.Contains("?") ? "&" : "?") + data;
                }
                else
                {
                    content = Encoding.UTF8.GetBytes(data);
                }
            }
            try
            {
                return Send(NewRequest(url, method, Credential(userName, userPassword), proxyServer, timeout), content, contentType, ref result);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Sends content with the given content type (POST when no method is given). Returns "" on
        /// success, otherwise the error text followed by the reply body.
        /// </summary>
        public static string SendContentRestCurl(string url, string userName, string userPassword, string method, string contentType, string content, string domain, WebProxy proxyServer = null)
        {
            string body = string.Empty;
            string error;
            try
            {
                error = Send(NewRequest(url, string.IsNullOrEmpty(method) ? "POST" : method.ToUpper(), Credential(userName, userPassword, domain), proxyServer, 0), Encoding.UTF8.GetBytes(content ?? string.Empty), contentType, ref body);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return string.IsNullOrEmpty(error) || string.IsNullOrEmpty(body) ? error : error + Environment.NewLine + body;
        }

        /// <summary>
        /// Posts postData, ',' separated name=value pairs. As multipart form data a value that
        /// names an existing local file is sent as that file's content; otherwise the data goes
        /// as JSON or as a url encoded form. Returns "" on success, otherwise the error text.
        /// </summary>
        public static string PostRestRequest(string url, string userName, string userPassword, string postData, bool json, bool multipart, string method, WebProxy proxyServer = null)
        {
            string contentType = json ? "application/json" : "application/x-www-form-urlencoded";
            byte[] content;
            try
            {
                if (multipart)
                {
                    string boundary = "----" + Guid.NewGuid().ToString("N");
                    contentType = "multipart/form-data; boundary=" + boundary;
                    using (MemoryStream stream = new MemoryStream())
                    {
                        foreach (string pair in (postData ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            int equals = pair.IndexOf('=');
                            string name = equals < 0 ? pair : pair.Substring(0, equals);
                            string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                            bool isFile = value.Length > 0 && File.Exists(value);
                            string header = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"" +
                                            (isFile ? "; filename=\"" + Path.GetFileName(value) + "\"\r\nContent-Type: application/octet-stream" : string.Empty) + "\r\n\r\n";
                            byte[] part = Encoding.UTF8.GetBytes(header);
                            stream.Write(part, 0, part.Length);
                            part = isFile ? File.ReadAllBytes(value) : Encoding.UTF8.GetBytes(value);
                            stream.Write(part, 0, part.Length);
                            stream.Write(new byte[] { 13, 10 }, 0, 2);
                        }
                        byte[] last = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                        stream.Write(last, 0, last.Length);
                        content = stream.ToArray();
                    }
                }
                else
                {
                    content = Encoding.UTF8.GetBytes(postData ?? string.Empty);
                }
                string body = string.Empty;
                return Send(NewRequest(url, string.IsNullOrEmpty(method) ? "POST" : method.ToUpper(), Credential(userName, userPassword), proxyServer, 0), content, contentType, ref body);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public static string GetIpFromDomain(string hostName)
        {
            try
            {
                IPAddress address = Dns.GetHostAddresses(hostName).FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
                return address == null ? string.Empty : address.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #endregion

        #region Mail

        /// <summary>
        /// Sends a mail through the SMTP server. to may list several addresses and attachFile
        /// several files, split by ',' or ';'; files missing here are left out. Returns "" on
        /// success, otherwise the error text.
        /// </summary>
        public static string SendMail(string mailServer, ushort port, bool ssl, string userName, string userPassword, string from, string to, string subject, string body, string attachFile, bool isBodyHtml)
        {
            try
            {
                using (MailMessage message = new MailMessage())
                using (SmtpClient client = new SmtpClient(mailServer, port))
                {
                    message.From = new MailAddress(from);
                    message.To.Add(to.Replace(';', ','));
                    message.Subject = subject;
                    message.Body = body;
                    message.IsBodyHtml = isBodyHtml;
                    foreach (string file in (attachFile ?? string.Empty).Split(',', ';').Select(file => file.Trim()).Where(File.Exists))
                    {
                        message.Attachments.Add(new Attachment(file));
                    }
                    client.EnableSsl = ssl;
                    client.Credentials = Credential(userName, userPassword);
                    client.Send(message);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.InnerException == null ? ex.Message : ex.Message + " " + ex.InnerException.Message;
            }
        }

        #endregion

        #region INI files

        /// <summary>
        /// The key of a "key=value" line, or null for other lines.
        /// </summary>
        static string IniKeyOf(string line)
        {
            line = line.Trim();
            int equals = line.IndexOf('=');
            return equals > 0 && !line.StartsWith(";") && !line.StartsWith("#") && !line.StartsWith("[") ? line.Substring(0, equals).Trim() : null;
        }

        /// <summary>
        /// Finds key in section (any section when section is empty) and returns its line, or -1.
        /// insertAt is where a missing key of that section goes: after its last line, 0 without a
        /// section, -1 when the section is missing.
        /// </summary>
        static int IniFindKey(List<string> lines, string key, string section, out int insertAt)
        {
            bool anySection = string.IsNullOrEmpty(section);
            bool inSection = anySection;
            insertAt = anySection ? 0 : -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.Contains("]"))
                {
                    if (!anySection)
                    {
                        if (inSection)
                        {
                            return -1;
                        }
                        inSection = line.Substring(1, line.IndexOf(']') - 1).Trim().Equals(section, StringComparison.OrdinalIgnoreCase);
                        if (inSection)
                        {
                            insertAt = i + 1;
                        }
                    }
                    continue;
                }
                if (!inSection || line.Length == 0)
                {
                    continue;
                }
                if (!anySection)
                {
                    insertAt = i + 1;
                }
                if (string.Equals(IniKeyOf(line), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        static void IniFailed(string message)
        {
            Program.logger.WriteLineRed("FAILED", false);
            Program.logger.WriteLineError(message, 1);
        }

        /// <summary>
        /// Sets key to value. A missing key is added to its section (the section is added at the
        /// end when missing, the file is created when missing) unless mustExist, which then fails;
        /// without a section every line of the key is changed.
        /// </summary>
        static bool IniSetValue(string file, string key, string value, string section, bool mustExist)
        {
            file = SetStringProperty(file, true);
            key = SetStringProperty(key, true);
            value = SetStringProperty(value, true) ?? string.Empty;
            section = SetStringProperty(section, true);
            Program.logger.WriteInfo("Setting " + key + "=" + value + (string.IsNullOrEmpty(section) ? string.Empty : " in [" + section + "]") + " of INI file " + file + " ...");
            if (string.IsNullOrEmpty(file) || string.IsNullOrEmpty(key))
            {
                IniFailed("The INI file and the key must be given.");
                return false;
            }
            try
            {
                bool exists = File.Exists(file);
                if (mustExist && !exists)
                {
                    IniFailed("INI file " + file + " does not exist.");
                    return false;
                }
                List<string> lines = exists ? File.ReadAllLines(file).ToList() : new List<string>();
                int insertAt;
                int index = IniFindKey(lines, key, section, out insertAt);
                if (index < 0 && mustExist)
                {
                    IniFailed("Key " + key + " was not found in INI file " + file + ".");
                    return false;
                }
                if (index < 0)
                {
                    if (insertAt < 0)
                    {
                        lines.Add("[" + section + "]");
                        insertAt = lines.Count;
                    }
                    lines.Insert(insertAt, key + "=" + value);
                }
                for (int i = index; i >= 0 && i < lines.Count; i++)
                {
                    if (i == index || (string.IsNullOrEmpty(section) && string.Equals(IniKeyOf(lines[i]), key, StringComparison.OrdinalIgnoreCase)))
                    {
                        lines[i] = IniKeyOf(lines[i]) + "=" + value;
                    }
                }
                File.WriteAllLines(file, lines);
            }
            catch (Exception ex)
            {
                IniFailed(ex.Message);
                return false;
            }
            Program.logger.WriteLineGreen("OK", false);
            return true;
        }

        /// <summary>
        /// Changes the value of a key that is already in the local INI file, in every section.
        /// </summary>
        public static bool LocalModifyValueInIniFile(string file, string key, string value)
        {
            return IniSetValue(file, key, value, string.Empty, true);
        }

        /// <summary>
        /// Writes key=value into the section of the local INI file, adding the key, section or
        /// file when missing.
        /// </summary>
        public static bool LocalWriteValueToIniFile(string file, string key, string value, string section)
        {
            return IniSetValue(file, key, value, section, false);
        }

        /// <summary>
        /// Reads the value of key in section (any section when empty) of the local INI file and
        /// writes it as the step result. Returns "" when it is not found.
        /// </summary>
        public static string LocalReadValueFromIniFile(string file, string key, string section)
        {
            file = SetStringProperty(file, true);
            key = SetStringProperty(key, true);
            section = SetStringProperty(section, true);
            Program.logger.WriteInfo("Reading " + key + (string.IsNullOrEmpty(section) ? string.Empty : " in [" + section + "]") + " from INI file " + file + " ...");
            if (string.IsNullOrEmpty(file) || string.IsNullOrEmpty(key))
            {
                IniFailed("The INI file and the key must be given.");
                return string.Empty;
            }
            try
            {
                List<string> lines = File.ReadAllLines(file).ToList();
                int insertAt;
                int index = IniFindKey(lines, key, section, out insertAt);
                if (index < 0)
                {
                    IniFailed("Key " + key + " was not found in INI file " + file + ".");
                    return string.Empty;
                }
                string value = lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
                Program.logger.WriteLineGreen("OK", false);
                Program.logger.WriteLineBold(value);
                return value;
            }
            catch (Exception ex)
            {
                IniFailed(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// As LocalModifyValueInIniFile, for a file of a Windows machine reached through its
        /// shares, for example \\server\c$\app\app.ini.
        /// </summary>
        public static bool ModifyValueInIniFile(string file, string key, string value, string remoteMachine, NetworkCredential credential)
        {
            return OnShare(remoteMachine, credential, () => LocalModifyValueInIniFile(file, key, value), false);
        }

        public static bool WriteValueToIniFile(string file, string key, string value, string section, string remoteMachine, NetworkCredential credential)
        {
            return OnShare(remoteMachine, credential, () => LocalWriteValueToIniFile(file, key, value, section), false);
        }

        public static string ReadValueFromIniFile(string file, string key, string section, string remoteMachine, NetworkCredential credential)
        {
            return OnShare(remoteMachine, credential, () => LocalReadValueFromIniFile(file, key, section), string.Empty);
        }

        /// <summary>
        /// Runs work inside a connection to the machine's shares; a failure is reported and gives
        /// failed.
        /// </summary>
        static T OnShare<T>(string remoteMachine, NetworkCredential credential, Func<T> work, T failed)
        {
            try
            {
                using (new NetworkConnection(@"\\" + remoteMachine, credential))
                {
                    return work();
                }
            }
            catch (Exception ex)
            {
                IniFailed(ex.Message);
                return failed;
            }
        }

        #endregion
    }
}
