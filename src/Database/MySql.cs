/*
 * Wraps one MySQL connection to list and drop databases and tables on a server and to run ad-hoc
 * queries. A caller builds the object from server credentials or a connection string, calls
 * Connect, then reads a schema list (GetDatabases, or GetTables, which also switches the
 * connection's current database) and hands that DataTable to RemoveDatabases or RemoveTables.
 * Those bulk methods filter rows by name prefix, an exclusion list and, for databases, an age
 * limit, then call RemoveDatabase or RemoveTable for each match and log the outcome. The
 * single-item methods and SendQuery return an empty string on success and the exception message on
 * failure.
 */
using System;
using System.Linq;
using System.Data;
using MySql.Data.MySqlClient;
using Tools;
using Evteno;

namespace Database
{
    /// <summary>
    /// State is one connection object plus a flag that only Connect and Disconnect change. Every
    /// command reuses that connection, so the current database set by GetTables carries over to
    /// later calls.
    /// </summary>
    public class MySql
    {
        private MySqlConnection sqlConn;
        private string connStr;
        /// <summary>
        /// Tracks only the calls made through Connect and Disconnect, not the driver's own
        /// connection state.
        /// </summary>
        private bool isConnected;
        private string output = string.Empty;

        public MySql(string svr, string user, string pass)
        {
            // No database is named in the string, so commands start with no current database until
            // GetTables calls ChangeDatabase.
            this.connStr = "Server="+svr+";Uid="+user+";Pwd="+pass+";";
            try
            {
                this.sqlConn = new global::MySql.Data.MySqlClient.MySqlConnection(this.connStr);
            }
            catch (Exception ex){}

            this.isConnected = false;
        }

        /// <summary>
        /// The string is passed to the driver exactly as given, with the same handling of a
        /// construction failure as the other constructor.
        /// </summary>
        public MySql(string connStr)
        {
            this.connStr = connStr;
            try
            {
                this.sqlConn = new global::MySql.Data.MySqlClient.MySqlConnection(this.connStr);
            }
            catch (Exception ex) { }

            this.isConnected = false;
        }

        public System.Data.DataTable GetDatabases()
        {
            // Each row carries the name in "SCHEMA_NAME"; RemoveDatabases reads column index 2 of
            // these rows as a modification time when days-to-keep is set: the newest update or
            // create time of the database's tables (empty for a database without tables).
            DataTable tblSchema = new DataTable();
            // The LEFT JOIN keeps databases that have no tables, and GROUP BY yields one row per
            // schema. DbDataAdapter.Fill opens a closed connection itself and closes it again
            // afterwards.
            new MySqlDataAdapter("SELECT s.CATALOG_NAME, s.SCHEMA_NAME, MAX(COALESCE(t.UPDATE_TIME, t.CREATE_TIME)) AS MODIFIED"
                + " FROM information_schema.SCHEMATA s LEFT JOIN information_schema.TABLES t ON t.TABLE_SCHEMA = s.SCHEMA_NAME"
                + " GROUP BY s.CATALOG_NAME, s.SCHEMA_NAME", sqlConn).Fill(tblSchema);
            return tblSchema;
        }

        public System.Data.DataTable GetTables(string databaseName)
        {
            DataTable tblSchema = null;

            // A null or empty name returns null, which RemoveTables reports as the table list
            // never having been retrieved.
            if (!string.IsNullOrEmpty(databaseName))
            {
                // ChangeDatabase needs an open connection. It makes databaseName current for later
                // commands, which is how RemoveTable's unqualified DROP TABLE finds its table.
                this.sqlConn.ChangeDatabase(databaseName);
                // Rows of this schema collection carry the "TABLE_NAME" column that RemoveTables
                // reads.
                tblSchema = sqlConn.GetSchema(global::MySql.Data.MySqlClient.MySqlClientSchemaCollectionNames.Tables);
            }

            return tblSchema;
        }

