/*
 * Holds console screens, a server version check and local license checks for a command-line tool,
 * with all state kept in static fields here and on Program. UsageScreen and LicenseExpiredScreen
 * print text and end the process. CheckUpdate limits itself to one server check per day of the
 * month through values under HKCU, gets the remote version from GetEvtenoVersionFromServer,
 * compares it part by part with the version field and writes CWU. lk reads a key file into
 * Program.clientName and Program.lt, which WelcomeMessage reads afterwards, so lk has to run first
 * for the client name and edition label to show. lc keeps an encrypted date in a file and compares
 * today against it.
 */
using System;
using System.Web;
using System.Net.Mail;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Xml.XPath;
using System.Resources;
using Evteno;

namespace Tools
{
    class Methods
    {
        /// <summary>
        /// Static field initializers run in the order they are declared, so the derived site fields
        /// are built from this value once; changing websiteURL later does not update them.
        /// </summary>
        public static string websiteURL = "https://www.vendor.example";
        public static string websiteAddons = websiteURL + "/addons";
        public static string websiteSupport = websiteURL + "/support";
        public static string websiteContact = websiteURL + "/iletisim";
        public static string websiteDownload = websiteURL + "/indirenler";
        /// <summary>
        /// WelcomeMessage and CheckUpdate overwrite this value from Misc.GetCurrentEvtenoVersion,
        /// so CheckUpdate compares against whatever value was assigned last.
        /// </summary>
        public static string version = "2.0.5";
        /// <summary>
        /// Has no scheme; GetEvtenoVersionFromServer appends a path to it, and WelcomeMessage
        /// prints it as it stands.
        /// </summary>
        public static string evtenoUrl = "my.vendor.example";

        /// <summary>
        /// Ends the process with exit code 1 after printing, so this call never returns and no code
        /// after it runs.
        /// </summary>
        public static void UsageScreen()
        {
            System.Console.WriteLine("");
            System.Console.ResetColor();
            System.Console.WriteLine("Acunetix Web Uygulaması Tarayıcı ve Forensic Sistemi");
            System.Console.WriteLine(" " + websiteURL);
            System.Console.WriteLine("");
            System.Console.WriteLine("Kullanım: ");
            // Uses the running process name, so renaming the executable changes the usage line
            // that is shown.
            System.Console.WriteLine(" " + Process.GetCurrentProcess().ProcessName + " <Project Id>| [ KOMUTLAR ]");
            System.Console.WriteLine("");
            System.Console.WriteLine("");
            System.Console.WriteLine("Key Sistemi:");
            System.Console.ForegroundColor = ConsoleColor.DarkGray;
            System.Console.WriteLine("  -rk \"Ürün Anahtar\"");
            System.Console.ResetColor();
            System.Console.WriteLine("Dijital Delil Alma:");
            System.Console.ForegroundColor = ConsoleColor.DarkGray;
            System.Console.WriteLine("  -gf \"Proje Geçici Klasör\" [-rwc [0|1] -efd \"Forensic Klasörü\"]");
            System.Console.ResetColor();
            System.Console.WriteLine("Dijital Delil Alma (Daha Önceden Acunetix ile Yapılan Taramalar İçin):");
            System.Console.ForegroundColor = ConsoleColor.DarkGray;
            System.Console.WriteLine("  -gfas \"Proje ID\" -wvst [\"Qcfast\"|\"Qcfull\"] -rwc [0|1] -efd \"Forensic Klasörü\"");
            System.Console.WriteLine("  -lp \"Dijital Forensic Uzmanı Adı\" -ls \"Dijital Forensic Uzmanı Soyadı\"");
            System.Console.ResetColor();
            System.Console.WriteLine("Yardım ve Dökümantasyon İçin:");
            System.Environment.Exit(1);
        }

