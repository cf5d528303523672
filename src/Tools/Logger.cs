/*
 * Sends application messages to up to four places: the console in a color that marks the message
 * kind, a log file opened through Open, an in-memory mail text, and, for many methods, a result
 * file or result property named by Program settings. Most write methods follow the same steps.
 * They may first push the raw text to the result targets. They then build a line with the current
 * time and a kind marker, print it when screenOutput is set, write and flush it when fileOutput is
 * set, and append it to mailCollection when collection is enabled. The writer and stream pair is
 * shared state: Open must run before any file write, and a write that finds the file closed
 * reports through WriteLineError and turns file output off. WriteLineError is the failure hub:
 * depending on global Program flags it stores a condition result, runs catch tasks, tries a final
 * mail task, or ends the process.
 */
using System;
using System.IO;
using Evteno;

// Logger: logging system for Evteno package
namespace Tools
{
    /// <summary>
    /// One instance holds one set of output switches; all of them are public fields, so callers can
    /// turn destinations on or off between calls, and WriteLineError also reads and changes global
    /// Program state.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Text writer layered over fileStream; Open creates both and Close clears both, so this is
        /// null whenever no file is open and file writes must first check isOpen.
        /// </summary>
        StreamWriter streamWriter = null;
        /// <summary>
        /// Underlying file stream; isOpen tests only this field, so a non-null value is what "open"
        /// means throughout the class.
        /// </summary>
        FileStream fileStream = null;
        
        /// <summary>
        /// Path used by Open. The parameterized constructor never leaves it empty because it exits
        /// first, but the parameterless constructor does, and then Open prints a message and opens
        /// nothing.
        /// </summary>
        public string loggerFileName = String.Empty;
        
        /// <summary>
        /// Console switch, true by default, so a logger made with the parameterless constructor
        /// prints to the screen and nowhere else.
        /// </summary>
        public bool screenOutput = true;
        /// <summary>
        /// File switch; any write that finds it set while no file is open turns it off, so after
        /// one report later writes skip the file without further messages.
        /// </summary>
        public bool fileOutput = false;
        /// <summary>
        /// When true, WriteLineError skips its closing status lines and keeps the caller's exit
        /// code after catch tasks instead of forcing 99; DebugPause reads this flag from
        /// Program.logger rather than from its own instance.
        /// </summary>
        public bool continuousMode = false;
        /// <summary>
        /// When enabled, most write methods append their text plus a method-specific line ending to
        /// mailCollection; WriteNewLog, WriteLineErrorWithoutExit, WriteLineError and
        /// WriteLineDimWithoutLog add nothing to it.
        /// </summary>
        public bool mailCollectionEnabled = false;
        public string mailCollection = String.Empty;
        /// <summary>
        /// Set by WriteLineError just before it sends the final mail task, so at most one such mail
        /// is tried per logger even if WriteLineError is reached again later.
        /// </summary>
        public bool isSentMail = false;
        
        // Logger class constructor
        public Logger(
                        string fileName,
                        bool sOutput,
                        bool fOutput
                     )
        {                       
            // check file info
            loggerFileName = fileName;
            // A null or empty file name is fatal even when file output is off: the error text is
            // printed and the process ends with code 1. Otherwise the two switches simply copy
            // sOutput and fOutput. The file is not opened here, so Open must still be called
            // before any file write.
            if ( !String.IsNullOrEmpty(fileName))
            {
                if( sOutput == true ) 
                {
                    screenOutput = true;
                } else {
                    screenOutput = false;
                }
                
                if( fOutput == true ) 
                {
                    fileOutput = true;
                } else {
                    fileOutput = false;
                }
                
            } else {
                Console.WriteLine(Language.ApplicationError);
                Environment.Exit(1);
            }
        }
        
        // Logger class constructor
        public Logger() {}
        
        // Functions
        public bool isOpen()
        {
            // True once Open has created a stream that Close has not yet released; it does not
            // check whether the stream can still be written.
            if(fileStream == null)
            {
                return false;
            } else {
                return true;
            }
        }
          
