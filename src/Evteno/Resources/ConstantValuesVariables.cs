namespace Evteno
{
    /// <summary>
    /// Files, keys and task values of the Linux host name, version and service steps.
    /// </summary>
    internal static class ConstantValuesVariables
    {
        // Host name: files and keys
        public const string LINUX_HOST_NAME_FILE = "/etc/sysconfig/network";
        public const string LINUX_NETWORK_CARD_FILE = "/etc/sysconfig/network-scripts/ifcfg-";
        public const string HOSTNAME_OPTIONSTRING = "hostname";
        public const string TRUE_NEW_LINE = "\n";

        // Release files: prefixes and keys
        public const string LINUX_KERNEL_OS_VERSION = "Linux version ";
        public const string LINUX_OS_VERSION = "VERSION_ID=";
        public const string LINUX_OS_VERSION_VERSION_ID = "DISTRIB_RELEASE";
        public const string LINUX_OS_RELEASE_ID = "ID=";
        public const string LINUX_DISTRIBUTOR_ID = "DISTRIB_ID";
        public const string DISTRIBUTOR_ID_OPTIONSTRING_CENTOS = "NAME=\"CentOS";

        // Distributor task values (lower case)
        public const string LINUX_CENTOS = "centos";
        public const string LINUX_CENTOS_RED_HAT_ENTERPRISE = "centos/rhel";

        // Service task values (lower case)
        public const string VALUE_START = "start";
        public const string VALUE_STOP = "stop";
        public const string VALUE_RESTART = "restart";
        public const string VALUE_RELOAD = "reload";
        public const string VALUE_CHKCONFIG = "chkconfig";
        public const string VALUE_SERVICE = "service";
    }
}
