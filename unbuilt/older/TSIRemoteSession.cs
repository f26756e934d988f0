/*
 * Moves TC2 session files between the local temp folder and TSI-4000 units over SSH, finding a
 * unit by its name in a settings list or addressing it directly by IP. Name-based calls look the
 * unit up and, if no file is given, pick its first selected config. They then hand off to a worker
 * that uploads or downloads depending on the write flag and the transfer delegate passed in.
 * Uploads go to every valid address, and those needing a reboot also rewrite the unit's current
 * config list; downloads use the first valid address. Shared state lives in static Session fields:
 * the restart flag read and cleared by Reboot, the differs flag cleared after a successful
 * transfer, and the remote path, file and IP fields. Progress goes through TsiSSH.StatusUpdate,
 * failures to the error log, and missing units raise message boxes.
 */
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Text;
using System.Windows.Forms;
using TallyConsoleApplication.SSH_handler;
using static System.Net.Mime.MediaTypeNames;

namespace TallyConsoleApplication
{
    /// <summary>
    /// Holds no instance fields; apart from the two PromptForReboot methods every member is static.
    /// </summary>
    public class TSIRemoteSession
    {
        /// <summary>
        /// None never reboots, Reboot always does, and CheckForReboot defers to the Session restart
        /// flag; Reboot below shows how each mode is resolved.
        /// </summary>
        public enum RebootMode { None, Reboot, CheckForReboot }

        /// <summary>
        /// Shown in the status area when a transfer fails; which stage failed goes to the error log
        /// instead.
        /// </summary>
        static string UploadErrorString = "Remote Session Upload Error - see error log";
        static string DownloadErrorString = "Remote Session Download Error - see error log";

        /// <summary>
        /// Transfer callback used by the worker overloads; TsiSSHdownload and TsiSSHupload both fit
        /// it. The delegate chosen decides the direction of the session file transfer, while the
        /// write flag decides which support, extension and config steps run. It returns true when
        /// the transfer succeeded.
        /// </summary>
        public delegate bool SessionFileTransfer(string IPAddress, string remotePath, string remoteFile, string localPath, string localFile, frmTallySystem ts);
        /// <summary>
        /// Resolves a RebootMode to a yes/no answer. The restart flag is captured before the
        /// optional clear, so with the flag set, CheckForReboot with clearRestartFlag true returns
        /// true and leaves the flag false; a second identical call then returns false. The clear
        /// happens for every mode, not only CheckForReboot. An enum value outside the three cases
        /// falls through to the captured flag.
        /// </summary>
        public static bool Reboot(RebootMode reboot, bool clearRestartFlag = false)
        {
            bool bResult = Session.RequiresTSIRestart;
            if (clearRestartFlag)
            {
                Session.RequiresTSIRestart = false;
            }
            switch (reboot)
            {
                case RebootMode.Reboot:
                    return true;
                case RebootMode.None:
                    return false;
                case RebootMode.CheckForReboot:
                    return bResult;
            }
            return bResult;
        }

        #region public methods
        /// <summary>
        /// Downloads the named TSI's first selected config and, on success only, points
        /// SessionFileName at the local copy; on failure it is left as passed in. The name is built
        /// by plain concatenation, so a temp folder of C:\Temp\ and a remote file light.tc2 give
        /// C:\Temp\light.tc2, which needs the temp folder to end in a separator.
        /// </summary>
        public static void LoadRemoteSessionFiles(string TSIName, ref string SessionFileName, frmTallySystem ts)
        {
            string RemoteFilePath = ""; // remote full path e.g.  /usr/local/share/tc2/data
            string RemoteFileName = ""; // remote file only  e.g.  light.tc2
            string TsiIpAddress = "";
            string LocalTempPath = ""; //  local temp path root for remote file
            if (LoadRemoteSessionPath(TSIName, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath,  ts))
            {
                SessionFileName = LocalTempPath + RemoteFileName;


            }
        }

