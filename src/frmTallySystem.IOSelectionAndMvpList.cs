/*
 * Lets the user pick switcher/router inputs and outputs for grid cells, rebuilds the per-device
 * dynamic columns of a grid, and lays out the form on resize. It also runs the save prompts and
 * shutdown steps when the form closes, edits the MVP IP address list of the selected port device,
 * and forces a grid to redraw by resetting its binding list. A cell click passes a dynamic column
 * name to DisplayIOSelectionForm, which parses out the device and level. It fills a selector
 * dialog from that device's IO spec and writes the chosen IO back into the bound row. All of these
 * methods read and change the shared Tables lists, Session and Config, so their effects show up in
 * every grid bound to those lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Security.Cryptography;
using TallyConsoleApplication;
using TallyConsoleApplication.Components;
using StackExchange.Redis;

using Microsoft.Win32;
using System.Net;


namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {

        /// <summary>
        /// Opens the IO selector for the current cell of tgv. dynamicColumnName must be in the form
        /// Utils.MakeDynamicColumnName produces so the device and level can be parsed back out.
        /// listType picks the device's input or output list, and addUserDefinedIONames also offers
        /// the names defined on the device's level entry. Nothing is written unless the user
        /// confirms with OK and a selection exists.
        /// </summary>
        private void DisplayIOSelectionForm(DynamicTableGridView tgv, string dynamicColumnName, IOListType listType, bool addUserDefinedIONames)
        {
            // When IO selection is turned off in config, clicks on IO cells do nothing.
            if (Config.DisableIOSelection)
            {
                return;
            }

            frmResourceIOSelector f = new frmResourceIOSelector();
            int openIdx, closeIdx, dashIdx,startIdx,stopIdx;
            string startText, stopText;
            string switcherRouterDevice = "";
            string originalColName = "";
            string levelSpec = "";
            string excludeIndexSpec = "";

            //remove the index portion e.g AUX 1 [0] to just get AUX [1] so we can match against the switch router name
            Utils.ReadDynamicColumnName(dynamicColumnName, ref originalColName);
            // The device name and level read here shape every entry's text. The level becomes a
            // "[level]" suffix, and an empty device name ends the method before any dialog opens.
            Utils.ReadSwitcherRouterName(originalColName, ref switcherRouterDevice, ref levelSpec, ref excludeIndexSpec);

            if (string.IsNullOrEmpty(switcherRouterDevice))
            {
                return;
            }

            // When no device entry is found, the list building is skipped. The dialog then opens
            // only if GetIOCount reports entries.
            TopologyObject swr = Tables.GetSwitcherRouterEntry(switcherRouterDevice);
            if (swr != null)
            {
                ResourceDeviceTemplate.ResourceDeviceInfo swrInfo = swr.GetResourceDeviceInfo();
                if (swrInfo == null)
                {
                    return;
                }
                // The IO names come from the spec registered for the device's template ID, not
                // from the topology object itself.
                ResourceIO.ResourceIOSpec ioSpec = ResourceIO.GetResourceIOSpec(swrInfo.DeviceID);
                string[] list;
                if (listType == IOListType.INPUT)
                {
                    list = ioSpec.InputList;
                }
                else
                {
                    list = ioSpec.OutputList;
                }

                if (list != null && list.Length > 0)
                {
                    List<object> objList = new List<object>();
                    // Every entry is written as "device::io[level]", the same form used for
                    // pre-selection below, so that the selector can match the current cell value.
                    string swrName = switcherRouterDevice + "::";
                    string excludeIndex;
                    if (!string.IsNullOrEmpty(levelSpec))
                    {
                        excludeIndex = "[" + levelSpec + "]";
                    }
                    else
                    {
                        excludeIndex = "";
                    }

                    for (int i = 0; i < list.Length; ++i)
                    {
                        string io = list[i];
                        // A range needs at least five characters, as in "[1-2]". Shorter names
                        // can't hold one and are added as they are.
                        if (io.Length >= 5)
                        {
                            openIdx = io.IndexOf('[');
                            if (openIdx >= 0)
                            {
                                dashIdx = io.IndexOf('-', openIdx + 1);
                                closeIdx = io.IndexOf(']', openIdx + 1);
                                // The entry is expanded only when a dash lies between the first
                                // '[' and the next ']'. A missing ']' gives closeIdx -1, which
                                // fails this check, so the name is added unchanged.
                                if (dashIdx > openIdx && dashIdx < closeIdx && closeIdx > openIdx)
                                {
                                    try
                                    {
                                        // Example: io "IN[1-3]" on device "SW1" with level "V"
                                        // gives startText "IN", startIdx 1 and stopIdx 3. The loop
                                        // below then adds "SW1::IN1[V]", "SW1::IN2[V]" and
                                        // "SW1::IN3[V]".
                                        startText = io.Substring(0, openIdx);
                                        startIdx = Convert.ToInt32(io.Substring(openIdx + 1, (dashIdx - openIdx) - 1));
                                        stopText = io.Substring(dashIdx + 1, (closeIdx - dashIdx) - 1);
                                        stopIdx = Convert.ToInt32(stopText);

                                        // Both bounds are inclusive, so "[5-5]" adds the single
                                        // entry 5.
                                        for (int j = startIdx; j <= stopIdx; j++)
                                        {
                                            objList.Add(new IOSpecShort(swrName + startText + j.ToString() + excludeIndex));
                                        }
                                    }
                                    catch (Exception e)//@formatter:off  
                                    {
                                        // Bounds that aren't integers make Convert.ToInt32 throw.
                                        // The exception is logged and the entry is offered as its
                                        // raw, unexpanded text.
                                        Trace.WriteException(e, false, false, "", "", ""); //@formatter:on
                                        objList.Add(new IOSpecShort(swrName + list[i] + excludeIndex));
                                    }
                                }
                                else
                                {
                                    objList.Add(new IOSpecShort(swrName + list[i] + excludeIndex));
                                }
                            }
                            else
                            {
                                objList.Add(new IOSpecShort(swrName + list[i] + excludeIndex));
                            }
                        }
                        else
                        {
                            objList.Add(new IOSpecShort(swrName + list[i] + excludeIndex));
                        }
                    } //end for()

                    // The whole built list is handed to the dialog in one call, after the loop has
                    // finished.
                    f.AddResourceInputOutputs(objList);
                }

                if (listType == IOListType.INPUT)
                {
                    // add the user defined input names for the selected RENAME'd col if necessary

                    if (addUserDefinedIONames && swr[levelSpec]._resourceItemInList!=null)
                    {
                        foreach (ResourceItemIO rsrcIO in swr[levelSpec]._resourceItemInList)
                        {
                            List<object> objList = new List<object>();
                            objList.Add(new IOSpecShort(swr.Name + "::" + rsrcIO.Name));
                            f.AddResourceInputOutputs(objList);
                        }
                    }
                    // The title is set after the lists are filled, whichever lists were added.
                    f.SetTitleInputOutput(frmResourceIOSelector.SelectionType.INPUT);
                }
                else if (listType == IOListType.OUTPUT)
                {
                    //add the user defined output names
                    if (addUserDefinedIONames && swr[levelSpec]._resourceItemOutList != null)
                    {
                        foreach (ResourceItemIO rsrcIO in swr[levelSpec]._resourceItemOutList)
                        {
                            List<object> objList = new List<object>();
                            objList.Add(new IOSpecShort(swr.Name + "::" + rsrcIO.Name));
                            f.AddResourceInputOutputs(objList);
                        }
                    }
                    f.SetTitleInputOutput(frmResourceIOSelector.SelectionType.OUTPUT);

                }
            }


            if (f.GetIOCount() > 0)
            {
                // The dialog is placed in screen coordinates, 50 pixels below the top-left corner
                // of the clicked cell.
                Rectangle rect = tgv.GetCellDisplayRectangle(tgv.CurrentCell.ColumnIndex, tgv.CurrentCell.RowIndex, true);
                Point curCell = tgv.PointToScreen(new Point(rect.X, rect.Y));
                int dialogXPos = curCell.X;
                int dialogYPos = curCell.Y + 50;

                // If the dialog would run past the form height, it moves above the cell instead.
                // Example: cell at y 600 and dialog height 300 on an 800-high form gives 650, and
                // 650 + 300 > 800, so y becomes 650 - 400 = 250.
                if (dialogYPos + f.Height > Height)
                {
                    dialogYPos -= f.Height + 50 + 50;
                }

                // The left edge is pulled back so the dialog's right side stays BLANK_TAB pixels
                // inside the form width.
                if (dialogXPos + f.Width > Width)
                {
                    dialogXPos = Width - f.Width - BLANK_TAB;
                }

                Point loc = new Point(dialogXPos, dialogYPos);
                f.Location = loc;

                // pre-select the value in the dialog if it already exists
                if (tgv.CurrentCell != null && tgv.CurrentCell.Value != null)
                {
                    // The current value is rebuilt into the dialog's "device::io[level]" form so
                    // the selector can highlight the matching entry.
                    f.SelectInputOutput(new IOSpecShort(switcherRouterDevice + "::" + tgv.CurrentCell.Value.ToString()
                        + (!string.IsNullOrEmpty(levelSpec) ? "[" + levelSpec + "]" : "")));
                }


                if (f.ShowDialog() == DialogResult.OK)
                {
                    // cast back to IOSpec
                    IOSpec selIO = (IOSpec)f.SelectedObject;
                    // The row and column are read before any change to CurrentCell, because the
                    // new-row handling below clears it.
                    int rIdx = tgv.CurrentCell.RowIndex;
                    int cIdx = tgv.CurrentCell.ColumnIndex;

                    if (selIO != null)
                    {
                        // Picking an IO on the grid's new-row placeholder first adds a real item
                        // to the bound list, so that rIdx points at a data entry that can take the
                        // value.
                        if (tgv.Rows[rIdx].IsNewRow)
                        {
                            tgv.CurrentCell = null;
                            ((IBindingList)tgv.DataSource).AddNew();
                        }

                        // The row's keys are taken as an edit takes them, so the value change
                        // renames this row in the key tables, not the row edited before.
                        tgv.OriginalPrimaryKey = ((ITableEntry)((IList)tgv.DataSource)[rIdx]).PrimaryKey;
                        tgv.OriginalNameKey = ((ITableEntry)((IList)tgv.DataSource)[rIdx]).PrimaryName;
                        // Set property that's bound to that cell. This also updates the screen
                        // with current value.
                        tgv[cIdx, rIdx].Value = selIO.IO;
                        // The current cell is cleared once the value has been written into the
                        // bound property.
                        tgv.CurrentCell = null;
                    }
                }
                // The dialog is disposed only on this path, after it has been shown.
                f.Dispose();
            }
        }

        // handle CellClick for IO selection
        private void signalGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index is a click on the column header, which opens no selector.
            if (e.RowIndex >=0)
			{
                if (e.ColumnIndex == SignalOriginIOColumn.Index) 
				{
					lastCellClicked = signalGridView[e.ColumnIndex, e.RowIndex];
                    // The origin IO column lists the outputs of the interconnect's origin device.
                    // Cells in edit mode, the new row and read-only interconnects are skipped, and
                    // the row index is also used to index Tables.interconnectList.
                    if (!lastCellClicked.IsInEditMode && !signalGridView.Rows[e.RowIndex].IsNewRow && !((Interconnect)(((IList)signalGridView.DataSource)[e.RowIndex])).ReadOnly)
                    {
                        // The origin device name is wrapped as a dynamic column name with zero
                        // indices so that DisplayIOSelectionForm can parse it like a real dynamic
                        // column.
                        DisplayIOSelectionForm(signalGridView, Utils.MakeDynamicColumnName(signalGridView.DynamicColumnPrefix, 0, 0,
                            Tables.interconnectList[e.RowIndex].OriginName), IOListType.OUTPUT, true);
					}
				}
                // The 2nd part of the if() prevents treating columns as dynamic
                // when DynamicIndex = -1.
                else if (e.ColumnIndex >= signalGridView.DynamicColumnIndex && 
                    signalGridView.DynamicColumnIndex>=0)
                {
                    lastCellClicked = signalGridView[e.ColumnIndex, e.RowIndex];
                    // Unlike the origin column, the dynamic input columns also accept clicks on
                    // the new row, where DisplayIOSelectionForm adds the row on OK.
                    if (!lastCellClicked.IsInEditMode && (signalGridView.Rows[e.RowIndex].IsNewRow || !((Interconnect) (((IList) signalGridView.DataSource)[e.RowIndex]))
                        .ReadOnly))
                    {
                        // Here the column's own name carries the device and level that the
                        // selector parses.
                        DisplayIOSelectionForm(signalGridView, signalGridView.Columns[e.ColumnIndex].Name,
                            IOListType.INPUT, true);
                    }
				}
			}
        }
        // handle CellClick for IO selection
        private void destGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Only the device output column of the destination grid opens a selector, and only for
            // existing, non-read-only destination rows.
            if (e.RowIndex >= 0 && e.ColumnIndex == DestDeviceOutputIOColumn.Index && e.RowIndex >= 0)
			{
				lastCellClicked = destGridView[e.ColumnIndex, e.RowIndex];
                if (!lastCellClicked.IsInEditMode && !destGridView.Rows[e.RowIndex].IsNewRow && !((Destination)(((IList)destGridView.DataSource)[e.RowIndex])).ReadOnly)
                {
                    // The destination's current DeviceOutput is parsed as an IOSpec to get its
                    // device name, and that device's outputs are offered.
                    DisplayIOSelectionForm(destGridView, Utils.MakeDynamicColumnName(destGridView.DynamicColumnPrefix, 0, 0,
                        new IOSpec(Tables.destList[e.RowIndex].DeviceOutput).ResourceDevice), IOListType.OUTPUT, true);
                }
			}
        }

        /// <summary>
        /// The enum value is used directly as a list position, so GridType members must line up
        /// with the order of gridViewList.
        /// </summary>
        public static DynamicTableGridView GetGridView(GridType g)
        {
            return gridViewList[(int)g];
        }

        /// <summary>
        /// Same as GetGridView: TreeListType values index treeViewList by position.
        /// </summary>
        public static MultiselectTreeView GetTreeView(TreeListType t)
        {
            return treeViewList[(int)t];
        }
                

        // Called when nodes are added or removed in tree view

        public void UpdateInterconnects(TopologyObject to) 
        {
            // Every interconnect rebuilds its level list against the changed topology object,
            // whether or not it refers to that object.
            for (int i = 0; i < Tables.interconnectList.Count; i++)
            {
                Tables.interconnectList[i].UpdateLevelList(to);
            }
		}
        /// <summary>
        /// Signature used to re-run UpdateSwitcherRouterDynamicColumns on the UI thread.
        /// </summary>
        public delegate void AddSwrRtrColumnsDelegate(GridType gridType);

        /// <summary>
        /// Syncs the dynamic columns of the chosen grid with the switcher/router list. It marks
        /// every dynamic column inactive and re-activates or adds one column group per device, or
        /// per device level for routers. It then removes whatever is still inactive. A caller on
        /// another thread is handed over to the UI thread.
        /// </summary>
        public void UpdateSwitcherRouterDynamicColumns(GridType gridType)
        {
            // Grid columns may only be changed on the thread that owns the form, so calls from
            // other threads are marshalled through Invoke.
            if (!InvokeRequired)
            {
                int priorIndex = 0;
                string value;
                DynamicTableGridView tgv = GetGridView(gridType);
                // Every dynamic column starts out inactive. Any column not claimed by a device in
                // the loop below is removed at the end.
                tgv.SetDynamicColumnsActive(false);
                DynamicColumnInfo dci, startDci, endDci;

                Dictionary<string, int> xref = new Dictionary<string, int>();

                // The device list can hold duplicate names. Each later entry overwrites the
                // earlier one in xref, so only the last device with a given name gets columns.
                for (int i = 0; i < Tables.switcherRouterDeviceList.Count; ++i)
                {
                    // sql table is NOT unique on SwitcherRouterDevices
                    TopologyObject swr = Tables.switcherRouterDeviceList[i];
                    // Maps each device name to its position in the device list so devices can be
                    // visited in name order. A device with no name yet is left out.
                    if (swr.Name != null)
                        xref[swr.Name] = i;
                }
     
                // Devices are visited in name order of the xref keys, which sets the order in
                // which missing columns are added.
                foreach (KeyValuePair<string,int> x in xref.OrderBy(pair => pair.Key))
                {
                    TopologyObject swr = Tables.switcherRouterDeviceList[x.Value];
                    
                        if (swr.GetDeviceType() == PortDeviceType.ROUTER)
                        {
                            // The device whose name matches Session.DADeviceName gets no columns
                            // here, even though it is a router.
                            if (swr.Name != Session.DADeviceName)
                            {
                                // A router with levels gets one column group per unique level. A
                                // router without levels gets a single column only if its template
                                // marks the level as optional; otherwise its columns stay inactive
                                // and are removed.
                                if (swr.Levels.Count > 0)
                                {
                                    if (!string.IsNullOrEmpty(swr.Name))
                                    {
                                        foreach (LevelNode s in swr.Levels.UniqueLevelList)
                                        {
                                            // if datasource was renamed we wanna keep that column visible since it can be
                                            // currently selected in Sources,Destinations or Interconnect
                                            // case tallycon-3.5int-647
                                            string level = s.IsRename ? s.OldName : s.Name;
                                            // The lookup key is "name[level]", for example
                                            // "RTR1[VIDEO]". A renamed level is looked up under
                                            // its old name so that its existing column is found
                                            // and kept.
                                            value = swr.Name + "[" + level + "]";
                                            // test to see if SwitcherRouterDevice is already in column list
                                            dci = tgv.FindDynamicColumnTarget(value);
                                            // An existing column group runs from the found column
                                            // to its largest child column on the same base index,
                                            // and the whole span is re-activated.
                                            if (dci != null)
                                            {
                                                startDci = dci;
                                                endDci = tgv.FindLargestChildIndexCol(startDci.BaseIndex);
                                                for (int idx = startDci.ColumnIndex; idx <= endDci.ColumnIndex; idx++)
                                                {
                                                    tgv.SetDynamicColumnActiveState(idx, true);
                                                }
                                                // After the column under the old level name has been
                                                // kept, its level part is rewritten to the new name.
                                                // For example "RTR1[OLD]" becomes "RTR1[NEW]".
                                                if (s.IsRename)
                                                {
                                                    tgv.RenameDynamicColumnLevelSpecifier(swr.Name + "[" + level + "]", swr.Name + "[" + s.Name + "]");
                                                }
                                            }
                                            else
                                            {
                                                // not in the list, so insert new entries
                                                tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, swr.Name + "[" + level + "]");
                                                Trace.TraceEvent("Inserted table column: " + tgv.Columns[tgv.ColumnCount - 1].Name + " to router " + swr.Name +
                                                               " at idx " + priorIndex);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    ResourceDeviceTemplate.ResourceDeviceInfo rInfo = swr.GetResourceDeviceInfo();
                                    // Optional-level routers are keyed by the bare device name,
                                    // with no "[level]" part.
                                    if (rInfo != null && rInfo.OptionalLevel)
                                    {
                                        value = swr.Name;
                                        // test to see if SwitcherRouterDevice is already in column list
                                        dci = tgv.FindDynamicColumnTarget(value);
                                        if (dci != null)
                                        {
                                            startDci = dci;
                                            endDci = tgv.FindLargestChildIndexCol(startDci.BaseIndex);
                                            for (int idx = startDci.ColumnIndex; idx <= endDci.ColumnIndex; idx++)
                                            {
                                                tgv.SetDynamicColumnActiveState(idx, true);
                                            }
                                        }
                                        else
                                        {
                                            // not in the list, so insert new entries
                                            tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, swr.Name);
                                            Trace.TraceEvent("Added table column " + tgv.Columns[tgv.ColumnCount - 1].Name + " to router " + swr.Name);
                                        }

                                    }
                                }
                            }
                        }
                        else
                        {
                            // not a rtr, but a swr, so just add it to the list
                            {
                                // Switchers are always keyed by their bare name, and unnamed ones
                                // get no column.
                                if (!string.IsNullOrEmpty(swr.Name))
                                {
                                    value = swr.Name;
                                    // test to see if SwitcherRouterDevice is already in column list
                                    dci = tgv.FindDynamicColumnTarget(value);
                                    if (dci != null)
                                    {
                                        startDci = dci;
                                        endDci = tgv.FindLargestChildIndexCol(startDci.BaseIndex);
                                        
                                        for (int idx = startDci.ColumnIndex; idx <= endDci.ColumnIndex; idx++)
                                        {
                                            tgv.SetDynamicColumnActiveState(idx, true);
                                        }
                                    }
                                    else
                                    {
                                        // not in the list, so insert new entries
                                        tgv.AddDynamicColumn(tgv.DynamicColumnPrefix, swr.Name);
                                        Trace.TraceEvent("Added table column " + tgv.Columns[tgv.ColumnCount - 1].Name + " to switcher " + swr.Name);
                                    }
                                }
                            }
                        }
                    
                }
                //if at the end or beginning of this loop if we added some levels which were in List_IO
                //but are not part of any switcher or router, then remove this level by setting it to Non-Active
                for (int i = 0; i < tgv.DynamicColumnCount; i++)
                {
                    // Columns left inactive belong to no current device. Removing one shifts the
                    // later entries down, so i is stepped back to re-check the same position.
                    if (!tgv.dynamicColumnList[i].Active)
                    {
                        tgv.RemoveDynamicColumn(tgv.dynamicColumnList[i].ColumnIndex);
                        i--;
                    }
                }
                
            }
            else
            {        
                // Invoke blocks until the UI thread has run the update with the same grid type.
                Invoke(new AddSwrRtrColumnsDelegate(UpdateSwitcherRouterDynamicColumns), new object[] { gridType });
            }
        }

        /// <summary>
        /// Adjust the size/placement of split frame dividers on window resize
        /// </summary>
        public void frmTallySystem_Resize(object sender, EventArgs e)
        {
            // The table panels track the right split panel's width, leaving BLANK_TAB pixels free.
            tableControlPanel.Width = splitContainerConsole.Panel2.Width - BLANK_TAB;
            titlePanel.Width = splitContainerConsole.Panel2.Width - BLANK_TAB;

            resourceTableTab.Width = splitContainerConsole.Panel2.Width - BLANK_TAB;
            // The tab grows down to the bottom of the split panel from wherever its top sits.
            resourceTableTab.Height = splitContainerConsole.Panel2.Height - resourceTableTab.Top;

            // Each wall control fills its tab page from its own top edge down.
            monitorWallControl.Height = monWallGridTab.Size.Height - monitorWallControl.Top;
            CPLayoutWall.Height = CPLayoutGridTab.Size.Height - CPLayoutWall.Top;
            tallyMapWall.Height = tallyMapGridTab.Size.Height - tallyMapWall.Top;

            if(tallyMapControl != null)
            {
                // While the axes are frozen, both the control and its grid stop drawing. Scrolling
                // is reset to the origin, the freeze is reapplied for the new size, and drawing
                // resumes in the reverse order it was suspended.
                if(tallyMapControl.FreezeAxisFlag)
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

                // The total size is recomputed on every resize, frozen or not, before the repaint.
                tallyMapControl.UpdateTotalControlSize();
                tallyMapControl.Refresh();
            }
        }

        /// <summary>
        /// Runs the exit prompts and then the shutdown sequence. A Cancel in either prompt returns
        /// at once and keeps the form open. After the prompts, background work is stopped and
        /// waited for, connections are dropped, and data sources are removed before files and
        /// uploads are finished.
        /// </summary>
        private void frmTallySystem_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The prompt setting is re-read from the registry at close time, so a change made
            // elsewhere takes effect. A null result keeps the current value.
            object configLoadValue = Config.LoadConfigRegSetting_Bool("PromptSaveConfigOnExit");

            if (configLoadValue != null)
            {
                Config.ShowSaveConfigOnExitPrompt = Convert.ToBoolean(configLoadValue);
            }

            // The flag is raised before any prompt, so code reacting to the close sees it even if
            // the close is later cancelled.
            FormCloseInProgress = true;

            // After an application error, the normal save prompt is replaced by the session-save
            // dialog.
            if (!isAppError)
            {
                if (Session.Modified)
                {
                    if (Config.ShowSaveConfigOnExitPrompt)
                    {
                        // Yes saves, No closes without saving, and Cancel stops the close.
                        DialogResult dr = MessageBox.Show("Save changes to current session before exiting application?",
                            "Save Session (" + Utils.GetFileName(Session.Filename) + ")", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);

                        if (dr == DialogResult.Yes)
                        {
                            // With Save hidden in the menu, saving goes through Save As, so the
                            // user picks a file name.
                            if (Config.DisableSaveInMenu)
                            {
                                saveAsToolStripMenuItem_Click(sender, e);
                            }
                            else
                            {
                                saveToolStripMenuItem_Click(sender, e);
                            }
                        }
                        else if (dr == DialogResult.Cancel)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    else if(Config.AutoSaveConfigOnExit)
                    {
                        // Without a prompt, an unsaved session is saved automatically only when
                        // AutoSaveConfigOnExit is set.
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
                // after an application error, offer to save the session that caused it
                
                    ShowSaveSessionDialog();

            }

            // As with the save prompt, this setting is re-read from the registry before it is
            // used.
            configLoadValue = Config.LoadConfigRegSetting_Bool("PromptSetDefaultConfigOnExit");

            if (configLoadValue != null)
            {
                Config.ShowSetDefaultConfigOnExitPrompt = Convert.ToBoolean(configLoadValue);
            }
            // set this session file to be the default
            if (!isAppError && Session.Filename != "<New Unsaved Session>" && !string.IsNullOrEmpty(Session.Filename))
            {
                // The startup question is only asked when the file or its TSI name differs from
                // what is already stored as the startup session.
                if (Config.GetStartupSessionFile(false) != Session.Filename || Config.StartupSessionTsiName != Session.RemoteSessionTSIName)
                {
                    if (Config.ShowSetDefaultConfigOnExitPrompt)
                    {
                        // Cancel here also stops the close, even after a save has already happened
                        // above.
                        DialogResult dr = MessageBox.Show("Load this session on startup the next time Tally System Console 3.8 is executed?",
                            "Load Session On Startup", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                        if (dr == DialogResult.Cancel)
                        {
                            e.Cancel = true;
                            return;
                        }

                        if (dr == DialogResult.Yes)
                        {
                            // The TSI name is kept only when configs are sent to Redis; otherwise
                            // it is stored as an empty string.
                            Config.SetStartupSessionFile(Session.RemoteSessionTSIName, Session.Filename, true);
                            Config.StartupSessionTsiName = Config.SendCFGToRedis ? Session.RemoteSessionTSIName : "";
                        }
                    }
                    else if (Config.AutoSetDefaultConfigOnExit)
                    {
                        // With no prompt, the session becomes the startup session only when
                        // AutoSetDefaultConfigOnExit is set.
                        Config.SetStartupSessionFile(Session.RemoteSessionTSIName, Session.Filename, true);
                        Config.StartupSessionTsiName = Config.SendCFGToRedis ? Session.RemoteSessionTSIName : "";
                        Utils.WriteDebugOutput01(string.Format("StartupSessionTSI {0} {1} {2} {3} ", Config.StartupSessionTsiName, Session.RemoteSessionTSIName, Utils.__LINE__(15067), Utils.__FUNCTION__("frmTallySystem_FormClosing")));
                    }
                }
            }

            // From here on the close can no longer be cancelled, and the shutdown steps run in
            // order.
            tmr_CheckMenuColumns.Stop();
            Config.SaveAppRegistrySettings();

            InitializeSettingsFile();
            applicationShuttingDown = true;

            // Cancel is cleared so that no earlier handler setting keeps the form open.
            e.Cancel = false;

            SetCellContentValidation(false);
            // A configuration load still running is waited for before TSI connections and data
            // sources are torn down.
            if (t_LoadTSCConfiguration != null && t_LoadTSCConfiguration.IsAlive)
            {
                t_LoadTSCConfiguration.Join();
            }
            // The UDP shutdown task is waited for only while it is still running. A finished,
            // faulted or cancelled task is left alone.
            if (this.cfgFormUDPShutdownTask != null && !this.cfgFormUDPShutdownTask.IsCompleted && !this.cfgFormUDPShutdownTask.IsFaulted && !this.cfgFormUDPShutdownTask.IsCanceled)
            {
                this.cfgFormUDPShutdownTask.Wait();
            }

            // Discovery is stopped on every known TSI system before the status polling and the
            // connections are ended.
            foreach (TSISystem t in TSISystemList.tsiSystemList)
            {
                t.StopTSIDiscoveryProcess();
            }

            TsiStatusPollThreadStop();

            List<TSISystem> cur_TSI_ConnectionList = currentTSIConnections.GetCurrentConnections();
            Trace.TraceEvent("# of current TSI connections to shutdown: " + cur_TSI_ConnectionList.Count.ToString());
            // A disconnect is only needed when at least one TSI connection is still open.
            if (cur_TSI_ConnectionList.Count > 0)
            {
                DisconnectSession(Utils.__FUNCTION__("frmTallySystem_FormClosing"), Utils.__LINE__(15129));
            }

            if (currentGridView != null)
            {
                // Clearing the current cell ends any cell focus before the data sources are
                // removed.
                currentGridView.CurrentCell = null;
            }

            // The final upload below runs after the data sources have been unbound from the grids.
            RemoveDataSources();

            if (Config.UploadTc2FileOnExit && !isAppError)
            {
                //force a upload to ensure the customer doesn't lose their changes
                SendRemoteSessionUpdate(this, false, true);
            }
            // zip and unzips which were open would close now.
            // since we would have already completed the archive upload.
            Config.CloseTempFolder();

            // The Redis subscription for extension file changes exists only if one was set up
            // earlier.
            if (ExtensionFileChangeEvent != null)
            {
                ExtensionFileChangeEvent.UnsubscribeFromRedis();
            }

            Utils.checkErrorLog();

            // After an application error, the process exits with -1 at this point.
            // Environment.Exit does not return, so the window position is not saved.
            if (isAppError)
            {
                Utils.WriteDebugOutput12("Environment Exit", Utils.__FUNCTION__("frmTallySystem_FormClosing"), Utils.__LINE__(15216), 8UL, true, true, true);
                Environment.Exit(-1);
            }

            // Normal close: the error flag is cleared and the window position is stored.
            isAppError = false;
            SaveWindowPosition();
        }

        /// <summary>
        /// Adds the address typed in the edit box to the MVP list of the port device in the
        /// selected grid row. Empty or invalid text shows an error, and an address already in the
        /// list is silently skipped.
        /// </summary>
        private void mvpIPAddButton_Click(object sender, EventArgs e)
        {
            if (portDeviceGridView.CurrentRow != null)
            {
                BindingList<PortDevice> curList = (BindingList<PortDevice>)portDeviceGridView.DataSource;
                if (curList != null && curList.Count > 0 && portDeviceGridView.CurrentRow.Index >= 0)
                {
                    PortDevice curPortDevice = curList[portDeviceGridView.CurrentRow.Index];
                    // An empty box is rejected before it is parsed, with its own message.
                    if (mvpIPEditBox.Text == null || mvpIPEditBox.Text == "")
                    {
                        MessageBox.Show("An IP address must be entered first.", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    IPAddress mip = new IPAddress(mvpIPEditBox.Text);
                    if (mip.IsValidAddress())
                    {
                        // Matching is on the exact text, so the same address written differently
                        // counts as a new entry.
                        if (!curPortDevice.MVPIPAddressList.Contains(mvpIPEditBox.Text))
                        {
                            curPortDevice.MVPIPAddressList.Add(mvpIPEditBox.Text);
                            // The new address is the last item of the list, so that index is
                            // selected and the edit box is cleared for the next entry.
                            mvpIPListBox.SelectedIndex = curPortDevice.MVPIPAddressList.Count - 1;
                            mvpIPEditBox.Text = "";
                            SetModifiedSession(true, false);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Invalid IP address entered.", "Invalid Entry", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // The MVP panel logic runs after every valid attempt, whether or not anything
                    // was added.
                    this.portDeviceConfigPanel_MVPList_CellChangeLogic();
                }
            }
        }

        /// <summary>
        /// Adds the selected MVP address with its last octet raised by one, keeping any port. If
        /// the result is already listed, that entry is selected instead.
        /// </summary>
        private void mvpIPIncrementButton_Click(object sender, EventArgs e)
        {
            int idx;
            if (portDeviceGridView.CurrentRow != null)
            {
                BindingList<PortDevice> curList = (BindingList<PortDevice>)portDeviceGridView.DataSource;
                if (curList != null && curList.Count > 0 && portDeviceGridView.CurrentRow.Index >= 0)
                {
                    PortDevice curPortDevice = curList[portDeviceGridView.CurrentRow.Index];
                    if (mvpIPListBox.SelectedIndex >= 0)
                    {
                        IPAddress mip = new IPAddress(mvpIPListBox.Items[mvpIPListBox.SelectedIndex].ToString());
                        if (mip.IsValidAddress())
                        {
                            string newAdrs = mip.GetOctetAddress();
                            int lastIdx = newAdrs.LastIndexOf('.');
                            int octetVal = Convert.ToInt32(newAdrs.Substring(lastIdx + 1));
                            if (octetVal + 1 > 255)
                            {
                                octetVal = 0;
                            }
                            else
                            {
                                octetVal++;
                            }
                            newAdrs = newAdrs.Substring(0, lastIdx) + "." + octetVal.ToString();
                            if (mip.HasPort())
                            {
                                newAdrs = newAdrs + ":" + mip.PortValue;
                            }
                            if (!curPortDevice.MVPIPAddressList.Contains(newAdrs))
                            {
                                curPortDevice.MVPIPAddressList.Add(newAdrs);
                                mvpIPListBox.SelectedIndex = curPortDevice.MVPIPAddressList.Count - 1;
                                mvpIPEditBox.Text = "";
                                SetModifiedSession(true, false);
                            }
                            else
                            {
                                // A duplicate is not added again; the existing list box entry with
                                // the same text is selected.
                                for (idx = 0; idx < mvpIPListBox.Items.Count; idx++)
                                {
                                    if (mvpIPListBox.Items[idx].ToString() == newAdrs)
                                    {
                                        mvpIPListBox.SelectedIndex = idx;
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
                    // The panel logic runs even when a message box was shown instead of adding
                    // anything.
                    portDeviceConfigPanel_MVPList_CellChangeLogic();
                }
            }
        }

        /// <summary>
        /// Adds each line of the clipboard text as an MVP address of the selected port device.
        /// Lines that are invalid or already listed are silently skipped.
        /// </summary>
        private void mvpIPPasteButton_Click(object sender, EventArgs e)
        {
            int idx;
            // For Mono: an empty clipboard gives no data object (Windows gives an empty one).
            Object cbData = Clipboard.GetDataObject()?.GetData(DataFormats.Text);
            if (cbData != null)
            {
                string cbText = cbData.ToString();
                // One trailing line break is removed so the split does not end in an empty
                // element.
                if (cbText.EndsWith("\r\n"))
                {
                    cbText = cbText.Substring(0, cbText.Length - 2);
                }
                else if (cbText.EndsWith("\n"))
                {
                    cbText = cbText.Substring(0, cbText.Length - 1);
                }

                string[] pastedElements = cbText.Replace("\r\n", "\n").Split('\n');

                if (portDeviceGridView.CurrentRow != null)
                {
                    BindingList<PortDevice> curList = (BindingList<PortDevice>)portDeviceGridView.DataSource;
                    if (curList != null && curList.Count > 0 && portDeviceGridView.CurrentRow.Index >= 0)
                    {
                        PortDevice curPortDevice = curList[portDeviceGridView.CurrentRow.Index];
                        for (idx = 0; idx < pastedElements.Length; idx++)
                        {
                            string curElement = pastedElements[idx].Trim();
                            IPAddress mip = new IPAddress(curElement);
                            // Each line is trimmed before it is validated and compared, so spaces
                            // around an address don't create a separate entry.
                            if (mip.IsValidAddress() && !curPortDevice.MVPIPAddressList.Contains(curElement))
                            {
                                curPortDevice.MVPIPAddressList.Add(curElement);
                                mvpIPListBox.SelectedIndex = curPortDevice.MVPIPAddressList.Count - 1;
                                mvpIPEditBox.Text = "";
                                SetModifiedSession(true, false);
                            }
                        }
                        portDeviceConfigPanel_MVPList_CellChangeLogic();
                    }
                }

            }

        }

        private void mvpIPRemoveButton_Click(object sender, EventArgs e)
        {
            if (portDeviceGridView.CurrentRow != null)
            {
                BindingList<PortDevice> curList = (BindingList<PortDevice>)portDeviceGridView.DataSource;
                if (curList != null && curList.Count > 0 && portDeviceGridView.CurrentRow.Index >= 0)
                {
                    PortDevice curPortDevice = curList[portDeviceGridView.CurrentRow.Index];
                    if (mvpIPListBox.SelectedIndex >= 0)
                    {
                        // The entry is removed by the selected item's text, not by its index.
                        curPortDevice.MVPIPAddressList.Remove(mvpIPListBox.Items[mvpIPListBox.SelectedIndex].ToString());
                        SetModifiedSession(true, false);
                    }
                    portDeviceConfigPanel_MVPList_CellChangeLogic();
                }
            }
        }

        /// <summary>
        /// Pressing Enter in the edit box adds the address as if the Add button were clicked.
        /// </summary>
        private void mvpIPEditBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                mvpIPAddButton_Click(sender, e);
            }
        }
        /// <summary>
        /// Makes tgv redraw every row by raising a reset on its bound list. The list is matched by
        /// reference against each known table and cast to that table's BindingList item type. A
        /// null grid, or a source matching none of these, does nothing.
        /// </summary>
        private void ResetBindingList(DynamicTableGridView tgv)
        {
            if (tgv != null)
            {
                // Filtered lists are compared by their unfiltered list, so this only matches a
                // grid bound to that list. The last three cases match the grid itself rather than
                // its data source.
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
                else if (tgv.DataSource == Tables.legacyTallyAreaList ||
                     tgv.DataSource == Tables.multiCRTallyAreaList)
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
                else if(tgv.DataSource == TSISystemList.tsiSystemList)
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
    }
}
