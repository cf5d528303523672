/*
 * Lists the files in a directory on a remote Linux host over SFTP, and reads, replaces or deletes
 * values in local XML files, logging each step through Program.logger when debug is set. The SFTP
 * lister reuses the class-wide sftp connection and reconnects to Program.remoteMachine with
 * Program.credential and Program.privateKey when needed. It walks one directory listing and calls
 * itself for subdirectories when recursion is on, merging the child results into one map from name
 * to time that it returns sorted by key. The three local XML methods share one shape: they turn
 * string flags into booleans, build a list of target files (either one path, or a directory search
 * when recursive is "true"), and pass each file to Tools.XMLParseTools. A flag argument counts
 * only when Tools.Misc.isBool accepts its string; otherwise it stays false.
 */
using System;
using System.IO;
using System.Linq;
using Chilkat;
using System.Management;
using System.Data.Common;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Returns a map from file name (or full remote path when fullName is "true") to the
        /// entry's last access time, sorted by key. On failure the returned map may be empty or
        /// partial and errorMessage holds the reason; on success errorMessage ends up empty. The
        /// remoteMachine argument is normalized but the connection itself is made to
        /// Program.remoteMachine. processContinue marks a nested recursive call, and such a call
        /// skips closing its directory handle.
        /// </summary>
        public static Dictionary<string, DateTime> LinuxGetFilesList(string path,
    string fullName,
    string recursive,
    string searchPattern,
    string searchContains,
    string excludePattern,
    string remoteMachine,
    ref string errorMessage,
    bool debug = true,
    bool processContinue = false)
        {
            #region init
            remoteMachine = SetStringProperty(remoteMachine, false, false);
            path = SetStringProperty(path, true, false);
            fullName = SetStringProperty(fullName, true, false);
            searchPattern = SetStringProperty(searchPattern, true, false);
            searchContains = SetStringProperty(searchContains, true, false);
            excludePattern = SetStringProperty(excludePattern, true, false);
            recursive = SetStringProperty(recursive, true, false);

            string filePath = string.Empty;
            bool recursiveFlag = false;
            bool searchContainsFlag = false;
            bool fullNameFlag = false;


            // fileName collects entries in discovery order and is returned as-is on every early
            // exit; fileNameSorted is built from it only after a complete walk and is what a
            // successful call returns.
            Dictionary<string, DateTime> fileName = new Dictionary<string, DateTime>();
            Dictionary<string, DateTime> fileNameSorted = new Dictionary<string, DateTime>();

            List<string> fileNamekeySorted = new List<string>();

            #endregion

            // An empty pattern becomes "*", and the later check for exactly "*" then accepts every
            // regular file.
            if (string.IsNullOrEmpty(searchPattern)) { searchPattern = "*"; }


            // The trailing slash lets entry names be appended directly, e.g. "/var/log" becomes
            // "/var/log/" and the file "app.txt" becomes the key "/var/log/app.txt" in fullName
            // mode.
            if (string.IsNullOrEmpty(path)) { path = "./"; }
            else
            {
                if (!path.EndsWith("/")) { path = path + "/"; }
            }

            // Each of the three flags stays false when its string is empty or is not accepted by
            // Tools.Misc.isBool, so Convert.ToBoolean only sees strings that passed that check.
            if (!string.IsNullOrEmpty(searchContains))
            {
                if (Tools.Misc.isBool(searchContains))
                {
                    searchContainsFlag =
                System.Convert.ToBoolean(searchContains);
                }
            }

            if (!string.IsNullOrEmpty(fullName))
            {
                if (Tools.Misc.isBool(fullName))
                {
                    fullNameFlag =
                System.Convert.ToBoolean(fullName);
                }
            }

            if (!string.IsNullOrEmpty(recursive))
            {
                if (Tools.Misc.isBool(recursive))
                {
                    recursiveFlag =
                System.Convert.ToBoolean(recursive);
                }
            }

            if (debug)
            {
                Program.logger.WriteInfo("GetFilesList in linux directory: [" + path + "]......");
            }
            try
            {
                bool success = false;

                string handle = string.Empty;
                errorMessage = string.Empty;

                bool includeEntry = false;

                // The sftp field is shared by every call, including the recursive ones, so a
                // connection opened here is reused for all subdirectories. The timeouts are set
                // after SFtpConnect returns, so they govern later operations on this object rather
                // than this connect.
                if (!sftp.IsConnected)
                {
                    sftp = new Chilkat.SFtp();
                    sftp = SFtpConnect(Program.remoteMachine,
                        Program.credential.UserName, Program.credential.Password, Program.privateKey, true);
                    sftp.ConnectTimeoutMs = Program.linuxConnectTimeoutMs;
                    sftp.IdleTimeoutMs = Program.linuxConnectTimeoutMs;
                }

                handle = sftp.OpenDir(path);

                // When OpenDir gives no handle, the connection is rebuilt once and OpenDir is
                // retried before any error is reported.
                if (handle == null)
                {
                    sftp = new Chilkat.SFtp();
                    sftp = SFtpConnect(Program.remoteMachine,
                        Program.credential.UserName, Program.credential.Password, Program.privateKey, true);

                    handle = sftp.OpenDir(path);
                }



                // The message is taken from sftp.LastErrorText with Tools.Misc.GetValueFromString,
                // trying the ": NoSuchFile: " / "Error: (" markers first and the "Error: " / "
                // Server SSH_FX_" markers second; an extracted "NoSuchFile" becomes the "No such
                // directory" text, any other value is appended to a generic failure.
                if (handle == null)
                {
                    //使用的是：Error: (1) 2:No such file.的格式！

                    errorMessage = string.Empty;
                    errorMessage = Tools.Misc.GetValueFromString(sftp.LastErrorText,
                        ": NoSuchFile: ", "Error: (", true);
                    //从括弧中提取字符串
                    if (string.IsNullOrEmpty(errorMessage)) 
                    {
                        errorMessage = Tools.Misc.GetValueFromString(
                            sftp.LastErrorText, "Error: ", " Server SSH_FX_", true);
                    }


                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        if (errorMessage == "NoSuchFile")
                        {
                            errorMessage = "No such directory! [" + path + "]";
                        }
                        else
                        {
                            errorMessage = "Fail to open directory! [" + path + "] Error:  " + errorMessage;
                        }
                    }
                    else
                    {
                        errorMessage = "Fail to open directory! [" + path + "]";
                    }

                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed!", false);
                        Program.logger.WriteLineError(
                            errorMessage,
                            1);
                    }

                    // Returning the still-empty map lets a recursive parent treat an unopenable
                    // subdirectory like an empty one and record it with a trailing "/" key.
                    return fileName;
                }

                SFtpDir dirListing = null;

                // ReadDir is called once for the handle, so the entries processed are exactly
                // those that one read returns.
                dirListing = sftp.ReadDir(handle);
                if (dirListing == null)
                {
                    errorMessage = "The directory read failed! path: [" + path + "]";
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed!", false);
                        Program.logger.WriteLineError(
                            "The directory read failed! path: [" + path + "]" + sftp.LastErrorText,
                            1);
                    }
                    return fileName;
                }

                int i = 0;
                int n;

                n = dirListing.NumFilesAndDirs;
                if (n != 0)
                {
                    for (i = 0; i <= n - 1; i++)
                    {
                        SFtpFile sFtpFile = null;

                        // includeEntry is reset for each entry. Exclusion is a plain substring
                        // test on the bare name with each non-empty piece of excludePattern split
                        // by Program.delimiters, e.g. "tmp" drops both "tmp" and "a.tmp.log"; it
                        // applies to directories too, so an excluded directory is never descended
                        // into.
                        sFtpFile = dirListing.GetFileObject(i);
                        includeEntry = true;

                        if (!string.IsNullOrEmpty(excludePattern))
                        {
                            string[] patternList = excludePattern.Split(Program.delimiters);
                            foreach (string pattern in patternList)
                            {
                                if (!string.IsNullOrEmpty(pattern))
                                {
                                    if (sFtpFile.Filename.Contains(pattern))
                                    {
                                        includeEntry = false;
                                        break;
                                    }
                                }
                            }
                        }

                        if (!includeEntry) { continue; }

                        // Directories are only visited when recursion is on; when it is off they,
                        // like any entry whose type is not "regular", are skipped entirely. The
                        // nested call runs with debug false, so only a progress dot is printed per
                        // subdirectory.
                        if (sFtpFile.FileType.ToLower() == "directory"
                            && recursiveFlag)
                        {
                            //递归查找子系统！（递归调用本级函数！）
                            if (debug)
                            {
                                System.Console.Write(".");
                            }

                            // The child gets the raw string flags and parses them again, and its
                            // keys follow the same fullName choice. Because errorMessage is passed
                            // by ref, a child's message overwrites the parent's value until the
                            // parent resets it after its own walk.
                            Dictionary<string, DateTime> FilesInChildDir
                                = RemoteTools.LinuxGetFilesList(path + sFtpFile.Filename,
                                                fullName,
                                                recursive,
                                                searchPattern,
                                                searchContains,
                                                excludePattern,
                                                remoteMachine,
                                                ref errorMessage,
                                                false,    //debug
                                                true    //processContinue
                                                );

                            // A key already present keeps its first value, so in bare-name mode a
                            // same-named file found earlier in another directory wins.
                            if (FilesInChildDir.Keys.Count != 0)
                            {
                                foreach (var item in FilesInChildDir)
                                {
                                    if (!fileName.ContainsKey(item.Key))
                                        fileName.Add(item.Key, item.Value);
                                }
                            }
                            else
                            {
                                // A subdirectory that yields no files still appears as a key
                                // ending in "/" with default(DateTime), i.e. DateTime.MinValue,
                                // and this key is always the full path, e.g. "/var/" plus "logs"
                                // gives "/var/logs/".
                                DateTime tempDateTime = default(DateTime);

                                if (!fileName.ContainsKey(path + sFtpFile.Filename))
                                    fileName.Add(path + sFtpFile.Filename + "/",
                                        tempDateTime);
                            }
                        } //向上递归
                        else if (sFtpFile.FileType.ToLower() ==
          "regular")
                        {
                            //开始添加所有文件！

                            bool includeSearch = false;

                            if (sFtpFile.FileType.ToLower() == "regular")
                            {
                                // This duplicate check uses the bare file name even in fullName
                                // mode, where the keys are full paths.
                                if (!fileName.Keys.Contains(sFtpFile.Filename))
                                {
                                    // Each non-empty pattern is tried in turn, and the first
                                    // pattern that matches stops the loop with includeSearch set.
                                    string[] patterns =
                                        searchPattern.Split(Program.delimiters);

                                    #region SearchPattern4
                                    if (patterns.Length != 0)
                                    {
                                        includeSearch = false;

                                        #region 搜索框支持通配符！
                                        foreach (string pattern in patterns)
                                        {
                                            if (string.IsNullOrEmpty(pattern))
                                                continue;

                                            // A pattern with one or two asterisks reduces to a
                                            // substring test on its first non-empty piece. Traces:
                                            // "*.txt" splits into "" and ".txt" and tests
                                            // Contains(".txt"); "ab*" splits into "ab" and "" and
                                            // tests Contains("ab"); "*ara*" splits into "", "ara"
                                            // and "" and tests Contains("ara"). With three or more
                                            // asterisks this block is skipped and only the suffix
                                            // test below applies.
                                            if (pattern.Contains("*")) //带星号通配方式！
                                            {
                                                string name4wildcard = string.Empty;
                                                string[] namesplit = pattern.Split('*');

                                                if (namesplit.Length <= 3)  //通配符只搜索了2个以下！
                                                {
                                                    foreach (string name in namesplit)
                                                    {
                                                        if (!string.IsNullOrEmpty(name))
                                                        {
                                                            name4wildcard = name;
                                                            break;
                                                        }
                                                    }

                                                    if (namesplit.Length == 3)
                                                    {
                                                        //3星通配模式！
                                                        //*ara*  ：aaa.file
                                                        if (sFtpFile.Filename.Contains(name4wildcard))
                                                        {
                                                            includeSearch = true;
                                                            break;
                                                        }
                                                    }

                                                    // For "a*r" the pieces are "a" and "r", but
                                                    // name4wildcard is the first one, "a", so the name
                                                    // only has to contain "a".
                                                    if (!string.IsNullOrEmpty(namesplit[1])
                                                        && namesplit.Length == 2)
                                                    {
                                                        //2星通配模式！
                                                        //a*r   ： aaa...r

                                                        if (sFtpFile.Filename.Contains(name4wildcard))
                                                        {
                                                            includeSearch = true;
                                                            break;
                                                        }
                                                    }

                                                    if (!string.IsNullOrEmpty(namesplit[0]))
                                                    {
                                                        //后面带通配符模式！
                                                        //aa*  ：aaa.file
                                                        if (sFtpFile.Filename.Contains(name4wildcard))
                                                        {
                                                            includeSearch = true;
                                                            break;
                                                        }
                                                    }

                                                    if (namesplit.Length == 2
                                                        && string.IsNullOrEmpty(namesplit[0])
                                                        && !string.IsNullOrEmpty(namesplit[1]))
                                                    {
                                                        //前面带通配符模式
                                                        //*.txt : ***.txt

                                                        if (sFtpFile.Filename.Contains(name4wildcard))
                                                        {
                                                            includeSearch = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            // Every pattern, with or without asterisks, also gets
                                            // a suffix test against the full remote path with
                                            // backslashes turned into slashes, e.g. "logs\app.txt"
                                            // matches "/var/logs/app.txt", and an exact name
                                            // "app.txt" matches only names ending in it.
                                            filePath = path + sFtpFile.Filename;
                                            if (filePath.EndsWith(pattern.Replace("\\", "/")))
                                            {
                                                includeSearch = true;
                                                break;
                                            }
                                        }
                                        #endregion
                                    }


                                    #endregion

                                    // A lone "*" splits into two empty pieces and matches nothing
                                    // above, so it is accepted here; a searchPattern that merely
                                    // contains "*" among other patterns does not take this
                                    // shortcut.
                                    if (string.IsNullOrEmpty(searchPattern) || searchPattern == "*")
                                    {
                                        includeSearch = true;
                                    }

                                    if (includeSearch)  //搜索区域！
                                    {
                                        // The stored value is the entry's LastAccessTime from the
                                        // listing, whichever key form is used.
                                        if (fullNameFlag)
                                        { 
                                            if (!fileName.Keys.Contains(path + sFtpFile.Filename))
                                            {
                                                fileName.Add(path + sFtpFile.Filename,
                                            sFtpFile.LastAccessTime);
                                            }
                                        }
                                        else //不添加路径的版本
                                        {
                                            if (!fileName.Keys.Contains(sFtpFile.Filename))
                                            {
                                                fileName.Add(sFtpFile.Filename,
                                                sFtpFile.LastAccessTime);
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                // Only the outermost call, where processContinue is false, closes its handle;
                // nested calls skip CloseHandle.
                if (!processContinue)
                {
                    success = sftp.CloseHandle(handle);
                }

            }
            catch (Exception e)
            {
                // On an exception the map built so far is returned unsorted, and the message
                // carries the exception text.
                errorMessage = "Linux sftp failure for reading file(s) in Linux directory: " + e.Message;
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed!", false);
                    Program.logger.WriteLineError(
                    errorMessage,
                    1);
                }
                return fileName;
            }

            // An empty result after a complete walk is reported as a warning naming the search
            // pattern, and the empty map is returned.
            errorMessage = string.Empty;
            if (fileName.Count == 0)
            {
                if (!recursiveFlag)
                {
                    errorMessage = "Count not find file(s) in Linux directory: [" + path
                        + "], Searching pattern is :[" + searchPattern + "].";
                }
                else
                {
                    errorMessage = "Count not find file(s) in Linux directory and all the child diroctory " +
                        "of: [" + path
                        + "], Searching pattern is :[" + searchPattern + "].";
                }
                if (debug)
                {
                    Program.logger.WriteLineRed("Failed!", false);
                    Program.logger.WriteLineWarning(errorMessage);
                }

                return fileName;
            }
            #region SortDictionary

            try
            {
                // Keys are sorted with the default string comparer and copied into the new
                // dictionary in that order; the values are looked up from the unsorted map.
                fileNamekeySorted = fileName.Keys.ToList();
                fileNamekeySorted.Sort();

                foreach (string item in fileNamekeySorted)
                {
                    fileNameSorted.Add(item, fileName[item]);
                }
            }
            catch (Exception ee)
            {

            }
            #endregion

            if (debug)
            {
                Program.logger.WriteLineGreen("Successful!", false);
                try
                {
                    string tempStr = string.Empty;
                    // Each key is logged on its own line in sorted order.
                    foreach (var id in fileNameSorted.Keys)
                    {
                        tempStr = tempStr +
                        id + Environment.NewLine;
                    }

                    if (!string.IsNullOrEmpty(tempStr))
                    {
                        Program.logger.WriteLineDim(tempStr);
                    }

                }
                catch (Exception ee)
                {

                }
            }

            return fileNameSorted;
        }

        /// <summary>
        /// Replaces oldValue with newValue, scoped by tagParent, through
        /// Tools.XMLParseTools.StringReplacer, either in one local file or in every file a
        /// recursive search finds. In single-file mode the first result is returned at once. In
        /// recursive mode failures are logged as warnings, successes are counted, and the result of
        /// the last file processed is returned. The "Success!" line is written even when debug is
        /// false.
        /// </summary>
        public static bool LocalSearchAndReplace(
    string fileName,
    string oldValue,
    string newValue,
    string recursive,
    string tagParent,
    bool debug = true
    )
        {
            string errorMessage = string.Empty;
            bool sqlReplacer = false;

            //===========================================
            //init！
            //===========================================
            fileName = SetStringProperty(fileName, true, false);
            oldValue = SetStringProperty(oldValue, true, false);
            newValue = SetStringProperty(newValue, true, false);
            tagParent = SetStringProperty(tagParent, true, false);

            bool recursiveFlag = false;
            string[] files = null;
            List<string> filesListMerge = new List<string>();
            int successCount = 0;

            if (Tools.Misc.isBool(recursive))
            {
                recursiveFlag = Convert.ToBoolean(recursive);
            }

            if (recursiveFlag)
            {
                string wildcard = string.Empty;
                string pathName = string.Empty;

                try
                {
                    // Detects a trailing wildcard made of "*" plus four characters, e.g.
                    // "C:\cfg\*.xml" splits into "C:\cfg\" and ".xml", so wildcard becomes "*.xml"
                    // and fileName the folder. A name shorter than five characters throws here;
                    // the catch ignores it and no wildcard is taken.
                    if (fileName[fileName.Length - 5] == '*')
                    {
                        string[] filePathSlipter = fileName.Split('*');
                        if (filePathSlipter.Length == 2)
                        {
                            wildcard = "*" + filePathSlipter[1];
                            fileName = filePathSlipter[0];
                        }
                    }
                }
                catch (Exception e)
                {

                }

                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(fileName);

                // Without a wildcard the last path segment becomes the search pattern and the rest
                // becomes the folder, e.g. "C:\cfg\app.xml" searches "C:\cfg\" and all its
                // subfolders for files named "app.xml".
                if (string.IsNullOrEmpty(wildcard))
                {
                    //纯文件夹名称！
                    wildcard = d.Name;
                    pathName = d.FullName.Replace(d.Name, "");
                }
                else  //带通配符的文件夹！
                {
                    pathName = d.FullName;
                }

                string searchPattern = string.Empty;

                // If folder plus pattern names an existing directory, that whole directory is
                // searched with "*.*" instead, e.g. "C:\cfg" gives folder "C:\", pattern "cfg",
                // which exists, so every file under "C:\cfg" is taken.
                if (System.IO.Directory.Exists(pathName + wildcard))
                {
                    wildcard = string.Empty;
                    pathName = d.FullName;
                }

                if (!string.IsNullOrEmpty(pathName))
                {
                    // A missing folder ends the call with false before any file is touched.
                    if (!System.IO.Directory.Exists(pathName))
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineError(
                            "Input fileName Replacement failure, " +
                            "there is no such fileName existented: " + pathName + "." +
                            "Procedures Cancelled.", 1);
                        }

                        return false;
                    }

                    if (string.IsNullOrEmpty(wildcard))
                    {
                        searchPattern = "*.*";
                    }
                    else
                    {
                        searchPattern = wildcard;
                    }

                    if (recursiveFlag)
                    {
                        files =
                            System.IO.Directory.GetFiles(pathName, searchPattern,
                            System.IO.SearchOption.AllDirectories);
                    }
                    else
                    {
                        files =
                            System.IO.Directory.GetFiles(pathName, searchPattern,
                            System.IO.SearchOption.TopDirectoryOnly);
                    }
                }

                // When the search finds nothing, the current fileName (the folder, if a wildcard
                // was split off) is used as the single target, so the loop still runs once.
                if (files != null && files.Length != 0)
                {
                    filesListMerge.AddRange(files);
                }
                else
                {
                    filesListMerge.Add(fileName);
                }
            }
            else
            {
                filesListMerge.Add(fileName);
            }


            foreach (string fileFullName in filesListMerge)
            {
                if (debug)
                {
                    Program.logger.WriteInfo(
                        "Trying to replace the value: " + oldValue
                        + " to new value: " + newValue
                        + " from file: [" + fileFullName
                        + "]....");
                }

                // errorMessage is passed by ref on each iteration, so after the loop it holds the
                // value left by the last file.
                sqlReplacer =
                    Tools.XMLParseTools.StringReplacer(
                    fileFullName, oldValue, newValue,
                    tagParent,
                    true,
                    ref errorMessage);

                // Single-file mode stops at the first failure with an error log; recursive mode
                // downgrades it to a warning and continues with the next file.
                if (!sqlReplacer)
                {
                    if (!recursiveFlag)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed!", false);
                            Program.logger.WriteLineError(
                                errorMessage,
                                1);
                        }
                        return false;
                    }
                    else
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed!", false);
                            Program.logger.WriteLineWarning(errorMessage);
                        }
                    }


                }
                else
                {
                    Program.logger.WriteLineGreen("Success!", false);
                    if (!recursiveFlag)
                    {
                        return true;
                    }
                    else
                    {
                        successCount++;
                    }
                }
            }

            // The summary is printed only in recursive mode and only when at least one file
            // succeeded; the return value still reflects only the last file.
            if (recursiveFlag)
            {
                if (successCount != 0)
                {
                    Program.logger.WriteLineSuccess(successCount +
                        " file(s) VALUE REPLACEMENT successfully.");
                }
            }

            return sqlReplacer;
        }

        /// <summary>
        /// Reads the values of tag under tagParent from one local XML file through
        /// Tools.XMLParseTools.ReadValueByTag and logs them. Returns true when values were found,
        /// or when none were found and no error message was set; returns false on an empty fileName
        /// or tag, on a file that cannot be read twice in a row, or on a reported error. The
        /// single-entry list keeps the same loop shape as the other XML methods.
        /// </summary>
        public static bool LocalReadXMLValueByTag(string fileName, string tagParent, string tag,
bool debug = true)
        {
            string errorMessage = string.Empty;
            bool success = false;

            fileName = SetStringProperty(fileName, true, false);
            tag = SetStringProperty(tag, true, false);
            tagParent = SetStringProperty(tagParent, true, false);

            List<string> filesListMerge = new List<string>();
            filesListMerge.Add(fileName);


            foreach (string fileFullName in filesListMerge)
            {
                if (debug)
                {
                    Program.logger.WriteInfo(
                        "Trying to find XML information by tag: [" + tag
                        + "] from the file: [" + fileFullName
                        + "]...");
                }


                // These input checks sit inside the loop, so the "Trying to find" line is logged
                // before an empty fileName or tag is rejected.
                if (string.IsNullOrEmpty(fileName))
                {
                    errorMessage = "Input fileName is empty.";
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed!", false);
                        Program.logger.WriteLineError(
                            errorMessage,
                            1);
                    }
                    return false;
                }

                if (string.IsNullOrEmpty(fileFullName))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(tag))
                {
                    errorMessage = "You have to input your tag keyword for XML reading!";
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed!", false);
                        Program.logger.WriteLineError(
                            errorMessage,
                            1);
                    }
                    return false;
                }


                List<string> readResult = new List<string>();

                // A null result gets one retry after Tools.Misc.Pause("5", false); a second null
                // ends the call with false and the generic "not existed or not XML" message.
                readResult =
                    Tools.XMLParseTools.ReadValueByTag(fileFullName, tag, tagParent,
                    ref errorMessage);
                if (readResult == null)
                {
                    Tools.Misc.Pause("5", false);    //兼容主流挂载服务器！
                    readResult =
                    Tools.XMLParseTools.ReadValueByTag(fileFullName, tag, tagParent,
                    ref errorMessage);
                    if (readResult == null)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed!", false);
                            Program.logger.WriteLineError(
                                "The file is not existed or it is not XML file format",
                                1);
                        }
                        return false;
                    }
                }


                // An empty list counts as a failure only when ReadValueByTag set errorMessage;
                // otherwise it is a success with a warning that the tag may be wrong.
                if (readResult.Count == 0)
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed!", false);
                            Program.logger.WriteLineError(
                                "Error: " + errorMessage,
                                1);
                        }
                        success = false;
                    }
                    else
                    {
                        //没有搜索到结果，但是没有错误！整体还是通知好了！
                        if (debug)
                        {
                            Program.logger.WriteLineYellow("No results!", false);
                            Program.logger.WriteLineWarning(
                                "Your keyword: [" + tag + "] " +
                                "might not be a legal keyword, " +
                                "please check it again!");
                        }
                        success = true;
                    }
                }
                else
                {
                    string retPrintout = string.Empty;
                    int count = 0;

                    // Values are joined with newlines and no trailing newline, e.g. "a" and "b"
                    // give "a" newline "b"; count ends equal to readResult.Count, which is at
                    // least one in this branch.
                    foreach (var item in readResult)
                    {
                        count++;
                        if (readResult.Count != count)
                        {
                            retPrintout =
                                retPrintout + item + Environment.NewLine;
                        }
                        else
                        {
                            retPrintout =
                                            retPrintout + item;
                        }
                    }

                    if (count != 0)
                    {
                        if (debug)
                        {
                            if (count == 1)
                            {
                                Program.logger.WriteLineGreen("Successfully found " +
                                    count +
                                    " piece of value output below!", false);
                            }
                            else
                            {
                                Program.logger.WriteLineGreen("Successfully found " +
                                    count +
                                    " pieces of values output below!", false);
                            }

                            Program.logger.WriteLineBold(retPrintout);
                        }
                    }

                    // success is set here regardless of debug, so a silent call still reports
                    // found values as true.
                    success = true;

                }

            }
            return success;
        }


        /// <summary>
        /// Deletes the XML elements named by tagParent, or passes remarkFlag to DeleteValueByTag
        /// when remark is "true" (the log then says remark instead of delete), in one local file or
        /// in every file a recursive search finds. Failures, successes and the return value follow
        /// the same rules as LocalSearchAndReplace: in recursive mode the last file's result is
        /// returned.
        /// </summary>
        public static bool LocalDeleteXMLValueByTag(string fileName, string tagParent,
            string recursive, string remark,
            bool debug = true)
        {
            string errorMessage = string.Empty;
            bool success = false;

            //===========================================
            //init！
            //===========================================
            fileName = SetStringProperty(fileName, true, false);
            remark = SetStringProperty(remark, true, false);
            recursive = SetStringProperty(recursive, true, false);
            tagParent = SetStringProperty(tagParent, true, false);

            bool remarkFlag = false;
            bool recursiveFlag = false;
            string[] files = null;
            List<string> filesListMerge = new List<string>();
            int successCount = 0;

            if (Tools.Misc.isBool(recursive))
            {
                recursiveFlag = Convert.ToBoolean(recursive);
            }

            if (Tools.Misc.isBool(remark))
            {
                remarkFlag = Convert.ToBoolean(remark);
            }

            if (recursiveFlag)
            {
                //只删除主体部分的文件夹内容！
                //===========================================
                //通配符解释器
                //===========================================
                //为了兼容通配符！
                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(fileName);
                // Unlike LocalSearchAndReplace there is no separate split on "*": the last path
                // segment is used directly as the search pattern, e.g. "C:\cfg\app.xml" looks for
                // every "app.xml" under "C:\cfg\".
                string pathName = d.FullName.Replace(d.Name, "");    //去掉文件名relative的path！作为路径的唯一通配时，"*.*"

                string wildcard = d.Name;
                string searchPattern = string.Empty;

                // A fileName that names an existing directory is searched in full with "*.*", e.g.
                // "C:\cfg" takes every file beneath it.
                if (System.IO.Directory.Exists(pathName + wildcard))
                {
                    wildcard = string.Empty;
                    pathName = d.FullName;
                }

                if (!string.IsNullOrEmpty(pathName))
                {
                    if (!System.IO.Directory.Exists(pathName))
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineError(
                            "Input fileName deletion failure, " +
                            "there is no such fileName existented: " + pathName + "." +
                            "Procedures Cancelled.", 1);
                        }

                        return false;
                    }

                    if (string.IsNullOrEmpty(wildcard))
                    {
                        searchPattern = "*.*";
                    }
                    else
                    {
                        searchPattern = wildcard;
                    }

                    if (recursiveFlag)
                    {
                        files =
                            System.IO.Directory.GetFiles(pathName, searchPattern,
                            System.IO.SearchOption.AllDirectories);
                    }
                    else
                    {
                        files =
                            System.IO.Directory.GetFiles(pathName, searchPattern,
                            System.IO.SearchOption.TopDirectoryOnly);
                    }
                }

                // When the search finds nothing, fileName itself becomes the single target so the
                // loop runs once.
                if (files != null && files.Length != 0)
                {
                    filesListMerge.AddRange(files);
                }
                else
                {
                    filesListMerge.Add(fileName);
                }
            }
            else
            {
                filesListMerge.Add(fileName);
            }



            foreach (string fileFullName in filesListMerge)
            {
                if (debug)
                {
                    if (remarkFlag)
                    {
                        Program.logger.WriteInfo(
                        "Trying to remark the XML tag: " + tagParent +
                        " from file: " + fileFullName + " " + "....");
                    }
                    else
                    {
                        Program.logger.WriteInfo(
                        "Trying to Delete XML tag: " + tagParent +
                        " from file: " + fileFullName + " " + "....");
                    }

                }

                // These checks run inside the loop after the "Trying" log, so an empty fileName or
                // tagParent returns false even in recursive mode, on the first file.
                if (string.IsNullOrEmpty(fileName))
                {
                    errorMessage = "Input fileName is empty.";
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed!", false);
                        Program.logger.WriteLineError(
                            errorMessage,
                            1);
                    }
                    return false;
                }

                if (string.IsNullOrEmpty(fileFullName))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(tagParent))
                {
                    errorMessage = "No XML tag inputed.";
                    if (debug)
                    {
                        Program.logger.WriteLineRed("Failed!", false);
                        Program.logger.WriteLineError(
                            errorMessage,
                            1);
                    }
                    return false;
                }

                // remarkFlag decides between the two actions; errorMessage is passed by ref and
                // keeps the value left by the last file.
                success = Tools.XMLParseTools.DeleteValueByTag(fileFullName, tagParent, remarkFlag, true, ref errorMessage);

                // Single-file mode stops at the first failure; recursive mode logs a warning and
                // goes on.
                if (!success)
                {
                    if (!recursiveFlag)
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed!", false);
                            Program.logger.WriteLineError(
                                errorMessage,
                                1);
                        }

                        return false;
                    }
                    else
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineRed("Failed!", false);
                            Program.logger.WriteLineWarning(errorMessage);
                        }
                    }
                }
                else
                {
                    Program.logger.WriteLineGreen("Successful!", false);
                    if (!recursiveFlag)
                    {

                        return true;
                    }
                    else
                    {
                        successCount++;
                    }
                }
            }


            //===========================================================
            //自行递归处理
            //===========================================================
            if (recursiveFlag)
            {
                if (successCount != 0)
                {
                    Program.logger.WriteLineSuccess(
                        successCount + " file(s) XML Tags DELETED successfully."
                        );
                }
            }

            // In recursive mode this is the last file's result, not an aggregate of all files.
            return success;
        }






    } //class
}