        public static void WelcomeMessage()
        {
            // Replaces the shared version field, which CheckUpdate reads later.
            version = Misc.GetCurrentEvtenoVersion();
            String welcomeMessage = "Acunetix Forensic v" + version;
            String pt = String.Empty;
            System.Console.ForegroundColor = ConsoleColor.White;
            System.Console.WriteLine("");
            // Program.lt "1" selects the demo label and "2" the full label; any other value leaves
            // pt empty.
            if (!String.IsNullOrEmpty(Program.lt))
            {
                if (Program.lt == "1")
                {
                    pt = "| Demo Sürüm";
                }
                if (Program.lt == "2")
                {
                    pt = "| Full Sürüm";
                }
            }
            // The edition label is printed only when Program.clientName has been set, which lk
            // does after a key file decrypts.
            if (!String.IsNullOrEmpty(Program.clientName))
            {
                System.Console.WriteLine(welcomeMessage + " " + pt);
            }
            else
            {
                System.Console.WriteLine(welcomeMessage);
            }
            System.Console.ResetColor();
            System.Console.WriteLine("Örnek Yazılım Limited Şirketi");
            System.Console.ForegroundColor = ConsoleColor.DarkGray;
            System.Console.WriteLine(Methods.evtenoUrl);
            if (!String.IsNullOrEmpty(Program.clientName))
            {
                System.Console.WriteLine("Firma Adı: " + Program.clientName);
            }
            System.Console.ResetColor();
        }

