// Plain stand-in for the Oracle ODP.NET client (Oracle.ManagedDataAccess): no Oracle protocol is spoken, so Open always fails.
using System;
using System.Data;
using System.Data.Common;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection
    {
        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        /// <summary>
        /// Reaches for the listener named by HOST and PORT in the descriptor; past that this client
        /// speaks no Oracle protocol, so Open never succeeds.
        /// </summary>
        public void Open()
        {
            Match host = Regex.Match(ConnectionString ?? string.Empty, @"\(HOST=([^)]+)\)", RegexOptions.IgnoreCase);
            Match port = Regex.Match(ConnectionString ?? string.Empty, @"\(PORT=(\d+)\)", RegexOptions.IgnoreCase);
            if (!host.Success || !port.Success)
            {
                throw new OracleException("The connection string names no HOST and PORT to connect to.");
            }
            string listener = host.Groups[1].Value + ":" + port.Groups[1].Value;
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(host.Groups[1].Value, int.Parse(port.Groups[1].Value));
                }
            }
            catch (SocketException ex)
            {
                throw new OracleException("No Oracle listener answers at " + listener + ": " + ex.Message);
            }
            throw new OracleException("Something answers at " + listener + ", but this client speaks no Oracle protocol.");
        }

        public void Close()
        {
        }

        public OracleCommand CreateCommand()
        {
            return new OracleCommand(string.Empty, this);
        }

        public DataTable GetSchema(string collectionName)
        {
            throw NotOpen();
        }

        internal static Exception NotOpen()
        {
            return new InvalidOperationException("Connection must be open for this operation.");
        }
    }

    public class OracleCommand : IDisposable, ICloneable
    {
        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public OracleConnection Connection { get; set; }

        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

        public int ExecuteNonQuery()
        {
            throw OracleConnection.NotOpen();
        }

        public OracleDataReader ExecuteReader()
        {
            throw OracleConnection.NotOpen();
        }

        public object Clone()
        {
            return new OracleCommand(CommandText, Connection);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The values a command binds by name, each under the name its text gives after ':'.
    /// </summary>
    public class OracleParameterCollection : System.Collections.Generic.Dictionary<string, object>
    {
    }

    /// <summary>
    /// Never handed out, since no command can run; every read reports the closed reader.
    /// </summary>
    public class OracleDataReader : IDisposable
    {
        public int FieldCount
        {
            get
            {
                throw Closed();
            }
        }

        public bool HasRows
        {
            get
            {
                throw Closed();
            }
        }

        public object this[int i]
        {
            get
            {
                throw Closed();
            }
        }

        public bool Read()
        {
            throw Closed();
        }

        public string GetString(int i)
        {
            throw Closed();
        }

        public int GetInt32(int i)
        {
            throw Closed();
        }

        public void Dispose()
        {
        }

        private static Exception Closed()
        {
            return new InvalidOperationException("Invalid attempt to read when the reader is closed.");
        }
    }

    public class OracleException : DbException
    {
        public OracleException(string message) : base(message)
        {
        }
    }
}

namespace Oracle.ManagedDataAccess.Types
{
    // Holds the namespace open for the files that import it; nothing from it is used.
    internal static class Namespace
    {
    }
}
