/*
 * Reads a file's text while a NetworkConnection to the given machine, opened with the supplied
 * credentials, is held open. Both overloads normalize their inputs with SetStringProperty, reject
 * an empty path, build a FileInfo, and read only if the file exists, logging each step when debug
 * is set. The first reads the whole file and returns "" on every failure. The second reads from a
 * byte offset, trims the text, stores the file length in the shared countBytes, and on failure
 * returns an error message or a not-found string.
 */
using System;
using System.Collections.Concurrent;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using Evteno;
using Tools;

namespace Evteno
{
    using Evteno = global::Evteno.StringResources;

    public partial class RemoteTools
    {
        /// <summary>
        /// Set by the offset overload to the file's full length at read time, not the number of
        /// bytes read; being static, it holds the value from the most recent such call.
        /// </summary>
        private static long countBytes;

        /// <summary>
        /// Read files by using the appropriate method
        /// </summary>
        /// <param name="file">file to read</param>
        /// <param name="remoteMachine">Remote machine with files to read from</param>
        /// <param name="credential">credentials to connect</param>
        /// <param name="debug">verbose enabled messages</param>
        /// <returns></returns>
        /// 
        public static string ReadStreamTextFile(string file, string remoteMachine, NetworkCredential credential, Boolean debug = true)
        {
            // Normalization runs before the empty check, so the check sees the normalized path.
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            file = SetStringProperty(file, false, false);

            string contentFileRead = string.Empty;
            FileInfo fileExists = null;

            if (debug) { Program.logger.WriteInfo(Evteno.READ_TOOLS_READ_FILE_IN_FOLDER + file + Evteno.READ_TOOLS_READ_FILE_IN_FOLDER_2); }

            if (string.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Evteno.FAIL_FILE_EMPTY, false);
                    Program.logger.WriteLineError(Evteno.FAIL_FILE_EMPTY_REPAT, 1);
                }
                return "";
            }

