/*
 * Handles backup and restore events on the main form and validates the session's TSI, interconnect
 * and router level data. The backup handlers update the progress state of a TSI's message sender
 * and append timestamped lines to the shared backupSessionLog StringBuilder, which
 * backupProgressLabel_Click later shows and can clear. Both restore menu handlers pass through
 * CheckRestoreIsAllowed, show a progress form and hand it to restoreProcess; the restore_*
 * handlers get that form back from the sender to close it or show an error. The validation methods
 * each add errors, located by grid page, column, row and displayed column, to a ValidationResult.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using static TallyConsoleApplication.Communication.UDPProtocol;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Marks the TSI's message sender as BACKUP_FAILED and writes three timestamped lines
        /// (failure, state description, reason) to backupSessionLog before flagging the toolbar.
        /// Any exception is passed to Trace.WriteException instead of being rethrown, so a fault
        /// inside this handler does not reach whatever raised the event.
        /// </summary>
        private void backupProc_FailedBackup(object sender, FailedBackupEventArgs e)
        {
            try
            {
                e.TSISystem.scheduler.GetInitObject().messageSender.progressState = ProgressState.BACKUP_FAILED;
                backupSessionLog.AppendLine(GetLogTimeStampHeader(e.TSISystem) + " Backup failed");
                backupSessionLog.AppendLine(GetLogTimeStampHeader(e.TSISystem) + " Failure state: " + e.BackupStateDescription);
                backupSessionLog.AppendLine(GetLogTimeStampHeader(e.TSISystem) + " Failure reason: " + e.FailedDescription);

                // The failure marker set here stays until the user dismisses the backup log in
                // backupProgressLabel_Click, which calls RemoveFailedBackupStatusInToolbar.
                AddFailedStatusToBackupStatusToolbar();
            }
            catch (Exception ex)
            {
                Trace.WriteException(ex);
            }
        }

        /// <summary>
        /// Starts a new connect phase: the state becomes BACKUP_CONNECT and the percentage is reset
        /// to 0, so progress left over from a previous TSI is not shown. Unlike the failure
        /// handler, this handler has no try/catch, so its exceptions propagate to the caller of the
        /// event.
        /// </summary>
        private void backupProc_BackupConnect(object sender, BackupConnectEventArgs e)
        {
            e.TSISystem.scheduler.GetInitObject().messageSender.progressState = ProgressState.BACKUP_CONNECT;
            e.TSISystem.scheduler.GetInitObject().messageSender.progressPercent = 0;
            backupSessionLog.AppendLine(GetLogTimeStampHeader(e.TSISystem) + " Connecting to FTP: " + e.TSIName + " (" + e.TSIIPAddress + ")");
        }

        #region Restore

        /// <summary>
        /// Gate used by both restore menu handlers before any dialog opens. It returns false when a
        /// restore is already running, or when the session has unsaved changes and the user chooses
        /// Cancel or backs out of the save dialog. Answering No goes on without saving. Example:
        /// Modified is true, the user picks Yes, and ShowSaveSessionDialog returns false, so the
        /// method returns false.
        /// </summary>
        private bool CheckRestoreIsAllowed()
        {
            if (restoreProcess.IsRestoreRunning())
            {
                MessageBox.Show("TSI session backup procedure is already running.  Please wait until backup has finished.", "Restore in Progress",
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            if (Session.Modified)
            {
                // The dialog title carries the current session's file name, taken from
                // Session.Filename through Utils.GetFileName.
                DialogResult dlgResult = MessageBox.Show("Save changes to current session before restoring TSI backup?", "Save Session (" + Utils.GetFileName(Session.Filename) + ")",
                                                          MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                if (dlgResult == System.Windows.Forms.DialogResult.Cancel)
                    return false;
                else
                {
                    if (dlgResult == System.Windows.Forms.DialogResult.Yes)
                    {
                        if (!ShowSaveSessionDialog()) return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs in this order: the restore gate, then frmFTPRestore for the TSI address, then a
        /// folder browser for the local target folder, then a modeless progress form and
        /// restoreProcess.Start. Cancelling either dialog returns before anything starts. The
        /// progress form passed to Start is the one the restore_* handlers get back through
        /// GetProgressForm.
        /// </summary>
        private void openFromFTPBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string ipAddress = "";
            string folderPath;
            if (!CheckRestoreIsAllowed()) return;

            frmFTPRestore restoreFrm = new frmFTPRestore();
            if (restoreFrm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                restoreFrm.Dispose();
                restoreFrm = null;
                return;
            }

            // The address is read before the form is disposed, because the value comes from the
            // form instance.
            ipAddress = restoreFrm.GetIPAddress();
            restoreFrm.Dispose();
            restoreFrm = null;

            FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
            folderBrowser.Description = "Open Local Backup Folder";

            // The browser opens at the folder used last time. The new choice is written back to
            // Config.LocalBackupFolder after Start returns.
            folderPath = Config.LocalBackupFolder;
            folderBrowser.SelectedPath = folderPath;
            folderBrowser.ShowNewFolderButton = false;
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                folderBrowser.Dispose();
                folderBrowser = null;
                return;
            }

            frmFTPRestoreProgress frmProgress = new frmFTPRestoreProgress();
            frmProgress.Description = "Restoring backup from TSI " + ipAddress + "...";
            // Show is used instead of ShowDialog, so this handler keeps running into Start. The
            // form is closed or given an error by the restore_* handlers.
            frmProgress.Show();
            frmProgress.Activate();

            folderPath = folderBrowser.SelectedPath;
            // Sets the process-wide current directory to the chosen folder before the restore
            // starts. From here on, relative paths anywhere in the process resolve against this
            // folder.
            Directory.SetCurrentDirectory(folderPath);
            restoreProcess.Start(ipAddress, folderPath, frmProgress);

            Config.LocalBackupFolder = folderPath;
        }

        /// <summary>
        /// Local variant of the FTP restore without the address prompt. The starting folder comes
        /// from Config.LocalBackupFolder. The browser is disposed as soon as its path has been
        /// read, before the progress form is shown.
        /// </summary>
        private void openLocalBackupFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string folderPath = Config.LocalBackupFolder;

            if (!CheckRestoreIsAllowed()) return;

            FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
            folderBrowser.Description = "Open Local Backup Folder";
            folderBrowser.SelectedPath = folderPath;
            folderBrowser.ShowNewFolderButton = false;

            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                folderBrowser.Dispose();
                folderBrowser = null;
                return;
            }

            folderPath = folderBrowser.SelectedPath;
            Directory.SetCurrentDirectory(folderPath);
            folderBrowser.Dispose();
            folderBrowser = null;

            frmFTPRestoreProgress frmProgress = new frmFTPRestoreProgress();
            frmProgress.Description = "Restoring local backup from " + folderPath;
            frmProgress.Show();
            frmProgress.Activate();

            // Both path arguments of StartLocalRestore get the same chosen folder. The same
            // progress form is attached so the restore_* handlers can find it.
            restoreProcess.StartLocalRestore(folderPath, folderPath, frmProgress);

            Config.LocalBackupFolder = folderPath;
        }

        /// <summary>
        /// The sender is cast to TSIRestore, so raising this event from any other type throws
        /// InvalidCastException. The null check covers a restore that has no progress form
        /// attached.
        /// </summary>
        void restore_FinishedRestore(object sender, FinishedRestoreEventArgs e)
        {
            frmFTPRestoreProgress frmProgress = (frmFTPRestoreProgress)(((TSIRestore)sender).GetProgressForm());
            if (frmProgress != null) frmProgress.SafeCloseForm();
        }

        /// <summary>
        /// Leaves the progress form open and shows the download failure reason from the event args
        /// in it, so the user sees why nothing was restored.
        /// </summary>
        void restore_FailedFTPDownload(object sender, FTPFailedDownloadEventArgs e)
        {
            frmFTPRestoreProgress frmProgress = (frmFTPRestoreProgress)(((TSIRestore)sender).GetProgressForm());
            if (frmProgress != null) frmProgress.ShowRestoreError("Unable to download requested file(s).\nReason: " + e.FailedDescription);
        }

        /// <summary>
        /// The reason text comes from the restore object's stored exception, not from the event
        /// args. The form stays open to show it.
        /// </summary>
        void restore_FailedRestore(object sender, FailedRestoreEventArgs e)
        {
            TSIRestore failedTarget = (TSIRestore)sender;
            frmFTPRestoreProgress frmProgress = (frmFTPRestoreProgress)(failedTarget.GetProgressForm());
            if (frmProgress != null) frmProgress.ShowRestoreError("Unable to restore TSI session backup!\nReason: " + failedTarget.GetException().Message);
        }
        #endregion

        /// <summary>
        /// May be called from a thread other than the UI thread. In that case it calls itself again
        /// through Invoke, which blocks until the UI thread has run the dialog, and returns that
        /// call's result. It returns the chosen path, or String.Empty when the dialog is not closed
        /// with OK.
        /// </summary>
        public string ShowSaveRestoreFileDialog(string restorePath)
        {
            if (!this.InvokeRequired)
            {
                SaveFileDialog saveDialog = new SaveFileDialog();

                saveDialog.AutoUpgradeEnabled = true;
                saveDialog.OverwritePrompt = true;
                saveDialog.InitialDirectory = Utils.GetDirectoryWithoutTrailingBackslash(restorePath);
                saveDialog.FileName = Utils.GetFileName(restorePath);
                saveDialog.Title = "Save Restored Configuration File";
                // With the first filter selected, a name typed without an extension is saved as
                // .tc2. OverwritePrompt asks before an existing file is replaced.
                saveDialog.DefaultExt = "tc2";
                saveDialog.Filter = "Tally Console 3.8 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";

                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    return saveDialog.FileName;
                }

                return String.Empty;
            }
            else
            {
                // Invoke returns object, so the path returned by the UI-thread call is cast back
                // to string.
                return (string)this.Invoke(new Func<string, string>(ShowSaveRestoreFileDialog), restorePath);
            }
        }

        #region Backup Validation Window

        /// <summary>
        /// Builds a plain-text report for each TSI whose Backup flag is set. Each entry has a
        /// header with name and IP, a disk space block, one status line per validated backup file,
        /// and a dashed separator. The report is shown modally in frmLogging, which is then
        /// disposed. TSIs with Backup unset are left out entirely.
        /// </summary>
        private void TSIBackupStatusLabel_Click(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            string tmp;

            foreach (TSISystem tsi in TSISystemList.tsiSystemList)
            {
                if (!tsi.Backup) { continue; }

                List<string> statusLine = new List<string>();
                sb.AppendLine(tsi.Name + " (" + tsi.IPAddress + "): " + Environment.NewLine);

                sb.AppendLine("TSI Disk Space Information:" + Environment.NewLine);
                // MinBackupFreeSpace is multiplied by 1024 to show it in bytes, so the configured
                // value is in 1024-byte units. Example: 500 is shown as 512000 bytes. The {0,3}
                // format only pads short numbers to three characters and never truncates.
                sb.AppendLine(string.Format("Minimum required disk space: {0,3} bytes", Config.MinBackupFreeSpace * 1024));
                sb.AppendLine(string.Format("Maximum allowable backup size: {0,3} bytes", Config.MaxBackupSize));
                sb.AppendLine(string.Format("Current total space on TSI: {0,3} bytes", tsi.CurrentTotalSpace));
                sb.AppendLine(string.Format("Current free space on TSI: {0,3} bytes", tsi.CurrentFreeSpace));

                sb.AppendLine(Environment.NewLine);

                sb.AppendLine("TSI Backup File Status:" + Environment.NewLine);
                // A null or empty name list gives a single placeholder line, and the status lists
                // are not read.
                if ((tsi.ValidatedBackupName == null) || (tsi.ValidatedBackupName.Count <= 0))
                {
                    sb.AppendLine("No Backup File Validation Status Found");
                }
                else
                {
                    // The count of BackupValidationStatus drives the loop, and ValidatedBackupName
                    // and BackupConfigStatus are read at the same index. The three lists are
                    // parallel: position i in each describes one backup file. ElementAt throws
                    // ArgumentOutOfRangeException if either of the other two lists is shorter.
                    for (int i = 0; i < tsi.BackupValidationStatus.Count; i++)
                    {
                        string statTmp = "";

                        string backupName = tsi.ValidatedBackupName.ElementAt(i);
                        if (!String.IsNullOrEmpty(backupName))
                        {
                            tmp = "Backup File: [" + backupName + "] ";
                        }
                        else
                        {
                            tmp = "Backup File: [ No File Name ] ";
                        }

                        switch (tsi.BackupValidationStatus.ElementAt(i))
                        {
                            // A good file check is not enough for success. The config status at
                            // the same index must also be WRITTEN, otherwise the line reports the
                            // file as not written.
                            case FileControlActionValidateStatus.FILE_OK:
                                if (tsi.BackupConfigStatus.ElementAt(i) == ConfigStatus.WRITTEN)
                                {
                                    statTmp = "TSI Backup validation SUCCESSFUL";
                                }
                                else
                                {
                                    statTmp = "TSI Backup validation FAILED: File Not Written";
                                }
                                break;
                            case FileControlActionValidateStatus.FILE_NONEXISTENT:
                                statTmp = "Backup validation FAILED: File Missing";
                                break;
                            case FileControlActionValidateStatus.FILE_SIZE_BAD:
                                statTmp = "Backup validation FAILED: File Size Error";
                                break;
                            case FileControlActionValidateStatus.FILE_CRC_BAD:
                                statTmp = "Backup validation FAILED: File Corrupted";
                                break;
                            // NONE normally means no result was recorded. When the TSI has
                            // CommError set, the text becomes a communication failure followed on
                            // a new line by the TSI's CommMsg.
                            case FileControlActionValidateStatus.NONE:
                                statTmp = "No backup File validation status found";
                                if (tsi.CommError == true)
                                {
                                    statTmp = "Backup validation FAILED: Communication Error" + Environment.NewLine;
                                    statTmp += "Communication Log: " + tsi.CommMsg;
                                }
                                break;
                            // Any other status is reported as a failure using the enum value's
                            // name.
                            default:
                                statTmp = "Backup validation FAILED: " + tsi.BackupValidationStatus.ElementAt(i).ToString();
                                break;
                        }

                        statusLine.Add(tmp + statTmp);

                    }
                }

                foreach (string s in statusLine)
                {
                    sb.AppendLine(s);
                }

                sb.AppendLine("--------------------------------------------------------------------------------------------------");
            }

            frmLogging frmLog = new frmLogging(sb);
            frmLog.Text = "TSI Backup Validation";
            frmLog.ShowDialog();
            frmLog.Dispose();
        }

        /// <summary>
        /// Hover effect: a raised border on all sides and a lighter background. The three numbers
        /// are RGB components.
        /// </summary>
        private void TSIBackupStatusLabel_MouseEnter(object sender, EventArgs e)
        {
            ToolStripStatusLabel lblWithMouse = (System.Windows.Forms.ToolStripStatusLabel)sender;
            lblWithMouse.BorderSides = ToolStripStatusLabelBorderSides.All;
            lblWithMouse.BorderStyle = Border3DStyle.RaisedOuter;
            lblWithMouse.BackColor = Color.FromArgb(85, 85, 100);
        }

        /// <summary>
        /// Restores the resting look set for this label: a sunken border on the left side only and
        /// the darker background.
        /// </summary>
        private void TSIBackupStatusLabel_MouseLeave(object sender, EventArgs e)
        {
            ToolStripStatusLabel lblWithMouse = (System.Windows.Forms.ToolStripStatusLabel)sender;
            lblWithMouse.BorderSides = ToolStripStatusLabelBorderSides.Left;
            lblWithMouse.BorderStyle = Border3DStyle.SunkenOuter;
            lblWithMouse.BackColor = Color.FromArgb(55, 55, 70);
        }

        /// <summary>
        /// Pressed look: a sunken border and the darkest of the three backgrounds. MouseLeave or
        /// MouseEnter later replaces it.
        /// </summary>
        private void TSIBackupStatusLabel_MouseDown(object sender, MouseEventArgs e)
        {
            ToolStripStatusLabel lblWithMouse = (System.Windows.Forms.ToolStripStatusLabel)sender;
            lblWithMouse.BorderStyle = Border3DStyle.SunkenOuter;
            lblWithMouse.BackColor = Color.FromArgb(40, 40, 55);
        }
        #endregion

        /// <summary>
        /// Shows the shared backup session log with a dismiss button. A Cancel result clears the
        /// log and removes the failed-backup marker set by backupProc_FailedBackup. Any other
        /// result leaves both as they are, so the log keeps collecting across backups until it is
        /// dismissed.
        /// </summary>
        private void backupProgressLabel_Click(object sender, EventArgs e)
        {
            frmLogging frmLog = new frmLogging(backupSessionLog);
            frmLog.Text = "Configuration Backup Log";
            frmLog.ShowDismissButton(true);
            DialogResult result = frmLog.ShowDialog();

            frmLog.Dispose();

            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                backupSessionLog.Clear();
                RemoveFailedBackupStatusInToolbar();
            }
        }

        /// <summary>
        /// Same pressed look as the TSI backup status label, so both toolbar labels react alike.
        /// </summary>
        private void backupProgressLabel_MouseDown(object sender, MouseEventArgs e)
        {
            ToolStripStatusLabel lblWithMouse = (System.Windows.Forms.ToolStripStatusLabel)sender;
            lblWithMouse.BorderStyle = Border3DStyle.SunkenOuter;
            lblWithMouse.BackColor = Color.FromArgb(40, 40, 55);
        }

        private void backupProgressLabel_MouseEnter(object sender, EventArgs e)
        {
            ToolStripStatusLabel lblWithMouse = (System.Windows.Forms.ToolStripStatusLabel)sender;
            lblWithMouse.BorderSides = ToolStripStatusLabelBorderSides.All;
            lblWithMouse.BorderStyle = Border3DStyle.RaisedOuter;
            lblWithMouse.BackColor = Color.FromArgb(85, 85, 100);
        }

        private void backupProgressLabel_MouseLeave(object sender, EventArgs e)
        {
            ToolStripStatusLabel lblWithMouse = (System.Windows.Forms.ToolStripStatusLabel)sender;
            lblWithMouse.BorderSides = ToolStripStatusLabelBorderSides.Left;
            lblWithMouse.BorderStyle = Border3DStyle.SunkenOuter;
            lblWithMouse.BackColor = Color.FromArgb(55, 55, 70);
        }

        /// <summary>
        /// Checks one row of the TSI systems table, independently for name, interface number and IP
        /// address. A row can therefore collect up to three errors in one pass, one per field. Each
        /// error is located by the column's exclusion page, the column, the row and the column's
        /// displayed index from _mappedColumn. Duplicate names across rows are checked separately
        /// in SessionValidate_TSISystemsTable_UniqueCheck.
        /// </summary>
        private ValidationResult SessionValidate_TSISystemsTable(IList table, int row)
        {
            ValidationResult result = new ValidationResult();
            TSISystem tsiSystem = (TSISystem)table[row];

            if (string.IsNullOrEmpty(tsiSystem.Name))
            {
                result.AddError(TSIGridView.GetExclusionPageWithColumn(TSIGridView.PrimaryColumnIndex),
                                TSIGridView.PrimaryColumnIndex,
                                row,
                                this.TSIGridView._mappedColumn.DisplayedColumnIndex(TSIGridView.PrimaryColumnIndex),
                                "No name assigned to TSI system");
            }
            else
            {
                // Only a trailing space is rejected. Leading spaces pass this check.
                if (tsiSystem.Name.EndsWith(" "))
                {
                    result.AddError(TSIGridView.GetExclusionPageWithColumn(TSIGridView.PrimaryColumnIndex),
                                    TSIGridView.PrimaryColumnIndex,
                                    row,
                                    this.TSIGridView._mappedColumn.DisplayedColumnIndex(TSIGridView.PrimaryColumnIndex),
                                    "Name cannot end with a space");
                }
            }

            if (string.IsNullOrEmpty(tsiSystem.InterfaceNumber))
            {
                result.AddError(TSIGridView.GetExclusionPageWithColumn(TSIInterfaceColumn.Index),
                                TSIInterfaceColumn.Index,
                                row,
                                this.TSIGridView._mappedColumn.DisplayedColumnIndex(TSIInterfaceColumn.Index),
                                "No interface # assigned to TSI system");
            }
            else
            {
                // The numeric test runs first, and || stops evaluation, so Convert.ToInt32 is not
                // reached for non-numeric text. Example: "0" and "56" fail the 1..55 range, "12"
                // passes, and "abc" fails without any conversion.
                if ((!(Utils.IsNumeric(tsiSystem.InterfaceNumber))) ||
                    (Convert.ToInt32(tsiSystem.InterfaceNumber) < 1) || (Convert.ToInt32(tsiSystem.InterfaceNumber) > 55))
                {
                    result.AddError(TSIGridView.GetExclusionPageWithColumn(TSIInterfaceColumn.Index),
                                    TSIInterfaceColumn.Index,
                                    row,
                                    this.TSIGridView._mappedColumn.DisplayedColumnIndex(TSIInterfaceColumn.Index),
                                    "Invalid interface number.  Must be from 1-55");
                }
            }

            if (string.IsNullOrEmpty(tsiSystem.IPAddress))
            {
                result.AddError(TSIGridView.GetExclusionPageWithColumn(TSIAddressColumn.Index),
                                TSIAddressColumn.Index,
                                row,
                                this.TSIGridView._mappedColumn.DisplayedColumnIndex(TSIAddressColumn.Index),
                                "No IP address has been specified");
            }
            else
            {
                // Which strings count as valid is decided by this IPAddress type's IsValidAddress.
                IPAddress addressCheck = new IPAddress(tsiSystem.IPAddress);
                if (!addressCheck.IsValidAddress())
                {
                    result.AddError(TSIGridView.GetExclusionPageWithColumn(TSIAddressColumn.Index),
                                    TSIAddressColumn.Index,
                                    row,
                                    this.TSIGridView._mappedColumn.DisplayedColumnIndex(TSIAddressColumn.Index),
                                    "IP address is invalid");
                }
            }

            return result;
        }

        /// <summary>
        /// Single pass with a Hashtable from name to the first row that used it. When a later row
        /// repeats a name, both that row and the first row get an error. Example: names A, B, A, A
        /// flag rows 2 and 3 each against row 0, so row 0 gets two errors. Keys are compared
        /// case-sensitively, so "a" and "A" do not clash. Empty names are skipped here.
        /// </summary>
        private ValidationResult SessionValidate_TSISystemsTable_UniqueCheck(IList table)
        {
            ValidationResult result = new ValidationResult();
            Hashtable nameHash = new Hashtable();

            for (int row = 0; row < table.Count; row++)
            {
                string name = ((TSISystem)table[row]).Name;
                if (!string.IsNullOrEmpty(name))
                {
                    if (nameHash.ContainsKey(name))
                    {
                        int firstRow = (int)(nameHash[name]);
                        result.AddError(TSIGridView.GetExclusionPageWithColumn(TSIGridView.PrimaryColumnIndex),
                                        TSIGridView.PrimaryColumnIndex,
                                        row,
                                        this.TSIGridView._mappedColumn.DisplayedColumnIndex(TSIGridView.PrimaryColumnIndex),
                                        "Duplicate TSI system name was found for row index " + row.ToString() + " and " + firstRow.ToString());

                        result.AddError(TSIGridView.GetExclusionPageWithColumn(TSIGridView.PrimaryColumnIndex),
                                        TSIGridView.PrimaryColumnIndex,
                                        firstRow,
                                        this.TSIGridView._mappedColumn.DisplayedColumnIndex(TSIGridView.PrimaryColumnIndex),
                                        "Duplicate TSI system name was found for row index " + row.ToString() + " and " + firstRow.ToString());

                    }
                    else
                    {
                        nameHash[name] = row;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Validates one interconnect row. It checks the name, the origin device and origin IO, and
        /// then each dynamic destination column. For those columns it checks the input format and
        /// whether the same input is used by several interconnects or by an entry in the Source
        /// Definitions table. Errors can be added for rows other than the one being validated.
        /// </summary>
        private ValidationResult SessionValidate_InterconnectTable(IList table, int row)
        {
            ValidationResult result = new ValidationResult();
            Interconnect interconnect = (Interconnect)table[row];

            if (string.IsNullOrEmpty(interconnect.Name))
            {
                result.AddError(signalGridView.GetExclusionPageWithColumn(SignalNameColumn.Index),
                                SignalNameColumn.Index,
                                row,
                                this.signalGridView._mappedColumn.DisplayedColumnIndex(SignalNameColumn.Index),
                                "No name assigned to interconnect");
            }
            else
            {
                if (interconnect.Name.EndsWith(" "))
                {
                    result.AddError(signalGridView.GetExclusionPageWithColumn(SignalNameColumn.Index),
                                    signalGridView.PrimaryColumnIndex,
                                    row,
                                    this.signalGridView._mappedColumn.DisplayedColumnIndex(SignalNameColumn.Index),
                                    "Name cannot end with a space");
                }
                else
                {
                    // The clash with a Source entry name is only checked when an origin is set and
                    // does not begin with the session's DA device name followed by "::". Example:
                    // with DADeviceName "DA1", an origin of "DA1::OUT1" skips this check.
                    if (!string.IsNullOrEmpty(interconnect.OriginName) && (!(interconnect.OriginName.StartsWith(Session.DADeviceName + "::"))))
                    {
                        if (Tables.GetSourceEntry(interconnect.Name) != null)
                        {
                            result.AddError(signalGridView.GetExclusionPageWithColumn(SignalNameColumn.Index),
                                            SignalNameColumn.Index,
                                            row,
                                            this.signalGridView._mappedColumn.DisplayedColumnIndex(SignalNameColumn.Index),
                                            "Signal path name cannot be the same name as Source name");
                        }

                    }
                    if (!string.IsNullOrEmpty(interconnect.Name))
                    {
                        // The length limit is only checked for names that are not empty and do not
                        // end with a space. A name with a trailing space gets only the
                        // trailing-space error.
                        if (interconnect.Name.Length > Constants.MAX_SIGNAL_NAME_LENGTH)
                        {
                            result.AddError(signalGridView.GetExclusionPageWithColumn(SignalNameColumn.Index),
                                            SignalNameColumn.Index,
                                            row,
                                            this.signalGridView._mappedColumn.DisplayedColumnIndex(SignalNameColumn.Index),
                                            "Signal name cannot exceed " + Constants.MAX_SIGNAL_NAME_LENGTH.ToString() + " characters");
                        }
                    }
                }
            }

            // Missing origin device and missing origin IO are reported separately, so a row
            // lacking both gets two errors.
            if (string.IsNullOrEmpty(interconnect.AvailableDeviceName))
            {
                result.AddError(signalGridView.GetExclusionPageWithColumn(SignalOriginDeviceColumn.Index),
                                SignalOriginDeviceColumn.Index,
                                row,
                                this.signalGridView._mappedColumn.DisplayedColumnIndex(SignalOriginDeviceColumn.Index),
                                "No origin specified in path");
            }

            if (string.IsNullOrEmpty(interconnect.AvailableDeviceIO))
            {
                result.AddError(signalGridView.GetExclusionPageWithColumn(SignalOriginIOColumn.Index),
                                SignalOriginIOColumn.Index,
                                row,
                                this.signalGridView._mappedColumn.DisplayedColumnIndex(SignalOriginIOColumn.Index),
                                "No origin IO specified in path");
            }

            // The IO format check needs both origin fields. The device name is parsed out of the
            // origin by Utils.ReadSwitcherRouterDeviceName. If that parsing fails, no format error
            // is added. The IO value checked is the grid cell's text, and the hint returned by the
            // check is not used.
            if ((!string.IsNullOrEmpty(interconnect.AvailableDeviceName)) && (!string.IsNullOrEmpty(interconnect.AvailableDeviceIO)))
            {
                string name = "";
                string hint = "";
                if (Utils.ReadSwitcherRouterDeviceName(Tables.interconnectList[row].OriginName, ref name))
                {
                    if (!(new IONameCheck().ValidDeviceOutput(name, signalGridView[SignalOriginIOColumn.Index, row].Value.ToString(), ref hint)))
                    {
                        result.AddError(signalGridView.GetExclusionPageWithColumn(SignalOriginIOColumn.Index),
                                        SignalOriginIOColumn.Index,
                                        row,
                                        this.signalGridView._mappedColumn.DisplayedColumnIndex(SignalOriginIOColumn.Index),
                                        "Invalid origin IO entered for this device.  Format not recognized");
                    }
                }

            }

            if (signalGridView.HasDynamicColumns())
            {
                // Dynamic columns run from DynamicColumnIndex to the last grid column. Each must
                // map by its column name to a DynamicColumnInfo; a column with no mapping gets the
                // "Resource device non-existent" error for this row.
                for (int column = signalGridView.DynamicColumnIndex; column < signalGridView.ColumnCount; column++)
                {
                    DynamicColumnInfo columnInfo = signalGridView.FindDynamicColumnName(signalGridView.Columns[column].Name);
                    if (columnInfo != null)
                    {
                        string target = columnInfo.Target;
                        // The target is cut at the first "[" so that only the device part is
                        // passed to ValidDeviceInput. Example: "RTR[2]" becomes "RTR".
                        int colonIndex = target.IndexOf("[");
                        if (colonIndex >= 0)
                        {
                            target = target.Substring(0, colonIndex);
                        }

                        // Null or empty cells skip the format check but still go through the
                        // duplicate-input checks below.
                        if (signalGridView[column, row].Value != null)
                        {
                            if (signalGridView[column, row].Value.ToString() != "")
                            {
                                string hint = "";
                                if (!(new IONameCheck().ValidDeviceInput(target, signalGridView[column, row].Value.ToString(), ref hint)))
                                {
                                    result.AddError(signalGridView.GetExclusionPageWithColumn(column),
                                                    column,
                                                    row,
                                                    this.signalGridView._mappedColumn.DisplayedColumnIndex(column),
                                                    "Invalid IO entered for this device.  Format not recognized");
                                }
                            }
                        }

                        //Check if existing primary key name is used any where else outside this row
                        if (!string.IsNullOrEmpty(interconnect.Name))
                        {
                            // The cell value is looked up by the interconnect's PrimaryKey and the
                            // column name, not by the row index. A non-empty value is then looked
                            // up in valueLevelHashTable. That gives, for each column name, a
                            // Hashtable whose keys are the primary keys of the interconnects
                            // holding that value.
                            object value = signalGridView.GetValue(interconnect.PrimaryKey, columnInfo.Name);
                            if (value != null)
                            {
                                if (value.ToString() != "")
                                {
                                    Hashtable existingHash = (Hashtable)(signalGridView.valueLevelHashTable.GetLevel1Value(value));

                                    //Check on whether we have more than 1 name already assigned in signal destination grid
                                    if (existingHash != null)
                                    {
                                        Hashtable tmpHash = new Hashtable();
                                        int total = 0;
                                        foreach (object columnNameKey in existingHash.Keys)
                                        {
                                            DynamicColumnInfo existingColumn = signalGridView.FindDynamicColumnName(columnNameKey.ToString());
                                            // Columns are only counted together when both Target
                                            // and BaseIndex equal those of the column being
                                            // checked. The same value under a different device or
                                            // base index is not a conflict.
                                            if (existingColumn != null)
                                            {
                                                //Make sure target and baseindex matches!
                                                if ((existingColumn.Target == columnInfo.Target) && (existingColumn.BaseIndex == columnInfo.BaseIndex))
                                                {
                                                    tmpHash[columnNameKey] = new Hashtable();

                                                    // When primaryKeyHashTable is null, the copied
                                                    // column entry stays empty and adds nothing to the
                                                    // total.
                                                    if (signalGridView.primaryKeyHashTable != null)
                                                    {
                                                        IDictionaryEnumerator enumerator = ((Hashtable)existingHash[columnNameKey]).GetEnumerator();
                                                        while (enumerator.MoveNext())
                                                        {
                                                            // With FilterDADevice on, interconnects whose origin
                                                            // starts with "*_DA::" are left out of the count. So
                                                            // are keys with no entry in primaryKeyHashTable.
                                                            // With it off, every key is copied.
                                                            if (Config.FilterDADevice)
                                                            {
                                                                Interconnect intercon = (Interconnect)(signalGridView.primaryKeyHashTable[enumerator.Key]);
                                                                if (intercon != null)
                                                                {
                                                                    if (string.IsNullOrEmpty(intercon.OriginName) || !intercon.OriginName.StartsWith("*_DA::"))
                                                                    {
                                                                        ((Hashtable)(tmpHash[columnNameKey]))[enumerator.Key] = enumerator.Value;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                ((Hashtable)(tmpHash[columnNameKey]))[enumerator.Key] = enumerator.Value;
                                                            }
                                                        }
                                                    }
                                                    total = total + ((Hashtable)(tmpHash[columnNameKey])).Count;
                                                }
                                            }
                                        }

                                        // A total above 1 means at least two counted interconnects
                                        // use this input on matching columns. Every one of them
                                        // gets an error at its own row, found through
                                        // keyIndexHashTable. Example: keys k1 and k2 both hold the
                                        // value, so the total is 2 and both rows are flagged. The
                                        // same errors are added again when those rows are
                                        // validated themselves.
                                        if (total > 1)
                                        {
                                            IDictionaryEnumerator existingTableEnumerator = tmpHash.GetEnumerator();
                                            while (existingTableEnumerator.MoveNext())
                                            {
                                                object tmpColumnName = existingTableEnumerator.Key;
                                                DynamicColumnInfo tmpColumnInfo = signalGridView.FindDynamicColumnName(tmpColumnName.ToString());
                                                IDictionaryEnumerator rows = ((Hashtable)tmpHash[tmpColumnName]).GetEnumerator();
                                                while (rows.MoveNext())
                                                {
                                                    result.AddError(signalGridView.GetExclusionPageWithColumn(tmpColumnInfo.ColumnIndex),
                                                                    tmpColumnInfo.ColumnIndex,
                                                                    (int)signalGridView.keyIndexHashTable[rows.Key],
                                                                    this.signalGridView._mappedColumn.DisplayedColumnIndex(tmpColumnInfo.ColumnIndex),
                                                                    "One or more entries cannot have the same input");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Checking to see whether there's input names same as output name in Source tab
                                            if (string.IsNullOrEmpty(interconnect.OriginName) || !interconnect.OriginName.StartsWith("*_DA::"))
                                            {
                                                existingHash = (Hashtable)(sourceGridView.valueLevelHashTable.GetLevel1Value(value));
                                                if (existingHash != null)
                                                {
                                                    tmpHash = new Hashtable();
                                                    total = 0;
                                                    foreach (object columnNameKey in existingHash.Keys)
                                                    {
                                                        DynamicColumnInfo existingColumn = sourceGridView.FindDynamicColumnName(columnNameKey.ToString());
                                                        //Make sure target and baseindex matches!
                                                        if ((existingColumn != null) && (existingColumn.Target == columnInfo.Target) && (existingColumn.BaseIndex == columnInfo.BaseIndex))
                                                        {
                                                            tmpHash[columnNameKey] = existingHash[columnNameKey];
                                                            total = total + ((Hashtable)(tmpHash[columnNameKey])).Count;
                                                        }
                                                    }

                                                    // Any use of the value in the source grid flags only
                                                    // the current row and column, unlike the
                                                    // interconnect conflict above, which flags every row
                                                    // involved.
                                                    if (total > 0)
                                                    {
                                                        DynamicColumnInfo tmpColumnInfo = columnInfo;
                                                        result.AddError(signalGridView.GetExclusionPageWithColumn(tmpColumnInfo.ColumnIndex),
                                                                        tmpColumnInfo.ColumnIndex,
                                                                        row,
                                                                        this.signalGridView._mappedColumn.DisplayedColumnIndex(tmpColumnInfo.ColumnIndex),
                                                                        "One or more entries in the Source Definitions table have referenced the same input");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }


                    }
                    else
                    {
                        result.AddError(signalGridView.GetExclusionPageWithColumn(column),
                                        column,
                                        row,
                                        this.signalGridView._mappedColumn.DisplayedColumnIndex(column),
                                        "Resource device non-existent");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same first-row Hashtable scheme as the TSI unique check, applied to interconnect names.
        /// Both the repeating row and the first row are flagged, and empty names are skipped.
        /// </summary>
        private ValidationResult SessionValidate_InterconnectTable_UniqueCheck(IList table)
        {
            ValidationResult result = new ValidationResult();
            // Given an array of Name, record first row the table
            Hashtable nameHash = new Hashtable();
            // Go through each row in the Name column
            for (int row = 0; row < table.Count; row++)
            {
                string name = ((Interconnect)table[row]).Name;
                if (!string.IsNullOrEmpty(name))
                {
                    if (nameHash.ContainsKey(name))
                    {
                        int firstRow = (int)(nameHash[name]);
                        result.AddError(signalGridView.GetExclusionPageWithColumn(SignalNameColumn.Index),
                                        SignalNameColumn.Index,
                                        row,
                                        this.signalGridView._mappedColumn.DisplayedColumnIndex(SignalNameColumn.Index),
                                        "Duplicate interconnect name was found for row index " + row.ToString() + " and " + firstRow.ToString());

                        result.AddError(signalGridView.GetExclusionPageWithColumn(SignalNameColumn.Index),
                                        SignalNameColumn.Index,
                                        firstRow,
                                        this.signalGridView._mappedColumn.DisplayedColumnIndex(SignalNameColumn.Index),
                                        "Duplicate interconnect name was found for row index " + row.ToString() + " and " + firstRow.ToString());

                    }
                    else
                    {
                        nameHash[name] = row;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds its errors to the result passed in instead of returning one. It only checks
        /// anything when the port device has resource device info with a non-empty level regex. An
        /// invalid pattern makes the Regex constructor throw ArgumentException.
        /// </summary>
        private void ValidateRouterLevelName(PortDevice portDevice, ValidationResult result, int row)
        {

            ResourceDeviceTemplate.ResourceDeviceInfo resourceDeviceInfo = portDevice.GetResourceDeviceInfo();
            if (resourceDeviceInfo != null)
            {
                string filterRegEx = resourceDeviceInfo.LevelRegExFilter;

                if (!string.IsNullOrEmpty(filterRegEx))
                {
                    Regex filter = new Regex(filterRegEx);
                    bool success = true;
                    bool lengthSuccess = true;
                    // Only the first switcher/router device on this port is examined; the break
                    // after its levels stops the search. If no device uses the port, no error is
                    // added.
                    foreach (TopologyObject rdevice in Tables.switcherRouterDeviceList)
                    {
                        if (rdevice.Port == portDevice)
                        {
                            foreach (string levelName in rdevice.Levels.GetLevels())
                            {
                                // Length is tested before the pattern, and the first failure of
                                // either kind ends the loop. A level that is too long therefore
                                // yields only the length error, and the later levels are not
                                // examined.
                                if (levelName.Length > Constants.MAX_LEVEL_NAME_LENGTH)
                                {
                                    lengthSuccess = false;
                                    break;
                                }
                                // IsMatch finds the pattern anywhere in the level name unless the
                                // pattern has its own anchors, so a partial match is accepted.
                                if (!filter.IsMatch(levelName))
                                {
                                    success = false;
                                    break;
                                }
                            }
                            break;
                        }
                    }

                    if (!lengthSuccess)
                    {
                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(RouterLevelColumn.Index),
                                        RouterLevelColumn.Index,
                                        row,
                                        this.portDeviceGridView._mappedColumn.DisplayedColumnIndex(RouterLevelColumn.Index),
                                        string.Format("Level name exceeds {0} characters", Constants.MAX_LEVEL_NAME_LENGTH));
                    }

                    if (!success)
                    {
                        result.AddError(portDeviceGridView.GetExclusionPageWithColumn(RouterLevelColumn.Index),
                                        RouterLevelColumn.Index,
                                        row,
                                        this.portDeviceGridView._mappedColumn.DisplayedColumnIndex(RouterLevelColumn.Index),
                                        "One or more levels specified are not valid for this type of router");
                    }
                }
            }
        }
    }
}