        public string RemoveDatabase(string dbName, bool dbForceKill = false)
        {
            MySqlCommand sqlComm = null;
            string strCmd;
            string result = "";

            // A null or empty name returns a message without running any command.
            if (String.IsNullOrEmpty(dbName))
            {
                result = "No query value given...";
                return result;
            }

            if (dbForceKill)
            {
                try
                {
                    // FOREIGN_KEY_CHECKS is a session variable, so this affects only this
                    // connection. A failure here is ignored and the drop still runs.
                    strCmd = "SET FOREIGN_KEY_CHECKS=0";
                    sqlComm = new MySqlCommand(strCmd, sqlConn);
                    sqlComm.ExecuteNonQuery();
                }
                catch (Exception ex) { }
            }

            try
            {
                // Backticks in the name are doubled so it stays one quoted identifier, e.g. a`b
                // becomes `a``b`.
                strCmd = "DROP DATABASE `" + dbName.Replace("`", "``") + "`";
                sqlComm = new MySqlCommand(strCmd, sqlConn);
                sqlComm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The message goes back to the caller; RemoveDatabases logs it as the warning
                // after "ERROR ".
                result = ex.Message;
                return result;
            }

            if (dbForceKill)
            {
                try
                {
                    // Restores foreign key checks for the session after a successful drop; a
                    // failure here is ignored.
                    strCmd = "SET FOREIGN_KEY_CHECKS=1";
                    sqlComm = new MySqlCommand(strCmd, sqlConn);
                    sqlComm.ExecuteNonQuery();
                }
                catch (Exception ex) { }
            }

            // An empty string is the success signal that RemoveDatabases tests with IsNullOrEmpty.
            return "";
        }

