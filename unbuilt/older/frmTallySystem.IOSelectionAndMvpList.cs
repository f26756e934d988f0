/*
 * Handles the editing tools of the tally console's main form: picking switcher and router inputs
 * or outputs for grid cells, rebuilding the per-device dynamic columns, resizing panels, the
 * shutdown sequence, and editing a port device's MVP IP address list. A cell click in the signal
 * or destination grid builds a dynamic column name, and DisplayIOSelectionForm parses it back into
 * a device name and level. It then fills a selector dialog from that device's resource IO spec and
 * writes the chosen IO back into the clicked cell. UpdateSwitcherRouterDynamicColumns marks every
 * dynamic column inactive, reactivates or adds one per current device or level, and then removes
 * the columns left inactive. The MVP handlers all act on the PortDevice behind the current row of
 * portDeviceGridView and finish by calling portDeviceConfigPanel_MVPList_CellChangeLogic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using GlassButton.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Linq;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Timers;


namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        #region Resource IO List Form for "destGridView" and "signalGridView"
        
        // This first method is to localize this DisplayIOSelectionForm method to the parent form "frmTallySystem"
        // that contains all the required data structures and contexts.
        private void DisplayIOSelectionForm(DynamicTableGridView tgv, string dynamicColumnName, IOListType listType, bool addUserDefinedIONames)
        {
            // When IO selection is turned off in the configuration, a click never opens a
            // selector.
            if (Config.DisableIOSelection)
            {
                return;
            }
            // The selector is only shown and disposed in the GetIOCount block at the end; the
            // early returns below leave this method without displaying it.
            frmResourceIOSelector resForm = new frmResourceIOSelector();
            int bracketStart, bracketEnd, rangeStart, rangeEnd;
            string resBase, resRange;
            string switcherRouterName = "";
            string ioName = "";
            string levelSpecification = "";
            // The outputs of the two Utils parsing calls below are collected in these locals.
            string outputSuffix = ""; // note currently outputSuffix isn't used outside of Destination IO processing.

            // The column name is decoded in two stages: first into the IO name, then into a device
            // name, an optional level specification and an output suffix.
            Utils.ReadDynamicColumnName(dynamicColumnName, ref ioName);
            Utils.ReadSwitcherRouterName(ioName, ref switcherRouterName, ref levelSpecification, ref outputSuffix);

            // Without a device name there is no spec to look up, so nothing is shown.
            if (String.IsNullOrEmpty(switcherRouterName))
            {
                return;
            }

            // If no switcher or router has this name, nothing is added to the selector and the
            // display step below is left to the GetIOCount check.
            TopologyObject item = Tables.GetSwitcherRouterEntry(switcherRouterName);
            if (item != null)
            {
                // The resource device info supplies the DeviceID used to find the IO spec; a
                // device without it gets no list.
                ResourceDeviceTemplate.ResourceDeviceInfo resourceInfo = item.GetResourceDeviceInfo();
                if (resourceInfo == null)
                {
                    return;
                }
                // listType chooses between the spec's input names and its output names.
                ResourceIO.ResourceIOSpec spec = ResourceIO.GetResourceIOSpec(resourceInfo.DeviceID);
                string[] ioNameList = (string[])(listType == IOListType.INPUT ? spec.InputList : spec.OutputList);
                // An empty or missing name list skips the spec entries, but the user-defined IO
                // names below can still be added.
                if (ioNameList != null && ioNameList.Length > 0)
                {
                    List<object> resIOList = new List<object>();
                    // Each entry is written as "device::name" and followed by "[level]" when a
                    // level was given, which is the same form SelectInputOutput uses below to
                    // preselect the current value.
                    string switcherRouterAndLevelNames = switcherRouterName + "::";
                    string fullDynamicIndexLevelStr;

                    // For example, level "HD" gives the suffix "[HD]", while no level gives an
                    // empty suffix.
                    if (!String.IsNullOrEmpty(levelSpecification))
                    {
                        fullDynamicIndexLevelStr = '[' + levelSpecification + ']';
                    }
                    else
                    {
                        fullDynamicIndexLevelStr = "";
                    }

                    for (int j = 0; j < ioNameList.Length; j++)
                    {
                        string resName = ioNameList[j];
                        // Shorter names cannot hold a range and are listed as they are.
                        if (resName.Length >= 5) // shortest "input/output range specifier" example: "5[0-1]"
                        {
                            bracketStart = resName.IndexOf('[');
                            if (bracketStart >= 0)
                            {
                                // The dash is searched for only after the '[', so a dash in the
                                // base name is not taken as the range separator; at this point
                                // rangeEnd holds a character index, not a number.
                                rangeEnd = resName.IndexOf('-', bracketStart + 1);
                                bracketEnd = resName.IndexOf(']', bracketStart + 1);
                                // The range is expanded only when a dash lies between '[' and ']';
                                // with no ']' bracketEnd is -1 and the test fails, so the name is
                                // listed unchanged.
                                if (rangeEnd > bracketStart && rangeEnd < bracketEnd && bracketEnd > bracketStart)
                                {
                                    try
                                    {
                                        // Example: "In[1-3]" on device "R1" with level "HD" gives
                                        // base "In" with range 1 to 3, and produces "R1::In1[HD]",
                                        // "R1::In2[HD]" and "R1::In3[HD]".
                                        resBase = resName.Substring(0, bracketStart);
                                        resRange = resName.Substring(bracketStart + 1, rangeEnd - bracketStart - 1);
                                        string strRangeEnd = resName.Substring(rangeEnd + 1, bracketEnd - rangeEnd - 1);
                                        rangeStart = Convert.ToInt32(resRange);
                                        // rangeEnd is reused here and now holds the parsed upper
                                        // bound. If the start is greater than the end, the loop
                                        // below adds no entries for this name.
                                        rangeEnd = Convert.ToInt32(strRangeEnd); 
                                        for (int k = rangeStart; k <= rangeEnd; k++)
                                        {
                                            resIOList.Add(new IOSpecShort(switcherRouterAndLevelNames + resBase + k.ToString() + fullDynamicIndexLevelStr));
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // A range bound that is not a number makes Convert.ToInt32
                                        // throw before any entry is added, so the raw name is
                                        // listed once instead.
                                        Trace.WriteException(exc);
                                        resIOList.Add(new IOSpecShort(switcherRouterAndLevelNames + ioNameList[j] + fullDynamicIndexLevelStr));
                                    }
                                }
                                else
                                {
                                    resIOList.Add(new IOSpecShort(switcherRouterAndLevelNames + ioNameList[j] + fullDynamicIndexLevelStr));
                                }
                            }
                            else
                            {
                                resIOList.Add(new IOSpecShort(switcherRouterAndLevelNames + ioNameList[j] + fullDynamicIndexLevelStr));
                            }
                        }
                        else
                        {
                            resIOList.Add(new IOSpecShort(switcherRouterAndLevelNames + ioNameList[j] + fullDynamicIndexLevelStr));
                        }
                    }
                    // Every entry built from the spec list is passed to the selector in one call.
                    resForm.AddResourceInputOutputs(resIOList);
                }
                // Add user defined extended IO (e.g. "input 3g [1]" or "input 3g [2]") only if supported on this dynamic column index (level spec); currently DestinationDeviceOutput column only.
                if (listType == IOListType.INPUT)
                {
                    // The user-defined names come from the device's entry for this level and are
                    // written as "device::name" without a level suffix. Each is added through its
                    // own one-element list.
                    if (addUserDefinedIONames == true && item[levelSpecification]._resourceItemInList != null)
                    {
                        foreach (ResourceItemIO extIO in item[levelSpecification]._resourceItemInList)
                        {
                            List<object> resIOList = new List<object>();
                            resIOList.Add(new IOSpecShort(item.Name + "::" + extIO.Name));
                            resForm.AddResourceInputOutputs(resIOList);
                        }
                    }
                    // The selector title follows the list type; an IOListType that is neither
                    // INPUT nor OUTPUT gets neither user-defined names nor a title.
                    resForm.SetTitleInputOutput(frmResourceIOSelector.SelectionType.INPUT);
                }
                else if (listType == IOListType.OUTPUT)
                {
                    if (addUserDefinedIONames == true && item[levelSpecification]._resourceItemOutList != null)
                    {
                        foreach (ResourceItemIO extIO in item[levelSpecification]._resourceItemOutList)
                        {
                            List<object> resIOList = new List<object>();
                            resIOList.Add(new IOSpecShort(item.Name + "::" + extIO.Name));
                            resForm.AddResourceInputOutputs(resIOList);
                        }
                    }
                    resForm.SetTitleInputOutput(frmResourceIOSelector.SelectionType.OUTPUT);
                }
            }
            // Positioning, preselection and the modal dialog all happen only inside this block.
            if (resForm.GetIOCount() > 0) // don't show the input/output list if there aren't any resource device names to be shown
            {
                // Since the display height of the resource list form may exceed the display height of the main app,
                // we will explicitly determine whether to display the resource list below or above the current cell.
                Rectangle r = tgv.GetCellDisplayRectangle(tgv.CurrentCell.ColumnIndex, tgv.CurrentCell.RowIndex, true);
                // The cell's top-left corner is converted to screen coordinates so the selector
                // can be placed relative to it.
                Point cellLocation = tgv.PointToScreen(new Point(r.X, r.Y));
                int x = cellLocation.X;
                // By default the selector opens 50 pixels below the cell's top edge.
                int y = cellLocation.Y + 50;
                // Example: a cell at y 700 with a 300-high selector and a 800-high main form gives
                // y 750; 750 + 300 exceeds 800, so y becomes 750 - 400 = 350 and the selector ends
                // at 650, above the cell.
                if ((y + resForm.Height) > this.Height)
                {
                    y -= (resForm.Height + 50 + 50);
                }
                if (x + resForm.Width > this.Width)
                {
                    // A selector that would run past the right edge is pulled left so it ends
                    // BLANK_TAB pixels inside the main form's width.
                    x = this.Width - resForm.Width - BLANK_TAB;
                }
                Point formLocation = new Point(x, y);
                resForm.Location = formLocation;

                // check if a source name is present to find the index
                if (tgv.CurrentCell != null && tgv.CurrentCell.Value != null)
                {
                    // The current cell text is rebuilt into the same "device::value[level]" form
                    // used for the list entries, so the existing selection can be highlighted.
                    resForm.SelectInputOutput(new IOSpecShort(switcherRouterName + "::" + tgv.CurrentCell.Value.ToString() + (!String.IsNullOrEmpty(levelSpecification) ? '[' + levelSpecification + ']' : "")));
                }

                if (resForm.ShowDialog() == DialogResult.OK)
                {
                    // The row and column are saved before the cell is written, because setting
                    // CurrentCell to null below clears the current-cell reference.
                    IOSpec source = (IOSpec)resForm.SelectedObject;
                    int r1 = tgv.CurrentCell.RowIndex;
                    int c1 = tgv.CurrentCell.ColumnIndex;
                    if (source != null)
                    {
                        // The new-row placeholder has no bound item, so CurrentCell is cleared and
                        // AddNew creates one in the bound list before the value is written.
                        if (tgv.Rows[r1].IsNewRow)
                        {
                            tgv.CurrentCell = null;
                            ((IBindingList)tgv.DataSource).AddNew();
                        }
                        // Only the IO string of the chosen spec is stored in the cell.
                        tgv[c1, r1].Value = source.IO;
                        tgv.CurrentCell = null;
                    }
                }
                // The dialog is disposed whether or not a selection was made.
                resForm.Dispose();
            }
        }
        #endregion Resource IO List Form for "destGridView" and "signalGridView"

        #region Resource Input/Output Selection

        /// <summary>
        /// A click opens the selector only on data rows; header clicks have a negative row index.
        /// </summary>
        private void signalGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                // The origin IO column shows the origin device's outputs. The dynamic column name
                // is built from the row's OriginName so DisplayIOSelectionForm can parse the
                // device back out of it.
                if (e.ColumnIndex == SignalOriginIOColumn.Index)
                {
                    lastCellClicked = signalGridView[e.ColumnIndex, e.RowIndex];
                    // Existing, non-read-only rows only; because of short-circuiting, the new-row
                    // test runs before the cast, so the placeholder row, which has no bound item,
                    // is never indexed.
                    if (!lastCellClicked.IsInEditMode && !signalGridView.Rows[e.RowIndex].IsNewRow && !((Interconnect)((IList)signalGridView.DataSource)[e.RowIndex]).ReadOnly)
                    {
                        DisplayIOSelectionForm(signalGridView, Utils.MakeDynamicColumnName(signalGridView.DynamicColumnPrefix, 0, 0, Tables.interconnectList[e.RowIndex].OriginName), IOListType.OUTPUT, true);
                    }
                }
                else if (e.ColumnIndex >= signalGridView.DynamicColumnIndex && signalGridView.DynamicColumnIndex >= 0)
                {
                    lastCellClicked = signalGridView[e.ColumnIndex, e.RowIndex];
                    // Unlike the origin column, this also allows the new row; the ReadOnly cast is
                    // reached only for existing rows, because the new-row test comes first.
                    if (!lastCellClicked.IsInEditMode && (signalGridView.Rows[e.RowIndex].IsNewRow || !((Interconnect)((IList)signalGridView.DataSource)[e.RowIndex]).ReadOnly))
                    {
                        // The clicked column's own name already carries the device and level, so
                        // it is passed on directly.
                        DisplayIOSelectionForm(signalGridView, signalGridView.Columns[e.ColumnIndex].Name, IOListType.INPUT, true);
                    }
                }
            }
        }

        private void destGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the device output column of destination rows opens a selector.
            if (e.RowIndex >= 0 && e.ColumnIndex == DestDeviceOutputIOColumn.Index && e.RowIndex >= 0)
            {
                lastCellClicked = destGridView[e.ColumnIndex, e.RowIndex];
                if (!lastCellClicked.IsInEditMode && !destGridView.Rows[e.RowIndex].IsNewRow && !((Destination)((IList)destGridView.DataSource)[e.RowIndex]).ReadOnly)
                {
                    // The device is taken from the row's DeviceOutput, parsed by IOSpec into its
                    // ResourceDevice, and the selector lists that device's outputs.
                    DisplayIOSelectionForm(destGridView, Utils.MakeDynamicColumnName(destGridView.DynamicColumnPrefix, 0, 0, new IOSpec(Tables.destList[e.RowIndex].DeviceOutput).ResourceDevice), IOListType.OUTPUT, true);
                }
            }
        }

        #endregion Resource Input/Output Selection
        

        /// <summary>
        /// The enum value is used directly as the array index, so the order of GridType values must
        /// match the order of gridViewList.
        /// </summary>
        public static DynamicTableGridView GetGridView(GridType g)
        {
            return gridViewList[(int)g];
        }

        /// <summary>
        /// As with GetGridView, the order of TreeListType values must match treeViewList.
        /// </summary>
        public static MultiselectTreeView GetTreeView(TreeListType t)
        {
            return treeViewList[(int)t];
        }

        /// <summary>
        /// Each interconnect refreshes its level list against the given topology object.
        /// </summary>
        public void UpdateInterconnects(TopologyObject to)
        {
            for (int i = 0; i < Tables.interconnectList.Count; i++)
            {
                Tables.interconnectList[i].UpdateLevelList(to);
            }
        }
        /// <summary>
        /// Must run on the UI thread; calls from other threads are forwarded through Invoke with
        /// the same grid type.
        /// </summary>
        public void UpdateSwitcherRouterDynamicColumns(GridType gridType)
        {
            if (!this.InvokeRequired)
            {
                int i = 0;
                string newColName;
                DynamicTableGridView dtgv = GetGridView(gridType);
                // Every dynamic column starts out inactive; the loop below reactivates the ones
                // that still match a device, and the final loop removes the rest.
                dtgv.SetDynamicColumnsActive(false);
                DynamicColumnInfo dc, dci, dci1;
                // store a list of all switchers and routers sorted by device name (ascending order).
                Dictionary<string, int> sortedDevices = new Dictionary<string,int>();
                // The dictionary is keyed by device name, so only the first device with a given
                // name is kept and null names are skipped. The dictionary keeps no order; ordering
                // comes from OrderBy below.
                for (int j = 0; j < Tables.switcherRouterDeviceList.Count; j++)
                {
                    // The dictionary keeps each name's first list index, so a duplicate device
                    // name gets only one set of columns.
                    if (Tables.switcherRouterDeviceList[j].Name != null && !sortedDevices.ContainsKey(Tables.switcherRouterDeviceList[j].Name))
                    {
                        sortedDevices.Add(Tables.switcherRouterDeviceList[j].Name, j);
                    }
                }

                // Devices are handled in ascending name order, so newly added columns are appended
                // in that order.
                foreach (KeyValuePair<String, int> kvp in sortedDevices.OrderBy(pair => pair.Key))
                { 
                    TopologyObject to = Tables.switcherRouterDeviceList[kvp.Value]; 
               
                        if (to.GetDeviceType() == PortDeviceType.ROUTER)
                        {
                            // The device named by Session.DADeviceName gets no columns.
                            if (to.Name != Session.DADeviceName)
                            {
                                // only show Router destinations.
                                if (to.Levels.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(to.Name))
                                    {
                                        foreach (LevelNode ln in to.Levels.UniqueLevelList)
                                        {
                                            // During a level rename the old name is used for the
                                            // lookup, so the existing column is found and then
                                            // renamed instead of a new column being added.
                                            string levelName = ln.IsRename ? ln.OldName : ln.Name;
                                            newColName = to.Name + "[" + levelName + "]";
                                            dc = dtgv.FindDynamicColumnTarget(newColName);
                                            if (dc != null)
                                            {
                                                dci = dc;
                                                // An existing column and its child columns, from the
                                                // base column through the largest child index
                                                // column, are all marked active so the cleanup loop
                                                // keeps them.
                                                dci1 = dtgv.FindLargestChildIndexCol(dci.BaseIndex);
                                                for (int j = dci.ColumnIndex; j <= dci1.ColumnIndex; j++)
                                                {
                                                    dtgv.SetDynamicColumnActiveState(j, true);
                                                }
                                                // change the column header heading if a level rename operation is in progress.
                                                if (ln.IsRename)
                                                {
                                                    dtgv.RenameDynamicColumnLevelSpecifier(to.Name + "[" + levelName + "]", to.Name + "[" + ln.Name + "]");
                                                }
                                            }
                                            else
                                            {
                                                // A level with no matching column gets a new one
                                                // appended at the end of the grid.
                                                dtgv.AddDynamicColumn(dtgv.DynamicColumnPrefix, to.Name + "[" + levelName + "]");
                                                Trace.TraceEvent("Inserted table column: " + dtgv.Columns[dtgv.ColumnCount - 1].Name + " to router " + to.Name + " at idx " + i.ToString());
                                            }
                                        }
                                    }
                                }
                                // handle routers that do not have Levels (GV AMX, NMOS IS-04, ...)
                                else if (to.GetResourceDeviceInfo() != null && to.GetResourceDeviceInfo().OptionalLevel)
                                {
                                    // A router without levels gets a single column named after the
                                    // device, but only when its resource info says the level is
                                    // optional.
                                    newColName = to.Name;
                                    dc = dtgv.FindDynamicColumnTarget(newColName);
                                    if (dc != null)
                                    {
                                        dci = dc;
                                        dci1 = dtgv.FindLargestChildIndexCol(dci.BaseIndex);
                                        for (int j = dci.ColumnIndex; j <= dci1.ColumnIndex; j++)
                                        {
                                            dtgv.SetDynamicColumnActiveState(j, true);
                                        }
                                    }
                                    else
                                    {
                                        dtgv.AddDynamicColumn(dtgv.DynamicColumnPrefix, to.Name);
                                        Trace.TraceEvent("Added table column " + dtgv.Columns[dtgv.ColumnCount - 1].Name + " to router " + to.Name);
                                    }
                                }
                            }
                        }
                        else if (!string.IsNullOrEmpty(to.Name))
                        {
                            // only handle switchers with a device name
                            newColName = to.Name;
                            // Any device that is not a router and has a name gets a single column
                            // named after it, handled the same way as a router without levels.
                            dc = dtgv.FindDynamicColumnTarget(newColName);
                            if (dc != null)
                            {
                                dci = dc;
                                dci1 = dtgv.FindLargestChildIndexCol(dci.BaseIndex);
                                for (int j = dci.ColumnIndex; j <= dci1.ColumnIndex; j++)
                                {
                                    dtgv.SetDynamicColumnActiveState(j, true);
                                }
                            }
                            else
                            {
                                dtgv.AddDynamicColumn(dtgv.DynamicColumnPrefix, to.Name);
                                Trace.TraceEvent("Added table column " + dtgv.Columns[dtgv.ColumnCount - 1].Name + " to switcher " + to.Name);
                            }
                        }
                }
                // remove inactive DynamicColumns
                for (int j = 0; j < dtgv.DynamicColumnCount; j++)
                {
                    // Columns not reactivated above belong to devices or levels that no longer
                    // exist.
                    if (!dtgv.dynamicColumnList[j].Active)
                    {
                        dtgv.RemoveDynamicColumn(dtgv.dynamicColumnList[j].ColumnIndex);
                        // The index is stepped back so the same position is checked again, since
                        // entries after a removed column shift down.
                        j--;
                    }
                }
            }
            else
            {
                Invoke(new AddSwrRtrColumnsDelegate(UpdateSwitcherRouterDynamicColumns), new object[] { gridType });
            }
        }

        /// <summary>
        /// Fits the table panels and tab controls to the console panel.
        /// Expands tab height downward.
        /// </summary>
        public void frmTallySystem_Resize(object sender, EventArgs e)
        {
            // The table panels track the width of the console's right panel.
            tableControlPanel.Width = splitContainerConsole.Panel2.Width - BLANK_TAB;
            titlePanel.Width = splitContainerConsole.Panel2.Width - BLANK_TAB;
            resourceTableTab.Width = splitContainerConsole.Panel2.Width - 7;
            // The tab is stretched from its top down to the bottom of the right panel.
            resourceTableTab.Height = splitContainerConsole.Panel2.Height - resourceTableTab.Top;

            // Each wall control is sized to fill its tab below the control's top.
            monitorWallControl.Height = monWallGridTab.Size.Height - monitorWallControl.Top;
            CPLayoutWall.Height = CPLayoutGridTab.Size.Height - CPLayoutWall.Top;
            tallyMapWall.Height = tallyMapGridTab.Size.Height - tallyMapWall.Top;
            if (tallyMapControl != null)
            {
                // With a frozen axis, both scroll positions are reset to zero before the freeze is
                // reapplied, with drawing suspended so the intermediate states are not painted.
                if (tallyMapControl.FreezeAxisFlag)
                {
                    Utils.SuspendDrawing(tallyMapControl);
                    Utils.SuspendDrawing(tallyMapControl.GridControl);
                    tallyMapControl.GridControl.AutoScrollPosition = new Point(0, 0);
                    tallyMapControl.GridControl.MoveHorizontalScroll(0);
                    tallyMapControl.GridControl.MoveVerticalScroll(0);
                    tallyMapControl.FreezeAxis(tallyMapControl.FreezeAxisFlag);
                    Utils.ResumeDrawing(tallyMapControl.GridControl);
                    Utils.ResumeDrawing(tallyMapControl);
                }
                // The tally map's total size is recalculated after every resize, frozen or not.
                tallyMapControl.UpdateTotalControlSize();
                tallyMapControl.Refresh();
            }
        }

        private void frmTallySystem_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The registry value replaces the in-memory prompt setting only if it exists.
            object prmp_saveConfig = Config.LoadConfigRegSetting_Bool("PromptSaveConfigOnExit");
            if (prmp_saveConfig != null)
            {
                Config.ShowSaveConfigOnExitPrompt = Convert.ToBoolean(prmp_saveConfig);
            }

            // disable use of the mouse wheel to change Server/Tsi Connection selection
            FormCloseInProgress = true;

            // On a normal exit, unsaved changes are handled here; after an application error the
            // save-session dialog is shown instead.
            if (!isAppError)
            {
                // first prompt unsaved session changes
                if (Session.Modified)
                {
                    // Yes saves, No closes without saving, and Cancel keeps the form open.
                    if (Config.ShowSaveConfigOnExitPrompt)
                    {
                        DialogResult result1 = MessageBox.Show
                        (
                            "Save changes to current session before exiting application?",
                            "Save Session (" + Utils.GetFileName(Session.Filename) + ")",
                            MessageBoxButtons.YesNoCancel,
                            MessageBoxIcon.Warning
                        );

                        if (result1 == DialogResult.Yes)
                        {
                            // When Save is disabled in the menu, the Save As handler runs instead.
                            if (Config.DisableSaveInMenu)
                            {
                                saveAsToolStripMenuItem_Click(sender, e);
                            }
                            else
                            {
                                saveToolStripMenuItem_Click(sender, e);
                            }
                        }
                        else if (result1 == DialogResult.Cancel)
                        {
                            // Cancelling stops the close before any shutdown step below has run.
                            e.Cancel = true;
                            return;
                        }
                    }
                    else if (Config.AutoSaveConfigOnExit)
                    {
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
            }
            else
            {
                ShowSaveSessionDialog();
            }

            object prmp_saveDefaultConfig = Config.LoadConfigRegSetting_Bool("PromptSetDefaultConfigOnExit");
            if (prmp_saveDefaultConfig != null)
            {
                Config.ShowSetDefaultConfigOnExitPrompt = Convert.ToBoolean(prmp_saveDefaultConfig);
            }

            // prompt user to save current session as a startup session prior to exiting
            if (!isAppError)
            {
                // Only a session saved to a file can become the startup session, and the question
                // is asked only when its file or TSI name differs from the stored startup values.
                if (Session.Filename != "<New Unsaved Session>" && !String.IsNullOrEmpty(Session.Filename))
                {
                    if (Config.GetStartupSessionFile(false) != Session.Filename || (Config.StartupSessionTsiName != Session.RemoteSessionTSIName))
                    {
                        if (Config.ShowSetDefaultConfigOnExitPrompt)
                        {
                            DialogResult result1 = MessageBox.Show
                            (
                                "Load this session on startup the next time Tally System Console 3.5 is executed?",
                                "Load Session On Startup",
                                MessageBoxButtons.YesNoCancel,
                                MessageBoxIcon.Question
                            );
                            if (result1 == DialogResult.Cancel)
                            {
                                // Cancel here also keeps the form open, although the session save
                                // above may already have happened.
                                e.Cancel = true;
                                return;
                            }
                            else if (result1 == DialogResult.Yes)
                            {
                                Config.SetStartupSessionFile(Session.RemoteSessionTSIName, Session.Filename, true);
                                // The startup TSI name is recorded only when configurations are
                                // sent to Redis; otherwise it is cleared.
                                Config.StartupSessionTsiName = (Config.SendCFGToRedis ? Session.RemoteSessionTSIName : "");
                            }
                         }
                        else if (Config.AutoSetDefaultConfigOnExit)
                        {
                            // With the prompt turned off, AutoSetDefaultConfigOnExit sets the
                            // startup session without asking.
                            Config.SetStartupSessionFile(Session.RemoteSessionTSIName, Session.Filename, true);
                            Config.StartupSessionTsiName = (Config.SendCFGToRedis ? Session.RemoteSessionTSIName : "");
                            Utils.WriteDebugOutput01("StartupSessionTSI " + Config.StartupSessionTsiName + " " + Session.RemoteSessionTSIName + " " + Utils.__LINE__() + " " + Utils.__FUNCTION__() + " ");
                        }

                    }
                }
            }

            // Shutdown timer threads...
            tmr_CheckMenuColumns.Stop();

            // From here on the close cannot be cancelled; settings are saved before the
            // connections and data sources are torn down.
            Config.SaveAppRegistrySettings();
            InitializeSettingsFile();

            applicationShuttingDown = true;
            e.Cancel = false;
            SetCellContentValidation(false);

            // Blocks the UI thread until a running configuration load thread has finished.
            if (t_LoadTSCConfiguration != null && t_LoadTSCConfiguration.IsAlive)
            {
                t_LoadTSCConfiguration.Join();
            }
            // Likewise waits for a UDP shutdown task that is still running.
            if (cfgFormUDPShutdownTask != null && !cfgFormUDPShutdownTask.IsCompleted && !cfgFormUDPShutdownTask.IsFaulted && !cfgFormUDPShutdownTask.IsCanceled)
            {
                cfgFormUDPShutdownTask.Wait();
            }
            // disconnect all TSI connections
            foreach (TSISystem tsi in TSISystemList.tsiSystemList)
            {
                // Discovery is stopped on every known TSI system, connected or not.
                tsi.StopTSIDiscoveryProcess();
            }
            List<TSISystem> tsiList = currentTSIConnections.GetCurrentConnections();
            Trace.TraceEvent("# of current TSI connections to shutdown: " + tsiList.Count.ToString());
            if (tsiList.Count > 0)
            {
                // The session is disconnected only when at least one TSI connection is open.
                DisconnectSession(Utils.__FUNCTION__(), Utils.__LINE__());
            }
            if (currentGridView != null)
            {
                // need this, otherwise it crashes on exit
                currentGridView.CurrentCell = null;
            }
            // Data sources are removed after the current cell has been cleared.
            RemoveDataSources();
            if (Config.UploadTc2FileOnExit && !isAppError)
            {
                // The remote session upload happens only on a normal exit, and only when
                // UploadTc2FileOnExit is set.
                SendRemoteSessionUpdate(this, false, true);
            }

            // delete temp folder and its contents
            Config.CloseTempFolder();

            // close & delete aux tally list working files, and shutdown Redis subscription thread
            if (ExtensionFileChangeEvent != null)
            {
                ExtensionFileChangeEvent.UnsubscribeFromRedis();
            }

            // write any saved errors to 'Console Error Log.txt'
            Utils.checkErrorLog();

            if (isAppError)
            {
                Utils.WriteDebugOutput12("Environment Exit", Utils.__FUNCTION__(), Utils.__LINE__(), 8,true, true, true );
                // After an application error the process exits here with code -1, so the window
                // position below is not saved.
                Environment.Exit(-1);
            }
            isAppError = false;

            SaveWindowPosition();
        }

        #region MVP IP Address Tool Strip Event handlers

        /// <summary>
        /// Each MVP handler acts on the PortDevice bound to the current row of portDeviceGridView.
        /// </summary>
        private void mvpIPAddButton_Click(object sender, EventArgs e)
        {
            if (portDeviceGridView.CurrentRow != null)
            {
                BindingList<PortDevice> bl = (BindingList<PortDevice>)portDeviceGridView.DataSource;
                if (bl != null && bl.Count > 0 && portDeviceGridView.CurrentRow.Index >= 0)
                {
                    PortDevice portDevice = bl[portDeviceGridView.CurrentRow.Index];
                    // An empty entry is rejected with a message, and the panel logic is not run.
                    if (mvpIPEditBox.Text == null || mvpIPEditBox.Text == "")
                    {
                        MessageBox.Show("An IP address must be entered first.", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    IPAddress ip = new IPAddress(mvpIPEditBox.Text);
                    // An invalid address shows an error and returns without running the panel
                    // logic.
                    if (ip.IsValidAddress())
                    {
                        // An address already in the list is ignored without a message.
                        if (!portDevice.MVPIPAddressList.Contains(mvpIPEditBox.Text))
                        {
                            portDevice.MVPIPAddressList.Add(mvpIPEditBox.Text);
                            // The last index is selected because that is where the address was
                            // just appended.
                            mvpIPListBox.SelectedIndex = portDevice.MVPIPAddressList.Count - 1;
                            mvpIPEditBox.Text = "";
                            SetModifiedSession(true);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Invalid IP address entered.", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    portDeviceConfigPanel_MVPList_CellChangeLogic();
                }
            }
        }

        /// <summary>
        /// Adds a copy of the selected address with its last octet increased by one.
        /// </summary>
        private void mvpIPIncrementButton_Click(object sender, EventArgs e)
        {
            if (portDeviceGridView.CurrentRow != null)
            {
                BindingList<PortDevice> bl = (BindingList<PortDevice>)portDeviceGridView.DataSource;
                if (bl != null && bl.Count > 0 && portDeviceGridView.CurrentRow.Index >= 0)
                {
                    PortDevice portDevice = bl[portDeviceGridView.CurrentRow.Index];
                    if (mvpIPListBox.SelectedIndex >= 0)
                    {
                        IPAddress ip = new IPAddress(mvpIPListBox.Items[mvpIPListBox.SelectedIndex].ToString());
                        if (ip.IsValidAddress())
                        {
                            // The octet form of the address is used, and the port is added back
                            // below when the address has one.
                            string ipAddress = ip.GetOctetAddress();
                            int i = ipAddress.LastIndexOf('.');
                            int j = Convert.ToInt32(ipAddress.Substring(i + 1));
                            if (j + 1 > 255)
                            {
                                j = 0;
                            }
                            else
                            {
                                j++;
                            }
                            ipAddress = ipAddress.Substring(0, i) + '.' + j.ToString();
                            if (ip.HasPort())
                            {
                                ipAddress += ":" + ip.PortValue;
                            }
                            // If the incremented address already exists, it is selected in the
                            // list box instead of being added again.
                            if (!portDevice.MVPIPAddressList.Contains(ipAddress))
                            {
                                portDevice.MVPIPAddressList.Add(ipAddress);
                                mvpIPListBox.SelectedIndex = portDevice.MVPIPAddressList.Count - 1;
                                mvpIPEditBox.Text = "";
                                SetModifiedSession(true);
                            }
                            else
                            {
                                for (int k = 0; k < mvpIPListBox.Items.Count; k++)
                                {
                                    if (mvpIPListBox.Items[k].ToString() == ipAddress)
                                    {
                                        mvpIPListBox.SelectedIndex = k;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show("Unable to auto-increment a non-valid IP address", "MVP IP Address", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    else
                    {
                        MessageBox.Show("No IP address selected to auto-increment", "MVP IP Address", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    // The panel logic runs here even when a message box was shown.
                    portDeviceConfigPanel_MVPList_CellChangeLogic();
                }
            }
        }

        private void mvpIPPasteButton_Click(object sender, EventArgs e)
        {
            // Only text clipboard data is used; any other format leaves the list unchanged.
            object clipBoard = Clipboard.GetDataObject().GetData(DataFormats.Text);
            if (clipBoard != null)
            {
                string copyText = clipBoard.ToString();
                // Removing a single trailing line break stops a copied list from ending in an
                // empty line.
                if (copyText.EndsWith("\r\n"))
                {
                    copyText = copyText.Substring(0, copyText.Length - 2);
                }
                else if (copyText.EndsWith("\n"))
                {
                    copyText = copyText.Substring(0, copyText.Length - 1);
                }
                string[] clipboardLines = copyText.Replace("\r\n", "\n").Split(new char[] { '\n' });
                if (portDeviceGridView.CurrentRow != null)
                {
                    BindingList<PortDevice> bl = (BindingList<PortDevice>)portDeviceGridView.DataSource;
                    if (bl != null && bl.Count > 0 && portDeviceGridView.CurrentRow.Index >= 0)
                    {
                        PortDevice portDevice = bl[portDeviceGridView.CurrentRow.Index];
                        for (int i = 0; i < clipboardLines.Length; i++)
                        {
                            // Each line is trimmed and kept only if it is a valid address not
                            // already in the list; other lines are skipped without a message.
                            string s = clipboardLines[i].Trim();
                            IPAddress ip = new IPAddress(s);
                            if (ip.IsValidAddress() && !portDevice.MVPIPAddressList.Contains(s))
                            {
                                portDevice.MVPIPAddressList.Add(s);
                                mvpIPListBox.SelectedIndex = portDevice.MVPIPAddressList.Count - 1;
                                mvpIPEditBox.Text = "";
                                SetModifiedSession(true);
                            }
                        }
                        portDeviceConfigPanel_MVPList_CellChangeLogic();
                    }
                }
            }

        }

        /// <summary>
        /// Removes the first list entry whose text matches the selected list box item.
        /// </summary>
        private void mvpIPRemoveButton_Click(object sender, EventArgs e)
        {
            if (portDeviceGridView.CurrentRow != null)
            {
                BindingList<PortDevice> bl = (BindingList<PortDevice>)portDeviceGridView.DataSource;
                if (bl != null && bl.Count > 0 && portDeviceGridView.CurrentRow.Index >= 0)
                {
                    PortDevice portDevice = bl[portDeviceGridView.CurrentRow.Index];
                    if (mvpIPListBox.SelectedIndex >= 0)
                    {
                        portDevice.MVPIPAddressList.Remove(mvpIPListBox.Items[mvpIPListBox.SelectedIndex].ToString());
                        SetModifiedSession(true);
                    }
                    portDeviceConfigPanel_MVPList_CellChangeLogic();
                }
            }
        }

        /// <summary>
        /// Pressing Enter in the edit box does the same as the Add button.
        /// </summary>
        private void mvpIPEditBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                mvpIPAddButton_Click(sender, e);
            }
        }

        /// <summary>
        /// Refreshes every control bound to a grid's data by calling ResetBindings, after casting
        /// the DataSource to the BindingList type that matches its table.
        /// </summary>
        private void ResetBindingList(DynamicTableGridView tgv)
        {
            if (tgv != null)
            {
                // DataSource is compared by reference with each table list, so the first match
                // decides the cast. The control expression lists are compared with their
                // unfiltered lists, the last three branches match on the grid itself, and a grid
                // that matches nothing is left as it is.
                if (tgv.DataSource == Tables.sourceList)
                {
                    ((BindingList<Source>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.destList)
                {
                    ((BindingList<Destination>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.interconnectList)
                {
                    ((BindingList<Interconnect>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.switcherRouterDeviceList)
                {
                    ((BindingList<TopologyObject>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.umdDeviceList)
                {
                    ((BindingList<UMDDevice>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.gpiOutList)
                {
                    ((BindingList<GPIOutput>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.interfaceDevice4211List)
                {
                    ((BindingList<Parallel4211Device>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.interfaceDevice4212List)
                {
                    ((BindingList<Parallel4212Device>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.interfaceDeviceRCPList)
                {
                    ((BindingList<RCPDevice>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.interfaceDeviceEmberPlusList)
                {
                    ((BindingList<ParallelEmberPlusDevice>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.interfaceDeviceGrassValleyLDKList)
                {
                    ((BindingList<ParallelGrassValleyLDKDevice>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.interfaceDeviceModbusRtuList)
                {
                    ((BindingList<ParallelModbusRtuDevice>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.interfaceDeviceModbusAsciiList)
                {
                    ((BindingList<ParallelModbusAsciiDevice>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.interfaceDeviceSmpte2110List)
                {
                    ((BindingList<ParallelSmpte2110Device>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.interfaceDeviceFutureList)
                {
                    ((BindingList<ParallelFutureDevice>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.umdControlExpList.GetUnfilteredList())
                {
                    ((BindingList<UMDControlExpression>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.gpiControlExpList.GetUnfilteredList())
                {
                    ((BindingList<GPIOutputControlExpression>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.LEDControlExpList.GetUnfilteredList())
                {
                    ((BindingList<LEDControlExpression>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.tallyTypeList)
                {
                    ((BindingList<TallyType>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.legacyTallyAreaList || tgv.DataSource == Tables.multiCRTallyAreaList)
                {
                    ((BindingList<TallyArea>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == PortDeviceList.allPortDeviceList ||
                         tgv.DataSource == PortDeviceList.swrPortDeviceList ||
                         tgv.DataSource == PortDeviceList.rtrPortDeviceList ||
                         tgv.DataSource == PortDeviceList.umdPortDeviceList ||
                         tgv.DataSource == PortDeviceList.lcpPortDeviceList ||
                         tgv.DataSource == PortDeviceList.gpiPortDeviceList)
                {
                    ((BindingList<PortDevice>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == TSISystemList.tsiSystemList)
                {
                    ((BindingList<TSISystem>)tgv.DataSource).ResetBindings();
                }
                else if (tgv.DataSource == Tables.outputControlExpList.GetUnfilteredList())
                {
                    ((BindingList<ControlExpression>)tgv.DataSource).ResetBindings();
                }
                else if (tgv == resIOGridView)
                {
                    ((BindingList<ResourceItemIO>)tgv.DataSource).ResetBindings();
                }
                else if (tgv == globExpGridView)
                {
                    ((BindingList<GlobalExpression>)tgv.DataSource).ResetBindings();
                }
                else if (tgv == RCPButtonGroupsGridView)
                {
                    ((BindingList<RCPButtonGroup>)tgv.DataSource).ResetBindings();
                }
            }
        }

        #endregion MVP IP Address Tool Strip Event handlers

    }
}
