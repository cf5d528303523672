using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MySql.Data.MySqlClient;
using Xunit;

namespace Evteno.Tests
{
    /// <summary>
    /// query, droptables and dropdatabases against the MariaDB that .ci/setup-mysql.sh starts on
    /// 127.0.0.1 (user evteno); every database a test makes starts with its own prefix and is
    /// dropped afterwards.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        private const string Login = "dbType=\"MySql\" dbServer=\"127.0.0.1\" dbUserName=\"evteno\" dbPassword=\"evtenoPass1\"";
        private readonly string p = "ev" + Guid.NewGuid().ToString("N").Substring(0, 6) + "_";

        private static object Sql(string sql, params object[] values)
        {
            using (var connection = new MySqlConnection("Server=127.0.0.1;Uid=evteno;Pwd=evtenoPass1;"))
            {
                connection.Open();
                var command = new MySqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@" + i, values[i]);
                }
                return command.ExecuteScalar();
            }
        }

        /// <summary>Names of this test's databases (or of one database's tables), sorted, comma-joined.</summary>
        private string Left(string database = null) => database == null
            ? Sql("SELECT GROUP_CONCAT(SCHEMA_NAME ORDER BY SCHEMA_NAME) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME LIKE @0", p + "%").ToString()
            : Sql("SELECT GROUP_CONCAT(TABLE_NAME ORDER BY TABLE_NAME) FROM information_schema.TABLES WHERE TABLE_SCHEMA = @0", database).ToString();

        private void Databases(params string[] names)
        {
            foreach (string name in names)
            {
                Sql("CREATE DATABASE `" + p + name + "`");
                Sql("CREATE TABLE `" + p + name + "`.t (id INT) ENGINE=MyISAM");
            }
        }

        public void Dispose()
        {
            foreach (string name in (Sql("SELECT GROUP_CONCAT(SCHEMA_NAME) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME LIKE @0", p + "%") as string ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Sql("SET FOREIGN_KEY_CHECKS=0; DROP DATABASE `" + name + "`");
            }
        }

        [Fact]
        public void QueryRunsTheStatementOnceAndPrintsTheRows()
        {
            Sql("CREATE DATABASE " + p + "app");
            Sql("CREATE TABLE " + p + "app.customers (id INT, name VARCHAR(20))");
            Sql("INSERT INTO " + p + "app.customers VALUES (1, 'Ada')");

            var run = new EvtenoRun().Tasks(
                "<Task command=\"query\" " + Login + " sqlQuery=\"INSERT INTO " + p + "app.customers VALUES (2, 'Linus')\" />" +
                "<Task command=\"query\" " + Login + " sqlQuery=\"SELECT id, name FROM " + p + "app.customers ORDER BY id\" />").Run();

            Assert.Equal(0, run.ExitCode);
            Assert.Contains("1|Ada" + Environment.NewLine + "2|Linus", run.Output);
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM " + p + "app.customers"));
        }

        [Fact]
        public void DropTablesDropsThePrefixedTablesOfTheNamedDatabaseOnly()
        {
            Databases("app", "other");
            foreach (string table in new[] { "tmp_a", "tmp_keep", "orders" })
            {
                Sql("CREATE TABLE " + p + "app." + table + " (id INT)");
            }
            Sql("CREATE TABLE " + p + "other.tmp_a (id INT)");

            var run = new EvtenoRun().Tasks("<Task command=\"droptables\" " + Login + " dbName=\"" + p + "app\" dbPrefix=\"tmp_\" dbTableExclude=\"tmp_k*;*_zz\" />").Run();

            Assert.Equal(0, run.ExitCode);
            Assert.Contains("Attempt to drop table name 'tmp_a'...success.", run.Output);
            Assert.Equal("orders,t,tmp_keep", Left(p + "app"));
            Assert.Equal("t,tmp_a", Left(p + "other"));
        }

        [Fact]
        public void DropDatabasesKeepsThoseChangedWithinTheDaysToKeep()
        {
            Databases("tmp_old", "tmp_new", "keep_old");
            // A MyISAM table's update time is its data file's time.
            string dataDir = Sql("SELECT @@datadir").ToString();
            foreach (string name in new[] { "tmp_old", "keep_old" })
            {
                File.SetLastWriteTime(Path.Combine(dataDir, p + name, "t.MYD"), DateTime.Now.AddDays(-30));
            }

            var run = new EvtenoRun().Tasks("<Task command=\"dropdatabases\" " + Login + " dbPrefix=\"" + p + "tmp_\" dbDaysToKeep=\"7\" />").Run();

            Assert.Equal(0, run.ExitCode);
            Assert.Contains("Database " + p + "tmp_new found to be modified since 7 day's ago.", run.Output);
            Assert.Equal(p + "keep_old," + p + "tmp_new", Left());
        }

        [Fact]
        public void DropDatabasesTakesOnlyTheGivenPrefixes()
        {
            Databases("tmp_a", "keep");

            var run = new EvtenoRun().Tasks("<Task command=\"dropdatabases\" " + Login + " dbPrefix=\"" + p + "tmp_;\" />").Run();

            Assert.Equal(0, run.ExitCode);
            Assert.Equal(p + "keep", Left());
        }

        [Theory]
        [InlineData("{0}keep")]
        [InlineData("{0}KEEP; other")]
        [InlineData("{0}ke*")]
        [InlineData("*EEP*")]
        [InlineData("*EEP")]
        public void DropDatabasesSkipsNamesInTheExcludeList(string exclude)
        {
            Databases("keep", "drop");

            var run = new EvtenoRun().Tasks("<Task command=\"dropdatabases\" " + Login + " dbPrefix=\"" + p + "\" dbExclude=\"" + string.Format(exclude, p) + "\" />").Run();

            Assert.Contains("Skipping database '" + p + "keep' because it is found in the exclusion list!", run.Output);
            Assert.Equal(p + "keep", Left());
        }

        [Theory]
        [InlineData("false", "ERROR")]
        [InlineData("true", "deleted.")]
        public void ForceKillDropsADatabaseThatAForeignKeyStillNeeds(string forceKill, string result)
        {
            Sql("CREATE DATABASE " + p + "parent");
            Sql("CREATE TABLE " + p + "parent.p (id INT PRIMARY KEY) ENGINE=InnoDB");
            Sql("CREATE DATABASE " + p + "child");
            Sql("CREATE TABLE " + p + "child.c (pid INT, FOREIGN KEY (pid) REFERENCES " + p + "parent.p (id)) ENGINE=InnoDB");

            var run = new EvtenoRun().Tasks("<Task command=\"dropdatabases\" " + Login + " dbPrefix=\"" + p + "parent\" dbForceKill=\"" + forceKill + "\" />").Run();

            Assert.Contains("'" + p + "parent' with" + (forceKill == "true" ? "" : "out") + " drop user", run.Output);
            Assert.Contains("..." + result, run.Output);
            Assert.Equal(forceKill == "true" ? p + "child" : p + "child," + p + "parent", Left());
        }

        [Theory]
        [InlineData("query", "dbType=\"Postgres\" dbServer=\"127.0.0.1\" dbUserName=\"evteno\" dbPassword=\"evtenoPass1\" sqlQuery=\"SELECT 1\"", "Invalid parameter:query->dbType , available choices are: MsSql, MySql, Oracle")]
        [InlineData("droptables", Login + " dbPrefix=\"tmp_\"", "Invalid parameter:droptables->dbName")]
        [InlineData("dropdatabases", Login, "Invalid parameter:dropdatabases->dbPrefix")]
        [InlineData("query", "dbType=\"MySql\" dbServer=\"127.0.0.1\" dbUserName=\"evteno\" dbPassword=\"wrong\" sqlQuery=\"SELECT 1\"", "Access denied for user 'evteno'")]
        public void BadTasksStopWithTheirReason(string command, string fields, string message)
        {
            var run = new EvtenoRun().Tasks("<Task command=\"" + command + "\" " + fields + " />").Run();

            Assert.Equal(1, run.ExitCode);
            Assert.Contains(message, run.Output);
        }

        /// <summary>
        /// No SQL Server or Oracle server runs here: a listener stands at the given port, so the
        /// client's connect shows that the connection string names the task's server and port.
        /// </summary>
        [Theory]
        [InlineData("mssql", "Datenbankverbindung konnte nicht aufgebaut werden: ")]
        [InlineData("oracle", "but this client speaks no Oracle protocol.")]
        public void SqlServerAndOracleConnectToTheTasksServerAndReportItsAnswer(string dbType, string message)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var accepted = listener.AcceptTcpClientAsync();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            accepted.ContinueWith(t => t.Result.Close());

            var run = new EvtenoRun().Tasks("<Task command=\"query\" dbType=\"" + dbType + "\" dbServer=\"127.0.0.1\" dbPort=\"" + port
                + "\" dbSid=\"XE\" dbUserName=\"sa\" dbPassword=\"secret\" sqlQuery=\"SELECT 1\" />").Run();
            bool reached = accepted.Wait(TimeSpan.FromSeconds(5));
            listener.Stop();

            Assert.True(reached, run.Output);
            Assert.Equal(1, run.ExitCode);
            Assert.Contains(message, run.Output);
        }
    }
}