            if (!string.IsNullOrEmpty(file))
            {
                // The FileInfo constructor throws on malformed paths, such as invalid characters
                // or a path that is too long; that case is logged and reported as "".
                try { fileExists = new FileInfo(file); } catch (Exception xRead) { if (debug) { Program.logger.WriteLineRed(Evteno.FAIL_FILE_EMPTY, false); Program.logger.WriteLineError(Evteno.READ_TOOLS_READ_FILE_ERROR + xRead.Message, 1); } return ""; }

                string contentToFileRead = String.Empty;

                // The connection is opened before the existence test, so both the test and the
                // read run under the supplied credentials; leaving the using block disposes it,
                // including on the early returns.
                using (NetworkConnection networkConnection = new NetworkConnection(Evteno.READ_TOOLS_READ_FILE_IN_PATH + remoteMachine, credential))
                {
                    if (fileExists.Exists == true)
                    {
                        try
                        {
                            // FileShare.ReadWrite lets the file be opened even while another
                            // process holds it open for writing.
                            FileStream fileStreamRead = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                            StreamReader srRead = new StreamReader(fileStreamRead);

                            contentFileRead = srRead.ReadToEnd();

                            // Errors while closing are swallowed so that text already read is
                            // still returned.
                            try { srRead.Close(); fileStreamRead.Close(); } catch (Exception) { }
                            if (debug) { Program.logger.WriteLineGreen(Evteno.READ_TOOLS_READ_FILE_OK, false); }
                        }
                        catch (Exception xRead)
                        {
                            contentFileRead = xRead.Message;

                            if (debug) { Program.logger.WriteLineRed(Evteno.READ_TOOLS_READ_FILE_ERROR, false); Program.logger.WriteLineError(xRead.Message, 1); }
                            return "";
                        }
                    }
                    else
                    {
                        if (debug) { Program.logger.WriteLineRed(Evteno.READ_TOOLS_READ_FILE_NOT_FOUND, false);  Program.logger.WriteLineError(Evteno.READ_TOOLS_READ_FILE_IN_FOLDER + file + Evteno.READ_TOOLS_READ_FILE_NOT_FOUND_2, 1); }
                        return "";
                    }
                }
            }
            // An empty file also yields "", so callers cannot tell it apart from a failure by the
            // value alone.
            return contentFileRead;
        }


        /// <summary>
        /// Read files by using the appropriate method
        /// </summary>
        /// <param name="file">file to read</param>
        /// <param name="remoteMachine">Remote machine with files to read from</param>
        /// <param name="currentBytes">position to start reading from</param>
        /// <param name="credential">credentials to connect</param>
        /// <param name="debug">verbose enabled messages</param>
        /// <returns></returns>
        /// 
        public static string ReadStreamTextFile(string file, string remoteMachine, long currentBytes, NetworkCredential credential, Boolean debug = true)
        {
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            file = SetStringProperty(file, false, false);

            FileInfo fileExists = null;
            string contentFileRead = string.Empty;

            if (debug) { Program.logger.WriteInfo(Evteno.READ_TOOLS_READ_FILE_IN_FOLDER + file + Evteno.READ_TOOLS_READ_FILE_IN_FOLDER_2); }
        
            if (string.IsNullOrEmpty(file))
            {
                if (debug)
                {
                    Program.logger.WriteLineRed(Evteno.FAIL_FILE_EMPTY, false);
                    Program.logger.WriteLineError(Evteno.FAIL_FILE_EMPTY_REPAT, 1);
                }
                return "";
            }

            if (!string.IsNullOrEmpty(file))
            {
                try { fileExists = new FileInfo(file); } catch (Exception xRead) { if (debug) { Program.logger.WriteLineRed(Evteno.FAIL_FILE_EMPTY, false); Program.logger.WriteLineError(Evteno.READ_TOOLS_READ_FILE_ERROR + xRead.Message, 1); } return ""; }

                string contentToFileRead = String.Empty;

                // As in the first overload, the existence test and read happen while this
                // connection is open.
                using (NetworkConnection networkConnection = new NetworkConnection(Evteno.READ_TOOLS_READ_FILE_IN_PATH + remoteMachine, credential))
                {
                    if (fileExists.Exists == true)
                    {
                        try
                        {
                            StreamReader srRead = null;
                            Stream stream = null;

                            using (Stream f = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                stream = f;
                                // The offset is in bytes. Example: currentBytes = 1200 on a
                                // 1500-byte file reads the last 300 bytes. An offset past the end
                                // reads "". A negative offset throws, and the catch below returns
                                // that exception's message.
                                stream.Position = currentBytes;
                                // A later call given this value as currentBytes starts right after
                                // the text read here.
                                countBytes = stream.Length;
                                srRead = new StreamReader(stream);

                                // Trim drops leading and trailing whitespace, so the returned
                                // length does not match the bytes consumed.
                                contentFileRead = srRead.ReadToEnd().Trim();

                            }

                            // The using block has already disposed the stream; these calls are
                            // guarded so they cannot mask a successful read.
                            try 
                            { 
                                srRead.Close(); 
                                stream.Close(); 
                            } 
                            catch (Exception) 
                            { 
                            }
                            if (debug) { Program.logger.WriteLineGreen(Evteno.READ_TOOLS_READ_FILE_OK, false); }
                        }
                        catch (Exception xRead)
                        {
                            // No early return here, so the exception message flows to the final
                            // return and is handed back as if it were file content.
                            contentFileRead = xRead.Message;

                            if (debug) { Program.logger.WriteLineYellow(Evteno.READ_TOOLS_READ_FILE_ERROR, false); Program.logger.WriteLineWarning(xRead.Message); }
                        }
                    }
                    else
                    {
                        if (debug) { Program.logger.WriteLineYellow(Evteno.READ_TOOLS_READ_FILE_NOT_FOUND, false);Program.logger.WriteLineWarning(Evteno.READ_TOOLS_READ_FILE_IN_FOLDER + file + Evteno.READ_TOOLS_READ_FILE_NOT_FOUND_2); }
                        // Unlike the first overload, a missing file returns the not-found resource
                        // string rather than "".
                        return Evteno.READ_TOOLS_READ_FILE_NOT_FOUND;
                    }
                }
            }
            // Holds the trimmed text, or an exception message if the read failed.
            return contentFileRead;
        }
    }
}
