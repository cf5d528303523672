/*
 * Runs one scripted step by comparing the lower-cased command text against a long run of string
 * tests, grouped into local XML, AWS, database, flow, network, compression, file, Windows-only and
 * Linux-only sections. Before any test it normalises the command and the ignore flag, resets
 * Program.ignoreExitOnError, optionally decrypts passwords and copies output redirection onto
 * Program, and every branch relies on that shared state being in place. Most branches raise the
 * ignore flag when the task asks, call one helper, clear the flag again and, where output is
 * produced, clear the redirection targets. The tests form several separate if chains, and the
 * Windows and Linux sections are gated on Program.osType, so one command name can be matched by
 * more than one chain. Validation failures log the reason and return false at once.
 */
using System;
using System.Collections.Generic;
using System.IO;

#pragma warning disable 0618
namespace Evteno
{
  public partial class Tasks
  {

    /// <summary>
    /// Runs a single scripted task by matching its lowercased command name against each branch
    /// below. The flag starts true and is cleared as soon as a command is present. No branch ever
    /// sets it back to true, so the value returned is either that cleared flag or the false from an
    /// early return.
    /// </summary>
    private static bool RunListOfTasks(RemoteTasks tasks, RemoteTasks.Task task)
    {
      bool success = true;
      // Reused by every branch whose helper returns a bool. Each branch assigns it before reading
      // it, so no value from one command leaks into the decision of another within the same call.
      bool result = false;
      // Passed by ref to both the Windows and the Linux Exec helpers. Whatever they write into it
      // stays in this local and is dropped when the method returns.
      string subText = string.Empty;
      // Shared ref buffer for GetFilesList and several Linux file helpers. It is declared at
      // method level so that every branch can hand the same variable over, and its content is not
      // read back anywhere in this method.
      string message = string.Empty;
      // Declared at method level because each of the three database sections of the query branch
      // writes its result into this one variable through ref before printing it.
      string output = string.Empty;
      // ignoreExitOnError and command both go through SetStringProperty before any test, so the
      // checks below see the resolved values rather than the raw script text.
      task.ignoreExitOnError = RemoteTools.SetStringProperty(task.ignoreExitOnError, false);
      // The command is the one field normalised before dispatch. Every other task field is either
      // passed raw to its helper or run through SetStringProperty inside its own branch. The
      // empty-command return that follows also shields every later if chain, each of which calls
      // task.command.ToLower() and would throw on a null command.
      task.command = RemoteTools.SetStringProperty(task.command);

      // Defaulting to "false" lets every branch call ignoreExitOnError.ToLower() without a null
      // check.
      if (String.IsNullOrEmpty(task.ignoreExitOnError)) { task.ignoreExitOnError = "false"; }
      // Each step starts without the ignore flag, which a branch that returned early left set.
      Program.ignoreExitOnError = false;
      // From here on, any task that has a command can only end in a false return.
      if (!String.IsNullOrEmpty(task.command)) { success = false; }
      // Passwords are decrypted before dispatch so that every branch reading a password from the
      // task receives the plain value.
      if (Program.encryptPasswords) { RemoteTools.DecryptPassword(task, true); }
      // Output redirection is stored on Program, not on the task, so it outlives this call.
      // Branches that produce output clear these fields again once they finish, which stops the
      // next task from inheriting them.
      if (!String.IsNullOrEmpty(task.resultOutputToProperty)) { Program.resultOutputToProperty = RemoteTools.SetStringProperty(task.resultOutputToProperty); }
      // A file target set here lasts until some branch clears it. Branches that never clear it,
      // such as connect or the ftp transfers, leave it in place for the next task that produces
      // output.
      if (!String.IsNullOrEmpty(task.resultOutputToFile)) { Program.resultOutputToFile = RemoteTools.SetStringProperty(task.resultOutputToFile); }
      // A value that is present but not boolean is still handed to ConvertToBool; only an empty
      // value leaves the earlier append setting untouched.
      if (!String.IsNullOrEmpty(task.resultOutputToFileAppend)) { Program.resultOutputToFileAppend = Tools.Misc.ConvertToBool(RemoteTools.SetStringProperty(task.resultOutputToFileAppend)); }

      #region Label

      // ***************************************************
      // ************************ Empty ********************
      // ***************************************************
      if (String.IsNullOrEmpty(task.command)) { return false; }

      // ***************************************************
      // ************************ Label ********************
      // ***************************************************
      else if (task.command.ToLower() == "label")
      {
        // A label marks a jump target and does nothing here. The flag is set and then cleared
        // straight away so that labels follow the same pattern as every other branch.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // No helper runs for a label. Its task therefore ends with the cleared success flag, like
        // any other command that reaches the end of the method.
        Program.ignoreExitOnError = false;
      }

      #endregion

      #region Local XML

      // ***************************************************
      // ***************** SetLocalXMLValueByTag ***********
      // ***************************************************
      else if (task.command.ToLower() == "setlocalxmlvaluebytag")
      {
        // This is the pattern every branch uses: the error-tolerance flag is raised only for the
        // duration of this task's work. A branch that returns early skips the reset, which leaves
        // the flag as it was set.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // fileName, tag, tagValue, tagParent, insertLine and recursive are passed as stored on the
        // task, without going through SetStringProperty here, and the last argument is a fixed
        // true.
        RemoteTools.LocalSetXMLValueByTag(task.fileName, task.tag, task.tagValue, task.tagParent, task.insertLine, task.recursive, true);

        // Reached only if the helper returns normally. If LocalSetXMLValueByTag throws, the
        // exception leaves this method before the reset, with the flag still raised until the next
        // call clears it at the top.
        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** ReadLocalXMLValueByTag **********
      // ***************************************************
      else if (task.command.ToLower() == "readlocalxmlvaluebytag")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The argument order differs from the set call: tagParent comes before tag here, and
        // neither a value nor insertLine is passed, since this command only reads.
        RemoteTools.LocalReadXMLValueByTag(task.fileName, task.tagParent, task.tag, true);

        Program.ignoreExitOnError = false;
        // Reading a value produces output, so the redirection targets are cleared once it has been
        // consumed.
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** DeleteLocalXMLValueByTag ********
      // ***************************************************
      else if (task.command.ToLower() == "deletelocalxmlvaluebytag")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The delete call takes tagParent but no tag, followed by recursive and remark straight
        // from the task, and the fixed true used by the other local XML calls.
        RemoteTools.LocalDeleteXMLValueByTag(task.fileName, task.tagParent, task.recursive, task.remark, true);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** LocalSearchAndReplace ***********
      // ***************************************************
      else if (task.command.ToLower() == "localsearchandreplace")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // oldValue and newValue are passed in that order, then recursive and tagParent. No
        // emptiness check is made here, so an empty search text reaches the helper unchanged.
        RemoteTools.LocalSearchAndReplace(task.fileName, task.oldValue, task.newValue, task.recursive, task.tagParent, true);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** ReadTextFromWeb *****************
      // ***************************************************
      else if (task.command.ToLower() == "readtextfromweb")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The user name and password come from the task, while the proxy is the process-wide
        // Program.proxyServer, the same proxy handed to most network branches further down.
        RemoteTools.ReadTextFromWeb(task.url, task.userName, task.userPassword, Program.proxyServer, true);

        Program.ignoreExitOnError = false;
        // Read output has been written, so redirection is cleared to keep it off the next task.
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** MultiOSOperatingSystem **********
      // ***************************************************
      else if (task.command.ToLower() == "linuxmultios" || task.command.ToLower() == "windowsmultios")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Both command spellings reach the same helper. The operating system named in the command
        // text does not change the call; only task.action and task.file are passed on.
        RemoteTools.MultiOSOperatingSystem(task.action, task.file, true);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Check for O.S. ******************
      // ***************************************************
      else if (task.command.ToLower() == "osautodetect")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Both a single machine and a machine list file are handed over as given. No trailing true
        // is passed here, unlike most RemoteTools calls in this method.
        RemoteTools.OSAutoDetect(task.remoteMachine, task.remoteMachinesFile);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Connect *************************
      // ***************************************************
      else if (task.command.ToLower() == "connect")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The whole task object is handed to Connect, so it reads whichever fields it needs. This
        // branch and setmailcertificate are the two that pass the task itself rather than single
        // fields.
        RemoteTools.Connect(task);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSConnect **********************
      // ***************************************************
      else if (task.command.ToLower() == "awsconnect")
      {
        // From here the AWS branches share one shape: pass the inputs through SetStringProperty
        // with true, log what is about to happen, check the required values in a fixed order, call
        // one EvtenoAWSTools helper, and print SUCCESS.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The URL and both keys are resolved with the second argument set to true before they are
        // validated. A value that resolves to empty is rejected below.
        task.amazonServiceURL = RemoteTools.SetStringProperty(task.amazonServiceURL, true);
        task.secretAccessKey = RemoteTools.SetStringProperty(task.secretAccessKey, true);
        task.accessKeyId = RemoteTools.SetStringProperty(task.accessKeyId, true);
        // errors is passed by ref into the AWS helper, and the helper's text is what gets logged
        // on failure.
        string errors = string.Empty;

        // Both paths are assigned just before their existence checks below; these empty starting
        // values are not read.
        string credentialsFile = string.Empty;
        string configFile = string.Empty;

        // The endpoint is logged before validation, so an empty URL shows up here as a blank.
        Program.logger.WriteInfo("Connection to Service... " + task.amazonServiceURL + " " + System.Environment.NewLine);

        // The checks run in a fixed order, URL then secret key then key id, and stop at the first
        // empty one, so a task missing several values reports only the first of them per run.
        if (String.IsNullOrEmpty(task.amazonServiceURL))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: amazonServiceURL", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.secretAccessKey))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: secretAccessKey", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.accessKeyId))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: accessKeyId", 1);
          success = false;
          return success;
        }

