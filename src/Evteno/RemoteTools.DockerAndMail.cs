/*
 * Validates arguments and runs one Docker action, or sends an email, on the machine given by
 * Program.remoteMachine, reporting each outcome through Program.logger. Docker normalizes its text
 * arguments, checks that the chosen action has the names it needs, and then builds a single
 * command string from Global text pieces. It runs that command through LinuxWindowsExec and turns
 * the exit code and output into a bool with DockerResultMessage. The two SendMail overloads take
 * defaults and server settings from Program fields, check them, and hand everything to
 * Tools.Misc.SendMail. That call returns an empty string on success and otherwise the error text
 * to log.
 */
using System;
using System.Linq;

namespace Evteno {
    public partial class RemoteTools {
        //Docker
        public static bool Docker(string containerName, string imageName, string containerNewName, string containerHostName,string extraParameters, string action, string shell, string imageFile, string volume, string env, string memory, string waitForExit, string force) {
            //Check String Null
            containerHostName = SetStringProperty(containerHostName, false, false);
            // Every text argument except force and extraParameters goes through SetStringProperty
            // before use, and waitForExit alone is passed true as the first flag, so
            // extraParameters reaches the run command exactly as the caller gave it.
            containerName = SetStringProperty(containerName, false, false);
            containerNewName = SetStringProperty(containerNewName, false, false);
            shell = SetStringProperty(shell, false, false);
            imageFile = SetStringProperty(imageFile, false, false);
            imageName = SetStringProperty(imageName, false, false);
            memory = SetStringProperty(memory, false, false);
            env = SetStringProperty(env, false, false);
            volume = SetStringProperty(volume, false, false);            
            // The empty-string fallback lets every later action.ToLower() call run without a null
            // check.
            action = SetStringProperty(action, false, false) ?? string.Empty;
            waitForExit = SetStringProperty(waitForExit, true, false);
            string cmdOutput = string.Empty;
            string cmd = string.Empty;
            // imageBool is the method's return value; it is set only inside a matched action
            // block, so an action that passes validation but matches no block returns false.
            bool imageBool = false;
            int exitCode = 0;
            bool forceBool=false;

            // Any non-empty waitForExit value, whatever it says, is replaced by the same
            // Global.norm constant before it reaches LinuxWindowsExec.
            if (!string.IsNullOrEmpty(waitForExit)) {
                waitForExit = Global.norm;
            }

            // force counts only when Tools.Misc.isBool accepts it; any other text, including
            // empty, leaves forceBool false, so removal checks whether the container is running.
            if (Tools.Misc.isBool(force)) {
                forceBool = Convert.ToBoolean(force);
            }
            Program.logger.WriteInfo(Global.docker_start);
            // The validation chain stops at the first failing rule, so only one error is logged
            // per call. This first rule needs a container or an image name unless the action is
            // images or removeimage, which work without either.
            if (string.IsNullOrEmpty(containerName)&&string.IsNullOrEmpty(imageName)&&action.ToLower()!=Global.docker_images&&action.ToLower()!=Global.docker_removeimage) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_nametag, 1);
                return false;
            } else if(string.IsNullOrEmpty(action)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_noaction, 1);
                return false;
            }else if(action.ToLower()==Global.docker_rename && (string.IsNullOrEmpty(containerNewName)||string.IsNullOrEmpty(containerName))) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_renameerror, 1);
                return false;
            } else if (action.ToLower() == Global.docker_exec&&string.IsNullOrEmpty(shell)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_shelleror, 1);
                return false;
            }else if(action.ToLower()==Global.docker_run&&string.IsNullOrEmpty(imageName)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_runerror, 1);
                return false;
            }else if(action.ToLower()==Global.docker_start&&string.IsNullOrEmpty(containerName)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_starterror, 1);
                return false;
            }else if (action.ToLower() == Global.docker_run && string.IsNullOrEmpty(shell)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_llrun, 1);
                return false;
            }else if(action.ToLower() == Global.docker_create&&string.IsNullOrEmpty(imageName)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_createerror, 1);
                return false;
            }else if(action.ToLower() == Global.docker_saveimage&&string.IsNullOrEmpty(imageFile)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_saveimerror, 1);
                return false;
            }else if(action.ToLower() == Global.docker_tag&&string.IsNullOrEmpty(imageName)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_tagerror, 1);
                return false;
            }else if(action.ToLower()==Global.docker_loadimage&&string.IsNullOrEmpty(imageFile)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.docker_loadimerror, 1);
                return false;
            }

            // Reaching this point means every rule held; the success alert is logged before any
            // command runs.
            Program.logger.WriteLineGreen(Global.alert_sucess, false);
            // Each action block below is a separate if, not an else-if. Each builds cmd from a
            // Global prefix plus the names, runs it through LinuxWindowsExec with the shared
            // cmdOutput, and stores the DockerResultMessage verdict in imageBool.
            if (action.ToLower() == Global.docker_loadimage) {
                Program.logger.WriteInfo(Global.docker_fload  + imageName + Global.docker_ffile + imageFile + Global.docker_fon + Program.remoteMachine + Global.docker_fclosee);                
                cmd = Global.docker_load + imageFile;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput);
            }

            if (action.ToLower() == Global.docker_tag) {
                Program.logger.WriteInfo(Global.docker_ftag + imageName + Global.docker_ffrom + imageFile + Global.docker_fathere + Program.remoteMachine + Global.docker_fclosee);
                cmd = Global.docker_tags + imageName + Global.docker_fem + imageFile;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput);
            }
            if (action.ToLower() == Global.docker_start) {
                Program.logger.WriteInfo(Global.docker_fstart+ containerName + Global.docker_fpon + Program.remoteMachine + Global.docker_fclosee);
                cmd = Global.docker_startt + containerName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput);
            }
            if (action.ToLower() == Global.docker_stop) {
                Program.logger.WriteInfo(Global.docker_fstop + containerName + Global.docker_fpin + Program.remoteMachine + Global.docker_fclosee);
                cmd = Global.docker_stopp + containerName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput);
            }

            if (action.ToLower() == Global.docker_restart) {
                Program.logger.WriteInfo(Global.docker_frestart + containerName + Global.docker_frestart_midle + Program.remoteMachine + Global.docker_frestart_end);
                cmd = Global.docker_restartt + containerName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput);
            }

            if (action.ToLower() == Global.docker_remove) {
                Program.logger.WriteInfo(Global.docker_fremove + containerName + Global.docker_fremove_middle + Program.remoteMachine + Global.docker_fremove_end);
                cmd = Global.docker_rm + containerName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput);
            }
            if (action.ToLower() == Global.docker_delete) {
                Program.logger.WriteInfo(Global.docker_fdelete + containerName + Global.docker_fremove_middle + Program.remoteMachine + Global.docker_fremove_end);
                cmd = Global.docker_delt + containerName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                // Only the delete action passes true as the last DockerResultMessage argument; the
                // other calls use the defaults or false there.
                imageBool = DockerResultMessage(exitCode, cmdOutput, true, "", "", true);
            }

            if (action.ToLower() == Global.docker_create) {
                Program.logger.WriteInfo(Global.docker_fcreate + containerName + Global.docker_fdelete_middle + Program.remoteMachine + Global.docker_fdelete_end);
                cmd = Global.docker_creates + containerName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput);
            }

            if (action.ToLower() == Global.docker_removecontainer) {
                Program.logger.WriteInfo(Global.docker_fremovec + containerName + Global.docker_fremovec_middle + Program.remoteMachine + Global.docker_fremovec_end);
                // Without force, a probe command runs first, and an exit code of 0 from it is
                // taken to mean the container is running, so removal is refused and false returned
                // before the remove command runs.
                if (!forceBool) {
                    cmd = Global.docker_isrunning + containerName;
                    exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                    if (exitCode == 0) {
                        Program.logger.WriteLineRed(Global.alert_start, false);
                        Program.logger.WriteLineError(Global.docker_fisrunning + containerName + Global.docker_fisrunning_end, 1);
                        return false;
                    }
                }
                // The same cmdOutput variable is passed again by ref after the probe, so the
                // remove command's output handling starts from whatever the probe left in it.
                cmd = Global.docker_removec + containerName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput);
            }

            if (action.ToLower() == Global.docker_rename) {
                Program.logger.WriteInfo(Global.docker_frename + containerName + Global.docker_frename_to + containerNewName + Global.docker_frename_on + Program.remoteMachine + Global.docker_frename_end);
                // The old and new names are joined with a single space after the rename prefix, so
                // a name with spaces would split into extra command words.
                cmd = Global.docker_renamee + containerName + " " + containerNewName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput);
            }

            if (action.ToLower() == Global.docker_images) {
                Program.logger.WriteInfo(Global.docker_fimages);
                // containerName may be empty here, because the first validation rule lets images
                // through without a name; the prefix is then run on its own.
                cmd = Global.docker_imagess + containerName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                // This is the only call that gives DockerResultMessage begin and finish markers,
                // which are used for the image listing output.
                imageBool = DockerResultMessage(exitCode, cmdOutput, false, Global.docker_images_begin, Global.docker_images_finish, false);
            }

            if (action.ToLower() == Global.docker_logs) {
                Program.logger.WriteInfo(Global.docker_flogs);
                cmd = Global.docker_logss + containerName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput, true);
            }

            if (action.ToLower()==Global.docker_removeimage) {
                Program.logger.WriteInfo(Global.docker_fremoveim);
                // removeimage runs a fixed command with no container or image name appended, which
                // is why validation does not require one.
                cmd = Global.docker_removeim;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput, true);
            }

            if (action.ToLower()==Global.docker_removelimage) {
                Program.logger.WriteInfo(Global.docker_fremovelim);
                cmd = Global.docker_removelim;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput,true,"","",false);
            }

            if (action.ToLower() == Global.docker_removeimagee) {
                Program.logger.WriteInfo(Global.docker_fremoveime + imageName + Global.docker_fon + Program.remoteMachine + Global.docker_fclosee);
                cmd = Global.docker_removeime + imageName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput, false,"","",false);
            }

            if (action.ToLower() == Global.docker_removelimagee) {
                Program.logger.WriteInfo(Global.docker_fremovelime);
                // This action appends containerName even though it is not among the actions the
                // first rule exempts from needing a name.
                cmd = Global.docker_removelime + containerName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput,true,"","",false);
            }

            if (action.ToLower() == Global.docker_pull) {
                Program.logger.WriteInfo(Global.docker_fpull + imageName + Global.docker_fpull_end);
                cmd = Global.docker_pulll + imageName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput, true);
            }

            if (action.ToLower() == Global.docker_push) {
                Program.logger.WriteInfo(Global.docker_fpush + imageName + Global.docker_fpush_end);
                cmd = Global.docker_pushh + imageName;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput, true);
            }

            if (action.ToLower() == Global.docker_exec) {
                Program.logger.WriteInfo(Global.docker_fexec + shell + Global.docker_fin + containerName + Global.docker_fat + Program.remoteMachine + Global.docker_frestart_end);
                cmd = Global.docker_execc + containerName + " " + shell;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput,true,"","",false);
            }

            // run gathers optional flags into extraParameters in a fixed order: memory first, then
            // each environment entry, then each volume, all placed before the image name.
            if (action.ToLower() == Global.docker_run) {
                Program.logger.WriteInfo(Global.docker_frun + containerName + Global.docker_fonh + imageName + Global.docker_fat + shell + Global.docker_fonth);
                if (!string.IsNullOrEmpty(memory)) {
                    // The memory value is wrapped between Global.docker_memory and
                    // Global.docker_end and appended as given, with no check on its format.
                    extraParameters = extraParameters + Global.docker_memory + memory + Global.docker_end;
                }
                if (!string.IsNullOrEmpty(env)) {
                    // env is split on ';' and each piece gets its own flag wrapper; for example
                    // "A=1;B=2" adds two entries. A trailing ';' leaves an empty last piece that
                    // still gets wrapped.
                    string[] parameters = env.Split(';');
                    foreach (string parameter in parameters) {
                        extraParameters = extraParameters + Global.docker_env + parameter + Global.docker_envend;
                    }
                }
                if (!string.IsNullOrEmpty(volume)) {
                    // volume uses the same ';' splitting as env, so "x:/a;y:/b" produces two
                    // volume entries and an empty piece is wrapped as well.
                    string[] parameters = volume.Split(';');
                    foreach (string parameter in parameters) {
                        extraParameters = extraParameters + Global.docker_volume + parameter + Global.docker_volumeend;
                    }
                }

                if (!string.IsNullOrEmpty(extraParameters)) {
                    // A trailing space is ensured so the extra flags stay separate from the image
                    // name that follows at 244; an empty extraParameters adds nothing and no
                    // space.
                    if (extraParameters[extraParameters.Length-1]!=' ') {
                        extraParameters = extraParameters + " ";
                    }
                }
                // Final shape: run prefix, host name, the text from Global.docker_frun_end,
                // container name, a space, the extra flags, the image name, a space, and the
                // shell.
                cmd = Global.docker_runn + containerHostName + Global.docker_frun_end + containerName + " " + extraParameters + imageName + " " + shell;
                exitCode = LinuxWindowsExec(cmd, ref cmdOutput, waitForExit, false);
                imageBool = DockerResultMessage(exitCode, cmdOutput,true);
            }

            // If validation passed but no block ran, this returns the initial false.
            return imageBool;
        }

        public static bool SendMail(string from, string to, string subject,string body, string attachFile,string htmlTemplateBodyFile,string isBodyHtml) {
            // Sends one message, filling from, to and subject from Program settings when they are
            // empty, and appending the logger's collected mail text to the body.
            from = SetStringProperty(from, true, false);
            to = SetStringProperty(to, true, false);
            subject = SetStringProperty(subject, true, false);
            body = SetStringProperty(body, true, false);
            attachFile = SetStringProperty(attachFile, true, false);
            htmlTemplateBodyFile = SetStringProperty(htmlTemplateBodyFile, true, false);
            isBodyHtml = SetStringProperty(isBodyHtml, false, false);
            string messageResult = string.Empty;
            string stringResult = string.Empty;
            bool isBool = false;
            // These fallbacks run before validation, so the checks at 279 fail only when both the
            // argument and the matching Program setting are empty.
            if (string.IsNullOrEmpty(from)) {
                from = Program.mailFrom;
            }
            if (string.IsNullOrEmpty(to)) {
                to = Program.mailTo;
            }
            if (string.IsNullOrEmpty(subject)) {
                subject = Program.mailSubject;
            }
            // isBodyHtml counts only if Tools.Misc.isBool accepts it; otherwise the body is sent
            // as not HTML.
            if (Tools.Misc.isBool(isBodyHtml)) {
                isBool = Convert.ToBoolean(isBodyHtml);
            }
            // stringResult only adds the template file name to the log line below and is not used
            // again.
            if (!string.IsNullOrEmpty(htmlTemplateBodyFile)) {
                stringResult = Global.sendmail_fhtml + htmlTemplateBodyFile + Global.sendmail_fhtmll;
            }
            Program.logger.WriteInfo(Global.sendmail_fmail_start + to + Global.sendmail_fsubj + subject+Global.sendmail_fbody + stringResult + Global.sendmail_fmail_end);
            if (string.IsNullOrEmpty(from)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.sendmail_nofrom, 1);
                return false;
            } else if (string.IsNullOrEmpty(to)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.sendmail_noto, 1);
                return false;
            } else if (string.IsNullOrEmpty(subject)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.sendmail_nosubject, 1);
                return false;
            }
            // An empty body becomes "" so the appends below always start from a string.
            if (string.IsNullOrEmpty(body)) {
                body = "";
            }
            // mailSSL and mailPort are checked with isBool and isNumber here because
            // Convert.ToBoolean and Convert.ToUInt16 are called on them at 341.
            if (string.IsNullOrEmpty(Program.mailServer)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.sendmail_noserver, 1);
                return false;
            } else if (Tools.Misc.isBool(Program.mailSSL) == false) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.sendmail_noserverssl, 1);
                return false;
            } else if (Tools.Misc.isNumber(Program.mailPort) == false) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.sendmail_noport, 1);
                return false;
            }
            if (!string.IsNullOrEmpty(attachFile)) {
                // Attachments may be separated by commas or semicolons; each name is trimmed and
                // blank entries such as the one in "a.txt;;b.txt" are skipped.
                string[] files = attachFile.Split(new[] { ',', ';' });
                if (files.Length > 0) {
                    foreach (string file in files) {
                        string filess = file.Trim();
                        if (!string.IsNullOrEmpty(filess)) {
                            // A file found locally is accepted at once; otherwise, when a remote
                            // machine is set, the file must exist there through IsFileExist, or
                            // the method returns false.
                            if (!System.IO.File.Exists(filess)) {
                                if (!string.IsNullOrEmpty(Program.remoteMachine)) {
                                    if (!IsFileExist(filess, Program.remoteMachine, Program.credential)) {
                                        Program.logger.WriteLineRed(Global.sendmail_filenexists, false);
                                        Program.logger.WriteLineError(Global.sendmail_fno + filess + Global.sendmail_fnoo, 1);
                                        return false;
                                    }
                                } else {
                                    // With no remote machine set, a missing local file is only
                                    // logged and the loop moves to the next file; sending still
                                    // goes ahead.
                                    Program.logger.WriteLineRed(Global.sendmail_fileerror, false);
                                    Program.logger.WriteLineError(Global.sendmail_fileerrorr, 1);
                                }
                            }
                        }
                    }
                }
            }
            // The template is read and appended only when the file exists locally; a missing
            // template is skipped with no message.
            if (!string.IsNullOrEmpty(htmlTemplateBodyFile) && System.IO.File.Exists(htmlTemplateBodyFile)) {
                body = body + System.IO.File.ReadAllText(htmlTemplateBodyFile);
            }

            // When the logger has collected text, it follows the body after a Global separator, or
            // becomes the whole body when the body is empty.
            if (!string.IsNullOrEmpty(Program.logger.mailCollection)) {
                if (!string.IsNullOrEmpty(body)) {
                    body = body + Global.sendmail_fmailreport + Program.logger.mailCollection;
                } else {
                    body = Program.logger.mailCollection;
                }
            }
            // attachFile is passed as the original untrimmed list, not the trimmed names checked
            // above.
            messageResult = Tools.Misc.SendMail(Program.mailServer, Convert.ToUInt16(Program.mailPort), Convert.ToBoolean(Program.mailSSL), Program.mailUserName, Program.mailUserPassword, from, to, subject, body, attachFile, isBool);

            // An empty result string from Tools.Misc.SendMail means the message was sent; any
            // other text is the error and is logged as such.
            if (string.IsNullOrEmpty(messageResult)) {
                Program.logger.WriteLineGreen(Global.sendmail_success,false);
                return true;
            } else {
                Program.logger.WriteLineRed(Global.sendmail_error, false);
                Program.logger.WriteLineError(messageResult, 1);
                return false;
            }
        }

        /// <summary>
        /// Sends to the configured sender and recipient only, with HTML turned off; unlike the
        /// longer overload it also requires a user name and password to be set.
        /// </summary>
        public static bool SendMail(string subject, string body, string attachFile) {
            subject = SetStringProperty(subject, true, false);
            body = SetStringProperty(body, true, false);
            string stringResult = string.Empty;
            // The sender and recipient come only from the settings, so each check fails with a
            // message pointing at the missing setting.
            if (string.IsNullOrEmpty(Program.mailFrom)) {
                Program.logger.WriteLineRed(Global.alert_start, false);
                Program.logger.WriteLineError(Global.mail_nofrom_setting, 1);
                return false;
            } else if (string.IsNullOrEmpty(Program.mailTo)) {
                Program.logger.WriteLineRed(Global.sendmail_noto, false);
                Program.logger.WriteLineError(Global.mail_noto_setting, 1);
                return false;
            }
            // An empty subject falls back to Program.mailSubject; if that setting is also empty,
            // the call fails.
            if (string.IsNullOrEmpty(subject)) {
                if (!string.IsNullOrEmpty(Program.mailSubject)) {
                    subject = Program.mailSubject;
                } else {
                    Program.logger.WriteLineRed(Global.sendmail_subject_empty, false);
                    Program.logger.WriteLineError(Global.sendmail_nosubject, 1);
                    return false;
                }
            }
            if (string.IsNullOrEmpty(body)) {
                body = "";
            }
            // The settings checks run in a fixed order and stop at the first failure: user name,
            // password, server, SSL flag, then port.
            if (string.IsNullOrEmpty(Program.mailUserName)) {
                Program.logger.WriteLineRed(Global.mail_nouser, false);
                Program.logger.WriteLineError(Global.mail_nouser_setting, 1);
                return false;
            } else if (string.IsNullOrEmpty(Program.mailUserPassword)) {
                Program.logger.WriteLineRed(Global.mail_password_empty, false);
                Program.logger.WriteLineError(Global.mail_password_setting, 1);
                return false;
            } else if (string.IsNullOrEmpty(Program.mailServer)) {
                Program.logger.WriteLineRed(Global.mail_noserver, false);
                Program.logger.WriteLineError(Global.mail_noserver_setting, 1);
                return false;
            } else if (Tools.Misc.isBool(Program.mailSSL) == false) {
                Program.logger.WriteLineRed(Global.mail_ssl_empty, false);
                Program.logger.WriteLineError(Global.mail_ssl_setting, 1);
                return false;
            } else if (Tools.Misc.isNumber(Program.mailPort) == false) {
                Program.logger.WriteLineRed(Global.mail_port_empty, false);
                Program.logger.WriteLineError(Global.mail_port_setting, 1);
                return false;
            } else if(System.IO.File.Exists(attachFile)==false) {
                Program.logger.WriteLineRed(Global.mail_readfile, false);
                Program.logger.WriteLineError(Global.mail_readfile_error, 1);
                return false;
            }
            // The same empty-string-means-success convention decides the result here as at 343.
            stringResult = Tools.Misc.SendMail(Program.mailServer, Convert.ToUInt16(Program.mailPort), Convert.ToBoolean(Program.mailSSL), Program.mailUserName, Program.mailUserPassword, Program.mailFrom, Program.mailTo, subject, body, attachFile,false);
            if (string.IsNullOrEmpty(stringResult)) {
                Program.logger.WriteLineGreen(Global.sendmail_success, false);
                return true;
            } else {
                Program.logger.WriteLineRed(Global.sendmail_error, false);
                Program.logger.WriteLineError(stringResult, 1);
                return false;
            }
        }

    }
}
