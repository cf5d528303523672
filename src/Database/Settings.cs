/*
 * Builds a provider-specific connection string by concatenating the given server, port, SID, user
 * and password, and fills in a default port for Oracle and SQL Server when none is given.
 */
using System;
using Tools;

namespace Database
{
    class Settings
    {
        public static string GenerateConnectionString(string dbType, string dbServer, string dbPort, string dbSIDName, string dbUsername, string dbPassword)
        {
            string connectionString = null;

            // dbType is compared case-insensitively and must not be null; any type other than the
            // three handled here leaves the result null.
            if (dbType.ToLower() == "oracle")
            {
                if (string.IsNullOrEmpty(dbPort))
                {
                    dbPort = "1521";
                }
                connectionString = "Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST="
                    + dbServer + ")(PORT=" + dbPort + "))(CONNECT_DATA=(SID="
                    + dbSIDName + ")));User Id=" + dbUsername + ";Password="
                    + dbPassword + ";";
            }
            else if (dbType.ToLower() == "mssql")
            {
                if (string.IsNullOrEmpty(dbPort))
                {
                    dbPort = "1433";
                }
                connectionString = "User ID="
                    + dbUsername + ";Password=" + dbPassword + ";Data Source="
                    + dbServer + "," + dbPort + ";Pooling=true;";
            }
            else if (dbType.ToLower() == "mysql")
            {
                // The MySQL string carries no port or SID, so dbPort and dbSIDName are ignored for
                // this type.
                connectionString = "Server="
                    + dbServer + ";Uid=" + dbUsername + ";Pwd=" + dbPassword + ";";
            }
            return connectionString;
        }
    }
}