        // open file
        // open special file
        public void Open( FileMode fileMode )
        {
            // Returns early when a stream already exists, so a second Open keeps the current file
            // and ignores the new mode; with file output off, nothing is opened at all.
            if( isOpen() || !fileOutput )
            {
                return;
            }
            
            try
            {
                if( !String.IsNullOrEmpty(loggerFileName) )
                {
                    // A missing file is always created, whatever fileMode says; fileMode only
                    // matters for an existing file. For example, FileMode.Append continues an
                    // existing log and FileMode.Truncate empties it.
                    if( ! File.Exists(loggerFileName) )                
                    {
                        fileStream = new FileStream( loggerFileName, FileMode.Create, FileAccess.Write );
                        streamWriter = new StreamWriter( fileStream );
                    } else {
                       // FileMode.Append is only accepted together with write-only access, which
                       // is what is passed here.
                       fileStream = new FileStream( loggerFileName, fileMode, FileAccess.Write);
                       streamWriter = new StreamWriter( fileStream );
                    }
                } else {
                    // With no file name the stream stays null, so later writes with fileOutput set
                    // take their file-not-open path and turn file output off.
                    Console.WriteLine( Language.LoggerNameNotSpecified ); 
                }
            }
            catch(Exception ex)
            {
                // Any failure creating the stream or writer, such as a missing directory or denied
                // access, prints the exception message and ends the process with code 1.
                Console.WriteLine( Language.ErrorCreatingFile + ex.Message );
                Environment.Exit(1);
            }
        }

        // flush
        public void Flush()
        {
            // Flushes the writer first, so its buffered characters reach the FileStream, and then
            // the stream, so they reach the file. Both fields are null when no file is open, so
            // this needs an open file. Every write method calls it after each write, so no logged
            // text is left only in the writer's buffer when the process later ends through
            // Environment.Exit.
            streamWriter.Flush();
            fileStream.Flush();
        }
 
        // close
        public void Close()
        {
            try
            {
                // Closing the writer also closes the stream it wraps, and closing that stream a
                // second time has no further effect. When nothing is open, the null access throws
                // and the empty catch swallows it, so Close can be called at any time.
                streamWriter.Close();
                fileStream.Close();
                // Clearing both fields makes isOpen false again, which allows a later Open to
                // create a fresh stream.
                streamWriter = null;
                fileStream = null;
              }
            catch(Exception)
            {
            }
        }
        
        // write new log in the file
        public void WriteNewLog()
        {
            // Writes a separator block around Language.NewLogHere. It checks only fileOutput and
            // not isOpen, so it must follow a successful Open.
            if( fileOutput )
            {
                streamWriter.WriteLine( "" );
                streamWriter.WriteLine( Language.NewLogHere );
                streamWriter.WriteLine( "" );
                Flush();
            }
        }
        
        // write colored line Green
        public void WriteLineGreen( string text, bool info = false )
        {
            // A green line counts as success for an active condition: any exit code that
            // WriteLineError stored earlier in conditionResult is replaced with "0".
            if(!String.IsNullOrEmpty(Program.condition))
            {
                Program.conditionResult = "0";
            }

            string textLocal = text;
            // Only with info set does the text get a prefix: the current time in DateTime's
            // current-culture string form, then a separator, then the text.
            if( info == true ) // add Date / Time info starting string of text
            {
                DateTime dt = DateTime.Now;
                textLocal = dt + Language.ColonSpace + text;
            }
            
            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine( textLocal );
                Console.ResetColor();
            }
            
            if( fileOutput )
            {
                // A missing stream is reported through WriteLineError. That call also turns file
                // output off without calling itself again, and it may end the process depending on
                // Program's failure flags. The assignment after it ensures later calls skip the
                // file.
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }

