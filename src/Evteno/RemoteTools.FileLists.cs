/*
 * Both methods list entries under a root path on the local machine or a remote one, and return a
 * dictionary of names to last access times, sorted by name. Each one first runs its string inputs
 * through SetStringProperty and turns the "True"/"False" strings into flags. It then checks the
 * path and the credential, confirms the root with IsDirectoryExist, and searches inside a
 * Tools.NetworkConnection. Search patterns are split by Program.delimiters. Exclude patterns are
 * matched as plain substrings against the name and the folder part below the root. A failed check
 * or a caught exception sets errorMessage and returns null. GetFilesAndDirectoriesList also
 * records folders that hold no matching file, while GetFilesList returns files only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tools;
namespace Evteno {	public partial class RemoteTools {
		/// <summary>
		/// Returns a dictionary with file or directory name/LastAccessTime key/value.
		/// If remote is False, then remoteMachine parameter is not necessary. Provides possible error message in errorMessage parameter and debug output if debug is True.
		/// </summary>
		/// <param name="path">Search root path.</param>
		/// <param name="recursive">With or without subdirectories. Valid values are: True or False.</param>
		/// <param name="fullName">Return full names instead of names. Valid values are: True or False.</param>
		/// <param name="searchPattern">Search pattern. Can hold multiple patterns split by the delimiters. Empty uses the default pattern.</param>
		/// <param name="searchContains">Valid values are: True or False.</param>
		/// <param name="excludePattern">Excludes a file pattern.</param>
		/// <param name="errorMessage">Possible error message.</param>
		/// <param name="remoteMachine">Remote machine name.</param>
		/// <param name="credential">Credentials.</param>
		/// <param name="remote">Search on the remote machine; otherwise on the local machine.</param>
		/// <param name="debug">Enable debug output.</param>
		/// <returns>Dictionary(string, DateTime)</returns>
		public static Dictionary<string, DateTime> GetFilesAndDirectoriesList (string path, string fullName, string recursive, string searchPattern, string searchContains, string excludePattern, ref string errorMessage, string remoteMachine, System.Net.NetworkCredential credential, bool remote = true, bool debug = true) {
			// The inputs go through SetStringProperty before any check, so the emptiness tests
			// below see its output and not the raw arguments.
			remoteMachine = SetStringProperty (remoteMachine, false, false);
			path = SetStringProperty (path, true, false);
			fullName = SetStringProperty (fullName, true, false);
			searchPattern = SetStringProperty (searchPattern, true, false);
			excludePattern = SetStringProperty (excludePattern, true, false);
			searchContains = SetStringProperty (searchContains, true, false);
			var containsSearch = false;
			var getFullName = false;
			var IsRecursive = false;
			var dataFilesAndPathUri = new Dictionary<string, DateTime> ();
			var dataFilesAndPathOrdered = new Dictionary<string, DateTime> ();
			var skipThis = new List<string>();
			var directorySearchPattern = new string[] {
				
			};
			FileInfo fileInfo = null;
			DirectoryInfo directoryInfo = null;
			// For a local search the machine name replaces whatever was passed, so
			// IsDirectoryExist and the network connection still get a host name.
			if (!remote) {
				remoteMachine = Environment.MachineName;
			}
			// Each flag stays false unless its string is non-empty and Misc.isBool accepts it. For
			// example, recursive "True" sets IsRecursive, while null or an unparsable string
			// leaves it false.
			if (System.String.IsNullOrEmpty(searchContains) || !Misc.isBool(searchContains)) {
			} else {
				containsSearch = Convert.ToBoolean (searchContains);
			}
			if (System.String.IsNullOrEmpty(recursive) || !Misc.isBool(recursive)) {
			} else {
				IsRecursive = Convert.ToBoolean (recursive);
			}
			if (System.String.IsNullOrEmpty(fullName) || !Misc.isBool(fullName)) {
			} else {
				getFullName = Convert.ToBoolean (fullName);
			}
			// An empty pattern falls back to Program.glCon.AllInAll before the split below.
			if (System.String.IsNullOrEmpty(searchPattern)) {
				searchPattern = Program.glCon.AllInAll;
			}
			if (debug) {
				Program.logger.WriteInfo(Program.glCon.PathSEARCHING + path + "'");
			}
			// The path and credential checks run before any file system access. Each sets
			// errorMessage and returns null, so callers must test the result for null. A null
			// credential passes; only a non-null credential with an empty user name is rejected.
			if (System.String.IsNullOrEmpty (path)) 
			{
				errorMessage = Program.glCon.PathISEMPTY;
				if (debug) {
					Program.logger.WriteLineRed (Program.glCon.BadPATH, false);
					Program.logger.WriteLineError (errorMessage, 1);
				}
				return null;
			}
			if (credential != null && System.String.IsNullOrEmpty (credential.UserName)) 
			{
				errorMessage = Program.glCon.UserNameISEMPTY;
				if (debug) {
					Program.logger.WriteLineRed (Program.glCon.BadUSER, false);
					Program.logger.WriteLineError (errorMessage, 1);
				}
				return null;
			}
			try {
				// The root is checked with the same machine name and credential before the
				// connection is opened, and a missing root returns null.
				if (!IsDirectoryExist(path, remoteMachine, credential))
				{
					errorMessage = Program.glCon.PathONDOESNTEXISTSTART + path + Program.glCon.ENDERROREND;
					if (debug) {
						Program.logger.WriteLineRed (Program.glCon.PathINVALIDERROR, false);
						Program.logger.WriteLineError (errorMessage, 1);
					}
					return null; 
				}
				// The using block keeps the connection open for the whole search and disposes it
				// on exit, also when an exception jumps to the catch below. The target is
				// Program.glCon.PathPRESTART followed by the machine name.
				using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Program.glCon.PathPRESTART + remoteMachine, credential))
				{
					fileInfo = null;
					directoryInfo = null;
					var dataFilesAndPath = new List<string>();
					var directoriesList = new List<string>();
					var directory =  string.Empty;
					// Each non-empty pattern is searched in turn and the results go into one list.
					// A path found by two patterns is therefore listed twice, and only its first
					// occurrence becomes a key below.
					directorySearchPattern = searchPattern.Split(Program.delimiters);
					foreach (var pattern in directorySearchPattern) {
						if (!string.IsNullOrEmpty (pattern)) {
							directoriesList.Add (path);
							if (IsRecursive) {
								// Every subfolder is searched; the pattern applies to files only.
								directoriesList.AddRange (Directory.GetDirectories (path, "*", SearchOption.AllDirectories));
							}
							foreach (var di in directoriesList) {
								directory = string.Empty;
								var dirFiles = Directory.GetFiles (di,pattern, SearchOption.TopDirectoryOnly);
								// A folder with no file matching the pattern is recorded itself,
								// with Program.glCon.StringBackSlash appended unless it already
								// ends with it. For example, an empty folder under the root is
								// added as its own path plus that suffix. Such entries reach the
								// DirectoryInfo branches below when FileInfo gives an empty Name.
								if (dirFiles.Length == 0) {
									if (!di.EndsWith (Program.glCon.StringBackSlash)) {
										directory = di + Program.glCon.StringBackSlash;
									} else {
										directory = di;
									}
									dataFilesAndPath.Add(directory);
								} else {
									dataFilesAndPath.AddRange (dirFiles);
								}
							}
						}
					}
					var IncludeThis = false;
					if (dataFilesAndPath == null) {
						errorMessage = Program.glCon.NOFILESFOUNDEMPY;
						if (debug) {
							Program.logger.WriteLineRed (Program.glCon.NOFILESFOUND, false);
							Program.logger.WriteLineError (errorMessage, 1);
						}
						return null;
					}
					// Each path is tested as a file and as a folder. Folder entries pass through
					// DirectoryInfo.Exists, and paths that exist as neither are skipped.
					foreach (var fileTocheck in dataFilesAndPath) {
						fileInfo = new System.IO.FileInfo (fileTocheck);
						directoryInfo = new System.IO.DirectoryInfo (fileTocheck);
						if (!fileInfo.Exists && !directoryInfo.Exists) {
							continue;
						}
						IncludeThis = true;
						// Exclusion is a case-sensitive substring test, not a wildcard, and the
						// first matching pattern ends the loop. For example, with root "C:\logs"
						// and file "C:\logs\old\a.txt", the pattern "old" excludes the file:
						// DirectoryName minus the root is "\old", which contains it. The pattern
						// "logs" would not, because the root is removed first.
						if (!string.IsNullOrEmpty (excludePattern)) 
						{
							directorySearchPattern = excludePattern.Split(Program.delimiters);
							foreach (var exPattern in directorySearchPattern) {
								if (!string.IsNullOrEmpty (exPattern) && fileInfo.Name.Contains (exPattern)) {
									IncludeThis = false;
									break;
								}
								else if (!string.IsNullOrEmpty (exPattern) && fileInfo.DirectoryName.Replace(path, string.Empty).Contains(exPattern)){
									IncludeThis = false;
									break;									
								}

							}
						}
						if (!IncludeThis) {
							continue;
						}
						// With fullName set, keys are full paths. An entry whose FileInfo name is
						// empty uses the full name from DirectoryInfo instead. The Contains check
						// skips duplicates so that Dictionary.Add does not throw.
						if (getFullName) {
							if (!dataFilesAndPathUri.Keys.Contains (fileInfo.FullName)) {
								if (!string.IsNullOrEmpty(fileInfo.Name))
								{
									dataFilesAndPathUri.Add (fileInfo.FullName, fileInfo.LastAccessTime);
								}
								else if (!string.IsNullOrEmpty(directoryInfo.FullName)) {
									dataFilesAndPathUri.Add (directoryInfo.FullName, directoryInfo.LastAccessTime);
								}
							}
						} else {


							// DirectoryInfo.Name is the last path segment for a file path and for
							// a folder path with a trailing separator, so it works as the
							// duplicate check for both kinds. Without fullName, same-named files
							// in different folders collapse to the first one found.
							if (!dataFilesAndPathUri.Keys.Contains (directoryInfo.Name))
							{
								if (!string.IsNullOrEmpty(fileInfo.Name))
								{							
									dataFilesAndPathUri.Add (fileInfo.Name, fileInfo.LastAccessTime);
								}
								else if (!string.IsNullOrEmpty(directoryInfo.Name))
								{
									dataFilesAndPathUri.Add(directoryInfo.Name, directoryInfo.LastAccessTime);
								}
							}
						}
					}
				} 
			} catch (Exception gde) {
				errorMessage = Program.glCon.SearchFileErrorContinues + gde.Message;
				if (debug) {
					Program.logger.WriteLineRed (Program.glCon.ErrorOccured, false);
					Program.logger.WriteLineError (errorMessage, 1);
				}
				return null;
			}
			try
			{
				// Keys are sorted with the default string comparison and copied into a second
				// dictionary in that order. That dictionary is the one returned and printed. An
				// exception here is swallowed, so the result holds whatever had been copied before
				// it.
				var keys = dataFilesAndPathUri.Keys.ToList();
				keys.Sort();
				foreach(string key in keys) {
				  dataFilesAndPathOrdered.Add(key, dataFilesAndPathUri[key]);
				}
			}
			catch (Exception) {
			}
			// The debug listing prints a green header and then each key dimmed. A printing error
			// is ignored and does not change the return value.
			if (debug) {
				Program.logger.WriteLineGreen (Program.glCon.SearchResults, false);
				try {
					foreach (string item in dataFilesAndPathOrdered.Keys) {
						Program.logger.WriteLineDim (item);
					}
				} catch (Exception) {
				}
			}
			return dataFilesAndPathOrdered;
		}
		/// <summary>
		/// Returns a dictionary with file name/LastAccessTime key/value.
		/// If remote is False, then remoteMachine parameter is not necessary. Provides possible error message in errorMessage parameter and debug output if debug is True.
		/// </summary>
		/// <param name="path">Search root path.</param>
		/// <param name="recursive">With or without subdirectories. Valid values are: True or False.</param>
		/// <param name="fullName">Return full names instead of names. Valid values are: True or False.</param>
		/// <param name="searchPattern">Search pattern. Can hold multiple patterns split by the delimiters. Empty uses the default pattern.</param>
		/// <param name="searchContains">Valid values are: True or False.</param>
		/// <param name="excludePattern">Excludes a file pattern.</param>
		/// <param name="errorMessage">Possible error message.</param>
		/// <param name="remoteMachine">Remote machine name.</param>
		/// <param name="credential">Credentials.</param>
		/// <param name="remote">Search on the remote machine; otherwise on the local machine.</param>
		/// <param name="debug">Enable debug output.</param>
		/// <returns>Dictionary(string, DateTime)</returns>
		public static Dictionary<string, DateTime> GetFilesList (string path, string fullName, string recursive, string searchPattern, string searchContains, string excludePattern, ref string errorMessage, string remoteMachine, System.Net.NetworkCredential credential, bool remote = true, bool debug = true) {
			// Preparation and validation match GetFilesAndDirectoriesList above; only the search
			// and the building of keys differ.
			remoteMachine = SetStringProperty (remoteMachine, false, false);
			path = SetStringProperty (path, true, false);
			fullName = SetStringProperty (fullName, true, false);
			searchPattern = SetStringProperty (searchPattern, true, false);
			excludePattern = SetStringProperty (excludePattern, true, false);
			searchContains = SetStringProperty (searchContains, true, false);
			var containsSearch = false;
			var getFullName = false;
			var IsRecursive = false;
			var dataFilesAndPathUri = new Dictionary<string, DateTime> ();
			var dataFilesAndPathOrdered = new Dictionary<string, DateTime> ();
			var directorySearchPattern = new string[] {};
			FileInfo fileInfo = null;
			// The local machine name stands in when remote is false, as in the method above.
			if (!remote) {
				remoteMachine = Environment.MachineName;
			}
			if (System.String.IsNullOrEmpty(searchContains) || !Misc.isBool(searchContains)) {
			} else {
				containsSearch = Convert.ToBoolean (searchContains);
			}
			if (System.String.IsNullOrEmpty(recursive) || !Misc.isBool(recursive)) {
			} else {
				IsRecursive = Convert.ToBoolean (recursive);
			}
			if (System.String.IsNullOrEmpty(fullName) || !Misc.isBool(fullName)) {
			} else {
				getFullName = Convert.ToBoolean (fullName);
			}
			if (System.String.IsNullOrEmpty(searchPattern)) {
				searchPattern = Program.glCon.AllInAll;
			}
			if (debug) {
				Program.logger.WriteInfo(Program.glCon.PathSEARCHING + path + "'");
			}
			// Each failed check sets errorMessage and returns null before any file access.
			if (System.String.IsNullOrEmpty (path)) 
			{
				errorMessage = Program.glCon.PathISEMPTY;
				if (debug) {
					Program.logger.WriteLineRed (Program.glCon.BadPATH, false);
					Program.logger.WriteLineError (errorMessage, 1);
				}
				return null;
			}
			if (credential != null && System.String.IsNullOrEmpty (credential.UserName)) 
			{
				errorMessage = Program.glCon.UserNameISEMPTY;
				if (debug) {
					Program.logger.WriteLineRed (Program.glCon.BadUSER, false);
					Program.logger.WriteLineError (errorMessage, 1);
				}
				return null;
			}
			try {
				if (!IsDirectoryExist(path, remoteMachine, credential))
				{
					errorMessage = Program.glCon.PathONDOESNTEXISTSTART + path + Program.glCon.ENDERROREND;
					if (debug) {
						Program.logger.WriteLineRed (Program.glCon.PathINVALIDERROR, false);
						Program.logger.WriteLineError (errorMessage, 1);
					}
					return null;
				}
				// The connection is disposed when this block ends, whether the search finishes or
				// throws.
				using (Tools.NetworkConnection networkConnection = new Tools.NetworkConnection(Program.glCon.PathPRESTART + remoteMachine, credential))
				{
					fileInfo = null;
					var dataFilesAndPath = new List<string>();
					SearchOption searchOption;
					// With AllDirectories every subfolder is searched regardless of pattern,
					// as in the method above.
					if (IsRecursive) {
						searchOption = SearchOption.AllDirectories;
					} else {
						searchOption = SearchOption.TopDirectoryOnly;
					}
					directorySearchPattern = searchPattern.Split(Program.delimiters);
					foreach (var pattern in directorySearchPattern) {
						if (!string.IsNullOrEmpty (pattern)) {
							// With searchContains true the pattern is wrapped in asterisks, so
							// "log" becomes "*log*" and matches any file name containing "log".
							// Otherwise the pattern is passed as written. A subfolder that cannot
							// be read under AllDirectories makes GetFiles throw, which ends in the
							// catch below.
							dataFilesAndPath.AddRange (Directory.GetFiles (path, containsSearch ? "*" + pattern + "*" : pattern, searchOption));
						}
					}
					var IncludeThis = false;
					if (dataFilesAndPath == null) {
						errorMessage = Program.glCon.NOFILESFOUNDEMPY;
						if (debug) {
							Program.logger.WriteLineRed (Program.glCon.NOFILESFOUND, false);
							Program.logger.WriteLineError (errorMessage, 1);
						}
						return null;
					}
					// GetFiles returns only files, so a plain FileInfo existence check is enough
					// here. It skips files removed since the listing.
					foreach (var fileTocheck in dataFilesAndPath) {
						fileInfo = new System.IO.FileInfo (fileTocheck);
						if (!fileInfo.Exists) {
							continue;
						}
						IncludeThis = true;
						// Exclusion uses the same substring rules as above: a pattern in the file
						// name or in the folder path below the root removes the file.
						if (!string.IsNullOrEmpty (excludePattern)) 
						{
							directorySearchPattern = excludePattern.Split(Program.delimiters);
							foreach (var exPattern in directorySearchPattern) {
								if (!string.IsNullOrEmpty (exPattern) && fileInfo.Name.Contains (exPattern)) {
									IncludeThis = false;
									break;
								}
								else if (!string.IsNullOrEmpty (exPattern) && fileInfo.DirectoryName.Replace(path, string.Empty).Contains(exPattern)){
									IncludeThis = false;
									break;									
								}

							}
						}
						if (!IncludeThis) {
							continue;
						}
						// Keys are full paths when fullName is set and bare file names otherwise.
						// In the second case the first file found under each name wins.
						if (getFullName) {
							if (!dataFilesAndPathUri.Keys.Contains (fileInfo.FullName)) {
								dataFilesAndPathUri.Add (fileInfo.FullName, fileInfo.LastAccessTime);
							}
						} else {
							if (!dataFilesAndPathUri.Keys.Contains (fileInfo.Name)) {
								dataFilesAndPathUri.Add (fileInfo.Name, fileInfo.LastAccessTime);
							}
						}
					}
				} 
			} catch (Exception gde) {
				errorMessage = Program.glCon.SearchFileErrorContinues + gde.Message;
				if (debug) {
					Program.logger.WriteLineRed (Program.glCon.ErrorOccured, false);
					Program.logger.WriteLineError (errorMessage, 1);
				}
				return null;
			}
			try
			{
				// Keys are sorted by the default string order into the dictionary that is
				// returned. An exception during the copy is swallowed.
				var keys = dataFilesAndPathUri.Keys.ToList();
				keys.Sort();
				foreach(string key in keys) {
					dataFilesAndPathOrdered.Add(key, dataFilesAndPathUri[key]);
				}
			}
			catch (Exception) {
			}
			// The debug output lists each returned key after a header. Printing errors are
			// ignored.
			if (debug) {
				Program.logger.WriteLineGreen (Program.glCon.SearchResults, false);
				try {
					foreach (string item in dataFilesAndPathOrdered.Keys) {
						Program.logger.WriteLineDim (item);
					}
				} catch (Exception) {
				}
			}
			return dataFilesAndPathOrdered;

		}
	} 
}
