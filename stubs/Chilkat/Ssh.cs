// Part of the stand-in for the Chilkat .NET library: SSH sessions and channels, handed on to SSH.NET.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Chilkat
{
    public class Ssh : SshSession<SshClient>
    {
        /// <summary>
        /// One session channel. SSH.NET opens the channel together with its exec or shell request,
        /// so the number handed out by OpenSessionChannel gets its SSH channel on that request.
        /// Output and stderr land in one buffer, in the order they arrive.
        /// </summary>
        private sealed class Channel
        {
            internal SshCommand Command;
            internal IAsyncResult Running;
            internal ShellStream Shell;
            internal string Terminal;
            internal uint Columns, Rows, Width, Height;
            internal readonly MemoryStream Received = new MemoryStream();
            internal int Unread;
            internal int Readers;
            internal bool Ended;
            internal int? ExitStatus;
        }

        private readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        private int nextChannel;

        public int IdleTimeoutMs { get; set; }

        public int SocksPort { get; set; }

        public int ChannelOpenFailCode { get; private set; }

        public string ChannelOpenFailReason { get; private set; } = string.Empty;

        protected override SshClient NewClient(ConnectionInfo info)
        {
            return new SshClient(info);
        }

        protected override void Close()
        {
            base.Close();
            channels.Clear();
        }

        public void Disconnect()
        {
            if (!Check()) return;
            Close();
        }

        /// <summary>
        /// No channel is opened on the server here; only a number is handed out. A refused session
        /// therefore shows up at SendReqExec or SendReqShell, whereas Chilkat's OpenSessionChannel
        /// sends the open request itself and fails there.
        /// </summary>
        public int OpenSessionChannel()
        {
            if (!Check()) return -1;
            if (client == null || !client.IsConnected)
            {
                Fail("OpenSessionChannel: not connected.");
                return -1;
            }
            channels[nextChannel] = new Channel();
            return nextChannel++;
        }

        /// <summary>
        /// In this stub, SendReqPty sends nothing and only stores the terminal settings for a later
        /// SendReqShell, so an exec channel never gets a terminal. Chilkat sends the pty request to
        /// the server at once.
        /// </summary>
        public bool SendReqPty(int channelNum, string termType, int widthInChars, int heightInChars, int widthInPixels, int heightInPixels)
        {
            if (!Check()) return false;
            Channel channel = Find(channelNum);
            if (channel == null) return false;
            channel.Terminal = termType;
            channel.Columns = (uint)widthInChars;
            channel.Rows = (uint)heightInChars;
            channel.Width = (uint)widthInPixels;
            channel.Height = (uint)heightInPixels;
            return true;
        }

        public bool SendReqShell(int channelNum)
        {
            if (!Check()) return false;
            Channel channel = Find(channelNum);
            if (channel == null) return false;
            try
            {
                channel.Shell = channel.Terminal == null
                    ? client.CreateShellStreamNoTerminal(65536)
                    : client.CreateShellStream(channel.Terminal, channel.Columns, channel.Rows, channel.Width, channel.Height, 65536);
            }
            catch (Exception ex)
            {
                return OpenFailed("SendReqShell", ex);
            }
            Pump(channel, channel.Shell);
            return true;
        }

        public bool SendReqExec(int channelNum, string command)
        {
            if (!Check()) return false;
            Channel channel = Find(channelNum);
            if (channel == null) return false;
            try
            {
                channel.Command = client.CreateCommand(command);
                channel.Running = channel.Command.BeginExecute();
            }
            catch (Exception ex)
            {
                return OpenFailed("SendReqExec", ex);
            }
            Pump(channel, channel.Command.OutputStream, channel.Command.ExtendedOutputStream);
            return true;
        }

        public bool ChannelSendString(int channelNum, string text, string charset)
        {
            if (!Check()) return false;
            Channel channel = Find(channelNum);
            if (channel == null) return false;
            if (channel.Shell == null) return Fail("ChannelSendString: channel " + channelNum + " has no shell.");
            try
            {
                byte[] bytes = SshLink.Charset(charset).GetBytes(text);
                channel.Shell.Write(bytes, 0, bytes.Length);
                channel.Shell.Flush();
                return true;
            }
            catch (Exception ex)
            {
                return Fail("ChannelSendString: " + ex.Message);
            }
        }

        /// <summary>
        /// Waits up to IdleTimeoutMs for data, then keeps reading until no more arrives for
        /// pollTimeoutMs. Returns the number of bytes received, -2 when none came (the wait ran out
        /// or the channel ended), -1 on failure.
        /// </summary>
        public int ChannelReadAndPoll(int channelNum, int pollTimeoutMs)
        {
            if (!Check()) return -1;
            Channel channel = Find(channelNum);
            if (channel == null) return -1;
            lock (channel)
            {
                if (!WaitForData(channel, 0, IdleTimeoutMs > 0 ? IdleTimeoutMs : Timeout.Infinite))
                {
                    Fail(channel.Ended
                        ? "ChannelReadAndPoll: channel " + channelNum + " has ended, no more data."
                        : "ChannelReadAndPoll: no data on channel " + channelNum + " within " + IdleTimeoutMs + " ms.");
                    return -2;
                }
                while (WaitForData(channel, channel.Unread, Math.Max(pollTimeoutMs, 0)))
                {
                }
                int received = channel.Unread;
                channel.Unread = 0;
                return received;
            }
        }

        /// <summary>
        /// A shell channel is closed at once. On an exec channel the client's end-of-input goes out
        /// and the channel closes when the remote command ends (ChannelReceiveToClose waits for it).
        /// </summary>
        public bool ChannelSendClose(int channelNum)
        {
            if (!Check()) return false;
            Channel channel = Find(channelNum);
            if (channel == null) return false;
            try
            {
                if (channel.Shell != null)
                {
                    channel.Shell.Close();
                }
                else if (channel.Command != null && !channel.Running.IsCompleted)
                {
                    channel.Command.CreateInputStream().Dispose();
                }
                return true;
            }
            catch (Exception ex)
            {
                return Fail("ChannelSendClose: " + ex.Message);
            }
        }

        public bool ChannelReceiveToClose(int channelNum)
        {
            if (!Check()) return false;
            Channel channel = Find(channelNum);
            if (channel == null) return false;
            lock (channel)
            {
                var clock = Stopwatch.StartNew();
                while (!channel.Ended)
                {
                    int left = IdleTimeoutMs > 0 ? IdleTimeoutMs - (int)clock.ElapsedMilliseconds : Timeout.Infinite;
                    if (IdleTimeoutMs > 0 && left <= 0)
                    {
                        channel.Command?.CancelAsync();
                        return Fail("ChannelReceiveToClose: channel " + channelNum + " did not close within " + IdleTimeoutMs + " ms.");
                    }
                    Monitor.Wait(channel, left);
                }
            }
            return true;
        }

        public int GetChannelExitStatus(int channelNum)
        {
            if (!Check()) return -1;
            Channel channel = Find(channelNum);
            if (channel == null) return -1;
            lock (channel)
            {
                if (channel.ExitStatus == null)
                {
                    Fail("GetChannelExitStatus: no exit status was received on channel " + channelNum + ".");
                    return -1;
                }
                return channel.ExitStatus.Value;
            }
        }

        /// <summary>
        /// Returns the text received so far that was not yet taken, and empties the buffer.
        /// </summary>
        public string GetReceivedText(int channelNum, string charset)
        {
            if (!Check()) return null;
            Channel channel = Find(channelNum);
            if (channel == null) return null;
            lock (channel)
            {
                string text = SshLink.Charset(charset).GetString(channel.Received.ToArray());
                channel.Received.SetLength(0);
                return text;
            }
        }

        private Channel Find(int channelNum)
        {
            Channel channel;
            if (channels.TryGetValue(channelNum, out channel)) return channel;
            Fail("Channel " + channelNum + " is not open.");
            return null;
        }

        private bool OpenFailed(string method, Exception ex)
        {
            // SSH.NET does not pass on the server's reason code; 1 is SSH's "administratively
            // prohibited", the answer a server gives when it refuses more sessions.
            if (ex is SshException && !(ex is SshConnectionException) && ex.Message.StartsWith("Failed to open a channel"))
            {
                ChannelOpenFailCode = 1;
                ChannelOpenFailReason = ex.Message;
            }
            return Fail(method + ": " + ex.Message);
        }

        private static bool WaitForData(Channel channel, int seen, int timeoutMs)
        {
            var clock = Stopwatch.StartNew();
            while (channel.Unread <= seen && !channel.Ended)
            {
                int left = timeoutMs == Timeout.Infinite ? Timeout.Infinite : timeoutMs - (int)clock.ElapsedMilliseconds;
                if (timeoutMs != Timeout.Infinite && left <= 0) break;
                Monitor.Wait(channel, left);
            }
            return channel.Unread > seen;
        }

        /// <summary>
        /// Copies each stream into the channel's buffer on its own thread until the stream ends.
        /// </summary>
        private static void Pump(Channel channel, params System.IO.Stream[] streams)
        {
            channel.Readers = streams.Length;
            foreach (System.IO.Stream stream in streams)
            {
                var reader = new Thread(() =>
                {
                    var buffer = new byte[8192];
                    try
                    {
                        int count;
                        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            lock (channel)
                            {
                                channel.Received.Write(buffer, 0, count);
                                channel.Unread += count;
                                Monitor.PulseAll(channel);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A closed channel ends its stream this way too.
                    }
                    lock (channel)
                    {
                        if (--channel.Readers > 0) return;
                    }
                    int? exitStatus = null;
                    if (channel.Command != null)
                    {
                        try
                        {
                            channel.Command.EndExecute(channel.Running);
                            exitStatus = channel.Command.ExitStatus;
                        }
                        catch (Exception)
                        {
                            // The command ended without a status (connection lost).
                        }
                    }
                    lock (channel)
                    {
                        channel.ExitStatus = exitStatus;
                        channel.Ended = true;
                        Monitor.PulseAll(channel);
                    }
                });
                reader.IsBackground = true;
                reader.Start();
            }
        }
    }

    /// <summary>
    /// The session Ssh and SFtp share: Connect checks that an SSH server answers, and
    /// AuthenticatePw or AuthenticatePk log in with SSH.NET's client of the kind each one makes.
    /// </summary>
    public abstract class SshSession<TClient> : Component where TClient : BaseClient
    {
        protected TClient client;
        protected string host;
        protected int port;

        public int ConnectTimeoutMs { get; set; } = 30000;

        public bool IsConnected
        {
            get { return Check() && client != null && client.IsConnected; }
        }

        /// <summary>
        /// Connect here only checks that an SSH server answers and then drops that connection. The
        /// SSH key exchange runs at AuthenticatePw or AuthenticatePk, while Chilkat performs it in
        /// Connect.
        /// </summary>
        public bool Connect(string hostname, int port)
        {
            if (!Check()) return false;
            string failure = SshLink.Probe(hostname, port, ConnectTimeoutMs);
            if (failure != null) return Fail("Connect to " + hostname + ":" + port + ": " + failure);
            host = hostname;
            this.port = port;
            return true;
        }

        public bool AuthenticatePw(string login, string password)
        {
            if (!Check()) return false;
            return Open(new PasswordAuthenticationMethod(login, password ?? string.Empty));
        }

        public bool AuthenticatePk(string login, SshKey key)
        {
            if (!Check()) return false;
            if (key == null || key.Key == null) return Fail("AuthenticatePk: the SshKey holds no private key.");
            return Open(new PrivateKeyAuthenticationMethod(login, key.Key));
        }

        protected abstract TClient NewClient(ConnectionInfo info);

        protected virtual void Close()
        {
            client?.Dispose();
            client = null;
        }

        /// <summary>
        /// SSH.NET logs in (and for SFTP starts the subsystem) in one Connect.
        /// </summary>
        private bool Open(AuthenticationMethod login)
        {
            if (host == null) return Fail("Authenticate: not connected, Connect must succeed first.");
            try
            {
                Close();
                client = NewClient(SshLink.Info(host, port, ConnectTimeoutMs, login));
                client.Connect();
                return true;
            }
            catch (Exception ex)
            {
                client = null;
                return Fail("Authenticate " + login.Username + "@" + host + ": " + SshLink.Reason(ex));
            }
        }
    }

    /// <summary>
    /// What Ssh and SFtp share: the server check behind Connect, the SSH.NET connection settings,
    /// failure texts and charsets.
    /// </summary>
    internal static class SshLink
    {
        /// <summary>
        /// Null when an SSH server answers on host:port with its identification line, else why not.
        /// </summary>
        internal static string Probe(string host, int port, int timeoutMs)
        {
            try
            {
                using (var tcp = new TcpClient())
                {
                    IAsyncResult pending = tcp.BeginConnect(host, port, null, null);
                    if (!pending.AsyncWaitHandle.WaitOne(timeoutMs > 0 ? timeoutMs : Timeout.Infinite))
                    {
                        return "Connection timed out after " + timeoutMs + " ms.";
                    }
                    tcp.EndConnect(pending);
                    tcp.ReceiveTimeout = timeoutMs > 0 ? timeoutMs : 0;
                    var reader = new StreamReader(tcp.GetStream(), Encoding.ASCII);
                    string line;
                    while ((line = reader.ReadLine()) != null && !line.StartsWith("SSH-"))
                    {
                    }
                    return line == null ? "the server closed the connection without an SSH identification." : null;
                }
            }
            catch (Exception ex)
            {
                return Reason(ex);
            }
        }

        internal static ConnectionInfo Info(string host, int port, int connectTimeoutMs, AuthenticationMethod login)
        {
            var info = new ConnectionInfo(host, port, login.Username, login);
            if (connectTimeoutMs > 0) info.Timeout = TimeSpan.FromMilliseconds(connectTimeoutMs);
            return info;
        }

        internal static string Reason(Exception ex)
        {
            var socket = (ex as SocketException) ?? (ex.InnerException as SocketException);
            if (ex is SshOperationTimeoutException || (socket != null && socket.SocketErrorCode == SocketError.TimedOut))
            {
                return "Connection timed out: " + ex.Message;
            }
            if (socket != null) return "socket connect failed: " + socket.Message + "\r\n";
            return ex.Message;
        }

        internal static Encoding Charset(string charset)
        {
            if (string.IsNullOrEmpty(charset) || charset.Equals("ansi", StringComparison.OrdinalIgnoreCase))
            {
                return Encoding.Default;
            }
            return Encoding.GetEncoding(charset);
        }
    }
}
