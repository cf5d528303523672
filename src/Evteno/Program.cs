/*
 * Reads the command line, loads a task file, checks that two required libraries are present,
 * applies file settings and command-line property overrides, sets up logging, then runs the tasks.
 * Main works in a fixed order. Help and generator switches end the process before anything is
 * loaded. The task XML is loaded before its properties and settings are read. The -prop- arguments
 * then overwrite those properties, and log paths are derived only after the settings step. The
 * public static fields are shared state read and written by Main and the Tasks, RemoteTools,
 * Methods and logger code.
 */
namespace Evteno
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Xml.Linq;
    using Chilkat;
    using Tools;

    internal partial class Program
    {
        /// <summary>
        /// User name and password handed to RunMultiEvtenoMachines when a machines file is in use.
        /// </summary>
        public static System.Net.NetworkCredential credential = new System.Net.NetworkCredential();
        public static string privateKey = string.Empty;
        public static System.Net.WebProxy proxyServer;
        public static string remoteMachine = string.Empty;
        public static string machineHostName = string.Empty;
        public static bool resolveHostToIp = false;
        /// <summary>
        /// Default task file; Main replaces it with the first argument unless that argument looks
        /// like a help switch.
        /// </summary>
        public static string tasksFileName = "Tasks.xml";
        /// <summary>
        /// Relative to the current directory; Main appends a backslash if the value ends without a
        /// separator.
        /// </summary>
        public static string logFolder = ".\\Evteno_Logs\\";
        public static string logFileName = "Evteno.log";
        public static string logTaskSteps = string.Empty;
        public static Dictionary<string, string> userProperties = null;
        public static Logger logger = new Logger();
        /// <summary>
        /// Kept as strings and parsed with Convert.ToBoolean in Main, so a value other than "true"
        /// or "false" (any case) throws a FormatException there.
        /// </summary>
        public static string logScreenOutput = "true";
        public static string logFileOutput = "false";
        /// <summary>
        /// Only "Append" and "Create" (any case) are recognised; any other value leaves the log
        /// opened in Append mode.
        /// </summary>
        public static string logFileMode = "Append";
        public static bool debug = false;
        public static bool runTasksAfterFailure = false;
        public static RemoteTasks tasks = null;
        public static FileStream fileStream = null;
        public static StreamWriter streamWriter = null;
        public static string sudoCommand = string.Empty;
        public static int linuxConnectTimeoutMs = 50000;
        public static bool checkForUpdate = true;
        public static bool sudoEnabled = false;
        public static bool logStepsEnabled = false;
        /// <summary>
        /// Turns on the step log in logFolder, which lets a later run see which tasks an earlier
        /// run recorded.
        /// </summary>
        public static bool continueWhereFinished = false;
        public static bool runTasksAfterFailureBypass = true;
        public static bool runTasksAfterFailureEnabled = false;
        /// <summary>
        /// Filled with the lines of an existing step log when resuming.
        /// </summary>
        public static List<string> listOfPreviousTasks = new List<string>();
        public static bool ignoreExitOnError = false;
        public static string resultOutputToProperty = string.Empty;
        public static string resultOutputToFile = string.Empty;
        public static bool resultOutputToFileAppend = false;
        public static bool ignoreExitOnErrorForce = false;
        public static bool encryptPasswords = false;
        public static string sharedSecret = "SHARED_SECRET_PLACEHOLDER";
        public static string sharedSecretg = "11";
        public static Dictionary<string, string> getArguments = new Dictionary<string, string>();
        public static string remoteMachinesFile = "";
        public static string osType = "";
        public static string osTypeAutoDetect = "";
        public static string mailServer = string.Empty;
        public static string mailUserName = string.Empty;
        public static bool licenseExpired;
        public static string mailUserPassword = string.Empty;
        public static string mailPort = "465";
        public static string mailSSL = "true";
        public static string mailFrom = string.Empty;
        public static string mailTo = string.Empty;
        public static string mailSubject = string.Empty;
        public static string lkfn = "kereviz.json";
        public static string lt = string.Empty;
        public static string clientName = string.Empty;
        public static string chikatUnlockComponent = "CHILKAT_BUNDLE_UNLOCK_CODE";
        public static string chikatFTPUnlockComponent = "CHILKAT_FTP_UNLOCK_CODE";
        public static string chikatHTMLUnlockComponent = "CHILKAT_HTML_UNLOCK_CODE";
        public static string chikatMimeUnlockComponent = "CHILKAT_MIME_UNLOCK_CODE";
        public static string chikatCryptUnlockComponent = "CHILKAT_CRYPT_UNLOCK_CODE";
        public static string chikatXMLUnlockComponent = "CHILKAT_XML_UNLOCK_CODE";
        public static string chikatBounceUnlockComponent = "CHILKAT_BOUNCE_UNLOCK_CODE";
        public static int sshPort = 22;
        public static string chilkatFileName = "ChilkatDotNet4.dll";
        /// <summary>
        /// Main stops with exit code 1 when this file is not found.
        /// </summary>
        public static string msvcr100Path = Environment.SystemDirectory + "/msvcr100.dll";
        public static string executDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        public static string currentDirectory = Directory.GetCurrentDirectory();
        public static string[] userArgs = null;
        public static string condition = string.Empty;
        public static string conditionTaskResultSuccess = string.Empty;
        public static string conditionGotoLabel = string.Empty;
        public static string conditionResult = string.Empty;
        public static string conditionExitCode = string.Empty;
        public static bool conditionExitCodeNotEqual = false;
        public static string conditionProperty = string.Empty;
        public static char[] delimiters = new char[] { ';', ',' };
        /// <summary>
        /// Set by Main to the executable's folder plus a trailing backslash; stays empty if that
        /// lookup throws, and the Chilkat check then uses a path relative to the current directory.
        /// </summary>
        public static string currentExePath = string.Empty;

        private static void Main(string[] args)
        {
            // However the run ends, Mono then stops the thread pool's threads; one still handing on
            // the last network reply stops the runtime with it. That work is left a moment first.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => System.Threading.Thread.Sleep(100);

            bool taskParse = false;
            if (args.Length > 0)
            {
                // Stays null when the program is started without arguments.
                userArgs = args;
            }

            int counter = 0;

            try
            {
                // The tests are case-insensitive substring checks, so "-?", "/?" and "-h" anywhere
                // in the first argument stop it from being used as the task file; "-help" is
                // caught by "-h" as well.
                if (args.Length > 0 && !string.IsNullOrEmpty(args[0]) &&
                    !args[0].ToLower().Trim().Contains("-?") &&
                    !args[0].ToLower().Trim().Contains("/?") &&
                    !args[0].ToLower().Trim().Contains("-h"))
                {
                    tasksFileName = args[0];
                }

                // First pass over the arguments, before the task file is loaded, handles switches
                // that act on their own: -help, -c and -getargs=.
                if (args.Length > 0)
                {
                    counter = 0;

                    foreach (string arg in args)
                    {
                        if (arg.ToLower().Trim().Contains("-help"))
                        {
                            // Any argument containing "-help" prints the banner and usage and ends
                            // the process with code 0.
                            Methods.WelcomeMessage();
                            Methods.UsageScreen();
                            Environment.Exit(0);
                        }

                        if (arg.ToLower().Trim() == "-c")
                        {
                            if (counter == 1)
                            {
                                if (arg.ToLower().Trim().Contains(@"-c"))
                                {
                                    continue;
                                }
                            }

                            // An argument equal to "-c" turns on continuous mode, which later
                            // hides the welcome banner and the final "Done" line.
                            logger.continuousMode = true;
                        }

                        string getArgsString = string.Empty;

                        // Two spellings carry a payload, "-getargs=``" and "-getargs`=". A bare
                        // "-getargs=abc" passes this check but matches neither Replace, so
                        // getArgsString stays empty and only the usage screen is shown.
                        if (arg.ToLower().Trim().Contains("-getargs="))
                        {
                            if (arg.Contains("-getargs=``"))
                            {
                                getArgsString = arg.Replace("-getargs=``", "").Trim();
                            }

                            if (arg.Contains("-getargs`="))
                            {
                                getArgsString = arg.Replace("-getargs`=", "").Trim();
                            }

                            if (!string.IsNullOrEmpty(getArgsString))
                            {
                                // The instance is created only for what its constructor does; the
                                // variable is not read afterwards.
                                pGenerator pGenerator = new pGenerator(getArgsString);
                            }
                            else
                            {
                                Methods.WelcomeMessage();
                                Methods.UsageScreen();
                            }

                            // Every -getargs= argument ends the process with code 0, so no tasks
                            // run.
                            Environment.Exit(0);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception in the first pass prints the argument count and ends the process
                // with code 1.
                Console.WriteLine("Exception cfg ! " + args.Length + ")");
                Environment.Exit(1);
            }

            if (!logger.continuousMode)
            {
                Methods.WelcomeMessage();
                Console.WriteLine(string.Empty);
            }

            // The task file is loaded before the library checks, so it is read even on a run that
            // then stops for a missing library.
            tasks = XMLTools.LoadTasks(tasksFileName);

            if (!File.Exists(msvcr100Path))
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine(@"Faiÿàøäáåçëèïöîúùýüé. "+msvcr100Path+@" Kütüphanesi bulunamadı.");
                Console.ResetColor();

                if (debug)
                {
                    Misc.DebugPause();
                }

                Environment.Exit(1);
            }

            try
            {
                // An exception here is ignored and leaves currentExePath empty.
                currentExePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            catch (Exception)
            {
            }

            if (!string.IsNullOrEmpty(currentExePath))
            {
                currentExePath = currentExePath + "\\";
            }

            if (!File.Exists(currentExePath + chilkatFileName))
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("Faiÿàøäáåçëèïöîúùýüé: Chilkat Kütüphanesi dosyası eksik " + Environment.NewLine + @" Klasör: " + Environment.CurrentDirectory + @"\" + chilkatFileName + " Eksik !");
                Console.ResetColor();

                if (debug)
                {
                    Misc.DebugPause();
                }

                Environment.Exit(1);
            }

            // File-defined properties are read first so that the -prop- arguments below can
            // overwrite them.
            userProperties = Tasks.GetProperties(tasks);
            RemoteTools.SetSettings(Tasks.GetSettings(tasks), true);

            // Second pass applies -prop-``name=value and -prop-`name=value overrides.
            if (args.Length > 0)
            {
                counter = 0;

                foreach (string arg in args)
                {
                    counter++;

                    if (arg.ToLower().Trim().Contains("-prop-"))
                    {
                        if (counter == 1)
                        {
                            if (!arg.ToLower().Trim().Contains("-prop-"))
                            {
                                continue;
                            }
                        }

                        string property = string.Empty;

                        // The double-backtick form is tested first because "-prop-``" also
                        // contains "-prop-`". In the reverse order, "-prop-``x=1" would keep a
                        // leading backtick in the name "`x".
                        if (arg.Contains("-prop-``"))
                        {
                            try
                            {
                                property = arg.Replace("-prop-``", "").Trim();
                            }
                            catch(Exception)
                            {
                                arg.Replace("-prop-``", "").Trim();
                            }        
                        }
                        
                        else if (arg.Contains("-prop-`"))
                        {
                            try
                            {
                                property = arg.Replace("-prop-`", "").Trim();
                            }
                            catch (Exception)
                            {
                                arg.Replace("-prop-`", "").Trim();
                            }                                                        
                        }

                        if (!string.IsNullOrEmpty(property))
                        {
                            // The split stops at the first '=', so "-prop-`url=a=b" gives name
                            // "url" and value "a=b". Empty parts are dropped, so "name=" or
                            // "=value" leaves one element and the argument is ignored.
                            string[] propAndValue = property.Trim().Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);

                            if (propAndValue.Length > 1)
                            {
                                if (!string.IsNullOrEmpty(propAndValue[0]))
                                {
                                    if (propAndValue.Length > 2)
                                    {
                                        int cnt = 0;
                                        foreach (string s in propAndValue)
                                        {
                                            cnt++;
                                            if (cnt > 2)
                                            {
                                                if (s == string.Empty)
                                                {
                                                    propAndValue[1] = propAndValue[1] + "=";
                                                }
                                            }
                                        }
                                    }

                                    // Each applied override is echoed in bold before it is stored.
                                    logger.WriteLineBold(propAndValue[0] + "=" + propAndValue[1]);

                                    // A later argument for the same name overwrites both the file
                                    // value and any earlier argument, so the last one wins.
                                    if (!userProperties.ContainsKey(propAndValue[0]))
                                    {
                                        userProperties.Add(propAndValue[0], propAndValue[1]);
                                    }
                                    else
                                    {
                                        userProperties[propAndValue[0]] = propAndValue[1];
                                    }
                                }
                            }
                        }
                    }
                }
            }

            logger.WriteLine(string.Empty);

            // Every log path below is built by concatenating onto the folder, so it must end in a
            // separator. Without it, ".\\logs" plus "Evteno.log" would become ".\\logsEvteno.log".
            if (logFolder.Last() != '\\' && logFolder.Last() != '/')
            {
                logFolder = logFolder + "\\";
            }

            // Needs the trailing separator added just above; the name itself goes through
            // RemoteTools.SetStringProperty first.
            logger.loggerFileName = logFolder + RemoteTools.SetStringProperty(logFileName);
            logger.screenOutput = Convert.ToBoolean(logScreenOutput);
            logger.fileOutput = Convert.ToBoolean(logFileOutput);
            logTaskSteps = logFolder + @"EvtenoTaskSteps.log";

            // Append is the fallback when logFileMode matches neither known value.
            FileMode fileMode = FileMode.Append;

            if (logFileMode.ToLower() == "Append".ToLower())
            {
                fileMode = FileMode.Append;
            }

            if (logFileMode.ToLower() == "Create".ToLower())
            {
                fileMode = FileMode.Create;
            }

            // File output is switched off while proxy settings are read, so a proxy error logged
            // then is not routed to file output before logger.Open runs. It is restored from
            // logFileOutput right after.
            logger.fileOutput = false;

            string proxyResult = string.Empty;

            proxyResult = Tasks.SetProxySettings(tasks);

            // Any non-empty result clears proxyServer, and only results other than "okey" (any
            // case) are logged as errors. An empty result leaves proxyServer as it was.
            if (!string.IsNullOrEmpty(proxyResult))
            {
                if (proxyResult.ToLower() != "okey")
                {
                    logger.WriteLineError(proxyResult);
                }

                proxyServer = null;
            }

            logger.fileOutput = Convert.ToBoolean(logFileOutput);

            // The folder is created only when file logging or resume mode needs it; a failure is
            // printed and the run goes on.
            if (!Directory.Exists(logFolder))
            {
                try
                {
                    if (logger.fileOutput || continueWhereFinished)
                    {
                        Directory.CreateDirectory(logFolder);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Hata3: " + ex.Message);
                }
            }

            logger.Open(fileMode);
            logger.WriteNewLog();

            // Resume mode either starts a new step log or reads the one left by an earlier run.
            if (continueWhereFinished)
            {
                // When the helper returns false for an existing step log, that file is deleted so
                // a new one is created below. If the delete fails, the process ends with code 1.
                if (File.Exists(logTaskSteps) && !Misc.isFileExistAndFileSizeGreaterThan(logTaskSteps))
                {
                    try
                    {
                        File.Delete(logTaskSteps);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Hata1: " + ex.Message);
                        Environment.Exit(1);
                    }
                }

                if (!File.Exists(logTaskSteps))
                {
                    // Any earlier stream is released before a new one takes the same field.
                    if (fileStream != null)
                    {
                        fileStream.Dispose();
                        fileStream.Close();
                        fileStream = null;
                    }

                    fileStream = new FileStream(logTaskSteps, FileMode.Create, FileAccess.Write);
                    streamWriter = new StreamWriter(fileStream);
                    // Only a run that creates the step log sets this flag, so only that run
                    // deletes the file at the end.
                    logStepsEnabled = true;
                }
                else
                {
                    // Reusing an existing step log leaves logStepsEnabled false, so the file is
                    // kept after this run.
                    string[] prevTasks = File.ReadAllLines(logTaskSteps);
                    listOfPreviousTasks.AddRange(prevTasks);
                }
            }

            if (checkForUpdate)
            {
                Methods.CheckUpdate(true);
            }

            // Machines-file mode runs first, when the file exists; control then still reaches
            // RunTasks below.
            if (!string.IsNullOrEmpty(remoteMachinesFile) && File.Exists(remoteMachinesFile))
            {
                logger.WriteLineInfoBold("Running in RemoteMachinesFile Mode; Machines or Machine Groups defined in one file and tasks defined in another file.");
                RemoteTools.RunMultiEvtenoMachines(remoteMachinesFile, credential.UserName, credential.Password, privateKey, osType);
            }

            // The returned flag only decides whether the warning line below is printed.
            bool isTasksOk = Tasks.RunTasks(tasks);

            if (isTasksOk)
            {
                logger.WriteLineWarning("Tasks finished with warnings");
            }

            if (!logger.continuousMode)
            {
                logger.WriteLineGreen("Done");
            }

            // The main log is closed before the step log is handled.
            logger.Close();

            // Reaching this point means the run got to its end, so the step log it created is
            // closed and deleted and the next resume starts fresh. A step log left by a run that
            // did not get here stays on disk for the next run to read.
            if (logStepsEnabled)
            {
                streamWriter.Close();
                fileStream.Close();
                File.Delete(logTaskSteps);
            }

            // With debug on, the process waits here before it exits.
            if (debug)
            {
                Misc.DebugPause();
            }
        }
    }
}
