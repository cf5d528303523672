// Part of the stand-in for the Chilkat .NET library: types the code names but calls nothing on beyond the shared gate, so nothing is handed on.
namespace Chilkat
{
    /// <summary>
    /// Bounce-mail classification: the code only unlocks it.
    /// </summary>
    public class Bounce : Component
    {
    }

    public class Xml : Component
    {
    }

    public class Stream : Component
    {
    }

    public class MailMan : Component
    {
    }

    public class Email : Component
    {
    }

    public class MessageSet : Component
    {
    }

    public class Hashtable : Component
    {
    }

    public class Scp : Component
    {
    }

    public class Socket : Component
    {
    }
}
