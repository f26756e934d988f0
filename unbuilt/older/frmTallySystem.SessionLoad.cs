/*
 * Loads one or more session files into the main form and its grid views, expanding any file that
 * lists further sessions to merge. A file's pending list is spliced into the work list right after
 * it, and its metadata, options and TSI activation settings are collected into static Session
 * collections. ThreadedLoadSession is the entry that InitializeSessionLoad reaches after it
 * disconnects, clears and registers the file in the MRU list; the two public merge methods load
 * lists that are already built. Each load loop turns off cell validation, sets currentMergeMode
 * per entry, and then restores validation, resets merge mode to ASK_USER and clears the
 * duplicate-dialog flags.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using TallyConsoleApplication.DataGridViewInterfaceClass2001;
using System.Drawing.Design;
using System.Security.Policy;
using StackExchange.Redis;


namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Merges a list of sessions into whatever the form already holds, one entry at a time
        /// through a single Session object, then applies the collected TSI activation settings and
        /// marks the session as modified.
        /// </summary>
        public void MergeSessionsIntoExistingAsReadOnly(Object sessionList)
        {
            // The Object parameter lets the method be passed where a one-object delegate is
            // expected; any argument that is not a List<MergeSessionInfo> throws
            // InvalidCastException here.
            List<MergeSessionInfo> sessionFiles = (List<MergeSessionInfo>)sessionList;
            // True only when the form holds no saved session; this decides whether the first
            // entry's LoadSession call gets false for its fifth argument.
            bool originalFormEmpty = (Session.Filename == "<New Unsaved Session>");
            // One Session instance loads every entry, so the FinishedLoad handler is attached once
            // and serves each file in turn.
            Session session = new Session(mainFormControl);
            session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoadMultiple);
            // Validation is turned back on after the loop even when a failed load breaks out
            // early, because break leads to the same closing steps.
            mainFormControl.SetCellContentValidation(false);  //don't want validation over and over while column loads
            string origFileName = Session.Filename;
            // Count is read on every pass, so entries inserted during the loop are visited in the
            // same run.
            for (int i = 0; i < sessionFiles.Count; i++)
            {
                // Data sources are detached before each file so the grids do not redraw while
                // LoadSession changes the tables.
                RemoveDataSources();
                string fileName = sessionFiles[i].Filename;
                // The merge mode comes from each entry and stays in force until the next entry or
                // the reset to ASK_USER after the loop.
                currentMergeMode = sessionFiles[i].MergeType;
                // Support files are not peeked, so a file pulled in by another file's pending list
                // never has its own pending list expanded here.
                if (sessionFiles[i].IsSupportFile == false)
                {
                    SessionProperties sp = new SessionProperties();
                    if (Session.PeekSessionMetadata(fileName, ref sp) == true)
                    {
                        // Any one of the four descriptive fields being non-empty is enough to flag
                        // the entry as a library file for LoadSession.
                        if (!String.IsNullOrEmpty(sp.name) || !String.IsNullOrEmpty(sp.description) || !String.IsNullOrEmpty(sp.notes) || !String.IsNullOrEmpty(sp.version))
                        {
                            // this is an enhanced connectivity configuration file
                            sessionFiles[i].IsLibraryFile = true;
                        }
                        // A file with pending merges is expanded rather than loaded: its pending
                        // files are spliced in after it, and continue then skips LoadSession for
                        // this entry.
                        if (sp.pendingToMergeFileList.Count > 0)
                        {
                            //Merge sessions recently added by existing session's instructions
                            int nextIndex = i + 1;
                            // Insertion starts at i + 1 and advances, so order is kept: with [A,
                            // C] and A listing [X, Y] the list becomes [A, X, Y, C], and X and Y
                            // load before C.
                            foreach (MergeSessionInfo recent in sp.pendingToMergeFileList)
                            {
                                // Setting the support flag stops these entries from being peeked
                                // and expanded in turn, and it forces LoadSession's fifth argument
                                // to true for them.
                                recent.IsSupportFile = true;
                                // fix file path if it is relative
                                if (!Path.IsPathRooted(recent.Filename))
                                {
                                    // save current dir
                                    string curdir = Directory.GetCurrentDirectory();
                                    // The working directory is switched to the session file's
                                    // folder so GetFullPath resolves the relative name against it;
                                    // e.g. "lib\x.cfg" listed by "C:\s\a.cfg" becomes
                                    // "C:\s\lib\x.cfg". The directory is process-wide, so it must
                                    // be restored right after.
                                    FileInfo session_file = new FileInfo(fileName);
                                    // load current dir w/ session file
                                    Directory.SetCurrentDirectory(session_file.DirectoryName);
                                    string full_path = Path.GetFullPath(recent.Filename);
                                    recent.Filename = full_path;
                                    // restore current dir
                                    Directory.SetCurrentDirectory(curdir);
                                }
                                sessionFiles.Insert(nextIndex, recent);
                                Trace.TraceEvent("Inserted additional session for " + recent.Filename + " " + recent.ReadOnly.ToString() + " at idx " + nextIndex.ToString());
                                ++nextIndex;
                            }

                            // Options from the expanded file are appended to the shared Session
                            // list; nothing here removes entries that are already there.
                            foreach (OptionParameterEntry option in sp.optionEntries)
                            {
                                Session.optionEntries.Add(option);
                            }
                            // One AUTOMERGE metadata entry is recorded for each pending file, so
                            // the merge instructions carry over into the combined session's
                            // metadata.
                            foreach (MergeSessionInfo info in sp.pendingToMergeFileList)
                            {
                                string sessionValue = MergeSessionInfo.ToMetadataStringExpression(info);
                                SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.AUTOMERGE), sessionValue);
                                Session.metadataEntries.Add(metadataEntry);
                            }
                            // Activation settings are stored for the post-loop step and also
                            // written out as ACTIVE_TSI_MERGE metadata.
                            foreach (TSIActiveMergeEntry tsiActiveInfo in sp.tsiActiveAfterMerge)
                            {
                                Session.tsiActiveEntryAfterMerge.Add(tsiActiveInfo);
                                string sessionValue = TSIActiveMergeEntry.ToMetadataStringExpression(tsiActiveInfo);
                                SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.ACTIVE_TSI_MERGE), sessionValue);
                                Session.metadataEntries.Add(metadataEntry);
                            }
                            // The expanded entry itself is not loaded in this method; only its
                            // pending files and metadata are.
                            continue;
                        }
                        //look for any metadata in metadata section and save to session
                        else
                        {
                            // A file with no pending merges is loaded normally below, after its
                            // options and its own AUTOMERGE record are kept.
                            foreach (OptionParameterEntry option in sp.optionEntries)
                            {
                                Session.optionEntries.Add(option);
                            }
                            string sessionValue;

                            // The record describes this entry, so the merged session lists every
                            // plain file that was merged into it.
                            sessionValue = MergeSessionInfo.ToMetadataStringExpression(sessionFiles[i]);
                            SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.AUTOMERGE), sessionValue);
                            Session.metadataEntries.Add(metadataEntry);
                            foreach (TSIActiveMergeEntry tsiActiveInfo in sp.tsiActiveAfterMerge)
                            {
                                Session.tsiActiveEntryAfterMerge.Add(tsiActiveInfo);
                                sessionValue = TSIActiveMergeEntry.ToMetadataStringExpression(tsiActiveInfo);
                                metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.ACTIVE_TSI_MERGE), sessionValue);
                                Session.metadataEntries.Add(metadataEntry);
                            }
                        }
                    }
                }

                // The fifth argument is false only for the first entry when the form was empty and
                // that entry is not a support file; e.g. with an empty form and [A, B], A gets
                // false and B gets true.
                if (session.LoadSession(fileName, sessionFiles[i].ReadOnly,
                    sessionFiles[i].IsSupportFile, sessionFiles[i].IsLibraryFile,
                    ((i == 0 && originalFormEmpty == true) ? false : true) || sessionFiles[i].IsSupportFile, Utils.__LINE__()))
                {
                    // The progress form is finished only after the last entry, and Count here
                    // includes any inserted entries.
                    if (i == sessionFiles.Count - 1)
                    {
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.POPULATING);
                            mainFormControl.sessionLoadForm.SetProgress(100);
                        }
                        mainFormControl.UpdateUIAfterSessionLoad();
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                        }
                    }
                }
                else
                {
                    // On failure the remaining entries are not loaded, but the TSI activation,
                    // validation and reset steps after the loop still run.
                    mainFormControl.UpdateUIAfterSessionLoad();
                    MessageBox.Show("Session was not successful in loading completely.  Some errors were found.",
                        "Load Session", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                }
            }

            // Settings collected from every expanded file are applied only after all loads, so
            // systems defined by later files can be found by name.
            if (Session.tsiActiveEntryAfterMerge.Count > 0)
            {
                foreach (TSIActiveMergeEntry entry in Session.tsiActiveEntryAfterMerge)
                {
                    TSIActiveMergeEntry.TSIActiveStates activeState = TSIActiveMergeEntry.GetActiveSetting(entry.ActiveSetting);
                    if (activeState != TSIActiveMergeEntry.TSIActiveStates.IGNORE)
                    {
                        // A name that matches no loaded system returns null and is skipped without
                        // a message.
                        TSISystem sys = TSISystemList.GetTSISystem(entry.TSIName);
                        if (sys != null)
                        {
                            // Only SET_ACTIVE turns a system on; every other non-IGNORE setting
                            // turns it off.
                            sys.Active = (activeState == TSIActiveMergeEntry.TSIActiveStates.SET_ACTIVE);  // true or false
                        }
                    }
                }
            }

            // Each grid view goes back to its first column page, since loading may have left a
            // later page selected.
            mainFormControl.ResetCurrentColumnPageForGridViews();
            mainFormControl.SetCellContentValidation(true);
            currentMergeMode = MergeType.ASK_USER;       // This reset needs to be done in the event the scenario needs resetting
            // The active session keeps the name and remote TSI it had before the merge, because
            // merged files do not replace it.
            SetActiveSession(Session.Filename, Session.RemoteSessionTSIName);
            // The merged result is marked as modified, so it is treated as differing from the file
            // on disk.
            SetModifiedSession(true);
            // Clears the choices the duplicate dialog remembered during this merge, so the next
            // load asks again.
            duplicateDialog.ResetAllFlags();
            // When configured, the command-line TSI name and IP replace the session's values after
            // all files are in.
            if (Config.ReplaceTSIIP == true)
            {
                SetCurrentSessionTSIIP(cmdLineReplaceTSIName, cmdLineReplaceTSIIP);
            }
            // The three template sets are re-extracted from the definitions folder so they reflect
            // the devices now loaded.
            usedTemplates.ExtractResourceDeviceTemplates(Config.DefinitionsFolder + resourceDevTemplateDefinition);
            usedTemplates.ExtractDeviceIOListTemplates(Config.DefinitionsFolder + resourceIOListTemplateDefinition);
            usedTemplates.ExtractStatusDeviceTemplates(Config.DefinitionsFolder + statusDevTemplateDefinition);
        }


        /// <summary>
        /// Loads sessions named on the command line, following each file's folder as the working
        /// directory and choosing the first writable file as the active session.
        /// </summary>
        public void MergeMultipleSessionsCmdLine(Object sessionList)
        {
            List<MergeSessionInfo> sessionFiles = (List<MergeSessionInfo>)sessionList;
            // True only when the form holds no saved session; this feeds the fifth LoadSession
            // argument when more than one file was named.
            bool originalFormEmpty = (Session.Filename == "<New Unsaved Session>");
            // Stays null until a writable entry loads successfully; after that the active session
            // is not changed again.
            string mostLikelyCfgFilename = null;
            Session session = new Session(mainFormControl);
            session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoadMultiple);
            // Taken before any expansion, so it counts only the files given by the caller, not
            // spliced-in ones.
            int numFilesStarted = sessionFiles.Count;
            mainFormControl.SetCellContentValidation(false);  //don't want validation over and over while column loads
            for (int i = 0; i < sessionFiles.Count; i++)
            {
                RemoveDataSources();
                string fileName = sessionFiles[i].Filename;
                // The folder is the text before the last backslash; a name without one leaves
                // Config.OpenFolder and the working directory unchanged.
                int last_slash = sessionFiles[i].Filename.LastIndexOf('\\');
                if (last_slash >= 0)
                {
                    Config.OpenFolder = sessionFiles[i].Filename.Substring(0, last_slash);
                    // OpenFolder is validated before the existence check that follows uses it.
                    Config.ValidateOpenFolder(Utils.__FUNCTION__("MergeMultipleSessionsCmdLine"), Utils.__LINE__());
                    // If the folder is missing, the install folder becomes the working directory
                    // instead.
                    if (Directory.Exists(Config.OpenFolder))
                    {
                        Directory.SetCurrentDirectory(Config.OpenFolder);
                    }
                    else
                    {
                        Directory.SetCurrentDirectory(Config.InstallFolder);
                    }
                }
                currentMergeMode = sessionFiles[i].MergeType;
                if (sessionFiles[i].IsSupportFile == false)
                {
                    SessionProperties sp = new SessionProperties();
                    if (Session.PeekSessionMetadata(fileName, ref sp) == true)
                    {
                        if (!String.IsNullOrEmpty(sp.name) || !String.IsNullOrEmpty(sp.description) || !String.IsNullOrEmpty(sp.notes) || !String.IsNullOrEmpty(sp.version))
                        {
                            // this is an enhanced connectivity configuration file
                            sessionFiles[i].IsLibraryFile = true;
                        }
                        // Unlike the other two loops, pending names are inserted as listed, with
                        // no path resolution; relative names are left to the working directory in
                        // force when they load.
                        if (sp.pendingToMergeFileList.Count > 0)
                        {
                            //Merge sessions recently added by existing session's instructions
                            int nextIndex = i + 1;
                            foreach (MergeSessionInfo recent in sp.pendingToMergeFileList)
                            {
                                recent.IsSupportFile = true;
                                sessionFiles.Insert(nextIndex, recent);
                                Trace.TraceEvent("Inserted additional session for " + recent.Filename + " " + recent.ReadOnly.ToString() + " at idx " + nextIndex.ToString());
                                ++nextIndex;
                            }
                            // DO NOT ADD THE SAME AUTO MERGE TO THE LP FILE AS ADDITIONAL EXPRESSIONS CAUSES AN INFINITE LOOP
                            if (numFilesStarted == 1)
                            {
                                // Library fields, options, auto-merge and activation records are
                                // saved only when a single file was named, so a one-file start
                                // keeps its metadata and a multi-file start does not.
                                if (!String.IsNullOrEmpty(sp.name))
                                {
                                    SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_NAME), sp.name);
                                    Session.metadataEntries.Add(metadataEntry);
                                }
                                if (!String.IsNullOrEmpty(sp.version))
                                {
                                    SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_VERSION), sp.version);
                                    Session.metadataEntries.Add(metadataEntry);
                                }
                                if (!String.IsNullOrEmpty(sp.description))
                                {
                                    SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_DESCRIPTION), sp.description);
                                    Session.metadataEntries.Add(metadataEntry);
                                }
                                if (!String.IsNullOrEmpty(sp.notes))
                                {
                                    SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_NOTES), sp.notes);
                                    Session.metadataEntries.Add(metadataEntry);
                                }
                                if (!String.IsNullOrEmpty(sp.DAName))
                                {
                                    SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.DA_NAME), sp.DAName);
                                    Session.metadataEntries.Add(metadataEntry);
                                }
                                foreach (OptionParameterEntry option in sp.optionEntries)
                                {
                                    Session.optionEntries.Add(option);
                                }
                                foreach (MergeSessionInfo info in sp.pendingToMergeFileList)
                                {
                                    string sessionValue = MergeSessionInfo.ToMetadataStringExpression(info);
                                    SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.AUTOMERGE), sessionValue);
                                    Session.metadataEntries.Add(metadataEntry);
                                }
                                foreach (TSIActiveMergeEntry tsiActiveInfo in sp.tsiActiveAfterMerge)
                                {
                                    Session.tsiActiveEntryAfterMerge.Add(tsiActiveInfo);
                                    string sessionValue = TSIActiveMergeEntry.ToMetadataStringExpression(tsiActiveInfo);
                                    SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.ACTIVE_TSI_MERGE), sessionValue);
                                    Session.metadataEntries.Add(metadataEntry);
                                }
                            }
                            // ADD CURRENT LP FILE TO END OF LIST TO SAVE METADATA
                            MergeSessionInfo current_lp_file = sessionFiles[i];
                            // The same entry is added again at the end as a support file, so it is
                            // loaded after its pending files without being peeked and expanded a
                            // second time; e.g. [A] with pending [X, Y] becomes [A, X, Y, A].
                            current_lp_file.IsSupportFile = true;
                            sessionFiles.Add(current_lp_file);
                            // The entry is not loaded at this position; its copy at the end of the
                            // list is.
                            continue;
                        }
                    }
                }
                // With a single starting file the fifth argument is always false; with several it
                // follows the same rule as the other merge loop.
                if (session.LoadSession(fileName, sessionFiles[i].ReadOnly, 
                    sessionFiles[i].IsSupportFile, sessionFiles[i].IsLibraryFile,
                    (numFilesStarted > 1)? (((i == 0 && originalFormEmpty == true) ? false : true) || sessionFiles[i].IsSupportFile): false, Utils.__LINE__()))
                {
                    // The first writable entry that loads becomes the active session at once, and
                    // later ones are ignored.
                    if (String.IsNullOrEmpty(mostLikelyCfgFilename) && sessionFiles[i].ReadOnly == false)
                    {
                        mostLikelyCfgFilename = sessionFiles[i].Filename;
                        SetActiveSession(sessionFiles[i].Filename);
                    }
                    if (i == sessionFiles.Count - 1)
                    {
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.POPULATING);
                            mainFormControl.sessionLoadForm.SetProgress(100);
                        }
                        mainFormControl.UpdateUIAfterSessionLoad();
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                        }
                    }
                }
                else
                {
                    mainFormControl.UpdateUIAfterSessionLoad();
                    MessageBox.Show("Session was not successful in loading completely.  Some errors were found.",
                        "Load Session", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // A failed load ends the loop, but the closing steps below still run.
                    break;
                }
            }
            if (Session.tsiActiveEntryAfterMerge.Count > 0)
            {
                foreach (TSIActiveMergeEntry entry in Session.tsiActiveEntryAfterMerge)
                {
                    TSIActiveMergeEntry.TSIActiveStates activeState = TSIActiveMergeEntry.GetActiveSetting(entry.ActiveSetting);
                    if (activeState != TSIActiveMergeEntry.TSIActiveStates.IGNORE)
                    {
                        TSISystem sys = TSISystemList.GetTSISystem(entry.TSIName);
                        if (sys != null)
                        {
                            sys.Active = (activeState == TSIActiveMergeEntry.TSIActiveStates.SET_ACTIVE);  // true or false
                        }
                    }
                }
            }
            mainFormControl.ResetCurrentColumnPageForGridViews();
            mainFormControl.SetCellContentValidation(true);
            // Only a multi-file start counts as a change; a single file matches what is on disk.
            if (numFilesStarted > 1)
            {
                SetModifiedSession(true);
            }
            currentMergeMode = MergeType.ASK_USER;       // This reset needs to be done in the event the scenario needs resetting
            duplicateDialog.ResetAllFlags();
            if (Config.ReplaceTSIIP == true)
            {
                SetCurrentSessionTSIIP(cmdLineReplaceTSIName, cmdLineReplaceTSIIP);
            }
            usedTemplates.ExtractResourceDeviceTemplates(Config.DefinitionsFolder + resourceDevTemplateDefinition);
            usedTemplates.ExtractDeviceIOListTemplates(Config.DefinitionsFolder + resourceIOListTemplateDefinition);
            usedTemplates.ExtractStatusDeviceTemplates(Config.DefinitionsFolder + statusDevTemplateDefinition);
        }

        void InitializeSessionLoad(string folder, string file, string TsiName)
        {
        }
        /// <summary>
        /// Loads a session file from the local folder and then records the remote TSI, IP, path and
        /// file it came from, validates that remote information and refreshes the title bar.
        /// </summary>
        public void InitializeSessionLoad(string folder, string file, string TSIName, string RemoteIP, string RemotePath, string RemoteFile)
        {
            // remote is true, so the core overload sets the active name from the file and TSI,
            // uses the remote MRU naming, and does not clear the remote session afterwards.
            InitializeSessionLoad(folder, file, TSIName, true);
            // modify lines below to set remote session data and refresh title bar
            Session.SetRemoteSessionInfo(this, TSIName, RemoteFile, RemoteIP, RemotePath);
            // Validation runs after SetRemoteSessionInfo, so it sees the values just stored.
            Session.ValidateRemoteSession(Utils.__FUNCTION__(), Utils.__LINE__());
            // The title is rebuilt so it shows the remote session details just set.
            RefreshTitleHeader(this, string.Format("RefreshTitleHeader called from {0} {1} ", Utils.__FUNCTION__(), Utils.__LINE__()));

            Utils.WriteDebugOutput01(string.Format("StartupSessionTSI {0} {1} {2} {3} ", Config.StartupSessionTsiName, Session.RemoteSessionTSIName, Utils.__LINE__(), Utils.__FUNCTION__()));

        }

        /// <summary>
        /// Splits a full path for the core overload; e.g. "C:\s\a.cfg" becomes folder "C:\s\" and
        /// file "a.cfg", which are joined again as folder + file.
        /// </summary>
        private void InitializeSessionLoad(string folderAndFile)
        {
            InitializeSessionLoad(System.IO.Path.GetDirectoryName(folderAndFile) + "\\", System.IO.Path.GetFileName(folderAndFile), "", false);
        }
        /// <summary>
        /// Resets the form, registers the file in the MRU list and loads it through
        /// ThreadedLoadSession, all on the UI thread.
        /// </summary>
        private void InitializeSessionLoad(string folder, string file, string TSIName = "", bool remote = false)
        {
            // Calls from another thread are sent to the UI thread by Invoke, with the same four
            // arguments, and wait there until the load finishes.
            if (this.InvokeRequired == false)
            {
                // The path is built by plain concatenation, so folder must end with a separator.
                FileInfo cfile = new FileInfo(folder + file);
                Utils.ValidateFile(cfile, "", Utils.__FUNCTION__(), Utils.__LINE__());
                // A missing file only reaches Utils.Breakpoint; the load still goes ahead.
                if (!cfile.Exists)
                {
                    Utils.Breakpoint();
                }
                // The current session is disconnected and its data cleared before the new file is
                // read, so nothing from it is merged in.
                DisconnectSession(Utils.__FUNCTION__(), Utils.__LINE__());
                ClearSessionData();
                // Only Redis mode with a remote load names the session after the file and TSI at
                // this point; every other case starts as "<New Unsaved Session>" until the load
                // sets the real name.
                if (!Config._SendCFGToRedis)
                {
                    SetActiveSession("<New Unsaved Session>");
                }
                else
                {
                    if (!remote)
                    {
                        SetActiveSession("<New Unsaved Session>");
                    }
                    else
                    {
                        SetActiveSession(file, TSIName);
                    }
                }
                // Cell validation is turned off here; ThreadedLoadSession turns it back on.
                SetCellContentValidation(false);  //don't want validation over and over while column loads
                // The entry is moved to the top before AddMRUItem is called.
                Config.MoveMRUItemToTop(folder + file);
                if (!remote)
                {
                    Utils.WriteDebugOutput02(string.Format("call AddMRUItem {0} {1} {2} ", folder + file, Utils.__FUNCTION__(), Utils.__LINE__()));
                    Config.AddMRUItem(folder + file);
                    RefreshMRUItemsInMenu();
                }
                else
                {
                    // Remote sessions are listed in the MRU list under the name built from the
                    // remote TSI and file, not under the local path.
                    string remoteSessionFileName = PhysicalSessionFile.SetRemoteFileInfo(Session.RemoteSessionTSIName, Session.RemoteSessionFile);
                    // An empty name shows a warning but is still passed to AddMRUItem.
                    if (remoteSessionFileName.Length == 0)
                    {
                        Utils.Breakpoint();
                        MessageBox.Show("zero-length filename assigned to MRU list (2) ", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    Utils.WriteDebugOutput02(string.Format("call AddMRUItem {0} {1} {2} {3} {4} ", Session.RemoteSessionTSIName, Session.RemoteSessionFile, remoteSessionFileName, Utils.__FUNCTION__(), Utils.__LINE__()));
                    Config.AddMRUItem(remoteSessionFileName);
                    RefreshMRUItemsInMenu();
                }
                RemoveDataSources();

                // The view is cleared to no table before loading, so no grid is bound to tables
                // that are being replaced.
                NavigateToTable(TableType.NONE, null);
                // Despite its name this runs on the current (UI) thread, so the remaining steps
                // wait for the whole load.
                ThreadedLoadSession(folder + file);
                // After a local load any remote session info left from earlier is cleared.
                if (!remote)
                {
                    Utils.WriteDebugOutput01(string.Format("StartupSessionTSI {0} {1} {2} {3} ", Config.StartupSessionTsiName, Session.RemoteSessionTSIName, Utils.__LINE__(), Utils.__FUNCTION__()));
                    TSIRemoteSession.ClearRemoteSession(this);
                }
            }
            else
            {
                this.Invoke(new InitializeSessionLoadDelegate(InitializeSessionLoad), new object[] { folder, file, TSIName, remote });
            }
        }



        /// <summary>
        /// Loads one session file together with every file its metadata asks to merge, then applies
        /// extensions, TSI activation, backup queries, the active session name, Redis subscription
        /// and TSI restart.
        /// </summary>
        private void ThreadedLoadSession(Object fileName)
        {
            // True when the form held no saved session; after the reset in InitializeSessionLoad
            // this is normally the case.
            bool originalFormEmpty = (Session.Filename == "<New Unsaved Session>");
            bool ret = false;
            // Holds the first writable entry queued for loading; it stays "<New Unsaved Session>"
            // if none is reached.
            string mostLikelyCfgFilename = "<New Unsaved Session>";
            PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
            // A null argument does nothing at all, including no validation reset.
            if (fileName != null)
            {
                Trace.TraceEvent("Loading session...");
                Session session = new Session(mainFormControl);
                session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoad);
                // The file-change watcher is created once and reused; each later load only points
                // it at the new Session.
                if (ExtensionFileChangeEvent == null)
                {
                    ExtensionFileChangeEvent = new ExtFileEvent(this, session);
                }
                ExtensionFileChangeEvent.SetSession(session);  //very important step - load session before this!
                mainFormControl.SetCellContentValidation(false);  //don't want validation over and over while column loads
                //to merge sessions, put them into list and call merge instead
                List<MergeSessionInfo> sessionFiles = new List<MergeSessionInfo>();
                // The file is wrapped in a one-entry list so the same expansion loop handles files
                // that name further sessions.
                sessionFiles.Add(new MergeSessionInfo(fileName.ToString(), false
                    , MergeType.ASK_USER));
                // Count is re-read each pass, so spliced-in and re-appended entries are loaded in
                // this run.
                for (int i = 0; i < sessionFiles.Count; i++)
                {
                    RemoveDataSources();
                    string sessionToLoad = sessionFiles[i].Filename;
                    currentMergeMode = sessionFiles[i].MergeType;
                    if (sessionFiles[i].IsSupportFile == false)
                    {
                        SessionProperties sp = new SessionProperties();
                        // Expansion needs both a readable metadata block and at least one pending
                        // file; otherwise the entry loads directly.
                        if (Session.PeekSessionMetadata(sessionToLoad, ref sp) && sp.pendingToMergeFileList.Count > 0)
                        {
                            int idx = i + 1;
                            foreach (MergeSessionInfo sessionInfo in sp.pendingToMergeFileList)
                            {
                                // Support entries are not expanded again, and the relative path is
                                // resolved against the listing file's folder, as in the
                                // merge-as-read-only loop.
                                sessionInfo.IsSupportFile = true;
                                // fix file path if it is relative
                                if (!Path.IsPathRooted(sessionInfo.Filename))
                                {
                                    // save current dir
                                    string curdir = Directory.GetCurrentDirectory();
                                    FileInfo session_file = new FileInfo(sessionToLoad);
                                    // load current dir w/ session file
                                    Directory.SetCurrentDirectory(session_file.DirectoryName);
                                    string full_path = Path.GetFullPath(sessionInfo.Filename);
                                    sessionInfo.Filename = full_path;
                                    // restore current dir
                                    Directory.SetCurrentDirectory(curdir);
                                }

                                // Pending files go in after the current entry in their listed
                                // order, ahead of any later entries.
                                sessionFiles.Insert(idx, sessionInfo);
                                Trace.TraceEvent("Inserted additional session for " + sessionInfo.Filename + " " + sessionInfo.ReadOnly.ToString() + " at idx " + idx.ToString());
                                ++idx;
                            }

                            // Library name, version, description and DA name are kept as session
                            // metadata when present; notes are not recorded in this method.
                            if (!String.IsNullOrEmpty(sp.name))
                            {
                                SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_NAME), sp.name);
                                Session.metadataEntries.Add(metadataEntry);
                            }
                            if (!String.IsNullOrEmpty(sp.version))
                            {
                                SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_VERSION), sp.version);
                                Session.metadataEntries.Add(metadataEntry);
                            }
                            if (!String.IsNullOrEmpty(sp.description))
                            {
                                SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_DESCRIPTION), sp.description);
                                Session.metadataEntries.Add(metadataEntry);
                            }
                            if (!String.IsNullOrEmpty(sp.DAName))
                            {
                                SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.DA_NAME), sp.DAName);
                                Session.metadataEntries.Add(metadataEntry);
                            }
                            foreach (OptionParameterEntry option in sp.optionEntries)
                            {
                                Session.optionEntries.Add(option);
                            }
                            foreach (MergeSessionInfo info in sp.pendingToMergeFileList)
                            {
                                string sessionValue = MergeSessionInfo.ToMetadataStringExpression(info);
                                SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.AUTOMERGE), sessionValue);
                                Session.metadataEntries.Add(metadataEntry);
                            }
                            foreach (TSIActiveMergeEntry tsiActiveInfo in sp.tsiActiveAfterMerge)
                            {
                                Session.tsiActiveEntryAfterMerge.Add(tsiActiveInfo);
                                string sessionValue = TSIActiveMergeEntry.ToMetadataStringExpression(tsiActiveInfo);
                                SessionMetadataEntry metadataEntry = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.ACTIVE_TSI_MERGE), sessionValue);
                                Session.metadataEntries.Add(metadataEntry);
                            }

                            // ADD CURRENT LP FILE TO END OF LIST TO SAVE METADATA
                            MergeSessionInfo current_lp_file = sessionFiles[i];
                            // The expanded file is re-added at the end as a support file, so it
                            // loads after its pending files and is not expanded again; e.g. [A]
                            // with [X, Y] becomes [A, X, Y, A].
                            current_lp_file.IsSupportFile = true;
                            sessionFiles.Add(current_lp_file);
                            continue;
                        }
                    }
                    PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                    // The first writable entry that reaches LoadSession becomes the active session
                    // name, even if its load later fails.
                    if (sessionFiles[i].ReadOnly == false && mostLikelyCfgFilename == "<New Unsaved Session>")
                    {
                        mostLikelyCfgFilename = sessionFiles[i].Filename;
                    }
                    Utils.WriteDebugOutput16(string.Format("Call LoadSession i={0} Empty={1} SupportFile={2} LibFile={3},{4} ",
                        i.ToString(), originalFormEmpty.ToString(), sessionFiles[i].IsSupportFile, sessionFiles[i].IsLibraryFile,
                        ((i == 0 && originalFormEmpty == true) ? false : true) || sessionFiles[i].IsSupportFile), true);
                    // Here the library flag is always passed as false, whatever IsLibraryFile
                    // holds; the fifth argument follows the same first-entry rule as the merge
                    // methods.
                    ret = session.LoadSession(sessionToLoad, sessionFiles[i].ReadOnly, sessionFiles[i].IsSupportFile,
                        false, ((i == 0 && originalFormEmpty == true) ? false : true) || sessionFiles[i].IsSupportFile, Utils.__LINE__());
                    PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                    // ret keeps only the latest result, so after the loop it tells whether the
                    // last attempted load succeeded.
                    if (ret == true)
                    {
                        // The progress form is completed and closed only after the final entry of
                        // the expanded list.
                        if (i == sessionFiles.Count - 1)
                        {
                            if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                            {
                                mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.POPULATING);
                                mainFormControl.sessionLoadForm.SetProgress(100);
                            }
                            PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                            mainFormControl.UpdateUIAfterSessionLoad();
                            PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                            if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                            {
                                mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                            }
                        }
                    }
                    else
                    {
                        // A failed load stops the loop; the check after the port map then exits
                        // early.
                        mainFormControl.UpdateUIAfterSessionLoad();
                        MessageBox.Show("Session was not successful in loading completely.  Some errors were found.",
                            "Load Session", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    }
                }

                // build the merged port id map
                PortDeviceList.BuildPortIdMap();
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                if (!ret)
                {
                    // On failure the port map is still rebuilt, but the extension, activation,
                    // backup, Redis and restart steps are skipped. Cell validation, merge mode and
                    // duplicate flags are restored.
                    mainFormControl.SetCellContentValidation(true);
                    currentMergeMode = MergeType.ASK_USER;
                    duplicateDialog.ResetAllFlags();
                    return;
                }
                // Extensions are loaded for the originally requested file with a new Session
                // object, not the one used for the merge loop.
                Session.LoadExtension(this, new Session(mainFormControl), fileName.ToString(), tscTables);
                // Activation settings collected from every expanded file are applied after
                // extensions load, by TSI name; IGNORE and unknown names are skipped.
                if (Session.tsiActiveEntryAfterMerge.Count > 0)
                {
                    foreach (TSIActiveMergeEntry entry in Session.tsiActiveEntryAfterMerge)
                    {
                        TSIActiveMergeEntry.TSIActiveStates activeState = TSIActiveMergeEntry.GetActiveSetting(entry.ActiveSetting);
                        if (activeState != TSIActiveMergeEntry.TSIActiveStates.IGNORE)
                        {
                            TSISystem sys = TSISystemList.GetTSISystem(entry.TSIName);
                            if (sys != null)
                            {
                                // Only SET_ACTIVE makes the system active; any other non-IGNORE
                                // setting makes it inactive.
                                sys.Active = (activeState == TSIActiveMergeEntry.TSIActiveStates.SET_ACTIVE);  // true or false
                            }
                        }
                    }
                }
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                // Every loaded system with Backup set runs its backup query once the session is in
                // place.
                foreach (TSISystem system in TSISystemList.tsiSystemList)
                {
                    if (system.Backup == true)
                    {
                        system.RunBackupQuery();
                    }
                }
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                // Grids return to their first column page before validation is turned back on.
                mainFormControl.ResetCurrentColumnPageForGridViews();
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                mainFormControl.SetCellContentValidation(true);
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                // Outside Redis mode, and in Redis mode with no remote TSI, the session is named
                // by the chosen full path.
                if (!Config._SendCFGToRedis)
                {
                    SetActiveSession(mostLikelyCfgFilename);
                }
                else
                {
                    if (Session.RemoteSessionTSIName.Length == 0)
                    {
                        SetActiveSession(mostLikelyCfgFilename);
                    }
                    else
                    {
                        // For a remote session only the file name part is kept and paired with the
                        // remote TSI name.
                        SetActiveSession(Path.GetFileName(mostLikelyCfgFilename), Session.RemoteSessionTSIName);
                    }
                }
                
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                // A fresh load matches its file, so the session starts unmodified.
                SetModifiedSession(false);
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());

                duplicateDialog.ResetAllFlags();
                currentMergeMode = MergeType.ASK_USER;       // This reset needs to be done in the event the scenario needs resetting
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                if (Config.ReplaceTSIIP == true)
                {
                    SetCurrentSessionTSIIP(cmdLineReplaceTSIName, cmdLineReplaceTSIIP);
                }
                usedTemplates.ExtractResourceDeviceTemplates(Config.DefinitionsFolder + resourceDevTemplateDefinition);
                usedTemplates.ExtractDeviceIOListTemplates(Config.DefinitionsFolder + resourceIOListTemplateDefinition);
                usedTemplates.ExtractStatusDeviceTemplates(Config.DefinitionsFolder + statusDevTemplateDefinition);
                Trace.WriteLine2("PrintGridViewRowCount " + sourceGridView.RowCount.ToString() + " " + Utils.__FUNCTION__() + Utils.__LINE__());
                // The watcher subscribes to Redis only after the session is fully loaded and
                // named.
                ExtensionFileChangeEvent.SubscribeToRedis(this);

                Utils.WriteDebugOutput17(string.Format("{0} {1} calling UpdateSessionRedisStatus ", Utils.__FUNCTION__(), Utils.__LINE__()), true);

                // The Redis status is refreshed after the subscription, so it reflects the new
                // session.
                UpdateSessionRedisStatus(this);

                // Downloaded TSIs are restarted as the last step of a successful load.
                frmTSIOpen.frmTSIRestartDownloadedTsi(this);
            }
        }


        /// <summary>
        /// Runs when a Session load ends; a COMPLETE status does nothing, any other status closes
        /// the progress form if it is open.
        /// </summary>
        private static void session_FinishedLoad(object sender, SessionEventArgs e)
        {
            //Read completed unsuccessfully
            if (e.Status != ReadStatus.COMPLETE)
            {
                if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                {
                    mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                }
                // Only FAILED shows the exception; other incomplete statuses close the form
                // without a message.
                if (e.Status == ReadStatus.FAILED)
                {
                    mainFormControl.DisplayExceptionError(e.Exception);
                }
            }
        }

        /// <summary>
        /// Attached by the two merge methods; its handling of each status is the same as
        /// session_FinishedLoad.
        /// </summary>
        private static void session_FinishedLoadMultiple(object sender, SessionEventArgs e)
        {
            //Read completed unsuccessfully
            if (e.Status != ReadStatus.COMPLETE)
            {
                if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                {
                    mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                }
                if (e.Status == ReadStatus.FAILED)
                {
                    mainFormControl.DisplayExceptionError(e.Exception);
                }
            }
        }

        /// <summary>
        /// Shows every column again in each grid view by clearing its hidden pages and re-showing
        /// the columns the namer lists as visible; off the UI thread it reruns itself there through
        /// Invoke.
        /// </summary>
        public void ClearColumnPagesForAllGridViews()
        {
            if (this.InvokeRequired == false)
            {
                // One namer is shared by all views, and each view's column list is taken after
                // that view's hidden pages are cleared.
                DynamicGridViewColumnNames hdrNamer = new DynamicGridViewColumnNames();
                foreach (var view in gridViewList)
                {
                    view.ClearHiddenPages();
                    var list = hdrNamer.GetVisibleColumns(view);
                    foreach (DataGridViewColumn dgc in list)
                    {
                        view.ShowColumns(dgc);
                    }
                }
            }
            else
            {
                this.Invoke(new MethodInvoker(ClearColumnPagesForAllGridViews));
            }
        }

        /// <summary>
        /// Selects column page 0 in every grid view, running itself on the UI thread through Invoke
        /// when needed.
        /// </summary>
        public void ResetCurrentColumnPageForGridViews()
        {
            if (this.InvokeRequired == false)
            {
                try
                {
                    // An exception from any view is traced and ends the loop, so views after it
                    // keep their current page.
                    foreach (var view in gridViewList)
                    {
                        // Null entries in gridViewList are skipped.
                        if (view != null)
                            view.SelectPage(0);
                    }
                }
                catch (Exception exc)
                {
                    Trace.WriteException(exc);
                }
            }
            else
            {
                this.Invoke(new MethodInvoker(this.ResetCurrentColumnPageForGridViews));
            }
        }
    }
}
