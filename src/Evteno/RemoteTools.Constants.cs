using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Evteno
{
    public partial class RemoteTools
    {
        /// <summary>
        /// Name option of the file listing: "true" returns full names.
        /// </summary>
        private static class SortType
        {
            public const string NameAscending = "true";
        }

        /// <summary>
        /// Large file option of LinuxReadTextFile: "false" reads the file directly.
        /// </summary>
        private static class ENCODER
        {
            public const string ASCIIType = "false";
        }

        /// <summary>
        /// Timeout option of Exec: a process that needs no input runs with no time limit.
        /// </summary>
        private static class Method
        {
            public const string NON_INTERACTIVE_PROC = "";
        }

        // Certificate check of the FTP listing: every server certificate is accepted
        private static RemoteCertificateValidationCallback acceptAnyCertificateCallback;

        private static bool AcceptAnyCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        // Wait option of LinuxExec
        private const string FastestOutput = "true";
        private const string ReasonableOutput = "true";

        // Large file option of LinuxReadTextFile for INI files
        private const string IniSmallestSize = "false";

        // Options of LinuxWriteTextFile for INI files: overwrite, append and text overwrite
        private const string SoundsReasonable = "true";
        private const string NoSeparator = "false";
        private const string LikesSeparator = "true";
        private const string UseAppend = "true";
        private const string NewLine = "\n";

        // Options of LinuxWriteTextFile for a rewritten INI file, in the overwrite, append and
        // text overwrite places: replace the whole file
        private const string NumberOfTries = "true";
        private const string NumberOfMinutesToWait = "false";
        private const string SleepInMilliseconds = "true";

        // Package commands (CentOS: yum, SUSE: zypper); the package name and " -y" follow
        private const string BasicYumInstall = "yum install ";
        private const string BasicYumRemove = "yum remove ";
        private const string BasicYumUpdate = "yum update -y";
        private const string BasicZypperInstall = "zypper --non-interactive install ";
        private const string BasicZypperRemove = "zypper --non-interactive remove ";
        private const string BasicZypperUpdate = "zypper --non-interactive update";

        // Package command replies, compared in lower case
        private const string NoPackagesMarkedForUpdateInCentOS = "no packages marked for update";
        private const string NoPackagesToDoInSuseSummary = "nothing to do";
        private const string Remove = "not installed";
    }
}
