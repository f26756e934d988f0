using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using StackExchange.Redis;
using Renci.SshNet;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {        

        #region Private Methods        



        







        #region ParseTSIMaster

        /// <summary>
        /// merges the contents of sessionList into the existing Session
        /// </summary>
        /// <param name="sessionList">Contains information about the sessions to merge</param>
        /// <param name="isLibraryFile"></param>
        public void MergeSessionsIntoExisting(Object sessionList, bool isLibraryFile)
        {
            // sessionList has to be a List<MergeSessionInfo>; any other type throws
            // InvalidCastException. The parameter is typed object so the method fits thread-start
            // style delegates. With an empty list nothing is loaded, but the reset steps after the
            // loop still run.
            List<MergeSessionInfo> merges = (List<MergeSessionInfo>)sessionList;
            Session session = new Session(mainFormControl);
            session.FinishedLoad += new Session.SessionEndEventHandler(session_FinishedLoadMultiple);
            // Cell validation stays off across all merges and is turned back on only after the
            // loop, including when the loop ends early with break.
            mainFormControl.SetCellContentValidation(false);

            for (int i = 0; i < merges.Count; i++)
            {
                RemoveDataSources();

                // Open file
                String mergeFile = merges[i].Filename;
                currentMergeMode = merges[i].MergeType;
                
                // The fifth argument is true unless this is the first file merged into a new
                // unsaved session. A merge into an empty session starts from nothing; every later
                // file merges on top of earlier ones.
                if (session.LoadSession(mergeFile, merges[i].ReadOnly, merges[i].IsSupportFile,
                                          isLibraryFile, ((Session.Filename != "<New Unsaved Session>") || (i > 0)), Utils.__LINE__(15864)))
                {
                    // The UI is refreshed and the progress form closed only after the last file. A
                    // failure instead refreshes the UI and stops, so the files after it are not
                    // merged.
                    if (i == merges.Count - 1)
                    {
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                        {
                            mainFormControl.sessionLoadForm.SetLoadingSection(LoadingSection.POPULATING);
                            mainFormControl.sessionLoadForm.SetProgress(100);
                        }

                        mainFormControl.UpdateUIAfterSessionLoad();
                        if (mainFormControl.sessionLoadForm != null && mainFormControl.sessionLoadForm.IsFormOpen())
                            mainFormControl.sessionLoadForm.CrossThreadSafeClose();
                    }
                }
                else
                {
                    mainFormControl.UpdateUIAfterSessionLoad();
                    MessageBox.Show("Session was not successful in loading completely.  Some errors were found.", "Load Session", MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                    // Don't go further if there is an error in loading.
                    break;
                }
            }
            // Some data are lost when we selected 3 sessions: have defaults for each column setting
            mainFormControl.ResetCurrentColumnPageForGridViews();
            mainFormControl.SetCellContentValidation(true);

            // The merge mode goes back to asking the user, so the per-file merge type does not
            // carry over into later operations.
            currentMergeMode = MergeType.ASK_USER;

            // Multiple merge sessions are in play here.  
            SetActiveSession(Session.Filename, Session.RemoteSessionTSIName);

            // A merged session always counts as modified, even when loading stopped on an error.
            SetModifiedSession(true, false);

            duplicateDialog.ResetAllFlags();

            if (Config.ReplaceTSIIP)
                SetCurrentSessionTSIIP(cmdLineReplaceTSIName, cmdLineReplaceTSIIP);

            // Reload Templates - for configuration
            try
            {
                // A failure to read the template definitions is logged and does not undo the
                // merge.
                usedTemplates.ExtractResourceDeviceTemplates(Config.DefinitionsFolder + resourceDevTemplateDefinition);
                usedTemplates.ExtractDeviceIOListTemplates(Config.DefinitionsFolder + resourceIOListTemplateDefinition);
                usedTemplates.ExtractStatusDeviceTemplates(Config.DefinitionsFolder + statusDevTemplateDefinition);
            }
            catch (Exception ex)
            { 
                Trace.WriteException(ex, false, false, "", "", "");
            }
        }
        #endregion


        #endregion
    }
}
