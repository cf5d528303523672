namespace Evteno
{
    /// <summary>
    /// Messages, commands and reply fragments of the Linux package, owner, environment, link and
    /// tar steps.
    /// </summary>
    internal static class strings
    {
        // Status words and joining pieces
        public const string FAIL = "FAILED";
        public const string SUCC = "SUCCESS";
        /// <summary>
        /// Joins a quoted value and a machine name. For example, INFO_LNX_CHOWN + "/opt" +
        /// ON_MACHINE + "srv1" + DOT gives "Changing owner of '/opt' on machine 'srv1'. ".
        /// </summary>
        public const string ON_MACHINE = "' on machine '";
        public const string DOT = "'. ";
        /// <summary>
        /// Closes the quote just like DOT does, so it takes the place of DOT when force is set and
        /// is not added after it.
        /// </summary>
        public const string FORCE = "' (force). ";
        public const string INFO_TO = "' to '";
        public const string INFO_AS = "' as '";

        // Step headers
        public const string INFO_LNX_UPDATEPACKAGE = "Updating package '";
        public const string INFO_LNX_CHOWN = "Changing owner of '";
        public const string INFO_LNX_ADDENV = "Adding environment variable '";
        public const string INFO_LNX_RMVENV = "Removing environment variable '";
        public const string INFO_LNK = "Linking '";
        public const string INFO_UNLNK = "Unlinking '";
        /// <summary>
        /// Archive messages are built as INFO_TAR + archive + INFO_TAR2 + source + INFO_TAR3, for
        /// example "Creating archive 'a.tar.bz2' from '/opt/app'. ".
        /// </summary>
        public const string INFO_TAR = "Creating archive '";
        public const string INFO_TAR2 = "' from '";
        public const string INFO_TAR3 = "'. ";

        // Missing task values: text + tasks file name + text
        public const string ERR_PACKAGE_IS_EMPTY = "Value of the required element 'name' in '";
        /// <summary>
        /// Each missing-value message places the tasks file name between its two parts, for example
        /// "Value of the required element 'name' in 'tasks.xml' is missing.".
        /// </summary>
        public const string ERR_PACKAGE_IS_EMPTY2 = "' is missing.";
        public const string ERR_PATH_IS_EMPTY = "Value of the required element 'path' in '";
        public const string ERR_PATH_IS_EMPTY2 = "' is missing.";
        public const string ERR_OWNER_IS_EMPTY = "Value of the required element 'owner' in '";
        public const string ERR_OWNER_IS_EMPTY2 = "' is missing.";
        /// <summary>
        /// Several pairs below carry the same text under different names, so the message alone does
        /// not show which step reported it.
        /// </summary>
        public const string ERR_NOTSPECIFIED = "Value of the required element 'name' in '";
        /// <summary>
        /// This one has no second part of its own; ERR_NOTSPECIFIED2 closes it too, because both
        /// second parts are the same text.
        /// </summary>
        public const string ERR_VALUE_NOTSPECIFIED = "Value of the required element 'value' in '";
        public const string ERR_NOTSPECIFIED2 = "' is missing.";
        public const string ERR_SRC_IS_EMPTY = "Value of the required element 'source' in '";
        public const string ERR_SRC_IS_EMPTY2 = "' is missing.";
        public const string ERR_TRGT_IS_EMPTY = "Value of the required element 'target' in '";
        public const string ERR_TRGT_IS_EMPTY2 = "' is missing.";
        public const string ERR_FILE_NOT_SPECIFIED = "Value of the required element 'file' in '";
        public const string ERR_FILE_NOT_SPECIFIED2 = "' is missing.";
        public const string ERR_FILE_NOT_SPECIFIED4 = "Value of the required element 'file' in '";
        public const string ERR_FILE_NOT_SPECIFIED6 = "' is missing.";
        public const string ERR_SRCLOC_NOT_SPECIFIED = "Value of the required element 'source' in '";
        public const string ERR_SRCLOC_NOT_SPECIFIED2 = "' is missing.";
        public const string ERR_MACHINE_NOT_SPECIFIED = "Value of the required element 'remoteMachine' in '";
        public const string ERR_MACHINE_NOT_SPECIFIED2 = "' is missing.";
        public const string ERR_MACHINE_NOT_SPECIFIED3 = "Value of the required element 'remoteMachine' in '";
        public const string ERR_MACHINE_NOT_SPECIFIED4 = "' is missing.";
        public const string ERR_MACHINE_NOT_SPECIFIED5 = "Value of the required element 'remoteMachine' in '";
        public const string ERR_MACHINE_NOT_SPECIFIED6 = "' is missing.";
        public const string ERR_MACHINE_IS_EMPTY = "Value of the required element 'remoteMachine' in '";
        public const string ERR_MACHINE_IS_EMPTY2 = "' is missing.";
        public const string ERR_MACHINE_NOSPECIFIED = "Value of the required element 'remoteMachine' in '";
        public const string ERR_MACHINE_NOSPECIFIED2 = "' is missing.";
        public const string ERR_MACHSPEC = "Value of the required element 'remoteMachine' in '";
        public const string ERR_MACHSPEC2 = "' is missing.";

        // Package update: apt-get on Ubuntu, yum on CentOS; the reply fragments are lower case
        // because the output is lowered before the search.
        public const string LINUX_UPDATE_WAIT = "true";
        /// <summary>
        /// apt-get install name -y. -y answers yes to every prompt so the command runs without
        /// input, and installing a package that is already present upgrades it to the newest
        /// version.
        /// </summary>
        public const string LINUX_INSTALL_UBUNTU = "apt-get install ";
        public const string LINUX_INSTALL_UBUNTU2 = " -y";
        /// <summary>
        /// apt-get prints this after the package name, so the fragment is matched without the name.
        /// </summary>
        public const string LINUX_ALREADY_INSTALLED = "is already the newest version";
        public const string LINUX_INSTALLED_UBUNTU = "";
        /// <summary>
        /// apt-get prints this after a package name when a package installed as a dependency is now
        /// marked as installed by hand.
        /// </summary>
        public const string LINUX_INSTALLED_UBUNTU2 = " set to manually installed";
        public const string LINUX_NOTFOUND_UBUNTU = "unable to locate package";
        public const string LINUX_UNAVAILABLE_UBUNTU = "has no installation candidate";
        public const string LINUX_INSTALL_CENTOS = "yum install ";
        public const string LINUX_INSTALL_CENTOS2 = " -y";
        /// <summary>
        /// Joined as "package " + name + "-", so the package "curl" gives the fragment "package
        /// curl-", which matches the start of the versioned name in the lowered yum output.
        /// </summary>
        public const string LINUX_ALREADY_INSTALLED_CENTOS = "package ";
        public const string LINUX_ALREADY_INSTALLED_CENTOS2 = "-";
        /// <summary>
        /// yum prints this when there is nothing to install or update.
        /// </summary>
        public const string LINUX_UPDATED_CENTOS = "nothing to do";
        public const string LINUX_INSTALLED_CENTOS = "package matching ";
        public const string LINUX_INSTALLED_CENTOS2 = "-";
        public const string LINUX_NOTFOUND_CENTOS = "no package ";
        /// <summary>
        /// yum prints this when it cannot reach a usable repository, which is why it maps to the
        /// unavailable message and not to the not-found message.
        /// </summary>
        public const string LINUX_UNAVAILABLE_CENTOS = "cannot find a valid baseurl";
        public const string LINUX_UPDATEPACKAGE_ALREADY = "The package '";
        public const string LINUX_UPDATEPACKAGE_ALREADY2 = "' is already installed and up to date.";
        public const string LINUX_UPDATEPACKAGE_NOT_FOUND = "The package '";
        public const string LINUX_UPDATEPACKAGE_NOT_FOUND2 = "' was not found in the package sources.";
        public const string LINUX_UPDATEPACKAGE_UNAVAILABLE = "The package '";
        public const string LINUX_UPDATEPACKAGE_UNAVAILABLE2 = "' is not available for installation.";
        public const string LINUX_UPDATEPACKAGE_ERROR = "Failed to update the package '";
        public const string LINUX_UPDATEPACKAGE_ERROR2 = "':";

        // chown owner path [-v] [-R]
        public const string LINUX_CHOWN = "chown ";
        public const string LINUX_VERBOSE = " -v";
        public const string LINUX_RECURSIVE = " -R";
        public const string LINUX_CHOWN_WAIT = "true";
        public const string LINUX_CHOWN_ERROR_INVALID_USER = "invalid user";
        /// <summary>
        /// chown starts its error lines with this prefix, so the prefix is how its error text is
        /// told apart from the rest of the output.
        /// </summary>
        public const string LINUX_CHOWN_ERROR8 = "chown: ";
        public const string LINUX_CHOWN_ERROR_DOESNOT_EXIST = "Cannot change the owner of '";
        public const string LINUX_CHOWN_ERROR_DOESNOT_EXIST2 = "': the user or group does not exist.";
        public const string LINUX_CHOWN_ERROR_NOTDONE = "Could not change the owner of '";
        public const string LINUX_CHOWN_ERROR_NOTDONE2 = "'.";
        public const string LINUX_CHOWN_ERROR3 = "': ";

        // Environment variables: ~/.profile (sh) where it exists, else ~/.cshrc (csh); SFTP paths
        // without a leading slash start in the user's home folder.
        public const string LINUX_PROFILE_PATH = ".profile";
        public const string CENTOS_PROFILE_PATH = ".cshrc";
        /// <summary>
        /// The sh form is export NAME=value and the csh form is setenv NAME value, which is why
        /// each profile file has its own prefix.
        /// </summary>
        public const string LINUX_ADDENV1 = "export ";
        public const string LINUX_ADDENV1_ALT = "setenv ";
        public const string LINUX_APPEND = "false";
        public const string LINUX_ADDENV2 = "true";
        public const string LINUX_ADDENV3 = "false";
        public const string LINUX_ADDENV2_ALT = "true";
        public const string LINUX_ADDENV3_ALT = "false";
        public const string LINUX_OVERWRITE = "true";
        public const string LINUX_ENV_READ_ERROR = "false";
        /// <summary>
        /// LINUX_NEWLINE and LINUX_TRAILCHAR are the same single character, while NEWLINE is two,
        /// so splitting on NEWLINE leaves a file that uses only line feeds in one piece.
        /// </summary>
        public const string LINUX_NEWLINE = "\n";
        public const string NEWLINE = "\r\n";
        public const string LINUX_TRAILCHAR = "\n";
        public const string LINUX_ADDENV_ERROR = "Could not add the environment variable '";
        public const string LINUX_ADDENV_ERROR2 = "'.";
        public const string ERR_READ_ENVSH = "Could not read the environment file '";
        public const string ERR_READ_ENVSH2 = "', or it is empty.";
        public const string ERR_METHOD_REMENV = "Failed to process the environment file '";
        public const string ERR_METHOD_REMENV2 = "': ";
        public const string ERR_FIND_ENV = "The environment file would be empty after the removal, so it was left unchanged.";
        public const string LINUX_ENV_UPDATE = "Could not update the environment file '";
        public const string LINUX_ENV_UPDATE2 = "'.";
        /// <summary>
        /// Reported as the status word in place of FAILED when the variable is not in the file.
        /// </summary>
        public const string LINUX_ENV_NOTFOUND = "NOT FOUND";
        public const string LINUX_ENV_NOTFOUND1 = "The variable '";
        public const string LINUX_ENV_NOTFOUND2 = "' was not found in '";
        public const string LINUX_ENV_NOTFOUND3 = "' on machine '";
        public const string LINUX_ENV_NOTFOUND4 = "'.";

        // ln source target -s [-f] [-n]
        public const string LINUX_LINK = "ln ";
        /// <summary>
        /// -s makes a symbolic link. -f replaces an existing target. -n treats a target that is a
        /// link to a directory as a plain file, so the new link replaces it instead of being
        /// created inside it.
        /// </summary>
        public const string LINUX_LINK0 = " -s";
        public const string LINUX_FORCE0 = " -f";
        public const string LINUX_FORCE = " -n";
        public const string LINUX_LINK_WAIT = "true";
        /// <summary>
        /// Kept in the case the tools print it, not lowered like the package reply fragments.
        /// </summary>
        public const string LINUX_LINK_ERROR_INVALID_SRC = "No such file or directory";
        /// <summary>
        /// ln starts its error lines with this prefix.
        /// </summary>
        public const string LINUX_LINK_ERROR8 = "ln: ";
        public const string ERR_SRC = "Could not link '";
        public const string ERR_SRC2 = "': the target folder does not exist.";
        public const string ERR_CHOWN_LINK = "Could not link '";
        public const string ERR_CHOWN_LINK4 = "'.";

        // unlink file
        public const string LINUX_UNLINK = "unlink ";
        public const string LINUX_UNLINK_WAIT = "true";
        public const string LINUX_UNLINK_ERROR_INVALID_FILE = "No such file or directory";
        /// <summary>
        /// unlink starts its error lines with this prefix; "No such file or directory" after it
        /// means the link does not exist.
        /// </summary>
        public const string LINUX_UNLINK_ERROR8 = "unlink: ";
        public const string DEL_FILE = "The link '";
        public const string DEL_FILE2 = "' does not exist.";
        public const string DEL_UNLINK = "Could not unlink '";
        public const string DEL_UNLINK2 = "': ";
        public const string DEL_NOMESSAGE = "'.";

        // tar -cjf file.tar.bz2 source
        public const string LINUX_TARBZ2 = ".bz2";
        public const string LINUX_TARBZ2Ext = ".tar.bz2";
        /// <summary>
        /// -c creates, -j compresses with bzip2 and -f takes the next word as the archive name, for
        /// example tar -cjf a.tar.bz2 /opt/app.
        /// </summary>
        public const string LINUX_TAR_CMD = "tar -cjf ";
        public const string LINUX_TAR_CMD_WAIT = "true";
        /// <summary>
        /// Kept in the case tar prints it; this text selects the permission-denied message over the
        /// general one.
        /// </summary>
        public const string LINUX_TAR_ERROR_INVALID_USER = "Permission denied";
        public const string LINUX_TAR_ERROR8 = "tar: ";
        public const string LINUX_TAR_ERROR1 = "Could not create the archive '";
        public const string LINUX_TAR_ERROR2 = "' from '";
        public const string LINUX_TAR_ERROR3 = "': permission denied.";
        public const string LINUX_TAR_ERROR5 = "': ";
        public const string LINUX_TAR_ERROR10 = "'.";
    }
}