        // Check	presence	of	needed	files
        credentialsFile = @"\addons\aws\credentials";
        // The add-on path is relative and starts with a backslash, so it is joined to
        // currentExePath by plain concatenation. For example, an exe path of C:\Tool gives
        // C:\Tool\addons\aws\credentials.
        if (!File.Exists(Program.currentExePath + credentialsFile))
        {
          Program.logger.WriteLineRed("ERROR", false);
          // The message names the relative file, the absolute folder where it must go and
          // Tools.Methods.websiteAddons, so the user sees both where the file belongs and where to
          // fetch it.
          Program.logger.WriteLineError("Required file " + credentialsFile + "!!! " + System.Environment.NewLine +
                                        "Place the file in the folder:" + System.Environment.NewLine +
                                        Program.currentExePath + @"\addons\aws" + System.Environment.NewLine +
                                        "Download the software package from: " + Tools.Methods.websiteAddons, 1);
          success = false;
          return success;
        }
        // The config file is checked only after the credentials file exists, so a missing
        // credentials file hides whether config is present as well.
        configFile = @"\addons\aws\config";
        if (!File.Exists(Program.currentExePath + configFile))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Required file " + configFile + "!!! " + System.Environment.NewLine +
                                        "Place the file in the folder:" + System.Environment.NewLine +
                                        Program.currentExePath + @"\addons\aws" + System.Environment.NewLine +
                                        "Download the software package from: " + Tools.Methods.websiteAddons, 1);
          success = false;
          return success;
        }

        // The connection result is only reported here. This call does not pass on any connection
        // object, so later AWS tasks depend on whatever state ConnectAmazonEC2 keeps.
        result = EvtenoAWSTools.ConnectAmazonEC2(task.accessKeyId, task.secretAccessKey, task.amazonServiceURL, ref errors);
        // result holds the helper's bool; errors holds its message text, which is read only on the
        // failure path below.
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error: " + errors, 1);
          success = false;
          return success;
        }

        // The ignoreExitOnError reset is only reached on success. A failure above returns early
        // with the flag still set, and the next step clears it before it runs.
        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3Connect ********************
      // ***************************************************
      else if (task.command.ToLower() == "awss3connect")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Same checks as awsconnect, but against the S3 endpoint. EC2 and S3 tasks each need their
        // own connect step.
        task.amazonS3ServiceURL = RemoteTools.SetStringProperty(task.amazonS3ServiceURL, true);
        task.secretAccessKey = RemoteTools.SetStringProperty(task.secretAccessKey, true);
        task.accessKeyId = RemoteTools.SetStringProperty(task.accessKeyId, true);
        // Each AWS branch declares its own errors local, so a message left by an earlier task can
        // never appear in this task's failure text.
        string errors = string.Empty;

        string credentialsFile = string.Empty;
        string configFile = string.Empty;

        Program.logger.WriteInfo("Connection to Service... " + task.amazonS3ServiceURL + " " + System.Environment.NewLine);

        // The error text names amazonS3ServiceURL rather than amazonServiceURL, which lets the
        // user tell which of the two connect steps was missing its endpoint.
        if (String.IsNullOrEmpty(task.amazonS3ServiceURL))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: amazonS3ServiceURL", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.secretAccessKey))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: secretAccessKey", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.accessKeyId))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: accessKeyId", 1);
          success = false;
          return success;
        }

        // Check	presence	of	needed	files
        credentialsFile = @"\addons\aws\credentials";
        // The S3 connect requires the same two add-on files as the EC2 connect, checked in the
        // same order against the same folder under currentExePath.
        if (!File.Exists(Program.currentExePath + credentialsFile))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Required file " + credentialsFile + "!!! " + System.Environment.NewLine +
                                        "Place the file in the folder:" + System.Environment.NewLine +
                                        Program.currentExePath + @"\addons\aws" + System.Environment.NewLine +
                                        "Download the software package from: " + Tools.Methods.websiteAddons, 1);
          success = false;
          return success;
        }
        configFile = @"\addons\aws\config";
        if (!File.Exists(Program.currentExePath + configFile))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Required file " + configFile + "!!! " + System.Environment.NewLine +
                                        "Place the file in the folder:" + System.Environment.NewLine +
                                        Program.currentExePath + @"\addons\aws" + System.Environment.NewLine +
                                        "Download the software package from: " + Tools.Methods.websiteAddons, 1);
          success = false;
          return success;
        }

        // Connects only the S3 side; the EC2 tasks depend on awsconnect instead.
        result = EvtenoAWSTools.ConnectAmazonS3(task.accessKeyId, task.secretAccessKey, task.amazonS3ServiceURL, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error: " + errors, 1);
          success = false;
          return success;
        }

        // SUCCESS is printed only after ConnectAmazonS3 has returned true; every earlier failure
        // returned before reaching this point.
        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSPower ************************
      // ***************************************************
      else if (task.command.ToLower() == "awspower")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // instanceIds and awsPowerAction both go through SetStringProperty with true before the
        // progress messages and the checks below read them.
        task.instanceIds = RemoteTools.SetStringProperty(task.instanceIds, true);
        task.awsPowerAction = RemoteTools.SetStringProperty(task.awsPowerAction, true);
        string errors = string.Empty;

        // Filled from the split below and handed to ShutdownHelper as a whole, so every listed
        // instance gets the same action in one call.
        List<string> instanceIds = new List<string>();
        // Either separator may be mixed within one value. For example, "i-1;i-2,i-3" yields three
        // ids.
        char[] charSeparators = new char[] { ',', ';' };

        // These three lines only choose the progress message. result is overwritten further down,
        // and stop, restart, destroy and shutdown are accepted without any log line here.
        if (task.awsPowerAction.Trim() == "start") { result = true; Program.logger.WriteInfo("Starting Instances... " + task.instanceIds + " " + System.Environment.NewLine); }
        // Trim is applied only for these message tests; the trimmed text is not stored back on the
        // task, so later steps still see the original spacing.
        if (task.awsPowerAction.Trim() == "reboot") { result = true; Program.logger.WriteInfo("Rebooting Instances... " + task.instanceIds + " " + System.Environment.NewLine); }
        if (task.awsPowerAction.Trim() == "terminate") { result = true; Program.logger.WriteInfo("Terminating Instances... " + task.instanceIds + " " + System.Environment.NewLine); }

        // instanceIds is validated before the action, and both are tested only for emptiness at
        // this point; the allowed action names are checked next.
        if (String.IsNullOrEmpty(task.instanceIds))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: instanceIds", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.awsPowerAction))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: awsPowerAction", 1);
          success = false;
          return success;
        }

        // The accepted actions are compared case-insensitively, while the logging above compares
        // exact lowercase text. An action such as "Start" therefore passes validation but logs
        // nothing.
        if (task.awsPowerAction.ToLower() != "start" && task.awsPowerAction.ToLower() != "stop" && task.awsPowerAction.ToLower() != "restart" &&
            task.awsPowerAction.ToLower() != "reboot" && task.awsPowerAction.ToLower() != "destroy" && task.awsPowerAction.ToLower() != "terminate" &&
            task.awsPowerAction.ToLower() != "shutdown")
        {
          {
            // The full list of accepted actions is printed so the user can see every value the
            // check below allows.
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError("Invalid awsPowerAction, valid arguments: start, stop, restart, reboot, destroy, terminate, shutdown", 1);
            success = false;
            return success;
          }
        }

        // The split and copy run inside try so that any exception is reported as an invalid
        // instanceIds error and the task ends with false instead of escaping.
        try
        {
          // Both ',' and ';' separate ids, and empty entries are kept. For example, "i-1,,i-2;"
          // becomes ["i-1", "", "i-2", ""], and no entry is trimmed.
          string[] words = task.instanceIds.Split(charSeparators);
          foreach (var line in words)
          {
            instanceIds.Add(line);
          }
        }
        catch (Exception error)
        {
          Program.logger.WriteLineRed("ERROR", false);
          // error.Message is appended with no separator, so the text runs straight on from
          // "Invalid instanceIds".
          Program.logger.WriteLineError("Invalid instanceIds" + error.Message, 1);
          success = false;
          return success;
        }

        // The helper receives the raw action text, including its original case and any whitespace.
        result = EvtenoAWSTools.ShutdownHelper(instanceIds, task.awsPowerAction, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error: " + errors, 1);
          success = false;
          return success;
        }

        // Reached only when ShutdownHelper returned true; each failure above returned with its own
        // error text.
        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSEC2Instance ******************
      // ***************************************************
      else if (task.command.ToLower() == "awsec2instance")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // All four fields pass through SetStringProperty with true. imageDescription and noReboot
        // may stay empty; only instanceId and imageName are required below.
        task.instanceId = RemoteTools.SetStringProperty(task.instanceId, true);
        task.imageName = RemoteTools.SetStringProperty(task.imageName, true);
        task.imageDescription = RemoteTools.SetStringProperty(task.imageDescription, true);
        task.noReboot = RemoteTools.SetStringProperty(task.noReboot, true);
        // strProcess only names this task inside the error messages, so the user can see which
        // step rejected its input.
        string strProcess = "awsec2Instance";
        string output1 = string.Empty;
        bool bNoReboot = false;
        string errors = string.Empty;

        // A noReboot value that is not boolean is ignored, so the default of false means the
        // instance may be rebooted while the image is taken.
        if (Tools.Misc.isBool(task.noReboot))
        {
          // Convert.ToBoolean accepts "true" or "false" in any letter case. It runs only after
          // isBool accepted the text, so the conversion is not reached with text isBool rejects.
          bNoReboot = System.Convert.ToBoolean(task.noReboot);
        }

        // The log line is written before validation, so an empty instanceId or imageName shows up
        // in it as a blank.
        Program.logger.WriteInfo("Create Amazon AMI image... " + task.imageName + " from Instance " + task.instanceId + System.Environment.NewLine);

        // instanceId is tested before imageName, and the first empty one ends the task.
        if (String.IsNullOrEmpty(task.instanceId))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: instanceId in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.imageName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: imageName in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // Success is signalled by a non-empty return, which is the new image id. An empty string
        // counts as failure and the text in errors explains it.
        output1 = EvtenoAWSTools.CreateAmiFromInstanceId(task.instanceId, task.imageName, task.imageDescription, bNoReboot, ref errors);
        if (String.IsNullOrEmpty(output1))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);
        // The id returned by CreateAmiFromInstanceId is printed bold after the green SUCCESS, so
        // it can be read from the log.
        Program.logger.WriteLineBold("AMI " + output1);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSEC2DeleteImage ***************
      // ***************************************************
      else if (task.command.ToLower() == "awsec2deleteimage")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The instance id is resolved here but never used. The image to delete comes from
        // task.amiId, which is resolved through SetStringProperty like the other fields.
        task.instanceId = RemoteTools.SetStringProperty(task.instanceId, true);
        task.amiId = RemoteTools.SetStringProperty(task.amiId, true);
        task.deleteSnapshot = RemoteTools.SetStringProperty(task.deleteSnapshot, true);
        task.deleteVolume = RemoteTools.SetStringProperty(task.deleteVolume, true);
        string strProcess = "awsEC2DeleteImage";
        string output1 = string.Empty;
        bool bdeleteSnapshot = false;
        bool bdeleteVolume = false;
        string errors = string.Empty;

        // Each flag is parsed on its own, so a non-boolean deleteSnapshot next to a valid
        // deleteVolume still sets bdeleteVolume.
        if (Tools.Misc.isBool(task.deleteSnapshot))
        {
          bdeleteSnapshot = System.Convert.ToBoolean(task.deleteSnapshot);
        }
        if (Tools.Misc.isBool(task.deleteVolume))
        {
          bdeleteVolume = System.Convert.ToBoolean(task.deleteVolume);
        }

        // deleteSnapshot decides between a full delete and a deregister-only. Both go through
        // DeleteAmi with the flags below.
        if (bdeleteSnapshot)
        {
          Program.logger.WriteInfo("Delete Amazon AMI Image... " + task.amiId + " and its SnapShot " + System.Environment.NewLine);
        }
        else
        {
          Program.logger.WriteInfo("Deregister Amazon AMI Image... " + task.amiId + System.Environment.NewLine);
        }

        // amiId is validated after the message, so an empty id shows as a blank in the Delete or
        // Deregister line that was just written.
        if (String.IsNullOrEmpty(task.amiId))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: amiId in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // The fourth argument is passed as a fixed true. No SUCCESS line follows for this command;
        // only failure is logged.
        result = EvtenoAWSTools.DeleteAmi(task.amiId, bdeleteSnapshot, bdeleteVolume, true, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSCreateTags *******************
      // ***************************************************
      else if (task.command.ToLower() == "awscreatetags")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // ids, key and value pass through SetStringProperty with true; only ids and key are
        // checked for emptiness below.
        task.ids = RemoteTools.SetStringProperty(task.ids, true);
        task.key = RemoteTools.SetStringProperty(task.key, true);
        task.value = RemoteTools.SetStringProperty(task.value, true);
        string strProcess = "awsCreateTags";
        string output1 = string.Empty;
        List<string> ids = new List<string>();
        char[] charSeparators = new char[] { ',', ';' };
        string errors = string.Empty;

        // The message shows the key but neither its value nor the target ids.
        Program.logger.WriteInfo("Creating Tag " + strProcess + "... " + task.key + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.ids))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: ids in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.key))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: key in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // The same split rule as awspower applies: ',' or ';', with empty entries kept.
        try
        {
          // For example, "i-1;vol-2" gives two ids, and both receive the same key and value in one
          // CreateTag call.
          string[] words = task.ids.Split(charSeparators);
          foreach (var line in words)
          {
            ids.Add(line);
          }
        }
        catch (Exception error)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid ids in " + strProcess + "... " + error.Message, 1);
          success = false;
          return success;
        }

        // task.value is not checked, so an empty tag value is passed through.
        result = EvtenoAWSTools.CreateTag(ids, task.key, task.value, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSDeleteTags *******************
      // ***************************************************
      else if (task.command.ToLower() == "awsdeletetags")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // key is passed through SetStringProperty before ids here, the opposite order from
        // awscreatetags; both are required below.
        task.key = RemoteTools.SetStringProperty(task.key, true);
        task.ids = RemoteTools.SetStringProperty(task.ids, true);
        string strProcess = "awsDeleteTags";
        string output1 = string.Empty;
        List<string> ids = new List<string>();
        char[] charSeparators = new char[] { ',', ';' };
        string errors = string.Empty;

        Program.logger.WriteInfo("Deleting Tag " + strProcess + "... " + task.key + " from " + task.ids + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.ids))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: ids in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.key))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: key in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // This split has no try block, unlike awscreatetags.
        string[] words = task.ids.Split(charSeparators);
        foreach (var line in words)
        {
          ids.Add(line);
        }

        // DeleteTag receives only the ids and the key. No tag value is passed, unlike CreateTag.
        result = EvtenoAWSTools.DeleteTag(ids, task.key, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSDetachTerminate **************
      // ***************************************************
      if (task.command.ToLower() == "awsec2terminateinstance" || task.command.ToLower() == "awsdetachterminate")
      {
        // This test starts a new if chain rather than continuing the else-if chain above, so it is
        // evaluated for every command; the awscopysnapshot and awscreatesnapshot branches below
        // hang off it.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        task.instanceIds = RemoteTools.SetStringProperty(task.instanceIds, true);
        // Both command names log and fail under the single name awsEC2TerminateInstance.
        string strProcess = "awsEC2TerminateInstance";
        string output1 = string.Empty;
        List<string> instanceIds = new List<string>();
        char[] charSeparators = new char[] { ',', ';' };
        string errors = string.Empty;

        Program.logger.WriteInfo("Terminating instances " + strProcess + "... " + task.instanceIds + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.instanceIds))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: instanceIds in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // Every id in the list is terminated in one call. Empty entries from doubled separators go
        // through unchanged.
        string[] words = task.instanceIds.Split(charSeparators);
        foreach (var line in words)
        {
          instanceIds.Add(line);
        }

        // TerminateInstances gets the list exactly as split and takes no action argument, unlike
        // ShutdownHelper in awspower.
        result = EvtenoAWSTools.TerminateInstances(instanceIds, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSCopySnapshot *****************
      // ***************************************************
      else if (task.command.ToLower() == "awscopysnapshot")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // snapshotId and both regions are required; the checks below run in the order id, source
        // region, destination region.
        task.snapshotId = RemoteTools.SetStringProperty(task.snapshotId, true);
        task.snapshotDescription = RemoteTools.SetStringProperty(task.snapshotDescription, true);
        // Both regions are mandatory below; snapshotDescription may be empty.
        task.snapshotSourceRegion = RemoteTools.SetStringProperty(task.snapshotSourceRegion, true);
        task.snapshotDestinationRegion = RemoteTools.SetStringProperty(task.snapshotDestinationRegion, true);
        string strProcess = "awsCopySnapshot";
        string output1 = string.Empty;
        string errors = string.Empty;

        // The log line names the snapshot and both regions before any of them has been validated,
        // so blanks can appear in it.
        Program.logger.WriteInfo("Copying SnapShot " + strProcess + "... " + task.snapshotId + " from source " + task.snapshotSourceRegion + " to destination " + task.snapshotDestinationRegion + " " + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.snapshotId))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: snapshotId in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.snapshotSourceRegion))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: snapshotSourceRegion in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.snapshotDestinationRegion))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: snapshotDestinationRegion in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // Argument order is snapshot id, description, source region, destination region.
        result = EvtenoAWSTools.CopySnapshot(task.snapshotId, task.snapshotDescription, task.snapshotSourceRegion, task.snapshotDestinationRegion, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSCreateSnapShot ***************
      // ***************************************************
      else if (task.command.ToLower() == "awscreatesnapshot")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // volumeId is the required input; snapshotDescription is passed through SetStringProperty
        // too but may stay empty.
        task.volumeId = RemoteTools.SetStringProperty(task.volumeId, true);
        task.snapshotDescription = RemoteTools.SetStringProperty(task.snapshotDescription, true);
        string strProcess = "awsCreateSnapshot";
        string output1 = string.Empty;
        string errors = string.Empty;

        // Only the volume is required; the snapshot description may be empty.
        Program.logger.WriteInfo("Creating SnapShot " + strProcess + "... " + task.volumeId + System.Environment.NewLine);

        if (string.IsNullOrEmpty(task.volumeId))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: volumeId in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // CreateSnapshot receives the volume id and the possibly empty description.
        result = EvtenoAWSTools.CreateSnapshot(task.volumeId, task.snapshotDescription, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSDeleteSnapshots **************
      // ***************************************************
      if (task.command.ToLower() == "awsdeletesnapshots")
      {
        // The awsdeletesnapshots test is a separate if as well, and so are the two cleanup tests
        // after it, so each is tested even after an earlier chain has matched.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // snapshotIds is required; deleteVolume and dryRun are optional flags that stay false
        // unless isBool accepts their text.
        task.snapshotIds = RemoteTools.SetStringProperty(task.snapshotIds, true);
        task.deleteVolume = RemoteTools.SetStringProperty(task.deleteVolume, true);
        task.dryRun = RemoteTools.SetStringProperty(task.dryRun, true);
        string strProcess = "awsDeleteSnapshots";
        string output1 = string.Empty;
        List<string> snapshotIds = new List<string>();
        char[] charSeparators = new char[] { ',', ';' };
        bool bdeleteVolume = false;
        bool bdryRun = false;
        string errors = string.Empty;

        if (Tools.Misc.isBool(task.deleteVolume))
        {
          bdeleteVolume = System.Convert.ToBoolean(task.deleteVolume);
        }
        if (Tools.Misc.isBool(task.dryRun))
        {
          bdryRun = System.Convert.ToBoolean(task.dryRun);
        }

        // The message mentions the volume only when deleteVolume parsed to true.
        if (bdeleteVolume)
        {
          Program.logger.WriteInfo("Deleting SnapShot " + strProcess + "... " + task.snapshotIds + " and its Volume " + System.Environment.NewLine);
        }
        else
        {
          Program.logger.WriteInfo("Deleting SnapShot " + strProcess + "... " + task.snapshotIds + System.Environment.NewLine);
        }

        if (String.IsNullOrEmpty(task.snapshotIds))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: snapshotIds in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // No try block wraps this split; it works on text already checked to be non-empty. For
        // example, "snap-1;snap-2" gives two ids.
        string[] words = task.snapshotIds.Split(charSeparators);
        foreach (var line in words)
        {
          snapshotIds.Add(line);
        }

        // The third argument is passed as a fixed false here, as it is in awsdeletevolume.
        result = EvtenoAWSTools.DeleteSnapshots(snapshotIds, bdeleteVolume, false, bdryRun, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        // Printed only after DeleteSnapshots returned true, including a run with dryRun set.
        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSCleanUpSnapShots *************
      // ***************************************************
      if (task.command.ToLower() == "awscleanupsnapshots")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // ownerIds may hold several ids separated by ',' or ';'; they are cleaned further below
        // before the helper call.
        task.ownerIds = RemoteTools.SetStringProperty(task.ownerIds, true);
        task.daysToKeep = RemoteTools.SetStringProperty(task.daysToKeep, true);
        task.dryRun = RemoteTools.SetStringProperty(task.dryRun, true);
        task.amiConnectedEnabled = RemoteTools.SetStringProperty(task.amiConnectedEnabled, true);
        task.deleteVolume = RemoteTools.SetStringProperty(task.deleteVolume, true);
        string strProcess = "awsCleanUpSnapshots";
        string output1 = string.Empty;
        List<string> ownerIds = new List<string>();
        char[] charSeparators = new char[] { ',', ';' };
        // daysToKeep stays 0 when the text is not numeric. The emptiness check further down looks
        // only at the text, so a non-numeric value passes and runs with 0.
        int daysToKeep = 0;
        bool bamiConnectedEnabled = false;
        bool bdryRun = false;
        bool bdeleteVolume = false;
        string errors = string.Empty;

        // Each flag is parsed only when non-empty and accepted by isBool. Any other text leaves it
        // false, so the cleanup then runs with dryRun off.
        if (!String.IsNullOrEmpty(task.deleteVolume))
        {
          if (Tools.Misc.isBool(task.deleteVolume))
          {
            bdeleteVolume = System.Convert.ToBoolean(task.deleteVolume);
          }
        }

        if (!String.IsNullOrEmpty(task.dryRun))
        {
          if (Tools.Misc.isBool(task.dryRun))
          {
            bdryRun = System.Convert.ToBoolean(task.dryRun);
          }
        }

        if (!String.IsNullOrEmpty(task.amiConnectedEnabled))
        {
          if (Tools.Misc.isBool(task.amiConnectedEnabled))
          {
            bamiConnectedEnabled = System.Convert.ToBoolean(task.amiConnectedEnabled);
          }
        }

        // isNumber guards the conversion. A value that is numeric but too large for Int32 would
        // still throw inside Convert.ToInt32.
        if (!String.IsNullOrEmpty(task.daysToKeep))
        {
          if (Tools.Misc.isNumber(task.daysToKeep))
          {
            // For example, "30" sets daysToKeep to 30.
            daysToKeep = System.Convert.ToInt32(task.daysToKeep);
          }
        }

        if (!String.IsNullOrEmpty(task.ownerIds))
        {
          // The log shows the raw daysToKeep text, not the parsed number, so a value that failed
          // to parse still appears as typed.
          Program.logger.WriteInfo("Deleting SnapShot " + strProcess + "... from OwnerIds " + task.ownerIds + " , " + task.daysToKeep + " Days to Keep and ConnectedAMI = " + bamiConnectedEnabled + System.Environment.NewLine);
        }
        else
        {
          Program.logger.WriteInfo("Deleting SnapShot " + strProcess + "... " + task.daysToKeep + " Days to Keep and ConnectedAMI = " + bamiConnectedEnabled + System.Environment.NewLine);
        }

        // daysToKeep is the only mandatory field. ownerIds, dryRun and the other flags fall back
        // to empty or false.
        if (String.IsNullOrEmpty(task.daysToKeep))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: daysToKeep in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // This SUCCESS is printed after the single check and before the cleanup itself has run.
        Program.logger.WriteLineGreen("SUCCESS", false);
        // The dry-run notice is written before any cleanup, so the log shows the mode first.
        if (bdryRun) { Program.logger.WriteLineInfoBold("Deleting AMI-Connected SnapShots is disabled (dry run)"); }

        // An empty or absent ownerIds splits into a single empty entry, so the helper receives a list
        // of one "".
        string[] words = (task.ownerIds ?? string.Empty).Split(charSeparators);
        // arg is reassigned for each entry; its value after the loop is not used.
        string arg = string.Empty;
        foreach (var cmd in words)
        {
          // Each owner id is trimmed and stripped of '-', '.' and '/'. For example, "
          // 1234-5678-9012 " becomes "123456789012".
          arg = cmd.Trim().Replace("-", "").Replace(".", "").Replace("/", "");
          // Cleaned ids keep their order, and an entry that becomes empty after cleaning is still
          // added.
          ownerIds.Add(arg);
        }

        // The parsed int is passed here, not the daysToKeep text that was checked for emptiness.
        result = EvtenoAWSTools.CleanUpSnapshots(ownerIds, daysToKeep, bamiConnectedEnabled, bdeleteVolume, bdryRun, ref errors);
        if (!result)
        {
          // Failures whose text contains "warning" are logged and then treated as success. Any
          // other failure text ends the task.
          if (errors.ToLower().Contains("warning")) { Program.logger.WriteLineWarning(errors); }
          else
          {
            // This error path writes no red ERROR marker first, unlike most AWS branches.
            Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
            success = false;
            return success;
          }
        }
        // Printed both on plain success and after a failure that was downgraded to a warning.
        Program.logger.WriteLineSuccess("Executing " + strProcess + " finished... successful!" + System.Environment.NewLine);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSCleanUpVolumes ***************
      // ***************************************************
      if (task.command.ToLower() == "awscleanupvolumes")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // daysToKeep, dryRun and deleteSnapshot are the only inputs; there is no owner filter in
        // the volume cleanup.
        task.daysToKeep = RemoteTools.SetStringProperty(task.daysToKeep, true);
        task.dryRun = RemoteTools.SetStringProperty(task.dryRun, true);
        task.deleteSnapshot = RemoteTools.SetStringProperty(task.deleteSnapshot, true);
        string strProcess = "awsCleanUpVolumes";
        int daysToKeep = 0;
        bool bdeleteSnapshot = false;
        bool bdryRun = false;
        string errors = string.Empty;

        if (!string.IsNullOrEmpty(task.deleteSnapshot))
        {
          if (Tools.Misc.isBool(task.deleteSnapshot))
          {
            bdeleteSnapshot = System.Convert.ToBoolean(task.deleteSnapshot);
          }
        }

        if (!string.IsNullOrEmpty(task.dryRun))
        {
          if (Tools.Misc.isBool(task.dryRun))
          {
            bdryRun = System.Convert.ToBoolean(task.dryRun);
          }
        }

        if (!string.IsNullOrEmpty(task.daysToKeep))
        {
          if (Tools.Misc.isNumber(task.daysToKeep))
          {
            // For example, "14" sets daysToKeep to 14.
            daysToKeep = System.Convert.ToInt32(task.daysToKeep);
          }
        }

        // As in the snapshot cleanup, the log shows the text while the helper receives the parsed
        // number.
        Program.logger.WriteInfo("Deleting Volumes " + strProcess + "... " + task.daysToKeep + " Days to Keep Snapshots" + System.Environment.NewLine);

        // daysToKeep is mandatory; a non-numeric value still passes this check and runs with 0.
        if (String.IsNullOrEmpty(task.daysToKeep))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: daysToKeep in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // This SUCCESS covers the single parameter check and comes before CleanUpVolumes runs.
        Program.logger.WriteLineGreen("SUCCESS", false);
        if (bdryRun) { Program.logger.WriteLineInfoBold("Deleting Volumes is disabled (dry run)"); }

        result = EvtenoAWSTools.CleanUpVolumes(daysToKeep, bdeleteSnapshot, bdryRun, ref errors);
        if (!result)
        {
          // As in awscleanupsnapshots, a failure with warning text is downgraded and execution
          // carries on.
          if (errors.ToLower().Contains("warning")) { Program.logger.WriteLineWarning(errors); }
          else
          {
            Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
            success = false;
            return success;
          }
        }
        Program.logger.WriteLineSuccess("Executing " + strProcess + " finished... successful!" + System.Environment.NewLine);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSEC2DeleteVolume **************
      // ***************************************************
      else if (task.command.ToLower() == "awsdeletevolume")
      {
        // This else-if continues the chain begun by the awscleanupvolumes test, so it is tried
        // only when that test fails; the revert, S3 and first database branches belong to the same
        // chain.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        task.volumeId = RemoteTools.SetStringProperty(task.volumeId, true);
        task.deleteSnapshot = RemoteTools.SetStringProperty(task.deleteSnapshot, true);
        task.dryRun = RemoteTools.SetStringProperty(task.dryRun, true);
        string strProcess = "awsDeleteVolume";
        string output1 = string.Empty;
        bool bdeleteSnapshot = false;
        bool bdryRun = false;
        string errors = string.Empty;

        if (Tools.Misc.isBool(task.deleteSnapshot))
        {
          bdeleteSnapshot = System.Convert.ToBoolean(task.deleteSnapshot);
        }
        if (Tools.Misc.isBool(task.dryRun))
        {
          bdryRun = System.Convert.ToBoolean(task.dryRun);
        }

        // deleteSnapshot only changes the wording of the progress line here; the parsed flag is
        // also passed to DeleteVolume below.
        if (bdeleteSnapshot)
        {
          Program.logger.WriteInfo("Deleting Volume and his SnapShot " + strProcess + "... " + task.volumeId + System.Environment.NewLine);
        }
        else
        {
          Program.logger.WriteInfo("Deleting Volume " + strProcess + "... " + task.volumeId + System.Environment.NewLine);
        }

        // volumeId is the single required value of this command.
        if (String.IsNullOrEmpty(task.volumeId))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: volumeId in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // The third argument is passed as a fixed false. dryRun is forwarded, so a dry run still
        // reports SUCCESS.
        result = EvtenoAWSTools.DeleteVolume(task.volumeId, bdeleteSnapshot, false, bdryRun, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSRevertSnapShot ***************
      // ***************************************************
      else if (task.command.ToLower() == "awsrevertsnapshot")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Both ids are required and are passed to RevertSnapshot in the order instance, then
        // snapshot.
        task.instanceId = RemoteTools.SetStringProperty(task.instanceId, true);
        task.snapshotId = RemoteTools.SetStringProperty(task.snapshotId, true);
        task.dryRun = RemoteTools.SetStringProperty(task.dryRun, true);
        string strProcess = "awsRevertSnapshot";
        string output1 = string.Empty;
        bool bdeleteSnapshot = false;
        bool bdryRun = false;
        string errors = string.Empty;

        // deleteSnapshot is read without being resolved, and the value is never passed on; only
        // instanceId and snapshotId reach the revert call.
        if (Tools.Misc.isBool(task.deleteSnapshot))
        {
          bdeleteSnapshot = System.Convert.ToBoolean(task.deleteSnapshot);
        }
        if (Tools.Misc.isBool(task.dryRun))
        {
          bdryRun = System.Convert.ToBoolean(task.dryRun);
        }

        Program.logger.WriteInfo("Reverting Volume to a SnapShot " + strProcess + "... from snaphsotId " + task.snapshotId + " to Instance " + task.instanceId + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.instanceId))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: instanceId in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.snapshotId))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: snapshotId in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // SUCCESS here confirms only the parameter checks. The outcome of the revert itself is
        // reported after the call.
        Program.logger.WriteLineGreen("SUCCESS", false);
        result = EvtenoAWSTools.RevertSnapshot(task.instanceId, task.snapshotId, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        // WriteLineSuccess here reports the revert itself, after the earlier green SUCCESS for the
        // checks.
        Program.logger.WriteLineSuccess("Executing " + strProcess + " finished... successful!" + System.Environment.NewLine);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3CreateBucket ***************
      // ***************************************************
      else if (task.command.ToLower() == "awss3createbucket")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // bucketName goes through SetStringProperty with true and is the only input of this
        // command.
        task.bucketName = RemoteTools.SetStringProperty(task.bucketName, true);
        string strProcess = "awsS3CreateBucket";
        string output1 = string.Empty;
        string errors = string.Empty;

        Program.logger.WriteInfo("Creating Bucket " + strProcess + "... " + task.bucketName + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.bucketName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: bucketName in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        // CreateS3Bucket reports through its bool and the errors text, like the other S3 helpers.
        result = EvtenoAWSTools.CreateS3Bucket(task.bucketName, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3DeleteBucket ***************
      // ***************************************************
      else if (task.command.ToLower() == "awss3deletebucket")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Deleting a bucket needs only its name; no recursive or force option is read here.
        task.bucketName = RemoteTools.SetStringProperty(task.bucketName, true);
        string strProcess = "awsS3DeleteBucket";
        string output1 = string.Empty;
        string errors = string.Empty;

        Program.logger.WriteInfo("Deleting Bucket " + strProcess + "... " + task.bucketName + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.bucketName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: bucketName in task " + strProcess + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        result = EvtenoAWSTools.DeleteS3Bucket(task.bucketName, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing " + strProcess + System.Environment.NewLine + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3UploadFile *****************
      // ***************************************************
      else if (task.command.ToLower() == "awss3uploadfile")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // All three names go through SetStringProperty with true; targetFileName may stay empty.
        task.bucketName = RemoteTools.SetStringProperty(task.bucketName, true);
        task.sourceFileName = RemoteTools.SetStringProperty(task.sourceFileName, true);
        task.targetFileName = RemoteTools.SetStringProperty(task.targetFileName, true);
        string output1 = string.Empty;
        string errors = string.Empty;

        // With no target name the log leaves out the rename part; the helper receives the empty
        // target.
        if (!String.IsNullOrEmpty(task.targetFileName))
        {
          Program.logger.WriteInfo("Uploading File... " + task.sourceFileName + " to " + task.targetFileName + " into Bucket " + task.bucketName + System.Environment.NewLine);
        }
        else
        {
          Program.logger.WriteInfo("Uploading File... " + task.sourceFileName + " into Bucket " + task.bucketName + System.Environment.NewLine);
        }

        // sourceFileName is checked before bucketName, so with both empty only the source error is
        // printed.
        if (String.IsNullOrEmpty(task.sourceFileName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: sourceFileName in task awsS3UploadFile", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.bucketName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: bucketName in task awsS3UploadFile", 1);
          success = false;
          return success;
        }

        // Argument order is source, bucket, target; an empty target is passed unchanged.
        result = EvtenoAWSTools.UploadFileToS3Bucket(task.sourceFileName, task.bucketName, task.targetFileName, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing awsS3UploadFile... " + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3DownloadFile ***************
      // ***************************************************
      else if (task.command.ToLower() == "awss3downloadfile")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        task.bucketName = RemoteTools.SetStringProperty(task.bucketName, true);
        task.sourceFileName = RemoteTools.SetStringProperty(task.sourceFileName, true);
        task.targetFileName = RemoteTools.SetStringProperty(task.targetFileName, true);
        string output1 = string.Empty;
        string errors = string.Empty;

        // With no target name the file is downloaded under the same name as the source key.
        if (String.IsNullOrEmpty(task.targetFileName))
        {
          // The default is applied before the checks, so when sourceFileName is also empty the
          // target stays empty and the source check below fails.
          task.targetFileName = task.sourceFileName;
        }

        Program.logger.WriteInfo("Downloading File... " + task.sourceFileName + " from Bucket " + task.bucketName + " into " + task.targetFileName + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.sourceFileName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: sourceFileName in task awsS3DownloadFile", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.bucketName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: bucketName in task awsS3DownloadFile", 1);
          success = false;
          return success;
        }

        // Unlike the upload call, the target comes before the bucket here.
        result = EvtenoAWSTools.DownloadFileToS3Bucket(task.sourceFileName, task.targetFileName, task.bucketName, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          // The separator here is " / ", while the other S3 errors use "... "; only the message
          // text differs.
          Program.logger.WriteLineError("Error executing awsS3DownloadFile / " + errors, 1);
          success = false;
          return success;
        }


        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3DeleteFile *****************
      // ***************************************************
      else if (task.command.ToLower() == "awss3deletefile")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        task.bucketName = RemoteTools.SetStringProperty(task.bucketName, true);
        task.fileName = RemoteTools.SetStringProperty(task.fileName, true);
        string output1 = string.Empty;
        string errors = string.Empty;

        // The log line names the key and the bucket before either is validated.
        Program.logger.WriteInfo("Deleting File... " + task.fileName + " from Bucket " + task.bucketName + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.fileName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: fileName in task awsS3DeleteFile", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.bucketName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: bucketName in task awsS3DeleteFile", 1);
          success = false;
          return success;
        }

        // DeleteFileFromS3Bucket takes the key first and the bucket second.
        result = EvtenoAWSTools.DeleteFileFromS3Bucket(task.fileName, task.bucketName, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing awsS3DeleteFile... " + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3UploadDirectory ************
      // ***************************************************
      else if (task.command.ToLower() == "awss3uploaddirectory")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        task.bucketName = RemoteTools.SetStringProperty(task.bucketName, true);
        task.directoryName = RemoteTools.SetStringProperty(task.directoryName, true);
        task.allDirectories = RemoteTools.SetStringProperty(task.allDirectories, true);
        task.searchPattern = RemoteTools.SetStringProperty(task.searchPattern, true);
        string errors = string.Empty;
        bool ballDirectories = false;
        string onlyFiles = string.Empty;

        // allDirectories picks between the two progress lines and is passed on as the parsed
        // ballDirectories flag.
        if (Tools.Misc.isBool(task.allDirectories))
        {
          ballDirectories = System.Convert.ToBoolean(task.allDirectories);
        }
        // searchPattern only narrows the upload and changes the log text; an empty pattern is
        // passed on as is.
        if (!String.IsNullOrEmpty(task.searchPattern))
        {
          // For example, searchPattern "*.log" yields the suffix " (Only *.log)".
          onlyFiles = " (Only " + task.searchPattern + ")";
        }

        if (ballDirectories)
        {
          Program.logger.WriteInfo("Uploading Directory and Subdirectories... " + task.directoryName + " into Bucket " + task.bucketName + onlyFiles + System.Environment.NewLine);
        }
        else
        {
          Program.logger.WriteInfo("Uploading Directory... " + task.directoryName + " into Bucket " + task.bucketName + onlyFiles + System.Environment.NewLine);
        }

        if (String.IsNullOrEmpty(task.directoryName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: directoryName in task awsS3UploadDirectory", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.bucketName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: bucketName in task awsS3UploadDirectory", 1);
          success = false;
          return success;
        }

        // The pattern is passed even when empty; only the log suffix depends on whether it is set.
        result = EvtenoAWSTools.UploadDirectoryToS3Bucket(task.directoryName, task.bucketName, task.searchPattern, ballDirectories, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing awsS3UploadDirectory... " + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3DownloadDirectory **********
      // ***************************************************
      else if (task.command.ToLower() == "awss3downloaddirectory")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        task.bucketName = RemoteTools.SetStringProperty(task.bucketName, true);
        task.sourceDirectoryName = RemoteTools.SetStringProperty(task.sourceDirectoryName, true);
        task.targetDirectoryName = RemoteTools.SetStringProperty(task.targetDirectoryName, true);
        string output1 = string.Empty;
        string errors = string.Empty;

        // All three names are mandatory for the directory download, move and move-to-local
        // commands.
        Program.logger.WriteInfo("Downloading Directory into " + task.targetDirectoryName + " from Directory " + task.sourceDirectoryName + " of Bucket " + task.bucketName + System.Environment.NewLine);

        // Checks run source, target, bucket, and the first empty one ends the task.
        if (String.IsNullOrEmpty(task.sourceDirectoryName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: sourceDirectoryName in task awsS3DownloadDirectory", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.targetDirectoryName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: targetDirectoryName in task awsS3DownloadDirectory", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.bucketName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: bucketName in task awsS3DownloadDirectory", 1);
          success = false;
          return success;
        }

        // Source, target and then bucket, the same order used by both move helpers below.
        result = EvtenoAWSTools.DownloadDirectoryFromS3Bucket(task.sourceDirectoryName, task.targetDirectoryName, task.bucketName, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing awsS3DownloadDirectory... " + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3MoveDirectory **************
      // ***************************************************
      else if (task.command.ToLower() == "awss3movedirectory")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        task.bucketName = RemoteTools.SetStringProperty(task.bucketName, true);
        task.sourceDirectoryName = RemoteTools.SetStringProperty(task.sourceDirectoryName, true);
        task.targetDirectoryName = RemoteTools.SetStringProperty(task.targetDirectoryName, true);
        string output1 = string.Empty;
        string errors = string.Empty;

        // The log describes a move to another folder within the same bucket; the helper receives
        // source, target and bucket in that order.
        Program.logger.WriteInfo("Moving Directory... " + task.sourceDirectoryName + " to Folder " + task.targetDirectoryName + " in Bucket " + task.bucketName + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.sourceDirectoryName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: sourceDirectoryName in task awsS3MoveDirectory", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.targetDirectoryName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: targetDirectoryName in task awsS3MoveDirectory", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.bucketName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: bucketName in task awsS3MoveDirectory", 1);
          success = false;
          return success;
        }

        // MoveDirectoryToS3Bucket reports through its bool and the errors text.
        result = EvtenoAWSTools.MoveDirectoryToS3Bucket(task.sourceDirectoryName, task.targetDirectoryName, task.bucketName, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing awsS3MoveDirectory... " + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3MoveS3DirectoryToLocal *****
      // ***************************************************
      else if (task.command.ToLower() == "awss3movedirectorytolocal")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        task.bucketName = RemoteTools.SetStringProperty(task.bucketName, true);
        task.sourceDirectoryName = RemoteTools.SetStringProperty(task.sourceDirectoryName, true);
        task.targetDirectoryName = RemoteTools.SetStringProperty(task.targetDirectoryName, true);
        string output1 = string.Empty;
        string errors = string.Empty;

        // The log names a local target folder; the helper receives the same three values in the
        // same order as the move inside the bucket.
        Program.logger.WriteInfo("Moving S3 Bucket Directory... " + task.sourceDirectoryName + " in Bucket " + task.bucketName + " to Local Folder " + task.targetDirectoryName + System.Environment.NewLine);

        if (String.IsNullOrEmpty(task.sourceDirectoryName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: sourceDirectoryName in task awsS3MoveDirectoryToLocal", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.targetDirectoryName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: targetDirectoryName in task awsS3MoveDirectoryToLocal", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.bucketName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: bucketName in task awsS3MoveDirectoryToLocal", 1);
          success = false;
          return success;
        }

        // MoveS3BucketDirectoryToLocal reports through its bool and errors, like the other S3
        // helpers.
        result = EvtenoAWSTools.MoveS3BucketDirectoryToLocal(task.sourceDirectoryName, task.targetDirectoryName, task.bucketName, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing awsS3MoveDirectoryToLocal... " + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AWSS3DeleteDirectory ************
      // ***************************************************
      else if (task.command.ToLower() == "awss3deletedirectory")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        task.bucketName = RemoteTools.SetStringProperty(task.bucketName, true);
        task.directoryName = RemoteTools.SetStringProperty(task.directoryName, true);
        // recursive is passed through SetStringProperty and stored back on the task, then parsed
        // into the local of the same name.
        task.recursive = RemoteTools.SetStringProperty(task.recursive, true);
        string output1 = string.Empty;
        bool recursive = false;
        string errors = string.Empty;

        // A recursive value that is not boolean leaves recursive off, so only the named directory
        // is targeted.
        if (Tools.Misc.isBool(task.recursive))
        {
          recursive = System.Convert.ToBoolean(task.recursive);
        }

        if (recursive)
        {
          Program.logger.WriteInfo("Deleting Directory recursively... " + task.directoryName + " from Bucket " + task.bucketName + System.Environment.NewLine);
        }
        else
        {
          Program.logger.WriteInfo("Deleting Directory... " + task.directoryName + " from Bucket " + task.bucketName + System.Environment.NewLine);
        }

        if (String.IsNullOrEmpty(task.directoryName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: directoryName in task awsS3DeleteDirectory", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.bucketName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter: bucketName in task awsS3DeleteDirectory", 1);
          success = false;
          return success;
        }

        // The parsed recursive flag, not the text, goes to DeleteDirectoryS3Bucket.
        result = EvtenoAWSTools.DeleteDirectoryS3Bucket(task.directoryName, task.bucketName, recursive, ref errors);
        if (!result)
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Error executing awsS3DeleteDirectory... " + errors, 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        Program.ignoreExitOnError = false;
      }

      #endregion

      #region Database

      // ***************************************************
      // ***************** Query ***************************
      // ***************************************************
      else if (task.command.ToLower() == "query")
      {

        // Database fields are resolved into locals and the task keeps its raw values. The sqlQuery
        // check further down reads the task field, not the resolved local.
        string dbType = RemoteTools.SetStringProperty(task.dbType);
        string dbServer = RemoteTools.SetStringProperty(task.dbServer);
        // dbPort and dbSid are not checked; empty values go straight into
        // GenerateConnectionString.
        string dbPort = RemoteTools.SetStringProperty(task.dbPort);
        string dbSid = RemoteTools.SetStringProperty(task.dbSid);
        string dbUserName = RemoteTools.SetStringProperty(task.dbUserName);
        string dbPassword = RemoteTools.SetStringProperty(task.dbPassword);
        string sqlQuery = RemoteTools.SetStringProperty(task.sqlQuery);
        // Holds the relative name of the provider assembly that must sit beside the executable.
        string sSqlQueryTask = string.Empty;
        string returnValue = string.Empty;
        string errors = string.Empty;

        // The database branches do not touch Program.ignoreExitOnError; they keep the false value
        // set at the top.
        Program.logger.WriteInfo("Querying Database Server..." + System.Environment.NewLine);

        // dbType is checked for emptiness first so that the ToLower calls below never run on null.
        if (String.IsNullOrEmpty(dbType))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:query->dbType", 1);
          success = false;
          return success;
        }
        // Only mssql, mysql and oracle are accepted, compared case-insensitively.
        if (dbType.ToLower() != "mssql" && dbType.ToLower() != "mysql" && dbType.ToLower() != "oracle")
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:query->dbType , available choices are: MsSql, MySql, Oracle", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(dbServer))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:query->dbServer", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(dbUserName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:query->dbUserName", 1);
          success = false;
          return success;
        }
        // dbPassword is read from the task after the DecryptPassword call at the top, which runs
        // when Program.encryptPasswords is set.
        if (String.IsNullOrEmpty(dbPassword))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:query->dbPassword", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(task.sqlQuery))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:query->sqlQuery", 1);
          success = false;
          return success;
        }

        // This SUCCESS covers parameter validation. Each database section then reports its own
        // connect and query steps.
        Program.logger.WriteLineGreen("SUCCESS", false);

        // The three database sections are separate ifs, but dbType was limited above to one of the
        // three names, so exactly one of them runs.
        if (dbType.ToLower() == "mssql")
        {
          Program.logger.WriteInfo("Connecting to... Database " + dbServer + System.Environment.NewLine);
          // Each section builds its connection string from the same six values and differs only in
          // the type name passed first.
          Database.MsSql obj = new Database.MsSql(Database.Settings.GenerateConnectionString("mssql", dbServer, dbPort, dbSid, dbUserName, dbPassword));
          errors = "";
          // Connect returns error text; an empty string means connected.
          errors = obj.Connect();
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          Program.logger.WriteLineGreen("SUCCESS", false);
          // The query text is logged in full before it is sent.
          Program.logger.WriteLineInfo("Sending Query " + sqlQuery + "..." + System.Environment.NewLine);
          Program.logger.WriteInfo("Sending Query to... Database " + dbServer + System.Environment.NewLine);

          errors = "";
          // Query results are written into the method-wide output through ref. Like Connect,
          // SendQuery returns error text.
          errors = obj.SendQuery(sqlQuery, ref output);
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }
          Program.logger.WriteLineGreen("SUCCESS", false);
          // The result is shown dim only when the query returned text.
          if (!String.IsNullOrEmpty(output)) { Program.logger.WriteLineDim(output); }

          // Disconnect is reached only on the success path. An early return leaves the connection
          // to obj's own handling.
          obj.Disconnect();
        }

        if (dbType.ToLower() == "mysql")
        {
          Program.logger.WriteInfo("Connecting to... Database " + dbServer + System.Environment.NewLine);
          // MySQL needs MySql.Data.dll beside the executable. The check runs before the provider
          // type is constructed.
          sSqlQueryTask = @"\MySql.Data.dll";
          // For example, an exe path of C:\Tool gives C:\Tool\MySql.Data.dll.
          if (!System.IO.File.Exists(Program.currentExePath + sSqlQueryTask))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError("Required " + sSqlQueryTask + " file not found!" + System.Environment.NewLine +
                                          "Put the file into " + Program.currentExePath + "." + System.Environment.NewLine +
                                          "Download the package from: " + Tools.Methods.websiteAddons, 1);
            success = false;
            return success;
          }

          // The MySql object is created only after the DLL check, so a missing file ends the task
          // before construction.
          Database.MySql obj = new Database.MySql(Database.Settings.GenerateConnectionString("mysql", dbServer, dbPort, dbSid, dbUserName, dbPassword));
          errors = "";
          errors = obj.Connect();
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          Program.logger.WriteLineGreen("SUCCESS", false);
          Program.logger.WriteLineInfo("Sending Query " + sqlQuery + "..." + System.Environment.NewLine);
          Program.logger.WriteInfo("Sending Query to... Database " + dbServer + System.Environment.NewLine);

          errors = "";
          errors = obj.SendQuery(sqlQuery, ref output);
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          Program.logger.WriteLineGreen("SUCCESS", false);
          if (!String.IsNullOrEmpty(output)) { Program.logger.WriteLineDim(output); }
          obj.Disconnect();
        }

        if (dbType.ToLower() == "oracle")
        {
          Program.logger.WriteInfo("Connecting to... Database " + dbServer + System.Environment.NewLine);
          // Oracle needs Oracle.ManagedDataAccess.dll beside the executable.
          sSqlQueryTask = @"\Oracle.ManagedDataAccess.dll";
          // For example, an exe path of C:\Tool gives C:\Tool\Oracle.ManagedDataAccess.dll.
          if (!System.IO.File.Exists(Program.currentExePath + sSqlQueryTask))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError("Required dependency file: " + sSqlQueryTask + " not found!" + System.Environment.NewLine +
                                          "Put the file into " + Program.currentExePath + "." + System.Environment.NewLine +
                                          "Download the package from: " + Tools.Methods.websiteAddons, 1);
            success = false;
            return success;
          }

          // Like the other two providers, Oracle connects with a string built from the shared six
          // values.
          Database.Oracle obj = new Database.Oracle(Database.Settings.GenerateConnectionString("oracle", dbServer, dbPort, dbSid, dbUserName, dbPassword));
          errors = "";
          errors = obj.Connect();
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          Program.logger.WriteLineGreen("SUCCESS", false);
          Program.logger.WriteLineInfo("Sending Query " + sqlQuery + "..." + System.Environment.NewLine);
          Program.logger.WriteInfo("Sending Query to... Database " + dbServer + System.Environment.NewLine);

          errors = "";
          errors = obj.SendQuery(sqlQuery, ref output);
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          Program.logger.WriteLineGreen("SUCCESS", false);
          if (!String.IsNullOrEmpty(output)) { Program.logger.WriteLineDim(output); }
          // As in the other sections, Disconnect is reached only after a successful query.
          obj.Disconnect();
        }
      }

      // ***************************************************
      // ***************** DropDatabases *******************
      // ***************************************************
      else if (task.command.ToLower() == "dropdatabases")
      {
        string dbType = RemoteTools.SetStringProperty(task.dbType);
        string dbServer = RemoteTools.SetStringProperty(task.dbServer);
        string dbPort = RemoteTools.SetStringProperty(task.dbPort);
        string dbSid = RemoteTools.SetStringProperty(task.dbSid);
        string dbUserName = RemoteTools.SetStringProperty(task.dbUserName);
        string dbPassword = RemoteTools.SetStringProperty(task.dbPassword);
        string dbPrefix = RemoteTools.SetStringProperty(task.dbPrefix);
        string dbExclude = RemoteTools.SetStringProperty(task.dbExclude);
        string dbforceKill = RemoteTools.SetStringProperty(task.dbForceKill);
        string dbDaysToKeep = RemoteTools.SetStringProperty(task.dbDaysToKeep);
        // retries is read from task.retries, a field also used by ping and the exists checks.
        string dbRetries = RemoteTools.SetStringProperty(task.retries);
        string condition = string.Empty;
        string sSqlQueryTask = string.Empty;
        bool forceKill = false;
        string returnValue = string.Empty;
        string errors = string.Empty;
        // Defaults to 100 when retries is not numeric. Only the Oracle removal uses it.
        int retries = 100;

        // For example, the text "5" sets retries to 5; text that isNumber rejects keeps 100.
        if (Tools.Misc.isNumber(dbRetries))
        {
          // ToInt16 limits the value to 32767; a larger numeric text throws here.
          retries = System.Convert.ToInt16(dbRetries);
        }
        // forceKill follows the same rule: only text that isBool accepts changes the default
        // false.
        if (Tools.Misc.isBool(dbforceKill))
        {
          forceKill = System.Convert.ToBoolean(dbforceKill);
        }

        Program.logger.WriteInfo("Dropping Databases in Database Server..." + System.Environment.NewLine);

        if (String.IsNullOrEmpty(dbType))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:dropdatabases->dbType", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(dbServer))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:dropdatabases->dbServer", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(dbUserName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:dropdatabases->dbUserName", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(dbPassword))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:dropdatabases->dbPassword", 1);
          success = false;
          return success;
        }
        // dbPrefix is mandatory, so removal is always limited to databases carrying that prefix.
        // dbExclude and dbDaysToKeep are optional.
        if (String.IsNullOrEmpty(dbPrefix))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:dropdatabases->dbPrefix", 1);
          success = false;
          return success;
        }

        // This SUCCESS closes the parameter checks before any connection is made.
        Program.logger.WriteLineGreen("SUCCESS", false);

        if (dbType.ToLower() == "mssql")
        {
          Program.logger.WriteInfo("Connecting to... Database " + dbServer + System.Environment.NewLine);
          // Each dropdatabases section creates its own provider object from the same connection
          // values.
          Database.MsSql obj = new Database.MsSql(Database.Settings.GenerateConnectionString("mssql", dbServer, dbPort, dbSid, dbUserName, dbPassword));
          errors = "";
          errors = obj.Connect();
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          // For example, dbDaysToKeep "7" makes condition " 7 day(s).", so the line reads "...
          // with 7 day(s)."; "0" leaves it empty and the line ends in "with".
          Program.logger.WriteLineGreen("SUCCESS", false);
          // An empty value or "0" means no age condition is shown. The raw text is still passed to
          // RemoveDatabases.
          if (!String.IsNullOrEmpty(dbDaysToKeep) && dbDaysToKeep != "0")
          {
            condition = " " + dbDaysToKeep + " day(s).";
          }
          // Always true at this point because dbPrefix was required above; the else branch is not
          // reached.
          if (!String.IsNullOrEmpty(dbPrefix))
          {
            Program.logger.WriteInfo("Connecting to... checking data lifetime " + dbPrefix + " - " + dbServer + " with" + condition + System.Environment.NewLine);
          }
          else
          {
            Program.logger.WriteInfo("Connecting to... checking data lifetime " + dbServer + " with" + condition + System.Environment.NewLine);
          }
          // The server's database list is read and then filtered by prefix, exclusions and age
          // inside RemoveDatabases.
          obj.RemoveDatabases(obj.GetDatabases(), dbPrefix, dbExclude, dbDaysToKeep, forceKill);
          // Disconnect follows RemoveDatabases directly, with no check of its outcome in between.
          obj.Disconnect();
        }

        if (dbType.ToLower() == "mysql")
        {
          Program.logger.WriteInfo("Connecting to... Database " + dbServer + System.Environment.NewLine);
          sSqlQueryTask = @"\MySql.Data.dll";
          if (!System.IO.File.Exists(Program.currentExePath + sSqlQueryTask))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError("Required dependency file: " + sSqlQueryTask + " not found!" + System.Environment.NewLine +
                                          "Put the file into " + Program.currentExePath + "." + System.Environment.NewLine +
                                          "Download the package from: " + Tools.Methods.websiteAddons, 1);
            success = false;
            return success;
          }
          Database.MySql obj = new Database.MySql(Database.Settings.GenerateConnectionString("mysql", dbServer, dbPort, dbSid, dbUserName, dbPassword));
          errors = "";
          errors = obj.Connect();
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          Program.logger.WriteLineGreen("SUCCESS", false);
          if (!String.IsNullOrEmpty(dbDaysToKeep) && dbDaysToKeep != "0")
          {
            condition = " " + dbDaysToKeep + " day(s).";
          }
          if (!String.IsNullOrEmpty(dbPrefix))
          {
            Program.logger.WriteInfo("Connecting to... checking data lifetime " + dbPrefix + " - " + dbServer + " with" + condition + System.Environment.NewLine);
          }
          else
          {
            Program.logger.WriteInfo("Connecting to... checking data lifetime " + dbServer + " with" + condition + System.Environment.NewLine);
          }

          // The MySQL removal takes the same five arguments as the MsSql one, without the retry
          // count.
          obj.RemoveDatabases(obj.GetDatabases(), dbPrefix, dbExclude, dbDaysToKeep, forceKill);
          obj.Disconnect();
        }

        if (dbType.ToLower() == "oracle")
        {
          Program.logger.WriteInfo("Connecting to... Database " + dbServer + System.Environment.NewLine);
          sSqlQueryTask = @"\Oracle.ManagedDataAccess.dll";
          if (!System.IO.File.Exists(Program.currentExePath + sSqlQueryTask))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError("Required dependency file: " + sSqlQueryTask + " not found!" + System.Environment.NewLine +
                                          "Put the file into " + Program.currentExePath + "." + System.Environment.NewLine +
                                          "Download the package from: " + Tools.Methods.websiteAddons, 1);
            success = false;
            return success;
          }
          Database.Oracle obj = new Database.Oracle(Database.Settings.GenerateConnectionString("oracle", dbServer, dbPort, dbSid, dbUserName, dbPassword));
          errors = "";
          errors = obj.Connect();
          // Oracle connects are retried: once after a 5 second pause on OCI_ERROR, then once after
          // 10 seconds on ORA-12516. The second check reads the error left by the first retry, so
          // one call can retry twice.
          if (!String.IsNullOrEmpty(errors) && errors.Contains("OCI_ERROR"))
          {
            Tools.Misc.Pause("5", false);
            errors = "";
            errors = obj.Connect();
          }
          if (!String.IsNullOrEmpty(errors) && errors.Contains("ORA-12516"))
          {
            Tools.Misc.Pause("10", false);
            errors = "";
            errors = obj.Connect();
          }

          // Only the error left by the last connect attempt is reported.
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          Program.logger.WriteLineGreen("SUCCESS", false);
          if (!String.IsNullOrEmpty(dbDaysToKeep) && dbDaysToKeep != "0")
          {
            condition = " " + dbDaysToKeep + " day(s).";
          }
          if (!String.IsNullOrEmpty(dbPrefix))
          {
            Program.logger.WriteInfo("Connecting to... checking data lifetime " + dbPrefix + " - " + dbServer + " with" + condition + System.Environment.NewLine);
          }
          else
          {
            Program.logger.WriteInfo("Connecting to... checking data lifetime " + dbServer + " with" + condition + System.Environment.NewLine);
          }

          // Only the Oracle overload takes the retry count.
          obj.RemoveDatabases(obj.GetDatabases(), dbPrefix, dbExclude, dbDaysToKeep, retries, forceKill);
          obj.Disconnect();
        }
      }

      // ***************************************************
      // ***************** DropTables **********************
      // ***************************************************
      if (task.command.ToLower() == "droptables")
      {
        // Another separate if: droptables starts a new chain that mailnotification, goto, the
        // Nexus and compression branches and setproperty continue.
        string dbType = RemoteTools.SetStringProperty(task.dbType);
        string dbServer = RemoteTools.SetStringProperty(task.dbServer);
        string dbPort = RemoteTools.SetStringProperty(task.dbPort);
        string dbSid = RemoteTools.SetStringProperty(task.dbSid);
        string dbUserName = RemoteTools.SetStringProperty(task.dbUserName);
        string dbPassword = RemoteTools.SetStringProperty(task.dbPassword);
        string dbPrefix = RemoteTools.SetStringProperty(task.dbPrefix);
        string dbName = RemoteTools.SetStringProperty(task.dbName);
        // dbTableExclude is optional and passed as is to RemoveTables.
        string dbTableExclude = RemoteTools.SetStringProperty(task.dbTableExclude);
        string sSqlQueryTask = string.Empty;
        string returnValue = string.Empty;
        string errors = string.Empty;

        // force to override value
        string rdbTablePrefix = RemoteTools.SetStringProperty(task.dbTablePrefix);
        // For example, dbPrefix "app_" with dbTablePrefix "tmp_" becomes "tmp_"; with
        // dbTablePrefix empty, "app_" stays.
        if (!String.IsNullOrEmpty(rdbTablePrefix))
        {
          dbPrefix = rdbTablePrefix;
        }


        Program.logger.WriteInfo("Dropping tables in Database Server..." + System.Environment.NewLine);

        if (String.IsNullOrEmpty(dbType))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:droptables->dbType", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(dbServer))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:droptables->dbServer", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(dbUserName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:droptables->dbUserName", 1);
          success = false;
          return success;
        }
        if (String.IsNullOrEmpty(dbPassword))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:droptables->dbPassword", 1);
          success = false;
          return success;
        }
        // dbName is mandatory because tables are listed from that one database.
        if (String.IsNullOrEmpty(dbName))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:droptables->dbName", 1);
          success = false;
          return success;
        }
        // The prefix check runs after the override, so a value in either dbPrefix or dbTablePrefix
        // satisfies it.
        if (String.IsNullOrEmpty(dbPrefix))
        {
          Program.logger.WriteLineRed("ERROR", false);
          Program.logger.WriteLineError("Invalid parameter:droptables->dbPrefix", 1);
          success = false;
          return success;
        }

        Program.logger.WriteLineGreen("SUCCESS", false);

        if (dbType.ToLower() == "mssql")
        {
          Program.logger.WriteInfo("Connecting to... Database " + dbServer + System.Environment.NewLine);
          Database.MsSql obj = new Database.MsSql(Database.Settings.GenerateConnectionString("mssql", dbServer, dbPort, dbSid, dbUserName, dbPassword));
          errors = "";
          errors = obj.Connect();
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          // SUCCESS here reports the connection; table removal runs next with no separate success
          // line.
          Program.logger.WriteLineGreen("SUCCESS", false);

          if (!String.IsNullOrEmpty(dbPrefix))
          {
            Program.logger.WriteInfo("Connecting to... clearing tables with prefix " + dbPrefix + " on " + dbServer + System.Environment.NewLine);
          }
          else
          {
            Program.logger.WriteInfo("Connecting to... clearing data lifetime " + dbServer + System.Environment.NewLine);
          }

          // Tables are listed from dbName, then filtered by the exclusion list and the prefix
          // before removal.
          obj.RemoveTables(obj.GetTables(dbName), dbTableExclude, dbPrefix);
          obj.Disconnect();
        }

        if (dbType.ToLower() == "mysql")
        {
          Program.logger.WriteInfo("Connecting to... Database " + dbServer + System.Environment.NewLine);
          sSqlQueryTask = @"\MySql.Data.dll";
          if (!System.IO.File.Exists(Program.currentExePath + sSqlQueryTask))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError("Required dependency file: " + sSqlQueryTask + " not found!" + System.Environment.NewLine +
                                          "Put the file into " + Program.currentExePath + "." + System.Environment.NewLine +
                                          "Download the package from: " + Tools.Methods.websiteAddons, 1);
            success = false;
            return success;
          }
          Database.MySql obj = new Database.MySql(Database.Settings.GenerateConnectionString("mysql", dbServer, dbPort, dbSid, dbUserName, dbPassword));
          errors = "";
          errors = obj.Connect();
          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          Program.logger.WriteLineGreen("SUCCESS", false);

          if (!String.IsNullOrEmpty(dbPrefix))
          {
            Program.logger.WriteInfo("Connecting to... clearing tables with prefix " + dbPrefix + " on " + dbServer + System.Environment.NewLine);
          }
          else
          {
            Program.logger.WriteInfo("Connecting to... clearing data lifetime " + dbServer + System.Environment.NewLine);
          }

          obj.RemoveTables(obj.GetTables(dbName), dbTableExclude, dbPrefix);
          obj.Disconnect();
        }

        if (dbType.ToLower() == "oracle")
        {
          Program.logger.WriteInfo("Connecting to... Database " + dbServer + System.Environment.NewLine);
          sSqlQueryTask = @"\Oracle.ManagedDataAccess.dll";
          if (!System.IO.File.Exists(Program.currentExePath + sSqlQueryTask))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError("Required dependency file: " + sSqlQueryTask + " not found!" + System.Environment.NewLine +
                                          "Put the file into " + Program.currentExePath + "." + System.Environment.NewLine +
                                          "Download the package from: " + Tools.Methods.websiteAddons, 1);
            success = false;
            return success;
          }
          Database.Oracle obj = new Database.Oracle(Database.Settings.GenerateConnectionString("oracle", dbServer, dbPort, dbSid, dbUserName, dbPassword));
          errors = "";
          // Unlike dropdatabases, the Oracle table branch connects once with no retry.
          errors = obj.Connect();

          if (!String.IsNullOrEmpty(errors))
          {
            Program.logger.WriteLineRed("ERROR", false);
            Program.logger.WriteLineError(errors, 1);
            success = false;
            return success;
          }

          Program.logger.WriteLineGreen("SUCCESS", false);

          if (!String.IsNullOrEmpty(dbPrefix))
          {
            Program.logger.WriteInfo("Connecting to... clearing tables with prefix " + dbPrefix + " on " + dbServer + System.Environment.NewLine);
          }
          else
          {
            Program.logger.WriteInfo("Connecting to... clearing data lifetime " + dbServer + System.Environment.NewLine);
          }

          obj.RemoveTables(obj.GetTables(dbName), dbTableExclude, dbPrefix);
          obj.Disconnect();
        }
      }

      #endregion

      #region Logger
      // ***************************************************
      // ***************** MailNotification ****************
      // ***************************************************
      else if (task.command.ToLower() == "mailnotification")
      {
        // Only a boolean value changes mail collection; anything else leaves the current setting
        // in place.
        string enabled = RemoteTools.SetStringProperty(task.enabled);

        // For example, enabled "false" turns mail collection off on the logger for later tasks of
        // the run.
        if (Tools.Misc.isBool(enabled))
        {
          Program.logger.mailCollectionEnabled = System.Convert.ToBoolean(enabled);
        }
      }
      #endregion

      #region Flow
      // ***************************************************
      // ***************** Goto ****************************
      // ***************************************************
      else if (task.command.ToLower() == "goto")
      {
        // Goto moves the script to the label. The flag is cleared so that the label search
        // restarts from this jump.
        RemoteTools.Goto(task.label, true);
        // labelSkipFinished is a static member of Tasks rather than a local, so the cleared value
        // stays after this method returns.
        labelSkipFinished = false;
      }

      // ***************************************************
      // ***************** LoadFunction ********************
      // ***************************************************
      else if (task.command.ToLower() == "loadfunction")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Only the function name is passed; LoadFunction receives no other task field.
        RemoteTools.LoadFunction(task.name);

        // LoadFunction may produce output, so redirection is cleared once it returns.
        Program.ignoreExitOnError = false;
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** ExitApplicationWithExitCode *****
      // ***************************************************
      else if (task.command.ToLower() == "exitapplicationwithexitcode")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // exitCode is passed as stored on the task, without going through SetStringProperty here.
        RemoteTools.ExitApplicationWithExitCode(task.exitCode);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Echo ****************************
      // ***************************************************
      else if (task.command.ToLower() == "echo")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The text is passed as stored; redirection is cleared below because echo writes output.
        RemoteTools.Echo(task.text);

        Program.ignoreExitOnError = false;
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** Pause ***************************
      // ***************************************************
      else if (task.command.ToLower() == "pause")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // seconds comes straight from the task, with true as the second argument; the Oracle
        // connect retry calls the same Pause with fixed texts and false.
        Tools.Misc.Pause(task.seconds, true);

        Program.ignoreExitOnError = false;
      }
      #endregion

      #region Internet
      // ***************************************************
      // ***************** IsUrlExist **********************
      // ***************************************************
      else if (task.command.ToLower() == "isurlexist")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // url, retries and returnText come from the task, followed by the shared proxy and a fixed
        // true.
        RemoteTools.IsUrlExist(task.url, task.retries, task.returnText, task.userName, task.userPassword, Program.proxyServer, true);

        Program.ignoreExitOnError = false;
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** MSLB ****************************
      // ***************************************************
      else if (task.command.ToLower() == "mslb")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // MSLB reads the machine, host name and credential from Program and only status from the
        // task, so Program.credential must be set when this runs.
        RemoteTools.MSLB(Program.remoteMachine, Program.machineHostName, task.status, Program.credential.UserName, Program.credential.Password);

        Program.ignoreExitOnError = false;
        // Only the property target is cleared here; a file target stays set.
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** DownloadFile ********************
      // ***************************************************
      else if (task.command.ToLower() == "downloadfile")
      {
        // For every Nexus, curl, download and import command, redirection to a property is dropped
        // up front when errors are ignored.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        // overwrite and processTimeout are passed as raw task text.
        RemoteTools.DownloadFile(task.url, task.target, task.overwrite, task.userName, task.userPassword, task.processTimeout, Program.proxyServer, true);

        // The property target is cleared only on the ignore path above; on the normal path it
        // stays set for the next task.
        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** PromoteNexusRepository  *********
      // ***************************************************
      else if (task.command.ToLower() == "promotenexusrepository")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        // An empty nexusVersion, "1" or "2" runs the request. "3" only logs in debug mode and
        // performs nothing. Any other value is an error.
        if (String.IsNullOrEmpty(task.nexusVersion) || task.nexusVersion == "2" || task.nexusVersion == "1")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 2.x-3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
          // Called for an empty version or for "1" or "2"; every field comes straight from the
          // task.
          RemoteTools.PromoteNexusRepository(task.nexusUrl, task.profile, task.description, task.stagedRepositoryId, task.userName, task.userPassword, Program.proxyServer);
        }
        if (task.nexusVersion == "3")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
        }

        // Checked after the action, so an invalid version fails without having done anything.
        if (!String.IsNullOrEmpty(task.nexusVersion) && task.nexusVersion != "1" && task.nexusVersion != "2" && task.nexusVersion != "3")
        {
          // For example, nexusVersion "4" skips the helper and the debug line and ends here with
          // false; " 2" with a space fails these exact comparisons too.
          Program.logger.WriteLineError("Invalid nexusVersion of the Nexus-Artifact-Uploader... executing instructions!" + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** DownloadNexusArtifact  **********
      // ***************************************************
      else if (task.command.ToLower() == "downloadnexusartifact")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        if (String.IsNullOrEmpty(task.nexusVersion) || task.nexusVersion == "2" || task.nexusVersion == "1")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 2.x-3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
          // This download passes saveFileNameToProperty along with targetFileName and
          // latestVersion.
          RemoteTools.DownloadNexusArtifact(task.nexusUrl, task.repository, task.artifactId, task.groupId, task.version, task.extension, task.classifier, task.latestVersion, task.targetFileName, task.saveFileNameToProperty, Program.proxyServer);
        }
        if (task.nexusVersion == "3")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
        }

        if (!String.IsNullOrEmpty(task.nexusVersion) && task.nexusVersion != "1" && task.nexusVersion != "2" && task.nexusVersion != "3")
        {
          Program.logger.WriteLineError("Invalid nexusVersion of the Nexus-Artifact-Uploader... executing instructions!" + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** DownloadNexusNugetArtifact  *****
      // ***************************************************
      else if (task.command.ToLower() == "downloadnexusnugetartifact")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        if (String.IsNullOrEmpty(task.nexusVersion) || task.nexusVersion == "2" || task.nexusVersion == "1")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 2.x-3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
          // The NuGet variant takes no groupId, extension or classifier.
          RemoteTools.DownloadNexusNugetArtifact(task.nexusUrl, task.repository, task.artifactId, task.version, task.targetFileName, Program.proxyServer);
        }
        if (task.nexusVersion == "3")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
        }

        if (!String.IsNullOrEmpty(task.nexusVersion) && task.nexusVersion != "1" && task.nexusVersion != "2" && task.nexusVersion != "3")
        {
          Program.logger.WriteLineError("Invalid nexusVersion of the Nexus-Artifact-Uploader... executing instructions!" + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** DeleteNexusArtifactsByGroupId *********
      // ***************************************************
      else if (task.command.ToLower() == "deletenexusartifactsbygroupid")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        if (String.IsNullOrEmpty(task.nexusVersion) || task.nexusVersion == "2" || task.nexusVersion == "1")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 2.x-3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
          // Deleting by group needs only the repository and groupId besides the URL, the
          // credentials and the proxy.
          RemoteTools.DeleteNexusArtifactsByGroupId(task.nexusUrl, task.repository, task.groupId, task.userName, task.userPassword, Program.proxyServer);
        }
        if (task.nexusVersion == "3")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
        }

        if (!String.IsNullOrEmpty(task.nexusVersion) && task.nexusVersion != "1" && task.nexusVersion != "2" && task.nexusVersion != "3")
        {
          Program.logger.WriteLineError("Invalid nexusVersion of the Nexus-Artifact-Uploader... executing instructions!" + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** DeleteNexusArtifactsByArtifactId **********
      // ***************************************************
      else if (task.command.ToLower() == "deletenexusartifactsbyartifactid")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        if (String.IsNullOrEmpty(task.nexusVersion) || task.nexusVersion == "2" || task.nexusVersion == "1")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 2.x-3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
          // quantityToKeep is passed as task text; any parsing is left to the helper.
          RemoteTools.DeleteNexusArtifactsByArtifactId(task.nexusUrl, task.repository, task.artifactId, task.groupId, task.version, task.quantityToKeep, task.userName, task.userPassword, Program.proxyServer);
        }
        if (task.nexusVersion == "3")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
        }

        if (!String.IsNullOrEmpty(task.nexusVersion) && task.nexusVersion != "1" && task.nexusVersion != "2" && task.nexusVersion != "3")
        {
          Program.logger.WriteLineError("Invalid nexusVersion of the Nexus-Artifact-Uploader... executing instructions!" + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** DeleteNexusArtifactsByVersion  **
      // ***************************************************
      else if (task.command.ToLower() == "deletenexusartifactsbyversion")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        if (String.IsNullOrEmpty(task.nexusVersion) || task.nexusVersion == "2" || task.nexusVersion == "1")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 2.x-3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
          // securityValidation and requestTimeout are read only by this Nexus command.
          RemoteTools.DeleteNexusArtifactsByVersion(task.nexusUrl, task.repository, task.version, task.securityValidation, task.requestTimeout, task.userName, task.userPassword, Program.proxyServer);

        }
        if (task.nexusVersion == "3")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
        }

        if (!String.IsNullOrEmpty(task.nexusVersion) && task.nexusVersion != "1" && task.nexusVersion != "2" && task.nexusVersion != "3")
        {
          Program.logger.WriteLineError("Invalid nexusVersion of the Nexus-Artifact-Uploader... executing instructions!" + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** UploadNexusArtifact  ************
      // ***************************************************
      else if (task.command.ToLower() == "uploadnexusartifact")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        if (String.IsNullOrEmpty(task.nexusVersion) || task.nexusVersion == "2" || task.nexusVersion == "1")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 2.x-3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
          // The file to upload is sourceFileName; the coordinates match those of the artifact
          // download.
          RemoteTools.UploadNexusArtifact(task.nexusUrl, task.repository, task.artifactId, task.groupId, task.version, task.extension, task.classifier, task.sourceFileName, task.userName, task.userPassword, Program.proxyServer);
        }
        if (task.nexusVersion == "3")
        {
          if (Program.debug) { Program.logger.WriteLineInfoBold("Version 3.x of the Nexus-Artifact-Uploader has been detected... executing instructions!" + System.Environment.NewLine); }
        }

        if (!String.IsNullOrEmpty(task.nexusVersion) && task.nexusVersion != "1" && task.nexusVersion != "2" && task.nexusVersion != "3")
        {
          Program.logger.WriteLineError("Invalid nexusVersion of the Nexus-Artifact-Uploader... executing instructions!" + System.Environment.NewLine, 1);
          success = false;
          return success;
        }

        Program.ignoreExitOnError = false;
      }
      #endregion

      #region Compression
      // ***************************************************
      // ***************** RemoveZipEncryption *************
      // ***************************************************
      else if (task.command.ToLower() == "removezipencryption")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        // Clears redirection on both the ignore path and the normal path.
        Tools.Zip.RemoveZipEncryption(task.file, task.password, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** UnZip ***************************
      // ***************************************************
      else if (task.command.ToLower() == "unzip")
      {
        // On its own this branch only toggles the flag. On a Windows target the unzip branch in
        // the Windows block does the extraction.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Extract *************************
      // ***************************************************
      else if (task.command.ToLower() == "extract")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Program.remoteMachine and Program.credential are passed to every zip, tar, tgz and bz2
        // helper in this region.
        Tools.Zip.Extract(task.file, task.target, task.fileToExtract, task.password, task.overwrite, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Append **************************
      // ***************************************************
      else if (task.command.ToLower() == "append")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Append takes the archive, what to add and the password, with no overwrite option.
        Tools.Zip.Append(task.file, task.objectToCompress, task.password, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** AppendAndRename *****************
      // ***************************************************
      else if (task.command.ToLower() == "appendandrename")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // AppendAndRename takes source and target names instead of objectToCompress.
        Tools.Zip.AppendAndRename(task.file, task.source, task.target, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Zip *****************************
      // ***************************************************
      else if (task.command.ToLower() == "zip")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Compress receives the archive path first, then what to compress and the password.
        Tools.Zip.Compress(task.file, task.objectToCompress, task.password, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** SelfExtractor *******************
      // ***************************************************
      else if (task.command.ToLower() == "selfextractor")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // SelfExtractor takes the same arguments as Compress.
        Tools.Zip.SelfExtractor(task.file, task.objectToCompress, task.password, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Tar *****************************
      // ***************************************************
      else if (task.command.ToLower() == "tar")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // tar, tgz and bz2 share one signature: archive, directory, format, overwrite, then
        // machine and credential.
        Tools.Tar.Compress(task.file, task.directory, task.format, task.overwrite, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Tgz *****************************
      // ***************************************************
      else if (task.command.ToLower() == "tgz")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        Tools.Tgz.Compress(task.file, task.directory, task.format, task.overwrite, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Bz2 *****************************
      // ***************************************************
      else if (task.command.ToLower() == "bz2")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // bz2 and bzip2 are aliases that make the same call.
        Tools.Bz2.Compress(task.file, task.directory, task.format, task.overwrite, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Bzip2 ***************************
      // ***************************************************
      else if (task.command.ToLower() == "bzip2")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        Tools.Bz2.Compress(task.file, task.directory, task.format, task.overwrite, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** UnTar ***************************
      // ***************************************************
      else if (task.command.ToLower() == "untar")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The extract helpers take archive, target and overwrite, with no format argument.
        Tools.Tar.Extract(task.file, task.target, task.overwrite, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** UnTgz ***************************
      // ***************************************************
      else if (task.command.ToLower() == "untgz")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        Tools.Tgz.Extract(task.file, task.target, task.overwrite, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** UnBz2 ***************************
      // ***************************************************
      else if (task.command.ToLower() == "unbz2")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // unbz2 and unbzip2 are aliases.
        Tools.Bz2.Extract(task.file, task.target, task.overwrite, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** UnBzip2 *************************
      // ***************************************************
      else if (task.command.ToLower() == "unbzip2")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        Tools.Bz2.Extract(task.file, task.target, task.overwrite, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }
      #endregion

      #region Environment Variables
      // ***************************************************
      // ***************** SetEnvironmentVariable **********
      // ***************************************************
      else if (task.command.ToLower() == "setenvironmentvariable")
      {
        // Name and value are resolved without the extra flag, then stored through SetSettings as a
        // single-entry dictionary. A null name makes Dictionary.Add throw.
        task.name = RemoteTools.SetStringProperty(task.name, false);
        task.value = RemoteTools.SetStringProperty(task.value, false);
        // The value is written to the log in full.
        Program.logger.WriteInfo("Setting EnvironmentVariable -> " + task.name + " with value " + task.value + " ...." + System.Environment.NewLine);
        Dictionary<String, String> ht1 = new Dictionary<String, String>();
        // For example, name "JAVA_HOME" with value "C:\jdk" becomes the only entry.
        ht1.Add(task.name, task.value);
        RemoteTools.SetSettings(ht1, false);
        // SUCCESS is printed once SetSettings returns; no result is checked first.
        Program.logger.WriteLineGreen("SUCCESS", false);
      }
      #endregion

      #region Settings

      // ***************************************************
      // ***************** SetProperty *********************
      // ***************************************************
      else if (task.command.ToLower() == "setproperty")
      {
        // setproperty is handed entirely to SetupProperty, including the optional replace pair.
        SetupProperty(task.propertyName, task.value, task.replaceValueNew, task.replaceValueOld, true);
      }
      #endregion

      #region Network
      // ***************************************************
      // ***************** Ping ****************************
      // ***************************************************
      if (task.command.ToLower() == "ping")
      {
        // The ping test starts a new if chain that the ftp, Jenkins, mail, Tomcat, curl, ESX and
        // file branches continue.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // remoteMachine here comes from the task, not from Program.remoteMachine as in most remote
        // helpers.
        RemoteTools.Ping(task.remoteMachine, task.retries, true);

        Program.ignoreExitOnError = false;
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** FtpReadFile *********************
      // ***************************************************
      else if (task.command.ToLower() == "ftpreadfile")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The file content is returned rather than logged by the helper, so it is printed here
        // only when it is not empty.
        string output1 = RemoteTools.FtpReadFile(task.file, task.userName, task.userPassword, Program.proxyServer);
        // Empty content prints nothing, but redirection is still cleared below.
        if (!string.IsNullOrEmpty(output1))
        {
          Program.logger.WriteLineBold(output1);
        }


        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** FtpCommand **********************
      // ***************************************************
      else if (task.command.ToLower() == "ftpcommand")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // FtpSendCommand is the only ftp helper taking hostName and workingDir; SSL and usePassive
        // are passed as task text.
        RemoteTools.FtpSendCommand(task.cmd, task.workingDir, task.hostName, task.userName, task.userPassword, task.SSL, task.usePassive, Program.proxyServer);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** FtpDownload *********************
      // ***************************************************
      else if (task.command.ToLower() == "ftpdownload")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The ftp transfers take source, target, the credentials, SSL, usePassive and the shared
        // proxy.
        RemoteTools.FtpDownload(task.source, task.target, task.userName, task.userPassword, task.SSL, task.usePassive, Program.proxyServer);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** FtpUploadDirectory **************
      // ***************************************************
      else if (task.command.ToLower() == "ftpuploaddirectory")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        RemoteTools.FtpUploadDirectory(task.source, task.target, task.userName, task.userPassword, task.SSL, task.usePassive, Program.proxyServer);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** FtpDownloadDirectory ************
      // ***************************************************
      else if (task.command.ToLower() == "ftpdownloaddirectory")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        RemoteTools.FtpDownloadDirectory(task.source, task.target, task.userName, task.userPassword, task.SSL, task.usePassive, Program.proxyServer);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** FtpUpload ***********************
      // ***************************************************
      else if (task.command.ToLower() == "ftpupload")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        RemoteTools.FtpUpload(task.source, task.target, task.userName, task.userPassword, task.SSL, task.usePassive, Program.proxyServer);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** FtpDelete ***********************
      // ***************************************************
      else if (task.command.ToLower() == "ftpdelete")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // FtpDelete takes a single file instead of a source and a target.
        RemoteTools.FtpDelete(task.file, task.userName, task.userPassword, task.SSL, task.usePassive, Program.proxyServer);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** FtpRemoveDir ********************
      // ***************************************************
      else if (task.command.ToLower() == "ftpremovedirectory")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The directory commands take task.directory as their only path.
        RemoteTools.FtpRemoveDirectory(task.directory, task.userName, task.userPassword, task.SSL, task.usePassive, Program.proxyServer);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** FtpCreateDirectory **************
      // ***************************************************
      else if (task.command.ToLower() == "ftpcreatedirectory")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        RemoteTools.FtpCreateDirectory(task.directory, task.userName, task.userPassword, task.SSL, task.usePassive, Program.proxyServer);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** FtpRename ***********************
      // ***************************************************
      else if (task.command.ToLower() == "ftprename")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        RemoteTools.FtpRename(task.source, task.target, task.userName, task.userPassword, task.SSL, task.usePassive, Program.proxyServer);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** Jenkins *************************
      // ***************************************************
      else if (task.command.ToLower() == "jenkins")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Every Jenkins option goes through as task text; which ones are used depends on the
        // helper and task.action.
        RemoteTools.Jenkins(task.url, task.jobName, task.buildNumber, task.action, task.userName, task.userPassword, task.token, task.buildParameters, task.fileName, task.buildWaitParameter, task.displayInformation, task.delay, Program.proxyServer);

        Program.ignoreExitOnError = false;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** JenkinsJobImport ****************
      // ***************************************************
      else if (task.command.ToLower() == "jenkinsjobimport")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        // Source and target each get their own URL and user name and password pair.
        RemoteTools.JenkinsJobImport(task.sourceUrl, task.targetUrl, task.jobName, task.viewPath, task.disableJob, task.sourceUserName, task.sourceUserPassword, task.targetUserName, task.targetUserPassword, task.fileName, task.overwrite, Program.proxyServer);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** SetMailCertificate ***************
      // ***************************************************
      else if (task.command.ToLower() == "setmailcertificate")
      {
        // No ignoreExitOnError handling here; the flag stays as the top of the method set it.
        RemoteTools.SetMailCertificate(task);
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** SendMail ************************
      // ***************************************************
      else if (task.command.ToLower() == "sendmail")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // isBodyHtml and htmlTemplateBodyFile are passed as given.
        RemoteTools.SendMail(task.from, task.to, task.subject, task.body, task.attachFile, task.htmlTemplateBodyFile, task.isBodyHtml);

        Program.ignoreExitOnError = false;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** Tomcat **************************
      // ***************************************************
      else if (task.command.ToLower() == "tomcat")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The last argument is passed as null here, where most network calls pass
        // Program.proxyServer.
        RemoteTools.Tomcat(task.url, task.artifactName, task.action, task.userName, task.userPassword, null);

        Program.ignoreExitOnError = false;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** Curl ****************************
      // ***************************************************
      else if (task.command.ToLower() == "curl")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; Program.resultOutputToProperty = string.Empty; }

        // method and processTimeout come from the task; the last argument is null, as in tomcat.
        RemoteTools.SendCurl(task.url, task.userName, task.userPassword, task.processTimeout, task.method, null);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** ESXServerPower ******************
      // ***************************************************
      else if (task.command.ToLower() == "esxserverpower")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // This path is relative to the working directory, not to currentExePath, so the check
        // depends on where the process was started.
        const string fileAddonsName = @"addons\VMware.Vim.dll";
        // For example, a process started in C:\Tool checks C:\Tool\addons\ followed by the DLL
        // name.
        if (!File.Exists(fileAddonsName))
        {
          // WriteLineError is called here without a red ERROR line first.
          Program.logger.WriteLineError("Required file " + fileAddonsName + " (VMWare Power CLI 5.0 or EXSi 5.0 Client Drops) or the latest one at the same time!!!" +
                                        " Download the package from: " + Tools.Methods.websiteAddons, 1);
          success = false;
          return success;
        }

        // VMPower ends with two fixed true arguments.
        RemoteTools.VMPower(task.esxServer, task.esxPowerAction, task.esxVmName, task.esxUserName, task.esxPassword, true, true);

        Program.ignoreExitOnError = false;
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** ESXServerSnapshot ***************
      // ***************************************************
      else if (task.command.ToLower() == "esxserversnapshot")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        const string fileAddonsName = @"addons\VMware.Vim.dll";
        if (!File.Exists(fileAddonsName))
        {
          Program.logger.WriteLineError("Required file " + fileAddonsName + " (VMWare Power CLI 5.0 or EXSi 5.0 Client Drops) or the latest one at the same time!!!" +
                                        " Download the package from: " + Tools.Methods.websiteAddons, 1);
          success = false;
          return success;
        }

        // VMSnapshot takes the name, description, action and child-removal option from the task.
        RemoteTools.VMSnapshot(task.esxServer, task.esxSnapshotName, task.esxSnapshotDescription, task.esxSnapshotAction, task.esxVmName, task.esxRemoveChidren, task.esxUserName, task.esxPassword, true);

        Program.ignoreExitOnError = false;
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }

      // ***************************************************
      // ***************** ESXCreateDestroy ****************
      // ***************************************************
      else if (task.command.ToLower() == "esxservercreatedestroy")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        const string fileAddonsName = @"addons\VMware.Vim.dll";
        if (!File.Exists(fileAddonsName))
        {
          Program.logger.WriteLineError("Required file " + fileAddonsName + " (VMWare Power CLI 5.0 or EXSi 5.0 Client Drops) or the latest one at the same time!!!" +
                                        " Download the package from: " + Tools.Methods.websiteAddons, 1);
          success = false;
          return success;
        }

        // VMDelete needs only the server, VM name and credentials.
        RemoteTools.VMDelete(task.esxServer, task.esxVmName, task.esxUserName, task.esxPassword, true);

        Program.ignoreExitOnError = false;
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }
      #endregion

      #region Files
      // ***************************************************
      // ***************** WriteTextFile *******************
      // ***************************************************
      else if (task.command.ToLower() == "writetextfile" && Program.osType.ToLower() != "windows")
      {
        // The osType test sends Windows targets past this branch, so the Windows writetextfile
        // below handles them.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Only file and text come from the task; the two flags after them are fixed.
        RemoteTools.WriteTextFile(task.file, task.text, true, false);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** CleanupDirectories **************
      // ***************************************************
      else if (task.command.ToLower() == "cleanupdirectory" && Program.osType.ToLower() != "windows")
      {
        // cleanupdirectory validates the raw task fields without resolving them first, unlike
        // cleanupfile.
        if (String.IsNullOrEmpty(task.directoryName))
        {
          // The ignore flag is raised only after both checks pass, so a validation failure here
          // cannot leave it set.
          Program.logger.WriteLineError("Invalid directoryName parameter!", 1);
          success = false;
          return success;
        }

        if (String.IsNullOrEmpty(task.path))
        {
          Program.logger.WriteLineError("Invalid path parameter!", 1);
          success = false;
          return success;
        }

        Program.logger.WriteInfo("Cleanup Directory... " + task.directoryName + " in " + task.path + System.Environment.NewLine);

        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The third argument of GetFilesOrDirectoriesList picks directories (false) or files
        // (true).
        Tools.SearchAndDestroy.CleanupDirectories(Tools.SearchAndDestroy.GetFilesOrDirectoriesList(task.path, task.directoryName, false, task.includeHidden), true);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** CleanupFile *********************
      // ***************************************************
      else if (task.command.ToLower() == "cleanupfile" && Program.osType.ToLower() != "windows")
      {
        // cleanupfile passes its fields through SetStringProperty with false and stores them back
        // on the task before checking them.
        task.path = RemoteTools.SetStringProperty(task.path, false);
        task.fileName = RemoteTools.SetStringProperty(task.fileName, false);
        task.includeHidden = RemoteTools.SetStringProperty(task.includeHidden, false);
        task.directoryName = RemoteTools.SetStringProperty(task.directoryName, false);

        if (String.IsNullOrEmpty(task.fileName))
        {
          Program.logger.WriteLineError("Invalid fileName parameter!", 1);
          success = false;
          return success;
        }

        if (String.IsNullOrEmpty(task.path))
        {
          Program.logger.WriteLineError("Invalid path parameter!", 1);
          success = false;
          return success;
        }

        Program.logger.WriteInfo("Cleanup File... " + task.fileName + " in " + task.path + System.Environment.NewLine);

        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // true as the third argument selects files, with fileName as the search name.
        Tools.SearchAndDestroy.CleanupFiles(Tools.SearchAndDestroy.GetFilesOrDirectoriesList(task.path, task.fileName, true, task.includeHidden), true);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** LocalModifyValueInIniFile *******
      // ***************************************************
      else if (task.command.ToLower() == "localmodifyvalueiniini")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // The local ini helpers take no machine or credential argument.
        Tools.Misc.LocalModifyValueInIniFile(task.file, task.key, task.value);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** LocalWriteValueToIniFile ********
      // ***************************************************
      else if (task.command.ToLower() == "localwriteinifile")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Writing takes a section; modifying does not.
        Tools.Misc.LocalWriteValueToIniFile(task.file, task.key, task.value, task.section);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** LocalReadValueFromIniFile *******
      // ***************************************************
      else if (task.command.ToLower() == "localreadinifile")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // Read output is followed by clearing both redirection targets.
        Tools.Misc.LocalReadValueFromIniFile(task.file, task.key, task.section);

        Program.ignoreExitOnError = false;
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }
      #endregion

      // ##################################################
      // Windows
      // ##################################################
      if (Program.osType.ToLower() == "windows")
      {
        #region Files

        // ***************************************************
        // ***************** GetFilesList ********************
        // ***************************************************
        if (task.command.ToLower() == "getfileslist")
        {
          // getfileslist heads the first chain inside the Windows block; changedns starts the
          // next, which delete, setservice and docker continue.
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.GetFilesList(task.path, task.fullName, task.recursive, task.searchPattern, task.contains, task.exclude, ref message, Program.remoteMachine, Program.credential, true, true);

          Program.ignoreExitOnError = false;
          Program.resultOutputToProperty = string.Empty;
        }
        #endregion

        #region Settings
        // ***************************************************
        // ***************** ChangeDNS ***********************
        // ***************************************************
        if (task.command.ToLower() == "changedns")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // WMI is prepared before the DNS change, which uses the WMI scope it sets up.
          RemoteTools.EnableWMI(true);
          RemoteTools.ChangeDNS(task.networkCardDescription, task.oldDNS, task.newDNS, Tools.WMIConn.manScope, Program.remoteMachine, true);

          Program.ignoreExitOnError = false;
        }
        #endregion

        #region Delete
        // ***************************************************
        // ***************** Delete **************************
        // ***************************************************
        else if (task.command.ToLower() == "delete")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // quantityToDelete and quantityToKeep come as task text.
          RemoteTools.Delete(task.file, task.quantityToDelete, task.quantityToKeep, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        #endregion

        #region Services
        // ***************************************************
        // ***************** SetService **********************
        // ***************************************************
        else if (task.command.ToLower() == "setservice")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // Each WMI-based command runs only when EnableWMI reports success. On failure the
          // command is skipped without an error from this method.
          result = RemoteTools.EnableWMI(true);
          if (result) { RemoteTools.SetService(task.name, task.status, task.startupType, task.processTimeout); }

          Program.ignoreExitOnError = false;
        }
        #endregion

        #region Docker
        // ***************************************************
        // ***************** Docker **************************
        // ***************************************************
        else if (task.command.ToLower() == "docker")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // Docker receives every container option from the task; the same call appears in the
          // Linux block.
          RemoteTools.Docker(task.containerName, task.imageName, task.containerNewName, task.containerHostName, task.extraParameters, task.action, task.shell, task.imageFile, task.volume, task.env, task.memory, task.waitForExit, task.force);

          Program.ignoreExitOnError = false;
          Program.resultOutputToProperty = string.Empty;
        }
        #endregion

        #region WMI
        // ***************************************************
        // ***************** ServiceInformation **************
        // ***************************************************
        if (task.command.ToLower() == "serviceinformation")
        {
          // serviceinformation starts another chain in the Windows block, running through the
          // copy, directory, text-file, unzip and rename branches.
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // name and details are passed raw, together with the scope EnableWMI has just set up.
          if (result) { RemoteTools.ServicesListInformation(task.name, task.details, Tools.WMIConn.manScope); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** Copy ****************************
        // ***************************************************
        else if (task.command.ToLower() == "copy")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // Copy works through Program.remoteMachine and Program.credential rather than WMI.
          RemoteTools.Copy(task.source, task.target, task.overwrite, Program.remoteMachine, Program.credential);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** CopyDirectory *******************
        // ***************************************************
        else if (task.command.ToLower() == "copydirectory")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // searchPatternFile, recursive and overwrite are passed as task text.
          RemoteTools.CopyDirectory(task.source, task.target, task.searchPatternFile, task.recursive, task.overwrite, Program.remoteMachine, Program.credential);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** MoveDirectory *******************
        // ***************************************************
        else if (task.command.ToLower() == "movedirectory")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.MoveDirectory(task.source, task.target, task.overwrite, Program.remoteMachine, Program.credential);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** RemoveDirectory *****************
        // ***************************************************
        else if (task.command.ToLower() == "removedirectory")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // force is passed as task text, followed by machine, credential and a fixed true.
          RemoteTools.RemoveDirectory(task.directory, task.force, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** CreateDirectory *****************
        // ***************************************************
        else if (task.command.ToLower() == "createdirectory")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // CreateDirectory needs only the directory on top of the machine and credential.
          RemoteTools.CreateDirectory(task.directory, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** GetValueFromText ****************
        // ***************************************************
        else if (task.command.ToLower() == "getvaluefromtextfile")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          string returnValue = string.Empty;
          // Output is built below only when the helper returned non-empty text.
          returnValue = RemoteTools.GetValueFromTextFile(task.file, task.text, Program.remoteMachine, Program.credential, true);
          if (!string.IsNullOrEmpty(returnValue))
          {
            string output1 = returnValue;

            // A lookup key ending in ':' gets a space before the value, and one ending in '=' is
            // joined directly. For example, "port:" with " 80 " prints "port: 80", and "port="
            // prints "port=80". An empty text has no last character to index.
            if (task.text[task.text.Length - 1] == '=' || task.text[task.text.Length - 1] == ':')
            {
              if (task.text[task.text.Length - 1] == ':')
              {
                output1 = task.text.Trim() + " " + returnValue.Trim();
              }
              else
              {
                output1 = task.text.Trim() + returnValue.Trim();
              }
            }
            else
            {
              output1 = returnValue;
            }

            // The combined text is written bold once; redirection is cleared right after.
            Program.logger.WriteLineBold(output1);
          }

          Program.ignoreExitOnError = false;
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;

        }

        // ***************************************************
        // ***************** WriteTextFile *******************
        // ***************************************************
        else if (task.command.ToLower() == "writetextfile")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The Windows writer takes the full set of write options, unlike the non-Windows branch
          // above.
          RemoteTools.WriteTextFile(task.file, task.text, task.overwrite, task.append, task.appendNewLine, task.textOverwrite, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** ReadTextFile ********************
        // ***************************************************
        else if (task.command.ToLower() == "readtextfile")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          string returnValue = string.Empty;
          // The text is printed dim unless it is empty or carries the reader's error marker.
          returnValue = RemoteTools.ReadStreamTextFile(task.file, Program.remoteMachine, Program.credential, true);
          // The reader signals failure through its text, so that marker suppresses printing.
          if (!string.IsNullOrEmpty(returnValue) && !returnValue.Contains("Error reading text file."))
          {
            Program.logger.WriteLineDim(returnValue);
          }

          Program.ignoreExitOnError = false;
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;
        }

        // ***************************************************
        // ***************** UnZip ***************************
        // ***************************************************
        else if (task.command.ToLower() == "unzip")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // quietMode is passed as task text, along with machine, credential and a fixed true.
          RemoteTools.UnZip(task.file, task.target, task.quietMode, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** Rename **************************
        // ***************************************************
        else if (task.command.ToLower() == "rename")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // Rename takes source and target with no overwrite option.
          RemoteTools.Rename(task.source, task.target, Program.remoteMachine, Program.credential);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** Move ****************************
        // ***************************************************
        if (task.command.ToLower() == "move")
        {
          // move starts a new chain inside the Windows block, running through isdirectorynotexist.
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.Move(task.source, task.target, task.overwrite, Program.remoteMachine, Program.credential);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** IsFileExist *********************
        // ***************************************************
        else if (task.command.ToLower() == "isfileexist")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // minSize and retries are passed as task text; IsFileExist puts the fixed true before
          // retries.
          RemoteTools.IsFileExist(task.file, Program.remoteMachine, Program.credential, task.minSize, true, task.retries);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** IsFileNotExist ******************
        // ***************************************************
        else if (task.command.ToLower() == "isfilenotexist")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.IsFileNotExist(task.file, Program.remoteMachine, Program.credential, true, task.retries);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** IsDirectoryNotExist *************
        // ***************************************************
        else if (task.command.ToLower() == "isdirectorynotexist")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.IsNotDirectoryExist(task.directory, Program.remoteMachine, Program.credential, true, task.retries);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** IsDirectoryExist ****************
        // ***************************************************
        if (task.command.ToLower() == "isdirectoryexist")
        {
          // isdirectoryexist heads the chain that exec, the registry and environment commands and
          // diffbetweentwofiles continue.
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.IsDirectoryExist(task.directory, Program.remoteMachine, Program.credential, true, task.retries);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** Exec ****************************
        // ***************************************************
        else if (task.command.ToLower() == "exec")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The shared scope is cleared first so that exec uses the scope EnableWMI builds here.
          Tools.WMIConn.manScope = null;
          result = RemoteTools.EnableWMI(true);
          if (result)
          {
            // A zero exit code is logged as info and anything else as a warning. Either way the
            // branch continues, and any failure handling based on exit codes is inside Exec.
            var returnvalue = RemoteTools.Exec(task.shell, task.workingDir, task.failureOnExitCode, task.successOnExitCode, task.logFileName, task.description, task.waitForExit, task.processTimeout, Tools.WMIConn.manScope, Program.remoteMachine, Program.credential, task.saveOutputToProperty, ref subText, true);
            Program.resultOutputToFile = string.Empty;
            Program.resultOutputToProperty = string.Empty;
            // For example, exit code 0 logs an info line, while 3 logs "Process had a failure!!
            // Exit Code (Return Code): 3" as a warning.
            if (returnvalue == 0) { Program.logger.WriteLineInfo("Process Exit Code (Return Code): " + returnvalue); }
            else { Program.logger.WriteLineWarning("Process had a failure!! Exit Code (Return Code): " + returnvalue); }
          }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** KillProcess *********************
        // ***************************************************
        else if (task.command.ToLower() == "killprocess")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // KillProcess takes the process name from task.name along with the scope, machine and
          // credential.
          if (result) { RemoteTools.KillProcess(task.name, Tools.WMIConn.manScope, Program.remoteMachine, Program.credential, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** ReadRegistryValue ***************
        // ***************************************************
        else if (task.command.ToLower() == "readregistryvalue")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          if (result)
          {
            // The value is printed bold only when non-empty; redirection is cleared whether or not
            // WMI came up.
            string returnValue = Tools.Registry.ReadRegistryValue(task.registryPath, task.valueName, Tools.WMIConn.manScope, true);
            if (!string.IsNullOrEmpty(returnValue))
            {
              Program.logger.WriteLineBold(returnValue);
            }
          }

          Program.ignoreExitOnError = false;
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;

        }

        // ***************************************************
        // ***************** WriteRegistryKey ****************
        // ***************************************************
        else if (task.command.ToLower() == "writeregistrykey")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // Creating a key needs only the registry path and the scope.
          if (result) { Tools.Registry.CreateRegistryKey(task.registryPath, Tools.WMIConn.manScope, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** DeleteRegistryKey ***************
        // ***************************************************
        else if (task.command.ToLower() == "deleteregistrykey")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          if (result) { Tools.Registry.DeleteRegistryKey(task.registryPath, Tools.WMIConn.manScope, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** DeleteRegistryValue *************
        // ***************************************************
        else if (task.command.ToLower() == "deleteregistryvalue")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // Deleting a value needs the path plus valueName.
          if (result) { Tools.Registry.DeleteRegistryValue(task.registryPath, task.valueName, Tools.WMIConn.manScope, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** WriteRegistryValue **************
        // ***************************************************
        else if (task.command.ToLower() == "writeregistryvalue")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // valueData and valueType are passed as task text with the path and value name.
          if (result) { Tools.Registry.SetRegistryValue(task.registryPath, task.valueName, task.valueData, task.valueType, Tools.WMIConn.manScope, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** RunValidations ******************
        // ***************************************************
        else if (task.command.ToLower() == "runvalidation")
        {
          // Validations run only when an id is present and enabled is "true". enabled must be
          // non-null for ToLower.
          if (!String.IsNullOrEmpty(task.id))
          {
            // This branch neither raises nor clears the ignore flag.
            if (task.enabled.ToLower() == "true")
            {
              result = RemoteTools.EnableWMI(true);
              // RunValidations receives the id and the full RemoteTools list passed into this
              // method.
              if (result) { RunValidations(task.id, tasks); }
            }
          }
        }

        // ***************************************************
        // ***************** GetValueFromXMLFile *************
        // ***************************************************
        else if (task.command.ToLower() == "getvaluefromxmlfile")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          if (result)
          {
            // xmlPath and attributeName select the value; the text is printed bold when not empty.
            string returnValue = RemoteTools.GetValueFromXMLFile(task.file, task.xmlPath, task.attributeName, Program.remoteMachine, Program.credential, true);
            if (!string.IsNullOrEmpty(returnValue))
            {
              Program.logger.WriteLineBold(returnValue);
            }
          }

          Program.ignoreExitOnError = false;
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;

        }

        // ***************************************************
        // ***************** Uninstall ***********************
        // ***************************************************
        else if (task.command.ToLower() == "uninstall")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // like is passed as given, next to the application name.
          if (result) { RemoteTools.UninstallApplication(task.name, task.like, Tools.WMIConn.manScope, Program.remoteMachine, Program.credential, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** IsApplicationInstalled **********
        // ***************************************************
        else if (task.command.ToLower() == "isapplicationinstalled")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // wholeWord is passed as task text.
          if (result) { RemoteTools.IsApplicationInstalled(task.name, task.wholeWord, Tools.WMIConn.manScope, Program.remoteMachine, Program.credential, true); }

          Program.ignoreExitOnError = false;
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;
        }

        // ***************************************************
        // ***************** MachineStatus *******************
        // ***************************************************
        else if (task.command.ToLower() == "machinestatus")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // MachineStatus uses no WMI; failIfUp and retries are task text.
          RemoteTools.MachineStatus(task.failIfUp, task.retries, Program.remoteMachine, Program.credential);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** SetHostName *********************
        // ***************************************************
        else if (task.command.ToLower() == "sethostname")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // The new host name goes to SetHostName with the WMI scope.
          if (result) { RemoteTools.SetHostName(task.newHostName, Tools.WMIConn.manScope, Program.remoteMachine, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** AddPathEnvironment **************
        // ***************************************************
        else if (task.command.ToLower() == "addpathenvironment")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // first is passed as task text with the new path.
          if (result) { RemoteTools.AddPathEnvironment(task.newPath, task.first, Tools.WMIConn.manScope, Program.remoteMachine, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** RemovePathEnvironment ***********
        // ***************************************************
        else if (task.command.ToLower() == "removepathenvironment")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // RemovePathEnvironment takes task.path as the entry to remove.
          if (result) { RemoteTools.RemovePathEnvironment(task.path, Tools.WMIConn.manScope, Program.remoteMachine, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** AddEnvironmentVariable **********
        // ***************************************************
        else if (task.command.ToLower() == "addenvironmentvariable")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          // user is passed between name and value.
          if (result) { RemoteTools.AddEnvironmentVariable(task.name, task.user, task.value, Tools.WMIConn.manScope, Program.remoteMachine, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** RemoveEnvironmentVariable *******
        // ***************************************************
        else if (task.command.ToLower() == "removeenvironmentvariable")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.EnableWMI(true);
          if (result) { RemoteTools.RemoveEnvironmentVariable(task.name, task.user, Tools.WMIConn.manScope, Program.remoteMachine, true); }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** RemoveDirs **********************
        // ***************************************************
        else if (task.command.ToLower() == "removedirs")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // RemoveDirectories takes quantityToKeep before quantityToDelete, the reverse order of
          // Delete.
          RemoteTools.RemoveDirectories(task.directory, task.quantityToKeep, task.quantityToDelete, Program.remoteMachine, Program.credential);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** SearchAndReplace ****************
        // ***************************************************
        else if (task.command.ToLower() == "searchandreplace")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // itemNumber and textFromFile are passed as task text.
          RemoteTools.SearchAndReplace(task.file, task.searchFor, task.replaceWith, task.itemNumber, task.textFromFile, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** DiffBetweenTwoFiles *************
        // ***************************************************
        else if (task.command.ToLower() == "diffbetweentwofiles")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // Both files are compared on the remote machine through the shared credential.
          RemoteTools.DiffBetweenTwoFiles(task.file1, task.file2, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** CleanupDirectories **************
        // ***************************************************
        if (task.command.ToLower() == "cleanupdirectory")
        {
          // The Windows version checks authentication and resolves its fields before validating,
          // then runs the cleanup inside a network connection to the remote machine.
          Tools.WMIConn.ValidAuthentication(true);

          task.path = RemoteTools.SetStringProperty(task.path, false);
          task.directoryName = RemoteTools.SetStringProperty(task.directoryName, false);
          task.includeHidden = RemoteTools.SetStringProperty(task.includeHidden, false);

          // Checks here read the values that SetStringProperty just stored back.
          if (String.IsNullOrEmpty(task.directoryName))
          {
            Program.logger.WriteLineError("Invalid directoryName parameter!", 1);
            success = false;
            return success;
          }

          if (String.IsNullOrEmpty(task.path))
          {
            Program.logger.WriteLineError("Invalid path parameter!", 1);
            success = false;
            return success;
          }

          Program.logger.WriteInfo("Cleanup Directory... " + task.directoryName + " in " + task.path + System.Environment.NewLine);

          // As in the non-Windows cleanup, the flag is raised only after validation passes.
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The connection to \\remoteMachine is held only for the duration of the cleanup and
          // released when the using block ends.
          using (new Tools.NetworkConnection(@"\\" + Program.remoteMachine, Program.credential))
          {
            Tools.SearchAndDestroy.CleanupDirectories(Tools.SearchAndDestroy.GetFilesOrDirectoriesList(task.path, task.directoryName, false, task.includeHidden), true);
          }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** CleanupFile *********************
        // ***************************************************
        if (task.command.ToLower() == "cleanupfile")
        {
          // ValidAuthentication runs before any field is read, so it applies even when validation
          // then fails.
          Tools.WMIConn.ValidAuthentication(true);

          task.path = RemoteTools.SetStringProperty(task.path, false);
          task.fileName = RemoteTools.SetStringProperty(task.fileName, false);
          task.includeHidden = RemoteTools.SetStringProperty(task.includeHidden, false);
          task.directoryName = RemoteTools.SetStringProperty(task.directoryName, false);

          if (String.IsNullOrEmpty(task.fileName))
          {
            Program.logger.WriteLineError("Invalid fileName parameter!", 1);
            success = false;
            return success;
          }

          if (String.IsNullOrEmpty(task.path))
          {
            Program.logger.WriteLineError("Invalid path parameter!", 1);
            success = false;
            return success;
          }

          Program.logger.WriteInfo("Cleanup File... " + task.fileName + " in " + task.path + System.Environment.NewLine);

          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // For example, Program.remoteMachine "host01" gives the connection root \\host01.
          using (new Tools.NetworkConnection(@"\\" + Program.remoteMachine, Program.credential))
          {
            Tools.SearchAndDestroy.CleanupFiles(Tools.SearchAndDestroy.GetFilesOrDirectoriesList(task.path, task.fileName, true, task.includeHidden), true);
          }

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** ModifyValueInIniFile ************
        // ***************************************************
        else if (task.command.ToLower() == "modifyvalueiniini")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The remote ini helpers add Program.remoteMachine and the credential to the local
          // signatures.
          Tools.Misc.ModifyValueInIniFile(task.file, task.key, task.value, Program.remoteMachine, Program.credential);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** WriteValueToIniFile *************
        // ***************************************************
        else if (task.command.ToLower() == "writevaluetoinifile")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          Tools.Misc.WriteValueToIniFile(task.file, task.key, task.value, task.section, Program.remoteMachine, Program.credential);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** ReadValueFromIniFile ************
        // ***************************************************
        else if (task.command.ToLower() == "readvaluefrominifile")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // Redirection is cleared after the read, as in the local read.
          Tools.Misc.ReadValueFromIniFile(task.file, task.key, task.section, Program.remoteMachine, Program.credential);

          Program.ignoreExitOnError = false;
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;
        }
        #endregion
      }

      // ##################################################
      // Linux
      // ##################################################
      if (Program.osType.ToLower() == "linux")
      {
        #region Files

        // ***************************************************
        // ***************** LinuxGetFilesList **************
        // ***************************************************
        if (task.command.ToLower() == "linuxgetfileslist")
        {
          // linuxgetfileslist starts the first chain in the Linux block; linuxchangedns starts the
          // next.
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The Linux listing takes remoteMachine before message and ends with true, false; no
          // credential is passed.
          RemoteTools.LinuxGetFilesList(task.path, task.fullName, task.recursive, task.searchPattern, task.contains, task.exclude, Program.remoteMachine, ref message, true, false);

          Program.ignoreExitOnError = false;
          Program.resultOutputToProperty = string.Empty;
        }
        #endregion

        #region Settings
        // ***************************************************
        // ***************** LinuxChangeDNS ******************
        // ***************************************************
        if (task.command.ToLower() == "linuxchangedns")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The credential comes before the machine here, the reverse of most Linux helpers.
          RemoteTools.LinuxChangeDNS(task.oldDNS, task.newDNS, Program.credential, Program.remoteMachine, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxRemoveEnvironmentVariable **
        // ***************************************************
        if (task.command.ToLower() == "linuxremoveenvironmentvariable")
        {
          // The environment and service commands each start their own if.
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxRemoveEnvironmentVariable(Program.remoteMachine, task.name, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxAddEnvironmentVariable *****
        // ***************************************************
        if (task.command.ToLower() == "linuxaddenvironmentvariable")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxAddEnvironmentVariable(Program.remoteMachine, task.name, task.value, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxSetService *****************
        // ***************************************************
        if (task.command.ToLower() == "linuxsetservice")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // name, type and status come from the task.
          RemoteTools.LinuxSetService(task.name, task.type, task.status, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxSetServiceStartupType  *********
        // ***************************************************
        if (task.command.ToLower() == "linuxsetservicestartuptype")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxSetServiceStartupType(task.name, task.type, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** Docker **************************
        // ***************************************************
        else if (task.command.ToLower() == "docker")
        {
          // docker continues the chain begun by linuxsetservicestartuptype.
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.Docker(task.containerName, task.imageName, task.containerNewName, task.containerHostName, task.extraParameters, task.action, task.shell, task.imageFile, task.volume, task.env, task.memory, task.waitForExit, task.force);

          Program.ignoreExitOnError = false;
          Program.resultOutputToProperty = string.Empty;
        }
        #endregion

        #region Network
        // ***************************************************
        // ***************** LinuxDiffBetweenTwoFiles ********
        // ***************************************************
        if (task.command.ToLower() == "linuxdiffbetweentwofiles")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // Both files are compared on Program.remoteMachine.
          RemoteTools.LinuxDiffBetweenTwoFiles(task.file1, task.file2, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxSetHostName ****************
        // ***************************************************
        if (task.command.ToLower() == "linuxsethostname")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // networkCardName is passed with the new host name.
          RemoteTools.LinuxSetHostName(task.newHostName, task.networkCardName, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxChown **********************
        // ***************************************************
        else if (task.command.ToLower() == "linuxchown")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // owner, group, recursive and verbose come from the task.
          RemoteTools.LinuxChown(Program.remoteMachine, task.path, task.owner, task.group, task.recursive, task.verbose, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxInstallPackage *************
        // ***************************************************
        else if (task.command.ToLower() == "linuxinstallpackage")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The package helpers take no credential argument.
          RemoteTools.LinuxInstallPackage(Program.remoteMachine, task.name, task.verbose, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxRemovePackage **************
        // ***************************************************
        else if (task.command.ToLower() == "linuxremovepackage")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxRemovePackage(Program.remoteMachine, task.name, task.verbose, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxUpdateSystemPackages *******
        // ***************************************************
        else if (task.command.ToLower() == "linuxupdatesystempackages")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // LinuxUpdateSystemPackages takes no package name.
          RemoteTools.LinuxUpdateSystemPackages(Program.remoteMachine, task.verbose, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxUpdatePackage **************
        // ***************************************************
        else if (task.command.ToLower() == "linuxupdatepackage")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxUpdatePackage(Program.remoteMachine, task.name, task.verbose, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxLinkName *******************
        // ***************************************************
        else if (task.command.ToLower() == "linuxlinkname")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // recursive and force are passed as task text.
          RemoteTools.LinuxLinkName(Program.remoteMachine, task.source, task.target, task.recursive, task.force, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** UnLinuxLinkName *****************
        // ***************************************************
        else if (task.command.ToLower() == "linuxunlinkname")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.UnLinuxLinkName(Program.remoteMachine, task.file, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxSearchAndReplace ***********
        // ***************************************************
        if (task.command.ToLower() == "linuxsearchandreplace")
        {
          // linuxsearchandreplace starts a new chain that runs through linuxisdirectorynotexist.
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxSearchAndReplace(task.file, task.path, task.searchFor, task.replaceWith, task.itemNumber, task.textFromFile, task.cleanRegexTextEnabled, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxGetValueFromTextFile *******
        // ***************************************************
        else if (task.command.ToLower() == "linuxgetvaluefromtextfile")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          string returnValue = string.Empty;
          // The Linux lookup uses the same ':' and '=' joining rule as the Windows one above.
          returnValue = RemoteTools.LinuxGetValueFromTextFile(task.file, task.text, task.largeSize, Program.remoteMachine, Program.credential, ref message, true);
          if (!string.IsNullOrEmpty(returnValue))
          {
            string output1 = returnValue;

            if (task.text[task.text.Length - 1] == '=' || task.text[task.text.Length - 1] == ':')
            {
              if (task.text[task.text.Length - 1] == ':')
              {
                output1 = task.text.Trim() + " " + returnValue.Trim();
              }
              else
              {
                output1 = task.text.Trim() + returnValue.Trim();
              }
            }
            else
            {
              output1 = returnValue;
            }

            Program.logger.WriteLineBold(output1);
          }

          Program.ignoreExitOnError = false;
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;
        }

        // ***************************************************
        // ***************** LinuxReadTextFile *******************
        // ***************************************************
        else if (task.command.ToLower() == "linuxreadtextfile")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          string returnValue = string.Empty;
          // largeSize is passed to the reader as task text.
          returnValue = RemoteTools.LinuxReadTextFile(task.file, task.largeSize, Program.remoteMachine, Program.credential, true);
          if (!string.IsNullOrEmpty(returnValue))
          {
            Program.logger.WriteLineDim(returnValue);
          }

          Program.ignoreExitOnError = false;
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;
        }

        // ***************************************************
        // ***************** LinuxWriteTextFile ******************
        // ***************************************************
        else if (task.command.ToLower() == "linuxwritetextfile")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // message is passed by ref alongside the write options.
          RemoteTools.LinuxWriteTextFile(task.file, task.text, task.overwrite, task.append, task.textOverwrite, Program.remoteMachine, ref message, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxIsFileNotExist *************
        // ***************************************************
        else if (task.command.ToLower() == "linuxisfilenotexist")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // retries comes before the fixed true here, the reverse of the Windows variant.
          RemoteTools.LinuxIsFileNotExist(task.file, Program.remoteMachine, Program.credential, task.retries, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxIsFileExist ****************
        // ***************************************************
        else if (task.command.ToLower() == "linuxisfileexist")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxIsFileExist(task.file, Program.remoteMachine, Program.credential, task.minSize, task.retries, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxIsDirectoryNotExist ********
        // ***************************************************
        else if (task.command.ToLower() == "linuxisdirectorynotexist")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxIsDirectoryNotExist(task.directory, Program.remoteMachine, Program.credential, task.retries, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxIsDirectoryExist ***********
        // ***************************************************
        if (task.command.ToLower() == "linuxisdirectoryexist")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // linuxisdirectoryexist heads a chain through linuxrename.
          RemoteTools.LinuxIsDirectoryExist(task.directory, Program.remoteMachine, Program.credential, task.retries, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxMachineStatus **************
        // ***************************************************
        else if (task.command.ToLower() == "linuxmachinestatus")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // Only failIfUp, retries and the machine are passed; no credential.
          RemoteTools.LinuxMachineStatus(task.failIfUp, task.retries, Program.remoteMachine);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxRename *********************
        // ***************************************************
        else if (task.command.ToLower() == "linuxrename")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxRename(task.source, task.target, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxMove ***********************
        // ***************************************************
        if (task.command.ToLower() == "linuxmove")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // linuxmove heads the last chain in the Linux block, which runs to linuxcopydirectory.
          RemoteTools.LinuxMove(task.source, task.target, Program.remoteMachine, Program.credential, task.overwrite, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxDelete *********************
        // ***************************************************
        else if (task.command.ToLower() == "linuxdelete")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The quantities are passed as task text.
          RemoteTools.LinuxDelete(task.file, task.quantityToDelete, task.quantityToKeep, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxCreateDirectory ************
        // ***************************************************
        else if (task.command.ToLower() == "linuxcreatedirectory")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // parents is passed as task text.
          RemoteTools.LinuxCreateDirectory(task.directory, task.parents, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxRemoveDirectory ************
        // ***************************************************
        else if (task.command.ToLower() == "linuxremovedirectory")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxRemoveDirectory(task.directory, task.force, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxKillProcess ****************
        // ***************************************************
        else if (task.command.ToLower() == "linuxkillprocess")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // name, cmd, days and hours are passed as task text.
          RemoteTools.LinuxKillProcess(task.name, task.cmd, task.days, task.hours, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxOperatingSystemVersion *****
        // ***************************************************
        else if (task.command.ToLower() == "linuxoperatingsystemversion")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // version and distributorID come from the task.
          RemoteTools.LinuxOperatingSystemVersionValidation(task.version, task.distributorID, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxKernelVersion **************
        // ***************************************************
        else if (task.command.ToLower() == "linuxkernelversion")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxKernelVersionValidation(task.version, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** Exec ****************************
        // ***************************************************
        else if (task.command.ToLower() == "exec")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The result is stored but not checked here; any exit code handling happens inside
          // LinuxExec.
          result = RemoteTools.LinuxExec(task.shell, task.failureOnExitCode, task.successOnExitCode, task.waitForExit, task.description, task.processTimeout, task.workingDir, Program.remoteMachine, Program.credential, task.saveOutputToProperty, ref subText);

          Program.ignoreExitOnError = false;
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;
        }

        // ***************************************************
        // ***************** UnTar ***************************
        // ***************************************************
        else if (task.command.ToLower() == "linuxuntar")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.LinuxUnTar(task.file, task.target, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
          // Redirection is cleared after the untar helper returns.
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;
        }

        // ***************************************************
        // ***************** Tar *****************************
        // ***************************************************
        else if (task.command.ToLower() == "linuxtar")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          result = RemoteTools.LinuxTar(task.file, task.source, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
          Program.resultOutputToFile = string.Empty;
          Program.resultOutputToProperty = string.Empty;
        }

        // ***************************************************
        // ***************** LinuxCopy ***********************
        // ***************************************************
        else if (task.command.ToLower() == "linuxcopy")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxCopy(task.source, task.target, task.overwrite, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxRsyncCopy ******************
        // ***************************************************
        else if (task.command.ToLower() == "linuxrsynccopy")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // extraParameters, force and exclude are passed as task text.
          RemoteTools.LinuxRsyncCopy(task.source, task.target, task.extraParameters, task.force, task.exclude, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxWget ***********************
        // ***************************************************
        else if (task.command.ToLower() == "linuxwget")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The url, target and extraParameters come from the task.
          RemoteTools.LinuxWGet(task.url, task.target, task.extraParameters, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxCopyRemoteDirectoryToLocal *
        // ***************************************************
        else if (task.command.ToLower() == "linuxcopyremotedirectorytolocal")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // Eleven task fields drive this copy; no credential is passed.
          RemoteTools.LinuxCopyRemoteDirectoryToLocal(task.sourceDirectoryName, task.targetDirectoryName, task.overwrite, task.recursive, task.contains, task.searchPattern, task.searchPatternFile, task.exclude, task.emptyDirectories, task.fullPath, task.verbose, Program.remoteMachine, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxCopyLocalDirectoryToRemote **
        // ***************************************************
        else if (task.command.ToLower() == "linuxcopylocaldirectorytoremote")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // The local-to-remote copy takes the same fields except fullPath.
          RemoteTools.LinuxCopyLocalDirectoryToRemote(task.sourceDirectoryName, task.targetDirectoryName, task.overwrite, task.recursive, task.contains, task.searchPattern, task.searchPatternFile, task.exclude, task.emptyDirectories, task.verbose, Program.remoteMachine, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxCopyRemoteFileToLocal ******
        // ***************************************************
        else if (task.command.ToLower() == "linuxcopyremotefiletolocal")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // File copies take no credential and report through message by ref.
          RemoteTools.LinuxCopyRemoteFileToLocal(task.sourceFileName, task.targetFileName, task.overwrite, Program.remoteMachine, ref message, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxCopyLocalFileToRemote ******
        // ***************************************************
        else if (task.command.ToLower() == "linuxcopylocalfiletoremote")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          RemoteTools.LinuxCopyLocalFileToRemote(task.sourceFileName, task.targetFileName, task.overwrite, Program.remoteMachine, ref message, true);

          Program.ignoreExitOnError = false;
        }

        // ***************************************************
        // ***************** LinuxCopyDirectory **************
        // ***************************************************
        else if (task.command.ToLower() == "linuxcopydirectory")
        {
          if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

          // parentDirectory is passed as task text.
          RemoteTools.LinuxCopyDirectory(task.source, task.target, task.overwrite, task.parentDirectory, Program.remoteMachine, Program.credential, true);

          Program.ignoreExitOnError = false;
        }
        #endregion
      }

      #region Linux Settings
      // ***************************************************
      // ***************** LinuxModifyValueFromIniFile *****
      // ***************************************************
      if (task.command.ToLower() == "linuxmodifyvalueiniini")
      {
        // These three ini branches sit outside the Linux block, so they run whatever
        // Program.osType is.
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // section is passed for modify; the read branch passes largeSize instead.
        RemoteTools.LinuxModifyValueFromIniFile(task.file, task.key, task.value, task.section, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** LinuxWriteValueToIniFile ********
      // ***************************************************
      else if (task.command.ToLower() == "linuxwriteinifile")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        // append is read only by the write variant.
        RemoteTools.LinuxWriteValueFromIniFile(task.file, task.key, task.value, task.section, task.append, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
      }

      // ***************************************************
      // ***************** LinuxReadValueFromIniFile *******
      // ***************************************************
      else if (task.command.ToLower() == "linuxreadinifile")
      {
        if (task.ignoreExitOnError.ToLower() == "true") { Program.ignoreExitOnError = true; }

        RemoteTools.LinuxReadValueFromIniFile(task.file, task.key, task.largeSize, Program.remoteMachine, Program.credential);

        Program.ignoreExitOnError = false;
        // Redirection is cleared after the read.
        Program.resultOutputToFile = string.Empty;
        Program.resultOutputToProperty = string.Empty;
      }
      #endregion

      // Reached after every branch that did not return early. As noted at the top, the value is
      // false whenever a command was present.
      return success;
    }
  }
}