        /// <summary>
        /// Writes the resolved path, file and IP straight into the static
        /// Session.RemoteSessionPath, RemoteSessionFile and RemoteSessionIP fields through ref.
        /// TSIFile is left empty, so the TSI's first selected config is used.
        /// </summary>
        public static bool LoadRemoteSessionPath(string TSIName, ref TallyConsoleApplication.Session session, ref string LocalTempPath, frmTallySystem ts)
        {
            return LoadRemoteSessionPath(TSIName, ref Session.RemoteSessionPath, ref Session.RemoteSessionFile, ref Session.RemoteSessionIP, ref LocalTempPath, ts);
        }
        /// <summary>
        /// Same as above but with an explicit config file name; any folder part of TSIFile is
        /// stripped before the transfer.
        /// </summary>
        public static bool LoadRemoteSessionPath(string TSIName, string TSIFile, ref TallyConsoleApplication.Session session, ref string LocalTempPath, frmTallySystem ts)
        {
            return LoadRemoteSessionPath(TSIName, TSIFile, ref Session.RemoteSessionPath, ref Session.RemoteSessionFile, ref Session.RemoteSessionIP, ref LocalTempPath, ts);
        }
        /// <summary>
        /// Passes an empty TSIFile, which makes the name-based worker read the TSI's root file and
        /// use its first selected config.
        /// </summary>
        public static bool LoadRemoteSessionPath(string TSIName, ref string RemoteFilePath, ref string RemoteFileName, ref string TsiIpAddress, ref string LocalTempPath, frmTallySystem ts)
        {
            string TSIFile = "";
            return LoadRemoteSessionPath(TSIName, TSIFile, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath, ts);
        }
        /// <summary>
        /// Always a download: wraps TsiSSHdownload and calls the worker with write false and no
        /// reboot.
        /// </summary>
        public static bool LoadRemoteSessionPath(string TSIName, string TSIFile, ref string RemoteFilePath, ref string RemoteFileName, ref string TsiIpAddress, ref string LocalTempPath, frmTallySystem ts)
        {
            TSIRemoteSession.SessionFileTransfer fnc = new SessionFileTransfer(new TsiSSH().TsiSSHdownload);
            return UpdateRemoteSessionFile(TSIName, TSIFile, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath, fnc, false, ts);
        }
        /// <summary>
        /// Finds the TSI by name and forwards to the TSIOpenSettings worker with the caller's
        /// transfer delegate. The list comes from the form's settings when ts is given, otherwise
        /// from the JSON list file in the install folder. The first matching entry that yields a
        /// file name decides the result, and the ref outputs are rewritten whether it succeeds or
        /// fails.
        /// </summary>
        public static bool UpdateRemoteSessionFile(string TSIName, 
            string TSIFile, 
            ref string RemoteFilePath, 
            ref string RemoteFileName, 
            ref string TsiIpAddress, 
            ref string LocalTempPath, 
            SessionFileTransfer fnc1, 
            bool write, 
            frmTallySystem ts = null, 
            RebootMode reboot = RebootMode.None)
        {

            bool bFound = false;

            // A null form is logged but not fatal; it switches the TSI list source below.
            if (ts == null)
            {
                Utils.WriteErrorLogMessage("Unexpected null ts ptr", Utils.__FUNCTION__("UpdateRemoteSessionFile"), Utils.__LINE__(98));
            }
            
            // use palm panel list or get the list from settings
            List<TSIOpenSettings> tsiList= ts != null ? frmTallySystem.TsiSettingsList.List: GetTSIFileList();
            // A missing or unreadable list file yields null here, after GetTSIFileList has shown
            // any message, and the call fails.
            if (tsiList == null)
            {
                return false;
            }
            // Only the bare file name is used from here on; a caller passing C:\Temp\light.tc2
            // ends up working with light.tc2.
            TSIFile = Path.GetFileName(TSIFile);
            foreach (TSIOpenSettings item in tsiList)
            {
                if (item.TSIName == TSIName)
                {
                    bool bResult=false;
                    // This download callback is used only to read the TSI's root file listing its
                    // configs, even when the outer call is an upload.
                    TSIOpenSettings.RemoteFileTransfer fnc = new TSIOpenSettings.RemoteFileTransfer(new TsiSSH().TsiSSHdownload);
                    // When no file was supplied, the root file is fetched from the default root
                    // directory and the first selected config becomes the target. A TSI with zero
                    // configs is reported and the call fails. If the root file cannot be read,
                    // TSIFile stays empty and the entry is passed over below.
                    if (!Utils.StringIsPopulated(TSIFile) && TSIOpenSettings.TSIFilesRead(item, TsiSSH.default_tsiroot_directory, TsiSSH.default_tsiroot_file, ref fnc, ts))
                    {
                        int tsiConfigCount = frmTSIOpen.ReadCurrentConfigList(item);
                        if (tsiConfigCount > 0)
                        {
                            TSIFile = item.SelectedConfig[0];
                        }
                        else
                        {
                            MessageBox.Show("TSI-4000 " + TSIName + "has no configuration selected", "Updating remote file", MessageBoxButtons.OK, MessageBoxIcon.Error);

                            return false;
                        }
                    }
                    // Once a file name is known, the worker runs and its result ends the search.
                    if (!string.IsNullOrEmpty(TSIFile))
                    {
                        string tsiFileConfig = TSIFile;
                        bResult = UpdateRemoteSessionFile(item, tsiFileConfig, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath, fnc1, write, ts, reboot);
                        if (bResult)
                        {
                            // On success the outputs describe where the file lives: the default
                            // tc2 directory remotely and the temp folder locally.
                            RemoteFileName = tsiFileConfig;
                            RemoteFilePath = TsiSSH.default_tc2_directory;
                            LocalTempPath = Config.LocalTempFolder;
                            
                        }
                        else
                        {
                            if (bResult)
                            {
                                RemoteFileName = tsiFileConfig;
                            } else
                            {
                                // On failure the name becomes a placeholder and the remote path is
                                // cleared, so callers showing these values see an unsaved session
                                // rather than the requested file.
                                RemoteFileName = "<New Unsaved Session>";
                                
                            } 
                            RemoteFilePath = "";
                            LocalTempPath = Config.LocalTempFolder;
                            
                        }

                        return bResult;
                    }
                    // Reached only when no file name could be determined. Marking the TSI found
                    // suppresses the not-found message, and the loop keeps checking later entries.
                    bFound = true;
                }
            }
            // The not-found box appears only when no entry matched the name at all; every path
            // that reaches here returns false.
            if (!bFound)
            {
                MessageBox.Show("TSI-4000 " + TSIName + " not found ", "Updating remote file", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }

            return false;

        }

        // overloaded method updates the remote session file, using the current op-perves selected 
        // the local files are saved in the temp local file
        // ts parameter is set to null to keep calling compatibility
        // we can ts pointer if it is available
        public static bool UpdateRemoteSessionFile(TSIOpenSettings TSI, 
            string TsiFile, 
            bool write, 
            frmTallySystem ts = null, 
            RebootMode reboot = RebootMode.None)
        {
            // use default path name so we can use the existing signiture with some bogus variable values
            string RemoteFilePath = TallyConsoleApplication.SSH_handler.TsiSSH.default_tc2_directory;
            string RemoteFileName = System.IO.Path.GetFileName(TsiFile);
            // Receives the last address contacted, but the value is dropped when this wrapper
            // returns.
            string TsiIpAddress = "";
            string LocalTempPath = Config.LocalTempFolder;
            
            // strip folder off test file
            var service = new TsiSSH();
            TsiFile = System.IO.Path.GetFileName(TsiFile);
            // write selects both the transfer delegate and the worker's upload branch, so the two
            // always agree here.
            if (write)
            {
                return UpdateRemoteSessionFile(TSI, TsiFile, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath, new SessionFileTransfer(service.TsiSSHupload), write, ts, reboot);
            }
            return UpdateRemoteSessionFile(TSI, TsiFile, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath, new SessionFileTransfer(service.TsiSSHdownload), write, ts, reboot);
        }

        /// <summary>
        /// Performs the transfer for one TSI. Uploads go to every valid address. Downloads use
        /// IPAddress1 if valid, otherwise IPAddress2. In both cases the remote side is the default
        /// tc2 directory and the local side the temp folder, each with the bare file name. Returns
        /// true only if every stage succeeded; that outcome clears Session.RemoteSessionDiffers and
        /// refreshes the window title.
        /// </summary>
        public static bool UpdateRemoteSessionFile(TSIOpenSettings TSI, string TsiFile, ref string RemoteFilePath, ref string RemoteFileName, ref string TsiIpAddress, ref string LocalTempPath, SessionFileTransfer fnc1, bool write, frmTallySystem ts = null, RebootMode reboot = RebootMode.None)
        {
            TsiSSH service = new TsiSSH();

            // Per-stage outcomes, written to the error log in this order when the transfer fails.
            bool IP1Write = false;
            bool IP2Write = false;
            bool bSupportFiles = false;
            bool bExtensionFile = false;
            bool bCurrentConfigList = false;
            bool bResult = false;

            // strip folder off test file
            TsiFile = System.IO.Path.GetFileName(TsiFile);
            if (write)
            {
                // The confirmation dialog appears only when a reboot would happen and prompting is
                // enabled; declining aborts before any file moves. Reboot is called without
                // clearing here, so the restart flag survives for the later steps.
                if (Reboot(reboot) && Config.PromptOnTsiReboot)
                {
                    if (MessageBox.Show("Config changes about to upload require TSI-4000 reboot.\nContinue with upload and reboot?", "Reboot TSI-4000", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) != DialogResult.Yes)
                    {
                        return false;
                    }
                }

                // main uploads ip1 and ip2
                service.StatusUpdate(ts, "Uploading TC2 Files", Constants.ErrorState.Neutral);
                // An address that fails the IPv4 check is skipped. TsiIpAddress ends up holding
                // the last address tried, which is IPAddress2 when both are valid.
                if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
                {
                    TsiIpAddress = TSI.IPAddress1;
                    IP1Write = fnc1(TSI.IPAddress1, TallyConsoleApplication.SSH_handler.TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);

                }
                if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
                {
                    TsiIpAddress = TSI.IPAddress2;
                    IP2Write = fnc1(TSI.IPAddress2, TallyConsoleApplication.SSH_handler.TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);
                }
                // file,  push, list, LocalTemperFolder
                service.StatusUpdate(ts, "Uploading Support Files", Constants.ErrorState.Neutral);
                // Support files are located from the uploaded session's local copy in the temp
                // folder.
                bSupportFiles = frmTsiRemoteFiles.UploadSupportFiles(TSI, Config.LocalTempFolder + TsiFile, ts);

                service.StatusUpdate(ts, "Deleting Extension Files", Constants.ErrorState.Neutral);
                // The extension file removal returns nothing to check, so its stage flag is simply
                // set.
                frmTsiRemoteFiles.DeleteExtensionFile(TSI , TsiFile, ts);
                bExtensionFile = true;

                // Reboot here only reads the flag, so the text matches the answer the config-list
                // step will act on.
                service.StatusUpdate(ts, "Uploading Current Config List " + ( 
                    Reboot(reboot) ? "(will reboot) " : ""), 
                    Constants.ErrorState.Neutral);
                // With no reboot requested, the config list is left untouched. Otherwise the root
                // file is rewritten only when the uploaded file is the TSI's current config.
                // Reboot(reboot, true) then supplies the reboot request and clears the Session
                // restart flag, so it has to remain the last Reboot call on this path.
                if (reboot == RebootMode.None)
                {
                    bCurrentConfigList = true;
                } else
                {
                    if (frmTallySystem.FileIsTsiCurrentConfig(TSI, TsiFile))
                    {
                        bCurrentConfigList = frmTSIOpen.WriteRemoteRootFile(TSI, ts, Reboot(reboot, true));
                    } else
                    {
                        bCurrentConfigList = true;
                    }
                }

                // The condition also assigns the result. One successful address is enough: IP1
                // failing and IP2 succeeding still passes, provided the remaining stages do.
                if (bResult = ((IP1Write | IP2Write) && bSupportFiles && bExtensionFile && bCurrentConfigList))
                {
                    Session.RemoteSessionDiffers = false;
                    if (ts != null)
                    {
                        ts.RefreshTitleHeader(ts);
                    }
                    service.StatusUpdate(ts, "", Constants.ErrorState.Neutral);
                    
                } else
                {
                    Utils.WriteErrorLog(string.Format("{0} {1} {2} {3} {4} ", IP1Write, IP2Write, bSupportFiles, bExtensionFile, bCurrentConfigList), Utils.__FUNCTION__("UpdateRemoteSessionFile"), Utils.__LINE__(266), Utils.ErrorLogMode.FILE, true);
                    service.StatusUpdate(ts, (write ? UploadErrorString: DownloadErrorString), Constants.ErrorState.Neutral);
                    
                }

                return bResult;

            }
            // Read path: only one address is used, IPAddress1 when valid, else IPAddress2. If
            // neither is valid, no session file is fetched and the result is false, though the
            // support and extension steps still run.
            service.StatusUpdate(ts, "Downloading Session Files", Constants.ErrorState.Neutral);
            if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress1))
            {
                TsiIpAddress = TSI.IPAddress1;
                IP1Write = fnc1(TSI.IPAddress1, TallyConsoleApplication.SSH_handler.TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);

            } else if (PhysicalSessionFile.ValidIPv4String(TSI.IPAddress2))
            {
                TsiIpAddress = TSI.IPAddress2;
                IP2Write = fnc1(TSI.IPAddress2, TallyConsoleApplication.SSH_handler.TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);
            }
            // file,  push, list, LocalTempPath
            service.StatusUpdate(ts, "Downloading Support Files", Constants.ErrorState.Neutral);
            // Support files are resolved from the local path of the session file just fetched.
            bSupportFiles = frmTsiRemoteFiles.DownloadSupportFiles(TSI, Config.LocalTempFolder + TsiFile);

