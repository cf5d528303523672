/*
 * Opens a WMI connection to the root\CIMV2 namespace of a local or remote machine and keeps it in
 * a shared static scope for other code to use. Connect first runs ValidAuthentication, which
 * checks the machine name, user name and OS type held on Program, and ends the process when either
 * of the first two is empty. The first Connect overload copies its arguments into both this class
 * and Program before handing off to the second, so validation and connection see the same values.
 * The debug flag controls how much is logged; in Connect, a false value silences logging.
 */
using System.Management;
using System;
using Evteno;

namespace Tools
{
    public class WMIConn
    {
        static string remoteMachine;
        /// <summary>
        /// Shared scope that other code reads; each Connect call replaces it, even when the new
        /// connection then fails.
        /// </summary>
        public static ManagementScope manScope;

        /// <summary>
        /// Reads only Program fields, so callers of the second Connect overload must have set
        /// Program.remoteMachine and Program.credential beforehand. A true debug writes only the
        /// error line; a false debug also prints the message in red first.
        /// </summary>
        public static void ValidAuthentication(bool debug = true)
        {
            if (string.IsNullOrEmpty(Program.remoteMachine))
            {
                if (debug)
                {
                    Program.logger.WriteLineError("Remote machine parameter is missing", 1);
                }
                else
                {
                    Program.logger.WriteLineRed("Remote machine parameter is missing", false);
                    Program.logger.WriteLineError("Remote machine parameter is missing", 1);
                }
                // An empty machine name ends the process with exit code 1 here rather than
                // returning to the caller; the empty user name check below does the same.
                Environment.Exit(1);
            }

            if (string.IsNullOrEmpty(Program.credential.UserName))
            {
                if (debug)
                {
                    Program.logger.WriteLineError("Username parameter is missing", 1);
                }
                else
                {
                    Program.logger.WriteLineRed("Username parameter is missing", false);
                    Program.logger.WriteLineError("Username parameter is missing", 1);
                }
                Environment.Exit(1);
            }

            if (string.IsNullOrEmpty(Program.osType))
            {
                if (debug)
                {
                    Program.logger.WriteLineError("OsType parameter is missing", 1);
                }
                else
                {
                    Program.logger.WriteLineRed("OsType parameter is missing", false);
                    Program.logger.WriteLineError("OsType parameter is missing", 1);
                }
            }

            // The comparison is lowercased, so values such as "Windows" or "LINUX" pass; only
            // windows, linux and oracle are accepted.
            if (Program.osType.ToLower() != "windows" &&
                Program.osType.ToLower() != "linux" &&
                Program.osType.ToLower() != "oracle")
            {
                if (debug)
                {
                    Program.logger.WriteLineError("OsType must be Windows or Linux", 1);
                }
                else
                {
                    Program.logger.WriteLineRed("OsType must be Windows or Linux", false);
                    Program.logger.WriteLineError("OsType must be Windows or Linux", 1);
                }
            }
        }

        public static string RemoteMachine
        {
            get
            {
                return remoteMachine;
            }
            set
            {
                remoteMachine = value;
            }
        }

        /// <summary>
        /// Writing into Program as well as RemoteMachine lets ValidAuthentication, which reads
        /// Program, validate the same machine and user that the second overload then connects to.
        /// </summary>
        public static bool Connect(string remoteMachine, System.Net.NetworkCredential credential, bool debug = true)
        {
            RemoteMachine = remoteMachine;

            Program.remoteMachine = remoteMachine;
            Program.credential.UserName = credential.UserName;
            Program.credential.Password = credential.Password;
            return Connect(credential, debug);
        }

        /// <summary>
        /// The address comes from the static remoteMachine field, not from Program.remoteMachine,
        /// so it is whatever RemoteMachine was last set to.
        /// </summary>
        public static bool Connect(System.Net.NetworkCredential credential, bool debug = true)
        {
            ValidAuthentication(debug);

            if (debug)
            {
                Program.logger.WriteInfo("Connect to: " + remoteMachine + "...");
            }

            if (manScope != null && manScope.IsConnected)
            {
                manScope.Clone();
                manScope = null;
            }

            try
            {
                ConnectionOptions options = new ConnectionOptions();
                options.EnablePrivileges = true;

                if (string.IsNullOrEmpty(remoteMachine) || (remoteMachine.ToLower() == "." || remoteMachine == "(local)" || remoteMachine.ToLower() == "localhost"))
                {
                    remoteMachine = "127.0.0.1";
                }
                else
                {
                    // Credentials go only on remote connections, because WMI does not accept user
                    // credentials for local connections.
                    options.Username = credential.UserName;
                    options.Password = credential.Password;
                }
                // For a machine named srv01 this builds the path \\srv01\root\CIMV2.
                manScope = new ManagementScope(string.Format(@"\\{0}\root\CIMV2", remoteMachine), options);

                manScope.Connect();
            }
            catch (Exception ex)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("ERROR", false);
                }

                // Errors are told apart by substrings of the exception message, and each check
                // stands alone, so a message holding more than one phrase prints each matching
                // hint.
                if (ex.Message.Contains("The RPC server is unavailable"))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineErrorWithoutExit("Không kết nối được với máy " +
                                                                 remoteMachine + " trong file " +
                                                                 Program.tasksFileName + ". Hãy kiểm tra xem thông tin máy đích có bị sai không.");
                    }
                }

                if (ex.Message.Contains("Access is denied"))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineErrorWithoutExit("Không kết nối được với máy " +
                                                                 remoteMachine + ". Vui lòng kiểm tra lại thông tin: ");
                        Program.logger.WriteLineErrorWithoutExit("    + Tài khoản và mật khẩu được phân quyền không chính xác.");
                        Program.logger.WriteLineErrorWithoutExit("    + Máy khách (ví dụ như 10.10.8.161) không được cấp phép để truy cập vào máy đích");
                        Program.logger.WriteLineErrorWithoutExit("    + Máy đích chưa được bật dịch vụ Remote Management.");
                        Program.logger.WriteLineErrorWithoutExit("    + Tường lửa của máy đích đang chặn kết nối.");
                    }
                }

                if (ex.Message.Contains("Invalid namespace"))
                {
                    if (debug)
                    {
                        Program.logger.WriteLineErrorWithoutExit("Không kết nối được với máy " +
                                                                 remoteMachine + " trong file " +
                                                                 Program.tasksFileName + ". Hãy kiểm tra máy đích đã cài Microsoft .NET Framework 4 hoặc lớn hơn chưa.");
                    }
                }

                // With ignoreExitOnErrorForce set, the method returns before the exception text is
                // written through WriteLineError with code 1.
                if (Program.ignoreExitOnErrorForce)
                {
                    return false;
                }

                if (debug)
                {
                    Program.logger.WriteLineError(ex.Message, 1);
                }

                return false;
            }

            // Reached only when Connect did not throw; IsConnected is checked again and decides
            // the return value.
            if (!manScope.IsConnected)
            {
                if (debug)
                {
                    Program.logger.WriteLineRed("FAILED", false);
                    Program.logger.WriteLineError("Không kết nối được với máy " + remoteMachine + ".", 1);
                }

                return false;
            }
            else
            {
                if (debug)
                {
                    Program.logger.WriteLineGreen("SUCCESS", false);
                }

                return true;
            }
        }
    }

}