        /// <summary>
        /// Returns the value of the first "_version" key in each line of the downloaded text. It
        /// returns "" if the download throws or the key is never found, and a later matching line
        /// overwrites an earlier one.
        /// </summary>
        public static string GetEvtenoVersionFromServer()
        {
            String checkVersion = String.Empty;
            String resultData = String.Empty;
            String errorMessage = String.Empty;
            String[] _delimiters;
            String[] strRoot;
            String strNext;
            String[] sectionPair;
            String test;
            try
            {
                // The ref errorMessage lets the helper report a failure without throwing; that
                // message is logged below only when the body comes back empty.
                resultData = Misc.ReadTextFromWeb(Methods.evtenoUrl + "/publishify/wvs.php", "", "", ref errorMessage, "", Program.proxyServer);
            }
            catch (Exception)
            {
                return "";
            }
            if (!String.IsNullOrEmpty(resultData))
            {
                try
                {
                    // RemoveEmptyEntries drops blank lines, so several line breaks in a row do not
                    // produce empty sections.
                    _delimiters = new String[] { "\n", "\n\r" };
                    strRoot = resultData.Split(_delimiters, StringSplitOptions.RemoveEmptyEntries);
                    foreach (String strSection in strRoot)
                    {
                        strNext = strSection;
                        // For example, "_version=2.1.0" splits into "_version" and "2.1.0". The
                        // key is matched ignoring case and surrounding spaces, giving "2.1.0".
                        // When a line has more than one '=', only the text between the first and
                        // second '=' is kept.
                        sectionPair = strNext.Split(new Char[] { '=' });
                        foreach (String strProperty in sectionPair)
                        {
                            test = strProperty;
                            if ((test.ToLower().Trim() == "_version"))
                            {
                                // A bare "_version" line with no '=' sets an empty result instead
                                // of indexing past the array.
                                if ((sectionPair.Length == 1))
                                {
                                    checkVersion = "";
                                }
                                else
                                {
                                    checkVersion = sectionPair[1];
                                    // This break leaves only the inner loop, so the outer loop
                                    // keeps scanning later lines.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    
                    //  IGNORE
                }
                
            }
            else
            {
                if (!String.IsNullOrEmpty(errorMessage))
                {
                    Program.logger.WriteLineSystem("Sürüm kontrolü sırasında hata meydana geldi. " + errorMessage);
                }
            }
            return checkVersion;
        }

        /// <summary>
        /// Returns "" when version is empty or the check already ran today. It returns "Updated
        /// version not found" when the server value is empty or has no digit, and otherwise the
        /// server version. debug only controls the console warning.
        /// </summary>
        public static string CheckUpdate(bool debug = true)
        {
            String lastCheckUpdate = String.Empty;
            int lastScannedDay = 0;
            int lastCheckUpdateDay;
            int otonotro = 0;
            int i = 0;
            bool versionAvaliable = false;
            if (String.IsNullOrEmpty(version))
            {
                return "";
            }
            RegistryKey productKey = null;
            try
            {
                productKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\EvtenoBilt\ACSS");
                // The (int) cast throws if the value is missing or is not a DWORD; the catch then
                // leaves otonotro at 0, which keeps the daily limit on. Any nonzero updateCheck
                // skips both limit blocks.
                otonotro = (int)productKey.GetValue("updateCheck");
                productKey.Close();
            }
            catch (Exception ex)
            {
                //IGNORE
            }
            try
            {
                if ((otonotro == 0))
                {
                    productKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\EvtenoBilt\ACSS");
                    // A missing or non-integer lastScannedDay likewise leaves 0, which is treated
                    // as never recorded.
                    lastScannedDay = (int)productKey.GetValue("lastScannedDay");
                    productKey.Close();
                }
            }
            catch (Exception ex)
            {
                //IGNORE
            }
            try
            {
                if ((otonotro == 0))
                {
                    DateTime scanStartDate = DateTime.Now;
                    // Only the day of the month is stored and compared. If the stored value is 14
                    // and today is the 14th, the method returns "" without contacting the server;
                    // on any other day it stores today's number and continues.
                    lastCheckUpdateDay = scanStartDate.Day;
                    // 0 means no day has been recorded yet, so today is saved and the check goes
                    // on.
                    if ((lastScannedDay == 0))
                    {
                        productKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\EvtenoBilt\ACSS");
                        productKey.SetValue("lastScannedDay", lastCheckUpdateDay);
                        productKey.Close();
                    }
                    else if ((lastCheckUpdateDay == lastScannedDay))
                    {
                        return "";
                    }
                    else
                    {
                        productKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\EvtenoBilt\ACSS");
                        productKey.SetValue("lastScannedDay", lastCheckUpdateDay);
                        productKey.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                //IGNORE
            }
            try
            {
                string[] _versions;
                string[] _versionsCurrent;
                string _versionCurrent;
                lastCheckUpdate = String.Empty;
                lastCheckUpdate = GetEvtenoVersionFromServer();
                if (!String.IsNullOrEmpty(version))
                {
                    // The value "XXX" is reloaded from Misc.GetCurrentEvtenoVersion before
                    // comparing.
                    if (version == "XXX")
                    {
                        version = Misc.GetCurrentEvtenoVersion();
                    }
                }
                // Only a server string that Misc.isContainNumber accepts gets compared; anything
                // else ends in the "not found" text.
                if (!String.IsNullOrEmpty(lastCheckUpdate) && Misc.isContainNumber(lastCheckUpdate))
                {

                    System.Console.ForegroundColor = ConsoleColor.DarkGray;
                    Program.logger.WriteSystemDim("Ürün sürüm bilgisi kontrol ediliyor");
                    // Example: server "2.1.0" and current "2.0.5". Index 0 compares 2 with 2 and
                    // does nothing; index 1 compares 0 with 1, sets versionAvaliable and stops.
                    _versions = lastCheckUpdate.Split('.');
                    _versionsCurrent = version.Split('.');
                    foreach (string _versionCurrent_loopVariable in _versionsCurrent)
                    {
                        _versionCurrent = _versionCurrent_loopVariable;
                        try
                        {
                            // Parts that are not numeric are skipped, but i still advances, so
                            // parts are always paired by position.
                            if ((Misc.isNumber(_versionCurrent) && Misc.isNumber(_versions[i])))
                            {
                                //Controlling version
                                if ((Convert.ToInt16(_versionCurrent) < Convert.ToInt16(_versions[i])))
                                {
                                    //There is update avalibale
                                    versionAvaliable = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            versionAvaliable = false;
                        }
                        i += 1;
                    }

                    //Check Version
                    if ((lastCheckUpdate != version && versionAvaliable))
                    {
                        if (debug)
                        {
                            Program.logger.WriteLineDim("Tamam");
                            Console.WriteLine("");
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine("Sürüm Bilgisi Hatası. Lütfen Web Sitemizden Ürünü İndirerek Kullanmayı Denevyınız!");
                            Console.ForegroundColor = ConsoleColor.Gray;
                            Console.WriteLine("Mevcut Sürüm    (SERVER) :  " + lastCheckUpdate + " ");
                            Console.WriteLine("Sistemde Hangi Sürüm (CLIENT) bulunuyor:  " + Methods.evtenoUrl);
                            Console.ForegroundColor = ConsoleColor.Red;
                            Console.WriteLine("Yine de program çalışmaktadır.. Ancak lütfen yeni sürümü kullanınız.");
                            Console.ResetColor();
                            Console.WriteLine("");
                        }

                        //Registry Save Current Working Version
                        try
                        {
                            productKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\EvtenoBilt\ACSS");
                            // CWU is written as 1 here and 0 in the else branch, so it reflects
                            // the last comparison that ran.
                            productKey.SetValue("CWU", 1);
                            productKey.Close();
                        }
                        catch (Exception ex)
                        {
                            // IGNORE
                        }
                    }
                    else
                    {
                        Program.logger.WriteLineDim("Tamam");
                        // This write has no try of its own, so a registry failure goes to the
                        // outer catch and the server version is still returned.
                        productKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\EvtenoBilt\ACSS");
                        productKey.SetValue("CWU", 0);
                        productKey.Close();
                    }
                }
                else
                {
                    // This text is returned to the caller in place of an empty server value.
                    lastCheckUpdate = "Updated version not found";
                }
            }
            catch (Exception ex)
            {
                //IGNORE
            }
            return lastCheckUpdate;
        }
        /// <summary>
        /// Like UsageScreen, it exits with code 1 and never returns.
        /// </summary>
        public static void LicenseExpiredScreen() {
            System.Console.ForegroundColor = ConsoleColor.Red;
            System.Console.WriteLine("Yazılımın deneme süresi doldu!");
            System.Console.ForegroundColor = ConsoleColor.White;
            System.Console.WriteLine("");
            System.Console.WriteLine("Tam sürüm yazılıma ait parametreler için aşağıdaki web adreslerini kullanmanız yada satın alınış kanalına iletşimi sürdürmeniz istenmektedir");
            System.Console.WriteLine("Web Adresleri: " + websiteURL);
            System.Console.ResetColor();
            Environment.Exit(1);
        }

        /// <summary>
        /// Returns true when the stored date check fails or when any step throws. A missing file is
        /// first created with a date days ahead of today, using UTC throughout.
        /// </summary>
        public static bool lc(int days)
        {
            DateTime now = DateTime.UtcNow;
            string dy = now.Date.Year.ToString();
            string dm = now.Date.Month.ToString();
            string dd = now.Date.Day.ToString();
            // Parts are joined with no zero padding, so month 3 and day 5 add "35" after the year.
            string nowValue = dy + dm + dd;
            DateTime yesterday = DateTime.UtcNow.AddDays(-1);
            string yesterdayY = yesterday.Date.Year.ToString();
            string yesterdayM = yesterday.Date.Month.ToString();
            string yesterdayD = yesterday.Date.Day.ToString();
            string yesterdayValue = yesterdayY + yesterdayM + yesterdayD;
            string decTimeSeqValue = string.Empty;
            string decTimeSeqIV = string.Empty;
            // The date file lives in the Windows system directory; if writing it throws, the
            // method returns true.
            string ff = Environment.SystemDirectory + "\\" + "log.xml";
            string decValue = string.Empty;
            Boolean lvd = false;
            string sharedSecret = "<SHARED_SECRET>";

            if (days == 0)
            {
                // A days value of 0 falls back to 30.
                days = 30;
            }

            // The file is written only when it is missing, so the date stored on the first run
            // stays until the file is removed.
            if (!File.Exists(ff))
            {
                try
                {
                    DateTime _dirtyDate = DateTime.UtcNow;
                    DateTime future = _dirtyDate.AddDays(days);
                    string nyy = future.Date.Year.ToString();
                    string nmm = future.Date.Month.ToString();
                    string ndd = future.Date.Day.ToString();
                    string ndt = nyy + nmm + ndd;
                    // The date number is stored encrypted with Evteno.Crypto.EncryptStringAES
                    // under sharedSecret, not as plain digits.
                    decValue = Evteno.Crypto.EncryptStringAES(ndt, sharedSecret);
                    File.WriteAllText(ff, decValue);
                }
                catch (Exception ex)
                {
                    return true;
                }
            }

            try
            {
                // Any value that Convert.ToInt32 rejects sends control to the catch, which returns
                // true, the same result as a failed date check.
                int nowValueInt = Convert.ToInt32(nowValue);
                int logValueInt = Convert.ToInt32(decTimeSeqValue);
                int yesterDayValueInt = Convert.ToInt32(yesterdayValue);
                // lvd becomes true when today's number is greater than the stored one.
                if (nowValueInt > logValueInt)
                {
                    lvd = true;
                }
                // It also becomes true when today's number is lower than yesterday's.
                if (nowValueInt < yesterDayValueInt)
                {
                    lvd = true;
                }
            }
            catch (Exception ex)
            {
                return true;
            }

            return lvd;

        }

        /// <summary>
        /// Resolves the key file from Program.lkfn and returns false when that is empty, the file
        /// is missing, the content is empty, or decryption gives nothing.
        /// </summary>
        public static bool lk(string keyFileName)
        {
            String clientCertificateKey = String.Empty;
            String clientCertificateName = String.Empty;
            String clientCertificateType = String.Empty;
            String resultData = String.Empty;
            if (!String.IsNullOrEmpty(Program.lkfn))
            {
                try
                {
                    // A path that does not exist as given is retried relative to
                    // Program.executDirectory, and Program.lkfn is updated to the path that was
                    // found.
                    if (!File.Exists(Program.lkfn))
                    {
                        string _lkfn = Program.executDirectory + "\\" + Program.lkfn;
                        if (File.Exists(_lkfn))
                        {
                            Program.lkfn = _lkfn;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                catch
                {
                    return false;
                }
                try
                {
                    resultData = File.ReadAllText(Program.lkfn);
                    if (String.IsNullOrEmpty(resultData))
                    {
                        return false;
                    }
                    else
                    {
                        int i = 0;
                        int scope = 0;
                        // i and scope advance together, so the first 99 characters are ignored,
                        // the character at index 99 becomes clientCertificateType, and every later
                        // character goes into clientCertificateName. For example, a 150-character
                        // file gives a 1-character type and a 50-character name.
                        while ((i < resultData.Length))
                        {
                            if ((i == 99))
                            {
                                clientCertificateType = clientCertificateType + resultData[scope];
                            }
                            if ((i > 99))
                            {
                                clientCertificateName = clientCertificateName + resultData[scope];
                            }
                            i += 1;
                            scope += 1;
                        }
                        // An empty decrypt result returns false and leaves Program.clientName as
                        // it was.
                        String decCertData = Evteno.Crypto.DecryptStringAES(clientCertificateName, Program.sharedSecretg, false);
                        if (!String.IsNullOrEmpty(decCertData))
                        {
                            Program.clientName = decCertData;
                        }
                        else
                        {
                            return false;
                        }
                        if (!String.IsNullOrEmpty(clientCertificateType))
                        {
                            // Program.lt changes only after the name has decrypted; WelcomeMessage
                            // reads both values.
                            Program.lt = clientCertificateType;
                        }
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
                // Reached only when the file was read and the name decrypted to a non-empty value.
                return true;
            }
            return false;
        }
    }
}
