/*
 * Wraps one SqlConnection to a SQL Server instance for maintenance work. It lists databases and
 * tables through schema collections, drops a single database or table or a set matched by name,
 * and runs a query whose rows are flattened into text. A caller constructs it, calls Connect
 * before the schema, drop and query methods, and calls Disconnect afterwards. Single-item methods
 * report failure by returning a message string that is empty on success, while the bulk methods
 * write progress and errors to the program logger. The bulk methods choose what to drop from a
 * prefix list and an exclusion list, and for databases also from an age limit.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace Database
{
    public class MsSql
    {
        /// <summary>
        /// The single connection that every command, schema read and database switch in this class
        /// runs on.
        /// </summary>
        private SqlConnection sqlConn;
        private string connStr;
        /// <summary>
        /// Set only by a successful Connect and cleared by Disconnect; it does not follow the
        /// connection if the server drops it.
        /// </summary>
        private bool isConnected;
        private string output;
        /// <summary>
        /// Konstruktor fuer MS-SQL
        /// </summary>
        /// <param name="dbServer">IP-Adresse Datenbankserver</param>
        /// <param name="dbPort">Port fuer die Datenbank (i.d.R. 1433)</param>
        /// <param name="dbUsername">Username fuer die Datenbank</param>
        /// <param name="dbPassword">Passwort fuer die Datenbank</param>
        public MsSql(string dbServer, string dbPort, string dbUsername, string dbPassword)
        {
            // Uses a SQL login and joins server and port with a comma, the SqlClient form for an
            // explicit TCP port: server dbhost and port 1433 give Data Source=dbhost,1433. No
            // database is named, so the login's default database is current after Connect.
            connStr = "User ID=" + dbUsername + ";Password=" + dbPassword + ";Data Source=" + dbServer + "," + dbPort + ";";
            try
            {
                // Creating the SqlConnection does not open it; only Connect does.
                sqlConn = new SqlConnection(connStr);
            }
            catch (Exception) { }
            isConnected = false;
        }

        /// <summary>
        /// Konstruktor fuer MS-SQL
        /// </summary>
		/// <param name="connStr">Connection-String</param>
        public MsSql(string connStr)
        {
            this.connStr = connStr;
            try
            {
                sqlConn = new SqlConnection(this.connStr);
            }
            catch (Exception) { }
            isConnected = false;
        }

        /// <summary>
        /// Liefert DataTable der Datenbanken
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetDatabases()
        {
            // Reads the server's database list from the SqlClient Databases schema collection, so
            // the connection must already be open. RemoveDatabases reads the database_name column
            // of this table and, for its age check, the third column.
            DataTable dataTable = sqlConn.GetSchema("Databases");
            return dataTable;
        }

        /// <summary>
        /// Liefert DataTable der Tabellen einer Datenbank
        /// </summary>
		/// <param name="databaseName">Datenbankname</param>
        /// <returns>DataTable</returns>
        public DataTable GetTables(string databaseName)
        {
            DataTable dataTable = null;
            // A null or empty name returns null without touching the connection.
            if (!string.IsNullOrEmpty(databaseName))
            {
                // Switches the current database of the shared connection, so every later command
                // on this instance, drops included, runs in that database until it is switched
                // again.
                sqlConn.ChangeDatabase(databaseName);
                // The Tables collection lists the tables of the current database with
                // TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME and TABLE_TYPE columns.
                dataTable = sqlConn.GetSchema("Tables");
            }
            return dataTable;
        }

        /// <summary>
        /// Entfernt eine Datenbank
        /// </summary>
        /// <returns>Fehlermeldung, sonst leer</returns>
        public string RemoveDatabase(string dbName, bool dbForceKill = false)
        {
            SqlCommand sqlCommand = null;
            string command; string returnErrorMessage;
            // A null or empty name returns a message without sending anything to the server.
            if (string.IsNullOrEmpty(dbName))
            {
                returnErrorMessage = "Kein Datenbankname angegeben.";
            }
            else
            {
                if (dbForceKill)
                {
                    try
                    {
                        // Doubling each closing bracket keeps a name inside one bracketed
                        // identifier, so a]b becomes [a]]b]. SINGLE_USER WITH ROLLBACK IMMEDIATE
                        // rolls back and disconnects other sessions so they cannot hold the
                        // database open. A failure here is ignored and the drop is still
                        // attempted.
                        command = "ALTER DATABASE [" + dbName.Replace("]", "]]") + "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE";
                        sqlCommand = new SqlCommand(command, sqlConn);
                        sqlCommand.ExecuteNonQuery();
                    }
                    catch (Exception) { }
                }
                try
                {
                    // Any failure of the drop returns the server's message prefixed with the
                    // database name; on success control falls through to the empty string.
                    command = "DROP DATABASE [" + dbName.Replace("]", "]]") + "]";
                    sqlCommand = new SqlCommand(command, sqlConn);
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    return "Datenbank [" + dbName + "] konnte nicht gelöscht werden." + Environment.NewLine + ex.Message;
                }
                returnErrorMessage = "";
            }
            return returnErrorMessage;
        }

        /// <summary>
        /// A star stands for any text, so "TEMP*", "*TEST*" and "*-UNI" are matched against the
        /// whole name; an entry without one is the start of the name. Case is ignored. An empty
        /// entry, as after a trailing separator, matches only as the whole list.
        /// </summary>
        private static bool MatchesPrefix(string name, string itemPrefix, string prefix)
        {
            // Regex.Escape turns each star into \*, which is then replaced by .*. The ^ anchors
            // the start, and $ is added only when the entry contained a star. Example: *TEST*
            // becomes ^.*TEST.*$ and matches MYTEST1, while DEV becomes ^DEV and matches DEVELOP.
            // An empty entry becomes ^ and matches every name, which the first test allows only
            // when the whole list is blank.
            return (itemPrefix.Trim().Length > 0 || prefix.Trim().Length == 0) && Regex.IsMatch(name, "^" + Regex.Escape(itemPrefix.Trim()).Replace("\\*", ".*") + (itemPrefix.Contains("*") ? "$" : ""), RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Entfernt mehre Datenbanken
        /// </summary>
        /// <param name="tblDatabases">DataTable mit Datenbanken</param>
        /// <param name="prefix">Prefix fuer die Datenbanken angeben oder "*" fuer alle. Mehrere Angaben sind auch moeglich, z.B. TEMP*,*TEST*,DEV*,*-UNI</param>
        /// <param name="dbExclude">Datenbanken welche nicht geloescht werden sollen, z.B. Stamm;TEMP* (Prefixing mit *)</param>
        /// <param name="daysToKeep">Anzahl Tage, bis wann die Datenbanken aufbewahrt werden sollen</param>
        /// <param name="dbForceKill">Kill User-Session in der Datenbank, Standard: false</param>
        public void RemoveDatabases(DataTable tblDatabases, string prefix, string dbExclude, string daysToKeep, bool dbForceKill = false)
        {
            string dbName = string.Empty;
            string additionalInfoDateModified = string.Empty;
            string errorMsg = string.Empty;
            // Set when a database matched a prefix and was then either excluded or handed to
            // RemoveDatabase, whether the drop failed or not. Databases kept for their age or
            // skipped after an error do not set it. Only if it stays false is the final warning
            // written.
            bool removedNotExisting = false;
            // Both semicolons and commas separate entries in the prefix and exclusion lists.
            char[] dbSplit = new char[] { ';', ',' };
            int daysToKeepInt = 0;
            // Only a value that Tools.Misc.isNumber accepts is converted; any other value leaves
            // 0, which turns the age check off. Convert.ToInt16 throws OverflowException for
            // values above 32767.
            if (!string.IsNullOrEmpty(daysToKeep) && Tools.Misc.isNumber(daysToKeep))
            {
                daysToKeepInt = Convert.ToInt16(daysToKeep);
            }

            // Check
            if (tblDatabases == null)
            {
                // Keine Datenbanken gefunden
                Evteno.Program.logger.WriteLineRed("EMPTY", false);
                Evteno.Program.logger.WriteLineError("Keine Datenbanken gefunden", 1);
                return; // Exit
            }

            // Anpassen bzw. pruefen
            if (string.IsNullOrEmpty(prefix))
            {
                // Null or empty becomes an empty list, which MatchesPrefix lets match every name.
                prefix = "";
            }
            if (prefix == "*")
            {
                // An empty prefix list matches every name, so every database in the table becomes
                // a candidate.
                prefix = "";
            }

            // Loeschvorgang starten
            Evteno.Program.logger.WriteLine("");
            // No entry loop stops after a match, so a name that matches two entries runs through
            // the exclusion, age and drop steps below once per matching entry. TEMPTEST under
            // TEMP*,*TEST* is one such name.
            foreach (DataRow dbBase in tblDatabases.Rows)
            {
                // Datenbankname
                try
                {
                    if (dbBase.ItemArray.Length > 0)
                    {
                        // If the table has no database_name column, the indexer throws and the row
                        // is skipped with a warning.
                        dbName = dbBase["database_name"].ToString();
                    }
                }
                catch (Exception)
                {
                    Evteno.Program.logger.WriteLineWarning("Datenbank '" + dbName + "' nicht mehr vorhanden (temporaer vorhanden aber bereits geloescht?)");
                    continue; // Skip
                }

                // Pruefen ob ausgeschlossen
                foreach (string itemPrefix in prefix.Trim().Split(dbSplit))
                {
                    if (MatchesPrefix(dbName, itemPrefix, prefix))
                    {
                        // Pruefen ob Ausschlussliste vorhanden
                        if (!string.IsNullOrEmpty(dbExclude))
                        {
                            // Each exclusion entry is upper-cased and trimmed, and the name is
                            // upper-cased for every test, so exclusion ignores case.
                            var removeExclude = dbExclude.Split(dbSplit);
                            bool isExcludeMatch = false;
                            if (removeExclude.Length > 0)
                            {
                                foreach (string excludeDb in removeExclude)
                                {
                                    // Pruefen ob Platzhalter angegeben wurden
                                    string excludeDbName = excludeDb.ToUpper().Trim();
                                    if (excludeDbName.Contains("*"))
                                    {
                                        string valueSearch = string.Empty;
                                        // A star guarantees at least two parts, so valueStar[1]
                                        // always exists. *TEST* gives three parts (empty, TEST,
                                        // empty), TEST* gives (TEST, empty) and *TEST gives
                                        // (empty, TEST). An entry with more than two stars gives
                                        // more than three parts, skips every wildcard test and is
                                        // left with the direct comparison below.
                                        string[] valueStar = excludeDbName.Split('*');
                                        if (valueStar.Length <= 3)
                                        {
                                            // valueSearch becomes the first non-empty part, the
                                            // literal text the tests look for. For an entry of
                                            // only stars it stays empty.
                                            foreach (string item in valueStar)
                                            {
                                                if (!string.IsNullOrEmpty(item))
                                                {
                                                    valueSearch = item;
                                                    break;
                                                }
                                            }
                                            // Three parts with a non-empty middle, as in *TEST*,
                                            // exclude every name that contains TEST.
                                            if (
                                                   !string.IsNullOrEmpty(valueStar[1])          // Pruefen ob *Test*, test*, *test, *.*, *-* oder *.* angegeben wurde
                                                   && valueStar.Length == 3                     // ^
                                                   && dbName.ToUpper().Contains(valueSearch)    // Pruefen ob Datenbank vorhanden ist *Test*
                                                )
                                            {
                                                isExcludeMatch = true; break;
                                            }
                                            else if (
                                                     !string.IsNullOrEmpty(valueStar[1]) &&
                                                     valueStar.Length == 2 &&                   // Pruefen ob Entweder *Test oder *test angegeben wurde
                                                     dbName.ToUpper().EndsWith(valueSearch)     // Pruefen ob Datenbank vorhanden ist *Test
                                                )
                                            {
                                                // Reached for two parts with a non-empty second
                                                // part, as in *TEST, which excludes names ending in
                                                // TEST.
                                                isExcludeMatch = true; break;
                                            }
                                            else if (
                                                     !string.IsNullOrEmpty(valueStar[0]) &&
                                                     dbName.ToUpper().StartsWith(valueSearch)   // Pruefen ob Datenbank vorhanden ist Test*
                                                )
                                            {
                                                // Reached when text comes before the star, as in
                                                // TEST*, which excludes names starting with TEST.
                                                isExcludeMatch = true; break;
                                            }
                                            else if (
                                                     valueStar.Length == 2 &&
                                                     string.IsNullOrEmpty(valueStar[0]) &&
                                                     !string.IsNullOrEmpty(valueStar[1]) &&     // Pruefen ob *.* bzw. *-* angegeben wurde
                                                     dbName.ToUpper().EndsWith(valueSearch)
                                                )
                                            {
                                                isExcludeMatch = true; break;
                                            }
                                        }
                                    }
                                    // This test runs for every entry, starred or not. An entry
                                    // such as STAMM excludes only a name equal to it, ignoring
                                    // case.
                                    if (dbName.ToUpper() == excludeDbName)                  // Direkter Vergleich: z.B. Stamm
                                    {
                                        isExcludeMatch = true; break;
                                    }
                                }
                            }
                            // An excluded database counts as found for the final warning but is
                            // not dropped. The continue moves on to the next prefix entry of the
                            // same row, not to the next row.
                            if (isExcludeMatch)
                            {
                                Evteno.Program.logger.WriteLineInfo("Datenbank '" + dbName + "' wurde im Ausnahmefilter angegeben und wird nicht geloescht");
                                isExcludeMatch = false;
                                removedNotExisting = true; continue;
                            }
                        }

                        // Pruefen ob zu loeschende Datenbanken aelter sind als eingestellt
                        try
                        {
                            // With daysToKeep 7, the cut-off is the current time minus seven days,
                            // and a database whose date is later than that is kept. Rows with
                            // fewer than three columns skip the check and go on to the drop.
                            if (daysToKeepInt > 0)
                            {
                                if (dbBase.ItemArray.Length >= 3)
                                {
                                    // In the SqlClient Databases collection the third column is
                                    // create_date, so the compared time is when the database was
                                    // created.
                                    additionalInfoDateModified = dbBase[2].ToString();
                                    var dateTimeDbModified = Convert.ToDateTime(additionalInfoDateModified);
                                    var dateTimeNow = System.DateTime.Now;
                                    var keepFromOldestDay = dateTimeNow.AddDays(-daysToKeepInt);
                                    if (dateTimeDbModified > keepFromOldestDay)
                                    {
                                        // A value of 1 only changes the log text; the test is
                                        // still the same 24-hour window.
                                        if (daysToKeepInt == 1)
                                        {
                                            Evteno.Program.logger.WriteLineInfo("Datenbank '" + dbName + "' ist nachwievor aktiv (keine Aenderung heute) und wird nicht geloescht");
                                        }
                                        else
                                        {
                                            Evteno.Program.logger.WriteLineInfo("Datenbank '" + dbName + "' wurde in den letzten " + daysToKeepInt + " Tagen geaendert und wird nicht geloescht");
                                        }
                                        continue;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // A date that does not parse, or any other error in the age check,
                            // leaves the database in place rather than dropping it.
                            Evteno.Program.logger.WriteLineWarning("Datenbank '" + dbName + "' ignorieren und naechste Datenbank pruefen...");
                            continue;
                        }

                        // Datenbank loeschen
                        if (dbForceKill)
                        {
                            Evteno.Program.logger.WriteInfo("Loesche Datenbank '" + dbName + "' (Mit erzwungenem Kill der User-Session)... ");
                        }
                        else
                        {
                            Evteno.Program.logger.WriteInfo("Loesche Datenbank '" + dbName + "'... ");
                        }
                        // RemoveDatabase returns an empty string on success, and any message it
                        // returns is logged as a warning after the status word.
                        errorMsg = RemoveDatabase(dbName, dbForceKill);
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            Evteno.Program.logger.WriteLineGreen("ERROR", false);
                            Evteno.Program.logger.WriteLineWarning(errorMsg);
                        }
                        else
                        {
                            Evteno.Program.logger.WriteLineGreen("OK", false);
                        }
                        // Counts every drop attempt, including failed ones, as a found database.
                        removedNotExisting = true;
                    }
                }
            }
            if (!removedNotExisting)
            {
                Evteno.Program.logger.WriteLineWarning("Keine zu loeschende Datenbank gefunden");
            }
        }

        /// <summary>
        /// Entfernt eine Tabelle
        /// </summary>
        /// <returns>Fehlermeldung, sonst leer</returns>
        public string RemoveTable(string tableName)
        {
            string command; string returnErrorMessage;
            // A null or empty name returns a message without sending anything to the server.
            if (string.IsNullOrEmpty(tableName))
            {
                returnErrorMessage = "Kein Tabellenname angegeben.";
            }
            else
            {
                // The drop always targets the dbo schema, so a table in another schema is not
                // found and the server's error is returned. Closing brackets are doubled as in
                // RemoveDatabase.
                command = "DROP TABLE [dbo].[" + tableName.Replace("]", "]]") + "]";

                try
                {
                    SqlCommand sqlCommand = new SqlCommand(command, sqlConn);
                    sqlCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Unlike RemoveDatabase, only the server message is returned, without the
                    // table name.
                    return ex.Message;
                }
                returnErrorMessage = "";
            }
            return returnErrorMessage;
        }

        /// <summary>
        /// Entfernt mehre Tabellen
        /// </summary>
        /// <param name="tableNames">DataTable mit Tabellen</param>
        /// <param name="tableExclude">Tabellen welche nicht geloescht werden sollen, z.B. sysdiagrams;foo (Prefixing mit *)</param>
        /// <param name="prefix">Prefix fuer die Datenbanken angeben oder "*" fuer alle. Mehrere Angaben sind auch moeglich, z.B. TEMP*,*TEST*,DEV*,*-UNI</param>
        public void RemoveTables(DataTable tableNames, string tableExclude, string prefix)
        {
            string tableName = string.Empty;
            string errorMsg = string.Empty;
            bool removedNotExisting = false;
            char[] tableSplit = new char[] { ';', ',' };

            // Check
            if (string.IsNullOrEmpty(prefix))
            {
                Evteno.Program.logger.WriteLineRed("EMPTY", false);
                Evteno.Program.logger.WriteLineError("Kein Tabellenname angegeben (Check Parameter 'dropall')", 1);
                return;
            }
            if (tableNames == null)
            {
                // Keine Tabellen gefunden
                Evteno.Program.logger.WriteLineRed("EMPTY", false);
                Evteno.Program.logger.WriteLineError("Keine Tabellen gefunden", 1);
                return;
            }

            // Anpassen bzw. pruefen
            if (prefix == "*")
            {
                // The star becomes an empty list, which MatchesPrefix lets match every table name.
                prefix = "";
            }

            // Loeschvorgang starten
            Evteno.Program.logger.WriteLine("");
            foreach (DataRow dbTable in tableNames.Rows)
            {
                // Tabellenname
                try
                {
                    // GetTables yields a TABLE_NAME column, and DataTable column lookup falls back
                    // to a case-insensitive match, so the lowercase name still finds it.
                    tableName = dbTable["table_name"].ToString();
                }
                catch (Exception) { }

                // Pruefen ob ausgeschlossen
                foreach (string itemPrefix in prefix.Trim().Split(','))
                {
                    if (MatchesPrefix(tableName, itemPrefix, prefix))
                    {
                        // Pruefen ob Ausschlussliste vorhanden
                        if (!string.IsNullOrEmpty(tableExclude))
                        {
                            var removeExclude = tableExclude.Split(tableSplit);
                            bool isExcludeMatch = false;
                            if (removeExclude.Length > 0)
                            {
                                foreach (string excludeTable in removeExclude)
                                {
                                    // Pruefen ob Platzhalter angegeben wurden
                                    string excludeDbName = excludeTable.ToUpper().Trim();
                                    // These wildcard tests follow the same rules as the exclusion
                                    // tests in RemoveDatabases, with the same upper-casing and the
                                    // same part counts.
                                    if (excludeDbName.Contains("*"))
                                    {
                                        string valueSearch = string.Empty;
                                        string[] valueStar = excludeDbName.Split('*');
                                        if (valueStar.Length <= 3)
                                        {
                                            foreach (string item in valueStar)
                                            {
                                                if (!string.IsNullOrEmpty(item))
                                                {
                                                    valueSearch = item;
                                                    break;
                                                }
                                            }
                                            if (
                                                   !string.IsNullOrEmpty(valueStar[1])          // Pruefen ob *Test*, test*, *test, *.*, *-* oder *.* angegeben wurde
                                                   && valueStar.Length == 3                     // ^
                                                   && tableName.ToUpper().Contains(valueSearch) // Pruefen ob Datenbank vorhanden ist *Test*
                                                )
                                            {
                                                isExcludeMatch = true; break;
                                            }
                                            else if (
                                                     !string.IsNullOrEmpty(valueStar[1]) &&
                                                     valueStar.Length == 2 &&                   // Pruefen ob Entweder *Test oder *test angegeben wurde
                                                     tableName.ToUpper().EndsWith(valueSearch)  // Pruefen ob Datenbank vorhanden ist *Test
                                                )
                                            {
                                                isExcludeMatch = true; break;
                                            }
                                            else if (
                                                     !string.IsNullOrEmpty(valueStar[0]) &&
                                                     tableName.ToUpper().StartsWith(valueSearch) // Pruefen ob Datenbank vorhanden ist Test*
                                                )
                                            {
                                                isExcludeMatch = true; break;
                                            }
                                            else if (
                                                     valueStar.Length == 2 &&
                                                     string.IsNullOrEmpty(valueStar[0]) &&
                                                     !string.IsNullOrEmpty(valueStar[1]) &&     // Pruefen ob *.* bzw. *-* angegeben wurde
                                                     tableName.ToUpper().EndsWith(valueSearch)
                                                )
                                            {
                                                isExcludeMatch = true; break;
                                            }
                                        }
                                    }
                                    if (tableName.ToUpper() == excludeDbName)               // Direkter Vergleich: z.B. Stamm
                                    {
                                        isExcludeMatch = true; break;
                                    }
                                }
                            }
                            // A second pass compares each raw entry with the name exactly, so case
                            // and surrounding spaces count. It can only add a match and never
                            // clears one found above.
                            if (removeExclude.Length > 0)
                            {
                                foreach (string itemExclude in removeExclude)
                                {
                                    if (tableName == itemExclude)
                                    {
                                        isExcludeMatch = true;
                                        break;
                                    }
                                }
                            }
                            // An excluded table counts as found for the final warning, and the
                            // continue moves on to the next prefix entry.
                            if (isExcludeMatch)
                            {
                                Evteno.Program.logger.WriteLineInfo("Tabelle '" + tableName + "' wurde im Ausnahmefilter angegeben und wird nicht geloescht");
                                isExcludeMatch = false;
                                removedNotExisting = true; continue;
                            }
                        }
                        // Tabelle loeschen
                        Evteno.Program.logger.WriteInfo("Loesche Tabelle '" + tableName + "'... ");
                        // An empty result means the table was dropped; otherwise the server
                        // message is logged as a warning.
                        errorMsg = RemoveTable(tableName);
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            Evteno.Program.logger.WriteLineGreen("ERROR", false);
                            Evteno.Program.logger.WriteLineWarning(errorMsg);
                        }
                        else
                        {
                            Evteno.Program.logger.WriteLineGreen("OK", false);
                        }
                        // Counts every drop attempt, including failed ones, as a found table.
                        removedNotExisting = true;
                    }
                }
            }
            if (!removedNotExisting)
            {
                Evteno.Program.logger.WriteLineWarning("Keine zu loeschende Tabelle gefunden");
            }
        }

        /// <summary>
        /// Führt Query aus (ohne Rueckgabe)
        /// </summary>
        /// <param name="sqlQuery">SQL-Query</param>
        /// <param name="output">Output via reference</param>
        /// <returns>Fehlermeldung, sonst leer</returns>
        public string SendQuery(string sqlQuery, ref string output)
        {
            // An empty query returns a message and leaves output untouched.
            if (string.IsNullOrEmpty(sqlQuery))
            {
                return "Kein SQL-Query angegeben.";
            }
            try
            {
                SqlCommand cmd = new SqlCommand(sqlQuery, sqlConn);
                // The statement runs once, through the reader; one without rows adds nothing.
                SqlDataReader rdr = cmd.ExecuteReader();
                if (rdr.HasRows)
                {
                    bool firstLine = true;
                    // Only the first result set is read, so rows of later result sets in a batch
                    // are not added to output.
                    while (rdr.Read())
                    {
                        if (firstLine)
                        {
                            firstLine = false;
                        }
                        else
                        {
                            // Rows are separated by newlines and appended after whatever output
                            // already held. Two rows (1, a) and (2, b) add 1|a, a newline and then
                            // 2|b.
                            output += Environment.NewLine;
                        }

                        for (int i = 0; i < rdr.FieldCount; i++)
                        {
                            if (i != 0)
                            {
                                output += "|";
                            }
                            // A database null becomes empty text, because DBNull.ToString returns
                            // an empty string.
                            output += rdr[i].ToString();
                        }
                    }
                }
                rdr.Close();
            }
            catch (Exception e)
            {
                // On an exception, output keeps any rows appended before it, and the message is
                // returned instead of an empty string.
                return e.Message;
            }
            return "";
        }

        /// <summary>
        /// Verbindung Datenbank-Server
        /// </summary>
        /// <returns>Fehlermeldung, sonst leer</returns>
        public string Connect()
        {
            bool isOk = true;
            // When the instance is already marked connected, this returns an empty string without
            // touching the connection.
            if (!isConnected)
            {
                try
                {
                    sqlConn.Open();
                }
                catch (Exception e)
                {
                    isConnected = false;
                    isOk = false;
                    // A failed Open leaves the instance marked disconnected, so a later Connect
                    // tries again.
                    return "Datenbankverbindung konnte nicht aufgebaut werden: " + e.Message;
                }
                if (isOk)
                {
                    isConnected = true;
                    return "";
                }
            }
            return "";
        }

        /// <summary>
        /// Verbindung Datenbank-Server trennen
        /// </summary>
        public void Disconnect()
        {
            // The connection is closed only when marked connected, and the SqlConnection object
            // stays usable for a later Connect.
            if (isConnected)
            {
                sqlConn.Close();
                isConnected = false;
            }
        }
        /// <summary>
        /// Status zur Verbindungstrennung
        /// </summary>
        public bool IsConnected
        {
            // Reflects only the flag kept by Connect and Disconnect, not the live connection
            // state.
            get { return isConnected; }
        }
    }
}
