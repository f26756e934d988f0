/*
 * Runs three features of the main form: function keys F5 to F10 as shortcuts to editors, a
 * configuration backup to a TSI after upload, and restore from a TSI over FTP or from a local
 * folder, plus a check of one TSI grid row. FuncKeyLookup maps each key to the table type,
 * parameters and title of an editor. Each button's colours mirror that map: a White fore colour
 * means assigned and Silver means free, and the context menu handlers read that colour to decide
 * what to offer. InitFuncKeyAssignment must run first, because it creates the map that the other
 * key methods read. The backup handlers write to the shared backupSessionLog and to a failure
 * counter in the status bar, and dismissing the log clears both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Security.Principal;
using TallyConsoleApplication.Properties;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using Glass;
using StackExchange.Redis;

namespace TallyConsoleApplication
{
	public partial class frmTallySystem : Form
	{
        /// <summary>
        /// Add the function key to the dictionary.
        /// Cannot have the same function key assigned
        /// to different tables.
        /// </summary>
        /// <param name="key">functions key (ex.  Keys.F5)</param>
        /// <param name="fklv">function key lookup value</param> 
		public void AddFunctionKeyOnUIThread(Keys key, FuncKeyLookupValue fklv)
		{
            // Does nothing until the static main form control exists; the call is dropped, not
            // queued for later.
            if (mainFormControl == null)
            {
               return;
            }

            // Invoke on the UI thread if calling from a non-UI thread
            if (!InvokeRequired)
            {
                // FuncKeyLookup stays null until InitFuncKeyAssignment creates it, so a key added
                // before then is dropped and nothing is logged.
                if (FuncKeyLookup == null)
                {
                    return;
                }

                // If the key is already present, the stored value is kept and the new fklv is
                // discarded, so the first assignment wins and only an error-log line records the
                // clash.
                if (!FuncKeyLookup.ContainsKey(key))
                {
                    FuncKeyLookup.Add(key, fklv);
                }
                else
                {
                    // The log call is given the method name and a fixed line argument, and is
                    // written to file, so the clash shows up only in the error log and not in the
                    // UI.
                    Utils.WriteErrorLog(string.Format("Duplicate function key {0} found ", key.ToString()), Utils.__FUNCTION__("AddFunctionKeyOnUIThread"), Utils.__LINE__(27), Utils.ErrorLogMode.FILE, true);
                }
            }
            else
            {
                // BeginInvoke posts the same call to the UI thread and returns at once. The caller
                // is not blocked and cannot tell whether the add succeeded, and the dictionary
                // itself is only touched on the UI thread.
                BeginInvoke(new Action<Keys, FuncKeyLookupValue>(AddFunctionKeyOnUIThread), new object[] { key, fklv });
            }
		}

        /// <summary>
        /// Enables the button on the UI thread.
        /// Inits the assigned function key buttons
        /// to the enabled state
        /// </summary>
        public void EnableFuncKeyButtonsOnUIThread()
        {
            // Same guard as in AddFunctionKeyOnUIThread: nothing runs before the static main form
            // control is set.
            if (mainFormControl == null)
            {
                return;
            }
            // Invoke on the UI thread if calling from a non-UI thread
            if (!InvokeRequired)
            {
                // Unlike AddFunctionKeyOnUIThread, this reads FuncKeyLookup with no null check, so
                // InitFuncKeyAssignment must already have created it.
                if (FuncKeyLookup.Count <= 0)
                {
                    return;
                }

                foreach (KeyValuePair<Keys, FuncKeyLookupValue> kvp in FuncKeyLookup)
                {
                    // Each assigned key is mapped to its button by name. A key outside F5 to F10
                    // gives a null button, which EnableFunctionKeyButtons ignores.
                    GlassButton gButton = FindFuncKeyButton(kvp.Key);
                    EnableFunctionKeyButtons(gButton);
                }
            }
            else
            {
                // The call is posted without waiting, as in AddFunctionKeyOnUIThread, so the
                // buttons are recoloured later on the UI thread.
                BeginInvoke(new MethodInvoker(EnableFuncKeyButtonsOnUIThread));
            }
        }

        /// <summary>
        /// Assigns the function key to the editor that is currently
        /// displayed in the current grid view.
        /// </summary>
        /// <param name="keyPress">function key to assign the current editor to.</param>
        private void AssignFuncKeyToEditor(Keys keyPress, GlassButton button)
		{
            // These defaults are only stored if the key turns out to be free; when the key is
            // taken, bAssignKey becomes false and nothing is added.
            TableType currentTableType = TableType.UNKNOWN;
            string currentTableParams = "";
            bool bAssignKey = true;

            if (!FuncKeyLookup.ContainsKey(keyPress))
            {
                // The table type is inferred from the list bound to the grid now shown, so the
                // binding decides which editor the key is tied to.
                currentTableType = GetCurrentTableType((IList)currentGridView.DataSource);
                
                // By default the parameters are the display text of the selected tree node, or
                // stay empty when no node is selected.
                if (_currentSelectedTreeNode != null)
                    currentTableParams = _currentSelectedTreeNode.Text;

                // For the tally-area tables the grid type alone cannot tell which layout the rows
                // belong to. PlantLayoutGridviewID therefore overwrites both the type and the
                // parameters, working from the selected node and its parents.
                if ((currentTableType == TableType.LEGACY_TALLY_AREAS) ||
                    (currentTableType == TableType.SINGLE_CR_TALLY_AREA_LIST) ||
                    (currentTableType == TableType.MULTI_TALLY_AREAS) ||
                    (currentTableType == TableType.MULTI_CR_TALLY_AREA_LIST))
                {
                    // Need to check the parents node to determine what
                    // shift plan this belongs to
                    PlantLayoutGridviewID(_currentSelectedTreeNode, out currentTableType, out currentTableParams);
                }
                else if ((currentTableType == TableType.RESOURCE_INPUT_ITEMS) ||
                         (currentTableType == TableType.RESOURCE_OUTPUT_ITEMS) ||
                         (currentTableType == TableType.RESOURCE_IO_ITEMS))
                {
                    // Resource item tables are told apart by the node's Name instead of its Text.
                    // This line reads the node without a null check, so a node must be selected
                    // here.
                    currentTableParams = _currentSelectedTreeNode.Name;
                }
                

                // This runs after the grid checks and overrides them. For example, a TitleText of
                // "Tally Map Layout - North" gives TALLY_MAPS_LAYOUT with parameters "North".
                if (TitleText.StartsWith("Tally Map Layout - "))
                {
                    currentTableType = TableType.TALLY_MAPS_LAYOUT;
                    currentTableParams = TitleText.Substring("Tally Map Layout - ".Length);
                }

                // An editor, meaning a pair of table type and parameters, may be bound to only one
                // key. A match against any stored value blocks the assignment and shows a message,
                // and the loop goes on through all values.
                foreach (FuncKeyLookupValue fklv in FuncKeyLookup.Values)
                {
                    if ((fklv.TypeTable == currentTableType) && fklv.Parameters == currentTableParams)
                    {
                        bAssignKey = false;
                        System.Windows.Forms.MessageBox.Show("Can not assign. \nEditor already assigned to a Function Key.",
                                                               "Function Key Assignment");
                    }
                }
                
            }
            else
            {
                // A key that is already assigned is left alone. The Opening handler normally
                // offers Assign only on grey, unassigned buttons anyway.
                bAssignKey = false;
            }

            if (bAssignKey)
            {
                // Add cannot hit a duplicate here, because ContainsKey was checked above and this
                // work runs in a UI event handler. TitleText is stored with the editor identity.
                FuncKeyLookup.Add(keyPress, new FuncKeyLookupValue(currentTableType, currentTableParams, TitleText));
                EnableFunctionKeyButtons(button);
                // Only a successful assignment recolours the button and flags the session as
                // modified; a refused assignment leaves both untouched.
                SetModifiedSession(true, false);
            }
		}

        /// <summary>
        /// Find the function key button based on
        /// its dictionary key lookup value
        /// </summary>
        /// <param name="key">function key</param>
        /// <returns></returns>
		private static GlassButton FindFuncKeyButton(Keys key)
		{
            string buttonName = "";
            // This is the inverse of the switch in FindFuncKey, so the two must change together
            // when a button is added or renamed.
            switch (key)
            {
                case Keys.F5:
                    buttonName = "F5Button";
                    break;
                case Keys.F6:
                    buttonName = "F6Button";
                    break;
                case Keys.F7:
                    buttonName = "F7Button";
                    break;
                case Keys.F8:
                    buttonName = "F8Button";
                    break;
                case Keys.F9:
                    buttonName = "F9Button";
                    break;
                case Keys.F10:
                    buttonName = "F10Button";
                    break;
            }

            GlassButton button = null;
            // This is a static method, so it searches through the static mainFormControl. Passing
            // true also searches nested containers, so buttons inside panels are found, and the
            // first match is used.
            Control[] controls = frmTallySystem.mainFormControl.Controls.Find(buttonName, true);
            if (controls.Length > 0)
            {
                // The cast assumes that the control with this name is a GlassButton.
                button = (GlassButton)controls[0];
            }
            

            return button;
		}

        /// <summary>
        /// Find the function key based on the given key name.
        /// </summary>
        /// <param name="keyName">function key name</param>
        /// <returns></returns>
        private Keys FindFuncKey(string keyName)
        {
            // Keys.F, the letter key, serves as a "no function key" marker for names that are not
            // function buttons; contMenuFuncKeys_ItemClicked returns early when it sees it.
            Keys funcKey = Keys.F;
            switch (keyName)
            {
                case "F5Button":
                    funcKey = Keys.F5;
                    break;
                case "F6Button":
                    funcKey = Keys.F6;
                    break;
                case "F7Button":
                    funcKey = Keys.F7;
                    break;
                case "F8Button":
                    funcKey = Keys.F8;
                    break;
                case "F9Button":
                    funcKey = Keys.F9;
                    break;
                case "F10Button":
                    funcKey = Keys.F10;
                    break;
            }

            return funcKey;
        }


        /// <summary>
        /// Displays the editor(tab) that has been
        /// assigned to the function key
        /// </summary>
        /// <param name="keyPress">function key</param>
        private void DisplayEditorAssignToFuncKey(Keys keyPress)
        {
            // Nothing to navigate to if key is not
            // in the dictionary (it has not been assigned)
            if (!FuncKeyLookup.ContainsKey(keyPress))
            {
                // Pressing an unassigned key does nothing, with no message.
                return;
            }

            FuncKeyLookupValue fkValue = FuncKeyLookup[keyPress];

            // Any exception during navigation becomes a message box; the key stays assigned to its
            // editor.
            try
            {
                // Navigation uses the stored table type and parameters, not the stored title.
                NavigateToTable(fkValue.TypeTable, fkValue.Parameters, true);
            }
            catch(Exception)
            {
                System.Windows.Forms.MessageBox.Show("Error! \nCan not navigate to the editor.",
                                                        "Function Key Assignment");
            }

        }

        /// <summary>
        /// Perform the action on the function button based on the
        /// item clicked in the context menu strip.
        /// </summary>
        private void contMenuFuncKeys_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // A sender that is not a ContextMenuStrip makes this cast throw, so the null test
            // below only covers a null sender.
            ContextMenuStrip cs = (ContextMenuStrip)sender;
            if (cs == null)
                return;

            // SourceControl is the control the menu was opened on; its name tells which function
            // key is meant.
            if (cs.SourceControl == null)
                return;

            // Any control not named F5Button to F10Button maps to the Keys.F marker and is
            // ignored.
            Keys funcKey = FindFuncKey(cs.SourceControl.Name);
            if (funcKey == Keys.F)
                return;
            
            // Only controls named F5Button to F10Button reach this cast.
            GlassButton gButton = (GlassButton)cs.SourceControl;

            // Unassign removes the binding if there is one and greys the button in either case, so
            // the colour always returns to the unassigned state.
            if (e.ClickedItem == ContMenuItemUnassignKey)
            {
                if (FuncKeyLookup.ContainsKey(funcKey))
                {
                    FuncKeyLookup.Remove(funcKey);
                }

                // Greying sets the Silver fore colour, which is what makes the Opening handler
                // offer Assign again.
                DisableFunctionKeyButtons(gButton);
            }
            else if (e.ClickedItem == ContMenuItemAssignKey)
            {
                if (!FuncKeyLookup.ContainsKey(funcKey))
                {
                    // AssignFuncKeyToEditor still checks again whether the same editor is already
                    // bound to another key.
                    AssignFuncKeyToEditor(funcKey, gButton);
                }
            }
        }

        /// <summary>
        /// Show Assigned options if the current function button is enabled
        /// Show the unassigned option if the button is disabled
        /// </summary>
        private void contMenuFuncKeys_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Same sender checks as ItemClicked; the menu items are set before the menu is shown.
            ContextMenuStrip cs = (ContextMenuStrip)sender;
            if (cs == null)
                return;

            if (cs.SourceControl == null)
                return;

            // The White fore colour is the only sign of assignment that is read here. Enable sets
            // White and Disable sets Silver, so the colours must stay in step with FuncKeyLookup.
            if (cs.SourceControl.ForeColor == Color.White)
            {
                this.ContMenuItemUnassignKey.Enabled = true;
                this.ContMenuItemAssignKey.Enabled = false;
            }
            else
            {
                this.ContMenuItemUnassignKey.Enabled = false;
                this.ContMenuItemAssignKey.Enabled = true;
            }
        }

        /// <summary>
        /// Disable the funciton key button
        /// </summary>
        private void DisableFunctionKeyButtons(GlassButton gButton)
        {
            if (gButton == null)
                return;

            // The Silver fore colour marks an unassigned button for contMenuFuncKeys_Opening.
            gButton.BackColor = Color.DarkGray;
            gButton.ForeColor = Color.Silver;
            gButton.InnerBorderColor = Color.White;
        }

        /// <summary>
        /// Enable the function key button
        /// </summary>
        private void EnableFunctionKeyButtons(GlassButton gButton)
        {
            if (gButton == null)
                return;

            gButton.BackColor = Color.Black;
            // The White fore colour marks an assigned button; contMenuFuncKeys_Opening offers
            // Unassign when it sees it.
            gButton.ForeColor = Color.White;
            gButton.InnerBorderColor = Color.White;
        }

        /// <summary>
        /// Disables each of the function button controls on the form
        /// and creates a dictionary of the key lookup values
        /// </summary>
        private void InitFuncKeyAssignment()
        {
            // The six buttons F5 to F10 are the same set that FindFuncKey and FindFuncKeyButton
            // map by name.
            List<GlassButton> gButtonList = new List<GlassButton>();
            gButtonList.Add(F5Button);
            gButtonList.Add(F6Button);
            gButtonList.Add(F7Button);
            gButtonList.Add(F8Button);
            gButtonList.Add(F9Button);
            gButtonList.Add(F10Button);

            foreach ( GlassButton gButton in gButtonList )
            {
                DisableFunctionKeyButtons(gButton);
            }

            // Any earlier assignments are dropped. The buttons were all greyed just above, so
            // their look matches the empty map.
            FuncKeyLookup = new Dictionary<Keys, FuncKeyLookupValue>();
        }
        
        /// <summary>
        /// Set the backup status bar to a failed status state
        /// and increments the number of failures in the tool tip.
        /// </summary>
        private void AddFailedStatusToBackupStatusToolbar()
        {
            // On the UI thread the label is updated directly; from other threads the call is sent
            // through Invoke.
            if (!this.InvokeRequired)
            {
                backupProgressLabel.Image = Resources.warning_icon;
                backupProgressLabel.BorderStyle = Border3DStyle.SunkenOuter;
                backupProgressLabel.BorderSides = ToolStripStatusLabelBorderSides.Left;
                // The counter is changed only under updateBackupStatusBarLock. After three
                // reported failures the label reads "Config backup failed for 3 TSI(s)...".
                lock (updateBackupStatusBarLock)
                {
                    backupStatusBarItemCount++;
                    backupProgressLabel.Text = "Config backup failed for " + backupStatusBarItemCount.ToString() + " TSI(s)...";
                }
            }
            else
            {
                // Invoke blocks the calling thread until the UI thread has applied the update.
                this.Invoke(new MethodInvoker(AddFailedStatusToBackupStatusToolbar));
            }
        }

        /// <summary>
        /// Undoes AddFailedStatusToBackupStatusToolbar: it removes the icon and border and resets
        /// the count. backupProgressLabel_Click calls it after the log is dismissed.
        /// </summary>
        private void RemoveFailedBackupStatusInToolbar()
        {
            if (!this.InvokeRequired)
            {
                backupProgressLabel.Image = null;
                backupProgressLabel.BorderSides = ToolStripStatusLabelBorderSides.None;
                lock (updateBackupStatusBarLock)
                {
                    // The counter is reset under the same lock used for incrementing, so the next
                    // failure counts from 1.
                    backupStatusBarItemCount = 0;
                    backupProgressLabel.Text = "";
                }
            }
            else
            {
                this.Invoke(new MethodInvoker(RemoveFailedBackupStatusInToolbar));
            }
        }

        /// <summary>
        /// Saves the session, copies it and every merge file to temp files, and passes them to
        /// TSIBackup.Start for a single TSI. It returns the TSIBackup object when Start reports OK.
        /// It returns null when a step fails, after reporting through backupProc_FailedBackup, and
        /// also when the session file is missing after saving.
        /// </summary>
        public TSIBackup StartBackupAfterUpload( TSISystem tsi )
        {
            TSIBackup.BackupState retState;
            // Maps the file name as the TSI should get it to the local temp copy; the session file
            // goes first, then the merge files. A duplicate name makes Add throw, which the outer
            // catch reports as a failed backup.
            OrderedDictionary updatedFiles=new OrderedDictionary();
            TSIBackup backupProc = new TSIBackup();
            // The handlers are attached before Start, so connect, progress and failure events
            // raised while Start runs reach this form.
            backupProc.BackupConnect += new BackupConnectHandler( backupProc_BackupConnect );
            backupProc.FailedBackup += new FailedBackupHandler(backupProc_FailedBackup);
            backupProc.FinishedBackup += new FinishedBackupHandler(backupProc_FinishedBackup);
            backupProc.ProgressChanged += new ProgressChangedHandler(backupProc_ProgressChanged);

            try
            {
                Session session = new Session(mainFormControl);
                Exception ex = null;
            
                // On failure SaveSession returns false and hands back the cause through the ref
                // parameter ex, which is used in the else branch below.
                if (session.SaveSession(Session.Filename, ref ex, null))
                {
                    SetModifiedSession(false, false);
                    // Save the current session to a temp file
                    string tempSessionFile = Path.GetTempPath() + Guid.NewGuid().ToString() + ".tc2";
                    // Path.GetTempPath ends with a separator, so the name becomes something like
                    // %TEMP%\<guid>.tc2. The backup then reads this snapshot instead of the live
                    // session file.
                    Trace.TraceEvent("Copy current session to " + tempSessionFile +" prior to TSI backup");
                    // File.Copy without overwrite throws if the target exists; the GUID name makes
                    // a clash unlikely, and a throw is caught below.
                    File.Copy(Session.Filename, tempSessionFile);

                    // This is the FileInfo of the saved session, not of the copy. Its Name, for
                    // example plant.tc2, is the key the copy is uploaded under.
                    FileInfo fi = new FileInfo(Session.Filename);
                    // This placeholder has no message. It is what gets reported if the session
                    // file turns out to be missing.
                    Exception backupError = new Exception();

                    // Validate that the session file was saved
                    Utils.ValidateFile(fi, "", Utils.__FUNCTION__("StartBackupAfterUpload"), Utils.__LINE__(437));

                    if (fi.Exists)
                    {
                        // Add the .TC2 session file to the files to backup to the TSI
                        updatedFiles.Add(fi.Name, tempSessionFile);

                        //add the merge files to backup list
                       
                        for (int i = 0; i < Session.metadataEntries.Count; i++)
                        {
                            // Only metadata entries named "merge_file" add files. Each value is
                            // parsed into a MergeSessionInfo to get its file name.
                            if (Session.metadataEntries[i].FieldName == "merge_file")
                            {
                                string mergeFileName = MergeSessionInfo.ToMergeSessionInfoObject(Session.metadataEntries[i].Value).Filename;

                                string absPath = mergeFileName;

                                // A relative merge path is taken relative to the session file's
                                // folder. For example, session C:\Sessions\a.tc2 with merge\b.tc2
                                // resolves to C:\Sessions\merge\b.tc2. The current directory is
                                // process-wide, so it is switched only for GetFullPath and then
                                // put back.
                                if (!System.IO.Path.IsPathRooted(mergeFileName))
                                {
                                    string curDir = Directory.GetCurrentDirectory();
                                    Directory.SetCurrentDirectory(fi.DirectoryName);
                                    absPath = System.IO.Path.GetFullPath(mergeFileName);
                                    Directory.SetCurrentDirectory(curDir);
                                }

                                FileInfo mergeFi = new FileInfo(absPath);


                                Random rnd = new Random();
                                // The temp name puts a random non-negative number in front of the
                                // original name, for example %TEMP%\12345b.tc2. The entry is still
                                // keyed by the plain name b.tc2.
                                string tempMergeFilePath = Path.GetTempPath() + rnd.Next().ToString() + mergeFi.Name;
                                // A missing merge file makes File.Copy throw; the outer catch then
                                // reports the whole backup as failed.
                                File.Copy(absPath, tempMergeFilePath);

                                updatedFiles.Add(mergeFi.Name, tempMergeFilePath);
                            }
                        }

                        // Start receives a one-element TSI list and the ordered file map, and
                        // returns a BackupState that is checked right away.
                        retState = backupProc.Start(new List<TSISystem>() { tsi }, updatedFiles);

                        // Every state other than OK ends the backup here with a logged reason and
                        // a null return.
                        if (retState != TSIBackup.BackupState.OK)
                        {
                            Trace.LogError(GetLogTimeStampHeader(tsi) + " Backup failed during initialization");

                            if(retState == TSIBackup.BackupState.ERROR_EXCEED_MAX_BCKUP_SIZE)
                            {
                                // The size limit is shown in KB in both the exception and the
                                // trace log.
                                backupError = new Exception("Backup file size exceeded set limit of " + Config.MaxBackupSize + "KB");
                                Trace.LogError(GetLogTimeStampHeader(tsi) + " Failure reason: Backup file size exceeded set limit of " + Config.MaxBackupSize + "KB");
                            }
                            else
                            {
                                backupError = new Exception("Backup failed during initialization");
                            }
                            // The failure handler is called directly with this form as sender, so
                            // the status bar and session log are updated as for an event.
                            backupProc_FailedBackup(this, new FailedBackupEventArgs(tsi, backupError, retState));
                            return null;
                        }
                        

                        // On OK the finished handler is called directly, which ends the scheduled
                        // configuration and starts the backup query for the TSI.
                        backupProc_FinishedBackup(this, new FinishedBackupEventArgs(new List<TSISystem>() { tsi }, "backup Successful"));
                        return backupProc;
                    }
                    else
                    {
                        // A session file that is missing after a reported save is sent as ERROR
                        // with the empty placeholder exception; the method then returns null at
                        // the end.
                        backupProc_FailedBackup(this, new FailedBackupEventArgs(tsi, backupError, TSIBackup.BackupState.ERROR));
                    }
                }
                else
                {
                    // ERROR_SAVE marks a failed session save as opposed to a failed transfer, and
                    // ex carries the cause from SaveSession.
                    retState = TSIBackup.BackupState.ERROR_SAVE;
                    Trace.WriteException(ex, false, false, "", "", "");
                    backupProc_FailedBackup(this, new FailedBackupEventArgs(tsi, ex, retState));
                    Trace.LogError(GetLogTimeStampHeader(tsi) + " Error saving session file " + Session.Filename);
                    // An IOException gets its own log line, since it usually means the file is
                    // locked or open elsewhere.
                    if (ex is IOException)
                    {
                        Trace.LogError("IO exception occurred while saving file " + Session.Filename + ".  File might be locked or in use.");
                    }
                    else
                    {
                       Trace.LogError("An unknown exception occurred while saving file " + Session.Filename);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from copying, path lookup or Start is reported as a generic ERROR,
                // and the method returns null.
                backupProc_FailedBackup(this, new FailedBackupEventArgs(tsi, ex, TSIBackup.BackupState.ERROR));
            }

            return null;
        }
        /// <summary>
        ///  Create a time log stamp header that appears during a backup or restore's logging,
        ///   where the first shows the time and date and then as second var has the name
        ///   of the interface card
        /// </summary>
        /// <param name="tsi">TSI Interface Card</param>
        /// <returns>A string formatted to show the date along with interface card name</returns>
        private string GetLogTimeStampHeader( TSISystem tsi )
        {
            // Produces something like "[10:15:02 AM - Press A]". The time format follows the
            // current culture, and a null or empty name shows as "<no name>".
            return string.Format("[{0} - {1}]", DateTime.Now.ToLongTimeString(), (String.IsNullOrEmpty(tsi.Name) ? "<no name>" : tsi.Name ) );
        }

        /// <summary>
        /// Updates the tsi object with the latest backup
        /// progress percentage.
        /// A queued message is also added to the messages array.
        /// </summary>
        /// <param name="sender"> object that triggered the event</param>
        /// <param name="e">progress changed event argument</param>
        private void backupProc_ProgressChanged( object sender, ProgressChangedEventArgs e )
        {
            // The progress state and percent are written to the message sender of the TSI's
            // scheduler.
            e.TSISystem.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.BACKUP_IN_PROGRESS;
            e.TSISystem.scheduler.GetInitObject(null).messageSender.progressPercent = e.Progress;

            // backupSessionLog is the shared log that backupProgressLabel_Click shows; lines pile
            // up until the user dismisses it.
            backupSessionLog.AppendLine(GetLogTimeStampHeader(e.TSISystem) + " Backup progress: " + e.Progress + "%");
        }

        /// <summary>
        /// For each TSI in the event it ends the scheduled TSI configuration, starts the watchdog
        /// query and adds two log lines: success, and the details from the event.
        /// </summary>
        private void backupProc_FinishedBackup( object sender, FinishedBackupEventArgs e )
        {
            foreach (TSISystem tsi in e.TSISystem)
            {
                tsi.scheduler.ScheduleEndTSIConfiguration();
                // Start the watch dog query
                tsi.RunBackupQuery();
                backupSessionLog.AppendLine(GetLogTimeStampHeader(tsi) + " Backup successful");
                
                // Add information about what was backed up
                backupSessionLog.AppendLine(GetLogTimeStampHeader(tsi) + " Backup Details: " + e.FinishedBackupInfo);
            }

        }

        /// <summary>
        /// Set the progress state of the tsi to "Backup Failed"
        /// Update the toolbar to show that there was a failure.
        /// </summary>
        /// <param name="sender">object that triggered the error event</param>
        /// <param name="e">failure event argument</param>
        private void backupProc_FailedBackup( object sender, FailedBackupEventArgs e )
        {
            try
            {
                // Marks the TSI's progress as BACKUP_FAILED before logging, so the state changes
                // even when the log lines below fail.
                e.TSISystem.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.BACKUP_FAILED;

                // Log the failure state
                backupSessionLog.AppendLine(GetLogTimeStampHeader(e.TSISystem) + " Backup failed");
                // The state description and the failure description from the event args are logged
                // as separate lines under the same header.
                backupSessionLog.AppendLine(GetLogTimeStampHeader(e.TSISystem) + " Failure state: " + e.BackupStateDescription);
                backupSessionLog.AppendLine(GetLogTimeStampHeader(e.TSISystem) + " Failure reason: " + e.FailedDescription);
                // Update the toolbar to indicate that a backup failed
                AddFailedStatusToBackupStatusToolbar();


            }
            catch (Exception ex)
            {
                // Exceptions inside this handler are traced and swallowed, so reporting a failure
                // never throws back into StartBackupAfterUpload or the backup code.
                Trace.WriteException(ex, false, false, "", "", "");
            }
        }
        /// <summary>
        /// Update the progress state to "BACKUP_CONNECT" when initially connected
        /// to the FTP server to start the backup process.
        /// </summary>
        /// <param name="sender">object that triggered the event</param>
        /// <param name="e">event argument</param>
        private void backupProc_BackupConnect( object sender, BackupConnectEventArgs e )
        {
            // Connecting resets the percent to 0, so progress events that follow start from an
            // empty bar.
            e.TSISystem.scheduler.GetInitObject(null).messageSender.progressState = ProgressState.BACKUP_CONNECT;
            e.TSISystem.scheduler.GetInitObject(null).messageSender.progressPercent = 0;

            backupSessionLog.AppendLine(GetLogTimeStampHeader(e.TSISystem) + " Connecting to FTP: " + e.TSIName + " (" + e.TSIIPAddress + ")");
        }

        /// <summary>
        /// Checks both restore menu items before they go on. It returns false while a restore is
        /// running. It also returns false if the user cancels the save prompt or cancels the save
        /// dialog. Otherwise it returns true, including when the user chooses No and the changes
        /// are discarded.
        /// </summary>
        private bool CheckRestoreIsAllowed()
        {
            // Cannot do a restore at this time
            if (restoreProcess.IsRestoreRunning())
            {
                System.Windows.Forms.MessageBox.Show("TSI session backup procedure is already running.  Please wait " +
                    "until backup has finished.",
                    "Restore in Progress",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }

            // This opens to a new session, but prompt the
            // the user to save the current session if modified
            if (Session.Modified)
            {
                // Yes saves through ShowSaveSessionDialog, No goes on without saving, and Cancel
                // stops the restore.
                DialogResult dr2 = System.Windows.Forms.MessageBox.Show("Save changes to current session before restoring TSI backup?",
                                                                        "Save Session (" +
                                                                        Utils.GetFileName(Session.Filename) +
                                                                        ")",
                                                                        System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                                                                        System.Windows.Forms.MessageBoxIcon.Warning);
                if (dr2 == System.Windows.Forms.DialogResult.Cancel)
                {
                    return false;
                }
                else if (dr2 == System.Windows.Forms.DialogResult.Yes)
                {
                    if (!ShowSaveSessionDialog())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void openFromFTPBackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string ipAddress = "";
            if (!CheckRestoreIsAllowed())
                return;

            // A modal dialog asks for the TSI address; the form is disposed on both the cancel
            // path and the normal path.
            frmFTPRestore ftpForm = new frmFTPRestore();
            if (ftpForm.ShowDialog() == DialogResult.Cancel)
            {
                ftpForm.Dispose();
                ftpForm = null;
                return;
            }

            // Get the requested ip address and clean up
            ipAddress = ftpForm.GetIPAddress();
            ftpForm.Dispose();
            ftpForm = null;

            // Prompt for restore location
            FolderBrowserDialog restoreDialog = new FolderBrowserDialog();
            restoreDialog.Description = "Open Local Backup Folder";
            // The folder dialog starts at the last folder used for a restore.
            string restorePath = Config.LocalBackupFolder;
            restoreDialog.SelectedPath = restorePath;
            restoreDialog.ShowNewFolderButton = false;
            if (restoreDialog.ShowDialog() == DialogResult.Cancel)
            {
                restoreDialog.Dispose();
                restoreDialog = null;
                return;
            }

            // Show a restore progress form
            frmFTPRestoreProgress restoreProgressForm = new frmFTPRestoreProgress();
            restoreProgressForm.Description = "Restoring backup from TSI " + ipAddress + "...";
            restoreProgressForm.Show();
            restoreProgressForm.Activate();

            restorePath = restoreDialog.SelectedPath;
            // The restore folder becomes the process-wide current directory before the restore
            // starts.
            Directory.SetCurrentDirectory(restorePath);

            // Perform the restore
            restoreProcess.Start(ipAddress, restorePath, restoreProgressForm);

            // After download is successful, change the last
            // used restore folder to this one.
            Config.LocalBackupFolder = restorePath;
        }

        private void openLocalBackupFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The local restore uses the same checks and folder dialog as the FTP restore, with no
            // address prompt. The chosen folder is passed as both arguments to StartLocalRestore.
            string restorePath = Config.LocalBackupFolder;

            if (!CheckRestoreIsAllowed())
                return;

            // Prompt for restore location
            FolderBrowserDialog restoreDialog = new FolderBrowserDialog();
            restoreDialog.Description = "Open Local Backup Folder";
            restoreDialog.SelectedPath = restorePath;
            restoreDialog.ShowNewFolderButton = false;
            if (restoreDialog.ShowDialog() == DialogResult.Cancel)
            {
                restoreDialog.Dispose();
                restoreDialog = null;
                return;
            }

            restorePath = restoreDialog.SelectedPath;
            // This sets the process-wide current directory, as the FTP restore does.
            Directory.SetCurrentDirectory(restorePath);
            restoreDialog.Dispose();
            restoreDialog = null;

            // Show a restore progress form
            frmFTPRestoreProgress restoreProgressForm = new frmFTPRestoreProgress();
            // The progress form is shown without blocking, so the user can see it while
            // StartLocalRestore runs.
            restoreProgressForm.Description = "Restoring local backup from " + restorePath;
            restoreProgressForm.Show();
            restoreProgressForm.Activate();

            // Perform the restore
            restoreProcess.StartLocalRestore(restorePath, restorePath, restoreProgressForm);

            // After local restore is successful, change the last
            // used restore folder to this one.
            Config.LocalBackupFolder = restorePath;
        }

        /// <summary>
        /// Closes the progress form through SafeCloseForm. The sender must be the TSIRestore that
        /// received the form when the restore was started.
        /// </summary>
        private void restore_FinishedRestore( object sender, FinishedRestoreEventArgs e )
        {
            frmFTPRestoreProgress ftpProgressForm = (frmFTPRestoreProgress)(((TSIRestore)sender).GetProgressForm());

            if (ftpProgressForm != null)
                ftpProgressForm.SafeCloseForm();
        }

        private void restore_FailedFTPDownload( object sender, FTPFailedDownloadEventArgs e )
        {
            // A download failure leaves the progress form open and shows the error in it.
            frmFTPRestoreProgress ftpProgressForm = (frmFTPRestoreProgress)(((TSIRestore)sender).GetProgressForm());

            if (ftpProgressForm != null)
                ftpProgressForm.ShowRestoreError("Unable to download requested file(s).\nReason: " + e.FailedDescription);
        }

        private void restore_FailedRestore( object sender, FailedRestoreEventArgs e )
        {
            // This local variable hides the restoreProcess field; the sender is used, and the
            // error text comes from its GetException().
            TSIRestore restoreProcess = (TSIRestore)sender;
            frmFTPRestoreProgress ftpProgressForm = (frmFTPRestoreProgress)(restoreProcess.GetProgressForm());

            if (ftpProgressForm != null)
                ftpProgressForm.ShowRestoreError("Unable to restore TSI session backup!\nReason: " + restoreProcess.GetException().Message);
        }
        
        /// <summary>
        /// Can be called from any thread. Other threads use a blocking Invoke, so a worker waits
        /// for the user's choice. It returns the chosen path, or an empty string on cancel.
        /// </summary>
        public string ShowSaveRestoreFileDialog(string restorePath)
        {
            if (!InvokeRequired)
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.AutoUpgradeEnabled = true;
                sfd.OverwritePrompt = true;
                // The starting folder and default file name are both taken from restorePath.
                sfd.InitialDirectory = Utils.GetDirectoryWithoutTrailingBackslash(restorePath);
                sfd.FileName = Utils.GetFileName(restorePath);
                sfd.Title = "Save Restored Configuration File";
                sfd.DefaultExt = "tc2";
                // Three filter entries; DefaultExt adds .tc2 when the user types a name without an
                // extension.
                sfd.Filter = "Tally Console 3.5 Session (*.tc2)|*.tc2|IP Address|*.*|All files (*.*)|*.*";
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    return sfd.FileName;
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                // Show the dialog on the UI thread
                return (string)Invoke(new Func<string, string>(ShowSaveRestoreFileDialog), new object[] { restorePath });
            }
        }
        
        /// <summary>
        /// Builds a report for every TSI with Backup set, covering disk space and each backup
        /// file's validation result, and shows it in a modal log window.
        /// </summary>
        private void TSIBackupStatusLabel_Click(object sender, EventArgs e)
        {
            StringBuilder statusBuilder = new StringBuilder();

            foreach (TSISystem tsi in TSISystemList.tsiSystemList)
            {
                if (tsi.Backup)
                {
                    string status = "";
                    List<string> results = new List<string>();
                    statusBuilder.AppendLine(tsi.Name + " (" + tsi.IPAddress + "): " + Environment.NewLine);
                    statusBuilder.AppendLine("TSI Disk Space Information:" + Environment.NewLine);
                    // MinBackupFreeSpace is multiplied by 1024, so a setting of 500 prints as
                    // 512000, while MaxBackupSize is printed as stored. {0,3} pads each value to
                    // at least three characters, right-aligned.
                    statusBuilder.AppendLine(String.Format("Minimum required disk space: {0,3} bytes",Config.MinBackupFreeSpace*1024));
                    statusBuilder.AppendLine(String.Format("Maximum allowable backup size: {0,3} bytes", Config.MaxBackupSize));
                    statusBuilder.AppendLine(String.Format("Current total space on TSI: {0,3} bytes", tsi.CurrentTotalSpace));
                    statusBuilder.AppendLine(String.Format("Current free space on TSI: {0,3} bytes", tsi.CurrentFreeSpace));
                    statusBuilder.AppendLine(Environment.NewLine);
                    statusBuilder.AppendLine("TSI Backup File Status:" + Environment.NewLine);

                    // A null or empty name list gives one "not found" line instead of per-file
                    // results.
                    if (tsi.ValidatedBackupName == null || tsi.ValidatedBackupName.Count <= 0)
                    { statusBuilder.AppendLine("No Backup File Validation Status Found"); }
                    else
                    {
                        // The loop runs to the count of BackupValidationStatus and uses the same
                        // index i in ValidatedBackupName and BackupConfigStatus, so the three
                        // collections are read as parallel lists, one entry per backup file.
                        for (int i = 0; i < tsi.BackupValidationStatus.Count; ++i)
                        {
                            status = "";
                            string backupFileName;
                            if (!String.IsNullOrEmpty(tsi.ValidatedBackupName.ElementAt(i)))
                            { backupFileName = "Backup File: [" + tsi.ValidatedBackupName.ElementAt(i) + "] "; }
                            else { backupFileName = "Backup File: [ No File Name ] "; }

                            switch (tsi.BackupValidationStatus.ElementAt(i))
                            {
                                // NONE normally means no result yet, but when the TSI reports a
                                // communication error the text changes to a failure and includes
                                // the communication log.
                                case Communication.UDPProtocol.FileControlActionValidateStatus.NONE:
                                    status = "No backup File validation status found";
                                    if (tsi.CommError)
                                    {
                                        status = "Backup validation FAILED: Communication Error" + Environment.NewLine ;
                                        status += "Communication Log: " + tsi.CommMsg;
                                    }
                                    break;
                                case Communication.UDPProtocol.FileControlActionValidateStatus.FILE_OK:
                                    // FILE_OK counts as success only if the matching config status
                                    // is WRITTEN; otherwise the file is reported as not written.
                                    if (tsi.BackupConfigStatus.ElementAt(i) == Communication.UDPProtocol.ConfigStatus.WRITTEN)
                                    { status = "TSI Backup validation SUCCESSFUL"; }
                                    else { status = "TSI Backup validation FAILED: File Not Written"; }
                                    break;
                                case Communication.UDPProtocol.FileControlActionValidateStatus.FILE_NONEXISTENT:
                                    status = "Backup validation FAILED: File Missing";
                                    break;
                                case Communication.UDPProtocol.FileControlActionValidateStatus.FILE_SIZE_BAD:
                                    status = "Backup validation FAILED: File Size Error";
                                    break;
                                case Communication.UDPProtocol.FileControlActionValidateStatus.FILE_CRC_BAD:
                                    status = "Backup validation FAILED: File Corrupted";
                                    break;
                                default:
                                    // Any status without its own case is reported as a failure
                                    // under its enum name.
                                    status = "Backup validation FAILED: " + tsi.BackupValidationStatus.ElementAt(i).ToString();
                                    break;
                            }
                            results.Add(backupFileName + status);
                        }
                    }

                    foreach (string result in results)
                    {
                        statusBuilder.AppendLine(result);
                    }
                    // A dashed line separates one TSI's block from the next.
                    statusBuilder.AppendLine("--------------------------------------------------------------------------------------------------");
                }
            }

            // frmLogging is given the StringBuilder, shown modally, and disposed once it closes.
            frmLogging popLogs = new frmLogging(statusBuilder);
            popLogs.Text = "TSI Backup Validation";
            popLogs.ShowDialog();
            popLogs.Dispose();
        }

        private void TSIBackupStatusLabel_MouseEnter(object sender, EventArgs e)
        {
            //We cast the sender argument to a ToolStripStatusLabel so we get additional functionality and specific control methods.
            ToolStripStatusLabel tsLabel = (ToolStripStatusLabel)sender;
            // Hovering gives the label a raised border on all sides and a lighter background to
            // show it is clickable.
            tsLabel.BorderSides = ToolStripStatusLabelBorderSides.All;
            tsLabel.BorderStyle = Border3DStyle.RaisedOuter;
            tsLabel.BackColor = System.Drawing.Color.FromArgb(85, 85, 100);
        }

        private void TSIBackupStatusLabel_MouseLeave(object sender, EventArgs e)
        {
            //We cast the sender argument to a ToolStripStatusLabel so we get additional functionality and specific control methods.
            ToolStripStatusLabel tsLabel = (ToolStripStatusLabel)sender;
            // Leaving puts back the left-only sunken border and the base colour (55, 55, 70) used
            // when the label is not hovered.
            tsLabel.BorderSides = ToolStripStatusLabelBorderSides.Left;
            tsLabel.BorderStyle = Border3DStyle.SunkenOuter;
            tsLabel.BackColor = System.Drawing.Color.FromArgb(55, 55, 70);
        }

        private void TSIBackupStatusLabel_MouseDown(object sender, MouseEventArgs e)
        {
            //We cast the sender argument to a ToolStripStatusLabel so we get additional functionality and specific control methods.
            ToolStripStatusLabel tsLabel = (ToolStripStatusLabel)sender;
            // Pressing gives the darkest background, (40, 40, 55), until MouseLeave restores it.
            tsLabel.BorderStyle = Border3DStyle.SunkenOuter;
            tsLabel.BackColor = System.Drawing.Color.FromArgb(40, 40, 55);
        }

        private void backupProgressLabel_Click(object sender, EventArgs e)
        {
            // Shows the shared backup log. A Cancel result, given by the dismiss button, clears
            // the log and resets the failure indicator; any other result keeps both.
            frmLogging popLogs = new frmLogging(backupSessionLog);
            popLogs.Text = "Configuration Backup Log";
            popLogs.ShowDismissButton(true);
            DialogResult dr = popLogs.ShowDialog();
            popLogs.Dispose();
            if (dr == DialogResult.Cancel)
            {
                backupSessionLog.Clear();
                RemoveFailedBackupStatusInToolbar();
            }
        }

        private void backupProgressLabel_MouseDown( object sender, MouseEventArgs e )
        {
            // The three handlers below give backupProgressLabel the same press, hover and leave
            // colours as TSIBackupStatusLabel.
            ToolStripStatusLabel tsLabel = (ToolStripStatusLabel)sender;
            tsLabel.BorderStyle = Border3DStyle.SunkenOuter;
            tsLabel.BackColor = System.Drawing.Color.FromArgb(40, 40, 55);
        }

        private void backupProgressLabel_MouseEnter( object sender, EventArgs e )
        {
            ToolStripStatusLabel tsLabel = (ToolStripStatusLabel)sender;
            tsLabel.BorderSides = ToolStripStatusLabelBorderSides.All;
            tsLabel.BorderStyle = Border3DStyle.RaisedOuter;
            tsLabel.BackColor = System.Drawing.Color.FromArgb(85, 85, 100);
        }

        private void backupProgressLabel_MouseLeave( object sender, EventArgs e )
        {
            ToolStripStatusLabel tsLabel = (ToolStripStatusLabel)sender;
            tsLabel.BorderSides = ToolStripStatusLabelBorderSides.Left;
            tsLabel.BorderStyle = Border3DStyle.SunkenOuter;
            tsLabel.BackColor = System.Drawing.Color.FromArgb(55, 55, 70);
        }

        /// <summary>
        /// Checks the name, interface number and IP address of one row of the TSI table. It gathers
        /// every error instead of stopping at the first. Each error records its exclusion page,
        /// column, row and displayed column index, so the grid can point at the cell.
        /// </summary>
        private ValidationResult SessionValidate_TSISystemsTable( System.Collections.IList table, int row )
        {
            ValidationResult result = new ValidationResult();
            // The cast assumes that the row holds a TSISystem.
            TSISystem tsi = (TSISystem)table[row];

            // Check for invalid 'NAME' field
            if (String.IsNullOrEmpty(tsi.Name))
            {
                result.AddError( TSIGridView.GetExclusionPageWithColumn( this.TSIGridView.PrimaryColumnIndex ) , TSIGridView.PrimaryColumnIndex, row, TSIGridView._mappedColumn.DisplayedColumnIndex( TSIGridView.PrimaryColumnIndex ), "No name assigned to TSI system");
            }
            else if (tsi.Name.EndsWith(" "))
            {
                // A trailing space is rejected, for example "Press A "; leading spaces are not
                // checked.
                result.AddError( TSIGridView.GetExclusionPageWithColumn( this.TSIGridView.PrimaryColumnIndex ), TSIGridView.PrimaryColumnIndex, row, TSIGridView._mappedColumn.DisplayedColumnIndex( TSIGridView.PrimaryColumnIndex ), "Name cannot end with a space");
            }

            // Check for invalid 'INTERFACE #' field
            if ( string.IsNullOrEmpty(tsi.InterfaceNumber) )
            {
                result.AddError( TSIGridView.GetExclusionPageWithColumn( TSIInterfaceColumn.Index ), TSIInterfaceColumn.Index, row, TSIGridView._mappedColumn.DisplayedColumnIndex( TSIInterfaceColumn.Index ), "No interface # assigned to TSI system");
            }
            // The TSI can have up to 55 interface cards, so that is the upper limit.
            else if (!Utils.IsNumeric(tsi.InterfaceNumber) || System.Convert.ToInt32(tsi.InterfaceNumber) < 1 || System.Convert.ToInt32(tsi.InterfaceNumber) > 55)
            {
                // IsNumeric is tested first and short-circuits before Convert.ToInt32. For
                // example, "0", "56" and "abc" are rejected, while "7" passes.
                result.AddError( TSIGridView.GetExclusionPageWithColumn( TSIInterfaceColumn.Index ), TSIInterfaceColumn.Index, row, TSIGridView._mappedColumn.DisplayedColumnIndex( TSIInterfaceColumn.Index ), "Invalid interface number.  Must be from 1-55");
            }

            // Check for invalid 'IP ADDRESS' field
            if ( string.IsNullOrEmpty(tsi.IPAddress ) )
            {
               // An empty address and a malformed one give different messages, and at most one
               // address error is added per row.
               result.AddError( TSIGridView.GetExclusionPageWithColumn( TSIAddressColumn.Index ), TSIAddressColumn.Index, row, TSIGridView._mappedColumn.DisplayedColumnIndex( TSIAddressColumn.Index ), "No IP address has been specified");
            }
            else if (!(new IPAddress(tsi.IPAddress).IsValidAddress()))
            {
                result.AddError( TSIGridView.GetExclusionPageWithColumn( TSIAddressColumn.Index ), TSIAddressColumn.Index, row, TSIGridView._mappedColumn.DisplayedColumnIndex( TSIAddressColumn.Index ), "IP address is invalid");
            }
            // A result with no errors means the row passed all three checks.
            return result;
        }
    }
}
