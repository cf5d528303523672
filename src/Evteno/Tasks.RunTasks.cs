using System;
using System.IO;
using Tools;

namespace Evteno
{
    public partial class Tasks
    {
        /// <summary>
        /// Runs the main step list, or with a non-empty mode also checks it against the failure
        /// mode. When continueWhereFinished is set, each finished step is appended to the step log,
        /// so a later run can skip the steps it already holds. Returns the result of the last step
        /// actually run.
        /// </summary>
        public static bool RunTasks(RemoteTasks tasks, string mode = "")
        {
            var stepResult = true;
            var taskIndex = 0;
            var taskResult = true;
            var stepIndex = 0;
            var result = string.Empty;
            string notEqual, property, contains;
            // An empty mode means a normal run. Only then are the previous steps compared and the
            // main list executed.
            if (string.IsNullOrEmpty(mode))
            {
                // A log with more entries than the script has steps cannot belong to this script,
                // so resuming is refused and the log is later recreated.
                if (Program.listOfPreviousTasks.Count > tasks.Tasks.Count)
                {
                    taskResult = false;
                }
                else
                {
                    // Walks the script in step with the logged entries. A label-only step matches
                    // a log entry built from a prefix plus the label, compared case-insensitively.
                    // A command must match exactly, case included. The first mismatch stops the
                    // walk and marks the log as unusable.
                    foreach (var task in tasks.Tasks)
                    {
                        // Stops once every logged entry has been matched. A shorter log is a valid
                        // prefix of the script.
                        if (taskIndex + 1 > Program.listOfPreviousTasks.Count) break;
                        if (Program.listOfPreviousTasks[taskIndex] != task.command)
                        {
                            if (!string.IsNullOrEmpty(task.label))
                            {
                                if (Program.listOfPreviousTasks[taskIndex].ToLower() != $"{a.ᡀᜋ}{task.label.ToLower()}")
                                {
                                    taskResult = false;
                                    break;
                                }
                            }
                            else
                            {
                                taskResult = false;
                                break;
                            }
                        }
                        taskIndex++;
                        // Connect steps among the already finished ones are replayed here, so
                        // skipped steps still leave the sessions open that later steps rely on.
                        if (!string.IsNullOrEmpty(task.command) && task.command.ToLower() == a.ᡚᜋ)
                        {
                            if (Program.encryptPasswords) RemoteTools.DecryptPassword(task, true);
                            RemoteTools.Connect(task);
                        }
                    }
                }
                // This is the main pass. Each step goes through these stages in order: label
                // skipping, the condition jump, condition evaluation, and finally execution with
                // logging. A stage that calls continue skips everything after it for that step.
                foreach (var task in tasks.Tasks)
                {
                    // labelSkipFinished is static and outlives this call. The process exits here
                    // only after a label search has already landed once.
                    if (!string.IsNullOrEmpty(task.label) && task.label.ToLower() == a.ᡜᜋ && labelSkipFinished)
                    {
                        Program.logger.WriteLineGreen(a.ᡞᜋ, true);
                        if (Program.debug) Misc.DebugPause();
                        Environment.Exit(0);
                    }
                    if (!string.IsNullOrEmpty(task.label) && !string.IsNullOrEmpty(task.osType))
                    {
                        if (Program.osTypeAutoDetect.ToLower() == a.ᡠᜋ) Program.userProperties[a.ᡢᜋ] = a.ᡤᜋ;
                        if (Program.osTypeAutoDetect.ToLower() == a.ᡦᜋ) Program.userProperties[a.ᡨᜋ] = a.ᡪᜋ;
                    }
                    // While a target label is stored in userProperties and not yet reached, every
                    // step is skipped. The search ends only on a step whose label matches and that
                    // has no command.
                    if (Program.userProperties.ContainsKey(a.ᡬᜋ) && !labelSkipFinished)
                    {
                        if (!string.IsNullOrEmpty(task.label) && Program.userProperties[a.ᡮᜋ].ToLower() == task.label.ToLower() && string.IsNullOrEmpty(task.command))
                        {
                            labelSkipFinished = true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    // When the last evaluated condition set conditionProperty to this value, steps
                    // without a condition of their own are skipped. Condition steps still pass, so
                    // the next condition can clear the state.
                    if (!string.IsNullOrEmpty(Program.conditionProperty) && string.IsNullOrEmpty(task.condition) && Program.conditionProperty.ToLower() == a.ᡰᜋ)
                    {
                        continue;
                    }
                    // This condition step consumes the state left by the previous condition step.
                    // It may jump to conditionGotoLabel. Afterwards all condition fields are
                    // cleared, so the outcome applies only once.
                    if (!string.IsNullOrEmpty(task.condition) && task.condition.ToLower() == a.ᡲᜋ)
                    {
                        var taskResultSuccessResult = false;
                        var taskResultSuccessValue = false;
                        if (Misc.isBool(Program.conditionTaskResultSuccess)) taskResultSuccessValue = Convert.ToBoolean(Program.conditionTaskResultSuccess);   
                        if (!string.IsNullOrEmpty(Program.conditionExitCode))
                        {
                            // The exit code list is split on Program.delimiters. Any single entry
                            // equal to the stored result triggers the jump.
                            var strArray = Program.conditionExitCode.Split(Program.delimiters);
                            if (!Program.conditionExitCodeNotEqual)
                            {
                                var check = false;
                                foreach (var exitCodeValue in strArray)
                                {
                                    if (!string.IsNullOrEmpty(Program.conditionResult) && Program.conditionResult == exitCodeValue)
                                    {
                                        Program.logger.WriteLineSystemBold($"{a.ᢂᜋ}{Program.condition}{a.ᢄᜋ}{Program.conditionGotoLabel}{a.cey}");
                                        RemoteTools.Goto(Program.conditionGotoLabel, false);
                                        labelSkipFinished = false;
                                        check = true;
                                        break;
                                    }
                                }
                                if (!check) Program.logger.WriteLineSystemBold($"{a.ᢈᜋ}{Program.condition}{a.ᢊᜋ}");
                                else check = false;
                            }
                            else
                            {
                                // In not-equal mode the result is compared against the whole
                                // conditionExitCode string, not against the split entries.
                                if (!string.IsNullOrEmpty(Program.conditionResult) && Program.conditionResult != Program.conditionExitCode)
                                {
                                    Program.logger.WriteLineSystemBold($"{a.ᢌᜋ}{Program.condition}{a.ᢎᜋ}{Program.conditionGotoLabel}{a.ᢾᜋ}");
                                    RemoteTools.Goto(Program.conditionGotoLabel, false);
                                    labelSkipFinished = false;
                                }
                                else
                                {
                                    Program.logger.WriteLineSystemBold($"{a.ᢒᜋ}{Program.condition}{a.ᢔᜋ}");
                                }
                            }
                        }
                        else
                        {
                            // With no exit code given, success means the stored result is exactly
                            // "0". The jump happens when this matches the expected
                            // taskResultSuccess, which counts as false when it is not a valid
                            // bool.
                            if (!string.IsNullOrEmpty(Program.conditionResult) && Program.conditionResult == "0") taskResultSuccessResult = true;
                            else taskResultSuccessResult = false;
                            if (taskResultSuccessValue == taskResultSuccessResult && !string.IsNullOrEmpty(Program.conditionGotoLabel))
                            {
                                Program.logger.WriteLineSystemBold($"{a.ᢖᜋ}{Program.condition}{a.ᢀᜋ}{Program.conditionGotoLabel}{a.ᢚᜋ}");
                                RemoteTools.Goto(Program.conditionGotoLabel, false);
                                labelSkipFinished = false;
                            }
                            else Program.logger.WriteLineSystemBold($"{a.ᢜᜋ}{Program.condition}{a.ᢞᜋ}");
                        }
                        Program.conditionProperty = string.Empty;
                        Program.condition = string.Empty;
                        Program.conditionTaskResultSuccess = string.Empty;
                        Program.conditionGotoLabel = string.Empty;
                        Program.conditionResult = string.Empty;
                        Program.conditionExitCode = string.Empty;
                    }
                    // A step with a condition but no command defines a new condition. Its fields
                    // are resolved through SetStringProperty and kept on Program until the
                    // matching condition step reads them.
                    if (!string.IsNullOrEmpty(task.condition) && string.IsNullOrEmpty(task.command) && task.condition.ToLower() != a.ᢠᜋ)
                    {
                        Program.condition = RemoteTools.SetStringProperty(task.condition, true);
                        Program.conditionTaskResultSuccess = RemoteTools.SetStringProperty(task.taskResultSuccess, true);
                        Program.conditionGotoLabel = RemoteTools.SetStringProperty(task.gotoLabel, true);
                        Program.conditionExitCode = RemoteTools.SetStringProperty(task.exitCode, true);
                        notEqual = RemoteTools.SetStringProperty(task.notEqual, true);
                        Program.conditionProperty = string.Empty;
                        property = RemoteTools.SetStringProperty(task.propertyKey, true);
                        var value = RemoteTools.SetStringProperty(task.propertyValue, true);
                        contains = RemoteTools.SetStringProperty(task.contains, true);
                        // notContains is read from task.notEqual, the same field as notEqual. The
                        // single flag therefore drives both the exit-code inversion and the
                        // property inversion.
                        var notContains = RemoteTools.SetStringProperty(task.notEqual, true);
                        Program.conditionExitCodeNotEqual = false;
                        var containsValue = false;
                        var notContainsValue = false;
                        Program.conditionResult = string.Empty;
                        // The flags fall back to false when the text is not a valid bool.
                        if (Misc.isBool(contains)) containsValue = Convert.ToBoolean(contains);
                        if (Misc.isBool(notContains)) notContainsValue = Convert.ToBoolean(notContains);
                        if (Misc.isBool(notEqual)) Program.conditionExitCodeNotEqual = Convert.ToBoolean(notEqual);
                        if (!string.IsNullOrEmpty(Program.condition))
                        {
                            Program.logger.WriteLineSystemBold($"{a.ᢢᜋ}{Program.condition}{a.ᢤᜋ}");
                            if (!string.IsNullOrEmpty(property))
                            {
                                Program.logger.WriteLineBold($"{a.ᢦᜋ}{property}{a.ᢨᜋ}{value}");
                                if (Program.userProperties.ContainsKey(property))
                                {
                                    // A property test replaces any exit-code or success test, so
                                    // these values are cleared before the comparison.
                                    Program.conditionTaskResultSuccess = string.Empty;
                                    Program.conditionExitCode = string.Empty;
                                    Program.logger.WriteLineBold($"{a.ᢪᜋ}{notContainsValue}");
                                    Program.logger.WriteLineBold($"{a.cfc}{containsValue}");
                                    // With the invert flag set, the contains or equals result is
                                    // negated. For example, value "ab" against the stored "xaby"
                                    // with contains set is a match without the flag and a miss
                                    // with it.
                                    if (notContainsValue)
                                    {
                                        if (containsValue)
                                        {
                                            if (!RemoteTools.SetStringProperty(Program.userProperties[property], true).Contains(value))
                                            {
                                                Program.logger.WriteLineBold($"{a.cfe}{Program.condition}{a.ᢰᜋ}");
                                                Program.conditionProperty = a.ᢲᜋ;
                                            }
                                            else
                                            {
                                                Program.logger.WriteLineBold($"{a.ᣂᜋ}{Program.condition}{a.ᣄᜋ}");
                                                Program.conditionProperty = a.ᣆᜋ;
                                            }
                                        }
                                        else
                                        {
                                            if (value != RemoteTools.SetStringProperty(Program.userProperties[property], true))
                                            {
                                                Program.logger.WriteLineBold($"{a.ᣈᜋ}{Program.condition}{a.ᣊᜋ}");
                                                Program.conditionProperty = a.ᣌᜋ;
                                            }
                                            else
                                            {
                                                Program.logger.WriteLineBold($"{a.ᣎᜋ}{Program.condition}{a.cfg}");
                                                Program.conditionProperty = a.ᣒᜋ;
                                            }
                                        }
                                    }
                                    else
                                    {                                    
                                        if (containsValue)
                                        {
                                            if (RemoteTools.SetStringProperty(Program.userProperties[property], true).Contains(value))
                                            {
                                                Program.logger.WriteLineBold($"{a.ᣔᜋ}{Program.condition}{a.ᣖᜋ}");
                                                Program.conditionProperty = a.ᣀᜋ;
                                            }
                                            else
                                            {
                                                Program.logger.WriteLineBold($"{a.ᣚᜋ}{Program.condition}{a.ᣜᜋ}");
                                                Program.conditionProperty = a.ᣞᜋ;
                                            }
                                        }
                                        else
                                        {
                                            if (value == RemoteTools.SetStringProperty(Program.userProperties[property], true))
                                            {
                                                Program.logger.WriteLineBold($"{a.ᣠᜋ}{Program.condition}{a.ᣢᜋ}");
                                                Program.conditionProperty = a.ᣤᜋ;
                                            }
                                            else
                                            {
                                                Program.logger.WriteLineBold($"{a.ᣦᜋ}{Program.condition}{a.ᣨᜋ}");
                                                Program.conditionProperty = a.ᣪᜋ;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // When the property key is missing, conditionProperty is still
                                    // set, so the branch is decided as well as logged.
                                    Program.logger.WriteLineWarning($"{a.ᣬᜋ}{Program.condition}{a.ᣮᜋ}{property}{a.ᣰᜋ}");
                                    Program.conditionProperty = a.ᣲᜋ;
                                }
                            }
                            if (!string.IsNullOrEmpty(Program.conditionTaskResultSuccess))
                                Program.logger.WriteLineBold($"{a.ᤂᜋ}{Program.conditionTaskResultSuccess}'");
                            if (!string.IsNullOrEmpty(Program.conditionGotoLabel))
                                Program.logger.WriteLineBold($"{a.ᤄᜋ}{Program.conditionGotoLabel}'");
                            if (!string.IsNullOrEmpty(Program.conditionExitCode))
                                Program.logger.WriteLineBold($"{a.ᤆᜋ}{Program.conditionExitCode}'");
                        }
                    }
                    if (Program.continueWhereFinished)
                    {
                        // An unusable log is deleted and the writer reopened in Create mode. Every
                        // step after this is recorded fresh.
                        if (!taskResult)
                        {
                            try
                            {
                                File.Delete(Program.logTaskSteps);
                                taskResult = true;
                            }
                            catch
                            {
                                //do nothing
                            }
                            if (Program.fileStream != null)
                            {
                                Program.fileStream.Dispose();
                                Program.fileStream.Close();
                                Program.fileStream = null;
                            }
                            // The writer from before this is not disposed when it is replaced.
                            // Only the underlying stream is closed.
                            Program.fileStream = new FileStream(Program.logTaskSteps, FileMode.Create, FileAccess.Write);
                            Program.streamWriter = new StreamWriter(Program.fileStream);
                            Program.logStepsEnabled = true;
                        }
                        if (Program.logStepsEnabled)
                        {
                            stepResult = RunListOfTasks(tasks, task);
                            // A null command becomes an empty string so the log entry logic below
                            // works on strings.
                            if (string.IsNullOrEmpty(task.command)) task.command = string.Empty;
                            if (!string.IsNullOrEmpty(task.command))
                            {
                                Program.streamWriter.WriteLine(task.command);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(task.label))
                                {
                                    Program.streamWriter.WriteLine($"{a.ᤈᜋ}{task.label}");
                                }
                                else
                                {
                                    Program.streamWriter.WriteLine($"{a.ᤊᜋ}");
                                }
                            }
                            // Flushing after each step keeps the log current if the process stops
                            // abruptly.
                            Program.streamWriter.Flush();
                        }
                        else
                        {
                            // Replay phase: the step is not run, only compared with the logged
                            // entry at stepIndex. The first divergence switches to recording and
                            // appends this step.
                            var previousTask = Program.listOfPreviousTasks[stepIndex].Trim();
                            if (Program.continueWhereFinished) Program.logger.WriteLineWarning($"{a.ᤌᜋ}{previousTask}{a.ᤎᜋ}");
                            if (string.IsNullOrEmpty(task.command)) task.command = string.Empty;
                            if (string.IsNullOrEmpty(task.label)) task.label = string.Empty;
                            // Each side is lower-cased here, unlike the exact command comparison
                            // done before the walk.
                            if (task.command.ToLower() != previousTask.ToLower() && $"{a.cfj}{task.label.ToLower()}" != previousTask.ToLower())
                            {
                                stepResult = RunListOfTasks(tasks, task);
                                Program.logStepsEnabled = true;
                                if (Program.fileStream != null)
                                {
                                    Program.fileStream.Dispose();
                                    Program.fileStream.Close();
                                    Program.fileStream = null;
                                }
                                Program.fileStream = new FileStream(Program.logTaskSteps, FileMode.Append, FileAccess.Write);
                                Program.streamWriter = new StreamWriter(Program.fileStream);

                                if (!string.IsNullOrEmpty(task.command))
                                {
                                    Program.streamWriter.WriteLine(task.command);
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(task.label))
                                    {
                                        Program.streamWriter.WriteLine($"{a.ᤒᜋ}{task.label}");
                                    }
                                    else
                                    {
                                        Program.streamWriter.WriteLine($"{a.ᤔᜋ}");
                                    }
                                }
                                Program.streamWriter.Flush();
                            }
                        }
                        stepIndex++;
                        // Once every logged entry has been consumed, the log is reopened for
                        // append and logging is turned on, so the following steps are both run and
                        // recorded.
                        if (Program.listOfPreviousTasks.Count == stepIndex)
                        {
                            if (Program.fileStream != null)
                            {
                                Program.fileStream.Dispose();
                                Program.fileStream.Close();
                                Program.fileStream = null;
                            }
                            Program.fileStream = new FileStream(Program.logTaskSteps, FileMode.Append, FileAccess.Write);
                            Program.streamWriter = new StreamWriter(Program.fileStream);
                            Program.logStepsEnabled = true;
                        }
                    }
                    else
                    {
                        stepResult = RunListOfTasks(tasks, task);
                    }
                }
            }
            // The failure list runs only when mode matches this value. It runs in full and never
            // resumes, and its steps are not logged.
            if (mode.ToLower() == a.ᤖᜋ)
            {
                foreach (var task in tasks.TasksAfterFailure)
                {
                    stepResult = RunListOfTasks(tasks, task);
                }
            }
            return stepResult;
        }
        /// <summary>
        /// These values are static and persist across calls within the same process.
        /// </summary>
        private static bool labelSkipFinished = false;
        private static bool conditionSkipFinished = false;
    }
}
