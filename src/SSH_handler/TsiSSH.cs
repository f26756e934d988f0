/*
 * Moves files between the local disk and a remote tally unit over SFTP, lists and manages the
 * unit's files, and runs shell commands on it over SSH, with every unit addressed by its IP. Most
 * routines follow one path: validate names and trailing separators, get a client from connect
 * (which looks up the stored root credentials for the IP), translate the remote directory with
 * RemotePath for that IP, do the work, then disconnect a client they opened themselves. A static
 * per-IP prefix cache is filled by SetupSystemTallyPath and read by GetRemotePath, so prefixes are
 * applied only after the setup call for that IP. Local and remote directories must end in a
 * separator because file names are joined to them by plain concatenation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using TallyConsoleApplication;

namespace TallyConsoleApplication.SSH_handler
{
    /// <summary>
    /// Instances hold no fields of their own; all shared state, including the path cache and the
    /// default password, is in static members, so every instance sees the same values.
    /// </summary>
    public class TsiSSH
    {
        #region Default Paths
        /// <summary>
        /// The superuser and user names both take the same root user from Constants. The password
        /// field can be overwritten through the DefaultTSI4000Password setter, and that change
        /// applies to every instance.
        /// </summary>
        public static string default_TSI4000_superuser = Constants.tsi4000_default_user_root;
        public static string default_TSI4000_user = Constants.tsi4000_default_user_root;
        public static string default_TSI4000_pw = Constants.tsi4000_default_pssword_root;
        /// <summary>
        /// Name of the executable whose last write time GetTsiFirmwareTimestamp reads from
        /// default_run_directory.
        /// </summary>
        public static string default_TSI4000_executable_name = "TSI40V1";
        /// <summary>
        /// Looked up under default_log_directory by GetTsiFirmwareProperties; its name and
        /// extension also form the name of the local copy.
        /// </summary>
        public static string default_TSI4000_firmware_properties_file = "firmware_properties.txt";
        /// <summary>
        /// Every directory constant ends in '/', which ValidatePathTermination requires and which
        /// lets callers append file names directly. default_template_directory is the remote target
        /// for template uploads and template size queries.
        /// </summary>
        public static string default_template_directory = "/home/TSICFG/";
        public static string default_tc2_directory = "/home/TSICFG/TC2/";
        /// <summary>
        /// Holds the same string as default_tc2_directory.
        /// </summary>
        public static string default_tsiroot_directory = "/home/TSICFG/TC2/";
        public static string default_log_directory = "/home/TSILOG/";
        /// <summary>
        /// default_tsisys_directory is the directory that GetSystemTallyPath probes when bcs is
        /// false.
        /// </summary>
        public static string default_tsisys_directory = "/root/TSISYS/";
        public static string default_run_directory = "/root/TSIRUN/";
        public static string default_install_directory = "/root/TSIRUN/INSTALL/";
        /// <summary>
        /// default_root_directory and default_home_directory are the only two prefixes that
        /// GetRemotePath rewrites; a path that contains neither of them is returned unchanged.
        /// </summary>
        public static string default_root_directory = "/root/";
        public static string default_home_directory = "/home/";
        /// <summary>
        /// Probed by GetSystemTallyPath when bcs is true, and returned as the path prefix when it
        /// exists on the unit.
        /// </summary>
        public static string default_bcs_gardadex_directory = $"/gardadex/tally/";
        public static string default_tsiroot_file = "TSIROOT.TXT";
        public static string default_tsi_config_file = "TSI-Default.tc2";
        public static string default_certificate_directory = $"/opt/app/rosscert/";
        public static string default_certificate_file = "cert.pem";
        public static string default_tsiview_list = Constants.default_tsiview_list;
        /// <summary>
        /// A remote file with this extension may be missing: TsiSSHdownload then neither logs an
        /// error nor calls Utils.Breakpoint.
        /// </summary>
        public static string default_extension_file_extension = ".ext";
        #endregion
        #region other

        /// <summary>
        /// Maps an IP string to its path prefix. It is static, so all instances share one cache.
        /// SetupSystemTallyPath adds an entry only for an IP that has none, and GetRemotePath reads
        /// it.
        /// </summary>
        private static Dictionary<string, string> TsiPath = new Dictionary<string, string>();

        /// <summary>
        /// Groups the arguments of one transfer. The TsiInfo overloads of TsiSSHupload and
        /// TsiSSHdownload read ip, remotePath, remoteFile, localPath and localFile from it.
        /// </summary>
        public struct TsiInfo
        {
            public string ip;
            public string hostname;
            public int sshport;

            public string localPath;
            public string remotePath;
            public string localFile;
            public string remoteFile;

            public string password;
        }

        /// <summary>
        /// Callback that adds one file name fn to a collection of type T passed by ref. select
        /// holds names to highlight, or null. AddToTreeViewFnc and AddToStringList match this
        /// shape, and ListDirectoryObj calls it once for each accepted entry.
        /// </summary>
        public delegate void AddString<T>(string fn, ref T list, string[] select);


        /// <summary>
        /// Holds an AddString callback in a field so that ListDirectoryObj can call it with a ref
        /// argument of the same T.
        /// </summary>
        private class StringList<T>
        {
            public AddString<T> AddStringFnc;
            public StringList(AddString<T> addS)
            {
                AddStringFnc = addS;
            }
        }

        /// <summary>
        /// Delegate signatures for connecting and disconnecting by an address of type Address. The
        /// connect form takes the port, the credentials, the owning form and a timeout in seconds
        /// that defaults to 3.
        /// </summary>
        public delegate SftpClient ConnectDelegate<Address>(Address ip, int port, string user, string pw, frmTallySystem ts, double timeout = 3.0);
        public delegate void DisconnectDelegate<Address>(Address ip);

        #endregion
        #region Remote Tally Path

        /// <summary>
        /// Moves a remote path under the IP's cached prefix. The path is returned unchanged if it
        /// contains neither /root/ nor /home/, or if the IP has no cache entry. Otherwise every
        /// occurrence of the first matching directory is replaced by Utils.ExtendLinuxPath(prefix,
        /// directory). /root/ is tested first, so a path that contains both directories is
        /// rewritten only for /root/.
        /// </summary>
        public string GetRemotePath(string ip, string remotePath)
        {
            if (!remotePath.Contains(default_root_directory) && !remotePath.Contains(default_home_directory))
            {
                return remotePath;
            }

            if (TsiPath.ContainsKey(ip))
            {
                if (remotePath.Contains(default_root_directory))
                {
                    return remotePath.ToString().Replace(default_root_directory,
                        Utils.ExtendLinuxPath(TsiPath[ip], default_root_directory));
                }
                else if (remotePath.Contains(default_home_directory))
                {
                    return remotePath.ToString().Replace(default_home_directory,
                        Utils.ExtendLinuxPath(TsiPath[ip], default_home_directory));
                }
                else
                {
                    return null; 
                }
            }
            else
            {
                return remotePath;
            }
        }

        /// <summary>
        /// Probes the IP and caches its prefix, once per IP. If the IP is already cached, it
        /// returns null without probing, so the return value cannot be used to read an existing
        /// entry. When the probe fails, it caches /root/ if Config.UseDefaultCredentials is set.
        /// Otherwise it logs the failure and caches nothing, so a later call probes again.
        /// </summary>
        public string SetupSystemTallyPath(string ipAddress, bool bcs, string user, string pw)
        {
            if (!TsiPath.ContainsKey(ipAddress))
            {
                string path;
                // GetSystemTallyPath returns null only when both probes fail; an empty string
                // counts as a found path and is cached as the prefix.
                if ((path = GetSystemTallyPath(ipAddress, bcs, user, pw)) != null)
                {
                    TsiPath[ipAddress] = path;
                    Utils.WriteDebugOutput47($"SysTallyPath for {ipAddress} is {TsiPath[ipAddress]}");
                    return (TsiPath[ipAddress]);
                }
                else
                {
                    if (Config.UseDefaultCredentials)
                    {
                        TsiPath[ipAddress] = default_root_directory;    // use legacy value
                        Utils.WriteDebugOutput47($"SysTallyPath for {ipAddress} is {TsiPath[ipAddress]}");
                        return (TsiPath[ipAddress]);
                    }
                    else
                    {
                        Utils.WriteErrorLog("Failed to set remote tally path", Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.ALL);
                        return null;
                    }
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Check whether the TSI4000: 
        /// - does not have the OS installed (returns "" which indicates that it is in /root/) 
        /// - or has the OS installed (i.e. root is at /gardadex/tally/root/) 
        /// It should be possible to derive this from the firmware_properties.txt file, but this works also if that 
        /// fle is missing (due to Tally System Manager malfunction)
        ///
        /// Returns null if none of these work which means that the credentials are incorrect
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public string GetSystemTallyPath(string ip, bool bcs, string user, string pw)
        {
            bool stat;
            string tsiRootPath;

            // firstly look for files associated with the installation on the tsi side
            string extractTallyPath = bcs ? default_bcs_gardadex_directory : default_tsisys_directory;

            // Probes only the directory, with the supplied credentials. useRawPath skips
            // RemotePath translation, and because remoteFile is empty, both existence checks in
            // TsiSSHFileExists test the same directory.
            stat = this.TsiSSHFileExists(ip, extractTallyPath, "", null, user, pw, useRawPath: true);
            Utils.WriteDebugOutput47($"ip={ip} bcs={bcs} user={user} ");
            if (stat) // found tsi files associated with the installation
            {
                if (bcs)
                {
                    Utils.WriteDebugOutput47($"ip={ip} bcs={bcs} user={user} path={default_bcs_gardadex_directory} ");
                    return (default_bcs_gardadex_directory);
                }
                else
                {
                    Utils.WriteDebugOutput47($"ip={ip} bcs={bcs} user={user} (path is default) ");
                    // An empty string rather than null reports success without any prefix, which
                    // leaves null to mean that every probe failed.
                    return ("");
                }
            }

            // now try reading the configuration of the tsi
            if ((tsiRootPath = GetTsiRootPathFromEnvironment(ip, user, pw)) != null)
            {
                Utils.WriteDebugOutput47($"ip={ip} bcs={bcs} user={user} ");
                // The value from the environment must end in a separator before it is probed. A
                // value that does not is logged and Utils.Breakpoint is called, and the method
                // then falls through to null.
                if (ValidatePathTermination(tsiRootPath, Utils.__FUNCTION__(), Utils.__LINE__()))
                {
                    // This probe passes no user or password, so it goes through connect and the
                    // root credentials stored for the IP, not the credentials given to this
                    // method. ts is null, so no status bar is updated.
                    stat = this.TsiSSHFileExists(ip, tsiRootPath, "", null, true);
                    Utils.WriteDebugOutput47($"ip={ip} bcs={bcs} user={user} ");
                    if (stat)
                    {
                        Utils.WriteDebugOutput47($"SysTallyPath found: [{tsiRootPath}] ");
                        return (tsiRootPath);
                    }
                }
                else
                {
                    Utils.WriteDebugOutput47($"ip={ip} bcs={bcs} user={user} (invalid path:{tsiRootPath}) ");
                    Utils.Breakpoint();
                }
            }

            Utils.WriteDebugOutput47($"(no path returned) ");
            return null;
        }

        /// <summary>
        /// Runs printenv for DOCKER_TALLY_PATH over SSH with the given credentials. extractedEnv[0]
        /// stays null if the connection or the command fails, and the null-conditional then returns
        /// null. Otherwise CR and LF are removed, so "/data/tally/\n" becomes "/data/tally/".
        /// </summary>
        public string GetTsiRootPathFromEnvironment(string ip, string user, string pw)
        {
            string[] extractEnv = { "printenv DOCKER_TALLY_PATH" }; // delegate the null termination to the tsi linux command
            string[] extractedEnv = new string[extractEnv.Length];

            RunCommand(ip, extractEnv, extractedEnv, user, pw);

            return extractedEnv[0]?.Replace("\n", "").Replace("\r", "");
        }

        /// <summary>
        /// Reads the certificate directory from the TSI_CERTS_PATH export in profile.d/tsi-env.sh,
        /// under /etc as translated for this IP, using root credentials from TsiPwEncrypt. The line
        /// "export TSI_CERTS_PATH=/opt/certs/\n" gives "/opt/certs/". Returns null when no
        /// credentials are stored or on any exception, including the one raised when the command
        /// yields nothing and extractedEnv[0] is null.
        /// </summary>
        public string GetTsiCertifatePathFromEnvironment(string ip)
        {
            string profilePath = "/etc";
            string specificProfilePath = (new RemotePath(this, profilePath)).Translate(ip);
            string[] extractEnv = { $"cat {specificProfilePath}/profile.d/tsi-env.sh | grep TSI_CERTS_PATH" }; // delegate the null termination to the tsi linux command
            string[] extractedEnv = new string[extractEnv.Length];
            Utils.WriteDebugOutput51($@"{Utils.__FUNCTION__("GetTsiCertifatePathFromEnvironment")} {Utils.__LINE__(218)}  ");

            try
            {
                var pwEncrypt = new TallyConsoleApplication.SecureConnect.TsiPwEncrypt();
                // GetPassword supplies the user and password for the ROOT credential type; when it
                // finds none, the method returns null without any SSH traffic.
                if (pwEncrypt.GetPassword(ip, out string user, out string pw, TallyConsoleApplication.SecureConnect.CredentialType.ROOT))
                {
                    bool written;
                    RunCommand(ip, extractEnv, extractedEnv, user, pw, out written);
                    Utils.WriteDebugOutput51($"{Utils.__FUNCTION__("GetTsiCertifatePathFromEnvironment")} {Utils.__LINE__(230)} user={user} cmd={extractEnv} res={(extractedEnv.Length>0? (string.IsNullOrEmpty(extractedEnv[0])? "(no result1)" : extractedEnv[0]) : "no result2")} wr={written} ");
                    return extractedEnv[0].Replace("export TSI_CERTS_PATH=", "").Replace("\n", "");
                }
                else
                {
                    Utils.WriteDebugOutput51($"{Utils.__FUNCTION__("GetTsiCertifatePathFromEnvironment")} {Utils.__LINE__(237)} pw not found ");
                    return null;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteDebugOutput51($"{Utils.__FUNCTION__("GetTsiCertifatePathFromEnvironment")} {Utils.__LINE__(244)} exception {ex.Message} ");
                return null;
            }
        }

        #endregion
        #region Transfer routines

        /// <summary>
        /// Read from Config on every access, so a changed port setting applies to the next
        /// connection.
        /// </summary>
        private int default_TSI4000_sshport
        {
            get { return Config.default_TSI4000_sshport; }
        }

        private string DefaultTSI4000User
        {
            get { return default_TSI4000_user; }
        }

        /// <summary>
        /// The setter writes the shared static default_TSI4000_pw, so the new password is seen by
        /// every instance.
        /// </summary>
        private string DefaultTSI4000Password
        {
            get { return default_TSI4000_pw; }
            set { default_TSI4000_pw = value; }
        }

        /// <summary>
        /// Passes a null client, so the full overload opens and closes its own connection for this
        /// one upload.
        /// </summary>
        public bool TsiSSHupload(TsiInfo tsi4000, frmTallySystem ts)
        {
            return (TsiSSHupload(tsi4000.ip, null, tsi4000.remotePath, tsi4000.remoteFile, tsi4000.localPath, tsi4000.localFile, ts));
        }

        /// <summary>
        /// Uploads Config.LocalTempFolder + remoteFile under the same name, so the local temp
        /// folder is the staging area.
        /// </summary>
        public bool TsiSSHupload(string ip, string remotePath, string remoteFile, frmTallySystem ts)
        {
            return (TsiSSHupload(ip, null, remotePath, remoteFile, Config.LocalTempFolder, remoteFile, ts));
        }

        public bool TsiSSHupload(string ip, string remotePath, string remoteFile, string localPath, string localFile, frmTallySystem ts)
        {
            return (TsiSSHupload(ip, null, remotePath, remoteFile, localPath, localFile, ts));
        }

        /// <summary>
        /// Checks localFile and localPath, opens localPath + localFile for reading and passes the
        /// FileStream to the generic upload; the using block closes it after the upload returns. A
        /// missing local file throws from File.OpenRead to the caller instead of returning false.
        /// </summary>
        public bool TsiSSHupload(string ip, SftpClient c, string remotePath, string remoteFile, string localPath,
            string localFile, frmTallySystem ts = null)
        {
            if (!ValidateFile(localFile, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            if (!ValidatePathTermination(localPath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;


            // stream the file from the local client file system to the tsi

            using (var s = File.OpenRead(localPath + localFile))
            {
                return (TsiSSHupload(ip, c, remotePath, remoteFile, s, ts));
            } // end of File Stream
        }

        /// <summary>
        /// Fixes T to MemoryStream so that an in-memory buffer takes the MemoryStream branch of the
        /// generic upload.
        /// </summary>
        public bool TsiSSHupload(string ip, SftpClient c, string remotePath, string remoteFile, System.IO.MemoryStream s, frmTallySystem ts = null)
        {
            return (TsiSSHupload<System.IO.MemoryStream>(ip, c, remotePath, remoteFile, s, ts));
        }

        /// <summary>
        /// Passes s to Utils.LogSSHIntrusion when Config.UseDefaultCredentials is set. Otherwise it
        /// logs only when the lowest three bits of Config.defaultCredentialsUsageCode are all set:
        /// 0x0F &amp; 0x7 is 0x7 and logs, while 0x05 &amp; 0x7 is 0x5 and does not. Transfer,
        /// listing and connect routines call it with their function name, file name and line.
        /// </summary>
        public void TsiSSHlogSSHIntrusion(string s)
        {
            if (Config.UseDefaultCredentials)
            {
                Utils.LogSSHIntrusion(s);
            }
            else
            {
                if (((Config.defaultCredentialsUsageCode & 0x7) == 0x7))
                {
                    Utils.LogSSHIntrusion(s);
                }
            }
        }


        /// <summary>
        /// Validates remoteFile, remotePath and the IPv4 string. It connects with a 3-second
        /// timeout when c is null, changes to the translated directory and overwrites
        /// translatedPath + remoteFile. Only MemoryStream and FileStream payloads are written; any
        /// other T leaves success false. An upload exception is logged, shown in a message box and
        /// gives false. A caller's client c stays connected so it can be reused for further
        /// transfers.
        /// </summary>
        public bool TsiSSHupload<T>(string ip, SftpClient c, string remotePath, string remoteFile, T fs, frmTallySystem ts = null)
        {
            bool success = false;
            int sshport = default_TSI4000_sshport;

            TsiSSHlogSSHIntrusion(Utils.__FUNCTION__("TsiSSHupload") + " " + System.IO.Path.GetFileName(Utils.__FILE__("_TSIssh.cs")) + " " + Utils.__LINE__());

            //
            // Validation Logic
            //
            if (!ValidateFile(remoteFile, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            if (!ValidatePathTermination(remotePath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            if (Utils.Invalid(PhysicalSessionFile.ValidIPv4String(ip), "Invalid IP Address " + ip)) return false;


            //
            // Connect the tsi
            //
            SftpClient client;
            // A client supplied by the caller is used as it is; only one created here is
            // disconnected afterwards.
            if (c == null)
                client = connect(ip, sshport, ts, 3); // this step takes a while is the tsi not connected within X seconds
            else
                client = c;

            // connect returns null when no credentials are stored for the IP. A client it does
            // return may still be unconnected, which the IsConnected test below handles.
            if (Utils.Invalid(client != null, "client not connected")) return false; //lint !e774

            //
            // Upload the file
            //
            if (client.IsConnected)
            {
                string translatedPath;
                // An empty translation skips the upload and leaves success false.
                if (!string.IsNullOrEmpty(translatedPath = (new RemotePath(this,remotePath)).Translate(ip)))
                {
                    client.ChangeDirectory(translatedPath);
                    try
                    {
                        if (fs is MemoryStream fsm)
                        {
                            client.UploadFile(fsm, translatedPath + remoteFile, true, null);
                            success = true;
                        }
                        else
                        if (fs is FileStream fsfs)
                        {
                            client.UploadFile(fsfs, translatedPath + remoteFile, true, null);
                            success = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Utils.WriteErrorLog("TSI at " + ip + " upload error " + translatedPath + " " + remoteFile + " " + ex.ToString());
                        MessageBox.Show("File not uploaded: " + remoteFile + " on " + ip, "File Transfer Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    // Only a connection opened in this method is closed, which lets
                    // UploadDirectory and other callers reuse their client for the next file.
                    if (c == null) client.Disconnect();
                }
            }
            else
            {
                Utils.WriteErrorLog("TSI at " + ip + " not connected");
            }

            return (success);
        }

        /// <summary>
        /// timeout is in milliseconds, and integer division truncates it to whole seconds with a
        /// minimum of 1: 2500 gives 2, and 500 gives 0 and then 1. Returns true only when the
        /// connection came up. The using block disposes the client in both cases.
        /// </summary>
        public bool TsiSSHTest(string ip, int timeout, frmTallySystem ts)
        {
            double to = Math.Max(1, timeout / 1000);

            using (SftpClient client = connect(ip, default_TSI4000_sshport, ts, to)) // the server needs to be already running
            { 
                if (Utils.Valid(client != null, "client not connected"))
                {
                    if (client.IsConnected)
                    {
                        client.Disconnect();
                        return true;
                    }
                }
                return (false);
            }
        }

        private void Disconnect(string ip)
        {

        }


        private void Disconnect(SftpClient c)
        {
            c.Disconnect();
        }

        #endregion
        #region Download

        /// <summary>
        /// Passes a null client, so the full overload connects and disconnects for this download
        /// alone.
        /// </summary>
        public bool TsiSSHdownload(TsiInfo tsi4000, frmTallySystem ts)
        {
            return (TsiSSHdownload(tsi4000.ip, null, tsi4000.remotePath, tsi4000.remoteFile, tsi4000.localPath, tsi4000.localFile, ts));
        }

        public bool TsiSSHdownload(string ip, string remotePath, string remoteFile, string localPath, string localFile, frmTallySystem ts)
        {
            return (TsiSSHdownload(ip, null, remotePath, remoteFile, localPath, localFile, ts));
        }

        /// <summary>
        /// Downloads remoteFile into Config.LocalTempFolder under the same name.
        /// </summary>
        public bool TsiSSHdownload(string ip, string remotePath, string remoteFile, frmTallySystem ts)
        {
            return (TsiSSHdownload(ip, null, remotePath, remoteFile, Config.LocalTempFolder, remoteFile, ts));
        }

        /// <summary>
        /// Validates all four names, deletes any existing local copy and connects when c is null.
        /// It copies the remote file only if the file exists and GetFileSize reports more than zero
        /// bytes, so an empty remote file gives false. A missing file is logged unless its
        /// extension is default_extension_file_extension. For other extensions, every failure ends
        /// in Utils.Breakpoint. Exceptions during the transfer are logged and give false.
        /// </summary>
        public bool TsiSSHdownload(string ip, SftpClient c, string remotePath, string remoteFile, string localPath, string localFile, frmTallySystem ts)
        {
            bool success = false;
            int sshport = default_TSI4000_sshport;

            TsiSSHlogSSHIntrusion(Utils.__FUNCTION__("TsiSSHdownload") + " " + System.IO.Path.GetFileName(Utils.__FILE__("_TSIssh.cs")) + " " + Utils.__LINE__());

            //
            // Validation Logic
            //
            if (!ValidateFile(remoteFile, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            if (!ValidateFile(localFile, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            if (!ValidatePathTermination(remotePath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            if (!ValidatePathTermination(localPath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;


            //
            // Delete Current Local File
            //
            if (File.Exists(localPath + localFile))
            {
                // Deleting first means File.OpenWrite below starts from an empty file. A failed
                // delete is only logged, and the download goes ahead.
                try
                {
                    File.Delete(localPath + localFile);
                }
                catch (Exception ex)
                {
                    Utils.WriteErrorLog("Error deleting " + localPath + localFile + ": " + ex.ToString());
                }
            }

            //
            // Connect the resource device
            //
            SftpClient client;
            // When the caller gives no client, a new connection with a 3-second timeout is opened
            // and then closed after the download.
            if (c == null)
                client = connect(ip, sshport, ts, 3);
            else
                client = c;

            if (Utils.Invalid(client != null, "client not connected")) return false; //lint !e774 

            //
            // Download the file
            //
            if (client.IsConnected)
            {
                string translatedPath;
                if (!string.IsNullOrEmpty(translatedPath = new RemotePath(this,remotePath).Translate(ip)))
                {
                    client.ChangeDirectory(translatedPath);

                    // The existence test uses the translated full path; SshClientFileExists also
                    // returns false when the check itself throws.
                    if (SshClientFileExists(client, translatedPath + remoteFile))
                    {
                        using (FileStream fs = File.OpenWrite(localPath + localFile))
                        {
                            try
                            {
                                // Receives the untranslated remotePath and this same client;
                                // GetFileInfo translates the path itself and searches the
                                // directory listing for the entry.
                                long size = GetFileSize(ip, client, remotePath, remoteFile, ts);
                                if (size > 0)
                                {
                                    // The progress form is sized from the remote length, and
                                    // DownloadFile reports progress to it.
                                    frmSSHProgressBar pb = new frmSSHProgressBar(size);
                                    client.DownloadFile(translatedPath + remoteFile, fs, pb.UpdateProgresBar);
                                    success = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                Utils.Breakpoint();
                                Utils.WriteErrorLog("TSI at " + ip + " download error " + remotePath + remoteFile + " " + ex.ToString());
                            }
                        }
                    }
                    else
                    {
                        if (Path.GetExtension(remoteFile) != default_extension_file_extension)
                        {
                            Utils.WriteErrorLog(" File not found " + remotePath + " " + remoteFile, Utils.__FUNCTION__(), Utils.__LINE__(), Utils.ErrorLogMode.ALL);
                        }
                    }

                    // Only a connection opened in this method is closed, so DownloadDirectory can
                    // reuse its client across files.
                    if (c == null) client.Disconnect();
                }
            }
            else
            {
                Utils.WriteErrorLog("TSI at " + ip + " not connected");
            }

            // A failed transfer of any file that is not an .ext-type file calls Utils.Breakpoint,
            // whatever the cause of the failure.
            if (Path.GetExtension(remoteFile) != default_extension_file_extension && (!success))
            {
                Utils.Breakpoint();
            }

            return (success);
        }

        #endregion

        #region TSI file management

        /// <summary>
        /// Deletes remoteFile if it is present and reports status on ts. Returns true whenever
        /// connection and path translation succeed, even if the file was absent or the delete
        /// threw. It returns false only when validation, connection or translation fails.
        /// remoteFile itself is not validated.
        /// </summary>
        public bool TsiSSHfileDelete(string ip, string remotePath, string remoteFile, frmTallySystem ts)
        {
            //
            // Validation Logic
            //
            if (!ValidatePathTermination(remotePath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            //
            // Connect the remote device
            //
            using (SftpClient client = connect(ip, ts))
            {
                if (Utils.Invalid(client != null, "client not connected")) return false; //lint !e774 

                //
                // delete the file
                //
                if (client.IsConnected)
                {
                    string translatedPath;
                    if (!string.IsNullOrEmpty(translatedPath = new RemotePath(this,remotePath).Translate(ip)))
                    {
                        client.ChangeDirectory(translatedPath);

                        try
                        {
                            if (SshClientFileExists(client, translatedPath + remoteFile))
                            {
                                // The status message is set before the delete and cleared after
                                // it; if DeleteFile throws, the message stays until the next
                                // update.
                                SshStatusUpdate(ts, "Removing " + remoteFile);
                                client.DeleteFile(translatedPath + remoteFile);
                                SshStatusUpdate(ts, "");
                            }
                            else
                            {
                                Trace.Write("File " + translatedPath + "to delete not found ");
                                Utils.WriteErrorLog3("File " + remoteFile + "to delete not found ");
                            }
                        }
                        catch (Exception ex)
                        {
                            //if some error occurred and the file exists
                            if (SshClientFileExists(client, translatedPath + remoteFile))
                            {
                                MessageBox.Show($"{ex.Message}: {translatedPath}{remoteFile} ", "File Delete Error (2) ",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        } // no else action

                        client.Disconnect();
                        return (true);
                    }
                }
                else
                {
                    Utils.WriteErrorLog7("TSI at " + ip + " not connected");
                }
            }
            return (false);
        }

        /// <summary>
        /// Renames remoteFile1 to remoteFile2 within the translated directory. When the source is
        /// missing, mustExist decides the result: true shows an error and returns false, and false
        /// treats the missing source as done and returns true.
        /// </summary>
        public bool TsiSSHrename(string ip, string remotePath, string remoteFile1, string remoteFile2, frmTallySystem ts, bool mustExist = true)
        {
            bool success = false;

            //
            // Validation Logic
            //
            if (!ValidatePathTermination(remotePath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            //
            // Connect the remote device
            //
            using (SftpClient client = connect(ip, ts))
            {
                if (Utils.Invalid(client != null, "client not connected")) return false; //lint !e774

                //
                // rename the file
                //
                if (client.IsConnected)
                {
                    string translatedPath;
                    if (!string.IsNullOrEmpty(translatedPath = new RemotePath(this,remotePath).Translate(ip)))
                    {
                        client.ChangeDirectory(translatedPath);

                        if (SshClientFileExists(client, translatedPath + remoteFile1))
                        {
                            try
                            {
                                // RenameFile is not asked to overwrite; an existing remoteFile2
                                // goes to the catch block below.
                                client.RenameFile(translatedPath + remoteFile1, translatedPath + remoteFile2);
                                success = true;
                            }
                            catch (Exception ex)
                            {
                                // After a failure, which files exist decides the message: neither
                                // file, source missing, or destination missing. When both still
                                // exist, no dialog is shown and false is returned.
                                if (!SshClientFileExists(client, translatedPath + remoteFile1) && !SshClientFileExists(client, translatedPath + remoteFile2))
                                {
                                    MessageBox.Show($"{ex.Message}: {translatedPath}{remoteFile1} to {translatedPath}{remoteFile2}", "File Rename Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else if(!SshClientFileExists(client, translatedPath + remoteFile1))
                                {
                                    MessageBox.Show($"{ex.Message}: Source file {translatedPath}{remoteFile1}", "File Rename Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else if(!SshClientFileExists(client, translatedPath + remoteFile2))
                                {   
                                    MessageBox.Show($"{ex.Message}: Destination file {translatedPath}{remoteFile2}", "File Rename Error",
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                        else
                        {
                            if (mustExist)
                            {
                                MessageBox.Show($"Source file {translatedPath}{remoteFile1}", "File Rename Error (1)",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                                success = false;
                            }
                            else
                            {
                                success = true; // the operation would normally carry out a file delete if the source file does not exist
                            }
                        }
                        client.Disconnect();
                        return (success);
                    }
                }
                else
                {
                    Utils.WriteErrorLog7("TSI at " + ip + " not connected");
                }
            }

            return (success);
        }

        /// <summary>
        /// Copies a remote file to another name in the same remote directory through the local
        /// disk. remoteFile1 is downloaded to localPath + remoteFile1, and that local file is then
        /// uploaded as remoteFile2 with overwrite. The local copy stays on disk. Transfer
        /// exceptions are not caught here and reach the caller.
        /// </summary>
        public bool TsiSSHcopy(string ip, string remotePath, string remoteFile1, string localPath, string remoteFile2, frmTallySystem ts)
        {
            //
            // Validation Logic
            //
            if (!ValidatePathTermination(remotePath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            if (!ValidatePathTermination(localPath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            //
            // Connect the remote device
            //
            using (SftpClient client = connect(ip, ts))
            {
                if (Utils.Invalid(client != null, "client not connected")) return false; //lint !e774

                //
                // copy the file
                //
                if (client.IsConnected)
                {
                    string translatedPath;
                    if (!string.IsNullOrEmpty(translatedPath = new RemotePath(this, remotePath).Translate(ip)))
                    {
                        client.ChangeDirectory(translatedPath);

                        using (var fs = File.OpenWrite(localPath + remoteFile1))
                        {
                            // This size query opens its own connection. The download runs only
                            // when the size is above zero.
                            long size = GetFileSize(ip, translatedPath, remoteFile1, ts);
                            if (size > 0)
                            {
                                frmSSHProgressBar pb = new frmSSHProgressBar(size);
                                client.DownloadFile(translatedPath + remoteFile1, fs, pb.UpdateProgresBar);
                            }
                        }

                        // Reopens the local copy and uploads its whole length, sizing the second
                        // progress form from fs.Length.
                        using (var fs = File.OpenRead(localPath + remoteFile1))
                        {
                            frmSSHProgressBar pb = new frmSSHProgressBar(fs.Length);
                            client.UploadFile(fs, translatedPath + remoteFile2, true, pb.UpdateProgresBar);
                        }

                        client.Disconnect();
                        return (true);
                    }
                }
                else
                {
                    Utils.WriteErrorLog7("TSI at " + ip + " not connected");
                }
            }

            return (false);
        }

        /// <summary>
        /// Deletes remoteFile1 if it exists, with no status update and no dialog. Returns true once
        /// the path translates, whether or not a file was removed. Exceptions from DeleteFile
        /// propagate to the caller.
        /// </summary>
        public bool TsiSSHdelete(string ip, string remotePath, string remoteFile1, frmTallySystem ts)
        {
            //
            // Validation Logic
            //
            if (!ValidatePathTermination(remotePath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            //
            // Connect the remote device
            //
            using (SftpClient client = connect(ip, ts))
            {
                if (Utils.Invalid(client != null, "client not connected")) return false; //lint !e774

                //
                // delete the file
                //
                if (client.IsConnected)
                {
                    string translatedPath;
                    if (!string.IsNullOrEmpty(translatedPath = new RemotePath(this,remotePath).Translate(ip)))
                    {
                        client.ChangeDirectory(translatedPath);

                        if (SshClientFileExists(client, translatedPath + remoteFile1))
                        {
                            client.DeleteFile(translatedPath + remoteFile1);
                        }

                        client.Disconnect();
                        return (true);
                    }
                }
                else
                {
                    Utils.WriteErrorLog7("TSI at " + ip + " not connected");
                }
            }

            return (false);
        }

        /// <summary>
        /// True only when both the directory and directory + remoteFile exist; with an empty
        /// remoteFile, both checks test the directory. useRawPath skips RemotePath translation. The
        /// client is disconnected after the check, including one supplied by the caller, so it must
        /// be reconnected before reuse.
        /// </summary>
        public bool TsiSSHFileExists(SftpClient client, string ip, string remotePath, string remoteFile, bool useRawPath=false)
        {
            bool success = false;

            if (Utils.Invalid(client != null, "client not connected")) return false; //lint !e774

            if (client.IsConnected)
            {
                string convertPath = (useRawPath) ? remotePath : (new RemotePath(this, remotePath)).Translate(ip);

                if (!string.IsNullOrEmpty(convertPath))
                {
                    success = SshClientFileExists(client, convertPath);
                    success = success && SshClientFileExists(client, convertPath + remoteFile);
                    client.Disconnect();
                }
            }
            else
            {
                Utils.WriteErrorLog7("TSI at " + ip + " not connected");
            }

            return success;
        }

        /// <summary>
        /// Connects through sftpConnect with an explicit user and password instead of the stored
        /// credentials, which lets GetSystemTallyPath probe with the credentials it was given. The
        /// using block disposes the client.
        /// </summary>
        public bool TsiSSHFileExists(string ip, string remotePath, string remoteFile, frmTallySystem ts, string user, string pw, bool useRawPath=false)
        {
            bool success = false;

            //
            // Validation Logic
            //
            if (!ValidatePathTermination(remotePath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            using (SftpClient client = sftpConnect(ip, default_TSI4000_sshport, ts, user, pw))
            {
                success = TsiSSHFileExists(client, ip, remotePath, remoteFile, useRawPath);
            }

            return (success);

        }

        /// <summary>
        /// Same check with the stored root credentials through connect. A null client from connect
        /// makes the check return false.
        /// </summary>
        public bool TsiSSHFileExists(string ip, string remotePath, string remoteFile, frmTallySystem ts, bool useRawPath=false)
        {
            bool success = false;

            //
            // Validation Logic
            //
            if (!ValidatePathTermination(remotePath, Utils.__FUNCTION__(), Utils.__LINE__()))
                return false;

            //
            // Connect the remote device
            //
            using (SftpClient client = connect(ip, ts))
            {
                success = TsiSSHFileExists(client, ip, remotePath, remoteFile, useRawPath);
            }

            return (success);
        }

        #endregion


        #region Helper routines

        /// <summary>
        /// Accepts a path only if it is non-empty and ends in '/' or '\\': "/home/TSILOG/" passes
        /// and "/home/TSILOG" fails. Each failure is logged with the caller's function and line and
        /// a stack trace. Callers append file names directly to these paths.
        /// </summary>
        private bool ValidatePathTermination(string path, string function, string line)
        {
            if (string.IsNullOrEmpty(path))
            {
                Utils.WriteErrorLog("Null Path", function, line);
                Utils.WriteStackTrace();
                return (false);
            }
            else if ((path[path.Length - 1] != '\\') && (path[path.Length - 1] != '/'))
            {
                Utils.WriteErrorLog("Path Termination Error: " + path, function, line);
                Utils.WriteStackTrace();
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Rejects only null or empty names; no character checks are made.
        /// </summary>
        private bool ValidateFile(string filename, string function, string line)
        {
            if (string.IsNullOrEmpty(filename))
            {
                Utils.WriteErrorLog("Null Filename", function, line);
                Utils.WriteStackTrace();
                return false;
            }
            else
                return (true);
        }

        #endregion
        #region Directory / files/ log... routines 

        /// <summary>
        /// List directory version TreeView
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="remoteDirectory"></param>
        /// <param name="fileList"></param>
        /// <param name="selected"></param>
        /// <param name="ts"></param>
        public void ListDirectory(string ip, string remoteDirectory, ref TreeView fileList, string[] selected, frmTallySystem ts)
        {
            // Passes the selected names through to AddToTreeViewFnc, which highlights the matching
            // nodes.
            ListDirectoryObj(ip, remoteDirectory, ref fileList, selected, AddToTreeViewFnc, ts);
        }

        /// <summary>
        /// List directory version TreeView
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="remoteDirectory"></param>
        /// <param name="fileList"></param>
        /// <param name="ts"></param>
        public void ListDirectory(string ip, string remoteDirectory, ref TreeView fileList, frmTallySystem ts)
        {
            ListDirectoryObj(ip, remoteDirectory, ref fileList, null, AddToTreeViewFnc, ts);
        }

        /// <summary>
        /// List directory version List<string>
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="remoteDirectory"></param>
        /// <param name="fileList"></param>
        /// <param name="ts"></param>
        public void ListDirectory(string ip, string remoteDirectory, ref List<string> fileList, frmTallySystem ts)
        {
            // The List<string> form collects matching names with no highlighting.
            ListDirectoryObj(ip, remoteDirectory, ref fileList, null, AddToStringList, ts);
        }

        /// <summary>
        /// Adds fn as a new root node. When selected is given and Utils.FindString finds fn in it,
        /// the node is drawn in black on yellow.
        /// </summary>
        public void AddToTreeViewFnc(string fn, ref TreeView fileList, string[] selected)
        {
            TreeNode tn = fileList.Nodes.Add(fn);

            if (selected != null)
            {
                if (Utils.FindString(selected, fn) != null)
                {
                    tn.BackColor = Color.Yellow;
                    tn.ForeColor = Color.Black;
                }
            }
        }

        /// <summary>
        /// Ignores selected; names are appended in the order of the directory listing.
        /// </summary>
        public void AddToStringList(string fn, ref List<string> fileList, string[] selected)
        {
            fileList.Add(fn);
        }

        /// <summary>
        /// Lists the translated remote directory and passes each entry's bare name to AddS. It
        /// skips "." and ".." and filters on the extension by comparing it with
        /// Constants.tc2File_default_extension through Utils.StringNotEqual. Status messages on ts
        /// follow connecting, listing and completion. If connect returns null, the method returns
        /// early and the status line is not cleared.
        /// </summary>
        public void ListDirectoryObj<T>(string ip, string remotePath, ref T fileList, string[] selected, AddString<T> AddS, frmTallySystem ts)
        {
            SshStatusUpdate(ts, "Connecting to " + ip);
            TsiSSHlogSSHIntrusion(Utils.__FUNCTION__("ListDirectoryObj") + " " + System.IO.Path.GetFileName(Utils.__FILE__("_TSIssh.cs")) + " " + Utils.__LINE__());
            using (SftpClient client = connect(ip, ts))
            {
                if (Utils.Invalid(client != null, "client not connected")) return; //lint !e774

                StringList<T> stringList = new StringList<T>(AddS);

                if (client.IsConnected)
                {
                    SshStatusUpdate(ts, "Getting directory from " + ip);
                    string translatedPath;
                    if (!string.IsNullOrEmpty(translatedPath = new RemotePath(this,remotePath).Translate(ip)))
                    {
                        IEnumerable<SftpFile> files = client.ListDirectory(translatedPath);
                        SshStatusUpdate(ts, "Listing files from " + ip);
                        foreach (SftpFile file in files)
                        {
                            string resultFile = System.IO.Path.GetFileName(file.FullName);
                            string resultFileExt = System.IO.Path.GetExtension(file.FullName);

                            // "." and ".." are excluded by name. The remaining test uses the
                            // extension with its leading dot, as Path.GetExtension returns it.
                            if ((resultFile != ".") && (resultFile != "..")
                                                    && !Utils.StringNotEqual(resultFileExt, Constants.tc2File_default_extension))
                            {
                                stringList.AddStringFnc(resultFile, ref fileList, selected);
                            }
                        }
                        client.Disconnect();
                    }
                }
                else
                {
                    Utils.WriteErrorLog7("TSI at " + ip + " not connected");
                }
            }
            SshStatusUpdate(ts, "");
        }

        /// <summary>
        /// Does nothing while ts is closing, so no status is written to a form that is closing.
        /// Otherwise it logs the message and passes it with errStatus to the form's toolbar, or
        /// only logs when ts is null.
        /// </summary>
        public void SshStatusUpdate(frmTallySystem ts, string message, Constants.ErrorState errStatus=Constants.ErrorState.Neutral)
        {
            if (ts != null && ts.FormCloseInProgress)
            {
                return;
            }

            Utils.WriteDebugOutput03($"{Utils.__FUNCTION__("SshStatusUpdate")} {message}");

            if (ts != null)
                ts.SSHStatusToolbarUpdate(message, errStatus);
            else
                Utils.WriteDebugOutput03($"{Utils.__FUNCTION__("SshStatusUpdate")} Status not written ");
        }

        #endregion
        #region Transfers


        /// <summary>
        /// Download the selected directory from the other end into the specified local directory. Any sub-structures are not copied.
        /// </summary>
        public void DownloadDirectory(string ip, string remotePath, string localDirectory, string[] filter, frmTallySystem ts)
        {
            // One connection serves the listing and every file. Each file goes through
            // TsiSSHdownload with that client, which leaves it connected, and with the
            // untranslated remotePath, because TsiSSHdownload translates it itself and requires a
            // trailing separator. A file is taken only when Utils.FindString finds its extension,
            // dot included, in filter.
            TsiSSHlogSSHIntrusion(Utils.__FUNCTION__("DownloadDirectory") + " " + System.IO.Path.GetFileName(Utils.__FILE__("_TSIssh.cs")) + " " + Utils.__LINE__());

            using (SftpClient client = connect(ip, ts))
            {
                if (Utils.Invalid(client != null, "client not connected")) return; //lint !e774

                if (client.IsConnected)
                {
                    string translatedPath;
                    if (!string.IsNullOrEmpty(translatedPath = new RemotePath(this,remotePath).Translate(ip)))
                    {
                        IEnumerable<SftpFile> files = client.ListDirectory(translatedPath);

                        foreach (SftpFile file in files)
                        {
                            string valueFile = Path.GetFileName(file.FullName);
                            string ext = Path.GetExtension(file.FullName);

                            if (valueFile != "." && valueFile != "..")
                            {
                                if (Utils.FindString(filter, ext) != null)
                                {
                                    SshStatusUpdate(ts, "Downloading " + valueFile);
                                    // Local names equal remote names, so files with the same name
                                    // in localDirectory are replaced.
                                    TsiSSHdownload(ip, client, remotePath, valueFile, localDirectory, valueFile, ts);
                                    Console.WriteLine(file.FullName);
                                }
                            }
                        }
                        client.Disconnect();
                    }
                }
                else
                {
                    Utils.WriteErrorLog7("TSI at " + ip + " not connected");
                }

                SshStatusUpdate(ts, "");
            }
        }


        /// <summary>
        /// Upload from the specified local directory the selected files to the specified directory on the other end.
        /// </summary>
        public void UploadDirectory(string ip, string remotePath, string localDirectory, string[] filter, frmTallySystem ts)
        {
            // Reads only the top-level files of localDirectory through Directory.GetFiles and
            // uploads each one whose extension is in filter over one shared connection.
            // localDirectory becomes the local path for TsiSSHupload, which requires a trailing
            // separator and joins it to the file name.
            TsiSSHlogSSHIntrusion(Utils.__FUNCTION__("UploadDirectory") + " " + System.IO.Path.GetFileName(Utils.__FILE__("_TSIssh.cs")) + " " + Utils.__LINE__());

            using (SftpClient client = connect(ip, ts))
            {
                if (Utils.Invalid(client != null, "client not connected")) return; //lint !e774

                if (client.IsConnected)
                {
                    // The local listing is read before the remote path is translated, so a missing
                    // local directory throws even when nothing would be uploaded.
                    string[] files = Directory.GetFiles(localDirectory, "*.*");
                    string translatedPath;
                    if (!string.IsNullOrEmpty(translatedPath = new RemotePath(this,remotePath).Translate(ip)))
                    {
                        foreach (string file in files)
                        {
                            string valueFile = Path.GetFileName(file);
                            string ext = Path.GetExtension(file);

                            if (valueFile != "." && valueFile != "..")
                            {
                                if (Utils.FindString(filter, ext) != null)
                                {
                                    SshStatusUpdate(ts, "Downloading " + valueFile);
                                    // The client is passed on, so TsiSSHupload reuses it and
                                    // leaves it connected for the next file.
                                    TsiSSHupload(ip, client, remotePath, valueFile, localDirectory, valueFile, ts);
                                    Console.WriteLine(valueFile);
                                }
                            }
                        }
                        client.Disconnect();
                    }
                }
                else
                {
                    Utils.WriteErrorLog7("TSI at " + ip + " not connected");
                }
                SshStatusUpdate(ts, "");
            }
        }

        #endregion

        #region For example only

        /// <summary>
        /// Uploads Config.DefinitionsFolder + templateFileName to default_template_directory under
        /// the same name, reusing c when one is given.
        /// </summary>
        public bool TsiSSHTemplateFileupload(string ip, SftpClient c, string templateFileName, frmTallySystem ts)
        {
            return (TsiSSHupload(ip, c, default_template_directory, templateFileName, Config.DefinitionsFolder, templateFileName, ts));
        }

        #endregion


        #region Only used in this module

        /// <summary>
        /// Size of a file in default_template_directory, looked up over a new connection.
        /// </summary>
        public long GetTemplateFileSize(string ip, string remoteFile, frmTallySystem ts)
        {
            return (GetFileSize(ip, null, default_template_directory, remoteFile, ts));
        }

        public long GetFileSize(string ip, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {
            return (GetFileSize(ip, null, remoteDirectory, remoteFile, ts));
        }

        /// <summary>
        /// Gets the size of file in bytes on remote device
        /// </summary>
        /// <param name="remoteFile"></param>
        /// <param name="sftp"></param>
        /// <returns></returns>
        public long GetFileSize(string ip, SftpClient client, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {
            // Returns the listed length in bytes, or 0 when the file is not found or not
            // reachable, so 0 cannot tell an empty file from a missing one.
            SftpFile tFile;

            if ((tFile = GetFileInfo(ip, client, remoteDirectory, remoteFile, ts)) != null)
            {
                return (tFile.Length);
            }

            return (0);
        }

        /// <summary>
        /// Gets the date of file in bytes on remote device
        /// </summary>
        public System.DateTime GetFileDate(string ip, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {
            // A null client makes GetFileInfo open its own connection.
            return GetFileDate(ip, null, remoteDirectory, remoteFile, ts);
        }

        /// <summary>
        /// Gets the date of file in bytes on remote device
        /// </summary>
        public System.DateTime GetFileDate(string ip, SftpClient client, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {
            // Returns the entry's LastWriteTime, or a DateTime of zero ticks when the file is not
            // found.
            SftpFile tFile;

            if ((tFile = GetFileInfo(ip, client, remoteDirectory, remoteFile, ts)) != null)
            {
                return tFile.LastWriteTime;
            }

            return new DateTime(0);
        }

        /// <summary>
        /// Finds remoteFile by listing the translated directory and comparing each entry's file
        /// name, and returns that SftpFile entry or null. A client it opened itself is disconnected
        /// and disposed when the file is found. An exception from ListDirectory is not caught here.
        /// </summary>
        public SftpFile GetFileInfo(string ip, SftpClient c, string remotePath, string remoteFile, frmTallySystem ts)
        {
            SshStatusUpdate(ts, "Connecting to " + ip);
            TsiSSHlogSSHIntrusion(Utils.__FUNCTION__("GetFileInfo") + " " + System.IO.Path.GetFileName(Utils.__FILE__("_TSIssh.cs")) + " " + Utils.__LINE__());

            SftpClient client;

            if (c == null)
                client = connect(ip, ts);
            else
                client = c;

            if (Utils.Invalid(client != null, "client not connected")) return null; //lint !e774

            if (client.IsConnected)
            {
                string translatedPath;
                if (!string.IsNullOrEmpty(translatedPath = new RemotePath(this,remotePath).Translate(ip)))
                {
                    IEnumerable<SftpFile> files = client.ListDirectory(translatedPath);
                    SshStatusUpdate(ts, "Listing " + ip);
                    foreach (SftpFile file in files)
                    {
                        try
                        {
                            // The comparison is exact and case-sensitive and uses the name only,
                            // so remoteFile must not contain a directory part.
                            if (System.IO.Path.GetFileName(file.FullName) == remoteFile)
                            {
                                if (c == null) { client.Disconnect(); client.Dispose(); }
                                SshStatusUpdate(ts, "");
                                return (file);
                            }
                        }
                        catch (Exception)
                        {
                            client.Disconnect();
                            SshStatusUpdate(ts, "");
                            return (null);
                        }
                    }
                    client.Disconnect();
                }
            }
            else
            {
                Utils.WriteErrorLog7("TSI at " + ip + " not connected");
            }

            SshStatusUpdate(ts, "");
            return (null);
        }
        #endregion
        #region SFTP client wrappers encapsulate nasty bits - mainly parts that don't work or the exception specified 

        /// <summary>
        /// Returns the client passed in as it is; the port, credentials and timeout are not used.
        /// </summary>
        private SftpClient connect(SftpClient client, int port, string user, string pw, frmTallySystem ts, double timeout = 3.0)
        {
            return (client);
        }

        /// <summary>
        /// Builds a password-authenticated connection with a timeout in seconds and tries to
        /// connect. A failed Connect is caught and logged, and the unconnected client is still
        /// returned, so callers must test IsConnected. A "Permission denied (password)" message is
        /// reported through Utils.Valid as a wrong credential.
        /// </summary>
        private SftpClient sftpConnect(string ip, int port, frmTallySystem ts, string user, string pw, double timeout=3.0)
        {
            var authMethod = new PasswordAuthenticationMethod(user, pw);
            var connectionInfo = new ConnectionInfo(ip, port, user, authMethod);
            connectionInfo.Timeout = TimeSpan.FromSeconds(timeout);
            SftpClient client = new SftpClient(connectionInfo);

            if (Config.DisplayLowLevelSSHConnectingStatus)
                SshStatusUpdate(ts, "Connecting to " + ip);

            try
            {
                client.Connect();
            }
            catch (Exception ex)
            {
                Utils.Valid(!ex.Message.Contains("Permission denied (password)"), "TSI-4000 wrong primary credential (1): \nCheck credential usage settings", Utils.__FUNCTION__(), Utils.__LINE__(), true); //lint !e527

                Utils.WriteErrorLog7($"SFTP Client {ip} connect error user={user} bcs={frmTallySystem.FindTsiBcsFlagByIp(ip)} : {ex.Message} ");
            }

            // The status line is cleared only when a form is given; with no form, nothing was
            // written to clear.
            if (Config.DisplayLowLevelSSHConnectingStatus)
                if (ts != null)
                    SshStatusUpdate(ts, "");

            return (client);
        }

        /// <summary>
        /// Fetches the root credentials for the IP from TsiPwEncrypt and connects through
        /// sftpConnect, or returns null when none are stored. Any exception from sftpConnect is
        /// checked for an authentication failure, logged and thrown again to the caller.
        /// </summary>
        private SftpClient connect(string ip, int port, frmTallySystem ts, double timeout=3.0)
        {
            TsiSSHlogSSHIntrusion(Utils.__FUNCTION__("connect") + " " + System.IO.Path.GetFileName(Utils.__FILE__("_TSIssh.cs")) + " " + Utils.__LINE__());
            Utils.WriteDebugOutput37($"ip={ip} port={port} ");

            var pwEncrypt = new TallyConsoleApplication.SecureConnect.TsiPwEncrypt();
            Utils.WriteDebugOutput37($"Calling GetPassword", Utils.__FUNCTION__(), Utils.__LINE__());
            if (pwEncrypt.GetPassword(ip, out string user, out string pw, TallyConsoleApplication.SecureConnect.CredentialType.ROOT))
            {
                try
                {
                    // issue connection command to tsi4000
                    return sftpConnect(ip, port, ts, user, pw, timeout);
                }
                catch (Exception ex)
                {
                    Utils.Valid(!ex.Message.Contains("AuthenticationFailure"), "TSI-4000 wrong primary credential (2): \nCheck credential usage settings", Utils.__FUNCTION__(), Utils.__LINE__(), true); //lint !e527

                    Utils.WriteErrorLog7($"SFTP Client {ip} connect error user={user} bcs={frmTallySystem.FindTsiBcsFlagByIp(ip)} : {ex.Message} ");
                    throw;
                }
            }
            else
            {
                Utils.WriteDebugOutput37($"Failed to get password");
                return (null);
            }
        }

        /// <summary>
        /// Uses the configured port and the 3-second default timeout.
        /// </summary>
        private SftpClient connect(string ip, frmTallySystem ts)
        {
            return connect(ip, default_TSI4000_sshport, ts);
        }

        private void disconnect(string ip)
        {
        }

        private void disconnect(SftpClient c)
        {
            c.Disconnect();
        }

        #endregion

        #region secret information

        /// <summary>
        /// Runs the three interface-address reads in one SSH session and returns the first
        /// non-empty result with CR and LF removed, or null when all are empty. The order of the
        /// array sets the preference.
        /// </summary>
        public string GetSystemSecretInfo(string ip, string user, string pw)
        {
            string[] macCommands = // given in preferential order
            {
                "cat /sys/class/net/eth0/address",
                "cat /sys/class/net/docker/address",
                "cat /sys/class/net/enp3s0/address"
            };

            string[] macResults = new string[macCommands.Length];

            RunCommand(ip, macCommands, macResults, user, pw);
           
            foreach (string s in macResults)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    string retString = s.Replace("\n","").Replace("\r",""); // remove any newlines and linefeeds
                    Console.WriteLine($"Received mac {retString} ");
                    return retString;
                }
            }

            return null;
        }

        /// <summary>
        /// Tries three sources in order: the hostname, the static_serial_no line of a properties
        /// file, and the address of one interface. The first non-empty result that its case accepts
        /// decides the return value.
        /// </summary>
        public string GetSystemSerialNumber(string ip, string user, string pw)
        {
            string[] serialCommands = // given in preferential order
            {
                "cat /etc/hostname",
                "cat /gardadex/tally/root/TSISYS/TSIARG.TXT | grep \"^static_serial_no\"",
                "cat /sys/class/net/enp3s0/address"
            };

            string[] serialResults = new string[serialCommands.Length];

            RunCommand(ip, serialCommands, serialResults, user, pw);


            for (int serialResultIndex = 0 ; serialResultIndex < serialResults.Length ; ++serialResultIndex)
            {
                if (!string.IsNullOrEmpty(serialResults[serialResultIndex]))
                {
                    switch ((serialResultIndex)) // index into command array
                    {
                        case 0:
                            // A hostname such as "TSI4000-12345\n" matches the pattern. Line
                            // endings are stripped, and the part after the first '-' is returned,
                            // which gives "12345". A hostname that does not match breaks out of
                            // the switch, and the loop tries the next result.
                            Regex hostRegEx = new Regex(@"TSI4000-\d\d\d\d\d[\r\n]*");
                            if (Utils.Valid(hostRegEx.IsMatch(serialResults[serialResultIndex]), "TSI info incorrect"))
                            {
                                return serialResults[serialResultIndex].Replace("\n", "").Replace("\r", "").Split('-')[1];
                            }
                            else
                            {
                                break;
                            }
                        case 1:
                            // The line "static_serial_no=678\n" splits on '=' into "678\n", which
                            // is returned as "678".
                            return serialResults[serialResultIndex].Split('=')[1].Replace("\n", "").Replace("\r", "");
                        case 2:
                            // The octets are split on ':'. The last three are joined into six hex
                            // digits and the first digit is dropped: octets 33, 44 and 55 give
                            // "334455" and then "34455", which Utils.HexStringToInteger converts,
                            // and the result is returned as text.
                            string[] nic = serialResults[serialResultIndex].Replace("\n", "").Replace("\r", "").Split(':');
                            return Utils.HexStringToInteger((nic[3] + nic[4] + nic[5]).Substring(1, 5)).ToString();
                        default:
                            return null;
                    }
                }
            }
            return null;
        }

        #endregion

        #region SSHClient raw implementation wrappers

        /// <summary>
        /// Returns false instead of throwing when the connection fails, logging the error.
        /// </summary>
        private bool SshClientConnect(SshClient c, string ip)
        { 
            try
            {
                c.Connect();
            }
            catch (Exception ex)
            {
                Utils.WriteErrorLog7("SFTP Client " + ip + " connect error " + ex.Message);
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// Any exception from Exists is treated as "does not exist" and written to debug output, so
        /// callers get false both for unreachable paths and for missing ones.
        /// </summary>
        private bool SshClientFileExists(SftpClient client, string path)
        {
            bool r;
            try
            {
                if (!(r = client.Exists(path)))
                {
                    Utils.WriteDebugOutput48(path + " does not exist");
                }
            }
            catch (Exception ex)
            {
                Utils.WriteDebugOutput48(path + ": error: " + ex.Message);
                r = false;
            }

            return r;
        }

        /// <summary>
        /// Returns null for a failed command so that RunCommand skips storing a result for it.
        /// </summary>
        private SshCommand SshClientRunCommand(SshClient c, string command, string ip)
        {
            try
            {
                return (c.RunCommand(command));
            }
            catch (Exception ex)
            {
                Utils.WriteErrorLog7("SFTP Client " + ip + " command execute error " + ex.Message);
                return (null);
            }
        }

        /// <summary>
        /// Overload that discards the written flag.
        /// </summary>
        public int RunCommand(string ip, string[] CommandList, string[] ResultList, string user, string pw)
        {
            return RunCommand(ip, CommandList, ResultList, user, pw, out _);
        }

        /// <summary>
        /// Opens one SshClient on the configured port, runs CommandList in order and stores each
        /// successful command's output in the next free slot of ResultList. Slots are filled by
        /// count of successes, not by command position: if the first of three commands fails, the
        /// second one's output lands in slot 0. A null entry ends the list, and a dropped
        /// connection stops the loop. Returns the number of results stored, which is 0 when
        /// ResultList is null.
        /// </summary>
        public int RunCommand(string ip, string[] CommandList, string[] ResultList, string user, string pw, out bool written)
        {
            int i = 0;
            written = false;

            using (var client = new SshClient(ip, default_TSI4000_sshport, user, pw))
            {
                // When the connection fails, no command runs, ResultList is left untouched and 0
                // is returned.
                if (SshClientConnect(client, ip)) 
                {
                    SshCommand answer;

                    foreach (string command in CommandList)
                    {
                        if (command == null) break;

                        if (client.IsConnected)
                        {
                            // written becomes true as soon as any command is attempted, even if
                            // that command then fails.
                            written = true;
                            if ((answer = SshClientRunCommand(client, command, ip)) != null)
                            {
                                if (ResultList != null) ResultList[i++] = answer.Result;
                            }
                        }
                        else
                        {
                            Trace.Write(Utils.__FUNCTION__() + " Client not connected");
                            break;
                        }
                    }
                    client.Disconnect();
                }
            }

            return (i);
        }

        #endregion
        #region Important information to be extracted from the TSI4000 unit

        /// <summary>
        /// Returns the last write time of the executable in default_run_directory, or zero ticks
        /// when it is missing.
        /// </summary>
        public DateTime GetTsiFirmwareTimestamp(string ip, frmTallySystem ts)
        {
            return (GetFileDate(ip, null, default_run_directory, default_TSI4000_executable_name, ts));
        }

        /// <summary>
        /// Using LoadSessionInfo() results in a false positive due to the RootRemotePath setting. 
        /// Must check specifically what is in /home/TSILOG/firmware_properties.txt
        /// Should be of form 
        /// tsi-version-major=1
        /// tsi-version-minor=52
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="ts"></param>
        /// <returns></returns>
        public string[] GetTsiFirmwareProperties(string ip, frmTallySystem ts)
        {
            // create a local file name that is not ambiguous with any other name
            string localFile = System.IO.Path.GetFileName(default_TSI4000_firmware_properties_file) + "-" + ip + System.IO.Path.GetExtension(default_TSI4000_firmware_properties_file);
            // Path.GetFileName keeps the extension, so for IP "<ip>" the local name becomes
            // "firmware_properties.txt-<ip>.txt" in Config.LocalTempFolder.
            Utils.WriteDebugOutput50($"{ip}");

            // check if file exists. We don't use LoadSessionInfo as we don't want the RootRemotePath affects to ruin and overshadow the calculations
            if (!TsiSSHFileExists(ip, default_log_directory, default_TSI4000_firmware_properties_file, ts, false))
            {
                // The existence check uses the stored credentials and the translated
                // default_log_directory, and returns null before any download is tried.
                Utils.WriteDebugOutput50($"{ip}");
                return null;
            }

            // download the file directly into the extraction subdirectory
            if (this.TsiSSHdownload(ip, default_log_directory, default_TSI4000_firmware_properties_file, Config.LocalTempFolder, localFile, ts))
            {
                Utils.WriteDebugOutput50($"{ip}");
                // Returns the raw lines; splitting the key=value pairs is left to the caller.
                return (System.IO.File.ReadAllLines(System.IO.Path.Combine(Config.LocalTempFolder, localFile)));
            }
            else
            {
                Utils.WriteDebugOutput50($"{ip}");
                return null;
            }// error extracting file
        }

        #endregion

        /// <summary>
        /// Calls each public routine once with literal arguments against a fixed address, so
        /// running it makes real connections, transfers, renames and deletes. p_path has no
        /// trailing separator, so every call that passes it through ValidatePathTermination returns
        /// false before connecting.
        /// </summary>
        public void test()
        {
            // Master File List
            System.IO.MemoryStream ms = null;

            #region legal strings

            string ipAddress = "10.162.31.65";
            string ip = "10.162.31.65";
            string localPath = $@"c:\gb\temp";
            string localFile = "test.txt";
            string localOrigin = $@"c:\gb\temp";
            string password = "password";
            string remotePath = $"/home/TSILOG";
            string remoteFile = "debug.txt";
            string src = "debug.txt";
            string dest = "debug.txt";
            string file = "debug.txt";
            string p_path = "debug.txt";
            string remoteFwFile = "ResourceDevice.dev";
            int timeout = 100;
            frmTallySystem ts = null;
            string user = "root";

            string[] f = { "", "", "", "" };
            string[] extractedEnv = { "", "", "", "" };
            string[] extractEnv = { "", "", "", "" };

            #endregion

            #region exercise method calls

            // faux connectionInfo info

            var authMethod = new PasswordAuthenticationMethod(user, password);
            // The timeout here is 100 seconds, and client is never connected, so routines given it
            // either fail validation first or take their not-connected branch.
            var connectionInfo = new ConnectionInfo(ipAddress, default_TSI4000_sshport, user, authMethod);
            connectionInfo.Timeout = TimeSpan.FromSeconds(timeout);

            SftpClient client = new SftpClient(connectionInfo);
            SftpClient c = client;

            // tally info method calls

            GetRemotePath(ipAddress, p_path);

            SetupSystemTallyPath(ip, false, user, password);
            GetSystemTallyPath(ipAddress, false, user, password);
            GetTsiRootPathFromEnvironment(ipAddress, user, password);

            // transfer method calls

            TsiSSHdownload(ipAddress, p_path, dest, localPath, localFile, ts);
            TsiSSHdownload(ipAddress, p_path, dest, ts);
            TsiSSHdownload(ipAddress, c, p_path, dest, localPath, localFile, ts);

            TsiSSHupload(ipAddress, client, remotePath, file, localOrigin, localFile);
            TsiSSHupload(ipAddress, p_path, file, ts);
            TsiSSHupload(ipAddress, p_path, file, localPath, localFile, ts);
            TsiSSHupload(ipAddress, c, p_path, file, localPath, localFile, ts);
            TsiSSHupload(ipAddress, c, p_path, file, ms, ts);

            TsiSSHlogSSHIntrusion("test");
            TsiSSHTest(ipAddress, timeout, ts);

            // tric file management method calls

            TsiSSHfileDelete(ipAddress, p_path, file, ts);
            TsiSSHrename(ipAddress, p_path, src, dest, ts);
            TsiSSHcopy(ipAddress, p_path, src, localPath, dest, ts);
            TsiSSHdelete(ipAddress, p_path, src, ts);
            TsiSSHFileExists(client, ipAddress, p_path, file, false);
            TsiSSHFileExists(ipAddress, p_path, file, ts, user, password, false);
            TsiSSHFileExists(ipAddress, p_path, file, ts, false);


            // listdirectory method calls

            DownloadDirectory(ipAddress, p_path, localPath, f, ts);
            UploadDirectory(ipAddress, p_path, localPath, f, ts);
            TsiSSHTemplateFileupload(ipAddress, client, remoteFwFile, ts);

            GetTemplateFileSize(ipAddress, file, ts);

            GetFileSize(ipAddress, remotePath, file, ts);
            GetFileSize(ipAddress, client, remotePath, file, ts);

            GetFileDate(ipAddress, remotePath, file, ts);
            GetFileDate(ipAddress, client, remotePath, file, ts);

            GetFileInfo(ipAddress, client, p_path, file, ts);

            GetSystemSecretInfo(ipAddress, user, password);
            GetSystemSerialNumber(ipAddress, user, password);

            GetTsiFirmwareTimestamp(ipAddress, ts);
            GetTsiFirmwareProperties(ipAddress, ts);

            #endregion
        }
    }
}