            service.StatusUpdate(ts, "Downloading Extension Files", Constants.ErrorState.Neutral);
            frmTsiRemoteFiles.DownloadExtensionFile(TSI, TsiFile, ts);
            bExtensionFile = true;
            // test for successfull command
            if (bResult = ((IP1Write | IP2Write) && bSupportFiles && bExtensionFile))
            {
                // The differs flag is cleared only when no extension file exists for this session
                // after the download. If one exists, the flag keeps its value and the title is not
                // refreshed.
                if (!frmTsiRemoteFiles.ExtensionFileExists(TSI, TsiFile, ts))
                {
                    Session.RemoteSessionDiffers = false;
                    if (ts != null)
                    {
                        ts.RefreshTitleHeader(ts);
                    }
                }
                service.StatusUpdate(ts, "", Constants.ErrorState.Neutral);

            } else
            {
                Utils.WriteErrorLog(string.Format("{0} {1} {2} {3} ", IP1Write, IP2Write, bSupportFiles, bExtensionFile), Utils.__FUNCTION__("UpdateRemoteSessionFile"), Utils.__LINE__(318), Utils.ErrorLogMode.FILE, true);
                // write is false on this path, so the download message is the one shown.
                service.StatusUpdate(ts, (write ? UploadErrorString : DownloadErrorString), Constants.ErrorState.Neutral);
                
            }


