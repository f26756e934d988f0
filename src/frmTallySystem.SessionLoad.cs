using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.PerformanceData;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows.Forms;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        public void MergeMultipleSessionsCmdLine(object sessionList)
        {
            
            // The parameter is typed object so the method can run as a thread start routine. It
            // must be a List<MergeSessionInfo>, or the cast throws InvalidCastException. The list
            // is changed in place as automerge entries are expanded.
            List<MergeSessionInfo> sessionFiles = (List<MergeSessionInfo>)sessionList;

            
            // Captured before anything is loaded. It records whether the first file goes into an
            // empty session (load) or into existing data (merge).
            bool bSessionIsEmpty = Session.Filename == "<New Unsaved Session>";
            string sDefaultSessionToLoad = null;

            
            Session session = new Session(mainFormControl);

            // Subscribe to event for finished load, in the single-file case the event function will close the FormSessionLoad progress form.
            session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoadMultiple);

            // The original count is kept apart from sessionFiles.Count, which grows as automerge
            // entries are inserted. Single-file handling below depends on this count, not on how
            // many files end up being loaded.
            int sessionFileCount = sessionFiles.Count;

            //  Disable cell constraint validation so that we can preload some grids without constraints on cross page cell entries.
            mainFormControl.SetCellContentValidation(false);
      

            // For multiple sessions - sequentially open each session in the list.
            for (int ix = 0; ix < sessionFiles.Count; ix++)
            {
                // Grids are detached from their lists before each file loads into them.
                RemoveDataSources();
                string sSessionFileToOpen = sessionFiles[ix].Filename;

                // Change current directory to directory containing file being opened.
                int iPosLastSlash = sessionFiles[ix].Filename.LastIndexOf('\\');
                // Applies only to names containing a backslash. A bare file name keeps the current
                // directory as it is.
                if (iPosLastSlash >= 0)
                {
                    Config.OpenFolder = sessionFiles[ix].Filename.Substring(0, iPosLastSlash);
                    Config.ValidateOpenFolder(Utils.__FUNCTION__("MergeMultipleSessionsCmdLine"), Utils.__LINE__());
                    if (Directory.Exists(Config.OpenFolder))
                        Directory.SetCurrentDirectory(Config.OpenFolder);
                    else
                        Directory.SetCurrentDirectory(Config.InstallFolder);
                }

                // Each entry carries its own merge mode, which stays in effect while that file is
                // loaded.
                currentMergeMode = sessionFiles[ix].MergeType;

                // If the session file specified is an autmerge placeholder (StartMerge.pd), then parse out the session files to
                //  insert into the list of files being merged.
                if (!sessionFiles[ix].IsSupportFile)
                {
                    // Check if the specfied file has an automerge option which is in effect.
                    SessionProperties props = new SessionProperties();
                    // A false return, or a file with no automerge list, falls through and loads
                    // the file itself.
                    if (Session.PeekSessionMetadata(sSessionFileToOpen, ref props))
                    {
                        // If any metadata properties exist, then this is a "Library" file.
                        if (!String.IsNullOrEmpty(props.name) || !String.IsNullOrEmpty(props.description) || !String.IsNullOrEmpty(props.notes) || !String.IsNullOrEmpty(props.version))
                        {
                            // Any one non-empty library property is enough to treat the file as a
                            // library file.
                            sessionFiles[ix].IsLibraryFile = true;  //mark the session name to not come from the file.
                        }

                        // Check if there are any additional sessions to merge.
                        if (props.pendingToMergeFileList.Count > 0)
                        {
                            // Entries go in right after the placeholder, in listed order. For a
                            // placeholder at ix 0 with files A and B, the list becomes
                            // [placeholder, A, B, ...].
                            int insertIdx = ix + 1;

                            // Split any auto-merge into several sessions at a time...
                            foreach (MergeSessionInfo automerge in props.pendingToMergeFileList)
                            {
                                // Mark all merge files as "supporting" files.
                                automerge.IsSupportFile = true;
                                // The same MergeSessionInfo objects come from props, so the
                                // IsSupportFile flag set above travels with them.
                                sessionFiles.Insert(insertIdx, automerge);
                                Trace.TraceEvent("Inserted additional session for " + automerge.Filename + " " + automerge.ReadOnly.ToString() + " at idx " + insertIdx.ToString());
                                insertIdx++;
                            }

                            // If this is a single session load, then persist the pending auto-merge session so that:
                            // 1. Any changes and the updated value of activeafter in the merge dataset can be re-persisted on a 
                            //     future save, if needed.
                            // 2. The current list of autmerges can be displayed in the Metadata DevToolbox window.
                            if (sessionFileCount == 1)
                            {
                                // Capture any metadata properties that exist.
                                if (!String.IsNullOrEmpty(props.name))
                                {
                                    Session.metadataEntries.Add(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_NAME), props.name));
                                }
                                if (!String.IsNullOrEmpty(props.version))
                                {
                                    Session.metadataEntries.Add(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_VERSION), props.version));
                                }
                                if (!String.IsNullOrEmpty(props.description))
                                {
                                    Session.metadataEntries.Add(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_DESCRIPTION), props.description));
                                }
                                if (!String.IsNullOrEmpty(props.notes))
                                {
                                    Session.metadataEntries.Add(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_NOTES), props.notes));
                                }
                                if (!String.IsNullOrEmpty(props.DAName))
                                {
                                    Session.metadataEntries.Add(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.DA_NAME), props.DAName));
                                }

                                // Add startup commands if any.
                                foreach (OptionParameterEntry oEntry in props.optionEntries)
                                {
                                    // Option entries are appended to what Session already holds. A
                                    // repeated load adds them again.
                                    Session.optionEntries.Add(oEntry);
                                }

                                // Capture the automerge session list.
                                foreach (MergeSessionInfo autoMergeSessionNew in props.pendingToMergeFileList)
                                {
                                    SessionMetadataEntry newMetadata = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.AUTOMERGE), MergeSessionInfo.ToMetadataStringExpression(autoMergeSessionNew));
                                    Session.metadataEntries.Add(newMetadata);
                                }

                                // Capture the active source merge option list.
                                foreach (TSIActiveMergeEntry a in props.tsiActiveAfterMerge)
                                {
                                    // These entries are applied after the loop, once every merged
                                    // file has been loaded.
                                    Session.tsiActiveEntryAfterMerge.Add(a);

                                    // Capture final active state in metadata table.
                                    SessionMetadataEntry newMetadata = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.ACTIVE_TSI_MERGE), TSIActiveMergeEntry.ToMetadataStringExpression(a));
                                    Session.metadataEntries.Add(newMetadata);

                                }

                            } // If the current file is the original placeholder, then move it to the end of the file list so that it saved back out when the master session is saved.
                            // The placeholder object is appended again as a support file and
                            // skipped for now. Example: [P] becomes [P, A, B, P]. P is loaded
                            // last, and the IsSupportFile check keeps it from expanding again.
                            MergeSessionInfo originalEntry = sessionFiles[ix];
                            originalEntry.IsSupportFile = true;
                            sessionFiles.Add(originalEntry);
                            continue;
                        }
                    }
                }


                // The fifth argument selects merge rather than plain load. It is true only when
                // more than one file was given and either the entry is a support file or it is not
                // the first file going into an empty session. Example with two files into an empty
                // session: ix 0 gives false, ix 1 gives true. With one original file it is always
                // false, even for inserted support files.
                if (session.LoadSession(sSessionFileToOpen, sessionFiles[ix].ReadOnly, (sessionFiles[ix].IsSupportFile == true) ? true : false, sessionFiles[ix].IsLibraryFile, (sessionFileCount > 1 && (!((ix == 0) && bSessionIsEmpty) || sessionFiles[ix].IsSupportFile == true)) ? true : false, Utils.__LINE__()))
                {
                    //Only first session sets the default session for after merging.
                    if (String.IsNullOrEmpty(sDefaultSessionToLoad) && sessionFiles[ix].ReadOnly == false)
                    {
                        sDefaultSessionToLoad = sessionFiles[ix].Filename;
                        SetActiveSession(sessionFiles[ix].Filename, "");
                    }

                    // "Last" is measured against the current, expanded list, so the UI refresh
                    // waits for the final appended entry.
                    if (ix == (sessionFiles.Count - 1))  // Wait until the last file is finished loading...
                    {
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.POPULATING);
                            mainFormControl.sessionLoadForm.SetProgress(100);
                        }


                        // The UI refresh runs before the progress form closes, so progress stays
                        // visible while the grids fill.
                        mainFormControl.UpdateUIAfterSessionLoad();


                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                        }

                    }
                }
                else // Loading session handled internally.
                {
                    mainFormControl.UpdateUIAfterSessionLoad();
                    MessageBox.Show("Session was not successful in loading completely.  Some errors were found.", "Load Session", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Files after a failed one are not loaded. The steps after the loop still run
                    // on whatever data loaded.
                    break;
                }
            }

            // Set the active state of each source based on the user selected option after autmerge.
            if (Session.tsiActiveEntryAfterMerge.Count > 0)
            {
                // Runs only after all files are merged, so the active state given here overrides
                // whatever the merged files set.
                foreach (TSIActiveMergeEntry item in Session.tsiActiveEntryAfterMerge)
                {

                    TSIActiveMergeEntry.TSIActiveStates active = TSIActiveMergeEntry.GetActiveSetting(item.ActiveSetting);

                    // IGNORE leaves the loaded Active value as it is. Names with no matching TSI
                    // are skipped without notice.
                    if (active != TSIActiveMergeEntry.TSIActiveStates.IGNORE)
                    {
                        TSISystem tsi = TSISystemList.GetTSISystem(item.TSIName);
                        if (tsi != null)
                        {
                            if (active == TSIActiveMergeEntry.TSIActiveStates.SET_ACTIVE)
                            {
                                tsi.Active = true;
                            }
                            else
                            {
                                tsi.Active = false;
                            }

                        }
                    }
                }

            }


            //Re-enable cell constraint validation so that we can preload some grids without constraints on cross page cell entries.
            mainFormControl.ResetCurrentColumnPageForGridViews();
            mainFormControl.SetCellContentValidation(true);
            // Only a true merge of several files is marked modified. A single load keeps its
            // unmodified state.
            if (sessionFileCount > 1)
            {
                // Mark session data as modified so thatant time a session 
                // is opened/merged, it always recevies a new file name.
                SetModifiedSession(true);
            }


            // Resets to asking the user, so later interactive merges do not inherit a command-line
            // merge mode.
            currentMergeMode = MergeType.ASK_USER;
            duplicateDialog.ResetAllFlags();

            // If command line argument for ip replace was used, then replace all matching TSI IP address entries in loaded session data 
            // for the supplied tsi name.
            if (Config.ReplaceTSIIP == true)
            {

                // Runs after all merging so the replacement covers entries that came from every
                // file.
                SetCurrentSessionTSIIP(cmdLineReplaceTSIName, cmdLineReplaceTSIIP);
              
            }


         
            // Templates are extracted from the data now present in the session.
            usedTemplates.ExtractResourceDeviceTemplates(Config.DefinitionsFolder + resourceDevTemplateDefinition);
            usedTemplates.ExtractDeviceIOListTemplates(Config.DefinitionsFolder +  resourceIOListTemplateDefinition);
            usedTemplates.ExtractStatusDeviceTemplates(Config.DefinitionsFolder + statusDevTemplateDefinition);
           
            Utils.WriteDebugOutput15("Calling SubscribeToRedis: " + Utils.__FUNCTION__("MergeMultipleSessionsCmdLine") + " " + Utils.__LINE__() + " ", 4);
            // The event object is created once and kept. Later loads only rebind it to the newest
            // Session through SetSession.
            if (ExtensionFileChangeEvent == null)
            {
                ExtensionFileChangeEvent = new ExtFileEvent(this, session);
            }
            ExtensionFileChangeEvent.SetSession(session);
            // Subscribing comes last, so live change events arrive only after the merged data is
            // in place.
            ExtensionFileChangeEvent.SubscribeToRedis(this);
            UpdateSessionRedisStatus(this);
        }



        private void InitializeSessionLoad(string folder, string file, string TsiName) 
        {
        }


        /// <summary>
        /// Loads as a remote session. The four-argument call resolves to the
        /// folder/file/TSIName/remote overload with remote set to true. Remote details are recorded
        /// before the load call starts.
        /// </summary>
        public void InitializeSessionLoad(string folder, string file, string TSIName, string RemoteIP, string RemotePath, string RemoteFile)
        {
            Session.SetRemoteSessionInfo(this, TSIName, RemoteFile, RemoteIP, RemotePath);
            InitializeSessionLoad(folder, file, TSIName, true);
            Session.ValidateRemoteSession(Utils.__FUNCTION__("InitializeSessionLoad"), Utils.__LINE__());
            RefreshTitleHeader(this, "RefreshTitleHeader called from " + Utils.__FUNCTION__("InitializeSessionLoad") + " " + Utils.__LINE__() + " ");
            Utils.WriteDebugOutput01("StartupSessionTSI " + Config.StartupSessionTsiName + " " + Session.RemoteSessionTSIName + " " + Utils.__LINE__() + " " + Utils.__FUNCTION__("InitializeSessionLoad") + " ");
        }

        private void InitializeSessionLoad(String folderAndFile)
        {
            // The trailing backslash is needed because folder and file are joined by plain
            // concatenation below. Example: "C:\Shows\a.pd" becomes "C:\Shows\" + "a.pd".
            InitializeSessionLoad(Path.GetDirectoryName(folderAndFile) + "\\", Path.GetFileName(folderAndFile), "", false);
        }

        /// <summary>
        /// Must run on the UI thread. Off that thread it re-invokes itself synchronously through
        /// Invoke.
        /// </summary>
        private void InitializeSessionLoad(string folder, string file, string TSIName = "",  bool remote = false)
        {

            if (!InvokeRequired)
            {
                FileInfo fileInf = new FileInfo(folder + file);
                Utils.ValidateFile(fileInf, "", Utils.__FUNCTION__("InitializeSessionLoad"), Utils.__LINE__());
                // A missing file only triggers the debug breakpoint hook. Loading still goes
                // ahead.
                if (!fileInf.Exists)
                    Utils.Breakpoint();
                
                // The current session is disconnected and its data cleared before any new data
                // loads.
                DisconnectSession(Utils.__FUNCTION__("InitializeSessionLoad"), Utils.__LINE__());
                ClearSessionData();


                // A real file name becomes the active session only when sending config to Redis
                // and loading remotely. Every other case starts as "<New Unsaved Session>", and
                // ThreadedLoadSession sets the real name later.
                if (!Config._SendCFGToRedis)
                {
                    SetActiveSession("<New Unsaved Session>");
                }
                else if (!remote)
                {
                    SetActiveSession("<New Unsaved Session>");
                }
                else
                {
                    SetActiveSession(file, TSIName);
                }

                // Validation is turned off before loading. ThreadedLoadSession turns it back on at
                // the end.
                SetCellContentValidation(false);
                // The move runs before the add, so an entry already in the list is promoted before
                // AddMRUItem sees it.
                Config.MoveMRUItemToTop(folder + file);
                if (!remote)
                {
                    Utils.WriteDebugOutput02("call AddMRUItem " + folder + file + " " + Utils.__FUNCTION__("InitializeSessionLoad") + " " + Utils.__LINE__() + " ");
                    Config.AddMRUItem(folder + file);
                    RefreshMRUItemsInMenu();
                }
                else
                {
                    // Remote sessions are stored in the MRU list as a path built from the TSI name
                    // and remote file, not the local path.
                    string path = PhysicalSessionFile.SetRemoteFileInfo(Session.RemoteSessionTSIName, Session.RemoteSessionFile);
                    // An empty path raises the breakpoint hook and a notice, but it is still added
                    // to the MRU list.
                    if ( path.Length == 0 )
                    {
                        Utils.Breakpoint();
                        MessageBox.Show("zero-length filename assigned to MRU list (2) ", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    Utils.WriteDebugOutput02("call AddMRUItem " + Session.RemoteSessionTSIName + " " + Session.RemoteSessionFile + " " + path  + " " + Utils.__FUNCTION__("InitializeSessionLoad") + " " + Utils.__LINE__() + " ");
                    Config.AddMRUItem(path);  // TSI NAme AND Session Path
                    RefreshMRUItemsInMenu();
                }
                RemoveDataSources();
                NavigateToTable(TableType.NONE);
                // The load runs synchronously on the UI thread here, not on a worker thread.
                ThreadedLoadSession(folder + file);

                // If we aren't accessing the TSI by remote session we need to clear the remote connection settings otherwise we keep the remote
                // settings and allow the session to be subbed to remote files, if there are multiple remote sessions we'll keep the current behavior and pass the setting on to the opened session independent of what we say in the subsequent load for new sessions.
                if (!remote)
                {

                    Utils.WriteDebugOutput01("StartupSessionTSI " + Config.StartupSessionTsiName + " " + Session.RemoteSessionTSIName + " " + Utils.__LINE__() + " " + Utils.__FUNCTION__("InitializeSessionLoad") + " ");
                    // Only local loads drop the remote connection. Remote loads keep it so the
                    // session stays tied to remote files.
                    TSIRemoteSession.ClearRemoteSession(this);
                }


            }
            else
            {
                Invoke(new InitializeSessionLoadDelegate(this.InitializeSessionLoad), folder, file, TSIName, remote);
            }
        }

        /// <summary>
        /// The parameter is object so it fits a thread start signature. ToString() is used as the
        /// path, and null skips everything.
        /// </summary>
        private void ThreadedLoadSession(object fileName)
        {
            // Captured before the load, because loading changes Session.Filename.
            bool bStartSessionIsEmpty = Session.Filename == "<New Unsaved Session>";
            bool blnSuccess = false;

            // The placeholder name doubles as a "no writable file yet" marker. It stays the active
            // name if every loaded file is read-only.
            string sDefaultSessionToLoad = "<New Unsaved Session>";


            PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());
            if (fileName != null)
            {
                Trace.TraceEvent("Loading session...");


                Session session = new Session(mainFormControl);
                // Subscribe to event for finished load, in the single-file case the event function will close the FormSessionLoad progress form.
                session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoad);
                // The event object is created once and kept. Later loads only rebind it to the
                // newest Session.
                if (ExtensionFileChangeEvent == null)
                {
                    ExtensionFileChangeEvent = new ExtFileEvent(this, session);
                }
                ExtensionFileChangeEvent.SetSession(session);

                //  Disable cell constraint validation so that we can preload some grids without constraints on cross page cell entries.
                mainFormControl.SetCellContentValidation(false);



                List<MergeSessionInfo> sessionFiles = new List<MergeSessionInfo>();
                // Starts as a one-entry list that is writable and asks the user on merge.
                // Automerge expansion below may grow it.
                sessionFiles.Add(new MergeSessionInfo(fileName.ToString(), false, MergeType.ASK_USER));

                sessionLoadForm = new frmSessionLoadProgress();
                // Centres the progress form over the main form using integer division.
                sessionLoadForm.Top = (mainFormControl.Height - sessionLoadForm.Height) / 2;
                sessionLoadForm.Left = (mainFormControl.Width - sessionLoadForm.Width) / 2;

                sessionLoadForm.Show();
                sessionLoadForm.BringToFront();
                sessionLoadForm.Refresh();



                // For multiple sessions - sequentially open each session in the list.
                for (int ix = 0; ix < sessionFiles.Count; ix++)
                {
                    RemoveDataSources();

                    string sFileToLoad = sessionFiles[ix].Filename;
                    currentMergeMode = sessionFiles[ix].MergeType;

                    // If the session file specified is an autmerge placeholder (StartMerge.pd), then parse out the session files to
                    //  insert into the list of files being merged.
                    if (!sessionFiles[ix].IsSupportFile)
                    {
                        // Check if the specfied file has an automerge option which is in effect.
                        SessionProperties props = new SessionProperties();
                        // Unlike the command-line path, a file with metadata but no automerge list
                        // is not marked as a library file here.
                        if (Session.PeekSessionMetadata(sFileToLoad, ref props) && (props.pendingToMergeFileList.Count > 0))
                        {
                            int insertIdx = ix + 1;

                            // Split any auto-merge into several sessions at a time...
                            foreach (MergeSessionInfo automerge in props.pendingToMergeFileList)
                            {
                                // Mark all merge files as "supporting" files.
                                automerge.IsSupportFile = true;


                                // Check for a single file name that's not a full path and assume it's relative to the autmerge file so that
                                // we can expand the automerge to include full paths and continue.
                                if (!System.IO.Path.IsPathRooted(automerge.Filename))
                                {
                                    string cwd = System.IO.Directory.GetCurrentDirectory();
                                    System.IO.FileInfo fi = new FileInfo(sFileToLoad);
                                    // Path.GetFullPath resolves against the current directory, so
                                    // the directory is switched briefly and the saved one restored
                                    // afterwards.
                                    System.IO.Directory.SetCurrentDirectory(fi.DirectoryName);
                                    string expanded = Path.GetFullPath(automerge.Filename);
                                    automerge.Filename = expanded;
                                    System.IO.Directory.SetCurrentDirectory(cwd);
                                }


                                sessionFiles.Insert(insertIdx, automerge);
                                Trace.TraceEvent("Inserted additional session for " + automerge.Filename + " " + automerge.ReadOnly.ToString() + " at idx " + insertIdx.ToString());
                                insertIdx++;
                            }

                            // Persist the pending auto-merge session so that:
                            // 1. Any changes and the updated value of activeafter in the merge dataset can be re-persisted on a 
                            //     future save, if needed.
                            // 2. The current list of autmerges can be displayed in the Metadata DevToolbox window.

                            // Capture any metadata properties that exist.
                            if (!String.IsNullOrEmpty(props.name))
                            {
                                // There is no single-file check here. The metadata is always
                                // persisted, because this path always begins from one file.
                                Session.metadataEntries.Add(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_NAME), props.name));
                            }
                            if (!String.IsNullOrEmpty(props.version))
                            {
                                Session.metadataEntries.Add(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_VERSION), props.version));
                            }
                            if (!String.IsNullOrEmpty(props.description))
                            {
                                Session.metadataEntries.Add(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_DESCRIPTION), props.description));
                            }
                            if (!String.IsNullOrEmpty(props.notes))
                            {
                                Session.metadataEntries.Add(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.LIB_NOTES), props.notes));
                            }

                            if (!String.IsNullOrEmpty(props.DAName))
                            {
                                Session.metadataEntries.Add(new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.DA_NAME), props.DAName));
                            }
                          

                            foreach (OptionParameterEntry oEntry in props.optionEntries)
                            {
                                Session.optionEntries.Add(oEntry);
                            }

                            // Capture the automerge session list.
                            foreach (MergeSessionInfo autoMergeSessionNew in props.pendingToMergeFileList)
                            {
                                SessionMetadataEntry newMetadata = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.AUTOMERGE), MergeSessionInfo.ToMetadataStringExpression(autoMergeSessionNew));
                                Session.metadataEntries.Add(newMetadata);
                            }

                            // Capture the active source merge option list.
                            foreach (TSIActiveMergeEntry a in props.tsiActiveAfterMerge)
                            {
                                Session.tsiActiveEntryAfterMerge.Add(a);

                                // Capture final active state in metadata table.
                                SessionMetadataEntry newMetadata = new SessionMetadataEntry(Session.GetPropertyName(Session.SessionPropertyType.ACTIVE_TSI_MERGE), TSIActiveMergeEntry.ToMetadataStringExpression(a));
                                Session.metadataEntries.Add(newMetadata);

                            }

                            // If the current file is the original placeholder, then move it to the end of the file list so that it saved back out when the master session is saved.
                            MergeSessionInfo originalEntry = sessionFiles[ix];
                            originalEntry.IsSupportFile = true;
                            sessionFiles.Add(originalEntry);
                            continue;
                        }
                    }



                    PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());

                    // The first writable file in the expanded list becomes the default session
                    // name.
                    if ((sessionFiles[ix].ReadOnly == false) && (sDefaultSessionToLoad == "<New Unsaved Session>"))
                    {
                        sDefaultSessionToLoad = sessionFiles[ix].Filename;
                    }

                    // Handles subsequent merging of the data into the active excluding the load of the first session being merged.

                    Utils.WriteDebugOutput16("Call LoadSession i=" + ix.ToString() + " Empty=" + bStartSessionIsEmpty.ToString() + " SupportFile=" + sessionFiles[ix].IsSupportFile
                        + " LibFile=" + sessionFiles[ix].IsLibraryFile + "," + ((ix == 0) && bStartSessionIsEmpty == true && !sessionFiles[ix].IsSupportFile ? false : true) + " ");

                    // Plain load only for the first, non-support entry going into an empty
                    // session. Every other entry merges. Example into an empty session: [P, A, B,
                    // P] gives a merge for A, B and P, because P is skipped at ix 0. The library
                    // flag is always false on this path.
                    blnSuccess = session.LoadSession(sFileToLoad, sessionFiles[ix].ReadOnly, sessionFiles[ix].IsSupportFile, false ,((ix == 0) && bStartSessionIsEmpty == true && !sessionFiles[ix].IsSupportFile ? false : true), Utils.__LINE__());
                  

                    PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());
                    if (blnSuccess == true)
                    {
                        // Compared against the current count, so the refresh waits for the
                        // re-appended placeholder, which comes last.
                        if (ix == (sessionFiles.Count - 1))  // Wait until the last file is finished loading...
                        {
                            if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                            {
                                mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.POPULATING);
                                mainFormControl.sessionLoadForm.SetProgress(100);
                            }
                            PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());

                            mainFormControl.UpdateUIAfterSessionLoad();

                            PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());

                            // Close the progress window...
                            if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                            {
                                mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                            }
                        }
                    }
                    else  // Loading session handled internally.
                    {
                        // Close the progress window...
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                        }

                        mainFormControl.UpdateUIAfterSessionLoad();
                        MessageBox.Show("Session was not successful in loading completely.  Some errors were found.", "Load Session", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // After a failure no further files load. The method returns after cleanup,
                        // and none of the steps that follow run.
                        break;
                    }
                }


                //  build map at a time when all ports of a device are loaded
                PortDeviceList.BuildPortIdMap();

                PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());
                // Disposed and cleared whether or not the load succeeded, so the next load starts
                // with a fresh form.
                if (mainFormControl.sessionLoadForm != null) 
                    mainFormControl.sessionLoadForm.Dispose();
                mainFormControl.sessionLoadForm = null;
                if (!blnSuccess)
                {
                    mainFormControl.SetCellContentValidation(true);
                    currentMergeMode = MergeType.ASK_USER;
                    duplicateDialog.ResetAllFlags();
                    return;
                }


                // Try to open and process the extension.
                Session.LoadExtension(this, new Session(mainFormControl), fileName.ToString(), tscTables);

                // Set the active state of each source based on the user selected option after autmerge.
                if (Session.tsiActiveEntryAfterMerge.Count > 0)
                {
                    foreach (TSIActiveMergeEntry item in Session.tsiActiveEntryAfterMerge)
                    {

                        TSIActiveMergeEntry.TSIActiveStates active = TSIActiveMergeEntry.GetActiveSetting(item.ActiveSetting);

                        // IGNORE leaves Active as loaded. Names with no matching TSI are skipped.
                        if (active != TSIActiveMergeEntry.TSIActiveStates.IGNORE)
                        {
                            TSISystem tsi = TSISystemList.GetTSISystem(item.TSIName);
                            if (tsi != null)
                            {
                                if (active == TSIActiveMergeEntry.TSIActiveStates.SET_ACTIVE)
                                {
                                    tsi.Active = true;
                                }
                                else
                                {
                                    tsi.Active = false;
                                }

                            }
                        }
                    }

                }

                PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());

                // Backup queries are issued only after final active states are set.
                foreach (TSISystem tsi in TSISystemList.tsiSystemList)
                {
                    if (tsi.Backup)
                        tsi.RunBackupQuery();
                }

                PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());
                mainFormControl.ResetCurrentColumnPageForGridViews();
                PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());

                // Turns validation back on after it was disabled at the start of this method or by
                // InitializeSessionLoad.
                mainFormControl.SetCellContentValidation(true);

                PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());

                // With Redis config and a remote TSI, only the file name part is shown. Example:
                // "C:\Shows\a.pd" becomes "a.pd". Otherwise the full path is used.
                if (!Config._SendCFGToRedis)
                {
                    SetActiveSession(sDefaultSessionToLoad.ToString());
                } else if (Session.RemoteSessionTSIName.Length != 0)
                {
                    SetActiveSession(Path.GetFileName(sDefaultSessionToLoad.ToString()), Session.RemoteSessionTSIName);
                }
                else
                {
                    SetActiveSession(sDefaultSessionToLoad.ToString(), Session.RemoteSessionTSIName);
                }

                PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());

                // A fresh load, including any automerge it expanded into, counts as unmodified.
                // This differs from the command-line merge path.
                SetModifiedSession(false);

                PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());

                // Clears duplicate-handling answers and the merge mode, so choices made during
                // this load do not carry over to the next one.
                duplicateDialog.ResetAllFlags();
                currentMergeMode = MergeType.ASK_USER;
                PrintGridViewRowCount(Utils.__FUNCTION__("ThreadedLoadSession"), Utils.__LINE__());

                // If command line argument for ip replace was used, then replace all matching TSI IP address entries in loaded session data 
                // for the supplied tsi name.
                if (Config.ReplaceTSIIP == true)
                {

                    SetCurrentSessionTSIIP(cmdLineReplaceTSIName, cmdLineReplaceTSIIP);
                }


                //create template variables from session file xml in Session\\Templates folder
                usedTemplates.ExtractResourceDeviceTemplates(Config.DefinitionsFolder + resourceDevTemplateDefinition);
                usedTemplates.ExtractDeviceIOListTemplates(Config.DefinitionsFolder + resourceIOListTemplateDefinition);
                usedTemplates.ExtractStatusDeviceTemplates(Config.DefinitionsFolder + statusDevTemplateDefinition);


                Trace.WriteLine2("PrintGridViewRowCount " + sourceGridView.RowCount.ToString() + " " + Utils.__FUNCTION__("ThreadedLoadSession") + Utils.__LINE__());
                Utils.WriteDebugOutput15("Calling SubscribeToRedis: " + Utils.__FUNCTION__("ThreadedLoadSession") + " " + Utils.__LINE__() + " ", 4);

                // the final command to do for the loaded session to go live is sub redis events.
                ExtensionFileChangeEvent.SubscribeToRedis(this);

                Utils.WriteDebugOutput17(Utils.__FUNCTION__("ThreadedLoadSession") + " " + Utils.__LINE__() + " calling UpdateSessionRedisStatus ");
                UpdateSessionRedisStatus(this);

                // Show Tsi Restarting form if launching from TSI.
                frmTSIOpen.frmTSIRestartDownloadedTsi(this);
            }
        }


        /// <summary>
        /// FINISHED is ignored, since one session can report several partial loads for imported
        /// files. Any other status closes the progress form, and FAILED also shows the exception.
        /// </summary>
        static void session_FinishedLoad(object sender, SessionEventArgs e)
        {
            // If the session had errors during load, then display them in a message box and close the progress form.
            // Wait to close if stauts is ongoing since there can be multiple load calls for imported files.
            if (e.Status != ReadStatus.FINISHED)
            {
                // Close the progress window...
                if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                {
                    mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                }

                // if faild to load, then show exception message box...
                if (e.Status == ReadStatus.FAILED)
                {
                    mainFormControl.DisplayExceptionError(e.Exception);
                }
            }

        }
        /// <summary>
        /// Same behaviour as session_FinishedLoad. It is kept separate so the multi-file path has
        /// its own subscription.
        /// </summary>
        static void session_FinishedLoadMultiple(object sender, SessionEventArgs e)
        {

            // If the session had errors during load, then display them in a message box and close the progress form.
            // Wait to close if stauts is ongoing since there can be multiple load calls for imported files.
            if (e.Status != ReadStatus.FINISHED)
            {

                // Close the progress window...
                if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                {
                    mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                }

                // if faild to load, then show exception message box...
                if (e.Status == ReadStatus.FAILED)
                {
                    mainFormControl.DisplayExceptionError(e.Exception);
                }
            }

        }

        /// <summary>
        /// Marshals to the UI thread when needed. It removes every hidden page and makes all
        /// columns visible again.
        /// </summary>
        public void ClearColumnPagesForAllGridViews()
        {
            if (!InvokeRequired)
            {



                // One helper instance serves every grid.
                DynamicGridViewColumnNames o = new DynamicGridViewColumnNames();
                foreach (DynamicTableGridView gridView in gridViewList)
                {



                    //just clear the pages
                    gridView.ClearHiddenPages();

                    // make all columns visible, otherwise showing/hiding not working
                    foreach (DataGridViewColumn col in o.GetVisibleColumns(gridView))
                    {

                        // Columns are shown one at a time before pages are rebuilt, because hiding
                        // and showing misbehave otherwise.
                        gridView.ShowColumns(new DataGridViewColumn[] { col });

                    }

                }

            }
            else
            {
                Invoke(new MethodInvoker(() => ClearColumnPagesForAllGridViews()));
            }
        }




        public void ResetCurrentColumnPageForGridViews()
        {
            if (!InvokeRequired)
            {

                foreach (DynamicTableGridView gv in gridViewList)
                {
                    if ((gv != null))
                        gv.SelectPage(0);
                }

            }
            else
            {
                Invoke(new MethodInvoker(() => ResetCurrentColumnPageForGridViews()));
            }

        }


        /// <summary>
        /// Order matters: clear all pages, add the default pages, then move every grid to page 0.
        /// Adding pages without clearing would stack them on earlier ones.
        /// </summary>
        private void ResetDefaultColumnPagesForGridViews()
        {
            DynamicGridViewColumnNames o = new DynamicGridViewColumnNames();

            ClearColumnPagesForAllGridViews();

            // For TSI systems data tab
            TSIGridView.AddHiddenColumnPage(new int[] { TSISerialNumberColumn.Index, TsiStatusRunningColumn.Index, TsiStatusAcoStateColumn.Index, TsiControlRestartColumn.Index,
                                                        TsiControlClearRestartColumn.Index, TsiControlRebootColumn.Index, TsiControlToggleACOColumn.Index, TsiControlGangedColumn.Index, TSIFillerColumn.Index});


            // The extra TSI page exists only when TSI control is enabled, so the number of TSI
            // pages depends on configuration.
            if(Config.EnableTsiControl)
                TSIGridView.AddHiddenColumnPage(new int[] { TSIInterfaceColumn.Index, TSIAddressColumn.Index, TSISerialNumberColumn.Index, TSINetworksColumn.Index, TsiControlGangedColumn.Index});

            // For UMD Page 01
            UMDGridView.AddHiddenColumnPage(new int[] { UMDUniqueID.Index, UMDSRDisplayColumn.Index, UMDRawControlColumn.Index, UMDRawExpressionColumn.Index });
            // For UMD Page 02
            UMDGridView.AddHiddenColumnPage(new int[] { UMDUniqueID.Index, UMDDevicePortColumn.Index, UMDSerialIDColumn.Index, 
                                                        UMDControlStyleColumn.Index, UMDStyleDescColumn.Index, UMDStyleOverrideColumn.Index, UMDTallyAreaColumn.Index});

            // For GPI Outs data tab
            GPIOutGridView.AddHiddenColumnPage(new int[] { GPIOutLiveDispColumn.Index, GPIOutColorColumn.Index, GPIOutRawControlColumn.Index, GPIOutRawExpressionColumn.Index });
            // For GPI Outs Page 1
            GPIOutGridView.AddHiddenColumnPage(new int[] { GPIOutSizeColumn.Index, GPIOutAddressColumn.Index, GPIOutStyleColumn.Index, 
                                                            GPIOutStyleDescColumn.Index, GPIOutTallyAreaColumn.Index });

            // For Sources data tab (Ref,Name,Device,Port data page)
            sourceGridView.AddHiddenColumnPage(new int[] { SourceUniqueIDColumn.Index, SourceStyleAColumn.Index, SourceStyleBColumn.Index, SourceRedirectColumn.Index, SourcePriorityColumn.Index});
            // For Sources data tab (Tally Number page)
            sourceGridView.AddHiddenColumnPage(new int[] { SourceUniqueIDColumn.Index, SourceShortNameColumn.Index, SourceLongNameColumn.Index});
            // For Sources data tab (Alias page)
            sourceGridView.AddHiddenColumnPage(new int[] { SourceUniqueIDColumn.Index, SourceAliasColumn.Index, SourceAliasColumn.Index});


            // For Destinations data tab
            destGridView.AddHiddenColumnPage(new int[] { DestinationUniqueIDColumn.Index, DestRawControlColumn.Index, DestRawExpressionColumn.Index });
            destGridView.AddHiddenColumnPage(new int[] { DestinationUniqueIDColumn.Index, DestDeviceOutputColumn.Index, DestDeviceOutputIOColumn.Index, DestControlStyleColumn.Index, DestStyleDescColumn.Index, DestFillerColumn.Index });

            // For Resource IO List Tab
            resIOGridView.AddHiddenColumnPage(new int[] { ResourceIOUniqueIDColumn.Index});

            // For Signals Tab
            signalGridView.AddHiddenColumnPage(new int[] { SignalUniqueIDColumn.Index });

            // For Port / Devices data tab
            portDeviceGridView.AddHiddenColumnPage(new int[] { PortUniqueIDColumn.Index});

            // For GPI Input Definitions data tab (# page)
            GPIInputDefinitionGridView.AddHiddenColumnPage(new int[] { gpiInputLiveDispColumn.Index, gpiInputColorSelectColumn.Index});
            // Each AddHiddenColumnPage call adds one page. The order of the calls sets the page
            // order for that grid.
            GPIInputDefinitionGridView.AddHiddenColumnPage(new int[] { gpiInputAliasColumn.Index, gpiInputNumberColumn.Index, gpiInputAddressColumn.Index});


            ResetCurrentColumnPageForGridViews();


        }


        public void DisplayExceptionError(System.Exception e)
        {
            // Off the UI thread the call is re-posted without waiting. A null exception does
            // nothing.
            if (!mainFormControl.InvokeRequired)
            {

                if (e != null)
                {

                    Trace.WriteException(e, false, false);
                    Utils.WriteDebugOutput12("Environment Exit", Utils.__FUNCTION__("DisplayExceptionError"), Utils.__LINE__(), 8, true, true, true);
                    // The process exits with -1 after logging, so this call never returns when an
                    // exception is given.
                    System.Environment.Exit(-1);  /* force a prompt exit in this situation because there's no guarantee of stable internal state */

                }


            }
            else
            {
                // BeginInvoke returns at once, so the caller carries on before the exit happens.
                BeginInvoke(new DisplayExceptionErrorDelegate(DisplayExceptionError), e);

            }

        }



        /// <summary>
        /// Rebinds each grid to its table list on the UI thread, then returns every grid to page 0.
        /// </summary>
        public void ReassignDataSources()
        {
            if (!mainFormControl.InvokeRequired)
            {


                GetGridView(GridType.INPUT_DEFINITIONS).DataSource = Tables.inputDefinitionList;
                GetGridView(GridType.MONITOR_WALL).DataSource = Tables.monitorWallList;
                GetGridView(GridType.SIGNALS).DataSource = Tables.interconnectList;
                // The filter is set after binding so the grid picks up the current FilterDADevice
                // setting.
                Tables.interconnectList.SetFilterEnable(Config.FilterDADevice);
                GetGridView(GridType.SOURCE).DataSource = Tables.sourceList;
                GetGridView(GridType.DESTINATION).DataSource = Tables.destList;
                Tables.destList.SetFilterEnable(Config.FilterDADevice);
                GetGridView(GridType.TSI_SYSTEMS).DataSource = TSISystemList.tsiSystemList;
                GetGridView(GridType.UMD_DEVICE).DataSource = Tables.umdDeviceList;
                GetGridView(GridType.RCP_BUTTON_GROUPS).DataSource = Tables.RCPButtonGroupList;
                GetGridView(GridType.LCP_PROFILE_SETUP).DataSource = Tables.LCPProfileList;
                // This grid is bound to the unfiltered list rather than the filtered view.
                GetGridView(GridType.OUTPUT_CONTROL).DataSource = Tables.outputControlExpList.GetUnfilteredList();

                // Reset column pages for UI tables back to page 1.
                ResetCurrentColumnPageForGridViews();

            }
            else
            {
                this.Invoke(new MethodInvoker(() => ReassignDataSources()));
            }
        }



        /// <summary>
        /// Detaches every grid from its data on the UI thread. Callers run it before lists are
        /// cleared or reloaded.
        /// </summary>
        public void RemoveDataSources()
        {
            if (!InvokeRequired)
            {

                TSIGridView.DataSource = null;
                portDeviceGridView.DataSource = null;
                ParallelDeviceGridView.DataSource = null;
                signalGridView.DataSource = null;
                sourceGridView.DataSource = null;
                destGridView.DataSource = null;
                inputDefnGridView.DataSource = null;
                resIOGridView.DataSource = null;
                GPIOutGridView.DataSource = null;
                UMDGridView.DataSource = null;
                monitorWallGridView.DataSource = null;
                tallyAreasListGridView.DataSource = null;
                tallyAreaGridView.DataSource = null;
                deviceExpGridView.DataSource = null;
                globExpGridView.DataSource = null;
                outCtrlGridView.DataSource = null;
                RCPButtonGroupsGridView.DataSource = null;
                macroEditorGridView.DataSource = null;
                tallyMapInputsGridView.DataSource = null; 




            }
            else
            {
                // Invoke waits for the UI thread to finish, so callers can rely on the grids being
                // unbound when it returns.
                Invoke(new MethodInvoker(() => RemoveDataSources()));
            }
        }
    }
}
