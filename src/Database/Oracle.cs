/*
 * Manages one Oracle connection and uses it to list schemas and their tables, drop schemas (as
 * users) and tables picked by name prefix, exclusion patterns and age, and run ad hoc SQL whose
 * rows come back as text. A caller builds the instance from a connection string or its parts,
 * calls Connect to open the shared connection, then feeds the GetDatabases table into
 * RemoveDatabases or the GetTables list into RemoveTables, and ends with Disconnect. GetTables
 * records the schema name in a field that RemoveTable prefixes to every table it drops, so table
 * removal depends on GetTables having run for the same schema first. The bulk methods decide for
 * each name whether to drop it, then hand off to RemoveDatabase or RemoveTable, which report a
 * failure as a non-empty message string instead of throwing. RemoveDatabase can first end the
 * schema user's sessions through KillUsersOnDb in a bounded retry loop.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;
using Evteno;

namespace Database
{
    
    /// <summary>
    /// Holds one connection and the schema chosen by GetTables as instance state, so one instance
    /// serves one connection, and table drops go to one schema at a time.
    /// </summary>
    class Oracle
    {
        /// <summary>
        /// The one connection that every query, kill and drop runs on; the constructors create it,
        /// but only Connect opens it.
        /// </summary>
        private OracleConnection sqlConn;
        private string connStr;
        /// <summary>
        /// Set only by Connect; Connect skips Open while it is true, and Disconnect closes the
        /// connection only when it is true.
        /// </summary>
        private bool isConnected;

        /// <summary>
        /// Schema named by the last GetTables call that had a non-empty name; RemoveTable puts it
        /// in front of each table name, and it stays empty until GetTables sets it.
        /// </summary>
        private string dbName = string.Empty;

        //constructor
        public Oracle(string dbServer, string dbPort, string dbUsername, string dbPassword)
        {
            // The parts are joined as key=value pairs, each ending in a semicolon: server H, port
            // P, user U and password W give "Data Source=H;Port=P;User Id=U;Password=W;".
            string connectionstr = "Data Source="+ dbServer +";Port=" + dbPort + ";User Id=" + dbUsername + ";Password="+ dbPassword +";";
            connStr = connectionstr;
            try
            {
                // Creating the connection object does not open it; no round trip to the server
                // happens until Connect.
                sqlConn = new OracleConnection(connStr);

            }
            catch (Exception) { }

            // Every instance starts out disconnected, so Connect has to run before any method that
            // sends SQL.
            isConnected = false;
        }

        /// <summary>
        /// Takes a complete connection string exactly as given and otherwise sets up the same state
        /// as the four-part constructor.
        /// </summary>
        public Oracle(string connStr)
        {
            this.connStr = connStr;
            try
            {
                sqlConn = new OracleConnection(this.connStr);

            }
            catch (Exception) { }

            isConnected = false;
        }

        /// <summary>
        /// Returns the provider's SCHEMAS metadata collection over the shared connection, which
        /// therefore needs to be open. RemoveDatabases reads each row's schema name from column 0
        /// and, for its age test, a creation time from column 2.
        /// </summary>
        public DataTable GetDatabases()
        {
            DataTable tblDatabases = sqlConn.GetSchema("SCHEMAS");

            return tblDatabases;
        }

        public List<string> GetTables(string databaseName)
        {
            // A null or empty name returns null, not an empty list, and leaves dbName as it was;
            // RemoveTables logs an error and stops when given that null.
            if (!string.IsNullOrEmpty(databaseName))
            {
                // Recorded before the query runs, so later RemoveTable calls drop tables in this
                // schema even if the listing then fails.
                dbName = databaseName;
            }
            else
            {
                return null;
            }
            List<string> tableNames = new List<string>();
            if (!string.IsNullOrEmpty(databaseName))
            {
                OracleCommand command = sqlConn.CreateCommand();
                // Tables are listed by their owner, the schema. Oracle keeps an unquoted name in
                // upper case, the form in which RemoveTable names the schema.
                command.CommandText = "SELECT table_name FROM all_tables WHERE owner = UPPER(:owner)";
                command.Parameters.Add("owner", databaseName);
                // Each row yields one table_name, and empty names are left out of the list.
                OracleDataReader datareader = command.ExecuteReader();
                while (datareader.Read())
                {
                    if (!string.IsNullOrEmpty(datareader.GetString(0)))
                    {
                        tableNames.Add(datareader.GetString(0));
                    }
                }
                // The reader and command are disposed only after every row is read; the list keeps
                // the order in which the query returned rows, which it does not sort.
                datareader.Dispose();
                command.Dispose();
            }
            return tableNames;
        }

        /// <summary>
        /// Returns false only when the session query ran and found no session for the user. It
        /// returns true after killing sessions and also when any step throws, so the loop in
        /// RemoveDatabase keeps calling it in both cases until it runs out of retries.
        /// </summary>
        public bool KillUsersOnDb(string dbName)
        {
            try
            {
                string queryKillProccess = string.Empty;
                OracleCommand commandKillProccess = null;
                OracleCommand commandGetProcceses = sqlConn.CreateCommand();
                // The sessions of the schema's user, named as stored, each by its sid and serial
                // number.
                commandGetProcceses.CommandText = "SELECT s.sid, s.serial# FROM v$session s WHERE s.username = :username";
                commandGetProcceses.Parameters.Add("username", dbName ?? string.Empty);
                OracleDataReader dataReaderGetProcceses = commandGetProcceses.ExecuteReader();
                // Keyed by sid, with serial# as the value, since a session is named by both in
                // ALTER SYSTEM KILL SESSION. A repeated sid makes Add throw, and the catch turns
                // that into a true result.
                Dictionary<int, int> dictProccesNum = new Dictionary<int, int>();
                while (dataReaderGetProcceses.Read())
                {
                    dictProccesNum.Add(dataReaderGetProcceses.GetInt32(0), dataReaderGetProcceses.GetInt32(1));
                }
                dataReaderGetProcceses.Dispose();
                commandGetProcceses.Dispose();

                // No session means nothing holds the user open, and false tells the caller to stop
                // retrying before the drop.
                if (dictProccesNum.Count == 0)
                {
                    return false;
                }
                foreach (KeyValuePair<int, int> item in dictProccesNum)
                {
                    // Each kill names one session as 'sid,serial#': sid 45 with serial 1201 gives
                    // ALTER SYSTEM KILL SESSION '45,1201' IMMEDIATE. Both values were read as
                    // integers, so only digits and a comma go between the quotes.
                    queryKillProccess = "ALTER SYSTEM KILL SESSION '" + item.Key + "," + item.Value + "' IMMEDIATE";
                    commandKillProccess = new OracleCommand(queryKillProccess, sqlConn);
                    commandKillProccess.ExecuteNonQuery();
                    commandKillProccess.Clone();
                }
            }
            catch (Exception) { return true; }

            return true;
        }

        /// <summary>
        /// Drops one schema, optionally after ending its user's sessions, and reports the outcome
        /// as a string: empty on success, an explanation otherwise. A failed drop never throws out
        /// of this method.
        /// </summary>
        public string RemoveDatabase(string dbName, int retries, bool dbForceKill = false, bool waitText = false)
        {
            if (string.IsNullOrEmpty(dbName))
            {
                return "Unable to remove database, null database name";
            }
            if (dbForceKill)
            {
                bool retry = false;
                int loops = 0;
                // The kill is tried at most retries times and stops early once no session is
                // found. With retries 3, sessions found on the first two calls and none on the
                // third: two dots are printed and the loop breaks. A retries value of 0 or less
                // attempts no kill at all.
                while (loops < retries)
                {
                    retry = KillUsersOnDb(dbName);
                    if (!retry)
                    {
                        break;
                    }
                    // One dot is printed for each round in which sessions were found, as progress
                    // on the console.
                    Console.Write(".");
                    loops++;
                }
            }

            string message = string.Empty;
            // The drop runs whether or not the kill loop managed to clear every session; a session
            // that is still open makes it fail into the catch below.
            try
            {
                OracleCommand command = null;
                string query = string.Empty;
                string query1 = string.Empty;
                
                // A schema is dropped as its user, with all it owns. Double quotes in the name are
                // doubled so it stays one quoted identifier.
                query = "DROP USER \"" + dbName.Replace("\"", "\"\"") + "\" CASCADE";
                command = new OracleCommand(query, sqlConn);
                command.ExecuteNonQuery();
                command.Clone();
                
                message = string.Empty;
            }
            catch (Exception e)
            {
                //show any error message
                message = "Error in deleting database[" + dbName + "]: " + e.Message;
            }
            finally
            {
            }
            return message;
        }

        /// <summary>
        /// Walks the schema table and, for every name that starts with a prefix item, checks
        /// exclusions and the age rule, then drops it through RemoveDatabase and logs done or fail.
        /// Nothing is thrown for a single schema; each outcome is written to the log.
        /// </summary>
        public void RemoveDatabases(DataTable tblDatabases, string prefix, string dbExclude, string daysToKeep, int retries, bool dbForceKill = false)
        {
            string databaseName = string.Empty;
            string databaseCreateTime = string.Empty;
            string _DBDeletionMessage = string.Empty;
            bool foundDB = false;
            char[] splitchars = new char[] { ';', ',' };
            int iDaysToKeep = 0;
            // The day count is used only if the text is non-empty and Tools.Misc.isNumber accepts
            // it; otherwise it stays 0 and no age test runs. ToInt16 throws for a number outside
            // the Int16 range, and this line is outside any catch.
            if ((!string.IsNullOrEmpty(daysToKeep)) && (Tools.Misc.isNumber(daysToKeep)))
            {
                iDaysToKeep = System.Convert.ToInt16(daysToKeep);
            }
            // With no table there is nothing to scan, so the method only logs the error.
            if (tblDatabases == null)
            {
                Program.logger.WriteLineRed("DATABASE(S): Error", false);
                Program.logger.WriteLineError("Unable to remove databases, missing prefix or dataset", 1);
            }
            else
            {
                // A null, empty or "*" prefix all become empty, which selects every schema in the
                // table.
                if (string.IsNullOrEmpty(prefix))
                {
                    prefix = "";
                }
                if (prefix == "*")
                {
                    prefix = "";
                }
                Program.logger.WriteLine("");
                //loop all database to find ones that starts with output.DBPrefix
                foreach (DataRow row in tblDatabases.Rows)
                {
                    try
                    {
                        if (row.ItemArray.Length >= 1)
                        {
                            databaseName = row[0].ToString();
                        }
                    }
                    catch (Exception)
                    {
                        Program.logger.WriteLineWarning("Database[" + databaseName + "] unable to DROP");
                        continue;
                    }
                    // Prefix items are split on ';' or ',' and matched without regard to case at
                    // the start of the name: prefix "test;tmp" matches TEST_A and TMP1 but not
                    // MYTEST.
                    foreach (string item in prefix.Trim().Split(splitchars))
                    {
                        // An empty prefix item matches every name, since IndexOf("") is 0, but only
                        // as the whole list, not after a trailing separator. A name that matches
                        // several prefix items is handled once for each of them.
                        if ((item.Trim().Length > 0 || prefix.Trim().Length == 0) && databaseName.ToLower().IndexOf(item.Trim().ToLower()) == 0)
                        {
                            #region -e exclusions
                            if (!string.IsNullOrEmpty(dbExclude))
                            {
                                // Exclusions use the same separators as prefixes.
                                string[] exclusions = dbExclude.Split(splitchars);
                                bool dontRemove = false;
                                if (exclusions.Length > 0)
                                {
                                    foreach (string exclusion in exclusions)
                                    {
                                        // Each exclusion is trimmed and upper-cased, but compared
                                        // case-sensitively with the name as listed, so it can only
                                        // match names stored in upper case.
                                        string exc = exclusion.ToUpper().Trim();

                                        #region wildcard formatting funkyness
                                        //left, right and middle formatting
                                        if (exc.Contains("*"))
                                        {
                                            string exception = string.Empty;
                                            // Splitting on '*' reveals the pattern's shape:
                                            // "*TMP*" gives three parts, "*TMP" and "TMP*" give
                                            // two, and a lone "*" gives two empty parts.
                                            string[] parseExc = exc.Split('*');
                                            // A pattern with more than two stars skips the
                                            // wildcard tests and reaches only the full-name check
                                            // below.
                                            if (parseExc.Length <= 3)
                                            {
                                                // The text to look for is the first non-empty part,
                                                // which is TMP for "*TMP*", "*TMP" and "TMP*" alike.
                                                foreach (string exceptions in parseExc)
                                                {
                                                    if (!string.IsNullOrEmpty(exceptions))
                                                    {
                                                        exception = exceptions;
                                                        break;
                                                    }
                                                }
                                                // Three parts with text in the middle, as in
                                                // "*TMP*", mean the name contains that text
                                                // anywhere.
                                                if (((parseExc.Length >= 3) && (!string.IsNullOrEmpty(parseExc[1]))))
                                                {
                                                    if (databaseName.Contains(exception))
                                                    {
                                                        dontRemove = true;
                                                        break;
                                                    }
                                                }
                                                // Two parts with text after the star, as in "*TMP",
                                                // mean the name ends with that text.
                                                if (((!string.IsNullOrEmpty(parseExc[1])) && (parseExc.Length == 2)))
                                                {
                                                    if (databaseName.EndsWith(exception))
                                                    {
                                                        dontRemove = true;
                                                        break;
                                                    }
                                                }
                                                // Text before the star, as in "TMP*", means the name
                                                // starts with that text.
                                                if (!string.IsNullOrEmpty(parseExc[0]))
                                                {
                                                    if (databaseName.StartsWith(exception))
                                                    {
                                                        dontRemove = true;
                                                        break;
                                                    }
                                                }
                                                // A lone "*" excludes every name that reached this
                                                // point.
                                                if (((parseExc.Length == 2) && (string.IsNullOrEmpty(parseExc[0]))))
                                                {
                                                    if (string.IsNullOrEmpty(parseExc[1]))
                                                    {
                                                        dontRemove = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        #endregion wildcard formatting funkyness

                                        //check for full name match
                                        if (databaseName == exc)
                                        {
                                            dontRemove = true;
                                            break;
                                        }
                                    }
                                }
                                // Here continue moves on to the next prefix item, not to the next
                                // schema.
                                if (dontRemove)
                                {
                                    Program.logger.WriteLineInfo("Database[" + databaseName + "] ignored from removal process");
                                    dontRemove = false;
                                    continue;
                                }
                            }
                            #endregion

                            #region keep databases older then cut off
                            try
                            {
                                // With no positive day count the age is never checked. A row with
                                // fewer than three columns also skips the check, so that schema
                                // can be dropped whatever its age.
                                if (iDaysToKeep > 0)
                                {
                                    if (row.ItemArray.Length >= 3)
                                    {
                                        databaseCreateTime = row[2].ToString();
                                        // Convert.ToDateTime parses the text with the current
                                        // culture; a value it cannot parse throws into the catch
                                        // below, which keeps the schema.
                                        DateTime dateDBcreationTime = System.Convert.ToDateTime(databaseCreateTime);
                                        DateTime datenow = System.DateTime.Now;
                                        // With daysToKeep 7 the cutoff is seven days before now. A
                                        // schema created three days ago is newer than the cutoff
                                        // and kept, while one created ten days ago goes on to the
                                        // drop.
                                        DateTime dtCutOffDate = datenow.AddDays(-iDaysToKeep);
                                        if (dateDBcreationTime > dtCutOffDate)
                                        {
                                            // One day gets its own wording, so the log does not
                                            // read "less then 1 days old".
                                            if (iDaysToKeep == 1)
                                            {
                                                Program.logger.WriteLineInfo("Database[" + databaseName + "] less then one day old ignored from removal process");
                                            }
                                            else
                                            {
                                                Program.logger.WriteLineInfo("Database[" + databaseName + "] less then " + iDaysToKeep + " days old ignored from removal process");
                                            }
                                            continue;
                                        }
                                    }
                                }
                            }
                            catch (Exception ExceptionlCleanupAge)
                            {
                                // Any error in the age test leaves the schema in place and moves
                                // on to the next prefix item.
                                Program.logger.WriteLineWarning("Database[" + databaseName + "] cleanup age tests failed, not removing");
                                if (Program.debug)
                                {
                                    Program.logger.WriteLine("Exception: " + ExceptionlCleanupAge.Message);
                                }
                                continue;
                            }
                            #endregion

                            if (!dbForceKill)
                            {
                                Program.logger.WriteInfo("Dropping database[" + databaseName + "], may need to retry until all connections closed");
                            }
                            else
                            {
                                Program.logger.WriteInfo("Force Dropping database[" + databaseName + "]");
                            }
                            // RemoveDatabase runs the optional kill loop and then the drop; a
                            // non-empty result means the drop failed, and its text is logged as a
                            // warning.
                            _DBDeletionMessage = RemoveDatabase(databaseName, retries, dbForceKill);
                            if (!string.IsNullOrEmpty(_DBDeletionMessage))
                            {
                                Program.logger.WriteLineGreen("fail", false);
                                Program.logger.WriteLineWarning(_DBDeletionMessage);
                            }
                            else
                            {
                                Program.logger.WriteLineGreen("done", false);
                            }
                            // Set for every attempted drop, failed or not. Excluded and
                            // age-skipped schemas do not set it, so the closing warning means no
                            // name reached a drop.
                            foundDB = true;
                        }
                    }
                }
                if (!foundDB)
                {
                    Program.logger.WriteLineWarning("No databases were removed");
                }
            }
        }

        /// <summary>
        /// Drops one table in the schema recorded by GetTables and returns empty on success or the
        /// provider's message on failure. Schema app and table orders give DROP TABLE app.orders.
        /// </summary>
        public string RemoveTable(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                return "Unable to remove table, null table name";
            }

            string query = "DROP TABLE " + dbName + "." + tableName;
            try
            {
                OracleCommand command = new OracleCommand(query, sqlConn);
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                //show any error message
                return ex.Message;
            }

            return "";
        }

        /// <summary>
        /// Drops each listed table whose name starts with a prefix item unless an exclusion keeps
        /// it, and logs each outcome. Unlike RemoveDatabases there is no age test and no kill loop,
        /// and a prefix is required.
        /// </summary>
        public void RemoveTables(List<string> tableNames, string tableExclude, string prefix)
        {
            string tableName = string.Empty;
            string databaseDropInformationMessage = string.Empty;
            bool foundTable = false;
            char[] splitchars = new char[] { ';', ',' };

            // An empty prefix is an error here. To select every table, the caller passes "*",
            // which becomes empty below.
            if (string.IsNullOrEmpty(prefix))
            {
                Program.logger.WriteLineRed("TABLE(S): Error", false);
                Program.logger.WriteLineError("Unable to remove tables, missing prefix", 1);
                return;
            }
            if (tableNames == null)
            {
                Program.logger.WriteLineRed("TABLE(S): Error", false);
                Program.logger.WriteLineError("Unable to remove tables, missing table list", 1);
                return;
            }
            if (prefix == "*")
            {
                prefix = "";
            }
            Program.logger.WriteLine("");
            //loop all database to find ones that starts with output.DBPrefix
            foreach (string row in tableNames)
            {
                try
                {
                    if (!string.IsNullOrEmpty(row))
                    {
                        tableName = row;
                    }
                }
                catch (Exception) { }
                // Prefix items are split on ',' only, so a ';' stays part of the item and must
                // itself appear in the name.
                foreach (string item in prefix.Trim().Split(','))
                {
                    if ((item.Trim().Length > 0 || prefix.Trim().Length == 0) && tableName.ToLower().IndexOf(item.Trim().ToLower()) == 0)
                    {
                        #region -e exclusions
                        if (!string.IsNullOrEmpty(tableExclude))
                        {
                            string[] exclusions = tableExclude.Split(splitchars);
                            bool dontRemove = false;
                            if (exclusions.Length > 0)
                            {
                                foreach (string exclusion in exclusions)
                                {
                                    // As for schemas, the trimmed, upper-cased exclusion is
                                    // compared case-sensitively with the name from the list.
                                    string exc = exclusion.ToUpper().Trim();

                                    #region wildcard formatting funkyness
                                    //left, right and middle formatting
                                    if (exc.Contains("*"))
                                    {
                                        string exception = string.Empty;
                                        string[] parseExc = exc.Split('*');
                                        if (parseExc.Length <= 3)
                                        {
                                            foreach (string exceptions in parseExc)
                                            {
                                                if (!string.IsNullOrEmpty(exceptions))
                                                {
                                                    exception = exceptions;
                                                    break;
                                                }
                                            }
                                            if (((parseExc.Length >= 3) && (!string.IsNullOrEmpty(parseExc[1]))))
                                            {
                                                if (tableName.Contains(exception))
                                                {
                                                    dontRemove = true;
                                                    break;
                                                }
                                            }
                                            if (((!string.IsNullOrEmpty(parseExc[1])) && (parseExc.Length == 2)))
                                            {
                                                if (tableName.EndsWith(exception))
                                                {
                                                    dontRemove = true;
                                                    break;
                                                }
                                            }
                                            if (!string.IsNullOrEmpty(parseExc[0]))
                                            {
                                                if (tableName.StartsWith(exception))
                                                {
                                                    dontRemove = true;
                                                    break;
                                                }
                                            }
                                            if (((parseExc.Length == 2) && (string.IsNullOrEmpty(parseExc[0]))))
                                            {
                                                if (string.IsNullOrEmpty(parseExc[1]))
                                                {
                                                    dontRemove = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    #endregion wildcard formatting funkyness

                                    //check for full name match
                                    if (tableName == exc)
                                    {
                                        dontRemove = true;
                                        break;
                                    }

                                }
                            }
                            //check for excluded table names
                            if (exclusions.Length > 0)
                            {
                                // This second pass compares each exclusion as given, untrimmed and
                                // in its own case, so "orders" keeps a table listed as orders even
                                // though the first pass compared it as ORDERS.
                                foreach (string exclude in exclusions)
                                {
                                    if (tableName == exclude)
                                    {
                                        dontRemove = true;
                                        break;
                                    }
                                }
                            }
                            if (dontRemove)
                            {
                                Program.logger.WriteLineInfo("Table[" + tableName + "] ignored from removal process");
                                dontRemove = false;
                                // An excluded table counts as found, so the closing warning
                                // appears only when no listed table matched any prefix item.
                                foundTable = true;
                                continue;
                            }
                        }
                        #endregion
                        Program.logger.WriteInfo("Dropping table[" + tableName + "].");
                        // The table goes to RemoveTable by name alone; the schema comes from the
                        // dbName that GetTables set.
                        databaseDropInformationMessage = RemoveTable(tableName);
                        if (!string.IsNullOrEmpty(databaseDropInformationMessage))
                        {
                            Program.logger.WriteLineGreen("fail", false);
                            Program.logger.WriteLineWarning(databaseDropInformationMessage);
                        }
                        else
                        {
                            Program.logger.WriteLineGreen("done", false);
                        }
                        foundTable = true;
                    }
                }
            }
            if (!foundTable)
            {
                Program.logger.WriteLineWarning("No tables were removed");
            }
        }

        /// <summary>
        /// Runs any SQL text on the shared connection and appends its rows to output, returning
        /// empty on success or the provider's message on failure.
        /// </summary>
        public string SendQuery(string sqlQuery, ref string output)
        {
            if (string.IsNullOrEmpty(sqlQuery))
            {
                return "Unable to send SQL query, null SQL query";
            }
            try
            {
                //create command and assign the query and connection to it
                OracleCommand command = new OracleCommand(sqlQuery, sqlConn);
                // The statement runs once, through the reader; one without rows adds nothing.
                OracleDataReader dataReader = command.ExecuteReader();
                if (dataReader.HasRows)
                {
                    // Rows are joined by a newline written before every row except the first, and
                    // columns by '|'. Rows (1, A) and (2, B) append "1|A", a newline, then "2|B".
                    bool newLine = true;
                    while (dataReader.Read())
                    {
                        if (newLine)
                        {
                            newLine = false;
                        }
                        else
                        {
                            // Output is appended to and never cleared, so text a caller passes in
                            // stays in front, with no separator before the first new row.
                            output += Environment.NewLine;
                        }
                        for (int i = 0; i < dataReader.FieldCount; i++)
                        {
                            if (i != 0)
                            {
                                output += "|";
                            }
                            // DBNull turns into an empty string, so a null column leaves an empty
                            // field between the bars.
                            output += dataReader[i].ToString();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //show any error message
                return ex.Message;
            }

            return "";
        }

        /// <summary>
        /// Opens the shared connection once and returns empty on success or when already connected.
        /// A failure returns the provider's message and leaves isConnected false, so a later call
        /// tries Open again.
        /// </summary>
        public string Connect()
        {
            bool success = true;

            if (!isConnected)
            {
                try
                {
                    //establish db connection
                    sqlConn.Open();
                }
                catch (Exception ex)
                {
                    //resolve error
                    isConnected = false;
                    success = false;
                    return ex.Message;
                }
                if (success)
                {
                    //inform db connection successful.
                    isConnected = true;
                    return "";
                }
            }
            return "";
        }

        /// <summary>
        /// Closes the connection only when Connect had opened it; calling it before Connect does
        /// nothing.
        /// </summary>
        public void Disconnect()
        {
            if (isConnected)
            {
                //close the db connection
                sqlConn.Close();
            }
        }

        /// <summary>
        /// Read-only view of the flag that Connect sets once Open succeeds.
        /// </summary>
        public bool connected { get { return isConnected; } }
    }
}