        /// <summary>
        /// Expects the table from GetDatabases, with "SCHEMA_NAME" in each row and the modified
        /// time at column 2. prefix and dbExclude are lists separated by ';' or ','. daysToKeep is
        /// text that turns on the age filter when it holds a positive number.
        /// </summary>
        public void RemoveDatabases(DataTable tblDatabases, String prefix, String dbExclude, String daysToKeep, bool dbForceKill = false)
        {
            string dbName = string.Empty;
            string result = string.Empty;
            string dbAge = string.Empty;
            bool success = false;
            char[] chrSplit = new char[2] { ';', ',' };
            int intDaysToKeep = 0;

            // Set the Days to Keep value...
            if (!string.IsNullOrEmpty(daysToKeep) && Misc.isNumber(daysToKeep))
            {
                // For example, "7" becomes 7. A null, empty or non-numeric value (as judged by
                // Misc.isNumber) leaves 0, which turns the age filter off.
                intDaysToKeep = Convert.ToInt16(daysToKeep);
            }

            if (tblDatabases == null)
            {
                // A null table is only logged here; no row is processed in this case.
                Program.logger.WriteLineRed("ERROR: ", false);
                Program.logger.WriteLineError("Either get-databases or retrieve-databases methods were never called successfully, or the application was unable to connect to retrieve the database list.  Application will exit..", 1);
            }
            else
            {
                // Null, empty and "*" all become "", which the prefix test below treats as
                // matching every name.
                if (string.IsNullOrEmpty(prefix))
                    prefix = "";

                if (prefix == "*")
                    prefix = "";

                Program.logger.WriteLine("");

                foreach (DataRow row in tblDatabases.Rows)
                {
                    try
                    {
                        if (row.ItemArray.Length >= 1)
                        {
                            dbName = row["SCHEMA_NAME"].ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.logger.WriteLineWarning("Unable to parse data row for '" + dbName + "', Skipping line...");
                        continue;
                    }

                    // For example, "test_;tmp" gives the two prefixes "test_" and "tmp"; "" gives
                    // one empty entry.
                    string[] prefixes = prefix.Trim().Split(chrSplit);

                    // Each matching prefix starts its own pass. With prefixes "tmp,tmp_", the
                    // database tmp_x goes through the exclusion check and the drop twice, and the
                    // second drop returns the server's error, which is logged as ERROR.
                    foreach (string pf in prefixes)
                    {
                        // IndexOf(...) == 0 is a case-insensitive prefix test. An empty prefix
                        // matches everything only as the whole list, not after a trailing
                        // separator.
                        if ((pf.Trim().Length > 0 || prefix.Trim().Length == 0) && dbName.ToLower().IndexOf(pf.Trim().ToLower()) == 0)
                        {
                            if (!string.IsNullOrEmpty(dbExclude))
                            {
                                // Entries are upper-cased and trimmed below, so exclusion is
                                // case-insensitive and ignores spaces around separators.
                                string[] chrExcludeArray = dbExclude.Split(chrSplit);
                                Boolean found = false;

                                if (chrExcludeArray.Length > 0)
                                {
                                    foreach (string s in chrExcludeArray)
                                    {
                                        string x = s.ToUpper().Trim();
                                        if (x.Contains("*"))
                                        {
                                            string chkParse = String.Empty;
                                            // Traces: "*LOG*" splits to ["", "LOG", ""] and tests
                                            // Contains("LOG"); "*_OLD" splits to ["", "_OLD"] and
                                            // tests EndsWith; "KEEP*" splits to ["KEEP", ""] and
                                            // tests StartsWith. An entry with more than two stars
                                            // skips these tests.
                                            string[] start = x.Split('*');

                                            if (start.Length <= 3)
                                            {

                                                // chkParse is the first non-empty piece between
                                                // stars, and it is the only text the tests below
                                                // compare.
                                                foreach (string item in start)
                                                {
                                                    if (!String.IsNullOrEmpty(item))
                                                    {
                                                        chkParse = item;
                                                        break;
                                                    }
                                                }

                                                if (!String.IsNullOrEmpty(start[1]) && start.Length == 3)
                                                {
                                                    if (dbName.ToUpper().Contains(chkParse))
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }

                                                if (!String.IsNullOrEmpty(start[1]) && start.Length == 2)
                                                {
                                                    if (dbName.ToUpper().EndsWith(chkParse))
                                                    {
                                                        found = true;
                                                        break;
                                                    }

                                                }

                                                if (!String.IsNullOrEmpty(start[0]))
                                                {
                                                    if (dbName.ToUpper().StartsWith(chkParse))
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }

                                                // Reached only for "*X" patterns that failed
                                                // EndsWith, so a name not ending in X is not
                                                // excluded here either.
                                                if (start.Length == 2 && String.IsNullOrEmpty(start[0]) && !String.IsNullOrEmpty(start[1]) && dbName.ToUpper().EndsWith(chkParse))
                                                {
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }

                                        // Exact, case-insensitive match for entries without a
                                        // star. A lone "*" splits into two empty pieces, leaves
                                        // chkParse empty, passes no wildcard test and fails here
                                        // too, so it excludes nothing.
                                        if (dbName.ToUpper() == x)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                }

                                if (found)
                                {
                                    Program.logger.WriteLineInfo("Skipping database '" + dbName + "' because it is found in the exclusion list!");
                                    found = false;
                                    // continue moves on to the next prefix of the same row, not to
                                    // the next row.
                                    continue;
                                }
                            }

                            try
                            {
                                // The age check runs only when a positive days-to-keep was parsed.
                                if (intDaysToKeep > 0)
                                {
                                    if (row.ItemArray.Length >= 3)
                                    {
                                        dbAge = row[2].ToString();
                                        // For a database without tables, column 2 is empty, so
                                        // Convert.ToDateTime throws and the catch below skips the
                                        // database. With 7 days to keep, a database modified 3
                                        // days ago is later than now minus 7 days and is kept; one
                                        // modified 10 days ago is dropped.
                                        DateTime dbModTime = Convert.ToDateTime(dbAge);
                                        DateTime compareDate = DateTime.Now;
                                        DateTime compareModDate = compareDate.AddDays(intDaysToKeep * -1);
                                        if (dbModTime > compareModDate)
                                        {
                                            Program.logger.WriteLineWarning("Database " + dbName + " found to be modified since " + intDaysToKeep + " day's ago.  Skipping database removal...");
                                            continue;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any failure in reading or parsing the age skips the database
                                // instead of dropping it.
                                Program.logger.WriteLineInfo("Error in accessing day's modified for " + dbName + "!");
                                continue;
                            }

                            if (dbForceKill)
                            {
                                Program.logger.WriteInfo("Attempting to delete database name '" + dbName + "' with drop user and foreign key checks disabled...");
                            }
                            else
                            {
                                Program.logger.WriteInfo("Attempting to delete database name '" + dbName + "' without drop user or foreign key checks...");
                            }

                            // The log line above has no line break, so the result word or error
                            // follows on the same console line.
                            result = this.RemoveDatabase(dbName, dbForceKill);
                            if (!String.IsNullOrEmpty(result))
                            {
                                Program.logger.WriteLineGreen("ERROR ", false);
                                Program.logger.WriteLineWarning(result);
                            }
                            else
                            {
                                Program.logger.WriteLineGreen("deleted.", false);
                            }

                            // This is set after every attempt, even a failed one. The final
                            // warning therefore appears only when no database reached a drop.
                            success = true;
                        }
                    }
                }

                if (!success)
                {
                    Program.logger.WriteLineWarning("No databases removed!");
                }

            }
        }

        /// <summary>
        /// The name is not qualified with a database, so it resolves against the connection's
        /// current database, normally the one selected by GetTables.
        /// </summary>
        public string RemoveTable(string tableName)
        {
            string strCmd;
            MySqlCommand sqlComm = null;
            string result = "";

            if (String.IsNullOrEmpty(tableName))
            {
                result = "No query value given...";
                return result;
            }

            // Backticks are doubled as in RemoveDatabase, so the name stays one quoted identifier.
            strCmd = "DROP TABLE `" + tableName.Replace("`", "``") + "`";

            try
            {
                sqlComm = new MySqlCommand(strCmd, sqlConn);
                sqlComm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                result = ex.Message;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Expects the table from GetTables, with "TABLE_NAME" in each row. A prefix is required,
        /// and "*" selects every table. tableExclude uses the same wildcard grammar as
        /// RemoveDatabases.
        /// </summary>
        public void RemoveTables(DataTable tableNames, String tableExclude, String prefix)
        {
            string tableName = string.Empty;
            string result = string.Empty;
            bool success = false;
            char[] chrSplit = new char[2] { ';', ',' };

            if (String.IsNullOrEmpty(prefix))
            {
                Program.logger.WriteLineRed("ERROR: ", false);
                Program.logger.WriteLineError("No prefix was given to filter tables by.  Application will exit..", 1);
            }
            else
            {
                if (tableNames == null)
                {
                    // Only logs the error; the code that follows does not test tableNames again.
                    Program.logger.WriteLineRed("ERROR: ", false);
                    Program.logger.WriteLineError("Either get-tables or retrieve-tables methods were never called successfully, or the application was unable to connect to retrieve the table list.  Application will exit..", 1);
                }

                if (prefix == "*")
                    prefix = "";

                Program.logger.WriteLine("");

                foreach (DataRow row in tableNames.Rows)
                {
                    try
                    {
                        // If the column cannot be read, the exception is dropped and tableName
                        // keeps the value it had before.
                        tableName = row["TABLE_NAME"].ToString();
                    }
                    catch (Exception ex) { }

                    // The prefix list is split on ',' only, so "wp_;tmp" stays a single prefix.
                    string[] prefixes = prefix.Trim().Split(',');

                    foreach (string pf in prefixes)
                    {

                        if ((pf.Trim().Length > 0 || prefix.Trim().Length == 0) && tableName.ToLower().IndexOf(pf.Trim().ToLower()) == 0)
                        {
                            // Writes one blank line before the first matched table.
                            if (!success)
                            {
                                Program.logger.WriteLine("");
                            }

                            if (!String.IsNullOrEmpty(tableExclude))
                            {
                                // Same wildcard and exact-match rules as the database exclusion in
                                // RemoveDatabases, applied to tableName.
                                string[] chrExcludeArray = tableExclude.Split(chrSplit);
                                Boolean found = false;

                                if (chrExcludeArray.Length > 0)
                                {
                                    foreach (string s in chrExcludeArray)
                                    {
                                        string x = s.ToUpper().Trim();
                                        if (x.Contains("*"))
                                        {
                                            string chkParse = String.Empty;
                                            string[] start = x.Split('*');

                                            if (start.Length <= 3)
                                            {

                                                foreach (string item in start)
                                                {
                                                    if (!String.IsNullOrEmpty(item))
                                                    {
                                                        chkParse = item;
                                                        break;
                                                    }
                                                }

                                                if (!String.IsNullOrEmpty(start[1]) && start.Length == 3)
                                                {
                                                    if (tableName.ToUpper().Contains(chkParse))
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }

                                                if (!String.IsNullOrEmpty(start[1]) && start.Length == 2)
                                                {
                                                    if (tableName.ToUpper().EndsWith(chkParse))
                                                    {
                                                        found = true;
                                                        break;
                                                    }

                                                }

                                                if (!String.IsNullOrEmpty(start[0]))
                                                {
                                                    if (tableName.ToUpper().StartsWith(chkParse))
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }

                                                if (start.Length == 2 && String.IsNullOrEmpty(start[0]) && !String.IsNullOrEmpty(start[1]) && tableName.ToUpper().EndsWith(chkParse))
                                                {
                                                    found = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (tableName.ToUpper() == x)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                }

                                // A second pass compares each raw entry case-sensitively and
                                // without trimming. It can only add a match when an entry carries
                                // spaces that are part of the table name itself, because any other
                                // exact match is already found by the first pass.
                                if (chrExcludeArray.Length > 0)
                                {
                                    foreach (string s in chrExcludeArray)
                                    {
                                        if (tableName == s)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                }

                                if (found)
                                {
                                    Program.logger.WriteLineInfo("Skipping table '" + tableName + "' because it is found in the exclusion list!");
                                    found = false;
                                    // Excluded tables also set success, so a run where every
                                    // matched table is excluded does not log the "No tables
                                    // matched" warning.
                                    success = true;
                                    continue;
                                }
                            }

                            Program.logger.WriteInfo("Attempt to drop table name '" + tableName + "'...");

                            // The result is an empty string on success or the server's message on
                            // failure, and it is logged on the same line as the attempt.
                            result = this.RemoveTable(tableName);
                            if (!String.IsNullOrEmpty(result))
                            {
                                Program.logger.WriteLineGreen("ERROR ", false);
                                Program.logger.WriteLineWarning(result);
                            }
                            else
                            {
                                Program.logger.WriteLineGreen("success.", false);
                            }

                            // Set whether or not the drop succeeded; the warning below is logged
                            // only when no table matched any prefix.
                            success = true;
                        }
                    }
                }

                if (!success)
                {
                    Program.logger.WriteLineWarning("No tables matched the selection!");
                }
            }
        }

        /// <summary>
        /// The output parameter shadows the field of the same name. Rows are appended to whatever
        /// text the caller passes in: the rows (1, a) and (2, b) add "1|a", a newline, then "2|b".
        /// </summary>
        public string SendQuery(string sqlQuery, ref string output)
        {
            MySqlCommand myCommand;
            MySqlDataReader data;
            bool first = true;
            int x = 0;

            // A null or empty query returns a message and leaves output untouched.
            if (String.IsNullOrEmpty(sqlQuery))
            {
                string result = "No query value given...";
                return result;
            }

            try
            {
                myCommand = new MySqlCommand(sqlQuery, this.sqlConn);
                // The statement runs once, through the reader; a statement or query without rows
                // leaves output unchanged.
                data = myCommand.ExecuteReader();
                if (data.HasRows)
                {
                    while (data.Read())
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            // Line breaks go only between rows, so text that was in output before
                            // the call is followed directly by the first row.
                            output += Environment.NewLine;
                        }

                        for (x = 0; x < data.FieldCount; x++)
                        {
                            if (x > 0)
                            {
                                output = output + "|";
                            }
                            // A NULL column converts to an empty string, so it shows up as nothing
                            // between two '|' separators.
                            output = output + data[x].ToString();
                        }
                    }
                }
                // The reader must be closed before the next command runs, because the MySQL driver
                // allows only one open reader per connection.
                data.Close();
            }
            catch (Exception ex)
            {
                // The error message is returned, and output keeps any rows appended before the
                // failure.
                string result = ex.Message;
                return result;
            }
            return "";
        }

        /// <summary>
        /// Returns "" when the connection opens or was already marked connected, and the driver's
        /// message when Open fails. The flag keeps Open from being called a second time on a
        /// connection this object already opened.
        /// </summary>
        public string Connect()
        {
            bool success = true;
            string results;

            if (!this.isConnected)
            {
                try
                {
                    this.sqlConn.Open();
                }
                catch (Exception ex)
                {
                    this.isConnected = false;
                    success = false;

                    results = ex.Message;
                    return results;
                }

                if (success)
                {
                    this.isConnected = true;
                    results = "";
                    return results;
                }
            }

            results = "";
            return results;
        }

        public void Disconnect()
        {
            // Closes the connection only if Connect opened it, and clears the flag so that Connect
            // can open it again.
            if (this.isConnected)
            {
                this.sqlConn.Close();
                this.isConnected = false;
            }
        }

        /// <summary>
        /// Reports the flag kept by Connect and Disconnect, not the driver's own connection state.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return this.isConnected;
            }
        }
    }
}
