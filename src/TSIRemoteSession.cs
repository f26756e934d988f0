/*
 * Moves TSI session (tc2) files, with their support and extension files, between the local temp
 * folder and TSI units over SSH, addressing a unit either by its name in the settings list or
 * directly by IP. Name-based calls resolve a TSIOpenSettings entry, from the form's in-memory list
 * or, with no form, from the JSON list file. They pick a file, using the first selected current
 * config when none is given, then hand off to a core transfer method with an upload or download
 * SessionFileTransfer delegate. A write can prompt for a pending reboot, uploads to each valid
 * address, uploads support files, deletes the remote extension file and may write the remote root
 * file. A read downloads from one address, then the support and extension files, and results are
 * reported through Session's static fields and the status bar via TsiSSH.SshStatusUpdate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using TallyConsoleApplication.SSH_handler;

//
// class to handle entire remote session file functions
//
namespace TallyConsoleApplication
{
    public class TSIRemoteSession
    {
        /// <summary>
        /// Status-bar texts for a failed transfer; the write branches show the upload text and the
        /// read paths show the download text, since write is false there.
        /// </summary>
        private static string UploadErrorString = "Remote Session Upload Error - see error log";
        private static string DownloadErrorString = "Remote Session Download Error - see error log";

        /// <summary>
        /// None never reboots, Reboot always does, and CheckForReboot follows the pending
        /// Session.RequiresTSIRestart flag.
        /// </summary>
        public enum RebootMode
        {
            None = 0,
            Reboot,
            CheckForReboot
        }

        /// <summary>
        /// Decides whether a reboot should happen and can consume the pending-restart flag.
        /// Example: flag true, CheckForReboot, clearRestartFlag true returns true and leaves the
        /// flag false, so a second identical call returns false.
        /// </summary>
        public static bool Reboot(RebootMode reboot, bool clearRestartFlag = false)
        {
            // Captured before any clearing, so a clearing call still answers from the old flag
            // value.
            bool restartRequired = Session.RequiresTSIRestart;

            // The flag is cleared for every mode, including Reboot and None, whenever
            // clearRestartFlag is set.
            if(clearRestartFlag)
                Session.RequiresTSIRestart = false;

            if (reboot == RebootMode.Reboot)
                return true;

            if (reboot == RebootMode.None)
                return false;

            return restartRequired;
        }

        /// <summary>
        /// Has no state; an instance is needed only for the PromptForReboot methods.
        /// </summary>
        public TSIRemoteSession()
        {
        }

        /// <summary>
        /// Get a remote session file by looking up a TSI by name
        /// </summary>
        /// <param name="TSIName">The name of the TSI</param>
        /// <param name="SessionFileName">The full pathname of the remote session file</param>
        public static void LoadRemoteSessionFiles(string TSIName, ref string SessionFileName, frmTallySystem ts)
        {
            // An empty TSI file is passed down the chain, so the TSI's first selected current
            // config is used.
            string RemoteFilePath = "";
            string RemoteFileName = "";
            string TsiIpAddress = "";
            string LocalTempPath = "";

            if (LoadRemoteSessionPath(TSIName, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath, ts))
            {
                // Set only when the download succeeds, to the local temp folder plus the remote
                // file name; on failure SessionFileName keeps its incoming value.
                SessionFileName = LocalTempPath + RemoteFileName;
            }
        }

        #region SESSION SETTING UPDATES
        /// <summary>
        /// Results are written into Session's static RemoteSessionPath, RemoteSessionFile and
        /// RemoteSessionIP fields, passed by reference.
        /// </summary>
        public static bool LoadRemoteSessionPath(string TSIName, ref Session session, ref string LocalTempPath, frmTallySystem ts)
        {
            return LoadRemoteSessionPath(TSIName, ref Session.RemoteSessionPath, ref Session.RemoteSessionFile, ref Session.RemoteSessionIP, ref LocalTempPath, ts);
        }

        /// <summary>
        /// Same as above, but downloads the named TSIFile instead of the TSI's current config.
        /// </summary>
        public static bool LoadRemoteSessionPath(string TSIName, string TSIFile, ref Session session, ref string LocalTempPath, frmTallySystem ts)
        {
            return LoadRemoteSessionPath(TSIName, TSIFile, ref Session.RemoteSessionPath, ref Session.RemoteSessionFile, ref Session.RemoteSessionIP, ref LocalTempPath, ts);
        }

        /// <summary>
        /// An empty TSIFile makes UpdateRemoteSessionFile choose the TSI's first selected current
        /// config.
        /// </summary>
        public static bool LoadRemoteSessionPath(string TSIName, ref string RemoteFilePath, ref string RemoteFileName, ref string TsiIpAddress, ref string LocalTempPath, frmTallySystem ts)
        {
            string TSIFile = "";
            return LoadRemoteSessionPath(TSIName, TSIFile, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath, ts);           
        }
        #endregion

        /// <summary>
        /// Always a download: write is false and the delegate is bound to a fresh TsiSSH's download
        /// method.
        /// </summary>
        public static bool LoadRemoteSessionPath(string TSIName, string TSIFile, ref string RemoteFilePath, ref string RemoteFileName, ref string TsiIpAddress, ref string LocalTempPath, frmTallySystem ts)
        {
            SessionFileTransfer download = new TsiSSH().TsiSSHdownload;
            return UpdateRemoteSessionFile(TSIName, TSIFile, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath, download, false, ts);
        }

        /// <summary>
        /// Transfer signature shared by TsiSSHupload and TsiSSHdownload, so the core methods can do
        /// either direction; true means the transfer succeeded.
        /// </summary>
        public delegate bool SessionFileTransfer(string IPAddress, string remotePath, string remoteFile, string localPath, string localFile, frmTallySystem ts);

        /// <summary>
        /// Resolves a TSI by name, chooses the file, then delegates to the settings-based overload.
        /// Returns false when the list can't be loaded, the name is missing, no file can be chosen,
        /// or the transfer fails.
        /// </summary>
        public static bool UpdateRemoteSessionFile(string TSIName, string TSIFile, ref string RemoteFilePath, ref string RemoteFileName, ref string TsiIpAddress, ref string LocalTempPath, SessionFileTransfer fnc1, bool write, frmTallySystem ts = null, RebootMode reboot = RebootMode.None)
        {
            bool bFoundTSI = false;
            bool bSuccessful = false;

            // Only logged; execution continues and a null ts selects the file-based list below.
            if (ts == null)
                Utils.WriteErrorLogMessage("Unexpected null ts ptr", Utils.__FUNCTION__("UpdateRemoteSessionFile"), Utils.__LINE__());

            // With a form, the live in-memory settings are searched; without one, the list is read
            // from the JSON file on disk.
            List<TSIOpenSettings> TSIList = (ts != null) ? frmTallySystem.TsiSettingsList.List : GetTSIFileList();

            if (TSIList == null)
                return false;

            // Only the file name is kept; the remote directory is always the default tc2
            // directory.
            TSIFile = Path.GetFileName(TSIFile);

            foreach (TSIOpenSettings TSI in TSIList)
            {
                // Each entry visited before the return is marked as BCS when that is the
                // configured default, changing the shared settings objects.
                if (Config.DefaultControlTypeIsBcs)
                    TSI.PlatformIsBCS = true;

                // Exact, case-sensitive match; the loop goes on after a match that yields no file,
                // so a later entry with the same name can still be used.
                if (TSI.TSIName == TSIName)
                {
                    // A download delegate is built here even when fnc1 uploads; it is only handed
                    // to TSIFilesRead.
                    TSIOpenSettings.RemoteFileTransfer download = new TsiSSH().TsiSSHdownload;

                    // If no tc2 was specified but remote config(s) are defined, have a go at using that configation
                    if (Utils.StringIsPopulated(TSIFile) == false && TSIOpenSettings.TSIFilesRead(TSI, TsiSSH.default_tsiroot_directory, TsiSSH.default_tsiroot_file, ref download, ts))
                    {
                        // Can we find the first config selected ?
                        if (frmTSIOpen.ReadCurrentConfigList(TSI) > 0)
                            TSIFile = TSI.SelectedConfig[0];
                        else
                        {
                            // Aborts before any transfer, leaving the ref outputs untouched.
                            MessageBox.Show("TSI-4000 " + TSIName + " has no configuration selected", "Updating remote file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }                            
                    }

                    // With no file name from the caller or from the selected configs, this entry
                    // is skipped.
                    if (!(String.IsNullOrEmpty(TSIFile)))
                    {
                        string File = TSIFile;
                        // The caller's direction, form and reboot mode pass through unchanged.
                        bSuccessful = UpdateRemoteSessionFile(TSI, File, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath, fnc1, write, ts, reboot);

                        if (bSuccessful == true)
                        {
                            // These overwrite whatever the inner call put in the ref outputs,
                            // pointing them at the default tc2 directory and the local temp
                            // folder.
                            RemoteFileName = File;
                            RemoteFilePath = TsiSSH.default_tc2_directory;
                            LocalTempPath = Config.LocalTempFolder;
                        }
                        else
                        {
                            // On failure the name becomes the placeholder "<New Unsaved Session>"
                            // and the remote path is cleared.
                            RemoteFileName = (bSuccessful == true) ? File : "<New Unsaved Session>";
                            RemoteFilePath = "";
                            LocalTempPath = Config.LocalTempFolder;
                        }

                        return bSuccessful;
                    }

                    // Found but no file: if no later entry matches, the method returns false
                    // without showing a message.
                    bFoundTSI = true;
                }
            }

            // The "not found" message appears only when no entry had this name.
            if (!bFoundTSI)
                MessageBox.Show("TSI-4000 " + TSIName + " not found ", "Updating remote file", MessageBoxButtons.OK, MessageBoxIcon.Error);

            return bSuccessful;
        }

        /// <summary>
        /// Access remote settings file
        /// </summary>
        public static bool UpdateRemoteSessionFile( TSIOpenSettings TSI, string TsiFile, bool write, frmTallySystem ts = null, RebootMode reboot = RebootMode.None )
            {
            // Fills default locations, then picks upload or download from write; the ref outputs
            // are locals, so the caller sees only the bool.
            string remotePath = TsiSSH.default_tc2_directory;
            string remoteFileName = Path.GetFileName(TsiFile);
            string tsiIpAddress   = "";
            string LocalTempPath  = Config.LocalTempFolder;
            TsiSSH tsiSSH = new TsiSSH();

            TsiFile = Path.GetFileName(TsiFile);

            if (write)
            {
                return UpdateRemoteSessionFile(TSI, TsiFile, ref remotePath, ref remoteFileName, ref tsiIpAddress, ref LocalTempPath, new SessionFileTransfer(tsiSSH.TsiSSHupload), write, ts, reboot);
            }
            else
            {
                return UpdateRemoteSessionFile(TSI, TsiFile, ref remotePath, ref remoteFileName, ref tsiIpAddress, ref LocalTempPath, new SessionFileTransfer(tsiSSH.TsiSSHdownload), write, ts, reboot);
            }     
        }

        /// <summary>
        /// Core transfer for a settings entry. A write needs at least one address upload plus
        /// support files and the config-list step; a read needs one address download plus support
        /// files.
        /// </summary>
        public static bool UpdateRemoteSessionFile( TSIOpenSettings TSI, string TsiFile, ref string RemoteFilePath, ref string RemoteFileName, ref string TsiIpAddress, ref string LocalTempPath, SessionFileTransfer fnc1, bool write, frmTallySystem ts = null, RebootMode reboot = RebootMode.None )
        {
            TsiSSH tsiSSH = new TsiSSH();
            bool bSuccessful;
            bool RemoteAddress1Successful = false;
            bool RemoteAddress2Successful = false;
            bool RemoteConfigListSuccessful = false;
            bool RemoteFileSupportSuccessful = false;
            // The extension steps report no result; their flag is set true once the call returns.
            bool RemoteFileExtensionSuccessful = false;

            TsiFile = Path.GetFileName(TsiFile);

            if (write)
            {
                // Uses Reboot without clearing, so the restart flag survives until the root file
                // is written; any answer other than Yes aborts before anything is uploaded.
                if (Reboot(reboot, false) && Config.PromptOnTsiReboot)
                    if (MessageBox.Show("Config changes about to upload require TSI-4000 reboot.\nContinue with upload and reboot?", "Reboot TSI-4000", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) != DialogResult.Yes)
                        return false;

                // try to save to each valid IP address
                tsiSSH.SshStatusUpdate(ts, "Uploading TC2 Files", Constants.ErrorState.Neutral);

                // Both addresses are written when valid; TsiIpAddress ends as the last valid
                // address tried, whether or not its upload succeeded.
                if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
                {
                    TsiIpAddress = TSI.IPAddress1;
                    RemoteAddress1Successful = fnc1(TSI.IPAddress1, TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);
                }

                if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
                {
                    TsiIpAddress = TSI.IPAddress2;
                    RemoteAddress2Successful = fnc1(TSI.IPAddress2, TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);
                }

                tsiSSH.SshStatusUpdate(ts, "Uploading Support Files", Constants.ErrorState.Neutral);
                // Support files are uploaded using the full local path of the temp copy.
                RemoteFileSupportSuccessful = frmTsiRemoteFiles.UploadSupportFiles(TSI, Config.LocalTempFolder + TsiFile, ts);

                tsiSSH.SshStatusUpdate(ts, "Deleting Extension Files", Constants.ErrorState.Neutral);
                // The delete result is not checked.
                frmTsiRemoteFiles.DeleteExtensionFile(TSI, TsiFile, ts);                              
                RemoteFileExtensionSuccessful = true;

                // Is is a current config file ?
                tsiSSH.SshStatusUpdate(ts, "Uploading Current Config List " + ((Reboot(reboot) == true) ? "(will reboot) " : ""), Constants.ErrorState.Neutral);
                // Without a reboot mode the root file is left alone and the step counts as
                // success.
                if(reboot == RebootMode.None)
                    RemoteConfigListSuccessful = true;

                else if (frmTallySystem.FileIsTsiCurrentConfig(TSI, TsiFile))
                {
                    // Reboot(reboot, true) clears the pending-restart flag here and passes whether
                    // to reboot to the root-file write.
                    RemoteConfigListSuccessful = frmTSIOpen.WriteRemoteRootFile(TSI, ts, Reboot(reboot, true));
                }

                else RemoteConfigListSuccessful = true;

                // Example: address1 upload fails, address2 succeeds, support and config list
                // succeed, so the result is true because one address is enough.
                if (bSuccessful = ((RemoteAddress1Successful || RemoteAddress2Successful) && RemoteFileSupportSuccessful && RemoteFileExtensionSuccessful && RemoteConfigListSuccessful))
                {
                    // After a full upload the local session is marked as matching the TSI.
                    Session.RemoteSessionDiffers = false;
                    if (ts != null)
                        ts.RefreshTitleHeader(ts);
                    tsiSSH.SshStatusUpdate(ts, "", Constants.ErrorState.Neutral);
                }
                else
                {
                    // Flags are logged in order address1, address2, support, extension, config
                    // list; fnc1.ToString() gives the delegate type name, not the bound method.
                    Utils.WriteErrorLog(string.Format(" failed: {0} {1} {2} {3} {4} fnc={5} ", RemoteAddress1Successful, RemoteAddress2Successful, RemoteFileSupportSuccessful, RemoteFileExtensionSuccessful, RemoteConfigListSuccessful, fnc1.ToString()),
                                        Utils.__FUNCTION__("UpdateRemoteSessionFile"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);

                    tsiSSH.SshStatusUpdate(ts, (write) ? UploadErrorString : DownloadErrorString, Constants.ErrorState.Neutral);
                }
                return bSuccessful;
            }

            // have a go at donwloading from either of the two defined interfaces
            tsiSSH.SshStatusUpdate(ts, "Downloading Session Files", Constants.ErrorState.Neutral);

            // Only one address is tried: IPAddress2 is used only when IPAddress1 is not a valid
            // IPv4 string, not when its download fails.
            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                TsiIpAddress = TSI.IPAddress1;
                RemoteAddress1Successful = fnc1(TSI.IPAddress1, TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);
            }
            else if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                TsiIpAddress = TSI.IPAddress2;
                RemoteAddress2Successful = fnc1(TSI.IPAddress2, TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);
            }

            tsiSSH.SshStatusUpdate(ts, "Downloading Support Files", Constants.ErrorState.Neutral);
            // The support-file download must succeed for the read to count as successful.
            RemoteFileSupportSuccessful = frmTsiRemoteFiles.DownloadSupportFiles(TSI, Config.LocalTempFolder + TsiFile);

            tsiSSH.SshStatusUpdate(ts, "Downloading Extension Files", Constants.ErrorState.Neutral);
            // The extension download result is ignored.
            frmTsiRemoteFiles.DownloadExtensionFile(TSI, TsiFile, ts);                              
            RemoteFileExtensionSuccessful = true;

            // When ExtensionFileExists reports an extension file, RemoteSessionDiffers is left as
            // it was.
            if (bSuccessful = ((RemoteAddress1Successful || RemoteAddress2Successful) && RemoteFileSupportSuccessful && RemoteFileExtensionSuccessful))
            {
                // remote session hasn't an extension file
                if (frmTsiRemoteFiles.ExtensionFileExists(TSI, TsiFile, ts) == false)
                {
                    // session does not have its own properties
                    Session.RemoteSessionDiffers = false;
                    if (ts != null)
                        ts.RefreshTitleHeader(ts);
                }
                tsiSSH.SshStatusUpdate(ts, "", Constants.ErrorState.Neutral);
            }
            else
            {
                Utils.WriteErrorLog(string.Format(" failed: {0} {1} {2} {3} fnc={4} ", RemoteAddress1Successful, RemoteAddress2Successful, RemoteFileSupportSuccessful, RemoteFileExtensionSuccessful, fnc1.ToString()),
                                    Utils.__FUNCTION__("UpdateRemoteSessionFile"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);

                tsiSSH.SshStatusUpdate(ts, (write) ? UploadErrorString : DownloadErrorString, Constants.ErrorState.Neutral);
            }

            return bSuccessful;
        }

        /// <summary>
        /// By-IP convenience overload that picks the delegate from write; RemoteFilePath and
        /// RemoteFileName are value parameters, so nothing is returned through them.
        /// </summary>
        public static bool UpdateRemoteSessionFileByIP( string TsiIpAddress, string TsiFile, string RemoteFilePath, string RemoteFileName, bool write, frmTallySystem ts = null, RebootMode reboot = RebootMode.None)
        {
            TsiSSH tsiSSH = new TsiSSH();
            string LocalTempPath = Config.LocalTempFolder;

            TsiFile = Path.GetFileName(TsiFile);

            if (write)
            {
                return UpdateRemoteSessionFileByIP(TsiIpAddress, TsiFile, ref RemoteFilePath, ref RemoteFileName, ref LocalTempPath, new SessionFileTransfer(tsiSSH.TsiSSHupload), write, ts, reboot);
            }
            else
            {
                return UpdateRemoteSessionFileByIP(TsiIpAddress, TsiFile, ref RemoteFilePath, ref RemoteFileName, ref LocalTempPath, new SessionFileTransfer(tsiSSH.TsiSSHdownload), write, ts, reboot);
            }     
        }

        /// <summary>
        /// Like the overload above, but with ref outputs, and the file name is stripped only by the
        /// core method.
        /// </summary>
        public static bool UpdateRemotePathByIP( string TsiIpAddress, string TsiFile, ref string RemoteFilePath, ref string RemoteFileName, ref string LocalTempPath, bool write, frmTallySystem ts, RebootMode reboot = RebootMode.None )
        {
            TsiSSH tsiSSH = new TsiSSH();

            if (write)
            {
                return UpdateRemoteSessionFileByIP(TsiIpAddress, TsiFile, ref RemoteFilePath, ref RemoteFileName, ref LocalTempPath, new SessionFileTransfer(tsiSSH.TsiSSHupload), write, ts, reboot);
            }
            else
            {
                return UpdateRemoteSessionFileByIP(TsiIpAddress, TsiFile, ref RemoteFilePath, ref RemoteFileName, ref LocalTempPath, new SessionFileTransfer(tsiSSH.TsiSSHdownload), write, ts, reboot);
            }
        }

        /// <summary>
        /// Single-address version of the settings-based core method, with the same step order, the
        /// same reboot handling and the same success rules.
        /// </summary>
        public static bool UpdateRemoteSessionFileByIP(string TsiIpAddress, string TsiFile, ref string RemoteFilePath, ref string RemoteFileName, ref string LocalTempPath, SessionFileTransfer fnc1, bool write, frmTallySystem ts = null, RebootMode reboot = RebootMode.None )
        {
            TsiSSH tsiSSH = new TsiSSH();
            bool bSuccessful;
            bool RemoteFileConfigSuccessful = false;
            bool RemoteFileSupportSuccessful = false;
            bool RemoteFileExtensionSuccessful = false;
            bool RemoteConfigListSuccessful = false;

            TsiFile = Path.GetFileName(TsiFile);

            if (write)
            {
                if (Reboot(reboot, false) && Config.PromptOnTsiReboot)
                    if (MessageBox.Show("Config changes about to upload require TSI-4000 reboot.\nContinue with upload and reboot?", "Reboot TSI-4000", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) != DialogResult.Yes)
                        
                        return false;
                // Always uses the default tc2 directory and the local temp folder, not the ref
                // path arguments.
                RemoteFileConfigSuccessful = fnc1(TsiIpAddress, TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);

                tsiSSH.SshStatusUpdate(ts, "Uploading Support Files", Constants.ErrorState.Neutral);
                // Here the support upload gets the bare file name, not a local path.
                RemoteFileSupportSuccessful = frmTsiRemoteFiles.UploadSupportFiles(TsiIpAddress, TsiFile, ts);

                tsiSSH.SshStatusUpdate(ts, "Deleting Extension Files", Constants.ErrorState.Neutral);
                // The delete result is not checked.
                frmTsiRemoteFiles.DeleteExtensionFile(TsiIpAddress, TsiFile, ts);                              
                RemoteFileExtensionSuccessful = true;

                // Is is a current config file ?
                tsiSSH.SshStatusUpdate(ts, "Uploading Current Config List " + ((Reboot(reboot) == true) ? "(will reboot) " : ""), Constants.ErrorState.Neutral);
                // Without a reboot mode the root file is left alone and the step counts as
                // success.
                if(reboot == RebootMode.None)
                    RemoteConfigListSuccessful = true;
                else if (frmTallySystem.FileIsTsiCurrentConfigByIP(TsiIpAddress, TsiFile))
                {
                    // Clears the pending-restart flag and passes the reboot decision to the
                    // root-file write for this address.
                    RemoteConfigListSuccessful = frmTSIOpen.WriteRemoteRootFile(TsiIpAddress, ts, Reboot(reboot, true));
                }
                else
                    RemoteConfigListSuccessful = true;

                // All four must hold; with one address there is no fallback.
                if (bSuccessful = (RemoteFileConfigSuccessful && RemoteFileSupportSuccessful && RemoteFileExtensionSuccessful && RemoteConfigListSuccessful))
                {
                    Session.RemoteSessionDiffers = false;
                    if (ts != null)
                        ts.RefreshTitleHeader(ts);
                    tsiSSH.SshStatusUpdate(ts, "", Constants.ErrorState.Neutral);
                }
                else
                {
                    // Flags are logged in order config file, support, extension, config list.
                    Utils.WriteErrorLog(string.Format("{0} {1} {2} {3} ", RemoteFileConfigSuccessful, RemoteFileSupportSuccessful, RemoteFileExtensionSuccessful, RemoteConfigListSuccessful),
                                        Utils.__FUNCTION__("UpdateRemoteSessionFileByIP"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);

                    tsiSSH.SshStatusUpdate(ts, (write) ? UploadErrorString : DownloadErrorString, Constants.ErrorState.Neutral);
                }

                return bSuccessful;
            }

            tsiSSH.SshStatusUpdate(ts, "Downloading Session Files", Constants.ErrorState.Neutral);
            // A failed download here fails the whole read, even if the later steps succeed.
            RemoteFileConfigSuccessful = fnc1(TsiIpAddress, TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);

            tsiSSH.SshStatusUpdate(ts, "Downloading Support Files", Constants.ErrorState.Neutral);
            RemoteFileSupportSuccessful = frmTsiRemoteFiles.DownloadSupportFiles(TsiIpAddress, Config.LocalTempFolder + TsiFile);

            tsiSSH.SshStatusUpdate(ts, "Downloading Extension Files", Constants.ErrorState.Neutral);
            // The extension download result is ignored.
            frmTsiRemoteFiles.DownloadExtensionFile(TsiIpAddress, TsiFile, ts);                              
            RemoteFileExtensionSuccessful = true;

            if (bSuccessful = (RemoteFileConfigSuccessful && RemoteFileSupportSuccessful && RemoteFileExtensionSuccessful))
            {
                // RemoteSessionDiffers is cleared only when no extension file is reported for this
                // address.
                if (frmTsiRemoteFiles.ExtensionFileExists(TsiIpAddress, TsiFile, ts) == false)
                {
                    // session does not have its own properties
                    Session.RemoteSessionDiffers = false;
                    if (ts != null)
                        ts.RefreshTitleHeader(ts);
                }
                tsiSSH.SshStatusUpdate(ts, "", Constants.ErrorState.Neutral);
            }
            else
            {
                Utils.WriteErrorLog(string.Format("{0} {1} {2} ", RemoteFileConfigSuccessful, RemoteFileSupportSuccessful, RemoteFileExtensionSuccessful),
                                    Utils.__FUNCTION__("UpdateRemoteSessionFileByIP"), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true);

                tsiSSH.SshStatusUpdate(ts, (write) ? UploadErrorString : DownloadErrorString, Constants.ErrorState.Neutral);
            }

            return bSuccessful;
        }

        #region SCP remote file operations handlers
        /// <summary>
        /// Flags start true, so an address that isn't valid IPv4 counts as success. Example: IP1
        /// deleted, IP2 empty gives true; with neither address valid it returns true with nothing
        /// deleted.
        /// </summary>
        public static bool DeleteRemoteFile(TSIOpenSettings tsi, string RemoteFilePath, string RemoteFileName, frmTallySystem ts)
        {
            bool RemoteAddress1Successful = true;
            bool RemoteAddress2Successful = true;

            TsiSSH tsiSSH = new TsiSSH();

            // try to delete on each valid IP address
            if (PhysicalSessionFile.ValidIPv4String(tsi.IPAddress1))
            {
                string tsiIpAddress = tsi.IPAddress1;
                RemoteAddress1Successful = tsiSSH.TsiSSHfileDelete(tsiIpAddress, RemoteFilePath, RemoteFileName, ts);
            }

            if (PhysicalSessionFile.ValidIPv4String(tsi.IPAddress2))
            {
                string tsiIpAddress = tsi.IPAddress2;
                RemoteAddress2Successful = tsiSSH.TsiSSHfileDelete(tsiIpAddress, RemoteFilePath, RemoteFileName, ts);
            }

            return RemoteAddress1Successful && RemoteAddress2Successful;
        }

        /// <summary>
        /// Deletes on the first entry with this name; the result says whether the name was found,
        /// not whether the delete worked.
        /// </summary>
        public static bool DeleteRemoteFile(string TSIName, string RemoteFilePath, string RemoteFileName, frmTallySystem ts)
        {
            bool bFoundTSI = false;

            if (ts == null)
                Utils.WriteErrorLogMessage("Unexpected null ts ptr", Utils.__FUNCTION__("DeleteRemoteFile"), Utils.__LINE__());

            // Little hack to allow this function to be used in tcontrol only without comming onto the gui
            List<TSIOpenSettings> TSIList = (ts != null) ? frmTallySystem.TsiSettingsList.List : GetTSIFileList();

            if (TSIList == null)
                return false;

            foreach (TSIOpenSettings TSI in TSIList)
            {
                if (TSI.TSIName == TSIName)
                {
                    // The delete result is discarded.
                    DeleteRemoteFile(TSI, RemoteFilePath, RemoteFileName, ts);

                    bFoundTSI = true;
                    break;
                }
            }

            if (!bFoundTSI)
                MessageBox.Show("TSI-4000 " + TSIName + " not found ", "Updating remote file", MessageBoxButtons.OK, MessageBoxIcon.Error);

            return bFoundTSI;
        }

        /// <summary>
        /// Checks SSH reachability of one address within ms_timeout milliseconds.
        /// </summary>
        public static bool TestRemoteConnection(string ip, int ms_timeout, frmTallySystem ts)
        {
            TsiSSH tsiSSH = new TsiSSH();
            return tsiSSH.TsiSSHTest(ip, ms_timeout, ts);
        }


        #endregion

        #region PRIVATE AREAS

        /// <summary>
        /// Extract the list of TSIs from a file, as frmTSIOpen.GetSettings has changed to the json format and the list of TSis is no
        /// longer held in the registry.
        /// </summary>
        private static List<TSIOpenSettings> GetTSIFileList()
        {
            // Returns null on a missing file (after a message box) or on any read or parse error
            // (logged), and callers treat null as failure.
            if (File.Exists(Config.InstallFolder + TsiSSH.default_tsiview_list))
            {
                try
                {
                    // FileShare.None blocks other access while the file is read.
                    using (FileStream fsSource = new FileStream(Config.InstallFolder + TsiSSH.default_tsiview_list, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        byte[] bytes = new byte[fsSource.Length];
                        // Reads the whole file in one call into a buffer sized to its length.
                        fsSource.Read(bytes, 0, (int)fsSource.Length);

                        // ASCII decoding turns any byte above 0x7F into '?' before the JSON array
                        // is parsed.
                        return Newtonsoft.Json.JsonConvert.DeserializeObject<List<TSIOpenSettings>>(new string(System.Text.Encoding.ASCII.GetChars(bytes)));
                    }
                }
                catch ( Exception e )
                {
                    Utils.WriteErrorLog( e.Message, Utils.__FUNCTION__( "GetTSIFileList" ), Utils.__LINE__(), Utils.ErrorLogMode.FILE, true );
                    return null;
                }
            }

            MessageBox.Show(Config.InstallFolder + TsiSSH.default_tsiview_list + " missing", "TSI List File", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return null;
        }

        #endregion

        /// <summary>
        /// Clears Session's remote-session info and, when a form exists, refreshes its title with a
        /// note of the caller.
        /// </summary>
        public static void ClearRemoteSession(frmTallySystem ts)
        {
            Session.ClearRemoteSessionInfo(ts);

            if (ts != null)
                ts.RefreshTitleHeader(ts, string.Format("RefreshTitleHeader called from {0} {1} ", Utils.__FUNCTION__("ClearRemoteSession"), Utils.__LINE__()));
        }


        /// <summary>
        /// Name-based upload; RemoteSessionFile is both the file to send and a ref output, so an
        /// empty value selects the TSI's first current config.
        /// </summary>
        public static bool SaveRemoteSessionFileToTSI(string RemoteSessionTSIName, string RemoteSessionPath, string RemoteSessionFile, frmTallySystem ts = null, RebootMode reboot = RebootMode.None)
        {
            string TsiIpAddress = "";
            string LocalTempPath = Config.LocalTempFolder;
            TsiSSH tsiSSH = new TsiSSH();

            SessionFileTransfer upload = new SessionFileTransfer(tsiSSH.TsiSSHupload);

            return UpdateRemoteSessionFile(RemoteSessionTSIName, RemoteSessionFile, ref RemoteSessionPath, ref RemoteSessionFile, ref TsiIpAddress, ref LocalTempPath, upload, true, ts, reboot);
        }

        /// <summary>
        /// Support files are uploaded here and again inside the core method; only the second result
        /// counts.
        /// </summary>
        public static bool SaveRemoteSessionFileToIP(string RemoteIP, string RemotePath, string RemoteFile, frmTallySystem ts = null, RebootMode reboot = RebootMode.None)
        {
            frmTsiRemoteFiles.UploadSupportFiles(RemoteIP, RemoteFile, ts);

            TsiSSH tsiSSH = new TsiSSH();

            // RemoteFile serves as both the local file and the remote file name.
            return UpdateRemoteSessionFileByIP(RemoteIP, RemoteFile, RemotePath, RemoteFile, true, ts, reboot);
        }

        /// <summary>
        /// Returns null when no TSI has this name.
        /// </summary>
        public static string[] GetCurrentConfigsFromSettingList( string TsiName )
        {
            TSIOpenSettings TSI = frmTallySystem.GetTsiByName( TsiName );

            if (TSI == null)
                return null;

            return GetCurrentConfigsFromSettingList( TSI );
        }

        /// <summary>
        /// Returns null when no TSI has this address.
        /// </summary>
        public static string[] GetCurrentConfigsFromSettingListByIp( string IpAddress )
        {
            TSIOpenSettings TSI = frmTallySystem.GetTsiByIP( IpAddress );

            if (TSI == null)
                return null;

            return GetCurrentConfigsFromSettingList( TSI );
        }

        /// <summary>
        /// Copies the non-empty SelectedConfig entries in order, growing the array by one each
        /// time; returns null if none. Example: {"a.tc2", "", null, "b.tc2"} gives {"a.tc2",
        /// "b.tc2"}.
        /// </summary>
        public static string[] GetCurrentConfigsFromSettingList( TSIOpenSettings TSI )
        {
            // iterate through the current config list
            string[] aCurrentConfigs = new string[0];

            foreach (string strConfig in TSI.SelectedConfig)
            {
                if (strConfig != null && strConfig.Length > 0)
                {
                    Array.Resize(ref aCurrentConfigs, aCurrentConfigs.Length + 1);
                    aCurrentConfigs[aCurrentConfigs.Length - 1] = strConfig;
                }
            }

            if (aCurrentConfigs.Length == 0)
                return null;

            return aCurrentConfigs; 
        }

        /// <summary>
        /// Prefers IPAddress1; returns null when neither address is valid IPv4.
        /// </summary>
        public static string GetValidIPAddressForTSI( TSIOpenSettings TSI )
        {
            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                return TSI.IPAddress1;
            }

            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                return TSI.IPAddress2;
            }

            return null;
        }

        /// <summary>
        /// The dialog appears only when prompting is configured and a reboot would happen; the
        /// restart flag is never cleared here.
        /// </summary>
        public bool PromptForReboot(RebootMode reboot)
        {
            if (!Config.PromptOnTsiReboot)
                return TSIRemoteSession.Reboot(reboot);

            return TSIRemoteSession.Reboot(reboot) && PromptForReboot();
        }

        /// <summary>
        /// True only when the user answers Yes.
        /// </summary>
        public bool PromptForReboot()
        {
            return (MessageBox.Show("Config changes about to upload require TSI-4000 reboot.\nContinue with upload and reboot?", "Reboot TSI-4000", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Yes);
        }

        /// <summary>
        /// Shows a message in the neutral state through a fresh TsiSSH.
        /// </summary>
        public static void StatusUpdate( string message, frmTallySystem ts )
        {
            TsiSSH tsiSSH = new TsiSSH();
            tsiSSH.SshStatusUpdate( ts, message, Constants.ErrorState.Neutral );
        }

        /// <summary>
        /// Sends an empty message to clear the status.
        /// </summary>
        public static void ClearStatusUpdate( frmTallySystem ts )
        {
            TsiSSH tsiSSH = new TsiSSH();
            tsiSSH.SshStatusUpdate( ts, "", Constants.ErrorState.Neutral );
        }
    }
}