            return bResult;
        }
        /// <summary>
        /// Direct-IP counterpart of the TSIOpenSettings wrapper: no settings lookup, a single
        /// address, and the direction taken from write. RemoteFilePath and RemoteFileName are taken
        /// by value, so nothing is returned through them.
        /// </summary>
        public static bool UpdateRemoteSessionFileByIP(string TsiIpAddress, 
            string TsiFile, 
            string RemoteFilePath, 
            string RemoteFileName, 
            bool write, 
            frmTallySystem ts = null,
            RebootMode reboot = RebootMode.None)
        {
            TsiSSH service = new TsiSSH();
            string LocalTempPath = Config.LocalTempFolder;
            // strip off the TSI folder name
            TsiFile= System.IO.Path.GetFileName(TsiFile);
            if (write)
            {
                return UpdateRemoteSessionFileByIP(TsiIpAddress, TsiFile, ref RemoteFilePath, ref RemoteFileName, ref LocalTempPath, new SessionFileTransfer(service.TsiSSHupload), write, ts, reboot);
            }
            return UpdateRemoteSessionFileByIP(TsiIpAddress, TsiFile, ref RemoteFilePath, ref RemoteFileName, ref LocalTempPath, new SessionFileTransfer(service.TsiSSHdownload), write, ts, reboot);

        }
        /// <summary>
        /// Same dispatch, but the path outputs come back through ref; the worker strips the folder
        /// from TsiFile.
        /// </summary>
        public static bool UpdateRemotePathByIP(string TsiIpAddress, 
            string TsiFile, 
            ref string RemoteFilePath, 
            ref string RemoteFileName, 
            ref string LocalTempPath, 
            bool write, 
            frmTallySystem ts, 
            RebootMode reboot = RebootMode.None)
        {
            TsiSSH service = new TsiSSH();
            if (write)
            {
                return UpdateRemoteSessionFileByIP(TsiIpAddress, TsiFile, ref RemoteFilePath, ref RemoteFileName, ref LocalTempPath, new SessionFileTransfer(service.TsiSSHupload), write, ts, reboot);
            }
            return UpdateRemoteSessionFileByIP(TsiIpAddress, TsiFile, ref RemoteFilePath, ref RemoteFileName, ref LocalTempPath, new SessionFileTransfer(service.TsiSSHdownload), write, ts, reboot);
        
        }
        /// <summary>
        /// Single-address worker mirroring the TSIOpenSettings version. Every stage targets
        /// TsiIpAddress and there is no second address to fall back to, so one failed session
        /// transfer fails the call. The current-config check and the root file write are also keyed
        /// by IP.
        /// </summary>
        public static bool UpdateRemoteSessionFileByIP(string TsiIpAddress, 
            string TsiFile, 
            ref string RemoteFilePath, 
            ref string RemoteFileName, 
            ref string LocalTempPath, 
            SessionFileTransfer fnc1,
            bool write,
            frmTallySystem ts = null,
            RebootMode reboot = RebootMode.None)
        {
            TsiSSH service = new TsiSSH();

            bool IP1Write = false;
            bool bSupportFiles = false;
            bool bExtensionFile = false;
            bool bCurrentConfigList = false;
            bool bResult = false;

            // strip folder off test file
            TsiFile = System.IO.Path.GetFileName(TsiFile);

            if (write)
            {
                if (Reboot(reboot) && Config.PromptOnTsiReboot)
                {
                    if (MessageBox.Show("Config changes about to upload require TSI-4000 reboot.\nContinue with upload and reboot?", 
                        "Reboot TSI-4000", 
                        MessageBoxButtons.YesNo, 
                        MessageBoxIcon.Question, 
                        MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly) != DialogResult.Yes)
                    {
                        return false;
                    }
                }

                IP1Write = fnc1(TsiIpAddress, TallyConsoleApplication.SSH_handler.TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);

                // file,  push, list, LocalTemperFolder
                service.StatusUpdate(ts, "Uploading Support Files", Constants.ErrorState.Neutral);
                                // Upload of support files here takes the bare file name, while the
                                // download side below is given the temp folder path.
                                bSupportFiles = frmTsiRemoteFiles.UploadSupportFiles(TsiIpAddress, TsiFile, ts);

                service.StatusUpdate(ts, "Deleting Extension Files", Constants.ErrorState.Neutral);
                frmTsiRemoteFiles.DeleteExtensionFile(TsiIpAddress, TsiFile, ts);
                bExtensionFile = true;

                service.StatusUpdate(ts, "Uploading Current Config List " + (
                    Reboot(reboot) ? "(will reboot) " : ""),
                    Constants.ErrorState.Neutral
                    );
                if (reboot == RebootMode.None)
                {
                    bCurrentConfigList = true;
                }
                else
                {
                    if (frmTallySystem.FileIsTsiCurrentConfigByIP(TsiIpAddress , TsiFile))
                    {
                        bCurrentConfigList = frmTSIOpen.WriteRemoteRootFile(TsiIpAddress, ts, Reboot(reboot, true));
                    }
                    else
                    {
                        bCurrentConfigList = true;
                    }
                }
                // All four stages must succeed; unlike the two-address version there is no OR over
                // addresses.
                if (bResult = (IP1Write && bSupportFiles && bExtensionFile && bCurrentConfigList))
                {
                    Session.RemoteSessionDiffers = false;
                    if (ts != null)
                    {
                        ts.RefreshTitleHeader(ts);
                    }
                    service.StatusUpdate(ts, "", Constants.ErrorState.Neutral);

                }
                else
                {
                    Utils.WriteErrorLog(string.Format("{0} {1} {2} {3} ", IP1Write, bSupportFiles, bExtensionFile, bCurrentConfigList), Utils.__FUNCTION__("UpdateRemoteSessionFileByIP"), Utils.__LINE__(428), Utils.ErrorLogMode.FILE, true);
                    service.StatusUpdate(ts, (write ? UploadErrorString : DownloadErrorString), Constants.ErrorState.Neutral);

                }

                return bResult;

            }
            service.StatusUpdate(ts, "Downloading Session Files", Constants.ErrorState.Neutral);
           // No IPv4 check is made on this path, unlike the settings-based worker.
           IP1Write = fnc1(TsiIpAddress, TallyConsoleApplication.SSH_handler.TsiSSH.default_tc2_directory, TsiFile, Config.LocalTempFolder, TsiFile, ts);

            // file,  push, list, LocalTempPath
            service.StatusUpdate(ts, "Downloading Support Files", Constants.ErrorState.Neutral);
            bSupportFiles = frmTsiRemoteFiles.DownloadSupportFiles(TsiIpAddress, Config.LocalTempFolder + TsiFile);

            service.StatusUpdate(ts, "Downloading Extension Files", Constants.ErrorState.Neutral);
            frmTsiRemoteFiles.DownloadExtensionFile(TsiIpAddress, TsiFile, ts);
            bExtensionFile = true;
            // test for successfull command
            if (bResult = (IP1Write && bSupportFiles && bExtensionFile))
            {
                // As in the settings-based worker, a remaining extension file leaves the differs
                // flag as it was.
                if (!frmTsiRemoteFiles.ExtensionFileExists(TsiIpAddress, TsiFile, ts))
                {
                    Session.RemoteSessionDiffers = false;
                    if (ts != null)
                    {
                        ts.RefreshTitleHeader(ts);
                    }
                }
                service.StatusUpdate(ts, "", Constants.ErrorState.Neutral);
            }
            else
            {
                Utils.WriteErrorLog(string.Format("{0} {1} {2} ", IP1Write, bSupportFiles, bExtensionFile), Utils.__FUNCTION__("UpdateRemoteSessionFileByIP"), Utils.__LINE__(470), Utils.ErrorLogMode.FILE, true);
                service.StatusUpdate(ts, (write ? UploadErrorString : DownloadErrorString), Constants.ErrorState.Neutral);

            }


            return bResult;
        }


