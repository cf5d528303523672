namespace Evteno
{
    /// <summary>
    /// Messages, action keywords and commands of the docker and mail steps. The action keywords
    /// are lower case: the task's action is lowered before it is compared.
    /// </summary>
    internal static class Global
    {
        // Status words
        public const string alert_start = "FAILED";
        public const string alert_sucess = "OK";

        // waitForExit used for every docker command once the task gives one
        public const string norm = "true";

        // Action keywords (task attribute action); docker_start also heads the step
        public const string docker_start = "start";
        public const string docker_stop = "stop";
        public const string docker_restart = "restart";
        public const string docker_run = "run";
        public const string docker_exec = "exec";
        public const string docker_create = "create";
        public const string docker_rename = "rename";
        public const string docker_remove = "remove";
        public const string docker_delete = "delete";
        public const string docker_removecontainer = "removecontainer";
        public const string docker_images = "images";
        public const string docker_logs = "logs";
        public const string docker_pull = "pull";
        public const string docker_push = "push";
        public const string docker_tag = "tag";
        public const string docker_loadimage = "loadimage";
        public const string docker_saveimage = "saveimage";
        public const string docker_removeimage = "removeimage";
        public const string docker_removelimage = "removeallimages";
        public const string docker_removeimagee = "deleteimage";
        public const string docker_removelimagee = "forcedeleteimage";

        // Commands; the name or operand is appended
        public const string docker_load = "docker load -i ";
        public const string docker_tags = "docker tag ";
        /// <summary>
        /// A single space between the source and target image of "docker tag", e.g. "docker tag
        /// app:1 repo/app:1".
        /// </summary>
        public const string docker_fem = " ";
        public const string docker_startt = "docker start ";
        public const string docker_stopp = "docker stop ";
        public const string docker_restartt = "docker restart ";
        /// <summary>
        /// Without -f, docker rm refuses a running container.
        /// </summary>
        public const string docker_rm = "docker rm ";
        /// <summary>
        /// With -f, docker rm kills and removes a running container. The removecontainer command
        /// below is the same text.
        /// </summary>
        public const string docker_delt = "docker rm -f ";
        public const string docker_creates = "docker create ";
        /// <summary>
        /// docker top fails for a container that is not running, so a successful call shows that
        /// the container runs.
        /// </summary>
        public const string docker_isrunning = "docker top ";
        public const string docker_removec = "docker rm -f ";
        public const string docker_renamee = "docker rename ";
        public const string docker_imagess = "docker images ";
        public const string docker_logss = "docker logs ";
        /// <summary>
        /// docker image prune asks for confirmation. -f answers it, because a remote run has nobody
        /// to type an answer.
        /// </summary>
        public const string docker_removeim = "docker image prune -f";
        /// <summary>
        /// -a also removes images that no container uses, not only dangling ones.
        /// </summary>
        public const string docker_removelim = "docker image prune -a -f";
        public const string docker_removeime = "docker rmi ";
        /// <summary>
        /// -f forces the removal of an image that docker would otherwise keep because it is still
        /// referenced.
        /// </summary>
        public const string docker_removelime = "docker rmi -f ";
        public const string docker_pulll = "docker pull ";
        public const string docker_pushh = "docker push ";
        public const string docker_execc = "docker exec ";
        /// <summary>
        /// -d returns as soon as the container starts. -i and -t keep stdin and a terminal open, so
        /// a shell started in the container stays up.
        /// </summary>
        public const string docker_runn = "docker run -dit --hostname ";
        /// <summary>
        /// Each piece starts with a space so the pieces can be joined directly, e.g. "docker run
        /// -dit --hostname web --name web".
        /// </summary>
        public const string docker_frun_end = " --name ";
        public const string docker_memory = " --memory ";
        public const string docker_end = " ";
        /// <summary>
        /// The quotes keep an entry with spaces as one shell argument, e.g. ' -e "NAME=a b" '.
        /// </summary>
        public const string docker_env = " -e \"";
        public const string docker_envend = "\" ";
        /// <summary>
        /// This uses the same quoting for a mapping, e.g. ' -v "/host/dir:/data" '.
        /// </summary>
        public const string docker_volume = " -v \"";
        public const string docker_volumeend = "\" ";

        // Input errors
        public const string docker_nametag = "A 'containerName' or an 'imageName' is required for this action.";
        public const string docker_noaction = "No 'action' was given for the docker step.";
        public const string docker_renameerror = "The rename action needs both 'containerName' and 'containerNewName'.";
        public const string docker_shelleror = "The exec action needs a 'shell' command to run in the container.";
        public const string docker_runerror = "The run action needs an 'imageName'.";
        public const string docker_llrun = "The run action needs a 'shell' command to start in the container.";
        public const string docker_starterror = "The start action needs a 'containerName'.";
        public const string docker_createerror = "The create action needs an 'imageName'.";
        public const string docker_saveimerror = "The saveimage action needs an 'imageFile'.";
        public const string docker_tagerror = "The tag action needs an 'imageName'.";
        public const string docker_loadimerror = "The loadimage action needs an 'imageFile'.";

        // Action headers
        public const string docker_fclosee = "' ... ";
        public const string docker_fon = "' on machine '";
        public const string docker_fload = "Loading image '";
        public const string docker_ffile = "' from file '";
        public const string docker_ftag = "Tagging image '";
        public const string docker_ffrom = "' as '";
        public const string docker_fathere = "' on machine '";
        public const string docker_fstart = "Starting container '";
        public const string docker_fpon = "' on machine '";
        public const string docker_fstop = "Stopping container '";
        public const string docker_fpin = "' on machine '";
        public const string docker_frestart = "Restarting container '";
        public const string docker_frestart_midle = "' on machine '";
        public const string docker_frestart_end = "' ... ";
        public const string docker_fremove = "Removing container '";
        public const string docker_fremove_middle = "' on machine '";
        public const string docker_fremove_end = "' ... ";
        public const string docker_fdelete = "Deleting container '";
        public const string docker_fcreate = "Creating container '";
        public const string docker_fdelete_middle = "' on machine '";
        public const string docker_fdelete_end = "' ... ";
        public const string docker_fremovec = "Removing container '";
        public const string docker_fremovec_middle = "' on machine '";
        public const string docker_fremovec_end = "' ... ";
        public const string docker_fisrunning = "The container '";
        /// <summary>
        /// The force attribute named here is spelled the way the task file gives it.
        /// </summary>
        public const string docker_fisrunning_end = "' is running: stop it first or set force=\"true\".";
        public const string docker_frename = "Renaming container '";
        public const string docker_frename_to = "' to '";
        public const string docker_frename_on = "' on machine '";
        public const string docker_frename_end = "' ... ";
        public const string docker_fimages = "Listing images ... ";
        public const string docker_images_begin = "IMAGES:";
        public const string docker_images_finish = "DONE";
        public const string docker_flogs = "Reading container logs ... ";
        public const string docker_fremoveim = "Removing dangling images ... ";
        public const string docker_fremovelim = "Removing all unused images ... ";
        public const string docker_fremoveime = "Removing image '";
        public const string docker_fremovelime = "Force removing image ... ";
        public const string docker_fpull = "Pulling image '";
        public const string docker_fpull_end = "' ... ";
        public const string docker_fpush = "Pushing image '";
        public const string docker_fpush_end = "' ... ";
        public const string docker_fexec = "Running '";
        public const string docker_fin = "' in container '";
        public const string docker_fat = "' on machine '";
        public const string docker_frun = "Running container '";
        public const string docker_fonh = "' from image '";
        public const string docker_fonth = "' ... ";

        // sendmail step
        public const string sendmail_fmail_start = "Sending mail to '";
        public const string sendmail_fsubj = "' with subject '";
        public const string sendmail_fbody = "'";
        public const string sendmail_fhtml = " using the HTML template '";
        public const string sendmail_fhtmll = "'";
        public const string sendmail_fmail_end = " ... ";
        /// <summary>
        /// CRLF line breaks, as mail text uses, set the report apart from the body above it.
        /// </summary>
        public const string sendmail_fmailreport = "\r\n\r\n---- Evteno report ----\r\n";
        public const string sendmail_nofrom = "No sender: give 'from' in the step or in setMailCertificate.";
        public const string sendmail_noto = "No recipient: give 'to' in the step or in setMailCertificate.";
        public const string sendmail_nosubject = "No subject: give 'subject' in the step or in setMailCertificate.";
        /// <summary>
        /// This placeholder is used when the subject is missing.
        /// </summary>
        public const string sendmail_subject_empty = "NO SUBJECT";
        public const string sendmail_noserver = "No mail server: set 'mailServer' with setMailCertificate.";
        public const string sendmail_noserverssl = "The mail 'SSL' setting must be true or false.";
        public const string sendmail_noport = "The mail 'port' setting must be a number.";
        public const string sendmail_filenexists = "FILE NOT FOUND";
        public const string sendmail_fno = "The attachment '";
        public const string sendmail_fnoo = "' was found neither locally nor on the remote machine.";
        public const string sendmail_fileerror = "FILE NOT FOUND";
        public const string sendmail_fileerrorr = "An attachment was not found locally and no remote machine is set.";
        public const string sendmail_success = "SENT";
        public const string sendmail_error = "FAILED";

        // Mail notification settings
        public const string mail_nofrom_setting = "No sender: set 'from' with setMailCertificate.";
        public const string mail_noto_setting = "No recipient: set 'to' with setMailCertificate.";
        public const string mail_nouser = "NO USER";
        public const string mail_nouser_setting = "No mail user: set 'userName' with setMailCertificate.";
        public const string mail_password_empty = "NO PASSWORD";
        public const string mail_password_setting = "No mail password: set 'userPassword' with setMailCertificate.";
        public const string mail_noserver = "NO SERVER";
        public const string mail_noserver_setting = "No mail server: set 'mailServer' with setMailCertificate.";
        public const string mail_ssl_empty = "BAD SSL SETTING";
        public const string mail_ssl_setting = "The 'SSL' setting of setMailCertificate must be true or false.";
        public const string mail_port_empty = "BAD PORT";
        public const string mail_port_setting = "The 'port' setting of setMailCertificate must be a number.";
        public const string mail_readfile = "FILE NOT FOUND";
        public const string mail_readfile_error = "The file to attach was not found.";
    }
}
