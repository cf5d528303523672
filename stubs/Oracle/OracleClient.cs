// Plain stand-in for the Oracle ODP.NET client (Oracle.ManagedDataAccess): no Oracle server can be reached, so Open always fails.
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection : IDisposable
    {
        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public ConnectionState State
        {
            get
            {
                return ConnectionState.Closed;
            }
        }

        public void Open()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = ConnectionString;
            object dataSource;
            builder.TryGetValue("Data Source", out dataSource);
            throw new OracleException("No Oracle server can be reached at data source '" + dataSource + "': this program carries no Oracle client.");
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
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

        public int ExecuteNonQuery()
        {
            throw OracleConnection.NotOpen();
        }

        public object ExecuteScalar()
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
    /// Never handed out, since no command can run; every read reports the closed reader.
    /// </summary>
    public class OracleDataReader : IDisposable
    {
        private OracleDataReader()
        {
        }

        public int FieldCount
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
}