        /// <summary>
        /// Deletes the file from every valid address of the TSI. Each result starts true, so a
        /// skipped address counts as success. With IPAddress1 deleted and IPAddress2 empty the call
        /// returns true, and with neither valid it returns true without deleting anything.
        /// </summary>
        public static bool DeleteRemoteFile(TSIOpenSettings tsi, string RemoteFilePath, string RemoteFileName, frmTallySystem ts)
        {
            bool IP1Result = true;
            bool IP2Result = true;
            TsiSSH service = new TsiSSH();

            if (PhysicalSessionFile.ValidIPv4String(tsi.IPAddress1))
            {
                string TsiIpAddress = tsi.IPAddress1;
                IP1Result = service.TsiSSHfileDelete(TsiIpAddress, RemoteFilePath, RemoteFileName, ts);
            }
            if (PhysicalSessionFile.ValidIPv4String(tsi.IPAddress2))
            {
                string TsiIpAddress = tsi.IPAddress2;
                IP2Result = service.TsiSSHfileDelete(TsiIpAddress, RemoteFilePath, RemoteFileName, ts);

            }

            return (IP1Result && IP2Result);
        }

        /// <summary>
        /// Looks the TSI up by name, using the same list source as the update path, and deletes
        /// from the first match. The return value reports whether a matching TSI was found; the
        /// per-address delete outcome is not passed on.
        /// </summary>
        public static bool DeleteRemoteFile(string TSIName, string RemoteFilePath, string RemoteFileName, frmTallySystem ts)
        {
            bool bFound = false;

            if (ts == null)
            {
                Utils.WriteErrorLogMessage("Unexpected null ts ptr", Utils.__FUNCTION__("DeleteRemoteFile"), Utils.__LINE__(506));
            }
            List<TSIOpenSettings> tsiList = ts != null ? frmTallySystem.TsiSettingsList.List : GetTSIFileList();
            if (tsiList == null)
            {
                return false;
            }

            foreach (TSIOpenSettings item in tsiList)
            {
                if (item.TSIName == TSIName)
                {
                    DeleteRemoteFile(item, RemoteFilePath, RemoteFileName, ts);
                    bFound = true;
                    // Stops at the first entry with a matching name.
                    break;
                }


            }
            if (!bFound)
            {
                MessageBox.Show("TSI-4000 " + TSIName + " not found ", "Updating remote file", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            return bFound;

        }

        /// <summary>
        /// Thin wrapper over TsiSSHTest with a timeout in milliseconds; a new TsiSSH is created for
        /// each call.
        /// </summary>
        public static bool TestRemoteConnection(string ip, int ms_timeout, frmTallySystem ts)
        {
            TsiSSH service = new TsiSSH();
            return service.TsiSSHTest(ip, ms_timeout, ts);
        }
        #endregion public methods

        /// <summary>
        /// TSI list used when no form is available: reads the list file from the install folder and
        /// deserialises it as JSON with Json.NET. Returns null with a message box when the file is
        /// missing, and null with no message when opening throws.
        /// </summary>
        private static List<TSIOpenSettings> GetTSIFileList()
        {
            Stream openFileStream;
            try
            {
                // use tsi_list in application folder
                if (File.Exists(Config.InstallFolder + TsiSSH.default_tsiview_list))
                {
                    // FileShare.None opens the file exclusively, so if another process holds it
                    // open the open throws and null is returned.
                    openFileStream = new FileStream(Config.InstallFolder + TsiSSH.default_tsiview_list, FileMode.Open, FileAccess.Read, FileShare.None);

                }
                else
                {
                    MessageBox.Show(Config.InstallFolder + TsiSSH.default_tsiview_list + " missing", "TSI List File", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
            }
            catch
            {
                return null;
            }
            Byte[] byteArray = new byte[openFileStream.Length];
            // The whole file is read in one call and decoded as ASCII. The stream is closed before
            // parsing, and a JSON error from the deserialiser is not caught here.
            openFileStream.Read(byteArray, 0, (int)openFileStream.Length);
            openFileStream.Close();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<TSIOpenSettings>>(new string(System.Text.ASCIIEncoding.ASCII.GetChars(byteArray)));

        }

        /// <summary>
        /// Clears the remote session details held by Session, then refreshes the title with a note
        /// naming where the refresh came from.
        /// </summary>
        public static void ClearRemoteSession(frmTallySystem ts)
        {
            TallyConsoleApplication.Session.ClearRemoteSessionInfo(ts);
            if (ts != null)
            {
                ts.RefreshTitleHeader(ts, string.Format("RefreshTitleHeader called from {0} {1} ", Utils.__FUNCTION__("ClearRemoteSession"), Utils.__LINE__(582)));
            }
        }

        /// <summary>
        /// Uploads a session file to a TSI found by name. RemoteSessionFile is both the file to
        /// upload and the initial output name, and only its bare name is used.
        /// </summary>
        public static bool SaveRemoteSessionFileToTSI(string RemoteSessionTSIName, string RemoteSessionPath, string RemoteSessionFile,
            frmTallySystem ts = null, 
            RebootMode reboot = RebootMode.None)
        {
            string RemoteFilePath = RemoteSessionPath;
            string RemoteFileName = RemoteSessionFile;
            string TsiIpAddress = "";
            string LocalTempPath = Config.LocalTempFolder;
            SessionFileTransfer fnc1 = new  SessionFileTransfer(new TsiSSH().TsiSSHupload);
            return UpdateRemoteSessionFile(RemoteSessionTSIName, RemoteSessionFile, ref RemoteFilePath, ref RemoteFileName, ref TsiIpAddress, ref LocalTempPath, fnc1, true, ts, reboot);
        }

        public static bool SaveRemoteSessionFileToIP(string RemoteIP, 
            string RemotePath, 
            string RemoteFile, 
            frmTallySystem ts = null,
            RebootMode reboot = RebootMode.None)
        {
            // Uploads the support files for the given file before the by-IP upload runs.
            frmTsiRemoteFiles.UploadSupportFiles(RemoteIP, RemoteFile, ts);
            TsiSSH service = new TsiSSH();
            return UpdateRemoteSessionFileByIP(RemoteIP, RemoteFile, RemotePath, RemoteFile, true, ts, reboot);

        }


        /// <summary>
        /// Returns the non-empty selected configs for a named TSI, or null when the name is unknown
        /// or nothing is selected.
        /// </summary>
        public static string[] GetCurrentConfigsFromSettingList(string TsiName)
        {
            TSIOpenSettings tsiItem = frmTallySystem.GetTsiByName(TsiName);
            if (tsiItem == null)
            {
                return null;
            }
            return GetCurrentConfigsFromSettingList(tsiItem);
        }

        /// <summary>
        /// Same as the name lookup, but the TSI is found by one of its IP addresses.
        /// </summary>
        public static string[] GetCurrentConfigsFromSettingListByIp(string IpAddress)
        {
            TSIOpenSettings tsiItem = frmTallySystem.GetTsiByIP(IpAddress);
            if (tsiItem == null)
            {
                return null;
            }
            return GetCurrentConfigsFromSettingList(tsiItem);
        }

        /// <summary>
        /// Drops null and empty entries, growing the array by one for each kept name. For
        /// SelectedConfig {"a.tc2", "", null, "b.tc2"} the result is {"a.tc2", "b.tc2"}. When
        /// nothing is kept, null is returned rather than an empty array.
        /// </summary>
        public static string[] GetCurrentConfigsFromSettingList(TSIOpenSettings TSI)
        {
            string[] list = new string[0] ;
            foreach (var item in TSI.SelectedConfig)
            {
                if (item != null && item.Length > 0)
                {
                    Array.Resize(ref list, list.Length+1);
                    list[list.Length - 1] = item;
                }
            }
            if (list.Length == 0)
            {
                return null;
            }
            return list;
        }

        /// <summary>
        /// Prefers IPAddress1; IPAddress2 is used only when the first fails the IPv4 check, and
        /// null means neither is usable.
        /// </summary>
        public static string GetValidIPAddressForTSI(TSIOpenSettings TSI)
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
        /// When prompting is disabled, the reboot answer is returned without asking. Otherwise
        /// &amp;&amp; short-circuits, so the dialog is shown only if a reboot is due: mode None
        /// returns false with no dialog. Neither path clears the restart flag.
        /// </summary>
        public bool PromptForReboot(RebootMode reboot)
        {
            if (!Config.PromptOnTsiReboot)
            {
                return Reboot(reboot);

            } else
            {
                return Reboot(reboot) && PromptForReboot();

            }
        }
        /// <summary>
        /// True only for a Yes answer. The box uses the same text and DefaultDesktopOnly option as
        /// the upload workers' prompt.
        /// </summary>
        public bool PromptForReboot()
        {
            if (MessageBox.Show("Config changes about to upload require TSI-4000 reboot.\nContinue with upload and reboot?",
"Reboot TSI-4000", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) != DialogResult.Yes)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Posts a neutral-state message through a new TsiSSH instance.
        /// </summary>
        public static  void StatusUpdate(string message, frmTallySystem ts)
        {
            TsiSSH service = new TsiSSH();
            service.StatusUpdate(ts, message, Constants.ErrorState.Neutral);
        }
        /// <summary>
        /// An empty message clears the status, as the workers do after a successful transfer.
        /// </summary>
        public static  void ClearStatusUpdate(frmTallySystem ts)
        {
            TsiSSH service = new TsiSSH();
            service.StatusUpdate(ts, "", Constants.ErrorState.Neutral);

        }
    }

}
