using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Drawing.Design;
using System.Security.Policy;
using StackExchange.Redis;


namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {


        public void MergeMultipleSessionsCmdLine(Object sessionList)
        {
            // Throws InvalidCastException if the argument is not a List<MergeSessionInfo>. The
            // list is extended in place while loading.
            List<MergeSessionInfo> sessionFiles = (List<MergeSessionInfo>)sessionList;
            bool originalFormEmpty = (Session.Filename == "<New Unsaved Session>");
            string mostLikelyCfgFilename = null;
            Session session = new Session(mainFormControl);
            session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoadMultiple);
            int numFilesStarted = sessionFiles.Count;
            mainFormControl.SetCellContentValidation(false);  //don't want validation over and over while column loads
            for (int i = 0; i < sessionFiles.Count; i++)
            {
                RemoveDataSources();
                string fileName = sessionFiles[i].Filename;
                // Each entry switches the process working directory to its own folder, falling
                // back to the install folder if that folder is missing. A name with no backslash
                // keeps the directory left by the previous entry.
                int last_slash = sessionFiles[i].Filename.LastIndexOf('\\');
                if (last_slash >= 0)
                {
                    Config.OpenFolder = sessionFiles[i].Filename.Substring(0, last_slash);
                    Config.ValidateOpenFolder(Utils.__FUNCTION__("MergeMultipleSessionsCmdLine"), Utils.__LINE__());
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
                        if (sp.pendingToMergeFileList.Count > 0)
                        {
                            //Merge sessions recently added by existing session's instructions
                            int nextIndex = i + 1;
                            // Unlike the other two load paths, include names are inserted
                            // unchanged. A relative one is opened against whatever working
                            // directory is in force when it is reached.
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
                            current_lp_file.IsSupportFile = true;
                            // This queues the same object again at the end with IsSupportFile now
                            // true. It loads after all of its includes and is not expanded a
                            // second time. Example: [L], where L lists X and Y, becomes [L, X, Y,
                            // L].
                            sessionFiles.Add(current_lp_file);
                            continue;
                        }
                    }
                }
                if (session.LoadSession(fileName, sessionFiles[i].ReadOnly, 
                    sessionFiles[i].IsSupportFile, sessionFiles[i].IsLibraryFile,
                    (numFilesStarted > 1)? (((i == 0 && originalFormEmpty == true) ? false : true) || sessionFiles[i].IsSupportFile): false, Utils.__LINE__()))
                {
                    // Only the first writable file that loads successfully becomes the active
                    // session. Read-only entries never do.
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
                    break;
                }
            }
            // Applied after all loads: unknown names are skipped, IGNORE leaves the state,
            // SET_ACTIVE turns on, anything else turns off. The last entry wins.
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


        private void InitializeSessionLoad(string folderAndFile)
        {
            // The folder gets a trailing backslash because the overload below joins folder and
            // file by plain concatenation.
            InitializeSessionLoad(System.IO.Path.GetDirectoryName(folderAndFile) + "\\", System.IO.Path.GetFileName(folderAndFile), "", false);
        }



        private void ThreadedLoadSession(Object fileName)
        {
            bool originalFormEmpty = (Session.Filename == "<New Unsaved Session>");
            bool ret = false;
            string mostLikelyCfgFilename = "<New Unsaved Session>";
            PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
            // A null name skips everything; validation is only turned off inside this branch.
            if (fileName != null)
            {
                Trace.TraceEvent("Loading session...");
                Session session = new Session(mainFormControl);
                session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoad);
                // Created once and reused across loads. SetSession rebinds it to each new Session.
                if (ExtensionFileChangeEvent == null)
                {
                    ExtensionFileChangeEvent = new ExtFileEvent(this, session);
                }
                ExtensionFileChangeEvent.SetSession(session);  //very important step - load session before this!
                mainFormControl.SetCellContentValidation(false);  //don't want validation over and over while column loads
                //to merge sessions, put them into list and call merge instead
                List<MergeSessionInfo> sessionFiles = new List<MergeSessionInfo>();
                sessionFiles.Add(new MergeSessionInfo(fileName.ToString(), false
                    , MergeType.ASK_USER));
                for (int i = 0; i < sessionFiles.Count; i++)
                {
                    RemoveDataSources();
                    string sessionToLoad = sessionFiles[i].Filename;
                    currentMergeMode = sessionFiles[i].MergeType;
                    if (sessionFiles[i].IsSupportFile == false)
                    {
                        SessionProperties sp = new SessionProperties();
                        // A file's name, version, description, DA name, options and activation
                        // entries are recorded only when it lists includes.
                        if (Session.PeekSessionMetadata(sessionToLoad, ref sp) && sp.pendingToMergeFileList.Count > 0)
                        {
                            int idx = i + 1;
                            foreach (MergeSessionInfo sessionInfo in sp.pendingToMergeFileList)
                            {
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

                                sessionFiles.Insert(idx, sessionInfo);
                                Trace.TraceEvent("Inserted additional session for " + sessionInfo.Filename + " " + sessionInfo.ReadOnly.ToString() + " at idx " + idx.ToString());
                                ++idx;
                            }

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
                            current_lp_file.IsSupportFile = true;
                            // The same object goes to the end as a support file, so it loads after
                            // its includes and is not expanded again. Example: [L] becomes [L, X,
                            // Y, L].
                            sessionFiles.Add(current_lp_file);
                            continue;
                        }
                    }
                    PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                    // The first writable entry names the active session, and if every entry is
                    // read-only the placeholder stays. The choice is made before LoadSession, so
                    // it holds even if that load fails.
                    if (sessionFiles[i].ReadOnly == false && mostLikelyCfgFilename == "<New Unsaved Session>")
                    {
                        mostLikelyCfgFilename = sessionFiles[i].Filename;
                    }
                    Utils.WriteDebugOutput16(string.Format("Call LoadSession i={0} Empty={1} SupportFile={2} LibFile={3},{4} ",
                        i.ToString(), originalFormEmpty.ToString(), sessionFiles[i].IsSupportFile, sessionFiles[i].IsLibraryFile,
                        ((i == 0 && originalFormEmpty == true) ? false : true) || sessionFiles[i].IsSupportFile), true);
                    // Same fifth-argument rule as the merge methods. IsLibraryFile is always
                    // passed as false on this path.
                    ret = session.LoadSession(sessionToLoad, sessionFiles[i].ReadOnly, sessionFiles[i].IsSupportFile,
                        false, ((i == 0 && originalFormEmpty == true) ? false : true) || sessionFiles[i].IsSupportFile, Utils.__LINE__());
                    PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                    if (ret == true)
                    {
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
                    // backup, Redis and restart steps are skipped. Cell validation stays off.
                    return;
                }
                // Uses a fresh Session and the originally requested file name, not the expanded
                // list.
                Session.LoadExtension(this, new Session(mainFormControl), fileName.ToString(), tscTables);
                // Applied after all loads and the extension: unknown names are skipped, IGNORE
                // leaves the state, SET_ACTIVE turns on, anything else turns off.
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
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                // Backup queries run only after the activation settings above have been applied.
                foreach (TSISystem system in TSISystemList.tsiSystemList)
                {
                    if (system.Backup == true)
                    {
                        system.RunBackupQuery();
                    }
                }
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                mainFormControl.ResetCurrentColumnPageForGridViews();
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                mainFormControl.SetCellContentValidation(true);
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                // With Redis on and a remote TSI set, only the bare file name is paired with the
                // TSI name.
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
                        SetActiveSession(Path.GetFileName(mostLikelyCfgFilename), Session.RemoteSessionTSIName);
                    }
                }
                
                PrintGridViewRowCount(Utils.__FUNCTION__(), Utils.__LINE__());
                // A plain load leaves the form unmodified. MergeSessionsIntoExistingAsReadOnly
                // always marks it modified, and the command-line merge does so only for two or
                // more starting files.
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
                ExtensionFileChangeEvent.SubscribeToRedis(this);

                Utils.WriteDebugOutput17(string.Format("{0} {1} calling UpdateSessionRedisStatus ", Utils.__FUNCTION__(), Utils.__LINE__()), true);

                UpdateSessionRedisStatus(this);

                frmTSIOpen.frmTSIRestartDownloadedTsi(this);
            }
        }





    }
}