            if ( mailCollectionEnabled == true )
            {
				// Each method appends its own ending constant to the mail text; green lines end
				// with Language.Crlf.
				mailCollection += textLocal + Language.Crlf;
            }
        }
        
        // write colored line Red
        public void WriteLineRed( string text, bool info = false )
        {
            // Same flow as WriteLineGreen, without the condition-result reset and with a different
            // time separator. WriteLineError uses it for its closing failure line.
            string textLocal = text;
            if( info == true ) // add Date / Time info starting string of text
            {
                DateTime dt = DateTime.Now;
                textLocal = dt + Language.SpaceMinusSpace + text;
            }
            
            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine( textLocal );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
                // Red lines get Language.CrlfCrlf as their ending in the mail text.
                mailCollection += textLocal + Language.CrlfCrlf;
            }
        }
        
        // write colored line Yellow
        public void WriteLineYellow( string text, bool info = false )
        {
            // Same flow again, in yellow. WriteLineError calls it with info set to announce catch
            // tasks and finalizing.
            string textLocal = text;
            if( info == true ) // add Date / Time info starting string of text
            {
                DateTime dt = DateTime.Now;
                textLocal = dt + Language.SpaceQuestion + text;
            }

            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine( textLocal );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
                mailCollection += textLocal + Language.CrlfCrlfSmall;
            }
        }
        
        // write partial line info
        public void WriteInfo( string text )
        {
            // Always adds a time prefix and never ends the line, either on screen or in the file,
            // so a following Write or WriteLine call completes it. ResetColor makes the text use
            // default colors whatever color was set before.
            DateTime dt = DateTime.Now;
            string textLocal = dt + Language.SpacePlusSpace + text;

            if( screenOutput )
            {
                Console.ResetColor();
                Console.Write( textLocal );
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.Write( textLocal );
                    Flush();
                }
            }

             if ( mailCollectionEnabled == true )
             {
                 // No line ending is added to the mail text either, so the next appended text
                 // continues on the same line.
                 mailCollection += textLocal;
             }
        }
        
        // write partial line
        public void Write( string text )
        {
            // Partial raw text: no time prefix, no line break, and no forwarding to the result
            // file or property.
            if( screenOutput )
            {
                Console.ResetColor();
                Console.Write( text );
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.Write( text );
                    // Partial writes are flushed too, so an unfinished line is already on disk.
                    Flush();
                }
            }

             if ( mailCollectionEnabled == true )
             {
                 mailCollection += text;
             }
        }
        
        // write black bold line
        // => also output result to a file if it is in single task
        // OR to a property if it is in single task
        public void WriteLineInfoBold( string text )
        {
            // in the case that there is result parameter write result to file
            if(!String.IsNullOrEmpty(Program.resultOutputToFile))
            {
                // Only the raw text, with no time prefix, goes to the result file, with the append
                // choice taken from Program.resultOutputToFileAppend. This happens before any
                // screen or file output.
                RemoteTools.WriteTextFile( Program.resultOutputToFile, text, false, Program.resultOutputToFileAppend );
            }
            
            // in the case that there is result parameter write result to property
            if(!String.IsNullOrEmpty(Program.resultOutputToProperty))
            {
                // The result property gets the same raw text; when both targets are set, both
                // receive it.
                Tasks.SetupProperty( Program.resultOutputToProperty, text, "", "", false );
            }
            
            DateTime dt = DateTime.Now;
            // The console, log file and mail text get the time-prefixed form instead of the raw
            // text.
            string textLocal = dt + Language.Space + text;
            
            if( screenOutput )
            {
                // White foreground stands in for bold on the console.
                Console.ForegroundColor = ConsoleColor.White;
                Console.WriteLine( textLocal );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
				mailCollection += textLocal + Language.CrlfSmall;
            }
        }
        
        // write black bold line
        public void WriteLineSystemBold( string text )
        {
            // in the case that there is result parameter write result to file
            if(!String.IsNullOrEmpty(Program.resultOutputToFile))
            {
                // Every output of this method, including the separator, color and mail ending,
                // matches WriteLineInfoBold.
                RemoteTools.WriteTextFile( Program.resultOutputToFile, text, false, Program.resultOutputToFileAppend );
            }
            
            // in the case that there is result parameter write result to property
            if(!String.IsNullOrEmpty(Program.resultOutputToProperty))
            {
                Tasks.SetupProperty( Program.resultOutputToProperty, text, "", "", false );
            }
            
            DateTime dt = DateTime.Now;
            string textLocal = dt + Language.Space + text;

            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.White;
                Console.WriteLine( textLocal );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
				mailCollection += textLocal + Language.CrlfSmall;
            }
        }

        // WriteLineSystemDim
        public void WriteLineSystemDim( string text )
        {
            // in the case that there is result parameter write result to file
            if(!String.IsNullOrEmpty(Program.resultOutputToFile))
            {
                // Same flow as WriteLineInfoBold, but with the hash separator and dark gray
                // console text.
                RemoteTools.WriteTextFile( Program.resultOutputToFile, text, false, Program.resultOutputToFileAppend );
            }
            
            // in the case that there is result parameter write result to property
            if(!String.IsNullOrEmpty(Program.resultOutputToProperty))
            {
                Tasks.SetupProperty( Program.resultOutputToProperty, text, "", "", false );
            }
            
            DateTime dt = DateTime.Now;
            string textLocal = dt + Language.SpaceHash + text;

            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.WriteLine( textLocal );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
				mailCollection += textLocal + Language.CrlfSmall;
            }
        }
        
        // WriteSystemDim
        public void WriteSystemDim( string text )
        {
            // in the case that there is result parameter write result to file
            if(!String.IsNullOrEmpty(Program.resultOutputToFile))
            {
                // Same flow as WriteLineSystemDim, except that the console text has no line break
                // and the mail ending is Language.Crlf.
                RemoteTools.WriteTextFile( Program.resultOutputToFile, text, false, Program.resultOutputToFileAppend );
            }
            
            // in the case that there is result parameter write result to property
            if(!String.IsNullOrEmpty(Program.resultOutputToProperty))
            {
                Tasks.SetupProperty( Program.resultOutputToProperty, text, "", "", false );
            }
            
            DateTime dt = DateTime.Now;
            string textLocal = dt + Language.SpaceHash + text;

            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.Write( textLocal );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
				mailCollection += textLocal + Language.Crlf;
            }
        }
        
        // WriteLineSystem
        public void WriteLineSystem( string text )
        {
            // in the case that there is result parameter write result to file
            if(!String.IsNullOrEmpty(Program.resultOutputToFile))
            {
                // Same flow, with default console colors and the dot separator; the mail text ends
                // with Language.Crlf.
                RemoteTools.WriteTextFile( Program.resultOutputToFile, text, false, Program.resultOutputToFileAppend );
            }
            
            // in the case that there is result parameter write result to property
            if(!String.IsNullOrEmpty(Program.resultOutputToProperty))
            {
                Tasks.SetupProperty( Program.resultOutputToProperty, text, "", "", false );
            }
            
            DateTime dt = DateTime.Now;
            string textLocal = dt + Language.SpaceDotSpace + text;

            if( screenOutput )
            {
                Console.ResetColor();
                Console.WriteLine( textLocal );
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }

            if ( mailCollectionEnabled == true )
            {
				mailCollection += textLocal + Language.Crlf;
            }
        }
        
        // WriteLineInfo
        public void WriteLineInfo( string text )
        {
            // in the case that there is result parameter write result to file
            if(!String.IsNullOrEmpty(Program.resultOutputToFile))
            {
                RemoteTools.WriteTextFile( Program.resultOutputToFile, text, false, Program.resultOutputToFileAppend );
            }
            
            // in the case that there is result parameter write result to property
            if(!String.IsNullOrEmpty(Program.resultOutputToProperty))
            {
                Tasks.SetupProperty( Program.resultOutputToProperty, text, "", "", false );
            }
            
            DateTime dt = DateTime.Now;
            // Default-color line with the Language.AddSpace prefix after the time; the mail text
            // ends with Language.CrlfSmall.
            string textLocal = dt + Language.AddSpace + text;

            if( screenOutput )
            {
                Console.ResetColor();
                Console.WriteLine( textLocal );
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }

            if ( mailCollectionEnabled == true )
            {
				mailCollection += textLocal + Language.CrlfSmall;
            }
        }
        
        // write error line with red color
        // differences: it doesn't close the file, doesn't exit the application with error code and doesn't call the sendmail
        public void WriteLineErrorWithoutExit( string text )
        {
            // Writes only to the console and the file. It forwards nothing to the result targets
            // or the mail text and never changes Program's condition or exit state, so the caller
            // keeps running after reporting the error.
            DateTime dt = DateTime.Now;
            string textLocal = dt + Language.SpaceMinusSpace + text;
            
            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine( textLocal );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    // A closed file is still reported through WriteLineError here, so that
                    // method's exit rules can still end the process.
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }
        }
        
        // write error line with red color and will exit with error code
        public void WriteLineError( string text, int exitCode = 1 )
        {
            // Outcome depends on Program state. With both a condition and a condition property
            // set, it only stores exitCode as text in Program.conditionResult and returns; for
            // example, exitCode 3 stores "3". Otherwise it runs catch tasks and exits, or
            // acknowledges an error raised after catch tasks, or tries a final mail task and then
            // either exits or ignores the error. None of these paths add the error to
            // mailCollection.
            DateTime dt = DateTime.Now;
            string textLocal = dt + Language.SpaceDoubleMinusSpace + text;
            
            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine( textLocal );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                // A closed file only turns file output off here; reporting it through
                // WriteLineError, as the other methods do, would call this method again from
                // inside itself.
                if( isOpen() == false )
                {
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }
            
            // in the case that there is condition is given
            if(!String.IsNullOrEmpty(Program.condition) && !String.IsNullOrEmpty(Program.conditionProperty))
            {
                // write error to condition property (and don't exit from Evteno)
                Program.conditionResult = exitCode.ToString();
            } else {
                // run catch tasks and terminate Evteno with the error code
                if ( Program.runTasksAfterFailure == true && Program.ignoreExitOnError == false )
                {
                    // Catch-task path: taken only when failure tasks are configured and errors are
                    // not being ignored; it always ends in Environment.Exit.
                    WriteLineYellow( Language.RunCatchTasks + Environment.NewLine, true );

                    // Both flags change before RunTasks. Clearing runTasksAfterFailure stops an
                    // error raised during the catch tasks from entering this path again. Setting
                    // runTasksAfterFailureEnabled sends such an error to the acknowledgement path
                    // below, unless runTasksAfterFailureBypass is set.
                    Program.runTasksAfterFailureEnabled = true;
                    Program.runTasksAfterFailure = false;
                    // Runs the global task list under the "tasks" label; any WriteLineError call
                    // inside it sees the flags as just changed.
                    Tasks.RunTasks( Program.tasks, "tasks" );

                    if( continuousMode == false ) // if we are not in Evteno's continuous mode
                    {
                        WriteLineYellow( Language.FinalizingEvtenoProcessing, true );
                        // Outside continuous mode the exit code becomes 99, so an error raised
                        // with code 1 ends the process with 99; in continuous mode the caller's
                        // code is kept.
                        exitCode = 99;
                    }
                
                    // Closes the log file before Environment.Exit, which does not return, so
                    // nothing after this path runs.
                    Close();
                    
                    // if debug is enabled
                    if( Program.debug == true )
                    {
                        Misc.DebugPause();
                    }

                    Environment.Exit(exitCode);
                }
                
                // if there is try tasks is use that we are after running of catch tasks
                if ( Program.runTasksAfterFailureEnabled == true && Program.runTasksAfterFailureBypass == false )
                {
                    // exit this with success - just for successfully completed of catch tasks
                    WriteLineGreen( Language.PreviouslyCatchTasksHasBeenExecutedSuccessfully, false );
                } else {
                
                    // if sendmail is not sent - we cannot send mail in any case if we are closing the Evteno
                    if ( isSentMail == false )
                    {
                        // end if we are able to catch a last task
                        if(Program.tasks != null)
                        {
                            // The final mail is tried only while isSentMail is false and a task
                            // list exists. It always takes the last task in the list, which
                            // requires the list to hold at least one task. The mail is sent only
                            // when that task's command and alwaysRun values, lowercased, match the
                            // Language constants.
                            Evteno.RemoteTasks.Task lastSqlTask = Program.tasks.Tasks[Program.tasks.Tasks.Count-1];
                            // if the last task is mail task
                            if ( ( lastSqlTask.command != null ) && ( lastSqlTask.command.ToLower() == Language.EvtenoHasSendMail ) )
                            {
                                // if "alwaysRun" is true
                                if ( ( !String.IsNullOrEmpty(lastSqlTask.alwaysRun) ) && ( lastSqlTask.alwaysRun.ToLower() == Language.True ) )
                                {
                                    // Saves the global ignore flag so that the task's own
                                    // ignoreExitOnError setting applies only while the mail is
                                    // sent. The finally block restores it even if SendMail throws,
                                    // and the exit decision below uses the restored value.
                                    bool previousIgnoreExitOnError = Program.ignoreExitOnError;
                                    // ignore exit where we will send a mail
                                    if ( ( !String.IsNullOrEmpty(lastSqlTask.ignoreExitOnError) ) && ( lastSqlTask.ignoreExitOnError.ToLower() == Language.True ) )
                                    {
                                        Program.ignoreExitOnError = true;
                                    }
                                
                                    // mark that mail has been sent
                                    // we are able just to make one sendmail action
                                    isSentMail = true;
                                    
                                    try
                                    {
                                        // run mail
                                        RemoteTools.SendMail( lastSqlTask.from, lastSqlTask.to, lastSqlTask.subject, lastSqlTask.body, lastSqlTask.attachFile, lastSqlTask.htmlTemplateBodyFile, lastSqlTask.isBodyHtml );
                                    }
                                    finally
                                    {
                                        // restore the previous ignore-exit setting
                                        Program.ignoreExitOnError = previousIgnoreExitOnError;
                                    }
                                }
                            }
                        }
                    }
                    
                    // if we are not able to ignore exit - write last result and exit
                    if ( Program.ignoreExitOnError == false )
                    {
                        if( continuousMode == false ) // if we are not in Evteno's continuous mode
                        {
                            // The red failure line is written only outside continuous mode; it is
                            // also written to the file and the mail text if those are active.
                            WriteLineRed( Language.Failure, true );
                        }
                        
                        // if debug is enabled
                        if( Program.debug == true )
                        {
                            // Pauses for the user before closing when debugging is on, so the
                            // final output can be read.
                            Misc.DebugPause();
                        }
                    
                        // Releases the log file, then ends with the caller's exitCode unchanged,
                        // which is 1 by default.
                        Close();
                    
                        Environment.Exit(exitCode);
                    } else {  // the error is ignored and processing goes on
                        // With ignoreExitOnError set, the method returns after this message, so
                        // callers must not rely on WriteLineError ending the process.
                        WriteLineGreen( Language.ErrorHasBeenIgnored, false );
                    }
                }
            }
        }
        
        // warning with yellow color
        public void WriteLineWarning( string text )
        {
            DateTime dt = DateTime.Now;
            // Warning lines use their own separator after the time, yellow on the console, and
            // Language.CrlfWarningCrlf as the mail ending.
            string textLocal = dt + Language.SpaceWarningSpace + text;
            
            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine( textLocal );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    // A warning can still end the process here, because a closed file is reported
                    // through WriteLineError.
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
				mailCollection += textLocal + Language.CrlfWarningCrlf;
            }
        }

        // write success
        public void WriteLineSuccess( string text )
        {
            // Like WriteLineGreen, it replaces any stored condition exit code with "0", but it
            // always adds a time prefix.
            if(!String.IsNullOrEmpty(Program.condition))
            {
                Program.conditionResult = "0";
            }
            
            DateTime dt = DateTime.Now;
            string textLocal = dt + Language.SpaceDash + text;
            
            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine( textLocal );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( textLocal );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
				// Success lines end with Language.SuccessCrlfCrlf in the mail text.
				mailCollection += textLocal + Language.SuccessCrlfCrlf;
            }
        }
        
        // write black bold line
        public void WriteLineBold( string text )
        {
            // in the case that there is result parameter write result to file
            if(!String.IsNullOrEmpty(Program.resultOutputToFile))
            {
                // No time prefix anywhere: the same raw text goes to the result targets, console,
                // file and mail text.
                RemoteTools.WriteTextFile( Program.resultOutputToFile, text, false, Program.resultOutputToFileAppend );
            }
            
            // in the case that there is result parameter write result to property
            if(!String.IsNullOrEmpty(Program.resultOutputToProperty))
            {
                Tasks.SetupProperty( Program.resultOutputToProperty, text, "", "", false );
            }
            
             if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.White;
                Console.WriteLine( text );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( text );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
                mailCollection += text + Language.CrlfSmall;
            }
        }

        // write dim line
        public void WriteLineDim( string text )
        {
            // in the case that there is result parameter write result to file
            if(!String.IsNullOrEmpty(Program.resultOutputToFile))
            {
                // Dark gray form of WriteLineBold, also without a time prefix.
                RemoteTools.WriteTextFile( Program.resultOutputToFile, text, false, Program.resultOutputToFileAppend );
            }
            
            // in the case that there is result parameter write result to property
            if(!String.IsNullOrEmpty(Program.resultOutputToProperty))
            {
                Tasks.SetupProperty( Program.resultOutputToProperty, text, "", "", false );
            }
            
            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.WriteLine( text );
                Console.ResetColor();
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( text );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
				mailCollection += text + Language.CrlfSmall;
            }
        }

        // write dim line
        public void WriteLineDimWithoutLog( string text )
        {
            // in the case that there is result parameter write result to file
            if(!String.IsNullOrEmpty(Program.resultOutputToFile))
            {
                // Only the result targets and the console get the text; the log file and mail text
                // are skipped, so this method never reaches the file-not-open error path.
                RemoteTools.WriteTextFile( Program.resultOutputToFile, text, false, Program.resultOutputToFileAppend );
            }
            
            // in the case that there is result parameter write result to property
            if(!String.IsNullOrEmpty(Program.resultOutputToProperty))
            {
                Tasks.SetupProperty( Program.resultOutputToProperty, text, "", "", false );
            }
            
            if( screenOutput )
            {
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.WriteLine( text );
                Console.ResetColor();
            }
        }

        // write line
        public void WriteLine( string text )
        {
            // in the case that there is result parameter write result to file
            if(!String.IsNullOrEmpty(Program.resultOutputToFile))
            {
                // Raw default-color line sent to every destination; the mail text ends with
                // Language.CrlfCrlf.
                RemoteTools.WriteTextFile( Program.resultOutputToFile, text, false, Program.resultOutputToFileAppend );
            }
            
            // in the case that there is result parameter write result to property
            if(!String.IsNullOrEmpty(Program.resultOutputToProperty))
            {
                Tasks.SetupProperty( Program.resultOutputToProperty, text, "", "", false );
            }
            
            if( screenOutput )
            {
                Console.ResetColor();
                Console.WriteLine( text );
            }

            if( fileOutput )
            {
                if( isOpen() == false )
                {
                    Console.WriteLine("");
                    WriteLineError( Language.FileNotOpen, 1 );
                    fileOutput = false;
                } else {
                    streamWriter.WriteLine( text );
                    Flush();
                }
            }
            
            if ( mailCollectionEnabled == true )
            {
				mailCollection += text + Language.CrlfCrlf;
            }
        }
        
        /// <summary>
        /// Waits for one key press so the console output can be read before the program continues.
        /// In continuous mode it returns at once, judged from Program.logger's flag rather than
        /// this instance's.
        /// </summary>
        public void DebugPause()
        {
            //  if we are in continuousMode don't start another cmd
            if ( Program.logger.continuousMode == true )
            {
                return;
            }
            
            // let me see the result
            // press any key to continue :)
            Console.WriteLine("");
            Console.WriteLine(Language.PressAnyKeyToContinue);
            
            try
            {
                // ReadKey throws when console input is redirected or there is no console; the
                // catch prints the message, so the pause is skipped instead of failing.
                Console.ReadKey();
            }
            catch (Exception ex)
            {
                Console.WriteLine( Language.Exception + ex.Message + Language.ExceptionEnd );
                Console.WriteLine("");
            }
        }
    }
}
