/*
 * Finds and deletes files and directories on the local file system. GetFilesOrDirectoriesList
 * walks a directory tree through ListOfDirectories and ListOfFiles. It returns a dictionary keyed
 * by full path with "FILE" or "FOLDER" as the value, which is the same shape CleanupFiles and
 * CleanupDirectories take, though those read only the keys. CleanupDirectories empties each folder
 * with ClearFolder before removing it, because Directory.Delete without the recursive flag only
 * removes empty folders. GetFileType separately classifies one path as missing, file or directory.
 * Most failures are reported through Program.logger and turned into false or null results rather
 * than thrown.
 */
namespace Tools
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Evteno;
    using System.IO;

    class SearchAndDestroy
    {

        /// <summary>
        /// Cleans up directories in a list
        /// </summary>
        /// <param name="listOfFilesAndDirectories">a dictionary of files/directories as the key and any command line text for
        /// the key as dictionary value.  Key here is a directory or file pattern</param>
        /// <returns>true if all files clear</returns>
        public static bool CleanupDirectories(Dictionary<string, string> listOfFilesAndDirectories, bool debug = true)
        {
            // A null or empty list counts as failure, not as nothing to do, so callers get false;
            // the messages are written only when debug is set.
            if (listOfFilesAndDirectories == null || listOfFilesAndDirectories.Count == 0)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("List of files is empty, nothing to clean.");
                    Program.logger.WriteLineError("CLEANUP", 1);
                }
                return false;
            }
            // Only the keys are read and the dictionary values are ignored. Processing stops at
            // the first failure and returns false, so entries handled earlier stay deleted.
            foreach (string directoryName in listOfFilesAndDirectories.Keys)
            {
                DirectoryInfo checkDir = null;
                try
                {
                    // The constructor can throw on a malformed path, such as one with illegal
                    // characters, and that ends the whole run with false.
                    checkDir = new DirectoryInfo(directoryName);
                }
                catch (Exception ex)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("There was a problem because :");
                        Program.logger.WriteLineError("Could not get directory information due to: " + ex.Message, 1);
                    }
                    return false;
                }
                // A missing directory is skipped rather than treated as an error, so running the
                // same list again still returns true.
                if (!checkDir.Exists)
                    continue;

                try
                {
                    // ClearFolder swallows its own errors, so anything it could not remove leaves
                    // the folder non-empty and makes the non-recursive Directory.Delete throw;
                    // that is where such problems surface as false.
                    ClearFolder(directoryName);
                    Directory.Delete(directoryName);
                }
                catch (Exception ex)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("There was a problem because :");
                        Program.logger.WriteLineError("Failed to cleanup folder [" + directoryName + "] due to:" + ex.Message, 1);
                    }
                    return false;
                }
            }
            // This success message is written even when debug is false.
            Program.logger.WriteLineGreen("All directories were removed");
            return true;
        }

        /// <summary>
        /// Cleansup files from a list
        /// </summary>
        /// <param name="listOfFilesAndDirectories"></param>
        /// <returns></returns>
        public static bool CleanupFiles(Dictionary<string, string> listOfFilesAndDirectories, bool debug = true)
        {
            if (listOfFilesAndDirectories == null || listOfFilesAndDirectories.Count == 0)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("List of files is empty, nothing to clean.");
                    Program.logger.WriteLineError("CLEANUP", 1);
                }
                return false;
            }
            // Keys are used as exact file paths, not patterns; values are ignored and the first
            // failed entry stops the loop.
            foreach (string filename in listOfFilesAndDirectories.Keys)
            {
                FileInfo fi = null;
                try
                {
                    fi = new FileInfo(filename);
                }
                catch (Exception ex)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("There was a problem because :");
                        Program.logger.WriteLineError("Could not get file information due to: " + ex.Message, 1);
                    }
                    return false;
                }
                // Files that no longer exist are skipped, so a list that was already cleaned still
                // returns true.
                if (!fi.Exists)
                    continue;

                try
                {
                    // Any exception from the delete, for example a file held open by another
                    // process, ends the run with false.
                    System.IO.File.Delete(filename);
                }
                catch (Exception ex)
                {
                    if (debug)
                    {
                        Program.logger.WriteLineRed("There was a problem because :");
                        Program.logger.WriteLineError("Failed deleting [" + filename + "] due to: " + ex.Message, 1);
                    }
                    return false;
                }

            }
            // Written regardless of the debug flag, like the message in CleanupDirectories.
            Program.logger.WriteLineGreen("Cleanup Completed");
            return true;
        }

        /// <summary>
        /// Clears all files and subfolders within a folder
        /// </summary>
        /// <param name="FolderName"></param>
        public static void ClearFolder(string FolderName)
        {
            // Any exception stops the work at this level and is swallowed. A failure inside a
            // nested call stays inside that call, but the parent's di.Delete then throws on the
            // still non-empty folder and stops the parent too.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(FolderName);

                // Files at this level go first, and the read-only flag is cleared because
                // FileInfo.Delete refuses read-only files.
                foreach (FileInfo fi in dir.GetFiles())
                {
                    fi.IsReadOnly = false;
                    fi.Delete();
                }

                // Each subfolder is emptied depth-first by the recursive call and then removed
                // with the non-recursive DirectoryInfo.Delete, which needs it to be empty.
                foreach (DirectoryInfo di in dir.GetDirectories())
                {
                    ClearFolder(di.FullName);
                    di.Delete();
                }
            }
            catch (Exception ex)
            {
                //Skip all directories / files 
            }
        }

        /// <summary>
        /// Determines whether this is a directory vs file
        /// </summary>
        /// <param name="fileOrDirectoryName"></param>
        /// <returns>
        /// 0 - has problem with this file or directory since cannot tell whether it's a file or directory
        /// 1 - this is a file
        /// 2 - this is a directory
        /// 3 - this is both a directory and a file??
        /// </returns>
        public static int GetFileType(string fileOrDirectoryName)
        {
            // Starts at 0, which is also the answer for an empty name or a path the constructors
            // reject.
            int retVal = 0;
            if (String.IsNullOrEmpty(fileOrDirectoryName))
                return retVal;

            DirectoryInfo dir = null;
            FileInfo fi = null;
            try
            {
                dir = new DirectoryInfo(fileOrDirectoryName);
                fi = new FileInfo(fileOrDirectoryName);

            }
            catch (Exception ex)
            {
                return retVal;
            }

            // The checks run in this order so a later match overwrites an earlier one: a directory
            // gives 2, a file overrides it with 1, and both existing gives 3. For an existing
            // folder such as C:\Temp only dir.Exists is true, so the result is 2.
            if (dir.Exists)
                retVal = 2;

            if (fi.Exists)
                retVal = 1;

            if (fi.Exists && dir.Exists)
                retVal = 3;

            return retVal;
        }

        // Returns a listing of all files 
        public static string[] ListOfFiles( string path, string fileNameToDelete, bool hiddenFiles = true)
        {
            string[] listOfFiles = null;
            List<string> listFiles = new List<string>();
            fileNameToDelete = RemoteTools.SetStringProperty(fileNameToDelete, false, false);
            path = RemoteTools.SetStringProperty(path, false, false);
            // A null result means an empty pattern or path, or a directory that does not exist, so
            // callers must check for it.
            if (String.IsNullOrEmpty(fileNameToDelete))
                return null;

            if (String.IsNullOrEmpty(path))
                return null;

            if (!System.IO.Directory.Exists(path))
                return null;

            // Only the top level of path is searched. With hiddenFiles false, entries carrying the
            // Hidden attribute are filtered out, so the flag means include hidden files, not list
            // only hidden ones.
            if (!hiddenFiles)
            {
                // Errors in this branch are swallowed and leave the result null, whereas the
                // Directory.GetFiles call in the else branch lets its exceptions reach the caller.
                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(path);
                    // The pattern is a standard search pattern: *.log matches by wildcard and a
                    // plain name matches exactly that file.
                    FileInfo[] files = dirInfo.GetFiles(fileNameToDelete);
                    IEnumerable<FileInfo> query =
                        from f in files
                        where (f.Attributes & FileAttributes.Hidden) == 0
                        select f;
                    foreach (FileInfo fi in query)
                    {
                        listFiles.Add(fi.FullName);
                    }
                    listOfFiles = listFiles.ToArray();
                }
                catch (Exception ex)
                {
                    // Do nothing
                }
            }
            else
                listOfFiles = System.IO.Directory.GetFiles(path, fileNameToDelete);

            return listOfFiles;
        }
        // Returns a listing of all directories 
        public static string[] ListOfDirectories( string path, string fileNameToDelete, bool hiddenFiles = true)
        {
            string[] listOfDirectories = null;
            List<string> listDirectories = new List<string>();
            fileNameToDelete = RemoteTools.SetStringProperty(fileNameToDelete, false, false);
            path = RemoteTools.SetStringProperty(path, false, false);
            // Unlike ListOfFiles, an empty pattern is allowed here and means every immediate
            // subdirectory.
            if (String.IsNullOrEmpty(path))
                return null;

            if (!System.IO.Directory.Exists(path))
                return null;
            // Any exception gives null, because listOfDirectories is assigned only once the
            // listing has succeeded.
            try
            {
                if (!hiddenFiles)
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(path);
                    DirectoryInfo[] directories = null;
                    if (!String.IsNullOrEmpty(fileNameToDelete))
                        directories = dirInfo.GetDirectories(fileNameToDelete);
                    else
                        directories = dirInfo.GetDirectories();
                    IEnumerable<DirectoryInfo> query =
                        from d in directories
                        where (d.Attributes & FileAttributes.Hidden) == 0
                        select d;
                    foreach (DirectoryInfo di in query)
                    {
                        listDirectories.Add(di.FullName);
                    }
                    listOfDirectories = listDirectories.ToArray();
                }
                else
                {
                    if (!String.IsNullOrEmpty(fileNameToDelete))
                        listOfDirectories = System.IO.Directory.GetDirectories(path, fileNameToDelete);
                    else
                        listOfDirectories = System.IO.Directory.GetDirectories(path);
                }
            }
            catch (Exception ex)
            {
                return listOfDirectories;
            }
            return listOfDirectories;
        }

        /// <summary>
        /// Top-level callers pass no recursiveList. Each recursive call fills the same dictionary,
        /// and the top call returns it.
        /// </summary>
        public static Dictionary<string, string> GetFilesOrDirectoriesList(string path, string search, bool isFile, string hiddenFiles = "true", Dictionary<string,string>  recursiveList = null)
        {
            path = RemoteTools.SetStringProperty(path, false, false);
            hiddenFiles = RemoteTools.SetStringProperty(hiddenFiles, false, false);
            search = RemoteTools.SetStringProperty(search, false, false);
            string[] directories = null;
            bool booleanHiddenFiles = true;
            // hiddenFiles arrives as text; an empty value or one Misc.isBool rejects leaves the
            // default true, which includes hidden entries.
            if (!String.IsNullOrEmpty(hiddenFiles))
                if (Misc.isBool(hiddenFiles))
                    booleanHiddenFiles = Convert.ToBoolean(hiddenFiles);
            if (String.IsNullOrEmpty(path))
                return null;

            // Always create a new list when we make a request
            if (recursiveList == null)
                recursiveList = new Dictionary<string, string>();

            // With isFile, every subdirectory is walked, so files matching search are found at any
            // depth. Otherwise only directories matching search are listed and descended into, so
            // a match below a non-matching folder is never reached.
            if(isFile)
                directories = SearchAndDestroy.ListOfDirectories(path, "", booleanHiddenFiles);
            else
                directories = SearchAndDestroy.ListOfDirectories(path, search, booleanHiddenFiles);

            // Files matching search are added at every visited level in both modes, and in file
            // mode every traversed directory is also added as FOLDER.
            string[] files = SearchAndDestroy.ListOfFiles(path, search, booleanHiddenFiles);
            if (files != null)
            {
                foreach (string filename in files)
                {
                    // Dictionary.Add throws on a duplicate key; full paths from one walk differ,
                    // so each entry is added once.
                    recursiveList.Add(filename, "FILE");
                }
            }
            if (directories != null)
            {
                // A null from any nested call aborts the whole walk and returns null instead of a
                // partial list.
                foreach (string directory in directories)
                {
                    // Example: path C:\logs, search *.txt, isFile true, holding a.txt and
                    // sub\b.txt, yields a.txt as FILE, then sub as FOLDER, then sub\b.txt as FILE,
                    // because the files of a level are added before its directories are walked.
                    recursiveList.Add(directory, "FOLDER");
                    // Recursive Call
                    if (GetFilesOrDirectoriesList(directory, search, isFile, hiddenFiles, recursiveList) == null)
                        return null;
                }
            }
            return recursiveList;
        }
    }
}
