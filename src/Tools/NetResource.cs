using System.Runtime.InteropServices;

namespace Tools
{
    /// <summary>
    /// NETRESOURCE as mpr.dll WNetAddConnection2 reads it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class NetResource
    {
        /// <summary>
        /// Field order and types follow the native structure, so reordering, removing or adding a
        /// field shifts what WNetAddConnection2 reads.
        /// </summary>
        public ResourceScope Scope;
        public ResourceType ResourceType;
        public ResourceDisplaytype DisplayType;
        public int Usage;
        public string LocalName;
        public string RemoteName;
        public string Comment;
        public string Provider;
    }

    public enum ResourceScope
    {
        GlobalNetwork = 2
    }

    public enum ResourceType
    {
        Disk = 1
    }

    public enum ResourceDisplaytype
    {
        Share = 3
    }
}
