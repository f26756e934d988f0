/*
 * Handles the main form's edit-menu commands, its grid and panel events, and its keyboard
 * navigation. Most commands act on whichever table grid `currentGridView` currently refers to.
 * Grid events for input definitions, tally areas and monitor walls keep the shared `Tables` lists,
 * the tree lists and the TSI configuration in step after an edit. Port-device panel controls
 * enable or disable their fields and mark the device as modified. `treeViewList` is indexed by the
 * tab index of `areaSelectionTab`, so it needs one tree per tab. Nearly every edit path ends by
 * calling `SetModifiedSession`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TallyConsoleApplication
{
    public partial class frmTallySystem : Form
    {
        /// <summary>
        /// Assigns each dragged tree node, as one parameter, to consecutive table rows starting at
        /// the drop row. Node 0 goes to row `dropRowIndex`, node 1 to the next row, and so on. Each
        /// row's expression, validation and TSI configuration are then brought up to date in turn.
        /// </summary>
        private void assignAsSingleParameterToEveryRowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // `dragDropNodes` holds the state recorded by the drag-drop operation: the dragged
            // node list, the target grid's data source and the drop row index.
            DragDropNodes dragDropRecord = dragDropNodes;
            List<TreeNode> dragDropList = (List<TreeNode>)dragDropRecord.dragDropList;
            IBindingList datasource = (IBindingList)dragDropRecord.datasource;

            // Builds the parameter references for the dragged nodes; `ddrequest.Reference[oi]` is
            // paired with `dragDropList[oi]` below.
            DragDropObject ddrequest = BuildDragDropRequest(dragDropList);

            // The loop is bounded by both the node count and the request's `ObjectCount`, so
            // neither list is indexed past its end.
            for (int oi = 0; oi < dragDropList.Count && oi < ddrequest.ObjectCount; oi++)
            {
                // Stops once the rows run out. For example, dropping 5 nodes on row 8 of a 10-row
                // table fills only rows 8 and 9.
                if (dragDropRecord.dropRowIndex + oi >= datasource.Count)
                    break;

                // Every row object in the data source must implement `IMonitorControl`; otherwise
                // the cast throws.
                IMonitorControl m = (IMonitorControl)datasource[dragDropRecord.dropRowIndex + oi];

                if (m.ControlStyleName != null && m.ControlStyleName.Contains("Tally Map"))       // We don't support this for tally maps
                    continue;

                // Parses the tree node's Name to get the source that is passed along with the
                // reference.
                NodeName.NodeNameStruct nns = NodeName.Read(dragDropList[oi].Name);

                m.GetMonitorControl().AddParameter(ddrequest.Reference[oi], nns.source);

                // Rows that also carry a raw expression text have it rebuilt so that it includes
                // the parameter just added.
                if (datasource[dragDropRecord.dropRowIndex + oi] is IRawExpression)
                    ((IRawExpression)datasource[dragDropRecord.dropRowIndex + oi]).UpdateRawExpression();

                // Refreshes on rows 0, 40, 80 and so on, and on the last request object. With 100
                // objects, that is at `oi` = 0, 40, 80 and 99.
                if ((oi % 40) == 0 || oi == ddrequest.ObjectCount - 1)
                    currentGridView.Refresh();  // graphic feedback - update the expression table every 40 records (and the first/last record

                // Validation is passive, meaning it reports a result here rather than blocking.
                // TSI configuration is only pushed for rows that pass.
                ValidationResult rowValidateArgs = currentGridView.PassiveValidateRow(currentGridView, dragDropRecord.dropRowIndex + oi);

                if (rowValidateArgs.IsValid)
                {
                    // The TSI update depends on the row type. UMD devices and destinations are
                    // passed directly. GPI outputs and control-panel LEDs are wrapped together
                    // with their owning device. Any other type gets no TSI update.
                    if (datasource[dragDropRecord.dropRowIndex + oi] is UMDDevice || datasource[dragDropRecord.dropRowIndex + oi] is Destination)
                    {
                        UpdateTSIConfiguration(datasource[dragDropRecord.dropRowIndex + oi], "assignAsSingleParameterToEveryRowToolStripMenuItem_Click", 29740);
                    }
                    else
                        if (datasource[dragDropRecord.dropRowIndex + oi] is GPIOutput)
                        {
                            UpdateStatusOutputControlWrapper usocw = new UpdateStatusOutputControlWrapper();
                            // A GPI output is paired with the interface unit of the GPI output
                            // unit it belongs to.
                            usocw.device = ((GPIOutput)datasource[dragDropRecord.dropRowIndex + oi]).GPIOutputUnit.InterfaceUnit;
                            usocw.statusOutput = (GPIOutput)datasource[dragDropRecord.dropRowIndex + oi];
                            UpdateTSIConfiguration(usocw, "assignAsSingleParameterToEveryRowToolStripMenuItem_Click", 29750);
                        }
                        else
                            if (datasource[dragDropRecord.dropRowIndex + oi] is CPanelLED)
                            {
                                UpdateStatusOutputControlWrapper usocw = new UpdateStatusOutputControlWrapper();
                                // An LED is paired with the control panel reached through its
                                // `ControlPanel` property.
                                usocw.device = ((CPanelLED)datasource[dragDropRecord.dropRowIndex + oi]).ControlPanel.ControlPanel;
                                usocw.statusOutput = (CPanelLED)datasource[dragDropRecord.dropRowIndex + oi];
                                UpdateTSIConfiguration(usocw, "assignAsSingleParameterToEveryRowToolStripMenuItem_Click", 29760);
                            }
                }

                // Runs for every row that was not skipped by the Tally Map check, including rows
                // that failed validation.
                SetModifiedSession(true, false);
            }
        }

        // This is activated by ctrl+shift+"=", see CustomDataGridView.ProcessCmdKey
        private void columnsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            currentGridView.insertColumn_Click(sender, e);
        }

        // This is activated by ctrl+"=", see CustomDataGridView.ProcessCmdKey
        private void rowsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Inserts a new row at the current row's index, so a current row must exist.
            currentGridView.InsertNewRow(currentGridView.CurrentRow.Index);
        }

        // This is activated by ctrl+"-", see CustomDataGridView.ProcessCmdKey
        private void removeRowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Saves the delete column's value for the current row before asking for confirmation.
            currentGridView.OriginalValue = currentGridView[currentGridView.DeleteColumnIndex, currentGridView.CurrentRow.Index].Value;
            // The session is marked modified only when the answer is `YES` or `YES_TO_ALL`.
            DeleteStatus status = currentGridView.DeleteRowConfirm(currentGridView.CurrentRow.Index);

            if (status == DeleteStatus.YES || status == DeleteStatus.YES_TO_ALL)
                SetModifiedSession(true, false);

            // Runs whatever the answer was.
            currentGridView.deleteRowDialog.ResetAllFlags();
        }

        /// <summary>
        /// Selects every cell by setting both the selection range and the drag range. The range
        /// runs from the first mapped column in row 0 to the last mapped column in the last row.
        /// </summary>
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Needs at least one mapped column and one row; otherwise the map indexer or the cell
            // indexer (row `RowCount - 1` = -1) throws.
            DataGridViewColumn firstColumn = currentGridView._mappedColumn.Map[0];
            int cMapCount = currentGridView._mappedColumn.Map.Count;

            currentGridView.selectedCellGroupStart = currentGridView.StartDragCell = currentGridView[firstColumn.Index, 0];
            currentGridView.selectedCellGroupEnd = currentGridView.EndDragCell = currentGridView[currentGridView._mappedColumn.Map[cMapCount - 1].Index, currentGridView.RowCount - 1];
            // Invalidate forces a repaint so the new selection range is drawn.
            currentGridView.Invalidate();
        }

        private void usingCommandWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            currentGridView.ShowCommandWindow();
        }

        private void replicatedRowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            currentGridView.SingleRowReplication();
        }

        private void nReplicatedRowsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            currentGridView.MultipleRowReplication();
        }

        // The following event is called whenever the value of a cell in the table changes
        // without committing the edit (e.g. whilst still in the combobox).

        private void inputDefnGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // The cast assumes the event is raised by a `DynamicTableGridView`.
            DynamicTableGridView currentTable = (DynamicTableGridView)sender;

            // if the value was changed in a combo box, commit the change immediately.
            if (currentTable.CurrentCell is DataGridViewComboBoxCell)
                inputDefnGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        // The following event is generated when a value of a cell in the input definition
        // table is changed and committed.
        private void inputDefnGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // These are filled by reference from the row's device input. `previousDeviceIO` is
            // filled only by the IO name check further down.
            string switcherRouter = string.Empty;
            string resourceItemCategory = string.Empty;
            string resourceItemName = string.Empty;
            string previousDeviceIO = string.Empty;

            // only do these checks for valid cells (not for the column header cells)
            if (e.RowIndex >= 0)
            {
                // Splits the row's device input into its switcher/router name, resource item
                // category and resource item name. An empty router name marks a unit input.
                Utils.ReadSwitcherRouterName(Tables.inputDefinitionList[e.RowIndex].DeviceInput, ref switcherRouter, ref resourceItemCategory, ref resourceItemName);

                // An alias change renames the input definition nodes in the tree. If the input
                // belongs to a switcher/router, the displayed text of the matching resource item
                // is refreshed too.
                if (e.ColumnIndex == inputDefnAliasColumn.Index)
                {
                    UpdateTreeListInputDefinitionNames();

                    if (!string.IsNullOrEmpty(switcherRouter))     // was not a 'unit' input
                    {
                        // need to update the name and (in case it's used) the display text
                        // of the specific resource item (if it's found)

                        foreach (TopologyObject to in Tables.switcherRouterDeviceList)
                        {
                            if (to.Name == switcherRouter)
                            {
                                // Looks up the category on the matching device and refreshes only
                                // the first item whose name matches.
                                foreach (ResourceItemIO ri in to[resourceItemCategory]._resourceItemInList)
                                {
                                    if (ri.Name == resourceItemName)
                                    {
                                        UpdateTreeListResourceItemDisplayedText(ri);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                    if (e.ColumnIndex == inputDefnDeviceColumn.Index || e.ColumnIndex == inputDefnDeviceIOColumn.Index)
                    {
                        // The IO check and the tree refresh run only when both the device cell and
                        // the device IO cell hold non-empty values.
                        if (inputDefnGridView[inputDefnDeviceColumn.Index, e.RowIndex].Value != null &&
                            inputDefnGridView[inputDefnDeviceIOColumn.Index, e.RowIndex].Value != null &&
                            inputDefnGridView[inputDefnDeviceColumn.Index, e.RowIndex].Value.ToString() != "" &&
                            inputDefnGridView[inputDefnDeviceIOColumn.Index, e.RowIndex].Value.ToString() != "")
                        {
                            IONameCheck ioCheck = new IONameCheck();

                            // Applies only when the device IO column itself was edited. If the
                            // check returns true, the cell is set to the value the check wrote
                            // into `previousDeviceIO`.
                            if (e.ColumnIndex == inputDefnDeviceIOColumn.Index && ioCheck.ValidDeviceInput(switcherRouter, Tables.inputDefinitionList[e.RowIndex].AvailableDeviceIO, ref previousDeviceIO))
                                inputDefnGridView[inputDefnDeviceIOColumn.Index, e.RowIndex].Value = previousDeviceIO;

                            // Refreshes the input resource item text on every switcher/router
                            // device, not only the one named by this row.
                            foreach (TopologyObject device in Tables.switcherRouterDeviceList)
                                UpdateTreeListResourceItemDisplayedText(device, ResourceItemType.INPUT);
                        }
                    }

                // Runs for any data cell change, header rows excluded, whatever the column.
                InputDefnGridView_PassiveValidation(sender, e.RowIndex);
                SetModifiedSession(true, false);
            }
        }

        private void inputDefnGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Input Definitions cell validating: " + e.RowIndex.ToString() + ", " + e.ColumnIndex.ToString() + ", " + e.GetType().ToString());

            // Revalidates the whole row passively; `e.Cancel` is never set, so the edit is never
            // blocked here.
            InputDefnGridView_PassiveValidation(sender, e.RowIndex);
        }

        private void inputDefnGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Input Definitions cell clicked: " + e.RowIndex.ToString() + ", " + e.ColumnIndex.ToString());

            // Only clicks on a data cell in the device IO column open the IO selection form.
            if (e.ColumnIndex == inputDefnDeviceIOColumn.Index && e.RowIndex >= 0)
            {
                this.lastCellClicked = inputDefnGridView[e.ColumnIndex, e.RowIndex];

                if (!lastCellClicked.IsInEditMode)  // we need this; otherwise readonly cells activate the form below if there is only one item available.
                    DisplayIOSelectionForm(inputDefnGridView, Utils.MakeDynamicColumnName(inputDefnGridView.DynamicColumnPrefix, 0, 0, new IOSpec(Tables.inputDefinitionList[e.RowIndex].DeviceInput).ResourceDevice), IOListType.INPUT, true);
            }
        }

        private void tallyAreasListGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Tally Areas cell value changed: " + e.RowIndex.ToString() + ", " + e.ColumnIndex.ToString());

            // Only name edits matter here. Which tree list is renamed depends on whether the grid
            // is bound to the legacy list or the multi-CR list.
            if (e.ColumnIndex == taNameColumn.Index)
            {
                // The data source is compared by reference to the two shared lists to tell which
                // table is shown.
                if (tallyAreasListGridView.DataSource == Tables.legacyTallyAreaList)
                    UpdateTreeListLegacyTallyAreaNames();
                else
                    if (tallyAreasListGridView.DataSource == Tables.multiCRTallyAreaList)
                        UpdateTreeListMultiCRTallyAreaNames();

                SetModifiedSession(true, false);
            }
        }

        private void tallyAreasListGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Tally Areas row removed: " + e.RowIndex.ToString() + ", " + e.RowCount.ToString());

            // `LastRowDeleted` is non-null only when the grid recorded a row deletion. The TSI and
            // tree updates are skipped otherwise, but the record is cleared in both cases.
            if (tallyAreasListGridView.LastRowDeleted != null)
            {
                if (tallyAreasListGridView.DataSource == Tables.multiCRTallyAreaList)
                {
                    // Remove all key styles associated with this device
                    for (int i = 0; i < 8; i++)
                        UpdateTSIRemoveTallyArea(i);

                    foreach (TallyArea ta in Tables.multiCRTallyAreaList)
                    {
                        UpdateTSIMultiTallyAreaEntries(ta);
                    }
                    
                    UpdateTreeListMultiCRTallyAreaNames();
                }
                else
                {
                    UpdateTreeListLegacyTallyAreaNames();
                }
            }

            tallyAreasListGridView.ClearLastDeletedRow();
        }

        private void tallyAreaGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Tally Area rows added: " + e.RowIndex.ToString() + ", " + e.RowIndex.ToString());

            // New rows produce TSI entries only for multi-CR tally areas; legacy tables get no
            // update here.
            if (tallyAreasListGridView.DataSource == Tables.multiCRTallyAreaList)
                UpdateTSIMultiTallyAreaEntries(currentTallyArea);
        }

        private void tallyAreaGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Tally Area rows removed: " + e.RowIndex.ToString() + ", " + e.RowCount.ToString());
            
            // Multi-CR membership is tested on `currentTallyArea`. The tally type tree is
            // refreshed whatever the table type.
            if (Tables.multiCRTallyAreaList.Contains(currentTallyArea))
            {
                // if current table is MultiCR area and a row was deleted
                if (tallyAreaGridView.LastRowDeleted != null)
                {
                   UpdateTSIMultiTallyAreaEntries(currentTallyArea);
                }
            }

            tallyAreaGridView.ClearLastDeletedRow();
            UpdateTreeListTallyTypesForTallyArea(currentTallyArea);
        }
        
        /// <summary>
        /// Runs after a destination column is dropped from the tally area grid. It removes the
        /// matching destination from every entry's list, then refreshes the destination trees and
        /// the TSI configuration.
        /// </summary>
        private void tallyAreaGridView_ColumnRemoved(object sender, DataGridViewColumnEventArgs e)
        {
            // identify the virtual destination referred to by the deleted column and remove
            // all references to them in the tally area table device list and all entries.

            int deletedPrimaryPGM_ID = 0;
            // Both IDs stay 0 unless a legacy table lost a destination, so the legacy TSI removals
            // below are skipped by default.
            int deletedPrimaryPST_ID = 0;

            // Only columns at or after `DynamicColumnIndex` map to destinations; removing a fixed
            // column does nothing.
            if (e.Column.Index >= tallyAreaGridView.DynamicColumnIndex)
            {
                IList tae = (IList)tallyAreaGridView.DataSource;

                if (tae != null)
                {
                    for (int i = 0; i < tae.Count; i++)
                    {
                        TallyAreaEntry tallyAreaEntry = (TallyAreaEntry)tae[i];

                        // The destination index is the column index minus `DynamicColumnIndex`.
                        // For example, with `DynamicColumnIndex` 3, removing column 5 removes
                        // element 2, but only from entries that have at least 3 destinations.
                        if ((e.Column.Index - tallyAreaGridView.DynamicColumnIndex) < tallyAreaEntry._destinationList.Count)
                        {
                            // A two-entry table is treated as the legacy layout, with row 0 for
                            // PGM and row 1 for PST.
                            if (tae.Count == 2)
                            {
                                // legacy table
                                if (i == 0)
                                    deletedPrimaryPGM_ID = tallyAreaEntry._destinationList.Count;
                                else
                                    deletedPrimaryPST_ID = tallyAreaEntry._destinationList.Count;
                            }

                            tallyAreaEntry._destinationList.RemoveAt(e.Column.Index - tallyAreaGridView.DynamicColumnIndex);
                        }
                    }

                    // Legacy areas rebuild both the PGM and PST destination trees. Multi-CR areas
                    // rebuild one tree per entry's tally type, then resend all their entries.
                    if (Tables.legacyTallyAreaList.Contains(currentTallyArea))
                    {
                        UpdateTreeListTallyDestinations(currentTallyArea, new TallyType("PGM"));
                        UpdateTreeListTallyDestinations(currentTallyArea, new TallyType("PST"));

                        if (deletedPrimaryPGM_ID > 0)
                        {
                            // The legacy area entry for the removed ID is taken out first; then
                            // the PGM single tally area is sent again.
                            UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIRemoveLegacyTallyArea, "_PGM" + deletedPrimaryPGM_ID.ToString()));
                            UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSISingleTallyArea, "PGM"));
                        }
                        if (deletedPrimaryPST_ID > 0)
                        {
                            UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIRemoveLegacyTallyArea, "_PST" + deletedPrimaryPST_ID.ToString()));
                            UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSISingleTallyArea, "PST"));
                        }
                    }
                    else
                        if (Tables.multiCRTallyAreaList.Contains(currentTallyArea))
                        {
                            foreach (TallyAreaEntry tallyAreaEntry in currentTallyArea._entryTable)
                                UpdateTreeListTallyDestinations(currentTallyArea, new TallyType(tallyAreaEntry.TallyTypeName));

                            UpdateTSIMultiTallyAreaEntries(currentTallyArea);
                        }
                }
            }
        }

        /// <summary>
        /// `rowIndex` is not read. The source is added to `sourceList` before its signals and
        /// output controls are created from it.
        /// </summary>
        public void PopulateSourceTableEntry(Source src, int rowIndex)
        {
            Tables.Add(Tables.sourceList, src);
            CreateSourceSignalsAndOutputControls(src);
        }

        // Port IP1 (socket 1)
        private void portIP1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter moves focus forward instead of being typed. At most one disabled control is
            // skipped: the control after it is focused without an `Enabled` check.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                Control nextControl = this.GetNextControl((Control)sender, true);

                if (nextControl != null)
                {
                    if (!nextControl.Enabled)
                    {
                        nextControl = this.GetNextControl(nextControl, true);

                        if (nextControl != null)
                            nextControl.Focus();
                    }
                    else
                        nextControl.Focus();
                }
            }

            // Runs for every key press, Enter included, so any keystroke in this box marks the
            // device modified.
            SetModifiedDevice();
        }

        // Port IP2 (socket 2)
        private void portIP2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                Control nextControl = this.GetNextControl((Control)sender, true);

                // Unlike IP1, no disabled control is skipped here.
                if (nextControl != null)
                    nextControl.Focus();
            }

            SetModifiedDevice();
        }

        // MAC address
        private void portDeviceAddress_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter moves focus on and backspace is let through. Other characters are swallowed
            // unless they are hex digits 0-9, a-f (97-102) or A-F (65-70). For example, 'G' (71)
            // is rejected and 'c' (99) passes.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                Control nextControl = this.GetNextControl((Control)sender, true);

                if (nextControl != null)
                    nextControl.Focus();
            }
            else
                if (e.KeyChar == 8) // backspace
                {
                }
                else
                    if (e.KeyChar < '0' || e.KeyChar > '9')
                        if (e.KeyChar < 97 || e.KeyChar > 102)
                            if (e.KeyChar < 65 || e.KeyChar > 70)
                                e.Handled = true;

            // Runs even when the key was rejected.
            SetModifiedDevice();
        }

        /// <summary>
        /// Clears the node selection in every tree view except the one passed in. A null argument
        /// clears them all.
        /// </summary>
        private void UnselectAllNodesForAllTreeViews(MultiselectTreeView exceptionTreeView)
        {
            foreach (MultiselectTreeView treeView in treeViewList)
            {
                if (treeView != exceptionTreeView)
                    treeView.UnselectAll();
            }
        }

        private void currentCellToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentGridView != null && currentGridView.CurrentCell != null)
            {
                // begin edit on current expression cell - and redraw the cell if that's the cell - as we have a different 'caption' in edit mode
                currentGridView.BeginEdit(false);

                // Expression cells show a different caption in edit mode, so the form is repainted
                // to show it.
                if (currentGridView.ExpressionColumns.Contains(currentGridView.CurrentCell.OwningColumn))
                    Refresh();
            }
        }

        // Method to move focus to area selection tab
        public void SetFocusOnSelectionTab()
        {
            // Called from other threads as well, so the focus change is marshalled to the UI
            // thread. `BeginInvoke` returns at once and the focus happens later.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(SetFocusOnSelectionTab));
                return;
            }

            areaSelectionTab.Focus();
        }

        // The following methods are intended to handle the alt+arrow key navigation between 
        // controls in this form.

        private void areaSelectionTab_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Modifiers == Keys.Alt)
            {
                // The selected tab index also picks the matching tree in `treeViewList`.
                int selectedTab = areaSelectionTab.SelectedIndex;

                switch (e.KeyCode)
                {
                    case Keys.Right:
                        if (currentGridView != null)
                        {
                            treeViewList[selectedTab].UnselectAll();
                            // Alt+Right clears the tree selection and moves into the grid at its
                            // first displayed cell; it does nothing when no grid is current.
                            currentGridView.CurrentCell = currentGridView.FirstDisplayedCell;
                            currentGridView.Focus();
                            e.Handled = true;
                        }
                        break;
                    case Keys.Down:
                        treeViewList[selectedTab].Focus();
                        treeViewList[selectedTab].Select();
                        // Alt+Down clears every tree's selection and then selects the first node.
                        // The tree must have at least one node, or `Nodes[0]` throws.
                        for (int i = 0; i < areaSelectionTab.TabCount; i++)
                            treeViewList[i].UnselectAll();

                        treeViewList[selectedTab].SelectNode(treeViewList[selectedTab].Nodes[0]);
                        e.Handled = true;
                        break;
                    case Keys.Up:
                        // Alt+Up returns focus from the tree to the tab strip.
                        treeViewList[selectedTab].UnselectAll();
                        areaSelectionTab.Select();
                        e.Handled = true;
                        break;
                }
            }
        }

        private void areaSelectionTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // need to do this in case last name changed required an update of the GPI input tree
            if (GPIInputTreePendingUpdate)
            {
                UpdateTreeListGPIInputUnits();
                GPIInputTreePendingUpdate = false;
            }

            // The flag is only reset here; no other work is done for it.
            if (tallyTypeIOSpecPendingUpdate)
            {
                tallyTypeIOSpecPendingUpdate = false;
            }

            // unselect all nodes in tree views to avoid confusion with highligted Source tabs that were not selected
            for (int i = 0; i < areaSelectionTab.TabCount; i++)
                treeViewList[i].UnselectAll();
        }

        private void navigateToLeftControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentGridView != null)
            {
                // Clearing the current cell and the drag range stops the grid from keeping a
                // highlighted cell once focus leaves it.
                currentGridView.CurrentCell = null;    
                currentGridView.StartDragCell = currentGridView.EndDragCell = null;
            }

            SetFocusOnSelectionTab();
        }
        
        private void navigateToRightControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // There are two starting points, the tab strip and a focused tree; in both the grid
            // receives focus. From the tab strip, the selected tab's tree is cleared; otherwise
            // only the first focused tree is cleared.
            if (areaSelectionTab.Focused)
            {
                if (currentGridView != null)
                {
                    int selectedTab = areaSelectionTab.SelectedIndex;
                    treeViewList[selectedTab].UnselectAll();
                    // For Mono: its grid leaves FirstDisplayedCell null; the first visible cell of the
                    // first displayed row is taken instead.
                    currentGridView.CurrentCell = currentGridView.FirstDisplayedCell ?? (currentGridView.RowCount > 0 ? currentGridView[currentGridView._mappedColumn.ToIdx(0), currentGridView.FirstDisplayedScrollingRowIndex] : null);
                    currentGridView.Focus();
                }
                return;
            }
            else
                if (currentGridView != null)
                {
                    for (int i = 0; i < areaSelectionTab.TabCount; i++)
                    {
                        if (treeViewList[i].Focused)
                        {
                            treeViewList[i].UnselectAll();
                            break;
                        }
                    }

                    // For Mono: as above.
                    currentGridView.CurrentCell = currentGridView.FirstDisplayedCell ?? (currentGridView.RowCount > 0 ? currentGridView[currentGridView._mappedColumn.ToIdx(0), currentGridView.FirstDisplayedScrollingRowIndex] : null);
                    currentGridView.Focus();
                    return;
                }
        }

        private void navigateToUpperControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Acts only when one of the tab trees has focus; otherwise nothing happens.
            for (int i = 0; i < areaSelectionTab.TabCount; i++)
            {
                if (treeViewList[i].Focused)
                {
                    treeViewList[i].UnselectAll();
                    SetFocusOnSelectionTab();
                    return;
                }
            }
        }

        private void navigateToLowerControlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same as Alt+Down in `areaSelectionTab_KeyDown`, and it also needs a first node in
            // the selected tree.
            if (areaSelectionTab.Focused)
            {
                int selectedTab = areaSelectionTab.SelectedIndex;
                treeViewList[selectedTab].Focus();
                treeViewList[selectedTab].Select();
                for (int i = 0; i < areaSelectionTab.TabCount; i++)
                    treeViewList[i].UnselectAll();

                treeViewList[selectedTab].SelectNode(treeViewList[selectedTab].Nodes[0]);
            }
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // For Mono: disposed once closed (see aboutToolStripMenuItem_Click).
            using (frmSessionProperties props = new frmSessionProperties())
            {
                props.ShowDialog();
            }
            return;
        }

        private void overridePort1Box_CheckedChanged(object sender, EventArgs e)
        {
            // The port number box is enabled only while the override is checked. Its background is
            // reset to the group box colour, and the current row is revalidated.
            portPortNum1.Enabled = overridePort1Box.Checked;
            portPortNum1.BackColor = CommGroupBox.BackColor;
            if (portDeviceGridView.CurrentRow != null)
                portDeviceGridView_PassiveValidation(portDeviceGridView, portDeviceGridView.CurrentRow.Index);
        }

        private void overridePort2Box_CheckedChanged(object sender, EventArgs e)
        {
            portPortNum2.Enabled = overridePort2Box.Checked;
            portPortNum2.BackColor = CommGroupBox.BackColor;

            if (portDeviceGridView.CurrentRow != null)
                portDeviceGridView_PassiveValidation(portDeviceGridView, portDeviceGridView.CurrentRow.Index);
        }

        /// <summary>
        /// Only enables or disables the serial fields; the modified mark comes from the
        /// `MouseClick` handler.
        /// </summary>
        private void overrideCommBox_CheckedChanged(object sender, EventArgs e)
        {
            portBaud.Enabled = overrideCommBox.Checked;
            portDataBits.Enabled = overrideCommBox.Checked;
            portStopBits.Enabled = overrideCommBox.Checked;
            portParity.Enabled = overrideCommBox.Checked;
        }

        /// <summary>
        /// Device-panel edits call `SetModifiedSession` with `true` as the second argument, unlike
        /// the table edits in this class, which pass `false`.
        /// </summary>
        private void SetModifiedDevice()
        {
            SetModifiedSession(true, true);
        }

        private void portDataBits_SelectionChangeCommitted(object sender, EventArgs e)
        {
            SetModifiedDevice();
        }

        private void portBaud_SelectionChangeCommitted(object sender, EventArgs e)
        {
            SetModifiedDevice();
        }

        private void portParity_SelectionChangeCommitted(object sender, EventArgs e)
        {
            SetModifiedDevice();
        }

        private void portStopBits_SelectionChangeCommitted(object sender, EventArgs e)
        {
            SetModifiedDevice();
        }

        private void portPrimaryCOM_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The grid gets focus before the COM cell logic runs. The revalidation reads
            // `CurrentRow.Index`, so a current row must exist.
            portDeviceGridView.Focus();
            portDeviceConfigPanel_PrimaryCOM_CellChangeLogic();
            portDeviceGridView_PassiveValidation(portDeviceGridView, portDeviceGridView.CurrentRow.Index);
            SetModifiedDevice();
        }

        private void portPrimaryCOM_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete clears the selection to -1 without marking the device modified.
                portPrimaryCOM.SelectedIndex = -1;
            }
        }

        private void portSecondaryCOM_SelectionChangeCommitted(object sender, EventArgs e)
        {
            portDeviceGridView.Focus();
            portDeviceConfigPanel_SecondaryCOM_CellChangeLogic();
            portDeviceGridView_PassiveValidation(portDeviceGridView, portDeviceGridView.CurrentRow.Index);
            SetModifiedDevice();
        }

        private void portSecondaryCOM_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                portSecondaryCOM.SelectedIndex = -1;
            }
        }

        private void overrideCommBox_MouseClick(object sender, MouseEventArgs e)
        {
            SetModifiedDevice();
        }

        private void overridePort1Box_MouseClick(object sender, MouseEventArgs e)
        {
            SetModifiedDevice();
        }

        private void overridePort2Box_MouseClick(object sender, MouseEventArgs e)
        {
            SetModifiedDevice();
        }

        private void shortNameSourceCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            SetModifiedDevice();
        }

        private void longNameSourceCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            SetModifiedDevice();
        }

        private void routerCreateAllInputsCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            // `MouseClick` fires after the check state has already flipped, so answering No flips
            // it back. The device is marked modified either way.
            if (MessageBox.Show("This option changes the router interface behaviour.\nAre you sure you want to change this option?", "Change Option", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                (sender as CheckBox).Checked = !(sender as CheckBox).Checked;
            
            SetModifiedDevice();
        }

        private void routerCreateAllOutputsCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            if (MessageBox.Show("This option changes the router interface behaviour.\nAre you sure you want to change this option?", "Change Option", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                (sender as CheckBox).Checked = !(sender as CheckBox).Checked;

            SetModifiedDevice();
        }

        private void routerNonVolatileXptCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            SetModifiedDevice();
        }

        private void reentryCheckBox_MouseClick(object sender, MouseEventArgs e)
        {
            ((PortDevice)((IList)portDeviceGridView.DataSource)[portDeviceGridView.CurrentRow.Index]).ModifiedDefaultReEntries = true;
            // The current row's `PortDevice` is marked as having modified default re-entries,
            // using the `IList` cast of the data source. The re-entry list is then sent to TSI, so
            // a current row must exist.
            UpdateTSIConfiguration(false, new TSIUpdate(UpdateTSIDefaultReEntryList, null));
            SetModifiedDevice();
        }

        /// <summary>
        /// For each row in the table, deletes every expression parameter that refers to
        /// `objectReference`. Matching keys are collected first and removed after enumeration,
        /// because a `Hashtable` cannot change while it is being enumerated.
        /// </summary>
        private void RemoveObjectFromMonitorControlParametersCore(IList table, object objectReference)
        {
            Hashtable h;
            bool flagToDelete;
            List<string> keysToDelete = new List<string>();   // since we are not allowed to modify the

            for (int i = 0; i < table.Count; i++)
            {
                object o = table[i];

                h = ((IMonitorControl)o).GetMonitorControl().GetExpressionLevelParameters().GetParameterHashTable();

                // find first
                IDictionaryEnumerator e = h.GetEnumerator();

                while (e.MoveNext())
                {
                    InputParameter p = (InputParameter)e.Value;
                    flagToDelete = false;

                    // GPI specs and GPI group specs match through their port device. Any other
                    // parameter matches only by reference equality with the object itself.
                    if (p != null && p.objectReference != null)
                    {
                        if (p.objectReference is GPISpec)
                        {
                            if (((GPISpec)(p.objectReference)).GPIPortDevice == objectReference)
                                flagToDelete = true;
                        }
                        else
                            if (p.objectReference is GPIGroupSpec)
                            {
                                if (((GPIGroupSpec)(p.objectReference)).GPIPortDevice == objectReference)
                                    flagToDelete = true;
                            }
                            else
                                if (p.objectReference == objectReference)
                                    flagToDelete = true;
                    }

                    if (flagToDelete)
                        keysToDelete.Add((string)e.Key); // cannot delete here because it's being enumerated
                }

                // remove those objects
                if (keysToDelete.Count > 0)
                {
                    // The raw expression is rebuilt only for rows that lost at least one
                    // parameter. The key list is then cleared for reuse on the next row.
                    foreach (string key in keysToDelete)
                        h.Remove(key);

                    ((IRawExpression)o).UpdateRawExpression();
                    keysToDelete.Clear();
                }
            }
        }

        public void RemoveControlExpressionStyle(ControlExpression ce)
        {
            // Picks the tables to search by expression type. UMD expressions search the UMD
            // devices, GPI output expressions search every GPI output unit, and LED expressions
            // search every control panel. All other types fall back to the destination list.
            if (ce is UMDControlExpression)
            {
                RemoveControlExpressionStyleCore(Tables.umdDeviceList, ce);
                return;
            }

            if (ce is GPIOutputControlExpression)
            {
                foreach (GPIOutputUnit gou in Tables.gpiOutList)
                    RemoveControlExpressionStyleCore(gou.GPIOutput, ce);

                return;
            }

            if (ce is LEDControlExpression)
            {
                foreach (CPanel cp in Tables.controlPanelList)
                    RemoveControlExpressionStyleCore(cp.PanelLEDs, ce);

                return;
            }

            RemoveControlExpressionStyleCore(Tables.destList, ce);
        }

        private void RemoveControlExpressionStyleCore(IList table, ControlExpression ce)
        {
            for (int i = 0; i < table.Count; i++)
            {
                // A row using this expression has its style parameters restored if the style type
                // is `TALLY_MAP_OUTPUT`; otherwise its style name is set to null.
                if (((IMonitorControl)(table[i])).GetControlExpression() == ce)
                    if (ce.GetStyleType() == ExpressionStyleType.TALLY_MAP_OUTPUT)
                        ((IMonitorControl)table[i]).RestoreStyleParameters();
                    else
                        ((IMonitorControl)(table[i])).ControlStyleName = null;
            }
        }

        // Method to inspect all destinations and GPIO outputs and remove any references to a specified object (Source, Port Device)
        public void RemoveObjectFromMonitorControlParameters(object objectReference)
        {
            // UMDs
            RemoveObjectFromMonitorControlParametersCore(Tables.umdDeviceList, objectReference);

            // Destinations
            RemoveObjectFromMonitorControlParametersCore(Tables.destList, objectReference);

            // GPOs
            foreach (GPIOutputUnit gou in Tables.gpiOutList)
                RemoveObjectFromMonitorControlParametersCore(gou.GPIOutput, objectReference);

            // Control Panels
            foreach (CPanel cp in Tables.controlPanelList)
                RemoveObjectFromMonitorControlParametersCore(cp.PanelLEDs, objectReference);

            // Tally Maps
            foreach (TallyMap tm in Tables.tallyMapList)
                RemoveObjectFromMonitorControlParametersCore(tm.GetTallyMapInputs(), objectReference);
        }

        private void directSendToUMDToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // For Mono: disposed once closed (see aboutToolStripMenuItem_Click).
            using (frmUMDDirectControl frm = new frmUMDDirectControl())
            {
                frm.ShowDialog();
            }
        }

        // delete monitor wall table 
        private void monitorWallGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (monitorWallGridView.LastRowDeleted != null)
            {
                // Empties the deleted layout's grid objects and selection. The deletion record is
                // cleared only when one was set.
                LayoutTable lt = (LayoutTable)monitorWallGridView.LastRowDeleted;
                lt.Layout.GridObjects.Clear();
                lt.Layout.SelectedObjects.Clear();
                monitorWallGridView.ClearLastDeletedRow();
            }
        }

        private void tableHelpButton_Click(object sender, EventArgs e)
        {
            // The layout views are checked first, each paired with its own tab index; the current
            // grid's table type is used only if none of them apply.
            TableType tableType;
            
            // check the GUI objects first since these are not based on the IList tables
            if (monitorWallControl.LayoutSource != null && resourceTableTab.SelectedIndex == 16)
            {
                tableType = TableType.MONITOR_WALL_LAYOUT;
                ShowHelp(tableType);
            }
            else
            if (rcpLayoutControl.LayoutSource != null && resourceTableTab.SelectedIndex == 20)
            {
                tableType = TableType.RCP_PANEL_LAYOUT;
                ShowHelp(tableType);
            }
            else
            if (tallyMapControl.LayoutSource != null && resourceTableTab.SelectedIndex == TALLY_MAP_LAYOUT_TAB)
            {
                tableType = TableType.TALLY_MAPS_LAYOUT;
                ShowHelp(tableType);
            }
            else
            if (currentGridView != null)
            {
                tableType = GetCurrentTableType((IList)currentGridView.DataSource);
                ShowHelp(tableType);
            }
        }

        /// <summary>
        /// `ShowHelp` is given the help file path made of the install folder, a backslash and the
        /// help file name.
        /// </summary>
        private void ShowHelp(TableType tableType)
        {
            // NONE, or a type with no topic, shows nothing. Otherwise the first
            // matching topic is opened.
            if (tableType != TableType.NONE)
            {
                foreach (HelpTopicItem hti in helpTopicItems)
                {
                    if (hti.tableType == tableType)
                    {
                        // For Mono: its ShowHelp with a HelpNavigator does nothing; the keyword
                        // overload opens the same topic (on Windows it calls HelpNavigator.Topic).
                        Help.ShowHelp(mainFormControl, Config.InstallFolder + @"\" + Config.HelpfileName, hti.helpTopic);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Setting the title invalidates the title panel, so its `Paint` handler redraws the new
        /// text.
        /// </summary>
        private string TitleText
        {
            set
            {
                _titleText = value;
                titlePanel.Invalidate();
            }
            get
            {
                return _titleText;
            }
        }

        private void titlePanel_Paint(object sender, PaintEventArgs e)
        {
            // Skips work when nothing needs repainting. Otherwise the clip rectangle is filled
            // with a dark colour and any title is drawn in white 24-point Arial at (10, 5). The
            // brushes and font are created and disposed on each paint.
            if (!e.ClipRectangle.IsEmpty)
            {
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                Rectangle r = new Rectangle(e.ClipRectangle.X, 0, e.ClipRectangle.Width, 30);
                SolidBrush br1 = new SolidBrush(Color.FromArgb(33, 37, 41));
                e.Graphics.FillRectangle(br1, e.ClipRectangle);

                if (!string.IsNullOrEmpty(TitleText))
                {
                    Font fnt = new Font("Arial", 24, FontStyle.Regular);
                    SolidBrush br2 = new SolidBrush(Color.White);
                    e.Graphics.DrawString(TitleText, fnt, br2, 10f, 5f);
                    br2.Dispose();
                    fnt.Dispose();
                }

                br1.Dispose();
            }
        }

        private void tableControlPanel_Paint(object sender, PaintEventArgs e)
        {
            if (!e.ClipRectangle.IsEmpty)
            {
                Rectangle r = new Rectangle(e.ClipRectangle.X, 0, e.ClipRectangle.Width, 3);
                // Fills the invalidated area with a solid dark colour; the brush is disposed after
                // each paint.
                SolidBrush br = new SolidBrush(Color.FromArgb(47, 50, 55));
                e.Graphics.FillRectangle(br, e.ClipRectangle);
                br.Dispose();
            }
        }

        private void helpMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the same help file as `ShowHelp`, without picking a topic.
            Help.ShowHelp(mainFormControl, Config.InstallFolder + @"\" + Config.HelpfileName);
        }
    }
}
