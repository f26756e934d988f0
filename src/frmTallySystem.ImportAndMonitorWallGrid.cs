/*
 * Handles the edit and click events of the GPI/LED output grid and of the shared monitor-wall
 * grid, and runs the import of a TSC configuration file. The monitor-wall grid is bound in turn to
 * monitor walls, RCP layouts, LCP lists or tally maps, so most handlers choose their action from
 * the runtime type of its data source. An import saves or discards the open session, asks for a
 * device name, picks a file and clears the session. It then queues a reader thread to start inside
 * the modal progress form's message loop. When the reader reports FINISHED, a separate mapping
 * thread detaches the source grid, suspends passive validation, runs nine mapping steps in a fixed
 * order, rebinds the grid, restores validation and hides the progress form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using StackExchange.Redis;

using System.IO;
using System.Diagnostics;
using System.Collections;
using System.ServiceProcess;
using System.Drawing;

using System.Xml.Schema;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Reflection;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Uses the live mouse position rather than the event coordinates. The parameter dialog
        /// opens only when the double-click lands on the style description cell of a row whose
        /// style cell has a value.
        /// </summary>
        private void GPIOutGridView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Control.MousePosition is in screen coordinates, so it is converted to grid client
            // coordinates before hit testing; headers and empty areas give -1 indices, which the
            // next check rejects.
            Point curLoc = GPIOutGridView.PointToClient(Control.MousePosition);
            DataGridView.HitTestInfo info = GPIOutGridView.HitTest(curLoc.X, curLoc.Y);

            if (info.ColumnIndex >= 0 && info.RowIndex >= 0)
            {
                if ((info.ColumnIndex == this.GPIOutStyleDescColumn.Index) && (GPIOutGridView[this.GPIOutStyleColumn.Index, info.RowIndex].Value != null))
                {
                    DescriptiveExpression exp = null;

                    ControlExpression ce = null;

                    // The grid shows either GPI outputs or control panel LEDs, and the bound list
                    // type decides which lookup table supplies the control expression; for any
                    // other list type both exp and ce stay null and the dialog still opens.
                    if (GPIOutGridView.DataSource is BindingList<GPIOutput>)
                    {
                        exp = ((BindingList<GPIOutput>)GPIOutGridView.DataSource)[info.RowIndex].GetExpressionLevelParameters();

                        if (GPIOutGridView[this.GPIOutStyleColumn.Index, info.RowIndex].Value == null)
                        {
                            ce = Tables.GetGPIControlExpressionFromFilteredTable("");
                        }
                        else
                        {
                            ce = Tables.GetGPIControlExpressionFromFilteredTable(GPIOutGridView[this.GPIOutStyleColumn.Index, info.RowIndex].Value.ToString());
                        }
                    }
                    else if (GPIOutGridView.DataSource is BindingList<CPanelLED>)
                    {
                        exp = ((BindingList<CPanelLED>)GPIOutGridView.DataSource)[info.RowIndex].GetExpressionLevelParameters();

                        if (GPIOutGridView[this.GPIOutStyleColumn.Index, info.RowIndex].Value == null)
                        {
                            ce = Tables.GetLEDControlExpressionFromFilteredTable("");
                        }
                        else
                        {
                            ce = Tables.GetLEDControlExpressionFromFilteredTable(GPIOutGridView[this.GPIOutStyleColumn.Index, info.RowIndex].Value.ToString());
                        }
                    }

                    // The row object is cast to StatusIndicatorOutputs so its ReadOnly flag can be
                    // passed to the dialog, so the bound item must derive from that type.
                    frmDEParameterMgr dialog = new frmDEParameterMgr(((StatusIndicatorOutputs)((IList)GPIOutGridView.DataSource)[info.RowIndex]).ReadOnly);
                    dialog.SetDescriptiveExpression(ce, exp);

                    // Only a Yes result writes back; any other result leaves the row as it was.
                    if (dialog.ShowDialog() == DialogResult.Yes)
                    {
                        // The same row is fetched through the sender's data source and viewed as
                        // both IMonitorControl and IRawExpression, so the bound item must
                        // implement both interfaces.
                        IList list = (IList)((DynamicTableGridView)sender).DataSource;
                        IMonitorControl mon = (IMonitorControl)list[info.RowIndex];
                        IRawExpression raw = (IRawExpression)list[info.RowIndex];

                        if (ce != null)
                        {
                            mon.ControlDescription = ce.Description;
                        }

                        // The raw expression is rebuilt after the description is set, so the
                        // validation that follows and the modified-session flag both see the
                        // updated row.
                        raw.UpdateRawExpression();

                        GPIOutGridView_PassiveValidation(sender, info.RowIndex);

                        SetModifiedSession(true, false);
                    }
                }
            }//if(info.ColumnIndex >= 0 && info.RowIndex >= 0)
        }
        /// <summary>
        /// Sends every validating cell to row-level passive validation; e.Cancel is never set, so
        /// this never stops the user from leaving a cell.
        /// </summary>
        private void monitorWallGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {//000402 passive validation by editing the cell (e.g. type a character in) or press CTRL + (c, v, x, z etc)
            MonitorWallGridView_PassiveValidation(sender, e.RowIndex);
        }

        private void lcpPanelLayoutGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            LcpPanelLayoutGridView_PassiveValidation(sender, e.RowIndex);
        }

        private void lcpProfileLayoutGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            LcpProfileLayoutGridView_PassiveValidation(sender, e.RowIndex);
        }

        /// <summary>
        /// Commits a combo box edit as soon as it becomes dirty, so CellValueChanged fires on each
        /// selection instead of waiting for the cell to lose focus.
        /// </summary>
        private void monitorWallGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (((DynamicTableGridView)sender).CurrentCell is DataGridViewComboBoxCell)
            {
                monitorWallGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
        private void monitorWallGridView_AllowEdit(bool canEdit)
        {
            monitorWallGridView.AllowUserToAddRows = canEdit;
            monitorWallGridView.AllowUserToDeleteRows = canEdit;

            monitorWallGridView.Columns["MonitorWallNameColumn"].ReadOnly = !canEdit;
        }
        /// <summary>
        /// A change in the primary (name) column first refreshes the tree list for the bound type,
        /// and only then is the row passed to the validator for that type.
        /// </summary>
        private void monitorWallGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {//if not header

                if (e.ColumnIndex == monitorWallGridView.PrimaryColumnIndex)
                {//if monitor wall name column

                    if (monitorWallGridView.DataSource is BindingList<MonitorWall>)
                    {
                        UpdateTreeListMonitorWalls();
                    }
                    else if (monitorWallGridView.DataSource is BindingList<RCPLayout>)
                    {
                        UpdateTreeListRCPLayouts();
                    }
                    else if (monitorWallGridView[e.ColumnIndex, e.RowIndex].Value != null)
                    {
                        TallyMap tally = Tables.GetTallyMap(monitorWallGridView[e.ColumnIndex, e.RowIndex].Value.ToString());

                        if (tally != null)
                        {
                            // An empty original value means the row has just been named, so a new
                            // TallyMapControl is built and attached; a renamed row keeps its
                            // existing control.
                            if (monitorWallGridView.OriginalValue == null || monitorWallGridView.OriginalValue.ToString() == "")
                            {//initialize new tally table
                                TallyMapControl tallyMap = new TallyMapControl();
                                tallyMap.InitializeControl();
                                tally.AssociateTallyMapControl(tallyMap);
                                tallyMap.Initialize(tally, TallyMapAxisOverlay.Orientation.VERTICAL, 75, 75, tallyMap.Width, tallyMap.Height);
                                tallyMap.AddTallyControlsToLayout();
                                tallyMap.FreezeAxis(true);
                            }
                            // Both tree lists are refreshed whether or not a new control was just
                            // built.
                            UpdateTreeListTallyMaps();//get tally tables
                            UpdateTreeListTallyMapInputs(tally);//get inputs for tally tables
                        }
                    }
                }

                //000320 passive validation
                if (monitorWallGridView.DataSource is BindingList<MonitorWall>)
                {
                    // Monitor walls and RCP layouts share one validator, the LCP lists each use
                    // their own, and a tally map list gets no validation here.
                    MonitorWallGridView_PassiveValidation(sender, e.RowIndex);
                }
                else if (monitorWallGridView.DataSource is BindingList<RCPLayout>)
                {
                    MonitorWallGridView_PassiveValidation(sender, e.RowIndex);
                }
                else if (monitorWallGridView.DataSource is BindingList<LCPProfileLayout>)
                {
                    LcpProfileLayoutGridView_PassiveValidation(sender, e.RowIndex);
                }
                else if (monitorWallGridView.DataSource is BindingList<LCPPanelLayout>)
                {
                    LcpPanelLayoutGridView_PassiveValidation(sender, e.RowIndex);
                }
                else if (monitorWallGridView.DataSource is BindingList<LCPProfile>) {
                    
                    SessionValidate_LcpProfileSetupEditorRow(sender, e.RowIndex);
                }
            }//if (e.RowIndex >= 0)
        }
        /// <summary>
        /// Handles the view button column only. A row with no name in column 0 is sent to
        /// validation, which flags it, and no view opens; a named row opens the view that matches
        /// the bound list type.
        /// </summary>
        private void monitorWallGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == this.MonitorWallViewButtonColumn.Index)
            {
                if ((monitorWallGridView[0, e.RowIndex].Value == null) || (monitorWallGridView[0, e.RowIndex].Value.ToString() == ""))
                {
                    // On the new-row placeholder, clearing the current cell first ends the edit on
                    // that row before validation runs.
                    if (monitorWallGridView.CurrentRow.IsNewRow)
                    {
                        monitorWallGridView.CurrentCell = null;
                    }

                    //000320-02
                    MonitorWallGridView_PassiveValidation(sender, e.RowIndex);

                    monitorWallGridView.CurrentCell = null;
                }
                else
                {
                    // Lists of LCPLayout open the LCP panel layout view, and any bound type not
                    // matched here falls through to the tally map view.
                    if (monitorWallGridView.DataSource is BindingList<MonitorWall>)
                    {
                        ShowMonitorWall(monitorWallGridView[0, e.RowIndex].Value.ToString());
                    }
                    else if (monitorWallGridView.DataSource is BindingList<RCPLayout>)
                    {
                        ShowRCPLayout(monitorWallGridView[0, e.RowIndex].Value.ToString());
                    }
                    else if (monitorWallGridView.DataSource is BindingList<LCPLayout>)
                    {
                        ShowLCPPanelsLayout(monitorWallGridView[0, e.RowIndex].Value.ToString());
                    }
                    else
                    {
                        ShowTallyMapLayout(monitorWallGridView[0, e.RowIndex].Value.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Logs the exit before Application.Exit, which closes every open form of the application.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Utils.WriteDebugOutput12("Application Exit", Utils.__FUNCTION__("exitToolStripMenuItem_Click"), Utils.__LINE__(19647), 8UL, true, true, true);

            Application.Exit();
        }

        private void importToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Yes saves the session first, Cancel aborts the import, and No drops the unsaved
            // changes and carries on.
            if (Session.Modified)
            {
                DialogResult result = MessageBox.Show("Changes to current session have not been saved yet.  Save the session first?", "Save Session", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                if (result == DialogResult.Cancel)
                {
                    return;
                }
                else if (result == DialogResult.Yes)
                {
                    // When Save is disabled in the menu, the session is saved through Save As
                    // instead.
                    if (Config.DisableSaveInMenu)
                    {
                        saveAsToolStripMenuItem_Click(sender, e);
                    }
                    else
                    {
                        saveToolStripMenuItem_Click(sender, e);
                    }
                }
            }

            frmDADevicName formDADevName = new frmDADevicName();
            // The offsets come from the main form's size: a 300-wide dialog over an 800-wide form
            // gets Left = (800 - 300) / 2 = 250.
            formDADevName.Left = (mainFormControl.Width - formDADevName.Width) / 2;
            formDADevName.Top = (mainFormControl.Height - formDADevName.Height) / 2;

            if (formDADevName.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            importDialog.InitialDirectory = Config.OpenFolder;

            // Cancelling the file dialog or getting an empty file name leaves the current session
            // untouched, even though the device name was already entered.
            if ((importDialog.ShowDialog() == DialogResult.OK) && (importDialog.FileName != string.Empty))
            {
                // The folder is everything before the last backslash. For "C:\cfg\site.tsc" it is
                // "C:\cfg".
                // For Mono: its dialog returns '/' paths; on Windows the separator is the backslash.
                Config.OpenFolder = importDialog.FileName.Substring(0, importDialog.FileName.LastIndexOf(Path.DirectorySeparatorChar));

                // The folder is checked right after it is stored, so the next import starts from a
                // validated folder.
                Config.ValidateOpenFolder(Utils.__FUNCTION__("importToolStripMenuItem_Click"), Utils.__LINE__(19692));

                if (currentGridView != null)
                {
                    // Clearing the current cell ends any edit in progress before the grid's
                    // binding list is reset.
                    currentGridView.CurrentCell = null;
                }

                ResetBindingList(currentGridView);

                //00021
                DisconnectSession(Utils.__FUNCTION__("importToolStripMenuItem_Click"), Utils.__LINE__(19701));

                // The old session is disconnected, cleared and replaced by a new unsaved session
                // before reading starts, so the reader fills empty tables.
                ClearSessionData();

                SetActiveSession("<New Unsaved Session>", "");

                // The file name is passed as the thread start argument, and ImportTSCConfiguration
                // casts it back to a string.
                t_LoadTSCConfiguration = new Thread(ImportTSCConfiguration);
                // For Mono: the shared progress form has no window between imports, and the reader
                // invokes on it at once; started from the dialog's loop, it finds the window shown
                // and its failure box lands in front of it.
                BeginInvoke(new Action<object>(t_LoadTSCConfiguration.Start), importDialog.FileName);

                // ShowDialog blocks this handler until the progress form closes, and the queued
                // thread start runs inside its message loop.
                progressForm.ShowDialog();
                progressForm.Hide();
            }
        }

        /// <summary>
        /// Can be called from any thread: off the UI thread it re-queues itself with BeginInvoke,
        /// which returns at once without waiting for the form to close.
        /// </summary>
        public void CloseProgressForm()
        {
            if (!InvokeRequired)
            {
                progressForm.Close();
            }
            else
            {
                BeginInvoke(new MethodInvoker(CloseProgressForm));
            }
        }

        /// <summary>
        /// Runs on the import thread; a null argument does nothing. Finished is subscribed before
        /// reading starts, so the reader's completion reaches reader_Finished.
        /// </summary>
        public static void ImportTSCConfiguration(object tscFileName)
        {
            if (tscFileName != null)
            {
                Trace.TraceEvent("Importing thread begins...");

                TSCReader tscReader = new TSCReader();
                tscReader.Finished += new TSCReaderEndEventHandler(reader_Finished);
                tscReader.ReadTSCConfigFile((string)tscFileName);

                Trace.TraceEvent("Importing thread finished.");
            }
        }

        /// <summary>
        /// Only a FINISHED status starts mapping and sets the save name; every status, including
        /// failures, resets the duplicate dialog's flags.
        /// </summary>
        private static void reader_Finished(object sender, TSCReaderEventArgs e)
        {
            //Finish
            if (e.Status == ReadStatus.FINISHED)
            {
                // Mapping runs on its own thread while the session is marked as new and modified
                // here.
                Thread mappingThread = new Thread(BeginMapping);
                mappingThread.Start();

                SetActiveSessionWithoutUpdates("<New Unsaved Session>", "");

                SetModifiedSession(true, false);


                // Builds the default save name by cutting the name at the first occurrence of its
                // extension: for "site.tsc" the extension ".tsc" is found at index 4, giving
                // "site".
                if (frmTallySystem.mainFormControl.importDialog.FileName != "")
                {
                    FileInfo info = new FileInfo(frmTallySystem.mainFormControl.importDialog.FileName);

                    string ext = info.Extension;
                    string name = info.Name;
                    if (ext != null && ext != "")
                    {
                        int index = name.IndexOf(ext);

                        name = name.Substring(0, index);
                    }

                    frmTallySystem.mainFormControl.saveDialog.FileName = name;
                }
            }

            duplicateDialog.ResetAllFlags();
        }

        /// <summary>
        /// Invoke waits for the UI thread, so the source grid is detached before the caller starts
        /// changing the tables behind it.
        /// </summary>
        private static void UnbindSourceTableDataSource()
        {
            if (!mainFormControl.InvokeRequired)
            {
                GetGridView(GridType.SOURCE).DataSource = null;
            }
            else
            {
                mainFormControl.Invoke(new MethodInvoker(UnbindSourceTableDataSource));
            }
        }

        /// <summary>
        /// Points the source grid back at Tables.sourceList, marshalled to the UI thread the same
        /// way as the unbind.
        /// </summary>
        private static void RebindSourceTableDataSource()
        {
            if (!mainFormControl.InvokeRequired)
            {
                GetGridView(GridType.SOURCE).DataSource = Tables.sourceList;
            }
            else
            {
                mainFormControl.Invoke(new MethodInvoker(RebindSourceTableDataSource));
            }
        }

        /// <summary>
        /// Runs on the mapping thread. Passive validation is switched off on every grid while the
        /// tables are mapped and switched back on afterwards, and the source grid stays detached
        /// for the same span.
        /// </summary>
        public static void BeginMapping()
        {
            int stepCount = 1;
            int totalSteps = 9;

            UnbindSourceTableDataSource();
            foreach (DynamicTableGridView gridView in gridViewList)
            {
                gridView.PassiveValidate = false;
            }

            progressForm.SetStatusMessage("Mapping Resource Devices...");
            // stepCount++ passes the current value and then increments it, so the first report
            // shows step 1 of 9 and the ninth shows 9 of 9.
            progressForm.DisplayProgress(ProgressState.MAPPING, stepCount++, totalSteps);
            tscTables.MapResourceDevices();

            progressForm.SetStatusMessage("Mapping Resource Items...");
            progressForm.DisplayProgress(ProgressState.MAPPING, stepCount++, totalSteps);
            tscTables.MapResourceItems();

            progressForm.SetStatusMessage("Mapping Interconnects...");
            progressForm.DisplayProgress(ProgressState.MAPPING, stepCount++, totalSteps);
            tscTables.MapInterconnects();

            progressForm.SetStatusMessage("Mapping Resource Outputs...");
            progressForm.DisplayProgress(ProgressState.MAPPING, stepCount++, totalSteps);
            tscTables.MapResourceOutputs();

            progressForm.SetStatusMessage("Mapping Monitor Walls...");
            progressForm.DisplayProgress(ProgressState.MAPPING, stepCount++, totalSteps);
            tscTables.MapMonitorWalls();

            progressForm.SetStatusMessage("Mapping Display Units...");
            progressForm.DisplayProgress(ProgressState.MAPPING, stepCount++, totalSteps);
            tscTables.MapDisplayUnits();

            progressForm.SetStatusMessage("Mapping Parallel Inputs...");
            progressForm.DisplayProgress(ProgressState.MAPPING, stepCount++, totalSteps);
            tscTables.MapGPIInputs();

            progressForm.SetStatusMessage("Mapping GPI Outputs...");
            progressForm.DisplayProgress(ProgressState.MAPPING, stepCount++, totalSteps);
            tscTables.MapGPIOutputs();

            progressForm.SetStatusMessage("Mapping Subroutines (Global Expressions)...");
            progressForm.DisplayProgress(ProgressState.MAPPING, stepCount++, totalSteps);
            tscTables.MapGlobalExpressions();

            // The device availability list is refreshed once, after every mapping step has
            // finished.
            mainFormControl.UpdateAvailabilityResourceDeviceList();

            //506
            RebindSourceTableDataSource();

            foreach (DynamicTableGridView gridView in gridViewList)
            {
                gridView.PassiveValidate = true;
            }

            //00020 Finish
            mainFormControl.ResetCurrentColumnPageForGridViews();

            // The main form is focused and the progress form hidden only if the progress form is
            // still open.
            if (progressForm.IsOpen())
            {
                mainFormControl.BringIntoFocus();
                progressForm.HideProgressForm();
            }
        }
    }
}
