/*
 * Moves files between this PC and remote TSI units over SFTP using SSH.NET. It can also check
 * whether a remote file exists and read its size and modification time, list, rename, copy and
 * delete remote files, and run shell commands over SSH. Every SFTP operation gets its client from
 * a private connect overload. That overload logs a failed connection instead of throwing, so each
 * caller checks IsConnected before touching the remote side. Transfer methods accept an optional
 * client that is already connected; when one is passed they reuse it and leave it open, which lets
 * DownloadDirectory and UploadDirectory move many files over one session. Paths are joined by
 * plain string concatenation, so directory arguments must end in a separator, which
 * ValidatePathTermination enforces before any transfer.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using Newtonsoft.Json;
using TallyConsoleApplication.StructCode;
using static TallyConsoleApplication.SSH_handler.TsiFileCollection;


namespace TallyConsoleApplication.SSH_handler
{
    /// <summary>
    /// Has no instance fields; all defaults are static, so any instance behaves the same and each
    /// call opens its own connection unless it is handed one.
    /// </summary>
    public class TsiSSH
    {
        /// <summary>
        /// Bundles one transfer's target and parameters for the TsiInfo overloads; localPath and
        /// remotePath must end in a separator because file names are appended to them directly.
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
        /// Delegate shapes matching the connect signature (address, port, user, password, form,
        /// timeout in seconds) and a disconnect taking only the address.
        /// </summary>
        public delegate SftpClient ConnectDelegate<Address>(Address ip, int port, string user, string pw, frmTallySystem ts, double timeout = 3.0);
        public delegate void DisconnectDelegate<Address>(Address ip);

        /// <summary>
        /// Credentials used by every overload that takes no explicit user or password, by the
        /// connect(ip, ts) shortcut and by RunCommand.
        /// </summary>
        public static string default_user = "root";
        public static string default_superuser = "root";
        public static string default_pw = "<device-password>";

        public static string default_TSI4000_executable_name = "TSI40V1";

        public static string default_TSI4000_firmware_properties = "firmware_properties.txt";

        /// <summary>
        /// Remote directory constants all end in '/', both so that remotePath + remoteFile forms a
        /// valid path and so that they pass ValidatePathTermination.
        /// </summary>
        public static string default_template_directory = "/home/TSICFG/";

        public static string default_tc2_directory = "/home/TSICFG/TC2/";

        public static string default_tsiroot_directory = "/home/TSICFG/TC2/";

        public static string default_log_directory = "/home/TSILOG/";

        public static string default_tsisys_directory = "/root/TSISYS/";

        public static string default_run_directory = "/root/TSIRUN/";

        public static string default_tsiroot_file = "TSIROOT.TXT";

        public static string default_tsi_config_file = "TSI-Default.tc2";

        public static string default_tsiview_list = "RemoteTSIs.json";

        /// <summary>
        /// Extension marking optional remote files: TsiSSHdownload neither logs a missing file with
        /// this extension nor hits its failure breakpoint for it.
        /// </summary>
        public static string default_extension_file_extension = ".ext";


        /// <summary>
        /// Port used by all default-credential overloads and by the connect shortcuts.
        /// </summary>
        public static int default_sshport = 22;

        /// <summary>
        /// Upload with default credentials and port; pass null for client to have a connection
        /// opened and closed for this one file.
        /// </summary>
        public bool TsiSSHupload(string ip, SftpClient client, string remoteDirectory, string remoteFile, string localDirectory, string localFile, frmTallySystem ts = null)
        {
            return TsiSSHupload(ip, client, remoteDirectory, remoteFile, localDirectory, localFile, default_user, default_pw, default_sshport, ts);
        }



        /// <summary>
        /// The hostname field is passed in the user-name position of the core overload, so it must
        /// hold the SSH login name.
        /// </summary>
        public bool TsiSSHupload(TsiInfo tsi4000, frmTallySystem ts)
        {
            return TsiSSHupload(tsi4000.ip, (SftpClient)null, tsi4000.remotePath, tsi4000.remoteFile, tsi4000.localPath, tsi4000.localFile, tsi4000.hostname, tsi4000.password, tsi4000.sshport, ts);
        }



        /// <summary>
        /// Uploads from Config.LocalTempFolder, using remoteFile as the local file name as well.
        /// </summary>
        public bool TsiSSHupload(string ip, string remotePath, string remoteFile, frmTallySystem ts)
        {
            return TsiSSHupload(ip, (SftpClient)null, remotePath, remoteFile, Config.LocalTempFolder, remoteFile, default_user, default_pw, default_sshport, ts);
        }


        public bool TsiSSHupload(string ip, string remotePath, string remoteFile, string localPath, string localFile, frmTallySystem ts)
        {
            return TsiSSHupload(ip, (SftpClient)null, remotePath, remoteFile, localPath, localFile, default_user, default_pw, default_sshport, ts);
        }

        /// <summary>
        /// Core upload. It validates both names and both paths and checks the IP string, then uses
        /// the given client or opens one with a 3-second timeout. It streams localPath + localFile
        /// to remotePath + remoteFile. It returns true only if UploadFile completed without
        /// throwing; any validation failure returns false before any connection is made.
        /// </summary>
        public bool TsiSSHupload(string ip, SftpClient c, string remotePath, string remoteFile, string localPath, string localFile, string hostname, string password, int sshport, frmTallySystem ts)
        {
            // Records the calling function, source file name and line through LogSSHIntrusion on
            // every upload attempt.
            acsUtility.Utils.LogSSHIntrusion(acsUtility.Utils.__FUNCTION__("TsiSSHupload") + " " + Path.GetFileName(acsUtility.Utils.__FILE__()) + " " + acsUtility.Utils.__LINE__());
            
            bool rc = false;
            // File names are checked only for null or empty, and paths only for a trailing
            // separator; each failure is logged with this function's name and returns false at
            // once.
            if (!ValidateFile(remoteFile, acsUtility.Utils.__FUNCTION__("TsiSSHupload"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }
            if (!ValidateFile(localFile, acsUtility.Utils.__FUNCTION__("TsiSSHupload"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            if (!ValidatePathTermination(remotePath, acsUtility.Utils.__FUNCTION__("TsiSSHupload"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            if (!ValidatePathTermination(localPath, acsUtility.Utils.__FUNCTION__("TsiSSHupload"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            if (!PhysicalSessionFile.ValidIPv4String(ip))
            {
                return false;
            }

            SftpClient client;

            // With no caller-supplied client, a fresh one is opened with the given port and
            // credentials and a fixed 3-second connection timeout.
            if (c == null)
            {
                client = connect(ip, sshport, hostname, password, ts, 3.0);
            }
            else
            {
                client = c;
            }
            {
                // connect returns a client even when the connection failed, so this check is the
                // only guard against using an unconnected session.
                if (client.IsConnected)
                {
                    // The upload below names the full remotePath + remoteFile, so the file written
                    // does not depend on this working-directory change.
                    client.ChangeDirectory(remotePath);
                    using (var fileStream = File.OpenRead(localPath + localFile))
                    {
                        try
                        {


                            // The progress form is sized to the local file length, and UploadFile
                            // reports bytes sent to its UpdateProgresBar callback.
                            var progressBar = new frmSSHProgressBar(fileStream.Length);

                            // The true argument lets an existing remote file with the same name be
                            // overwritten.
                            client.UploadFile(fileStream, remotePath + remoteFile, true, progressBar.UpdateProgresBar);
                            rc = true;
                        }
                        catch (Exception ex)
                        {
                            acsUtility.Utils.WriteErrorLog("TSI at " + ip + " upload error " + remotePath + " " + remoteFile + " " + ex.ToString(), acsUtility.Utils.__FUNCTION__("TsiSSHupload"), acsUtility.Utils.__LINE__(), acsUtility.Utils.ErrorLogMode.FILE);

                            // Upload failures are both logged to file and shown in a modal dialog,
                            // which blocks the calling thread until dismissed.
                            System.Windows.Forms.MessageBox.Show("File not uploaded: " + remoteFile + " on " + ip, "File Transfer Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                    }
                    // Only a client opened by this method is disconnected; a caller's client stays
                    // open for further transfers.
                    if (c == null)
                    {
                        client.Disconnect();
                    }

                }
                else
                {
                    acsUtility.Utils.WriteErrorLog("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("TsiSSHupload"), acsUtility.Utils.__LINE__(), acsUtility.Utils.ErrorLogMode.FILE);
                }
            }

            return rc;
        }

        /// <summary>
        /// Reachability probe: true only if an SFTP login with the default credentials succeeds
        /// within the timeout, given in milliseconds.
        /// </summary>
        public bool TsiSSHTest(string ip, int timeout, frmTallySystem ts)
        {
            // Integer division truncates before Max, so 2500 ms gives 2500/1000 = 2 seconds and
            // 500 ms gives 0, raised to the 1-second minimum.
            double to = Math.Max(1, timeout / 1000);

            // The using block disposes the client whether or not it connected.
            using (SftpClient client = connect(ip, default_sshport, default_user, default_pw, ts, to))
            {

                if (client.IsConnected)
                {
                    client.Disconnect();
                    return true;
                }
            }

            return false;
        }


        private void Disconnect(string ip)
        {
        }

        private void Disconnect(SftpClient c)
        {
            c.Disconnect();
        }




        /// <summary>
        /// Downloads using the address, paths, names, login and port held in the TsiInfo, always
        /// over a new connection.
        /// </summary>
        public bool TsiSSHdownload(TsiInfo tsi4000, frmTallySystem ts)
        {
            return TsiSSHdownload(tsi4000.ip, (SftpClient)null, tsi4000.remotePath, tsi4000.remoteFile, tsi4000.localPath, tsi4000.localFile, tsi4000.hostname, tsi4000.password, tsi4000.sshport, ts);
        }

        public bool TsiSSHdownload(string ip, string remotePath, string remoteFile, string localPath, string localFile, frmTallySystem ts)
        {
            return TsiSSHdownload(ip, (SftpClient)null, remotePath, remoteFile, localPath, localFile, default_user, default_pw, default_sshport, ts);
        }

        /// <summary>
        /// Reuses the caller's client with default credentials; DownloadDirectory calls this so
        /// every file shares one session.
        /// </summary>
        public bool TsiSSHdownload(string ip, SftpClient client, string remotePath, string remoteFile, string localPath, string localFile, frmTallySystem ts)
        {
            return TsiSSHdownload(ip, client, remotePath, remoteFile, localPath, localFile, default_user, default_pw, default_sshport, ts);
        }

        /// <summary>
        /// Downloads into Config.LocalTempFolder, keeping the remote file name locally.
        /// </summary>
        public bool TsiSSHdownload(string ip, string remotePath, string remoteFile, frmTallySystem ts)
        {
            return TsiSSHdownload(ip, (SftpClient)null, remotePath, remoteFile, Config.LocalTempFolder, remoteFile, default_user, default_pw, default_sshport, ts);
        }

        public bool TsiSSHdownload(string ip, string remotepath, string remotefile, string localpath, string localfile, string hostname, string password, int sshport, frmTallySystem ts)
        {
            return TsiSSHdownload(ip, (SftpClient)null, remotepath, remotefile, localpath, localfile, hostname, password, sshport, ts);
        }

        /// <summary>
        /// Core download. It validates names and paths, deletes any existing local copy, uses the
        /// given client or opens one, and writes remotePath + remoteFile to localPath + localFile.
        /// It returns true only when the remote file exists, its listed size is above zero and
        /// DownloadFile completes without throwing. Unlike the upload path, the IP string is not
        /// checked here.
        /// </summary>
        public bool TsiSSHdownload(string ip, SftpClient c, string remotePath, string remoteFile, string localPath, string localFile, string hostname, string password, int sshport, frmTallySystem ts)
        {

            bool rc = false;

            acsUtility.Utils.LogSSHIntrusion(acsUtility.Utils.__FUNCTION__("TsiSSHdownload") + " " + Path.GetFileName(acsUtility.Utils.__FILE__()) + " " + acsUtility.Utils.__LINE__());

            if (!ValidateFile(remoteFile, acsUtility.Utils.__FUNCTION__("TsiSSHdownload"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }
            if (!ValidateFile(localFile, acsUtility.Utils.__FUNCTION__("TsiSSHdownload"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            if (!ValidatePathTermination(remotePath, acsUtility.Utils.__FUNCTION__("TsiSSHdownload"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            if (!ValidatePathTermination(localPath, acsUtility.Utils.__FUNCTION__("TsiSSHdownload"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            // File.OpenWrite opens an existing file without truncating it. Without this delete, a
            // 60-byte download over a 100-byte old file would leave the last 40 old bytes in
            // place. A failed delete is logged and the download still proceeds.
            if (File.Exists(localPath + localFile))
            {
                try
                {
                    File.Delete(localPath + localFile);

                }
                catch (Exception ex)
                {
                    acsUtility.Utils.WriteErrorLog("Error deleting " + localPath + localFile + ": " + ex.ToString(), acsUtility.Utils.__FUNCTION__("TsiSSHdownload"), acsUtility.Utils.__LINE__(), acsUtility.Utils.ErrorLogMode.FILE);

                }
            }

            SftpClient client;
            if (c == null)
            {
                client = connect(ip, sshport, hostname, password, ts, 3.0);
            }
            else
            {
                client = c;
            }

            {
                if (client.IsConnected)
                {
                    client.ChangeDirectory(remotePath);

                    // Existence is checked first, so a missing remote file never creates a local
                    // file.
                    if (client.Exists(remotePath + remoteFile))
                    {
                        using (Stream fD = File.OpenWrite(localPath + localFile))
                        {
                            try
                            {
                                // The size comes from a directory listing over the same client. A
                                // size of 0, whether from an empty file or a file missing from the
                                // listing, skips the transfer and leaves rc false.
                                long size = GetFileSize(ip, client, remotePath, remoteFile, ts);

                                if (size > 0)
                                {

                                    var progressBar = new frmSSHProgressBar(size);



                                    // DownloadFile reports bytes received to the progress form's
                                    // callback, which was sized from the listed length.
                                    client.DownloadFile(remotePath + remoteFile, fD, progressBar.UpdateProgresBar);
                                    rc = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Breakpoint runs before the error is logged, so a debugger stops
                                // on every download exception.
                                acsUtility.Utils.Breakpoint();
                                acsUtility.Utils.WriteErrorLog("TSI at " + ip + " download error " + remotePath + " " + remoteFile + " " + ex.ToString(), acsUtility.Utils.__FUNCTION__("TsiSSHdownload"), acsUtility.Utils.__LINE__(), acsUtility.Utils.ErrorLogMode.FILE);
                            }
                        }
                    }
                    else
                    {
                        // Missing .ext files are expected and not logged; any other missing file
                        // is logged with ErrorLogMode.ALL.
                        if (Path.GetExtension(remoteFile) != default_extension_file_extension)
                        {
                            acsUtility.Utils.WriteErrorLog(" File not found " + remotePath + " " + remoteFile, acsUtility.Utils.__FUNCTION__("TsiSSHdownload"), acsUtility.Utils.__LINE__(), acsUtility.Utils.ErrorLogMode.ALL);
                        }
                    }

                    if (c == null)
                    {
                        client.Disconnect();
                    }

                }
                else
                {
                    acsUtility.Utils.WriteErrorLog("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("TsiSSHdownload"), acsUtility.Utils.__LINE__(), acsUtility.Utils.ErrorLogMode.FILE);
                }
            }

            // Any failed download of a file that is not .ext reaches a breakpoint, including
            // failed validation paths that returned early? No: only failures that reach this
            // point, that is after connecting or failing to connect.
            if ((Path.GetExtension(remoteFile) != default_extension_file_extension) && !rc)
            {
                acsUtility.Utils.Breakpoint();
            }

            return rc;
        }

        /// <summary>
        /// Deletes one remote file over a new default connection. It returns true whenever the
        /// connection succeeded, even if the file was absent or the delete failed, and returns
        /// false only on a bad path or no connection.
        /// </summary>
        public bool TsiSSHfileDelete(string ip, string remotePath, string remoteFile, frmTallySystem ts)
        {
            if (!ValidatePathTermination(remotePath, acsUtility.Utils.__FUNCTION__("TsiSSHfileDelete"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            using (SftpClient client = connect(ip, ts))
            {

                if (client.IsConnected)
                {
                    client.ChangeDirectory(remotePath);
                    try
                    {
                        if (client.Exists(remotePath + remoteFile))
                        {
                            // The status toolbar shows the file being removed during the delete
                            // and is cleared afterwards.
                            StatusUpdate(ts, "Removing " + remoteFile, Constants.ErrorState.Neutral);

                            client.DeleteFile(remotePath + remoteFile);

                            StatusUpdate(ts, "", Constants.ErrorState.Neutral);
                        }
                        else
                        {
                            Trace.Write("File " + remoteFile + "to delete not found ");
                            acsUtility.Utils.WriteErrorLog3("File " + remoteFile + "to delete not found ");
                        }
                    }
                    catch (Exception ex)
                    {
                        // After an exception the file is checked again, and the dialog is shown
                        // only if the file is still there, so a delete that threw but took effect
                        // stays silent.
                        if (client.Exists(remotePath + remoteFile))
                        {
                            MessageBox.Show(string.Format("{0}: {1}{2} ", ex.Message, remotePath, remoteFile), "File Delete Error (2) ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    client.Disconnect();
                    return true;
                }
                else
                {
                    acsUtility.Utils.WriteErrorLog7("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("TsiSSHfileDelete"), acsUtility.Utils.__LINE__());
                }

            }
            return false;
        }



        /// <summary>
        /// Renames remoteFile1 to remoteFile2 within remotePath. It returns true whenever the
        /// connection succeeded, regardless of the rename outcome, so callers learn of failures
        /// only through the dialogs.
        /// </summary>
        public bool TsiSSHrename(string ip, string remotePath, string remoteFile1, string remoteFile2, frmTallySystem ts)
        {

            if (!ValidatePathTermination(remotePath, acsUtility.Utils.__FUNCTION__("TsiSSHrename"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            using (SftpClient client = connect(ip, ts))
            {

                if (client.IsConnected)
                {
                    client.ChangeDirectory(remotePath);
                    // A missing source only raises a dialog; the rename is still attempted
                    // afterwards.
                    if (!client.Exists(remotePath + remoteFile1))
                    {
                        MessageBox.Show(string.Format("Source file {0}{1}", remotePath, remoteFile1), "File Rename Error (1)", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    try
                    {
                        client.RenameFile(remotePath + remoteFile1, remotePath + remoteFile2);
                    }
                    catch (Exception ex)
                    {
                        // The dialog depends on what exists after the failure: neither file, only
                        // the destination, or only the source. When both exist, no dialog is
                        // shown.
                        if ((!client.Exists(remotePath + remoteFile1)) && (!client.Exists(remotePath + remoteFile2)))

                        {
                            MessageBox.Show(string.Format("{0}: {1}{2} to {3}{4}", ex.Message, remotePath, remoteFile1, remotePath, remoteFile2), "File Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else if (!client.Exists(remotePath + remoteFile1))
                        {
                            MessageBox.Show(string.Format("{0}: Source file {1}{2}", ex.Message, remotePath, remoteFile1), "File Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else if (!client.Exists(remotePath + remoteFile2))
                        {
                            MessageBox.Show(string.Format("{0}: Destination file {1}{2}", ex.Message, remotePath, remoteFile2), "File Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                    }

                    client.Disconnect();
                    return true;
                }
                else
                {
                    acsUtility.Utils.WriteErrorLog7("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("TsiSSHrename"), acsUtility.Utils.__LINE__());
                }

            }
            return false;
        }

        /// <summary>
        /// Copies a remote file to a new remote name by first downloading it to localPath under its
        /// own name remoteFile1 and then uploading that local copy as remoteFile2.
        /// </summary>
        public bool TsiSSHcopy(string ip, string remotePath, string remoteFile1, string localPath, string remoteFile2, frmTallySystem ts)
        {

            if (!ValidatePathTermination(remotePath, acsUtility.Utils.__FUNCTION__("TsiSSHcopy"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            if (!ValidatePathTermination(localPath, acsUtility.Utils.__FUNCTION__("TsiSSHcopy"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            using (SftpClient client = connect(ip, ts))
            {

                if (client.IsConnected)
                {
                    client.ChangeDirectory(remotePath);

                    // OpenWrite does not truncate, and nothing deletes an earlier local copy
                    // first, unlike TsiSSHdownload.
                    using (Stream fD = File.OpenWrite(localPath + remoteFile1))
                    {
                        // This overload passes no client, so the size lookup opens and closes a
                        // second connection of its own.
                        long size = GetFileSize(ip, remotePath, remoteFile1, ts);
                        if (size > 0)
                        {

                            var progressBar = new frmSSHProgressBar(size);

                            client.DownloadFile(remotePath + remoteFile1, fD, progressBar.UpdateProgresBar);
                        }
                    }

                    // The upload always runs and reads whatever the local file holds, even if the
                    // download above was skipped for a zero size.
                    using (var fileStream = File.OpenRead(localPath + remoteFile1))
                    {
                        var progressBar = new frmSSHProgressBar(fileStream.Length);

                        client.UploadFile(fileStream, remotePath + remoteFile2, true, progressBar.UpdateProgresBar);
                    }

                    client.Disconnect();
                    return true;
                }
                else
                {
                    acsUtility.Utils.WriteErrorLog7("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("TsiSSHcopy"), acsUtility.Utils.__LINE__());
                }

            }
            return false;
        }

        /// <summary>
        /// Deletes one remote file without status updates or exception handling. It returns true
        /// once connected, whether or not the file existed.
        /// </summary>
        public bool TsiSSHdelete(string ip, string remotePath, string remoteFile1, frmTallySystem ts)
        {
            if (!ValidatePathTermination(remotePath, acsUtility.Utils.__FUNCTION__("TsiSSHdelete"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            using (SftpClient client = connect(ip, ts))
            {

                if (client.IsConnected)
                {
                    client.ChangeDirectory(remotePath);
                    if (client.Exists(remotePath + remoteFile1))
                    {
                        client.DeleteFile(remotePath + remoteFile1);
                    }
                    client.Disconnect();
                    return true;
                }
                else
                {
                    acsUtility.Utils.WriteErrorLog7("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("TsiSSHdelete"), acsUtility.Utils.__LINE__());
                }

            }
            return false;

        }

        /// <summary>
        /// Returns false both when the file is absent and when no connection could be made; the two
        /// cases are told apart only by the error log.
        /// </summary>
        public bool TsiSSHFileExists(string ip, string remotePath, string remoteFile, frmTallySystem ts)
        {
            bool rc = false;

            if (!ValidatePathTermination(remotePath, acsUtility.Utils.__FUNCTION__("TsiSSHFileExists"), acsUtility.Utils.__LINE__()))
            {
                return false;
            }

            using (SftpClient client = connect(ip, ts))
            {

                if (client.IsConnected)
                {
                    client.ChangeDirectory(remotePath);
                    rc = client.Exists(remotePath + remoteFile);
                    client.Disconnect();
                }
                else
                {
                    acsUtility.Utils.WriteErrorLog7("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("TsiSSHFileExists"), acsUtility.Utils.__LINE__());
                }

            }
            return rc;

        }

        /// <summary>
        /// Returns true only for a non-empty path whose last character is '\\' or '/'. For example,
        /// "/home/TSILOG/" passes and "/home/TSILOG" fails. Each failure logs the caller's function
        /// and line plus a stack trace.
        /// </summary>
        private bool ValidatePathTermination(string path, string function, string line)
        {
            if (string.IsNullOrEmpty(path))
            {
                acsUtility.Utils.WriteErrorLog("Null Path", function, line, acsUtility.Utils.ErrorLogMode.FILE);
                acsUtility.Utils.WriteStackTrace();
                return false;
            }

            if ((path[path.Length - 1] != '\\') && (path[path.Length - 1] != '/'))
            {
                acsUtility.Utils.WriteErrorLog("Path Termination Error: " + path, function, line, acsUtility.Utils.ErrorLogMode.FILE);
                acsUtility.Utils.WriteStackTrace();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects only null or empty names; any other string, including one containing a
        /// separator, passes.
        /// </summary>
        private bool ValidateFile(string filename, string function, string line)
        {
            if (string.IsNullOrEmpty(filename))
            {
                acsUtility.Utils.WriteErrorLog("Null Filename", function, line, acsUtility.Utils.ErrorLogMode.FILE);
                acsUtility.Utils.WriteStackTrace();
                return false;
            }
            return true;
        }


        /// <summary>
        /// Fills a TreeView with the remote directory's matching entries, highlighting those listed
        /// in selected.
        /// </summary>
        public void ListDirectory(string ip, string remoteDirectory, ref TreeView fileList,string[] selected, frmTallySystem ts)
        {
            ListDirectoryObj<TreeView>(ip, remoteDirectory, ref fileList, selected, AddToTreeViewFnc, ts);
        }

        public void ListDirectory(string ip, string remoteDirectory, ref TreeView fileList, frmTallySystem ts)
        {
            ListDirectoryObj<TreeView>(ip, remoteDirectory, ref fileList, null, AddToTreeViewFnc, ts);
        }

        /// <summary>
        /// Collects the matching remote file names into a string list; selection is not used.
        /// </summary>
        public void ListDirectory(string ip, string remoteDirectory, ref List<string> fileList, frmTallySystem ts)
        {
            ListDirectoryObj<List<string>>(ip, remoteDirectory, ref fileList, null, AddToStringList, ts);
        }


        /// <summary>
        /// Callback that adds one file name to a target collection of type T, with an optional
        /// selection to mark.
        /// </summary>
        public delegate void AddString<T>(string fn, ref T list, string[] select);


        /// <summary>
        /// Holds the add callback that ListDirectoryObj invokes for each accepted file name.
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
        /// Note require selected to be in ordered lexical order
        /// </summary>

        public void AddToTreeViewFnc(string fn, ref TreeView fileList, string[] selected)
        {

            TreeNode node = fileList.Nodes.Add(fn);
            if (selected != null)
            {
                // A name that Utils.FindString locates in selected gets a yellow background; with
                // a null selected, nothing is highlighted.
                if (Utils.FindString(selected, fn) != null)
                {
                    node.BackColor = Color.Yellow;
                }
            }
        }

        /// <summary>
        /// Note ignore selected since it is not in a asthetic state
        /// </summary>

        public void AddToStringList(string fn, ref List<string> fileList, string[] selected)
        {

            fileList.Add(fn);
        }




        /// <summary>
        /// Generic listing behind the ListDirectory overloads. It connects with default
        /// credentials, lists remoteDirectory and passes each accepted entry name to AddS, which
        /// writes into fileList. The status toolbar moves through connecting, getting and listing
        /// messages and is cleared at the end, even when the connection failed.
        /// </summary>
        public void ListDirectoryObj<T>(string ip, string remoteDirectory, ref T fileList, string[] selected, AddString<T> AddS, frmTallySystem ts)
        {
            StatusUpdate(ts, "Connecting to " + ip, Constants.ErrorState.Neutral);

            acsUtility.Utils.LogSSHIntrusion(acsUtility.Utils.__FUNCTION__("ListDirectoryObj") + " " + Path.GetFileName(acsUtility.Utils.__FILE__()) + " " + acsUtility.Utils.__LINE__());

            using (SftpClient client = connect(ip, ts))
            {

                if (client.IsConnected)
                {
                    var al = new StringList<T>(AddS);


                    StatusUpdate(ts, "Getting directory from " + ip, Constants.ErrorState.Neutral);



                    // The whole directory listing is fetched before any entry is handed to the
                    // callback.
                    var files = client.ListDirectory(remoteDirectory);

                    StatusUpdate(ts, "Listing files from " + ip, Constants.ErrorState.Neutral);

                    foreach (var file in files)
                    {
                        string fn = Path.GetFileName(file.FullName);
                        string ext = Path.GetExtension(file.FullName);
                        // Skips the "." and ".." entries and keeps only entries for which
                        // Utils.StringNotEqual(ext, ".tc2") returns false.
                        if ((fn != ".") && (fn != "..") && (!Utils.StringNotEqual(ext, ".tc2")))
                        {

                            al.AddStringFnc(fn, ref fileList, selected);
                        }
                    }
                    client.Disconnect();
                }
                else
                {
                    acsUtility.Utils.WriteErrorLog7("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("ListDirectoryObj"), acsUtility.Utils.__LINE__());
                }
                StatusUpdate(ts, "", Constants.ErrorState.Neutral);
            }
        }


        /// <summary>
        /// Sends a message to the form's SSH status toolbar. It does nothing while the form is
        /// closing, and with a null form it only writes debug output.
        /// </summary>
        public void StatusUpdate(frmTallySystem ts, string message, Constants.ErrorState errStatus = Constants.ErrorState.Neutral)
        {
            // Checked first so that no toolbar update is attempted on a form that is being closed.
            if((ts != null) && ts.FormCloseInProgress)
            {
                return;
            }

            Utils.WriteDebugOutput03(string.Format("{0} {1}", acsUtility.Utils.__FUNCTION__("StatusUpdate"), message));

            if (ts != null)
            {
                ts.SSHStatusToolbarUpdate(message, errStatus);
            }
            else
            {
                Utils.WriteDebugOutput03(string.Format("{0} Status not written ", acsUtility.Utils.__FUNCTION__("StatusUpdate")));
            }
        }

        /// <summary>
        /// Downloads every file in remoteDirectory whose extension Utils.FindString finds in filter
        /// into localDirectory, over one shared connection. Extensions include the dot, for example
        /// ".tc2". Per-file results are not reported to the caller.
        /// </summary>
        public void DownloadDirectory(string ip, string remoteDirectory, string localDirectory, string[] filter, frmTallySystem ts)
        {
            acsUtility.Utils.LogSSHIntrusion(acsUtility.Utils.__FUNCTION__("DownloadDirectory") + " " + Path.GetFileName(acsUtility.Utils.__FILE__()) + " " + acsUtility.Utils.__LINE__());

            using (SftpClient client = connect(ip, ts))
            {
                if (client.IsConnected)
                {


                    var files = client.ListDirectory(remoteDirectory);

                    foreach (var file in files)
                    {
                        string fn = Path.GetFileName(file.FullName);
                        string ext = Path.GetExtension(file.FullName);
                        if ((fn != ".") && (fn != "..") && (Utils.FindString(filter, ext) != null))
                        {

                            StatusUpdate(ts, "Downloading " + fn, Constants.ErrorState.Neutral);

                            // The shared client is passed in, so TsiSSHdownload leaves it open for
                            // the next file, and this method disconnects once after the loop.
                            TsiSSHdownload(ip, client, remoteDirectory, fn, localDirectory, fn, ts);


                            Console.WriteLine(file.FullName);
                        }
                    }

                    client.Disconnect();
                }
                else
                {
                    acsUtility.Utils.WriteErrorLog7("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("DownloadDirectory"), acsUtility.Utils.__LINE__());
                }
                StatusUpdate(ts, "", Constants.ErrorState.Neutral);

            }
        }

        /// <summary>
        /// Uploads every local file in localDirectory whose extension is in filter to
        /// remoteDirectory over one shared connection. It mirrors DownloadDirectory and also
        /// ignores per-file results.
        /// </summary>
        public void UploadDirectory(string ip, string remoteDirectory, string localDirectory, string[] filter, frmTallySystem ts)
        {
            acsUtility.Utils.LogSSHIntrusion(acsUtility.Utils.__FUNCTION__("UploadDirectory") + " " + Path.GetFileName(acsUtility.Utils.__FILE__()) + " " + acsUtility.Utils.__LINE__());
            using (SftpClient client = connect(ip, ts))
            {
                if (client.IsConnected)
                {


                    // Only files at the top level of localDirectory are enumerated, because the
                    // "*.*" search is not recursive.
                    foreach (var fn1 in Directory.GetFiles(localDirectory, "*.*"))
                    {

                        string fn = Path.GetFileName(fn1);
                        string ext = Path.GetExtension(fn1);
                        if ((fn != ".") && (fn != "..") && (Utils.FindString(filter, ext) != null))
                        {

                            StatusUpdate(ts, "Downloading " + fn, Constants.ErrorState.Neutral);

                            // Passing the open client makes TsiSSHupload skip its own connect and
                            // disconnect for each file.
                            TsiSSHupload(ip, client, remoteDirectory, fn, localDirectory, fn, ts);


                            Console.WriteLine(fn);
                        }
                    }

                    client.Disconnect();
                }
                else
                {
                    acsUtility.Utils.WriteErrorLog7("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("UploadDirectory"), acsUtility.Utils.__LINE__());
                }
                StatusUpdate(ts, "", Constants.ErrorState.Neutral);

            }
        }


        /// <summary>
        /// Uploads a template of the same name from Config.DefinitionsFolder to the remote template
        /// directory, reusing c if one is given.
        /// </summary>
        public bool TsiSSHTemplateFileupload(string ip, SftpClient c, string templateFileName, frmTallySystem ts)
        {
            return TsiSSHupload(ip, c, default_template_directory, templateFileName, Config.DefinitionsFolder, templateFileName, default_user, default_pw, default_sshport, ts);
        }

        /// <summary>
        /// Size of a file in the remote template directory over a new connection, or 0 if it is not
        /// found.
        /// </summary>
        public long GetTemplateFileSize(string ip, string remoteFile, frmTallySystem ts)
        {
            return GetFileSize(ip, (SftpClient)null, default_template_directory, remoteFile, ts);
        }

        public long GetFileSize(string ip, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {
            return GetFileSize(ip, (SftpClient)null, remoteDirectory, remoteFile, ts);
        }

        /// <summary>
        /// Returns the Length from GetFileInfo, or 0 when the file is not listed or the lookup
        /// failed, so 0 means both "empty" and "unknown".
        /// </summary>
        public long GetFileSize(string ip, SftpClient client, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {
            SftpFile file;
            if ((file = GetFileInfo(ip, client, remoteDirectory, remoteFile, ts)) != null)
                return file.Length;
            return 0;
        }

        public DateTime GetFileDate(string ip, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {
            return GetFileDate(ip, (SftpClient)null, remoteDirectory, remoteFile, ts);
        }


        /// <summary>
        /// Returns the remote LastWriteTime from GetFileInfo, or new DateTime(0), zero ticks, when
        /// the file is not found or no connection was made.
        /// </summary>
        public DateTime GetFileDate(string ip, SftpClient client, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {
            SftpFile file;
            if ((file = GetFileInfo(ip, client, remoteDirectory, remoteFile, ts)) != null)
                return file.LastWriteTime;
            return new DateTime(0);
        }

        /// <summary>
        /// Finds remoteFile by listing remoteDirectory and comparing each entry's file name
        /// exactly. It uses c when given and otherwise opens a default connection. It returns the
        /// matching SftpFile, or null when there is no match, no connection or an exception during
        /// the scan.
        /// </summary>
        public SftpFile GetFileInfo(string ip, SftpClient c, string remoteDirectory, string remoteFile, frmTallySystem ts)
        {

            StatusUpdate(ts, "Connecting to " + ip, Constants.ErrorState.Neutral);

            acsUtility.Utils.LogSSHIntrusion(acsUtility.Utils.__FUNCTION__("GetFileInfo") + " " + Path.GetFileName(acsUtility.Utils.__FILE__()) + " " + acsUtility.Utils.__LINE__());

            SftpClient client;

            if (c == null)
            {
                client = connect(ip, ts);
            }
            else
            {
                client = c;
            }
            {
                if (client.IsConnected)
                {
                    // The directory is listed in full and scanned in order, so the cost grows with
                    // the directory size, not with the single file wanted.
                    var files = client.ListDirectory(remoteDirectory);

                    StatusUpdate(ts, "Listing " + ip, Constants.ErrorState.Neutral);


                    foreach (var file in files)
                    {
                        try
                        {
                            if (Path.GetFileName(file.FullName) == remoteFile)
                            {
                                StatusUpdate(ts, "", Constants.ErrorState.Neutral);

                                // A client passed in by the caller stays connected and usable. A
                                // client opened here is closed before returning.
                                if (c == null)
                                {
                                    client.Disconnect();
                                    client.Dispose();
                                }
                                return file;

                            }
                        }
                        catch (Exception)
                        {
                            client.Disconnect();
                            StatusUpdate(ts, "", Constants.ErrorState.Neutral);
                            return null;
                        }
                    }

                    // Reached only when no entry matched; here the client is disconnected whether
                    // or not the caller supplied it.
                    client.Disconnect();
                }
                else
                {
                    acsUtility.Utils.WriteErrorLog7("TSI at " + ip + " not connected", acsUtility.Utils.__FUNCTION__("GetFileInfo"), acsUtility.Utils.__LINE__());
                }
                StatusUpdate(ts, "", Constants.ErrorState.Neutral);

            }
            return null;
        }


        /// <summary>
        /// Returns the given client unchanged; the port, credentials, form and timeout are not
        /// used.
        /// </summary>
        private SftpClient connect(SftpClient client,int port, string user, string pw, frmTallySystem ts, double timeout = 3.0)
        {
            return client;
        }


        /// <summary>
        /// Builds an SftpClient with password authentication and a connection timeout in seconds,
        /// then tries to connect. A failed Connect is logged and swallowed, so the returned client
        /// may be unconnected and callers must test IsConnected.
        /// </summary>
        private SftpClient connect(string ip, int port, string user, string pw, frmTallySystem ts, double timeout = 3.0)
        {
            acsUtility.Utils.LogSSHIntrusion(acsUtility.Utils.__FUNCTION__("connect") + " " + Path.GetFileName(acsUtility.Utils.__FILE__()) + " " + acsUtility.Utils.__LINE__());

            var authenticationMethod = new PasswordAuthenticationMethod(user, pw);


            // TimeSpan.FromSeconds takes the timeout in seconds, so the default 3.0 allows three
            // seconds for the connection.
            SftpClient rc = new SftpClient(new ConnectionInfo(ip, port, user, authenticationMethod) { Timeout = TimeSpan.FromSeconds(timeout) });



            // The connecting message is shown and cleared only when
            // Config.DisplayLowLevelSSHConnectingStatus is set.
            if (Config.DisplayLowLevelSSHConnectingStatus)
            {
                StatusUpdate(ts, "Connecting to " + ip, Constants.ErrorState.Neutral);
            }

            try
            {
                rc.Connect();
            }
            catch (Exception ex)
            {
                acsUtility.Utils.WriteErrorLog4("SFTP Client " + ip + " connect error " + ex.Message, acsUtility.Utils.__FUNCTION__("connect"), acsUtility.Utils.__LINE__(), acsUtility.Utils.ErrorLogMode.FILE);

            }

            if (Config.DisplayLowLevelSSHConnectingStatus)
            {
                StatusUpdate(ts, "", Constants.ErrorState.Neutral);
            }
            return rc;
        }

        /// <summary>
        /// Connects on the default port with a 3-second timeout and the given credentials.
        /// </summary>
        private SftpClient connect(string ip, string user, string pw, frmTallySystem ts)
        {
            acsUtility.Utils.LogSSHIntrusion(acsUtility.Utils.__FUNCTION__("connect") + " " + Path.GetFileName(acsUtility.Utils.__FILE__()) + " " + acsUtility.Utils.__LINE__());

            return connect(ip, default_sshport, user, pw, ts, 3.0);
        }

        /// <summary>
        /// Connects with the default user, password and port and a 3-second timeout; most
        /// single-file operations here use this.
        /// </summary>
        private SftpClient connect(string ip, frmTallySystem ts)
        {
            acsUtility.Utils.LogSSHIntrusion(acsUtility.Utils.__FUNCTION__("connect") + " " + Path.GetFileName(acsUtility.Utils.__FILE__()) + " " + acsUtility.Utils.__LINE__());

            return connect(ip, default_sshport, default_user, default_pw, ts, 3.0);
        }


        private void disconnect(string ip)
        {
        }

        private void disconnect(SftpClient c)
        {
            c.Disconnect();
        }

        /// <summary>
        /// Runs each command in order over one SSH session with the default credentials and logs
        /// each command, its output, error text and exit status to Trace. It returns how many
        /// results were written to ResultList, which stays 0 when ResultList is null.
        /// </summary>
        public int RunCommand(string ip, string[] CommandList, string[] ResultList, int count)
        {
            int rc = 0;

            using (SshClient client = new SshClient(ip, default_user, default_pw))
            {
                client.Connect();
                foreach (var commmand in CommandList)
                {
                    // A null entry ends the list, so a partially filled array can be passed with
                    // the unused slots left null.
                    if (commmand == null)
                    {
                        break;
                    }
                    if (client.IsConnected)
                    {
                        var c = client.RunCommand(commmand);

                        Trace.Write(commmand);
                        Trace.Write("Result:" + c.Result + " " + c.Error.ToString() + " " + c.ExitStatus.ToString());

                        if (ResultList != null)
                        {
                            // Results are stored in command order from index 0, so ResultList
                            // needs at least as many slots as non-null commands before the first
                            // null.
                            ResultList[rc++] = c.Result;
                        }
                    }
                    else
                    {
                        Trace.Write(acsUtility.Utils.__FUNCTION__("RunCommand") + " Client not connected");
                    }
                }
                client.Disconnect();
            }
            return rc;
        }

        /// <summary>
        /// Modification time of the firmware executable in the remote run directory, or zero ticks
        /// if it is not found.
        /// </summary>
        public DateTime GetTsiFirmwareTimestamp(string ip, frmTallySystem ts)
        {
            return GetFileDate(ip, (SftpClient)null, default_run_directory, default_TSI4000_executable_name, ts);
        }

        /// <summary>
        /// Downloads the unit's firmware properties file from the remote log directory into the
        /// local temp folder and returns its lines. It returns null if the file is absent, no
        /// connection could be made or the download failed. An existence check and the download
        /// each open their own connection.
        /// </summary>
        public string[] GetTsiFirmwareProperties(string ip, frmTallySystem ts)
        {
            // The IP is inserted to keep copies from different units apart; Path.GetFileName keeps
            // the extension, so the result is "firmware_properties.txt-" + ip + ".txt".
            string localProperties = Path.GetFileName(default_TSI4000_firmware_properties) + "-" + ip + Path.GetExtension(default_TSI4000_firmware_properties);

            if (!TsiSSHFileExists(ip, default_log_directory, default_TSI4000_firmware_properties, ts))
            {
                return null;
            }

            if (TsiSSHdownload(ip, default_log_directory, default_TSI4000_firmware_properties, Config.LocalTempFolder, localProperties, ts))
            {
                // Reads the just-downloaded copy, combining the temp folder and the IP-specific
                // name exactly as in the download call above.
                return File.ReadAllLines(Path.Combine(Config.LocalTempFolder, localProperties));
            }

            return null;
        }
    }
}
